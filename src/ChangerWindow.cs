/*
 * Upgrades a Changer unit by one level and lets the player pick, from headsList, the head to store
 * for the current level. OpenWindow takes the unit from contentParams["changerRef"] and closes at
 * once if unitLevel has already reached openProductLevel. Otherwise Initialization reads the
 * unit's "storage" JSON: next-level material costs go into _need, one ConstructionItem each, and
 * current-level rewards go into _reward. CheckButtonState, rerun on every Stock.OnStockUpdate,
 * shows the plain button when stock covers _need and the gem button otherwise. Both buy paths end
 * in FinishUpgrade, which takes the cost, stores the head, raises the level, grants rewards and
 * closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class ChangerWindow : Window
{
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel buttonRubyCost;
	[SerializeField] private UILabel rewardLabel;
	[SerializeField] private UILabel title;
	[SerializeField] private UILabel buildForLabel;

	[SerializeField] private GameObject constructionItem;
	[SerializeField] private GameObject rewardItem;
	[SerializeField] private GameObject backgroundGold;
	[SerializeField] private GameObject gemsUpButton;
	[SerializeField] private GameObject simpleUpButton;
	[SerializeField] private UISprite headSprite;
	[SerializeField] private GameObject leftArrowGlow;
	[SerializeField] private GameObject rightArrowGlow;
	[SerializeField] private GameObject rewGrid;

	/// <summary>
	/// Initialization removes each head the unit already uses, so only unused heads can be chosen;
	/// this class never adds any back.
	/// </summary>
	[SerializeField] private List<Changer.Heads> headsList;

	private List<ConstructionItem> _constructionItems = new List<ConstructionItem>();
	private List<ChangerRewardItem> _changerRewardItems = new List<ChangerRewardItem>();

	private int _itemsCount;
	/// <summary>
	/// Material sid to amount for the next level. ConfirmedBuildPerGems rewrites it to the part the
	/// stock covers plus the gem cost.
	/// </summary>
	private Dictionary<int, int> _need = new Dictionary<int, int>();
	private Dictionary<int, int> _reward = new Dictionary<int, int>();
	/// <summary>
	/// Sum of the known gem prices of the construction items, set by CheckQuickBuildCost.
	/// </summary>
	private int _gemsNeed;
	private Changer unitReference;
	private JsonData unitJson;
	private Changer.Heads chosenHead;

	private int currentHeadNumber;

	private void SetArrowGlow(bool isShow = false)
	{
		leftArrowGlow.SetActive(isShow);
		rightArrowGlow.SetActive(isShow);
	}

	/// <summary>
	/// With no flag the index resets to 0. Left steps back and right steps forward, both wrapping:
	/// with 3 heads, left from 0 gives 2 and right from 2 gives 0. headsList must not be empty, or
	/// indexing throws.
	/// </summary>
	private void SetHeadOnWindow(bool isLeftClick = false, bool isRightClick = false)
	{
		if (!isLeftClick && !isRightClick)
		{
			currentHeadNumber = 0;
		}

		if (isLeftClick)
		{
			currentHeadNumber--;
			if (currentHeadNumber < 0)
			{
				currentHeadNumber = headsList.Count - 1;
			}
		}

		if (isRightClick)
		{
			currentHeadNumber++;
			if (currentHeadNumber > headsList.Count - 1)
			{
				currentHeadNumber = 0;
			}
		}

		chosenHead = headsList[currentHeadNumber];
		// The enum value is concatenated by its name into the sprite name.
		headSprite.spriteName = "Totem_heads_" + headsList[currentHeadNumber];
		headSprite.MakePixelPerfect();
	}

	public void OnLeftArrowClick()
	{
		SetHeadOnWindow(true);
		// Each head change reports a "change" action for this unit and turns off the arrow glow.
		QuestManager.instance.CheckAction(unitReference.type, "change", unitReference.sid, 1);
		SetArrowGlow(false);
	}

	public void OnRightArrowClick()
	{
		SetHeadOnWindow(false, true);
		QuestManager.instance.CheckAction(unitReference.type, "change", unitReference.sid, 1);
		SetArrowGlow(false);
	}

	protected override void Initialization()
	{
		if (QuestManager.instance.openQuests.ContainsKey("1358"))
		{
			SetArrowGlow(true);
		}
		
		rewardLabel.text = Lang.localeDictionary["flash:1382952380000"];
		// Done before SetHeadOnWindow so the first head shown is one the unit doesn't already
		// have.
		foreach (var variableHead in unitReference.headsList)
		{
			if (headsList.Contains(variableHead))
			{
				headsList.Remove(variableHead);
			}
		}

		SetHeadOnWindow();
		unitJson = GameData.instance.jsonData["storage"][unitReference.sid];
		title.text = Lang.localeDictionary[unitJson["title"].ToString()];
		int lvl = unitReference.unitLevel;
		// Costs come from the next level as a string key; at level 2 this reads obj["3"].
		JsonData data = unitJson["qdevel"]["obj"][(lvl + 1).ToString()];

		_itemsCount = 0;

		// _need.Add throws on a sid already present, so _need must be empty on entry; CloseWindow
		// clears it.
		foreach (string key in data.Keys)
		{
			int sid = int.Parse(key);
			int value = int.Parse(data[key].ToString());
			_need.Add(sid, value);
			GameObject constructionGameObject = NGUITools.AddChild(grid, this.constructionItem);
			ConstructionItem constructionItem = constructionGameObject.GetComponent<ConstructionItem>();
			constructionItem.Initialization(sid, value);
			_constructionItems.Add(constructionItem);
			_itemsCount++;
			grid.GetComponent<UIGrid>().onCustomSort = Helper.SortUIGrid;
			objectsToClear.Add(constructionGameObject);
		}

		grid.GetComponent<UIGrid>().Reposition();

		SetBasicSettings(unitJson);
		// Must be paired with the removal in CloseWindow, or a closed window keeps reacting to
		// stock changes.
		Stock.OnStockUpdate += CheckButtonState;
		CheckButtonState();
	}

	private void SetBasicSettings(JsonData data)
	{
		buildForLabel.text = Lang.localeDictionary["flash:1382952379806"];
		int unitSid = int.Parse(unitReference.sid);
		data = data["qdevel"];
		_reward = new Dictionary<int, int>();
		if (data.Keys.Contains("rew"))
		{
			// Rewards are indexed by the current level as a number, while costs use the next level
			// as a string key.
			JsonData rew = data["rew"][unitReference.unitLevel];
			if (rew != null)
			{
				foreach (string key in rew.Keys)
				{
					int sid = int.Parse(key);
					int value = int.Parse(rew[key].ToString());
					_reward.Add(sid, value);
					GameObject rewObject = NGUITools.AddChild(rewGrid, rewardItem);
					var changerRewardItem = rewObject.GetComponent<ChangerRewardItem>();
					changerRewardItem.Initialization(sid, value);
					_changerRewardItems.Add(changerRewardItem);
					rewGrid.GetComponent<UIGrid>().onCustomSort =
						Helper.SortUIGrid;
					objectsToClear.Add(rewObject);
				}

				rewGrid.GetComponent<UIGrid>().Reposition();
			}
		}

		ShowBuildLevelLabel();
	}

	private void ShowBuildLevelLabel()
	{
		var curUnitLevel = unitReference.unitLevel;
		var curProdLevel = curUnitLevel;
		var openProdLevel = unitReference.openProductLevel;

		levelLabel.text = Lang.localeDictionary["flash:1382952380233"] + ' ' + curProdLevel + "/" + openProdLevel;
	}

	/// <summary>
	/// When stock falls short, the gem button shows the summed gem price instead of the plain
	/// button.
	/// </summary>
	public void CheckButtonState()
	{
		if (Stock.instance.CheckMaterial(_need, false))
		{
			NGUITools.SetActive(backgroundGold, true);
			NGUITools.SetActive(simpleUpButton, true);
			NGUITools.SetActive(gemsUpButton, false);
		}
		else
		{
			NGUITools.SetActive(simpleUpButton, false);
			NGUITools.SetActive(gemsUpButton, true);
			CheckQuickBuildCost();
		}
	}

	/// <summary>
	/// For example, item prices 5, null and 7 give _gemsNeed 12 and haveNull true, so the label
	/// shows 12 and backgroundGold is hidden.
	/// </summary>
	private void CheckQuickBuildCost()
	{
		_gemsNeed = 0;
		bool haveNull = false;

		foreach (int? itemCost in _constructionItems.Select(item => { return item.GetGemsPrice(); }))
		{
			if (itemCost == null)
			{
				haveNull = true;
			}
			else
			{
				_gemsNeed += itemCost.Value;
			}
		}

		NGUITools.SetActive(backgroundGold, !haveNull);
		buttonRubyCost.text = _gemsNeed.ToString();
	}

	/// <summary>
	/// With too few gems it opens the purchase windows; otherwise a confirm window calls
	/// ConfirmedBuildPerGems.
	/// </summary>
	public void BuildPerGems()
	{
		if (Stock.instance.GetMaterialCount(Sid.Gem) < _gemsNeed)
		{
			WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
		}
		else
		{
			WindowManager.instance.helper.OpenConfirmWindow(ConfirmedBuildPerGems, Sid.Gem, _gemsNeed);
		}
	}

	/// <summary>
	/// With all materials in stock, it plays the falling-objects effect for _need and upgrades;
	/// otherwise it takes the gem path.
	/// </summary>
	public override void Click()
	{
		SoundManager.Instance.PlaySingle("Click");

		bool haveMaterials = Stock.instance.CheckMaterial(_need, false);

		if (!haveMaterials)
		{
			BuildPerGems();
			return;
		}


		Treasures.instance.GenerateFallingObjects(_need, unitReference.gameObject);
		FinishUpgrade();
	}


	/// <summary>
	/// Lowers each cost by the amount the item reports as missing, drops entries at 0 or below,
	/// then adds the gem cost. For example, 10 wood with 4 missing becomes 6 wood plus gems. Add
	/// throws if _need already holds Sid.Gem.
	/// </summary>
	public void ConfirmedBuildPerGems()
	{
		foreach (ConstructionItem item in _constructionItems)
		{
			var needKeyValuePair = item.GetInsufficientResource();
			if (!_need.ContainsKey(needKeyValuePair.Key))
			{
				continue;
			}

			int tmp = _need[needKeyValuePair.Key] - needKeyValuePair.Value;
			_need[needKeyValuePair.Key] = tmp;
			if (_need[needKeyValuePair.Key] <= 0)
			{
				_need.Remove(needKeyValuePair.Key);
			}
		}

		_need.Add(Sid.Gem, _gemsNeed);
		FinishUpgrade();
	}

	/// <summary>
	/// The level changes only when TakeAll succeeds, but the window closes either way.
	/// </summary>
	void FinishUpgrade()
	{
		StatData stat = new StatData
		{
			StatType = StatisticType.objects,
			Controller = unitReference.type,
			Action = "construct",
			Sid = unitReference.sid
		};

		if (Stock.instance.TakeAll(_need, stat, false))
		{
			// At level 2 the chosen head goes to headsList[2] and the level becomes 3; if
			// openProductLevel is 3, slot 3 is then set to Owl.
			unitReference.headsList[unitReference.unitLevel] = chosenHead;

			if (unitReference.unitLevel <= unitReference.openProductLevel)
				unitReference.unitLevel++;

			if (unitReference.unitLevel == unitReference.openProductLevel)
			{
				unitReference.headsList[unitReference.unitLevel] = Changer.Heads.Owl;
			}

			int buildTime = UnixTime.instance.GetNowTime();

			QuestManager.instance.CheckAction(unitReference.type, "upgrade", unitReference.sid, 1);

			Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(_reward,
				unitReference.transform.position, true));
			Stock.instance.AddAll(_reward);
		}

		CloseWindow(true);
	}

	public GameObject GetButtonForTip
	{
		get { return simpleUpButton; }
	}

	/// <summary>
	/// Without a "changerRef" entry it returns with nothing initialized. A unit already at
	/// openProductLevel closes the window at once.
	/// </summary>
	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);

		if (contentParams == null || !contentParams.ContainsKey("changerRef"))
		{
			return;
		}

		unitReference = (Changer)contentParams["changerRef"];

		if (unitReference.unitLevel >= unitReference.openProductLevel)
		{
			CloseWindow(false);
			return;
		}

		Initialization();

		iTween.ScaleFrom(
			gameObject,
			iTween.Hash("scale", Vector3.zero, "time", 0.5f)
		);
	}

	/// <summary>
	/// UpdateHeads runs first so the unit shows any head change. This needs unitReference set and
	/// clears _need so the next Initialization can add to it again.
	/// </summary>
	public override void CloseWindow(bool CascadeClose = false)
	{
		unitReference.UpdateHeads();
		Stock.OnStockUpdate -= CheckButtonState;
		_need.Clear();
		_constructionItems.Clear();
		ClearObjects();
		base.CloseWindow(CascadeClose);
	}
}
