/*
 * Fills an NGUI sales grid from a dictionary of offers and adds a separate bank bonus item while a
 * bank action runs. UpdateSalesScroll destroys items whose key is gone, creates items for new keys
 * with their configured sort order, and repositions the grid a frame later when SalesManager has
 * offers. CheckBonuseLevels decides whether the action is on, first from the time the bonus was
 * taken plus a duration in hours, otherwise from a fixed date window; while it is on, a one-second
 * coroutine counts the remaining time down, and at zero the bank item and mark are removed. Server
 * time sync recomputes the remaining seconds from the stored end time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;

public class SalesPresenter : MonoBehaviour {
    public List<SaleScrollItem> SaleScrollItems = new List<SaleScrollItem>();
    [SerializeField]
    private GameObject scrollItemPrefab, bankItemPrefab;
    public GameObject[] salesButtons;

    public GameObject bankBonusMark;

    public UIGrid salesGrid;
    public UIScrollView scroll;
    
    private SaleBankItem _bankActionItem;
    /// <summary>
    /// Unix time in seconds when the current bank action ends; RefreshTime derives the remaining
    /// time from it.
    /// </summary>
    private int endTime;
    private int leftTimeToEndBankAction;
    private Coroutine _timerCoroutine;

    [SerializeField]
    private int BothVisibleItems = 4;

    public event EventHandler<SaleEventArg> SaleItemAddEvent;
        
    private void Start() {
        UnixTime.OnServerTimeSync += RefreshTime;
    }
        
    /// <summary>
    /// An item's key is its sid, an underscore and its act type, e.g. "12_sale", and must match the
    /// keys of sales.
    /// </summary>
    public void UpdateSalesScroll(Dictionary<string, SalesItem> sales) {
        salesGrid.Reposition();
        scroll.ResetPosition();
        salesGrid.sorting = UIGrid.Sorting.Custom;
        salesGrid.onCustomSort = Helper.SortUIGridReverse;
      
        var remove = new List<string>();
        // An item is removed from SaleScrollItems inside the foreach, so the loop breaks at once
        // and restarts the scan; this avoids changing the list while it is being enumerated. The
        // remove list is cleared each time and ends up holding the keys of every item that is
        // kept.
        while (true) {
            var exitValue = true;
            foreach (var item in SaleScrollItems) {
                var key = item.sid + "_" + item.actType;
                if (!sales.ContainsKey(key)) {
                    SaleScrollItems.Remove(item);
                    DestroyImmediate(item.gameObject);
                    remove.Clear();
                    exitValue = false;
                    break;
                }
                remove.Add(key);
            }
            if (exitValue) {
                break;
            }
        }

        foreach (var pair in sales) {
            // Only keys without an existing item get a new one.
            if (!remove.Contains(pair.Key)) {
                var newScrollItemObject = NGUITools.AddChild(salesGrid.gameObject, scrollItemPrefab);
                var scrollItem = newScrollItemObject.GetComponent<SaleScrollItem>();
                SaleScrollItems.Add(scrollItem);
                scrollItem.Initialize(pair.Value.sid, pair.Value.type);

                // Sorting order
                var item = GameData.instance.jsonData[pair.Value.type][pair.Value.sid];
                // An "order" value in the item's config sets its sort order; a missing or empty
                // value keeps the default.
                if (item.Keys.Contains("order") && !(string.IsNullOrEmpty(item["order"].ToString()) )) {
                    var newSortingOrder = int.Parse (item ["order"].ToString());
                    scrollItem.SortOrder = newSortingOrder;
                }
                
                if (SaleItemAddEvent != null) {
                    SaleItemAddEvent(this, new SaleEventArg { sid = pair.Value.sid, Item = newScrollItemObject });
                }
            }
        }

        foreach (var button in salesButtons) {
            NGUITools.SetActive(button, MoreBothVisibleItems);
        }

        // Repositioning depends on SalesManager's offer count, not on the number of items in the
        // grid.
        if (SalesManager.Instance._offers.Count > 0) {
            StartCoroutine(SalesGridReposition());
        }
    }

    IEnumerator SalesGridReposition() {
        yield return new WaitForEndOfFrame();
        salesGrid.Reposition();
        scroll.ResetPosition();
        yield return new WaitForEndOfFrame();
        UpdateSalesScrollArrows(scroll.verticalScrollBar.value);
        scroll.enabled = MoreBothVisibleItems;
    }

    public void UpdateSalesScrollArrows(float value) {        
        var showUp = value > .01f && MoreBothVisibleItems;
        var showDown = value < .99f && MoreBothVisibleItems;
        NGUITools.SetActive(salesButtons[0], showUp);
        NGUITools.SetActive(salesButtons[1], showDown);
    }

    public void DeleteSaleScrollItem(SaleScrollItem item) {
        if (item == null) {
            return;
        }
        SaleScrollItems.Remove(item);
        DestroyImmediate(item.gameObject);
        SalesManager.Instance.UpdateOffers();
    }

    public void DeleteSaleBankItem(SaleBankItem item) {
      
        if (item == null) {
            return;
        }
        TopPanelBridge.UIPanel.ShowSalesFlags(false);
        DestroyImmediate(item.gameObject);
        SalesManager.Instance.UpdateOffers();
    }
   
    /// <summary>
    /// Duration is in hours: bonus taken at 1000 with duration 2 gives endTime 1000 + 7200 = 8200,
    /// and the action is on if enabled is 1 and now is before 8200. Otherwise the fixed date window
    /// is checked.
    /// </summary>
    public void CheckBonuseLevels() {           
        var action = GameData.instance.jsonData["money"]["Android"];
        var length = int.Parse(action["duration"].ToString()); // duration in hours
        var time = UnixTime.instance.GetNowTime();
        var enable = int.Parse(action["enabled"].ToString());

        var timeWhenBonusLevelTake = (int)PrefsManager.GetObj(PrefsTypes.TimeWhenBonusLevelTake);
        var onAction = false;

        endTime = timeWhenBonusLevelTake + length * 3600;
        if (enable == 1 && time < endTime) {
            onAction = true;
            leftTimeToEndBankAction = endTime - UnixTime.instance.GetNowTime();
        }
        if (onAction) {
            NGUITools.SetActive(bankBonusMark, true);
            AddBankActionInScroll();
            // The timer is only restarted on an active object, since Unity cannot start a
            // coroutine on an inactive one.
            if (gameObject.activeInHierarchy) {
                RestartTimer();
            }
        } else {
            NGUITools.SetActive(bankBonusMark, false);
            DeleteSaleBankItem(_bankActionItem);
            CheckBonuseTime();
        }
    }

    private void CheckBonuseTime() {
        var action = GameData.instance.jsonData["money"]["Android"];
        var timeBegin = int.Parse(action["date_from"].ToString());
        var timeEnd = int.Parse(action["date_to"].ToString());
        var curTime = UnixTime.instance.GetNowTime();
      
        // Both bounds are exclusive: the action is on only strictly between date_from and date_to.
        if (curTime > timeBegin && curTime < timeEnd) {
            endTime = timeEnd;
            leftTimeToEndBankAction = endTime - UnixTime.instance.GetNowTime();
            NGUITools.SetActive(bankBonusMark, true);
            AddBankActionInScroll();
            RestartTimer();
        }
        else {
            NGUITools.SetActive(bankBonusMark, false);
            DeleteSaleBankItem(_bankActionItem);
        }
    }

    /// <summary>
    /// Friend and tutorial worlds never get a bank item. An existing bank child only has its time
    /// updated, so the grid holds at most one item added here.
    /// </summary>
    private void AddBankActionInScroll() {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD || WorldManager.instance.worldState == WorldState.TUTORIAL) {
            return;
        }
      
        TopPanelBridge.UIPanel.ShowSalesFlags(true);
        _bankActionItem = salesGrid.gameObject.GetComponentInChildren<SaleBankItem>();
        if (_bankActionItem) {
            _bankActionItem.SetNewBankTime(leftTimeToEndBankAction);
        } else {
            salesGrid.onCustomSort = Helper.SortUIGridReverse;
            salesGrid.sorting = UIGrid.Sorting.Custom;
            var newBankItemObject = NGUITools.AddChild(salesGrid.gameObject, bankItemPrefab);
            _bankActionItem = newBankItemObject.GetComponent<SaleBankItem>();
            // Fixed sort order for the bank item within the custom reverse sort.
            _bankActionItem.SortOrder = 20;
            _bankActionItem.timeForBank = leftTimeToEndBankAction;
            foreach (var button in salesButtons) {
                NGUITools.SetActive(button, MoreBothVisibleItems);
            }
            scroll.enabled = MoreBothVisibleItems;
            scroll.ResetPosition();
            
            UpdateSalesScrollArrows(scroll.verticalScrollBar.value);
            salesGrid.Reposition();
        }
    }
    
    /// <summary>
    /// Called on server time sync; it recomputes the remaining seconds so the countdown follows
    /// server time.
    /// </summary>
    private void RefreshTime() {
        leftTimeToEndBankAction = endTime - UnixTime.instance.GetNowTime();
    }

    /// <summary>
    /// Stops the previous countdown first; two running at once would each decrement the same
    /// counter and make the time run out twice as fast.
    /// </summary>
    private void RestartTimer() {
        if (_timerCoroutine != null) {
            StopCoroutine(_timerCoroutine);
        }
        _timerCoroutine = StartCoroutine(UpdateTimer());
    }

    /// <summary>
    /// Counts down once per second until zero, then hides the mark and destroys the bank item.
    /// </summary>
    private IEnumerator UpdateTimer() {
        while (leftTimeToEndBankAction > 0) {
            leftTimeToEndBankAction--;
            yield return new WaitForSeconds(1);
        }
        NGUITools.SetActive(bankBonusMark, false);
        DeleteSaleBankItem(_bankActionItem);
    }
        
    private void OnDestroy() {        
        UnixTime.OnServerTimeSync -= RefreshTime;       
    }

    // bank panel and 3 sales itms
    private bool MoreBothVisibleItems {
        // The bank item counts as one more entry: 4 sales plus a bank item make 5, which is more
        // than 4. After DestroyImmediate the bank reference compares as false, so only sales are
        // counted.
        get { return _bankActionItem ? SaleScrollItems.Count + 1 > BothVisibleItems : SaleScrollItems.Count > BothVisibleItems; }
    }
}

public class SaleEventArg : EventArgs {
    public string sid { get; set; }
    public GameObject Item { get; set; }
}
