/*
 * Checks rewards reaching the player: the login bonus and a server gift at start, the timed chest,
 * an achievement stage, the calendar, the registration bonus and leaderboard scores kept in the
 * save. TestGame.Server sets JSON for the server to send; each test that sets a key puts it back
 * to null in finally so later starts get none. Amounts are read from the stock by sid (26 coins,
 * 27 gems) before and after each click.
 */
using Xunit;

public class RewardTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	[Fact]
	public void DailyLoginBonusAndServerGiftArriveAtStart()
	{
		// The gift grants one of sid 832, seen in the stock once the world has run.
		TestGame.Server("{\"adminGift\":[{\"832\":1}]}");
		try
		{
			TestGame.StartInWorld();
			GameHost.Run(3);
			Assert.Equal(1, Count(832));
			Assert.Contains("EverydayBonusWindow/TakeBonus", QuestTests.Windows());
			int coins = Count(26);
			Assert.True(GameHost.Click("TakeBonus"));
			GameHost.Run(1);
			Assert.Equal(coins + 20, Count(26));
		}
		finally { TestGame.Server("{\"adminGift\":null}"); }
	}

	[Fact]
	public void TimedChestGivesItsRewardOnceAndTheNextWaitsForItsTimer()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("openChestBonusWindow"));
		GameHost.Run(1);
		// The chest's button is hidden at first and appears after about five more seconds.
		Assert.DoesNotContain("getRewardButton", QuestTests.Windows());
		GameHost.Run(5);
		Assert.Contains("itemPrefab/getRewardButton", QuestTests.Windows());
		int coins = Count(26);
		GameHost.Click("OnGetRewardButtonClick");
		GameHost.Run(1);
		Assert.Equal(coins + 50, Count(26));
		Assert.DoesNotContain("getRewardButton", QuestTests.Windows());
		// Claiming moves the chest counter on to 2, whose timer starts again.
		Assert.Equal(2, MBoxManager.instance.CurrentChest);
	}

	[Fact]
	public void AchievementStageIsEarnedByProgressAndClaimedInItsWindow()
	{
		TestGame.StartInWorld();
		GameHost.Run(4);
		TestGame.CloseWindows();
		Stock.instance.Add(124, 10);
		// The achievement counts wheat added to the stock; its first stage wants 10, the next 100.
		Assert.Equal(10, AchivementManager.instance.achivements[1].count);
		Assert.True(GameHost.Click("openAchivementWindow"));
		GameHost.Run(1);
		Assert.Contains("progressLabel \"10/10\"", QuestTests.Windows());
		Assert.Contains("achivementItem/getRewardButton", QuestTests.Windows());
		Assert.True(GameHost.Click("GetRewardClick"));
		GameHost.Run(1);
		Assert.Equal(1, AchivementManager.instance.achivements[1].stage);
		Assert.Contains("progressLabel \"10/100\"", QuestTests.Windows());
	}

	[Fact]
	public void CalendarGiftOfTodayIsTakenOnceAndAMissedDayCostsAGem()
	{
		TestGame.StartInWorld();
		GameHost.Run(4);
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("openCalendar"));
		GameHost.Run(1);
		int today = UnixTime.instance.DateTimeFromUnixTime().Day, coins = Count(26), gems = Count(27);
		Assert.True(GameHost.Click(today + "/_buttonGetToday"));
		GameHost.Run(1);
		// Today's gift is 10 coins plus the day of the month: on the 5th it pays 15.
		Assert.Equal(coins + 10 + today, Count(26));
		Assert.False(GameHost.Click(today + "/_buttonGetToday"));
		Assert.Equal(coins + 10 + today, Count(26));
		// On the first of the month there is no earlier day to buy.
		if (today == 1) return;
		Assert.True(GameHost.Click(today - 1 + "/_buttonBuy"));
		GameHost.Click("OnConfirmClick");
		GameHost.Run(1);
		// A missed day costs a gem, but a day that is a multiple of 7 gives one back: on the 8th,
		// buying day 7 leaves the gems unchanged.
		Assert.Equal(gems - 1 + ((today - 1) % 7 == 0 ? 1 : 0), Count(27));
	}

	[Fact]
	public void LinkedGamesRegistrationRewardIsPaidOnceAfterASync()
	{
		// Bonus 7, for registration, pays 2 gems.
		TestGame.Server("{\"bonusList\":{\"7\":{\"event\":\"Registration\",\"count\":0,\"rewardMobile\":{\"27\":2}}}}");
		try
		{
			TestGame.StartInWorld();
			int gems = Count(27);
			GameHost.Run(6);
			Assert.Equal(gems + 2, Count(27));
			// The claim is sent as a checkfbbonus request carrying the bonus id.
			Assert.Equal("7", (string)TestGame.Requests("user", "checkfbbonus")[0]["bID"]);
			GameHost.Click("CloseWithSound");
			Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<CrossPromoWindow>(), 4));
			Assert.Contains("CrossPromoWindow/FB/fbConnectLabel \"flash:1480498379105\"", GameHost.Screen());
			SocialNetworking.instance.SyncUserData();
			GameHost.Run(4);
			// After a sync the gems are unchanged and only one claim request was sent, so the
			// bonus is paid once.
			Assert.Equal(gems + 2, Count(27));
			Assert.Single(TestGame.Requests("user", "checkfbbonus"));
		}
		finally { TestGame.Server("{\"bonusList\":null}"); }
	}

	[Fact]
	public void TotemWindowCountsTheAmuletPiecesInStock()
	{
		TestGame.StartInWorld();
		GameHost.Run(4);
		TestGame.CloseWindows();
		// Two amulet pieces in the stock show as 2 of 12.
		Stock.instance.Add(821, 1);
		Stock.instance.Add(825, 1);
		Assert.True(GameHost.Click("openAchivementWindow"));
		GameHost.Click("OpenTotemWindow");
		GameHost.Click("CloseWithSound");
		GameHost.Run(1);
		Assert.Contains("TotemWindow/countLabel \"2/12\"", QuestTests.Windows());
	}

	[Fact]
	public void SignedOutLeaderboardScoresAreKeptInTheSave()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		SocialNetworking.instance.DisconnectFromGameServices();
		var ids = new System.Collections.Generic.Dictionary<LeaderboardType, string> { { LeaderboardType.Trades, "" } };
		// The score kept so far, read before the increments.
		int trades = LeaderBoardSaveManager.GetData(ids)[LeaderboardType.Trades];
		GameServices.GameServiceController.SetLeaderboardProgressIncrement(LeaderboardType.Trades, 1);
		GameServices.GameServiceController.SetLeaderboardProgressIncrement(LeaderboardType.Trades, 1);
		Assert.False(GameServices.GameServiceController.IsConnected());
		// Quitting writes the save; with the services disconnected, both increments of 1 must be
		// in it as the old score plus 2, under the leaderboard's number.
		GameHost.Quit();
		var user = LitJson.JsonMapper.ToObject(SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.User).ToString());
		Assert.Equal((trades + 2).ToString(), user["Leaderboards"][((int)LeaderboardType.Trades).ToString()].ToString());
	}
}
