/*
 * Runs a puzzle-style unit that, while its level is below maxLevel, replaces Golden's behaviour
 * with its own flow; at or above maxLevel every override here hands off to the base class. Start
 * reads the unit's storage config and builds a ConundrumDTO from the "window" section. OpenWindow
 * passes that DTO to a ConundrumWindow. LevelComplete raises the level and calls ShowReward, which
 * attaches a BonusItem carrying that level's treasure. Collect then pays the treasure out and,
 * after the last puzzle level, starts ordinary production.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Conundrum : Golden
{
    #region " PRIVATE VARIABLES "
    private ConundrumDTO conundrumDTO;
    private Animator animator;
    #endregion

    #region " UNITY CALLERS "
    public override void Start()
    {
        unitInfo = GameData.instance.jsonData["storage"][sid];
        animator = GetComponent<Animator>();
        animator.SetInteger("Level", unitLevel);
        // One more than the number of window entries, so a config with 3 window levels gives
        // maxLevel 4, and levels 0 to 3 use the puzzle flow.
        maxLevel = unitInfo["window"].Count + 1;
        if (unitLevel < maxLevel)
        {
            unitState = UnitState.Initializing;
            formulaId = new UnitFormulaIndexer(unitData);
            type = unitInfo["type"].ToString().ToLower();

            // capacityZero is true when the key is missing or its value is 0, while capacity
            // itself is only overwritten from config for a unit placed from the shop.
            if (unitInfo.Keys.Contains("capacity"))
            {
                if (replace.fromShop)
                {
                    capacity = int.Parse(unitInfo["capacity"].ToString());
                }
                capacityZero = int.Parse(unitInfo["capacity"].ToString()) == 0;
            }
            else
            {
                capacityZero = true;
            }

            LoadDTO();

            // LevelComplete adds an entry to formulaId and Collect clears it, so any entry left at
            // startup brings the reward marker back.
            if (formulaId.Count > 0)
                ShowReward();
        }
        else
            base.Start();
    }
    #endregion

    #region " PRIVATE METHODS "
    private void ShowReward()
    {
        // The state is set and the product finished before the guard below, so they apply even
        // when no new marker is made.
        unitState = UnitState.NeedCollect;
        ((EventDrivenCore.IProduct)this).FinishProduct();

        // The Unity null check on this covers a destroyed object, and an existing BonusItem child
        // means a marker is already showing, so none is duplicated.
        if (!this || GetComponentInChildren<BonusItem>() != null)
        {
            return;
        }

        bonus = new Dictionary<int, int>();
        // The current level's treasure maps item ids to amounts, e.g. {"5":"10"} becomes bonus[5]
        // = 10.
        JsonData bonusItemInfo = unitInfo["window"][unitLevel.ToString()]["treasure"];
        foreach (string key in bonusItemInfo.Keys)
        {
            bonus.Add(int.Parse(key), int.Parse(bonusItemInfo[key].ToString()));
        }

        GameObject go = CreateBasicNotification(PrefabsManager.instance.bonusItem);
        go.GetComponent<BonusItem>().Create(this, int.Parse(sid));
        // The marker shows the coin sprite when the treasure includes coins, otherwise the sprite
        // of the first treasure key.
        string spriteId = Sid.Coin.ToString();
        if (!bonus.Keys.Contains(Sid.Coin))
            spriteId = bonus.Keys.First().ToString();
        go.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(spriteId);
        BonusItem bi = go.GetComponent<BonusItem>();

        if (bi != null)
        {
            bi.SetPos(this.gameObject);
        }

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    private void LoadDTO()
    {
        conundrumDTO = new ConundrumDTO();
        SetUnitDataToDTO();
        // Each window key becomes one ConundrumLevelDTO in key order; flower keys go to Items and
        // their values to Imprints at the same index.
        LitJson.JsonData windowInfo = unitInfo["window"];
        foreach (string levelsId in windowInfo.Keys)
        {
            LitJson.JsonData levelInfo = windowInfo[levelsId];
            ConundrumLevelDTO level = new ConundrumLevelDTO();

            LitJson.JsonData flowerList = levelInfo["flower"];
            foreach (string flowerID in flowerList.Keys)
            {
                level.Imprints.Add(int.Parse(flowerList[flowerID].ToString()));
                level.Items.Add(int.Parse(flowerID));
            }

            LitJson.JsonData positionList = levelInfo["position"];
            for (int i = 0; i < positionList.Count; i++)
            {
                level.Position.Add(int.Parse(positionList[i].ToString()));
            }
            conundrumDTO.Levels.Add(level);
        }
        conundrumDTO.conundrum = this;
    }

    private void SetUnitDataToDTO()
    {
        if (conundrumDTO != null)
        {
            conundrumDTO.Level = unitLevel;
            conundrumDTO.Capacity = capacity;
        }
    }
    #endregion

    #region " PUBLIC METHODS "
    public override void OpenWindow()
    {
        if (unitLevel < maxLevel)
        {
            if (conundrumDTO == null)
            {
                return;
            }
            // Level and capacity change in LevelComplete, so they are copied into the DTO again
            // before every window opens.
            SetUnitDataToDTO();
            Hashtable param = new Hashtable { { "Conundrum", this }, { "ConundrumDTO", conundrumDTO } };
            WindowManager.instance.AddWindowToQueue<ConundrumWindow>(WindowPriority.Normal, param);
        }
        else
            base.OpenWindow();
    }

    public override void Collect(bool isConstruct)
    {
        if (unitLevel < maxLevel)
        {
            GetComponentInChildren<BonusItem>().MakeBonus(bonus);
            Stock.instance.AddAll(bonus);
            needCollect = false;
            unitState = UnitState.Product;
            formulaId.Clear();
            // Example with maxLevel 4: collecting at level 3 raises the level to 4, so later calls
            // go to the base class, and production finishes "time" seconds from now.
            if (unitLevel == maxLevel - 1)
            {
                unitLevel++;
                animator.SetInteger("Level", unitLevel);
                needCollect = false;
                formulaId[0] = "0";
                int now = UnixTime.instance.GetNowTime();
                crafted = now + int.Parse(unitInfo["time"].ToString());
                StartWork(0, crafted, "0");
            }
        }
        else
            base.Collect(isConstruct);
    }

    public override void AfterPurchase()
    {
        if (unitLevel < maxLevel)
        {

        }
        else
            base.AfterPurchase();
    }

    /// <summary>
    /// Raises the level, zeroes capacity and adds a formulaId entry so the reward survives a
    /// restart through Start, then reports the quest action and shows the reward.
    /// </summary>
    public void LevelComplete()
    {
        unitLevel++;
        animator.SetInteger("Level", unitLevel);
        capacity = 0;
        formulaId.Add("0");
        QuestManager.instance.CheckAction("conundrum", "solve", "3480", 1);
        ShowReward();
    }
    #endregion
}

/// <summary>
/// Level and Capacity are copied from the unit by SetUnitDataToDTO, Levels holds one entry per
/// window key, and conundrum points back to the owning unit.
/// </summary>
public class ConundrumDTO
{
    #region " FIELDS "
    public int Capacity;
    public int Level;
    public List<ConundrumLevelDTO> Levels = new List<ConundrumLevelDTO>();
    public Conundrum conundrum;
    #endregion
}

public class ConundrumLevelDTO
{
    #region " FIELDS "
    /// <summary>
    /// Items and Imprints are parallel lists filled pairwise; Position is filled separately from
    /// the level's "position" array.
    /// </summary>
    public List<int> Items = new List<int>();
    public List<int> Imprints = new List<int>();
    public List<int> Position = new List<int>();
    #endregion
}
