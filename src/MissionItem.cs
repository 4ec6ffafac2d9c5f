/*
 * Shows one mission row of a quest. Init reads the mission JSON and the current count from
 * QuestManager.openQuests. It fills the progress label and icon, sets up the skip button, and
 * collects the unit sids for tweening. The skip button either exchanges the mission's target item
 * from stock or pays a price, with gems going through a confirm window. Both paths end in
 * TryFinishQuest, which adds to the count and hands the quest to QuestManager for completion. Help
 * passes the mission's event, controller and find value to SearchUnitModule and closes the quest
 * window.
 */
using System.Collections.Generic;
using CustomLogger;
using LitJson;
using SearchUnit;
using UnityEngine;

public class MissionItem : MonoBehaviour, IMissionItem
{
	[SerializeField] private UILabel buttonSkipLabel;
	[SerializeField] private GameObject buttonSkip;
	[SerializeField] private UILabel buttonSkipPrice;
	[SerializeField] private GameObject inProgress;
	[SerializeField] private GameObject complete;
    [SerializeField] private GameObject buttonHelp;
    [SerializeField] private UILabel itemNeedHave;
    [SerializeField] private UILabel description;
    [SerializeField] private UISprite backing;
    [SerializeField] private UI2DSprite sprite;
    [SerializeField] private UI2DSprite buttonSkipSprite;
    [SerializeField] private UIFont mainFont;
    [SerializeField] private UIFont storyFont;

    /// <summary>
    /// JSON node of this mission under quests/&lt;questId&gt;/missions/&lt;missionId&gt;.
    /// </summary>
    private JsonData data;
    /// <summary>
    /// Unit sids from the mission's "map" list, or else its "target" list; null when the mission
    /// has neither.
    /// </summary>
    private List<int> tweenUnitSid;
    
    private int questId;
    private int missionId;
    /// <summary>
    /// Skip currency and price set by SetSkipButton and read when the skip button is pressed.
    /// </summary>
    private int _skipSid;
    private int _skipCount;
    private int need;
    private int have;
    private int find;
    private int _sid;
    
    public int GetSid() {
        return _sid;
    }

    public int GetQuestId()
    {
        return questId;
    }

    public List<int> GetTweenUnitSid()
    {
        return tweenUnitSid;
    }

    public int GetMissionId()
    {
        return missionId;
    }

    public UIButton GetUIButton() {
        return buttonHelp.GetComponent<UIButton>();
    }

    public void Init(int qId, int mId) {
        questId = qId;
        // Mission keys are one-based, so index 0 reads mission "1". The same number indexes
        // missionAndCount.
        missionId = mId + 1;
        data  = GameData.instance.jsonData["quests"][qId.ToString()]["missions"][missionId.ToString()];
        find = int.Parse(data["find"].ToString());

        have = QuestManager.instance.openQuests[qId.ToString()].missionAndCount[missionId];
        need = int.Parse(data["need"].ToString());
        // Progress is capped at need. Example: have 7, need 5 shows "5/5" and the complete mark.
        if (have >= need) 
        {
            have = need;
            NGUITools.SetActive(complete, true);
            NGUITools.SetActive(inProgress, false);
        }
        else
        {
            NGUITools.SetActive(complete, false);
            NGUITools.SetActive(inProgress, true);
        } 

        itemNeedHave.text = have + "/" + need;
        description.text = data["title"].ToString();

        // For a Plant target, the icon is the first non-currency key of its "outs". When there are
        // no outs, res stays 0 and the target's own sprite is used.
        if (data["target"] != null)
        {
            _sid = int.Parse(data["target"][0].ToString());

            var res = 0;
            var json = GameData.instance.jsonData["storage"][_sid.ToString()];
            if (json.Keys.Contains("type") 
                && json["type"].ToString() == "Plant" 
                && json.Keys.Contains("outs"))
            {
                var keys = json["outs"].Keys;
                foreach (var key in keys)
                {
                    res = int.Parse(key);
                    if (Stock.IsCurrency(res)) continue;
                    break;
                }
            }
            sprite.sprite2D = SpriteManager.instance.GetSprite(res != 0 ? res.ToString() : _sid.ToString());
        }
        else if (data["map"] != null)
        {
            _sid = int.Parse(data["map"][0].ToString());
            var loadedSprite = SpriteManager.instance.GetSprite(_sid.ToString());
            if(loadedSprite == null)
            {
                var sId = GameObject.Find(_sid + "(Clone)");
                if (sId != null)
                    loadedSprite = sId.GetComponentInChildren<SpriteRenderer>().sprite;
            }
            sprite.sprite2D = loadedSprite;
        }
        // "vist" and "zone" always replace the icon. "state" fills it only if it is still empty.
        if (data["event"] != null) {
            var eventType = data["event"].ToString();
            switch (eventType) {
                case "state":
                    if (sprite.sprite2D == null && data["target"] != null && data["target"][0] != null)
                    {
                        var container = data["target"][0].ToString();
                        sprite.sprite2D = SpriteManager.instance.GetSprite(container);
                    }
                    break;
                case "vist":
                    sprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("chief_quest");
                    break;
                case "zone":
                    sprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("castle_new_territorySmall");
                    break;
            }
        }
        
        // Runs after have and _sid are set, because the skip rules depend on both.
        SetSkipButton();

        if (data.Keys.Contains("map") && data["map"] != null)
        {
            tweenUnitSid = JsonMapper.ToObject<List<int>>(data["map"].ToJson());
            if (tweenUnitSid.Count > 0) return;
            for (var i = 0; i < data["map"].Count; i++)
            {
                tweenUnitSid.Add(int.Parse(data["map"][i].ToString()));
            }
        }
        else if (data["target"] != null)
        {
            tweenUnitSid = JsonMapper.ToObject<List<int>>(data["target"].ToJson());
        }
    }

