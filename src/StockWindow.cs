/*
 * A scrolling grid of stock items that reuses a fixed pool of item objects instead of creating one
 * object per item. UpdateItemsList builds itemsList from the filtered stock. ResetItemsPool then
 * binds the pooled StockItems from the top, while RefreshItemsPool binds them from the current
 * first index. While the user drags, a coroutine moves items that leave the band bounded by
 * closeCollider to the other end of the grid and rebinds them, and _indexFirstShopItem tracks
 * which itemsList entry the first pooled object shows. OpenWindow runs Initialization once, plays
 * the slide-in tweens and chooses a reset or a refresh by comparing the stock count with the last
 * one seen.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class StockWindow : Window
{
    public List<GameObject> backgrounds;
    public List<GameObject> tweenPositions;
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public GameObject title;
    public GameObject container;
    public Collider closeCollider;
    [SerializeField]
    private UIObjectsPool _uiObjectsPool;
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private TweenColor fadeTween;
    /// <summary>
    /// World-space vertical bounds taken from closeCollider. Items whose y leaves this band are
    /// moved to the other end of the grid.
    /// </summary>
    private float _minLimitY;
    private float _maxLimitY;
    /// <summary>
    /// itemsList index shown by the first pooled object. The pool covers the entries from this
    /// index up to this index + pooledAmount - 1.
    /// </summary>
    private int _indexFirstShopItem;
    private float cellHeight;
    private float cellWidth;
    [SerializeField]
    public List<int> itemsList;
    /// <summary>
    /// Columns per row. The recycling code expects x positions 0, cellWidth and 2 * cellWidth when
    /// this is 3.
    /// </summary>
    private int rowSize = 3;
    private int highlightedStockItem;
    /// <summary>
    /// Length of itemsList at the last rebuild; OpenWindow compares it with StockItemsCount.
    /// </summary>
    private int _lastStockItemCount;
    private Coroutine _scrollCoroutine;
    private bool IsInitialize;

    /// <summary>
    /// Uses the same stock filter as UpdateItemsList, so it equals itemsList.Count while the filter
    /// result is unchanged.
    /// </summary>
    public int StockItemsCount
    {
        get
        {
            var stocks = Stock.instance.helper.FilterStock(true, false);
            return stocks.Count;
        }
    }
    /// <summary>
    /// Cell sizes are read from the child UIGrid. The pool is created on grid, filled by
    /// ResetItemsPool, and its extreme objects are set again once the items have positions. The
    /// drag start and end hooks drive the recycling coroutine.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        var uiGrid = GetComponentInChildren<UIGrid>();
        cellWidth = uiGrid.cellWidth;
        cellHeight = uiGrid.cellHeight;

        _uiObjectsPool.CreatePool(grid);
        ResetItemsPool();
        _uiObjectsPool.SetExtremeObjects();

        _scrollView.currentMomentum = Vector3.zero;
        _scrollView.onDragStarted += OnStartScroll;
        _scrollView.onDragFinished += OnStopScroll;

        _minLimitY = closeCollider.bounds.min.y;
        _maxLimitY = closeCollider.bounds.max.y;
        IsInitialize = true;
    }

    /// <summary>
    /// The field keeps only the coroutine started by the latest drag.
    /// </summary>
    private void OnStartScroll()
    {
        _scrollCoroutine = null;
        _scrollCoroutine = StartCoroutine(UpdateObjectsPool());
    }

    private void OnStopScroll()
    {
        if (_scrollCoroutine != null)
        {
            StopCoroutine(_scrollCoroutine);
        }
    }

    /// <summary>
    /// Checks both ends once per frame, at the end of the frame, until OnStopScroll stops it.
    /// </summary>
    private IEnumerator UpdateObjectsPool()
    {
        while (true)
        {
            CheckFirstPoolElement();
            CheckLastPoolElement();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// When the first item has scrolled above the upper bound, moves up to rowSize items from the
    /// front to after the last item, for as long as itemsList has entries for them.
    /// </summary>
    private void CheckFirstPoolElement()
    {
        Transform currentFirstItem = _uiObjectsPool.First.transform;

        if (currentFirstItem.position.y > _maxLimitY)
        {
            for (int i = 0; i < rowSize; i++)
            {
                GameObject newItem = _uiObjectsPool.First;

                float newPositionX;
                GameObject lastItem = _uiObjectsPool.Last;
                float positionY = lastItem.transform.localPosition.y;
                // The entry for the slot after the last pooled object. For example, with index 0
                // and 15 pooled objects this is itemsList[15].
                int itemIndex = _indexFirstShopItem + _uiObjectsPool.pooledAmount;

                if (itemIndex < itemsList.Count)
                {
                    _indexFirstShopItem++;
                    newItem = _uiObjectsPool.GetPooledObjects();

                    // If the last item is in the rightmost column (x >= 2 * cellWidth for three
                    // columns), the moved item starts a new row at x 0, one cell lower. Otherwise
                    // it goes one cell to the right on the same row.
                    if (lastItem.transform.localPosition.x >= cellWidth * (rowSize - 1))
                    {
                        newPositionX = 0;
                        positionY -= cellHeight;
                    }
                    else
                    {
                        newPositionX = lastItem.transform.localPosition.x + cellWidth;
                    }

                    newItem.transform.localPosition = new Vector3(newPositionX, positionY , 0);
                    newItem.GetComponent<StockItem>().UpdateStockItem(itemsList[itemIndex]);
                }
            }
        }
    }

    /// <summary>
    /// When the last item has dropped below the lower bound, moves as many items as share the last
    /// item's row back in front of the first item, while earlier entries exist.
    /// </summary>
    private void CheckLastPoolElement()
    {
        Transform currentLastItem = _uiObjectsPool.Last.transform;

        if (currentLastItem.position.y < _minLimitY)
        {
            int numberOfLastItemInOneLine = GetStockItemRowSize(_uiObjectsPool.Last.transform);

            for (int i = 0; i < numberOfLastItemInOneLine; i++)
            {
                GameObject replacedItem = _uiObjectsPool.Last;

                float replacedItemPositionX = cellWidth * (rowSize - 1);
                GameObject firstItem = _uiObjectsPool.First;
                float replacedItemPositionY = firstItem.transform.localPosition.y;

                if (_indexFirstShopItem > 0)
                {
                    _indexFirstShopItem--;
                    replacedItem = _uiObjectsPool.GetPooledObjects(false);

                    // Mirrors the forward case. A first item in column 0 sends the moved item to
                    // the rightmost column one row higher; otherwise it goes one cell to the left.
                    if (firstItem.transform.localPosition.x <= 0)
                    {
                        replacedItemPositionX = cellWidth * (rowSize - 1);
                        replacedItemPositionY += cellHeight;
                    }
                    else
                    {
                        replacedItemPositionX = firstItem.transform.localPosition.x - cellWidth;
                    }

                    replacedItem.transform.localPosition = new Vector3(replacedItemPositionX, replacedItemPositionY, 0);
                    replacedItem.GetComponent<StockItem>().UpdateStockItem(itemsList[_indexFirstShopItem]);

                    replacedItemPositionX -= cellWidth;
                }
            }
        }
    }

    /// <summary>
    /// Counts pooled items whose world y exactly equals the given item's y. This gives the length
    /// of a row, including a partly filled last row.
    /// </summary>
    private int GetStockItemRowSize(Transform stockItemTransform)
    {
        StockItem[] items = _uiObjectsPool.pooledObjects.Select(obj => obj.GetComponent<StockItem>()).ToArray();

        float stockItemY = stockItemTransform.position.y;

        var itemsInOneRow = items.Where(itemTransform => itemTransform.transform.position.y.Equals(stockItemY));

        return itemsInOneRow.ToList().Count;
    }

    /// <summary>
    /// Non-material items come first and materials follow. Materials whose "mtype" equals
    /// QuestType.Story are inserted at the front of the material group, so the last such item found
    /// comes first. For example, A (tool), B (story material), C (material) and D (story material)
    /// give A, D, B, C.
    /// </summary>
    private void UpdateItemsList()
    {
        var tempMatList = new List<int>();
        var qMatList = new List<int>();
        var allStock = Stock.instance.helper.FilterStock(true, false);

        foreach (var p in allStock)
        {
            if (GameData.instance.jsonData["storage"][p.Key.ToString()]["type"].ToString().Equals("Material"))
            {
                if (GameData.instance.jsonData["storage"][p.Key.ToString()]["mtype"].ToString().Equals(QuestType.Story))
                {
                    qMatList.Insert(0, p.Key);
                }
                else
                {
                    qMatList.Add(p.Key);
                }
            }
            else
            {
                tempMatList.Add(p.Key);
            }
        }
        tempMatList.AddRange(qMatList);

        itemsList = tempMatList;
        _lastStockItemCount = itemsList.Count;
    }

    /// <summary>
    /// Rebuilds the list and binds the pooled objects starting from the first entry. UIGrid then
    /// lays them out, and the view scrolls back to the top.
    /// </summary>
    public void ResetItemsPool()
    {
        _uiObjectsPool.SetExtremeObjects();
        UpdateItemsList();
        ResetPooledStockItems();

        CheckActiveScrollView();
    }

    /// <summary>
    /// Pooled objects past the end of itemsList are hidden. For example, 5 items and 15 pooled
    /// objects show 5 and hide 10.
    /// </summary>
    private void ResetPooledStockItems()
    {
        int index = 0;

        _indexFirstShopItem = 0;
        foreach(GameObject pooledObject in _uiObjectsPool.pooledObjects)
        {
            if (index < itemsList.Count)
            {
                pooledObject.SetActive(true);
                pooledObject.GetComponent<StockItem>().UpdateStockItem(itemsList[index]);
            }
            else
            {
                pooledObject.SetActive(false);
            }
            index++;
        }

        grid.GetComponent<UIGrid>().Reposition();
        _scrollView.ResetPosition();
    }

    /// <summary>
    /// Keeps the scroll position and the first index and only rebinds data; StockSellWindow calls
    /// it after a sale.
    /// </summary>
    public void RefreshItemsPool()
    {
        UpdateItemsList();
        RefreshPooledStockItems();
        CheckActiveScrollView();
    }

    /// <summary>
    /// Walks the pooled objects in sorted order, starting from _indexFirstShopItem. Those past the
    /// end of the list are hidden, with CheckFirstPoolElement called for each one. The scroll
    /// bounds are then recomputed and the view pulled back inside them.
    /// </summary>
    private void RefreshPooledStockItems()
    {
        List<GameObject> sortedList = _uiObjectsPool.GetSortedList();

        int stockItemIndex = _indexFirstShopItem;
        for (int i = 0; i < sortedList.Count; i++)
        {
            GameObject newStockItem = _uiObjectsPool.GetPooledObjects(true);

            GameObject oldObject = sortedList[i];
            if (stockItemIndex < itemsList.Count)
            {   
                NGUITools.SetActive(oldObject, true);

                int stockItemSID = itemsList[stockItemIndex];
                oldObject.GetComponent<StockItem>().UpdateStockItem(stockItemSID);
                stockItemIndex++;
            }
            else
            {
                NGUITools.SetActive(oldObject, false);
                CheckFirstPoolElement();
            }
        }
        UpdateItemsList();
        _scrollView.InvalidateBounds();
        _scrollView.RestrictWithinBounds(false, false, true);
        CheckActiveScrollView();
    }

    /// <summary>
    /// Starts the coroutine only while the window object is active, since Unity cannot start a
    /// coroutine on an inactive object.
    /// </summary>
    public void Highlight(int item, bool isVisibleCoin)
    {
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(HightlightItem(item, isVisibleCoin));
        }
    }

    /// <summary>
    /// After 0.1 s, moves the item to the front of itemsList and rebinds from the top, so the first
    /// pooled object shows it with the glow, coin flag and tip arrow. Remove drops only the first
    /// occurrence, and an id that was not in the list is still inserted.
    /// </summary>
    private IEnumerator HightlightItem(int itemId, bool isVisibleCoin)
    {
        yield return new WaitForSeconds(0.1f);

        itemsList.Remove(itemId);
        itemsList.Insert(0, itemId);

        ResetPooledStockItems();

        var firstItem = _uiObjectsPool.pooledObjects
            .Select(obj => obj.GetComponent<StockItem>()).First();
        firstItem.glowControl.IsVisible = true;
        firstItem.glowControl.SetVisibleForCoin(isVisibleCoin);
        firstItem.SetTipArrow();
    }

    public void OpenBackPack()
    {
        SoundManager.Instance.PlaySingle("Click");
        CloseWindow();
        WindowManager.instance.AddWindowToQueue<ShipWindow>(WindowPriority.Normal, null);
    }

    /// <summary>
    /// If a prefab load is flagged, further loads are disabled until CloseWindow sets canLoadPrefab
    /// back to true.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        if (PrefabsManager.instance.prefabOnLoad)
        {
            PrefabsManager.instance.canLoadPrefab = false;
        }

        base.OpenWindow(id, null);

        if (!IsInitialize)
        {
            Initialization();
        }
        OnOpenWindowTween();

        // An unchanged stock count keeps the current scroll position through a refresh; any change
        // rebuilds the pool from the top.
        if (_lastStockItemCount.Equals(StockItemsCount))
        {
            RefreshItemsPool();
        }
        else
        {
            ResetItemsPool();
        }

        TopPanelBridge.UIPanel.RemoveStockBuildingsCounter();

        closeCollider.enabled = true;
        Translate();
    }

    private void Translate()
    {
        titleLabel.text = Lang.localeDictionary["flash:1382952379767"];
        descriptionLabel.text = Lang.localeDictionary["flash:1480592670270"];
    }

    /// <summary>
    /// Stops running tweens and slides the container to the right edge of the viewport (viewport x
    /// 1), calling OnShowTweenEnd by name when it finishes. The title moves to local x -315 over 1
    /// s.
    /// </summary>
    private void OnOpenWindowTween()
    {
        iTween.Stop(gameObject);

        Camera currentCamera = UICamera.currentCamera;
        float viewportConStockrWindowPositionX = currentCamera.ViewportToWorldPoint(new Vector3(1f, 0.5f, 0)).x;

        iTween.MoveTo(container, iTween.Hash(new object[]{
            "islocal", false,
            "x", viewportConStockrWindowPositionX,
            "movetopath", false,
            "time", 0.2f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnShowTweenEnd",
            "oncompletetarget", this.gameObject
        }));
        iTween.MoveTo(title, iTween.Hash(new object[]{
            "islocal", true,
            "x", -315f,
            "movetopath", false,
            "time", 1f
        }));
    }

    /// <summary>
    /// Slides the container to local x 1300 and calls CloseWindow by name when it is done. The
    /// close collider stays disabled until OpenWindow enables it again.
    /// </summary>
    public void PlayCloseAnim()
    {
        iTween.Stop(gameObject);
        iTween.MoveTo(container , iTween.Hash(new object[]{
            "islocal" , true,
            "x" , 1300f,
            "oncompletetarget" , gameObject,
            "oncomplete" , "CloseWindow",
            "movetopath" , false,
            "time" , 0.3f
        }));
        iTween.MoveTo(title, iTween.Hash(new object[]{
            "islocal",true,
            "x",60f,
            "movetopath",false,
            "time",3f
        }));

        fadeTween.PlayReverse();

        closeCollider.enabled = false;
    }

    private void OnShowTweenEnd()
    {
        Helper.TweenPunchScale(Background, new Vector2(0.08f, 0f));
        Helper.TweenPunchPosition(Background, new Vector2(-0.1f, 0f));
        Helper.TweenPunchPosition(grid, new Vector2(-0.1f, 0f));
    }

    /// <summary>
    /// Resets the fade, closes, destroys the cleared objects and allows prefab loading again.
    /// </summary>
    public void CloseWindow()
    {
        fadeTween.ResetToBeginning();
        base.CloseWindow(false);
        ClearObjects();
        PrefabsManager.instance.canLoadPrefab = true;
    }

    /// <summary>
    /// Scrolling is enabled only with more than 9 items, which is more than three full rows of
    /// three.
    /// </summary>
    private void CheckActiveScrollView()
    {
        _scrollView.enabled = (itemsList.Count > 9);
    }
}
