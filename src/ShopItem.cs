/*
 * Shows one shop slot and decides whether its item can be bought, opened for a price, found in
 * another world, or is sold out. UpdateItem(sid, type) asks GetShopItemData to build a
 * ShopItemData from the storage JSON, the current world's shop table, unit counts, the user level
 * and the sale list, and stores it in ItemData. It then runs the Update methods, which read the
 * CanBuyItem, CanOpenItem and CanFindItem flags to set widgets, sprites and the single click
 * handler. The price is kept XOR-encoded with a per-instance key and read back through ItemPrice.
 * Confirmed purchases spend stock and call UpdateItem again, while Update polls widget visibility
 * to raise OnChangeVisible.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using System;
using System.Collections;

public class ShopItem : MonoBehaviour
{
    #region UIWidgets

    public UI2DSprite ItemSprite;
    public UIShaderSprite BackgroundSprite;
    public Color AvailableSpriteColor;
    public Color NotAvailableSpriteColor;

    public UILabel ItemNameLabel;
    public UILabel RequiredLevelLabel;

    public UISprite EmptyIconSprite;

    public UILabel PriceCountLabel;
    public UISprite PriceCurrencySprite;
    public Color CoinColor;
    public Color GemColor;
    public Color CoinColorEffect;
    public Color GemColorEffect;

    public string CoinSpriteName;
    public string GemSpriteName;

    public UIButton Button;
    public UILabel ButtonCenterLabel;
    public UILabel OpenItemLabel;
    public UILabel OpenItemPriceLabel;

    public GameObject OpenItemContainer;
    public UISprite ButtonSprite;
    public string FindSpriteName;
    public string BuySpriteName;
    public string OpenSpriteName;
    public string NotAvailableName;

    private const string StandartShaderName = "Unlit/Transparent Colored";
    private const string GrayShaderName = "Hidden/Unlit/Transparent Gray 1";

    public UISprite SoldOutSprite;
    public UILabel SoldOutText;
    public UILabel SoldOutCounter;
    #endregion

    public event Action<ShopItem> UpdateItemEvent;
    public event Action OnChangeVisible;

    /// <summary>
    /// True only when the level is reached, the item is sold in the current world and the on-map
    /// count cap is not reached.
    /// </summary>
    private bool CanBuyItem
    {
        get { return ItemData.IsAvailableByLevel && ItemData.IsAvailableByLocation && ItemData.IsAvailable; }
    }

    /// <summary>
    /// Level-locked but sold in this world. IsAvailable is not checked, so a sold-out item can
    /// still count as openable; UpdateButton and UpdateOnButtonClickEvent handle that case
    /// separately.
    /// </summary>
    private bool CanOpenItem
    {
        get { return !ItemData.IsAvailableByLevel && ItemData.IsAvailableByLocation; }
    }

    /// <summary>
    /// The item is not in the current world's shop table, so the button sends the player to travel
    /// instead.
    /// </summary>
    private bool CanFindItem
    {
        get { return !ItemData.IsAvailableByLocation; }
    }

    /// <summary>
    /// Reads the widget cached in Awake, so it must not be read before Awake has run.
    /// </summary>
    public bool Visible
    {
        get { return _UIWidget.isVisible; }
    }

    /// <summary>
    /// UpdateItem instead of it
    /// </summary>
    public ShopItemData ItemData;
    private string _buyLocalizationText;
    private string _findLocalizationText;
    private string _notAvailableText;

    private UIWidget _UIWidget;
    /// <summary>
    /// Last visibility seen by Update. It starts false, so a slot that is visible on its first
    /// frame raises OnChangeVisible once.
    /// </summary>
    private bool isVisible = false;

    private void Awake()
    {
        // Localized button texts are cached once here and reused on every refresh.
        _buyLocalizationText = Lang.localeDictionary["flash:1382952379751"];
        _findLocalizationText = Lang.localeDictionary["flash:1405687705056"];
        _notAvailableText = "Not Available";

        OpenItemLabel.text = Lang.localeDictionary["flash:1382952379890"];
        _UIWidget = GetComponent<UIWidget>();

        // Clearing ItemData makes a later parameterless UpdateItem draw the empty slot until a
        // real sid is given.
        ItemData = null;

        SoldOutText.text = Lang.localeDictionary["flash:1403518557570"];
    }

    /// <summary>
    /// Polls every frame and raises OnChangeVisible only when the widget's visibility flips.
    /// </summary>
    public void Update()
    {
        if (isVisible != Visible)
        {
            isVisible = Visible;
            if (OnChangeVisible != null)
                OnChangeVisible();
        }
    }

    /// <summary>
    /// If GetShopItemData fails and returns null, the previous ItemData and widgets are left
    /// untouched. ItemData must be assigned before the Update calls, because every one of them
    /// reads it.
    /// </summary>
    public void UpdateItem(int sid, ShopItemType group)
    {
        ShopItemData shopItemData = GetShopItemData(sid, group);
        if (shopItemData == null)
        {
            return;
        }
        ItemData = shopItemData;
        UpdateButton();
        UpdateItemSprite();
        UpdatePriceContainer();
        UpdateRequiredLevelLabel();
        UpdateOnButtonClickEvent();
        UpdateBackgroundSprite();
        UpdateSoldOutLabel();
        UpdateTitleLabel();

        // GetComponentInChildren returns the first UISprite on this object or its children, so the
        // hierarchy decides which sprite gets renamed. CheckNewAndGoldRibbon may overwrite this
        // choice afterwards.
        if (shopItemData.IsPremium == true)
        {
            GetComponentInChildren<UISprite>().spriteName = "PaperBackingPurple";
        }
        else
        {
            GetComponentInChildren<UISprite>().spriteName = "ItemBacking";
        }

        CheckNewAndGoldRibbon();

        if (UpdateItemEvent != null)
            UpdateItemEvent(this);
    }

    [SerializeField]
    private GameObject newRibbon;
    [SerializeField]
    private GameObject goldRibbon;
    private void CheckNewAndGoldRibbon()
    {
        // A new item gets its ribbon and a title shifted 20 units right. The y position is kept
        // and z becomes 0.
        newRibbon.SetActive(ItemData.isNew);

        if (ItemData.isNew)
        {
            this.ItemNameLabel.transform.localPosition = new Vector3(20, this.ItemNameLabel.transform.localPosition.y);
        }
        else
        {
            this.ItemNameLabel.transform.localPosition = new Vector3(0, this.ItemNameLabel.transform.localPosition.y);
        }

        // Gold items override the backing chosen in UpdateItem. No else branch is needed because
        // UpdateItem resets the backing on each refresh.
        if (ItemData.isGold == true)
        {
            GetComponentInChildren<UISprite>().spriteName = "ItemBackingPurple";
        }
    }
    /// <summary>
    /// The background turns gray only when the on-map count cap is reached.
    /// </summary>
    private void UpdateBackgroundSprite()
    {
        string shaderName = ItemData.IsAvailable ? StandartShaderName : GrayShaderName;
        BackgroundSprite.ReapplyShader(Shader.Find(shaderName));
    }

    /// <summary>
    /// Rebuilds from the stored sid and type, so the JSON, unit counts and user level are read
    /// again.
    /// </summary>
    public void UpdateItem()
    {
        if (ItemData != null)
        {
            UpdateItem(ItemData.ItemSid, ItemData.ItemType);
            return;
        }
        UpdateItemAsEmpty();
    }

    /// <summary>
    /// Every JSON read and parse sits inside the try block. A missing key or a bad number is logged
    /// and gives null. A later JSON block overrides an earlier one: "price" replaces the instance
    /// cost and "level" replaces the instance level. Example: required level 10, user level 5, item
    /// not on sale, so currency becomes 27 and the price becomes 10.
    /// </summary>
    public ShopItemData GetShopItemData(int itemSid, ShopItemType itemType)
    {
        ShopItemData shopItemData = new ShopItemData();
        try
        {
            JsonData itemJson = GameData.instance.jsonData["storage"][itemSid.ToString()];
            // The item counts as sold here only if the world's shop entry reads exactly "1". If
            // the entry is absent, the read fails and the whole result is null.
            bool isAvailableByLocation = GameData.instance.jsonData["storage"][WorldManager.instance.currentWorldName]["shop"][((int)itemType).ToString()][itemSid.ToString()].ToString() == "1";
            int count = 0;
            bool isAvailableByLevel = true;

            bool isAvailableCount = true;
            // Items in the sale list skip the level check below.
            bool isSale = SceneGameData.instance.ShopItemsData.Contains(itemSid);

            bool isEnergy = false;

            int countValue = 0;
            int currencyType = 0;

            if (itemJson.Keys.Contains("instance"))
            {
                JsonData instanceInfoJson = itemJson["instance"];
                int unitCount = UnitsManager.instance.FindBySid(itemSid) != null ? UnitsManager.instance.GetCount(itemSid) : 0;
                // Owned units index the per-copy level and cost arrays, clamped to the last entry.
                // For example, with 3 levels listed and 5 units owned, index 2 is used, and with
                // none owned, index 0 is used.
                int clampedUnitCount = Mathf.Clamp(unitCount, 0, instanceInfoJson["level"].Keys.Count - 1);
                int requiredLevel = int.Parse(instanceInfoJson["level"][clampedUnitCount].ToString());
                bool isLevelEnough = User.instance.userLevel >= requiredLevel || isSale;

                count = requiredLevel;
                isAvailableByLevel = isLevelEnough;

                // The currency id is the first key of the cost object, and the price is the value
                // stored under that key.
                currencyType = int.Parse(instanceInfoJson["cost"][clampedUnitCount].Keys.First());
                countValue = int.Parse(instanceInfoJson["cost"][clampedUnitCount][currencyType.ToString()].ToString());
            }

            int itemCount = 0;
            if (itemJson.Keys.Contains("countonmap"))
            {
                if(!string.IsNullOrEmpty(itemJson["countonmap"].ToString()))
                {
                    int maxUnitCount = int.Parse(itemJson["countonmap"].ToString());
                    int activeUnitCount = UnitsManager.instance.FindBySid(itemSid) != null ? UnitsManager.instance.GetCount(itemSid) : 0;
                    // Stays available while fewer units are placed than the cap. With a cap of 3
                    // and 3 placed, the item is sold out. An empty countonmap leaves no cap and an
                    // ItemCount of 0.
                    isAvailableCount = maxUnitCount > activeUnitCount;

                    itemCount = maxUnitCount;
                }
            }

            if (itemJson.Keys.Contains("price"))
            {
                currencyType = int.Parse(itemJson["price"].Keys.First());
                countValue = int.Parse(itemJson["price"][currencyType.ToString()].ToString());
            }

            if (itemJson.Keys.Contains("level"))
            {
                if(!string.IsNullOrEmpty(itemJson["level"].ToString()))
                {
                    count = int.Parse(itemJson["level"].ToString());
                    isAvailableByLevel = User.instance.userLevel >= count || isSale;
                }
            }
            
            if (itemJson["type"].ToString() == "Energy")
            {
                isEnergy = true;
            }

            // A level-locked item is priced for opening, in currency 27, at a cost equal to its
            // required level.
            if (!isAvailableByLevel)
            {
                currencyType = 27;
                countValue = count;
            }
            
            bool isPremium = false;
            if (itemJson.Keys.Contains("backview"))
            {
                if (itemJson["backview"].ToString() == "PaperBackingPurple")
                {
                    isPremium = true;
                }
            }

            bool isNew = false;
            // The new flag comes from the open ShopWindowNew's list. With no such window, the flag
            // is false.
            ShopWindowNew currentShop = WindowManager.instance.GetWindow<ShopWindowNew>();
            if (currentShop != null)
            {
                if (currentShop.newItems.Contains(itemSid))
                {
                    isNew = true;
                }
            }

            bool isGold = false;
            if (itemJson.Keys.Contains("type"))
            {
                if (itemJson["type"].ToString() == "Golden" || itemJson["type"].ToString() == "Walkgolden" || itemJson["type"].ToString() == "Singledecor")
                {
                    isGold = true;
                }
            }

            shopItemData.Currency = currencyType;
            shopItemData.IsAvailableByLevel = isAvailableByLevel;
            shopItemData.IsAvailableByLocation = isAvailableByLocation;
            shopItemData.IsAvailable = isAvailableCount;
            shopItemData.ItemSid = itemSid;
            shopItemData.RequiredLevel = count;
            // Stored encoded with this instance's key, so only this ShopItem's ItemPrice decodes
            // it.
            shopItemData.Price = EncryptValue(countValue);
            shopItemData.ItemType = itemType;
            shopItemData.Name = itemJson["title"].ToString();
            shopItemData.IsStockItem = isEnergy;
            shopItemData.ItemCount = itemCount;
            shopItemData.IsPremium = isPremium;
            shopItemData.isNew = isNew;
            shopItemData.isGold = isGold;

        }
        catch (Exception ex)
        {
            // Any failure makes the method return null, and UpdateItem then leaves the slot as it
            // was.
            Debug.LogError("Filed to read item from JSON: " + itemSid);
            Debug.LogException(ex);
            return null;
        }

        return shopItemData;
    }

    /// <summary>
    /// The button is hidden when the item is sold out. It is re-enabled on every refresh because
    /// OnClickBuyItem disables it.
    /// </summary>
    private void UpdateButton()
    {
        NGUITools.SetActive(Button.gameObject, ItemData.IsAvailable);
        Button.isEnabled = true;

        UpdateButtonText();
        UpdateOpenItemLabel();
        UpdateButtonSprite();
    }

    /// <summary>
    /// The price row appears only for buyable items. Currency 26 takes the coin style and 27 the
    /// gem style. Any other currency keeps the current label colors and gets an empty sprite name.
    /// </summary>
    private void UpdatePriceContainer()
    {
        NGUITools.SetActive(PriceCurrencySprite.gameObject, CanBuyItem);
        NGUITools.SetActive(PriceCountLabel.gameObject, CanBuyItem);
        if (CanBuyItem)
        {
            string currencyName = string.Empty;
            Color countTextColor = PriceCountLabel.color;
            Color countTextEffectColor = PriceCountLabel.effectColor;
            switch (ItemData.Currency)
            {
                case 26:
                    countTextColor = CoinColor;
                    countTextEffectColor = CoinColorEffect;
                    currencyName = CoinSpriteName;
                    break;
                case 27:
                    countTextColor = GemColor;
                    countTextEffectColor = GemColorEffect;
                    currencyName = GemSpriteName;
                    break;
            }

            PriceCurrencySprite.spriteName = currencyName;
            PriceCountLabel.color = countTextColor;
            PriceCountLabel.effectColor = countTextEffectColor;

            PriceCountLabel.text = ItemPrice.ToString();
        }
    }

    #region INITIALIZATION
    private void UpdateItemSprite()
    {
        NGUITools.SetActive(EmptyIconSprite.gameObject, false);
        NGUITools.SetActive(ItemSprite.gameObject, true);

        // The icon is grayed when sold out and tinted with the available color only when it is
        // fully buyable.
        string shaderName = ItemData.IsAvailable ? StandartShaderName : GrayShaderName;
        ItemSprite.sprite2D = SpriteManager.instance.GetSprite(ItemData.ItemSid.ToString());
        ItemSprite.shader = Shader.Find(shaderName);
        SpriteManager.MakeSpritePerfect(ItemSprite, 128, 144);

        Color itemColor = CanBuyItem ? AvailableSpriteColor : NotAvailableSpriteColor;

        ItemSprite.color = itemColor;
    }

    private void UpdateRequiredLevelLabel()
    {
        // Shown only for level-locked items in this world, with the required level filled into the
        // localized text.
        NGUITools.SetActive(RequiredLevelLabel.gameObject, CanOpenItem);
        if (CanOpenItem)
        {
            RequiredLevelLabel.text = Locale.__e("flash:1382952380085", new string[]{ItemData.RequiredLevel.ToString()});
        }
    }

    private void UpdateButtonText()
    {
        // Level-locked items hide this label and show OpenItemContainer instead. The sold-out text
        // is applied last, so it replaces any other label text.
        bool canShowPrice = CanBuyItem || CanFindItem;
        NGUITools.SetActive(ButtonCenterLabel.gameObject, canShowPrice);
        if (canShowPrice)
        {
            ButtonCenterLabel.text = CanBuyItem ? _buyLocalizationText : _findLocalizationText;
        }

        if(ItemData.IsAvailable == false)
        {
            ButtonCenterLabel.text = _notAvailableText;
        }
    }

    private void UpdateOpenItemLabel()
    {
        NGUITools.SetActive(OpenItemContainer, CanOpenItem);
        if (CanOpenItem)
        {
            // For level-locked items, ItemPrice holds the required level that GetShopItemData set
            // as the opening cost.
            string itemOpenePrice = CanOpenItem ? ItemPrice.ToString() : string.Empty;
            OpenItemPriceLabel.text = itemOpenePrice;
        }
    }

    private void UpdateSoldOutLabel()
    {
        NGUITools.SetActive(SoldOutSprite.gameObject, ItemData.IsAvailable == false);
        if(ItemData.IsAvailable == false)
        {
            // Both numbers are the cap, for example "3/3", because the item is sold out only when
            // the placed count has reached it.
            SoldOutCounter.text = string.Format("{0}/{0}", ItemData.ItemCount);
        }
    }

    private void UpdateTitleLabel()
    {
        ItemNameLabel.text = ItemData.Name;

        Color textColor = ItemNameLabel.color;
        // The title is drawn at half opacity whenever the item cannot be bought right now.
        textColor.a = CanBuyItem ? 1 : 0.5f;
        ItemNameLabel.color = textColor;

        NGUITools.SetActive(ItemNameLabel.gameObject, true);
    }

    /// <summary>
    /// Later checks overwrite earlier ones, giving the priority sold out, then open, then find,
    /// then buy. For example, an item that is both outside this world and sold out shows
    /// NotAvailableName.
    /// </summary>
    private void UpdateButtonSprite()
    {
        string spriteName = string.Empty;

        if (ItemData.IsAvailableByLevel && ItemData.IsAvailableByLocation)
        {
            spriteName = BuySpriteName;
        }
        if (ItemData.IsAvailableByLocation == false)
        {
            spriteName = FindSpriteName;
        }

        if (ItemData.IsAvailableByLevel == false && ItemData.IsAvailableByLocation)
        {
            spriteName = OpenSpriteName;
        }

        if (ItemData.IsAvailable == false)
        {
            spriteName = NotAvailableName;
        }


        ButtonSprite.spriteName = spriteName;
    }

    /// <summary>
    /// The last matching rule wins: sold out gives an empty delegate, find beats stock, stock beats
    /// buy, and buy beats open. For example, a buyable Energy item gets OnClickBuyItemToStock. The
    /// list is replaced rather than appended, so handlers never pile up across refreshes.
    /// </summary>
    private void UpdateOnButtonClickEvent()
    {
        EventDelegate clickEvent = new EventDelegate();

        if (CanOpenItem)
        {
            clickEvent = new EventDelegate(OnClickOpenItem);
        }

        if (CanBuyItem)
        {
            clickEvent = new EventDelegate(OnClickBuyItem);
        }

        if (ItemData.IsStockItem)
        {
            clickEvent = new EventDelegate(OnClickBuyItemToStock);
        }

        if (CanFindItem)
        {
            clickEvent = new EventDelegate(OnClickFindItem);
        }

        if (ItemData.IsAvailable == false)
        {
            clickEvent = new EventDelegate();
        }

        Button.onClick = new List<EventDelegate>
        {
            clickEvent
        };
    }
    #endregion

    #region BUTTON_EVENTS
    /// <summary>
    /// If the balance of currency 27 is below the opening cost, the purchase windows open instead.
    /// Otherwise a confirm window calls ConfirmedOpenItem.
    /// </summary>
    public void OnClickOpenItem()
    {
        SoundManager.Instance.PlaySingle("Click");
        int openItemCurency = 27;
        if (Stock.instance.GetMaterialCount(openItemCurency) < ItemPrice)
        {
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(openItemCurency, WindowPriority.Count);
            return;
        }

        WindowManager.instance.helper.OpenConfirmWindow(ConfirmedOpenItem, openItemCurency, ItemPrice);
    }

    /// <summary>
    /// Takes the gems, records the open, adds the sid to the scene's shop item list, then rebuilds
    /// the slot from the JSON.
    /// </summary>
    public void ConfirmedOpenItem()
    {
        StatData opebItemStat = new StatData
        {
            StatType = StatisticType.objects,
            Controller = "shop",
            Action = "open",
            Sid = ItemData.ItemSid.ToString()
        };

        Stock.instance.Take(Sid.Gem, ItemPrice, opebItemStat);

        ItemSprite.color = Color.white;
        SceneGameData.instance.AddNewShopItem(ItemData.ItemSid);
        UpdateItem(ItemData.ItemSid, ItemData.ItemType);
    }

    public void OnClickFindItem()
    {
        SoundManager.Instance.PlaySingle("Click");
        // A travel window is queued only if at least one open territory differs from the current
        // world. Otherwise the click does nothing beyond the sound.
        foreach (string name in WorldManager.instance.openTerrirories)
        {
            if (name != WorldManager.instance.currentWorldName)
            {
                WindowManager.instance.ClearQueue();
                WindowManager.instance.AddWindowToQueue<TravelWindow>(WindowPriority.Normal);
                break;
            }
        }
    }

    /// <summary>
    /// Without enough currency, drag scrolling is paused until the mouse button is released, and
    /// the purchase windows open. The buy is also skipped while another prefab load is pending.
    /// Otherwise it raises both load flags and loads the unit with CreateUnitFromShop as callback,
    /// and the shop window closes.
    /// </summary>
    public void OnClickBuyItem()
    {
        SoundManager.Instance.PlaySingle("Click");
        //Checking for cash
        //Нужно проверить деньги
        if (!Stock.instance.CheckMaterial(ItemData.Currency, ItemPrice))
        {
            _UIDragScrollView.enabled = false;
            StartCoroutine(ActiveScroll());
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(ItemData.Currency, WindowPriority.Count);
            return;
        }

        if (!PrefabsManager.instance.canLoadPrefab || PrefabsManager.instance.prefabOnLoad)
            return;

        Button.isEnabled = false;

        PrefabsManager.instance.canLoadPrefab = false;
        PrefabsManager.instance.prefabOnLoad = true;
        PrefabsManager.instance.TryLoadUnit(ItemData.ItemSid.ToString(), CreateUnitFromShop);
        // The slot must sit under a ShopWindowNew, or this lookup returns null.
        GetComponentInParent<ShopWindowNew>().CloseWindow(false);

        UpdateItem(ItemData.ItemSid, ItemData.ItemType);
    }

    public void OnClickBuyItemToStock()
    {
        SoundManager.Instance.PlaySingle("Click");
        if (Stock.instance.GetMaterialCount(Sid.Gem) < ItemPrice)
        {
            //Cash
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
            return;
        }

        WindowManager.instance.helper.OpenConfirmWindow(ConfirmedBuyToStock, Sid.Gem, ItemPrice);
    }

    /// <summary>
    /// Spends gems equal to ItemPrice, adds one unit of the item to stock and spawns a drop effect
    /// at the slot's position.
    /// </summary>
    public void ConfirmedBuyToStock()
    {
        int energyCount = 1;
        StatData statData = new StatData
        {
            StatType = StatisticType.objects,
            Controller = "shop",
            Action = "buy",
            Sid = ItemData.ItemSid.ToString()
        };

        Stock.instance.Take(Sid.Gem, ItemPrice, statData);
        Stock.instance.Add(ItemData.ItemSid, energyCount);

        UITreasure spawner = UITreasure.CreateSpawner(transform.position);
        spawner.GenerateTreasure<UIDropItem>(new Dictionary<int, int> { { ItemData.ItemSid, energyCount } });
    }

    /// <summary>
    /// Runs after the prefab loads. It places a copy at the grid cell under the raycast, passing
    /// currency and price, marks its Replace component for shop placement, centers the camera on it
    /// and clears prefabOnLoad.
    /// </summary>
    public void CreateUnitFromShop()
    {
        Vector2Int position = RaycastSingle.GetPositionInGrid(true);
        GameObject unit = DuplicateController.instance.DuplicateUnit(position, true, ItemData.ItemSid.ToString(), ItemData.Currency, ItemPrice, 1);

        Replace replace = unit.GetComponentInChildren<Replace>();
        replace.fromShop = true;
        replace.isStart = true;

        CameraScale.Instance.cameraControl.CenterToGameObject(unit, false);
        RaycastThrow.Instance.activeUnitForReplace = replace.gameObject;

        PrefabsManager.instance.prefabOnLoad = false;
    }
    private UIDragScrollView _dragScrollView;

    public UIDragScrollView _UIDragScrollView
    {
        get
        {
            // Caches the first UIDragScrollView found on this object or its children on first
            // access.
            return _dragScrollView = _dragScrollView ?? GetComponentInChildren<UIDragScrollView>();
        }
    }
    /// <summary>
    /// Waits one frame at a time until the left mouse button is released, then turns drag scrolling
    /// back on.
    /// </summary>
    IEnumerator ActiveScroll()
    {
        while (!Input.GetMouseButtonUp(0))
        {
            yield return null;
        }
        if (!_UIDragScrollView.enabled)
        {
            _UIDragScrollView.enabled = true;
        }
    }//например после случайной покупки мы должны включить скроллинг

    public void InitUnitData(Unit unit)
    {
        // Gives the unit a fresh UnitData that holds only its sid and default values.
        UnitData unitData = new UnitData(unit.sid, 0, 0, 0, 1, 0, 0, 0, new List<string>(), 0);
        unit.unitData = unitData;
    }
    #endregion

    public void UpdateItemAsEmpty()
    {
        // Clearing ItemData keeps later parameterless refreshes empty. ItemPrice must not be read
        // while it is null.
        ItemData = null;
        NGUITools.SetActive(EmptyIconSprite.gameObject, true);

        NGUITools.SetActive(ItemSprite.gameObject, false);
        NGUITools.SetActive(ItemNameLabel.gameObject, false);
        NGUITools.SetActive(RequiredLevelLabel.gameObject, false);
        NGUITools.SetActive(PriceCountLabel.gameObject, false);
        NGUITools.SetActive(PriceCurrencySprite.gameObject, false);
        NGUITools.SetActive(Button.gameObject, false);
        NGUITools.SetActive(SoldOutSprite.gameObject, false);
    }

    public int ItemPrice
    {
        // Decodes the stored price and needs a non-null ItemData.
        get { return DecryptValue(ItemData.Price); }
    }

    #region ENCRYPTION
    /// <summary>
    /// A value of -1 marks the key as not created yet. It is made lazily on the first encode or
    /// decode. XOR undoes itself, so 10 XOR 6 gives 12 and 12 XOR 6 gives 10 again. Calling
    /// CreateXORKey again makes prices already stored decode to different values.
    /// </summary>
    private int XORKey = -1;
    public int EncryptValue(int value)
    {
        if (XORKey == -1)
            CreateXORKey();
        return value ^ XORKey;
    }

    public int DecryptValue(int value)
    {
        if (XORKey == -1)
            CreateXORKey();
        return value ^ XORKey;
    }

    public void CreateXORKey()
    {
        XORKey = KeyGenerator.GenerateXORKey();
    }
    #endregion ENCRYPTION

    /// <summary>
    /// Adds an inspector context menu entry. It needs ItemData to be already set.
    /// </summary>
    [ContextMenu("UpdateItem")]
    public void UpdateItemFromEditor()
    {
        UpdateItem(ItemData.ItemSid, ItemData.ItemType);
    }
}


/// <summary>
/// A snapshot built by GetShopItemData. Price holds the XOR-encoded value, ItemCount holds the
/// count cap or 0, and IsAvailable means the cap has not been reached.
/// </summary>
[Serializable]
public class ShopItemData
{
    public string Name;

    public int Price;
    public int Currency;
    public int RequiredLevel;

    public int ItemSid;
    public int ItemCount;
    public ShopItemType ItemType;

    public bool IsAvailable;
    public bool IsAvailableByLevel;
    public bool IsAvailableByLocation;

    public bool IsStockItem;
    public bool IsPremium;
    public bool isNew;
    public bool isGold;
}
