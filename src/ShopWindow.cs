/*
 * Builds a scrollable shop list from the "storage" section of the game data and recycles a fixed
 * pool of row objects as the list scrolls. Start filters the storage entries into per-market
 * dictionaries of item id to sort order, sorts them, and shows the production group. Update
 * compares the grid's height with the previous frame and moves one pooled row from one end to the
 * other each time a threshold is crossed. Highlight moves one item to the front until OpenWindow
 * puts it back. OpenWindow and CloseWindow slide the title and container with iTween, whose
 * callbacks run iTweenFinish and DelayCloseWindowBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class ShopWindow : Window
{
	public List<GameObject> backgrounds;

	public List<GameObject> tweenPositions;

	public ChooseItemTypeButton[] Tabs;

	public UILabel titleLabel;

	public UILabel descriptionLabel;

	public UILabel shopSectionLabel;

	public GameObject title;

	public GameObject titleAnchor;

	public GameObject mainGrid;

	public GameObject decorCategory;

	public Transform leftAnchor;

	public JsonData data;

	public float cellHeight = 190f;

	public string groupName;

	public Collider closeCollider;

	public GameObject container;

	public Dictionary<string, ChooseItemTypeButton> changeButDict;

	/// <summary>
	/// Each market dictionary below maps an item id to its sort order; Start adds 5000 to the order
	/// of items hidden for the current level.
	/// </summary>
	public Dictionary<int, int> animals = new Dictionary<int, int>();

	public Dictionary<int, int> buildings = new Dictionary<int, int>();

	public Dictionary<int, int> decor = new Dictionary<int, int>();

	public Dictionary<int, int> production = new Dictionary<int, int>();

	public Dictionary<int, int> resources = new Dictionary<int, int>();

	public Dictionary<int, int> important = new Dictionary<int, int>();

	public Dictionary<int, int> fruitPlants = new Dictionary<int, int>();

	/// <summary>
	/// Item ids in display order; SetGroupActive and the pooled rows read from this list.
	/// </summary>
	public List<int> activeGroup;

	public UIObjectsPool pool;

	/// <summary>
	/// Grid heights that trigger recycling: scrolling down below the min moves a row to the top,
	/// and scrolling up past max plus two cell heights moves a row to the bottom. Both shift by
	/// cellHeight after each move.
	/// </summary>
	public float gridPositionMinY;

	public float gridPositionMaxY;

	private float prevPosY;

	/// <summary>
	/// True while the last movement was upward (y rising); a change of direction only flips this
	/// flag for that frame.
	/// </summary>
	private bool moveDown;

	/// <summary>
	/// Free slot heights just above the first row (min) and just below the last row (max), where
	/// the next recycled row is placed.
	/// </summary>
	public float minLimitY;

	public float maxLimitY;

	/// <summary>
	/// Index in activeGroup of the item in the lowest pooled row; it starts at pooledAmount - 1.
	/// </summary>
	public int pickedSid;

	public int startGroup;

	public int sidMarketGroup;

	private static string DOCK = "789";

	private static string MAIN_LOCATION = "1";

	public bool needGlow;

	public bool needUpdate;

	/// <summary>
	/// Index the highlighted item had before Highlight moved it to the front, or -1 when no item is
	/// moved.
	/// </summary>
	private int needGlowItemIndex = -1;

	private GameObject activeCategory;

	public bool isInitialize { get; private set; }

	void Awake()
	{
		isInitialize = false;
	}

	/// <summary>
	/// Maps a market string to a tab index, for example "14" to 0 and "4" to 1; any other string
	/// gives int.MaxValue.
	/// </summary>
	public int DecodeMarket(string market)
	{
		int result = int.MaxValue;
		switch (market)
		{ 
			case "2":
				result = 2;
				break;

			case "3":
				result = 4;
				break;

			case "7":
				result = 5;
				break;

			case "4":
				result = 1;
				break;

			case "13":
				result = 6;
				break;

			case "14":
				result = 0;
				break;

			case "15":
				result = 3;
				break;
		}
		return result;
	}

	IEnumerator Start()
	{
		isInitialize = false;
		// Waits one frame before adding TweenCorrector components and reading the grid position.
		yield return null;

		foreach (GameObject obj in tweenPositions)
		{
			TweenCorrector tc = obj.AddComponent<TweenCorrector>();
			tc.Initialize();
		}
		foreach (GameObject obj in backgrounds)
		{
			TweenCorrector tc = obj.AddComponent<TweenCorrector>();
			tc.Initialize();
		}

		startGroup = 4;
		titleLabel.text = Lang.localeDictionary["flash:1382952379765"];
		descriptionLabel.text = Lang.localeDictionary["flash:1382952379766"];
		moveDown = true;
		gridPositionMinY = grid.transform.localPosition.y + cellHeight;
		gridPositionMaxY = grid.transform.localPosition.y;
		pool = GetComponent<UIObjectsPool>();
		data = GameData.instance.jsonData["storage"];
		ICollection<string> items = data.Keys;
		SaveManager.WriteFile("Shop", data.ToJson());
		foreach (string item in items)
		{
			// The DOCK item is listed only while the current world is MAIN_LOCATION.
			if (item == DOCK && WorldManager.instance.currentWorldName != MAIN_LOCATION)
			{
				continue;
			}

			JsonData jitem = data[item];
			if (jitem["type"].ToString() == "Collection")
			{
				continue;
			}
			if (jitem["visible"].ToString() == "0")
			{
				continue;
			}

			if (!AssetBundleLoader.instance.ContainsInbundles(item))
			{
				continue;
			}

			string location = Application.loadedLevelName;
			string market = jitem["market"].ToString();

			bool showItem = true;
			// A value of "0" at data[level]["shop"][market][item] hides nothing but adds 5000 to
			// the order, so an order of 12 becomes 5012 and sorts after every order below 5000.
			// Each Keys.Contains check guards the next index.
			if (data.Keys.Contains(location) && data[location].Keys.Contains("shop") && data[location]["shop"].Keys.Contains(market) && data[location]["shop"][market].Keys.Contains(item) && data[location]["shop"][market][item].ToString() == "0")
			{
				showItem = false;
			}
			// Dictionary.Add below throws if an id is repeated, and int.Parse throws if the item
			// key or its order is not numeric.
			int order = int.Parse(jitem["order"].ToString());
			if (!showItem)
			{
				order += 5000;
			}

			switch (market)
			{
				case "2":
					fruitPlants.Add(int.Parse(item), order);
					break;

				case "4":
					production.Add(int.Parse(item), order);
					break;

				case "14":
					buildings.Add(int.Parse(item), order);
					break;

				case "3":
					decor.Add(int.Parse(item), order);
					break;

				case "13":
					resources.Add(int.Parse(item), order);
					break;

				case "7":
					important.Add(int.Parse(item), order);
					break;

				case "15":
					animals.Add(int.Parse(item), order);
					break;
			}
		}
		// Each group is rebuilt from its entries sorted by ascending order, so enumerating its
		// keys lists items in display order.
		buildings = buildings.OrderBy(key => key.Value).ToDictionary(key => key.Key, key => key.Value);
		production = production.OrderBy(key => key.Value).ToDictionary(key => key.Key, key => key.Value);
		resources = resources.OrderBy(key => key.Value).ToDictionary(key => key.Key, key => key.Value);
		animals = animals.OrderBy(key => key.Value).ToDictionary(key => key.Key, key => key.Value);
		decor = decor.OrderBy(key => key.Value).ToDictionary(key => key.Key, key => key.Value);
		important = important.OrderBy(key => key.Value).ToDictionary(key => key.Key, key => key.Value);
		fruitPlants = fruitPlants.OrderBy(key => key.Value).ToDictionary(key => key.Key, key => key.Value);
		// The list always starts with the production items, whatever startGroup is.
		activeGroup = new List<int>(production.Keys);
		SetGroupActive(startGroup);
		isInitialize = true;
	}

	public void SetTab(int ind)
	{
		if (ind >= 0 && ind < Tabs.Length)
		{
			Tabs[ind].MakeActive();
		}
	}

	public void HighlightItem(int id, int tab)
	{
		StartCoroutine(Highlight(id, tab));
	}

	IEnumerator Highlight(int id, int tab)
	{
		// Waits until Start has finished filling the groups.
		while (!isInitialize)
		{
			yield return null;
		}
		for (int i = 0; i < Tabs.Length; i++)
		{
			Tabs[i].MakeUnactive();
		}
		SetTab(tab);
		List<int> newActiveGroup = new List<int>(this.activeGroup);

		// For example, with activeGroup [10, 20, 30] and id 30, the index is 2 and the list
		// becomes [30, 10, 20]. An absent id gives -1 and is still inserted at the front.
		needGlowItemIndex = newActiveGroup.IndexOf(id);
		newActiveGroup.Remove(id);
		newActiveGroup.Insert(0, id);

		activeGroup = newActiveGroup;
		SetGroupActive(int.Parse(groupName));
		needGlow = true;
	}

	void Update()
	{
		// Grid moving up: a row is recycled only while items remain past pickedSid.
		if (grid.transform.localPosition.y > prevPosY)
		{
			if (pickedSid < activeGroup.Count - 1)
			{
				if (moveDown)
				{
					if (grid.transform.localPosition.y > gridPositionMaxY + 2 * cellHeight)
					{
						pickedSid++;
						if (pickedSid + 1 == activeGroup.Count)
						{
							// Clamping is turned back on once the last item has a row, so the
							// scroll view stops at the end.
							grid.GetComponent<UIScrollView>().restrictWithinPanel = true;
						}
						else
						{
							grid.GetComponent<UIScrollView>().restrictWithinPanel = false;
						}
						gridPositionMaxY += cellHeight;
						gridPositionMinY += cellHeight;
						// The returned row goes into the empty slot below the last row, and its
						// old height becomes the free slot above.
						GameObject obj = pool.GetPooledObjects(true);
						float floatY = obj.transform.localPosition.y;
						obj.transform.localPosition = new Vector3(0, maxLimitY, 0);
						minLimitY = floatY;
						maxLimitY -= 190f;
					}
				}
				else
				{
					moveDown = !moveDown;
				}
			}
		}
		else if (grid.transform.localPosition.y < prevPosY)
		{
			// Grid moving down: recycling stops once pickedSid is back at pooledAmount - 1, the
			// first screen of rows.
			if (pickedSid - GetComponent<UIObjectsPool>().pooledAmount != -1)
			{
				if (!moveDown)
				{
					if (grid.transform.localPosition.y < gridPositionMinY)
					{
						pickedSid--;
						if (pickedSid - GetComponent<UIObjectsPool>().pooledAmount == -1)
						{
							grid.GetComponent<UIScrollView>().restrictWithinPanel = true;
						}
						else
						{
							grid.GetComponent<UIScrollView>().restrictWithinPanel = false;
						}
						gridPositionMaxY -= cellHeight;
						gridPositionMinY -= cellHeight;
						GameObject obj = pool.GetPooledObjects(false);
						float floatY = obj.transform.localPosition.y;
						obj.transform.localPosition = new Vector3(0, minLimitY, 0);
						minLimitY += 190f;
						maxLimitY = floatY;
					}
				}
				else
				{
					moveDown = !moveDown;
				}
			}
		}
		prevPosY = grid.transform.localPosition.y;
	}

	public void SetGroupActive(int group)
	{
		if(!mainGrid.activeInHierarchy) {
			SwitchGrids(true);
		}

		needGlow = false;
		pool.SetExtremeObjects();
		sidMarketGroup = group;
		// Resets pooled rows and scroll state. The group argument is only stored in
		// sidMarketGroup, and rows are laid out from the top of activeGroup.
		pickedSid = GetComponent<UIObjectsPool>().pooledAmount - 1;
		Vector3 position = Vector3.zero;
		if (grid.GetComponent<SpringPanel>() != null)
		{
			grid.GetComponent<SpringPanel>().target = new Vector3(-225, 40, 0);
		}
		grid.GetComponent<UIScrollView>().currentMomentum = Vector3.zero;
		grid.GetComponent<UIScrollView>().restrictWithinPanel = true;
		grid.transform.localPosition = new Vector3(-225, 40, 0);
		grid.GetComponent<UIPanel>().clipOffset = new Vector2(0, 10);
		gridPositionMinY = grid.transform.localPosition.y + cellHeight;
		gridPositionMaxY = grid.transform.localPosition.y;
		// With five pooled rows and cellHeight 190, rows sit at 0, -190, -380, -570 and -760,
		// leaving maxLimitY at -950 and minLimitY at 190.
		for (int i = 0; i < pool.pooledAmount; i++)
		{
			GameObject obj = pool.pooledObjects[i];
			obj.transform.localPosition = position;
			NGUITools.SetActive(obj, true);
			position.y -= cellHeight;
			maxLimitY = position.y;
		}
		minLimitY = 190f;
	}

	public void ShowDecorCategories() {
		activeCategory = decorCategory;
		SwitchGrids(false);
	}

	private void SwitchGrids(bool enableMainGrid) {
		NGUITools.SetActive(mainGrid, enableMainGrid);
		// Hides the main grid while a category panel is shown; enabling the main grid also clears
		// activeCategory.
		NGUITools.SetActive(activeCategory, !enableMainGrid);
		if(enableMainGrid)
			activeCategory = null;
	}

	public override void OpenWindow(int id, System.Collections.Hashtable contentParams)
	{
		// contentParams is not passed on to the base window.
		base.OpenWindow(id, null);
		if (needUpdate)
		{
			grid.GetComponent<UIScrollView>().ResetPosition();
			needUpdate = false;
		}
		// Undoes Highlight's reordering: the front item goes back to its saved index, so [30, 10,
		// 20] with index 2 becomes [10, 20, 30].
		if (needGlowItemIndex != -1)
		{
			int itemId = activeGroup[0];

			activeGroup.RemoveAt(0);
			activeGroup.Insert(needGlowItemIndex, itemId);

			SetGroupActive(int.Parse(groupName));
			needGlowItemIndex = -1;
		}
		closeCollider.enabled = true;
		iTween.Stop(gameObject);
		iTween.MoveTo(title, iTween.Hash("islocal", true, "x", -610f, "movetopath", false, "time", 1f));
		// When this tween completes, iTween calls iTweenFinish by name on this object.
		iTween.MoveTo(container, iTween.Hash("islocal", true, "x", 318, "movetopath", false, "time", 0.5f, "easetype", iTween.EaseType.linear, "oncomplete", "iTweenFinish", "oncompletetarget", gameObject));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindowWithDelay(CascadeClose);
		iTween.Stop(gameObject);
		// DelayCloseWindowBase is invoked by name when the container finishes sliding out,
		// deactivating the window after the animation.
		iTween.MoveTo(container, iTween.Hash("islocal", true, "x", 1850f, "movetopath", false, "time", 1.5f, "oncomplete", "DelayCloseWindowBase", "oncompletetarget", gameObject));
		iTween.MoveTo(title, iTween.Hash("islocal", true, "x", 500f, "movetopath", false, "time", 1.5f));
		if(needGlow)
			needGlow = false;
		closeCollider.enabled = false;
		ClearObjects();
	}

	void DelayCloseWindowBase()
	{
		NGUITools.SetActive(gameObject, false);
	}

	void iTweenFinish()
	{
		Helper.TweenPunchScale(backgrounds, 0.08f);
		Helper.TweenPunchPosition(tweenPositions, -0.1f);
	}
}
