/*
 * Fills one storage-window cell from the "storage" table in GameData's JSON and handles what the
 * player can do with it. UpdateStockItem must run first: it stores the sid and count and sets
 * IsStockItem, which Click, SetTipArrow, OnAddStock and the put-button label all read. Click takes
 * one of two paths. "Energy" items are spent at once through OnAddStock. Other items go through
 * OnSetUnitCoroutine, OnSetUnit and CreateUnit, which load a unit prefab and place it on the
 * island for moving. PrefabsManager's canLoadPrefab and prefabOnLoad flags stop a second placement
 * from starting while one is still loading.
 */
using System;
using System.Collections;
using System.Linq;
using LitJson;
using UnityEngine;

public class StockItem : MonoBehaviour, ISortable
{
	[SerializeField]
	private int _itemSid;
	[SerializeField]
	private int _itemCount;
	public UI2DSprite itemSprite;
	public UILabel priceLabel;
	public UILabel nameLabel;
	public GameObject sellButton;
	public UIButton putButton;
	public UILabel putButtonLabel;
	public GlowController glowControl;
	private Tip ArrowTip;
	[SerializeField]
	protected UISprite BackgroundFrame;
	[SerializeField]
	protected UISprite BackgroundSprite;
	/// <summary>
	/// True when the storage entry's "type" is "Energy". Such items are converted into another
	/// resource when clicked instead of being placed as units.
	/// </summary>
	private bool IsStockItem;
	private const string SIMPLE_BACKGROUND_SPRITE = "ItemBacking";
	private const string QUEST_BACKGROUND_SPRITE = "PaperBackingPurple";

	public event EventHandler OpenSellWndEvent;

	public int SortOrder { get; set; }

	/// <summary>
	/// Rebuilds the cell for a sid. The world checks come first and hide the put button for
	/// Firework outside Winterfell and for Dynamite in Winterfell or Weather worlds. The type
	/// branch then sets the put button again.
	/// </summary>
	public void UpdateStockItem(int sid)
	{
		_itemSid = sid;
		_itemCount = Stock.instance.GetMaterialCount(sid);
		glowControl.IsVisible = false;
		JsonData jsonData = GameData.instance.jsonData["storage"][_itemSid.ToString()];
		priceLabel.text = "x" + _itemCount;
		nameLabel.text = jsonData["title"].ToString();
		IsStockItem = jsonData["type"].ToString() == "Energy";
		// Becomes true only for Material entries whose "mtype" equals QuestType.Story. Every other
		// item keeps the simple backing.
		bool active = false;
		if (!WorldManager.instance.IsWinterfell && sid == Sid.Firework)
		{
			NGUITools.SetActive(putButton.gameObject, false);
		}
		if (WorldManager.instance.IsWinterfell && sid == Sid.Dynamite)
		{
			NGUITools.SetActive(putButton.gameObject, false);
		}
		if (WorldManager.instance.IsWeather && sid == Sid.Dynamite)
		{
			NGUITools.SetActive(putButton.gameObject, false);
		}
		// Materials are never placed, so their put button is hidden. The sell button appears only
		// for non-story materials with a real cost. For example, a "cost" of "0" or "" gives
		// noCost true, and the sell button stays hidden.
		if (jsonData["type"].ToString() == "Material")
		{
			if (jsonData.Keys.Contains("order"))
			{
				// int.Parse throws if "order" is not numeric. When the key is missing, SortOrder
				// keeps its previous value.
				SortOrder = int.Parse(jsonData["order"].ToString());
			}
			else
			{
				Debug.LogError("In JSONdata sid " + _itemSid + " not found ORDER ");
			}
			JsonData jSONDataByKey = GameData.instance.jsonData["storage"][sid.ToString()];
			itemSprite.sprite2D = SpriteManager.instance.GetSprite(_itemSid.ToString());
			active = jSONDataByKey["mtype"].ToString().Equals(QuestType.Story);
			bool noCost = !jSONDataByKey.Keys.Contains("cost") || string.IsNullOrEmpty(jSONDataByKey["cost"].ToString()) || jSONDataByKey["cost"].ToString() == "0";
			NGUITools.SetActive(putButton.gameObject, false);
			NGUITools.SetActive(sellButton, !active && !noCost);
			NGUITools.SetActive(BackgroundFrame.gameObject, false);
		}
		else
		{
			itemSprite.sprite2D = SpriteManager.instance.GetSprite(_itemSid.ToString());
			// These checks mirror the hiding rules above. They re-enable the put button only where
			// the item can be placed in the current world.
			if (!WorldManager.instance.IsWinterfell && sid != Sid.Firework)
			{
				NGUITools.SetActive(putButton.gameObject, true);
			}
			if (WorldManager.instance.IsWinterfell && sid != Sid.Dynamite)
			{
				NGUITools.SetActive(putButton.gameObject, true);
			}
			if (WorldManager.instance.IsWeather && sid == Sid.Dynamite)
			{
				NGUITools.SetActive(putButton.gameObject, false);
			}
			NGUITools.SetActive(sellButton, false);
			NGUITools.SetActive(BackgroundFrame.gameObject, true);
		}
		BackgroundSprite.spriteName = ((!active) ? "ItemBacking" : "PaperBackingPurple");
		SpriteManager.MakeSpritePerfect(itemSprite, 94, 84);
		// A treasure world hides the sell button whatever the item type.
		if (WorldManager.instance.worldState == WorldState.TREASURE_WORLD)
		{
			NGUITools.SetActive(sellButton, false);
		}
		NGUITools.SetActive(base.gameObject, true);
		putButtonLabel.text = ((!IsStockItem) ? Lang.localeDictionary["flash:1382952380210"] : Lang.localeDictionary["flash:1423568900779"]);
	}

