/*
 * Checks the island's bosses, which take materials level by level and leave once beaten, through
 * taps and window clicks on a world readied by ProductionTests.Ready. Bosses are looked up by sid
 * on each access, so a beaten boss reads as null. Stock counts are set exactly before each step,
 * so every assertion shows what a button took or paid.
 */
using System.Linq;
using Xunit;
using Object = UnityEngine.Object;

public class BossTests
{
	/// <summary>
	/// Searched afresh each time, so it turns null once the boss object is gone, which the wait
	/// near the end of the first test relies on.
	/// </summary>
	static Qboss Boss => Object.FindObjectsOfType<Qboss>().FirstOrDefault(q => q.sid == "3400");
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);
	/// <summary>
	/// True if the window opens within a wait of 3; false lets a test assert that a window stays
	/// shut.
	/// </summary>
	static bool Opens<T>() where T : Window => GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<T>(), 3);

	[Fact]
	public void BossTakesItsMaterialsLevelByLevelAndLeavesTheIsland()
	{
		ProductionTests.Ready();
		// Exactly one each of sids 130 and 131, so the zero checks show each level took its one.
		Stock.instance.SetStockValue(130, 1);
		Stock.instance.SetStockValue(131, 1);
		var boss = Boss;
		int exp = Count(29);
		GameHost.Tap("#54");
		Assert.True(Opens<ConstructWindow>(), GameHost.Screen());
		GameHost.Click("ConstructWindow/Click");
		Assert.Equal(0, Count(130));
		// After paying, the boss waits to be collected; the next tap collects the level.
		Assert.Equal(Unit.UnitState.NeedCollect, boss.unitState);
		GameHost.Tap("#54");
		Assert.Equal(1, boss.unitLevel);
		Assert.Equal(exp + 5, Count(29));
		Assert.True(Opens<ConstructWindow>(), "the second level's window\n" + GameHost.Screen());
		GameHost.Click("ConstructWindow/Click");
		Assert.Equal(0, Count(131));
		GameHost.Tap("#54");
		Assert.True(GameHost.StepUntil(() => Boss == null, 3), "the beaten boss stays on the island");
		// 15 in all: 5 from the first level, as checked above, and 10 from the second.
		Assert.Equal(exp + 15, Count(29));
		GameHost.Tap("#55");
		Assert.True(Opens<ConstructWindow>(), "the next boss of the chain opens once the crab is gone");
	}

	[Fact]
	public void NextBossOfTheChainWaitsWhileThePreviousOneStands()
	{
		ProductionTests.Ready();
		Stock.instance.SetStockValue(130, 1);
		GameHost.Tap("#55");
		// Only sid 130 is stocked, and the 3401 boss must neither open nor take it while 3400
		// stands.
		Assert.False(Opens<ConstructWindow>(), "the crab king opened while the crab stands");
		Assert.Equal(0, Object.FindObjectsOfType<Qboss>().First(q => q.sid == "3401").unitLevel);
		Assert.Equal(1, Count(130));
	}

	// The pirate's hand: a material short is bought with gems on its button, then the main button takes both and the pirate leaves.
	[Fact]
	public void PirateHandBuysTheMissingMaterialThenTakesBothAndThePirateLeaves()
	{
		ProductionTests.Ready();
		Stock.instance.SetStockValue(3336, 2);
		Stock.instance.SetStockValue(3338, 0);
		Stock.instance.SetStockValue(27, 10);
		var hand = HandQbossPirateGold.instance;
		GameHost.Tap("#56");
		// The hand must come within x < 50 before its labels and buttons are read.
		Assert.True(GameHost.StepUntil(() => hand.transform.position.x < 50, 3), "the hand stays away");
		// Each label reads held/needed: 2 of 2 for sid 3336 and 0 of 1 for sid 3338.
		Assert.Equal(new[] { "2/2 ", "0/1 " }, new[] { hand.textMeshFirst.text, hand.textMeshSecond.text });
		// With a material short, the main and first buttons are hidden and only the second one,
		// for the missing material, shows.
		Assert.False(hand.main.gameObject.activeSelf);
		Assert.False(hand.firstButton.gameObject.activeSelf);
		Assert.Contains("world HandQbossPirateGold/buttons/secondButton", GameHost.Screen());
		Assert.True(GameHost.Tap("secondButton"));
		// The buy adds the one missing 3338 for 1 gem: 10 becomes 9.
		Assert.Equal(new[] { 1, 9 }, new[] { Count(3338), Count(27) });
		Assert.True(hand.main.gameObject.activeSelf, "the main button after the buy");
		Assert.True(GameHost.Tap("main"));
		Assert.Equal(new[] { 0, 0 }, new[] { Count(3336), Count(3338) });
		// Taking both materials must remove the pirate, sid 3402, within a wait of 3.
		Assert.True(GameHost.StepUntil(() => !Object.FindObjectsOfType<Qboss>().Any(q => q.sid == "3402"), 3), "the pirate stays on the island");
	}

	[Fact]
	public void ClosingTheGiraffeQuestOffersTheGiraffeWhichIsAssembledFromItsParts()
	{
		ProductionTests.Ready();
		Stock.instance.Add(124, 5); // the first quest done: the giraffe quest is given
		GameHost.Run(2);
		TestGame.CloseWindows();
		Stock.instance.SetStockValue(130, 1);
		Stock.instance.SetStockValue(131, 1);
		int giraffes = Count(306);
		// Opens quest 1464 by clicking its scroll item's object name.
		Assert.True(GameHost.Click(Object.FindObjectsOfType<QuestScrollItem>().First(q => q.questId == "1464").name));
		Assert.True(Opens<QuestWindow>(), GameHost.Screen());
		GameHost.Click("QuestWindow/CloseWithSound");
		// Closing the quest window is what offers the giraffe.
		Assert.True(Opens<GiraffeWindow>(), GameHost.Screen());
		GameHost.Click("GiraffeWindow/Collect");
		// Collect takes the one 130 and the one 131 and adds a single sid 306.
		Assert.Equal(new[] { 0, 0, giraffes + 1 }, new[] { Count(130), Count(131), Count(306) });
	}
}
