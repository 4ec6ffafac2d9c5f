/*
 * Drives the main top HUD: resource counters, level and progress bars, stock and collection badges
 * and the achievement pop-up. Start fills everything from Stock and User, then hooks Refresh to
 * Stock.OnStockUpdate. Refresh compares each amount with a cached old value and runs a two-second
 * count-up coroutine for each changed resource, replacing one already running for it. Icon
 * positions are cached two seconds after Start for GetPosition and GetPixelPosition. The
 * achievement count is read from prefs at start and saved on destroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SaveManagerNamespace;

public class TopPanel : MonoBehaviour, UserInterfacePanel {
	/// <summary>
	/// Running count-up coroutine per resource id; AddGamCoroutine keeps at most one per id and
	/// RefreshIter removes its entry when it ends.
	/// </summary>
	private readonly Dictionary<int, IEnumerator> gams_cor = new Dictionary<int, IEnumerator>();
	/// <summary>
	/// Building id to amount snapshot from the last stock check; UpdateStockBuildingsCounter
	/// compares against it to count only newly added buildings.
	/// </summary>
	private Dictionary<int, int> buildingsStockList = new Dictionary<int, int>();
	private static TopPanel _instance; // instance of panel

	[SerializeField] private QuestsPresenter questPresenter;
	[SerializeField] private SalesPresenter salesPresenter;
	[SerializeField] private FriendsPresenter friendsPresenter;

	[SerializeField] private GameObject getAchievementPanel;
	[SerializeField] private GameObject homeButton;
	[SerializeField] private GameObject coinsAnchor;
	[SerializeField] private GameObject gemsAnchor;
	[SerializeField] private GameObject expAnchor;
	[SerializeField] private GameObject energyAnchor;
	[SerializeField] private GameObject stockAnchor;
	[SerializeField] private GameObject collectionsAnchor;
	[SerializeField] private GameObject friendPanel;
	[SerializeField] private GameObject stopWorkButton;
	[SerializeField] private GameObject achCountObj;
	[SerializeField] private TweenPosition achievementTween;
	[SerializeField] private TweenPosition workersTween;
	[SerializeField] private PurchaseTip purchaseTip;
	[SerializeField] private AdsButton adsButton;

	// progress bars
	[SerializeField] private UISprite expProgressBar;
	[SerializeField] private UISprite energyProgressBar;
	// upper labels
	[SerializeField] private UILabel achievementLabel;
	[SerializeField] private UILabel getAchievementLabel;
	[SerializeField] private UILabel stopButtonLabel;
	[SerializeField] private UILabel friendsLabel;
	[SerializeField] private UILabel collectionsLabel;
	// bottom labels
	[SerializeField] private UILabel homeButtonLabel;
	[SerializeField] private UILabel mapLabel;
	[SerializeField] private UILabel stockLabel;
	[SerializeField] private UILabel shopLabel;
	
	// count of something
	[SerializeField] private UILabel achievementCountLabel;
	[SerializeField] private UILabel collectionsCounterLabel;
	[SerializeField] private UILabel stockCountLabel;
	// resources counter
	[SerializeField] private UILabel expLabel;
	[SerializeField] private UILabel energyLabel;
	[SerializeField] private UILabel coinsLabel;
	[SerializeField] private UILabel gemsLabel;
	[SerializeField] private UILabel workerLabel;
	[SerializeField] private UILabel workersEnergyLabel;

	[SerializeField] private UILabel userLevel;

	[SerializeField] private GameObject[] bottomGroupObjects;
	[SerializeField] private GameObject[] questsGroupObjects;

	/// <summary>
	/// World positions of the HUD anchors, and below them the same points in screen space; all are
	/// zero until FillPositions runs.
	/// </summary>
	private Vector3 coinsPos;
	private Vector3 gemsPos;
	private Vector3 expPos;
	private Vector3 energyPos;
	private Vector3 stockPos;
	private Vector3 collectionsPos;
	private Vector3 coinsPixelPos;
	private Vector3 gemsPixelPos;
	private Vector3 expPixelPos;
	private Vector3 energyPixelPos;
	private Vector3 stockPixelPos;
	private Vector3 collectionsPixelPos;

	/// <summary>
	/// Last values shown or being animated to, which Refresh compares against. The two limit fields
	/// are not set by InitRefresh and start at 0.
	/// </summary>
	private int gemsOld;
	private int workersEnergyOld;
	private int coinsOld;
	private int expOld;
	private int expLimitOld;
	private int energyOld;
	private int energyLimitOld;
	
	private Camera uiCamera;

	private Tip arrowTip;
	private int achCount;
	private int tempAchCount;

	private bool panelOpened;
	public List<GameObject> salesFeature;

	/// <summary>
	/// Lazily finds the scene's TopPanel once and caches it; returns null when none exists in the
	/// scene.
	/// </summary>
	public static UserInterfacePanel GetInstance() { // get instance of panel
		if (_instance == null) {
			_instance = FindObjectOfType<TopPanel>();
		}

		return _instance;
	}

	public void ShowAdsIcon(bool canShow) {
		adsButton.SetEnabled(canShow);
	}

	/// <summary>
	/// Runs as a coroutine: setup happens in the first frame, and the preloader window is queued
	/// only one frame later.
	/// </summary>
	protected IEnumerator Start() {
		NGUITools.SetActive(achCountObj, AchivementManager.instance.ComplAchCount != 0);

		uiCamera = UICamera.mainCamera;

		InitRefresh();
		SetupStartSettings();

		StartCoroutine(FillPositions());
		// Stock.OnStockUpdate is used through the type name, so it is static and outlives this
		// panel; OnDestroy removes the handler again.
		Stock.OnStockUpdate += Refresh;
		yield return null;
		WindowManager.instance.AddWindowToQueue<EmptyPreloaderWindow>(WindowPriority.OverOtherWindows, null);
	}

	private void SetupStartSettings() {
		friendsLabel.text = Lang.localeDictionary["flash:1479833898741"];
		collectionsLabel.text = Lang.localeDictionary["flash:1382952379800"];
		achievementLabel.text = Lang.localeDictionary["flash:1396961879671"];
		mapLabel.text = Lang.localeDictionary["flash:1396961967928"];
		stopButtonLabel.text = Lang.localeDictionary["flash:1396963190624"];
		stockLabel.text = Lang.localeDictionary["flash:1382952379767"];
		shopLabel.text = Lang.localeDictionary["flash:1382952379765"];
		getAchievementLabel.text = Lang.localeDictionary["flash:1393579682708"];

		questPresenter.UpdateQuestScroll();

		achCount = (int) PrefsManager.GetObj(PrefsTypes.GetAchivementsCount);
		tempAchCount = achCount;

		CheckAchLabel(achCount);
		UpdateStockBuildingsCounter();
		salesPresenter.CheckBonuseLevels();
	}

	/// <summary>
	/// Reports whether count went up since the last call and remembers it, e.g. 3 then 4 gives
	/// true, and 4 again gives false.
	/// </summary>
	private bool CheckIfThisIsNewAchieve(int count) {
		bool isThisNewAch = (tempAchCount < count);
		tempAchCount = count;

		return isThisNewAch;
	}

	/// <summary>
	/// Adds to the badge number only the increase in each building since the last snapshot; drops
	/// are ignored. Example: snapshot {5:2}, stock {5:4, 7:1}, label 3 gives 3 + 2 + 1 = 6.
	/// </summary>
	public void UpdateStockBuildingsCounter() {
		Dictionary<int, int> buildings = Stock.instance.GetBuildings();

		// The label text is the running total; an empty label, as left by
		// RemoveStockBuildingsCounter, restarts the count at 0.
		int count = string.IsNullOrEmpty(stockCountLabel.text) ? 0 : int.Parse(stockCountLabel.text);
		
		foreach (KeyValuePair<int, int> building in buildings) {
			if (buildingsStockList.ContainsKey(building.Key)) {
				var oldCount = buildingsStockList[building.Key];
				var newCount = building.Value;

				if (newCount <=  oldCount) {
					continue;
				} else {
					var difference = newCount - oldCount;
					count += difference;
				}
			} else {
				var newCount = building.Value;
				count += newCount;
			}
		}
		buildingsStockList = buildings;
		NGUITools.SetActive(stockCountLabel.transform.parent.gameObject, count > 0);
		stockCountLabel.text = count.ToString();
	}

	/// <summary>
	/// Slides the workers and achievement panels in, holds them five seconds, then slides them out;
	/// panelOpened follows the achievement tween's finished state.
	/// </summary>
	private IEnumerator ShowAchievementPanel() {
		workersTween.PlayForward();

		achievementTween.ResetToBeginning();
		achievementTween.onFinished.Clear();
		achievementTween.AddOnFinished(() => {
			panelOpened = true;
		});

		achievementTween.PlayForward();

		yield return new WaitForSeconds(5);

		// The workers panel is only slid back when no windows are queued.
		if (WindowManager.instance.IsQueueEmpty()) {
			workersTween.PlayReverse();
		}

		achievementTween.onFinished.Clear();
		achievementTween.AddOnFinished(() => {
			panelOpened = false;
		});
		achievementTween.PlayReverse();
	}

	/// <summary>
	/// Writes every counter and bar straight from Stock and User with no animation, and seeds the
	/// old values that Refresh compares against.
	/// </summary>
	public void InitRefresh() {
		coinsOld = Stock.instance.GetMaterialCount(Sid.Coin);
		coinsLabel.text = Stock.instance.GetMaterialCount(Sid.Coin).ToString();

		expOld = Stock.instance.GetMaterialCount(Sid.Exp);
		expLabel.text = Stock.instance.GetMaterialCount(Sid.Exp) + "/" + User.instance.needExp;

		energyOld = Stock.instance.GetMaterialCount(Sid.Energy);
		energyLabel.text = Stock.instance.GetMaterialCount(Sid.Energy) + "/" + Stock.instance.energyLimit;

		workersEnergyOld = Stock.instance.GetMaterialCount(WorkersModel.WorkerEnergy);
		workersEnergyLabel.text = Stock.instance.GetMaterialCount(WorkersModel.WorkerEnergy).ToString();

		gemsOld = Stock.instance.GetMaterialCount(Sid.Gem);
		gemsLabel.text = Stock.instance.GetMaterialCount(Sid.Gem).ToString();

		userLevel.text = User.instance.userLevel.ToString();

		buildingsStockList = Stock.instance.GetBuildings();

		// Fill is progress inside the current level: with prevNeedExp 100, needExp 300 and 200 exp
		// the bar is 0.5.
		expProgressBar.fillAmount = ((float) Stock.instance.GetMaterialCount(Sid.Exp) - User.instance.prevNeedExp) / (User.instance.needExp - User.instance.prevNeedExp);
		energyProgressBar.fillAmount = (float) Stock.instance.GetMaterialCount(Sid.Energy) / (float) Stock.instance.energyLimit;
	}

	/// <summary>
	/// Stops and replaces any coroutine already registered for this id, so two counts never write
	/// to one label at once.
	/// </summary>
	private void AddGamCoroutine(int id, IEnumerator cor) {
		if (this.gams_cor.ContainsKey(id)) {
			IEnumerator c = this.gams_cor[id];
			base.StopCoroutine(c);
			this.gams_cor.Remove(id);
			this.gams_cor.Add(id, cor);
		} else {
			this.gams_cor.Add(id, cor);
		}
	}

	/// <summary>
	/// Counts from start_value toward fin_value in 0.05 s ticks over time seconds, calling action
	/// each tick, then ends with action(fin_value).
	/// </summary>
	private IEnumerator RefreshIter(int id, int fin_value, int start_value, int delta, float time, Action<int> action) {
		yield return null;
		int current = start_value;
		int step = delta;
		// Integer division: with delta 100 and time 2, steps is 40 and step is 2; with delta 30,
		// step is 0, the loop is skipped and the label jumps straight to the final value.
		int steps = (int) (time / 0.05f);
		if (steps > 0) {
			step /= steps;
		}
		float elapsed = 0f;
		if (Mathf.Abs(step) > 0) {
			while (elapsed < time) {
				current += step;
				action((int) Mathf.Floor(current));
				yield return new WaitForSeconds(0.05f);
				elapsed += 0.05f;
			}
		}
		// The final call covers any remainder left by the integer step as well as the skipped-loop
		// case.
		action(fin_value);
		if (this.gams_cor.ContainsKey(id)) {
			this.gams_cor.Remove(id);
		}
	}

	/// <summary>
	/// Waits two seconds before reading positions; until then GetPosition and GetPixelPosition
	/// return zero vectors.
	/// </summary>
	public IEnumerator FillPositions() {
		yield return new WaitForSeconds(2.0f);
		// Clearing the right anchor target stops the friend panel from following its anchor from
		// now on.
		friendPanel.GetComponent<UIRect>().rightAnchor.target = null;
		coinsPos = coinsAnchor.transform.position;
		gemsPos = gemsAnchor.transform.position;
		expPos = expAnchor.transform.position;
		energyPos = energyAnchor.transform.position;
		stockPos = stockAnchor.transform.position;
		collectionsPos = collectionsAnchor.transform.position;

		coinsPixelPos = uiCamera.WorldToScreenPoint(coinsAnchor.transform.position);
		gemsPixelPos = uiCamera.WorldToScreenPoint(gemsAnchor.transform.position);
		expPixelPos = uiCamera.WorldToScreenPoint(expAnchor.transform.position);
		energyPixelPos = uiCamera.WorldToScreenPoint(energyAnchor.transform.position);
		stockPixelPos = uiCamera.WorldToScreenPoint(stockAnchor.transform.position);
		collectionsPixelPos = uiCamera.WorldToScreenPoint(collectionsAnchor.transform.position);
	}

	void StopShine() {
		HomeButtonLightning(false);
	}

	public GameObject[] GetBottomGroupObjectsList() {
		return bottomGroupObjects;
	}

	public GameObject[] GetQuestsGroupObjectsList() {
		return questsGroupObjects;
	}

	/// <summary>
	/// Called on every stock update. For each counter with a changed value it starts a two-second
	/// count from the old to the new value; changes in the exp or energy limit redraw that label
	/// and bar at once. Old values are updated whether or not anything changed.
	/// </summary>
	public void Refresh() {
		int coins = Stock.instance.GetMaterialCount(Sid.Coin);
		int delta = coins - coinsOld;

		if (delta != 0) {
			IEnumerator cor = RefreshIter(Sid.Coin, coins, coinsOld, delta, 2f, delegate(int value) {
				coinsLabel.text = value.ToString();
			});
			AddGamCoroutine(Sid.Coin, cor);
			base.StartCoroutine(cor);
		}
		coinsOld = coins;

		int exp = Stock.instance.GetMaterialCount(Sid.Exp);
		delta = exp - expOld;

		if (delta != 0) {
			IEnumerator cor2 = RefreshIter(Sid.Exp, exp, expOld, delta, 2f, delegate(int value) {
				expLabel.text = value + "/" + User.instance.needExp;
				expProgressBar.fillAmount = ((float) value - User.instance.prevNeedExp) / (User.instance.needExp - User.instance.prevNeedExp);
			});

			AddGamCoroutine(Sid.Exp, cor2);
			base.StartCoroutine(cor2);
		}

		expOld = exp;
		int needExp = User.instance.needExp;
		// A new needExp redraws the exp text and bar even if the exp amount itself is unchanged.
		delta = needExp - expLimitOld;

		if (delta != 0) {
			expLabel.text = expOld + "/" + User.instance.needExp;
			expProgressBar.fillAmount = ((float) expOld - User.instance.prevNeedExp) / (User.instance.needExp - User.instance.prevNeedExp);
		}

		expLimitOld = needExp;
		int energy = Stock.instance.GetMaterialCount(Sid.Energy);
		delta = energy - energyOld;

		if (delta != 0) {
			IEnumerator cor3 = RefreshIter(Sid.Energy, energy, energyOld, delta, 2f, delegate(int value) {
				energyLabel.text = value + "/" + Stock.instance.energyLimit;
				energyProgressBar.fillAmount = (float) value / (float) Stock.instance.energyLimit;
			});

			AddGamCoroutine(Sid.Energy, cor3);
			base.StartCoroutine(cor3);
		}

		energyOld = energy;
		int energyLimit = Stock.instance.energyLimit;
		delta = energyLimit - energyLimitOld;

		if (delta != 0) {
			energyLabel.text = energyOld + "/" + Stock.instance.energyLimit;
			energyProgressBar.fillAmount = (float) energyOld / (float) Stock.instance.energyLimit;
		}

		energyLimitOld = energyLimit;
		int gems = Stock.instance.GetMaterialCount(Sid.Gem);
		delta = gems - gemsOld;

		if (delta != 0) {
			IEnumerator cor4 = RefreshIter(Sid.Gem, gems, gemsOld, delta, 2f, delegate(int value) {
				gemsLabel.text = value.ToString();
			});

			AddGamCoroutine(Sid.Gem, cor4);
			base.StartCoroutine(cor4);
		}

		gemsOld = gems;
		int workersEnergy = Stock.instance.GetMaterialCount(WorkersModel.WorkerEnergy);
		delta = workersEnergy - workersEnergyOld;

		if (delta != 0) {
			IEnumerator cor5 = RefreshIter(WorkersModel.WorkerEnergy, workersEnergy, workersEnergyOld, delta, 2f, delegate(int value) {
				workersEnergyLabel.text = value.ToString();
			});

			AddGamCoroutine(WorkersModel.WorkerEnergy, cor5);
			base.StartCoroutine(cor5);
		}
			
		workersEnergyOld = workersEnergy;
		userLevel.text = User.instance.userLevel.ToString();

		UpdateStockBuildingsCounter();
	}

	/// <summary>
	/// Turning on removes any arrow already under the home button, places a new arrow tip and
	/// schedules StopShine to turn it off after four seconds; turning off destroys the stored
	/// arrow.
	/// </summary>
	public void HomeButtonLightning(bool on) {
		if (on) {
			// Invoke uses the method name as a string, so renaming StopShine breaks the timed
			// switch-off.
			Invoke("StopShine", 4f);
			if (homeButton.GetComponentInChildren<ArrowUITip>() != null) {
				Destroy(homeButton.GetComponentInChildren<ArrowUITip>().gameObject);
			}
			arrowTip = Tip.PutTipUI(
				homeButton,
				TipsController.instance.ArrowUIPrefab,
				new object[] {
					"parSize", new Vector2(200, 100),
					"dir", ArrowUITip.Direction.Top
				}
			);
		} else if (arrowTip != null && arrowTip.gameObject != null) {
			DestroyImmediate(arrowTip.gameObject);
		}
	}

	/// <summary>
	/// Hides by alpha only; the panel stays active and its scripts keep running.
	/// </summary>
	public void Show(bool isVisible = true) {
		UIPanel component = base.GetComponent<UIPanel>();
		int alpha = isVisible ? 1 : 0;
		component.alpha = alpha;
	}

	/// <summary>
	/// Target point for a resource id: four ids map to fixed counters, and any other id goes to the
	/// collections icon if its storage entry is a collection, else to the stock icon.
	/// </summary>
	public Vector3 GetPosition(int sid) {
		switch (sid) {
			case 26: {
				return coinsPos;
			}
			case 27: {
				return gemsPos;
			}
			case 28: {
				return energyPos;
			}
			case 29: {
				return expPos;
			}
			default: {
				return IsCollection(sid) ? collectionsPos : stockPos;
			}
		}
	}

	public Vector3 GetPixelPosition(int sid) {
		switch (sid) {
			case 26: {
				return coinsPixelPos;
			}
			case 27: {
				return gemsPixelPos;
			}
			case 28: {
				return energyPixelPos;
			}
			case 29: {
				return expPixelPos;
			}
			default: {
				return IsCollection(sid) ? collectionsPixelPos : stockPixelPos;
			}
		}
	}

	/// <summary>
	/// True only when the id has a storage entry in game data whose collection field exists and is
	/// non-empty; ids without an entry count as stock.
	/// </summary>
	private static bool IsCollection(int sid) {
		if (!GameData.instance.jsonData["storage"].Keys.Contains(sid.ToString())) {
			return false;
		}
		LitJson.JsonData shopItemJson = GameData.instance.jsonData["storage"][sid.ToString()];
		return shopItemJson.Keys.Contains("collection") && !string.IsNullOrEmpty(shopItemJson["collection"].ToString());
	}

	/// <summary>
	/// Resets the badge: the current stock becomes the snapshot and the empty label makes the next
	/// UpdateStockBuildingsCounter count from 0.
	/// </summary>
	public void RemoveStockBuildingsCounter() {
		buildingsStockList = Stock.instance.GetBuildings();

		NGUITools.SetActive(stockCountLabel.transform.parent.gameObject, false);
		stockCountLabel.text = string.Empty;
	}

	/// <summary>
	/// The label always shows the manager's completed count; count is only used to decide whether
	/// an achievement is new.
	/// </summary>
	public void CheckAchLabel(int count) {
		achCount = AchivementManager.instance.ComplAchCount;
		achievementCountLabel.text = achCount.ToString();
		NGUITools.SetActive(achCountObj, AchivementManager.instance.ComplAchCount != 0);

		// The count is recorded as seen here even when a later check stops the pop-up, so a
		// skipped rise is not shown again.
		if (!CheckIfThisIsNewAchieve(count)) {
			return;
		}

		// Unless the panel is already open, the pop-up is skipped when the window queue is missing
		// or holds any window.
		if (!panelOpened) {
			if (WindowManager.instance.WindowsQueue == null || WindowManager.instance.WindowsQueue.Count != 0) {
				return;
			}
		}

		// нужна задержка чтоыб анимация работала, скорее всего персонажи еще не заселены
		// чтобы сразу переездать костыля делаем задерку для отполя
		if (Time.timeSinceLevelLoad > 2) {
			StartCoroutine(ShowAchievementPanel()); 
		}
	}

	public void CheckCollectionsCounter(int count) {
		NGUITools.SetActive(collectionsCounterLabel.transform.parent.gameObject, !count.Equals(0));
		collectionsCounterLabel.text = count.ToString();
	}

	public GameObject GetTopPanelGameObject() {
		return this.gameObject;
	}

	public SalesPresenter GetSalesPresenter() {
		return this.salesPresenter;
	}

	public QuestsPresenter GetQuestsPresenter() {
		return this.questPresenter;
	}

	public FriendsPresenter GetFriendsPresenter() {
		return this.friendsPresenter;
	}

	public GameObject GetStopButton() {
		return this.stopWorkButton;
	}

	public PurchaseTip GetPurchaseTip() {
		return purchaseTip;
	}

	public void ShowSalesFlags(bool isShow)
	{
		foreach(GameObject go in salesFeature)
		{
			go.SetActive(isShow);
		}
	}

	/// <summary>
	/// Saves the achievement count for the next start's comparison and unsubscribes Refresh so the
	/// static event no longer calls into this destroyed panel.
	/// </summary>
	void OnDestroy() {
		PrefsManager.SetObj(PrefsTypes.GetAchivementsCount, achCount);
		Stock.OnStockUpdate -= Refresh;
	}
}
