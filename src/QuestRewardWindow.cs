/*
 * Shows a quest reward. Initialization looks up the quest's character and title, creates one
 * reward item per reward entry, sizes the background to the item count and lays the grid out at
 * frame end. Closing stops the character effects and unloads the sprite. It then clears the items
 * and spawns a treasure drop with one unit per item sid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestRewardWindow : Window
{
	[SerializeField]
	private GameObject rewardItem;
	[SerializeField]
	private GameObject thanksLabel;
	[SerializeField]
	private UI2DSprite characterSprite;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel questNameLabel;
	[SerializeField]
	private UILabel confirmLabel;

	/// <summary>
	/// Filled by CreateItems and read by SetBackgroundDimensions and CloseWindow, so CloseWindow
	/// needs a prior Initialization.
	/// </summary>
	private List<StandartItem> rewardItems;
	private Sprite loadedSprite;
	private string character;

	// Начальная инициализация окна
	public void Initialization(string qId, Dictionary<int, int> reward)
	{
		SoundManager.Instance.PlaySingle("QuestDone");

		// A quest missing from the "quests" data falls back to character "9".
		character = GameData.instance.jsonData["quests"].Keys.Contains(qId) ?
			GameData.instance.jsonData["quests"][qId]["character"].ToString() : "9";

		// SetLabels hides the thanks label before SetBackgroundDimensions may show it again.
		// CreateItems must run before the sizing, which reads rewardItems.Count.
		SetLabels(qId);
		SetCharacterSprite();
		CreateItems(reward);
		SetBackgroundDimensions();

		StartCoroutine(Reposition());
	}

	// Создает призы за квесты
	private void CreateItems(Dictionary<int, int> reward)
	{
		rewardItems = new List<StandartItem>();

		foreach (KeyValuePair<int, int> prize in reward)
		{
			// Each reward entry gives one item, initialized with this window, the sid key and the
			// amount; iterating a null reward throws.
			GameObject item = NGUITools.AddChild(grid, rewardItem);
			StandartItem kaItem = item.GetComponent<StandartItem>();
			kaItem.Initialization(gameObject, prize.Key, prize.Value);
			rewardItems.Add(kaItem);
			objectsToClear.Add(item);
		}
	}

	// Задаёт размеры фона в зависимости от количества призов
	private void SetBackgroundDimensions()
	{
		UISprite backSprite = Background.GetComponent<UISprite>();
		// Width follows item count: 1–2 items give 430, 3 give 480, and 4 or more give 540, with
		// height kept. No items leaves the size as it is and shows the thanks label instead.
		switch (rewardItems.Count)
		{
			case 0:
				thanksLabel.SetActive(true);
				break;
			case 1:
			case 2:
				backSprite.SetDimensions(430, (int)backSprite.localSize.y);
				break;
			case 3:
				backSprite.SetDimensions(480, (int)backSprite.localSize.y);
				break;
			default:
				backSprite.SetDimensions(540, (int)backSprite.localSize.y);
				break;
		}
	}

	// Устанавливает лейблы окна
	private void SetLabels(string qId)
	{
		// A quest missing from the data gets a localized fallback name.
		questNameLabel.text = GameData.instance.jsonData["quests"].Keys.Contains(qId) ?
			GameData.instance.jsonData["quests"][qId]["title"].ToString() : Lang.localeDictionary["flash:1393581174933"];
		titleLabel.text = Lang.localeDictionary["flash:1447939811359"];
		confirmLabel.text = Lang.localeDictionary["flash:1382952380298"];
		thanksLabel.GetComponent<UILabel>().text = Lang.localeDictionary["flash:1404394519330"];
		thanksLabel.SetActive(false);
	}

	// Устанавливает спрайт с нпс, выдавшем квест
	private void SetCharacterSprite()
	{
		// Each character string picks a sprite and a local offset; several strings share a sprite
		// but use different offsets.
		switch (character)
		{
			// Ханака
			case "1":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/chief");
				characterSprite.transform.localPosition = new Vector3(0f, -200f, 0f);
				break;
			// Профессор
			case "2":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/professor");
				characterSprite.transform.localPosition = new Vector3(0f, -170f, 0f);
				break;
			// Дакота
			case "3":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/girl");
				characterSprite.transform.localPosition = new Vector3(0f, -210f, 0f);
				break;
			// Булт
			case "4":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/boy");
				characterSprite.transform.localPosition = new Vector3(0f, -195f, 0f);
				break;
			// Скупщик
			case "5":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/seller");
				characterSprite.transform.localPosition = new Vector3(0f, -182f, 0f);
				break;
			// Дух
			case "6":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/spirit");
				characterSprite.transform.localPosition = new Vector3(0f, -222f, 0f);
				break;
			// Второй профессор
			case "7":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/professor");
				characterSprite.transform.localPosition = new Vector3(0f, -170f, 0f);
				break;
			// Ранпи
			case "8":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/chief");
				characterSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			// Тотем
			case "9":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/totem");
				characterSprite.transform.localPosition = new Vector3(0f, -178f, 0f);
				break;
			// Ранпи второй
			case "10":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/chief");
				characterSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			case "11":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/zikimund");
				characterSprite.transform.localPosition = new Vector3(-31f, -204f, 0f);
				break;
			case "12":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/chief");
				characterSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			case "13":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/chief");
				characterSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
				break;
			case "14":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/PirateGirl");
				characterSprite.transform.localPosition = new Vector3(40f, -204f, 0f);
				break;
			case "15":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/eldest");
				characterSprite.transform.localPosition = new Vector3(0f, -165f, 0f);
				break;
			case "16":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/klio");
				characterSprite.transform.localPosition = new Vector3(0f, -180f, 0f);
				break;
		}
		characterSprite.sprite2D = loadedSprite;
		// MakePixelPerfect sizes the widget to the newly assigned sprite, so it has to follow the
		// assignment.
		characterSprite.MakePixelPerfect();
		ParticleManager.instance.CreateVisualEffects(character, characterSprite);
	}

	private IEnumerator Reposition()
	{
		// The layout waits for the end of the frame, after the new items were added; repositionNow
		// also asks the grid to lay out again on its next update.
		yield return new WaitForEndOfFrame();
		grid.GetComponent<UIGrid>().Reposition();
		grid.GetComponent<UIGrid>().repositionNow = true;
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		// "id" and "bonuses" are read with as-casts, so a value of the wrong type arrives as null
		// rather than throwing here.
		Initialization(
			contentParams["id"] as string,
			contentParams["bonuses"] as Dictionary<int, int>
		);

		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		ParticleManager.instance.StopVisualEffects();
		// The widget drops its reference to the sprite before UnloadAsset frees it.
		characterSprite.sprite2D = null;
		Resources.UnloadAsset(loadedSprite);

		if (transform.localScale.x < 1)
		{
			transform.localScale = Vector3.one;
		}
        // The reward is built before ClearObjects while the items are still readable. Every sid
        // gets amount 1, and ToDictionary throws if two items share a Sid.
        Dictionary<int, int> reward = rewardItems.ToDictionary(item => item.Sid, item => 1);
		ClearObjects();
		base.CloseWindow(CascadeClose);
        UITreasure uITreasure = UITreasure.CreateSpawner(transform.position);
        uITreasure.GenerateTreasure<UIDropItem>(reward);
    }
}
