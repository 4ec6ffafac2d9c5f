/*
 * Shows a timed paid sale built around the first item in the action's items list. Initialization
 * restarts the opening tweens, creates a PromoWindowIAP from the Android price, computes the
 * remaining time from the sales archive, loads three sprites and spawns one PremiumSaleItem per
 * extra entry at preset positions. Tick counts down and disables the buy button at zero.
 * CloseWindow unloads the loaded sprites, clears the spawned objects and unsubscribes Tick.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using TimeExtensions;
using UnityEngine;

[IAP]
public class PremiumSaleWindow : Window
{
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private GameObject itemsParent;
    /// <summary>
    /// One slot per extra item, used in the order the extra keys are enumerated.
    /// </summary>
    [SerializeField]
    private List<Vector2> itemPrefabsPositions;
    [SerializeField]
    private UIButton buyButton;
    [SerializeField]
    private UI2DSprite statueSprite;
    [SerializeField]
    private List<TweenPosition> tweenPositionOnOpenWindow;
    [SerializeField]
    private List<TweenScale> tweenScaleOnOpenWindow;
    [SerializeField]
    private UI2DSprite mainBacking;
    [SerializeField]
    private UI2DSprite leftBacking;
    [SerializeField]
    private UI2DSprite rightBacking;
    [SerializeField]
    private UILabel actionTitleLabel;
    [SerializeField]
    private UILabel remainsLabel;
    [SerializeField]
    private UILabel buyLabel;
    [SerializeField]
    private UILabel infoLabel;
    [SerializeField]
    private UILabel timeLabel;
    /// <summary>
    /// Holds the statue, the blurred backing and the bamboo decor, in that order, so they can be
    /// unloaded on close.
    /// </summary>
    private List<Sprite> resourcesSprites;
    private PromoWindowIAP _iap;
    private int _leftTime;

    public PremiumSaleWindow()
    {
    }

    protected void Initialization(string saleId)
    {
        // Each open rewinds the tweens before playing them, so the intro animation repeats instead
        // of starting from its end state.
        foreach (TweenScale tweenScale in tweenScaleOnOpenWindow)
        {
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();
        }
        foreach (TweenPosition tweenPosition in tweenPositionOnOpenWindow)
        {
            tweenPosition.ResetToBeginning();
            tweenPosition.PlayForward();
        }
        remainsLabel.text = Lang.localeDictionary["flash:1393581955601"];
        GameObject particle = ParticleManager.instance.GetParticle(ParticleType.FallingStarsWindow);
        objectsToClear.Add(Instantiate(particle, transform));
        JsonData actionData = GameData.instance.jsonData["actions"][saleId];
        string price = actionData["price"]["Android"].ToString();
        // items needs at least one key, or First throws; that key's storage entry supplies both
        // this title and, further down, the info text.
        actionTitleLabel.text = GameData.instance.jsonData["storage"][actionData["items"].Keys.First().ToString()]["title"].ToString();
        _iap = new PromoWindowIAP();
        _iap.UpdateData(price, saleId);
        Timer.OnTick -= Tick;
        // Archived start plus the duration through HoursToSeconds, minus now; with no archive
        // entry, _leftTime keeps its earlier value and the button stays disabled at 0.
        if (SalesManager.Instance._actionsArchive.ContainsKey(saleId))
            _leftTime = SalesManager.Instance._actionsArchive[saleId].startTime + int.Parse(actionData["duration"].ToString()).HoursToSeconds() - UnixTime.instance.GetNowTime();
        timeLabel.text = TimeConverter.timeToString(_leftTime);
        buyButton.isEnabled = _leftTime > 0;
        buyLabel.text = Lang.localeDictionary["flash:1382952379751"] + " " + _iap.GetPriceText();
        resourcesSprites = new List<Sprite>();
        string str1 = "BigSprites/Sales/" + actionData["picture"];
        resourcesSprites.Add(Resources.Load<Sprite>(str1));
        statueSprite.sprite2D = resourcesSprites.Last();
        statueSprite.MakePixelPerfect();
        SpriteManager.MakeSpritePerfectBigger(statueSprite, 600, 490);
        string path1 = "BigSprites/Window/SaleBackingBlur";
        resourcesSprites.Add(Resources.Load<Sprite>(path1));
        mainBacking.sprite2D = resourcesSprites.Last();
        string path2 = "BigSprites/Window/SaleBambooDecor";
        resourcesSprites.Add(Resources.Load<Sprite>(path2));
        leftBacking.sprite2D = resourcesSprites.Last();
        // Both side backings share the one decor sprite, so it is loaded and unloaded only once.
        rightBacking.sprite2D = resourcesSprites.Last();
        string key = actionData["items"].Keys.First();
        infoLabel.text = GameData.instance.jsonData["storage"][key]["description"].ToString();
        // Without a prefab, no extra items are shown.
        if (itemPrefab != null)
        {
            int index = 0;
            if (actionData.Keys.Contains("extra"))
            {
                foreach (string sid in actionData["extra"].Keys)
                {
                    int count = int.Parse(actionData["extra"][sid].ToString());
                    GameObject child = NGUITools.AddChild(itemsParent, itemPrefab);
                    // More extra entries than positions makes this index throw.
                    child.transform.localPosition = itemPrefabsPositions[index];
                    child.GetComponent<PremiumSaleItem>().Initialization(sid, count);
                    objectsToClear.Add(child);
                    ++index;
                }
            }
        }
        Timer.OnTick += Tick;
    }

    private void Tick()
    {
        if (_leftTime > 0)
        {
            --_leftTime;
            timeLabel.text = TimeConverter.timeToString(_leftTime);
        }
        else
        {
            timeLabel.text = Lang.localeDictionary["flash:1482152354746"];
            buyButton.isEnabled = false;
            Timer.OnTick -= Tick;
        }
    }
    
    public void OnBuyActionClick()
    {
        // Relies on the _iap created in Initialization.
        _iap.BuyIapWithReward();
    }
    
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        Initialization(contentParams["saleId"] as string);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }
    
    public override void CloseWindow(bool CascadeClose = false)
    {
        statueSprite.sprite2D = null;
        // Unloads all three sprites loaded in Initialization.
        foreach (Object resourcesSprite in resourcesSprites)
            Resources.UnloadAsset(resourcesSprite);
        Timer.OnTick -= Tick;
        // Restores full scale if the window closes during the opening ScaleFrom tween.
        if (transform.localScale.x < 1.0)
            transform.localScale = Vector3.one;
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
