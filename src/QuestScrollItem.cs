/*
 * Quest scroll item
 * result contein methods
 * Initialize    - items of the scroller, need call in prefab
 * GetCharacterSprite - getting character sprite
 * CreateCommunicator - method for adding communicator sprite to the character
 * InvokedCheck - method of new quest checker, if quest new set on newLabel.
 * Click - onclick funkciton of all quest elemets in questsWindow
 * OnPress - if button pressd call take off camera
 */

using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class QuestScrollItem : MonoBehaviour
{

    #region variables

    public string questId;

    [SerializeField]
    private GameObject newLabel;

    [SerializeField]
    private UI2DSprite previewSprite;

    [SerializeField]
    private UISprite characterSprite;

    /// <summary>
    /// questData is this quest's JSON entry; missionData is its first mission, the only one this
    /// item reads.
    /// </summary>
    private JsonData questData;
    private JsonData missionData;

    #endregion


    #region Main

    /// <summary>
    /// Fills the row for one quest id. It picks a preview sprite from the first mission, lets the
    /// mission event override it, then sets the character portrait, and finally schedules the
    /// new-label check. The id must exist under quests in GameData and have at least one mission.
    /// </summary>
    public void Initialize(string qId)
    {
        questId = qId;
        questData = GameData.instance.jsonData["quests"][questId]; //  get items params by id, from Json
        missionData = questData["missions"][0];
        string character = questData["character"].ToString();

        // For quest 1462 only, owning material 3545 is reported to QuestManager as a stock add of
        // one.
        if (questId == "1462") //Fix storage
        {
            if (Stock.instance.CheckMaterial(3545))
                QuestManager.instance.CheckAction("stock", "add", "3545", 1);
        }

        // Preview order: the target sid's sprite, or for an Etherplant the sprite of the first key
        // in its outs map. Otherwise the first map entry's sprite is used, falling back to a scene
        // object named "<sid>(Clone)".
        if (missionData.Keys.Contains("target") && missionData["target"] != null) 
        {
            int sid = int.Parse(missionData["target"][0].ToString());

            int etherPlantProduceItem = 0;
            JsonData sel_item = GameData.instance.jsonData["storage"][sid.ToString()];
            if (sel_item.Keys.Contains("type") && sel_item["type"].ToString() == "Etherplant" && sel_item.Keys.Contains("outs"))
            {
                ICollection<string> keysShard = sel_item["outs"].Keys;
                string[] strShard = new string[keysShard.Count]; keysShard.CopyTo(strShard, 0);
                etherPlantProduceItem = int.Parse(strShard[0]);
            }

            previewSprite.sprite2D = SpriteManager.instance.GetSprite(etherPlantProduceItem != 0 ? etherPlantProduceItem.ToString() : sid.ToString());

        }
        else if (missionData["map"] != null)
        {
            int quest_item_sid = int.Parse(missionData["map"][0].ToString());

            Sprite temp_spr = SpriteManager.instance.GetSprite(quest_item_sid.ToString());
            if (temp_spr == null)
            {
                // GameObject.Find by clone name locates a placed instance in the scene, and its
                // child SpriteRenderer supplies the sprite.
                GameObject preview_obj = GameObject.Find(quest_item_sid + "(Clone)");
                if (preview_obj != null)
                {
                    temp_spr = preview_obj.GetComponentInChildren<SpriteRenderer>().sprite;
                }
            }

            previewSprite.sprite2D = temp_spr;
        }

        // The mission event can change the preview. "state" fills it only while it is still null,
        // while "visit" and "zone:" always replace it with fixed material sprites.
        if (missionData["event"] != null)
        {
            switch (missionData["event"].ToString())
            {
                case "state":
                    if (previewSprite.sprite2D == null && missionData["target"] != null && missionData["target"][0] != null)
                    {
                        string stateId = missionData["target"][0].ToString();

                       
                        previewSprite.sprite2D = SpriteManager.instance.GetSprite(stateId);

                    }

                    break;
                case "visit":

                    previewSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("chief_quest");
                    break;
                case "zone:":

                    previewSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("castle_new_territorySmall");
                    break;

            }
        }

        // Sizes the preview with the 47 by 47 box passed to MakeSpritePerfect.
        SpriteManager.MakeSpritePerfect(previewSprite, 47, 47);

        // Each character id sets a portrait name, offset and size. Id 7 reuses id 2's layout and
        // adds a communicator icon, ids 8–11 and 12–14 share layouts, and any other id leaves the
        // portrait untouched.
        switch (character)
        {
            case "1":
                characterSprite.spriteName = "TutoChief";
                characterSprite.transform.localPosition = new Vector3(-0.34f, 5.47f, 0f);
                characterSprite.SetDimensions(62, 79);
                break;
            case "2":
                characterSprite.spriteName = "TutoProf";
                characterSprite.transform.localPosition = new Vector3(5.28f, 10.00f, 0f);
                characterSprite.SetDimensions(108, 81);
                break;
            case "3":
                characterSprite.spriteName = "TutoGirl";
                characterSprite.transform.localPosition = new Vector3(-1.50f, 10.07f, 0f);
                characterSprite.SetDimensions(73, 83);
                break;
            case "4":
                characterSprite.spriteName = "TutoBoy";
                characterSprite.transform.localPosition = new Vector3(2.60f, 9.80f, 0f);
                characterSprite.SetDimensions(66, 80);
                break;
            case "5":
                characterSprite.spriteName = "TraderIco";
                characterSprite.transform.localPosition = new Vector3(0.00f, 4.00f, 0f);
                characterSprite.SetDimensions(97, 102);
                break;
            case "6":
                characterSprite.spriteName = "TutoSpirit";
                characterSprite.transform.localPosition = new Vector3(0.18f, 4.47f, 0f);
                characterSprite.SetDimensions(73, 73);
                break;
            case "7":
                characterSprite.spriteName = "TutoProf";
                characterSprite.transform.localPosition = new Vector3(5.28f, 10.00f, 0f);
                characterSprite.SetDimensions(108, 81);
                CreateCommunicator();
                break;
            case "15":
                characterSprite.spriteName = "EldestIco";
                characterSprite.transform.localPosition = new Vector3(1.00f, 24.00f, 0f);
                characterSprite.SetDimensions(89, 111);
                break;
            case "16":
                characterSprite.spriteName = "clioIcon";
                characterSprite.transform.localPosition = new Vector3(-1.30f, 8.00f, 0f);
                characterSprite.SetDimensions(88, 103);
                break;
            case "8":
            case "9":
            case "10":
            case "11":
                characterSprite.spriteName = "zikimund_icon";
                characterSprite.transform.localPosition = new Vector3(-1.30f, 11.00f, 0f);
                characterSprite.SetDimensions(88, 103);
                break;
            case "12":
            case "13":
            case "14":
                characterSprite.spriteName = "GirlPirate";
                characterSprite.transform.localPosition = new Vector3(-1.56f, 6f, 0f);
                characterSprite.SetDimensions(100, 100);
                break;
        }

        // Called by method name one second later, so renaming InvokedCheck stops the new-label
        // check without a compile error.
        Invoke("InvokedCheck", 1f);

    }

    /// <summary>
    /// Adds a child UISprite from the portrait's atlas, one depth above it so it draws on top, and
    /// mirrors it horizontally.
    /// </summary>
    private void CreateCommunicator()
    {
        GameObject comIco = NGUITools.AddChild(characterSprite.gameObject);
        UISprite komIco = comIco.AddComponent<UISprite>();
        comIco.transform.localPosition = new Vector3(-26.91f, -16.88f, 0);
        comIco.name = "CommIco";

        komIco.atlas = characterSprite.atlas;
        komIco.spriteName = "CommIco";

        komIco.depth = characterSprite.depth + 1;
        komIco.SetDimensions(38, 47);
        komIco.flip = UIBasicSprite.Flip.Horizontally;
    }

    public UISprite GetCharacterSprite()
    {
        return characterSprite;
    }

    /// <summary>
    /// Shows newLabel while QuestManager reports the quest as new, and hides it otherwise.
    /// </summary>
    private void InvokedCheck()
    {
        NGUITools.SetActive(newLabel, QuestManager.instance.CheckIfNew(questId));
    }
    #endregion


    #region Events

    /// <summary>
    /// NGUI press callback that passes the press state straight to EnableDisableCamera.
    /// </summary>
    void OnPress(bool isDown)
    {
        MainCameraController.instance.EnableDisableCamera(isDown);
    }

    /// <summary>
    /// Does nothing if a QuestWindow is already queued, so repeated taps queue only one window.
    /// Otherwise it queues one with this quest id.
    /// </summary>
    public void Click()
    {
        if (WindowManager.instance.IsWindowInQueue<QuestWindow>())
        {
            return;
        }

        SoundManager.Instance.PlaySingle("Click");
        Hashtable args = new Hashtable()
        {
            {"questId", questId}
        };
        WindowManager.instance.AddWindowToQueue<QuestWindow>(WindowPriority.OverOtherWindows, args);
    }
    #endregion
}
