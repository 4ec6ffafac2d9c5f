/*
 * Shows the materials needed to fly to an island and, when the stock holds them, spends them and
 * starts loading that island. OpenWindow reads the island's storage entry by its sid, builds one
 * ConstructionItem per required material into the grid, and fills _need, which both the button
 * check and the final take use. The fly button's enabled state follows stock changes through the
 * OnStockUpdate subscription made in Initialization and removed in CloseWindow, so each open must
 * be paired with a close. Click either starts the trip or opens the gem purchase window and
 * closes.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class TreasureFlightWindow : Window {
    [SerializeField] private UIScrollView scroll;
    [SerializeField] private GameObject constructionItem;
    [SerializeField] private UIButton flyButton;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel flyButtonLabel;
    [SerializeField] private UISprite backSprite;

    private int _itemsCount;
    private int _islandSid;

    /// <summary>
    /// Maps material sid to required count. Initialization fills it and CloseWindow clears it; Add
    /// throws on a duplicate key if the window is initialized twice without closing.
    /// </summary>
    private readonly Dictionary<int, int> _need = new Dictionary<int, int>();

    public void Initialization(int islandSid) {
        _islandSid = islandSid;
        var islandData = GameData.instance.jsonData["storage"][_islandSid.ToString()];
        SetLocales(islandData);
        // Uses "require" when present, otherwise "charge". Each entry maps a material sid string
        // to a count, and both are parsed as ints.
        var jItems = islandData.Keys.Contains("require") ? islandData["require"] : islandData["charge"];
        _itemsCount = 0;
        foreach (string keyS in jItems.Keys) {
            int key = int.Parse(keyS);
            int count = int.Parse(jItems[keyS].ToString());
            _need.Add(key, count);
            GameObject obj = NGUITools.AddChild(grid, constructionItem);
            obj.GetComponent<ConstructionItem>().Initialization(key, count);
            objectsToClear.Add(obj);
            _itemsCount++;
        }
        // Background width grows with the item count: one or two items use 534, three use 700, and
        // four or more, or zero, use 875.
        switch (_itemsCount) {
            case 1:
            case 2:
                backSprite.SetDimensions(534, 366);
                break;
            case 3:
                backSprite.SetDimensions(700, 366);
                break;
            default:
                backSprite.SetDimensions(875, 366);
                break;
        }
        // Grid layout runs in a coroutine over later frames, after the children added above exist.
        StartCoroutine(GridRepos());
        UpdateButtonState();
        Stock.OnStockUpdate += UpdateButtonState;
    }

    private void SetLocales(JsonData islandData) {
        flyButtonLabel.text = Lang.localeDictionary["flash:1382952380219"];
        titleLabel.text = islandData["title"].ToString();
        descriptionLabel.text = islandData["description"].ToString();
    }

    public void UpdateButtonState() {
        // The button stays disabled unless the stock check on _need succeeds, so the else branch
        // in Click is reached only when the take itself fails.
        flyButton.isEnabled = Stock.instance.CheckMaterial(_need,false);
    }

    public override void Click() {
        SoundManager.Instance.PlaySingle("Click");
        // TakeAll deducts the whole requirement. On success this window and the travel window
        // close, a loading window is queued with islandId, and the TravelManager loads the
        // territory.
        if (Stock.instance.TakeAll(_need)) {
            var contentParams = new Hashtable {{"islandId", _islandSid.ToString()}};
            CloseWindow();
            WindowManager.instance.GetWindow<TravelWindow>().CloseWindow();
            WindowManager.instance.AddWindowToQueue<TravelLoadWindow>(WindowPriority.Normal, contentParams);
            TravelManager.instance.LoadTerritory(_islandSid.ToString());
        }else {
            WindowManager.instance.helper.OpenPurchaseWindow(Sid.Gem, WindowPriority.OverOtherWindows, null);
            CloseWindow();
        }

    }

    /// <summary>
    /// Waits a frame, resets the scroll view and repositions the grid, then waits again before
    /// zeroing the panel's x position and clip offset. After one more frame, dragging is enabled
    /// only for more than three items: four materials can scroll, three cannot.
    /// </summary>
    private IEnumerator GridRepos() {
        yield return new WaitForEndOfFrame();
        scroll.ResetPosition();
        grid.GetComponent<UIGrid>().Reposition();
        grid.GetComponent<UIGrid>().repositionNow = true;
        yield return new WaitForEndOfFrame();
        UIPanel scrollViewPanel = grid.GetComponentInParent<UIPanel>();
        var temp = scrollViewPanel.transform.localPosition;
        temp.x = 0.0f;
        scrollViewPanel.transform.localPosition = temp;
        var tempOffset = scrollViewPanel.clipOffset;
        tempOffset.x = 0.0f;
        scrollViewPanel.clipOffset = tempOffset;
        yield return new WaitForEndOfFrame();
        scroll.enabled = _itemsCount > 3;
    }

    public override void OpenWindow(int id, Hashtable contentParams) {
        base.OpenWindow(id);
        int sid = (int)contentParams["sid"];
        Initialization(sid);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false) {
        Stock.OnStockUpdate -= UpdateButtonState;
        // If the window is closed during the opening scale tween, its scale is set back to one so
        // the next open starts from full size.
        if (transform.localScale.x<1.0f){
            transform.localScale = Vector3.one;
        }
        _need.Clear();
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
