/*
 * Runs a walking character that ignores clicks and has no work or collect cycle. It tries to start
 * a walk every 10 to 15 s, and the unit with sid "2" also loads and creates the daily quest sender
 * when the quest manager needs one.
 */
using System.Collections;
using LitJson;
using UnityEngine;

public class Hero : Unit
{
    private Walk _walk;
    protected Walk walk
    {
        // Fetches the Walk component on first use and caches it.
        get { return _walk ?? (_walk = GetComponent<Walk>()); }
        private set { _walk = value; }
    }
    
    [SerializeField] public Animator animator;
    protected JsonData unitInfo;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public override void Start()
    {
        base.Start();

        walk.walkCenter = replace.positionInGrid;
        StartCoroutine(StartWalk());
        if (sid != 2.ToString())
        {
            return;
        }

        if (DailyQuestManager.instance.NeedInstantiateSender())
        {
            PrefabsManager.instance.TryLoadUnit("DailySender", CreateSender);
        }
    }

    void CreateSender()
    {
        DailyQuestManager.instance.CreateSender(gameObject);
    }
    
    public override void Clicked()
    {
    }
    public IEnumerator StartWalk()
    {
        float rndTime = Random.Range(10f, 15f);
        yield return new WaitForSeconds(rndTime);

        // Skips the walk when walking is stopped, a walk is already under way, or the unit was
        // placed from the shop; in every case it schedules the next check.
        if (!walk.walkStoped && !walk.IsWalked && !replace.fromShop)
        {
            walk.StartWalk();
        }

        StartCoroutine(StartWalk());
    }
    public override void StartWork(int upgrade, int crafted, string fId) { }

    public override void AfterPurchase()
    {
        int heroSid = int.Parse(sid);
        // Registers the bought hero as free, keyed by its numeric sid.
        WorkersController.Instance.freeHero.Add(heroSid, this);
    }

    public override void Collect(bool isConstruct) { }
}
