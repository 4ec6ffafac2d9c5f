/*
 * Shows the daily quest stages. Initialization loads the totem art and texts. When Stage is 4 it
 * shows the all-done layout. Otherwise it spawns mission rows, reward icons for the stage bonus,
 * and a countdown to tomorrow driven by Timer.OnTick. OpenWindow runs Initialization and pops the
 * window in. CloseWindow unloads the art, destroys the spawned rows and unsubscribes from the
 * timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestWindow : Window
{
    [SerializeField]
    private GameObject inProgress;
    [SerializeField]
    private GameObject allStagesDone;
    [SerializeField]
    private GameObject missionItem;
    [SerializeField]
    private GameObject rewardItem;
    [SerializeField]
    private GameObject[] stageArrows;
    [SerializeField]
    private GameObject missionGrid;
    [SerializeField]
    private GameObject rewardGrid;

    [SerializeField]
    private UILabel time;
    [SerializeField]
    private UILabel allStagesDoneLabel;
    [SerializeField]
    private UILabel okButton;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UILabel[] stageLabel;
    [SerializeField]
    private UILabel getRewardLabel;
    [SerializeField]
    private UILabel shopButtonLabel;
    [SerializeField]
    private UILabel shopDescriptionLabel;
    [SerializeField]
    private UISprite back;
    [SerializeField]
    private UISprite paperBack;
    [SerializeField]
    private UI2DSprite characterSprite;
    private Sprite loadedSprite;
    private int leftTime;
    private List<GameObject> dataToClear;

    protected override void Initialization()
    {
        this.LoadSprite();
        this.SetLocales();

        // Stage 4 returns before dataToClear is created and before Tick is subscribed, so
        // CloseWindow has to allow a null list.
        if(DailyQuestManager.instance.Stage == 4)
        {
            this.ShowEmpty();
            return;
        }

        this.ShowFull();

        this.dataToClear = new List<GameObject>();

        foreach(var item in this.stageArrows)
        {
            item.SetActive(false);
        }

        // Shows only the arrow for the current stage, with stage N at index N - 1.
        this.stageArrows[DailyQuestManager.instance.Stage - 1].SetActive(true);

        for (int i = 0; i < DailyQuestManager.instance.MissionCount; i++)
        {
            GameObject go = NGUITools.AddChild(this.missionGrid, this.missionItem);
            DailyMissionItem dmi = go.GetComponent<DailyMissionItem>();

            // Each mission row receives its index, from 0 to MissionCount - 1.
            dmi.Init(i);
            dataToClear.Add(go);
        }

        foreach(var key in DailyQuestManager.instance.StageBonus.Keys)
        {
            GameObject go = NGUITools.AddChild(this.rewardGrid, this.rewardItem);
            // Each bonus key serves as a sprite sid and is parsed as an int for the tooltip. Its
            // value is the count shown on the label.
            go.GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(key);
            go.GetComponentInChildren<UILabel>().text = DailyQuestManager.instance.StageBonus[key].ToString();
            go.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, int.Parse(key));
            this.dataToClear.Add(go);
        }

        // Holds the seconds left until tomorrow, counted down by one on every Timer tick.
        this.leftTime = UnixTime.instance.GetTommorowTime() - UnixTime.instance.GetNowTime();
        Timer.OnTick += this.Tick;

        StartCoroutine(this.Reposition());
    }

    private void SetLocales()
    {
        this.titleLabel.text = Lang.localeDictionary["flash:1392987414713"];
        this.descriptionLabel.text = Lang.localeDictionary["daylics:1:description"];

        for (int i = 0; i < this.stageLabel.Length; i++)
        {
            // Stage label keys are numbered from 1, so stageLabel[0] gets daylics:1:title.
            this.stageLabel[i].text = Lang.localeDictionary["daylics:" + (i + 1) + ":title"];
        }

        this.getRewardLabel.text = Lang.localeDictionary["flash:1392118243755"];
        this.shopButtonLabel.text = Lang.localeDictionary["flash:1442309571643"];
        this.shopDescriptionLabel.text = Lang.localeDictionary["flash:1484899116450"];
        this.okButton.text = Lang.localeDictionary["flash:1382952380298"];
    }

    private void LoadSprite()
    {
        this.loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/totem");
        this.characterSprite.sprite2D = this.loadedSprite;
        var totemEffect = ParticleManager.instance.TotemParticles(characterSprite);
        StartCoroutine(totemEffect);
    }

    private IEnumerator Reposition()
    {
        // Waits for the end of the frame, so the grids lay out the rows added during this frame.
        yield return new WaitForEndOfFrame();
        this.missionGrid.GetComponent<UIGrid>().Reposition();
        this.rewardGrid.GetComponent<UIGrid>().Reposition();
    }

    private void ClearItems()
    {
        foreach (var item in this.dataToClear)
        {
            Destroy(item);
        }

        this.dataToClear.Clear();
    }

    private void Tick()
    {
        this.leftTime--;
        this.time.text = TimeConverter.timeToString(this.leftTime);
    }

    public override void RefreshTime()
    {
        // Recomputes from the clock, replacing whatever value the per-tick countdown has reached.
        this.leftTime = UnixTime.instance.GetTommorowTime() - UnixTime.instance.GetNowTime();
    }

    public void OpenPremiumWidnow()
    {
        SoundManager.Instance.PlaySingle("Click");
        WindowManager.instance.AddWindowToQueue<ValuablesShopWindow>(WindowPriority.OverOtherWindows);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        this.Initialization();

        iTween.ScaleFrom(this.gameObject, iTween.Hash(
           "scale", Vector3.zero,
           "time", 0.5f
           ));
    }

    private void ShowFull()
    {
        // Back and paper heights are 656 and 235 here, against 480 and 145 when all stages are
        // done.
        this.back.SetDimensions(558, 656);
        this.paperBack.SetDimensions(475, 235);
        NGUITools.SetActive(this.allStagesDone.gameObject, false);
        NGUITools.SetActive(this.inProgress.gameObject, true);
    }

    private void ShowEmpty()
    {
        this.back.SetDimensions(558, 480);
        this.paperBack.SetDimensions(475, 145);
        NGUITools.SetActive(this.allStagesDone.gameObject, true);
        NGUITools.SetActive(this.inProgress.gameObject, false);
        this.allStagesDoneLabel.text = Lang.localeDictionary["flash:1484898943129"];
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // After the base close, the sprite is detached before unloading. StopAllCoroutines ends
        // the particle and Reposition coroutines, and the scale is restored in case the pop-in
        // tween was cut short.
        this.characterSprite.sprite2D = null;
        Resources.UnloadAsset(this.loadedSprite);

        this.StopAllCoroutines();

        if (transform.localScale.x < 1f)
        {
            transform.localScale = Vector3.one;
        }

        if (this.dataToClear != null && this.dataToClear.Count != 0)
        {
            this.ClearItems();
        }

        this.ClearObjects();
        // Removing Tick is harmless when it was never added, as on the Stage 4 path.
        Timer.OnTick -= this.Tick;
    }

    public void ResetLevels()
    {
    }
}
