/*
 * Drives the running game through GameHost clicks, taps and frame steps to check the friend
 * features: visiting an offline friend's island and coming home, guest actions there, Facebook
 * friends and invites, and the tower with its material gifts and kicks. VisitOfflineFriend and
 * OpenTower are shared setup steps that tests call before asserting. VisitOfflineFriend leaves the
 * game in the friend world with its windows closed, and OpenTower needs the current island to hold
 * exactly one MFloors unit. Results are read from singletons such as Stock, WorldManager and
 * FriendData, from the requests TestGame.Requests recorded, and from saved prefs parsed with
 * LitJson.
 */
using System.Linq;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class FriendTests
{
	/// <summary>
	/// Opens the friend panel, checks that friend "1" shows level 50 and clicks it. It then steps
	/// up to 30 seconds until scene "398" is loaded and the world is ready, runs two more seconds
	/// and closes windows, so the caller starts on the friend's island with nothing covering it.
	/// </summary>
	static void VisitOfflineFriend()
	{
		ProductionTests.Ready(); // the start's windows closed, the news included (it comes once the units stand)
		GameHost.Click("switchFriendPanel");
		// Single fails the test if friend "1" is absent from the bar or listed twice.
		var friend = Object.FindObjectsOfType<FriendScrollItem>().Single(i => i.Id == "1");
		Assert.Equal("50", friend.levelLabel.text);
		UICamera.Notify(friend.gameObject, "OnClick", null);
		// GameHost.Screen() is the failure message, so a timeout reports what was on screen.
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "398" && GameHost.WorldReady, 30), GameHost.Screen());
		GameHost.Run(2);
		TestGame.CloseWindows();
	}

	[Fact]
	public void FriendBarShowsTheOfflineFriendWhoseIslandIsVisitedAndLeftForHome()
	{
		VisitOfflineFriend();
		Assert.Equal(WorldState.FRIEND_WORLD, WorldManager.instance.worldState);
		Assert.Equal("1", FriendData.instance.friendId);
		// Unit sid "308" is looked for on the friend's island; after the return, sid "3288" is
		// looked for on the home island.
		Assert.Contains(GameHost.Units, u => u.sid == "308");

		// Clicking home must reload scene "1" within 30 seconds and set the world state back to
		// the main world.
		Assert.True(GameHost.Click("HomeButton"));
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1" && GameHost.WorldReady, 30), GameHost.Screen());
		Assert.Equal(WorldState.MAIN_WORLD, WorldManager.instance.worldState);
		Assert.Contains(GameHost.Units, u => u.sid == "3288");
	}

	[Fact]
	public void GuestActionsPayTreasureFillTheWeeklyLadderAndAreLimitedPerFriendAndDay()
	{
		VisitOfflineFriend();
		Assert.True(GameHost.Click("GuestBonusButton"));
		Assert.True(WindowManager.instance.IsWindowOpen<GuestActionRewardWindow>(), GameHost.Screen());
		TestGame.CloseWindows();
		// Five free guest actions are expected on arrival; the four taps on different units leave
		// one, and each of them adds to material 26.
		Assert.Equal(5, Stock.instance.freeGuestAction);
		int coins = Stock.instance.GetMaterialCount(26);
		foreach (var unit in new[] { "#2", "#6", "#10", "#11" }) GameHost.Tap(unit);
		Assert.Equal(1, Stock.instance.freeGuestAction);
		Assert.Equal(4, GuestBonusManager.instance.madeActions);
		Assert.True(Stock.instance.GetMaterialCount(26) > coins, "each guest action pays a treasure");

		coins = Stock.instance.GetMaterialCount(26);
		// The fifth action uses the last free one and brings the saved weekly count to 5. That
		// tier's reward comes on top of the action's own treasure, so material 26 is checked with
		// >= coins + 50.
		GameHost.Tap("#12");
		Assert.Equal(0, Stock.instance.freeGuestAction);
		Assert.Equal(5, (int)PrefsManager.GetObj(PrefsTypes.MadeGuestActions));
		Assert.True(Stock.instance.GetMaterialCount(26) >= coins + 50, "the first tier (5 actions) pays 50 coins");
		TestGame.CloseWindows();

		// With no free actions left, the tap on "#13" takes exactly one of material 249.
		int strollers = Stock.instance.GetMaterialCount(249);
		GameHost.Tap("#13");
		Assert.Equal(strollers - 1, Stock.instance.GetMaterialCount(249));
		// Taking the remaining strollers - 1 empties material 249. The next tap on "#6" must then
		// pay nothing and count nothing: madeActions stays at six (four taps, then "#12", then
		// "#13").
		Stock.instance.Take(249, strollers - 1, null);
		coins = Stock.instance.GetMaterialCount(26);
		GameHost.Tap("#6");
		Assert.Equal(coins, Stock.instance.GetMaterialCount(26));
		Assert.Equal(6, GuestBonusManager.instance.madeActions);
		TestGame.CloseWindows();

		Assert.True(GameHost.Click("HomeButton"));
		GameHost.StepUntil(() => GameHost.Scene == "1" && GameHost.WorldReady, 30);
		// Back home, the saved friends map must hold freeGifts "0" for friend "1", so the limit
		// for that friend outlives the visit.
		var friends = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.friends).ToString());
		Assert.Equal("0", friends["1"]["freeGifts"].ToString());
	}

	[Fact]
	public void AFacebookFriendWhoPlaysIsInTheBarWithTheServersLevelAndTheirIslandIsVisited()
	{
		TestGame.StartInWorld();
		// Adding 19 of material 29 brings the player to level 2, as LevelTests also shows.
		Stock.instance.Add(29, 19);
		// The friend id returned by the first login is the one later looked up in
		// inGameFacebookFriends; a second login follows ProductionTests.Ready.
		var friend = AccountTests.LogInToFacebook();
		ProductionTests.Ready();
		AccountTests.LogInToFacebook();
		Assert.True(GameHost.StepUntil(() => SocialNetworking.instance.inGameFacebookFriends.ContainsKey(friend), 10));
		GameHost.Click("switchFriendPanel");
		Assert.True(InterfaceManager.instance.friendPanelOn);
		Assert.Contains(Object.FindObjectsOfType<FriendScrollItem>(), i => i.Id == null); // an invite slot beside the two friends
		var item = Object.FindObjectsOfType<FriendScrollItem>().Single(i => i.Id == friend);
		// The bar must show level "2" for this friend.
		Assert.Equal("2", item.levelLabel.text);
		// TestGame.Logged with LogType.Exception gathers the exceptions logged while the visit
		// loads, and the list must stay empty.
		var failed = TestGame.Logged(() => // the friend's fresh island: empty fields, a mine's bonus
		{
			UICamera.Notify(item.gameObject, "OnClick", null);
			Assert.True(GameHost.StepUntil(() => GameHost.Scene == "398" && GameHost.WorldReady, 30), GameHost.Screen());
			GameHost.Run(3);
		}, LogType.Exception);
		Assert.Empty(failed);
		Assert.Equal(WorldState.FRIEND_WORLD, WorldManager.instance.worldState);
		Assert.Equal(friend, FriendData.instance.friendId);
		// Exactly two units with sid "203" or "2748" are expected on the friend's island.
		var built = GameHost.Units.Where(u => u.sid == "203" || u.sid == "2748").ToList();
		Assert.Equal(2, built.Count);
		Assert.All(built, u => Assert.NotNull(u.GetComponentInChildren<BonusItem>())); // a built barter and trade port hold a guest's bonus
	}

	[Fact]
	public void InvitingFromAnEmptySlotLogsInToFacebookAndThenSendsTheAppRequest()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		GameHost.Click("switchFriendPanel");
		// Clicks the first bar slot that has no friend id, which is the invite slot, and steps one
		// second.
		void ClickFreeSlot()
		{
			UICamera.Notify(Object.FindObjectsOfType<FriendScrollItem>().First(i => i.Id == null).gameObject, "OnClick", null);
			GameHost.Run(1);
		}
		// Without a Facebook login the slot opens LoginNoticeWindow first; logging in there sets
		// the NeedConnectFb pref to 1.
		ClickFreeSlot();
		Assert.True(WindowManager.instance.IsWindowOpen<LoginNoticeWindow>(), GameHost.Screen());
		Assert.True(GameHost.Click("LoginNoticeWindow/Login"));
		GameHost.Run(1);
		Assert.True(SocialNetworking.instance.IsFBLogged);
		Assert.Equal(1, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb));
		Assert.DoesNotContain("app request sent", TestGame.Logged(ClickFreeSlot)); // the invite asks for the publish permission first
		// Only the second click after the login sends the app request.
		Assert.Contains("app request sent", TestGame.Logged(ClickFreeSlot));
	}

	[Fact]
	public void TowerInviteSendsTheCheckedFriendsTheInvitation()
	{
		TestGame.StartInWorld();
		var friend = AccountTests.LogInToFacebook();
		ProductionTests.Ready();
		AccountTests.LogInToFacebook();
		Assert.True(GameHost.StepUntil(() => SocialNetworking.instance.inGameFacebookFriends.ContainsKey(friend), 10));
		// OpenTower taps unit "3290" on the home island; the invite window's check box selects the
		// friend before the call.
		OpenTower();
		Assert.True(GameHost.Click("MFloorsWindow/OnInviteButtonClick"));
		Assert.True(GameHost.Click("CallFriendsWindow/OnCheckBoxButtonClick"));
		GameHost.Click("CallFriendsWindow/CallAllFriends"); // the publish permission first
		// The expected log line embeds the invitation title from Lang.localeDictionary, so the
		// check follows the loaded language pack.
		Assert.Contains("Facebook: app request \"" + Lang.localeDictionary["flash:1382952379781"] + "\" \"Invited to play game\" to " + friend,
			TestGame.Logged(() => GameHost.Click("CallFriendsWindow/CallAllFriends")));
	}

	/// <summary>
	/// Finds the island's single MFloors unit before tapping "3290", then waits up to 20 seconds
	/// for MFloorsWindow. Single fails the test on no tower or on several. Callers read capacity
	/// and stage from the returned unit.
	/// </summary>
	static MFloors OpenTower()
	{
		var tower = GameHost.Units.OfType<MFloors>().Single();
		GameHost.Tap("3290");
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<MFloorsWindow>(), 20), GameHost.Screen());
		return tower;
	}

	[Fact]
	public void TowerFloorIsBuiltWithMaterialKicksAndFinishedForItsChestTreasure()
	{
		ProductionTests.Ready(); // the start's windows closed, the news included (it comes once the units stand)
		var tower = OpenTower();
		// Opening the tower must have sent a floors/getfloorsdata request for the player's own id.
		Assert.Contains(TestGame.Requests("floors", "getfloorsdata"), r => (string)r["uID"] == User.instance.userID);
		Assert.True(GameHost.Click("MFloorsWindow/OnInviteButtonClick"));
		Assert.True(WindowManager.instance.IsWindowOpen<CallFriendsWindow>(), GameHost.Screen());
		// Without Facebook, inviting stops at LoginNoticeWindow; both windows are closed before
		// any material is given.
		GameHost.Click("CallFriendsWindow/CallAllFriends");
		Assert.True(WindowManager.instance.IsWindowOpen<LoginNoticeWindow>(), "inviting needs Facebook");
		GameHost.Click("LoginNoticeWindow/CloseWithSound");
		GameHost.Click("CallFriendsWindow/CloseWithSound");
		int coins = Stock.instance.GetMaterialCount(26);
		// Adds 2 minus the held count of material 130, so that two are held.
		Stock.instance.Add(130, 2 - Stock.instance.GetMaterialCount(130));
		// Two gifts use both pieces of material 130 and raise capacity to 2 and progress to "2/4",
		// with 10 of material 26 paid in total.
		GameHost.Click("requireItemPrefab/OnButtonClick");
		GameHost.Click("requireItemPrefab/OnButtonClick");
		Assert.Equal(0, Stock.instance.GetMaterialCount(130));
		Assert.Equal(2, tower.capacity);
		Assert.Equal("2/4", TestGame.Label("progressLabel"));
		Assert.Equal(coins + 10, Stock.instance.GetMaterialCount(26));

		// Finishing the stage sets it to 1 and pays 5 more of material 26, making coins + 15.
		// Quitting saves the user, whose floors data must then hold replaceID "40".
		Assert.True(GameHost.Click("MFloorsWindow/OnFinishStageClick"));
		Assert.Equal(1, tower.GetStage());
		Assert.Equal(coins + 15, Stock.instance.GetMaterialCount(26));
		GameHost.Quit();
		var user = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		Assert.Equal("40", user["Floors"]["floorsData"]["1"][0]["replaceID"].ToString());
	}

	/// <summary>
	/// Finds the one FloorsMaterialItem whose titleLabel starts with the given text, clicks its
	/// OnButtonClick child and steps one second; no match or two matches fail the test.
	/// </summary>
	static void Give(string item)
	{
		var give = Object.FindObjectsOfType<FloorsMaterialItem>().Single(i => i.GetComponentsInChildren<UILabel>().Any(l => l.name == "titleLabel" && l.text.StartsWith(item)));
		UICamera.Notify(give.transform.Find("OnButtonClick").gameObject, "OnClick", null);
		GameHost.Run(1);
	}

	[Fact]
	public void OnAFriendsTowerTheFreeKickTicketIsGivenOncePerFriendAndTheKickIsSentToTheOwner()
	{
		VisitOfflineFriend();
		OpenTower();
		// One of material 2834 is expected on the friend's tower. Giving it uses it up, marks the
		// free floors action as used and sends an mfkick request with fID set to the player's id,
		// uID "1", replaceID "14" and kickCount "1".
		Assert.Equal(1, Stock.instance.GetMaterialCount(2834));
		Give("Free kick");
		Assert.Equal(0, Stock.instance.GetMaterialCount(2834));
		Assert.True(FriendsManager.instance.IsFreeFloorsActionUsed);
		var kick = TestGame.Requests("floors", "mfkick").Last(r => (string)r["fID"] == User.instance.userID);
		Assert.Equal(("1", "14", "1"), ((string)kick["uID"], (string)kick["replaceID"], (string)kick["kickCount"]));

		GameHost.Click("MFloorsWindow/CloseWithSound");
		OpenTower();
		Assert.Equal(0, Stock.instance.GetMaterialCount(2834));
		// On the second visit the ticket stays at zero and material 130 is emptied. Giving wood
		// then sends no second kick, since Assert.Single counts this player's kicks, and closing
		// the tower leads to PurchaseWindow.
		Stock.instance.Take(130, Stock.instance.GetMaterialCount(130), null);
		Give("Wood");
		Assert.Single(TestGame.Requests("floors", "mfkick"), r => (string)r["fID"] == User.instance.userID);
		GameHost.Click("MFloorsWindow/CloseWithSound");
		Assert.True(WindowManager.instance.IsWindowOpen<PurchaseWindow>(), GameHost.Screen());
	}

	[Fact]
	public void AFriendsKickWaitingOnTheServerIsAddedToTheOwnersTowerOnceAndListsTheHelper()
	{
		var helper = "Helper " + System.Guid.NewGuid().ToString("N"); // the friend's device, logged in to Facebook, kicks as its device id
		// FACEBOOK_ACCOUNT is cleared in finally, so the helper name applies only to this first
		// start and login.
		System.Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", helper);
		try { TestGame.StartInWorld(); AccountTests.LogInToFacebook(); }
		finally { System.Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", null); }
		// The userID after the helper's start is the device id that the helper kicks as.
		var helperDevice = User.instance.userID;
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		var account = AccountTests.LogInToFacebook(); // a friend's kick names the owner by the Facebook account
		TestGame.CloseWindows();
		// Posts the kick directly as a socket request, with uID the owner's Facebook account and
		// fID the helper's device, then waits up to 10 seconds for it to finish.
		var sent = WebRequestPost.StartSocketWebRequest(new System.Collections.Generic.Dictionary<string, string>
			{ { "ctr", "floors" }, { "act", "mfkick" }, { "uID", account }, { "fID", helperDevice }, { "kickCount", "1" }, { "replaceID", "40" }, { "wID", "1" } });
		Assert.True(GameHost.StepUntil(() => sent.finish, 10));
		// Opening the tower takes in the waiting kick: capacity 1, the "Friends who helped" label,
		// and the helper's name under friendsGrid.
		var tower = OpenTower();
		Assert.Equal(1, tower.capacity);
		Assert.Equal("Friends who helped", TestGame.Label("friendsPoolLabel"));
		Assert.Contains("/friendsGrid/" + helper + "/", GameHost.Screen());

		// Reopening must not add the same kick again: capacity stays 1 and progress reads "1/4".
		GameHost.Click("MFloorsWindow/CloseWithSound");
		OpenTower();
		Assert.Equal(1, tower.capacity);
		Assert.Equal("1/4", TestGame.Label("progressLabel"));
	}
}
