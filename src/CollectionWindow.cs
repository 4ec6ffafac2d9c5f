/*
 * Builds a paged scroll of collection cards from the game's storage data, with two cards per page
 * and one page button per page. OpenWindow builds everything once through InitializeWindow and
 * then, on every open, moves collected cards to the front and can highlight a card asked for in
 * the open parameters. The arrows, the page buttons, drag updates and highlight requests all go
 * through the shared OpenPage value. Each of these paths recolours the button in allButtons at
 * that index and centres the container in containersGrid at that index, so both lists must stay in
 * page order.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class CollectionWindow : Window {

    public GameObject collectionContainerPrefab;
    public GameObject collectionPrefab;
    public GameObject pageButtonPrefab;
    public Collider[] closeColliders;
    public GameObject pageButtonGrid;
	public UICenterOnChild center;
	public TweenPosition tween;
	public GameObject nextButton;
	public GameObject prevButton;
	public UILabel titleLabel;
	public UIScrollView scroll;

    /// <summary>
    /// Maps a reward material sid to every card whose rewards include it. Currency rewards are left
    /// out. Filled by SetRewardCollectionDic and read by HighlightReward.
    /// </summary>
    public Dictionary<int, List<CollectionItem>> RewardCollectionItem; 

	/// <summary>
	/// Page buttons indexed by page number. Index 0 is pageButtonPrefab itself, which serves as the
	/// first page's button.
	/// </summary>
	private List<GameObject> allButtons = new List<GameObject>();
	private List<UIGrid> containersGrid = new List<UIGrid>();
	private List<int> collections;
	private Dictionary<int, int> collectionMaterials;
	private GameObject currentPageButton;
	private CollectionItem highlightedItem;

    private readonly List<CollectionItem> itemsSort = new List<CollectionItem>();
    /// <summary>
    /// Width of one page in scroll units, used by UpdatePageNumber to turn a scroll position into a
    /// page index.
    /// </summary>
    private float containerStepX = 874f;
    public int OpenPage;
    private bool IsInitialize;

    /// <summary>
    /// Rounds the card count up to whole pages of two cards each. For example, 5 collections give
    /// 5/2 + 5%2 = 2 + 1 = 3 containers.
    /// </summary>
    public int ColectionContainersCount  
    {
        get { return collections.Count / 2 + collections.Count % 2; }
    }

	/// <summary>
	/// Runs once, guarded by IsInitialize, so later opens reuse the cards and buttons built here.
	/// </summary>
	private void InitializeWindow () {
		titleLabel.text = Lang.localeDictionary["flash:1382952379800"];
        MainCameraController.instance.EnableDisableCamera(true);

		allButtons.Add(pageButtonPrefab);

		collections = new List<int>();
		collectionMaterials = new Dictionary<int, int>();
	    RewardCollectionItem = new Dictionary<int, List<CollectionItem>>();

        JsonData storage = GameData.instance.jsonData["storage"];
		// Keeps only storage entries whose type is Material, mtype is "4" and visible is "1". Each
		// kept entry maps its material sid to its collection sid, and entries with an empty
		// collection are skipped.
		foreach (string key in storage.Keys) {
			if (storage[key]["type"].ToString() == "Material" && storage[key]["mtype"].ToString() == "4" && storage[key]["visible"].ToString() == "1") {
                string str = storage[key]["collection"].ToString();
			    if (string.IsNullOrEmpty(str)) continue;
                collectionMaterials.Add(int.Parse(key), int.Parse(storage[key]["collection"].ToString()));
			}
		}

		// Collects distinct collection sids in dictionary enumeration order. Each distinct sid
		// becomes one card.
		foreach (KeyValuePair<int, int> item in collectionMaterials) {
			if (!collections.Contains(item.Value)) {
				collections.Add(item.Value);
			}			
		}

	    int i = 0, j = 0;
                while (i < ColectionContainersCount)
	        {
	            GameObject o = NGUITools.AddChild(grid, collectionContainerPrefab);
	            UIGrid containerGrid = o.GetComponent<UIGrid>();
	            containersGrid.Add(containerGrid);

				// Page 0 reuses pageButtonPrefab, so clones start from the second page. Each
				// clone's name holds its 1-based number, which ScrollToByGo parses back.
				if (i > 0) {
					GameObject go = NGUITools.AddChild(pageButtonGrid, pageButtonPrefab);
					go.name = (i+1).ToString();
					go.GetComponentInChildren<UILabel>().text = (i+1).ToString();
					allButtons.Add(go);
				}

        	    // Shares j across containers, so cards fill pages in pairs. The last page may hold
        	    // one card. Only the first card of each pair is created with isHighlighted true.
        	    for (int k = 0; k < 2 && j < collections.Count; k++, j++) {
	                int sid = collections[j];
	                GameObject item = NGUITools.AddChild(containerGrid.gameObject, collectionPrefab);
	                var isHighlighted = k == 0;

					var collectionItem = item.GetComponent<CollectionItem> ();
					collectionItem.Initialization(sid, collectionMaterials, isHighlighted);

                    collectionItem.PageNumber = i;
                    itemsSort.Add(collectionItem);

	                SetRewardCollectionDic(collectionItem);
	            }
	            containerGrid.Reposition();
     	        i++;
	        }
		pageButtonGrid.GetComponent<UIGrid>().Reposition();

		currentPageButton = pageButtonPrefab;
		pageButtonPrefab.GetComponentInChildren<UISprite>().color = new Color32(183, 163, 123, 255);

		grid.GetComponent<UIGrid>().Reposition ();
		center.Recenter();

		var sharpScroll = scroll.GetComponent<SharpScroll>();
		if (sharpScroll != null) {
			sharpScroll.InitializeScroll();
	        sharpScroll.UpdatePages();
	        sharpScroll.SetToDefault();
		}

		// Dragging is only enabled when there is more than one page.
		scroll.enabled = ColectionContainersCount > 1;

        IsInitialize = true;
	}

    public void ResortItemsInScroll()
    {

        SetItemsOrderInScroll();
    }

    /// <summary>
    /// Collected cards move to the front; if nothing is collected, the layout stays unchanged. With
    /// one page or none, both arrows are hidden.
    /// </summary>
    private void SetItemsOrderInScroll()
    {
        var hasCollectedItem = itemsSort.Any(item => item.IsCollected);

        if (ColectionContainersCount <= 1)
        {
            NGUITools.SetActive(prevButton, false);
            NGUITools.SetActive(nextButton, false);
        }
        

        if (!hasCollectedItem)
            return;

        // After half a second InvokedScrolling jumps to page 0. HighlightReward and
        // HighlightCollection cancel this so their own scroll target wins.
        Invoke("InvokedScrolling",0.5f);

        // OrderBy is a stable sort and false sorts before true, so collected cards come first and
        // each group keeps its previous order.
        var itemsSortNew = new List<CollectionItem>(itemsSort.OrderBy(item => !item.IsCollected));
        int i = 0, j = 0;
        while (i < ColectionContainersCount)
        {
            var containerGrid = containersGrid[i];

            for (int k = 0; k < 2 && j < itemsSortNew.Count; k++, j++)
            {
                // Cards are detached and reattached in sorted order, two per container. PageNumber
                // is rewritten so later highlights scroll to the card's new page.
                itemsSortNew[j].transform.parent = null;
                itemsSortNew[j].transform.parent = containerGrid.transform;
                itemsSortNew[j].PageNumber = i;
            }

            i++;
        }

        foreach (var container in containersGrid)
        {
            container.Reposition();
        }
    }

    private void InvokedScrolling()
    {
        ScrollTo(0);
    }

    /// <summary>
    /// Picks one random card among those granting the reward sid and scrolls to its page. Sids with
    /// no matching card are ignored.
    /// </summary>
    private void HighlightReward(string materialSid) {
        int key = int.Parse(materialSid);

        if (!RewardCollectionItem.ContainsKey(key)) {
            return;
        }

        highlightedItem = RewardCollectionItem[key][UnityEngine.Random.Range(0, RewardCollectionItem[key].Count)];
        CancelInvoke("InvokedScrolling");

        ScrollTo(highlightedItem.PageNumber);
        highlightedItem.Highlight(true);
    }

    /// <summary>
    /// Highlights every card whose Sid text equals collectionSid. The last match decides the page
    /// shown and is the one kept in highlightedItem.
    /// </summary>
    private void HighlightCollection(string collectionSid)
    {
        var itemsToHighlight = itemsSort.Where(collection => collection.Sid.ToString() == collectionSid);
        CancelInvoke("InvokedScrolling");

        foreach (var collection in itemsToHighlight)
        {
            highlightedItem = collection;
            ScrollTo(highlightedItem.PageNumber);
            highlightedItem.Highlight(true);
        }
    }
	
	/// <summary>
	/// The move is bounds-checked against the container count. The next arrow is then hidden on the
	/// last page and the previous arrow is shown.
	/// </summary>
	public void ScrollNextStep() {
        SoundManager.Instance.PlaySingle("ArrowClick");
        if (OpenPage + 1 < containersGrid.Count)
            ScrollTo(OpenPage + 1);
	    NGUITools.SetActive(prevButton, true);
	    NGUITools.SetActive(nextButton, OpenPage != containersGrid.Count - 1);
	}

	public void ScrollPrevStep() {
        SoundManager.Instance.PlaySingle("ArrowClick");
        if (OpenPage - 1 >= 0) 
            ScrollTo(OpenPage - 1);
	    NGUITools.SetActive(nextButton, true);
        NGUITools.SetActive(prevButton, OpenPage != 0); 
	}

    /// <summary>
    /// Recolours the page button and centres the page. The caller must pass an index that is valid
    /// for both containersGrid and allButtons.
    /// </summary>
    public void ScrollTo(int pageNumber)
    {
        OpenPage = pageNumber;
        UpdateButtonColor(OpenPage);
        center.CenterOn(containersGrid[OpenPage].transform);
    }

	public void ScrollToByGo(GameObject go) {
        SoundManager.Instance.PlaySingle("Click");
		if (currentPageButton != null) {
			currentPageButton.GetComponentInChildren<UISprite>().color = Color.white;
		}
		currentPageButton = go;
		currentPageButton.GetComponentInChildren<UISprite>().color = new Color32(183, 163, 123, 255);
		// Button names are 1-based, so a button named "3" opens page 2.
		int pageNum = int.Parse(go.name) - 1;
		OpenPage = pageNum;
		NGUITools.SetActive(prevButton, OpenPage != 0);
		NGUITools.SetActive(nextButton, OpenPage != containersGrid.Count - 1);
		center.CenterOn(containersGrid [OpenPage].transform);
	}

    public void UpdatePageNumber(float containerXPosition)
    {
        // Truncates toward zero and drops the sign. For example, x = -1700 gives -1700/874 ≈
        // -1.94, so page 1; x = -1800 gives ≈ -2.06, so page 2.
        OpenPage = Math.Abs((int)(containerXPosition / containerStepX));
        UpdateButtonColor(OpenPage);
        NGUITools.SetActive(prevButton, OpenPage != 0);
        NGUITools.SetActive(nextButton, OpenPage != containersGrid.Count - 1);
    }
		
	private void UpdateButtonColor(int currentButton) {
	    // Does nothing before InitializeWindow sets currentPageButton.
	    if (currentPageButton == null) {
			return;
		}
		currentPageButton.GetComponentInChildren<UISprite>().color = new Color32( 255, 255, 255, 255 );
		currentPageButton = allButtons[currentButton];
		currentPageButton.GetComponentInChildren<UISprite>().color = new Color32( 183, 163, 123, 255 );
	}

	public void EnableCloseColliders () {
		foreach (Collider col in closeColliders) {
			col.enabled = true;
		}
	}

	/// <summary>
	/// Initialization must come before ResortItemsInScroll, because the resort reads itemsSort and
	/// containersGrid. The tween replays from its start on every open.
	/// </summary>
	public override void OpenWindow(int id, Hashtable contentParams) {
		base.OpenWindow(id, null);
	    if (!IsInitialize) {
	        InitializeWindow();
	    }
	    tween.ResetToBeginning();
	    tween.PlayForward();
        ResortItemsInScroll();

        if (contentParams != null && contentParams.ContainsKey("highlight"))
        {
            HighlightReward(contentParams["highlight"] as string);
        }

        if (contentParams != null && contentParams.ContainsKey("collection"))
	    {
            HighlightCollection(contentParams["collection"] as string);
	    }
    }

	/// <summary>
	/// Clears the highlight on the tracked card before closing. The close colliders are disabled
	/// until EnableCloseColliders turns them back on.
	/// </summary>
	public override void CloseWindow(bool CascadeClose = false) {
        if (highlightedItem)
        {
            highlightedItem.Highlight(false);
        }
	    base.CloseWindow(CascadeClose);
	    foreach (Collider col in closeColliders) {
			col.enabled = false;
		}
	}

    /// <summary>
    /// Appends the card to the list for each non-currency reward sid, creating the list on first
    /// use.
    /// </summary>
    private void SetRewardCollectionDic(CollectionItem item)
    {
        foreach (KeyValuePair<int,int> rwd in item.rewardSidCount)
        {
            if (Stock.IsCurrency(rwd.Key)) continue;
            if (!RewardCollectionItem.ContainsKey(rwd.Key))
            {
                List<CollectionItem> tempo = new List<CollectionItem> {item};
                RewardCollectionItem.Add(rwd.Key, tempo);
                
            }

            else
            {
                List<CollectionItem> tem = RewardCollectionItem[rwd.Key];
                tem.Add(item);
            }
        }

    }

}