    /// <summary>
    /// Rereads the count after a skip, capped at need.
    /// </summary>
    private void UpdateMissionItem()
    {
        have = QuestManager.instance.openQuests[questId.ToString()].missionAndCount[missionId];
        if (have > need) have = need;
        itemNeedHave.text = have + "/" + need;
    }

    /// <summary>
    /// Story quests get purple backings and outlined labels. All other quests reset these effects
    /// to none.
    /// </summary>
    public void SwitchStyle(string type)
    {
        if (type == QuestType.Story)
        {
            buttonHelp.GetComponent<UISprite>().spriteName = "SimpleRibbonPurple";
            backing.spriteName = "ItemBackingPurple";
            description.effectStyle = UILabel.Effect.Outline8;
            description.effectDistance = new Vector2(1.5f, 1.5f);
            description.effectColor = new Color32(65, 18, 135, 255);
            description.color = Color.white;
            itemNeedHave.bitmapFont = storyFont;
            itemNeedHave.spacingX = -3;
            itemNeedHave.effectStyle = UILabel.Effect.Outline8;
            itemNeedHave.effectDistance = new Vector2(1.3f, 1.3f);
            itemNeedHave.effectColor = new Color32(65, 18, 135, 255);
        }
        else
        {
            buttonHelp.GetComponent<UISprite>().spriteName = "SimpleRibbon";
            backing.spriteName = "ItemBacking";
            description.effectStyle = UILabel.Effect.None;
            itemNeedHave.bitmapFont = mainFont;
            itemNeedHave.spacingX = -10;
            itemNeedHave.effectStyle = UILabel.Effect.None;
        }
    }

    public void ShowItemTip() {
        var tweenScale = buttonSkip.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.PlayForward();
    }

    /// <summary>
    /// A "gift" mission with the "stock" controller, where the player holds the target item,
    /// becomes an exchange costing min(held, need). Example: holding 3 of 5 costs 3. Otherwise the
    /// price comes from "skip". A zero price on an unfinished mission hides the button and widens
    /// the description into the freed space.
    /// </summary>
    private void SetSkipButton() {
        if (GetEvent() == "gift" && GetController() == "stock" && Stock.instance.CheckMaterial(_sid))
        {
            _skipSid = _sid;
            _skipCount = Mathf.Min(Stock.instance.GetMaterialCount(_sid), need);
            buttonSkipLabel.text = Lang.localeDictionary["flash:1427966073897"]; //Achievement exchange
            buttonSkip.GetComponent<UISprite>().color = new Color32(103, 224, 80, 255);
        }
        else
        {
            _skipSid = 27;
            _skipCount = string.IsNullOrEmpty(data["skip"].ToString()) ? 0 : int.Parse(data["skip"].ToString());
            buttonSkipLabel.text = Lang.localeDictionary["flash:1429716360253"]; //Achievement skip
            buttonSkip.GetComponent<UISprite>().color = Color.white;
            if (_skipCount <= 0 && have < need)
            {
                NGUITools.SetActive(buttonSkip, false);
                description.width = 360;
                description.gameObject.transform.localPosition = new Vector2(158, description.gameObject.transform.localPosition.y);
            }
            else
            {
                description.width = 246;
                description.gameObject.transform.localPosition = new Vector2(105, description.gameObject.transform.localPosition.y);
            }
        }
        buttonSkipPrice.text = _skipCount.ToString();
        buttonSkipSprite.sprite2D = SpriteManager.instance.GetSprite(_skipSid.ToString());
    }

