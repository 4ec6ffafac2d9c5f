/*
 * Window for unlocking an island zone. Initialization reads the zone's requirements from GameData
 * storage, adds one ConstructionItem per requirement that is not a zone, and records the amounts
 * in _need. UpdateButtons reruns on every stock update: it picks between the plain open button and
 * the gem button and totals the gem price of the missing items. Click then either spends the
 * materials directly, sends the player to buy gems, or asks for confirmation and pays the
 * shortfall with gems. CloseWindow detaches the stock listener and clears _need, the item list and
 * the spawned children, so the next Initialization starts empty.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Type = System.Type;
using Object = UnityEngine.Object;

public class OpenZoneWindow : Window
{
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private GameObject openButton;
    [SerializeField] private GameObject openButtonBuy;
    [SerializeField] private GameObject constructionItem;

    [SerializeField] private UISprite backSprite;

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel priceLabel;

    [SerializeField] private UILabel openButtonLabel;
    [SerializeField] private UILabel openButtonBuyLabel;

    /// <summary>
    /// Required amount per item sid. Stock.TakeAll spends exactly this set, which is why
    /// ConfirmedOpenForGems edits it for the duration of one purchase.
    /// </summary>
    private readonly Dictionary<int, int> _need = new Dictionary<int, int>();
    private readonly List<ConstructionItem> _constructionItems = new List<ConstructionItem>();
    private int _zoneSid;
    /// <summary>
    /// Gems needed to cover whatever the stock lacks, summed from each item's GetGemsPrice.
    /// </summary>
    private int _gemsNeed;

    public void Initialization(int zoneSid)
    {
        // Resets the scroll view's position and clip offset, so a reopened window does not keep
        // the previous scroll state.
        scrollView.transform.localPosition = new Vector3(0f, -23.5f, 0f);
        scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
        _zoneSid = zoneSid;

        var zoneData = GameData.instance.jsonData["storage"][_zoneSid.ToString()];
        
        _gemsNeed = 0;
        // Sorting by the negated currency check puts currency requirements first, because false
        // orders before true.
        foreach (var itemSid in zoneData["require"].Keys.OrderBy(itemSid => !Stock.IsCurrency(int.Parse(itemSid))))
        {
            var needSid = int.Parse(itemSid);
            var needCount = int.Parse(zoneData["require"][itemSid].ToString());
            var needType = GameData.instance.jsonData["storage"][itemSid]["type"].ToString();

            // Requirements of type Zones get no item and are never added to _need. They therefore
            // take no part in the buttons, the gem price or what TakeAll spends.
            if (needType == "Zones")
            {
                continue;
            }

            // Add throws on an existing key, so _need must be empty on entry; CloseWindow clears
            // it.
            _need.Add(needSid, needCount);
            
            var item = NGUITools.AddChild(grid, constructionItem);
            var constructionItemScript = item.GetComponent<ConstructionItem>();
            constructionItemScript.Initialization(needSid, needCount);
            var gemsPrice = constructionItemScript.GetGemsPrice();
            if (gemsPrice.HasValue)
            {
                _gemsNeed += gemsPrice.Value;
            }
            _constructionItems.Add(constructionItemScript);
            // Registered in objectsToClear so that ClearObjects destroys the spawned item on
            // close.
            objectsToClear.Add(item);
        }

        Stock.OnStockUpdate += UpdateButtons;
        UpdateButtons();

        SetLocales(zoneData);
        ButtonsReposition();
    }


    private void SetLocales(JsonData zoneData) {
        descriptionLabel.text = Lang.localeDictionary["flash:1382952380234"];
        openButtonLabel.text = Lang.localeDictionary["flash:1382952379890"];
        openButtonBuyLabel.text = Lang.localeDictionary["flash:1382952380083"];
        titleLabel.text = zoneData["title"].ToString();
    }


    private void ButtonsReposition()
    {
        // The panel width follows the number of requirements: 0 or 1 gives 630, exactly 3 gives
        // 730, and 2 or 4 and more give 882.
        switch (_need.Count)
        {
            case 0:
            case 1:
                backSprite.SetDimensions(630, 360);
                break;
            case 3:
                backSprite.SetDimensions(730, 360);
                break;
            default:
                backSprite.SetDimensions(882, 360);
                break;
        }

        grid.GetComponent<UIGrid>().Reposition();

        // Scrolling is switched on only when there are more than four items.
        scrollView.GetComponent<UIScrollView>().enabled = _need.Count > 4;

        scrollView.GetComponent<UIScrollView>().ResetPosition();
    }


    private void UpdateButtons()
    {
        // Exactly one of the two buttons is active: the plain button when the stock covers _need,
        // the buy button otherwise.
        var canOpen = Stock.instance.CheckMaterial(_need, false);
        NGUITools.SetActive(openButton, canOpen);
        NGUITools.SetActive(openButtonBuy, !canOpen);
        // The gem total is rebuilt from zero because each item's missing amount, and therefore its
        // price, changes with the stock.
        _gemsNeed = 0;
        foreach (var price in _constructionItems.Select(item => item.GetGemsPrice()).Where(price => price.HasValue))
        {
            _gemsNeed += price.Value;
        }

        priceLabel.text = _gemsNeed.ToString();
    }


    public override void Click() {
        SoundManager.Instance.PlaySingle("Click");
        if (Stock.instance.CheckMaterial(_need, false)) 
        {
            OpenZone();
        }
        else if (Stock.instance.GetMaterialCount(Sid.Gem) < _gemsNeed) 
        {
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
        }
        else 
        {
            WindowManager.instance.helper.OpenConfirmWindow(ConfirmedOpenForGems, Sid.Gem, _gemsNeed);
        }
    }


    /// <summary>
    /// Runs after the player confirms paying with gems. Each item's shortfall is subtracted from
    /// _need so the stock gives only what it has, and the gem total is added under the gem sid. For
    /// example, a need of 10 with 4 missing becomes 6, plus the gems for the 4. An entry whose
    /// shortfall covers it entirely is removed.
    /// </summary>
    public void ConfirmedOpenForGems()
    {
        var savedNeed = new Dictionary<int, int>(_need);
        foreach (var constructionItem in _constructionItems)
        {
            var insufficientResource = constructionItem.GetInsufficientResource();
            if (_need.ContainsKey(insufficientResource.Key))
            {
                _need[insufficientResource.Key] -= insufficientResource.Value;
                if (_need[insufficientResource.Key] <= 0)
                {
                    _need.Remove(insufficientResource.Key);
                }
            }
        }

        int gemsInNeed;
        _need.TryGetValue(Sid.Gem, out gemsInNeed);
        // Adds to any gems the zone already requires instead of replacing them.
        _need[Sid.Gem] = gemsInNeed + _gemsNeed;
        OpenZone();

        // A successful OpenZone ends in CloseWindow, which clears _need. A non-empty _need
        // therefore means TakeAll failed, and the original requirements are restored for later
        // checks.
        if (_need.Count > 0)
        {
            _need.Clear();
            foreach (var pair in savedNeed)
            {
                _need.Add(pair.Key, pair.Value);
            }
        }
    }


    private void OpenZone()
    {
        var statData = new StatData
        {
            StatType = StatisticType.objects,
            Controller = "zone",
            Action = "open",
            Sid = _zoneSid.ToString()
        };

        // If the stock cannot cover _need, nothing is opened and the window stays open.
        if (!Stock.instance.TakeAll(_need, statData, false))
        {
            return;
        }

        var currentIsland = Island.GetIsland();
        currentIsland.OpenIslandZone(_zoneSid.ToString(), true);

        // These zone sids also place fixed units at fixed positions once the zone is opened.
        if (_zoneSid == 421)
        {
            HardSpawnStatuesOn421Territory();
        }

        if (_zoneSid == 422)
        {
            HardSpawnQbossesOn422Territory();
        }

        QuestManager.instance.CheckAction("territory", "openzone", _zoneSid.ToString(), 1);
        
        CloseWindow();
    }
    
    
    private void HardSpawnQbossOn3209Territory()
    {
        if (UnitsManager.instance.GetCount(3228) < 1)
            UpdateUnitsSpawner.HardSetOnIsland("3228", new Vector2(5f, 67f));
        if (UnitsManager.instance.GetCount(3238) < 1)
            UpdateUnitsSpawner.HardSetOnIsland("3238", new Vector2(15f, 65f));
    }

    private void HardSpawnStatuesOn421Territory()
    {
        UpdateUnitsSpawner.HardSetOnIsland("2857", new Vector2(124f, 57f));
        UpdateUnitsSpawner.HardSetOnIsland("2858", new Vector2(150f, 59f));
        UpdateUnitsSpawner.HardSetOnIsland("2859", new Vector2(128f, 46f));
        UpdateUnitsSpawner.HardSetOnIsland("2860", new Vector2(134f, 67f));
    }

    private void HardSpawnQbossesOn422Territory()
    {
        // Each unit is placed only when none exists yet, so no second copy is added.
        if (UnitsManager.instance.GetCount(2790) < 1)
            UpdateUnitsSpawner.HardSetOnIsland("2790", new Vector2(82f, 140f));
        if (UnitsManager.instance.GetCount(2792) < 1)
            UpdateUnitsSpawner.HardSetOnIsland("2792", new Vector2(79f, 155f));
        if (UnitsManager.instance.GetCount(2794) < 1)
            UpdateUnitsSpawner.HardSetOnIsland("2794", new Vector2(74f, 133f));
    }


    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        // contentParams must hold "zoneSid" as a string. A missing key or another type yields null
        // here, and int.Parse then throws.
        var zoneSid = contentParams["zoneSid"] as string;
        Initialization(int.Parse(zoneSid));
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }


    public override void CloseWindow(bool CascadeClose = false)
    {
        // The stock listener is detached first, so UpdateButtons does not run against the lists
        // that are cleared below.
        Stock.OnStockUpdate -= UpdateButtons;

        // Removes any leftover SpringPanel straight away, so it cannot keep moving the panel after
        // the window closes.
        if (scrollView.GetComponent<SpringPanel>())
        {
            DestroyImmediate(scrollView.GetComponent<SpringPanel>());
        }
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
        _need.Clear();
        _constructionItems.Clear();
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
