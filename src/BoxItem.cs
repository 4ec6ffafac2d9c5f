/*
 * Drives one order slot of a port's box. Initialization stores the port and box ids and the save
 * record, loads the order's requirements from the boxes JSON, reads stock and enters WaitReady.
 * SetState switches the slot's look among Hide, WaitShip, WaitReady and Ready, and records which
 * material sid the tooltip and help refer to. A press shows that material's tooltip, and a release
 * within 0.1 seconds also opens item help.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using System.Globalization;
using UnityEngine;

public class BoxItem : MonoBehaviour
{
    [SerializeField]
    private GameObject readySprite;

    [SerializeField]
    private UI2DSprite itemSprite;

    [SerializeField]
    private UILabel itemsCountLabel;

    [SerializeField]
    private GameObject searchButton;

    public BoxPortDataSaves boxPortData { get; private set; }

    private int _itemsCount;

    private JsonData _boxesData;

    private bool _isPressed;

    private BoxItemState _currentState;

    private int _currentSid;
    private int _boxId;
    private int _portId;

    public int sid;

    public int nextSid;

    public int itemsCountNeed;

    public int time { get; private set; }
    /// <summary>
    /// Maps a reward sid to a pair whose Key is the amount and whose Value is the chance;
    /// InitializationFromJSON rebuilds it on every call.
    /// </summary>
    public Dictionary<int, KeyValuePair<float, int>> ChanceReward { get; private set; } 

    public void Initialization(JsonData boxesData, BoxPortDataSaves BoxPortData, int portId, int boxId)
    {
        _portId = portId;
        _boxId = boxId;
        boxPortData = BoxPortData;
        _boxesData = boxesData;
        InitializationFromJSON();
        GetItemsCountInStock();
        SetState(BoxItemState.WaitReady);
    }

    /// <summary>
    /// Reads the entry keyed by the save record's nextSid when isNextSid is true, otherwise by
    /// newSid, into sid, itemsCountNeed, time and ChanceReward.
    /// </summary>
    public void InitializationFromJSON(bool isNextSid = false)
    {
        try
        {
            JsonData box = isNextSid ? _boxesData[boxPortData.nextSid.ToString()] : _boxesData[boxPortData.newSid.ToString()];

            sid = int.Parse(box["sid"]["m"].ToString());
            itemsCountNeed = int.Parse(box["sid"]["c"].ToString());
            time = int.Parse(box["time"].ToString());

            ChanceReward = new Dictionary<int, KeyValuePair<float, int>>();
            // A non-empty cost becomes a coin reward with chance 100, e.g. cost "12.5" gives Coin
            // → (12.5, 100); the invariant culture makes the dot the decimal separator.
            if (!string.IsNullOrEmpty(box["cost"].ToString()))
            {
                ChanceReward.Add(Sid.Coin, new KeyValuePair<float, int>(float.Parse(box["cost"].ToString(), CultureInfo.InvariantCulture),100));
            }

            // Without a rew block the order rewards only its cost.
            if (!box.Keys.Contains("rew"))
                return;
            

            // res, chance and count are parallel arrays read by the same index: res [5, 7], chance
            // [30, 70], count ["1,5", "2"] give 5 → (1.5, 30) and 7 → (2, 70), with commas turned
            // into dots before parsing.
            for (int i = 0; i < box["rew"]["res"].Count; i++)
            {
                int chance = int.Parse(box["rew"]["chance"][i].ToString());
                int key = int.Parse(box["rew"]["res"][i].ToString());
                float count = float.Parse(box["rew"]["count"][i].ToString().Replace(",", "."), CultureInfo.InvariantCulture);

                ChanceReward.Add(key, new KeyValuePair<float, int>(count, chance));
            }
        }
        catch
        {
            // Any parse or lookup failure logs the bad entry or its missing id, replaces the same
            // save field with a random sid from TradeOrderManager and tries again with it.
            CustomLogger.DebugLogger.Log(this, "Обнаружен неисправный объект заказов.", CustomLogger.LogColor.Red);

            var sidId = isNextSid ? boxPortData.nextSid.ToString() : boxPortData.newSid.ToString();
            CustomLogger.DebugLogger.Log(this, _boxesData.Keys.Contains(sidId) ? _boxesData[sidId].ToJson() : "Отсутствует объект ID: " + sidId,
                CustomLogger.LogColor.Cyan);
           

            if (isNextSid)
            {
                boxPortData.nextSid = TradeOrderManager.instance.GetRandomSidFromJSON(_portId, _boxId);
            }
            else
            {
                boxPortData.newSid = TradeOrderManager.instance.GetRandomSidFromJSON(_portId, _boxId);
            }
            InitializationFromJSON(isNextSid);
        }
    }

    /// <summary>
    /// Unlike InitializationFromJSON this has no fallback, so both newSid and nextSid must name
    /// existing entries.
    /// </summary>
    private void GetSidFromJSON()
    {
        sid = int.Parse(_boxesData[boxPortData.newSid.ToString()]["sid"]["m"].ToString());
        nextSid = int.Parse(_boxesData[boxPortData.nextSid.ToString()]["sid"]["m"].ToString());
    }

    public void GetItemsCountInStock()
    {
        _itemsCount = Stock.instance.GetMaterialCount(sid);
    }

    /// <summary>
    /// Refreshes the stock count first, then tints the label green when enough is held and red
    /// otherwise; e.g. 3 in stock against a need of 5 gives red and false.
    /// </summary>
    public bool IsEnoughResources()
    {
        GetItemsCountInStock();

        var isEnough = _itemsCount >= itemsCountNeed;

        itemsCountLabel.color = isEnough ? new Color(0.12f, 0.76f, 0.094f, 1f) : new Color(1f, 0.21f, 0.21f, 1f);

        return isEnough;
    }


    private void SetItemHide() // Неактивная
    {
        _currentState = BoxItemState.Hide;

        itemSprite.enabled = false;

        NGUITools.SetActive(readySprite, false);
        NGUITools.SetActive(searchButton, false);
        itemsCountLabel.text = string.Empty;
    }

    private void SetItemWaitShip()
    {
        _currentState = BoxItemState.WaitShip;

        itemSprite.enabled = true;

        NGUITools.SetActive(readySprite, false);
        NGUITools.SetActive(searchButton, false);
        itemsCountLabel.text = string.Empty;

        // The waiting slot previews the next order's material, drawn at half alpha.
        GetSidFromJSON();

        itemSprite.sprite2D = SpriteManager.instance.GetSprite(nextSid.ToString());
        itemSprite.color = new Color(1f, 1f, 1f, 0.5f);
    }

    private void SetItemWaitReady() // 0 из 1
    {
        _currentState = BoxItemState.WaitReady;

        // Reloads the requirements from the nextSid entry, so the sid and itemsCountNeed shown
        // below come from it rather than from newSid.
        InitializationFromJSON(isNextSid: true);
        
        GetItemsCountInStock();
        NGUITools.SetActive(searchButton, true);
        itemSprite.enabled = true;

        NGUITools.SetActive(readySprite, false);
        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
        itemSprite.color = new Color(1f, 1f, 1f, 1f);
        itemsCountLabel.text = _itemsCount + "/" + itemsCountNeed;
    }

    private void SetItemReady() // Выполнен 
    {
        _currentState = BoxItemState.Ready;

        boxPortData.isReady = true;

        NGUITools.SetActive(readySprite, true);

        NGUITools.SetActive(searchButton, false);
        itemSprite.enabled = false;

        itemsCountLabel.text = string.Empty;
    }

    public void UpdateItemsCount()
    {
        // A completed slot keeps its empty label instead of showing a count.
        if (_currentState == BoxItemState.Ready)
            return;

        GetItemsCountInStock();
        itemsCountLabel.text = _itemsCount + "/" + itemsCountNeed;
    }

    public void SetState(BoxItemState boxItemState)
    {
        switch (boxItemState)
        {
            case BoxItemState.Hide:
                SetItemHide();
                break;
            case BoxItemState.WaitShip:
                SetItemWaitShip();
                break;
            case BoxItemState.WaitReady:
                SetItemWaitReady();
                break;
            case BoxItemState.Ready:
                SetItemReady();
                break;
        }

        // Computed after the switch so it reflects the state just set; a value outside the four
        // cases leaves the state unchanged but still recomputes this.
        _currentSid = _currentState == BoxItemState.WaitShip ? nextSid : sid;
    }

    public void OnPress(bool isDown)
    {
        if (isDown)
        {
            _isPressed = true;

            ToolTipManager.instance.showTime = 60;

            if (Stock.IsCurrency(_currentSid))
            {
                ToolTipManager.instance.ShowToolTipBySidAuto(transform.parent.parent.gameObject, gameObject, _currentSid.ToString(),
                    Vector2.one, new Vector2(0f, 40f));
            }
            else
            {
                ToolTipManager.instance.ShowToolTipBySidAuto(transform.parent.parent.gameObject, gameObject, _currentSid.ToString(),
                    Vector2.one, new Vector2(0f, 40f), true, 24);
            }

            // Restarting by name drops a pending wait from an earlier press, so only the latest
            // press can trigger Search; the name-based stop matches because the coroutine is also
            // started by name.
            StopCoroutine("ClickWait");
            StartCoroutine("ClickWait");
        }
        else
        {
            _isPressed = false;
        }
    }

    /// <summary>
    /// Opens help only when the press was released within 0.1 seconds; a longer hold leaves just
    /// the tooltip.
    /// </summary>
    private IEnumerator ClickWait()
    {
        yield return new WaitForSeconds(0.1f);

        if (!_isPressed)
        {
            Search();
        }
    }

    public void Search()
    {
        SoundManager.Instance.PlaySingle("Click");
        Helper.ItemDoubleHelp(_currentSid.ToString());
    }
}
