using System.Linq;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class FriendTests
{
	static void VisitOfflineFriend()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		GameHost.Click("switchFriendPanel");
		var friend = Object.FindObjectsOfType<FriendScrollItem>().Single(i => i.Id == "1");
		Assert.Equal("50", friend.levelLabel.text);
		UICamera.Notify(friend.gameObject, "OnClick", null);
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
		Assert.Contains(GameHost.Units, u => u.sid == "308");

		Assert.True(GameHost.Click("HomeButton"));
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1" && GameHost.WorldReady, 30), GameHost.Screen());
		Assert.Equal(WorldState.MAIN_WORLD, WorldManager.instance.worldState);
		Assert.Contains(GameHost.Units, u => u.sid == "3288");
	}

	[Fact]
	public void GuestActionsPayTreasureFillTheWeeklyLadderAndAreLimitedPerFriendAndDay()
	{
		VisitOfflineFriend();
		Assert.Equal(5, Stock.instance.freeGuestAction);
		int coins = Stock.instance.GetMaterialCount(26);
		foreach (var unit in new[] { "#2", "#6", "#10", "#11" }) GameHost.Tap(unit);
		Assert.Equal(1, Stock.instance.freeGuestAction);
		Assert.Equal(4, GuestBonusManager.instance.madeActions);
		Assert.True(Stock.instance.GetMaterialCount(26) > coins, "each guest action pays a treasure");

		coins = Stock.instance.GetMaterialCount(26);
		GameHost.Tap("#12");
		Assert.Equal(0, Stock.instance.freeGuestAction);
		Assert.Equal(5, (int)PrefsManager.GetObj(PrefsTypes.MadeGuestActions));
		Assert.True(Stock.instance.GetMaterialCount(26) >= coins + 50, "the first tier (5 actions) pays 50 coins");
		TestGame.CloseWindows();

		int strollers = Stock.instance.GetMaterialCount(249);
		GameHost.Tap("#13");
		Assert.Equal(strollers - 1, Stock.instance.GetMaterialCount(249));
		Stock.instance.Take(249, strollers - 1, null);
		coins = Stock.instance.GetMaterialCount(26);
		GameHost.Tap("#6");
		Assert.Equal(coins, Stock.instance.GetMaterialCount(26));
		Assert.Equal(6, GuestBonusManager.instance.madeActions);
		TestGame.CloseWindows();

		Assert.True(GameHost.Click("HomeButton"));
		GameHost.StepUntil(() => GameHost.Scene == "1" && GameHost.WorldReady, 30);
		var friends = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.friends).ToString());
		Assert.Equal("0", friends["1"]["freeGifts"].ToString());
	}

	[Fact]
	public void InvitingFromAnEmptySlotAsksForFacebookWhoseLoginIsCancelled()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		GameHost.Click("switchFriendPanel");
		var free = Object.FindObjectsOfType<FriendScrollItem>().First(i => i.Id == null);
		UICamera.Notify(free.gameObject, "OnClick", null);
		GameHost.Run(1);
		Assert.True(WindowManager.instance.IsWindowOpen<LoginNoticeWindow>(), GameHost.Screen());
		Assert.True(GameHost.Click("LoginNoticeWindow/Login"));
		GameHost.Run(1);
		Assert.False(SocialNetworking.instance.IsFBLogged);
		Assert.Equal(0, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb));
		Assert.Single(SocialNetworking.instance.inGameFacebookFriends);
	}
}
