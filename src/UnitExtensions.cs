/*
 * Computes a unit's remaining production seconds, choosing a formula by the unit's crafted type.
 * Single units count down from crafted to now. Recipe units walk a queue of formula durations from
 * the elapsed time. Mining units scale per-item time by the capacity left. Units with no crafted
 * type report 0.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

public static class UnitExtensions
{
    private delegate int GetLeftTimeForCurrentRecipeDelegate(Unit unit);

    /// <summary>
    /// Captured once when the class is first initialized.
    /// </summary>
    private static readonly JsonData Data = GameData.instance.jsonData;

    private static bool GetLeftTimeForCurrentRecipe_Used = false;

    public static int GetLeftTimeForCurrentRecipe(this Unit unit)
    {
        var alghoritm = ChooseLeftTimeAlghoritm(unit);
        return alghoritm == null ? 0 : alghoritm(unit);
    }

    /// <summary>
    /// Here crafted is the finish time, so the result is crafted minus now.
    /// </summary>
    private static int SingleGetLeftTimeForCurrentRecipe(Unit unit)
    {
        var startTime = unit.crafted;
        var nowTime = UnixTime.instance.GetNowTime();
        var diffTime = startTime - nowTime;
        return diffTime;
    }

    /// <summary>
    /// Here crafted is the start of the queue: elapsed time is checked against the durations of all
    /// formulas in order.
    /// </summary>
    private static int RecipeGetLeftTimeForCurrentRecipe(Unit unit)
    {
        var startTime = unit.crafted;
        var nowTime = UnixTime.instance.GetNowTime();
        var diffTime = nowTime - startTime;
        var list = GetCraftedListDurations(unit);
        var timeLeft = GetTimeLeft(list, diffTime);

        GetLeftTimeForCurrentRecipe_Used = true;
        return timeLeft;
    }

    private static bool _First = false;
     
    /// <summary>
    /// Subtracts each duration from the elapsed time and returns the remainder of the first item
    /// still running, or 0 when all are done. For example, durations [60,120] and 90 elapsed give
    /// 90-60=30, then 30-120&lt;0, so 120-30=90 remains.
    /// </summary>
    private static int GetTimeLeft(System.Collections.Generic.IEnumerable<int> durList, int startDiff)
    {
        var leftTime = startDiff;
        foreach (var ts in durList)
        {
            var previousTime = leftTime;
            leftTime -= ts;
            if (leftTime >= 0)
                continue;

            _First = true;
            return ts-previousTime;
        }

        _First = true;
        return 0;
    }

    /// <summary>
    /// Returns 0 when the formula or its "time" field is missing from the crafting data.
    /// </summary>
    private static int GetTimeFromFormulaSid(JsonData craftingData, string formulaId)
    {
        if (!craftingData.Keys.Contains(formulaId))
        {
            return 0;
        }
        var formula = craftingData[formulaId];
        if (!formula.Keys.Contains("time"))
        {
            return 0;
        }
        var time = formula["time"].ToString();
        var timeInt = int.Parse(time);
        return timeInt;
    }

    private static System.Collections.Generic.List<int> GetCraftedListDurations(Unit unit)
    {
        var craftingData = Data["crafting"];
        return unit.formulaId.Select(formulaSid => GetTimeFromFormulaSid(craftingData, formulaSid)).ToList();
    }

    /// <summary>
    /// Reads time "tm" and count "cm" for level minus one, then takes the finish as crafted plus
    /// (tm/cm, an integer) times capacity. For example, tm 600 and cm 4 give 150 per item; capacity
    /// 3 gives 450, and crafted 1000 with now 1200 gives 250.
    /// </summary>
    private static int GetTimeForProductOneItem(Unit unit)
    {
        var sid = unit.sid;
        var unitLevel = unit.unitLevel;

        var currentLevel = unitLevel - 1;
        var capacity = unit.capacity;
        var crafted = unit.crafted;

        var timePath = "storage/"+sid+"/devel/req/"+currentLevel+"/tm";
        var timeData = Data.GetTokenData(timePath);
        if (timeData == null)
            return 0;
        var timeString = timeData.ToString();
        var time = int.Parse(timeString);

        var countPath = "storage/" + sid + "/devel/req/" + currentLevel + "/cm";
        var countData = Data.GetTokenData(countPath);
        var countString = countData.ToString();
        var count = int.Parse(countString);

        var leftItemsToProduct = capacity;
        var timeForOneItem = time/count;
        var leftProductionTime = timeForOneItem*leftItemsToProduct;
        var timeFromStartOfFirstIteration = leftProductionTime;
        var completeTime = crafted + timeFromStartOfFirstIteration;
        var now = UnixTime.instance.GetNowTime();
        var diffTime = completeTime - now;
        return diffTime;
    }

    /// <summary>
    /// None gives a null delegate, which the caller turns into 0; any other unlisted type throws.
    /// </summary>
    private static GetLeftTimeForCurrentRecipeDelegate ChooseLeftTimeAlghoritm(Unit unit)
    {
        GetLeftTimeForCurrentRecipeDelegate alghoritm = null;
        switch (unit.GetCraftedType())
        {
            case Unit.UnitCratedType.Recipe:
                alghoritm = RecipeGetLeftTimeForCurrentRecipe;
                break;
            case Unit.UnitCratedType.Single:
                alghoritm = SingleGetLeftTimeForCurrentRecipe;
                break;
            case Unit.UnitCratedType.Mining:
                alghoritm = GetTimeForProductOneItem;
                break;
            case Unit.UnitCratedType.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return alghoritm;
    }
}
