/*
 * For players below level 7, waits 60 seconds and, from level 3 upward, attaches an arrow tip to
 * the first quest entry, hidden until the window queue is empty. Opening any window removes the
 * arrow and stops the reminder, and the following close starts it again, so the cycle repeats. At
 * level 7 or above the component destroys itself.
 */
using System.Collections;
using UnityEngine;

public class NewbieQuestReminder : MonoBehaviour {
	private QuestWindow	questWindow;

	private const float	WAIT_TIME	= 60f;
	private const int	MIN_LVL		= 3;
	private const int	MAX_LVL		= 7;

    UISprite sprite;
    Tip arrow;

    public UIGrid questGrid;
    public GameObject arrowQuestPrefab;

    void Start() {
        if(questGrid != null)
            StartCoroutine(RemindToDoQuest());
    }

	public IEnumerator RemindToDoQuest() {
		// Each run subscribes again; the open handler removes itself on the first window opened,
		// so only one subscription is active at a time.
		Window.OnOpenWindow += questWindowOpenHandler;

		if (User.instance.userLevel < MAX_LVL) {
			yield return new WaitForSeconds(WAIT_TIME);
            var child = questGrid.GetChild(0);
            var item = child != null ? child.gameObject : null;
            if (User.instance.userLevel >= MIN_LVL && item != null) {
                var widget = item.GetComponent<UIWidget>();
                arrow = Tip.PutTipUI(item, arrowQuestPrefab, "parSize", new Vector2(widget.width, widget.height), "dir", ArrowUITip.Direction.Right, "text", string.Empty);
                sprite = arrow.GetComponent<UISprite> ();
				sprite.enabled = false;
				NGUITools.SetActiveChildren (arrow.gameObject, false);
                // The arrow stays hidden while any window is queued and appears the frame the
                // queue empties.
                while (WindowManager.instance.WindowsQueue.Count > 0) {
					yield return null;
				}
				sprite.enabled = true;

				NGUITools.SetActiveChildren(arrow.gameObject, true);
            }
		} else{
			Destroy(this);
		}
	}

    /// <summary>
    /// Swaps to waiting for a close, so the reminder restarts only after the window that
    /// interrupted it closes.
    /// </summary>
    private void questWindowOpenHandler(Window wnd)
    {
        Window.OnOpenWindow -= questWindowOpenHandler;
        Window.OnCloseWindow += questWindowCloseHandler;
        if (arrow != null)
            Destroy(arrow.gameObject);
        StopAllCoroutines();
    }

    private void questWindowCloseHandler(Window wnd, bool CascadeClose)
    {
        Window.OnCloseWindow -= questWindowCloseHandler;
        StartCoroutine(RemindToDoQuest());
    }

    /// <summary>
    /// Removes the open and close handlers so a destroyed component is not called later.
    /// </summary>
    void OnDestroy()
    {
        Window.OnOpenWindow -= questWindowOpenHandler;
        Window.OnCloseWindow -= questWindowCloseHandler;
    }
}
