/*
 * Drives story quests, mission skipping, daily quests, the daily sender, the new-quest arrow and
 * mission help through the UI, reading results from the quest managers, the stock and the screen
 * text. Quests are keyed by string id in openQuests: a quest done by stock additions leaves it and
 * the next one enters. Windows narrows the screen dump to open windows and is also used by
 * RewardTests.
 */
using System.Linq;
using Xunit;

public class QuestTests
{
	/// <summary>
	/// Screen lists one object path per line, with a label's text in quotes; lines outside UI_Root
	/// and inside MainPanel are dropped so asserts match windows and not the HUD.
	/// </summary>
	internal static string Windows() => string.Join("\n", GameHost.Screen().Split('\n').Where(l => l.StartsWith("UI_Root/") && !l.Contains("MainPanel/")));

	[Fact]
	public void StoryQuestCountsItsMissionThenRewardsAndOpensTheNext()
	{
		TestGame.StartInWorld();
		GameHost.Run(3);
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("questsGrid/200"));
		GameHost.Run(1);
		Assert.Contains("QuestWindow/questTitle \"Harvest\"", Windows());
		TestGame.CloseWindows();

		int coins = Stock.instance.GetMaterialCount(26);
		// Four of the five wheat wanted leave the quest open with its mission count at 4; the
		// fifth finishes it.
		Stock.instance.Add(124, 4);
		Assert.Equal(4, QuestManager.instance.openQuests["1"].missionAndCount[1]);
		Stock.instance.Add(124, 1);
		GameHost.Run(1);
		Assert.False(QuestManager.instance.openQuests.ContainsKey("1"));
		Assert.True(QuestManager.instance.openQuests.ContainsKey("2"));
		Assert.Contains("QuestRewardWindow/grid/rewardItem/countLabel \"50\"", Windows());
		// The 50-coin reward is checked only as a lower bound.
		Assert.True(Stock.instance.GetMaterialCount(26) >= coins + 50);
		coins = Stock.instance.GetMaterialCount(26);
		// With quest 1 gone, more wheat pays nothing further.
		Stock.instance.Add(124, 5);
		Assert.Equal(coins, Stock.instance.GetMaterialCount(26));
		TestGame.CloseWindows();

		// The action is reported straight to the quest manager, which moves the story on to quest
		// 5 and chapter 2.
		QuestManager.instance.CheckAction("building", "storage", "132");
		GameHost.Run(2);
		Assert.True(QuestManager.instance.openQuests.ContainsKey("5"));
		Assert.Equal(2, QuestManager.instance.GetChapterDataToSave());
		Assert.True(WindowManager.instance.IsWindowInQueue<QuestWindowChapter>());
		// The chapter's bonus is already in this count, so taking and beginning the chapter must
		// leave the coins unchanged.
		coins = Stock.instance.GetMaterialCount(26); // the chapter's bonus is paid with the quest
		// The quest reward and level-up windows are closed in turn before the chapter window comes
		// up.
		Assert.True(GameHost.Click("QuestRewardWindow/CloseWithSound"));
		GameHost.Run(1);
		Assert.True(GameHost.Click("LevelUpWindow/CloseWithSound"));
		GameHost.Run(1);
		Assert.Contains("QuestWindowChapter/titleLabel \"Chapter done\"", Windows());
		Assert.Contains("QuestWindowChapter/rewardGrid/rewardItem \"100\"", Windows());
		Assert.True(GameHost.Click("GetReward"));
		GameHost.Run(1);
		Assert.Contains("QuestWindowChapter/titleLabel \"The farm\"", Windows());
		Assert.True(GameHost.Click("BeginChapter"));
		Assert.Equal(coins, Stock.instance.GetMaterialCount(26));

