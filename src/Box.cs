/*
 * Runs a one-time treasure chest unit. At start it adds a ready-to-collect particle and marks
 * itself collectable. The first owner click in the player's world collects it. Collecting plays
 * the open animation, or shows the last stage sprite when no animator is set. The treasure is
 * granted after one second, and the chest disappears in smoke about ten seconds later.
 */
using System.Collections;
using LitJson;
using UnityEngine;

public class Box : Unit
{

    public Sprite[] stage;
    [SerializeField]
    private Animator animator;

    public override void Start()
    {
        base.Start();
        CreateParticles();
        needCollect = true;
        type =GameData.instance.jsonData["storage"][sid]["type"].ToString().ToLower();
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked();
            return;
        }

        // needCollect is cleared inside Collect, so later clicks only run the base click.
        if (needCollect)
        {
            Collect(false);
        }
        base.Clicked();
    }

    /// <summary>
    /// Pans the camera to the chest and marks it with an arrow.
    /// </summary>
    public override void OnHelp(object param)
    {
        iTween.MoveTo(Camera.main.gameObject,
            iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 2, "time", 2f));
        UnitMarkArrow.MarkWithArrow(gameObject);
    }

    /// <summary>
    /// Marks the chest opened and static. It schedules the reward by name through Invoke after one
    /// second and starts the removal coroutine.
    /// </summary>
    public override void Collect(bool isConstruct)
    {
        needCollect = false;
        upgrade = 1;

        ParticleManager.instance.GenerateParticle(ParticleType.ChestOpen,transform,new Vector3(0,0,-1));

        if (animator == null)
        {
            GetComponent<SpriteRenderer>().sprite = stage[stage.Length - 1];
        }
        else
        {
            animator.SetTrigger("Open");
        }

        replace.isStatic = true;
        Invoke("GetReward", 1f);
        StartCoroutine(Destroy());
    }

    /// <summary>
    /// Rolls the chest's treasure, removes the unit from the world, adds the items to stock, spawns
    /// their visuals and reports the collect to quests.
    /// </summary>
    private void GetReward()
    {
        var treasureSid = GameData.instance.jsonData["storage"][sid]["treasure"].ToString();
        var bonusDict =  Treasures.instance.Generate(treasureSid, false);
        WorldManager.instance.DestroyUnit(replace);
        Stock.instance.AddAll(bonusDict);
        Vector3 pos = transform.position + new Vector3(0, 1, 0);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(bonusDict, pos, true));

        QuestManager.instance.CheckAction(type, "storage", sid, 1);
    }

    private void CreateParticles()
    {
        var particle = ParticleManager.instance.GetParticle(ParticleType.ProductReady);
        var particleProductResult = NGUITools.AddChild(gameObject, particle);
        particleProductResult.gameObject.SetActive(true);
        particleProductResult.transform.position = GetComponent<SpriteRenderer>().bounds.center;
        // The ready particle is made 1.5 times its default start size.
        particleProductResult.GetComponent<ParticleSystem>().startSize *= 1.5f;
    }

    public override void AfterPurchase()
    {
        iTween.MoveTo(Camera.main.gameObject,
            iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 2, "time", 2f));
        UnitMarkArrow.MarkWithArrow(gameObject);
    }

    /// <summary>
    /// After 8 seconds the smoke plays, then after 2 more the grid cell is freed and the parent
    /// object destroyed.
    /// </summary>
    private IEnumerator Destroy()
    {
        yield return new WaitForSeconds(8);
        ParticleManager.instance.GenerateParticle(ParticleType.HideInSmoke, transform);
        yield return new WaitForSeconds(2);
        replace.FreeAfterDelete();
        Destroy(transform.parent.gameObject);
    }
}
