using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WindowQueueTests
{
	// the queue's window types, the head marked * when it is on screen
	static string Queue() => string.Join(",", WindowManager.instance.WindowsQueue.Select((w, i) => w.Type.Name + (i == 0 && w.Window.gameObject.activeSelf ? "*" : "")));

	[Fact]
	public void WindowsQueueByPriorityOneShownAtATimeAndBrokenOnesAreDropped()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		var wm = WindowManager.instance;
		wm.ClearQueue();
		Assert.False(InterfaceManager.instance.isHide);

		wm.AddWindowToQueue<SettingsWindow>(WindowPriority.Normal);
		wm.AddWindowToQueue<TravelWindow>(WindowPriority.Low);
		wm.AddWindowToQueue<StockWindow>(WindowPriority.EndOfQueue);
		wm.AddWindowToQueue<AchivementWindow>(WindowPriority.High);
		Assert.Equal("AchivementWindow*,SettingsWindow,TravelWindow,StockWindow", Queue());
		Assert.Equal(wm.GetWindow<AchivementWindow>().InterfaceState != InterfaceState.Full, InterfaceManager.instance.isHide);

		wm.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, new Hashtable { { "title", "t" }, { "message", "m" } });
		Assert.StartsWith("SimpleWindow*,AchivementWindow,", Queue());

		// a window that fails to open is closed and the next one opens
		wm.AddWindowToQueue<PromoWindow>(WindowPriority.OverOtherWindows, new Hashtable());
		Assert.StartsWith("SimpleWindow*,AchivementWindow", Queue());

		// a destroyed window's entry is dropped from the queue
		Object.DestroyImmediate(wm.GetWindow<StockWindow>().gameObject);
		wm.AddWindowToQueue<ShipWindow>(WindowPriority.EndOfQueue);
		Assert.DoesNotContain("StockWindow", Queue());

		wm.WindowsQueue[0].Window.CloseWindow();
		Assert.StartsWith("AchivementWindow*,", Queue());
		for (int i = 0; i < 9 && !wm.IsQueueEmpty(); i++) wm.WindowsQueue[0].Window.CloseWindow();
		Assert.True(wm.IsQueueEmpty());
		Assert.False(InterfaceManager.instance.isHide);
	}

	// A daily and a story quest rewarded at once share the one reward window: closing the story's shows the daily's again, then the next window.
	[Fact]
	public void AHeadWhoseWindowAnotherEntryClosedOpensAgain()
	{
		ProductionTests.Ready();
		var wm = WindowManager.instance;
		wm.AddWindowToQueue<QuestRewardWindow>(WindowPriority.Normal, new Hashtable { { "id", "dailyQuest" }, { "bonuses", new Dictionary<int, int> { { 26, 5 } } } });
		wm.AddWindowToQueue<QuestRewardWindow>(WindowPriority.High, new Hashtable { { "id", "2" }, { "bonuses", new Dictionary<int, int> { { 26, 50 } } } });
		Assert.Equal("QuestRewardWindow*,QuestRewardWindow", Queue());
		Assert.True(GameHost.Click("QuestRewardWindow/CloseWithSound"));
		Assert.Equal("QuestRewardWindow*", Queue());
		Assert.True(GameHost.Click("QuestRewardWindow/CloseWithSound"));
		GameHost.Tap("300");
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<ProductionWindow>(), 3), Queue());
	}

	// The start's news and server gift, then every window a player reaches from the panel,
	// from the windows it opens and from the units of the home island, each closed before the next: none logs an error.
	[Fact]
	public void WindowsOpenFromTheirCallersWithoutErrors()
	{
		var errors = new List<string>();
		var opened = new HashSet<string>();
		Application.LogCallback log = (m, s, t) => { if (t == LogType.Error || t == LogType.Exception) errors.Add(m + "\n" + s); };
		Window.openWindowEvent seen = w => opened.Add(w.GetType().Name);
		TestGame.Server("{\"adminGift\":[{\"832\":1}]}");
		try
		{
			TestGame.StartInWorld();
			Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowInQueue<UpdateNewsWindow>(), 10)); // queued behind the daily bonus, as the island's units are placed
			Application.logMessageReceived += log;
			Window.OnOpenWindow += seen;
			TestGame.CloseWindows();
			foreach (var path in new[] { "openShopNew", "openCloseSettingsWindow/OpenLanguageWindow", "openStock/OpenStockSellWindow", "openMap", "openCalendar",
				"openAchivementWindow/OpenTotemWindow", "openCollectionWindow", "openBankGems/OpenSpecialVersion", "openEnergyPurchase", "openShipWindow/OpenUpgradeWindow",
				"openTreasureHelpWindow", "openChestBonusWindow", "openGameRatingWindow", "PirateEventButton/ToPirateShop", "300", "321", "301", "309", "Mining/Mining", "MFloors" })
			{
				foreach (var step in path.Split('/'))
				{
					Assert.True(GameHost.Click(step) || GameHost.Tap(step), step + " " + Queue());
					GameHost.Run(1);
				}
				for (int i = 0; i < 3 && !WindowManager.instance.IsQueueEmpty(); i++) { WindowManager.instance.ClearQueue(); GameHost.Run(0.5f); } // a window queued behind shows when the one over it closes
			}
			// windows their callers queue without arguments from places not on the home island's screen (the floors window's invite, the pet, puzzle, trader and port help…), and those no caller opens
			foreach (var type in new[] { typeof(CallFriendsWindow), typeof(DailyQuestWindow), typeof(ValuablesShopWindow), typeof(NoInternetWindow), typeof(WaitToLoadWindow),
				typeof(PetHelpWindow), typeof(PuzzleHelpWindow), typeof(TraderHelpWindow), typeof(TradingPortWindow),
				typeof(PromotionWindow), typeof(FriendWindow), typeof(MessageWindow), typeof(QuitWindow), typeof(MegaFieldWindowController), typeof(StarObservatoryWindowHelpWindow) })
			{
				typeof(WindowManager).GetMethod("AddWindowToQueue").MakeGenericMethod(type).Invoke(WindowManager.instance, new object[] { WindowPriority.OverOtherWindows, null });
				GameHost.Run(0.5f);
				WindowManager.instance.ClearQueue();
				GameHost.Run(0.5f);
			}
			WindowManager.instance.AddWindowToQueue<WigwamInfoWindow>(WindowPriority.Normal, new Hashtable { { "finishTime", UnixTime.instance.GetNowTime() + 60 }, { "isWorker", true } }); // as a hired worker's hut queues it
			GameHost.Run(0.5f);
		}
		finally
		{
			TestGame.Server("{\"adminGift\":null}");
			Application.logMessageReceived -= log;
			Window.OnOpenWindow -= seen;
		}
		Assert.True(errors.Count == 0, string.Join("\n", errors));
		Assert.Equal("AchivementWindow,AdminGiftWindow,BackPackUpgradeWindow,BankWindow,BankWindowSpecial,CalendarWindowView,CallFriendsWindow,ChangerWindow,ChestBonusWindow,"
			+ "ChooseLangWindow,CollectionWindow,ConstructWindow,DailyQuestWindow,FriendWindow,LoginNoticeWindow,MFloorsWindow,MegaFieldWindowController,MessageWindow,MiningWindow,"
			+ "NoInternetWindow,PetHelpWindow,PirateExchangeWindow,PirateShopWindow,ProductFieldWindowNew,ProductionWindow,PromotionWindow,PurchaseWindow,PuzzleHelpWindow,QuitWindow,"
			+ "SettingsWindow,ShipWindow,ShopWindowNew,StarObservatoryWindowHelpWindow,StockSellWindow,StockWindow,TerritoryHelpWindow,TotemWindow,TraderHelpWindow,TradingPortWindow,"
			+ "TravelWindow,UpdateNewsWindow,ValuablesShopWindow,WaitToLoadWindow,WigwamInfoWindow",
			string.Join(",", opened.OrderBy(n => n, System.StringComparer.Ordinal)));
	}
}
