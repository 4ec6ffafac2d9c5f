/*
 * Shows a timed big-sale offer. OpenWindow passes the sale id from contentParams to
 * Initialization, which reads that sale's JSON, works out the end time from the sales archive,
 * fills the labels and character art, and spawns one BigsaleItem per entry in items. After that,
 * Tick counts leftTime down on each Timer tick, and RefreshTime rebuilds it from the server clock
 * on every time sync. When the count runs out, the offers are refreshed and the window closes
 * itself. CloseWindow releases the sprite, the effects, the spawned items and both event
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using TimeExtensions;
using UnityEngine;

[IAP]
public class BigsaleWindow : Window
{
    [SerializeField]
    private GameObject bigsalePrefab;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel timerTitleLabel;
    [SerializeField]
    private UILabel timerLabel;
    [SerializeField]
    private UI2DSprite characterSprite;
    /// <summary>
    /// Kept so that CloseWindow unloads the exact asset that SetCharacterSprite loaded.
    /// </summary>
    private Sprite _loadedSprite;
    private JsonData bigSaleData;
    /// <summary>
    /// Absolute end of the sale, on the same clock as UnixTime.GetNowTime; RefreshTime derives
    /// leftTime from it.
    /// </summary>
    private int endTime;
    private int leftTime;
    
    public BigsaleWindow()
    {
    }
    
    private void Initialization(string bigSaleId)
    {
        bigSaleData = GameData.instance.jsonData["bigsale"][bigSaleId];
        timerTitleLabel.text = Lang.localeDictionary["flash:1382952379969"];
        titleLabel.text = bigSaleData["title"].ToString();
        if (SalesManager.Instance._bigsaleArchive.ContainsKey(bigSaleId))
        {
            // The end is the archived start plus the duration field passed through HoursToSeconds.
            // If the archive has no entry for this id, endTime and leftTime keep their earlier
            // values, and a leftTime of 0 makes the first Tick close the window.
            endTime = SalesManager.Instance._bigsaleArchive[bigSaleId].startTime + int.Parse(bigSaleData["duration"].ToString()).HoursToSeconds();
            // For example, endTime 1000 with now at 400 gives leftTime 600.
            leftTime = endTime - UnixTime.instance.GetNowTime();
        }
        timerLabel.text = TimeConverter.timeToString(leftTime);
        SetCharacterSprite();
        Dictionary<BigsaleItem, int> dictionary = new Dictionary<BigsaleItem, int>();
        if (bigSaleData.Keys.Contains("items"))
        {
            grid.GetComponent<UIGrid>().Reposition();
            for (int index = 0; index < bigSaleData["items"].Count; ++index)
            {
                GameObject child = NGUITools.AddChild(grid.gameObject, bigsalePrefab);
                objectsToClear.Add(child);
                BigsaleItem component = child.GetComponent<BigsaleItem>();
                component.Initialization(bigSaleData["items"][index], bigSaleId, index);
                // The c value of each item is kept only for the ranking below; the keys are
                // distinct components, so Add cannot collide.
                dictionary.Add(component, int.Parse(bigSaleData["items"][index]["c"].ToString()));
            }
            int index1 = 0;
            // Ranks items by c, largest first, and passes the rank as the index: c values 5, 20
            // and 10 give the 20 item index 0, the 10 item index 1 and the 5 item index 2.
            foreach (KeyValuePair<BigsaleItem, int> keyValuePair in dictionary.OrderByDescending(count => count.Value))
            {
                keyValuePair.Key.SetViewSettings(index1, Color.white);
                ++index1;
            }
        }
        // Runs again once the children exist, so the grid lays out the new items.
        grid.GetComponent<UIGrid>().Reposition();
        Timer.OnTick += Tick;
    }
    
    private void SetCharacterSprite()
    {
        string str = string.Empty;
        if (bigSaleData.Keys.Contains("image") && bigSaleData["image"] != null)
            str = bigSaleData["image"].ToString();
        // The image value picks the art and its offset. Values 2 and 7 load the same sprite at the
        // same spot. A missing or unknown value goes to default, which rewrites str to 6 so that
        // the effect key matches the spirit art.
        switch (str)
        {
            case "1":
                _loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/chief");
                characterSprite.transform.localPosition = new Vector2(-315f, 0.0f);
                break;
            case "2":
                _loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/professor");
                characterSprite.transform.localPosition = new Vector2(-305f, -25f);
                break;
            case "3":
                _loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/girl");
                characterSprite.transform.localPosition = new Vector2(-265f, -50f);
                break;
            case "4":
                _loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/boy");
                characterSprite.transform.localPosition = new Vector2(-315f, -35f);
                break;
            case "6":
                _loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/spirit");
                characterSprite.transform.localPosition = new Vector2(-355f, -80f);
                break;
            case "7":
                _loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/professor");
                characterSprite.transform.localPosition = new Vector2(-305f, -25f);
                break;
            default:
                str = "6";
                _loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/spirit");
                characterSprite.transform.localPosition = new Vector2(-355f, -80f);
                break;
        }
        characterSprite.sprite2D = _loadedSprite;
        characterSprite.MakePixelPerfect();
        ParticleManager.instance.CreateVisualEffects(str, characterSprite, true);
    }
    
    public override void RefreshTime()
    {
        // Replaces the locally decremented count with one computed from endTime, correcting drift
        // that builds up between syncs.
        leftTime = endTime - UnixTime.instance.GetNowTime();
    }
    
    private void Tick()
    {
        // At zero or below, the offers are refreshed before the window closes.
        if (leftTime > 0)
        {
            --leftTime;
            timerLabel.text = TimeConverter.timeToString(leftTime);
        }
        else
        {
            SalesManager.Instance.UpdateOffers();
            CloseWindow(false);
        }
    }
    
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        Initialization(contentParams["saleId"] as string);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
        UnixTime.OnServerTimeSync += RefreshTime;
    }
    
    public override void CloseWindow(bool CascadeClose = false)
    {
        // Cleared before unloading so the widget never draws a released asset.
        characterSprite.sprite2D = null;
        Resources.UnloadAsset(_loadedSprite);
        ParticleManager.instance.StopVisualEffects();
        base.CloseWindow(CascadeClose);
        // If the window closes while the opening ScaleFrom tween is still running, the scale is
        // forced back to full.
        if (transform.localScale.x < 1.0)
            transform.localScale = Vector3.one;
        ClearObjects();
        Timer.OnTick -= Tick;
        UnixTime.OnServerTimeSync -= RefreshTime;
    }
}
