/*
 * Shows the materials a unit needs for its next level and upgrades it either from stock or by
 * paying gems for what is missing. OpenWindow passes the unit's JSON and the Unit to
 * Intialization. That builds one ConstructionItem per required material, fills _need and
 * subscribes CheckButtonState to stock updates, so the buttons follow the stock while the window
 * is open. Click, or the gem confirmation, ends in FinishUpgrade, which takes _need from the
 * stock, starts the unit's work and closes. CloseWindow unsubscribes and clears _need and the item
 * list, so the next open starts empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class ConstructWindow : Window, IButtonTip {
	[SerializeField]
	private GameObject backgroundGold;
	[SerializeField]
	private GameObject gemsUpButton;
	[SerializeField]
	private GameObject simpleUpButton;
	[SerializeField]
	private GameObject expGo;
	[SerializeField]
	private GameObject coinGo;	
	[SerializeField]
	private GameObject constructionItem;
	[SerializeField]
	private UI2DSprite buildingSprite;
	[SerializeField]
	private UISprite leftDecor;
	[SerializeField]
	private UISprite rightDecor;
	[SerializeField]
	private UILabel buttonRubyLabel;
	[SerializeField]
	private UILabel buttonRubyCost;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel descriptionLabel;
    [SerializeField]
    private UILabel buildLabel;
    [SerializeField]
    private UILabel rewardTitleLabel;

	private Unit _unit;
	private int _gemsNeed;
	
	private readonly List<ConstructionItem> _constructionItems = new List<ConstructionItem>();
    private readonly Dictionary<int, int> _need = new Dictionary<int, int>();
	private int _itemsCount;

	/// <summary>
	/// Requirements come from unitData["obj"] under the key for the next level. For example, a
	/// level 2 unit reads "3". Each entry maps a material sid to its required count. _need.Add
	/// throws on a key already present, so _need must have been cleared by CloseWindow.
	/// </summary>
	private void Intialization(JsonData unitData, Unit unit) {
		_unit = unit;
        var level = _unit.unitLevel;
		var data = unitData["obj"][(level + 1).ToString()];
		_itemsCount = 0;
		foreach (string key in data.Keys) {
            int sid = int.Parse(key);
            int shortage = int.Parse(data[key].ToString());
			_need.Add(sid, shortage);
            GameObject item = NGUITools.AddChild(grid, constructionItem);
			ConstructionItem constructionComp = item.GetComponent<ConstructionItem>();
			constructionComp.Initialization(sid, shortage);
			_constructionItems.Add(constructionComp);
			_itemsCount ++;
			grid.GetComponent<UIGrid>().onCustomSort = Helper.SortUIGrid;
            objectsToClear.Add(item);
		}
		grid.GetComponent<UIGrid>().Reposition();

		SetBasicSettings(unitData);
		ResetSpringPanel(0.0f);
		SetBackgroundSize(_itemsCount);
		Stock.OnStockUpdate += CheckButtonState;
		CheckButtonState();
	}

	private void SetBasicSettings(JsonData data) {		
        // Units of type "qboss" use different texts for the build and gem buttons.
        buildLabel.text = Lang.localeDictionary[_unit.type != "qboss" ? "flash:1382952379806" : "flash:1427966073897"];
		buttonRubyLabel.text = Lang.localeDictionary[_unit.type != "qboss" ? "flash:1393580216438" : "flash:1427966073897"];
		rewardTitleLabel.text = Lang.localeDictionary["flash:1382952380000"];
		titleLabel.text = GameData.instance.jsonData["storage"][_unit.sid]["title"].ToString();
		int sid = int.Parse(_unit.sid);
		buildingSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
		if (data.Keys.Contains("rew")) {
			// The reward entry is looked up by the current level index, not the next level's key.
			var reward = data["rew"][_unit.unitLevel];
			if (reward != null) {
				bool containsExp = reward.Keys.Contains(((int)AppShared.CurrenciesEnum.EXP).ToString());
				NGUITools.SetActive(expGo, containsExp);
				if (containsExp) {
					expGo.GetComponentInChildren<UILabel>().text = "x" + reward[((int)AppShared.CurrenciesEnum.EXP).ToString()];
				}
                // Coins are shown only when the reward has them and more than two materials are
                // listed.
                bool containsCoins = reward.Keys.Contains(((int)AppShared.CurrenciesEnum.COINS).ToString()) && _itemsCount > 2;
				NGUITools.SetActive(coinGo, containsCoins);
				if (containsCoins) {
                    coinGo.GetComponentInChildren<UILabel>().text = "x" + reward[((int)AppShared.CurrenciesEnum.COINS).ToString()];
				}
			}
		} else {
			NGUITools.SetActive(expGo, false);
			NGUITools.SetActive(coinGo, false);
		}
		ShowBuildLevelLabel();
	}

	private void SetBackgroundSize (int itemsCount) {
		UIWidget bgwidget = Background.GetComponent<UIWidget>();	
		// Height stays 486. Widths are 645 for one or two items, 686 for three or any other count,
		// and 859 for four.
		switch (itemsCount) {
		case 1:
			bgwidget.SetDimensions(645, 486);
			break;
		case 2:
			bgwidget.SetDimensions(645, 486);
			break;
		case 3:
			bgwidget.SetDimensions(686, 486);
			break;
		case 4:
			bgwidget.SetDimensions(859, 486);
			break;
		default:
			bgwidget.SetDimensions(686, 486);
			break;
		}
	}

	private void ShowBuildLevelLabel() {
		int currentUnitLvl = _unit.unitLevel;
		int nextLvlNum = currentUnitLvl + 1;
		int productOpenLvl = _unit.openProductLevel;
        // For example, a level 2 unit whose openProductLevel is 5 shows " 3/5" after the localized
        // text.
        descriptionLabel.text = Lang.localeDictionary["flash:1382952380233"] + " " + nextLvlNum + "/" + productOpenLvl;
	}

	public void CheckButtonState () {
        // With enough stock the plain upgrade button is shown. Otherwise the gem button is shown
        // and its cost is recomputed.
        if (Stock.instance.CheckMaterial(_need, false)) {
			NGUITools.SetActive(backgroundGold, true);
			NGUITools.SetActive(simpleUpButton, true);
			NGUITools.SetActive(gemsUpButton, false);
		} else {
			NGUITools.SetActive(simpleUpButton, false);
			NGUITools.SetActive(gemsUpButton, true);
			CheckQuickBuildCost();
		}
	}

	private void CheckQuickBuildCost () {
		_gemsNeed = 0;
		bool isValidGems = true;
		// A null price marks that item as not buyable with gems. The gold background is then
		// hidden, but the other prices are still summed. For example, prices 10, null and 5 show
		// 15 with the background off.
		foreach (int? price in _constructionItems.Select(item => item.GetGemsPrice()))
		{
			if (price == null)
			{
				isValidGems = false;
				continue;
			}
			_gemsNeed += (int)price;
		}
		NGUITools.SetActive(backgroundGold,isValidGems);
		buttonRubyCost.text = _gemsNeed.ToString();
	}

	public void BuildPerGems () {
        // Without enough CH the purchase flow opens. Otherwise a confirm window opens that calls
        // ConfirmedBuildPerGems on yes.
        if (Stock.instance.GetMaterialCount((int)AppShared.CurrenciesEnum.CH) < _gemsNeed)
        {
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows((int)AppShared.CurrenciesEnum.CH,
                WindowPriority.Count);
        }
        else
        {			
			WindowManager.instance.helper.OpenConfirmWindow(ConfirmedBuildPerGems, (int)AppShared.CurrenciesEnum.CH, _gemsNeed);			
		}
	}

	public override void Click () {
        SoundManager.Instance.PlaySingle("Click");
		if (_unit.sid == "3381") {
			QuestManager.instance.CheckAction ("building", "upgrade", "3381", 1);
		}
		if (_unit.sid == "3380") {
			QuestManager.instance.CheckAction ("building", "upgrade", "3380", 1);
		}
        // The quest checks above fire even when the upgrade goes down the gem path.
        if (!Stock.instance.CheckMaterial(_need, false))
        {
            BuildPerGems();
            return;
        }
        Treasures.instance.GenerateFallingObjects(_need, _unit.gameObject);
		FinishUpgrade();
	}

	public void ConfirmedBuildPerGems() {
        // Each item's insufficient pair is subtracted from _need, so the stock is charged only the
        // rest. For example, 10 needed minus 6 leaves 4. Entries at zero or below are dropped, and
        // the gem cost is added as CH.
        foreach (var item in _constructionItems)
        {
            var insufficientResource = item.GetInsufficientResource();
            if (!_need.ContainsKey(insufficientResource.Key)) continue;
            _need[insufficientResource.Key] = _need[insufficientResource.Key] - insufficientResource.Value;
            if (_need[insufficientResource.Key] <= 0)
            {
                _need.Remove(insufficientResource.Key);
            }
        }
	    _need.Add((int)AppShared.CurrenciesEnum.CH, _gemsNeed);
        FinishUpgrade();
	}

    private void FinishUpgrade()
    {
        var statData = new StatData
        {
            StatType = StatisticType.objects,
            Controller = _unit.type,
            Action = "construct",
            Sid = _unit.sid
        };
        // The work start and the quest update happen only if TakeAll succeeds. The window closes
        // with a cascade in either case.
        if (Stock.instance.TakeAll(_need, statData, false))
        {
            int time = UnixTime.instance.GetNowTime();
            _unit.StartWork(time, 0, "0");
            QuestManager.instance.CheckAction(_unit.type, "upgrade", _unit.sid, 1);
        }

        CloseWindow(true);
    }

	public GameObject GetButtonForTip
	{
		get { return simpleUpButton; }
	}

    public override void OpenWindow(int id, Hashtable contentParams = null) {
        base.OpenWindow(id, null);

        JsonData data = contentParams["data"] as JsonData;
        Unit currentUnit = contentParams["currentUnit"] as Unit;
        Intialization(data, currentUnit);
    }

    /// <summary>
    /// Unsubscribing here pairs with the subscription made in Intialization. Clearing _need and
    /// _constructionItems lets the next open add the same sids again.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false) {
		Stock.OnStockUpdate -= CheckButtonState;		
		NGUITools.SetActive(expGo,false);
		if (transform.localScale.x < 1.0f)	{
			transform.localScale = Vector3.one;
		}
        _need.Clear();
        _constructionItems.Clear();
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
