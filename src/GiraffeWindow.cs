/*
 * Lets the player trade required materials for one reward object, using the storage entry given by
 * the "sid" parameter. OpenWindow sets sid and then calls Initialization. That method reads the
 * entry, fills the labels, builds needMaterials and one GiraffeItem row for each material. It then
 * enables the take button only if every row reports isActive. Collect removes the materials, adds
 * the reward and closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;


public class GiraffeWindow : Window
{
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel description;
    [SerializeField]
    private UI2DSprite targetSprite;

    [SerializeField]
    private UIButton take;

    private int sid;
    private Dictionary<int, int> needMaterials;

    [SerializeField]
    private GameObject itemPrefab;

    public UILabel HelpLabel, decorName, decorDescription, okButtonLablel;

    private int rewardSid;
    private JsonData data;

    protected override void Initialization()
    {
        // sid must be set before this runs, because it selects the storage entry.
        data = GameData.instance.jsonData["storage"][sid.ToString()];
        SetLocales();

        needMaterials = new Dictionary<int, int>();
        int i = 0;
        // Each material key is paired with the needMaterials value at the same position i.
        foreach (var key in data["needMaterials"].Keys)
        {
            needMaterials.Add(int.Parse(key.ToString()), int.Parse(data["needMaterials"][i].ToString()));
            i++;
        }

        InitItem();

        // Only the first key under "objects" is used as the reward sid.
        rewardSid = int.Parse(data["objects"].Keys.First());
        targetSprite.sprite2D = SpriteManager.instance.GetSprite(rewardSid.ToString());
    }

    private void SetLocales()
    {
        // Only sids 3557 and 3558 get their own help text; any other sid uses the default.
        switch (sid)
        {
            case 3557:
                HelpLabel.text = Lang.localeDictionary["flash:1528276257501"];
                break;
            case 3558:
                HelpLabel.text = Lang.localeDictionary["flash:1528276766591"];
                break;
            default:
                HelpLabel.text = Lang.localeDictionary["flash:15282767665915"];
                break;
        }

        okButtonLablel.text = Lang.localeDictionary["flash:1528277382666"];
        decorName.text = data["title"].ToString();
        decorDescription.text = data["description"].ToString();
    }

    private void InitItem()
    {
        foreach (var item in needMaterials)
        {
            GameObject itemObject = NGUITools.AddChild(grid, itemPrefab);
            GiraffeItem giraffeItem = itemObject.GetComponent<GiraffeItem>();
            giraffeItem.Initialization(item.Key.ToString(), item.Value.ToString());
            objectsToClear.Add(itemObject);
        }
        
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        uiGrid.Reposition();

        Collider buttonCollider = take.GetComponent<Collider>();
        
        // The button is disabled by both its collider and its visual state, so it can't be clicked
        // while greyed out.
        if (!ActiveButton())
        {
            buttonCollider.enabled = false;
            take.SetState(UIButtonColor.State.Disabled, true);
        }
        else
        {
            buttonCollider.enabled = true;
            take.SetState(UIButtonColor.State.Normal, true);
        }
    }
    
    public void Collect()
    {
        Stock.instance.RemoveAllFromStock(needMaterials);
        // Exactly one of the reward object is added, whatever the entry lists as its count.
        Stock.instance.Add(rewardSid, 1);
        SceneBonusLoader.HighlightItem(sid);
        CloseWithSound();
    }

    private bool ActiveButton()
    {
        // Every tracked object must carry a GiraffeItem. With no materials the loop finds nothing
        // and the button is enabled.
        foreach (var item in objectsToClear)
        {
            if (!item.GetComponent<GiraffeItem>().isActive)
            {
                return false;
            }
        }
        
        return true;
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        sid = int.Parse(contentParams["sid"].ToString());
        Initialization();
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        ClearObjects();
        // Always closes in cascade mode, whatever the caller passed.
        CascadeClose = true;
        base.CloseWindow(CascadeClose);
    }
}
