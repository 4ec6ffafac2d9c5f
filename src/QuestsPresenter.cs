/*
 * Keeps a scrollable NGUI grid of quest items in step with QuestManager's open quests.
 * UpdateQuestScroll destroys items whose quest is no longer open, adds items for new open quests
 * that belong to the current world, moves story quests to the top with a fixed icon, and then
 * toggles the arrow buttons. Layout is redone one frame later by a coroutine, which also sets the
 * arrows from the scrollbar value. Mission-complete events from QuestManager are passed on only
 * for quests that have an item in the grid, with that item attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class QuestsPresenter : MonoBehaviour {
    public UIGrid questsGrid;
    public UIScrollView scroll;
    public GameObject questScrollItemPrefab;
    public GameObject[] questButtons;

    private List<QuestScrollItem> _questScrollItems;
    /// <summary>
    /// Created on first access, so callers that go through this property never see null.
    /// </summary>
    private List<QuestScrollItem> QuestScrollItems {
        get { return _questScrollItems ?? ( _questScrollItems = new List<QuestScrollItem>() ); }
    }

    /// <summary>
    /// True when the grid holds more items than fit on screen, e.g. 5 items with BothVisibleItems
    /// 4; this drives the arrows and whether scrolling is enabled.
    /// </summary>
    public bool MoreBothVisibleItems {
        get { return _questScrollItems.Count > BothVisibleItems; }
    }

    /// <summary>
    /// Name given to the next new item; it counts down, so items are named "200", "199" and so on
    /// in the order they are added.
    /// </summary>
    private int sortingQuestName = 200;

    public int BothVisibleItems = 4;

    public event EventHandler<MissionEventArgs> MissionCompleteEvent;
    public event EventHandler<QuestEventArgs> QuestItemAddEvent;
    protected void Awake() {        
        QuestManager.instance.MissionCompleteEvent += missionsHandler;
    }

    protected void OnDestroy() {
        if (QuestManager.instance != null) {
            QuestManager.instance.MissionCompleteEvent -= missionsHandler;
        }
    }
    
    public bool IsQuestScrollItemsLessTwo() {
        return QuestScrollItems.Count < 2;
    }
    
    /// <summary>
    /// Does nothing in the friend world. Items are only added or removed here, so calling it again
    /// with unchanged quests leaves the grid as it is apart from repositioning.
    /// </summary>
    public void UpdateQuestScroll() {
        var openQuests = QuestManager.instance.openQuests;
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD) {
            return;
        }
        
        JsonData quests = GameData.instance.jsonData["quests"];
            
        questsGrid.Reposition();
        questsGrid.repositionNow = true;
        scroll.ResetPosition();
            
        // Removal enumerates a copy, so QuestScrollItems can be changed inside the loop without
        // breaking the enumeration.
        var items = new List<QuestScrollItem>(QuestScrollItems);
        var listToRemove = items.Where(item => !openQuests.ContainsKey(item.questId));
        foreach (var itemToRemove in listToRemove) {
            QuestScrollItems.Remove(itemToRemove);
            Destroy(itemToRemove.gameObject);
        }

        // currentWorldName must parse as an integer; it is compared with the quest's "dream"
        // entries.
        var curWorldIndex = int.Parse( WorldManager.instance.currentWorldName );
        // Lazy query over openQuests: only quests without an item yet get one.
        var newOpenQuests = openQuests
            .Where(pair => !QuestScrollItems.Exists(item => item.questId.Equals(pair.Key)));
        
        foreach (var pair in newOpenQuests) {
            // Open quests missing from the quest table are skipped rather than shown.
            if (!quests.Keys.Contains(pair.Key)) {
                continue;
            }
            
            var isNeedTipForLand = false;
            // With no "dream" entry, the quest is shown in the main and tutorial worlds.
            if (quests[pair.Key]["dream"] == null || quests[pair.Key]["dream"].ToString() == string.Empty){
                if ( WorldManager.instance.worldState == WorldState.MAIN_WORLD || WorldManager.instance.worldState == WorldState.TUTORIAL 
                    || WorldManager.instance.worldState == WorldState.FRIEND_WORLD ){
                    isNeedTipForLand = true;
                    
                }
            }
            // With a "dream" list, the quest is shown only if one entry equals the current world
            // index, e.g. dream [2, 3] in world "3".
            if ( quests[pair.Key]["dream"] != null && quests[pair.Key]["dream"].ToString() != string.Empty ){
                for ( var j = 0; j < quests[pair.Key]["dream"].Count; j++ ){
                    if ( int.Parse (quests[pair.Key]["dream"][j].ToString()) == curWorldIndex ){
                        isNeedTipForLand = true;
                    }
                }
            }
            // if the quest isn't present in the scroll and it is a quest for our current world(island number as a tip theme for the quest)
            if ( isNeedTipForLand  ) {
                GameObject newQuestScrollItemObject = NGUITools.AddChild(questsGrid.gameObject, questScrollItemPrefab);
                var questScrollItem = newQuestScrollItemObject.GetComponent<QuestScrollItem>();
                questScrollItem.Initialize(pair.Key);
                questScrollItem.name = sortingQuestName.ToString();
                sortingQuestName--;
                QuestScrollItems.Add(questScrollItem);
             
                // New items go to the top of the grid, so the newest quest is shown first.
                questScrollItem.transform.SetAsFirstSibling();
                if (QuestItemAddEvent != null) {
                    QuestItemAddEvent(this, new QuestEventArgs{QuestID = pair.Key,Item = questScrollItem.gameObject });
                }
            }
        }
        
        // Runs after the new items are placed so story quests end up above them.
        UpdateStoryQuestScrollItems();
        
        foreach (var button in questButtons) {
            NGUITools.SetActive(button, MoreBothVisibleItems);
        }        
        if (QuestScrollItems.Count > 0) {
            StartCoroutine(QuestGridReposition());
        }
    }
    
    private void UpdateStoryQuestScrollItems() {
        // Reads each item's quest type from the quest table, so every item's questId must still be
        // a key there.
        var storyQuests = QuestScrollItems.Where(item => GameData.instance.jsonData["quests"][item.questId]["type"].ToString().Equals(QuestType.Story));
        foreach (var storyQuest in storyQuests) {
            storyQuest.transform.SetAsFirstSibling();
            var sprite = storyQuest.GetCharacterSprite();
            sprite.spriteName = "MiraIcon";
            sprite.width = 110;
            sprite.height = 102;
        }
    }

    /// <summary>
    /// Waits a frame so the grid sees the new or destroyed children, then waits again before
    /// reading the scrollbar value that the reset produces.
    /// </summary>
    IEnumerator QuestGridReposition() {
        yield return new WaitForEndOfFrame();
        questsGrid.Reposition();
        scroll.ResetPosition();
        yield return new WaitForEndOfFrame();
        UpdateQuestScrollArrows(scroll.verticalScrollBar.value);
        scroll.enabled = MoreBothVisibleItems;
    }

    /// <summary>
    /// Value runs from 0 at the top to 1 at the bottom: at 0 with 5 items only the down arrow
    /// shows; both hide when all items fit.
    /// </summary>
    public void UpdateQuestScrollArrows(float value) {
        var showUp = value > 0.01f && QuestScrollItems.Count > BothVisibleItems;
        var showDown = value < 0.99f && QuestScrollItems.Count > BothVisibleItems;
        NGUITools.SetActive(questButtons[0], showUp);
        NGUITools.SetActive(questButtons[1], showDown);
    }

    /// <summary>
    /// Forwards only when someone listens and the quest has an item in the grid; the item's
    /// GameObject is put on the args before they are passed on.
    /// </summary>
    private void missionsHandler(object sender, MissionEventArgs e) {
        if (MissionCompleteEvent != null) {
            var questItem = QuestScrollItems.FirstOrDefault(qi => qi.questId == e.QuestID);
            if (questItem != null) {
                e.Item = questItem.gameObject;
                MissionCompleteEvent(this, e);
            }
        }
    }
}