	private void OnPress(bool isDown)
	{
		// Tutorial mode suppresses the tooltip completely. A release (isDown false) does nothing.
		if (WorldManager.instance.IsTutorial)
		{
			return;
		}
		if (isDown)
		{
			ToolTipManager.instance.showTime = 60f;
			// The tooltip is anchored to this cell's grandparent, so it is positioned relative to
			// the container rather than to the cell itself.
			ToolTipManager.instance.ShowToolTipBySidAuto(base.gameObject.transform.parent.parent.gameObject, base.gameObject, _itemSid.ToString(), Vector2.zero, Vector2.zero, true, 48, true);
		}
	}

	private void OnDoubleClick()
	{
		if (WorldManager.instance.worldState != WorldState.TUTORIAL)
		{
			Helper.ItemDoubleHelp(_itemSid.ToString());
		}
	}

	public void SetTipArrow()
	{
		// Energy items are not placed, so they get no placement hint.
		if (IsStockItem)
		{
			return;
		}
		// Any earlier arrow is removed before a new one is made, so repeated calls never stack
		// arrows. Each arrow also destroys itself after 4 seconds.
		if (ArrowTip != null)
		{
			UnityEngine.Object.Destroy(ArrowTip.gameObject);
		}
		ArrowTip = Tip.PutTipUI(putButton.gameObject, TipsController.instance.ArrowUIPrefab, "parSize", new Vector2(100f, 65f), "dir", ArrowUITip.Direction.Left);
		UnityEngine.Object.Destroy(ArrowTip.gameObject, 4f);
	}

