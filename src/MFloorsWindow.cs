/*
 * Drives a multi-stage tower window with three parts: a progress bar with one chest per stage, a
 * scrolling row of requirement items that each perform a kick, and a paged, recycled list of
 * friends who helped. OpenWindow stores the id and hands the unit to InitializePreOpenData. That
 * method opens the window at once in a friend's world, or after a server refresh of the floors
 * save data in the player's own world. Both routes end in SetWindowSettings, which builds
 * everything through Initialize on the first open and afterwards only refreshes through
 * UpdateWindow. Kicks and stage completion go through FloorsManager, and the bar, buttons and
 * chests are updated after them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MFloorsWindow : Window
{
    [SerializeField]
    private UICenterOnChild centerOnChild;

    [SerializeField] 
    private UIScrollArrows uiScrollArrows;
    [SerializeField]
    private UIScrollView requireItemsScrollView;
    [SerializeField]
    private GameObject requireItemPrefab;
    [SerializeField]
    private GameObject friendsPoolContainerPrefab;
    [SerializeField] 
    private GameObject friendsScrollArrows;
    [SerializeField] 
    private GameObject requireScrollArrows;
    [SerializeField] 
    private GameObject inviteFriendsButtonGO;
    [SerializeField] 
    private GameObject postOnFacebookButtonGO;
    [SerializeField] 
    private GameObject completeStagebuttonGO;
    [SerializeField] 
    private SharpScroll sharpScroll;
    [SerializeField] 
    private UINewPool uiObjectsPool;

    [SerializeField] 
    private UISprite progressBar;

    [SerializeField] 
    private UILabel windowTitle;
    [SerializeField]
    private UILabel inviteButtonLabel;
    [SerializeField]
    private UILabel facebookButtonLabel;
    [SerializeField] 
    private UILabel friendsPoolLabel;
    [SerializeField] 
    private UILabel requireScrollLabel;
    [SerializeField]
    private UILabel progressLabel;
    [SerializeField]
    private UILabel upgradeButtonLabel;

    [SerializeField] 
    private UIGrid friendsGrid;
    [SerializeField] 
    private GameObject chestPrefab;
    [SerializeField] 
    private GameObject chestsParentGO;

    /// <summary>
    /// Helped friends as uid and data pairs, in FloorsManager's order; empty entries may be added
    /// so the scroll has pages to show.
    /// </summary>
    private readonly List<KeyValuePair<string, InGameFriendData>> _friends = new List<KeyValuePair<string, InGameFriendData>>();
    private List<FriendsPoolContainer> _friendItems;

    /// <summary>
    /// Friend slots per pooled container; page p covers _friends indexes 4p to 4p+3.
    /// </summary>
    private const int FriendsOnPage = 4;
    /// <summary>
    /// Having more requirement items than this turns on the arrows and left-aligns the scroll.
    /// </summary>
    private const int MaxVisibleRequireItems = 3;

    private JsonData _unitData;
    private Unit _floorsUnit;
    private int _floorsReplaceID;
    /// <summary>
    /// Index of the centred friends page; UpdatePool changes it and UpdateUIArrows reads it.
    /// </summary>
    private int _currentFriendsPage = 0;
    private int _windowID;
    /// <summary>
    /// Set once Initialize has run, so later opens only refresh, and the pool and scroll
    /// subscription are built a single time.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Ends as the c value of the last enumerated stage, used as the overall target in the progress
    /// label and bar.
    /// </summary>
    private int allKicksCount = 0;
    private int allStagesCount = 0;
    /// <summary>
    /// One chest per tower stage, indexed by stage number, so the nth chest created must belong to
    /// stage n.
    /// </summary>
    private List<GameObject> chestsList;
    
    private void Initialize()
    {
        NGUITools.SetActive(completeStagebuttonGO, false);
        NGUITools.SetActive(inviteFriendsButtonGO, false);
        NGUITools.SetActive(postOnFacebookButtonGO, false);
        
        // Must run before the chest loop, since it loads _unitData and allStagesCount, which the
        // loop reads.
        UpdateWindow();

        chestsList = new List<GameObject>();
        foreach (var stage in _unitData["tower"].Keys)
        {
            chestsList.Add(NGUITools.AddChild(chestsParentGO, chestPrefab));
            // Chests are spread over 470 units starting at -235: with 4 stages, stage 2 sits at 0
            // and stage 4 at 235.
            chestsList.Last().transform.localPosition = new Vector3(-235 + ((470f * int.Parse(stage)) / allStagesCount), -28);
            // Stages more than one beyond the current stage are set up at once; the current stage,
            // earlier stages and the next stage go through a delayed coroutine.
            if ((_floorsUnit as FloorsPrototype).GetStage() + 1 < int.Parse(stage))
            {
                chestsList.Last().GetComponent<MFloorsChestItem>().Initialization(int.Parse(_unitData["tower"][stage]["c"].ToString()), false, false);
            }
            else
                StartCoroutine(ChestsInitialization(int.Parse(stage), chestsList.Last()));
            
            
        }

        var friends = SocialNetworking.instance.inGameFacebookFriends;
        // If friends are not loaded yet, the window waits for the server read; the handler
        // unsubscribes itself and rebuilds the list.
        if (friends == null)
        {
            SocialNetworking.instance.ReadFriendsFromServerFinished += UpdateFriendsData;
        }
        else
        {
            UpdateHelpedFriendsList(friends);
        }
        
        InitializeSharpScroll();
        _initialized = true;
    }

    private IEnumerator ChestsInitialization(int number, GameObject chestGO)
    {
        // Staggers the reveal by stage number: stage 1 waits 0.4s, stage 3 waits 2.4s and stage 0
        // does not wait.
        yield return new WaitForSeconds(number > 0 ? number - 0.6f : number);
        int currentStage = (_floorsUnit as FloorsPrototype).GetStage();
        var chest = chestGO.GetComponent<MFloorsChestItem>();
        // The stage is read after the delay. Stages at or below it get (false, true), and a later
        // stage gets (true, false).
        if (currentStage + 1 > number)
            chest.Initialization(int.Parse(_unitData["tower"][number.ToString()]["c"].ToString()), false, true);
        else
            chest.Initialization(int.Parse(_unitData["tower"][number.ToString()]["c"].ToString()), true, false);
    }

    private void UpdateWindow()
    {
        _currentFriendsPage = 0;
        // Reloads the unit's config by sid on every call, so stage counts and texts follow the
        // current unit.
        _unitData = GameData.instance.jsonData["storage"][_floorsUnit.sid];
        
        allKicksCount = 0;
        allStagesCount = 0;
        
        foreach (var stage in _unitData["tower"].Keys)
        {
            // Overwritten on every pass, so it keeps the last stage's c; the progress code treats
            // these values as running totals.
            allKicksCount = int.Parse(_unitData["tower"][stage]["c"].ToString());
            allStagesCount++;
        }
        
        SetLocales();
        UpdateProgressBar();
        UpdateStage();
        
        // In a friend's world the finish, invite and share buttons are not evaluated again here.
        if (!WorldManager.instance.IsFriendWorld)
            CheckForFinishStage();
    }

    private void SetLocales()
    {
        SetHelpLocale(_friends.Count > 0);
        windowTitle.text = _unitData["title"].ToString();
        inviteButtonLabel.text = Lang.localeDictionary["flash:1382952380197"];
        facebookButtonLabel.text = Lang.localeDictionary["flash:1498058748670"];
        upgradeButtonLabel.text = _unitData["text2"].ToString();
        requireScrollLabel.text = _unitData["text3"].ToString();
    }

    private void SetHelpLocale(bool isAnyFriendHelped)
    {
        // Uses text1 from the unit config when at least one friend helped, and a shared locale
        // string otherwise.
        friendsPoolLabel.text = isAnyFriendHelped ? _unitData["text1"].ToString() : Lang.localeDictionary["flash:1393580882265"];
    }

    private void InstantiateRequireItems(JsonData kicksData)
    {
        NGUITools.SetActive(requireScrollArrows, kicksData.Count > MaxVisibleRequireItems);
        requireItemsScrollView.contentPivot = kicksData.Count > MaxVisibleRequireItems ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
        var floorsList = new List<JsonData>();
        for (var i = 0; i < kicksData.Count; i++)
            floorsList.Add(kicksData[i]);

        // Requirement items are shown in ascending numeric order of their order field, whatever
        // their position in the config.
        var sortedList = floorsList.OrderBy(kickData => int.Parse(kickData["order"].ToString()));
        foreach (var item in sortedList)
        {
            var newItem   = NGUITools.AddChild(grid, requireItemPrefab);
            // Registered for ClearObjects, which CloseWindow calls, so each open builds them
            // again.
            objectsToClear.Add(newItem);
            var itemGO = newItem.GetComponent<FloorsMaterialItem>();
            // Each item calls MakeFloorsKick with its own kick data when used.
            itemGO.Initialize<MFloors>(item, MakeFloorsKick);
        }
        grid.GetComponent<UIGrid>().Reposition();
        requireItemsScrollView.ResetPosition();
    }

    public void MakeFloorsKick(JsonData kickData, Vector3 rewardDropPosition)
    {
        JsonData stageData = _unitData["tower"][(_floorsUnit as FloorsPrototype).GetStage()];
        // Once the stage's requirement is met, no more kicks are made; the stage has to be
        // finished first.
        if (FloorsManager.CanFinishStage<MFloors>(_floorsReplaceID, stageData))
            return;
        
        bool actionIsPerformed = FloorsManager.TryMakeKick<MFloors>(WorldManager.GetCurrentWorldName(), _floorsReplaceID, kickData, rewardDropPosition);
        // A failed kick opens the purchase window instead of refreshing progress.
        if (!actionIsPerformed)
        {
            WindowManager.instance.helper.OpenPurchaseWindow((int) ComplainStockLinks.M_FloorKick);
            return;
        }
        UpdateProgressBar();
        
        // A guest kick may use up the free action; for the owner, the finish button is checked
        // again instead.
        if (WorldManager.instance.IsFriendWorld)
            CheckFreeKick();
        else
            CheckForFinishStage();
    }

    private void InitializeSharpScroll()
    {
        // Builds the pooled containers under the friends grid; each gets FriendsOnPage friend
        // slots.
        uiObjectsPool.CreatePool<FriendsPoolContainer>(friendsGrid.gameObject);
        uiObjectsPool.SetExtremeObjects();

        _friendItems = friendsGrid.GetComponentsInChildren<FriendsPoolContainer>().ToList();

        foreach (var friendPoolContainer in _friendItems)
        {
            friendPoolContainer.CreateFriendsItems(FriendsOnPage);
        }
        
        centerOnChild.Recenter();
        sharpScroll.InitializeScroll();
        // UpdatePool recycles containers as the scroll moves; it is subscribed once, because
        // Initialize runs once.
        sharpScroll.OnScrollAction += UpdatePool;

        InitializePool();
    }

    private void InitializePool()
    {
        //restore pool objects to original positions. Optional depending on usage
        _currentFriendsPage = 0;
        uiObjectsPool.ResetElementsOrder();
        sharpScroll.UpdatePages();

        for (var i = 0; i < uiObjectsPool.Count; i++)
        {
            var friendPoolObject = uiObjectsPool[i] as FriendsPoolContainer;
            if (friendPoolObject == null) 
                continue;

            // Container i is shown only if its page holds an entry. With 6 entries, container 0
            // gets entries 0-3, container 1 gets 4-5 plus two default slots, and container 2 is
            // hidden.
            NGUITools.SetActive(friendPoolObject.gameObject, i * FriendsOnPage < _friends.Count);
            for (var j = 0; j < friendPoolObject.ItemsCount(); j++)
            {
                var indexOfFriendsList = i * FriendsOnPage + j;
                friendPoolObject.InitializeFriend(j, _friends.Count > indexOfFriendsList ? _friends[indexOfFriendsList] : new KeyValuePair<string, InGameFriendData>());
            }
        }

        sharpScroll.SetToDefault();

        grid.GetComponent<UIGrid>().Reposition();
        UpdateUIArrows();
    }

    private void UpdateHelpedFriendsList(IDictionary<string, InGameFriendData> allFriendsData)
    {
        _friends.Clear();
        var helpedFriendsList = FloorsManager.GetHelpedFriendsList<FloorsSaveData.MFloorsData>(SceneManager.GetActiveScene().name, _floorsReplaceID);
        // Keeps only the helped uids that appear in the loaded friends data, in the helped list's
        // order.
        foreach (var friendUid in helpedFriendsList.Where(allFriendsData.ContainsKey))
            _friends.Add(new KeyValuePair<string, InGameFriendData>(friendUid, allFriendsData[friendUid]));

        var isAnyFriendHelped = _friends.Count > 0; 
        if (!isAnyFriendHelped)
            _friends.Add(new KeyValuePair<string, InGameFriendData>("1", allFriendsData["1"]));

        // A list of one entry gets 50 empty entries added, which gives 51 entries and 13 pages of
        // four.
        if (_friends.Count <= 1)
        {
            const int additionalFriendsCount = 50;
            for (var i = 0; i < additionalFriendsCount; i++)
                _friends.Add(new KeyValuePair<string, InGameFriendData> (string.Empty, new InGameFriendData()));
        }
        
        SetHelpLocale(isAnyFriendHelped);
    }

    private void UpdateFriendsData()
    {
        // Unsubscribes first, so this handler runs once per subscription.
        SocialNetworking.instance.ReadFriendsFromServerFinished -= UpdateFriendsData;
        var newFriendsData = SocialNetworking.instance.inGameFacebookFriends;
        UpdateHelpedFriendsList(newFriendsData);
        InitializePool();
    }

    /// <summary>
    /// Recycles the pooled containers at the edges of the scroll. The page counter moves on every
    /// call. A container is moved only when the scroll has no node beyond the active one and a page
    /// exists past the new one. That container is placed one cell beyond the other end and filled
    /// with that page's friends, and then the pool order and scroll pages are refreshed.
    /// </summary>
    public void UpdatePool(SharpScroll.ScrollDirection direction)
    {
        var firstObject = uiObjectsPool.GetFirst<FriendsPoolContainer>();
        var lastObject = uiObjectsPool.GetLast<FriendsPoolContainer>();

        if (direction.Equals(SharpScroll.ScrollDirection.Previous))
        {
            _currentFriendsPage--;
            var nextPageExist = _currentFriendsPage - 1 >= 0;

            if (sharpScroll.ActiveNode.Previous == null && nextPageExist)
            {
                var lastObjectPosition = lastObject.transform.localPosition;
                lastObjectPosition.x = firstObject.transform.localPosition.x - friendsGrid.cellWidth;
                lastObject.transform.localPosition = lastObjectPosition;

                for (var i = 0; i < lastObject.ItemsCount(); i++)
                {
                    var indexOfFriendsList = (_currentFriendsPage - 1) * FriendsOnPage + i;
                    lastObject.InitializeFriend(i, indexOfFriendsList < _friends.Count ? _friends[indexOfFriendsList] : new KeyValuePair<string, InGameFriendData>());
                }

                uiObjectsPool.UpdateLastElement();
                sharpScroll.UpdatePages();
            }
            else return;
        }
        else if (direction.Equals(SharpScroll.ScrollDirection.Next))
        {
            _currentFriendsPage++;
            // The page count is ceil(entries / 4). With 10 entries there are 3 pages: moving to
            // page 1 loads page 2, but moving to page 2 loads nothing.
            var nextPageExist = _currentFriendsPage + 1 < Mathf.Ceil(_friends.Count / (float) FriendsOnPage);

            if (sharpScroll.ActiveNode.Next == null && nextPageExist)
            {
                var ff = firstObject.transform.localPosition;
                ff.x = lastObject.transform.localPosition.x + friendsGrid.cellWidth;
                firstObject.transform.localPosition = ff;

                for (var i = 0; i < firstObject.ItemsCount(); i++)
                {
                    var indexOfFriendsList = (_currentFriendsPage + 1) * FriendsOnPage + i;
                    firstObject.InitializeFriend(i, indexOfFriendsList < _friends.Count ? _friends[indexOfFriendsList] : new KeyValuePair<string, InGameFriendData>());
                }

                uiObjectsPool.UpdateFirstElement();
                sharpScroll.UpdatePages();
            }
            else return;
        }

        // Reached only when a container was moved; the early returns leave the arrows as they
        // were.
        UpdateUIArrows();
    }

    private void UpdateUIArrows()
    {
        uiScrollArrows.PreviousButton.gameObject.SetActive(_currentFriendsPage > 0);
        // Next is shown while a later page has entries: with 51 entries it hides on page 12, since
        // 13 times 4 is 52.
        uiScrollArrows.NextButton.gameObject.SetActive((_currentFriendsPage + 1) * FriendsOnPage < _friends.Count);
    }

    public void OnScrollNext()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Next);
        // Centres the view on whichever node the scroll made active.
        centerOnChild.CenterOn(sharpScroll.ActiveNode.Value);
        UpdateUIArrows();
    }

    public void OnScrollPrevious()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Previous);
        centerOnChild.CenterOn(sharpScroll.ActiveNode.Value);
        UpdateUIArrows();
    }

    public void OnFinishStageClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        // The stage is read before finishing, so the treasure, the opened chest and the next chest
        // belong to the stage just completed.
        var stage = (_floorsUnit as FloorsPrototype).GetStage();
        var stageDataIsUpdated = FloorsManager.TryFinishStage<MFloors>(_floorsReplaceID, _unitData["tower"][stage]);
        var treasure = Treasures.instance.Generate(FloorsManager.GetStageTreasureName<MFloors>(_unitData["tower"][stage]), false);
        StartCoroutine(ShowTreasureWithDelay(stage, treasure));
        
        chestsList[stage].GetComponent<MFloorsChestItem>().OpenChest();

        // The stage is read again after TryFinishStage. If it matches the last tower key, the
        // tower is done and the window closes after a second.
        if ((_floorsUnit as FloorsPrototype).GetStage() == int.Parse(_unitData["tower"].Keys.Last()))
        {
            completeStagebuttonGO.SetActive(false);
            StartCoroutine(CloseWindowWithDelay());
        }
        else
        {
            // Otherwise the next chest is flagged and the window refreshes for the new stage.
            chestsList[stage + 1].GetComponent<MFloorsChestItem>().SwitchASNext();
            UpdateWindow();
        }
    }

    private IEnumerator ShowTreasureWithDelay(int currentStage, Dictionary<int, int> treasure)
    {
        yield return new WaitForSeconds(0.8f);

        // The treasure appears 0.2 units above the opened chest, 0.8s after the click.
        var treasurePosition = new Vector3(chestsList[currentStage].transform.position.x, chestsList[currentStage].transform.position.y + 0.2f);
        var treasureSpawner = UITreasure.CreateSpawner(treasurePosition);
        treasureSpawner.GenerateTreasure<UIDropItem>(treasure);
    }

    private IEnumerator CloseWindowWithDelay()
    {
        yield return new WaitForSeconds(1);
        CloseWindow();
    }

    private void CheckForFinishStage()
    {
        var stage = (_floorsUnit as FloorsPrototype).GetStage();
        var needShowBtn = FloorsManager.CanFinishStage<MFloors>(_floorsReplaceID, _unitData["tower"][stage]);
        
        // The finish button never shows together with the invite and share buttons.
        NGUITools.SetActive(completeStagebuttonGO, needShowBtn);
        NGUITools.SetActive(inviteFriendsButtonGO, !needShowBtn);
        NGUITools.SetActive(postOnFacebookButtonGO, !needShowBtn);
    }

    private void UpdateProgressBar()
    {
        var currentKicks = _floorsUnit.capacity;
        var currentStage = (_floorsUnit as FloorsPrototype).GetStage();
        var maxKicks = Mathf.Max(1, int.Parse(_unitData["tower"][currentStage]["c"].ToString()));

        progressLabel.text = Mathf.Min(currentKicks, allKicksCount) + "/" + allKicksCount;
        var prevStage = currentStage == 0 ? 0 : int.Parse(_unitData["tower"][currentStage - 1]["c"].ToString());
        // Each stage fills an equal share of the bar. With 4 stages of c 10, 20, 30 and 40, stage
        // 1 and capacity 15 give 0.25 x 5/10 + 0.25 x 1 = 0.375, and the label reads 15/40.
        progressBar.fillAmount = (((1f / allStagesCount) * ((float)(currentKicks - prevStage) / (maxKicks - prevStage))) + ((1f / allStagesCount) * currentStage));
    }

    private void UpdateStage()
    {
        var stage = (_floorsUnit as FloorsPrototype).GetStage();
        var totalStages = _unitData["tower"].Keys.Count;
    }

    public void OnInviteButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        WindowManager.instance.AddWindowToQueue<CallFriendsWindow>(WindowPriority.OverOtherWindows);
    }

    public void OnFacebookButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        FacebookManager.instance.ShareFriends();
    }
    
    public void OpenHelpWindow()
    {
        // The help message is the unit's description from config.
        var args = new Hashtable {{"title", Lang.localeDictionary["flash:1404809873565"]}, { "incomeSprite", "Slave" }, {"message", _unitData["description"].ToString()}};
        WindowManager.instance.helper.OpenSimpleWindow((int) ComplainStockLinks.M_Floors_Gift, WindowPriority.OverOtherWindows, args, SimpleWindowType.Default);
    }

    private void InitializePreOpenData(IDictionary contentParams)
    {
        _floorsUnit = contentParams["currentUnit"] as Unit;
        _floorsReplaceID = _floorsUnit.replace.id;
        
        // A friend's world opens straight away. The player's own world refreshes floors save data
        // from the server first and opens in its callback.
        if (WorldManager.instance.IsFriendWorld)
        {
            SetWindowSettings();

            // The guest action is granted only until it has been used.
            if (FriendsManager.instance.IsFreeFloorsActionUsed)
                return;

            // Any guest-action stock is taken away first, so exactly one remains.
            if (Stock.instance.CheckMaterial(Sid.FloorsGuestAction))
                Stock.instance.Take(Sid.FloorsGuestAction, Stock.instance.GetMaterialCount(Sid.FloorsGuestAction));
            Stock.instance.Add(Sid.FloorsGuestAction, 1);
        }
        else
            FloorsManager.UpdateFloorsSaveDataFromServer(WorldManager.GetCurrentWorldName(), _floorsReplaceID, SetWindowSettings);
    }

    private void SetWindowSettings()
    {
        base.OpenWindow(_windowID);

        if (!_initialized)
            Initialize();
        else
            UpdateWindow();
        
        // Guests use the kicks list, and owners use the mkicks list.
        InstantiateRequireItems(_unitData[WorldManager.instance.IsFriendWorld ? "kicks" : "mkicks"]);
        
        iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    private static void CheckFreeKick()
    {
        // The free action counts as used once the guest-action material is gone.
        if (!Stock.instance.CheckMaterial(Sid.FloorsGuestAction))
            FriendsManager.instance.IsFreeFloorsActionUsed = true;
    }
    
    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        _windowID = id;
        InitializePreOpenData(contentParams);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // Restores full scale if the window closes mid-animation, since the next open's ScaleFrom
        // tweens up to the current scale.
        if (transform.localScale.x < 1)
            transform.localScale = Vector3.one;
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
