/*
 * Covers travel and the goods it uses: flying by the map to another island and back home, a paid
 * flight to the treasure island, loading the ship's hold, restoring the map stone, and the portal
 * expedition. Steps that depend on time move forward through Away, which pushes the game's server
 * clock ahead instead of running the game for that long. Several tests then quit or restart and
 * read the saved user record, so they check what the save keeps as well as what is on screen.
 */
using System.Linq;
using System.Reflection;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class TravelTests
{
	/// <summary>
	/// Opens the map, waits a game second, and clicks the territory's entry under TravelWindow; if
	/// that fails, the screen text is the failure message.
	/// </summary>
	static void Fly(string territory)
	{
		GameHost.Click("openMap");
		GameHost.Run(1);
		Assert.True(GameHost.Click("TravelWindow/" + territory), GameHost.Screen());
	}

	[Fact]
	public void MapFliesToAnOpenIslandAndHomeButtonReturns()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		Fly("1450");
		// The flight loads a new scene, so the test steps for up to 30 seconds until the scene
		// name matches and the world is ready.
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1450" && GameHost.WorldReady, 30), GameHost.Screen());
		Assert.Equal("1450", Island.GetIsland().islandName);
		// The last scene name is already in the stored prefs after the flight.
		Assert.Equal("1450", PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString());
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("HomeButton"));
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1" && GameHost.WorldReady, 30), GameHost.Screen());
		// Back home, the unit OpenPortal taps is present again.
		Assert.Contains(GameHost.Units, u => u.sid == "3288");
	}

	[Fact]
	public void TreasureIslandFlightIsRefusedWithoutItsCostAndPaidWithIt()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		int coins = Stock.instance.GetMaterialCount(26);
		// Leaves 99 of sid 26. The flight is refused at 99, accepted at 100, and leaves 0 after,
		// so its cost is 100.
		Stock.instance.Take(26, coins - 99, null);
		Fly("1460");
		Assert.True(WindowManager.instance.IsWindowOpen<TreasureFlightWindow>(), GameHost.Screen());
		GameHost.Click("TreasureFlightWindow/Click");
		GameHost.Run(2);
		// Refused: the scene stays "1" and all 99 are kept.
		Assert.Equal("1", GameHost.Scene);
		Assert.Equal(99, Stock.instance.GetMaterialCount(26));

		// One more makes 100, the whole cost, which the flight takes.
		Stock.instance.Add(26, 1);
		Fly("1460");
		GameHost.Click("TreasureFlightWindow/Click");
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1460" && GameHost.WorldReady, 30), GameHost.Screen());
		Assert.Equal(WorldState.TREASURE_WORLD, WorldManager.instance.worldState);
		GameHost.Quit();
		var user = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		// Reads the record the quit writes, so the payment is checked in the save and not only in
		// memory.
		Assert.Equal("0", user["stock"]["26"].ToString());
	}

	/// <summary>
	/// Drags the ship window's stock entry for the sid onto the hold's drop container, then runs a
	/// game second for the window the drop opens.
	/// </summary>
	static void DragToHold(int sid)
	{
		var ship = WindowManager.instance.GetWindow<ShipWindow>();
		GameHost.Drag(ship.stockGrid.GetComponentsInChildren<ShipItem>().First(i => i.sid == sid).gameObject, ship.shipDropContainer);
		GameHost.Run(1);
	}

	[Fact]
	public void ShipHoldTakesGoodsFromStockUpToItsCapacity()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		Stock.instance.Add(130, 28);
		GameHost.Click("openShipWindow");
		GameHost.Run(1);
		DragToHold(130);
		// Asks to move 100, more than the hold takes. The hold stops at its capacity of 25, and 5
		// of the 30 then held stay in the stock.
		WindowManager.instance.GetWindow<ShipReplaceWindow>().AddReplaceCount(100);
		Assert.True(GameHost.Click("ShipReplaceWindow/Replace"));
		Assert.Equal(25, SceneGameData.instance.shipSidAndCount[130]);
		Assert.Equal(5, Stock.instance.GetMaterialCount(130));
		Assert.Equal("25/25", WindowManager.instance.GetWindow<ShipWindow>().shipCapacityLabel.text);

		// With the hold full, a second drag opens no replace window and moves nothing.
		DragToHold(130);
		Assert.False(WindowManager.instance.IsWindowOpen<ShipReplaceWindow>());
		Assert.Equal(25, SceneGameData.instance.shipSidAndCount[130]);
		Assert.Equal(5, Stock.instance.GetMaterialCount(130));
	}

	[Fact]
	public void MapStoneIsRestoredWithMaterialsAfterItsBuildTime()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		// The home island has exactly one TotemChangeable; this object is kept to read its state
		// and level later.
		var stone = GameHost.Units.OfType<TotemChangeable>().Single();
		int wood = Stock.instance.GetMaterialCount(130);
		GameHost.Tap("2716");
		GameHost.Run(1);
		Assert.True(WindowManager.instance.IsWindowOpen<StonehengeRenewWindow>(), GameHost.Screen());
		Assert.NotNull(Object.FindObjectOfType<StonehengeItem>()); // the wood it needs, shown
		// Takes all the wood so the restore cannot be paid.
		Stock.instance.Take(130, wood, null);
		Assert.Empty(TestGame.Logged(() => GameHost.Click("StonehengeRenewWindow/BuyButton"), LogType.Exception)); // refused: the item glows
		Stock.instance.Add(130, wood);
		Assert.True(GameHost.Click("StonehengeRenewWindow/BuyButton"));
		// Once paid, the restore takes 1 wood and puts the stone into the Upgrade state.
		Assert.Equal(wood - 1, Stock.instance.GetMaterialCount(130));
		Assert.Equal(Unit.UnitState.Upgrade, stone.unitState);

		// Runs the stone's own upgrade time plus 2 seconds, so the build has ended before the next
		// tap.
		GameHost.Run(stone.upgradeUnitTime + 2);
		TestGame.CloseWindows();
		int experience = Stock.instance.GetMaterialCount(29);
		// The tap after the build brings the stone to level 2 and gives 10 of sid 29.
		GameHost.Tap("2716");
		GameHost.Run(1);
		Assert.Equal(2, stone.unitLevel);
		Assert.Equal(experience + 10, Stock.instance.GetMaterialCount(29)); // the restore's reward
		// After Restart, the level is read from the new unit found by type, so it comes from the
		// save.
		TestGame.Restart();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60), GameHost.Screen());
		Assert.Equal(2, GameHost.Units.OfType<TotemChangeable>().Single().unitLevel);
	}

	// The player is away for some seconds: the game's server clock has moved on.
	static void Away(int seconds) => typeof(UnixTime).GetField("serverTime", BindingFlags.Instance | BindingFlags.NonPublic)
		.SetValue(UnixTime.instance, UnixTime.instance.GetNowTime() + seconds);

	/// <summary>
	/// Starts fresh, taps unit 3288, and returns the manager's travel data; the tests keep this
	/// object and watch its fields as the expedition goes on.
	/// </summary>
	static TravelingData OpenPortal()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		GameHost.Tap("3288");
		GameHost.Run(1);
		Assert.True(WindowManager.instance.IsWindowOpen<TravelingWindow>(), GameHost.Screen());
		return TravelingManager.Instance.GetTravelData();
	}

	[Fact]
	public void PortalSendsMartinAndJanePastAnObstacleThroughBothCheckpointTreasures()
	{
		var travel = OpenPortal();
		// Twenty seconds ahead brings the obstacle, whose window must open within 5 game seconds.
		Away(20);
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<TravelingObstacleWindow>(), 5), GameHost.Screen());
		// Leaves 1 wood, one short of the clearing's cost of 2 shown below: the barrier stays and
		// the wood is kept.
		Stock.instance.Take(130, Stock.instance.GetMaterialCount(130) - 1, null);
		GameHost.Click("TravelingObstacleWindow/ClearButtonClick");
		Assert.Equal(TravelingManager.Event.Barrier, travel.CurrentEvent);
		Assert.Equal(1, Stock.instance.GetMaterialCount(130));

		Stock.instance.Add(130, 1);
		GameHost.Click("TravelingObstacleWindow/ClearButtonClick");
		Assert.Equal(0, Stock.instance.GetMaterialCount(130));
		Assert.Equal(TravelingManager.Event.None, travel.CurrentEvent);
		int coins = Stock.instance.GetMaterialCount(26);
		// Another 45 seconds reach the first checkpoint's treasure, paying 50 of sid 26 and moving
		// to checkpoint 1.
		Away(45);
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<CongratulationWindow>(), 5), GameHost.Screen());
		GameHost.Click("CongratulationWindow/CloseWithSound");
		Assert.Equal(coins + 50, Stock.instance.GetMaterialCount(26));
		Assert.Equal(1, travel.currentCheckpoint);

		int gems = Stock.instance.GetMaterialCount(27);
		// Eight seconds ahead, one game second run, then 3 more seconds reach the last treasure,
		// which pays 2 of sid 27 and finishes the travel.
		Away(8);
		GameHost.Run(1);
		Away(3);
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<CongratulationWindow>(), 5), GameHost.Screen());
		Assert.True(travel.IsTravelFinished);
		GameHost.Click("CongratulationWindow/CloseWithSound");
		Assert.True(GameHost.StepUntil(() => !WindowManager.instance.IsWindowOpen<TravelingWindow>(), 3), "the last treasure ends the expedition");
		Assert.Equal(gems + 2, Stock.instance.GetMaterialCount(27));
		GameHost.Quit();
		var user = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		// The saved field reads as the text True once the last reward is taken.
		Assert.Equal("True", user["TravelingData"]["IsLastRewardGotten"].ToString());
	}

	[Fact]
	public void HungryTravellersStopUntilTheyEatBreadExchangedOnTheMap()
	{
		var travel = OpenPortal();
		// Empties sid 132 and sets sid 124 to exactly 5, the amount the exchange below uses.
		Stock.instance.Take(132, Stock.instance.GetMaterialCount(132), null);
		Stock.instance.Add(124, 5 - Stock.instance.GetMaterialCount(124));
		// After 120 seconds away, hunger reaches 0/100 and the Hungry event stops the travellers.
		Away(120);
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<TravelingSatietyWindow>(), 5), GameHost.Screen());
		Assert.Equal(TravelingManager.Event.Hungry, travel.CurrentEvent);
		Assert.Equal("0/100", TestGame.Label("hungerLabel"));
		var bread = Object.FindObjectsOfType<TravelingSatietyItem>().Single(i => i.GetItemSid() == 132);
		// Eating with no 132 in stock changes nothing: the event stays Hungry.
		UICamera.Notify(bread.transform.Find("EatButtonClick").gameObject, "OnClick", null);
		Assert.Equal(TravelingManager.Event.Hungry, travel.CurrentEvent);

		// The map's exchange turns the 5 of sid 124 into 1 of sid 132.
		Assert.True(GameHost.Click("TravelingWindow/Additional1ButtonClick"));
		Assert.True(GameHost.Click("TravelingExchangeWindow/ExchangeButtonClick"), GameHost.Screen());
		Assert.Equal((0, 1), (Stock.instance.GetMaterialCount(124), Stock.instance.GetMaterialCount(132)));
		GameHost.Click("TravelingExchangeWindow/CloseWithSound");
		// The bread item is looked up again after the exchange window closes.
		bread = Object.FindObjectsOfType<TravelingSatietyItem>().Single(i => i.GetItemSid() == 132);
		UICamera.Notify(bread.transform.Find("EatButtonClick").gameObject, "OnClick", null);
		// Eating the one 132 raises hunger to 10/100 and ends the Hungry event.
		GameHost.Run(1);
		Assert.Equal(0, Stock.instance.GetMaterialCount(132));
		Assert.NotEqual(TravelingManager.Event.Hungry, travel.CurrentEvent);
		Assert.Equal("10/100", TestGame.Label("hungerLabel"));
	}
}
