/*
 * Runs a paged shop window. On first open it reads the storage JSON for the current world, builds
 * a sorted list of item ids per category, creates the category buttons and shows the first
 * category. Ids are drawn into a small pool of ShopScrollContainer pages, each made of ShopItem
 * slots. When SharpScroll runs out of nodes, UpdatePool moves the far page to the other end and
 * refills it, while _indexFirstShopItem advances in steps of 6. Highlight requests wait for
 * initialization, put the requested id first in its category and attach a particle to that slot.
 * Opening and closing slide the container with iTween, and the window is deactivated only when the
 * slide-out completes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using UnityEngine;


public class ShopWindowNew : Window
{
    #region Fields

    /// <summary>
    /// When set, choosing a category whose button has a SubCategoryPopUp shows that popup instead
    /// of the item grid; see OnChooseItemCategory(ShopItemType).
    /// </summary>
    [Header("Показывать подкатегории в разделах: ")]
    [SerializeField] private bool isShowSubCategories;

    [SerializeField] private GameObject _shopWindowContainer;
    [SerializeField] private TweenColor _fadeTween;
    [SerializeField] private UICenterOnChild _centerOnChild;

    [SerializeField] private ItemTypeButtonsContainer ItemTypeButtonsContainer;

    [SerializeField] private UILabel goldDecorLabel;
    [SerializeField] private UILabel simpleDecorLabel;

    // Данные о том какие таблички и в каких котегориях ShopItemType есть
    private Dictionary<ShopItemType, List<KeyValuePair<int, int>>> _shopItemsList;
    
    // Данные о подкатегориях
    public List<ShopItemSubCategory_PopUp> SubCategoryPopUps;
    
    // Активный список отображаемых элементов
    private List<int> _activeItemIDs; 

    // Текущее активная категория 
    private ShopItemType _currentActiveItemType;

    /// <summary>
    /// Получить текущий список
    /// </summary>
    public ShopItemType CurrentActiveItemType
    {
        get
        {
            return _currentActiveItemType;
        }
    }

    /// <summary>
    /// Получить заполнения списка
    /// </summary>
    public Dictionary<ShopItemType, List<KeyValuePair<int, int>>> ShopItemsList
    {
        get
        {
            return _shopItemsList;
        }
    }

    /// <summary>
    /// Enabled in OpenWindow and disabled as soon as CloseWindow starts the slide-out.
    /// </summary>
    public Collider BackgroundCloseCollider;

    [SerializeField] private UIScrollView _gridScrollView;
    private SharpScroll _sharpScroll;

    /// <summary>
    /// Holds the ShopScrollContainer pages created under the grid in Initialization; UpdatePool
    /// relies on GetFirst/GetLast to pick which page to recycle.
    /// </summary>
    public UINewPool _uiObjectsPool;

    /// <summary>
    /// Индекс первого элемента
    /// </summary>
    private int _indexFirstShopItem;

    /// <summary>
    ///  Провреяет первая ли была инициализация. Предотвращает повторную инициализацию окна
    /// </summary>
    bool IsInitialize;

    /// <summary>
    /// Текущий показанный окно подкатегорий
    /// </summary>
    private ShopItemSubCategory_PopUp ActiveItemSubCategoryPopUp;

    /// <summary>
    /// Shown over the slot of a highlighted item; HighlightShopItem shows or hides it as that slot
    /// changes visibility.
    /// </summary>
    public UIAttachedParticle HighlightParticle;

    /// <summary>
    /// Ids listed under the current update's "items" in game data; ParseItemsStorageData gives them
    /// order -10000, so they sort ahead of every other item in their category.
    /// </summary>
    [HideInInspector]
    public List<int> newItems;

	[SerializeField] private UIScrollArrows _uiScrollArrows;

    /// <summary>
    /// Slot watched for visibility changes after a highlight; the particle stays only while this
    /// slot shows _highlightItemId.
    /// </summary>
    private ShopItem _highlightedShopItem;
    /// <summary>
    /// Set by OnChooseItemCategory(itemType, itemID) and reset to 0 in CloseWindow, which makes
    /// HighlightShopItem hide the particle.
    /// </summary>
    private int _highlightItemId;

    #region Static

    /// <summary>
    /// Sprite name per category; Important, Furniture and Making share the same sprite.
    /// </summary>
    public static readonly Dictionary<ShopItemType, string> IconsSpriteNames = new Dictionary<ShopItemType, string>
	{
        { ShopItemType.FruitPlants, "PlantsIco" },
        { ShopItemType.Decor, "DecorIco" },
        { ShopItemType.Production, "ProductionIco" },
        { ShopItemType.Important, "SpecialIco" },
        { ShopItemType.Resources, "ResourcesIco" },
        { ShopItemType.Animals, "AnimalsIco" },
        { ShopItemType.Furniture, "SpecialIco" },
        { ShopItemType.Making, "SpecialIco" }
    };

    /// <summary>
    /// Rank per category, with Important at 0 and Making at 7.
    /// </summary>
    public static readonly Dictionary<ShopItemType, int> ButtonTypesOrder = new Dictionary<ShopItemType, int>
    {
        { ShopItemType.Important, 0 },
	    { ShopItemType.FruitPlants, 1 },
	    { ShopItemType.Production, 2 },
	    { ShopItemType.Animals, 3 },
	    { ShopItemType.Decor, 4 },
	    { ShopItemType.Resources, 5 },
        { ShopItemType.Furniture, 6 },
        { ShopItemType.Making, 7 }
    };

    #endregion

	/// <summary>
	/// Максимальный индекс элемента
	/// </summary>
	public int MaximumShopItemIndex { get { return (_activeItemIDs.Count%2).Equals(0) ? _activeItemIDs.Count - 1 : _activeItemIDs.Count; } }

    /// <summary>
    /// True while a highlight request is being handled, so that InitializePool skips its decor
    /// reordering and the highlighted id stays at index 0.
    /// </summary>
    private bool isSearchDecor;

    public ShopWindowNew(Collider backgroundCloseCollider)
    {
        BackgroundCloseCollider = backgroundCloseCollider;
    }
    #endregion

    #region BaseWindow functions

    /// <summary>
    /// Order matters here: newItems must be filled before ParseItemsStorageData reads it, the pool
    /// must exist before InitializePool runs, and buttons must be built from the parsed lists
    /// before the first category is chosen through GetButton.
    /// </summary>
    protected override void Initialization()
    {
        newItems = new List<int>();
		// Every key under the current update's "items" is parsed as an int, so a non-numeric key
		// throws here.
		foreach (string sid in GameData.instance.jsonData["updates"][UpdateNewsManager.instance.UpdateId]["items"].Keys)
		{
            newItems.Add(int.Parse(sid));
		}
        base.Initialization();

        // TOP panel
        _shopItemsList = new Dictionary<ShopItemType, List<KeyValuePair<int, int>>>();

        // Grid content
        UIGrid grid = this.grid.GetComponent<UIGrid>();

        _uiObjectsPool.CreatePool<ShopScrollContainer>(grid.gameObject);
        _uiObjectsPool.SetExtremeObjects();
        
        _centerOnChild.Recenter();
        
        _sharpScroll = _gridScrollView.GetComponent<SharpScroll>();
        if (_sharpScroll != null)
        {
            _sharpScroll.InitializeScroll();
            // Every page change reported by SharpScroll goes to UpdatePool, which recycles
            // containers at the ends.
            _sharpScroll.OnScrollAction += UpdatePool;
        }
        
        _gridScrollView.onDragStarted += ToolTipManager.instance.HideToolTip;

        // Must run before CreateItemTypesButtons, because the buttons are built from the category
        // lists filled here.
        ParseItemsStorageData();

        ItemTypeButtonsContainer.CreateItemTypesButtons(ShopItemsList, SubCategoryPopUps);

        OnChooseItemCategory(GetFirstOrderButtonType());

        // Set last; Highlight coroutines waiting on this flag continue from the next frame.
        IsInitialize = true;
    }

    /// <summary>
    /// Highlight requests are passed on before Initialization runs, because the Highlight coroutine
    /// waits on IsInitialize.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // Prefab loading is paused while the shop is open; DelayCloseWindowBase turns it back on.
        if (PrefabsManager.instance.prefabOnLoad)
        {
            PrefabsManager.instance.canLoadPrefab = false;
        }
        base.OpenWindow(id, contentParams);

        if (contentParams != null && contentParams.Contains("HighlightValues"))
        {
            // The highlight parameter must be a Dictionary<int, ShopItemType> from item id to its
            // category.
            var decorHighlightDict = contentParams["HighlightValues"] as Dictionary<int, ShopItemType>;
            foreach (var decorSid in decorHighlightDict.Keys)
            {
                HighlightItem(decorSid, decorHighlightDict[decorSid]);
            }
        }

        // Only the first open builds lists, buttons and pages; later opens call RefreshShopItems
        // on the slots already shown and keep the current ids and category.
        if (!IsInitialize)
        {
            Initialization();
        }
        else
        {
            RefreshShopItems();
        }
        
        BackgroundCloseCollider.enabled = true;
        
        iTween.Stop(gameObject);
        
        // Slides the container to local y 0 over 0.5 s, then calls OnShowTweenEnd on this object
        // by name.
        iTween.MoveTo(_shopWindowContainer,
            iTween.Hash("islocal", true,
            "y", 0,
            "movetopath", false,
            "time", 0.5f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnShowTweenEnd",
            "oncompletetarget", gameObject));
    }

	/// <summary>
	/// Only starts the close: the container slides to y -850 over 0.3 s while the fade plays in
	/// reverse, and the real close happens in DelayCloseWindowBase when the tween completes.
	/// </summary>
	public override void CloseWindow(bool CascadeClose = false)
    {
        _highlightItemId = 0;

        BackgroundCloseCollider.enabled = false;
        
        iTween.Stop(gameObject);
        
        iTween.MoveTo(_shopWindowContainer,
              iTween.Hash("islocal", true,
              "y", -850f,
              "movetopath", false,
              "time", 0.3f,
              "oncomplete", "DelayCloseWindowBase",
              "oncompletetarget", gameObject));
        _fadeTween.PlayReverse();
    }

    /// <summary>
    /// Called by iTween by name when the slide-out ends; it resets the fade for the next open,
    /// closes the base window, clears objects, deactivates the window and allows prefab loading
    /// again.
    /// </summary>
    private void DelayCloseWindowBase()
    {
        _fadeTween.ResetToBeginning();
        CloseWindowWithDelay(false);
        ClearObjects();
        NGUITools.SetActive(gameObject, false);
        PrefabsManager.instance.canLoadPrefab = true;
    }

    /// <summary>
    /// Recycles a page when the scroll reaches the end of its nodes. Example: with 20 ids and no
    /// next node, moving Next from index 6 to 12 gives 18 &lt; 20, so the first container is placed
    /// one cellWidth past the last and shows ids 18 and 19, with the remaining slots emptied.
    /// </summary>
    public void UpdatePool(SharpScroll.ScrollDirection direction)
    {
        ShopScrollContainer firstChild = _uiObjectsPool.GetFirst<ShopScrollContainer>();
        ShopScrollContainer lastChild = _uiObjectsPool.GetLast<ShopScrollContainer>();

        if (direction.Equals(SharpScroll.ScrollDirection.Previous))
        {
            // Mirror of the Next case: the last container is moved one cellWidth before the first
            // and filled with the page that starts 6 ids before the new first index.
            _indexFirstShopItem -= 6;
            bool isExistPrevious = (_indexFirstShopItem - 6) >= 0;
            if (_sharpScroll.ActiveNode.Previous == null && isExistPrevious)
            {
                Vector3 localPosition = lastChild.transform.localPosition;
                localPosition.x = firstChild.transform.localPosition.x - grid.GetComponent<UIGrid>().cellWidth;
                lastChild.transform.localPosition = localPosition;
                for (int i = 0; i < lastChild.ShopItems.Length; i++)
                {
                    int itemIdIndex = _indexFirstShopItem - 6 + i;
                    if (itemIdIndex < _activeItemIDs.Count)
                    {
                        lastChild.ShopItems[i].gameObject.SetActive(true);
                        lastChild.ShopItems[i].UpdateItem(_activeItemIDs[itemIdIndex], _currentActiveItemType);
                    }
                    else
                    {
                        lastChild.ShopItems[i].UpdateItemAsEmpty();
                    }
                }

                // The pool and SharpScroll pages are updated after the move, so the next scroll
                // step works from the new layout.
                _uiObjectsPool.UpdateLastElement();

                _sharpScroll.UpdatePages();
            }
        }

        if (direction.Equals(SharpScroll.ScrollDirection.Next))
        {
            _indexFirstShopItem += 6;
            bool isExistNext = (_indexFirstShopItem + 6) < _activeItemIDs.Count;
            if (_sharpScroll.ActiveNode.Next == null && isExistNext)
            {
                Vector3 localPosition = firstChild.transform.localPosition;
                localPosition.x = lastChild.transform.localPosition.x + grid.GetComponent<UIGrid>().cellWidth;
                firstChild.transform.localPosition = localPosition;
                for (int i = 0; i < firstChild.ShopItems.Length; i++)
                {
                    int itemIdIndex = _indexFirstShopItem + 6 + i;
                    if (itemIdIndex < _activeItemIDs.Count)
                    {
                        firstChild.ShopItems[i].gameObject.SetActive(true);
                        firstChild.ShopItems[i].UpdateItem(_activeItemIDs[itemIdIndex], _currentActiveItemType);
                    }
                    else
                    {
                        firstChild.ShopItems[i].UpdateItemAsEmpty();
                    }
                }
                
                // Same bookkeeping as the Previous case, for the container now at the far end.
                _uiObjectsPool.UpdateFirstElement();

                _sharpScroll.UpdatePages();
            }
        }

        // Arrows are recomputed after every page change, whether or not a container was moved.
        UpdateUIArrows();
    }
    #endregion

    #region ScrollView
    /// <summary>
    /// Прокрутить до следующего элемента слева
    /// </summary>
    public void OnScrollNext()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        // ScrollManual moves ActiveNode first, so the centering call targets the new page.
        _sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Next);
        _centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
    }

    /// <summary>
    /// Прокрутить до предыдущего элемента справа
    /// </summary>
    public void OnScrollPrevious()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        _sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Previous);
        _centerOnChild.CenterOn(_sharpScroll.ActiveNode.Value);
    }

    /// <summary>
    /// Re-runs UpdateItem() on every slot of every pooled page without changing which ids are
    /// shown.
    /// </summary>
    public void RefreshShopItems()
    {
        for (int i = 0; i < _uiObjectsPool.Count; i++)
        {
            ShopScrollContainer child = _uiObjectsPool[i] as ShopScrollContainer;
            foreach (ShopItem shopItem in child.ShopItems)
            {
                shopItem.UpdateItem();
            }
        }
    }

    public void HighlightItems(Dictionary<int, ShopItemType> highlightDict)
    {
        foreach (var decorSid in highlightDict.Keys)
        {
            HighlightItem(decorSid, highlightDict[decorSid]);
        }
    }

    /// <summary>
    /// StartCoroutine needs an active GameObject, so the highlight starts only if the window is
    /// already shown; OpenWindow calls this after base.OpenWindow for that reason.
    /// </summary>
    public void HighlightItem(int itemID, ShopItemType itemType)
    {
        isSearchDecor = true;

        if (gameObject.activeSelf)
        {
            StartCoroutine(Highlight(itemID, itemType));
        }
    }

    /// <summary>
    /// Waits frame by frame until initialization has finished, then selects the category with the
    /// requested id moved to index 0. The first slot of the first pooled page therefore holds that
    /// id after InitializePool. The handler is removed before it is added so that repeated
    /// highlights never register it twice.
    /// </summary>
    private IEnumerator Highlight(int itemID, ShopItemType itemType)
    {
        while (!IsInitialize)
        {
            yield return null;
        }

        OnChooseItemCategory(itemType, itemID);

        if (_activeItemIDs == null || !_activeItemIDs.Contains(itemID))
        {
            isSearchDecor = false;
            yield break;
        }
        
        // After InitializePool, index 0 of _activeItemIDs is always in the first slot of the first
        // pooled page.
        ShopItem firstItem = _uiObjectsPool.GetFirst<ShopScrollContainer>().ShopItems.First();
        _highlightedShopItem = firstItem;
        HighlightParticle.ShowParticle(firstItem.transform);
        firstItem.OnChangeVisible -= HighlightShopItem;
        firstItem.OnChangeVisible += HighlightShopItem;

        isSearchDecor = false;
    }

    /// <summary>
    /// Установить позиции для нас.объектов и наполнение контентом для них
    /// </summary>
    private void InitializePool()
    {
        UIGrid grid = this.grid.GetComponent<UIGrid>();

        // Every redraw starts paging from the first id; UpdatePool and UpdateUIArrows work
        // relative to this index.
        _indexFirstShopItem = 0;
        int shopItemCounter = 0;

        _uiObjectsPool.ResetElementsOrder();

		// Reorders decor by the first cost key: the cost of a "Tribute" item, otherwise its price.
		// The first item with key "26" marks a slot, and the next item with key "27" is swapped
		// into that slot, after which the scan resumes after it. Trace: [A(26), B, C(27)] becomes
		// [C, B, A], then A is marked again at index 2 with nothing after it.
		if (_currentActiveItemType == ShopItemType.Decor && !isSearchDecor)
		{
			int last_halloween_decor_index = 0;
			bool is_first_prize_decor_found = true;
			JsonData storageData = GameData.instance.jsonData["storage"];
			for (int i = 0; i < _activeItemIDs.Count; i++)
			{
				string preferedCostType = storageData[_activeItemIDs[i].ToString()]["type"].ToString() == "Tribute" ? 
					((JsonData)storageData[_activeItemIDs[i].ToString()]["instance"]["cost"]).Keys.First() 
                    : storageData[_activeItemIDs[i].ToString()]["price"].Keys.First();
				if (preferedCostType == "26" && is_first_prize_decor_found)
				{
					last_halloween_decor_index = i;
					is_first_prize_decor_found = false;
				}
				if (preferedCostType == "27" && !is_first_prize_decor_found)
				{
					int temp = _activeItemIDs[i];
                    _activeItemIDs[i] = _activeItemIDs[last_halloween_decor_index];
					_activeItemIDs[last_halloween_decor_index] = temp;
					i = last_halloween_decor_index;
					is_first_prize_decor_found = true;
				}
			}
		}

        // Ids are handed out to slots in pool order. Slots past the last id are emptied, and whole
        // containers that start past the last id are deactivated. The counter advances for empty
        // slots too, so the next container sees it past the end.
        for (int i = 0; i < _uiObjectsPool.Count; i++)
        {
            ShopScrollContainer child = _uiObjectsPool[i] as ShopScrollContainer;
            if (child == null)
            {
                continue;
            }

            if (shopItemCounter >= _activeItemIDs.Count)
            {
                NGUITools.SetActive(child.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(child.gameObject, true);
                for (int j = 0; j < child.ShopItems.Length; j++)
                {
                    if (shopItemCounter < _activeItemIDs.Count)
                    {
                        child.ShopItems[j].gameObject.SetActive(true);
                        child.ShopItems[j].UpdateItem(_activeItemIDs[shopItemCounter], _currentActiveItemType);
                    }
                    else
                    {
                        child.ShopItems[j].UpdateItemAsEmpty();
                    }

                    ++shopItemCounter;
                }
            }
        }

        // Pages are rebuilt before SharpScroll is reset to its default node, so the reset works on
        // the new layout.
        _sharpScroll.UpdatePages();
        _sharpScroll.SetToDefault();
        grid.Reposition();

        UpdateUIArrows();
    }

    /// <summary>
    /// Always hides any subcategory popup first, then rebuilds the pages from _activeItemIDs and
    /// scrolls back to the start.
    /// </summary>
    private void DrawShopItemsGrid()
    {
        HideShopSubCategories();
        ShowShopItemsGrid();

        UIGrid grid = this.grid.GetComponent<UIGrid>();

        InitializePool();
        grid.Reposition();
        _gridScrollView.ResetPosition();
    }

    /// <summary>
    /// Shows the popup in place of the grid; the arrows are hidden because they refer to grid
    /// pages.
    /// </summary>
    private void ShowItemSubCategory(ShopItemSubCategory_PopUp popUp)
    {
        ActiveItemSubCategoryPopUp = popUp;

        HideShopItemsGrid();
        ShowShopSubCategories();
        HideArrows();
    }

    /// <summary>
    /// These show/hide helpers return early when the object is already in the wanted state, so
    /// SetActive is only called on a real change.
    /// </summary>
    private void ShowShopItemsGrid()
    {
        if (grid.activeInHierarchy)
        {
            return;
        }
        
        NGUITools.SetActive(grid, true);
    }

    private void HideShopItemsGrid()
    {
        if (!grid.activeInHierarchy)
        {
            return;
        }
        
        NGUITools.SetActive(grid, false);
    }

    private void ShowShopSubCategories()
    {
        if ((ActiveItemSubCategoryPopUp == null) || ActiveItemSubCategoryPopUp.gameObject.activeInHierarchy)
        {
            return;
        }

        NGUITools.SetActive(ActiveItemSubCategoryPopUp.gameObject, true);
    }

    private void HideShopSubCategories()
    {
        if ((ActiveItemSubCategoryPopUp == null) || !ActiveItemSubCategoryPopUp.gameObject.activeInHierarchy)
        {
            return;
        }

        NGUITools.SetActive(ActiveItemSubCategoryPopUp.gameObject, false);
    }

    /// <summary>
    /// Событие вызыва отображения подкатегорий
    /// </summary>
    public void OnShowItemSubCategoryGrid(ShopSubCategory subCategoryType, ShopItemType itemType)
    {
        // Выбрать активный список id
        ChooseSubItemsIDList(subCategoryType, itemType);

        // Отобразить покупки подкатегории 
        DrawShopItemsGrid();

        // Спрятать выбор подкатегории
        HideShopSubCategories();
    }

    /// <summary>
    /// Keeps ids of the category whose storage "type" matches a subcategory name, ignoring case.
    /// Results are grouped in the order of CreateCategoryList, so Golden items come before
    /// WalkGolden and Singledecor items.
    /// </summary>
    private void ChooseSubItemsIDList(ShopSubCategory subCategoryType, ShopItemType itemType)
    {
        IEnumerable<ShopSubCategory> categoryList = CreateCategoryList(subCategoryType);

        List<int> activeItemsIDs = UpdateActiveItemsIDList(itemType);
        JsonData storageData = GameData.instance.jsonData["storage"];

        List<int> tempItemsIDs = new List<int>();

        foreach (var categoryType in categoryList)
        {
            tempItemsIDs.AddRange(activeItemsIDs.Where(decorSid => string.Equals(storageData[decorSid.ToString()]["type"].ToString(), categoryType.ToString(), StringComparison.CurrentCultureIgnoreCase)));
        }
        
        _activeItemIDs = tempItemsIDs;
    }

    /// <summary>
    /// Golden also pulls in WalkGolden and Singledecor; every other subcategory maps only to
    /// itself.
    /// </summary>
    private static IEnumerable<ShopSubCategory> CreateCategoryList(ShopSubCategory subCategoryType)
    {
        List<ShopSubCategory> subCategoryList = new List<ShopSubCategory> { subCategoryType };

        if (subCategoryType == ShopSubCategory.Golden)
        {
            subCategoryList.Add(ShopSubCategory.WalkGolden);
            subCategoryList.Add(ShopSubCategory.Singledecor);
        }

        return subCategoryList;
    }

    #endregion

    #region Активация табов категорий на нижней панели

    /// <summary>
    /// Нажатие на кнопку Типа покупок в нижней вкладке
    /// </summary>
    public void OnChooseItemCategory(ShopItemType itemType)
    {
        ActivateItemType(itemType);

        // Choosing a category by hand removes any highlight; the highlight path uses the other
        // overload and leaves the particle alone.
        if (HighlightParticle.IsPlay)
        {
            HighlightParticle.HideParticle();
        }

        ChooseItemTypeButton button = ItemTypeButtonsContainer.GetButton(itemType);
        if (isShowSubCategories && button.SubCategoryPopUp != null)
        {
            ShowItemSubCategory(button.SubCategoryPopUp);
        }
        else
        {
            // Отобразить покупки выбранного типа
            _activeItemIDs = UpdateActiveItemsIDList(itemType);
            DrawShopItemsGrid();
        }
    }

    /// <summary>
    /// Нажатие на кнопку Типа покупок в нижней вкладке c верхним айдишником итема
    /// </summary>
    public void OnChooseItemCategory(ShopItemType itemType, int itemID)
    {
        // Shows no subcategory popup. If the id is not in the category, the category button is
        // still activated but the grid is not redrawn.
        ActivateItemType(itemType);

        _activeItemIDs = UpdateActiveItemsIDList(itemType);

        if (_activeItemIDs == null || !_activeItemIDs.Contains(itemID))
        {
            return;
        }

        // Moving the id to index 0 puts it on the first page, where Highlight expects it.
        _activeItemIDs.Remove(itemID);
        _activeItemIDs.Insert(0, itemID);

        _highlightItemId = itemID;

        DrawShopItemsGrid();
    }

    /// <summary>
    /// Активация выбранного типа в нижней панели
    /// </summary>
    /// <param name="activateItemType"></param>
    private void ActivateItemType(ShopItemType activateItemType)
    {
        // An unknown type is logged and leaves the current category and buttons unchanged;
        // otherwise the old button is deactivated before the new one is activated.
        ChooseItemTypeButton button = ItemTypeButtonsContainer.GetButton(activateItemType);
        if (button == null)
        {
            Debug.Log("ShopItemType " + activateItemType + " not found");
            return;
        }

        ChooseItemTypeButton currentActiveButton = ItemTypeButtonsContainer.GetButton(CurrentActiveItemType);
        if (currentActiveButton != null)
        {
            currentActiveButton.MakeUnactive();
        }

        _currentActiveItemType = activateItemType;

        button.MakeActive();
    }

    /// <summary>
    /// Обновить список предметов
    /// </summary>
    /// <param name="itemType"></param>
    /// <returns></returns>
    public List<int> UpdateActiveItemsIDList(ShopItemType itemType)
    {
        // Returns a new list on each call, so callers can reorder it without changing
        // _shopItemsList. Returns null when the category was not parsed.
        List<int> tempItemsIDs = null;
        List<KeyValuePair<int, int>> tempData;

        _shopItemsList.TryGetValue(itemType, out tempData);

        // Если данные найдены, берём из них список id
        if (tempData != null)
        {
            tempItemsIDs = tempData.Select(key => key.Key).ToList();
        }

        return tempItemsIDs;
    }

    #endregion

    #region Animation
    /// <summary>
    /// Called by iTween by name at the end of the slide-in; it adds a punch to the background and
    /// grid.
    /// </summary>
    private void OnShowTweenEnd()
    {
        Helper.TweenPunchScale(Background, new Vector2(0f, 0.08f));
        Helper.TweenPunchPosition(Background, new Vector2(0f, 0.1f));

        Helper.TweenPunchPosition(grid, new Vector2(0f, 0.1f));
    }

    #endregion

    #region StorageData parsing


    /// <summary>
    /// Function analyzing all storage and take all needed data
    /// </summary>
    private void ParseItemsStorageData()
    {
        // Reads storage[world]["shop"], where each category tag maps item ids to an availability
        // flag, plus an "s" key that is skipped. A category is kept only if its tag parses to a
        // defined ShopItemType listed in the scene config and found in the bundles. Each item's
        // sort value is its storage order plus 5000 when unavailable, so order 12 becomes 5012 and
        // sorts after every available item below 5000.
        JsonData storageJsonData = GameData.instance.jsonData["storage"];
        string worldName = WorldManager.instance.currentWorldName;
        JsonData locationJsonData = storageJsonData[worldName];
        JsonData shopJsonData = locationJsonData["shop"];

        ShopItemType[] shopItemTypesInScene = SceneConfigManager.CurrentSceneConfig.ShopItemTypes;

        foreach (string shopTag in shopJsonData.Keys)
        {
            JsonData shopCategoryJsonData = shopJsonData[shopTag];

            ShopItemType shopItemType;
            try
            {
                shopItemType = (ShopItemType)Enum.Parse(typeof(ShopItemType), shopTag);
            }
            catch (ArgumentException)
            {
                continue;
            }

            bool contains = shopItemTypesInScene.Contains(shopItemType);
            
            // Enum.Parse also accepts numeric strings that match no named value, so IsDefined
            // rejects those tags.
            bool check = Enum.IsDefined(typeof(ShopItemType), shopItemType);
            
            bool isInSceneBundle = AssetBundleLoader.instance.ContainsInbundles(shopTag);
            if (!isInSceneBundle || !check || !contains)
            {
                continue;
            }

            List<KeyValuePair<int, int>> tempList = new List<KeyValuePair<int, int>>();

            List<string> itemIdStringsList = shopCategoryJsonData.Keys.Where(c => !c.Equals("s")).ToList();
            foreach (string itemId in itemIdStringsList)
            {
                try
                {
                    // Items missing from the bundles are still kept when their storage type is
                    // "Energy".
                    bool skip = !AssetBundleLoader.instance.ContainsInbundles(itemId);
                    bool isEnergy = storageJsonData[itemId]["type"].ToString() == "Energy";
                    if (skip && !isEnergy)
                    {
                        continue;
                    }

                    // Both names are true when the stored flag is 0, and either one being true
                    // drops the item.
                    bool isVisible = !Convert.ToBoolean(Int32.Parse(storageJsonData[itemId]["visible"].ToString()));
                    bool hasMarketAccess = !Convert.ToBoolean(Int32.Parse(storageJsonData[itemId]["market"].ToString()));

                    if (isVisible || hasMarketAccess)
                    {
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Debug.Log(string.Format("Item with sid: {0}, category: {1}_{2} not found in Storage", 
                        itemId, (int)shopItemType, shopItemType));
                    continue;
                }

                bool isawailable = Convert.ToBoolean(Int32.Parse(shopCategoryJsonData[itemId].ToString()));
                int orderValue = Int32.Parse(storageJsonData[itemId]["order"].ToString());
                if (!isawailable)
                {
                    orderValue += 5000;
                }

                int itemIdInt = int.Parse(itemId);

				if (newItems.Contains(itemIdInt))
				{
                    // New items get a fixed -10000 no matter their order or availability.
                    orderValue = -10000;
				}

                tempList.Add(new KeyValuePair<int, int>(itemIdInt, orderValue));
            }

            // OrderBy is stable, so items with equal order values keep their storage key order.
            _shopItemsList.Add(shopItemType, tempList.OrderBy(key => key.Value).ToList());
        }
    }

    /// <summary>
    /// Falls back to Important when the container has no first button; the check uses Unity's
    /// object-to-bool conversion.
    /// </summary>
    private ShopItemType GetFirstOrderButtonType()
    {
        ShopItemType itemType = ShopItemType.Important;
        ChooseItemTypeButton button = ItemTypeButtonsContainer.GetFirstButton();
        if (button)
        {
            itemType = button.ShopItemType;
        }
        return itemType;
    }

    /// <summary>
    /// Runs on each visibility change of the watched slot. The particle is shown only when the slot
    /// still holds _highlightItemId and is visible; otherwise it is hidden, as after CloseWindow
    /// resets the id to 0.
    /// </summary>
    private void HighlightShopItem()
    {
        bool isEqual = _highlightItemId.Equals(_highlightedShopItem.ItemData.ItemSid);
        bool isVisible = _highlightedShopItem.Visible;
        if (isEqual && isVisible)
        {
            HighlightParticle.ShowParticle(_highlightedShopItem.transform);
        }

        if (!isEqual || !isVisible)
        {
            HighlightParticle.HideParticle();
        }
    }

    #endregion

    #region ScrollArrow region

	/// <summary>
	/// Previous appears after the first page, and Next appears while 6 more ids remain. With 20
	/// ids, index 12 gives 18 &lt; 20 and Next is shown; at index 18 it is hidden.
	/// </summary>
	private void UpdateUIArrows()
	{
        _uiScrollArrows.PreviousButton.gameObject.SetActive(_indexFirstShopItem > 0);
        _uiScrollArrows.NextButton.gameObject.SetActive((_indexFirstShopItem + 6) < _activeItemIDs.Count);
	}

	private void HideArrows()
	{
		_uiScrollArrows.PreviousButton.gameObject.SetActive(false);
		_uiScrollArrows.NextButton.gameObject.SetActive(false);
	}

    #endregion

    void Awake()
    {
        // Both decor labels take their text from the locale dictionary by key.
        goldDecorLabel.text = Lang.localeDictionary["flash:1479915454446"];
        simpleDecorLabel.text = Lang.localeDictionary["flash:1479915423229"];
    }

    /// <summary>
    /// Joins the id lists of every parsed category except Invisible, in the order Enum.GetValues
    /// returns them. Each category keeps its own sorted order, and categories that were not parsed
    /// are left out.
    /// </summary>
    public List<int> GetShopItems()
    {
        List<int> result = new List<int>();

        foreach (ShopItemType itemType in Enum.GetValues(typeof(ShopItemType)).Cast<ShopItemType>().Where((ShopItemType key) => { return key != ShopItemType.Invisible; }).Where((ShopItemType key) => { return _shopItemsList.ContainsKey(key); }).ToArray())
        {
            result.AddRange(_shopItemsList[itemType].Select((KeyValuePair<int, int> item) => { return item.Key; }));
        }

        return result;
    }
}
