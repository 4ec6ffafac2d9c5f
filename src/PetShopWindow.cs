using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetShopWindow : Window {
	[SerializeField] private UILabel windowTitle;
	[SerializeField] private UILabel coinsCount;
	[SerializeField] private UI2DSprite pearlSprite;
	[SerializeField] private GameObject valuableItem;
	private bool initialized;
	public static List<string> sidsOfDailyShop { get; private set; }

	public void InitController() {
		if (!initialized) {
			sidsOfDailyShop = new List<string>();
			JsonData all = GameData.instance.jsonData["storage"];

			foreach (string sid in all.Keys) {
				if (all[sid].Keys.Contains("currency") && all[sid]["currency"] != null
				     && all[sid]["currency"].ToString() != string.Empty) {
					foreach (string cur in all[sid]["currency"].Keys) {
						if (cur == "3643") {
							bool pushed = false;
							for (int i = 0; i < sidsOfDailyShop.Count; i++) {
								if (int.Parse(all[sid]["currency"]["3643"].ToString()) >=
								    int.Parse(all[sidsOfDailyShop[i]]["currency"]["3643"].ToString())) {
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

			for (int i = 3; i < 6; i++) {
				string tmp = sidsOfDailyShop[i];
				sidsOfDailyShop[i] = sidsOfDailyShop[i + 3];
				sidsOfDailyShop[i + 3] = tmp;
			}

			initialized = true;
		}
		InitWindow();
	}

	public void InitWindow() {
		windowTitle.text = Lang.localeDictionary["flash:1382952379765"];
		coinsCount.text = Stock.instance.GetMaterialCount(Sid.DinoCoin).ToString();
		grid.GetComponentInParent<UIScrollView>().ResetPosition();
		grid.GetComponent<UIGrid>().Reposition();
		pearlSprite.sprite2D = SpriteManager.instance.GetSprite("3643");

		foreach (string sid in sidsOfDailyShop) {
			JsonData itemData = GameData.instance.jsonData["storage"][sid];
			if (itemData.Keys.Contains("currency") && !string.IsNullOrEmpty(itemData["currency"].ToString())) {
				GameObject go = NGUITools.AddChild(grid, valuableItem);
				int cost = int.Parse(itemData["currency"]["3643"].ToString());
				go.GetComponent<PetShopItem>().Init(sid, cost);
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
		coinsCount.text = Stock.instance.GetMaterialCount(Sid.DinoCoin).ToString();
	}

	public void BuyItem(int sid, int cost, PetShopItem item) {
		if (Stock.instance.Take(Sid.DinoCoin, cost)) {
			Stock.instance.Add(sid, 1);
			AddToStatistic(cost);
			QuestManager.instance.CheckAction("eventshop", "buy", sid.ToString(), 1);
			UITreasure uitmp = UITreasure.CreateSpawner(item.transform.position);
			uitmp.GenerateTreasure<UIDropItem>(sid, 1);
			if(sid == 3647) {
				EventsManager.Instance.petMaterialData.isMainGoldenBuy = true;
				item.Disable();
			}
		} else {
			BuyDinoCoin();
		}
	}

	private void AddToStatistic(int count) {
		StatData analyticData = new StatData() {
			StatType = StatisticType.objects,
			Controller = "shop",
			Action = "buy",
			Sid = "3643"
		};
		StatisticsCollector.instance.AddToStat(analyticData, count, "3643");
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

	public void BuyDinoCoin() {
		WindowManager.instance.helper.OpenPurchaseWindow(Sid.DinoCoin, WindowPriority.OverOtherWindows);
	}

	public void ScrollRight() {
		scrollView.GetComponent<UIScrollView>().Scroll(3.7f);
	}
	
	public void ScrollLeft() {
		scrollView.GetComponent<UIScrollView>().Scroll(-3.7f);
	}
}
