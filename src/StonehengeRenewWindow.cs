/*
 * Lists the materials needed to take the selected totem unit to its next level and lets the player
 * start that upgrade. Initialization reads the picked unit and treats every key of its next
 * level's data as a required material with amount 1, adding one StonehengeItem for each. The
 * upgrade button is yellow and active only while the stock covers all of them. It is rechecked on
 * each Stock.OnStockUpdate until the window is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StonehengeRenewWindow : Window
{
    [SerializeField]
    private UILabel _mainLabel;
    [SerializeField]
    private UILabel _renewLabel;
    [SerializeField]
    private UILabel _timerButtonLabel;
    [SerializeField]
    private GameObject _stonehengeItem;
    [SerializeField]
    private UISprite upgradeButton;
    /// <summary>
    /// Cast with as, so it is null when the picked unit is not a TotemChangeable.
    /// </summary>
    private TotemChangeable pickedChangeable;
    private Dictionary<int, int> need;
    private Dictionary<int, int> stock;
    private bool activeAcceptButton;

    /// <summary>
    /// Raised when the button is pressed while materials are missing, if there is a subscriber.
    /// </summary>
    public static event Action InactiveButtonClick;
    
    protected override void Initialization()
    {
        this.stock = Stock.instance.GetStock(false);
        Unit unit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
        this.pickedChangeable = unit as TotemChangeable;
        this._mainLabel.text = Lang.localeDictionary["storage:316:title"];
        this._renewLabel.text = Lang.localeDictionary["flash:1480412130529"];
        this._timerButtonLabel.text = Lang.localeDictionary["flash:1478699267939"];
        // Data for unitLevel + 1. Each key is parsed as an item sid, so a non-numeric key makes
        // int.Parse throw.
        LitJson.JsonData levelData = this.pickedChangeable.levelData[(unit.unitLevel + 1).ToString()];
        this.need = new Dictionary<int, int>();
        var levelDataKeys = levelData.Keys;
        foreach (string current in levelDataKeys)
        {
            int sid = int.Parse(current);
            bool haveEnough = false;
            // haveEnough only changes how each item is drawn; the button state comes from
            // CheckMaterial.
            if (this.stock.ContainsKey(sid) && this.stock[sid] >= 1)
            {
                haveEnough = true;
            }
            this.need.Add(int.Parse(current), 1);
            GameObject gameObject = NGUITools.AddChild(this.grid, this._stonehengeItem);
            StonehengeItem item = gameObject.GetComponent<StonehengeItem>();
            item.Initialization(sid, haveEnough);
            this.objectsToClear.Add(gameObject);
        }
        this.UpdateUpgrateButton();
        // Subscribed on every Initialization and removed in OnDisable.
        Stock.OnStockUpdate += UpdateUpgrateButton;
        this.grid.GetComponent<UIGrid>().Reposition();
    }

    private void UpdateUpgrateButton()
    {
        bool haveEnough = Stock.instance.CheckMaterial(need, false);

        if (haveEnough)
        {
            activeAcceptButton = true;
            upgradeButton.spriteName = "YellowButton";
            upgradeButton.GetComponent<UIButton>().normalSprite = "YellowButton";
        }
        else
        {
            activeAcceptButton = false;
            upgradeButton.spriteName = "GreyButtonSoft";
            upgradeButton.GetComponent<UIButton>().normalSprite = "GreyButtonSoft";
        }
    }

    /// <summary>
    /// Starts the work timer at now plus upgradeUnitTime, reports the quest action, takes every
    /// needed material and closes the window. An inactive button only raises the event.
    /// </summary>
    public void BuyButton()
    {
        SoundManager.Instance.PlaySingle("Click");
        if (activeAcceptButton)
        {
            this.pickedChangeable.StartWork(UnixTime.instance.GetNowTime() + this.pickedChangeable.upgradeUnitTime, 0, "1");
            QuestManager.instance.CheckAction("changeable", "upgrade", 2716.ToString(), 1);
            Stock.instance.TakeAll(this.need, null, false);
            this.CloseWindow(false);
        }
        else if (InactiveButtonClick != null)
        {
            InactiveButtonClick();
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, null);
        this.Initialization();
        base.gameObject.transform.localScale = Vector3.one;
        base.GetComponent<TweenScale>().ResetToBeginning();
        base.GetComponent<TweenScale>().PlayForward();
    }

    /// <summary>
    /// Restores full scale and destroys the listed items before the base close runs.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        if (base.transform.localScale.x < 1f)
        {
            base.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        this.ClearObjects();
        base.CloseWindow(CascadeClose);
    }

    public void OnDisable()
    {
        Stock.OnStockUpdate -= this.UpdateUpgrateButton;
    }
}
