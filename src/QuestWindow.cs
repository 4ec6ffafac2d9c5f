/*
 * Shows one quest in a window, with its title, description, character portrait, reward items and
 * mission rows, all read from the "quests" section of the game JSON. OpenWindow sends the id to
 * one of two setups. Initialization builds the list of unfinished open quests so the arrows can
 * page through them, while InitDialogQuest shows only the quest it is given. ShowQuest fills the
 * window and adds items without removing older ones, so callers clear first. Closing unloads the
 * portrait, fires WindowDisableEvent once and notifies QuestManager when the quest had no
 * missions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

public class QuestWindow : Window, IButtonTip
{
	/// <summary>
	/// Spawned once for each bonus material that is not negative; it needs a UI2DSprite, a child
	/// UILabel and a ClickTipOnCollider.
	/// </summary>
	[SerializeField] private GameObject rewardItemPrefab;
	[SerializeField] private GameObject missionItemPrefab;
	/// <summary>
	/// Only its height is used, as part of the background height in SetWindowDimension.
	/// </summary>
	[SerializeField] private BoxCollider buttonCloseWindowOk;

	[SerializeField] private GameObject mainContainer;
	/// <summary>
	/// Shown only while questsId holds more than one quest and the current quest has missions.
	/// </summary>
	public GameObject[] scrollArrows;
	[SerializeField] private GameObject fade;

	[SerializeField] private GameObject missionsGrid;
	[SerializeField] private GameObject rewardGrid;

	/// <summary>
	/// Quest records keyed by quest id as a string.
	/// </summary>
	public JsonData questsData;

	public UILabel questTitle;
	public UILabel questDescription;
	public UIButton okButton;
	public UILabel okButtonLabel;

	[SerializeField] private UI2DSprite characterSprite;
	/// <summary>
	/// Kept so that CloseWindow can unload the same asset it loaded.
	/// </summary>
	private Sprite loadedSprite;

	[SerializeField] private UISprite downPanelDecor;
	[SerializeField] private UISprite backgroundSprite;
	[SerializeField] private UISprite questRewardBacking;

	[SerializeField] private UISprite upPanelBacking;

	[SerializeField] private UIFont titleMainFont;
	[SerializeField] private UIFont descriptionMainFont;
	[SerializeField] private UIFont storyFont;
	
	/// <summary>
	/// Every reward and mission item spawned by ShowQuest; ClearMissions destroys and empties this
	/// list.
	/// </summary>
	public List<GameObject> refreshMissions = new List<GameObject>();

	/// <summary>
	/// Ids of open quests whose finish is zero or less, in QuestManager order; iterator is the
	/// index of the shown quest in this list.
	/// </summary>
	public List<int> questsId = new List<int>();
	public int iterator;

	/// <summary>
	/// Handlers are added by SubscribeToEvents and run and dropped in OpenGiraffeWindowEvent when
	/// the window closes.
	/// </summary>
	public event EventHandler<QuestEventArgs> WindowDisableEvent;
	
	public event EventHandler<QuestEventArgs> WindowEnabledEvent;

	public string init_questID;
	
	public static event EventHandler<EventArgs> MissionsInitEvent;

	/// <summary>
	/// Mission rows of the quest on screen; CloseWindow reads its Count, so ShowQuest must have run
	/// first.
	/// </summary>
	private List<MissionItem> locMissions;

	private int rewardsCount;
	private int missionItemHeight;

    /// <summary>
    /// Leaves questsId and iterator as they were and adds no close handlers; an id that is not
    /// numeric sets the texts but shows no quest.
    /// </summary>
    public void InitDialogQuest(string questId)
	{
        okButtonLabel.text = Lang.localeDictionary["flash:1382952380298"];
        init_questID = questId;
		questsData = GameData.instance.jsonData["quests"];
		
        int result;

        if (int.TryParse(questId, out result))
            ShowQuest(result);
    }

    void Initialization(string questId)
	{
        okButtonLabel.text = Lang.localeDictionary["flash:1382952380298"];
        init_questID = questId;
		questsData = GameData.instance.jsonData["quests"];

		// Rebuilt on each open, so the paging list matches the current quest state.
		questsId.Clear();
		foreach (KeyValuePair<string, QuestItemData> pair in QuestManager.instance.openQuests.Where(pair => pair.Value.finish <= 0))
			questsId.Add(Int32.Parse(pair.Key));
		
		iterator = 0;
		int questIdIndex = questsId.IndexOf(Int32.Parse(questId));

		// A quest outside the unfinished list is still shown, but only after its id and the list
		// are logged.
		if (questIdIndex == -1)
		{
			DebugLogger.Log(this, $"Квест который мы открываем: {questId}", LogColor.blue);
			DebugLogger.Log(this, $"Квесты которые есть в списке:", LogColor.green);
			foreach (int thisQuestId in questsId)
				DebugLogger.Log(this, $"Квест номер {thisQuestId}", LogColor.cyan);
		}
		
		ShowQuest(Int32.Parse(questId));

		// The tip button becomes the first mission's button; with no missions okButton keeps its
		// earlier value.
		if (locMissions != null && locMissions.Count > 0)
		{
			MissionItem firstMission = locMissions[0];
			okButton = firstMission.GetUIButton();
		}

		windowLoadFullyEvent();

		// Runs on each Initialization; the handlers are removed again on close, so they do not
		// pile up.
		SubscribeToEvents();
	}

	public void ShowQuest(int id)
	{
		// Stops any running open tween and resets the scale so a quick re-show does not start from
		// a shrunken size; then it scales up from zero over 0.5 s.
		if (iTween.Count(mainContainer) > 0)
		{
			DestroyImmediate(mainContainer.GetComponent<iTween>());
		}
		
		if (mainContainer.transform.localScale.x < 1)
			mainContainer.transform.localScale = Vector3.one;

        fade.SetActive(true);
		iTween.ScaleFrom(mainContainer, iTween.Hash("scale", Vector3.zero, "time", 0.5f));

		questRewardBacking.color = Color.white;

		foreach (GameObject arrow in scrollArrows)
		{
			NGUITools.SetActive(arrow, questsId.Count > 1);
		}

		questTitle.text = questsData[id.ToString()]["title"].ToString();
		questDescription.text = questsData[id.ToString()]["description"].ToString();
		// This character id picks both the portrait here and the particle effects later in this
		// method.
		_character = GameData.instance.jsonData["quests"][id.ToString()]["character"].ToString();

		// Cases 16 and 17 set a fixed 429x544 size and skip MakePixelPerfect, which would replace
		// that size; unknown ids fall back to the case "1" art.
		bool makePixelPerfect = true;
		
		switch (_character)
		{
			case "1":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/chief");
				characterSprite.transform.localPosition = new Vector3(-288.9f, 20.3f, 0f);
				break;
			case "2":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/professor");
				characterSprite.transform.localPosition = new Vector3(-262f, 24f, 0f);
				break;
			case "3":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/girl");
				characterSprite.transform.localPosition = new Vector3(-246.26f, 22.9f, 0f);
				break;
			case "4":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/boy");
				characterSprite.transform.localPosition = new Vector3(-262.06f, 24.39f, 0f);
				break;
			case "5":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/seller");
				characterSprite.transform.localPosition = new Vector3(-224f, 16f, 0f);
				break;
			case "6":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/spirit");
				characterSprite.transform.localPosition = new Vector3(-253f, -35f, 0f);
				break;
			case "7":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/professor");
				characterSprite.transform.localPosition = new Vector3(-262f, 24f, 0f);
				break;
			case "11":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/zikimund");
				characterSprite.transform.localPosition = new Vector3(-294f, -8f, 0f);
				break;
			case "12":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/ingrid");
				characterSprite.transform.localPosition = new Vector3(-294f, -8f, 0f);
				break;
			case "14":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/PirateGirl");
				characterSprite.transform.localPosition = new Vector3(-294f, -8f, 0f);
				break;
			case "15":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/eldest");
				characterSprite.transform.localPosition = new Vector3(-264f, -8f, 0f);
				break;
			case "16":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/klio");
				characterSprite.transform.localPosition = new Vector3(-270.77f, -8.08f, 0f);
				characterSprite.width = 429;
				characterSprite.height = 544;
				makePixelPerfect = false;
				break;
			case "17":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/mistress_of_the weather");
				characterSprite.transform.localPosition = new Vector3(-204.1f, 17.6f, 0f);
				characterSprite.width = 429;
				characterSprite.height = 544;
				makePixelPerfect = false;
				break;
			default:
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/chief");
				characterSprite.transform.localPosition = new Vector3(-288.9f, 20.3f, 0f);
				break;
		}

		characterSprite.sprite2D = loadedSprite;

		if (makePixelPerfect) characterSprite.MakePixelPerfect();
		
		// Reset so that SetWindowDimension sees only this quest's rewards.
		rewardsCount = 0;

		JsonData quest = questsData[id.ToString()];
		
		if (quest.Keys.Contains("bonus") && quest["bonus"] != null)
		{
			JsonData materials = questsData[id.ToString()]["bonus"]["materials"];

			foreach (string child in materials.Keys)
			{
				int value = Int32.Parse(materials[child].ToString());
				// Negative amounts get no item, but a zero amount still does.
				if (value < 0)
				{
					continue;
				}
				GameObject item = NGUITools.AddChild(rewardGrid, rewardItemPrefab);
				refreshMissions.Add(item);
				// Put in both lists, so both ClearMissions and the base ClearObjects reach it.
				objectsToClear.Add(item);
				UI2DSprite sprite = item.GetComponent<UI2DSprite>();
				sprite.sprite2D = SpriteManager.instance.GetSprite(child);
				SpriteManager.MakeSpritePerfect(sprite, 68, 68);
				item.GetComponentInChildren<UILabel>().text = value.ToString();
				// The material key is parsed as an integer id for the click tip.
				item.GetComponent<ClickTipOnCollider>().Initialization(gameObject, Int32.Parse(child), false, false);
				rewardsCount++;
			}
		}

		// A new list each call, so SwitchStyle and CloseWindow see only this quest's rows.
		locMissions = new List<MissionItem>();
		
		int missionsCount = 0;
		
		if (quest.Keys.Contains("missions") && quest["missions"] != null)
		{
			JsonData missions = questsData[id.ToString()]["missions"];
			
			missionsCount = missions.Count;
			
			for (int i = 0; i < missions.Count; i++)
			{
				GameObject item = NGUITools.AddChild(missionsGrid, missionItemPrefab);
				refreshMissions.Add(item);
				objectsToClear.Add(item);
				MissionItem missionItem = item.GetComponent<MissionItem>();
				
				locMissions.Add(missionItem);
				
				// Each row gets the quest id and its index in the missions array.
				missionItem.Init(id, i);
			}
		}

		UpdateQuestRewardBackground(id);
		
		// Runs after the rows exist, because SwitchStyle restyles them through locMissions.
		SwitchStyle(questsData[id.ToString()]["type"].ToString());
		SetWindowDimension(missionsCount);

		ParticleManager.instance.CreateVisualEffects(_character, characterSprite, true);
		
		// -1 when the quest is not in questsId; paging then starts from the first or the last
		// entry.
		iterator = questsId.FindIndex(x => x == id);
		
		// Waits to the end of the frame so the grids place the newly added children.
		StartCoroutine(Reposition());

        MissionsInitEvent?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Shows the reward backing only if some amount is above zero, e.g. {a:0, b:5} shows it and
	/// {a:0} hides it.
	/// </summary>
	private void UpdateQuestRewardBackground(int questId)
	{
		bool hasAnyQuestReward = false;

		JsonData quest = questsData[questId.ToString()];
		if (quest.Keys.Contains("bonus") && quest["bonus"] != null)
		{
			JsonData reward = quest["bonus"]["materials"];
			hasAnyQuestReward = reward.Keys.Any(rewardMaterial => Int32.Parse(reward[rewardMaterial].ToString()) > 0);
		}
		
		NGUITools.SetActive(questRewardBacking.gameObject, hasAnyQuestReward);
	}

	/// <summary>
	/// Example: a panel height of 200 gives 100 by integer division; a cell of 80 times 3 missions
	/// adds 240, a collider y of 60 adds 60, and 75 more makes 475.
	/// </summary>
	private void SetWindowDimension(int missionsCount)
	{
		missionItemHeight = (int)missionsGrid.GetComponent<UIGrid>().cellHeight;
		int newY;

		newY = (int)(upPanelBacking.height / 2 +
		             (missionItemHeight * missionsCount) +
		             (buttonCloseWindowOk.size.y) + 75);
		backgroundSprite.SetDimensions(backgroundSprite.width, newY);

		if (missionsCount <= 0)
		{
			foreach (GameObject arrow in scrollArrows)
			{
				NGUITools.SetActive(arrow, false);
			}
		}

		// Default description box of 130 at y 37.5; with no rewards it grows to 190 and is centred
		// to use the free space.
		questDescription.SetDimensions(questDescription.width, 130);
		questDescription.transform.localPosition = new Vector3(0, 37.5f, 0);

		if (rewardsCount <= 0)
		{
			questDescription.SetDimensions(questDescription.width, 190);
			questDescription.transform.localPosition = Vector3.zero;
		}
	}

	private void SwitchStyle(string questType)
	{
		// Story quests get the purple art, an outlined title and purple text; every other type
		// gets the default look with no title effect.
		if (questType == QuestType.Story)
		{
			backgroundSprite.spriteName = "BuildingBackingBlue";
			upPanelBacking.spriteName = "PaperBackingPurple";
			downPanelDecor.spriteName = "DividerBlue";
			foreach (GameObject arrow in scrollArrows)
			{
				arrow.GetComponent<UIButton>().normalSprite = "ArrowPurple";
				UISprite sprite = arrow.GetComponentInChildren<UISprite>();
				sprite.spriteName = "ArrowPurple";
				SpriteManager.MakeSpritePerfect(sprite, 70, 85);
			}
			
			questTitle.bitmapFont = storyFont;
			questTitle.spacingX = -1;
			questTitle.effectStyle = UILabel.Effect.Outline8;
			questTitle.effectColor = new Color32(65, 18, 135, 255);
			questTitle.effectDistance = new Vector2(1.5f, 1.5f);
			
			questDescription.bitmapFont = storyFont;
			questDescription.spacingX = -3;
			questDescription.color = new Color32(65, 18, 135, 255);

			foreach (MissionItem mi in locMissions)
			{
				mi.SwitchStyle(questType);
			}
		}
		else
		{
			backgroundSprite.spriteName = "MainBacking";
			upPanelBacking.spriteName = "PaperBacking";
			downPanelDecor.spriteName = "Divider";
			foreach (GameObject arrow in scrollArrows)
			{
				arrow.GetComponent<UIButton>().normalSprite = "ArrowBttn";
				UISprite sprite = arrow.GetComponentInChildren<UISprite>();
				sprite.spriteName = "ArrowBttn";
				SpriteManager.MakeSpritePerfect(sprite, 70, 85);
			}
			
			questTitle.bitmapFont = titleMainFont;
			questTitle.spacingX = -8;
			questTitle.effectStyle = UILabel.Effect.None;

			questDescription.bitmapFont = descriptionMainFont;
			questDescription.spacingX = -8;
			questDescription.color = Color.white;

			foreach (MissionItem mi in locMissions)
			{
				mi.SwitchStyle(questType);
			}
		}

	}

	/// <summary>
	/// A direction of 1 steps forward and any other value steps back, with wrap-around, skipping
	/// quests that ShowThisQuestInThisWorld rejects. Example: with 3 ids, iterator 2 and direction
	/// 1, it lands on 0.
	/// </summary>
	public void PrevNextQuest(int direction)
	{
		if (questsId.Count <= 1)
		{
			return;
		}

		// Needed because ShowQuest adds items without removing the old ones.
		ClearMissions();

		// Removes the tween on this object; ShowQuest clears the one on mainContainer.
		DestroyImmediate(GetComponent<iTween>());
		ParticleManager.instance.StopVisualEffects();

		if (direction == 1)
		{
			while (true)
			{
				iterator++;
				if (iterator > (questsId.Count - 1))
				{
					iterator = 0;
				}

				if (!QuestManager.instance.ShowThisQuestInThisWorld(questsId[iterator].ToString()))
				{
					continue;
				}

				ShowQuest(questsId[iterator]);
				break;
			}

		}
		else
		{
			while (true)
			{
				iterator--;
				if (iterator < 0)
				{
					iterator = (questsId.Count - 1);
				}

				if (!QuestManager.instance.ShowThisQuestInThisWorld(questsId[iterator].ToString()))
				{
					continue;
				}

				ShowQuest(questsId[iterator]);
				break;
			}

		}
	}

	private IEnumerator Reposition()
	{
		yield return new WaitForEndOfFrame();
		missionsGrid.GetComponent<UIGrid>().Reposition();
		rewardGrid.GetComponent<UIGrid>().Reposition();
	}

	public override void ClearObjects()
	{
		base.ClearObjects();
		ClearMissions();
	}

	public void ClearMissions()
	{
		foreach (GameObject refreshItem in refreshMissions)
		{
			DestroyImmediate(refreshItem);
		}
		
		refreshMissions.Clear();
	}

    /// <summary>
    /// Without a "questId" entry nothing opens; a "dialog" entry, whatever its value, selects the
    /// dialog setup.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams)
	{
		if (!contentParams.Contains("questId"))
		{
			return;
		}

		base.OpenWindow(id, null);

		if (!contentParams.ContainsKey("dialog"))
		{
			Initialization(contentParams["questId"] as string);
		}
		else
		{
			InitDialogQuest(contentParams["questId"] as string);
		}
		WindowEnabledEvent?.Invoke(this, new QuestEventArgs {QuestID = init_questID});
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// The sprite reference is cleared before the asset is unloaded.
		characterSprite.sprite2D = null;
		Resources.UnloadAsset(loadedSprite);
		ParticleManager.instance.StopVisualEffects();
		ClearObjects();
		// Fires the close handlers before the base close runs.
		OpenGiraffeWindowEvent();

		if (locMissions.Count == 0)
		{
			OpenChildQuestAfterNoneMissionWindow();
		}
		base.CloseWindow(CascadeClose);
	}

	/// <summary>
	/// Each handler queues a GiraffeWindow with a fixed sid for one quest id.
	/// </summary>
	private void SubscribeToEvents()
	{
		WindowDisableEvent += (o, e) =>
		{
			if (e.QuestID == "1469")
			{
				Hashtable _params = new Hashtable
				{
					["sid"] = "3558"
				};
				
				WindowManager.instance.AddWindowToQueue<GiraffeWindow>(WindowPriority.Normal, _params);
			}
		};
		
		WindowDisableEvent += (o, e) =>
		{
			if (e.QuestID == "1464")
			{
				Hashtable _params = new Hashtable
				{
					["sid"] = "3557"
				};
				
				WindowManager.instance
					.AddWindowToQueue<GiraffeWindow>(WindowPriority.Normal, _params);
			}
		};
	}

	private void OpenGiraffeWindowEvent()
	{
		WindowDisableEvent?.Invoke(this, new QuestEventArgs {QuestID = init_questID});
		// Cleared after invoking, so each handler runs once for each opening.
		WindowDisableEvent = null;
	}

	private void OpenChildQuestAfterNoneMissionWindow()
	{
		QuestManager.instance.CallNoneMissionsQuestCloseEvent(this, new QuestEventArgs {QuestID = init_questID});
	}

    private void OpenChildQuestWindow()
	{
		// Takes the first quest whose "parent" matches the opened id; with no match the method
		// returns without raising anything.
		string childQuestId = questsData.Keys.Where(questId => questsData[questId]["parent"].ToString() == init_questID)
				.FirstOrDefault();

		if (childQuestId == null) return;

		QuestManager.instance.CallNoneMissionsQuestAddEvent(this, new QuestEventArgs {QuestID = childQuestId});
	}

	public GameObject GetButtonForTip
	{
		// After Initialization this is the first mission's button when the quest has missions.
		get { return okButton.gameObject; }
	}

	/// <summary>
	/// Set by ShowQuest and passed on to ParticleManager.
	/// </summary>
	private string _character;

}
