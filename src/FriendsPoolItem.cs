/*
 * One friend slot, either blank (_isFree) or bound to a friend id, a display name and a photo.
 * Initialization binds it and starts the photo load, and ResetToBlank returns it to a free,
 * unchecked state. Checking only works while the slot is bound. Holding a press shows the friend's
 * name as a tooltip.
 */
using System.Collections;
using UnityEngine;

public class FriendsPoolItem : MonoBehaviour
{
	[SerializeField]
	private UITexture photo;
	[SerializeField]
	private GameObject mark;
	[SerializeField]
	private GameObject highlight;
	private string _photoLink;
	private bool _isChecked;
	private bool _isFree;

	public bool IsChecked
	{
		get
		{
			return _isChecked;
		}
		set
		{
			// Ignored on a blank slot, which keeps it unchecked.
			if (!_isFree)
			{
				_isChecked = value;
				SetMark(_isChecked);
			}
		}
	}

	public string FriendId { get; private set; }

	public void Initialization(string id, InGameFriendData inData)
	{
		_isFree = false;
		FriendId = id;
		// The display name is stored as the object's name, which ShowPressTip later reads.
		base.name = inData.aka;
		_photoLink = inData.photoLink;
		photo.gameObject.SetActive(true);
		// An empty link sets the default icon, and a base64-encoded link is decoded before
		// loading.
		if (_photoLink == string.Empty)
		{
			UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON, UniversalFriendManager.additionalState.NONE);
		}
		else if (SocialNetworking.IsBase64Encoded(_photoLink))
		{
			_photoLink = SocialNetworking.DecodingPhotoLink(_photoLink);
		}
		// Stops any earlier photo load so it cannot overwrite this friend's photo.
		StopAllCoroutines();
		StartCoroutine(WaitLoad());
	}

	private void SetMark(bool isActive)
	{
		NGUITools.SetActive(mark, isActive);
	}

	private IEnumerator WaitLoad()
	{
		// Shows the downloading icon until the request finishes. It then shows the texture, or the
		// default icon on error.
		UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DOWNLOADING, UniversalFriendManager.additionalState.NONE);
		WWW www = new WWW(_photoLink);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			photo.mainTexture = www.texture;
		}
		else
		{
			UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON, UniversalFriendManager.additionalState.NONE);
		}
		www.Dispose();
	}

	public void Highlight(bool light)
	{
		NGUITools.SetActive(highlight, light);
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			// The tooltip appears only after a 0.2 s hold, and releasing earlier cancels it.
			Invoke("ShowPressTip", 0.2f);
		}
		else
		{
			CancelInvoke("ShowPressTip");
		}
	}

	private void ShowPressTip()
	{
		if (!string.IsNullOrEmpty(base.name))
		{
			ToolTipManager.instance.ShowToolTip(base.gameObject, "  " + base.name, Vector2.one, new Vector2(-20f, 50f));
		}
	}

	private void OnClick()
	{
		if (_isFree)
		{
			SoundManager.Instance.PlaySingle("EmptySpaceClick");
			return;
		}
		SoundManager.Instance.PlaySingle("ArrowClick");
		// Toggles through the setter, which also updates the mark.
		IsChecked = !_isChecked;
	}

	public void ResetToBlank()
	{
		FriendId = null;
		base.name = null;
		_photoLink = null;
		photo.gameObject.SetActive(false);
		_isFree = true;
		_isChecked = false;
		SetMark(false);
		NGUITools.SetActive(highlight, false);
	}
}
