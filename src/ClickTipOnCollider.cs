/*
 * Shows a tooltip when the object is pressed. Initialization sets sid mode, which builds the
 * tooltip from the sid with one of three layouts, and InitializationPhoto sets message mode, which
 * shows a plain text message. Release events are ignored, and every tooltip stays up for 60
 * seconds.
 */
using UnityEngine;

public class ClickTipOnCollider : MonoBehaviour
{
    public string message;
    public int sid;
    public bool isPhoto;
    public bool isLock;

    private GameObject window;
	private bool needDescription;
	private bool widely;

	/// <summary>
	/// Character size used by the narrow and no-description layouts; it defaults to 12 and can be
	/// changed through CharSizeTall.
	/// </summary>
	private int charSizeTall = 12;

    public void Initialization(GameObject callWindow, int sid, bool needDescription = false, bool widely = false )
    {
        window = callWindow;
        this.sid = sid;
		this.needDescription = needDescription;
		this.widely = widely;
        // Clears photo mode so a reused component shows the sid tooltip.
        isPhoto = false;
    }

    public void InitializationPhoto(GameObject callWindow, string message)
    {
        window = callWindow;
        this.message = message;
        isPhoto = true;
    }

    void OnPress(bool isDown)
    {
        // Only press-down shows a tooltip; release does nothing.
        if (!isDown) // отжали
        {
            return;
        }
        else
        {
            if (isPhoto)
                ShowNameTip();
            else
                ShowPressTip();
        }
    }

    void ShowNameTip()
    {
        ToolTipManager.instance.showTime = 60f;
        ToolTipManager.instance.ShowToolTipMessage(window, gameObject, message, new Vector2(1, 1), new Vector2(-20, 50), false, false);
    }

    void ShowPressTip()
    {
        // A sid of 0 means nothing was set, so no tooltip appears.
        if (sid == 0)
            return;

		if(needDescription)
        {
			// The wide layout uses a fixed size of 20 and a (20,20) offset, and the narrow one
			// uses charSizeTall with (0,20).
			if(widely)
			{
				ToolTipManager.instance.showTime = 60f;
				ToolTipManager.instance.ShowToolTipBySidAuto(window, gameObject, sid.ToString(), new Vector2(1,1), new Vector2(20,20), true, 20, false);
			}
			else
			{
            	ToolTipManager.instance.showTime = 60f;
            	ToolTipManager.instance.ShowToolTipBySidAuto(window, gameObject, sid.ToString(), new Vector2(1,1), new Vector2(0,20), true, charSizeTall, false);
			}
        }
		else
		{
			// Without a description, the description flag is false and the offset is (0,50).
			ToolTipManager.instance.showTime = 60f;
			ToolTipManager.instance.ShowToolTipBySidAuto(window, gameObject, sid.ToString(), new Vector2(1,1), new Vector2(-0,50), false, charSizeTall, false );
        }
    }

	public int CharSizeTall {
		get {
			return charSizeTall;
		}

		set {
			charSizeTall = value;
		}
	}
}
