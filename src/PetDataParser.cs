/*
 * Builds a pet's need indicators from the game JSON entry for the unit's sid, restores their
 * values and timing from the unit's formulaId string list, and writes changes back to it. The list
 * holds one integer-text slot per indicator in level-key order. The last three slots hold the
 * previous reward-update time, the previous decrease time and a JSON object of rewards to collect.
 * The constructor order matters: ParseGameJson runs first because its count sets the required slot
 * count, and the padding step runs next so the trailing-slot reads have indexes. Each Save method
 * overwrites one part of the list and pushes the whole unit through WorldManager.UpdateUnit.
 */
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

public class PetDataParser
{
    private Unit                                  unit;
    /// <summary>
    /// Indexed by level number (level key minus one) for indicator names, and by list position for
    /// start values.
    /// </summary>
    private IndicatoValuesToSetInTheInspector[]   indicatorBaseValues;
    /// <summary>
    /// Indicator count plus three trailing slots; for example, four levels give seven slots.
    /// </summary>
    private int                                   numberOfElemInFormulaId;

    public List<PetIndicator> petIndicators;
    public int                timeOfPreviousRewardUpdate;
    public int                timeOfPreviousDecreace;

    /// <summary>
    /// Reward type mapped to (material id → amount), read from reward entry "1" of this pet's
    /// storage data.
    /// </summary>
    public Dictionary<RewardType, Dictionary<int, int>> rewardsDictionaries;
    /// <summary>
    /// Material id → amount still waiting for pickup, persisted as JSON in the last formulaId slot.
    /// </summary>
    public Dictionary<int, int> rewardsToCollect { get; set; }

    public PetDataParser(Unit unit, IndicatoValuesToSetInTheInspector[] indicatorNames)
    {
        this.unit = unit;
        indicatorBaseValues = indicatorNames;

        petIndicators = ParseGameJson();
        numberOfElemInFormulaId = petIndicators.Count + 3; //(timeOfPreviousRewardUpdate & timeOfPreviousDecrease & dicWithRewardsToCollect)

        // Padding must happen before the parse steps so that Count-3 through Count-1 exist; padded
        // empty strings then read as "no saved value".
        CreateEmtyElementsIfNeeded();
        ParsePetIndicators();

        rewardsDictionaries = ParseRewardsDic();
        rewardsToCollect = ParseRewardsToCollectDictionary();
        timeOfPreviousRewardUpdate = ParcePreviousRewardUpdateTime();
        timeOfPreviousDecreace = ParcePreviousDecreaceTime();
    }

    public void SaveIndicatorValues()
    {
        for (int i = 0; i < petIndicators.Count; i++)
        {
            // Value is a float, so this writes float text, while the load path accepts only
            // integer text (see ValidateIndicatorValues).
            string value = petIndicators[i].Value.ToString();
            unit.formulaId[i] = value;
        }
        WorldManager.instance.UpdateUnit(unit.replace.unitIsland.name, unit);
    }

    public void SaveUpdateRewardTime()
    {
        // Stores PetIndicator's reconstructed timestamp (now minus elapsed), not this class's
        // timeOfPreviousRewardUpdate field.
        unit.formulaId[unit.formulaId.Count-3] = PetIndicator.TimeOfPreviousRewardUpdate.ToString();
        WorldManager.instance.UpdateUnit(unit.replace.unitIsland.name, unit);
    }

    public void SaveDecreaseTime()
    {
        unit.formulaId[unit.formulaId.Count-2] = PetIndicator.TimeOfPreviousDecrease.ToString();
        WorldManager.instance.UpdateUnit(unit.replace.unitIsland.name, unit);
    }

    public void SaveCollectRewardDic()
    {
        // Newtonsoft writes the int keys as JSON property names, e.g. {"5":3};
        // ParseRewardsToCollectDicFormFormulaId turns them back into ints.
        string serializeObject = JsonConvert.SerializeObject(rewardsToCollect);
        unit.formulaId[unit.formulaId.Count - 1] = serializeObject;
        WorldManager.instance.UpdateUnit(unit.replace.unitIsland.name, unit);
    }

