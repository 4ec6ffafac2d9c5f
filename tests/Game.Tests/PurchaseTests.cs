/*
 * Checks the gem bank, the special bank, buying energy and the gem-spend confirmation through the
 * UI, starting from 10 gems (sid 27) and 200 coins (sid 26) as the first test asserts.
 * Billing.Paid decides whether a bank purchase goes through; the paid test sets it only around its
 * clicks and resets it in finally, so later tests see unpaid purchases. Server orders are counted
 * as "orders"/"set" requests before and after, and only the difference is asserted.
 */
using SaveManagerNamespace;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	[Fact]
	public void BankPurchaseEndsUnpaidWithStockUnchanged()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		int orders = TestGame.Requests("orders", "set").Count;
		Assert.True(GameHost.Click("openBankGems"));
		Assert.True(GameHost.Click("realsGrid/bankItem/BuyIapWithReward"));
		GameHost.Run(1);
		// Unpaid, the stock, the vip flag and the order count all stay as they were.
		Assert.Equal(10, Count(27));
		Assert.Equal(200, Count(26));
		Assert.Equal(0, (int)PrefsManager.GetObj(PrefsTypes.vip));
		Assert.Equal(orders, TestGame.Requests("orders", "set").Count);
	}

	[Fact]
	public void PaidBankPurchaseGrantsThePackThroughTheRewardPath()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		int orders = TestGame.Requests("orders", "set").Count;
		Billing.Paid = true;
		try
		{
			Assert.True(GameHost.Click("openBankGems"));
			Assert.True(GameHost.Click("realsGrid/bankItem/BuyIapWithReward"));
		}
		finally { Billing.Paid = false; }
		// Three seconds let the reward path deliver the pack before the counts are read.
		GameHost.Run(3);
		// The pack's 20 gems on top of the 10 at start make the 30 shown on the HUD.
		Assert.Equal(10 + 20, Count(27));
		Assert.Equal("30", TestGame.Hud("gemsLabel"));
		Assert.Equal(1, (int)PrefsManager.GetObj(PrefsTypes.vip));
		Assert.Equal(orders + 1, TestGame.Requests("orders", "set").Count);
	}

	[Fact]
	public void SpecialBankListsTheGemAndCoinPacksOneCurrencyAtATime()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("openBankGems"));
		Assert.True(GameHost.Click("BankWindow/OpenSpecialVersion"));
		GameHost.Run(1);
		var screen = GameHost.Screen();
		Assert.Contains("BankWindowSpecial/gemsGrid/bankItem/titleLabel \"Bag of gems\"", screen);
		Assert.DoesNotContain("BankWindowSpecial/coinsGrid/bankItem", screen);
		Assert.True(GameHost.Click("BankWindowSpecial/ShowCoins"));
		Assert.Contains("BankWindowSpecial/coinsGrid/bankItem/countLabel \"500\"", GameHost.Screen());
	}

	[Fact]
	public void BuysMissingEnergyWithGemsOrIsSentToTheBank()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("openEnergyPurchase"));
		Assert.True(GameHost.Click("BuyItem"));
		// Missing energy costs 2 gems: 10 gems become 8 and 35 energy becomes 45.
		Assert.Equal(8, Count(27));
		Assert.Equal(35 + 10, Count(28));

		// Taking 7 of the 8 leaves 1 gem, too few for the 2 the purchase costs.
		Stock.instance.Take(27, 7);
		Assert.True(GameHost.Click("BuyItem"));
		GameHost.Run(1);
		Assert.Equal(1, Count(27));
		Assert.Equal(45, Count(28));
		// The refused purchase shows a message; closing it leads on to the bank window.
		Assert.True(WindowManager.instance.IsWindowOpen<SimpleWindow>());
		Assert.True(GameHost.Click("SimpleWindow/CloseWithSound"));
		Assert.True(WindowManager.instance.IsWindowOpen<BankWindow>());
	}

	[Fact]
	public void GemSpendAsksForConfirmationOnceTheSettingIsOn()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("openCloseSettingsWindow"));
		Assert.True(GameHost.Click("EnableConfirmWindow"));
		Assert.True(GameHost.Click("CloseWithSound"));
		// The setting is saved in prefs as 1 once the window closes.
		Assert.Equal(1, (int)PrefsManager.GetObj(PrefsTypes.NeedOpenConfirmWindow));

		Assert.True(GameHost.Click("openEnergyPurchase"));
		Assert.True(GameHost.Click("BuyItem"));
		Assert.True(WindowManager.instance.IsWindowOpen<ConfirmWindow>());
		// The confirm window holds the spend: gems stay at 10 until OnConfirmClick pays the 2.
		Assert.Equal(10, Count(27));
		Assert.True(GameHost.Click("OnConfirmClick"));
		Assert.Equal(8, Count(27));
		Assert.Equal(45, Count(28));
	}
}
