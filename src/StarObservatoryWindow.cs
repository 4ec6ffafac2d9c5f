/*
 * Runs the star observatory mini-game screen. Opening the window reads a Search and a SearchDTO
 * from the window parameters, sets up the boost, timer, points and lens-purchase panels, and
 * colours the start button by whether the player can pay. OnStartButton takes the first GamePrice
 * entry from Stock, and StartGame then spawns one item per galaxy sid inside screen bounds fixed
 * in Awake. Search.OnFinishGame drives FinishGame, which tears the round down and restores the
 * pre-game buttons. CloseWindow either ends a running round and stays open, or closes the window
 * fully.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class StarObservatoryWindow : Window {

    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private GameObject startButton;
    [SerializeField] private UIButton UIStartButton;
    [SerializeField] private UISprite UISpriteStartButton;
    [SerializeField] private GameObject rewardButton;
    [SerializeField] private GameObject exitButton;
    [SerializeField] private StarObservatoryWindowLens lens;
    [SerializeField] private StarObservatoryWindowPointsPanel pointsPanel;
    [SerializeField] private StarObservatoryWindowBoostPanel boostPanel;
    [SerializeField] private StarObservatoryWindowNeedToTakenItemsPanel needToTakenItemsPanel;
    [SerializeField] private StarObservatoryWindowTimerPanel timerPanel;
    [SerializeField] private StarObservatoryWindowStars stars;
    [SerializeField] private UILabel startButtonLabel;
    [SerializeField] private UILabel exitButtonLabel;
    [SerializeField] private UILabel rewardButtonLabel;
    [SerializeField] private StarObservatoryWindowLensBuyButton lensBuyButton;
    /// <summary>
    /// Item components spawned for the current round; null until the first StartGame, then replaced
    /// each round.
    /// </summary>
    private StarObservatoryWindowItem[] starObservatoryItem;
    private SearchDTO searchDTO;
    private Search search;
    private bool isInited;
    /// <summary>
    /// Bounds passed to every spawned item, chosen in Awake from the screen aspect ratio.
    /// </summary>
    private Vector3 maxItemPosition;
    private Vector3 minItemPosition;
    /// <summary>
    /// True only between a paid start and FinishGame; CloseWindow uses it to choose between ending
    /// the round and closing the window.
    /// </summary>
    public bool isGame { get; private set; }

    private void Awake() {
        // Wider screens get a wider horizontal range: a 16:9 screen (aspect about 1.78) takes this
        // branch, 16:10 (exactly 1.6) the next, and 4:3 (about 1.33) the last; the vertical limits
        // are the same in all three.
        if (UICamera.mainCamera.aspect >= 1.7f) {
            maxItemPosition = new Vector3(475f, 192);
            minItemPosition = new Vector3(-580f, -220f);
        } else if (UICamera.mainCamera.aspect >= 1.6f) {
            maxItemPosition = new Vector3(421f, 192);
            minItemPosition = new Vector3(-523f, -220f);
        } else {
            maxItemPosition = new Vector3(326f, 192);
            minItemPosition = new Vector3(-420f, -220f);
        }
    }

    private void StartGame() {
        QuestManager.instance.CheckAction("search", "buy", "3313", 1);
        timerPanel.Initialize();
        pointsPanel.Initialize();
        // One item is instantiated per galaxy sid under this window and added to objectsToClear,
        // so the ClearObjects call in FinishGame can remove them when the round ends.
        starObservatoryItem = new StarObservatoryWindowItem[searchDTO.AllGalaxySids.Count];
        for (int i = 0; i < searchDTO.AllGalaxySids.Count; i++) {
            GameObject loadedWindow = Instantiate(itemPrefab, transform);
            starObservatoryItem[i] = loadedWindow.GetComponent<StarObservatoryWindowItem>();
            starObservatoryItem[i].Initialize(searchDTO.AllGalaxySids[i], searchDTO, search, lens, maxItemPosition, minItemPosition);
            objectsToClear.Add(loadedWindow);
        }
        startButton.SetActive(false);
        lens.gameObject.SetActive(true);
        search.StartGame();
        lens.Initialize(search, searchDTO);
        needToTakenItemsPanel.Initialize(searchDTO);
        stars.Initialize(searchDTO);
        boostPanel.EnabledBoosts();
        SetVisibleButton(false);
    }

    private void SetVisibleButton(bool isVisible) {
        startButton.SetActive(isVisible);
        rewardButton.SetActive(isVisible);
        lensBuyButton.gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Lets the lens-buy button make its purchase, then recolours the start button against the
    /// current stock.
    /// </summary>
    public void OnLensBuyButton() {
        lensBuyButton.OnLensBuyButton();
        StartButton();
    }

    private void StartButton() {
        // Only the first GamePrice entry is checked; the sprite is green when the stock holds at
        // least that amount and grey otherwise.
        if (Stock.instance.GetMaterialCount(searchDTO.GamePrice.First().Key) >= searchDTO.GamePrice.First().Value) {
            UIStartButton.normalSprite = "ShopItemButtonGreen";
            UISpriteStartButton.spriteName = "ShopItemButtonGreen";
        } else {
            UIStartButton.normalSprite = "ShopItemButtonGrey";
            UISpriteStartButton.spriteName = "ShopItemButtonGrey";
        }
    }

    public void OnStartButton() {
        // Only the sprite follows affordability, so the click rechecks the price; if the player
        // cannot pay, a help prompt is shown instead of starting.
        if (Stock.instance.GetMaterialCount(searchDTO.GamePrice.First().Key) >= searchDTO.GamePrice.First().Value) {
            // Open reward and help windows are closed and the interface cleared before paying;
            // isGame is set only after StartGame returns.
            WindowManager.instance.GetWindow<StarObservatoryWindowRewardWindow>().CloseWindow(false);
            WindowManager.instance.GetWindow<StarObservatoryWindowHelpWindow>().CloseWindow(false);
            InterfaceManager.instance.SwitchInterface(InterfaceState.None);
            Stock.instance.Take(searchDTO.GamePrice.First().Key, searchDTO.GamePrice.First().Value, null);
            StartGame();
            isGame = true;
        } else {
            Helper.ItemDoubleHelp("3366");
        }
    }

    public void OnRewardButton() {
        Hashtable contentParams = new Hashtable();
        contentParams.Add("SearchDTO", searchDTO);
        WindowManager.instance.AddWindowToQueue<StarObservatoryWindowRewardWindow>(WindowPriority.OverOtherWindows, contentParams);
    }
    
    public void OnHelpButton() {
        WindowManager.instance.AddWindowToQueue<StarObservatoryWindowHelpWindow>(WindowPriority.OverOtherWindows, null);
    }

    private void InitializeText() {
        startButtonLabel.text = Lang.localeDictionary["flash:1444656653841"];
        exitButtonLabel.text = Lang.localeDictionary["flash:1393581021929"];
        rewardButtonLabel.text = Lang.localeDictionary["flash:1445976778425"];
    }
    
    /// <summary>
    /// contentParams must be non-null and hold "Search" and "SearchDTO"; the as casts give null if
    /// either has another type.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams = null) {
        InitializeText();
        isGame = false;
        base.OpenWindow(id, contentParams);
        // The finish handler is added on every open and is removed only on the CloseWindow path
        // taken when no round is running.
        Search.OnFinishGame += FinishGame;
        search = contentParams["Search"] as Search;
        searchDTO = contentParams["SearchDTO"] as SearchDTO;
        boostPanel.Initialize(search, searchDTO.BoostsSids, searchDTO.BoostsPrices);
        boostPanel.DisabledBoosts();
        SetVisibleButton(true);
        lensBuyButton.Initialize(searchDTO);
        StartButton();

        // The help window is queued automatically only when the user data lacks this key and this
        // instance has not queued it yet; otherwise the events manager's flag is set.
        if (!SceneGameData.instance.UserJson.Keys.Contains("StarMGFirstInit5") && !isInited) {
            isInited = true;
            WindowManager.instance.AddWindowToQueue<StarObservatoryWindowHelpWindow>(WindowPriority.OverOtherWindows, null);
        } else {
            EventsManager.Instance.starMGIsInit = true;
        }

        // The timer and points panels take the DTO here, while StartGame later calls their
        // parameterless Initialize for the round.
        timerPanel.Initialize(searchDTO);
        pointsPanel.Initialize(searchDTO);
    }

    private void ResetText() {
        pointsPanel.ResetPointsLabel();
        timerPanel.ResetTimerText();
    }

    /// <summary>
    /// Reached both from Search.OnFinishGame and directly from CloseWindow; the null check covers a
    /// finish before any round has spawned items.
    /// </summary>
    private void FinishGame() {
        lens.FinishGame();
        needToTakenItemsPanel.UnsubscribeOnUpdate();
        lens.gameObject.SetActive(false);
        if (starObservatoryItem != null) {
            for (int i = 0; i < starObservatoryItem.Length; i++) {
                starObservatoryItem[i].UnloadSprite();
            }
        }
        stars.UnloadStars();
        startButton.SetActive(true);
        ClearObjects();
        boostPanel.DisabledBoosts();
        SetVisibleButton(true);
        isGame = false;
        StartButton();
        ResetText();
    }

    public override void CloseWindow(bool CascadeClose = false) {
        // While a reward, help or bank window is still queued, the close request is ignored.
        if (WindowManager.instance.IsWindowInQueue<StarObservatoryWindowRewardWindow>() || WindowManager.instance.IsWindowInQueue<StarObservatoryWindowHelpWindow>() || WindowManager.instance.IsWindowInQueue<BankWindow>()) {
            return;
        }
        // During a round, closing only ends the round and reports true to search, leaving the
        // window open. Otherwise the window closes, search gets false, and the finish handler and
        // stock subscriptions are removed.
        if (isGame) {
            FinishGame();
            search.OnExitButton(true);
        } else {
            Search.OnFinishGame -= FinishGame;
            base.CloseWindow(CascadeClose);
            search.OnExitButton(false);
            FinishGame();
            lensBuyButton.UnsubscribeOnStockUpdate();
        }
    }


    public void Tip() {
        ToolTipManager.instance.ShowToolTipBySid(gameObject, "3419", new Vector2(1f, 1f), new Vector3(-506, 212f, 0), false, false, -1);
    }
}
