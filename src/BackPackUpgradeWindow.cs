/*
 * Upgrades the backpack to its next level. The cost for the next level is read from the "obj"
 * section of the given data. It shows one construction item per required material, and the upgrade
 * button turns blue or grey depending on stock. Clicking takes the materials and upgrades the
 * backpack when they are all available, then closes the window either way.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BackPackUpgradeWindow : Window
{
	[SerializeField] private GameObject constructionItem;
	[SerializeField] private UISprite upgradeButtonSprite;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel buttonLabel;
	[SerializeField] private UILabel stageLabel;
	[SerializeField] private UILabel needLabel;

	private readonly List<ConstructionItem> _constructionItems = new List<ConstructionItem>();
	/// <summary>
	/// Maps storage id to required count for the next level. It is filled in Initialization and
	/// cleared on close.
	/// </summary>
	private readonly Dictionary<int, int> _need = new Dictionary<int, int>();

	public void Initialization(LitJson.JsonData data)
	{
		SetLocales(data);

		int nowLvl = SceneGameData.instance.backPackLevel;

		// Requirements are keyed by the target level. At backpack level 2 this reads key "3".
		LitJson.JsonData need = data["obj"][(nowLvl + 1).ToString()];

		foreach (string id in need.Keys)
		{
			int storageId = int.Parse(id);
			int count = int.Parse(need[id].ToString());
			_need.Add(storageId, count);

			GameObject go = NGUITools.AddChild(grid, constructionItem);
			ConstructionItem item = go.GetComponent<ConstructionItem>();
			item.Initialization(storageId, count);

			_constructionItems.Add(item);
			grid.GetComponent<UIGrid>().onCustomSort = Helper.SortUIGrid;
			objectsToClear.Add(go);
		}

		grid.GetComponent<UIGrid>().Reposition();

		// This keeps the button colour in step with stock changes. CloseWindow removes the handler
		// again.
		Stock.OnStockUpdate += CheckButtonColor;
		CheckButtonColor();
	}

	public void CheckButtonColor()
	{
		// A blue sprite means all of _need is in stock. Grey means something is missing.
		if (Stock.instance.CheckMaterial(_need, false))
		{
			upgradeButtonSprite.spriteName = "DonatbttnBlue";
			upgradeButtonSprite.GetComponentInParent<UIButton>().normalSprite = "DonatbttnBlue";
		}
		else
		{
			upgradeButtonSprite.spriteName = "GreyBttn";
			upgradeButtonSprite.GetComponentInParent<UIButton>().normalSprite = "GreyBttn";
		}
	}

	void SetLocales(LitJson.JsonData data)
	{
		titleLabel.text = GameData.instance.jsonData["storage"][765.ToString()]["title"].ToString();
		needLabel.text = Lang.localeDictionary["flash:1433345292234"];
		buttonLabel.text = Lang.localeDictionary["flash:1393580216438"];

		ShowLvlUp(data);
	}

	/// <summary>
	/// The maximum level is the last key under "obj". At level 2 with keys up to "5", the label
	/// shows "3/5".
	/// </summary>
	void ShowLvlUp(LitJson.JsonData data)
	{
		int maxLvl = 0;
		if(data.Keys.Contains("obj"))
		{
			var temp = data["obj"];
			if (temp != null)
			{
				maxLvl = int.Parse(temp.Keys.Last());
			}
		}
		int nowLvl = SceneGameData.instance.backPackLevel + 1;
		int lvl = maxLvl;
		stageLabel.text = Lang.localeDictionary["flash:1382952380233"] + " " + nowLvl + "/" + lvl;	
	}

	public override void Click()
	{
		SoundManager.Instance.PlaySingle("Click");
		StatData stat = new StatData()
		{
			StatType = StatisticType.actions,
			Controller = "backpack",
			Action = "upgrade"
		};
		// If the materials cannot all be taken, nothing is upgraded, but the window still closes
		// below.
		if (Stock.instance.TakeAll(_need, stat, false))
		{
			BackPack.UpgradeBackPack();
			ShipWindow window = WindowManager.instance.GetWindow<ShipWindow>();
			if (window)
			{
				window.CheckBackpackUpdate();
			}
		}
		CloseWindow(true);
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);

		if (contentParams.ContainsKey("data"))
		{
			this.Initialization(contentParams["data"] as LitJson.JsonData);
		}

		this.gameObject.transform.localScale = Vector3.one;
		this.GetComponent<TweenScale>().ResetToBeginning();
		this.GetComponent<TweenScale>().PlayForward();
	}

	public override void CloseWindow(bool CasscadeClose = false)
	{
		Stock.OnStockUpdate -= CheckButtonColor;

		_constructionItems.Clear();
		_need.Clear();
		ClearObjects();

		base.CloseWindow(CasscadeClose);
	}
}
