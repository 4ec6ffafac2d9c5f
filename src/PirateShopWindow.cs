using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PirateShopWindow : Window {
	[SerializeField] private UILabel windowTitle;
	[SerializeField] private UILabel coinsCount;
	[SerializeField] private UI2DSprite pearlSprite;
	[SerializeField] private GameObject valuableItem;
	[SerializeField] private GameObject buyedItem;
	[SerializeField] private UILabel _exchangePearle;
	private bool initialized;
	private List<string> sidsOfDailyShop;
	
	public void InitController() {
		if (!initialized) {
			sidsOfDailyShop = new List<string>();
			JsonData all = GameData.instance.jsonData["storage"];

			foreach (string sid in all.Keys) {
				if (all[sid].Keys.Contains("currency") && all[sid]["currency"] != null
						&& all[sid]["currency"].ToString() != string.Empty) {
					foreach (string cur in all[sid]["currency"].Keys) {
						if (cur == "3329") {
							bool pushed = false;
							for (int i = 0; i < sidsOfDailyShop.Count; i++) {
								if (int.Parse(all[sid]["currency"]["3329"].ToString()) >= 
										int.Parse(all[sidsOfDailyShop[i]]["currency"]["3329"].ToString())) {
									sidsOfDailyShop.Insert(i, sid);
									pushed = true;
									break;
								}
							}
							if (!pushed) {
								sidsOfDailyShop.Add(sid);
							}
						}
					}
				}
			}
			initialized = true;
		}
		InitWindow();
	}

	public void InitWindow() {
		windowTitle.text = Lang.localeDictionary["flash:1521734471364"];
		_exchangePearle.text = Lang.localeDictionary["flash:1521734808763"];
		
		coinsCount.text = Stock.instance.GetMaterialCount(Sid.Pearl).ToString();
		grid.GetComponentInParent<UIScrollView>().ResetPosition();
		grid.GetComponent<UIGrid>().Reposition();
		pearlSprite.sprite2D = SpriteManager.instance.GetSprite("3329");

		foreach (string sid in sidsOfDailyShop) {
			JsonData itemData = GameData.instance.jsonData["storage"][sid];
			if (itemData.Keys.Contains("currency") && !string.IsNullOrEmpty(itemData["currency"].ToString())) {
				GameObject go = NGUITools.AddChild(grid, valuableItem);
				int cost = int.Parse(itemData["currency"]["3329"].ToString());
				go.GetComponent<PearlItem>().Init(sid, cost);
				go.name = "Valuable Item " + cost;
				objectsToClear.Add(go);
			}
		}
		
		grid.GetComponentInParent<UIScrollView>().ResetPosition();
		grid.GetComponent<UIGrid>().Reposition();
		#if (UNITY_ANDROID || UNITY_IPHONE) && !UNITY_EDITOR
		grid.GetComponentInParent<UIScrollView>().enabled = sidsOfDailyShop.Count > 6 ? true : false;
		#endif
		Stock.OnStockUpdate += RefreshCoinsCount;
	}
	
	private void RefreshCoinsCount() {
		coinsCount.text = Stock.instance.GetMaterialCount(Sid.Pearl).ToString();
	}

	public void BuyItem(int sid, int cost, Transform itemTransform) {
		StatData analyticData = new StatData() {
			StatType = StatisticType.objects,
			Controller = "pirateshop",
			Action = "buy",
			Sid = sid.ToString()
		};
		
		if (!Stock.instance.Take(Sid.Pearl, cost, analyticData)) {
			return;
		}
		
		Stock.instance.Add(sid, 1);
		
		QuestManager.instance.CheckAction("eventshop", "buy", sid.ToString(), 1);
		UITreasure uitmp = UITreasure.CreateSpawner(itemTransform.position);
		uitmp.GenerateTreasure<UIDropItem>(sid, 1);
	}

	public override void OpenWindow(int id, Hashtable contentParams) {
		base.OpenWindow(id, null);
		
		InitController();
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false) {
		base.CloseWindow(CascadeClose);
		if (transform.localScale.x < 1f) {
			transform.localScale = Vector3.one;
		}

		ClearObjects();
		Stock.OnStockUpdate -= RefreshCoinsCount;
	}

	public void ToExchange() {
		WindowManager.instance.AddWindowToQueue<PirateExchangeWindow>();
		CloseWindow();
	}

	public void BuyPearl() {
		WindowManager.instance.helper.OpenPurchaseWindow(Sid.Pearl, WindowPriority.OverOtherWindows);
	}
}
