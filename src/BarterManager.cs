/*
 * Keeps a barter offer of five item ids with sold flags and a finish time. LoadManager restores it
 * from the user's Barter JSON or, on first run, draws items from quest_offers. After every quest
 * item is sold, the pool switches to offers for later draws. CreateNewItems builds a fresh
 * BarterDataSaves whose finish time is now plus the summed time of each chosen item. SaveSoldItem
 * marks sales and checks for quest completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class BarterManager : MonoBehaviour
{
	private static BarterManager _instance;

	[Header("Цена скипа времени за рубины: ")]
	public int skipGemsPrice = 3;

	[Header(" ")]
	private const int itemsCount = 5;

	private int requiredTime;
	private bool isQuestCompleted;
	private JsonData barterJsonData;
	private Dictionary<string, bool> _selectedItemsStates;

	[HideInInspector]
	public BarterDataSaves BarterData;

	public static BarterManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<BarterManager>();
			}
			return _instance;
		}
	}

	public void LoadManager()
	{
		LoadData();
	}

	/// <summary>
	/// Draws itemsCount distinct keys by removing each pick from the candidate list. It then
	/// insertion-sorts them by descending "order": orders [2,5,1] become [5,2,1], because at i=1
	/// the 2 is smaller than the 5 and is shifted right, while the 1 finds no smaller order before
	/// it and stays.
	/// </summary>
	private void SelectRandomItems()
	{
        var itemsForBarter = new List<string>();

        var itemsList = barterJsonData.Keys.ToList();
 		for (var i = 0; i < itemsCount; i++)
		{
			var item = itemsList[UnityEngine.Random.Range(0, itemsList.Count)];
			itemsForBarter.Add(item);
			itemsList.Remove(item);
		}
        for (var i = 1; i < itemsCount; i++)
        {
            for (var j = 0; j < i; j++)
            {
                if (int.Parse(barterJsonData[itemsForBarter[j]]["order"].ToString()) < int.Parse(barterJsonData[itemsForBarter[i]]["order"].ToString()))
                {
                    var savedItem = itemsForBarter[i];
                    for (var k = i; k > j; k--)
                    {
                        itemsForBarter[k] = itemsForBarter[k - 1];
                    }
                    itemsForBarter[j] = savedItem;
                    break;
                }
            }
        }
		// Every newly drawn item starts as unsold.
		_selectedItemsStates = new Dictionary<string, bool> ();
		foreach (var item in itemsForBarter)
		{
			_selectedItemsStates.Add(item, false);
		}
	}

	public void SaveSoldItem(string itemId)
	{
		// Ids outside the current offer are ignored; once the quest is completed, further sales
		// skip the completion check.
		if (!BarterData.selectedItemsStates.ContainsKey(itemId)) return;

		BarterData.selectedItemsStates[itemId] = true;

		if (!isQuestCompleted)
		{
			CheckQuestComplete();
		}
	}

	/// <summary>
	/// Completion needs every sold flag to be true. It then sets the saved flag, switches the pool
	/// to offers so the next CreateNewItems draws from it, and tells BarterWindow to refresh.
	/// </summary>
	private void CheckQuestComplete()
	{
		var _isQuestCompleted = true;
		foreach (var item in BarterData.selectedItemsStates.Keys)
        {
			if (!BarterData.selectedItemsStates[item])
			{
				_isQuestCompleted = false;
			}
		}
		isQuestCompleted = _isQuestCompleted;
		if (isQuestCompleted)
		{
			BarterData.isQuestCompleted = true;
			barterJsonData = GameData.instance.jsonData["barter"]["offers"];
			WindowManager.instance.GetWindow<BarterWindow>().RefreshItemsOnQuestComplete();
		}
	}

	/// <summary>
	/// Times are read from the current pool, e.g. 60+120+30+30+60 adds 300 to the current Unix
	/// time; the completion flag is carried over unchanged.
	/// </summary>
	public void CreateNewItems()
	{
		SelectRandomItems();
		requiredTime = 0;
		foreach (var item in _selectedItemsStates.Keys)
		{
			requiredTime += int.Parse(barterJsonData[item]["time"].ToString());
		}
        var newFinishTime = UnixTime.instance.GetNowTime() + requiredTime;
        BarterData = new BarterDataSaves(newFinishTime, isQuestCompleted, _selectedItemsStates);
	}

	private void LoadData()
	{
        JsonData parsedData = null;
        if (SceneGameData.instance.UserJson.Keys.Contains("Barter"))
        {
            parsedData = SceneGameData.instance.UserJson["Barter"];
        }
        ParseData(parsedData);
	}

    private static void ResetBarterUnitLevel()
    {
        Barter item = UnityEngine.Object.FindObjectOfType<Barter>();
        if (item != null)
        {
            item.ResetUnitLevel();
        }
    }

	/// <summary>
	/// With no saved data, this is the first barter: quest pool, quest not complete, and fresh
	/// items.
	/// </summary>
	private void ParseData(JsonData dataToParse)
	{
		if (dataToParse == null)
		{
            barterJsonData = GameData.instance.jsonData["barter"]["quest_offers"];
			isQuestCompleted = false;
            CreateNewItems();
			return;
		}

        barterJsonData = GameData.instance.jsonData["barter"]["offers"];


        var finishTime = int.Parse(dataToParse["finishTime"].ToString());
		isQuestCompleted = bool.Parse(dataToParse["isQuestCompleted"].ToString());
        // The pool follows the saved flag, so a player still on the quest keeps drawing from
        // quest_offers.
        barterJsonData = GameData.instance.jsonData["barter"][isQuestCompleted ? "offers" : "quest_offers"];
		// Rebuilds the sold map from the saved object, parsing each value's string form with
		// bool.Parse.
		var itemStates = (dataToParse["selectedItemsStates"].Keys).ToDictionary(item => item, item => bool.Parse(dataToParse["selectedItemsStates"][item].ToString()));

		BarterData = new BarterDataSaves(finishTime, isQuestCompleted, itemStates);
	}
}

/// <summary>
/// Keeps the dictionary reference it is given, so writes made through BarterData change the same
/// map that CreateNewItems built.
/// </summary>
public class BarterDataSaves
{
	public int finishTime;
	public bool isQuestCompleted;
	public Dictionary<string, bool> selectedItemsStates;

	public BarterDataSaves(int FinishTime, bool IsQuestCompleted, Dictionary<string, bool> SelectedItemsState)
	{
		finishTime = FinishTime;
		isQuestCompleted = IsQuestCompleted;
		selectedItemsStates = SelectedItemsState;
	}
}
