/*
 * Shows one ingredient of a recipe: its sprite, how many units are missing, and a way to buy that
 * shortfall with gems. The three-argument Initialization also sets the price label to shortfall
 * times buyPrice; the two-argument one hides both buy buttons and leaves buyPrice unchanged. A
 * short tap runs Search after a 0.2 s check in ClickWait, and a hold only shows the tooltip.
 */
using UnityEngine;

public class ProductionItemRecipe : MonoBehaviour
{
    public GameObject buyButton;
    public GameObject buyButton2;
    public UILabel priceLabel;
    public UILabel titleLabel;
    public UILabel haveNeedCountLabel;
    public UILabel buyButtonLabel;
    public UISprite plusSprite;
    public UISprite backSprite;

    private int _needCount;
    private int _haveCount;
    private int _notEnoughCount;
    private int sid;
    private int buyPrice;
    private bool isPressed;
    public void Initialization(int sid, int needCount)
    {
        buyButtonLabel.text = Lang.localeDictionary["flash:1382952379751"];
        this.sid = sid;
        _needCount = needCount;
        _haveCount = Stock.instance.GetMaterialCount(sid);
        // Clamped so a surplus counts as zero missing. Example: need 5 and have 2 gives 3.
        _notEnoughCount = Mathf.Max(0, _needCount - _haveCount);

        UI2DSprite uiSprite = GetComponent<UI2DSprite>();
        uiSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
        uiSprite.MakePixelPerfect();

        NGUITools.SetActive(buyButton, false);
        NGUITools.SetActive(buyButton2, false);
    }

    public void Initialization(int sid, int needCount, int buyPrice)
    {
        buyButtonLabel.text = Lang.localeDictionary["flash:1382952379751"];
        this.sid = sid;
        this.buyPrice = buyPrice;
        _needCount = needCount;
        _haveCount = Stock.instance.GetMaterialCount(sid);
        _notEnoughCount = Mathf.Max(0, _needCount - _haveCount);

        UI2DSprite uiSprite = GetComponent<UI2DSprite>();
        uiSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
        uiSprite.MakePixelPerfect();

        // Example: 3 missing at price 3 shows 9.
        priceLabel.text = (_notEnoughCount * buyPrice).ToString();
    }

    public void BuyMaterials()
    {
        SoundManager.Instance.PlaySingle("Click");
        // Energy skips the gem price and opens its own purchase window.
        if (sid == Sid.Energy)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(Sid.Energy, WindowPriority.Normal);
        }
        else
        {
            // When gems are short, the gem purchase flow opens and nothing is bought.
            if (Stock.instance.GetMaterialCount(Sid.Gem) < buyPrice * _notEnoughCount)
            {
                WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
            }
            else
            {
                WindowManager.instance.helper.OpenConfirmWindow(ConfirmedBuyMaterials, Sid.Gem, buyPrice * _notEnoughCount); //делаем запрос пользователю на подтверждение покупки материалов
            }
        }
    }

    /// <summary>
    /// Makes sure a stock entry exists before adding to it, charges gems with statistics attached,
    /// adds the shortfall, then refreshes the have/need label to the new count.
    /// </summary>
    public void ConfirmedBuyMaterials()
    {
        if (!Stock.instance.CheckMaterial(sid))
        {
            Stock.instance.Add(sid, 0);
        }

        StatData objects = new StatData();
        objects.StatType = StatisticType.objects;
        objects.Controller = "recipematerials";
        objects.Action = "buy";
        objects.CountStat = _notEnoughCount;
        objects.Sid = sid.ToString();


        // The charge uses _notEnoughCount from Initialization and is not recomputed from current
        // stock.
        Stock.instance.Take(Sid.Gem, buyPrice * _notEnoughCount, objects);

        Stock.instance.Add(sid, _notEnoughCount);


        haveNeedCountLabel.color = Color.white;
        haveNeedCountLabel.effectColor = new Color32(99, 54, 0, 255);
        NGUITools.SetActive(backSprite.gameObject, false);
        haveNeedCountLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + _needCount;

        NGUITools.SetActive(buyButton, false);
    }

    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            isPressed = true;
            var coll = GetComponent<UIWidget>();
            Vector2 collSize = new Vector2(coll.width, coll.height);
            ToolTipManager.instance.showTime = 60; //отображаем тайтл на 60 секоунд
            // The tooltip side depends on whether the row sits right of its parent's center.
            ToolTipManager.instance.ShowToolTipBySid(gameObject, sid.ToString(), new Vector2(1.2f, 0.7f), new Vector2(0, 0.5f), transform.localPosition.x > 0 ? true : false);
            // Restarting the wait means a quick second press starts the 0.2 s window again.
            StopCoroutine("ClickWait");
            StartCoroutine("ClickWait");
        }
        else
        {
            isPressed = false;
        }
    }

    /// <summary>
    /// Example: releasing within 0.2 s makes isPressed false, so Search runs; holding longer skips
    /// it.
    /// </summary>
    System.Collections.IEnumerator ClickWait()
    {
        yield return new WaitForSeconds(0.2f);
        if (!isPressed)
        {
            Search();
        }
    }

    public void Search()
    {
        SoundManager.Instance.PlaySingle("Click");

        Helper.ItemDoubleHelp(sid.ToString());

        // Listed sids map to a unit to look for; any other sid keeps 0 and only gets the
        // double-help call above.
        int findSid = 0;
        switch (sid)
        {
            case 3545://гнилуха
            case 3546:
            case 3547:
            case 3548:
            case 3549:
                findSid = 3544;//сучил

                break;
            case 3519://паутинка
                findSid = 3517;//пауки
                break;
            case 3597:
            case 3596://кровища
                findSid = 3601;//транслятор
                break;
            case 3598:
            case 3599://дымка
                findSid = 3602;//часовня
                break;
        }

        if (findSid != 0)
        {
            // Clears the window queue, then helps with the unit on the map if one exists, or opens
            // the shop for it.
            WindowManager.instance.ClearQueue();

            Unit unit = UnitsManager.instance.FindBySid(findSid);
            if (unit != null)
            {
                unit.OnHelp(true);
            }
            else
            {
                Helper.GoToShop(findSid.ToString());
            }
        }
    }
}
