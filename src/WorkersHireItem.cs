/*
 * Shows one friend row in a hire list: the friend's name and photo, plus either a take-energy
 * button or a countdown until that friend can help again. Initialize has to run before Start,
 * because Start launches the coroutine that reads userId, name and photo link. MakeActive swaps
 * button and timer and subscribes or unsubscribes Tick on the shared Timer.OnTick. Clicks go out
 * through a static event shared by every row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class WorkersHireItem : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UITexture photo;
	[SerializeField]
	private UIButton takeEnergyButton;
	[SerializeField]
	private UILabel takeEnergyCountLabel;
	[SerializeField]
	private UILabel leftTimeLabel;

	private string userName;
	private string userId;
	private string photoLink;
	private int leftTime;

	public delegate void hireWorkerItem(string friendId);

	public static event hireWorkerItem OnClick;

	void Start()
	{
		StartCoroutine(WaitLoad());
	}

	public void Initialize(string userId, string photoLink, int lastHelpTime, string name)
	{
		this.userId = userId;
		this.photoLink = photoLink;

		// leftTime is the time from now until lastHelpTime. At or past that point the row is
		// active and leftTime is reset to 8 * 60 * 60 = 28800. For example, lastHelpTime = now +
		// 90 starts a countdown from 90.
		leftTime = lastHelpTime - UnixTime.instance.GetNowTime();
		userName = name;
		if (leftTime <= 0)
		{
			leftTime = 8 * 60 * 60;
			MakeActive(true);
		}
		else
			MakeActive(false);
	}


    public void SubscribeOnClick(EventDelegate eventDelegate)
	{
	    // Replaces the button's handlers rather than adding to them.
	    takeEnergyButton.onClick = new List<EventDelegate> { eventDelegate };
	}

	public void Click()
	{
		SoundManager.Instance.PlaySingle("Click");

		if (OnClick != null)
		{
			OnClick.Invoke(userId);
		}
	}

	public void MakeActive(bool enable)
	{
        if (!enable) ActivateTimer();
        else Timer.OnTick -= Tick;

        NGUITools.SetActive(leftTimeLabel.gameObject, !enable);
        NGUITools.SetActive(takeEnergyButton.gameObject, enable);
    }

	IEnumerator WaitLoad()
	{
		// The id "1" uses a bundled sprite with fixed dimensions instead of downloading a photo.
		if (userId == "1")
		{
			photo.mainTexture = UniversalFriendManager.instance.zikimoSprite;
			titleLabel.text = userName;
			photo.SetDimensions(84, 81);
			yield break;
		}
			
		titleLabel.text = userName;
		UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DOWNLOADING);

		WWW www = new WWW(photoLink);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			photo.mainTexture = www.texture;
		}
		else
		{
			UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON);
		}
		www.Dispose();
	}

	private void ActivateTimer()
	{
		UpdateTimeLabel();
		Timer.OnTick += Tick;
	}

	private void UpdateTimeLabel()
	{
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);
	}

	private void Tick()
	{
		// Counts down once per tick; the tick after leftTime reaches 0 shows the button and
		// unsubscribes.
		if (leftTime > 0)
		{
			leftTime--;
			UpdateTimeLabel();
		}
		else
		{
			MakeActive(true);
		}
	}

	void OnDisable()
	{
		Timer.OnTick -= Tick;
		// Disabling the row also destroys it, so a hidden row does not come back.
		Destroy(gameObject);
	}
}
