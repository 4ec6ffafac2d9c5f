/*
 * Shows a grid of reward items and grants them to the unit that opened the window when the window
 * closes. OpenWindow checks that both a rewards dictionary and a calling unit were given;
 * otherwise it closes at once with nothing granted. Initialize builds one grid cell per reward and
 * works out scroll bounds from the grid width. With more than three items, Update shows or hides
 * the side arrows from the current scroll position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CongratulationWindow : Window {
	[SerializeField]
	private GameObject leftArrow;
	[SerializeField]
	private GameObject rightArrow;
	[SerializeField]
	private GameObject itemPref;
	[SerializeField]
	private UILabel okButton;
    [SerializeField]
    private UILabel titleLabel;

    private GameObject _calledUnit;
    private Dictionary<int, int> _rewards;
    private Dictionary<int, int> openItems;
    private List<GameObject> gridItems;
    private int itemsCount;
    private float _minScrollPos;
    private float _maxScrollPos;
    private float _halfGridWidth;

    /// <summary>
    /// Each created cell goes into objectsToClear, so CloseWindow's ClearObjects removes it.
    /// </summary>
    public void Initialize(Dictionary<int, int> rewards, GameObject calledUnit) {
        titleLabel.text = Lang.localeDictionary["flash:1393579648825"];
        okButton.text = Lang.localeDictionary["flash:1393579618588"];

        gridItems = new List<GameObject>();

        _rewards = rewards;
        _calledUnit = calledUnit;

		openItems = _rewards;
        itemsCount = 0;

		foreach (int sid in openItems.Keys) {
		    string sidStr = sid.ToString();
            var item = NGUITools.AddChild(grid, itemPref);
            var itemComponent = item.GetComponent<CongratulationWindowItem>();
			itemComponent.sprite.sprite2D = SpriteManager.instance.GetSprite(sidStr);
            itemComponent.sid = int.Parse(sidStr);
            itemComponent.titleLabel.text = GameData.instance.jsonData["storage"][sidStr]["title"].ToString();
            itemComponent.SetCount(openItems[sid]);

            gridItems.Add(item);
            objectsToClear.Add(item);
            itemsCount++;
		}

        // The bounds centre the grid on zero. For example, cellWidth 200 and 5 items give a half
        // width of 500, so min is -500 and max is -500 plus the panel width.
        _halfGridWidth = grid.GetComponent<UIGrid>().cellWidth * itemsCount / 2;

        _minScrollPos = -_halfGridWidth;
        _maxScrollPos = _minScrollPos + grid.GetComponentInParent<UIPanel>().width;

        // Three items or fewer fit without scrolling, so the arrows are hidden and the content is
        // centred. Otherwise it is pinned to the left edge.
        if (itemsCount <= 3)
        {
            NGUITools.SetActive(leftArrow, false);
            NGUITools.SetActive(rightArrow, false);
			scrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Center;
        } else {
            NGUITools.SetActive(rightArrow,true);
            NGUITools.SetActive(leftArrow,true);
			scrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Left;
        }

        StartCoroutine(ScrollReposition());
    }

	void Update () {
        if (itemsCount <= 3)
            return;

        var scrollPos = scrollView.transform.localPosition.x;

        // With half width 500, min -500, panel width 600 and max 100, a scroll position of 0 gives
        // 0+500 > 100, so the right arrow shows. It also gives 0-500 >= -500, so the left arrow
        // hides.
        if (scrollPos + _halfGridWidth <= _maxScrollPos)
        {
            if (rightArrow.activeSelf)
            {
                NGUITools.SetActive(rightArrow, false);
            }
        }
        else if (!rightArrow.activeSelf)
        {
            NGUITools.SetActive(rightArrow, true);
        }

        if (scrollPos  - _halfGridWidth >= _minScrollPos)
        {
            if (leftArrow.activeSelf)
            {
                NGUITools.SetActive(leftArrow, false);
            }
        }
        else if (!leftArrow.activeSelf)
        {
            NGUITools.SetActive(leftArrow, true);
        }
    }

    private IEnumerator ScrollReposition()
    {
        grid.GetComponent<UIGrid>().Reposition();
        scrollView.GetComponent<UIScrollView>().ResetPosition();
        // Waits one frame after the reset before deciding whether dragging stays enabled, which
        // happens only with more than three items.
        yield return new WaitForEndOfFrame();
		scrollView.GetComponent<UIScrollView>().enabled = itemsCount > 3;
	}

	/// <summary>
	/// Runs on every close. It only grants when the calling unit has a SingleDecor component. The
	/// bonus visuals spawn two units above the camera at z 0, the rewards go into the stock, and
	/// then the unit is collected.
	/// </summary>
	private void GetReward() {
		var calledUnit = _calledUnit != null ? _calledUnit.GetComponent<SingleDecor>() : null;
		if (calledUnit == null) {
			return;
		}
        var treasurePos = Camera.main.gameObject.transform.position + new Vector3(0,2f,0);
        treasurePos.z = 0;
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(_rewards, treasurePos, true));
		Stock.instance.AddAll(_rewards);
		calledUnit.lastRewardRecieved = true;
		calledUnit.Collect(true);
	}
		
    public override void OpenWindow(int id, Hashtable contentParams) {
        base.OpenWindow(id, null);
		Dictionary<int, int> rewards = contentParams.Contains("Rewards") ? contentParams["Rewards"] as Dictionary<int, int> : null;
		GameObject calledUnit = contentParams.Contains("CalledUnit") ? contentParams["CalledUnit"] as GameObject : null;
		if (rewards == null || calledUnit == null) {
			// Clearing _calledUnit here makes the CloseWindow call below skip GetReward.
			_calledUnit = null;
			CloseWindow(false);
			return;
		}
		Initialize(rewards, calledUnit);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false) {
		GetReward();
        ClearObjects();
        base.CloseWindow(CascadeClose);
        // Restores full scale if the window closes before the scale-in tween finishes.
        if (transform.localScale.x < 1.0f)
        {
            transform.localScale = Vector3.one;
        }
    }
}