    private void CreateEmtyElementsIfNeeded()
    {
        // Only appends; a list already at or above the required length is left as it is.
        while (unit.formulaId.Count < numberOfElemInFormulaId)                               
        {
            unit.formulaId.Add(string.Empty);
        }
    }

    private void ParsePetIndicators()
    {
        if (DoesPetHaveSave())                                                        
        {
            SetIndicatorValusFormSave();
        }
        else
        {
            SetDefaultIndicatorValues();
        }
    }

    private List<PetIndicator> ParseGameJson()
    {
        List<PetIndicator> indicators = new List<PetIndicator>();

        JsonData gameDataForThisPetItem = GameData.instance.jsonData["storage"][unit.sid];
        JsonData gameDataForThisPetItemLvl = GameData.instance.jsonData["storage"][unit.sid]["level"];

        // One indicator per key under "level", in JSON key order; key "1" gives levelNum 0 and
        // takes indicatorBaseValues[0].name.
        foreach (string levelKey in gameDataForThisPetItemLvl.Keys)                                                             
        {
            int levelNum = int.Parse(levelKey) - 1;                                                                                 
            PetIndicator petIndicator = CreatePetIndicator(gameDataForThisPetItemLvl[levelKey],
                                                           gameDataForThisPetItem["reward"]["1"], levelNum);
            indicators.Add(petIndicator);
        }
        return indicators;
    }

    private PetIndicator CreatePetIndicator(JsonData level, JsonData reward, int levelNum)
    {
        // startValue is not set here; the real value is assigned afterwards by ParsePetIndicators.
        PetIndicatorValues values = new PetIndicatorValues
        {
            name = indicatorBaseValues[levelNum].name,
            timeBetweenRewardUpdates = float.Parse(reward["yellow"]["interval"].ToString()),
            timeBetweenDecreases = float.Parse(level["decrease"]["time"].ToString()),
            decreasePercent = float.Parse(level["decrease"]["percent"].ToString())
        };

        return new PetIndicator(values);
    }

    private bool DoesPetHaveSave()
    {
        // Too few slots means no full save exists, so every indicator gets its default.
        if (unit.unitData.formulaId.Count < numberOfElemInFormulaId)
            return false;

        return ValidateIndicatorValues(petIndicators);
    }

    /// <summary>
    /// Checks only the first N slots; a single non-integer slot makes all indicators fall back to
    /// defaults.
    /// </summary>
    private bool ValidateIndicatorValues(List<PetIndicator> petIndicators)
    {
        int test;
        for (int i = 0; i < petIndicators.Count; i++)
        {
            if (!int.TryParse(unit.unitData.formulaId[i].ToString(), out test))
                return false;
        }
        return true;
    }

    private void SetIndicatorValusFormSave()
    {
        for (int i = 0; i < petIndicators.Count; i++)
        {
            // Goes through the Value setter, so the value is clamped to 0–100 and
            // OnIndicatorChanged fires.
            petIndicators[i].Value = int.Parse(unit.unitData.formulaId[i]);
        }
    }

    private void SetDefaultIndicatorValues()
    {
        for (int i = 0; i < petIndicators.Count; i++)
        {
            petIndicators[i].Value = indicatorBaseValues[i].startValue;
        }
    }

    private Dictionary<RewardType, Dictionary<int, int>> ParseRewardsDic()
    {
        Dictionary<RewardType, Dictionary<int, int>> rewardsDictionaries = new Dictionary<RewardType, Dictionary<int, int>>();

        JsonData gameDataForThisPetItemLevel = GameData.instance.jsonData["storage"][unit.sid]["reward"]["1"];

        // Keys such as "green", "mixed" and "yellow"; any other key maps to RewardType.none, and a
        // second unmapped key would make Add throw a duplicate-key error.
        foreach (string levelKey in gameDataForThisPetItemLevel.Keys)
        {
            RewardType rewardType = GetRewardType(levelKey);
            Dictionary<int, int> rewardDic = GetRewardDic(gameDataForThisPetItemLevel[levelKey]["materials"]);
            rewardsDictionaries.Add(rewardType, rewardDic);
        }

        return rewardsDictionaries;
    }

