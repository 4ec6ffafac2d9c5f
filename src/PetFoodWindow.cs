/*
 * Shows the pet's food or toy task, chosen by the "type" entry of the Hashtable passed to
 * OpenWindow or ChangeState: "1" selects food and any other value selects toys. PreInit reads the
 * level's material amounts from the storage JSON, binds targetDictionary to the pet's food or toys
 * dictionary and picks the matching indicator. Initialization then fills the labels and the mood
 * sprite, and adds one PetItem row per task material. A new random task is drawn only when every
 * target entry holds 1; otherwise the current targets are shown. InitializePetWindow is raised
 * with the type after each build, and indicator changes redraw the bars and the mood.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;

public class PetFoodWindow : Window {
	[SerializeField] private PetItem item;
	public Dictionary<int, int> targetDictionary { get; private set; }
	private Dictionary<int, int> materials;
	public UISprite scalePercentFood;
	public UISprite scalePercentToy;
	/// <summary>
	/// Parameters of the current view. It must be set before PreInit runs, because Initialization
	/// and InitItems read its "type" entry.
	/// </summary>
	public Hashtable tempHash { get; private set; }
	private string windowType;
	private PetIndicator indicator;
	/// <summary>
	/// Raised at the end of PreInit with the parsed type, 1 or 2, so listeners can match the
	/// current view.
	/// </summary>
	public static event Action<int> InitializePetWindow;
	[SerializeField] private UI2DSprite dinoSprite;
	[SerializeField] private UILabel dinoName;
	[SerializeField] private Sprite boy;
	[SerializeField] private Sprite girl;
	[SerializeField] private UILabel timer;
	[SerializeField] private UILabel title;
	[SerializeField] private UILabel description;
	[SerializeField] private UISprite smile;
	[SerializeField] private UILabel rewardCount;
	[SerializeField] private UILabel rewardTitle;
	[SerializeField] private UILabel shopLabel;
	[SerializeField] private GameObject fadeSprite;

	private void Start() {
		rewardTitle.text = Lang.localeDictionary["flash:1480000540212"];
		shopLabel.text = Lang.localeDictionary["flash:1382952379765"];
		PetIndicator.OnIndicatorChanged += UpdatePercent;
	}

	protected override void Initialization() {
		base.Initialization();
		// A pet sid of 3642 selects the boy sprite; any other sid selects the girl sprite.
		dinoSprite.sprite2D = EventsManager.Instance.petMaterialData.sid == 3642 ? boy : girl;
		dinoName.text = EventsManager.Instance.petMaterialData.name;
		if(tempHash["type"].ToString() == "1") {
			title.text = Lang.localeDictionary["flash:1532526725827"];
			description.text = Lang.localeDictionary["flash:1532527094579"];
		} else {
			title.text = Lang.localeDictionary["flash:1532526766964"];
			description.text = Lang.localeDictionary["flash:1532527186186"];
		}
		SetSmileSprite();
		InitItems();
	}

	private void SetSmileSprite() {
		// The mood follows the worse of the two indicators. With food Color 3 and toy Color 2, min
		// is 2 and max is 3, giving softhappy and x10. Both at 2 gives x5. A min of 1 or lower
		// gives x0 and shows the fade.
		int foodV = (int) PetIndicator.allIndicators[0].Color;
		int toyV = (int) PetIndicator.allIndicators[1].Color;
		int min = toyV <= foodV ? toyV : foodV;
		int max = toyV >= foodV ? toyV : foodV;
		if(min >= 3) {
			rewardCount.text = "x20";
			smile.spriteName = "happy";
			if(fadeSprite != null) {
				fadeSprite.SetActive(false);
			}

		} else if(min == 2) {
			smile.spriteName = "softhappy";
			if(fadeSprite != null) {
				fadeSprite.SetActive(false);
			}

			if(max >= 3) {
				rewardCount.text = "x10";
			} else {
				rewardCount.text = "x5";

			}
		} else if(min == 1) {
			if(fadeSprite != null) {
				fadeSprite.SetActive(true);
			}

			smile.spriteName = "softsad";
			rewardCount.text = "x0";

		} else {
			if(fadeSprite != null) {
				fadeSprite.SetActive(true);
			}

			rewardCount.text = "x0";
			smile.spriteName = "sad";
		}
	}

	private void UpdateTimer() {
		timer.text = TimeConverter.timeToDays(PetIndicator.TimeToNextRewardUpdate);
	}

	/// <summary>
	/// Returns true when every target value is 1, which InitItems treats as a finished task. An
	/// empty dictionary also returns true.
	/// </summary>
	private bool GenerateNewDictionary() {
		int zeroValue = 0;
    	foreach (KeyValuePair<int, int> pair in targetDictionary) {
			if(pair.Value == 1) {
				zeroValue++;
    		}
    	}
    	
    	if(targetDictionary.Count == zeroValue) {
    		return true;
    	}
    	
    	return false;    	
    }
	
	private void InitItems() {
		Dictionary<int, int> dic;
		if(GenerateNewDictionary()) {
			dic = GetTask();
		} else {
			dic = new Dictionary<int, int>();
			foreach(KeyValuePair<int, int> pair in targetDictionary) {
				dic.Add(pair.Key, materials[pair.Key]);
			}
		}

		// Rows are built in ascending order of required amount.
		var sortedDict = from entry in dic orderby entry.Value select entry;
        dic = sortedDict.ToDictionary(pair => pair.Key, pair => pair.Value);

		foreach(KeyValuePair<int, int> pair in dic) {
			GameObject go = NGUITools.AddChild(grid, item.gameObject);
			go.GetComponent<PetItem>().Initialization(pair, tempHash["type"].ToString());
			objectsToClear.Add(go);
		}
		// Indicator values are read as percentages: a Value of 75 fills 0.75 of the bar.
		scalePercentFood.fillAmount = PetIndicator.allIndicators[0].Value / 100f;
		scalePercentToy.fillAmount = PetIndicator.allIndicators[1].Value / 100f;

		grid.GetComponent<UIGrid>().Reposition();
	}
	
	public void ChangeState(Hashtable table) {
		this.tempHash = table;
		// Old rows are cleared first so PreInit does not add a second set to the grid.
		ClearObjects();
		PreInit(this.tempHash);
	}

	public override void OpenWindow(int id, Hashtable contentParams = null) {
		base.OpenWindow(id, contentParams);

		this.tempHash = contentParams;
		PreInit(contentParams);
		UpdateTimer();
		// Keeps the countdown current until CloseWindow removes the handler.
		Timer.OnTick += UpdateTimer;
		
	}

	private void PreInit(Hashtable contentParams) {
		string type = contentParams["type"].ToString();
		materials = new Dictionary<int, int>();
		JsonData datas = GameData.instance.jsonData["storage"][EventsManager.Instance.petMaterialData.sid.ToString()]["level"][type]["materials"];
		int neededKeys = 0;
    	// Each key is paired with the array element at the same position, so the JSON keys and
    	// values must line up in the same order.
    	foreach(string key in datas.Keys) {
			 materials.Add(int.Parse(key.ToString()), int.Parse(datas[neededKeys].ToString()));
			 neededKeys++;
		}

		if(type == "1") {
			// This is the pet data's own dictionary, not a copy, so GetTask and
			// GenerateStartDictionary change it in place.
			targetDictionary = EventsManager.Instance.petMaterialData.food;
		} else {
			targetDictionary = EventsManager.Instance.petMaterialData.toys;
		}

		// An empty target list is seeded from the level's startDrop ids, each with value 0.
		if(targetDictionary.Count == 0) {
			GenerateStartDictionary(targetDictionary, type);
		}

		// First throws if no indicator has the expected name, so both Hunger and Sad must exist.
		indicator = PetIndicator
						.allIndicators
						.Where(current => current.name == (type == "1" ? "Hunger" : "Sad"))
						.First();

		Initialization();
		if(InitializePetWindow != null) {
			InitializePetWindow(int.Parse(type.ToString()));
		}
	}

	private KeyValuePair<int,int> GetRandomElement(Dictionary<int, int> m) {
    	// The integer Range excludes its upper bound, so the index runs from 0 to Count - 1. The
    	// (0, 0) fallback is reached only for an empty dictionary, which GetTask never passes.
    	int randomIndex = UnityEngine.Random.Range(0, m.Count);
    	int currentIndex = 0;
    	foreach (KeyValuePair<int, int> pair in m) {
        	if(randomIndex == currentIndex) {
            	return pair;
        	}
        	currentIndex ++;
    	}
    	
    	return new KeyValuePair<int,int>(0, 0);
	}

	/// <summary>
	/// Draws up to three distinct materials whose amounts sum to at most 100. After each draw,
	/// every remaining candidate that would push the sum past 100 is dropped. With amounts 40, 50
	/// and 70, drawing 40 removes 70, and drawing 50 brings the sum to 90 and empties the pool, so
	/// the task is {40, 50}. The picked keys replace the targets, each with value 0.
	/// </summary>
	private Dictionary<int,int> GetTask() {
		targetDictionary.Clear();
		int sum = 0;
		Dictionary<int, int> result = new Dictionary<int, int>();
		Dictionary<int, int> tempMaterials = new Dictionary<int, int>();
		foreach(KeyValuePair<int, int> pair in materials) {
			tempMaterials.Add(pair.Key, pair.Value);
		}

		while(sum < 100 && result.Count < 3) {
			if(tempMaterials.Count == 0) break;
			KeyValuePair<int, int> temp = GetRandomElement(tempMaterials);
			result.Add(temp.Key, temp.Value);
			tempMaterials.Remove(temp.Key);

			sum += temp.Value;
			foreach(KeyValuePair<int, int> pair in materials) {
				if(100 < pair.Value + sum) {

					if(tempMaterials.ContainsKey(pair.Key)) {
						tempMaterials.Remove(pair.Key);
					}
				}
			}
		}
		foreach(KeyValuePair<int, int> pair in result) {
			targetDictionary.Add(pair.Key, 0);
		}
		return result;
	}

	public override void CloseWindow(bool CascadeClose = false) {
		base.CloseWindow(CascadeClose);		
		ClearObjects();
		Timer.OnTick -= UpdateTimer;
	}

	public void ChangePercent(float p) {
		// Adds to the indicator chosen in PreInit, so it applies to Hunger in the food view and to
		// Sad otherwise.
		indicator.Value += p;
	}

	private void UpdatePercent() {
		scalePercentFood.fillAmount = PetIndicator.allIndicators[0].Value / 100f;
		scalePercentToy.fillAmount = PetIndicator.allIndicators[1].Value / 100f;
		SetSmileSprite();
	}

	public void GenerateStartDictionary(Dictionary<int, int> target, string s) {
		JsonData datas = GameData.instance.jsonData["storage"][EventsManager.Instance.petMaterialData.sid.ToString()]["level"];
		for(int i = 0; i < datas[s]["startDrop"].Count; i++) {
			target.Add(int.Parse(datas[s]["startDrop"][i].ToString()), 0);
		}
	}

	public void EventShop() {
		CloseWindow();
		WindowManager.instance.AddWindowToQueue<PetShopWindow>();
	}

	public void OpenHelp() {
		WindowManager.instance.AddWindowToQueue<PetHelpWindow>(WindowPriority.OverOtherWindows);
	}
}
