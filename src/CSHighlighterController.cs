/*
 * Controls the sprite of a locked zone. HighlightZone(false) fades the sprite from white back to
 * its original color. If the world is not a friend's world and no windows are queued, it also
 * opens the zone window for the id set by InitHighlighter. DestroyObject fades the sprite to
 * transparent, destroys LockedItem after the same time and blocks any further unhighlighting.
 * Awake caches the colors, so it must run before either path.
 */
using UnityEngine;
using System.Collections;

public class CSHighlighterController : MonoBehaviour {

	public LockedItem LockedItem;

	private Color zoneColor;
	private SpriteRenderer sr;
	private Color zoneAlfaColor;
	private const float AlfaTime = 1.2f;

	private bool _isBlocked;

    public bool _isTweened = false;
	private int _zoneId;

	public void InitHighlighter(int zoneId){
		_zoneId = zoneId;
	}

	public void HighlightZone(bool highlight)
	{
		// Passing true does nothing.
		if(highlight)
		{
			return;
		}
		UnHighlightZone();
		
	}


	private void HighlightZone()
	{
		if(_isBlocked)
			return;
	}

	private void UnHighlightZone()
	{
		if(_isBlocked)
			return;
		UnhighlightSprite();
		OpenClosedTeritoryWindow();
	}

	private void OpenClosedTeritoryWindow()
	{
		if (!WorldManager.instance.IsFriendWorld && WindowManager.instance.WindowsQueue.Count == 0)
		{
			OpenZoneWindow();
		}
	}

	public void OpenZoneWindow()
	{
		WindowManager.instance.helper.OpenZoneWindow(_zoneId);
	}

	void TweenIsFinish()
	{
		_isTweened = false;
	}

	private void UnhighlightSprite()
	{
		// _isTweened stops a second fade from starting until iTween's oncomplete callback calls
		// TweenIsFinish.
		if(_isTweened)
            return;
		Hashtable data = new Hashtable();
		data.Add("from", Color.white);
		data.Add("to", zoneColor);
		data.Add("time", AlfaTime);
		// iTween calls these methods by name, so renaming OnColorUpdated or TweenIsFinish breaks
		// the callbacks.
		data.Add("onupdate", "OnColorUpdated");
		data.Add("oncomplete", "TweenIsFinish");

		// No fade runs for zone 3209.
		if(_zoneId != 3209)
		{
			iTween.ValueTo(gameObject, data);
		}

		_isTweened = true;
	}

	private void OnColorUpdated(Color color)
	{
		sr.color = color;
	}

	public void DestroyObject()
	{
		iTween.ColorTo(this.gameObject, zoneAlfaColor, AlfaTime);
		LockedItem.Destroy(AlfaTime);
		_isBlocked = true;
	}

	void Awake () {
		sr = GetComponent<SpriteRenderer>();
		zoneColor = sr.color;
        zoneAlfaColor = sr.color;
		// A copy of the original color with alpha 0, used as the target of the fade-out in
		// DestroyObject.
		zoneAlfaColor.a = 0;
	}
    
	private static bool IsMultiTouchNow()
	{
		return (Input.touches.Length != 1);
	}
}
