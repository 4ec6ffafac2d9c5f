/*
 * Runs a barter building that is built up level by level before it trades. The number of
 * construction levels is the count of the record's "devel.obj" entries. While below that count,
 * clicks open the construction window. When StartWork gets formula "0", the building waits in
 * NeedCollect, and the next click's Collect raises the level and grants the reward. At full level
 * the barter window opens instead, and a friend's view of a finished building gets a guest bonus.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public class Barter : Unit
{
    private Animator
        _animator;

    private JsonData
        unitInfo;

    /// <summary>
    /// Built once the level reaches the number of construction stages.
    /// </summary>
    private bool IsBuilded
    {
        get { return unitLevel >= openProductLevel; }
    }

    public override void Start()
    {
        base.Start();
        unitInfo = GameData.instance.jsonData["storage"][sid];
        replace.oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
        openProductLevel = unitInfo["devel"]["obj"].Count;
        // A finished building seen in a friend's world gets its guest bonus created at start.
        if (!replace.fromShop && WorldManager.instance.worldState == WorldState.FRIEND_WORLD && unitLevel >= openProductLevel)
        {
            //friend word optimization
            CreateFriendBonus();
        }

        type = unitInfo["type"].ToString().ToLower();
        _animator = GetComponent<Animator>();
        _animator.SetInteger("Level", unitLevel);
        unitState = UnitState.None;

    }

    /// <summary>
    /// Drops the building back to level 0, saves it and resets the animator to match.
    /// </summary>
    public void ResetUnitLevel()
    {
        unitLevel = 0;
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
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
        
        base.Clicked();
        if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
        }
        
    }

    /// <summary>
    /// Formula "0" marks a finished construction step, so the unit moves to NeedCollect before
    /// being saved.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        if (fId == "0")
        {
            Upgrade();   
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    protected override void Upgrade()
    {
        unitState = UnitState.NeedCollect;
        CreateBasicNotification(PrefabsManager.instance.constructConfirm);

    }

    /// <summary>
    /// Confirms a construction step: it clears the formulas, raises the level and grants that
    /// level's reward. It keeps the construction notice while levels remain, or hides it at full
    /// level.
    /// </summary>
    public override void Collect(bool isConstruct)
    {
        ParticleManager.instance.GenerateConstructParticle(transform);

        formulaId.Clear();
        unitLevel++;//upgrade level
        ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);//reward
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

    /// <summary>
    /// Below full level the construction window receives the devel data and this unit; at full
    /// level the barter window opens.
    /// </summary>
    public override void OpenWindow()
    {
        if (unitLevel < openProductLevel)
        {
            var param = new Hashtable
            {
                {"data", unitInfo["devel"]},
                {"currentUnit", this}
            };

            WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Low, param);
        }
        else
        {
            WindowManager.instance.AddWindowToQueue<BarterWindow>(WindowPriority.Normal);
        }
    }

    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        Clicked();
    }

}
