/*
 * Shows a single paid offer with a fixed character image. Initialization reads the action's
 * Android price into a new PromoWindowIAP, shows its price text, loads the sprite and adds
 * particles around it, then sets the title and fixed labels. BuyAction hands the purchase to that
 * IAP object. CloseWindow releases the sprite and the effects after the base close.
 */
using System.Collections;
using LitJson;
using TimeExtensions;
using UnityEngine;

[IAP]
public class MiraWindow : Window
{
    [SerializeField]
    private GameObject buyedItem;
    [SerializeField]
    private UILabel ribbonDescription;
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel topLeftLabel;
    [SerializeField]
    private UILabel bottomLeftLabel;
    [SerializeField]
    private UILabel bottomRightLabel;
    [SerializeField]
    private UILabel topRightLabel;
    [SerializeField]
    private UI2DSprite miraSprite;
    private Sprite _loadedSpirte;
    /// <summary>
    /// Created anew on each open, so BuyAction works only after Initialization has run.
    /// </summary>
    private PromoWindowIAP _iap;

    public MiraWindow()
    {
    }
    
    private void Initialization(string saleId)
    {
        JsonData data = GameData.instance.jsonData["actions"][saleId];
        string price = data["price"]["Android"].ToString();
        _iap = new PromoWindowIAP();
        _iap.UpdateData(price, saleId);
        // The price text comes from the IAP object rather than straight from the JSON price.
        priceLabel.text = _iap.GetPriceText();
        _loadedSpirte = Resources.Load<Sprite>("BigSprites/Sales/Mira");
        miraSprite.sprite2D = _loadedSpirte;
        miraSprite.MakePixelPerfect();
        ParticleManager.instance.GenerateParticleForSprite(ParticleType.YellowLights, miraSprite, new Vector2(0.0f, -100f), "OverUnits");
        // A missing or empty text1 falls back to the localized default title.
        if (data["text1"] != null && data["text1"].ToString() != string.Empty)
            titleLabel.text = data["text1"].ToString();
        else
            titleLabel.text = Lang.localeDictionary["flash:1382952379793"];
        Translate();
    }

    private void Translate()
    {
        ribbonDescription.text = Lang.localeDictionary["flash:1445527934162"];
        topLeftLabel.text = Lang.localeDictionary["flash:1481121207305"];
        bottomLeftLabel.text = Lang.localeDictionary["flash:1481122156817"];
        bottomRightLabel.text = Lang.localeDictionary["flash:1481122194424"];
        topRightLabel.text = Lang.localeDictionary["flash:1481122180912"];
    }
    
    public void BuyAction()
    {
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
        base.CloseWindow(CascadeClose);
        // Cleared before unloading so the widget never holds a released asset.
        miraSprite.sprite2D = null;
        Resources.UnloadAsset(_loadedSpirte);
        ParticleManager.instance.StopVisualEffects();
        // Scale is reset every time, in case the opening ScaleFrom tween was still running.
        transform.localScale = Vector3.one;
    }
}