    private RewardType GetRewardType(string type)
    {
        RewardType rewardType = RewardType.none;
        switch (type)
        {
            case "green":
                rewardType = RewardType.green;
                break;
            case "mixed":
                rewardType = RewardType.mixed;
                break;
            case "yellow":
                rewardType = RewardType.yellow;
                break;
        }
        return rewardType;
    }

    private Dictionary<int, int> GetRewardDic(JsonData jsonData)
    {
        Dictionary<int, int> rewardDic = new Dictionary<int, int>();

        foreach (string key in jsonData.Keys)
        {
            // Both the material id key and its amount must be integer text, or int.Parse throws.
            rewardDic.Add(int.Parse(key), int.Parse(jsonData[key].ToString()));
        }
        return rewardDic;
    }

    private Dictionary<int, int> ParseRewardsToCollectDictionary()
    {
        if (IsRewardToCollectDictionaryInJson())
        {
            return ParseRewardsToCollectDicFormFormulaId();
        }
        else
        {
            return CreateNewRewardsToCollectDic();
        }
    }

    private bool IsRewardToCollectDictionaryInJson()
    {
        // There is no saved dictionary when the list holds no slot past the indicators, or when
        // the last slot is empty.
        return !(unit.formulaId.Count <= petIndicators.Count || unit.formulaId[unit.formulaId.Count - 1].ToString() == string.Empty);
    }

    private Dictionary<int, int> ParseRewardsToCollectDicFormFormulaId()
    {
        Dictionary<int, int> rewards = new Dictionary<int, int>();

        string jsonString = unit.formulaId[unit.formulaId.Count - 1];

        JsonData jsonDataString = JsonMapper.ToObject(jsonString);

        // Each property name is a material id and must parse as an int; each value is read as an
        // int amount.
        foreach (string KeyOrResource in jsonDataString.Keys)
        {
            rewards.Add(int.Parse(KeyOrResource), jsonDataString.GetInt(KeyOrResource));
        }
        return rewards;
    }

    private Dictionary<int, int> CreateNewRewardsToCollectDic()
    {
        return new Dictionary<int, int>();
    }

    private int ParcePreviousRewardUpdateTime()
    {
        if (IsPreviousRewardUpdateTimeInJson())
        {
            return int.Parse(unit.formulaId[unit.formulaId.Count - 3]);
        }
        else
        {
            // With no saved time, the current time is used, so no missed intervals are replayed
            // for this timer.
            return UnixTime.instance.GetNowTime();
        }
    }

    private bool IsPreviousRewardUpdateTimeInJson()
    {
        // Requires the full N+3 layout and a non-empty third-from-last slot before int.Parse is
        // attempted.
        return !(unit.formulaId.Count < petIndicators.Count + 3
            || unit.formulaId[unit.formulaId.Count - 3].ToString() == null
            || unit.formulaId[unit.formulaId.Count - 3].ToString() == string.Empty);
    }

    private int ParcePreviousDecreaceTime()
    {
        if (IsPreviousUpdateTimeInJson())
        {
            return int.Parse(unit.formulaId[unit.formulaId.Count - 2]);
        }
        else
        {
            return UnixTime.instance.GetNowTime();
        }
    }

    private bool IsPreviousUpdateTimeInJson()
    {
        // Same rule as IsPreviousRewardUpdateTimeInJson, applied to the second-from-last slot.
        return !(unit.formulaId.Count < petIndicators.Count + 3
            || unit.formulaId[unit.formulaId.Count - 2].ToString() == null
            || unit.formulaId[unit.formulaId.Count - 2].ToString() == string.Empty);
    }
}
