/*
 * Shows a chain of timed chests that leads to a final main reward, driven by state held in
 * MBoxManager. Initialization creates one ChestBonusItem per requirement key, marking each one as
 * current, closed or already claimed relative to the current chest, and sets up the main reward.
 * Once the last bonus is active, StartLastReward either runs a countdown or shows the take button.
 * UpdateNextChest advances the display when the chest changes, and OnMainRewardTake grants the
 * final materials. Pausing subscribes a server-sync refresh for whichever timer is live.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ChestBonusWindow : Window
{
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private GameObject finishMark;
    [SerializeField]
    private GameObject takeMainRewardButton;
    [SerializeField]
    private UI2DSprite mainRewardSprite;
    [SerializeField]
    private UILabel confirmButton;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel mainRewardLabel;
    [SerializeField]
    private UILabel mainRewardTakeLabel;
    [SerializeField]
    private UILabel mainRewardTimerLabel;
    /// <summary>
    /// Maps a chest number to its row; UpdateNextChest and the pause handler look rows up here.
    /// </summary>
    private readonly Dictionary<int, ChestBonusItem> chestItems = new Dictionary<int, ChestBonusItem>();
    private Sprite _rewardSprite;
    private JsonData _bonusData;
    private int rewardLeftTime;

    public ChestBonusWindow()
    {
    }
    
    protected override void Initialization()
    {
        _bonusData = MBoxManager.instance.BonusData;
        int currentChest = MBoxManager.instance.CurrentChest;
        int timeLeft = MBoxManager.instance.TimeLeft;
        // Only the first material id of the final reward supplies the main reward's title and
        // click tip.
        InitializeMainReward(_bonusData["final"]["materials"]["m"][0].ToString());
        SetLocales();
        foreach (string key in _bonusData["devel"]["req"].Keys)
        {
            GameObject gameObject = NGUITools.AddChild(grid, itemPrefab);
            ChestBonusItem component = gameObject.GetComponent<ChestBonusItem>();
            // Keys are parsed to ints; two keys that parse to the same number make Add throw.
            chestItems.Add(int.Parse(key), component);
            objectsToClear.Add(gameObject);
            // Only the current chest gets a time. For example, with currentChest 3 and timeLeft 0,
            // key 2 is marked previousClaimed, key 3 gets 0 with close true, and key 4 gets null
            // with neither flag set.
            int? timeLeft1 = currentChest == int.Parse(key) ? (int?)timeLeft : null;
            bool close = timeLeft1.HasValue && timeLeft1.Value <= 0;
            bool previousClaimed = currentChest > int.Parse(key);
            component.Initialization(key, timeLeft1, close, previousClaimed);
        }
        grid.GetComponent<UIGrid>().Reposition();
    }
    
    private void InitializeMainReward(string sid)
    {
        mainRewardLabel.text = GameData.instance.jsonData["storage"][sid]["title"].ToString();
        mainRewardSprite.GetComponent<ClickTipOnCollider>().Initialization(gameObject, int.Parse(sid), true, true);
        // The art is a fixed sprite that does not depend on sid.
        _rewardSprite = Resources.Load<Sprite>("BigSprites/Other/Bengal_tiger");
        mainRewardSprite.sprite2D = _rewardSprite;
        if (MBoxManager.instance.IsLastBonus)
            StartLastReward();
    }
    
    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1403170965448"];
        confirmButton.text = Lang.localeDictionary["flash:1382952380298"];
        mainRewardTakeLabel.text = Lang.localeDictionary["flash:1382952379737"];
    }
    
    private void StartLastReward()
    {
        rewardLeftTime = MBoxManager.instance.TimeLeft;
        // With no time left, the timer is skipped and the take button shows at once.
        if (rewardLeftTime > 0)
        {
            NGUITools.SetActive(mainRewardTimerLabel.gameObject, true);
            mainRewardTimerLabel.text = TimeConverter.timeToString(rewardLeftTime);
            Timer.OnTick += Tick;
        }
        else
        {
            NGUITools.SetActive(mainRewardTimerLabel.gameObject, false);
            NGUITools.SetActive(takeMainRewardButton, true);
        }
    }
    
    public void UpdateNextChest(int currentChestId)
    {
        // An id with no row falls through to the main reward countdown.
        if (chestItems.ContainsKey(currentChestId))
            chestItems[currentChestId].UpdateItem(MBoxManager.instance.TimeLeft, false, false);
        else
            StartLastReward();
    }
    
    public void FinishEvent()
    {
        mainRewardSprite.alpha = 0.5f;
        NGUITools.SetActive(finishMark, true);
    }
    
    public void OnHelpButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        Hashtable hashtable = new Hashtable
        {
            {
                "title",
                Lang.localeDictionary[_bonusData["title"].ToString()]
            },
            {
                "message",
                Lang.localeDictionary[_bonusData["description"].ToString()]
            },
            {
                "incomeSprite",
                null
            }
        };
        WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, hashtable, SimpleWindowType.Default);
    }
    
    public void OnMainRewardTake()
    {
        SoundManager.Instance.PlaySingle("Click");
        // Disabled first so that repeat clicks cannot grant the materials twice.
        takeMainRewardButton.GetComponent<UIButton>().isEnabled = false;
        JsonData jsonData = _bonusData["final"]["materials"];
        Dictionary<int, int> bonusMat = new Dictionary<int, int>();
        // m and c are parallel arrays: m [10, 20] with c [5, 1] gives {10: 5, 20: 1}. c must be at
        // least as long as m, and a repeated id makes Add throw.
        for (int index = 0; index < jsonData["m"].Count; ++index)
            bonusMat.Add(int.Parse(jsonData["m"][index].ToString()), int.Parse(jsonData["c"][index].ToString()));
        Stock.instance.AddAll(bonusMat);
        // The bonus state advances only after the stock has been credited.
        MBoxManager.instance.SetBonusToNextChest();
        ParticleManager.instance.GenerateParticleForSprite(ParticleType.ChestOpen, mainRewardSprite, default(Vector3), "OverUILayer");
        UITreasure uiTreasure = UITreasure.CreateSpawner(mainRewardSprite.transform.position);
        uiTreasure.SetAnimation(null, TreasureDropSide.Left);
        uiTreasure.GenerateTreasure<UIBigDropItem>(bonusMat);
    }
    
    private void Tick()
    {
        // The count is decremented before the check, so the button appears on the tick that takes
        // it below zero: starting from 1, the label shows 0, and the next tick hides the timer.
        --rewardLeftTime;
        mainRewardTimerLabel.text = TimeConverter.timeToString(rewardLeftTime);
        if (rewardLeftTime >= 0)
            return;
        Timer.OnTick -= Tick;
        NGUITools.SetActive(mainRewardTimerLabel.gameObject, false);
        NGUITools.SetActive(takeMainRewardButton, true);
    }
    
    private void OnApplicationPause(bool pauseStatus)
    {
        // Only the pause transition subscribes. When the last bonus is not active, the current
        // chest's row handles the sync instead, and CurrentChest must be a key in chestItems or
        // the indexer throws.
        if (!pauseStatus)
            return;
        if (MBoxManager.instance.IsLastBonus)
            UnixTime.OnServerTimeSync += UpdateTimerOnSync;
        else
            UnixTime.OnServerTimeSync += chestItems[MBoxManager.instance.CurrentChest].UpdateTimerOnSync;
    }
    
    private void UpdateTimerOnSync()
    {
        UnixTime.OnServerTimeSync -= UpdateTimerOnSync;
        // Removes itself after one sync, then reloads the countdown from MBoxManager so that time
        // spent paused is counted.
        rewardLeftTime = MBoxManager.instance.TimeLeft;
    }
    
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        Initialization();
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }
    
    public override void CloseWindow(bool CascadeClose = false)
    {
        Timer.OnTick -= Tick;
        mainRewardSprite.sprite2D = null;
        Resources.UnloadAsset(_rewardSprite);
        if (transform.localScale.x < 1.0)
            transform.localScale = Vector3.one;
        // Emptied so the next Initialization can Add the same chest numbers again.
        chestItems.Clear();
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
