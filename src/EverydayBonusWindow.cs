/*
 * Shows the daily bonus as a row of cards, one per day, and lets the player claim today's reward
 * once. OpenWindow passes the day number to Init, which reads that day's entry from game data,
 * builds the cards and starts CardsAnim. The take button stays disabled until that animation ends.
 * TakeBonus adds the reward to the stock, plays its effects and records the claim, and only after
 * that does OnCloseButtonClick accept a close. CloseWindow clears the spawned cards so the next
 * Init can build them again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random=UnityEngine.Random;

public class EverydayBonusWindow : Window
{
    [SerializeField]
    private UILabel windowTitle;
    [SerializeField]
    private UILabel ribbonLabel;
    [SerializeField] 
    private GameObject closeTap;
    [SerializeField]
    private GameObject takeButton;
    [SerializeField]
    private GameObject confirmButton;
    [SerializeField]
    private GameObject item;
    [SerializeField]
    private UIGrid gridScript;
    /// <summary>
    /// Number of day cards Init builds; a day number above it makes the first card today's card.
    /// </summary>
    [SerializeField] 
    private int itemsCount = 5;
        
    /// <summary>
    /// Cell width CardsAnim gives the grid after the first second, which spreads the cards out.
    /// </summary>
    private float _cellWidth = 165f;
    /// <summary>
    /// Depth base for card sprites: card i uses depths from base-2i-1 to base-2i+1.
    /// </summary>
    private int _firstBackDepth = 20;
        
    private GameObject todayItem;
    private List<EverydayBonusItem> _itemsList;

    private int _dayNumber;
    private int _takeMaterialSid;
    private int _takeMaterialCount;
    /// <summary>
    /// Gates OnCloseButtonClick; Init resets it and only TakeBonus sets it.
    /// </summary>
    private bool _isBonusTaken = false;

    private JsonData dailyData;

    public void Init(int dayNumber)
    {
        windowTitle.text = Lang.localeDictionary["flash:1382952380042"];
        ribbonLabel.text = Lang.localeDictionary["flash:1397115227646"];
        takeButton.GetComponentInChildren<UILabel>().text = Lang.localeDictionary["flash:1382952379737"];
        confirmButton.GetComponentInChildren<UILabel>().text = Lang.localeDictionary["flash:1382952380298"];

        NGUITools.SetActive(takeButton, true);
        takeButton.GetComponent<UIButton>().isEnabled = false;
        NGUITools.SetActive(closeTap, false);
        NGUITools.SetActive(confirmButton, false);
        _isBonusTaken = false;
        _dayNumber = dayNumber;
        // The config list is zero based, so day 1 reads entry 0.
        dailyData = GameData.instance.jsonData["daylibonus"][_dayNumber - 1];

        _itemsList = new List<EverydayBonusItem>();
        
        for (int i = 1; i <= itemsCount; i++)
        {
            var newItem         = NGUITools.AddChild(grid, item);
            objectsToClear.Add(newItem);
            if (_dayNumber == i)
                todayItem = newItem;
            var newItemScript   = newItem.GetComponent<EverydayBonusItem>();
            newItemScript.Initialization(_dayNumber, i, _firstBackDepth);
            _itemsList.Add(newItemScript);
            // Depth falls by two per card: with base 20, card 1 gets glow 17, background 18 and
            // back 19, and card 2 gets 15, 16 and 17.
            newItemScript.background.depth              = _firstBackDepth - i * 2;
            newItemScript.glow.GetComponent<UISprite>().depth = _firstBackDepth - 1  - i * 2;
            newItemScript.back.GetComponentInChildren<UISprite>().depth = _firstBackDepth + 1 - i * 2;
        }
            
        // When the day number matches no card, the first card becomes today's card.
        if (!todayItem)
            todayItem = _itemsList.First().gameObject;

        foreach (string itemSid in dailyData["bonus"].Keys)
        {
            _takeMaterialSid    = int.Parse(itemSid);
            _takeMaterialCount  = int.Parse(dailyData["bonus"][itemSid].ToString());
        }// кастыль, так как бонус за 1 день имеет только одну награду
            
        gridScript.Reposition();
            
        StartCoroutine(CardsAnim());
    }

    public void TakeBonus()
    {
        SoundManager.Instance.PlaySingle("Click");

        todayItem.GetComponentInChildren<TweenRotation>().PlayForward();
        todayItem.GetComponent<EverydayBonusItem>().MakeParticles();
        Stock.instance.Add(_takeMaterialSid, _takeMaterialCount);
        Dictionary<int, int> dict = new Dictionary<int, int>();
        dict.Add(_takeMaterialSid, _takeMaterialCount);
        // The bonus drop spawns 2 units above the main camera, flattened onto z 0.
        var position = Camera.main.gameObject.transform.position + new Vector3(0, 2, 0);
        position.z = 0f;
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(dict,
            position
            ,true));
        EverydayBonusManager.instance.SetNewPrefs();
        _isBonusTaken = true;
        NGUITools.SetActive(closeTap, true);
        NGUITools.SetActive(confirmButton, true);
        NGUITools.SetActive(takeButton, false);
    }
    
    /// <summary>
    /// Timed reveal. At 1s the grid is respaced, at 2s today's card moves forward, at 3s each card
    /// sets up its components, and at 3.5s the take button is enabled, so TakeBonus cannot be
    /// clicked sooner.
    /// </summary>
    IEnumerator CardsAnim()
    {
        yield return new WaitForSeconds(1);
        gridScript.cellWidth = _cellWidth;
        gridScript.Reposition();
        yield return new WaitForSeconds(1);
        var todayItemScript = todayItem.GetComponent<EverydayBonusItem>();
        todayItemScript.ForwardMoveAnim(20f);
        yield return new WaitForSeconds(1);
        foreach (var item in _itemsList)
        {
            item.SetupComponents();
        }
        yield return new WaitForSeconds(.5f);
        takeButton.GetComponent<UIButton>().isEnabled = true;
    }

    public void OnCloseButtonClick()
    {
        if (_isBonusTaken)
        {
            SoundManager.Instance.PlaySingle("Click");
            CloseWindow();
        }
    }
    
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);

        // The day number must be stored as a boxed int under the DayNumber key name, or the cast
        // throws.
        Init((int)(contentParams)[PrefsTypes.DayNumber.ToString()]);

        // ScaleFrom tweens from zero up to the window's current scale, which is why CloseWindow
        // restores scale 1.
        iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        if (transform.localScale.x < 1)
            transform.localScale = new Vector3(1f, 1f, 1f);
        ClearObjects();
    }
}
