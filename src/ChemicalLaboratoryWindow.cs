/*
 * Runs the chemical laboratory window across three levels stored in EventsManager's
 * ChemicalLaboratorySave. Opening builds ChemicalLaboratoryData and sets the level's background,
 * indicator and reward. BeginLevel then either starts ChemicalColb directly or queues
 * ChemicalListWindow, whose closing calls ListClosed or closes this window. The drag list holds
 * one ChemicalItem per unique chemical, and the arrow buttons scroll it by animating a progress
 * bar toward target. When ChemicalColb reports a finished level through LevelEnded, the save
 * advances, rewards go to stock and a bonus window is queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveManagerNamespace;

public class ChemicalLaboratoryWindow : Window
{
	#region Fields
	[SerializeField] private Sprite spriteLvl1;
	[SerializeField] private Sprite spriteLvl2;
	[SerializeField] private Sprite spriteLvl3;
	[SerializeField] private GameObject gridDrag;
	[SerializeField] private GameObject helpExit;
	[SerializeField] private UIProgressBar uIProgressBar;
	[SerializeField] private GameObject dragRoot;
	[SerializeField] private ChemicalItem chemicalItemPrefab;
	public ChemicalColb ChemicalColb;
	[SerializeField] private LevelIndicator levelIndicator;
	[SerializeField] private ChemicalReward chemicalReward;
	[SerializeField] private GameObject ListWindow;
	[HideInInspector] public bool GameHasStarted;
	private List<ChemicalItem> chemicalPresenters = new List<ChemicalItem>();
	private bool isScroling;
	public int heghtOfCell = 160;
	/// <summary>
	/// Scroll value the progress bar is animated toward, kept within 0 to 1.
	/// </summary>
	private float target;
	public int halfOfSprite = 60;
	[SerializeField] private float scrollLvl1Value = 1f;
	[SerializeField] private float scrollLvl2Value = 1f;
	[SerializeField] private float scrollLvl3Value = 1f;

	public ChemicalLaboratoryData chemicalLaboratoryData { get; set; }
	#endregion

	private void Awake()
	{
		// Wider screens move the help/exit button further right: aspect 1.78 takes the first
		// branch, 1.6 the second and 1.33 the last.
		if(UICamera.mainCamera.aspect >= 1.7)
		    helpExit.transform.localPosition = new Vector3(520.6f, 310f);
		else if(UICamera.mainCamera.aspect >= 1.6)
			helpExit.transform.localPosition = new Vector3(474f, 310f);
		else
			helpExit.transform.localPosition = new Vector3(365.6f, 310f);
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id);
		chemicalLaboratoryData = new ChemicalLaboratoryData();
		chemicalLaboratoryData.laboratorySave = EventsManager.Instance.ChemicalLaboratorySave;

		target = uIProgressBar.value;

		levelIndicator.Initialization();
		LevelSetup();
	    // A level that already has placed chemicals counts as started, so the drag list is filled
	    // now.
	    if (chemicalLaboratoryData.laboratorySave.currentChemical > 0)
        {
            GameHasStarted = true;
        }

		if(GameHasStarted)
		RefreshList();

		chemicalReward.Initialization();

		BeginLevel();	
	}

	public void RefreshList()
	{
		NGUITools.DestroyChildren(gridDrag.transform);
		chemicalPresenters.Clear();

		foreach (var item in chemicalLaboratoryData.Level.uniqueChemicals)
		{
			GameObject g = NGUITools.AddChild(gridDrag, chemicalItemPrefab.gameObject);
			g.GetComponent<UIDragScrollView>().scrollView = scrollView.GetComponent<UIScrollView>();
			var chemItem = g.GetComponent<ChemicalItem>();
			chemItem.Chemical = item;
			chemItem.targetToPlace = ChemicalColb;
			chemItem.Active = Stock.instance.CheckMaterial(int.Parse(item.sid));
			chemicalPresenters.Add(chemItem);
		}
		
		gridDrag.GetComponent<UIGrid>().Reposition();
	}
	

	public void OnHelpButton()
	{
		WindowManager.instance.AddWindowToQueue<ChemicalHelpWindow>(WindowPriority.OverOtherWindows, null);
	}

	public void BeginLevel()
	{
		// A level proceeds if every required material is in stock or progress already exists.
		// Otherwise the list opens with flag false, and closing it also closes this window because
		// GameHasStarted stays false.
		if(CheckRequiredComponents() || chemicalLaboratoryData.laboratorySave.currentChemical > 0)
		{
			QuestManager.instance.CheckAction("laboratory", "solve", "3583", 1);

			// On the first start the list window opens with flag true, and ChemicalColb is
			// initialised later, in ListClosed.
			if(!GameHasStarted)
			{
				GameHasStarted = true;
				ShowList(true);
			}
			else
			ChemicalColb.Init(chemicalLaboratoryData.Level, chemicalLaboratoryData.laboratorySave, LevelEnded);
		}
		else
		{
			ShowList();
		}
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);

		isScroling = false;
	}



	public void ListClosed()
	{
		ChemicalColb.Init(chemicalLaboratoryData.Level, chemicalLaboratoryData.laboratorySave, LevelEnded);	
		RefreshList();
		// Sends the list back near the top with a short scroll animation.
		target = 0.004f;
		StartCoroutine(LerpPosition());
	}

	public void OnScrollNext()
	{
		// One scroll step is one cell as a fraction of the full height. With 5 items that is 160 /
		// (800 + 120) ≈ 0.174, which is then scaled by the level's factor.
		float maxHeight = heghtOfCell * gridDrag.transform.childCount + halfOfSprite * 2;
		float move = heghtOfCell / maxHeight;
		SoundManager.Instance.PlaySingle("ArrowClick");
		float val = 0f;
		switch (chemicalLaboratoryData.laboratorySave.currentLvl)
		{
			case 0:
			val = scrollLvl1Value;
			break;
			case 1:
			val = scrollLvl2Value;
			break;
			case 2:
			val = scrollLvl3Value;
			break;
		}

		target = Mathf.Clamp(target + (move * val), 0f, 1f);
		// A running LerpPosition reads target on every frame, so repeated clicks only move the
		// target.
		if (!isScroling)
		{
		    StartCoroutine(LerpPosition());
		}
	}
	public void OnScrollPrevious()
	{
		float maxHeight = heghtOfCell * gridDrag.transform.childCount + halfOfSprite * 2;
		float move = heghtOfCell / maxHeight;
		float val = 0f;
			switch (chemicalLaboratoryData.laboratorySave.currentLvl)
		{
			case 0:
			val = scrollLvl1Value;
			break;
			case 1:
			val = scrollLvl2Value;
			break;
			case 2:
			val = scrollLvl3Value;
			break;
		}
		SoundManager.Instance.PlaySingle("ArrowClick");
		target = Mathf.Clamp(target - (move * val), 0f, 1f);
		if (!isScroling)
		{
		    StartCoroutine(LerpPosition());
		}
	}

	private IEnumerator LerpPosition()
	{
		isScroling = true;
		// Each frame closes 6×deltaTime of the remaining gap, and the value snaps to target once
		// within 0.003.
		while(Mathf.Abs(uIProgressBar.value - target) > 0.003)
		{
			uIProgressBar.value = Mathf.Lerp(uIProgressBar.value, target, 6f * Time.deltaTime);
			yield return null;
		}
		uIProgressBar.value = target;
		isScroling = false;
		
	}

	private bool CheckRequiredComponents()
	{
		foreach (var item in chemicalLaboratoryData.Level.chemicalsRequire)
		{
			if(!(Stock.instance.CheckMaterial(int.Parse(item))))
			return false;
		}
		return true;
	}

	private void LevelEnded()
	{
		// Unload reads currentLvl, so it must run before the increment to free the finished
		// level's background.
		Unload();
		chemicalLaboratoryData.laboratorySave.currentLvl++;
		chemicalLaboratoryData.laboratorySave.currentChemical = 0;

		// Finishing the third level ends the event.
		if(chemicalLaboratoryData.laboratorySave.currentLvl== 3)
		EventsManager.Instance.EndEvent();
		
		LevelSetup();

		ChemicalColb.chemicalReward.Unload();
			
		// The reward comes from the entry keyed by the new level number, so finishing level index
		// 0 reads entry "1". Reward keys are item ids, and the values are read by position.
		var data = GameData.instance.jsonData["storage"]["3583"]["window"][chemicalLaboratoryData.laboratorySave.currentLvl.ToString()]["reward"];
        var dict = new Dictionary<int, int>();
		int id = 0;
        foreach (string key in data.Keys)
        {
            dict.Add(int.Parse(key.ToString()), int.Parse(data[id].ToString()));
            id++;
        }
        
        Stock.instance.AddAll(dict);
		GameHasStarted = false;
		CloseWindow();

		// The bonus window highlights the reward item by its sid.
		Hashtable data2 = new Hashtable(){ {"highlightItemSid" , ChemicalColb.chemicalReward.sid.ToString() } };
		WindowManager.instance.AddWindowToQueue<SceneBonusWindow>(WindowPriority.Normal, data2);

		QuestManager.instance.CheckAction("laboratory", "stock", ChemicalColb.chemicalReward.sid.ToString(), 1);

	}

	void LevelSetup()
	{
		ChemicalColb.LevelSetup(chemicalLaboratoryData.laboratorySave.currentLvl);

		// Levels outside 0..2 keep the current background.
		switch (chemicalLaboratoryData.laboratorySave.currentLvl)
		{
			case 0:
			Background.GetComponent<UI2DSprite>().sprite2D = spriteLvl1;
			break;
			case 1:
			Background.GetComponent<UI2DSprite>().sprite2D = spriteLvl2;
			break;
			case 2:
			Background.GetComponent<UI2DSprite>().sprite2D = spriteLvl3;
			break;
		}

	}

	private void ShowList(bool f = false)
	{
		// The flag travels as a string under "locale"; ChemicalListWindow compares it with
		// true.ToString() to choose its button label.
		Hashtable data = new Hashtable(){ {"locale" , f.ToString() } };
		WindowManager.instance.AddWindowToQueue<ChemicalListWindow>(WindowPriority.OverOtherWindows, data);
	}

	private void Unload()
	{
		switch (EventsManager.Instance.ChemicalLaboratorySave.currentLvl)
		{
			case 0:
			Resources.UnloadAsset(spriteLvl1);
			break;
			case 1:
			Resources.UnloadAsset(spriteLvl2);
			break;
			case 2:
			Resources.UnloadAsset(spriteLvl3);
			break;
		}
	}
}
