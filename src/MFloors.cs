/*
 * Tower variant of the floor building: the number of "tower" keys sets lastStage, stages open
 * their own window, a purchase creates an empty save record, and each stage upgrade reports
 * "improve" to quests.
 */
using System.Collections;
using System.Collections.Generic;

using FloorsSaveData;
using static FloorsManager;
using CustomLogger;

public class MFloors : FloorsPrototype
{
    public override void Start()
    {
        // Set before base.Start, which reads lastStage through IsBuilded.
        lastStage = GameData.instance.jsonData["storage"][sid]["tower"].Keys.Count;
        base.Start();
    }

    public override void OpenWindow()
    {
        // Opens the stage window while stages remain past construction; otherwise it opens the
        // base window, which appears only during construction.
        if (unitLevel >= openProductLevel && GetStage() < lastStage)
        {
            Hashtable ht = new Hashtable();
            ht["currentUnit"] = this;
            WindowManager.instance.AddWindowToQueue<MFloorsWindow>(WindowPriority.Normal, ht);
        }
        else
        {
            base.OpenWindow();
        }
    }

    #region Save Load Methods

    public override void AfterPurchase()
    {
        var floorsData = GetAllFloorsData();
        if (floorsData != null)
        {
            floorsData.UpdateFloorsData<MFloorsData>(WorldManager.GetCurrentWorldName(), replace.id, new Dictionary<string, int>(), null);
        }
        else
        {
            DebugLogger.Error(this, "Дата по всем Floors равна null. Произошла ошибка при инициализации начальных данных Floors!");
        }

        base.AfterPurchase();
    }

    #endregion

    public override void UpgradeStage(string treasureName)
    {
        base.UpgradeStage(treasureName);
        QuestManager.instance.CheckAction(type, "improve", sid, 1);
    }
}
