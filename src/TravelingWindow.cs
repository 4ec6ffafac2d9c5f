/*
 * Runs the travel map screen: a hero marker moving along the road between checkpoints, a countdown
 * to the next checkpoint, hunger, and animated coin, gem and experience counters. OpenWindow needs
 * a numeric "sid" param. With one it calls Initialization and wires TravelingManager events to
 * window openers; without one it closes straight away. All state is read from the TravelingData
 * that TravelingManager returns. The events drive the flow: a hungry, obstacle or checkpoint event
 * opens its window, and closing the congratulation window advances to the next checkpoint. It can
 * also finish the trip. CloseWindow removes every subscription made in OpenWindow, Initialization
 * and OpenTreasureWindow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TravelingWindow : Window
{
    /// <summary>
    /// Holds the running count-up coroutine for each currency sid, so a new change can stop the old
    /// animation first.
    /// </summary>
    private readonly Dictionary<int, IEnumerator> gams_cor = new Dictionary<int, IEnumerator>();

    public int HungerAmount
    {
        get
        {
            return travelingData.hungerPoints;
        }
        // Caps at hungerAmountMAX (100) but sets no lower bound. Each set also runs Refresh.
        set
        {
            travelingData.hungerPoints = value > hungerAmountMAX ? hungerAmountMAX : value;
            Refresh();
        }
    }

    [SerializeField] private Transform mainBackground;
    [SerializeField] private Transform martinAndJane;
    /// <summary>
    /// One entry per checkpoint, indexed by currentCheckpoint. Each holds the points the hero
    /// marker steps through on that road section.
    /// </summary>
    [SerializeField] private List<TravelingPositions> iconPositions;
    [SerializeField] private UILabel timerLabel;
    [SerializeField] private TweenScale timerTweenScale;
    [SerializeField] private UILabel closeMapLabel;

    [Header("INTERFACE"), SerializeField]
    private UILabel coinsLabel;
    [SerializeField] private UILabel gemsLabel;
    [SerializeField] private UILabel userLevel;
    [SerializeField] private UILabel expLabel;
    [SerializeField] private UILabel hungerLabel;
    [SerializeField] private UISprite expProgressBar;
    [SerializeField] private UISprite hungerProgressBar;
    [SerializeField] private GameObject hungerMJ;
    [SerializeField] private GameObject niceMJ;


    [SerializeField] private List<GameObject> _chekPoints;
    [SerializeField] private List<GameObject> _chekPointsAdditional;

    private const int hungerAmountMAX = 100;

    private TravelingData travelingData;

    /// <summary>
    /// Last values shown on the labels. Refresh diffs the stock against them to decide whether to
    /// animate.
    /// </summary>
    private int gemsOld, workersEnergyOld, coinsOld, expOld, expLimitOld, energyOld, energyLimitOld;

    private int _intSid;
    private string _sid;

    private void SetHungerMJ(bool isHunger)
    {
        hungerMJ.SetActive(isHunger);
        niceMJ.SetActive(!isHunger);
    }

    private void CheckEvent(TravelingManager.Event currentEvent)
    {
        if (currentEvent == TravelingManager.Event.None)
        {
            SetHungerMJ(false);
            return;
        }

        SetHungerMJ(true);
    }

    /// <summary>
    /// travelingData must be fetched before the timer, checkpoints and labels read it. InitRefresh
    /// seeds the old values, so the Refresh that HungerAmount triggers finds no currency delta and
    /// does not animate from zero. Setting HungerAmount to its own value applies the 100 cap. Road
    /// time is then clamped to the section length, which keeps the marker index in
    /// MartinAndJaneUpdate within its position list.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        closeMapLabel.text = Lang.localeDictionary["flash:1404381496750"];

        travelingData = TravelingManager.Instance.GetTravelData();

        TravelingManager.Instance.CheckFirstInit();
        TravelingManager.Instance.CheckEvent();

        UpdateTimer();

        Timer.OnTick += UpdateTimer;

        UpdateCheckPoints();
        InitRefresh();

        CheckEvent(travelingData.CurrentEvent);
        TravelingManager.Instance.OnChangeEvent += CheckEvent;

        HungerAmount = travelingData.hungerPoints;

        if ((float)travelingData.roadTime / TravelingManager.Instance.roadTimeToNextCheckpoint > 1)
        {
            travelingData.roadTime = TravelingManager.Instance.roadTimeToNextCheckpoint;
        }

        UpdateAdditionalCheckpoints();
    }

    /// <summary>
    /// The remaining time is the section length minus elapsed road time. At zero or below the label
    /// turns red and the scale tween pulses. Both toggles act only when the state changes, so each
    /// tick does not reset the color.
    /// </summary>
    private void UpdateTimer()
    {
        int time = TravelingManager.Instance.roadTimeToNextCheckpoint - travelingData.roadTime;

        timerLabel.text = TimeConverter.timeToString(time);

        if (time <= 0)
        {
            if (!timerTweenScale.enabled)
            {
                timerTweenScale.enabled = true;
                timerLabel.color = Colors.HexToColor("FF3E3EFF");
            }
        }
        else
        {
            if (timerTweenScale.enabled)
            {
                timerTweenScale.enabled = false;
                timerLabel.color = Color.white;
            }
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, contentParams);

        _sid = contentParams["sid"] as string;

        // A missing or non-numeric sid skips all setup and closes the window.
        if (_sid != null && int.TryParse(_sid, out _intSid))
        {
            Initialization();

            Stock.OnStockUpdate += Refresh;

            TravelingManager.Instance.OnHungry += OpenHungerWindow;
            TravelingManager.Instance.OnObstacle += OpenObstacleWindow;
            TravelingManager.Instance.OnGetCheckpoint += OpenTreasureWindow;
            TravelingManager.Instance.OnMartinAndJaneUpdate += MartinAndJaneUpdate;
            TravelingManager.Instance.OnStartNextCheckpoint += UpdateAdditionalCheckpoints;
            TravelingManager.Instance.UpdateMartinAndJane();
            
            return;
        }

        CloseWindow(false);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);

        Stock.OnStockUpdate -= Refresh;
        Timer.OnTick -= UpdateTimer;
        TravelingManager.Instance.OnHungry -= OpenHungerWindow;
        TravelingManager.Instance.OnObstacle -= OpenObstacleWindow;
        TravelingManager.Instance.OnGetCheckpoint -= OpenTreasureWindow;
        TravelingManager.Instance.OnChangeEvent -= CheckEvent;
        TravelingManager.Instance.OnMartinAndJaneUpdate -= MartinAndJaneUpdate;
        TravelingManager.Instance.OnStartNextCheckpoint -= UpdateAdditionalCheckpoints;
        Window.OnCloseWindow -= CongratulationWindowClose;
    }

    public void OpenHungerWindow()
    {
        Hashtable hashtable = new Hashtable();
        WindowManager.instance.AddWindowToQueue<TravelingSatietyWindow>(WindowPriority.OverOtherWindows, hashtable);
    }

    /// <summary>
    /// The section number passed on is one-based (checkpoint 0 becomes 1). The window fetched after
    /// queueing receives the static OnFindClick callback, which closes it and opens the exchange
    /// window whose case matches the clicked sid. Unknown sids only close it.
    /// </summary>
    public void OpenObstacleWindow(int currentCheckpoint, int obstacleNumber)
    {
        var contentParams = new Hashtable
        {
            { "RoadSection", currentCheckpoint + 1 },
            { "ObstacleNum", obstacleNumber }
        };

        WindowManager.instance.AddWindowToQueue<TravelingObstacleWindow>(WindowPriority.OverOtherWindows, contentParams);

        var window = WindowManager.instance.GetWindow<TravelingObstacleWindow>();

        TravelingObstacleWindow.OnFindClick = (sid) =>
        {
            window.CloseWindow(false);

            switch (sid)
            {
                case 3283:
                    Additional1ButtonClick();
                    break;

                case 3284:
                    Additional2ButtonClick();
                    break;

                case 3287:
                    Additional3ButtonClick();
                    break;

                case 3286:
                    Additional4ButtonClick();
                    break;

                case 3285:
                    Additional5ButtonClick();
                    break;

                default:
                    break;
            }
        };
    }

    public void OpenTreasureWindow(Dictionary<int, int> reward)
    {
        Hashtable hashtable = new Hashtable
        {
            { "Rewards", reward },
            { "CalledUnit", RaycastThrow.Instance.pickedUnit }
        };
        WindowManager.instance.AddWindowToQueue<CongratulationWindow>(WindowPriority.OverOtherWindows, hashtable);

        // Removing before adding keeps a single subscription when the treasure window is opened
        // more than once.
        Window.OnCloseWindow -= CongratulationWindowClose;
        Window.OnCloseWindow += CongratulationWindowClose;

        UpdateCheckPoints();
    }

    /// <summary>
    /// Fires for every closed window, so anything but a CongratulationWindow is ignored. The
    /// handler unsubscribes itself, moves to the next checkpoint, and on the last one marks the
    /// reward as taken. It then closes this window after 0.5 s.
    /// </summary>
    public void CongratulationWindowClose(Window wnd, bool CascadeClose)
    {
        if (!(wnd is CongratulationWindow))
        {
            return;
        }
        Window.OnCloseWindow -= CongratulationWindowClose;

        TravelingManager.Instance.StartNextCheckpoint();

        if (TravelingManager.Instance.IsTravelingFinished())
        {
            TravelingManager.Instance.SetLastRewardIsGotten();

            StartCoroutine(CloseWindowWithDelay());
        }

        UpdateCheckPoints();
    }

    private IEnumerator CloseWindowWithDelay()
    {
        yield return new WaitForSeconds(0.5f);

        CloseWindow();
    }

    /// <summary>
    /// Only the current checkpoint can be pressed, and only while its event is Treasure and the
    /// last reward is not yet taken. All others are disabled, with their colliders off.
    /// </summary>
    private void UpdateCheckPoints()
    {
        for (int i = 0; i < _chekPoints.Count; i++)
        {
            var checkPointButton = _chekPoints[i].GetComponent<UIButton>();
            var checkPointCollider = _chekPoints[i].GetComponent<Collider>();

            if (i == travelingData.currentCheckpoint && travelingData.CurrentEvent == TravelingManager.Event.Treasure && !travelingData.IsLastRewardGotten)
            {
                checkPointButton.SetState(UIButtonColor.State.Normal, true);
                checkPointCollider.enabled = true;
            }
            else
            {
                checkPointButton.SetState(UIButtonColor.State.Disabled, true);
                checkPointCollider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Every additional point up to and including the current checkpoint is enabled. With
    /// currentCheckpoint 2, indices 0, 1 and 2 are active and the rest are disabled.
    /// </summary>
    private void UpdateAdditionalCheckpoints()
    {
        for (int i = 0; i < _chekPointsAdditional.Count; i++)
        {
            var checkPointButton = _chekPointsAdditional[i].GetComponent<UIButton>();
            var checkPointCollider = _chekPointsAdditional[i].GetComponent<Collider>();

            if (i <= travelingData.currentCheckpoint)
            {
                checkPointButton.SetState(UIButtonColor.State.Normal, true);
                checkPointCollider.enabled = true;
            }
            else
            {
                checkPointButton.SetState(UIButtonColor.State.Disabled, true);
                checkPointCollider.enabled = false;
            }
        }
    }

    /// <summary>
    /// The marker index is the fraction of the section already travelled, scaled to the last index.
    /// With roadTime 30 of 60 and 11 points, it is 0.5 × 10 = 5. The cast truncates, so the marker
    /// reaches the last point only when roadTime equals the section length.
    /// </summary>
    public void MartinAndJaneUpdate(int roadTime, int hungerPoints)
    {
        HungerAmount = hungerPoints;

        List<Vector2> positions = iconPositions[travelingData.currentCheckpoint].positions;
        int position = (int)(((float)roadTime / TravelingManager.Instance.roadTimeToNextCheckpoint) * (positions.Count - 1));

        martinAndJane.localPosition = positions[position];
    }

    public void OpenHelpWindowClick()
    {
        Hashtable hashtable = new Hashtable();
        WindowManager.instance.AddWindowToQueue<TravelingHelpWindow>(WindowPriority.OverOtherWindows, hashtable);
    }

    public void CheckpointButtonClick()
    {
        OpenTreasureWindow(TravelingManager.Instance.GetLastReward());
    }

    /// <summary>
    /// The five Additional handlers differ only in MapUnit and SpriteName. For units 2 and 3 the
    /// sprite numbers are swapped (ZoneIco3 and ZoneIco2).
    /// </summary>
    public void Additional1ButtonClick()
    {
        var contentParams = new Hashtable
        {
            { "MapUnit", 1 },
            { "SpriteName", "ZoneIco1" }
        };

        WindowManager.instance.AddWindowToQueue<TravelingExchangeWindow>(WindowPriority.OverOtherWindows, contentParams);
    }

    public void Additional2ButtonClick()
    {
        var contentParams = new Hashtable
        {
            { "MapUnit", 2 },
            { "SpriteName", "ZoneIco3" }
        };

        WindowManager.instance.AddWindowToQueue<TravelingExchangeWindow>(WindowPriority.OverOtherWindows, contentParams);
    }

    public void Additional3ButtonClick()
    {
        var contentParams = new Hashtable
        {
            { "MapUnit", 3 },
            { "SpriteName", "ZoneIco2" }
        };

        WindowManager.instance.AddWindowToQueue<TravelingExchangeWindow>(WindowPriority.OverOtherWindows, contentParams);
    }

    public void Additional4ButtonClick()
    {
        var contentParams = new Hashtable
        {
            { "MapUnit", 4 },
            { "SpriteName", "ZoneIco4" }
        };

        WindowManager.instance.AddWindowToQueue<TravelingExchangeWindow>(WindowPriority.OverOtherWindows, contentParams);
    }

    public void Additional5ButtonClick()
    {
        var contentParams = new Hashtable
        {
            { "MapUnit", 5 },
            { "SpriteName", "ZoneIco5" }
        };

        WindowManager.instance.AddWindowToQueue<TravelingExchangeWindow>(WindowPriority.OverOtherWindows, contentParams);
    }

    public void OnBankCoinsClick()
    {
        WindowManager.instance.helper.OpenPurchaseWindow(Sid.Coin, WindowPriority.OverOtherWindows, null);
    }

    public void OnBankGemsClick()
    {
        WindowManager.instance.helper.OpenPurchaseWindow(Sid.Gem, WindowPriority.OverOtherWindows, null);
    }

    /// <summary>
    /// A Treasure event shows the pending reward unless it was already taken. A Barrier event
    /// reopens the obstacle window for the next barrier. Any other event, None included, opens the
    /// hunger window.
    /// </summary>
    public void HeroClick()
    {
        if (travelingData.CurrentEvent == TravelingManager.Event.Treasure)
        {
            if (travelingData.IsLastRewardGotten)
            {
                return;
            }

            CheckpointButtonClick();

            return;
        }

        if (travelingData.CurrentEvent == TravelingManager.Event.Barrier)
        {
            OpenObstacleWindow(travelingData.currentCheckpoint, travelingData.nextBarrierNumber);
            return;
        }

        OpenHungerWindow();
    }

    private void HeroWarning()
    {
    }

    /// <summary>
    /// Spreads the change over about time/0.05 steps of 0.05 s. Integer division sets the step
    /// size, so delta 100 over 2 s gives 40 steps of 2. With |delta| below the step count, inc
    /// becomes 0, the loop is skipped and the label jumps straight to the end. The final action
    /// always writes fin_value, covering the remainder. The dictionary entry is removed only when
    /// the coroutine runs to its end.
    /// </summary>
    private IEnumerator RefreshIter(int id, int fin_value, int start_value, int delta, float time, System.Action<int> action)
    {
        yield return null;
        int value = start_value;
        int inc = delta;

        int temp = (int)(time / 0.05f);
        if (temp > 0)
            inc /= temp;

        float t = 0.0f;

        if (Mathf.Abs(inc) > 0)
            while (t < time)
            {
                value += inc;
                action((int)Mathf.Floor(value));
                yield return new WaitForSeconds(0.05f);
                t += 0.05f;
            }

        action(fin_value);

        if (gams_cor.ContainsKey(id))
        {
            gams_cor.Remove(id);
        }
    }

    /// <summary>
    /// Stops and replaces any animation already running for the same sid, so two count-ups never
    /// write the same label at once.
    /// </summary>
    private void AddGamCoroutine(int id, IEnumerator cor)
    {
        if (gams_cor.ContainsKey(id))
        {
            IEnumerator previous = gams_cor[id];
            StopCoroutine(previous);

            gams_cor.Remove(id);
            gams_cor.Add(id, cor);

        }
        else
        {
            gams_cor.Add(id, cor);
        }
    }

    /// <summary>
    /// Each currency animates from its old value to the current stock over 2 s and then records the
    /// new value. The experience bar fills between the previous and next level thresholds. With
    /// prevNeedExp 100, needExp 200 and 150 exp, it is half full. A threshold change redraws the
    /// exp label and bar at once, without animation.
    /// </summary>
    public void Refresh()
    {
        int coins = Stock.instance.GetMaterialCount(Sid.Coin);
        int delta_coins = coins - coinsOld;
        if (delta_coins != 0)
        {
            System.Collections.IEnumerator cor = RefreshIter(Sid.Coin, coins, coinsOld, delta_coins, 2f, (int value) =>
            {
                coinsLabel.text = value.ToString();
            });

            AddGamCoroutine(Sid.Coin, cor);
            StartCoroutine(cor);
        }
        coinsOld = coins;

        int exp = Stock.instance.GetMaterialCount(Sid.Exp);
        int delta_exp = exp - expOld;
        if (delta_exp != 0)
        {
            System.Collections.IEnumerator cor = RefreshIter(Sid.Exp, exp, expOld, delta_exp, 2f, (int value) =>
            {
                expLabel.text = value + "/" + User.instance.needExp;
                expProgressBar.fillAmount = (value - User.instance.prevNeedExp) / (float)(User.instance.needExp - User.instance.prevNeedExp);
            });

            AddGamCoroutine(Sid.Exp, cor);
            StartCoroutine(cor);
        }
        expOld = exp;

        int exp_limit = User.instance.needExp;
        int delta_expLimit = exp_limit - expLimitOld;
        if (delta_expLimit != 0)
        {
            expLabel.text = expOld + "/" + User.instance.needExp;
            expProgressBar.fillAmount = (expOld - User.instance.prevNeedExp) / (float)(User.instance.needExp - User.instance.prevNeedExp);
        }
        expLimitOld = exp_limit;

        int gems = Stock.instance.GetMaterialCount(Sid.Gem);
        int delta_gems = gems - gemsOld;
        if (delta_gems != 0)
        {
            System.Collections.IEnumerator cor = RefreshIter(Sid.Gem, gems, gemsOld, delta_gems, 2f, (int value) =>
            {
                gemsLabel.text = value.ToString();
            });

            AddGamCoroutine(Sid.Gem, cor);
            StartCoroutine(cor);
        }
        gemsOld = gems;

        hungerProgressBar.fillAmount = travelingData.hungerPoints / 100f;
        hungerLabel.text = travelingData.hungerPoints + "/" + hungerAmountMAX;

        userLevel.text = User.instance.userLevel.ToString();
    }

    /// <summary>
    /// Writes every label and bar directly and stores the old values, so later Refresh calls only
    /// animate real changes.
    /// </summary>
    public void InitRefresh()
    {
        coinsOld = Stock.instance.GetMaterialCount(Sid.Coin);
        coinsLabel.text = Stock.instance.GetMaterialCount(Sid.Coin).ToString();

        expOld = Stock.instance.GetMaterialCount(Sid.Exp);
        expLabel.text = Stock.instance.GetMaterialCount(Sid.Exp) + "/" + User.instance.needExp;

        gemsOld = Stock.instance.GetMaterialCount(Sid.Gem);
        gemsLabel.text = Stock.instance.GetMaterialCount(Sid.Gem).ToString();

        userLevel.text = User.instance.userLevel.ToString();
        expProgressBar.fillAmount = (Stock.instance.GetMaterialCount(Sid.Exp) - User.instance.prevNeedExp) / (float)(User.instance.needExp - User.instance.prevNeedExp);
        hungerProgressBar.fillAmount = travelingData.hungerPoints / 100f;
        hungerLabel.text = travelingData.hungerPoints + "/" + hungerAmountMAX;
    }

    [System.Serializable]
    public class TravelingPositions
    {
        /// <summary>
        /// Filled in the inspector. Only positions is read by this class.
        /// </summary>
        public string checkpoint;
        public List<Vector2> positions;
    }
}
