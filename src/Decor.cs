/*
 * Runs a placeable decoration unit. Start reads its type from storage and marks units not placed
 * from the shop as already duplicated. Clicks pass to the base class only in the listed world
 * kinds. CheckForDuplicate asks DuplicateController for one more copy beside a newly placed
 * "Decor" unit that is not a TileDecor; otherwise it switches the interface to Full.
 */
using LitJson;
using System;
using System.Linq;
using UnityEngine;

public class Decor : Unit, IDuplicated
{
    #region " FIELDS "
    public bool isFence;
    protected SpriteRenderer sr;
    #endregion

    #region " UNITY CALLBACKS "
    public override void Start()
    {
        base.Start();
        type = GameData.instance.jsonData["storage"][sid]["type"].ToString().ToLower();
        if (!replace.fromShop)
        {
            // This flag stops CheckForDuplicate from copying a unit that was loaded rather than
            // bought.
            replace.duplicatedDecor = true;
        }
        unitData.sid = sid;
    }
    #endregion

    #region " PUBLIC METHODS "
    public override void Clicked()
    {
        if (WorldManager.instance.IsMainWorld || WorldManager.instance.IsAbandonedTown || WorldManager.instance.IsWinterfell || WorldManager.instance.IsWeather)
            base.Clicked();
    }

    public override void AfterPurchase()
    {
        AchivementManager.instance.CheckAction(type, "buy", 0, 1);
    }

    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        UnitMarkArrow.MarkWithArrow(gameObject, 5f);
    }

    public override void CheckForDuplicate()
    {
        JsonData jsonData = GameData.instance.jsonData["storage"];
        bool hasTypeValueDecor = jsonData.Keys.Contains(sid) && jsonData[sid].Keys.Contains("type") && jsonData[sid]["type"].ToString() == "Decor";
        if (hasTypeValueDecor && !Replace.Is<TileDecor>(replace.unit) && !replace.duplicatedDecor)
        {
            Vector2 offSet = replace.positionInGrid;
            // Rotation 1 shifts the copy along x by the length, and rotation -1 shifts it along y
            // by minus the width. Example: position (10,4) with size (2,3) gives (12,4) for
            // rotation 1 and (10,1) for rotation -1, truncated to ints.
            float decorX = rotation == 1 ? lengthXwidth.x : 0;
            float decorY = rotation == -1 ? -lengthXwidth.y : 0;
            offSet = new Vector2(offSet.x + decorX, offSet.y + decorY);
            Vector2Int replacePosition = new Vector2Int((int)offSet.x, (int)offSet.y);
            // When the stock holds this sid, the sid itself is passed as the item id; otherwise
            // the fixed id 26 is passed.
            if (Stock.instance.CheckMaterial(int.Parse(sid)))
                DuplicateController.instance.DuplicateUnit(replacePosition, true, sid, int.Parse(sid), replace.priceCount, rotation);
            else
                DuplicateController.instance.DuplicateUnit(replacePosition, true, sid, 26, replace.priceCount, rotation);

            // Setting both flags keeps later calls on this unit from making another copy.
            replace.isStart = true;
            replace.duplicatedDecor = true;
        }
        else
            InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
    }
    #endregion

    #region " STATIC FIELDS "
    public static short curLayerTile = Int16.MinValue;
    #endregion
}
