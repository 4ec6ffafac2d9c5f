/*
 * Presents an update announcement: a header image, a title and description from the passed JSON,
 * and a horizontally scrolling row of newly added items. OpenWindow hands
 * contentParams["initData"] to Initialize. Initialize filters the JSON's item keys against game
 * storage, creates one UpdateWindowItem per remaining sid, and decides whether scrolling and
 * arrows are needed. ScrollLeft and ScrollRight move the scroll bar value, and UpdateScrollArrows
 * hides the arrow at each end. The header sprite is loaded from Resources in Initialize and
 * unloaded in CloseWindow.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class UpdateNewsWindow : Window {
    [SerializeField] private GameObject leftArrow = null;
    [SerializeField] private GameObject rightArrow = null;
    [SerializeField] private GameObject itemPref = null;
    [SerializeField] private UI2DSprite headSprite = null;
    [SerializeField] private UILabel okButton = null;
    [SerializeField] private UILabel description = null;
    [SerializeField] private UILabel titleLabel = null;
    [SerializeField] private UIScrollView scroll = null;

    private Sprite loadedSprite;

    private List<string> openItems;

    private int itemsCount;


    private void Start() {
        okButton.text = Lang.localeDictionary["flash:1382952380298"];
    }

    public void Initialize(JsonData data) {
        loadedSprite = Resources.Load<Sprite>("BigSprites/Other/PetUpdate");
        headSprite.sprite2D = loadedSprite;
        titleLabel.text = Lang.localeDictionary["flash:1416321797303"] + ": \"" + data["title"] + "\"";
        var storageData = GameData.instance.jsonData["storage"];
        string tempDescriptionString = data["description"].ToString();
        // "&" in the description marks a line break, so "A&B" shows as A and B on two lines.
        string localDescriptionString = tempDescriptionString.Replace("&", "\n");
        description.text = localDescriptionString;
        openItems = new List<string>();
        // Item keys missing from storage are only logged here; the query below skips them.
        foreach (string key in data["items"].Keys.Select(key => key)) {
            if (!storageData.Keys.Contains(key)) {
                Debug.Log(key);
            }
        }
        // Keeps keys that exist in storage, are not sid 3653, have a type outside the excluded
        // list and have a visible field other than "0". The order follows the JSON keys.
        foreach (var key in data["items"].Keys.Where(key => storageData.Keys.Contains(key)).Select(key => new {
            key,
            updateItem = storageData[key]
        }).Select(a => new {
            a,
            itemType = a.updateItem["type"].ToString()
        }).Where(a => a.itemType != "Material" &&
            a.itemType != "Collection" &&
            a.itemType != "Guardian" &&
            a.itemType != "Energy" &&
            a.itemType != "Craft" &&
            a.a.key != "3653" &&
            a.a.updateItem["visible"].ToString() != "0" &&
            a.itemType != "Zones" &&
            a.itemType != "Lands" &&
            a.itemType != "Laboratory").Select(a => a.a.key)) {
            openItems.Add(key);
        }
        itemsCount = 0;

        foreach (string key in openItems) {
            GameObject itemGO = NGUITools.AddChild(grid, itemPref);
            UpdateWindowItem itemClass = itemGO.GetComponent<UpdateWindowItem>();
            // Looks up the shop sprite by the item's view name first and falls back to the
            // material sprite when none is found.
            Sprite sprite = SpriteManager.instance.GetShopSpriteByName(storageData[key]["view"].ToString());
            if (sprite != null) {
                itemClass.sprite.sprite2D = sprite;
            }else {
                Sprite matsprite = SpriteManager.instance.GetMaterialSpriteByName(storageData[key]["view"].ToString());
                itemClass.sprite.sprite2D = matsprite;
            }
            itemClass.sid = int.Parse(key);
            itemClass.titleLabel.text = storageData[key]["title"].ToString();
            objectsToClear.Add(itemGO);
            itemsCount ++;
        }

        // With four or more items, the scroll bar is reset to the start and the arrows are set for
        // that position. With three or fewer, both arrows are hidden.
        if (itemsCount > 3) {
            grid.GetComponentInParent<UIProgressBar>().value = 0.0f;
            UpdateScrollArrows(0.0f);
        }

        if (itemsCount <= 3) {
            NGUITools.SetActive(leftArrow, false);
            NGUITools.SetActive(rightArrow, false);
        }else {
            NGUITools.SetActive(rightArrow, true);
        }

        StartCoroutine(ScrollReposition());
    }

    private IEnumerator ScrollReposition() {
        // Waits 0.1 seconds of scaled time before laying out the grid, then enables dragging only
        // for more than three items.
        yield return new WaitForSeconds(0.1f);
        grid.GetComponent<UIGrid>().Reposition();
        scroll.ResetPosition();
        scroll.enabled = itemsCount > 3;
    }

    public void UpdateScrollArrows(float value) {
        if (itemsCount <= 3)
            return;
        // The ends are estimated from itemsCount + 3. With five items temp is 8, so values below
        // 0.135 hide the left arrow, values above 0.845 hide the right arrow, and values in
        // between show both. An end check hides only one arrow; both come back only in the middle
        // range.
        float temp = (itemsCount + 3);
        if (itemsCount > 3) {
            if (value < (1.0f / temp + 0.01f))
                NGUITools.SetActive(leftArrow, false);
            else if (value > (1.0f / temp * (temp - 1.0f) - 0.03f))
                NGUITools.SetActive(rightArrow, false);
            else if (itemsCount > 3) {
                NGUITools.SetActive(leftArrow, true);
                NGUITools.SetActive(rightArrow, true);
            }
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams) {
        base.OpenWindow(id);

        Initialize(contentParams["initData"] as JsonData);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false) {
        headSprite.sprite2D = null;
        // The header widget is cleared before its sprite asset is unloaded.
        Resources.UnloadAsset(loadedSprite);
        ClearObjects();
        base.CloseWindow(CascadeClose);
        if (transform.localScale.x < 1.0f) {
            transform.localScale = Vector3.one;
        }
    }

    public void ScrollRight() {
        // Each press moves the bar by a fixed 0.205 of its range, whatever the item count.
        scroll.GetComponent<UIProgressBar>().value += 0.205f;
    }

    public void ScrollLeft() {
        scroll.GetComponent<UIProgressBar>().value -= 0.205f;
    }
}
