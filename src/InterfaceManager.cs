/*
 * Controls whether six interface groups are shown: coins, slave, exp, friend panel, bottom and
 * quests. It slides each group's objects with position tweens and turns its box colliders on or
 * off. Start wraps each object array in a Group, marks every group as wanted visible in a
 * dictionary and gathers the colliders; one frame later it saves each object's local position as
 * its tween start. SwitchInterface turns an InterfaceState into wanted visibilities, changes only
 * the groups whose current state differs, then raises OnInterfaceSwitch. SwitchFriendPanel swaps
 * two friend panels and changes which one the friend group controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InterfaceManager : MonoBehaviour
{
    #region Events

    /// <summary>
    /// The argument is true only when the interface has switched to the Full state.
    /// </summary>
    public delegate void interfaceSwitch(bool enabled);

    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers still works.
    /// </summary>
    public static event interfaceSwitch OnInterfaceSwitch = (bool a) => { };

    #endregion

    #region Fields

    private static InterfaceManager _instance;

    #endregion

    #region Serialized Fields

    /// <summary>
    /// Set false in Start; after each SwitchInterface it is true for every state except Full.
    /// </summary>
    public bool isHide;
    /// <summary>
    /// Flipped on each SwitchFriendPanel call; picks the tween direction and the stop button's
    /// target position.
    /// </summary>
    public bool friendPanelOn;

    [SerializeField]
    private GameObject[] CoinsGroup;

    [SerializeField]
    private GameObject[] SlaveGroup;

    [SerializeField]
    private GameObject[] ExpGroup;

    [SerializeField]
    private GameObject friendPanel;

    /// <summary>
    /// The friend group starts out holding this panel, and SwitchFriendPanel swaps it with
    /// friendPanel.
    /// </summary>
    [SerializeField]
    private GameObject additionalPanel;

    #endregion

    #region Properties

    /// <summary>
    /// Searches the scene on first use and caches the result; it stays null while no such component
    /// exists.
    /// </summary>
    public static InterfaceManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InterfaceManager>();
            }
            return _instance;
        }
    }

    #endregion

    #region Private Fields

    private GameObject[] BottomGroupObjects;
    private GameObject[] QuestsGroupObjects;
    /// <summary>
    /// Wanted visibility for each group. Group defines no equality of its own, so keys match by
    /// reference, and lookups must use the Group fields created in Start.
    /// </summary>
    private Dictionary<Group, bool> groups;

    private Group coinsGroup;
    private Group slaveGroup;
    private Group expGroup;
    private Group friendPanelGroup;
    private Group bottomGroup;
    private Group questsGroup;

    /// <summary>
    /// Filled in Start and switched by SwitchColliders, which picks a list by group name.
    /// </summary>
    private readonly List<BoxCollider> _coinsGroupColliders = new List<BoxCollider>();
    private readonly List<BoxCollider> _slaveGroupColliders = new List<BoxCollider>();
    private readonly List<BoxCollider> _expGroupColliders = new List<BoxCollider>();
    private readonly List<BoxCollider> _bottomGroupColliders = new List<BoxCollider>();
    private readonly List<BoxCollider> _friendPanelColliders = new List<BoxCollider>();
    private readonly List<BoxCollider> _questsGroupColliders = new List<BoxCollider>();

    #endregion

    #region Public methods

    /// <summary>
    /// Builds the groups that SwitchInterface iterates. Every group starts as wanted visible, and
    /// its Group.isHide starts false, so the two agree.
    /// </summary>
    private void Start()
    {
        BottomGroupObjects = TopPanelBridge.UIPanel.GetBottomGroupObjectsList();
        QuestsGroupObjects = TopPanelBridge.UIPanel.GetQuestsGroupObjectsList();

        coinsGroup = new Group("coins", CoinsGroup);
        slaveGroup = new Group("slave", SlaveGroup);
        expGroup = new Group("exp", ExpGroup);
        friendPanelGroup = new Group("friend", new[] { additionalPanel });
        bottomGroup = new Group("bottom", BottomGroupObjects);
        questsGroup = new Group("quests", QuestsGroupObjects);

        groups = new Dictionary<Group, bool>
        {
            { coinsGroup, true},
            { slaveGroup, true},
            { expGroup, true},
            { friendPanelGroup, true},
            { bottomGroup, true},
            { questsGroup, true},
        };

        // Waits until the end of the frame, so the saved start positions include changes made
        // during this frame.
        StartCoroutine(SaveDefaultPositions());

        // The friend panel's collider is collected only outside the treasure island world.
        if (!WorldManager.instance.IsTreasureIslandWorld && friendPanel.GetComponentInChildren<BoxCollider>() != null)
        {
            _friendPanelColliders.Add(friendPanel.GetComponentInChildren<BoxCollider>());
        }

        // Where drops unassigned or destroyed entries through Unity's object-to-bool conversion.
        // The first BoxCollider under each remaining object is kept.
        foreach (var coinObject in CoinsGroup.Where(coinObject => coinObject))
        {
            _coinsGroupColliders.Add(coinObject.GetComponentInChildren<BoxCollider>());
        }
        foreach (var slaveObject in SlaveGroup.Where(slaveObject => slaveObject))
        {
            _slaveGroupColliders.Add(slaveObject.GetComponentInChildren<BoxCollider>());
        }
        foreach (var expObject in ExpGroup.Where(expObject => expObject))
        {
            _expGroupColliders.Add(expObject.GetComponentInChildren<BoxCollider>());
        }
        foreach (var bottomObject in BottomGroupObjects.Where(bottomObject => bottomObject))
        {
            _bottomGroupColliders.Add(bottomObject.GetComponentInChildren<BoxCollider>());
        }
        foreach (var questsObject in QuestsGroupObjects.Where(questsObject => questsObject))
        {
            _questsGroupColliders.Add(questsObject.GetComponentInChildren<BoxCollider>());
        }

        isHide = false;
    }

    /// <summary>
    /// Saves each object's current local position as its TweenPosition start, so a later
    /// PlayReverse brings it back there. Null objects and objects without a TweenPosition are
    /// skipped.
    /// </summary>
    private IEnumerator SaveDefaultPositions()
    {
        yield return new WaitForEndOfFrame();

        foreach (var pair in groups)
        {
            foreach (var obj in pair.Key.objects)
            {
                if (obj == null)
                {
                    continue;
                }
                var tweener = obj.GetComponent<TweenPosition>();
                if (tweener == null)
                {
                    continue;
                }
                tweener.from = obj.transform.localPosition;
            }
        }
    }

    /// <summary>
    /// First sets the wanted visibility, then changes only the groups whose current state
    /// disagrees, so repeating the same state replays no tweens. Example: going from Full to
    /// TopLeftOnly leaves coins alone and hides the other five groups.
    /// </summary>
    public void SwitchInterface(InterfaceState interfaceState)
    {
        ChangeInterfaceVisibility(interfaceState);

        foreach (var pair in groups)
        {
            if (pair.Key.isHide && pair.Value)
            {
                ShowGroup(pair.Key, true);
            }
            else if (!pair.Key.isHide && !pair.Value)
            {
                ShowGroup(pair.Key, false);
            }
        }
        // Only Full counts as fully shown. Every other state reports false, even the default
        // branch that shows all groups.
        var eventData = interfaceState == InterfaceState.Full;

        isHide = !eventData;

        OnInterfaceSwitch(eventData);
    }

    /// <summary>
    /// Records the wanted visibility of each group for the given state and then starts the panel's
    /// FillPositions coroutine; it moves no objects itself. Returns early if Start has not yet
    /// built the dictionary.
    /// </summary>
    private void ChangeInterfaceVisibility(InterfaceState interfaceState)
    {
        if (groups == null)
        {
            return;
        }

        // Keys are copied to an array first, so the loops can assign values without enumerating
        // the dictionary they change. The size matches the six groups added in Start.
        var groupsKeys = new Group[6];
        groups.Keys.CopyTo(groupsKeys,0);

        switch (interfaceState)
        {
            case InterfaceState.Full:
                foreach (var key in groupsKeys)
                {
                    groups[key] = true;
                }
                break;
            // AllTop keeps coins, slave and exp; TopLeftAndRight keeps coins and exp; TopLeftOnly
            // keeps only coins.
            case InterfaceState.AllTop:
                groups[coinsGroup] = true;
                groups[slaveGroup] = true;
                groups[expGroup] = true;
                groups[bottomGroup] = false;
                groups[friendPanelGroup] = false;
                groups[questsGroup] = false;
                break;
            case InterfaceState.TopLeftAndRight:
                groups[coinsGroup] = true;
                groups[slaveGroup] = false;
                groups[expGroup] = true;
                groups[bottomGroup] = false;
                groups[friendPanelGroup] = false;
                groups[questsGroup] = false;
                break;
            case InterfaceState.TopLeftOnly:
                groups[coinsGroup] = true;
                groups[slaveGroup] = false;
                groups[expGroup] = false;
                groups[bottomGroup] = false;
                groups[friendPanelGroup] = false;
                groups[questsGroup] = false;
                break;
            case InterfaceState.None:
                foreach (var key in groupsKeys)
                {
                    groups[key] = false;
                }
                break;
            // Hides everything except the quests group.
            case InterfaceState.TravelingWindow:
                foreach (var key in groupsKeys)
                {
                    groups[key] = false;
                }
                groups[questsGroup] = true;
                break;
            // Any other state is treated like Full here.
            default:
                foreach (var key in groupsKeys)
                {
                    groups[key] = true;
                }
                break;
        }

        StartCoroutine(TopPanelBridge.UIPanel.FillPositions());
    }

    /// <summary>
    /// When turning on, additionalPanel tweens out and friendPanel tweens in; turning off does the
    /// reverse. The friend group's list is replaced with the panel now shown, so later interface
    /// switches hide or show that panel. Does nothing if either panel is missing.
    /// </summary>
    public void SwitchFriendPanel()
    {
        if (!additionalPanel || !friendPanel)
        {
            return;
        }

        // Friend data is refreshed on every toggle, whether opening or closing.
        SocialNetworking.instance.UpdateFriendsData();

        var topFriendTween = additionalPanel.GetComponent<TweenPosition>();
        var addFriendTween = friendPanel.GetComponent<TweenPosition>();

        if (!friendPanelOn)
        {
            topFriendTween.PlayForward();
            addFriendTween.PlayReverse();
            friendPanelGroup.objects = new List<GameObject>{ friendPanel };
        }
        else
        {
            addFriendTween.PlayForward();
            topFriendTween.PlayReverse();
            friendPanelGroup.objects = new List<GameObject>{ additionalPanel };
        }

        friendPanelOn = !friendPanelOn;

        // Moves the stop button to local y -200 over 0.4 s when the panel has just turned on, and
        // back to -317 over 2 s when it has turned off.
        var stopButton = TopPanelBridge.UIPanel.GetStopButton();
        iTween.MoveTo(stopButton,
            friendPanelOn
                ? iTween.Hash("y", -200f, "islocal", true, "time", 0.4f)as Hashtable
                : iTween.Hash("y", -317f, "islocal", true, "time", 2f) as Hashtable
                );
    }

    #endregion

    #region Private methods
    
    /// <summary>
    /// Hiding plays each tween forward; showing plays it in reverse, back to the start saved by
    /// SaveDefaultPositions. Colliders switch before the objects move, and isHide stores the new
    /// state for SwitchInterface's next comparison.
    /// </summary>
    private void ShowGroup(Group group, bool show)
    {
        SwitchColliders(group.Name, show);

        group.isHide = !show;

        var objs = group.objects
            .Where(interfaceObject => interfaceObject != null)
            .Select(interfaceObject => interfaceObject.GetComponent<TweenPosition>())
            .Where(tween => tween != null);

        foreach (var tween in objs)
        {
            if (show)
            {
                tween.PlayReverse();
            }
            else
            {
                tween.PlayForward();
            }
        }
    }

    /// <summary>
    /// A name that matches none of these six cases toggles nothing, so a new group needs its own
    /// case here.
    /// </summary>
    private void SwitchColliders(string objectsName, bool isEnabled)
    {
        switch (objectsName)
        {
            case "coins":
                foreach (var coinsGroupCollider in _coinsGroupColliders)
                {
                    coinsGroupCollider.enabled = isEnabled;
                }
                break;
            case "slave":
                foreach (var slaveGroupCollider in _slaveGroupColliders)
                {
                    slaveGroupCollider.enabled = isEnabled;
                }
                break;
            case "exp":
                foreach (var expGroupCollider in _expGroupColliders)
                {
                    expGroupCollider.enabled = isEnabled;
                }
                break;
            case "friend":
                foreach (var friendPanelCollider in _friendPanelColliders)
                {
                    friendPanelCollider.enabled = isEnabled;
                }
                break;
            case "bottom":
                foreach (var bottomGroupCollider in _bottomGroupColliders)
                {
                    bottomGroupCollider.enabled = isEnabled;
                }
                break;
            case "quests":
                foreach (var questsGroupCollider in _questsGroupColliders)
                {
                    questsGroupCollider.enabled = isEnabled;
                }
                break;
        }
    }

    #endregion
}

/// <summary>
/// A named set of interface objects plus its current hidden flag, which starts false, meaning
/// shown.
/// </summary>
public class Group
{
    public Group(string name, IEnumerable<GameObject> objects)
    {
        Name = name;
        // Copies the given sequence into a new list; SwitchFriendPanel later replaces that list as
        // a whole.
        this.objects = new List<GameObject>(objects);
    }

    public String Name { get; set; }
    public List<GameObject> objects { get; set; }
    public bool isHide { get; set; }
}
