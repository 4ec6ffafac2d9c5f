/*
 * Shows a timed promotion that rewards the player for opening an external link. Initialization
 * reads the action data for saleId, sets the labels and art, computes the remaining time from the
 * sales archive and subscribes Tick, which counts down and disables the link button at zero. A
 * click credits the reward and opens the reference URL. ShowReward then plays the drop, records
 * the purchase and closes the window about two seconds later. isLinkClicked blocks any other close
 * during that time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using TimeExtensions;
using UnityEngine;

public class LinkSaleWindow : Window
{
    [Header("Кнопка перехода")]
    [SerializeField]
    private UIButton linkButton;
    [Header("СПРАЙТЫ -------- ")]
    [Header("Место куда ставить фоновый спрайт")]
    [SerializeField]
    private UI2DSprite backSprite;
    [Header("Место куда ставить лого спрайт")]
    [SerializeField]
    private UI2DSprite logoSprite;
    [Header("Иконка спрайта награды: ")]
    [SerializeField]
    private UI2DSprite rewardItemSprite;
    [Header("ЛОКАЛИ -------- ")]
    [Header("Локаль количества награды \"х5\"")]
    [SerializeField]
    private UILabel rewardCountLabel;
    [Header("\"[Заголовок]\"")]
    [SerializeField]
    private UILabel actionTitleLabel;
    [Header("\"Осталось\"")]
    [SerializeField]
    private UILabel remainsLabel;
    [Header("\"Перейти\"")]
    [SerializeField]
    private UILabel linkLabel;
    [Header("\"Перейди по ссылке и...\"")]
    [SerializeField]
    private UILabel infoLabel;
    [Header("Локаль времени: \"00:00:05\"")]
    [SerializeField]
    private UILabel timeLabel;
    /// <summary>
    /// True from a successful click until ShowReward finishes; it blocks both repeat clicks and
    /// CloseWindow.
    /// </summary>
    private bool isLinkClicked;
    /// <summary>
    /// Holds every sprite loaded through Resources here so that CloseWindow can unload them; the
    /// reward icon taken from SpriteManager is not added.
    /// </summary>
    private List<Sprite> resourcesSprites;
    private int _leftTime;
    private string url;
    private KeyValuePair<int, int> reward;
    private string saleId;
    
    public LinkSaleWindow()
    {
    }
    
    protected void Initialization(string saleId)
    {
        this.saleId = saleId;
        linkLabel.text = Lang.localeDictionary["flash:1394010224398"];
        remainsLabel.text = Lang.localeDictionary["flash:1393581955601"];
        if (saleId == "1135")
            actionTitleLabel.text = Lang.localeDictionary["flash:1508926990281"];
        else if (saleId == "1136")
        {
            logoSprite.sprite2D = null;
            actionTitleLabel.text = Lang.localeDictionary["flash:1533654963706"];
        }
        infoLabel.text = Lang.localeDictionary["flash:1508926601746"];
        GameObject particle = ParticleManager.instance.GetParticle(ParticleType.FallingStarsWindow);
        objectsToClear.Add(Instantiate(particle, transform));
        JsonData actionData = GameData.instance.jsonData["actions"][saleId];
        url = actionData["reference"].ToString();
        // Removed first so that a repeated Initialization cannot subscribe Tick twice.
        Timer.OnTick -= Tick;
        // Remaining time is the archived start plus the duration through HoursToSeconds, minus
        // now. With no archive entry, _leftTime keeps its earlier value, and at 0 the button stays
        // disabled.
        if (SalesManager.Instance._actionsArchive.ContainsKey(saleId))
            _leftTime = SalesManager.Instance._actionsArchive[saleId].startTime + int.Parse(actionData["duration"].ToString()).HoursToSeconds() - UnixTime.instance.GetNowTime();
        timeLabel.text = TimeConverter.timeToString(_leftTime);
        linkButton.isEnabled = _leftTime > 0;
        // With no items, the window closes at once; the empty list is set first so that the unload
        // loop in CloseWindow has a list to iterate.
        if (actionData["items"].Count <= 0)
        {
            resourcesSprites = new List<Sprite>();
            CloseWindow(false);
        }
        else
        {
            // Only the first entry of items counts: its key is the item id and its value is the
            // count.
            reward = new KeyValuePair<int, int>(int.Parse(actionData["items"].Keys.First()), int.Parse(actionData["items"][actionData["items"].Keys.First()].ToString()));
            resourcesSprites = new List<Sprite>();
            // The image field names a banner folder that holds the Banner, LogoRus and LogoEng
            // sprites.
            string str = "BigSprites/Banners/" + actionData["image"] + "/";
            resourcesSprites.Add(Resources.Load<Sprite>(str + "Banner"));
            backSprite.sprite2D = resourcesSprites.Last();
            backSprite.MakePixelPerfect();
            SpriteManager.MakeSpritePerfectBigger(backSprite, 748, 471);
            if (Lang.GetCurrLanguage() == "ru")
                resourcesSprites.Add(Resources.Load<Sprite>(str + "LogoRus"));
            else
                resourcesSprites.Add(Resources.Load<Sprite>(str + "LogoEng"));
            logoSprite.sprite2D = resourcesSprites.Last();
            logoSprite.MakePixelPerfect();
            SpriteManager.MakeSpritePerfectBigger(logoSprite, 310, 142);
            rewardItemSprite.sprite2D = SpriteManager.instance.GetSprite("27");
            rewardItemSprite.MakePixelPerfect();
            SpriteManager.MakeSpritePerfectBigger(rewardItemSprite, 144, 128);
            // For example, a count of 5 shows x5.
            rewardCountLabel.text = "x" + reward.Value;
            Timer.OnTick += Tick;
        }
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
            linkButton.isEnabled = false;
            Timer.OnTick -= Tick;
        }
    }
    
    public void OnLinkButtonClick()
    {
        // Does nothing while a click is already being handled or when the quick connectivity check
        // fails.
        if (isLinkClicked || !NetworkManager.checkInternetQuick())
            return;
        linkButton.isEnabled = false;
        // The reward is credited before the URL opens and before ShowReward records the purchase.
        Stock.instance.Add(reward.Key, reward.Value);
        isLinkClicked = true;
        Application.OpenURL(url);
        StartCoroutine(ShowReward());
    }
    
    private IEnumerator ShowReward()
    {
        // WaitForSeconds uses scaled time, so both one-second waits stretch if the time scale is
        // lowered.
        yield return new WaitForSeconds(1f);
        UITreasure treasureSpawner = UITreasure.CreateSpawner(transform.position);
        treasureSpawner.GenerateTreasure<UIDropItem>(reward.Key, reward.Value);
        SalesManager.Instance.BuyAction(saleId);
        yield return new WaitForSeconds(1f);
        // Cleared just before closing, because CloseWindow returns early while the flag is set.
        isLinkClicked = false;
        CloseWindow(false);
    }
    
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        Initialization(contentParams["saleId"] as string);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }
    
    public override void CloseWindow(bool CascadeClose = false)
    {
        // Ignored while the link reward sequence runs; ShowReward closes the window when that
        // sequence ends.
        if (isLinkClicked)
            return;
        backSprite.sprite2D = null;
        foreach (Object resourcesSprite in resourcesSprites)
            Resources.UnloadAsset(resourcesSprite);
        Timer.OnTick -= Tick;
        if (transform.localScale.x < 1.0)
            transform.localScale = Vector3.one;
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
