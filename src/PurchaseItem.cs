/*
 * Drives one shop row. Initialization reads a JSON item record into price and output fields: the
 * title, a single-entry price map, an output sid, an optional count and a preview name. It also
 * sets up the labels, sprites and buttons. Items priced in Sid.Ads show an ads button instead of
 * the buy button, and a Timer.OnTick subscription counts their cooldown down from
 * UnityAdsManager.lastEnergyAdsShowTime. A normal purchase runs BuyItem, then a confirm window,
 * then ConfirmedBuy, while a finished ad calls ConfirmedBuy directly. Initialization must run
 * before any click handler, because every handler reads the fields it fills.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class PurchaseItem : MonoBehaviour, ISortable 
{
    #region Variables

    [SerializeField] private GameObject searchButton;
    [SerializeField] private GameObject messageLabelTop;
    [SerializeField] private GameObject messageLabelBottom;
    [SerializeField] private GameObject buyButton;
    [SerializeField] private GameObject glowSprite;
    [SerializeField] private UI2DSprite sprite;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel priceLabel;
    [SerializeField] private UILabel countLabel;
    [SerializeField] private UILabel buyButtonLabel;

    [Header("Ads Button: ")]
    [SerializeField] private GameObject adsButton;
    [SerializeField] private UILabel adsButtonLabel;
    [SerializeField] private GameObject adsButtonWait;
    [SerializeField] private UILabel adsButtonWaitLabel;


    [HideInInspector] public bool isAdsWatching = false;

    /// <summary>
    /// The price fields come from the single key/value pair of the item's price map. For ad items,
    /// _priceCount is the cooldown length, added to the last ad show time in the same units as
    /// UnixTime.
    /// </summary>
    private int _priceSid;
    private int _priceCount;
    /// <summary>
    /// outSid is the material granted on purchase. outCount is how many are granted: the count
    /// field, the gap up to the energy limit, or 1.
    /// </summary>
    private int outSid;
    private int outCount;

    private bool _isAdsItem = false;
    private bool _isAdsReadyToShow = false;

    /// <summary>
    /// World position captured at initialization, used later as the spawn point of the
    /// PurchaseWindow treasure effect.
    /// </summary>
    private Vector3 position;
    private PurchaseWindow _parentWindow;

    public int SortOrder { get; set; }

    #endregion


    #region Main
    void Start()
    {
        sprite.MakePixelPerfect();
    }

    public void Initialization(JsonData itemData, PurchaseWindow purchaseWindow, int sort = 0, bool glow = false)
    {
        NGUITools.SetActive(glowSprite, glow);
        

        _parentWindow = purchaseWindow;

        position = transform.position;
        SortOrder = sort;
        titleLabel.text = itemData["title"].ToString();

        // Only the first key of the price map is read. Its key is the currency sid as text and its
        // value is the amount; for example, a map with key "7" and value "25" gives _priceSid 7
        // and _priceCount 25.
        _priceSid = int.Parse(itemData["price"].Keys.First());
        _priceCount = int.Parse(itemData["price"][_priceSid.ToString()].ToString());

        outSid = int.Parse(itemData["out"].ToString());

        buyButtonLabel.text = Lang.localeDictionary["flash:1382952379751"];


        _isAdsItem = _priceSid == Sid.Ads ? true : false;

        if (_isAdsItem)
        {
            if (_parentWindow == null)
                Debug.Log("Oops.. Error");

            buyButton.SetActive(false);

            // Subscribed only for ad items and removed in OnDisable; the countdown label depends
            // on this tick.
            Timer.OnTick += OnTick;

            adsButtonLabel.text = Lang.localeDictionary["flash:1382952380228"];
          
            // Remaining wait = cooldown + last show time − now. For example, cooldown 600, last
            // show 1000 and now 1300 give 300 left; any value of 0 or less means the ad is ready
            // at once.
            int time = _priceCount + UnityAdsManager.Instance.lastEnergyAdsShowTime - UnixTime.instance.GetNowTime();

            adsButtonWaitLabel.text = TimeConverter.timeToString(time);

            _isAdsReadyToShow = (time <= 0) ? true : false;

            MakeAvailableAdsButton();
        }


        // An empty count string means the item fills energy up to its limit, so outCount is the
        // gap: limit 50 with 35 energy gives 15. If energy is already at or above the limit, the
        // buy button is hidden and both messages are shown. A numeric count is used as it is, and
        // a missing count key means one unit.
        if (itemData.Keys.Contains("count") && itemData["count"] != null)
        {
            if (itemData["count"].ToString() == string.Empty)
            {
                if (Stock.instance.energyLimit > Stock.instance.GetMaterialCount(Sid.Energy))
                {
                    outCount = Stock.instance.energyLimit - Stock.instance.GetMaterialCount(Sid.Energy);
                    NGUITools.SetActive(countLabel.transform.parent.gameObject, false);
                    NGUITools.SetActive(messageLabelTop, true);
                }
                else
                {
                    NGUITools.SetActive(buyButton, false);
                    NGUITools.SetActive(countLabel.transform.parent.gameObject, false);
                    NGUITools.SetActive(messageLabelBottom, true);
                    NGUITools.SetActive(messageLabelTop, true);
                }
            }
            else
            {
                outCount = int.Parse(itemData["count"].ToString());
                countLabel.text = ("+" + outCount);
            }
        }
        else
        {
            outCount = 1;
            countLabel.text = ("+" + outCount);
        }


        // Outputs that are not currencies get a search button, which calls Search to open item
        // help.
        if (!Stock.IsCurrency(outSid))
        {
            NGUITools.SetActive(searchButton, true);
        }

        priceLabel.text = (_priceCount).ToString();

        string spriteName = itemData["preview"].ToString();
        Sprite preiewSprite = SpriteManager.instance.GetShopSpriteByName(spriteName);
        // The shop sprite is used first; if that lookup returns null, the material sprite with the
        // same name is used.
        sprite.sprite2D = preiewSprite ?? SpriteManager.instance.GetMaterialSpriteByName(spriteName);

        // The tooltip is anchored to the nearest UIScrollView above the parent, so the row must
        // sit under a scroll view.
        sprite.GetComponent<ClickTipOnCollider>().Initialization(transform.parent.GetComponentInParent<UIScrollView>().gameObject, outSid, true,true);
        

    }

    /// <summary>
    /// Removes the handler from the static Timer event so a disabled ad row stops receiving ticks.
    /// </summary>
    private void OnDisable()
    {
        if (_isAdsItem)
            Timer.OnTick -= OnTick;
    }

    private void MakeAvailableAdsButton()
    {
        if(_isAdsReadyToShow)
        {
            adsButton.SetActive(true);
            adsButtonWait.SetActive(false);
        }
        else
        {
            adsButton.SetActive(false);
            adsButtonWait.SetActive(true);
        }
    }


    /// <summary>
    /// Each tick during the wait recomputes the remaining time with the same formula as
    /// Initialization and updates the label. At zero it marks the ad ready and swaps in the ads
    /// button; after that, ticks do nothing until a finished ad restarts the wait.
    /// </summary>
    private void OnTick()
    {
        if (!_isAdsReadyToShow)
        {
            int time = _priceCount + UnityAdsManager.Instance.lastEnergyAdsShowTime - UnixTime.instance.GetNowTime();

            if (time > 0)
            {
                adsButtonWaitLabel.text = TimeConverter.timeToString(time);
            }
            else
            {
                _isAdsReadyToShow = true;
                MakeAvailableAdsButton();
            }
        }
    }
    #endregion


    #region Ads
    /// <summary>
    /// Turns off the parent window's colliders while the ad plays; AdsResult turns them back on
    /// after a delay.
    /// </summary>
    public void ShowAdsButtonClick()
    {
        if (_isAdsItem)
        {
            _parentWindow.SetEnableCollider(false);
            UnityAdsManager.Instance.ShowAds(AdsResult);
            Debug.Log("REKLAMA");
        }
    }


    /// <summary>
    /// Only Finished grants the item and restarts the cooldown. Because the last show time is set
    /// to now, the label then shows the full cooldown. Skipped and Failed only log, and every
    /// result schedules the colliders to be restored.
    /// </summary>
    private void AdsResult(UnityEngine.Advertisements.ShowResult showResult)
    {
        switch (showResult)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                ConfirmedBuy();
                UnityAdsManager.Instance.lastEnergyAdsShowTime = UnixTime.instance.GetNowTime();
                adsButtonWaitLabel.text = TimeConverter.timeToString(_priceCount + UnityAdsManager.Instance.lastEnergyAdsShowTime - UnixTime.instance.GetNowTime());
                _isAdsReadyToShow = false;
                MakeAvailableAdsButton();
                Debug.Log("Vidosik succes");
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("Vidosik skipp");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.Log("Vidosik failed");
                break;
            default:
                break;
        }

        StartCoroutine(StopBlockCloseWindowDelay());
    }


    /// <summary>
    /// Restores the parent window's colliders 0.5 seconds after the ad result.
    /// </summary>
    IEnumerator StopBlockCloseWindowDelay()
    {
        yield return new WaitForSeconds(0.5f);

        _parentWindow.SetEnableCollider(true);
    }

    #endregion


    #region BuyItems
    /// <summary>
    /// The balance checked here, and the currency passed to the confirm window, is gems. With fewer
    /// gems than _priceCount, the gem purchase window opens; otherwise, confirming calls
    /// ConfirmedBuy.
    /// </summary>
    public void BuyItem()
    {
        SoundManager.Instance.PlaySingle("Click");
        int checkMaterial = Stock.instance.GetMaterialCount(Sid.Gem);

        
        if (checkMaterial < _priceCount)
        {
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
        }
        else
        {
            WindowManager.instance.helper.OpenConfirmWindow(ConfirmedBuy, Sid.Gem, _priceCount);
        }

    }      

    public void ConfirmedBuy()
    {
        // This statistic record is attached to the stock deduction below, describing the output
        // sid and count.
        var stat = new StatData
        {
            StatType = StatisticType.objects,
            Controller = "purchasewindow",
            Action = "buy",
            CountStat = outCount,
            Sid = outSid.ToString()
        };

        // Ad items record an ad statistic instead of charging a price. All other items take
        // _priceCount of _priceSid from stock.
        if (_isAdsItem)
        {
            List<string> tags = new List<string>(new string[] { "PurchasingWindow", "28" });
            StatisticsCollector.instance.AddToStat(StatisticType.unityads, 1, tags, 1);
        }
        else
        {
            Stock.instance.Take(_priceSid, _priceCount, stat);
        }


        // The worker output is not added to stock; BuyWorker spawns outCount temporary workers
        // instead.
        if (outSid != WorkersModel.Worker) 
        {
            Stock.instance.Add(outSid, outCount);
        }
        else 
        {
            BuyWorker();
        }
        
        TopPanelBridge.UIPanel.Refresh();

        // Worker outputs play the treasure effect in PurchaseWorkersWindow at the current
        // transform position. Other outputs use PurchaseWindow and the position captured at
        // initialization. If the matching window is not open, no effect plays.
        if (outSid == WorkersModel.Worker || outSid == WorkersModel.WorkerEnergy)
        {
            PurchaseWorkersWindow w = WindowManager.instance.GetWindow<PurchaseWorkersWindow>();
            if (w)
            {
                var workersOut = new Dictionary<int, int> { { outSid, outCount } };
                w.GenerateTreasure(transform.position, workersOut);
            }
        }
        else
        {
            PurchaseWindow w = WindowManager.instance.GetWindow<PurchaseWindow>();
            if (w)
            {
                var od = new Dictionary<int, int> { { outSid, outCount } };
                w.GenerateTreasure(position, od);
            }
        }
    }

    private void BuyWorker() 
    {
        // The Replace component of the unit found by sid 2 serves as the template for each
        // temporary worker.
        Unit worker = UnitsManager.instance.FindBySid(2);

        Replace uu = worker.GetComponent<Replace>(); 
        for (int i = 0; i < outCount; i++)
        {
            WorkersController.CreateTempedWorker(uu);
        }
    }

    #endregion


    
    

    /// <summary>
    /// Plays the click sound and opens item help for the output sid.
    /// </summary>
    public  void Search() 
    {
        SoundManager.Instance.PlaySingle("Click");
        Helper.ItemDoubleHelp(outSid.ToString());
    }
    
}
