/*
 * One collection card: Initialization reads the title and first two rewards from the storage JSON,
 * adds an element child for each entry of collectionElements that belongs to this sid, then checks
 * stock. The card is exchangeable only when every element is held at least once;
 * ExchangeCollection then grants the rewards, takes one of each element and notifies quests,
 * achievements and CollectionManager. ExchangeAllCollection repeats that while possible and shows
 * one combined reward.
 */
using System.Linq;
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class CollectionItem : MonoBehaviour
{
	public GameObject collectionElementPrefab;

	[SerializeField]
	private GameObject glow;

	public GameObject exchangeButton;

	public GameObject exchangeAllButton;

	public GameObject mark;

	public UILabel titleLabel;

	public UILabel rewardLabel;

	public UILabel exchangeButtonLabel;

	public UILabel exchangeAllButtonLabel;

	public UI2DSprite firstSprite;

	public UILabel firstCountLabel;

	public UI2DSprite secondSprite;

	public UILabel secondCountLabel;

	public UIGrid grid;

	public Dictionary<int, int> rewardSidCount;

	public bool IsHighlight { get; private set; }

	public int Sid { get; private set; }

	/// <summary>
	/// Reflects canExchange from the last UpdateItem, not a fresh stock check.
	/// </summary>
	public bool IsCollected
	{
		get
		{
			return canExchange;
		}
	}

	/// <summary>
	/// Element sid to the stock count last read; its keys are the elements of this collection.
	/// </summary>
	private Dictionary<int, int> elementsSidCount;

	private List<CollectionItemElment> elements;

	public int PageNumber;

	private bool canExchange;

	#region Initialization

	public void Initialization(int sid, Dictionary<int, int> collectionElements, bool _top)
	{
		Sid = sid;

		// lang
		rewardLabel.text = Lang.localeDictionary["flash:1382952380000"];
		exchangeButtonLabel.text = Lang.localeDictionary["flash:1382952380010"];
		exchangeAllButtonLabel.text = Lang.localeDictionary["flash:1491905369378"];

		elementsSidCount = new Dictionary<int, int>();
		elements = new List<CollectionItemElment>();

		rewardSidCount = new Dictionary<int, int>();

		SetTitle(sid);

		SetRewards(sid);

		SetElements(collectionElements, sid);

		UpdateItem();
	}

	private void SetTitle(int sid)
	{
		JsonData itemData = GameData.instance.jsonData["storage"][sid.ToString()];

		titleLabel.text = itemData["title"].ToString();
	}

	private void SetRewards(int sid)
	{
        JsonData itemData = GameData.instance.jsonData["storage"][sid.ToString()];

        var reward = itemData["reward"];

		var keys = reward.Keys;

		var index = 0;

		// Amounts are read by position, reward[index], while sids come from the key in the same
		// step, so the i-th key pairs with the i-th value; keys past the second are skipped.
		foreach (string key in keys)
		{
			if (index == 0)
			{
				rewardSidCount.Add(int.Parse(key), int.Parse(reward[index].ToString()));

				var rewardSid = int.Parse(key);

				firstSprite.sprite2D = SpriteManager.instance.GetSprite(rewardSid.ToString());

				var ui = firstSprite.GetComponent<ClickTipOnCollider>();
				if (ui != null)
				{
					ui.Initialization(firstSprite.gameObject, rewardSid, false, false);
				}


				firstCountLabel.text = reward[index].ToString();
			}
			else if (index == 1)
			{
				rewardSidCount.Add(int.Parse(key), int.Parse(reward[index].ToString()));

				var rewardSid = int.Parse(key);

				secondSprite.sprite2D = SpriteManager.instance.GetSprite(rewardSid.ToString());

				secondCountLabel.text = reward[index].ToString();

				var ui = secondSprite.GetComponent<ClickTipOnCollider>();
				if (ui != null)
				{
					ui.Initialization(firstSprite.gameObject, rewardSid, false, false);
				}
			}

            index++;
		}
	}

	private void SetElements(Dictionary<int, int> collectionElements, int sid)
	{
		var index = 0;

		foreach (KeyValuePair<int, int> pair in collectionElements)
		{
			// collectionElements maps element sid to collection sid, so only this collection's
			// elements are added; index counts only those, giving each its place for the tooltip
			// side.
			if (pair.Value == sid)
			{
				var element = collectionElementPrefab;

				element = NGUITools.AddChild(grid.gameObject, element);

				element.GetComponent<CollectionItemElment>().Initialization(pair.Key, index);

				elements.Add(element.GetComponent<CollectionItemElment>());

				elementsSidCount.Add(pair.Key, 0);

				index++;
			}
		}
	}

	#endregion

	public void Highlight(bool light)
	{
		IsHighlight = light;

		NGUITools.SetActive(glow, IsHighlight);
	}

	#region ElementsDownCount

	private void UpdateItem()
	{
		// With no elements the flag stays true; ExchangeAllCollection's Count check keeps that
		// case from looping.
		canExchange = true;

		// Iterating a copy lets the loop write counts back into elementsSidCount.
		var newElements = new Dictionary<int, int>(elementsSidCount);

		foreach (KeyValuePair<int, int> pair in newElements)
		{
            if (Stock.instance.CheckMaterial(pair.Key))
            {
                elementsSidCount[pair.Key] = Stock.instance.GetMaterialCount(pair.Key);
            
                if (elementsSidCount[pair.Key] <= 0)
                {
                    canExchange = false;
                }
            }
            else
            {
                elementsSidCount[pair.Key] = 0;
                canExchange = false;
            }
		}

		if (canExchange)
		{
			CollectionManager.instance.UpdateMark();
			NGUITools.SetActive(exchangeButton, true);
			NGUITools.SetActive(mark, true);
			NGUITools.SetActive(exchangeAllButton, true);
		}
		else
		{
			NGUITools.SetActive(exchangeButton, false);
			NGUITools.SetActive(mark, false);
			NGUITools.SetActive(exchangeAllButton, false);
		}
	}

	private void OnEnable()
	{
		// Before Initialization the dictionaries are still null, so an early enable does nothing.
		if (elementsSidCount == null)
			return;
		
		UpdateItem();
	}

	#endregion

	public void ExchangeAllCollection()
	{
		var countItem = 0;

		// Example: each element held 3 times gives three exchanges, countItem 3, and one drop
		// display of every reward times 3.
		while (canExchange && elementsSidCount.Count > 0)
		{
			// Passing true suppresses the per-exchange drop display in favour of the combined one
			// below.
			ExchangeCollection(true);
			UpdateItem();
			countItem++;
		}

		ShowReward(countItem);
	}

	public void ExchangeCollection(bool isHideReward = false)
	{
		OverDepthItems.instance.SetActive(true);

		SoundManager.Instance.PlaySingle( "Click" );

		QuestManager.instance.CheckAction( "stock", "exchange", Sid.ToString(), 1 );
		AchivementManager.instance.CheckAction( "stock", "exchange", 205, 1 );

		// Rewards are added before the elements are taken, one of each per exchange.
		foreach (KeyValuePair<int, int> pair in rewardSidCount)
		{
			Stock.instance.Add( pair.Key, pair.Value );
		}

		if (!isHideReward)
		{
			ShowReward();
		}


		var newCount = new Dictionary<int, int>(elementsSidCount);

		foreach (KeyValuePair<int, int> pair in newCount)
		{
			elementsSidCount[pair.Key]--;
			Stock.instance.Take(pair.Key, 1, null);
		}

		CollectionManager.instance.RemoveCollection(Sid);

		UpdateItem();

		foreach (CollectionItemElment element in elements)
		{
			element.UpdateItem();
		}
	}

	private void ShowReward(int count = 1)
	{
		// Scales every reward by count, e.g. 50 of one sid with count 3 spawns 150.
		var rewards = rewardSidCount.ToDictionary(item => item.Key, item => item.Value * count);

		var spawner = UITreasure.CreateSpawner(transform.position);
		spawner.GenerateTreasure<UIDropItem>(rewards);
	}
}
