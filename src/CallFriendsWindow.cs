/*
 * Shows the player's in-game Facebook friends in pages of twelve inside a horizontally scrolling
 * pool of page containers that are reused as the player scrolls. The player can tick friends, or
 * all of them, and send a Facebook app request to the ticked ones. OpenWindow runs Initialization
 * once, which copies the friends dictionary into _friends, or waits for a server load, then builds
 * the pool. Later openings go through UpdateWindow instead. UpdatePool, hooked to the scroll's
 * OnScrollAction, keeps _currentFriendsPage in step and moves the container at one end of the pool
 * to the other end, refilling it with the page beyond the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CallFriendsWindow : Window
{
    [SerializeField] private GameObject friendsPoolContainerPrefab;
    [SerializeField] private GameObject friendsScrollArrows;
    [SerializeField] private GameObject isCheckGO;

    [SerializeField] private UIScrollArrows uiScrollArrows;
    [SerializeField] private UICenterOnChild centerOnChild;
    [SerializeField] private SharpScroll sharpScroll;
    [SerializeField] private UINewPool uiObjectsPool;

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel pageLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel buttonLabel;

    /// <summary>
    /// Flat copy of the friends dictionary; entry i * FriendsOnPage + j belongs to page i, slot j.
    /// It stays empty until the server data arrives.
    /// </summary>
    List<KeyValuePair<string, InGameFriendData>> _friends;
    /// <summary>
    /// Page containers found under grid after the pool is created; filled once and used both for
    /// select-all and for collecting the ticked IDs.
    /// </summary>
    List<FriendsPoolContainer> _friendItems;

    private string fbRequestTitle;
    private string fbRequestMessage;

    bool _allSelected;
    private bool _initialized;

    /// <summary>
    /// Zero-based page currently shown; InitializePool resets it to 0 and UpdatePool moves it by
    /// one per scroll.
    /// </summary>
    int _currentFriendsPage;
    /// <summary>
    /// Slots per container and the stride from page to _friends index; for example, 30 friends give
    /// pages of 12, 12 and 6.
    /// </summary>
    const int FriendsOnPage = 12;
    
    public bool AllSelected
    {
        get { return _allSelected; }
        // The getter only returns the last value assigned here; the setter pushes that value to
        // every container so all their ticks match it.
        set
        {
            _allSelected = value;

            foreach (FriendsPoolContainer friendsContainer in _friendItems)
                friendsContainer.SetAllChecked(value);
        }
    }

    /// <summary>
    /// Runs once, guarded by _initialized in OpenWindow. If no friends are loaded yet, it
    /// subscribes UpdateFriendsData to fire when the server read finishes. _friends must be set
    /// before SetLocales and InitializeSharpScroll, because both read _friends.Count.
    /// </summary>
    protected override void Initialization()
    {
        _currentFriendsPage = 0;

        var dict = SocialNetworking.instance.inGameFacebookFriends;
        if (dict == null)
        {
            SocialNetworking.instance.ReadFriendsFromServerFinished += UpdateFriendsData;
            _friends = new List<KeyValuePair<string, InGameFriendData>>();
        }
        else
        {
            _friends = dict.ToList();
        }

        SetLocales();
        InitializeSharpScroll();

        _initialized = true;
    }

    /// <summary>
    /// Used on reopenings: reloads _friends from SocialNetworking and rebuilds the pool back at
    /// page 0.
    /// </summary>
    private void UpdateWindow()
    {
        UpdateFriendsData();
        InitializePool();
        UpdateUIArrows();
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1382952380197"];
        descriptionLabel.text = Lang.localeDictionary["flash:1395846352679"];
        buttonLabel.text = Lang.localeDictionary["flash:1382952380197"];
        fbRequestTitle = Lang.localeDictionary["flash:1382952379781"];
        // The request message is fixed text, not a locale lookup, unlike the title.
        fbRequestMessage = "Invited to play game";

        UpdatePageLabel();
    }

    /// <summary>
    /// Checks connectivity first, then Facebook login, and queues NoInternetWindow or
    /// LoginNoticeWindow when either fails. The IDs come from whatever the pooled containers
    /// currently report as selected.
    /// </summary>
    public void CallAllFriends()
    {
        SoundManager.Instance.PlaySingle("Click");
        if (NetworkManager.checkInternetQuick())
        {
            if (SocialNetworking.instance.IsFBLogged)
            {
                // Passed as the filters argument of the app request.
                var filter = new List<object> { "app_users" };

                var friends = new List<string>();
                foreach (FriendsPoolContainer friendsContainer in _friendItems)
                    friends.AddRange(friendsContainer.GetSelectedFriends());

                // When nothing is ticked, no request is made and nothing else happens.
                if (friends.Count > 0)
                    FacebookManager.instance.FacebookAppRequest(fbRequestMessage,
                                                                                    friends,
                                                                                    filter,
                                                                                    null,
                                                                                    30,
                                                                                    string.Empty,
                                                                                    fbRequestTitle);
            }
            else
            {
                WindowManager.instance.AddWindowToQueue<LoginNoticeWindow>(WindowPriority.OverOtherWindows, null);
            }
        }
        else
        {
            WindowManager.instance.AddWindowToQueue<NoInternetWindow>(WindowPriority.OverOtherWindows, null);
        }
    }

    /// <summary>
    /// Creates the pool containers under grid, gives each container FriendsOnPage friend slots,
    /// sets up the scroll and hooks UpdatePool. It runs only from Initialization, so the handler is
    /// added once.
    /// </summary>
    private void InitializeSharpScroll()
    {

        uiObjectsPool.CreatePool<FriendsPoolContainer>(grid);
        uiObjectsPool.SetExtremeObjects();
        _friendItems = grid.GetComponentsInChildren<FriendsPoolContainer>().ToList();

        foreach (FriendsPoolContainer uiPool in _friendItems)
            uiPool.CreateFriendsItems(FriendsOnPage);

        centerOnChild.Recenter();
        sharpScroll.InitializeScroll();

        sharpScroll.OnScrollAction += UpdatePool;

        InitializePool();
    }

    /// <summary>
    /// Resets to page 0 and gives container i the friends of page i; slots past the end get a
    /// default pair with null key and value. A container is active only if its page has at least
    /// one friend. For example, with 30 friends and 4 containers, containers 0 to 2 start at 0, 12
    /// and 24 and are shown, while container 3 starts at 36 and is hidden.
    /// </summary>
    private void InitializePool()
    {
        _currentFriendsPage = 0;
        uiObjectsPool.ResetElementsOrder();
        sharpScroll.UpdatePages();

        for (int i = 0; i < uiObjectsPool.Count; i++)
        {
            FriendsPoolContainer container = uiObjectsPool[i] as FriendsPoolContainer;

            if (container == null)
                continue;

            NGUITools.SetActive(container.gameObject, i * FriendsOnPage < _friends.Count);

            for (int j = 0; j < container.ItemsCount(); j++)
            {
                int x = i * FriendsOnPage + j;
                container.InitializeFriend(j, _friends.Count > x ? _friends[x] : new KeyValuePair<string, InGameFriendData>());
            }
        }
        // Scroll position and grid layout are reset only after every container is filled.
        sharpScroll.SetToDefault();
        grid.GetComponent<UIGrid>().Reposition();

        UpdateUIArrows();
    }

    /// <summary>
    /// Unsubscribes first, so a server-finished callback triggers this once; removing a handler
    /// that isn't subscribed has no effect. A null dictionary becomes an empty list.
    /// </summary>
    private void UpdateFriendsData()
    {
        SocialNetworking.instance.ReadFriendsFromServerFinished -= UpdateFriendsData;

        var dict = SocialNetworking.instance.inGameFacebookFriends;

        _friends = (dict != null) ? dict.ToList() : new List<KeyValuePair<string, InGameFriendData>>();

        InitializePool();
        UpdatePageLabel();
    }

    /// <summary>
    /// A Previous scroll lowers the page by one. If the scroll has no previous node and page - 1
    /// exists, the last container is moved one cellWidth left of the first and loaded with page -
    /// 1. Next works the same way in the other direction. Otherwise only the label and arrows
    /// change.
    /// </summary>
    public void UpdatePool(SharpScroll.ScrollDirection direction)
    {
        FriendsPoolContainer first = uiObjectsPool.GetFirst<FriendsPoolContainer>();
        FriendsPoolContainer last = uiObjectsPool.GetLast<FriendsPoolContainer>();

        if (direction.Equals(SharpScroll.ScrollDirection.Previous))
        {
            _currentFriendsPage--;

            // For example, after moving from page 3 to page 2, page 1 must exist, so the moved
            // container receives friends 12 to 23.
            bool _validPrevPage = _currentFriendsPage - 1 >= 0;

            if (sharpScroll.ActiveNode.Previous == null && _validPrevPage)
            {
                //move last to first and initialize
                Vector3 pos = last.transform.localPosition;
                pos.x = first.transform.localPosition.x - grid.GetComponent<UIGrid>().cellWidth;
                last.transform.localPosition = pos;

                for (int i = 0; i < last.ItemsCount(); i++)
                {
                    int y = (_currentFriendsPage - 1) * FriendsOnPage + i;
                    last.InitializeFriend(i, y < _friends.Count ? _friends[y] : new KeyValuePair<string, InGameFriendData>());
                }

                uiObjectsPool.UpdateLastElement();
                sharpScroll.UpdatePages();
            }
            else
            {
                UpdatePageLabel();
                UpdateUIArrows();
                return;
            }
        }
        else if (direction.Equals(SharpScroll.ScrollDirection.Next))
        {
            _currentFriendsPage++;

            // The page count is the ceiling of count / 12. With 30 friends there are 3 pages, so
            // moving to page 1 allows preloading page 2, which holds friends 24 to 29 with the
            // rest of its slots empty.
            var _validNextPage = _currentFriendsPage + 1 < Mathf.Ceil(_friends.Count / (float)FriendsOnPage);

            if (sharpScroll.ActiveNode.Next == null && _validNextPage)
            {
                //move first to last and initialize
                Vector3 pos = first.transform.localPosition;
                pos.x = last.transform.localPosition.x + grid.GetComponent<UIGrid>().cellWidth;
                first.transform.localPosition = pos;

                for (int i = 0; i < first.ItemsCount(); i++)
                {
                    int y = (_currentFriendsPage + 1) * FriendsOnPage + i;
                    first.InitializeFriend(i, y < _friends.Count ? _friends[y] : new KeyValuePair<string, InGameFriendData>());
                }

                uiObjectsPool.UpdateFirstElement();
                sharpScroll.UpdatePages();
            }
            else
            {
                UpdatePageLabel();
                UpdateUIArrows();
                return;
            }
        }

        UpdatePageLabel();
        UpdateUIArrows();
    }

    private void UpdatePageLabel()
    {
        // Ceiling division with a minimum of 1, so an empty list reads as page 1 of 1; 25 friends
        // give (25 + 11) / 12 = 3 pages.
        int pagesCount = Mathf.Max(1, (_friends.Count + FriendsOnPage - 1) / FriendsOnPage);
        pageLabel.text = Locale.__e("flash:1442930152251", new[] { (_currentFriendsPage + 1).ToString(), pagesCount.ToString() });
    }

    private void UpdateUIArrows()
    {
        // Next is shown only if friends exist past the current page; on page 1 with 24 friends, 24
        // < 24 is false, so it is hidden.
        uiScrollArrows.PreviousButton.gameObject.SetActive(_currentFriendsPage > 0);
        uiScrollArrows.NextButton.gameObject.SetActive((_currentFriendsPage + 1) * FriendsOnPage < _friends.Count);
    }

    /// <summary>
    /// The arrow buttons scroll by hand and then center on the new active node; ScrollManual is
    /// what makes UpdatePool change the page.
    /// </summary>
    public void OnScrollNext()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");

        sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Next);
        centerOnChild.CenterOn(sharpScroll.ActiveNode.Value);
    }

    public void OnScrollPrevious()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");

        sharpScroll.ScrollManual(SharpScroll.ScrollDirection.Previous);
        centerOnChild.CenterOn(sharpScroll.ActiveNode.Value);
    }

    /// <summary>
    /// The checkmark object and AllSelected are each flipped on their own, so they match only if
    /// they started out matching.
    /// </summary>
    public void OnCheckBoxButtonClick()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");

        isCheckGO.SetActive(!isCheckGO.activeSelf);
        AllSelected = !_allSelected;
    }

    /// <summary>
    /// contentParams is ignored. The first opening initializes and later ones refresh, and then the
    /// window scales in from zero over half a second.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);
        if (!_initialized)
            Initialization();
        else
            UpdateWindow();

        iTween.ScaleFrom(
            gameObject,
            iTween.Hash("scale", Vector3.zero, "time", 0.5f)
        );
    }

    /// <summary>
    /// Resets the scale to 1 in case the opening tween was cut short. The base close always gets
    /// false, whatever CascadeClose is.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        ClearObjects();
        if (transform.localScale.x < 1.0f)
            transform.localScale = Vector3.one;

        base.CloseWindow(false);
    }
}
