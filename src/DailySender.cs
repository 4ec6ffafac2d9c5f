/*
 * Drives a wandering unit that serves as the daily-quest entry point. Start sets its walk centre
 * to its grid cell, starts a repeating walk coroutine, and adds a quest mark above it while the
 * daily stage is 1 to 3. DestroyQuestMark is subscribed to OnDailyComplete, and OnDestroy removes
 * it again. A click opens the daily window in the player's own world and runs guest handling in a
 * friend's world, while Collect and AfterPurchase do nothing.
 */
using LitJson;
using System.Collections;
using UnityEngine;

public class DailySender : Unit
{
    #region " FIELDS "
    public bool canWalk;
    private DailyQuestSample _dailyQuestSample;
    private GameObject material;
    #endregion

    #region " UNITY CALLBACKS "
    public override void Start()
    {
        GetComponent<Walk>().walkCenter = replace.positionInGrid;
        StartCoroutine(StartWalk());

        // Only stages 1, 2 and 3 show the mark.
        if (DailyQuestManager.instance.Stage > 0 && DailyQuestManager.instance.Stage < 4)
        {
            CreateQuestMark();
        }

        // Removed in OnDestroy so the manager does not call back into a destroyed unit.
        DailyQuestManager.instance.OnDailyComplete += DestroyQuestMark;
        _dailyQuestSample = GetComponentInChildren<DailyQuestSample>();
    }
    #endregion

    #region " PUBLIC METHODS "
    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        Clicked();
    }

    public override void AfterPurchase()
    {

    }

    public override void Clicked()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            GuestClicked();
            return;
        }
        OpenWindow();
    }
    /// <summary>
    /// The cached sample is fetched again when it is null or destroyed, and nothing plays if the
    /// unit has no such child.
    /// </summary>
    public void PlayCompleteAnimation()
    {
        if (_dailyQuestSample)
        {
            _dailyQuestSample.PlayCompleteAnimation();
        }
        else
        {
            _dailyQuestSample = GetComponentInChildren<DailyQuestSample>();
            if (_dailyQuestSample)
            {
                _dailyQuestSample.PlayCompleteAnimation();
            }
        }
    }

    public override void OpenWindow()
    {
        DailyQuestManager.instance.OpenDailyWindow();
    }

    public IEnumerator StartWalk()
    {
        // Each cycle waits 10 to 15 seconds and starts a walk only if walking is not stopped, not
        // already under way and the unit is not placed from the shop. A fresh coroutine then
        // repeats the cycle.
        float rndTime = Random.Range(10f, 15f);
        yield return new WaitForSeconds(rndTime);
        if (!GetComponent<Walk>().walkStoped && !GetComponent<Walk>().IsWalked && !GetComponent<Replace>().fromShop)
        {
            GetComponent<Walk>().StartWalk();
        }
        StartCoroutine(StartWalk());
    }

    public override void Collect(bool isConstruct)
    {

    }
    #endregion

    #region " PRIVATE METHODS "
    private void DestroyQuestMark()
    {
        if (material != null)
            Destroy(material);
    }

    private void CreateQuestMark()
    {
        material = Instantiate(PrefabsManager.instance.dailyQuestSample, Vector3.zero, Quaternion.identity);

        if (material == null)
            return;

        material.transform.parent = this.transform;
        Vector3 scale = material.transform.localScale;
        // The mark's x scale takes the sign of the parent's, so their product stays positive and
        // the mark is not mirrored on a flipped unit.
        scale.x = Mathf.Abs(scale.x) * Mathf.Sign(this.transform.localScale.x);
        material.transform.localScale = scale;
        material.transform.localEulerAngles = Vector3.zero;
        SpriteRenderer[] materialChildrenSprite = material.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer child in materialChildrenSprite)
        {
            if (!Cloud.CheckCloud(child))
            {
                child.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                // Sprites that Cloud.CheckCloud does not flag join the unit's sorting layer, two
                // orders above the unit plus their own offset, so they draw over it.
                child.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + child.sortingOrder + 2;
            }
        }
        Vector3 pos = Cloud.getTopOfSprite(this.gameObject, material, Cloud.CloudPos.BOTTOMCENTER);
        material.transform.localPosition = pos;
        material.GetComponentInChildren<DailyQuestSample>().Initialization();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (DailyQuestManager.instance != null)
        {
            DailyQuestManager.instance.OnDailyComplete -= DestroyQuestMark;
        }
    }
    #endregion
}
