/*
 * Tests drive the offers strip in a hosted game. Each test starts in the world and runs two
 * seconds of game time. It then opens an offer by clicking its strip item and checks the window
 * type, the screen text and the gem count. Strip and OpenOffer both name an item by sid, "_" and
 * actType, so tests pick and compare offers by those keys. Tests that change shared game data,
 * billing or server state put it back in finally blocks, because later tests read the same
 * instances.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class SalesTests
{
	/// <summary>
	/// The keys are sorted so the whole strip can be compared with one fixed expected array.
	/// </summary>
	static string[] Strip() => Object.FindObjectsOfType<SaleScrollItem>().Select(i => i.sid + "_" + i.actType).OrderBy(k => k).ToArray();

	static Window OpenOffer(string key)
	{
		// Closes the window at the head of the queue, at most nine times, so the click below
		// reaches the strip and not a popup covering it.
		for (int i = 0; i < 9 && !WindowManager.instance.IsQueueEmpty(); i++) WindowManager.instance.WindowsQueue[0].Window.CloseWindow();
		// First throws when no strip item has this key, so a missing offer fails the test here.
		var item = Object.FindObjectsOfType<SaleScrollItem>().First(i => i.sid + "_" + i.actType == key);
		// The click is sent straight to the item's GameObject through UICamera.Notify, with no
		// screen hit test.
		UICamera.Notify(item.gameObject, "OnClick", null);
		// One second lets the offer window open. The result is the window at the head of the
		// queue, or null when the queue is empty.
		GameHost.Run(1);
		return WindowManager.instance.WindowsQueue.FirstOrDefault()?.Window;
	}

	/// <summary>
	/// Gems are read as material 27 from the stock.
	/// </summary>
	static int Gems => Stock.instance.GetMaterialCount(27);

	[Fact]
	public void OffersStripShowsEachOfferWhileItsTimeWindowIsOpen()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		Assert.Equal(new[] { "1_actions", "1_bigsale", "1_bulks", "1_sales", "2_actions", "3_actions", "4_actions", "5_actions", "6_actions" }, Strip());
		Assert.False(WindowManager.instance.IsWindowInQueue<BankWindow>(), "the bank's sale period is over");

		// This node is the live game data, so changes show at the next UpdateOffers and must be
		// undone in finally.
		var sale = GameData.instance.jsonData["sales"]["1"];
		int now = UnixTime.instance.GetNowTime();
		try
		{
			sale["duration"] = 1;
			// The cases with duration 1: started 3700 s ago is hidden, starting in 60 s is hidden,
			// and started 3597 s ago is shown. The shown case should end about 3 s later, and the
			// wait below checks that it does.
			foreach (var (time, shown) in new[] { (now - 3700, false), (now + 60, false), (now - 3597, true) })
			{
				sale["time"] = time;
				SalesManager.Instance.UpdateOffers();
				GameHost.Run(0.5f);
				Assert.Equal(shown, Strip().Contains("1_sales"));
			}
			GameHost.Run(3);
			Assert.DoesNotContain("1_sales", Strip());
			// The expired offer must also leave the manager's own table, not just the strip.
			Assert.False(SalesManager.Instance._offers.ContainsKey("1_sales"));
		}
		finally
		{
			sale["time"] = 1600000000;
			sale["duration"] = 100000;
		}
	}

	[Fact]
	public void PromoAndPremiumPacksShowTheirOfferOnlyAPaidBuyGrantsIt()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		Assert.IsType<PromoWindow>(OpenOffer("1_actions"));
		var screen = GameHost.Screen();
		Assert.Contains("itemsPrefab/countLable \"x20\"", screen);
		Assert.Contains("itemsPrefab#2/countLable \"x200\"", screen);
		int gems = Gems;
		Assert.True(GameHost.Click("BuyAction"));
		Assert.Equal(gems, Gems);

		Assert.IsType<PremiumSaleWindow>(OpenOffer("2_actions"));
		Assert.Contains("\"Gems\"", GameHost.Screen());
		// A paid purchase succeeds only while Billing.Paid is set. It is reset in finally so later
		// buys stay unpaid.
		Billing.Paid = true;
		try { GameHost.Click("OnBuyActionClick"); GameHost.Run(2); }
		finally { Billing.Paid = false; }
		Assert.Equal(gems + 50, Gems);
		Assert.DoesNotContain("2_actions", Strip());
		// A paid buy also sets the vip pref to 1.
		Assert.Equal(1, (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.vip));
		// The test server's control log must hold the order request the purchase sent.
		var log = new System.Net.Http.HttpClient().GetStringAsync("http://t-mob1.game.example/_control").Result;
		Assert.Contains("\"ctr\":\"orders\",\"act\":\"set\"", log);
	}

	// The actions the scene names open their own windows: the building's sale, the spirit's and the winter offer.
	[Fact]
	public void NamedActionsOpenTheirOwnOfferWindows()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		Assert.IsType<BuildingSaleWindow>(OpenOffer("4_actions"));
		Assert.Contains("\"Workshop\"", GameHost.Screen());
		Assert.IsType<MiraWindow>(OpenOffer("5_actions"));
		Assert.IsType<WinterPromoWindow>(OpenOffer("6_actions"));
		int gems = Gems;
		Assert.True(GameHost.Click("BuyAction"));
		Assert.Equal(gems, Gems);
	}

	[Fact]
	public void BigSaleShowsItsItemsAndPricesAndAnUnpaidBuyGrantsNothing()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		// Logged collects every error and exception logged while the block runs, and the test then
		// requires none.
		var errors = TestGame.Logged(() =>
		{
			Assert.IsType<BigsaleWindow>(OpenOffer("1_bigsale"));
			var screen = GameHost.Screen();
			Assert.Contains("\"Big sale\"", screen);
			Assert.Contains("\"x50\"", screen);
			Assert.Contains("\"x2000\"", screen);
			Assert.Contains(" 10$\"", screen);
			int gems = Gems;
			// With billing unpaid, the buy must leave the gem count unchanged.
			Assert.True(GameHost.Click("BuyIapWithReward"));
			Assert.Equal(gems, Gems);
		}, LogType.Error, LogType.Exception);
		Assert.Empty(errors); // the spirit fire goes round its path
	}

	[Fact]
	public void ReferralOfferOpensThePartnerLinkAndGivesItsRewardOnce()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		Assert.IsType<LinkSaleWindow>(OpenOffer("3_actions"));
		int gems = Gems;
		Assert.True(GameHost.Click("OnLinkButtonClick"));
		GameHost.Click("OnLinkButtonClick"); // a second tap pays nothing more
		GameHost.Run(3);
		// Both taps together grant exactly 5 gems, and the offer then leaves the strip.
		Assert.Equal(gems + 5, Gems);
		Assert.DoesNotContain("3_actions", Strip());
	}

	[Fact]
	public void ALevelFivePlayerWatchesRewardedVideosForTheOfferedTreasureUntilTheSessionLimit()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		Assert.DoesNotContain("TopPanel/AdsButton", GameHost.Screen());
		// The 170 of material 29 is expected to bring the player to level 5, which the next line
		// checks. The ads button may then appear once the windows are closed.
		Stock.instance.Add(29, 170);
		Assert.Equal(5, User.instance.userLevel);
		TestGame.CloseWindows();
		// Steps game time for up to 3 seconds until the button shows.
		Assert.True(GameHost.StepUntil(() => GameHost.Screen().Contains("TopPanel/AdsButton (button)"), 3));
		int gems = Gems;
		for (int video = 1; video <= 3; video++)
		{
			Assert.True(GameHost.Click("AdsButton"));
			Assert.True(WindowManager.instance.IsWindowOpen<AdsMainWindow>(), GameHost.Screen());
			if (video == 1) Assert.Contains("AdsMainWindow/grid/rewardItem/countLabel \"x2\"", GameHost.Screen()); // the first video's treasure: 2 gems
			Assert.True(GameHost.Click("WatchButtonClick"));
			Assert.True(WindowManager.instance.IsWindowOpen<AdsGiftWindow>(), GameHost.Screen());
			if (video == 1) Assert.Equal(gems + 2, Gems);
			Assert.True(GameHost.Click("OkButtonClick"));
		}
		Assert.DoesNotContain("TopPanel/AdsButton", GameHost.Screen()); // three a session, then an hour's pause
		// The pause end must be 3590 to 3600 seconds ahead. The range leaves room for the seconds
		// the test itself took.
		Assert.InRange(UnityAdsManager.Instance.GetSaveData().coldawnEndTime - UnixTime.instance.GetNowTime(), 3590, 3600);
	}

	// Job 95: the server's game-data patch opens a sale period; the gem bank opens after start-up, in its sale form.
	[Fact]
	public void GemBankOpensAfterStartDuringTheSalePeriodTheServerPatchOpens()
	{
		GameData.ReadStaticJsonData();
		// The unpatched money node is saved as JSON so finally can put it back.
		var money = GameData.staticJsonData["money"]["Android"].ToJson();
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// The patch opens a period from 60 s ago to an hour ahead, for level 5, with the entry
		// enabled.
		TestGame.Server("{\"gamedata\":{\"money\":{\"Android\":{\"duration\":48,\"date_from\":" + (now - 60) + ",\"date_to\":" + (now + 3600) + ",\"level\":[5],\"enabled\":1}}}}");
		// As in a new process: the patch is fetched at this start and the game data read again with it (as a language reload reads it).
		typeof(GameDataFromServer).GetField("isReady", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
		GameData.instance.ClearJson();
		try
		{
			TestGame.StartInWorld();
			GameHost.Run(2);
			Assert.True(WindowManager.instance.IsWindowInQueue<BankWindow>());
			// Closes whatever is in front, up to five times, until the bank window is the open
			// one.
			for (int i = 0; i < 5 && !WindowManager.instance.IsWindowOpen<BankWindow>(); i++) { GameHost.Click("CloseWithSound"); GameHost.Run(1); }
			Assert.Equal("flash:1382952380262", TestGame.Label("windowTitle"));
		}
		finally
		{
			TestGame.Server("{\"gamedata\":null}");
			GameData.staticJsonData["money"]["Android"] = LitJson.JsonMapper.ToObject(money);
			// Reading the game data again subscribed another GameData handler to the static
			// UserLvlUp event. All but the first are removed, so later level-ups are not handled
			// twice.
			var levelUp = typeof(User).GetField("UserLvlUp", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			foreach (var again in ((System.Delegate)levelUp.GetValue(null)).GetInvocationList().Where(h => h.Target is GameData).Skip(1)) // the second reading's level-up handler
				levelUp.SetValue(null, System.Delegate.Remove((System.Delegate)levelUp.GetValue(null), again));
		}
	}

	// Job 92: the sale's decor page and the bulk sets show their items and prices; the decor buy button is not written yet.
	[Fact]
	public void ItemSetsShowTheirItemsAndPrices()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		var errors = TestGame.Logged(() =>
		{
			Assert.IsType<SalesSetsWindow>(OpenOffer("1_sales"));
			var screen = GameHost.Screen();
			Assert.Contains("salesSetsDecorItem#3/titleLabel \"Fountain\"", screen);
			Assert.Contains("salesSetsDecorItem#3/oldPriceLabel \"8\"", screen);
			// The decor page must hold exactly four decor items.
			Assert.Equal(4, Object.FindObjectsOfType<SalesSetsDecorItem>().Length);
			int gems = Gems;
			Assert.True(GameHost.Click("BuyThisBonus"));
			Assert.Equal(gems, Gems);

			// The bulk sets reuse the same window type as the decor page.
			Assert.IsType<SalesSetsWindow>(OpenOffer("1_bulks"));
			screen = GameHost.Screen();
			Assert.Contains("salesSetsItem/title1 \"Wood\"", screen);
			Assert.Contains("salesSetsItem#4/count0 \"x20\"", screen);
			Assert.Contains("salesSetsItem#4/oldPriceLabel \"32\"", screen);
		}, LogType.Error, LogType.Exception);
		Assert.Empty(errors);
	}
}
