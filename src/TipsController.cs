/*
 * Scene-wide tip coordinator that connects tip factories to UI and quest events. Initialize must
 * run once the top panel presenters, QuestManager and User exist. In friend and treasure worlds it
 * disables itself. Otherwise it builds the quest and sale factories, subscribes their handlers
 * and, for low-level users, adds a UIArrowController aimed at the quest window. Start sets
 * firstGroupLoaded one frame after startup, and SaleTipsFactory checks that flag before showing
 * anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TipsController : MonoBehaviour {
	public GameObject RootPanel;
	public GameObject QuestTipPrefab;
	public GameObject fingerPrefab;
	public GameObject FingerUIPrefab;
	public GameObject ArrowUIPrefab;
	public GameObject ArrowUnitPrefab;
	public GameObject ArrowQuestPrefab;

	public event EventHandler<TipEventArgs> TipEvent;

	public bool firstGroupLoaded = false;
	private static TipsController _instance;
	private QuestTipsFactory questFactory;
	private SaleTipsFactory saleFactory;
	/// <summary>
	/// Users at or below this level get the quest-window arrow, and the same value is passed on to
	/// UIArrowController.Initialize.
	/// </summary>
	private const int MAX_LVL = 7;

	/// <summary>
	/// Found with FindObjectOfType on first access and cached. If no TipsController is in the scene
	/// it returns null and searches again on the next access.
	/// </summary>
	public static TipsController instance {
		get {
			if(_instance == null){
				_instance = FindObjectOfType<TipsController>();
			}
			return _instance;
		}
	}

	public bool HasArrow;

	private IEnumerator Start() {
		// Yielding null delays setting the flag by one frame.
		yield return null;
		firstGroupLoaded = true;
	}

	public void Initialize() {
		// Returning here leaves both factories null and no handlers subscribed.
		if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD || WorldManager.instance.worldState == WorldState.TREASURE_WORLD) {
			enabled = false;
			return;
		}

		this.questFactory = new QuestTipsFactory(this);
		TopPanelBridge.UIPanel.GetQuestsPresenter().QuestItemAddEvent += this.questAddHandler;
		QuestManager.instance.QuestCompleteEvent += this.questCompleteHandler;

		this.saleFactory = new SaleTipsFactory(this);
		TopPanelBridge.UIPanel.GetSalesPresenter().SaleItemAddEvent += this.saleAddHandler;

		SubscribeOnQuestWindow();
	}

	private void questAddHandler(object sender, QuestEventArgs e) {
		try{

		}catch(Exception ex){
			Debug.LogError("TipsController.questAddHandler: " + ex.Message);
		}
	}

	private void saleAddHandler(object sender, SaleEventArg e) {
		this.saleFactory.Handle(e);
	}

	/// <summary>
	/// questFactory exists only after Initialize, which is also what subscribes this handler.
	/// </summary>
	private void questCompleteHandler(object sender, QuestEventArgs e) {
		this.questFactory.UnHandle(e);
	}

	private void SubscribeOnQuestWindow() {
		if(User.instance.userLevel <= MAX_LVL) {
			UIArrowController arrow = this.gameObject.AddComponent<UIArrowController>();
			arrow.Initialize(typeof(QuestWindow), this.ArrowUIPrefab, ArrowUITip.Direction.Top, true, MAX_LVL);
			// Called once right away, with a null sender and an empty string.
			arrow.Handle(null, string.Empty);
		}
	}
}
