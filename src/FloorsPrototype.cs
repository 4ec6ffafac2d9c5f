/*
 * Drives a building that grows level by level. unitLevel is compared with openProductLevel (the
 * count of "devel" objects) and with lastStage, which a subclass sets before Start. Levels below
 * openProductLevel are construction steps finished through ConstructWindow and Collect; levels
 * after it are stages reached through UpgradeStage. With openProductLevel 3 and lastStage 4, level
 * 5 is stage 2 and level 7 is fully built.
 */
using System.Collections;
using UnityEngine;
using LitJson;

public abstract class FloorsPrototype : Unit
{
    [SerializeField]
    private ParticleSystem[] particles;

    protected JsonData unitInfo;
    protected Animator animator;

    protected int lastStage;

    public override void Start()
    {
        base.Start();

        unitInfo = GameData.instance.jsonData["storage"][sid];

        // 0 when there is no "devel" entry, so construction is skipped.
        openProductLevel = unitInfo.Keys.Contains("devel") ? unitInfo["devel"]["obj"].Count : 0;

        unitInfo = GameData.instance.jsonData["storage"][sid];
        type = GameData.instance.jsonData["storage"][sid]["type"].ToString().ToLower();

        animator = GetComponent<Animator>();
        animator.SetInteger("Level", unitLevel);

        unitState = Unit.UnitState.None;

        TryTurnOnParticles();
        TryShowUpgradeNotification();

        // A formulaId[0] of "0" marks a construction step awaiting confirmation, so its
        // notification is restored on load.
        if (formulaId[0] == "0")
            Upgrade();
    }

    /// <summary>
    /// Marks the step ready and shows the construct confirmation; the next click collects it.
    /// </summary>
    protected override void Upgrade()
    {
        unitState = UnitState.NeedCollect;
        CreateBasicNotification(PrefabsManager.instance.constructConfirm);
    }

    /// <summary>
    /// Pays the treasure's bonus, moves up one level, and refreshes the particles and the stage
    /// notification.
    /// </summary>
    public virtual void UpgradeStage(string treasureName)
    {
        HideNotification();

        var bonus = Treasures.instance.Generate(treasureName, false, Treasures.TreasureType.SIMPLE);
        Stock.instance.AddAll(bonus);
        unitLevel++;
        animator.SetInteger("Level", unitLevel);
        TryTurnOnParticles();
        TryShowUpgradeNotification();
    }

    public override void Clicked()
    {

        if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
        }
        else
        {
            base.Clicked();
            OpenWindow();
        }
    }

    public override void OpenWindow()
    {
        // The construction window opens only while construction steps remain.
        if (unitLevel >= openProductLevel)
            return;

        Hashtable ht = new Hashtable();
        ht["data"] = unitInfo["devel"];
        ht["currentUnit"] = this;

        WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Normal, ht);
    }

    public override void AfterPurchase()
    {
        if (unitLevel < openProductLevel)
            CreateNotification(string.Empty, 0);
        base.AfterPurchase();
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        if (fId == "0")
        {
            formulaId[0] = fId;
            Upgrade();
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    /// <summary>
    /// Finishes one construction step: it clears the formula, raises the level, grants the reward,
    /// and keeps the notification while steps remain.
    /// </summary>
    public override void Collect(bool isConstruct)
    {
        formulaId.Clear();
        unitLevel++;
        ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);
        animator.SetInteger("Level", unitLevel);
        unitState = Unit.UnitState.None;
        if (unitLevel < openProductLevel)
            CreateNotification(string.Empty, 0);
        else
            HideNotification();
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    public override void DeleteUnit()
    {
        FloorsManager.DeleteFloorsData(WorldManager.GetCurrentWorldName(), replace.id);
    }

    protected virtual void TryTurnOnParticles()
    {
        // Particles run only once the building is fully built and particles are not globally
        // disabled.
        if (particles == null || particles.Length == 0 || !IsBuilded() || ParticleManager.instance.DisableParticles)
            return;

        foreach (var particle in particles)
        {
            var em = particle.emission;
            em.enabled = true;
        }
    }

    protected virtual void TryShowUpgradeNotification()
    {
        // Shown only in the stage range before the building is fully built.
        if (unitLevel < openProductLevel || IsBuilded())
        {
            return;
        }
        CreateNotification("floors", 0);
    }

    public void AddProgress(int count)
    {
        capacity += count;
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    public int GetStage()
    {
        // Stage number past construction; for example, level 5 with openProductLevel 3 gives 2,
        // and it never goes below 0.
        return Mathf.Max(0, unitLevel - openProductLevel);
    }

    public bool IsBuilded()
    {
        return unitLevel >= openProductLevel + lastStage;
    }

}
