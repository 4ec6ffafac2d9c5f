/*
 * Runs the port's construction flow up to openProductLevel, the number of entries under devel.obj.
 * StartWork with fId "0" moves it to NeedCollect and attaches a confirm object. A click then runs
 * Collect, which raises the level, grants the level reward, updates the animator and notification,
 * and saves through WorldManager. In a friend world, clicks go to guest handling, and a fully
 * built port gets a friend bonus.
 */
using System.Collections;
using UnityEngine;
using LitJson;

public class Port : Unit
{
    private Animator _animator;
    private JsonData unitInfo;
    private float _spriteHeight;

    public override void Start()
    {
        base.Start();

        unitInfo = GameData.instance.jsonData["storage"][sid];
        replace.oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
        // Levels at or above this count mean construction is complete, so OpenWindow opens the
        // port window instead of ConstructWindow.
        openProductLevel = unitInfo["devel"]["obj"].Count;

        if (!replace.fromShop && WorldManager.instance.worldState == WorldState.FRIEND_WORLD && unitLevel >= openProductLevel)
        {
            CreateFriendBonus();
        }

        type = unitInfo["type"].ToString().ToLower();
        _animator = GetComponent<Animator>();
        _animator.SetInteger("Level", unitLevel);
        unitState = UnitState.None;
    }

    public override void AfterPurchase()
    {
        if (unitLevel < openProductLevel)
        {
            CreateNotification(type, 0);
        }
        base.AfterPurchase();
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked();
            return;
        }
        if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
        }
        base.Clicked();
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        // "0" is the id that marks an upgrade step.
        if (fId == "0")
        {
            Upgrade();
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    protected override void Upgrade()
    {
        unitState = UnitState.NeedCollect;
        CreateConfirmNotification();
    }

    public override void Collect(bool isConstruct)
    {
        ParticleManager.instance.GenerateConstructParticle(transform);
        // Clears the "0" marker that CreateConfirmNotification put in slot 0 before the level is
        // raised.
        formulaId.Clear();
        unitLevel++;
        ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);
        unitState = UnitState.None;
        _animator.SetInteger("Level", unitLevel);

        if (unitLevel < openProductLevel)
        {
            CreateNotification(type, 0);
        }
        else
        {
            HideNotification();
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    public override void OpenWindow()
    {
        if (unitLevel < openProductLevel)
        {
            Hashtable hashTable = new Hashtable
            {
                {"data",unitInfo["devel"]},
                {"currentUnit",this}
            };
            WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Low, hashTable);
        }
        else
        {
            OpenPortWindow();
        }
    }

    private void OpenPortWindow()
    {
        Debug.Log("откриваем окно");
    }

    private void CreateConfirmNotification()
    { 
        _spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height;
        GameObject g = Instantiate(PrefabsManager.instance.constructConfirm, Vector3.zero, Quaternion.identity) as GameObject;
        if (g == null) return;
        g.transform.parent = transform;
        // Height in pixels times 0.01 gives local units at 100 pixels per unit; for example, a 200
        // px sprite puts the confirm object 1.8 units up.
        float offset = _spriteHeight * 0.01f * 0.9f;
        g.transform.localPosition = new Vector3(0, offset, 0);
        g.transform.localEulerAngles = Vector3.zero;
        ConstructConfirm confirm = g.GetComponent<ConstructConfirm>();
        confirm.Initialization(0);
        HideNotification();
        // Slot 0 must already exist, or this indexer throws.
        formulaId[0] = "0";
        confirm.SetPos(gameObject);
    }

    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        // After the base help step, the port behaves as if clicked, so a port waiting for
        // collection collects.
        Clicked();
    }
}
