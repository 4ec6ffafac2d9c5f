/*
 * Promo window for one "actions" entry whose sid arrives in the open parameters. Opening passes
 * the Android price to a PromoWindowIAP helper, computes the seconds left from the archived start
 * plus duration, and counts them down on Timer ticks. At zero the buy button is disabled and the
 * tick handler detaches. Closing also detaches the handler and restores the scale the opening
 * tween animated from zero.
 */
using System.Collections;
using System.Collections.Generic;
using GameDataModel;
using TimeExtensions;
using UnityEngine;

[IAP]
public class WinterPromoWindow : Window
{
    #region Variables

    [SerializeField] private UIButton buyButton;
    [SerializeField] private UILabel leftTimeLabel;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel descriptionTitleLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel timeLabel;
    [SerializeField] private UILabel buyButtonLabel;
    [SerializeField] private GameObject saleScrollPrefab;

    private PromoWindowIAP _iap;
    
    public LinkedList<GameObject> tempSales = new LinkedList<GameObject>();
    private LinkedListNode<GameObject> _curTemp;
    private readonly List<GameObject> _salesList = new List<GameObject>();

    private GameObject _currentSale;
    private string _saleId;
    private string _price;
    private int _leftTime;

    #endregion

    #region Methods

    /// <summary>
    /// Removing Tick first keeps a reopened window from counting down twice per tick.
    /// </summary>
    private void Initialization(string saleId)
    {
        _iap = new PromoWindowIAP();
        Timer.OnTick -= Tick;
        _saleId = saleId;

        var saleData = GameData.instance.jsonData["actions"][_saleId];
        _price = saleData["price"]["Android"].ToString();
        _iap.UpdateData(_price, _saleId);
        if (SalesManager.Instance._actionsArchive.ContainsKey(_saleId))
        {
            // Seconds left are the archived start plus the duration converted from hours, minus
            // now. When the sid is not archived, _leftTime keeps its previous value, which is 0 on
            // a fresh window and disables buying.
            _leftTime =
                SalesManager.Instance._actionsArchive[_saleId].startTime +
                int.Parse(saleData["duration"].ToString()).HoursToSeconds() -
                UnixTime.instance.GetNowTime();
        }

        leftTimeLabel.text = TimeConverter.timeToDaysWithHours(_leftTime);
        buyButton.isEnabled = _leftTime > 0;
        buyButtonLabel.text = _iap.GetPriceText();
        titleLabel.text = Lang.localeDictionary["flash:1510740037076"];
        descriptionLabel.text = Lang.localeDictionary["flash:1510740081204"];
        descriptionTitleLabel.text = Lang.localeDictionary["storage:3092:title"];
        timeLabel.text = Lang.localeDictionary["flash:1393581955601"];

        Timer.OnTick += Tick;
    }

    public void BuyAction()
    {
        _iap.BuyIapWithReward();
    }

    /// <summary>
    /// Each tick removes one second; at zero or below it shows the expired text and stops
    /// listening.
    /// </summary>
    private void Tick()
    {
        if (_leftTime > 0)
        {
            _leftTime--;
            leftTimeLabel.text = TimeConverter.timeToDaysWithHours(_leftTime);
        }
        else
        {
            leftTimeLabel.text = Lang.localeDictionary["flash:1482152354746"];
            buyButton.isEnabled = false;
            Timer.OnTick -= Tick;
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        Initialization(contentParams["saleId"] as string);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.7f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        Timer.OnTick -= Tick;
        gameObject.transform.localScale = Vector3.one;
        ClearObjects();
        ClearSalesItems();
        tempSales.Clear();
    }
    

    private void ClearSalesItems()
    {
        foreach (var sales in _salesList)
        {
            Destroy(sales);
        }

        _salesList.Clear();
    }

    #endregion
}