    public void Help()
    {
        SoundManager.Instance.PlaySingle("Click");
        var evt = GetEvent();
        var controller = GetController();
        DebugLogger.Log(this, "Event: " + evt);
        DebugLogger.Log(this, "Controller: " + controller);
        DebugLogger.Log(this, "Find: " + find);
        SearchUnitModule.Instance.HelpSwitcher(this, evt, find, controller);
        WindowManager.instance.GetWindow<QuestWindow>().CloseWindow();
    }

    /// <summary>
    /// The count is saved before SetSkipButton, because SetSkipButton recomputes _skipCount from
    /// the reduced stock.
    /// </summary>
    public void OnSkipButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");

        if (_skipSid == Sid.Gem) {
            if (Stock.instance.GetMaterialCount(Sid.Gem) < _skipCount)
                WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
            else
                WindowManager.instance.helper.OpenConfirmWindow(ConfirmedSkip, Sid.Gem, _skipCount);
        }
        else 
        {
            if (!Stock.instance.Take(_skipSid, _skipCount)) return;
            var count = _skipCount;
            SetSkipButton();
            TryFinishQuest(count);
        }
    }

    /// <summary>
    /// Adds 1000 to the count, which completes any mission whose need is at most that.
    /// </summary>
    public void ConfirmedSkip() {
        var stat = new StatData
        {
            StatType = StatisticType.actions,
            Controller = "quests",
            Action = "skip"
        };

        if (!Stock.instance.Take(_skipSid, _skipCount, stat)) return;
        TryFinishQuest(1000);
    }

    /// <summary>
    /// The quest entry is removed and added again so questDataDictionary holds the current open
    /// quest object. If the quest is still open after CheckQuestComplete, the row shows as
    /// complete; otherwise the quest window closes.
    /// </summary>
    private void TryFinishQuest(int missionCount)
    {
        var qId = questId.ToString();
        var openQuest = QuestManager.instance.openQuests[qId];
        openQuest.missionAndCount[missionId] += missionCount;
        UpdateMissionItem();
        if (openQuest.missionAndCount[missionId] < need) return;
        QuestManager.instance.questDataDictionary.Remove(qId);
        QuestManager.instance.questDataDictionary.Add(qId, QuestManager.instance.openQuests[qId]);
        var list = new List<string> { qId };
        QuestManager.instance.CheckQuestComplete(list);
        if (QuestManager.instance.openQuests.ContainsKey(qId))
        {
            NGUITools.SetActive(complete, true);
            NGUITools.SetActive(inProgress, false);
        } 
        else
        {
            WindowManager.instance.GetWindow<QuestWindow>().CloseWindow();
        }
    }

    /// <summary>
    /// Handler for Window.OnCloseWindow; it unsubscribes itself so it runs once per subscription.
    /// </summary>
    public void CloseSimpleWindow(Window wnd, bool CascadeClose)
    {
        Helper.ItemDoubleHelp(int.Parse(data["target"][0].ToString()).ToString());

        Window.OnCloseWindow -= CloseSimpleWindow;
    }

    public JsonData GetJsonData() {
        return data;
    }

    /// <summary>
    /// GetEvent and GetController return an empty string when the key is absent.
    /// </summary>
    private string GetEvent() {
        var eventSet = string.Empty;
        if (data.Keys.Contains("event")) {
            eventSet = data["event"].ToString();
        }
        return eventSet;
    }

    private string GetController()
    {
        var controller = string.Empty;
        if (data.Keys.Contains("controller")) {
            controller = data["controller"].ToString();
        }
        return controller;
    }

    public int GetHave() {
        return have;
    }
}
