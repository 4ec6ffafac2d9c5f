using UnityEngine;

/// <summary>
/// Runs the first-run tutorial. LoadManager creates it, at phase 1, when the save says isTutorial. Phase n
/// shows the tutorial quest Quests[n - 1]: the quest list raises its tips (QuestTipsFactory), Martin says its
/// description, and the unit or button the phase points at gets its tutorial part. A click on that part
/// (TutorialUnitClick, or the tent's ConfirmButtonClicked) completes the quest through
/// QuestManager.TutorialQuestComplete and opens the next. The last quest, "7", ends the tutorial: when it
/// reaches the list QuestTipsFactory raises TutorialQuestsComplete, and the island goes on as the main world.
/// </summary>
public class TutorialController : MonoBehaviour
{
    public static TutorialController instance { get; private set; }

    // Open the backpack, take the tent out of the stock, put it up, clear the bush; then the first quest after.
    private static readonly string[] Quests = { "137", "128", "145", "138", "7" };
    private const int MartinSid = 2, TentSid = 313;

    public int tutoPhase;
    public readonly TutorialTent tutorialTent = new TutorialTent();

    private UnitDialogBox dialog;
    private TutorialButton tentPutButton;

    private void Awake()
    {
        instance = this;
        UnitPool.OnAllUnitsLoad += BeginTutorial;
        QuestTipsFactory.TutorialQuestsComplete += EndTutorial;
        Window.OnOpenWindow += OnOpenWindow;
    }

    // Martin says the phases' words; the first phase's quest came with the save.
    private void BeginTutorial()
    {
        dialog = FindObjectOfType<UnitDialogBox>();
        dialog.DialogSpawn = UnitsManager.instance.FindBySid(MartinSid).transform;
        BeginPhase();
    }

    // The speech bubble lives on the tutorial window's layer.
    private void BeginPhase()
    {
        string quest = Quests[tutoPhase - 1];
        if (dialog.IsInited)
        {
            dialog.KillDialogManually();
        }
        NGUITools.SetActive(WindowManager.instance.GetWindow<TutorialWindow>().gameObject, true);
        TalkDialogManager.Instance.ShowDialog(GameData.instance.jsonData["quests"][quest]["description"].ToString(), dialog);

        switch (tutoPhase)
        {
            case 1:
                MapUnit(quest).gameObject.AddComponent<TutorialBackPack>();
                break;
            case 3:
                tutorialTent.MarkConfirmButton();
                break;
            case 4:
                MapUnit(quest).gameObject.AddComponent<TutorialBush>();
                break;
        }
    }

    // The unit a tutorial quest points at, as its tips find it.
    private static Unit MapUnit(string quest)
    {
        string sid = GameData.instance.jsonData["quests"][quest]["missions"]["1"]["map"][0].ToString();
        return UnitsManager.instance.FindBySid(int.Parse(sid));
    }

    // The tent's put button in the stock is the button of phase 2.
    private void OnOpenWindow(Window window)
    {
        if (tutoPhase == 2 && window is StockWindow)
        {
            StartCoroutine(MarkPutButton());
        }
    }

    private System.Collections.IEnumerator MarkPutButton()
    {
        yield return null;
        foreach (StockItem item in FindObjectsOfType<StockItem>())
        {
            if (item.GetItemSid() == TentSid && tentPutButton == null)
            {
                tentPutButton = item.putButton.gameObject.AddComponent<TutorialButton>();
                EventDelegate.Add(item.putButton.onClick, tentPutButton.TutorialButtonClicked);
            }
        }
    }

    public void TutorialUnitClick()
    {
        if (tutoPhase >= Quests.Length)
        {
            return;
        }
        string completed = Quests[tutoPhase - 1], next = Quests[tutoPhase];

        // The opened backpack leaves the island (TutorialBackPack takes its object away), and the put
        // button is the stock's own again.
        if (tutoPhase == 1)
        {
            WorldManager.instance.DestroyUnit(MapUnit(completed).replace);
        }
        if (tentPutButton != null)
        {
            EventDelegate.Remove(tentPutButton.GetComponent<UIButton>().onClick, tentPutButton.TutorialButtonClicked);
            Destroy(tentPutButton);
            tentPutButton = null;
        }

        QuestManager quests = QuestManager.instance;
        quests.TutorialQuestComplete(int.Parse(completed), int.Parse(next));
        quests.openQuests.Remove(completed);
        quests.openQuests[next] = quests.questDataDictionary[next];
        tutoPhase++;
        TopPanelBridge.UIPanel.GetQuestsPresenter().UpdateQuestScroll();
        if (WorldManager.instance.IsTutorial)
        {
            BeginPhase();
        }
    }

    // The world leaves the tutorial for the main world, and the save (no longer isTutorial) is written.
    private void EndTutorial()
    {
        WorldManager.instance.worldState = WorldState.MAIN_WORLD;
        dialog.KillDialogManually();
        NGUITools.SetActive(WindowManager.instance.GetWindow<TutorialWindow>().gameObject, false);
        SaveManager.instance.SaveUserData(true);
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        QuestTipsFactory.TutorialQuestsComplete -= EndTutorial;
        Window.OnOpenWindow -= OnOpenWindow;
        if (instance == this)
        {
            instance = null;
        }
    }
}
