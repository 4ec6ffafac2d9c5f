/*
 * Plays the island's trade buildings through the game's own clicks: the port order from packing to
 * payout, buying more ships and checking where they sail, and a barter of a quest offer.
 * StartOnTheIsland is the shared start for all three tests. Counts are read before an action and
 * compared after it, and the ship test collects logged errors and exceptions over the whole run.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class TradeTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	// In the world with the windows the start queues (daily bonus, the news five seconds in) closed.
	internal static void StartOnTheIsland()
	{
		TestGame.StartInWorld();
		// CloseWindows closes only what is queued when it runs, so the game runs first.
		GameHost.Run(5);
		TestGame.CloseWindows();
	}

	[Fact]
	public void PortOrderIsPackedSentReturnedForGemsAndPaysOut()
	{
		StartOnTheIsland();
		var port = TradeOrderManager.instance;
		Assert.True(GameHost.Tap("2748"));
		Assert.True(WindowManager.instance.IsWindowOpen<TradingPortWindow>());

		// With only the starting stock, packing leaves at least one box of the first order not
		// ready.
		GameHost.Click("OnPackButtonClick");
		Assert.False(port.TradeOrderData[0].boxes.Values.All(b => b.isReady));

		var need = new[] { 124, 130, 131 };
		var before = need.ToDictionary(s => s, Count);
		// Adding 3 of each needed material and packing again uses exactly what was added: every
		// count returns to its earlier value, and every box is ready.
		Stock.instance.AddAll(need.ToDictionary(s => s, s => 3));
		GameHost.Click("OnPackButtonClick");
		Assert.All(need, s => Assert.Equal(before[s], Count(s)));
		Assert.True(port.TradeOrderData[0].boxes.Values.All(b => b.isReady));

		GameHost.Click("OnSendButtonClick");
		Assert.True(port.TradeOrderData[0].isSended);
		// Sending puts the delivery's end in the future by the game's UnixTime clock.
		Assert.True(port.TradeOrderData[0].timeFinishDeliver > UnixTime.instance.GetNowTime());

		int gems = Count(27), exp = Count(29);
		// Bringing the ship back early, once confirmed, costs 2 of sid 27 and moves the delivery's
		// end into the past.
		GameHost.Click("OnReturnShipButtonClick");
		GameHost.Click("OnConfirmClick");
		Assert.Equal(gems - 2, Count(27));
		Assert.True(port.TradeOrderData[0].timeFinishDeliver < UnixTime.instance.GetNowTime());

		GameHost.Click("OnGetRewardButtonClick");
		Assert.True(Count(29) > exp);
		GameHost.Click("CloseWithSound");
		// Once the reward is taken and the window closed, the first slot waits for a new order and
		// is no longer marked as sent.
		Assert.Equal(PortState.WaitReady, port.currentPortStates[0]);
		Assert.False(port.TradeOrderData[0].isSended);
	}

	// The start places the first ship, each bought ship gets the spawner's next spot on the water, and none of it logs an exception.
	[Fact]
	public void EachBoughtShipSailsToItsOwnSpotByThePort()
	{
		var errors = TestGame.Logged(() =>
		{
			StartOnTheIsland();
			Stock.instance.Add(26, 2000);
			Assert.True(GameHost.Tap("2748"));
			// Skip(1) passes over the first port item, whose ship the start places; every other
			// item is unlocked and its ship bought, with a confirmation clicked whenever a
			// ConfirmWindow appears.
			foreach (var item in UnityEngine.Object.FindObjectsOfType<TradingPortItem>().Skip(1))
				foreach (var button in new[] { "OnOpenLockButton", "OnBuyShipButton" })
				{
					// The click goes to this item's own child button, found by name under its
					// transform.
					UICamera.Notify(item.transform.Find(button).gameObject, "OnClick", null);
					GameHost.Run(0.2f);
					if (UnityEngine.Object.FindObjectOfType<ConfirmWindow>() != null) GameHost.Click("OnConfirmClick");
				}
			GameHost.Run(1);
			// Sorting by sid fixes the order in which the three positions are compared with the
			// expected spots.
			var ships = GameHost.Units.Where(u => new[] { "2745", "2746", "2747" }.Contains(u.sid)).OrderBy(u => u.sid).Select(u => (UnityEngine.Vector2)u.transform.position).ToList();
			Assert.Equal(new[] { new UnityEngine.Vector2(-4.4f, -1.8f), new UnityEngine.Vector2(-5.4f, -2.6f), new UnityEngine.Vector2(-4.6f, -3.6f) }, ships);
		}, UnityEngine.LogType.Exception, UnityEngine.LogType.Error);
		Assert.Empty(errors);
	}

	[Fact]
	public void BarterIsRefusedWithoutGoodsThenSwapsQuestOfferForCoins()
	{
		StartOnTheIsland();
		int wheat = Count(124), coins = Count(26);
		Assert.True(GameHost.Tap("203"));
		GameHost.Run(1);
		Assert.True(WindowManager.instance.IsWindowOpen<BarterWindow>());
		// Without enough of sid 124, buying closes the barter window and leaves both counts
		// unchanged.
		GameHost.Click("BuyClick");
		Assert.False(WindowManager.instance.IsWindowOpen<BarterWindow>());
		Assert.Equal((wheat, coins), (Count(124), Count(26)));

		TestGame.CloseWindows();
		// Tops sid 124 up to exactly 6, whatever the start held.
		Stock.instance.Add(124, 6 - wheat);
		Assert.True(GameHost.Tap("203"));
		GameHost.Run(1);
		coins = Count(26);
		GameHost.Click("BuyClick");
		GameHost.Click("OnConfirmClick");
		// The swap takes all 6, leaving 0, pays 50 of sid 26, and marks offer "5" as selected.
		Assert.Equal((0, coins + 50), (Count(124), Count(26)));
		Assert.True(BarterManager.instance.BarterData.selectedItemsStates["5"]);
	}
}
