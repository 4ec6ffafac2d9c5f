/*
 * Runs one trading port's panel as a state machine: locked, waiting to buy the ship, loading three
 * boxes, ship away, and ship returned. Initialization reads the port's state from
 * TradeOrderManager and builds three BoxItem children from the "trades" JSON. SetState then
 * dispatches to a per-state method that toggles the panel's GameObjects. Buttons move the port
 * forward: pack moves items from Stock into the boxes, and send starts a countdown on
 * Timer.OnTick. The countdown, or the paid return button, calls ReturnShip, and collecting rolls
 * chances merged from the boxes, adds the winners to Stock and goes back to WaitReady.
 * _tradePortData is handed back to TradeOrderManager in BuyShip and OnDestroy, and paid actions
 * take their cost only after a confirm window is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServices;
using LitJson;
using UnityEngine;

public class TradingPortItem : MonoBehaviour
{
    [Header("GameObjects: ")] 
    [SerializeField]
    private GameObject boxItemPrefab;

    [SerializeField] private GameObject rewardGrid;
    [SerializeField] private GameObject sendShipGO;
    [SerializeField] private GameObject waitForShipGO;
    [SerializeField] private GameObject rewardsSendShipGO;
    [SerializeField] private GameObject lockFadeGO;
    [SerializeField] private GameObject boxesGO;
    [SerializeField] private GameObject sendButtonGO;
    [SerializeField] private GameObject packButtonGO;
    [SerializeField] private GameObject rewardItemGO;
    [SerializeField] private GameObject buttonOpenLockGO;
    [SerializeField] private GameObject buttonBuyLockGO;
    [SerializeField] private GameObject costOpenLockGO;
    [SerializeField] private GameObject shipGO;
    [SerializeField] private GameObject fadeGO;
    [SerializeField] private GameObject getRewardGO;
    [SerializeField] private GameObject rewardsGetRewardGO;
    [SerializeField] private GameObject getResourcesButtonGO;
    [SerializeField] private GameObject freeRefreshButtonGO;
    [SerializeField] private GameObject donatRefreshButtonGO;

    [Header("______________")]
    [SerializeField]
    private Animator shipAnim;
    
    [SerializeField] private UILabel rewardLabel;
    [SerializeField] private UILabel otherRewardLabel;
    [SerializeField] private UILabel backAfterLabel;
    [SerializeField] private UILabel packLabel;
    [SerializeField] private UILabel backLabel;
    [SerializeField] private UILabel timeLabel;
    [SerializeField] private UILabel levelUnlockLabel;
    [SerializeField] private UILabel gemsCountOnBackButtonLabel;
    [SerializeField] private UILabel sendLabel;
    [SerializeField] private UILabel getRewardLabel;
    [SerializeField] private UILabel openShipLabel;
    [SerializeField] private UILabel openLockLabel;
    [SerializeField] private UILabel refreshDonatCountLabel;
    [SerializeField] private UILabel refreshFreeLabel;
    [SerializeField] private UILabel refreshDonatLabel;
    [SerializeField] private UILabel gemsCountLabel;
    [SerializeField] private UILabel gemsCountToLoadLabel;

    /// <summary>
    /// Merged rewards of the three boxes, keyed by reward sid: Key is the amount, summed over
    /// boxes, and Value is the chance in percent, averaged pairwise as boxes are merged. Rebuilt by
    /// GetRewardValuesFromBoxes.
    /// </summary>
    private Dictionary<int, KeyValuePair<float, int>> _chanceReward;
    /// <summary>
    /// Same data as _chanceReward with the amount truncated to int; this is what ShowRewards
    /// displays and GetRewards rolls.
    /// </summary>
    private Dictionary<int, KeyValuePair<int, int>> _chanceRewardInt;
    private TradePortDataSaves _tradePortData;
    /// <summary>
    /// The three box GameObjects in slot order, so index i matches _tradePortData.boxes[i]; stays
    /// null while Initialization stops early for Locked or WaitBuyShip.
    /// </summary>
    private List<GameObject> boxItems;
    /// <summary>
    /// Box objects destroyed by ClearData on refresh and on destroy.
    /// </summary>
    private readonly List<GameObject> dataToClear = new List<GameObject>();
    /// <summary>
    /// Reward preview items in rewardGrid, destroyed by ClearItems before each redraw.
    /// </summary>
    private readonly List<GameObject> itemsToClear = new List<GameObject>();
    /// <summary>
    /// Per slot, true when the box has the items it needs and is not packed yet; rebuilt by
    /// CheckIsEnoughResourcesForBoxes and read by PackBoxes.
    /// </summary>
    private List<bool> isEnoughResources;
    private JsonData _shipData;
    /// <summary>
    /// Sum of the boxes' times; OnSendButtonClick adds it to the current time to get the delivery
    /// finish.
    /// </summary>
    private int _timeAllBoxes;
    private int _portId;
    /// <summary>
    /// Set by OpenPort so that the next SetWaitBuyShipPort pass leaves fadeGO active, because
    /// OpenPort has just started its reverse tween; that pass resets it.
    /// </summary>
    private bool _isAlreadyOpened;
    private PortState currentState;

    /// <summary>
    /// Gems needed to fill every unpacked box, used by GetResources and shown on
    /// gemsCountToLoadLabel.
    /// </summary>
    private int _costForLoad;

    /// <summary>
    /// Entry point, to be called before anything else. Locked and WaitBuyShip stop right after
    /// SetState without building boxes; the other states build boxes first, because the resource
    /// check and the state methods read boxItems.
    /// </summary>
    public void Initialization(int portId, TradePortDataSaves tradePortData)
    {
        gemsCountLabel.text = TradeOrderManager.instance.refreshGemsCost.ToString();
        _portId = portId;
        // Ship entries are keyed by the 1-based port number as a string, so port 0 reads "1".
        _shipData = GameData.instance.jsonData["ships"][(_portId + 1).ToString()];
        _tradePortData = tradePortData;
        currentState = TradeOrderManager.instance.currentPortStates[_portId];
        SetLocales();
        if(currentState == PortState.Locked || 
           currentState == PortState.WaitBuyShip)
        {
            SetState(currentState);
            return;
        }
        InstantiateBoxes();
        CheckIsEnoughResourcesForBoxes();
        SetState(currentState);
        // A port loaded while Sended resumes its countdown here; a Returned one makes sure Tick is
        // not subscribed.
        switch (currentState)
        {
            case PortState.Sended:
                Timer.OnTick += Tick;
                break;
            case PortState.Returned:
                Timer.OnTick -= Tick;
                break;
        }

        ShowRefreshButtons();
        // Any box already packed, or any state other than WaitReady, hides both refresh buttons,
        // which ShowRefreshButtons has just set up.
        foreach (var goBox in boxItems)
            if (goBox.GetComponent<BoxItem>().boxPortData.isReady || currentState != PortState.WaitReady)
            {
                freeRefreshButtonGO.SetActive(false);
                donatRefreshButtonGO.SetActive(false);
            }
    }

    private void SetLocales()
    {
        // Both reward labels share one key, as do the two refresh labels below.
        rewardLabel.text = Lang.localeDictionary["flash:1382952380000"];
        otherRewardLabel.text = Lang.localeDictionary["flash:1382952380000"];
        backAfterLabel.text = Lang.localeDictionary["flash:1490001743595"];
        packLabel.text = Lang.localeDictionary["flash:1490001729018"];
        backLabel.text = Lang.localeDictionary["flash:1382952380104"];
        sendLabel.text = Lang.localeDictionary["flash:1382952380137"];
        getRewardLabel.text = Lang.localeDictionary["flash:1382952379737"];
        openShipLabel.text = Lang.localeDictionary["flash:1382952379751"];
        openLockLabel.text = Lang.localeDictionary["flash:1382952379890"];
        refreshFreeLabel.text = Lang.localeDictionary["flash:1495813508575"];
        refreshDonatLabel.text = Lang.localeDictionary["flash:1495813508575"];
    }

    /// <summary>
    /// Builds three BoxItem children from scratch and resets _timeAllBoxes. Slot i of port p reads
    /// trades entry p * 3 + i, so port 2 slot 1 reads entry 7. Children are offset 150 units apart:
    /// 0, 150, 300.
    /// </summary>
    private void InstantiateBoxes()
    {
        boxItems = new List<GameObject>();
        _timeAllBoxes = 0;
        for (var i = 0; i < 3; i++)
        {
            // The prefab is added only as a placeholder and replaced at once by the instantiated
            // child on the next line.
            boxItems.Add(boxItemPrefab);
            boxItems[i] = NGUITools.AddChild(boxesGO, boxItems[i]);
            boxItems[i].transform.localPosition += new Vector3(i * 150, 0, 0);
            var boxItem = boxItems[i].GetComponent<BoxItem>();
            var trades = GameData.instance.jsonData["trades"][_portId * 3 + i]["sids"];
            boxItem.Initialization(trades, _tradePortData.boxes[i], _portId, i);
            _timeAllBoxes += boxItem.time;
            dataToClear.Add(boxItems[i]);
        }
    }

    /// <summary>
    /// Remaining time is the finish time minus now. At zero or below, Tick unsubscribes itself
    /// before calling ReturnShip, so the return runs once.
    /// </summary>
    private void Tick()
    {
        var unixTimeDelta = _tradePortData.timeFinishDeliver - UnixTime.instance.GetNowTime();
        timeLabel.text = TimeConverter.timeToString(unixTimeDelta);
        if (unixTimeDelta <= 0)
        {
            Timer.OnTick -= Tick;
            ReturnShip();
        }
    }

    private void OnChangeInStock()
    {
        CheckIsEnoughResourcesForBoxes();
    }

    /// <summary>
    /// Recomputes per-box packability and the gem cost, calling UpdateItemsCount on each box first.
    /// An unpacked box costs its storage "price"/"27" value times itemsCountNeed. Price 5 and need
    /// 4 give 20, and two such boxes give 40. Packed boxes add nothing. The pack button is enabled
    /// when at least one box can be packed now.
    /// </summary>
    private void CheckIsEnoughResourcesForBoxes()
    {
        isEnoughResources = new List<bool> { false, false, false };
        _costForLoad = 0;
        for (var i = 0; i < 3; i++)
        {
            var boxItem = boxItems[i].GetComponent<BoxItem>();
            boxItem.UpdateItemsCount();
            if (!boxItem.boxPortData.isReady)
                _costForLoad += int.Parse(GameData.instance.jsonData["storage"][boxItem.sid.ToString()]["price"]["27"].ToString()) * boxItem.itemsCountNeed;
            if (boxItem.IsEnoughResources() && !boxItem.boxPortData.isReady) isEnoughResources[i] = true;
        }

        gemsCountToLoadLabel.text = _costForLoad.ToString();
        packButtonGO.GetComponent<UIButton>().isEnabled = isEnoughResources.Contains(true);
    }

    /// <summary>
    /// Shifts each box's nextSid into newSid, draws a fresh nextSid from TradeOrderManager and
    /// clears the ready flag, so the next load uses different goods.
    /// </summary>
    private void RandomPortNextSidsForBoxes()
    {
        for (var i = 0; i < 3; i++)
        {
            var boxItem = boxItems[i].GetComponent<BoxItem>();
            boxItem.boxPortData.newSid = boxItem.boxPortData.nextSid;
            boxItem.boxPortData.nextSid = TradeOrderManager.instance.GetRandomSidFromJSON(_portId, i);
            boxItem.boxPortData.isReady = false;
        }
    }

    private void SetBoxesIsReady(bool isReady = false)
    {
        for (var i = 0; i < 3; i++)
        {
            var boxItem = boxItems[i].GetComponent<BoxItem>();
            boxItem.boxPortData.isReady = isReady;
        }
    }

    private void ShowShipInPort(bool isShow)
    {
        if (isShow)
            shipGO.GetComponentInChildren<TweenAlpha>().PlayForward();
        else
            shipGO.GetComponentInChildren<TweenAlpha>().PlayReverse();
    }

    /// <summary>
    /// After this step and RandomPortNextSidsForBoxes, newSid holds the old nextSid and nextSid is
    /// newly drawn. The boxes are then rebuilt, the refresh time reset and the preview redrawn with
    /// next-sid rewards.
    /// </summary>
    private void RefreshItems()
    {
        foreach (var box in boxItems)
        {
            var boxItem = box.GetComponent<BoxItem>();
            boxItem.boxPortData.newSid = boxItem.boxPortData.nextSid;
        }
        RandomPortNextSidsForBoxes();
        ClearData();
        InstantiateBoxes();
        CheckIsEnoughResourcesForBoxes();
        _tradePortData.refreshItemsTime = UnixTime.instance.GetNowTime();
        ShowRewards(true);
        ShowRefreshButtons();
    }

    /// <summary>
    /// The free button shows once 24 hours (86400 seconds) have passed since refreshItemsTime;
    /// before that, only the paid button shows. A refresh at time T makes the free button reappear
    /// at T + 86400.
    /// </summary>
    private void ShowRefreshButtons()
    {
        if (UnixTime.instance.GetNowTime() - _tradePortData.refreshItemsTime >= TimeExtensions.TimeExtensions.HoursToSeconds(24))
        {
            freeRefreshButtonGO.SetActive(true);
            donatRefreshButtonGO.SetActive(false);
        }
        else
        {
            freeRefreshButtonGO.SetActive(false);
            donatRefreshButtonGO.SetActive(true);
        }
    }

    public void OnFreeRefreshButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        RefreshItems();
    }   
    
    /// <summary>
    /// With no gems at all, the purchase windows open. Otherwise the cost is taken only inside the
    /// confirm callback, and the refresh runs only if Take succeeds.
    /// </summary>
    public void OnDonateRefreshButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        if(!Stock.instance.CheckMaterial(Sid.Gem))
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem);
        else
        {
            WindowManager.instance.helper.OpenConfirmWindow(() =>
            {
                var statData = new StatData
                {
                    StatType = StatisticType.actions,
                    Controller = "tradeship",
                    Action = "skip",
                };
                if (Stock.instance.Take(Sid.Gem, TradeOrderManager.instance.refreshGemsCost, statData))
                    RefreshItems();
            }, Sid.Gem, TradeOrderManager.instance.refreshGemsCost);
        }
    }

    public void OnPackButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        PackBoxes();
    }
    
    /// <summary>
    /// Order matters: sids advance first, SetState(Sended) unsubscribes from stock changes and
    /// hides the ship, then the finish time is set before Tick starts reading it.
    /// </summary>
    public void OnSendButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        RandomPortNextSidsForBoxes();
        GameServiceController.SetLeaderboardProgressIncrement(LeaderboardType.Trades, 1);
        SetState(PortState.Sended);
        _tradePortData.timeFinishDeliver = UnixTime.instance.GetNowTime() + _timeAllBoxes;
        Timer.OnTick += Tick;
        TradeOrderManager.instance.ShipDisappear(_portId);
    }

    public void OnGetRewardButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        QuestManager.instance.CheckAction("order", "exchange", 2748.ToString());
        GetRewards();
    }

    /// <summary>
    /// Opening, buying and returning all follow one pattern. The confirm window checks stock for
    /// the ship's cost; on confirm, the cost is rebuilt and taken with TakeAll, and the action runs
    /// only if that succeeds.
    /// </summary>
    public void OnOpenLockButton()
    {
        OnClickWithConfirm(_shipData["openFor"], () =>
        {
            var statData = new StatData
            {
                StatType = StatisticType.actions,
                Controller = "tradeship",
                Action = "open",
            };
            OnConfirmedAction(_shipData["openFor"], statData, OpenPort);
        });
    }

    public void OnBuyShipButton()
    {
        OnClickWithConfirm(_shipData["cost"], () =>
        {
            var statData = new StatData
            {
                StatType = StatisticType.actions,
                Controller = "tradeship",
                Action = "buy",
            };
            OnConfirmedAction(_shipData["cost"], statData, BuyShip);
        });
    }

    public void OnReturnShipButtonClick()
    {
        OnClickWithConfirm(_shipData["boost"], () =>
        {
            var statData = new StatData
            {
                StatType = StatisticType.actions,
                Controller = "tradeship",
                Action = "return",
            };
            OnConfirmedAction(_shipData["boost"], statData, ReturnShip);
        });
    }

    /// <summary>
    /// Builds the cost dictionary from the JSON and hands it to OpenConfirmWindow.
    /// </summary>
    private static void OnClickWithConfirm(JsonData arrayData, ConfirmWindow.ConfirmWindowDelegate buyDelegate)
    {
        SoundManager.Instance.PlaySingle("Click");
        var need = GenerateNeedDictionary(arrayData);
        OpenConfirmWindow(need, buyDelegate);
    }

    private static void OpenConfirmWindow(Dictionary<int, int> need, ConfirmWindow.ConfirmWindowDelegate buyDelegate)
    {
        SoundManager.Instance.PlaySingle("Click");
        // If the full cost is not in stock, the purchase windows open for the first material. The
        // confirm window shows only the first material and its count.
        if (!Stock.instance.CheckMaterial(need))
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(need.Keys.First());
        else
            WindowManager.instance.helper.OpenConfirmWindow(buyDelegate, need.Keys.First(), need[need.Keys.First()]);
    }

    /// <summary>
    /// Runs ConfirmedAction only when TakeAll returns true.
    /// </summary>
    private static void OnConfirmedAction(JsonData arrayData, StatData statData, Action ConfirmedAction)
    {
        var need = GenerateNeedDictionary(arrayData);
        var isEnough = Stock.instance.TakeAll(need, statData);
        if (isEnough)
            ConfirmedAction();
    }

    /// <summary>
    /// Pairs the parallel "m" (sid) and "c" (count) arrays by index. For example, m [a, b] and c
    /// [3, 5] give {a: 3, b: 5}. A repeated sid in "m" makes Dictionary.Add throw.
    /// </summary>
    private static Dictionary<int, int> GenerateNeedDictionary(JsonData arrayData)
    {
        var need = new Dictionary<int, int>();
        for (var i = 0; i < arrayData["m"].Count; i++)
        {
            var mKey = int.Parse(arrayData["m"][i].ToString());
            var cValue = int.Parse(arrayData["c"][i].ToString());
            need.Add(mKey, cValue);
        }

        return need;
    }

    /// <summary>
    /// Replaces the port data with freshly generated data, marked as not bought, then starts the
    /// fade-out and moves to WaitBuyShip.
    /// </summary>
    private void OpenPort()
    {
        _tradePortData = TradeOrderManager.instance.GenerateRandomPortItemData(_portId);
        _tradePortData.isBoughtShip = false;
        fadeGO.GetComponent<TweenColor>().PlayReverse();
        _isAlreadyOpened = true;
        SetState(PortState.WaitBuyShip);
    }

    /// <summary>
    /// Boxes are built here because Initialization skipped them for WaitBuyShip. SetWaitReadyPort
    /// sets currentState to WaitReady before the data is saved.
    /// </summary>
    private void BuyShip()
    {
        InstantiateBoxes();
        SetWaitReadyPort();
        _tradePortData.isBoughtShip = true;
        TradeOrderManager.instance.SetDataToSave(currentState, _portId, _tradePortData);
        TradeOrderManager.instance.ShowShipsOnWater(true);
        ShowRefreshButtons();
    }

    private void ReturnShip()
    {
        TradeOrderManager.instance.ShipAppear(_portId);
        Timer.OnTick -= Tick;
        // Moves the finish time 10 seconds before now, so the delivery counts as over.
        _tradePortData.timeFinishDeliver = UnixTime.instance.GetNowTime() - 10;
        SetState(PortState.Returned);
    }

    /// <summary>
    /// Each merged reward is kept when chance * 10 exceeds Random.Range(0, 1000), which returns 0
    /// to 999. A 65% chance gives 650, so 650 of 1000 values pass; 100% always passes and 0% never
    /// does.
    /// </summary>
    private void GetRewards()
    {
        GetRewardValuesFromBoxes();
        var rewards = _chanceRewardInt
            .Where(chancePair => chancePair.Value.Value*10 > UnityEngine.Random.Range(0, 1000))
            .ToDictionary(chancePair => chancePair.Key, chancePair => chancePair.Value.Key);
        // Only the first of 3367, 3368 and 3369 found, checked in that order, is reported to
        // QuestManager.
        var s3367 = string.Empty;
        if (rewards.ContainsKey(3367))
            s3367 = 3367.ToString();
        else if (rewards.ContainsKey(3368))
            s3367 = 3368.ToString();
        else if (rewards.ContainsKey(3369))
            s3367 = 3369.ToString();
        if(s3367 != string.Empty)
            QuestManager.instance.CheckAction("order", "exchange", s3367);
        Stock.instance.AddAll(rewards);
        var spawner = UITreasure.CreateSpawner(rewardGrid.transform.position);
        spawner.GenerateTreasure<UIDropItem>(rewards);
        SetState(PortState.WaitReady);
    }

    /// <summary>
    /// Packs each box flagged in isEnoughResources and not yet packed, taking its itemsCountNeed of
    /// sid from Stock. It then counts the packed boxes.
    /// </summary>
    private void PackBoxes()
    {
        freeRefreshButtonGO.SetActive(false);
        donatRefreshButtonGO.SetActive(false);
        byte readyCount = 0;
        for (var i = 0; i < boxItems.Count; i++)
        {
            var boxItem = boxItems[i].GetComponent<BoxItem>();
            if (isEnoughResources[i] && !boxItem.boxPortData.isReady)
            {
                boxItem.boxPortData.isReady = true;
                Stock.instance.Take(boxItem.sid, boxItem.itemsCountNeed);
            }

            if (!boxItem.boxPortData.isReady)
                continue;
            boxItem.SetState(BoxItemState.Ready);
            readyCount++;
        }

        // All three packed swaps pack for send. Otherwise pack stays visible but disabled until a
        // stock change reruns the resource check.
        if (readyCount == 3)
        {
            NGUITools.SetActive(packButtonGO, false);
            NGUITools.SetActive(sendButtonGO, true);
        }
        else
        {
            NGUITools.SetActive(packButtonGO, true);
            packButtonGO.GetComponent<UIButton>().isEnabled = false;
        }
    }

    /// <summary>
    /// Merges the three boxes' ChanceReward dictionaries. Amounts are summed, and chances are
    /// averaged as each box is merged. Three boxes with chances 40, 60 and 80 for one sid give (40
    /// + 60) / 2 = 50, then (50 + 80) / 2 = 65. The flag is passed to each box's
    /// InitializationFromJSON.
    /// </summary>
    private void GetRewardValuesFromBoxes(bool isNextRewardSid = false)
    {
        _chanceReward = new Dictionary<int, KeyValuePair<float, int>>();
        _chanceRewardInt = new Dictionary<int, KeyValuePair<int, int>>();
        for (var i = 0; i < 3; i++)
        {
            var boxItem = boxItems[i].GetComponent<BoxItem>();
            boxItem.InitializationFromJSON(isNextRewardSid);
            foreach (var key in boxItem.ChanceReward.Keys)
                if (_chanceReward.ContainsKey(key))
                    _chanceReward[key] = new KeyValuePair<float, int>(_chanceReward[key].Key + boxItem.ChanceReward[key].Key,
                        (_chanceReward[key].Value + boxItem.ChanceReward[key].Value) / 2);
                else
                    _chanceReward.Add(key, boxItem.ChanceReward[key]);
        }

        foreach (var key in _chanceReward.Keys)
            _chanceRewardInt.Add(key,
                new KeyValuePair<int, int>((int) _chanceReward[key].Key,
                    _chanceReward[key].Value));
    }

    /// <summary>
    /// Clears the old previews, then adds one StandartItem per merged reward. The chance is shown
    /// only when it is under 100.
    /// </summary>
    private void ShowRewards(bool isNextRewardSid = false)
    {
        ClearItems();
        GetRewardValuesFromBoxes(isNextRewardSid);
        foreach (var t in _chanceRewardInt)
        {
            var rewardItem = NGUITools.AddChild(rewardGrid, rewardItemGO);
            var standartItem = rewardItem.GetComponent<StandartItem>();
            standartItem.Initialization(gameObject, t.Key, t.Value.Key);
            var standartItemsCount = t.Value.Value;
            if (standartItemsCount < 100) standartItem.SetRewardChance(t.Value.Value);
            itemsToClear.Add(rewardItem);
        }

        rewardGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Shows the unlock view: the minimum-level text and the first material and count of "openFor".
    /// </summary>
    private void SetLockPort()
    {
        currentState = PortState.Locked;
        NGUITools.SetActive(shipGO, false);
        var shipDataLock = GameData.instance.jsonData["ships"][(_portId + 1).ToString()];
        var shipMinLevel = int.Parse(shipDataLock["minLevel"].ToString());
        var lockItem = costOpenLockGO.GetComponent<LevelUpItem>();

        NGUITools.SetActive(buttonOpenLockGO, true);
        NGUITools.SetActive(buttonBuyLockGO, false);
        var text = Locale.__e("flash:1490001787444", new[] { shipMinLevel.ToString() });
        levelUnlockLabel.text = text;
        lockItem.titleLabel.text = "x" + shipDataLock["openFor"]["c"][0];
        lockItem.sid = int.Parse(shipDataLock["openFor"]["m"][0].ToString());
        lockItem.sprite.sprite2D = SpriteManager.instance.GetSprite(lockItem.sid.ToString());
        NGUITools.SetActive(fadeGO, true);
        NGUITools.SetActive(costOpenLockGO, true);
        NGUITools.SetActive(lockFadeGO, true);
        NGUITools.SetActive(getRewardGO, false);
        NGUITools.SetActive(sendShipGO, false);
        NGUITools.SetActive(waitForShipGO, false);
        NGUITools.SetActive(donatRefreshButtonGO, false);
    }

    /// <summary>
    /// Shows the buy view with the first material and count of "cost".
    /// </summary>
    private void SetWaitBuyShipPort()
    {
        currentState = PortState.WaitBuyShip;
        NGUITools.SetActive(shipGO, false);
        var shipData = GameData.instance.jsonData["ships"][(_portId + 1).ToString()];
        var lockItem = costOpenLockGO.GetComponent<LevelUpItem>();
        
        // With no data yet, OpenPort generates it and re-enters this method through SetState. The
        // inner pass consumes _isAlreadyOpened, so the outer pass then hides fadeGO.
        if(_tradePortData == null)
            OpenPort();

        NGUITools.SetActive(buttonOpenLockGO, false);
        NGUITools.SetActive(buttonBuyLockGO, true);
        lockItem.titleLabel.text = "x" + shipData["cost"]["c"][0];
        lockItem.sid = int.Parse(shipData["cost"]["m"][0].ToString());
        lockItem.sprite.sprite2D = SpriteManager.instance.GetSprite(lockItem.sid.ToString());
        levelUnlockLabel.text = string.Empty;
        // Once OpenPort has set the flag, fadeGO stays active this one time and the flag is
        // cleared.
        if (_isAlreadyOpened)
            _isAlreadyOpened = false;
        else
            NGUITools.SetActive(fadeGO, false);
        NGUITools.SetActive(costOpenLockGO, true);
        NGUITools.SetActive(lockFadeGO, true);
        NGUITools.SetActive(getRewardGO, false);
        NGUITools.SetActive(sendShipGO, false);
        NGUITools.SetActive(waitForShipGO, false);
        NGUITools.SetActive(donatRefreshButtonGO, false);
    }

    // Когда исходя из сохранений, с данным кораблем можно только отправлять коробочки
    private void SetItemsWaitReady()
    {
        // Box states come from the saved ready flags. All three ready shows send and hides pack,
        // refresh and get-resources; otherwise the reverse.
        byte readyCount = 0;
        for (var i = 0; i < 3; i++)
        {
            if (_tradePortData.boxes[i].isReady)
            {
                boxItems[i].GetComponent<BoxItem>().SetState(BoxItemState.Ready);
                readyCount++;
            }
            else
            {
                boxItems[i].GetComponent<BoxItem>().SetState(BoxItemState.WaitReady);
            }
        }

        if (readyCount == 3)
        {
            NGUITools.SetActive(packButtonGO, false);
            NGUITools.SetActive(sendButtonGO, true);
            NGUITools.SetActive(donatRefreshButtonGO, false);
            NGUITools.SetActive(getResourcesButtonGO, false);
        }
        else
        {
            NGUITools.SetActive(sendButtonGO, false);
            NGUITools.SetActive(packButtonGO, true);
            NGUITools.SetActive(donatRefreshButtonGO, true);
            NGUITools.SetActive(getResourcesButtonGO, true);
        }
    }

    /// <summary>
    /// Restarts the ship animator after a random delay of 0 to 2 seconds.
    /// </summary>
    private System.Collections.IEnumerator SetShipAnimation()
    {
        shipAnim.enabled = false;
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 2f));
        shipAnim.enabled = true;
    }

    /// <summary>
    /// Needs boxItems to be built. This step records the state in TradeOrderManager and subscribes
    /// to stock changes, so the pack button follows the stock. It then shows next-sid reward
    /// previews.
    /// </summary>
    private void SetWaitReadyPort()
    {
        currentState = PortState.WaitReady;
        TradeOrderManager.instance.currentPortStates[_portId] = currentState;
        Stock.instance.SubscribeMethod(true, OnChangeInStock);
        StartCoroutine(SetShipAnimation());
        _tradePortData.isSended = false;
        SetItemsWaitReady();
        CheckIsEnoughResourcesForBoxes();
        ShowRewards(true);
        NGUITools.SetActive(sendShipGO, true);
        NGUITools.SetActive(shipGO, true);
        NGUITools.SetActive(donatRefreshButtonGO, true);
        NGUITools.SetActive(waitForShipGO, false);
        NGUITools.SetActive(lockFadeGO, false);
        NGUITools.SetActive(getRewardGO, false);
        NGUITools.SetActive(buttonOpenLockGO, false);
        NGUITools.SetActive(buttonBuyLockGO, false);
        NGUITools.SetActive(costOpenLockGO, false);
    }

    private void SetItemsSended()
    {
        foreach (var g in boxItems)
            g.GetComponent<BoxItem>().SetState(BoxItemState.WaitShip);
    }

    /// <summary>
    /// Stops following stock changes, fades the ship out and shows the first "boost" count as the
    /// gem price on the return button.
    /// </summary>
    private void SetSendedPort()
    {
        currentState = PortState.Sended;
        Stock.instance.SubscribeMethod(false, OnChangeInStock);
        ShowShipInPort(false);
        ClearItems();
        SetItemsSended();
        _tradePortData.isSended = true;
        var gemsCountOnBackButton =
            int.Parse(GameData.instance.jsonData["ships"][(_portId + 1).ToString()]["boost"]["c"][0].ToString());
        gemsCountOnBackButtonLabel.text = gemsCountOnBackButton.ToString();
        NGUITools.SetActive(waitForShipGO, true);
        NGUITools.SetActive(packButtonGO, true);
        NGUITools.SetActive(getRewardGO, false);
        NGUITools.SetActive(lockFadeGO, false);
        NGUITools.SetActive(sendShipGO, false);
        NGUITools.SetActive(sendButtonGO, false);
        NGUITools.SetActive(donatRefreshButtonGO, false);
    }

    /// <summary>
    /// SetBoxesIsReady() with its default false clears every ready flag. ShowRewards(false)
    /// previews the rewards of the current sids rather than the next ones.
    /// </summary>
    private void SetReturnedPort()
    {
        currentState = PortState.Returned;
        SetBoxesIsReady();
        ShowShipInPort(true);
        SetItemsSended();
        ShowRewards(false);
        NGUITools.SetActive(getRewardGO, true);
        NGUITools.SetActive(sendShipGO, false);
        NGUITools.SetActive(waitForShipGO, false);
        NGUITools.SetActive(lockFadeGO, false);
        NGUITools.SetActive(donatRefreshButtonGO, false);
    }
    
    /// <summary>
    /// Values not listed in the switch leave the panel unchanged.
    /// </summary>
    public void SetState(PortState portState)
    {
        switch (portState)
        {
            case PortState.Locked:
                SetLockPort();
                break;
            case PortState.WaitBuyShip:
                SetWaitBuyShipPort();
                break;
            case PortState.WaitReady:
                SetWaitReadyPort();
                break;
            case PortState.Sended:
                SetSendedPort();
                break;
            case PortState.Returned:
                SetReturnedPort();
                break;
        }
    }

    /// <summary>
    /// Saves the current state and data, and drops both the Tick and the stock subscriptions.
    /// </summary>
    private void OnDestroy()
    {
        TradeOrderManager.instance.SetDataToSave(currentState, _portId, _tradePortData);
        Timer.OnTick -= Tick;
        Stock.instance.SubscribeMethod(false, OnChangeInStock);
        if(dataToClear != null && dataToClear.Count != 0)
            ClearData();
    }

    /// <summary>
    /// Box objects go through Destroy, which Unity runs at the end of the frame. Reward items go
    /// through DestroyImmediate, so they are already gone when ShowRewards repositions the grid.
    /// </summary>
    private void ClearData()
    {
        foreach (var go in dataToClear)
            Destroy(go);
        dataToClear.Clear();
        ClearItems();
    }

    private void ClearItems()
    {
        foreach (var go in itemsToClear)
            DestroyImmediate(go);
        itemsToClear.Clear();
    }

    /// <summary>
    /// Pays _costForLoad gems and stops if Take fails. It then adds the missing items for each
    /// unpacked box, and PackBoxes takes them back from Stock for the boxes flagged in
    /// isEnoughResources.
    /// </summary>
    public void GetResources()
    {
        var isEnough = Stock.instance.Take(Sid.Gem, _costForLoad, null);
        if (!isEnough) return;
        foreach (var boxItem in boxItems.Select(boxItem => boxItem.GetComponent<BoxItem>()))
        {
            if (!boxItem.boxPortData.isReady)
                Stock.instance.Add(boxItem.sid, boxItem.itemsCountNeed);
        }
        PackBoxes();
    }
}
