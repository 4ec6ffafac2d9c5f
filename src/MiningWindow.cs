/*
 * Shows the output of a mining unit. Initialization copies capacity, mined count, yield per cycle
 * and build time from the Mining component of the unit that RaycastThrow has picked, then fills
 * the labels, sprites and progress bar. After that the window keeps its own countdown: Tick is
 * attached to Timer.OnTick and advances it each tick, and RefreshTime is attached to
 * UnixTime.OnServerTimeSync and rereads the timing from the unit. OpenWindow attaches both
 * handlers and CloseWindow detaches them.
 */
using System;
using System.Collections;
using UnityEngine;

public class MiningWindow : Window
{
    [SerializeField] private UILabel unitName;
    [SerializeField] private UILabel minedItemsLabel;
    [SerializeField] private UILabel leftTimeLabel;
    [SerializeField] private UILabel upgradeButtonLabel;

    [SerializeField] private UISprite progressBar;

    [SerializeField] private UI2DSprite unitSprite;
    [SerializeField] private UI2DSprite itemSprite;

    [SerializeField] private GameObject buttonUpgrade;
    [SerializeField] private GameObject upgradeButtonParticles;

    private int capacity;
    private int minedItems;
    private int itemsPerTime;
    private int leftTime;
    private float itemBuildTime;

    /// <summary>
    /// Per-axis drag threshold. OnDrag's parameter has the same name and shadows it, so the code
    /// reads it as this.delta.
    /// </summary>
    [SerializeField] private Vector2 delta;


    public void Initialization(bool needButonShine = false)
    {
        upgradeButtonLabel.text = Lang.localeDictionary["flash:1393580216438"];
        Unit unit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
        Mining miningUnit = unit.GetComponent<Mining>();
        capacity = miningUnit.capacity;
        minedItems = miningUnit.minedItems;
        itemsPerTime = miningUnit.itemsPerTime;
        itemBuildTime = miningUnit.itemBuildTime;
        leftTime = miningUnit.workTime;
        // A negative work time is treated as a fresh cycle. leftTime becomes the full build time,
        // so the bar starts empty.
        if (leftTime < 0)
        {
            leftTime = (int)itemBuildTime;
        }

        unitName.text = GameData.instance.jsonData["storage"][miningUnit.sid]["title"].ToString();

        unitSprite.sprite2D = SpriteManager.instance.GetSprite(miningUnit.sid);

        unitSprite.GetComponent<ClickTipOnCollider>().Initialization(gameObject, int.Parse(miningUnit.sid));
        itemSprite.sprite2D = SpriteManager.instance.GetSprite(miningUnit.GetProductSid());

        itemSprite.GetComponent<ClickTipOnCollider>().Initialization(gameObject, int.Parse(miningUnit.GetProductSid()));

        minedItemsLabel.text = minedItems + "/" + capacity;
        leftTimeLabel.text = TimeConverter.timeToString(leftTime);
        // The fill grows as time runs down. With a build time of 60 and 15 seconds left, 1 - 15/60
        // gives 0.75. itemBuildTime is a float, so the division is not truncated.
        progressBar.fillAmount = 1 - leftTime / itemBuildTime;

        NGUITools.SetActive(buttonUpgrade, unit.unitLevel < unit.maxLevel);

        if (needButonShine)
        {
            NGUITools.SetActive(upgradeButtonParticles, true);
            buttonUpgrade.GetComponent<TweenScale>().enabled = true;
        }
        else
        {
            NGUITools.SetActive(upgradeButtonParticles, false);
            buttonUpgrade.GetComponent<TweenScale>().enabled = false;
        }

        Timer.OnTick += Tick;
    }


    /// <summary>
    /// Counts down once per timer tick. When leftTime has already reached zero, the tick starts a
    /// new cycle and books that cycle's yield instead of counting down.
    /// </summary>
    private void Tick()
    {
        if (leftTime > 0)
        {
            leftTime--;
            progressBar.fillAmount = 1 - leftTime / itemBuildTime;
            leftTimeLabel.text = TimeConverter.timeToString(leftTime);
        }
        else
        {
            leftTime = (int)itemBuildTime;
            // The yield is capped at capacity. With capacity 10, 8 already mined and 3 per cycle,
            // the sum is 11, which exceeds 10, so the count is set to 10.
            if (minedItems + itemsPerTime <= capacity)
            {
                minedItems = minedItems + itemsPerTime;
            }
            else
            {
                minedItems = capacity;
            }
            minedItemsLabel.text = minedItems + "/" + capacity;
        }
    }


    private void OnDrag(Vector2 delta)
    {
        // Uses the touch's total drag since it began, not this frame's delta, so the window closes
        // once the accumulated drag on either axis reaches the threshold. With a threshold of (20,
        // 20), a 25-unit horizontal drag leaves 5 on x and closes it.
        Vector2 distance = new Vector2(Math.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, Math.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y);

        if (distance.x >= 0 || distance.y >= 0)
        {
            CloseWindow();
        }
    }


    private void OnClick()
    {
        CloseWindow();
    }


    public override void RefreshTime()
    {
        // Only the timing is reread from the unit. minedItems keeps the value this window counted
        // locally.
        Mining miningUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Mining>();
        itemBuildTime = miningUnit.itemBuildTime;
        leftTime = miningUnit.workTime;
        leftTimeLabel.text = TimeConverter.timeToString(leftTime);

        progressBar.fillAmount = 1 - leftTime / itemBuildTime;
    }


    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id);

        bool needButtonShine = false;
        if (contentParams != null && contentParams.ContainsKey("needButtonShine"))
        {
            needButtonShine = (bool)contentParams["needButtonShine"];
        }

        Initialization(needButtonShine);
        // Brings the window back to full scale if it is still below 1 when opened.
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
        UnixTime.OnServerTimeSync += RefreshTime;
    }


    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }
}
