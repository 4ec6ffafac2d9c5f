/*
 * Checks the event mini-games on the island that TradeTests.StartOnTheIsland loads: the trader's
 * help, the conundrum, the chemical laboratory, the mine, the pirate exchange and shop, and the
 * rating competition. Drag moves one UI item onto another and fails the test if GameHost.Drag
 * reports no drop. Mine, OpenMine, Tile and Use build the mine steps on each other; Use drags the
 * tool with the given tag onto a tile index and steps half a second. Saved parses the stored user
 * after GameHost.Quit, so tests can check persisted progress.
 */
using System.Linq;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class MiniGameTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	static LitJson.JsonData Saved() => LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());

	static void Drag(Component item, Component target) => Assert.True(GameHost.Drag(item.gameObject, target.gameObject));

	[Fact]
	public void TraderExplainsTradingWhileHeld()
	{
		TradeTests.StartOnTheIsland();
		Assert.True(GameHost.Tap("3186"));
		var window = WindowManager.instance.GetWindow<TraderHelpWindow>();
		Assert.True(WindowManager.instance.IsWindowOpen<TraderHelpWindow>());
		var speech = window.transform.Find("speech").gameObject;
		// The speech is shown only between the press start and the press finish.
		GameHost.Click("TraderPressStart");
		Assert.True(speech.activeSelf);
		GameHost.Click("TraderPressFinish");
		Assert.False(speech.activeSelf);
	}

	[Fact]
	public void ConundrumWrongItemIsLostRightItemsPassTheLevel()
	{
		TradeTests.StartOnTheIsland();
		var conundrum = GameHost.Units.OfType<Conundrum>().Single();
		int wheat = Count(124), wood = Count(130);
		Assert.True(GameHost.Tap("3480"));
		GameHost.Run(1);
		var window = WindowManager.instance.GetWindow<ConundrumWindow>();
		// Slot must find exactly one target with the sid, while Piece takes the first draggable
		// piece with it.
		ConundrumItem Slot(string sid) => window.GetComponentsInChildren<ConundrumItem>().Single(i => i.Sid == sid);
		ConundrumDDItem Piece(string sid) => window.GetComponentsInChildren<ConundrumDDItem>().First(i => i.Sid == sid);

		// A wrong piece is used up: one of material 130 is lost, the slot is not marked correct
		// and the level stays 0.
		Drag(Piece("130"), Slot("124"));
		Assert.Equal(wood - 1, Count(130));
		Assert.NotEqual(ConundrumItemState.Correct, Slot("124").State);
		Assert.Equal(0, conundrum.unitLevel);

		// Both right pieces pass to level 1. After 1.5 seconds the window is closed, and one of
		// material 124 and two of material 130 are gone in total.
		Drag(Piece("124"), Slot("124"));
		Drag(Piece("130"), Slot("130"));
		Assert.Equal(1, conundrum.unitLevel);
		GameHost.Run(1.5f);
		Assert.False(WindowManager.instance.IsWindowOpen<ConundrumWindow>());
		Assert.Equal((wheat - 1, wood - 2), (Count(124), Count(130)));

		Assert.Equal(Unit.UnitState.NeedCollect, conundrum.unitState);
	}

	[Fact]
	public void LaboratoryWithoutTheNeededChemicalsListsThemAndCloses()
	{
		TradeTests.StartOnTheIsland();
		Stock.instance.Take(135, Stock.instance.GetMaterialCount(135), null); // no ore, though the quarry may have mined some while the island loaded
		Assert.True(GameHost.Click("ChemicalLaboratoryButton"));
		var list = WindowManager.instance.GetWindow<ChemicalListWindow>();
		Assert.True(WindowManager.instance.IsWindowOpen<ChemicalListWindow>());
		// Of the two chemicals listed, only the first is marked; closing the list leaves the
		// laboratory closed as well.
		Assert.Equal(new[] { true, false }, list.GetComponentsInChildren<ChemicalListItem>().Select(i => i.transform.Find("mark").gameObject.activeSelf));
		GameHost.Click("ChemicalListWindow/CloseWithSound");
		Assert.False(WindowManager.instance.IsWindowOpen<ChemicalLaboratoryWindow>());
	}

	[Fact]
	public void LaboratoryFlaskTakesOnlyTheAskedChemicalAndTheFullMixPaysTheLevelReward()
	{
		TradeTests.StartOnTheIsland();
		Stock.instance.Add(135, 1);
		int water = Count(34), ore = Count(135), elixir = Count(3579);
		Assert.True(GameHost.Click("ChemicalLaboratoryButton"));
		GameHost.Click("ChemicalListWindow/CloseWithSound");
		var lab = WindowManager.instance.GetWindow<ChemicalLaboratoryWindow>();
		// mix is the current level's chemicals in order. The first drag offers a sid other than
		// mix[0], which takes no stock and leaves currentChemical at 0.
		var mix = lab.chemicalLaboratoryData.Level.chemicalsToComplete.Select(c => c.sid).ToList();
		ChemicalItem Item(string sid) => lab.GetComponentsInChildren<ChemicalItem>().First(i => i.Chemical.sid == sid);

		Drag(Item(mix.First(s => s != mix[0])), lab.ChemicalColb);
		Assert.Equal((water, ore), (Count(34), Count(135)));
		Assert.Equal(0, EventsManager.Instance.ChemicalLaboratorySave.currentChemical);

		// Dragging all of mix in order uses two of material 34 and one of material 135 and pays
		// one of material 3579. It closes the lab for SceneBonusWindow and saves currentLvl "1".
		foreach (var sid in mix) Drag(Item(sid), lab.ChemicalColb);
		Assert.Equal((water - 2, ore - 1, elixir + 1), (Count(34), Count(135), Count(3579)));
		Assert.False(WindowManager.instance.IsWindowOpen<ChemicalLaboratoryWindow>());
		Assert.True(WindowManager.instance.IsWindowOpen<SceneBonusWindow>());
		GameHost.Quit();
		Assert.Equal("1", Saved()["ChemicalLaboratory"]["currentLvl"].ToString());
	}

	// Two hammers, a dynamite and some pickaxes in stock, then the mine through its event button and rules window.
	static void Mine(int pickaxes)
	{
		TradeTests.StartOnTheIsland();
		// One AddAll call adds 2 of material 3089, 1 of material 3090 and the given count of
		// material 3356.
		Stock.instance.AddAll(new System.Collections.Generic.Dictionary<int, int> { { 3089, 2 }, { 3090, 1 }, { 3356, pickaxes } });
		OpenMine();
	}

	// The mine through its event button and rules window.
	static void OpenMine()
	{
		Assert.True(GameHost.Click("MineEventButton"));
		Assert.True(WindowManager.instance.IsWindowOpen<MineHelpWindow>());
		GameHost.Click("MineHelpWindow/CloseWithSound");
		Assert.True(WindowManager.instance.IsWindowOpen<MineWindow>());
	}

	/// <summary>
	/// Single on mineItemValue.index fails the test if the window has no tile with that index or
	/// has two.
	/// </summary>
	static MineItem Tile(int index) => WindowManager.instance.GetWindow<MineWindow>().GetComponentsInChildren<MineItem>().Single(i => i.mineItemValue.index == index);

	static void Use(string tool, int tile)
	{
		Drag(WindowManager.instance.GetWindow<MineWindow>().GetComponentsInChildren<MineDragItem>().Single(t => t.CompareTag(tool)), Tile(tile));
		GameHost.Run(0.5f);
	}

	[Fact]
	public void MineHammerBreaksAGroundTileForAHammerAndAPickaxe()
	{
		Mine(6);
		Assert.Equal("1/200", TestGame.Label("floorNumber"));
		Assert.Equal(MineTileType.Ground, Tile(22).myTileType);
		int hammers = Count(3089), pickaxes = Count(3356);
		// One hammer blow empties ground tile 22 and uses one of material 3089 and one of material
		// 3356.
		Use("MineHammer", 22);
		Assert.Equal(MineTileType.Empty, Tile(22).myTileType);
		Assert.Equal((hammers - 1, pickaxes - 1), (Count(3089), Count(3356)));
		Stock.instance.Add(3089, 4);
		// Tiles 38 and 46 are each struck twice.
		foreach (int tile in new[] { 30, 38, 38, 46, 46 }) Use("MineHammer", tile); // down to row five: the next floor
		GameHost.Run(1);
		Assert.Equal("2/200", TestGame.Label("floorNumber"));
		GameHost.Click("MineWindow/CloseWithSound");
		GameHost.Quit();
		// After Quit saves, the stored currentMap is compared by its leading characters.
		Assert.StartsWith("0000000022000002", Saved()["Mine1"]["currentMap"].ToString());

		// After a restart the mine is at the floor and the map it was left at.
		TestGame.Restart();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60), GameHost.Screen());
		TestGame.CloseWindows();
		// OpenMine without Mine adds no stock, so the mine opens with the restored save alone.
		OpenMine();
		Assert.Equal("2/200", TestGame.Label("floorNumber"));
		Assert.Equal(MineTileType.Empty, Tile(22).myTileType);
	}

	[Fact]
	public void MineChestOpensWithLootOnItsSecondBlowWhileDynamiteLeavesTheRowsWallsStanding()
	{
		Mine(5);
		int coins = Count(26), dynamite = Count(3090);
		// The first blow on tile 26 shows a silver chest and pays nothing.
		Use("MineHammer", 26);
		Assert.Equal(MineTileType.SilverTreasure, Tile(26).myTileType);
		Assert.Equal(coins, Count(26));
		Use("MineHammer", 22); // back at its dock, the hammer drags again
		Assert.Equal(MineTileType.Empty, Tile(22).myTileType);

		// The dynamite empties tile 26 for at least 20 of material 26, leaves tiles 24, 27 and 29
		// as walls and uses one of material 3090.
		Use("MineDynamite", 26);
		GameHost.Run(1);
		Assert.Equal(MineTileType.Empty, Tile(26).myTileType);
		Assert.True(Count(26) >= coins + 20);
		Assert.Equal(new[] { MineTileType.Wall, MineTileType.Wall, MineTileType.Wall }, new[] { 24, 27, 29 }.Select(i => Tile(i).myTileType));
		Assert.Equal(dynamite - 1, Count(3090));
	}

	[Fact]
	public void AMineToolRunOutIsSoldForGemsInItsPurchaseWindow()
	{
		Mine(0);
		// One of material 27 is added to pay for the purchase.
		Stock.instance.Add(27, 1);
		Use("MineHammer", 22); // no pickaxe: the mine closes for the pickaxe's purchase window
		Assert.True(WindowManager.instance.IsWindowOpen<PurchaseWindow>(), GameHost.Screen());
		Assert.Equal("Pickaxe", TestGame.Label("titleWindowLabel"));
		int gems = Count(27);
		// Buying costs one of material 27 and gives one of material 3356.
		Assert.True(GameHost.Click("BuyItem"));
		Assert.Equal((gems - 1, 1), (Count(27), Count(3356)));
	}

	[Fact]
	public void PirateGoldIsExchangedForPearlsThatBuyFromThePirateShop()
	{
		TradeTests.StartOnTheIsland();
		int pearls = Count(3329);
		Assert.True(GameHost.Click("PirateEventButton"));
		Assert.True(WindowManager.instance.IsWindowOpen<PirateExchangeWindow>());
		// With none of material 3336 held, the exchange gives nothing; later, three of material
		// 3336 become six of material 3329.
		GameHost.Click("ExchangeButtonClick");
		Assert.Equal(pearls, Count(3329));

		GameHost.Click("CloseWithSound");
		Stock.instance.Add(3336, 3);
		GameHost.Click("PirateEventButton");
		GameHost.Click("ExchangeButtonClick");
		Assert.Equal((0, pearls + 6), (Count(3336), Count(3329)));

		GameHost.Click("ToPirateShop");
		Assert.True(WindowManager.instance.IsWindowOpen<PirateShopWindow>());
		// The first shop item costs 4 of material 3329 (pearls + 6 down to pearls + 2) and gives
		// one of material 3338.
		GameHost.Click("BuyThisItem");
		Assert.Equal((pearls + 2, 1), (Count(3329), Count(3338)));
		GameHost.Click("BuyPearl"); // more pearls for gems
		Assert.Equal("Pearl", TestGame.Label("titleWindowLabel"));
	}

	[Fact]
	public void RatingCompetitionAfterTheFacebookLoginTurnsItemsIntoPointsThatTheRoomsLeaderboardShows()
	{
		TradeTests.StartOnTheIsland();
		// Without Facebook, the rating button opens LoginNoticeWindow. Logging in must send a
		// rating/begin request for this user within 10 seconds.
		Assert.True(GameHost.Click("openGameRatingWindow"));
		Assert.True(WindowManager.instance.IsWindowOpen<LoginNoticeWindow>());
		Assert.False(WindowManager.instance.IsWindowOpen<PointsWindow>());
		Assert.True(GameHost.Click("LoginNoticeWindow/Login"));
		Assert.True(GameHost.StepUntil(() => TestGame.Requests("rating", "begin").Any(r => (string)r["uID"] == User.instance.userID), 10));
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("openGameRatingWindow"));
		Assert.True(WindowManager.instance.IsWindowOpen<PointsWindow>(), GameHost.Screen());
		Stock.instance.Add(130, 1);
		// The exchange turns one of material 130 into one of material 3601, and the score label
		// shows "1".
		Assert.True(GameHost.Click("AddButton")); // the first exchange: a wood for a point
		Assert.Equal(1, Count(3601));
		Assert.Equal("1", TestGame.Label("scoreLabel"));
		Assert.True(GameHost.Click("PointsWindow/OpenLeaderboardWindow"));
		// The player's own leaderboard row is the one with glowSprite active. The test waits up to
		// 10 seconds for it, and Single then expects exactly one glowing row with score "1".
		Assert.True(GameHost.StepUntil(() => Object.FindObjectsOfType<LeaderboardItem>().Any(i => i.transform.Find("glowSprite").gameObject.activeSelf), 10), GameHost.Screen());
		var mine = Object.FindObjectsOfType<LeaderboardItem>().Single(i => i.transform.Find("glowSprite").gameObject.activeSelf);
		Assert.Equal("1", mine.transform.Find("scoreLabel").GetComponent<UILabel>().text);
	}
}
