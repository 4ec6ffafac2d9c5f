/*
 * Shows the level-up celebration: the reached level, a fixed row of bonus rewards, and newly
 * unlocked storage items in a horizontally scrolling grid. OpenWindow reads the level and bonuses
 * from its parameters and calls Initialization. Initialization fills both grids from templates,
 * lays out the scroll area, computes its bounds and starts the SpecEffect intro coroutine. Those
 * bounds (_halfGridWidth, _minScrollPos, _maxScrollPos, _movePos) are shared by ScrollLeftRight,
 * which pages the SpringPanel, and by Update, which shows or hides the arrows every frame.
 * CloseWindow stops the intro, puts the animated parts back at their start positions, unloads the
 * sprite, may open a gem purchase window and clears the created items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameDataModel;

public class LevelUpWindow : Window
{
    /// <summary>
    /// Template that is filled and then cloned into rewardGrid once for each bonus.
    /// </summary>
    [SerializeField]
    private GameObject levelUpItem;
    /// <summary>
    /// Template that is filled and then cloned into grid once for each unlocked reward id.
    /// </summary>
    [SerializeField]
    private GameObject newOpenItem;
    [SerializeField]
    private GameObject leftArrow;
    [SerializeField]
    private GameObject rightArrow;
    [SerializeField]
    private GameObject roundCloseBttn;
    [SerializeField]
    private GameObject scroll;
    [SerializeField]
    private GameObject rewardGrid;
    [SerializeField]
    private GameObject ribbon;
    [SerializeField]
    private GameObject firstOrder;
    [SerializeField]
    private GameObject secondOrder;
    [SerializeField]
    private GameObject closeBttn;
    [SerializeField]
    private GameObject personsSprite;
    [SerializeField]
    private GameObject star;
    [SerializeField]
    private GameObject darkBack;
    [SerializeField]
    private UI2DSprite charactersSprite;

    //labels
    [SerializeField]
    private UILabel levelLabel;
    [SerializeField]
    private UILabel levelTitleLabel;
    [SerializeField]
    private UISprite rewardGridBack;
    [SerializeField]
    private UILabel rewardGridLabel;
    [SerializeField]
    private UILabel newItemsLabel;
    [SerializeField]
    private BoxCollider itemBox;

    [SerializeField]
    private Transform scrollViewTransform;
    [SerializeField]
    private UIScrollView thisScrollView;
    [SerializeField]
    private UIGrid thisUIGrid;
    [SerializeField]
    private SpringPanel springPanel;

    private float _scrollPosY;
    private float _curPosition;
    private float _minScrollPos;
    private float _maxScrollPos;
    /// <summary>
    /// Half of boxSize × item count; the scroll checks add it to or subtract it from the panel's x
    /// to test the row's edges against the min and max bounds.
    /// </summary>
    private float _halfGridWidth;
    /// <summary>
    /// Distance of one arrow press: the largest whole number of item boxes that fits in the panel
    /// width.
    /// </summary>
    private float _movePos;
    /// <summary>
    /// Star particle instance; Initialization destroys the previous one before adding a new child,
    /// so repeated openings keep only one.
    /// </summary>
    private GameObject _particle;
    /// <summary>
    /// Kept so CloseWindow can clear the sprite reference and unload the asset loaded in
    /// Initialization.
    /// </summary>
    private Sprite _loadedSprite;
    /// <summary>
    /// Handle to the running intro, so CloseWindow can stop it partway through.
    /// </summary>
    private Coroutine _specEffectRoutine;

    /// <summary>
    /// CloseWindow compares this level with the money data's level list.
    /// </summary>
    private int _userLevel;

    /// <summary>
    /// Fills the window for userLevel: each bonus key is used as a sprite and tip id with its value
    /// as the amount shown, and the level's reward ids become unlocked-item entries.
    /// </summary>
    public void Initialization(int userLevel, Dictionary<int, int> bonuses)
    {
        _userLevel = userLevel;
        levelTitleLabel.text = Lang.localeDictionary["flash:1393581217883"];
        rewardGridLabel.text = Lang.localeDictionary["flash:1382952380000"];
        newItemsLabel.text = Lang.localeDictionary["flash:1393581153214"];

        _loadedSprite = Resources.Load<Sprite>("BigSprites/LevelUp/LevelUp");
        charactersSprite.sprite2D = _loadedSprite;
        charactersSprite.MakePixelPerfect();

        // Replace any particle left over from an earlier opening.
        if (_particle != null)
            Destroy(_particle);
        var p = ParticleManager.instance.GetParticle(ParticleType.WhiteStar);
        _particle = NGUITools.AddChild(gameObject, p);
        _particle.transform.localPosition = new Vector2(0f, 163f);

        // Put the scroll panel back at x = 0 with no horizontal clip offset, so an earlier scroll
        // does not carry over.
        UIPanel draggablePanel = grid.GetComponentInParent<UIPanel>();
        draggablePanel.transform.localPosition = new Vector3(0f, draggablePanel.transform.localPosition.y, draggablePanel.transform.localPosition.z);
        draggablePanel.clipOffset = new Vector2(0f, draggablePanel.clipOffset.y);

        levelLabel.text = userLevel.ToString();
        foreach (var bonus in bonuses)
        {
            // The template itself receives the label and sprite, and AddChild then clones it, so
            // each copy carries this bonus's values.
            var item = levelUpItem;
            item.GetComponentInChildren<UILabel>().text = bonus.Value.ToString();
            item.GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(bonus.Key.ToString());
            item = NGUITools.AddChild(rewardGrid, item);
            // Wires the copy's click tip to this window, with the bonus key as its id.
            item.GetComponent<ClickTipOnCollider>().Initialization(gameObject, bonus.Key, false, false);
            // Tracked so the copy is handed to ClearObjects when the window closes.
            objectsToClear.Add(item);
        }
        // The backing grows 125 per bonus on top of 100; for example, 3 bonuses give 475 × 162.
        rewardGridBack.SetDimensions(100 + bonuses.Count * 125, 162);
        rewardGrid.transform.localPosition = new Vector3(-15f, -70f, 0f);

        var levelUpBonusDataModel = GameData.GetScriptableObject<LevelUpDataModel>();
        // Only reward ids whose asset is found in the loaded bundles become entries.
        var ids = levelUpBonusDataModel.GetRewardArray(userLevel).Where(sid => AssetBundleLoader.instance.ContainsInbundles(sid.ToString()));
        foreach (var sid in ids)
        {
            var json = GameData.instance.jsonData["storage"][sid.ToString()];
            var item = newOpenItem;
            // This local is the template's LevelUpItem component and shadows the levelUpItem
            // field; like the bonus row, it is filled before cloning.
            var levelUpItem = item.GetComponent<LevelUpItem>();
            levelUpItem.sprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
            levelUpItem.sid = sid;
            levelUpItem.titleLabel.text = json["title"].ToString();
            item = NGUITools.AddChild(grid, item);
            objectsToClear.Add(item);
        }

        // Repositions the newly added items before the layout is chosen.
        ResetGrid();

        NGUITools.SetActive(newItemsLabel.gameObject, true);
        int itemsCount = grid.GetComponentsInChildren<LevelUpItem>().Length;
        float boxSize = itemBox.size.x;
        // Up to 3 items fit without scrolling: they are centred, the arrows are hidden and
        // dragging is disabled. With more items the grid starts at x = −155, with the arrows and
        // dragging turned on.
        switch (itemsCount)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                // With no unlocked items the caption for new items is hidden.
                if (itemsCount == 0)
                    NGUITools.SetActive(newItemsLabel.gameObject, false);

                thisScrollView.transform.localPosition = new Vector3(0f, thisScrollView.transform.localPosition.y, 0f);
                scroll.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);

                // Centring offset boxSize/2 − boxSize/2 × n: with a box width of 150 and 3 items
                // the grid starts at 75 − 225 = −150.
                grid.transform.localPosition = new Vector3(boxSize / 2f - boxSize / 2f * itemsCount, grid.transform.localPosition.y, 0f);
                NGUITools.SetActive(leftArrow, false);
                NGUITools.SetActive(rightArrow, false);
                thisScrollView.enabled = false;
                break;
            default:
                grid.transform.localPosition = new Vector3(-155f, grid.transform.localPosition.y, 0f);
                NGUITools.SetActive(leftArrow, true);
                NGUITools.SetActive(rightArrow, true);
                thisScrollView.enabled = true;
                break;
        }

        // Both grids are repositioned again after the position changes above.
        rewardGrid.GetComponent<UIGrid>().Reposition();
        ResetGrid();
        // Example bounds: a box width of 150, 6 items and a panel width of 500 give a half width
        // of 450, min −450, max 50 and a page step of 150 × 3 = 450.
        _halfGridWidth = boxSize * itemsCount / 2f;
        _minScrollPos = -_halfGridWidth;
        _maxScrollPos = _minScrollPos + draggablePanel.width;
        _movePos = boxSize * Mathf.Floor(draggablePanel.width / boxSize);

        _specEffectRoutine = StartCoroutine(SpecEffect());
    }

    /// <summary>
    /// Plays the intro in timed stages, about 1.9 s of waits in total. The grid's item colliders
    /// are disabled throughout, and the close buttons' colliders are enabled only at the end.
    /// </summary>
    public IEnumerator SpecEffect()
    {
        // Collected once, so the same colliders are enabled again when the intro ends.
        var colliders = grid.GetComponentsInChildren<BoxCollider>();
        foreach (var collider in colliders)
        {
            collider.enabled = false;
        }

        iTween.ScaleFrom(darkBack.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.7f));
        iTween.ScaleFrom(ribbon.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.9f));
        iTween.ScaleFrom(levelTitleLabel.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 1f));
        yield return new WaitForSeconds(0.3f);

        // The star and the level number are switched on here because ResetSpecEffect turns them
        // off.
        star.GetComponent<UISprite>().enabled = true;
        iTween.ScaleFrom(star.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.9f));
        levelLabel.GetComponent<UILabel>().enabled = true;
        iTween.ScaleFrom(levelLabel.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 1f));
        yield return new WaitForSeconds(0.3f);

        // The characters rise from their reset y of −215 to −16.1.
        iTween.MoveTo(personsSprite.gameObject, iTween.Hash("islocal", true, "y", -16.1f, "movetopath", false, "time", 1f, "easetype", iTween.EaseType.easeInOutBack));
        yield return new WaitForSeconds(0.2f);

        // Both order panels rise from −460 to 0, the second one 0.2 s later; the scroll rises from
        // −745 to −290.
        iTween.MoveTo(firstOrder, iTween.Hash("islocal", true, "y", 0f, "movetopath", false, "time", 0.7f, "easetype", iTween.EaseType.easeInQuart));
        NGUITools.SetActive(roundCloseBttn, true);
        roundCloseBttn.transform.localScale = Vector3.one;
        iTween.ScaleFrom(roundCloseBttn, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 1f));

        yield return new WaitForSeconds(0.2f);

        iTween.MoveTo(secondOrder, iTween.Hash("islocal", true, "y", 0f, "movetopath", false, "time", 0.7f, "easetype", iTween.EaseType.easeInQuart));
        iTween.MoveTo(scroll, iTween.Hash("islocal", true, "y", -290f, "movetopath", false, "time", 0.7f, "easetype", iTween.EaseType.easeInQuart));

        yield return new WaitForSeconds(0.515f);
        // A small bounce as each panel lands.
        iTween.PunchPosition(firstOrder, iTween.Hash("y", 0.2f, "time", 0.7f, "easetype", iTween.EaseType.easeOutElastic));

        yield return new WaitForSeconds(0.215f);
        iTween.PunchPosition(scroll, iTween.Hash("y", 0.2f, "time", 0.7f, "easetype", iTween.EaseType.easeOutElastic));

        yield return new WaitForSeconds(0.2f);
        // The particle, the close button and both close colliders come on last, so neither close
        // button responds before the intro ends.
        NGUITools.SetActive(_particle, true);
        NGUITools.SetActive(closeBttn, true);
        roundCloseBttn.GetComponent<Collider>().enabled = true;
        closeBttn.GetComponent<Collider>().enabled = true;

        foreach (var collider in colliders)
        {
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Returns every element that SpecEffect animates to its hidden start state, so the next
    /// opening animates from the same positions; CloseWindow calls it.
    /// </summary>
    private void ResetSpecEffect()
    {
        star.GetComponent<UISprite>().enabled = false;
        levelLabel.GetComponent<UILabel>().enabled = false;
        personsSprite.transform.localPosition = new Vector2(0f, -215f);
        firstOrder.transform.localPosition = new Vector2(0f, -460f);
        secondOrder.transform.localPosition = new Vector2(0f, -460f);
        scroll.transform.localPosition = new Vector2(0f, -745f);
        roundCloseBttn.GetComponent<Collider>().enabled = false;
        closeBttn.GetComponent<Collider>().enabled = false;

        NGUITools.SetActive(roundCloseBttn, false);
        NGUITools.SetActive(closeBttn, false);
        NGUITools.SetActive(_particle, false);
    }

    /// <summary>
    /// Snaps the scroll view back to its start and lays out the unlocked-item grid again.
    /// </summary>
    private void ResetGrid()
    {
        thisScrollView.ResetPosition();
        thisUIGrid.Reposition();
    }

    /// <summary>
    /// Shows a 60-second tooltip for sid above item. It then moves the tooltip from under the item
    /// to under this window and swaps its backing to ToolTipBack.
    /// </summary>
    public void ShowTipIfPressed(GameObject item, string sid)
    {
        ToolTipManager.instance.showTime = 60f;
        ToolTipManager.instance.ShowToolTipBySidAutoDescription(gameObject, item, sid, Vector2.one, new Vector2(0f, 150f), 18);

        if (item.GetComponentInChildren<ToolTipWindow>() != null)
        {
            var tooltip = item.GetComponentInChildren<ToolTipWindow>().gameObject;
            var position = tooltip.transform.position;
            // The parent is cleared and reassigned, and the saved world position is restored, so
            // the tooltip stays where it was shown.
            tooltip.transform.parent = null;
            tooltip.transform.parent = gameObject.transform;
            tooltip.transform.position = position;
            var sprite = tooltip.GetComponentInChildren<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = "ToolTipBack";
            }
        }
    }

    public void ScrollLeft()
    {
        ScrollLeftRight("left");
    }

    public void ScrollRight()
    {
        ScrollLeftRight("right");
    }

    /// <summary>
    /// Pages the scroll view by _movePos within the bounds: "right" lowers x and "left" raises it,
    /// while any other string sets no target. With the example bounds, right from 0 would reach
    /// −450, past the limit of −400 (max − half width), so it stops at −400. Left from −400 stops
    /// at 0 (min + half width).
    /// </summary>
    private void ScrollLeftRight(string direction)
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        // The spring is disabled while its target changes and enabled again at the end so it moves
        // toward the new target.
        springPanel.enabled = false;

        _scrollPosY = scrollViewTransform.localPosition.y;
        _curPosition = scrollViewTransform.localPosition.x;

        if (direction == "right")
        {
            if (_curPosition - _movePos + _halfGridWidth < _maxScrollPos)
            {
                _curPosition = _maxScrollPos - _halfGridWidth;
            }
            else
            {
                _curPosition -= _movePos;
            }
            springPanel.target = new Vector3(_curPosition, _scrollPosY, 0f);
        }

        if (direction == "left")
        {
            if (_curPosition + _movePos - _halfGridWidth > _minScrollPos)
            {
                _curPosition = _minScrollPos + _halfGridWidth;
            }
            else
            {
                _curPosition += _movePos;
            }
            springPanel.target = new Vector3(_curPosition, _scrollPosY, 0f);
        }
        springPanel.enabled = true;
    }

    /// <summary>
    /// Every frame, hides the right arrow once x + half width ≤ max and the left arrow once x −
    /// half width ≥ min, and shows each arrow otherwise. These are the same limits that
    /// ScrollLeftRight clamps to. SetActive is called only when an arrow's state changes.
    /// </summary>
    private void Update()
    {
        _curPosition = scrollViewTransform.localPosition.x;
        if (_curPosition + _halfGridWidth <= _maxScrollPos)
        {
            if (rightArrow.activeSelf)
                NGUITools.SetActive(rightArrow, false);
        }
        else
        {
            if (!rightArrow.activeSelf)
                NGUITools.SetActive(rightArrow, true);
        }
        if (_curPosition - _halfGridWidth >= _minScrollPos)
        {
            if (leftArrow.activeSelf)
                NGUITools.SetActive(leftArrow, false);
        }
        else
        {
            if (!leftArrow.activeSelf)
                NGUITools.SetActive(leftArrow, true);
        }
    }

    /// <summary>
    /// Expects contentParams to hold "level", whose text parses as an int, and "bonuses" as a
    /// Dictionary&lt;int, int&gt;. The base window receives null instead of these parameters.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        SoundManager.Instance.PlaySingle("LevelUp");
        base.OpenWindow(id, null);
        var level = int.Parse(contentParams["level"].ToString());
        var bonuses = contentParams["bonuses"] as Dictionary<int, int>;
        Initialization(level, bonuses);
        // The scroll panel is drawn one depth above this window's panel, in the same sorting
        // order, so its items appear over the window.
        var windowDraggablePanel = grid.transform.parent.GetComponent<UIPanel>();
        windowDraggablePanel.depth = GetComponent<UIPanel>().depth + 1;
        windowDraggablePanel.sortingOrder = GetComponent<UIPanel>().sortingOrder;
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // The intro is stopped before the reset, so its remaining stages cannot move the elements
        // after they are reset.
        if (_specEffectRoutine != null)
            StopCoroutine(_specEffectRoutine);
        ResetSpecEffect();
        charactersSprite.sprite2D = null;
        Resources.UnloadAsset(_loadedSprite);

        // If the money data's Android "level" list contains this level, the window saves the
        // bonus-level time, rechecks sales and opens a gem purchase window over other windows; the
        // first match ends the search.
        var money = GameData.instance.jsonData["money"]["Android"];

        if (money.Keys.Contains("level"))
        {
            for (int i = 0; i < money["level"].Count; i++)
            {
                if (int.Parse(money["level"][i].ToString()) == _userLevel)
                {
                    var timestamp = UnixTime.instance.GetNowTime();
                    SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.TimeWhenBonusLevelTake, timestamp);
                    TopPanelBridge.UIPanel.GetSalesPresenter().CheckBonuseLevels();
                    WindowManager.instance.helper.OpenPurchaseWindow(Sid.Gem, WindowPriority.OverOtherWindows, null);
                    break;
                }
            }
        }

        _curPosition = 0f;

        // Items added to objectsToClear in Initialization are handed to ClearObjects before the
        // base window closes.
        ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
