/*
 * Takes the wigwam from the unit RaycastThrow last picked and fills the labels from its unitInfo.
 * It lists a row for Bralebex first, then one for each in-game Facebook friend, each with its help
 * time from FriendsWorkersHire. A row click comes in through the static WorkersHireItem.OnClick,
 * which is subscribed on open and removed on close. A friend's help records when that friend may
 * help next, loads the temped worker and creates one at the wigwam.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hiring at the picked wigwam: the hire button starts the wigwam's hiring time, after which its
/// workers come; a friend (one help every 8 hours each, WorkersHireItem) sends one helper at once.
/// </summary>
public class WorkersHireWindowView : Window
{
	/// <summary>
	/// 8 × 60 × 60 = 28800 seconds.
	/// </summary>
	private const int FriendHelpPeriod = 8 * 60 * 60;

	[SerializeField] private GameObject friendItem;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel hireTimeLabel;
	[SerializeField] private UILabel workersCountLabel;

	private Wigwam wigwam;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		// The picked unit must carry a Wigwam component; otherwise wigwam is null and the next
		// line throws.
		wigwam = RaycastThrow.Instance.pickedUnit.GetComponent<Wigwam>();
		titleLabel.text = wigwam.unitInfo["title"].ToString();
		hireTimeLabel.text = TimeConverter.timeToString(int.Parse(wigwam.unitInfo["time"].ToString()));
		workersCountLabel.text = "x" + wigwam.capacity;

		ClearObjects();
		AddFriend(FriendsManager.BralebexID, string.Empty, "Bralebex");
		foreach (var friend in SocialNetworking.instance.inGameFacebookFriends.Values)
		{
			AddFriend(friend.uid, friend.photoLink, friend.aka);
		}
		grid.GetComponent<UIGrid>().Reposition();

		WorkersHireItem.OnClick += FriendHelp;
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	private void AddFriend(string friendId, string photoLink, string friendName)
	{
		var go = NGUITools.AddChild(grid, friendItem);
		objectsToClear.Add(go);
		go.GetComponent<WorkersHireItem>().Initialize(friendId, photoLink, FriendsWorkersHire.Instance.GetFriendHelpTime(friendId), friendName);
	}

	public void HireClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		wigwam.Action(string.Empty);
		CloseWindow();
	}

	private void FriendHelp(string friendId)
	{
		FriendsWorkersHire.Instance.UpdatePickedFriends(new Dictionary<string, int>
		{
			{ friendId, UnixTime.instance.GetNowTime() + FriendHelpPeriod }
		});
		// The load callback uses this captured replace rather than reading the wigwam field when
		// it runs.
		var wigwamReplace = wigwam.replace;
		PrefabsManager.instance.TryLoadUnit(WorkersModel.TempedWorker.ToString(), () => WorkersController.CreateTempedWorker(wigwamReplace, false));
		CloseWindow();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// The event is static, so without this a closed window would still handle row clicks.
		WorkersHireItem.OnClick -= FriendHelp;
		base.CloseWindow(CascadeClose);
		ClearObjects();
	}
}
