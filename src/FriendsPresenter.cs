using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendsPresenter : MonoBehaviour
{
    [SerializeField]
    private GameObject closeButton;

    [SerializeField]
    private GameObject HelpArrow;

    [SerializeField]
    private UIScrollView scroll;

    [SerializeField]
    private UIGrid friendGrid;

    [SerializeField]
    private Collider panelCollider;

    [SerializeField]
    private UIObjectsPool pool;
    private const int cellWidth = 100;

    private Tip arrw_tip;

    private float minLimitX;

    private float maxLimitX;

    private float prevPosX;
    private bool moveLeft = true;

    private int pickedSid;

    private bool alreadyInit = false;

    private readonly List<NeighborData> _neighbors = new List<NeighborData>();

    void Awake()
    {
        UnitPool.OnAllUnitsLoad += InitFriendsPanel;
    }

    void Start()
    {
        if (WorldManager.instance.worldState == WorldState.TREASURE_WORLD)
        {
            return;
        }
        NGUITools.SetActive(closeButton, WorldManager.instance.worldState != WorldState.FRIEND_WORLD);
    }

    void InitFriendsPanel()
    {
        if (alreadyInit)
        {
            return;
        }

        UnitPool.OnAllUnitsLoad -= InitFriendsPanel;
        alreadyInit = true;
        scroll.enabled = false;

        var widget = scroll.GetComponentInParent<UISprite>();
        pool.pooledAmount = (widget.width - 130) / cellWidth + 2;

        // Shift items so that the first item is displayed at the left side of the window
        friendGrid.transform.localPosition = new Vector3(-(widget.width / 2) + 88, friendGrid.transform.localPosition.y - 3, 0);

        // Initializing items
        var pos = 0f;
        for (int i = 0; i < pool.pooledAmount; i++)
        {
            GameObject friend = NGUITools.AddChild(friendGrid.gameObject, pool.pooledObject);
            friend.transform.localPosition = new Vector3(pos, 0, 0);
            pos += cellWidth;
            pool.pooledObjects.Add(friend);
        }

        pool.SetExtremeObjects();

        pickedSid = pool.pooledAmount - 1;

        // last game object will be moved when the first one is out of the collider (min) panel area
        var minPanelPorder = panelCollider.bounds.min.x;

        // first game object will be moved when the last one is out of the collider (max) panel area
        var maxPanelPorder = panelCollider.bounds.max.x;

        // we must to wait before first gameobject disappear, than we could move it
        minLimitX = minPanelPorder - (maxPanelPorder - minPanelPorder) / pool.pooledAmount;

        // we must to wait before last gameobject disappear, than we could move it
        maxLimitX = maxPanelPorder + (maxPanelPorder - minPanelPorder) / pool.pooledAmount;
    }

    void Update()
    {
        if (pool.First == null)
        {
            return;
        }

        if (scroll.gameObject.transform.localPosition.x > prevPosX)
        {
            moveLeft = false;
        }
        else if (scroll.gameObject.transform.localPosition.x < prevPosX)
        {
            moveLeft = true;
        }

        if (moveLeft)
        {
            // get the first element
            var first = pool.First;

            // limit for moving the first element
            // and count of all neighbors is greater than the number of picked items
            if (first.transform.position.x < minLimitX && _neighbors.Count > pickedSid)
            {
                var last = pool.Last;

                // get the first item in scroll and move it to the end
                first = pool.GetPooledObjects(true);
                pickedSid++;
                var lastX = last.transform.localPosition.x + cellWidth;
                first.transform.localPosition = new Vector3(lastX, 0, 0);

                // draw element neighbor by index
                if (_neighbors.Count >= pickedSid + 1)
                {
                    first.GetComponent<FriendScrollItem>()
                        .Initialization(_neighbors[pickedSid].Id, _neighbors[pickedSid].Data);
                }
                else
                {
                    first.GetComponent<FriendScrollItem>()
                        .ResetToBlank();
                }
            }
        }
        else
        {
            // get the last element
            var last = pool.Last;

            // limit for moving the last element
            // and size of collection of all neighbors is greater than the size of pool
            // and start index of picked item greater than size of pool elements 
            if (last.transform.position.x > maxLimitX
                && _neighbors.Count + 1 > pool.pooledAmount
                && pickedSid - pool.pooledAmount >= 0)
            {
                var first = pool.First;

                // get the last picked item and move it to left
                last = pool.GetPooledObjects(false);
                var firstX = first.transform.localPosition.x - cellWidth;
                last.transform.localPosition = new Vector3(firstX, 0, 0);

                // draw item by index
                last.GetComponent<FriendScrollItem>().Initialization(_neighbors[pickedSid - pool.pooledAmount].Id, _neighbors[pickedSid - pool.pooledAmount].Data);
                pickedSid--;
            }
        }

        prevPosX = scroll.gameObject.transform.localPosition.x;
    }

    public void UpdateFriendPanel(Dictionary<string, InGameFriendData> comeNeighbors)
    {
        if(WorldManager.instance.worldState == WorldState.TREASURE_WORLD) return;
        InitFriendsPanel();
        
        SocialNetworking.instance.ReadFriendsFromServerFinished -= InitScroll;
        SocialNetworking.instance.ReadFriendsFromServerFinished += InitScroll;
        _neighbors.Clear();
        
        var neighbors = comeNeighbors.Select(come => new NeighborData(come.Key, come.Value));
        foreach (var neighbor in neighbors) _neighbors.Add(neighbor);

        if (_neighbors.Count > 1)
        {
            _neighbors.Sort(new NeighborSort());
        }

        var parentScroll = scroll.gameObject.GetComponentInParent<UIScrollView>();
        parentScroll.enabled = _neighbors.Count > (scroll.gameObject.GetComponentInParent<UISprite>().width - 130) / cellWidth;
        var index = 0;
        foreach (var pooledObject in pool.pooledObjects)
        {
            if (_neighbors.Count >= index + 1)
            {
                pooledObject.GetComponent<FriendScrollItem>().Initialization(_neighbors[index].Id, _neighbors[index].Data);
                index++;
            }
            else
            {
                pooledObject.GetComponent<FriendScrollItem>().ResetToBlank();
            }
        }
    }

    void InitScroll()
    {
        friendGrid.GetComponentInParent<UIScrollView>().ResetPosition();
        friendGrid.repositionNow = true;
        friendGrid.Reposition();
        var springPanel = friendGrid.GetComponentInParent<SpringPanel>();
        if (springPanel != null)
        {
            springPanel.target = Vector3.zero;
            springPanel.enabled = true;
        }
        pool.SetExtremeObjects();
        pickedSid = pool.pooledAmount - 1;

        SocialNetworking.instance.ReadFriendsFromServerFinished -= InitScroll;
    }

    void OnDestroy()
    {
        UnitPool.OnAllUnitsLoad -= InitFriendsPanel;
        if (SocialNetworking.instance != null)
        {
            SocialNetworking.instance.ReadFriendsFromServerFinished -= InitScroll;
        }

        if (_neighbors.Count != 0)
        {
            _neighbors.Clear();
        }
    }

    public void OnHelp(OnHelpParameter param = null)
    {
        if (!InterfaceManager.instance.friendPanelOn)
        {
            InterfaceManager.instance.SwitchFriendPanel();
        }

        UpdateFriendPanel(SocialNetworking.instance.inGameFacebookFriends);
        Transform firstFriend = friendGrid.transform.GetChild(0);
        var friendScr = firstFriend.GetComponent<FriendScrollItem>();

        if (friendScr == null)
        {
            return;
        }

        arrw_tip = Tip.PutTipUI(friendScr.gameObject, HelpArrow, new object[]
            {
                "parSize",
                new Vector2(friendScr.photo.width, friendScr.photo.height),
                "dir",
                ArrowUITip.Direction.Top
            });
        Invoke("offLight", 2);
    }

    void offLight(){
        Destroy(arrw_tip.gameObject);
    }
}
