/*
 * Shows a quest-chapter popup in one of three modes, chosen by the "status" entry passed to
 * OpenWindow: a chapter start panel with a target item, a finish panel listing bonus rewards, or a
 * story panel for the quest's target. OpenWindow first looks up the chapter and quest JSON by id,
 * and each mode then activates its named panel, loads a character portrait, fills the labels and
 * resizes the background. Closing unloads the portrait and clears the spawned reward icons.
 * GetReward hands the parsed reward map to a treasure spawner.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class QuestWindowChapter : Window
{
	/// <summary>
	/// Panels toggled by SwitchChapterType, which matches each one by its GameObject name
	/// ("StartPanel", "FinishPanel" or "StoryPanel").
	/// </summary>
	[SerializeField]
	private GameObject[] chapterObjests;

	/// <summary>
	/// SetWindowSize checks whether this object is active to pick which backing height to add.
	/// </summary>
	[SerializeField]
	private GameObject chapterFinish;

	[SerializeField]
	private UI2DSprite characterSprite;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private UILabel targetText;

	[SerializeField]
	private UI2DSprite targetSprite;

	[SerializeField]
	private UILabel targetButtonLabel;

	[SerializeField]
	private UILabel rewardText;

	[SerializeField]
	private UILabel rewardButtonText;

	[SerializeField]
	private GameObject collectedItem;

	[SerializeField]
	private GameObject rewardItem;

	[SerializeField]
	private GameObject rewardGrid;

	[SerializeField]
	private UISprite backgroundSprite;

	[SerializeField]
	private UISprite questRewardBacking;

	[SerializeField]
	private UISprite roundBacking;

	[SerializeField]
	private UI2DSprite storyTargerSprite;

	[SerializeField]
	private UILabel storyTargerDescriptionLabel;

	[SerializeField]
	private UILabel storyButtonLabel;

	/// <summary>
	/// Portrait loaded from Resources in ShowPersonage and kept so CloseWindow can unload it.
	/// </summary>
	private Sprite loadedSprite;

	private string chapterId;

	private string questId;

	private JsonData chapterData;

	private JsonData questData;

	/// <summary>
	/// Maps an item id to its count. It is built only in ChapterFinish and stays null unless the
	/// finish mode ran before GetReward.
	/// </summary>
	private Dictionary<int, int> reward;

	private void ChapterStart()
	{
		SwitchChapterType("StartPanel");
		ShowPersonage();
		// The same target id indexes the storage data for its title and the sprite manager for its
		// icon.
		string targetSid = chapterData["target"].ToString();
		targetText.text = Lang.localeDictionary["flash:1426177901851"] + " " + GameData.instance.jsonData["storage"][targetSid]["title"];
		targetSprite.sprite2D = SpriteManager.instance.GetSprite(targetSid);
		SpriteManager.MakeSpritePerfect(targetSprite, 120, 120);
		targetButtonLabel.text = Lang.localeDictionary["flash:1424770409895"];
		titleLabel.text = chapterData["title"].ToString();
		descriptionLabel.text = chapterData["description"].ToString();
		SetWindowSize();
	}

	private void ChapterFinish()
	{
		SwitchChapterType("FinishPanel");
		ShowPersonage();
		// Bonus keys and values are parsed as ints, so a non-numeric entry throws FormatException.
		// For example, bonus {"3": "50"} gives reward[3] = 50.
		reward = new Dictionary<int, int>();
		foreach (string key2 in chapterData["bonus"].Keys)
		{
			reward.Add(int.Parse(key2), int.Parse(chapterData["bonus"][key2].ToString()));
		}
		foreach (KeyValuePair<int, int> item in reward)
		{
			GameObject rewardObject = NGUITools.AddChild(rewardGrid, rewardItem);
			rewardObject.GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(item.Key.ToString());
			rewardObject.GetComponentInChildren<UILabel>().text = item.Value.ToString();
			// Registered so that ClearObjects in CloseWindow removes these icons.
			objectsToClear.Add(rewardObject);
		}
		// Lays out the newly added reward children in the grid.
		rewardGrid.GetComponent<UIGrid>().Reposition();
		rewardText.text = Lang.localeDictionary["flash:1382952380000"];
		rewardButtonText.text = Lang.localeDictionary["flash:1404394519330"];
		// The finish panel shows the quest's title and description, while the start panel shows
		// the chapter's.
		titleLabel.text = questData["title"].ToString();
		descriptionLabel.text = questData["description"].ToString();
		SetWindowSize();
	}

	private void ChapterStory()
	{
		SwitchChapterType("StoryPanel");
		ShowPersonage();
		string targetSid = questData["target"].ToString();
		storyTargerDescriptionLabel.text = Lang.localeDictionary["flash:1426177901851"] + " " + GameData.instance.jsonData["storage"][targetSid]["title"].ToString();
		storyTargerSprite.sprite2D = SpriteManager.instance.GetSprite(targetSid);
		storyButtonLabel.text = Lang.localeDictionary["flash:1424770409895"];
		titleLabel.text = questData["title"].ToString();
		descriptionLabel.text = questData["description"].ToString();
		SetWindowSize();
	}

	/// <summary>
	/// Activates only the panel whose name equals enableObjName and deactivates the rest. A name
	/// that matches nothing hides every panel.
	/// </summary>
	private void SwitchChapterType(string enableObjName)
	{
		GameObject[] panels = chapterObjests;
		foreach (GameObject panel in panels)
		{
			if (panel.name == enableObjName)
			{
				NGUITools.SetActive(panel, true);
			}
			else
			{
				NGUITools.SetActive(panel, false);
			}
		}
	}

	public void BeginChapter()
	{
		SoundManager.Instance.PlaySingle("Click");
		CloseWindow();
	}

	public void GetReward()
	{
		SoundManager.Instance.PlaySingle("Click");
		// The window closes before spawning, but the reward field survives because CloseWindow
		// does not reset it. The treasure spawns at this window's position.
		CloseWindow();
		UITreasure uITreasure = UITreasure.CreateSpawner(base.transform.position);
		uITreasure.GenerateTreasure<UIDropItem>(reward);
	}

	/// <summary>
	/// Every caller passes no argument, so the portrait always comes from the chapter's personage,
	/// even in story and finish modes. Any unlisted id, such as "5", falls back to the same
	/// portrait as "2".
	/// </summary>
	private void ShowPersonage(string character = "")
	{
		if (string.IsNullOrEmpty(character))
		{
			character = chapterData["personage"].ToString();
		}
		switch (character)
		{
		case "1":
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharChief");
			characterSprite.sprite2D = loadedSprite;
			break;
		case "2":
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharProf");
			characterSprite.sprite2D = loadedSprite;
			break;
		case "3":
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharGirl");
			characterSprite.sprite2D = loadedSprite;
			break;
		case "4":
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharBoy");
			characterSprite.sprite2D = loadedSprite;
			break;
		case "6":
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharSpirit");
			characterSprite.sprite2D = loadedSprite;
			break;
		case "8":
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharZikimus");
			characterSprite.sprite2D = loadedSprite;
			break;
		case "10":
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharShaman");
			characterSprite.sprite2D = loadedSprite;
			break;
		case "11":
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharZikimund");
			characterSprite.sprite2D = loadedSprite;
			break;
		default:
			loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharProf");
			characterSprite.sprite2D = loadedSprite;
			break;
		}
		SpriteManager.MakeSpritePerfect(characterSprite, 350, 550);
	}

	private void SetWindowSize()
	{
		int windowHeight;
		if (chapterFinish.activeSelf)
		{
			// Height is the sum of the description, the backing, the title and 50 of padding. For
			// example, 200 + 150 + 40 + 50 = 440. The width is kept unchanged.
			windowHeight = descriptionLabel.height + questRewardBacking.height + titleLabel.height + 50;
		}
		else
		{
			windowHeight = descriptionLabel.height + roundBacking.height + titleLabel.height + 50;
		}
		backgroundSprite.SetDimensions(backgroundSprite.width, windowHeight);
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		chapterId = contentParams["chapterId"] as string;
		questId = contentParams["questId"] as string;
		chapterData = GameData.instance.jsonData["chapters"][chapterId];
		questData = GameData.instance.jsonData["quests"][questId];
		// With no "status" key or an unknown value, no panel is filled, but the window still opens
		// and animates.
		if (contentParams.ContainsKey("status"))
		{
			switch (contentParams["status"] as string)
			{
			case "start":
				ChapterStart();
				break;
			case "finish":
				ChapterFinish();
				break;
			case "story":
				ChapterStory();
				break;
			}
		}
		// Animates the window from zero scale to its current scale over half a second.
		iTween.ScaleFrom(base.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// The reference is cleared first so that the portrait is no longer displayed when its
		// asset is unloaded.
		characterSprite.sprite2D = null;
		Resources.UnloadAsset(loadedSprite);
		base.CloseWindow(CascadeClose);
		// Restores full scale if the window is closed mid-animation, so the next ScaleFrom grows
		// to the right size.
		if (base.transform.localScale.x < 1f)
		{
			base.transform.localScale = Vector3.one;
		}
		ClearObjects();
	}
}