	public void Click()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (IsStockItem)
		{
			OnAddStock();
		}
		else
		{
			StartCoroutine(OnSetUnitCoroutine());
		}
	}

	private IEnumerator OnSetUnitCoroutine()
	{
		// A grid position equal to the default Vector2Int makes the camera centre on the island
		// first. The 0.7-second wait lets that move happen before the unit is requested.
		if (RaycastSingle.GetPositionInGrid(true).Equals(new Vector2Int()))
		{
			MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(Island.GetIsland().gameObject, true);
			yield return new WaitForSeconds(0.7f);
		}
		OnSetUnit();
	}

	private void OnSetUnit()
	{
		// Returns while another prefab load is pending. canLoadPrefab is cleared here, but
		// CreateUnit resets only prefabOnLoad.
		if (!PrefabsManager.instance.canLoadPrefab || PrefabsManager.instance.prefabOnLoad)
		{
			return;
		}
		PrefabsManager.instance.canLoadPrefab = false;
		PrefabsManager.instance.prefabOnLoad = true;
		PrefabsManager.instance.TryLoadUnit(_itemSid.ToString(), CreateUnit);
		// The stock window closes straight after the load request, without waiting for CreateUnit.
		GetComponentInParent<StockWindow>().CloseWindow();
	}

	/// <summary>
	/// Spends one item for its output resource. For example, "out" 3 and "count" 50 remove one of
	/// this sid and add 50 of resource 3, and a drop animation shows the gain.
	/// </summary>
	private void OnAddStock()
	{
		JsonData jSONDataByKey = GameData.instance.jsonData["storage"][_itemSid.ToString()];
		int resoureType = int.Parse(jSONDataByKey["out"].ToString());
		int currency = int.Parse(jSONDataByKey["count"].ToString());
		Stock.instance.RemoveFromStock(_itemSid, 1);
		Stock.instance.Add(resoureType, currency);
		UITreasure uITreasure = UITreasure.CreateSpawner(base.transform.position);
		uITreasure.SetAnimation(CurveType.DropDown, TreasureDropSide.Left, default(Vector2?), default(float?), default(float?), 0.05f);
		uITreasure.GenerateTreasure<UIDropItem>(resoureType, currency);
		WindowManager.instance.GetWindow<StockWindow>().RefreshItemsPool();
		// Looks for queued purchase windows whose "view" parameter matches the output resource's
		// "view", ignoring case. The loop breaks after the first match, so at most one queued
		// window is removed, chosen by window type.
		foreach (WindowQueueObject item in from window in WindowManager.instance.WindowsQueue
			where window.Type == typeof(PurchaseWindow) || window.Type == typeof(PurchaseWorkersWindow)
			let contentParams = window.ContentParams
			where contentParams.ContainsKey("view")
			let itemsView = GameData.instance.jsonData["storage"][resoureType.ToString()]["view"].ToString().ToLower()
			let outView = contentParams["view"].ToString().ToLower()
			where outView == itemsView
			select window)
		{
			WindowQueueObject window2 = item;
			if (window2.Type == typeof(PurchaseWindow))
			{
				WindowManager.instance.RemoveWindowFromQueue<PurchaseWindow>(false);
			}
			else
			{
				WindowManager.instance.RemoveWindowFromQueue<PurchaseWorkersWindow>(false);
			}
			break;
		}
	}

	private void CreateUnit()
	{
		// Despite its name, unitSize holds the grid position under the raycast. Dynamite is moved
		// to an empty cell near that spot.
		Vector2Int unitSize = RaycastSingle.GetPositionInGrid(true);
		if (_itemSid == Sid.Dynamite)
		{
			unitSize = Island.GetIsland().GetEmptyPositionNearTarget(unitSize);
		}
		int m_MaterialReplacementID = _itemSid;
		GameObject unitObject = DuplicateController.instance.DuplicateUnit(unitSize, true, _itemSid.ToString(), m_MaterialReplacementID, 1, 1);
		Replace replace = unitObject.GetComponentInChildren<Replace>();
		// These flags and activeUnitForReplace put the new unit straight into replace mode.
		// Clearing prefabOnLoad last allows the next placement.
		replace.fromShop = true;
		replace.isStart = true;
		MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(unitObject, false);
		RaycastThrow.Instance.activeUnitForReplace = replace.gameObject;
		PrefabsManager.instance.prefabOnLoad = false;
	}

	private void OnDisable()
	{
		// Only when the sell button still carries an iTween are that tween and any arrow tip
		// destroyed.
		if (sellButton.GetComponent<iTween>() != null)
		{
			UnityEngine.Object.Destroy(sellButton.GetComponent<iTween>());
			if (ArrowTip != null)
			{
				UnityEngine.Object.Destroy(ArrowTip.gameObject);
			}
		}
	}

	public int GetItemSid()
	{
		return _itemSid;
	}

	public void OpenStockSellWindow()
	{
		SoundManager.Instance.PlaySingle("Click");
		// The sell window receives this cell as "stockItem" along with the sid and current count.
		// OpenSellWndEvent is raised after the window has been queued.
		Hashtable hashtable = new Hashtable
		{
			{
				"sid",
				_itemSid
			},
			{
				"count",
				_itemCount
			},
			{
				"stockItem",
				this
			}
		};
		WindowManager.instance.AddWindowToQueue<StockSellWindow>(WindowPriority.OverOtherWindows, hashtable);
		if (OpenSellWndEvent != null)
		{
			OpenSellWndEvent(this, EventArgs.Empty);
		}
	}
}
