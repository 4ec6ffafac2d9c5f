/*
 * A single calendar day cell: Start fills in localized texts, the fixed price of one gem and the
 * button handlers, and the Set methods switch between a plain day number, a buy control and a
 * get-today control. Both button paths end by raising an event with _itemId and hiding the cell;
 * buying first checks gem stock and goes through a confirm window.
 */
using System;
using UnityEngine;

public class CalendarItem : MonoBehaviour
{
    [SerializeField] 
    private int _itemId;

    [SerializeField]
    private GameObject _buyControl;

    [SerializeField]
    private GameObject _getTodayControl;

    [SerializeField]
    private UILabel _itemText;

    [SerializeField]
    private UIButton _buttonGetToday;

    [SerializeField]
    private UIButton _buttonBuy;

    [SerializeField]
    private UILabel _priceText;

    public event Action<int> OnBuy;

    public event Action<int> OnGetToday;

    private const int CalendarItemHardPrice = 1;

    public void Start()
    {
        _getTodayControl.GetComponent<UILabel>().text = Lang.localeDictionary["flash:1382952379737"];
        _buttonGetToday.GetComponentInChildren<UILabel>().text = "OK";
        _buyControl.GetComponent<UILabel>().text = Lang.localeDictionary["flash:1382952379890"];
        _priceText.text = CalendarItemHardPrice.ToString();
        _buttonBuy.onClick.Add(new EventDelegate(OnBuyButtonClick));
        _buttonGetToday.onClick.Add(new EventDelegate(OnGetTodayButtonClick));
    }

    public void SetDefaultState()
    {
        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(_buyControl.gameObject, false);
        NGUITools.SetActive(_getTodayControl.gameObject, false);
        NGUITools.SetActive(_itemText.gameObject, true);
    }

    public void SetAvailable(bool isTodayItem)
    {
        // Today's cell offers claiming; any other available day offers buying.
        _buyControl.SetActive(!isTodayItem);
        _getTodayControl.SetActive(isTodayItem);
        _itemText.text = string.Empty;
    }

    public void SetUnavailable()
    {
        _buyControl.SetActive(false);
        _getTodayControl.SetActive(false);
        // An unavailable day shows its id as plain text with both controls hidden.
        _itemText.text = _itemId.ToString();
    }

    public void OnBuyButtonClick()
    {
        // Holding fewer gems than the price opens the purchase window; otherwise the confirm
        // window calls ConfirmedBuy on acceptance.
        if (Stock.instance.GetMaterialCount(Sid.Gem) < CalendarItemHardPrice)
        {
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
        }
        else
        {
            WindowManager.instance.helper.OpenConfirmWindow(ConfirmedBuy, Sid.Gem, CalendarItemHardPrice);
        }
    }

    public void ConfirmedBuy()
    {
        if (OnBuy != null)
        {
            OnBuy(_itemId);
        }
        NGUITools.SetActive(gameObject, false);
    }

    public void OnGetTodayButtonClick()
    {
        if (OnGetToday != null)
        {
            OnGetToday(_itemId);
        }

        CalendarWindowController.instance.DisableIconShining();
        NGUITools.SetActive(gameObject, false);
    }
}
