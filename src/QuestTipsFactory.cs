/*
 * Turns quest events from the quest presenter into on-screen guidance. Until all units are loaded,
 * it only remembers the most recent quest-add event. When loading finishes, it subscribes the
 * tutorial dispatcher instead and replays that saved event if the player is on territory "1". Each
 * tutorial quest gets a set of tip controllers on its target unit; these are started together and
 * stored under the quest ID so UnHandle can remove them. The first other quest seen after the
 * world leaves the tutorial state switches the presenter over to the arrow handlers, which mark
 * new and progressing quests in the list.
 */
using SearchUnit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestTipsFactory
{
    private readonly TipsController tipController;
    /// <summary>
    /// Maps a quest ID to the controllers built for it. The createHandle methods fill it with Add,
    /// so setting up the same ID twice without UnHandle in between throws an ArgumentException.
    /// </summary>
    private readonly Dictionary<string, List<TipController>> tips = new Dictionary<string, List<TipController>>();
    /// <summary>
    /// Together with qea, holds the last quest-add event received before units finished loading.
    /// Each event overwrites the previous one, so only the latest quest is replayed.
    /// </summary>
    private object sender;
    private QuestEventArgs qea;
    /// <summary>
    /// Static, so subscribers hear it from every instance; it is raised each time quest "7" reaches
    /// the dispatcher.
    /// </summary>
    public static event Action TutorialQuestsComplete;

    /// <summary>
    /// Starts with SaveQuestData rather than HandleTutorial because the units the tips point at may
    /// not exist yet.
    /// </summary>
    public QuestTipsFactory(TipsController tipController)
    {
        this.tipController = tipController;

        var questPresenter = TopPanelBridge.UIPanel.GetQuestsPresenter();
        questPresenter.QuestItemAddEvent += SaveQuestData;

        UnitPool.OnAllUnitsLoad += OnUnitsLoadEvent;
    }

    /// <summary>
    /// Runs once, since it unsubscribes itself from OnAllUnitsLoad. It swaps the handlers before
    /// replaying, so later quest adds go straight to HandleTutorial. If no quest arrived during
    /// loading, qea is still null and nothing is replayed.
    /// </summary>
    private void OnUnitsLoadEvent()
    {
        var questPresenter = TopPanelBridge.UIPanel.GetQuestsPresenter();
        questPresenter.QuestItemAddEvent -= SaveQuestData;
        questPresenter.QuestItemAddEvent += HandleTutorial;
        UnitPool.OnAllUnitsLoad -= OnUnitsLoadEvent;

        if(qea != null && WorldManager.instance.IsCurrentTerritory("1"))
        {
            HandleTutorial(sender,qea);
        }
    }

    private void SaveQuestData(object sender, QuestEventArgs e)
    {
        this.sender = sender;
        qea = e;
    }

    /// <summary>
    /// Both arrow entry points return without doing anything until the tip controller reports its
    /// first group loaded; such events are dropped, not queued.
    /// </summary>
    public void NewArrow(object sender, QuestEventArgs e)
    {
        if (!tipController.firstGroupLoaded)
            return;
        createQuestItemArrowNew(e);
    }

    public void ProgArrow(object sender, QuestEventArgs e)
    {
        if (!tipController.firstGroupLoaded)
            return;
        createQuestItemArrowProg(e);
    }

    /// <summary>
    /// Quest "7" also raises TutorialQuestsComplete, even when handle7 builds nothing because the
    /// quest is no longer open. Quests "1154", "1206" and "1196" are ignored in every state.
    /// </summary>
    public void HandleTutorial(object sender, QuestEventArgs e)
    {
        switch (e.QuestID)
        {
            case "7":
                handle7(e);
                FinishTutorialQuests();
                return;
            case "128":
                handle128(e);
                return;
            case "137":
                handle137(e);
                return;
            case "138":
                handle138(e);
                return;
            case "145":
                handle145(e);
                return;
            case "1154":
            case "1206":
            case "1196":
                return;
            default:
                // While still in the tutorial, unknown quests are ignored and the dispatcher stays
                // subscribed, so the switch below waits for the first such quest after the
                // tutorial ends.
                if(WorldManager.instance.worldState == WorldState.TUTORIAL)
                {
                    return;
                }

                // Removing HandleTutorial before adding NewArrow means each later quest add is
                // handled once, by NewArrow only. The current event is passed on by hand because
                // it arrived through the handler just removed.
                var QuestPresenter = TopPanelBridge.UIPanel.GetQuestsPresenter();
                QuestPresenter.QuestItemAddEvent -= HandleTutorial;
                QuestPresenter.MissionCompleteEvent += ProgArrow;
                QuestPresenter.QuestItemAddEvent += NewArrow;
                NewArrow(sender, e);
                return;
        }
    }

    private void FinishTutorialQuests()
    {
        // The null check skips the call when nobody has subscribed, which would otherwise throw.
        if(TutorialQuestsComplete != null)
        {
            TutorialQuestsComplete();
        }
    }

    /// <summary>
    /// An unknown quest ID is a no-op. Because TipController values come from AddComponent, they
    /// are Unity objects whose null comparison also treats destroyed ones as null, so only live
    /// controllers are told to UnHandle. The entry is removed either way, which lets the same quest
    /// be set up again.
    /// </summary>
    public void UnHandle(QuestEventArgs e)
    {
        if (!tips.ContainsKey(e.QuestID))
            return;

        foreach (TipController fc in tips[e.QuestID].Where(t => t != null).Where(t => t.gameObject != null))
        {
            fc.UnHandle();
        }
        tips.Remove(e.QuestID);
    }

    /// <summary>
    /// Reads the first map entry of mission "1" for the quest from the game JSON and parses it as a
    /// unit ID; int.Parse throws if that entry is not an integer. The single ID is then passed to
    /// the search module.
    /// </summary>
    static Unit findUnit(string quest_id)
    {
        string unitSId = GameData.instance.jsonData["quests"][quest_id]["missions"]["1"]["map"][0].ToString();
        List<int> specUnitsId = new List<int>() { int.Parse(unitSId) };
        var result = SearchUnitModule.Instance.FindUnitFromHelp(specUnitsId, false, string.Empty, string.Empty, null);
        Unit unit = result.unit;
        return unit;
    }

    /// <summary>
    /// Queued at low priority, so the quest window waits behind any higher-priority windows already
    /// in the queue.
    /// </summary>
    private void openQuestWindow(string quest_id)
    {
        Hashtable property = new Hashtable() { { "questId", quest_id } };
        WindowManager.instance.AddWindowToQueue<QuestWindow>(WindowPriority.Low, property);
    }

    /// <summary>
    /// Reacts only when a QuestWindow closes. It then clears the whole window queue and
    /// unsubscribes itself, so it acts once per subscription.
    /// </summary>
    private void closeQuestWindow(Window wnd, bool CascadeClose)
    {
        if (wnd.GetType() == typeof(QuestWindow))
        {
            WindowManager.instance.ClearQueue();
            Window.OnCloseWindow -= closeQuestWindow;
        }
    }

    /// <summary>
    /// Sizes the arrow to the list item's widget and points it right, with the new-quest locale
    /// text.
    /// </summary>
    private void createQuestItemArrowNew(QuestEventArgs e)
    {
        var widget = e.Item.GetComponent<UIWidget>();
        string text = Lang.localeDictionary["flash:1382952379743"];
        Tip arrow = Tip.PutTipUI(e.Item, tipController.ArrowQuestPrefab, new object[]{"parSize",new Vector2(widget.width, widget.height),"dir",ArrowUITip.Direction.Right,"text",text});

        var qac = arrow.gameObject.AddComponent<QuestArrowController>();
        qac.Initialize();
    }

    private void createQuestItemArrowProg(QuestEventArgs e)
    {
        // Returns early if the item already carries an ArrowUITip anywhere below it, for example
        // one placed by createQuestItemArrowNew, so a progress event does not add a second arrow.
        if (e.Item.GetComponentInChildren<ArrowUITip>() != null)
            return;

        var widget = e.Item.GetComponent<UIWidget>();
        string text = Lang.localeDictionary["flash:1382952379797"];
        Tip arrow = Tip.PutTipUI(e.Item, tipController.ArrowQuestPrefab, new object[]{"parSize",new Vector2(widget.width, widget.height),"dir",ArrowUITip.Direction.Right,"text",text});

        var qac = arrow.gameObject.AddComponent<QuestArrowController>();
        qac.Initialize();
    }

    /// <summary>
    /// Tips are built only while the quest is still open, so an event for a finished quest does
    /// nothing. The other handleN methods follow the same pattern.
    /// </summary>
    private void handle137(QuestEventArgs eventArgs)
    {
        if (QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
        {
            Unit unit = findUnit(eventArgs.QuestID);
            createHandle137(eventArgs, unit);
        }
    }

    /// <summary>
    /// Every controller is initialised first and only then started with Handle. The finished list
    /// is stored for UnHandle. Here the UI arrow points right inside ConstructWindow.
    /// </summary>
    private void createHandle137(QuestEventArgs eventArgs, Unit unit)
    {
        openQuestWindow(eventArgs.QuestID);

        ArrowController ac = unit.gameObject.AddComponent<ArrowController>();
        ac.Initialize(unit, tipController.ArrowUnitPrefab);

        CameraTipController cc = unit.gameObject.AddComponent<CameraTipController>();
        cc.Initialize(unit);

        string text = QuestTextDecoder.GetTipText(eventArgs.QuestID);    
        QuestTipWindow qtw_win = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, new object[]{"text",text,"pos",Vector3.zero}).GetComponent<QuestTipWindow>();
        QuestTipsController r = qtw_win.gameObject.AddComponent<QuestTipsController>();

        UIArrowController uiArrowController = unit.gameObject.AddComponent<UIArrowController>();
        uiArrowController.Initialize(typeof(ConstructWindow), tipController.ArrowUIPrefab, ArrowUITip.Direction.Right, false, -1);

        r.Handle(unit, eventArgs.QuestID);
        ac.Handle(null, string.Empty);
        cc.Handle(null, string.Empty);
        uiArrowController.Handle(null, string.Empty);

        var controllers = new List<TipController>() { r, ac, cc, uiArrowController };
        tips.Add(eventArgs.QuestID, controllers);
    }

    private void handle138(QuestEventArgs eventArgs)
    {
        if (QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
        {
            Unit unit = findUnit(eventArgs.QuestID);
            createHandle138(eventArgs, unit);
        }
    }

    /// <summary>
    /// Same setup as quest "137", except a finger slide inside ProductionWindow replaces the UI
    /// arrow. The slide runs from (15, 96) to (-193, -268).
    /// </summary>
    private void createHandle138(QuestEventArgs eventArgs, Unit unit)
    {
        openQuestWindow(eventArgs.QuestID);

        ArrowController ac = unit.gameObject.AddComponent<ArrowController>();
        ac.Initialize(unit, tipController.ArrowUnitPrefab);

        CameraTipController cc = unit.gameObject.AddComponent<CameraTipController>();
        cc.Initialize(unit);

        string text = QuestTextDecoder.GetTipText(eventArgs.QuestID);
        QuestTipWindow qtw_win = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, new object[]{"text",text,"pos",Vector3.zero}).GetComponent<QuestTipWindow>();
        QuestTipsController r = qtw_win.gameObject.AddComponent<QuestTipsController>();

        FingerSlideWindowController fsk = unit.gameObject.AddComponent<FingerSlideWindowController>();
        Vector3 finger_start = new Vector3(15, 96);
        Vector3 finger_end = new Vector3(-193, -268f);
        fsk.Initialize(typeof(ProductionWindow), unit, tipController.FingerUIPrefab, finger_start, finger_end, 0);

        r.Handle(unit, eventArgs.QuestID);
        ac.Handle(null, string.Empty);
        cc.Handle(null, string.Empty);
        fsk.Handle(null, string.Empty);

        var controllers = new List<TipController>() { r, ac, cc, fsk };
        tips.Add(eventArgs.QuestID, controllers);
    }

    private void handle128(QuestEventArgs eventArgs)
    {
        if (QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
        {
            Unit unit = findUnit(eventArgs.QuestID);
            createHandle128(eventArgs, unit);
        }
    }

    /// <summary>
    /// Unlike "137" and "138", no quest window is opened. The UI arrow points up inside
    /// ProductionWindow and is given true as its fourth argument instead of false.
    /// </summary>
    private void createHandle128(QuestEventArgs eventArgs, Unit unit)
    {
        ArrowController ac = unit.gameObject.AddComponent<ArrowController>();
        ac.Initialize(unit, tipController.ArrowUnitPrefab);

        CameraTipController cc = unit.gameObject.AddComponent<CameraTipController>();
        cc.Initialize(unit);

        string text = QuestTextDecoder.GetTipText(eventArgs.QuestID);
        QuestTipWindow qtw_win = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, new object[]{"text",text,"pos",Vector3.zero}).GetComponent<QuestTipWindow>();
        QuestTipsController r = qtw_win.gameObject.AddComponent<QuestTipsController>();

        UIArrowController uiArrowController = unit.gameObject.AddComponent<UIArrowController>();
        uiArrowController.Initialize(typeof(ProductionWindow), tipController.ArrowUIPrefab, ArrowUITip.Direction.Top, true, -1);

        r.Handle(unit, eventArgs.QuestID);
        ac.Handle(null, string.Empty);
        cc.Handle(null, string.Empty);
        uiArrowController.Handle(null, string.Empty);

        var controllers = new List<TipController>() { r, ac, cc, uiArrowController };
        tips.Add(eventArgs.QuestID, controllers);
    }

    private void handle145(QuestEventArgs eventArgs)
    {
        if (QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
        {
            Unit unit = findUnit(eventArgs.QuestID);
            createHandle145(eventArgs, unit);
        }
    }

    /// <summary>
    /// Adds a finger-click tip on the unit and, unlike the other controllers, starts it straight
    /// away. It also adds a three-point slide inside ProductFieldWindow through (-113, 93), (169,
    /// -261) and (443, -415). The click controller is stored last so UnHandle removes it too.
    /// </summary>
    private void createHandle145(QuestEventArgs eventArgs, Unit unit)
    {
        ArrowController ac = unit.gameObject.AddComponent<ArrowController>();
        ac.Initialize(unit, tipController.ArrowUnitPrefab);

        CameraTipController cc = unit.gameObject.AddComponent<CameraTipController>();
        cc.Initialize(unit);

        FingerClickTipController fc = unit.gameObject.AddComponent<FingerClickTipController>();
        fc.Initialize(unit.gameObject, tipController.fingerPrefab, new Vector3(0.36f, 0.39f));
        fc.Handle(null, string.Empty);

        string text = QuestTextDecoder.GetTipText(eventArgs.QuestID);
        QuestTipWindow qtw_win = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, new object[]{"text",text,"pos",Vector3.zero}).GetComponent<QuestTipWindow>();
        QuestTipsController r = qtw_win.gameObject.AddComponent<QuestTipsController>();

        FingerSlideWindowController fsk = unit.gameObject.AddComponent<FingerSlideWindowController>();
        Vector3 finger_start = new Vector3(-113, 93);
        Vector3 finger_first = new Vector3(169, -261);
        Vector3 finger_end = new Vector3(443, -415);
        fsk.Initialize(typeof(ProductFieldWindow), unit, tipController.FingerUIPrefab, finger_start, finger_first, finger_end, 0);

        r.Handle(unit, eventArgs.QuestID);
        ac.Handle(null, string.Empty);
        cc.Handle(null, string.Empty);
        fsk.Handle(null, string.Empty);

        var controllers = new List<TipController>() { r, ac, cc, fsk, fc };
        tips.Add(eventArgs.QuestID, controllers);
    }

    private void handle7(QuestEventArgs eventArgs)
    {
        if (QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
        {
            Unit unit = findUnit(eventArgs.QuestID);
            createHandle7(eventArgs, unit);
        }
    }

    /// <summary>
    /// No arrow is placed over the unit; only camera, tip window and a three-point slide inside
    /// ProductFieldWindow.
    /// </summary>
    private void createHandle7(QuestEventArgs eventArgs, Unit unit)
    {
        openQuestWindow(eventArgs.QuestID);

		CameraTipController cc = unit.gameObject.AddComponent<CameraTipController>();
        // Changes the found unit's sid before the camera controller is initialised with that unit,
        // so the controller is set up with the new sid.
        unit.sid = "277";
        cc.Initialize(unit);

        string text = QuestTextDecoder.GetTipText(eventArgs.QuestID);
        QuestTipWindow qtw_win = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, new object[]{"text",text,"pos",Vector3.zero}).GetComponent<QuestTipWindow>();
        QuestTipsController r = qtw_win.gameObject.AddComponent<QuestTipsController>();

        FingerSlideWindowController fsk = unit.gameObject.AddComponent<FingerSlideWindowController>();
        Vector3 finger_start = new Vector3(-45, 100);
        Vector3 finger_first = new Vector3(150, -280);
        Vector3 finger_end = new Vector3(250, -320);
        fsk.Initialize(typeof(ProductFieldWindow), unit, tipController.FingerUIPrefab, finger_start, finger_first, finger_end, 0);

        r.Handle(unit, eventArgs.QuestID);
        cc.Handle(null, string.Empty);
        fsk.Handle(null, string.Empty);

        var controllers = new List<TipController>() { r, cc, fsk };
        tips.Add(eventArgs.QuestID, controllers);
    }
}
