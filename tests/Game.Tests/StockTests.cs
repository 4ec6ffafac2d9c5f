/*
 * Drives the material stock through the running game: the top panel's counters, refused and capped
 * takes, opening a stored pack, selling from the warehouse, exchanging a full collection, and the
 * window a story item brings. Each test starts a fresh world from the default save, so its
 * expected numbers follow from that save's starting stock. Counts are read through Count before
 * and after each action.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class StockTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	[Fact]
	public void TopPanelShowsTheStockAndFollowsItsChanges()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		Assert.Equal("200", TestGame.Hud("coinsLabel"));
		Assert.Equal("10", TestGame.Hud("gemsLabel"));
		Assert.Equal("35/35", TestGame.Hud("energyLabel"));
		Assert.Equal("1/20", TestGame.Hud("expLabel"));
		Stock.instance.Add(26, 50);
		Stock.instance.Take(28, 5);
		// The counters are read from the panel's labels, not from the stock, after three game
		// seconds: 200 + 50 shows as 250, and 35 − 5 as 30/35.
		GameHost.Run(3);
		Assert.Equal("250", TestGame.Hud("coinsLabel"));
		Assert.Equal("30/35", TestGame.Hud("energyLabel"));
	}

	[Fact]
	public void TakingIsRefusedBeyondTheStockAndRemovingStopsAtZero()
	{
		TestGame.StartInWorld();
		// Taking 11 of a material held 10 times is refused as a whole, so the count stays 10 and
		// does not drop to zero.
		Assert.False(Stock.instance.Take(27, 11));
		Assert.Equal(10, Count(27));
		// TakeAll pays nothing unless it can pay every entry: the 100 of sid 26 it could afford
		// stays, because the 11 of sid 27 cannot be paid.
		Assert.False(Stock.instance.TakeAll(new Dictionary<int, int> { { 26, 100 }, { 27, 11 } }));
		Assert.Equal(200, Count(26));
		Assert.True(Stock.instance.TakeAll(new Dictionary<int, int> { { 26, 100 }, { 27, 10 } }));
		Assert.Equal(100, Count(26));
		// After all 10 are paid, CheckMaterial reports false for sid 27, whose count is now 0.
		Assert.False(Stock.instance.CheckMaterial(27));
		// RemoveFromStock, unlike Take, goes ahead with more than is held: removing 150 from 100
		// leaves 0, not −50.
		Stock.instance.RemoveFromStock(26, 150);
		Assert.Equal(0, Count(26));
	}

	[Fact]
	public void WarehouseOpensAStoredPackIntoItsResource()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		Stock.instance.Add(30, 2);
		Assert.True(GameHost.Click("openStock"));
		Assert.True(WindowManager.instance.IsWindowOpen<StockWindow>());
		// Finds the pack by its shown name; its game object's name is the prefix of the click
		// path.
		var pack = UnityEngine.Object.FindObjectsOfType<StockItem>().First(i => i.nameLabel.text == "Energy drink");
		Assert.True(GameHost.Click(pack.name + "/Click"));
		// Opening one of the two packs leaves 1 of sid 30 and adds 10 to sid 28 on top of the 35
		// held at the start.
		Assert.Equal(1, Count(30));
		Assert.Equal(35 + 10, Count(28));
	}

	[Fact]
	public void SellsAStoredItemForItsCost()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		int wood = Count(130);
		Assert.True(GameHost.Click("openStock"));
		var item = UnityEngine.Object.FindObjectsOfType<StockItem>().First(i => i.nameLabel.text == "Wood");
		Assert.True(GameHost.Click(item.name + "/OpenStockSellWindow"));
		// PlusOne raises the amount to sell from 1 to 2; at 2 coins each, wood drops by 2 and sid
		// 26 goes from 200 to 204.
		Assert.True(GameHost.Click("PlusOne"));
		Assert.True(GameHost.Click("SellFromStock"));
		Assert.Equal(wood - 2, Count(130));
		Assert.Equal(200 + 2 * 2, Count(26));
	}

	[Fact]
	public void ExchangesAFullCollectionForItsReward()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		// Keeps the pieces held before as a sum, because the exchange should take exactly the one
		// set added below and leave that sum as it was.
		int pieces = Count(401) + Count(402) + Count(403) + Count(404) + Count(405), gems = Count(27);
		Stock.instance.AddAll(new Dictionary<int, int> { { 401, 1 }, { 402, 1 }, { 403, 1 }, { 404, 1 }, { 405, 1 } });
		Assert.Contains("collectionsCounterLabel \"1\"", GameHost.Screen()); // the HUD counts the complete collection
		Assert.True(GameHost.Click("openCollectionWindow"));
		Assert.True(GameHost.Click("collectionPrefab/ExchangeAllCollection"));
		Assert.Equal(pieces, Count(401) + Count(402) + Count(403) + Count(404) + Count(405));
		Assert.DoesNotContain("collectionsCounterLabel", GameHost.Screen());
		Assert.Equal(1 + 20, Count(29));
		Assert.Equal(gems + 5 + 1, Count(27));
	}

	[Fact]
	public void ReceivingAStoryItemShowsItsCelebration()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		// Add with only a sid; one game second later the bonus window is open and its label names
		// that sid.
		Stock.instance.Add(210);
		GameHost.Run(1);
		Assert.True(WindowManager.instance.IsWindowOpen<SceneBonusWindow>());
		Assert.Contains("210", TestGame.Label("itemLabel"));
	}
}
