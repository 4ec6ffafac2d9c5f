/*
 * Shows the travel map of territories with an opening animation and a button that either upgrades
 * the picked unit or goes home. OpenWindow reads optional params to mark or relabel one territory,
 * hides territories whose quests the player lacks, then animates the frame. It also schedules
 * OpenIconsTween half a second later, which hides the main camera's view and pops in the icons.
 * CloseWindow undoes this: it unloads the map sprite, restores the camera mask and puts the frame
 * parts back at the positions the next open starts from. Scene "1" decides what the upgrade button
 * does and whether it is shown at all.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class TravelWindow : Window
{

    public UILabel titleLabel;

    public GameObject topElement;
    public GameObject bottomElement;
    public GameObject backElement;
    public GameObject[] travelElement;
    public GameObject[] backPanels;
    public GameObject upgradeButton;
    public UILabel upgradeLabel;

    public List<TerritoryItem> territories;

    public UI2DSprite map1_Sprite;
    private Sprite loadedSprite;

    Dictionary<string, int> zoneOpenLevel;

    void Start()
    {
        Translate();
    }

    /// <summary>
    /// The button caption depends on whether the active scene is "1", the same test
    /// OpenUpgradeWindow uses to choose its action.
    /// </summary>
    void Translate()
    {
        titleLabel.text = Lang.localeDictionary["flash:1432116737753"];

        upgradeLabel.text = (SceneManager.GetActiveScene().name == "1") ? Lang.localeDictionary["flash:1393580216438"] : Lang.localeDictionary["flash:1382952379764"];
    }

    public void OpenUpgradeWindow()
    {
        SoundManager.Instance.PlaySingle("Click");

        // In scene "1" the construct window opens for the unit RaycastThrow last picked, fed with
        // that unit's "devel" storage data. Elsewhere, friend data is cleared when visiting a
        // friend. A TravelLoadWindow is then queued with island "1" and the load of territory "1"
        // starts.
        if (SceneManager.GetActiveScene().name == "1")
        {
            Unit currentUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
            JsonData storage = GameData.instance.jsonData["storage"][currentUnit.sid];
            Hashtable contentParams = new Hashtable()
            {
                {"data",storage["devel"]},
                {"currentUnit", currentUnit}
            };
            WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Normal, contentParams);
            CloseWindow(false);
        }
        else
        {
            if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
            {
                FriendData.instance.ClearFriendData();
            }
            Hashtable contentParams = new Hashtable()
            {
                {"islandId", "1"}
            };
            WindowManager.instance.AddWindowToQueue<TravelLoadWindow>(WindowPriority.Normal, contentParams);
            TravelManager.instance.LoadTerritory("1");
            CloseWindow(false);
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        // The base receives null whatever the caller passed; the params are read only here.
        base.OpenWindow(id, null);

        string terrToFind = string.Empty;

        if (contentParams != null && contentParams.ContainsKey("territorySidToFind"))
        {
            terrToFind = contentParams["territorySidToFind"] as string;
            foreach (TerritoryItem item in territories)
            {
                if (item.sid == terrToFind)
                {
                    item.SwitchTerritoryHelp();
                }
            }
        }

        // Finds the territory whose sid matches the "title" param, writes its storage title into
        // its first child label and then disables that label. The loop stops at the first match.
        if (contentParams != null && contentParams.ContainsKey("highlight"))
        {
            foreach (TerritoryItem item in territories)
            {
                if (item.sid == contentParams["title"] as string)
                {
                    UILabel title = item.gameObject.GetComponentInChildren<UILabel>();
                    title.text = GameData.instance.jsonData["storage"][item.sid]["title"].ToString();
                    title.enabled = false;
                    break;
                }
            }
        }

        CheckHidenTerrirories();
        NGUITools.SetActive(upgradeButton, SceneManager.GetActiveScene().name != "1");

        // Any iTween still on this window is removed before new tweens start. The back panel
        // scales up from zero over 0.5 s. The top and bottom bars slide from the positions
        // CloseWindow set to y 323 and -315 over 1 s. Icons are timed to the end of the scale.
        Destroy(GetComponent<iTween>());
        iTween.ScaleFrom(backElement.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));

        iTween.MoveTo(topElement.gameObject, iTween.Hash("islocal", true, "y", 323f, "movetopath", true, "time", 1f));
        iTween.MoveTo(bottomElement.gameObject, iTween.Hash("islocal", true, "y", -315f, "movetopath", true, "time", 1f));
        Invoke("OpenIconsTween", 0.5f);
        SetSprite();
    }

    /// <summary>
    /// Picks the territories whose sid contains each marker string. If several match, the last one
    /// wins. Each is shown only while one of its listed quest ids is in questDataDictionary, or in
    /// openQuests for the first one. Both items must exist in territories for the SetActive calls.
    /// </summary>
    private void CheckHidenTerrirories()
    {
        TerritoryItem zoomOutTerritory = null;
        TerritoryItem moneyCanyonTerritory = null;

        foreach (var item in territories)
        {
            if (item.sid.Contains("2939"))
            {
                zoomOutTerritory = item;
            }

            if (item.sid.Contains("3478"))
            {
                moneyCanyonTerritory = item;
            }
        }

        if (QuestManager.instance.questDataDictionary.ContainsKey("1260") ||
            QuestManager.instance.openQuests.ContainsKey("1260") ||
            QuestManager.instance.questDataDictionary.ContainsKey("1232") ||
            QuestManager.instance.openQuests.ContainsKey("1232"))
        {
            zoomOutTerritory.gameObject.SetActive(true);
        }
        else
        {
            zoomOutTerritory.gameObject.SetActive(false);
        }

        if (QuestManager.instance.questDataDictionary.ContainsKey("1204") ||
            QuestManager.instance.questDataDictionary.ContainsKey("1422") ||
            QuestManager.instance.questDataDictionary.ContainsKey("1424") ||
            QuestManager.instance.questDataDictionary.ContainsKey("1425"))
        {
            moneyCanyonTerritory.gameObject.SetActive(true);
        }
        else
        {
            moneyCanyonTerritory.gameObject.SetActive(false);
        }
    }

    private void SetSprite()
    {
        loadedSprite = Resources.Load<Sprite>("BigSprites/TravelSprites/map_1sm");
        map1_Sprite.sprite2D = loadedSprite;
    }

    /// <summary>
    /// Restores the full culling mask that OpenIconsTween set to 0. The bars go back to y 445 and
    /// -450 so the next open's MoveTo slides them in again, and icon sprites and labels are hidden
    /// and blanked until the next pop-in.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        map1_Sprite.sprite2D = null;
        Resources.UnloadAsset(loadedSprite);
        base.CloseWindow(CascadeClose);
        Camera.main.cullingMask = -1;
        ClearObjects();
        topElement.transform.localPosition = new Vector3(0, 445, 0);
        bottomElement.transform.localPosition = new Vector3(0, -450, 0);
        foreach (GameObject item in travelElement)
        {
            item.GetComponent<UISprite>().enabled = false;
            item.GetComponentInChildren<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Culling mask 0 makes the main camera render no layers while the map is up. The back panel is
    /// snapped to full scale in case its ScaleFrom has not finished. Each icon then pops from zero
    /// scale with an elastic ease over 0.8 s.
    /// </summary>
    public void OpenIconsTween()
    {
        Camera.main.cullingMask = 0;
        if (backElement.gameObject.transform.localScale.x < 1f)
        {
            backElement.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        foreach (GameObject item in travelElement)
        {
            item.GetComponent<UISprite>().enabled = true;
            item.GetComponentInChildren<UILabel>().enabled = true;
            iTween.ScaleFrom(item.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.8f));
        }
    }

	/// <summary>
	/// A zone counts as open only when its storage entry has no "charge" key and
	/// WorldManager.openZones holds its id. The id must parse as an int.
	/// </summary>
	public bool CheckIfZoneOpened(string zoneId)
	{
		bool arrowNotOffured = !GameData.instance.jsonData["storage"][zoneId].Keys.Contains("charge");

		return arrowNotOffured && WorldManager.instance.openZones.Contains(int.Parse(zoneId));
	}

    /// <summary>
    /// Waits one frame, then takes the keys of the first entry under
    /// storage["765"]["devel"]["open"] as the set of open zones. Each territory is told to open or
    /// close by whether its sid is one of those keys.
    /// </summary>
    System.Collections.IEnumerator OpenZones()
    {
        yield return new WaitForEndOfFrame();
        zoneOpenLevel = new Dictionary<string, int>();
        JsonData data = GameData.instance.jsonData["storage"][(765).ToString()]["devel"]["open"];
        var keys = data[0].Keys;
        foreach (string o in keys)
        {
            zoneOpenLevel.Add(o, 1);
        }
        foreach (TerritoryItem territory in territories)
        {
            territory.OpenCloseZone(zoneOpenLevel.ContainsKey(territory.sid));
        }
    }
}
