/*
 * Static helpers for an isometric map and the game's help flow: converting between world and grid
 * coordinates, comparers for sorting UI grid children, building Hashtables from key/value pairs,
 * short iTween punch animations, and testing whether one UI rect spills out of another.
 * ItemDoubleHelp is the main path. Given a material id, it tries these steps in order: point at a
 * unit that produces the material, open collection windows, open the shop through GoToShop, then
 * open the travel window. If none of these helps, it opens a quest that rewards the material, and
 * it reports the outcome through DoubleHelpEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using SearchUnit;
using UnityEngine;

public static class Helper
{
	/// <summary>
	/// Raised at the end of ItemDoubleHelp with the material id and whether any help step
	/// succeeded; it is not raised when that method returns early.
	/// </summary>
	public static Action<string, bool> DoubleHelpEvent;

	/// <summary>
	/// Inverse of Grid2World: world y is divided by the tile's vertical step and x by its
	/// horizontal step, then summed for grid y and differenced for grid x. For world (0.44175,
	/// 0.72675): 3 + 1 gives grid y 4, and 3 - 1 gives grid x 2.
	/// </summary>
	public static Vector2 World2Grid(Vector3 point)
	{
		Vector2 result = new Vector2 {
			y = point.y / 0.24225f + point.x / 0.44175f,
			x = point.y / 0.24225f - point.x / 0.44175f
		};
		return result;
	}

	/// <summary>
	/// Each grid coordinate is made non-negative and truncated to an int before projecting, so
	/// fractional or negative input lands on a whole cell. Grid (2, 4) gives x = (4 - 2) * 0.44175
	/// / 2 = 0.44175 and y = 6 * 0.24225 / 2 = 0.72675.
	/// </summary>
	public static Vector3 Grid2World(float grid_x, float grid_y)
	{
		Vector3 result = new Vector3 {
			x = ((int)Mathf.Abs(grid_y) - (int)Mathf.Abs(grid_x)) * 0.44175f / 2f,
			y = ((int)Mathf.Abs(grid_y) + (int)Mathf.Abs(grid_x)) * 0.24225f / 2f,
			z = 0f
		};
		return result;
	}

	/// <summary>
	/// Comparison for ascending SortOrder; if either item lacks an ISortable component, the pair
	/// counts as equal.
	/// </summary>
	public static int SortUIGrid(Transform item1, Transform item2)
	{
		ISortable sortable1 = item1.GetComponent<ISortable>();
		ISortable sortable2 = item2.GetComponent<ISortable>();
		int result = 0;
		if (sortable1 != null && sortable2 != null) {
			if (sortable1.SortOrder > sortable2.SortOrder) {
				result = 1;
			} else if (sortable1.SortOrder < sortable2.SortOrder) {
				result = -1;
			}
		}
		return result;
	}

	/// <summary>
	/// Same test as SortUIGrid with the signs swapped, giving descending SortOrder.
	/// </summary>
	public static int SortUIGridReverse(Transform item1, Transform item2)
	{
		ISortable sortable1 = item1.GetComponent<ISortable>();
		ISortable sortable2 = item2.GetComponent<ISortable>();
		int result = 0;
		if (sortable1 != null && sortable2 != null) {
			if (sortable1.SortOrder < sortable2.SortOrder) {
				result = 1;
			} else if (sortable1.SortOrder > sortable2.SortOrder) {
				result = -1;
			}
		}
		return result;
	}

	/// <summary>
	/// Arguments are read as key, value, key, value. An odd count logs an error and returns null,
	/// so callers must handle null; a repeated key makes Hashtable.Add throw.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hashtable = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) {
			Debug.LogError("Helper.Hash: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2) {
			hashtable.Add(args[i], args[i + 1]);
		}
		return hashtable;
	}

	/// <summary>
	/// Each object gets its own punch on x only, lasting 0.8 seconds.
	/// </summary>
	public static void TweenPunchScale(List<GameObject> objs, float dx = 0.08f)
	{
		foreach (GameObject obj in objs) {
			iTween.PunchScale(obj, iTween.Hash(new object[] {
				"x",
				dx,
				"time",
				0.8f
			}));
		}
	}

	public static void TweenPunchScale(GameObject obj, Vector2 scaleVector)
	{
		iTween.PunchScale(obj, iTween.Hash(new object[] {
			"x",
			scaleVector.x,
			"y",
			scaleVector.y,
			"time",
			0.8f
		}));
	}

	/// <summary>
	/// Punches in the object's local space, unlike the list overload below, which sets no space.
	/// </summary>
	public static void TweenPunchPosition(GameObject obj, Vector2 offset)
	{
		iTween.PunchPosition(obj, iTween.Hash(new object[] {
			"x",
			offset.x,
			"y",
			offset.y,
			"time",
			0.8f,
			"space",
			Space.Self
		}));
	}

	public static void TweenPunchPosition(List<GameObject> objs, float dx)
	{
		foreach (GameObject obj in objs) {
			iTween.PunchPosition(obj, iTween.Hash(new object[] {
				"x",
				dx,
				"time",
				0.8f
			}));
		}
	}

	/// <summary>
	/// Returns true only when the shop path is taken. A sid that is not an integer returns false
	/// before any lookup. The storage entry for sid needs a market value other than "0", which
	/// Enum.Parse turns into a ShopItemType and throws on if it is neither an enum name nor a
	/// number. A shop that is already open highlights the item at once; otherwise the highlight map
	/// travels through the window queue.
	/// </summary>
	public static bool GoToShop(string sid)
	{
		bool result = false;
		int key;
		if (!int.TryParse(sid, out key)) {
			return false;
		}
		JsonData jsonData = GameData.instance.jsonData["storage"];
		if (jsonData[sid].Keys.Contains("market") && jsonData[sid]["market"].ToString() != "0") {
			string market = jsonData[sid]["market"].ToString();
			ShopItemType itemType = (ShopItemType)Enum.Parse(typeof(ShopItemType), market);
			Dictionary<int, ShopItemType> highlightValues = new Dictionary<int, ShopItemType>();
			highlightValues.Add(key, itemType);
			if (WindowManager.instance.IsWindowOpen<ShopWindowNew>()) {
				ShopWindowNew window = WindowManager.instance.GetWindow<ShopWindowNew>();
				Debug.Log(highlightValues.First());
				window.HighlightItems(highlightValues);
			} else {
				Hashtable args = new Hashtable {
					{
						"HighlightValues",
						highlightValues
					}
				};
				WindowManager.instance.AddWindowToQueue<ShopWindowNew>(WindowPriority.Normal, args);
			}
			result = true;
		}
		return result;
	}

	public static void ItemDoubleHelp(string matSid)
	{
		if (string.IsNullOrEmpty(matSid)) {
			return;
		}
		bool helped = false;
		JsonData storage = GameData.instance.jsonData["storage"];
		List<string> productorSids = null;
		// Extra productors are copied into a new list, so the InsertRange below does not change
		// the list held by HelperManager.
		List<string> extraProductorSids = CheckMaterialProductors(matSid);
		if (extraProductorSids != null) {
			productorSids = new List<string>();
			productorSids.AddRange(extraProductorSids);
		}
		if (GameData.instance.materialsProductors.ContainsKey(matSid) || productorSids != null) {
			WindowManager.instance.ClearQueue();
			if (productorSids == null) {
				productorSids = GameData.instance.materialsProductors[matSid];
			} else {
				productorSids.InsertRange(0, GameData.instance.materialsProductors[matSid]);
			}
			List<int> sids = (from itemSid in productorSids
			select int.Parse(itemSid)).ToList();
			// The query is lazy: FirstOrDefault stops at the first productor with an open
			// resource, so later sids are never looked up.
			IEnumerable<Unit> resources = from sid in sids
			select ResourceController.instance.GetOpenResource(sid);
			Unit unit = resources.FirstOrDefault((Unit resourceUnit) => resourceUnit != null);
			if (unit) {
				Resource resource = unit.GetComponent<Resource>();
				resource.UnderAll();
			} else {
				SearchUnitModule.UnitSearchResult unitSearchResult = SearchUnitModule.Instance.FindUnitFromHelp(sids, false, matSid, string.Empty, null);
				unit = unitSearchResult.unit;
			}
			if (unit) {
				Island unitIsland = unit.replace.unitIsland;
				string unitZoneId = unitIsland.GetUnitZoneId(unit.replace.positionInGrid).ToString();
				List<string> mapId = unitIsland.zoneManager.GetMapId(unitZoneId);
				// For a unit in a zone whose map is not open, the view moves to that zone instead;
				// this return skips every later step and DoubleHelpEvent.
				if (mapId != null && !unitIsland.IsOpenZone(mapId.First()) && !WorldManager.instance.IsAbandonedTown) {
					unitIsland.zoneManager.MoveToZone(unitZoneId);
					return;
				}
				RaycastThrow.Instance.pickedUnit = unit.gameObject;
				OnHelpParameter onHelpParameter = new OnHelpParameter {
					QuestID = string.Empty,
					jsonData = JsonMapper.ToObject("{\"target\" : [" + matSid + "]}")
				};
				unit.OnHelp(onHelpParameter);
				helped = true;
			}
			if (!helped) {
				// Queues one CollectionWindow per productor whose storage type is "Collection",
				// each highlighting the material.
				foreach (Hashtable args in from itemSid in productorSids
				where storage[itemSid]["type"].ToString() == "Collection"
				select new Hashtable {
					{
						"highlight",
						matSid
					}
				}) {
					WindowManager.instance.AddWindowToQueue<CollectionWindow>(WindowPriority.Normal, args);
					helped = true;
				}
			}
			// Tries productors in order until GoToShop succeeds; skipped in the treasure world and
			// for material "366".
			if (WorldManager.instance.worldState != WorldState.TREASURE_WORLD && !helped && matSid != "366" && productorSids.Count > 0) {
				foreach (string sid in productorSids) {
					helped = GoToShop(sid);
					if (helped) {
						break;
					}
				}
			}
			if (WorldManager.instance.worldState == WorldState.TREASURE_WORLD || WorldManager.instance.worldState == WorldState.ABANDONED_TOWN) {
				if (!helped) {
					string text = matSid;
					if (GameData.instance.materialsProductors.ContainsKey(matSid)) {
						text = GameData.instance.materialsProductors[matSid].First();
					}
					string territorySid = TerritoryManager.Instance.TerritoryOfMat(text);
					if (territorySid == null) {
						// A material with no known territory falls back to territory "1", so the
						// travel window below is always queued on this path.
						territorySid = "1";
					}
					HelpManager.Instance.TravelHelp(territorySid, matSid);
					if (territorySid != null) {
						Hashtable args2 = new Hashtable {
							{
								"territorySidToFind",
								territorySid
							}
						};
						WindowManager.instance.AddWindowToQueue<TravelWindow>(WindowPriority.Normal, args2);
						helped = true;
					}
				}
			}
		}
		if (!helped) {
			JsonData jsonData = GameData.instance.jsonData["quests"];
			List<string> quests = new List<string>(QuestManager.instance.openQuests.Keys);
			// Yields ids of open quests that exist in the quest data and list matSid as a key of
			// their bonus materials.
			foreach (string questId in from qid in quests
			where jsonData.Keys.Contains(qid)
			select new {
				qid = qid,
				questBonus = jsonData[qid]["bonus"]
			} into a
			where a.questBonus != null && a.questBonus.Count > 0
			where a.questBonus["materials"] != null && a.questBonus["materials"].Count > 0
			select new {
				quest = a,
				bonusSids = a.questBonus["materials"]
			} into b
			from sid in b.bonusSids.Keys
			where matSid == sid
			select b.quest.qid) {
				// If a QuestWindow is already queued, the method returns without raising
				// DoubleHelpEvent; a quest found here does not set helped.
				if (WindowManager.instance.IsWindowInQueue<QuestWindow>()) {
					return;
				}
				Hashtable args3 = new Hashtable {
					{
						"questId",
						questId
					}
				};
				WindowManager.instance.AddWindowToQueue<QuestWindow>(WindowPriority.Normal, args3);
				ConstructWindow window = WindowManager.instance.GetWindow<ConstructWindow>();
				if (window != null) {
					window.CloseWindow(false);
				}
			}
		}
		if (DoubleHelpEvent != null) {
			DoubleHelpEvent(matSid, helped);
		}
	}

	/// <summary>
	/// Linear scan of HelperManager's list; returns the first match's own list, or null when
	/// nothing matches.
	/// </summary>
	public static List<string> CheckMaterialProductors(string matSid)
	{
		foreach (SearchingProductor searchingProductor in HelperManager.Instance.productsAndProductors) {
			if (searchingProductor.productSid.Equals(matSid)) {
				return searchingProductor.productorsSids;
			}
		}
		return null;
	}

	/// <summary>
	/// With no GameObject named "Cromlech" in the scene, the window queue is cleared and a travel
	/// window opens for the territory, highlighting the current world; otherwise that object is
	/// picked and clicked as if tapped.
	/// </summary>
	public static void TerritoryHelp(string territorySid)
	{
		GameObject gameObject = GameObject.Find("Cromlech");
		if (gameObject == null) {
			WindowManager.instance.ClearQueue();
			Hashtable args = new Hashtable {
				{
					"territorySidToFind",
					territorySid
				},
				{
					"highlight",
					WorldManager.instance.currentWorldName
				}
			};
			WindowManager.instance.AddWindowToQueue<TravelWindow>(WindowPriority.Normal, args);
			return;
		}
		RaycastThrow.Instance.pickedUnit = gameObject;
		gameObject.GetComponent<Unit>().Clicked();
	}

	/// <summary>
	/// NGUI worldCorners run bottom-left, top-left, top-right, bottom-right, so index 1 tests the
	/// left and top edges and index 3 the right and bottom. Each edge of targetRect past baseRect
	/// adds a flag; zero means fully inside.
	/// </summary>
	public static Corners IsRectangleOut(UIRect baseRect, UIRect targetRect)
	{
		Corners corners = (Corners)0;
		if (targetRect.worldCorners[1].x < baseRect.worldCorners[1].x) {
			corners |= Corners.Left;
		}
		if (targetRect.worldCorners[1].y > baseRect.worldCorners[1].y) {
			corners |= Corners.Top;
		}
		if (targetRect.worldCorners[3].x > baseRect.worldCorners[3].x) {
			corners |= Corners.Right;
		}
		if (targetRect.worldCorners[3].y < baseRect.worldCorners[3].y) {
			corners |= Corners.Bottom;
		}
		return corners;
	}

	/// <summary>
	/// Flags, so IsRectangleOut can report several overflowing edges at once, e.g. Top | Right = 9.
	/// </summary>
	[Flags]
	public enum Corners : int
	{
		Top = 1,
		Left = 2,
		Bottom = 4,
		Right = 8
	}
}