		// The next start neither pays the chapter again nor shows it: its end is kept as done.
		Assert.Empty(TestGame.Logged(() => { TestGame.Restart(); Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60)); }, UnityEngine.LogType.Exception));
		Assert.Equal(coins, Stock.instance.GetMaterialCount(26));
		Assert.True(QuestManager.instance.openQuests.ContainsKey("5"));
		Assert.False(WindowManager.instance.IsWindowInQueue<QuestWindowChapter>());
	}

	[Fact]
	public void SkippingAMissionPaysGemsAndCompletesTheQuest()
	{
		TestGame.StartInWorld();
		GameHost.Run(3);
		TestGame.CloseWindows();
		// The gems are cut to 4, one short of the skip's price of 5.
		Stock.instance.Take(27, Stock.instance.GetMaterialCount(27) - 4);
		GameHost.Click("questsGrid/200");
		Assert.True(GameHost.Click("OnSkipButtonClick"));
		// With too few gems there is no confirm to press, and the quest stays open.
		Assert.False(GameHost.Click("OnConfirmClick"));
		Assert.Equal(4, Stock.instance.GetMaterialCount(27));
		Assert.True(QuestManager.instance.openQuests.ContainsKey("1"));

		TestGame.CloseWindows();
		// 4 + 1 = 5 gems pays the skip exactly, leaving 0.
		Stock.instance.Add(27, 1);
		GameHost.Click("questsGrid/200");
		Assert.True(GameHost.Click("OnSkipButtonClick"));
		GameHost.Click("OnConfirmClick");
		GameHost.Run(1);
		Assert.Equal(0, Stock.instance.GetMaterialCount(27));
		Assert.False(QuestManager.instance.openQuests.ContainsKey("1"));
		Assert.True(QuestManager.instance.openQuests.ContainsKey("2"));
	}

	[Fact]
	public void DailyQuestStageCompletesIntoTheNextAndStartsOverNextDay()
	{
		TestGame.StartInWorld();
		GameHost.Run(4);
		TestGame.CloseWindows();
		Assert.True(GameHost.Tap("DailySender"));
		GameHost.Run(1);
		// The stage's three missions start with no progress.
		Assert.Equal(3, Windows().Split('\n').Count(l => l.Contains("/itemNeedHave \"0/")));
		int coins = Stock.instance.GetMaterialCount(26);
		// These additions finish the stage, which moves it to 2 and pays at least 30 coins.
		foreach (var (sid, n) in new[] { (124, 3), (130, 2), (133, 1), (132, 1) }) Stock.instance.Add(sid, n);
		GameHost.Run(1);
		Assert.Equal(2, DailyQuestManager.instance.Stage);
		Assert.True(Stock.instance.GetMaterialCount(26) >= coins + 30);
		Assert.True(WindowManager.instance.IsWindowInQueue<QuestRewardWindow>());
		TestGame.CloseWindows();
		// Three of sid 1159 buy one bench in the premium window, all of them spent.
		Stock.instance.Add(1159, 3);
		GameHost.Tap("DailySender");
		GameHost.Run(1);
		GameHost.Click("OpenPremiumWidnow");
		GameHost.Run(1);
		int benches = Stock.instance.GetMaterialCount(306);
		Assert.True(GameHost.Click("BuyThisItem"));
		Assert.Equal(0, Stock.instance.GetMaterialCount(1159));
		Assert.Equal(benches + 1, Stock.instance.GetMaterialCount(306));

		// A checkpoint one second in the past makes LoadQuests treat the day as over and restart
		// at stage 1.
		SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.DailyTimeCheckpoint, UnixTime.instance.GetNowTime() - 1);
		DailyQuestManager.instance.LoadQuests();
		Assert.Equal(1, DailyQuestManager.instance.Stage);
	}

	[Fact]
	public void TheDailySenderStandsOnTheIslandWhenTheHeroIsNearItsEdge()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		var hero = GameHost.Units.OfType<Hero>().Single(h => h.sid == "2");
		var before = UnityEngine.Object.FindObjectsOfType<DailySender>();
		// The hero is put on cell (1, 9) by the island's edge; SendMessage calls CreateSender by
		// name, and the new sender is found as the one not there before.
		hero.GetComponent<Replace>().positionInGrid = new UnityEngine.Vector2(1, 9); // where its walk can take it
		hero.SendMessage("CreateSender");
		var sender = UnityEngine.Object.FindObjectsOfType<DailySender>().Single(s => !before.Contains(s));
		Assert.Same(hero.GetComponentInParent<Island>(), sender.GetComponentInParent<Island>());
	}

	[Fact]
	public void NewQuestInTheListIsPointedAtForAWhile()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		// The arrow shows two seconds in and is gone six seconds later.
		Assert.Contains("questsGrid/200/ArrowQuestPrefab", GameHost.Screen());
		GameHost.Run(6);
		Assert.DoesNotContain("questsGrid/200/ArrowQuestPrefab", GameHost.Screen());
	}

	[Fact]
	public void MissionHelpLeadsToTheShopForWhatMakesItsTarget()
	{
		TestGame.StartInWorld();
		GameHost.Run(3);
		TestGame.CloseWindows();
		GameHost.Click("questsGrid/200");
		Assert.True(GameHost.Click("Help"));
		GameHost.Run(1);
		Assert.DoesNotContain("QuestWindow", Windows());
		Assert.Contains("ShopWindowNew/grid/PooledObject_0/item0/ItemNameLabel \"Field\"", Windows());

		// The bread's help opens the bakery with its bread; the rating's opens the rate window.
		TestGame.CloseWindows();
		Stock.instance.Add(124, 5);
		GameHost.Run(1);
		// Each pair is a quest id and the window text its Help must bring up.
		foreach (var (quest, window) in new[] { ("2", "ProductionWindow/buildingTitle \"Bakery\""), ("1155", "RateWindow/RateNow") })
		{
			TestGame.CloseWindows();
			// The list item is found by its quest id, and its object name makes the click path.
			Assert.True(GameHost.Click("questsGrid/" + UnityEngine.Object.FindObjectsOfType<QuestScrollItem>().Single(q => q.questId == quest).name));
			Assert.True(GameHost.Click("Help"));
			GameHost.Run(1);
			Assert.Contains(window, Windows());
		}
	}
}
