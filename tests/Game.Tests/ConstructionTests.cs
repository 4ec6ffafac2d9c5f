/*
 * Builds and uses island buildings through the screen: the workshop built from materials or with
 * gems, the golden statue's coins and gem speed-up, the totem's chosen head and a meadow opened
 * through a quest's help. Each test starts a world, clears the start's pop-ups with CloseWindows,
 * then opens a unit's window with Open, which fails with the screen dump if the window never
 * appears. Field reads a window's private fields by reflection to check which buttons it shows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ConstructionTests
{
	// The start's own pop-ups (daily bonus, and the news 5 s in) closed the way a player closes them.
	internal static void CloseWindows()
	{
		GameHost.Run(6);
		TestGame.CloseWindows();
	}

	internal static T Open<T>(string unit) where T : Window
	{
		Assert.True(GameHost.Tap(unit), "no unit " + unit);
		// Waits up to 3 for the window and puts the screen dump into the failure message.
		Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<T>() != null, 3), typeof(T).Name + " not open\n" + GameHost.Screen());
		return Object.FindObjectOfType<T>();
	}

	[Fact]
	public void WorkshopIsBuiltFromDeliveredMaterialsAndPaysItsReward()
	{
		TestGame.StartInWorld();
		CloseWindows();
		var stock = Stock.instance;
		var workshop = GameHost.Units.First(u => u.sid == "321");
		int exp = stock.GetMaterialCount(29);
		Open<ConstructWindow>("321");
		GameHost.Click("ConstructWindow/Click");
		// Building takes all of sid 130 and leaves the workshop waiting for the tap that collects
		// the level.
		Assert.Equal(0, stock.GetMaterialCount(130));
		Assert.Equal(Unit.UnitState.NeedCollect, workshop.unitState);
		GameHost.Tap("321");
		GameHost.Run(1);
		Assert.Equal(1, workshop.unitLevel);
		Assert.Equal(exp + 5, stock.GetMaterialCount(29));

		// The next level wants 2 of sid 131 the stock lacks: the window offers no build from materials.
		var window = Open<ConstructWindow>("321");
		// The material button is hidden and only the gem button is offered.
		Assert.False(Field<GameObject>(window, "simpleUpButton").activeSelf);
		Assert.True(Field<GameObject>(window, "gemsUpButton").activeSelf);
	}

	[Fact]
	public void WorkshopLevelIsBuiltWithGemsForTheMissingMaterialsOnlyWhenTheGemsSuffice()
	{
		TestGame.StartInWorld();
		CloseWindows();
		var stock = Stock.instance;
		var workshop = GameHost.Units.First(u => u.sid == "321");
		Open<ConstructWindow>("321");
		GameHost.Click("ConstructWindow/Click");
		GameHost.Tap("321");
		GameHost.Run(1);
		TestGame.CloseWindows();

		// Level 2 wants 2 stone (1 gem each) and the stock has none: with 1 gem the build is refused.
		stock.Take(27, stock.GetMaterialCount(27) - 1);
		var state = workshop.unitState;
		Open<ConstructWindow>("321");
		// The gem cost reads 2, one gem for each of the two missing stones.
		Assert.Equal("2", Field<UILabel>(Object.FindObjectOfType<ConstructWindow>(), "buttonRubyCost").text);
		GameHost.Click("ConstructWindow/Click");
		GameHost.Run(1);
		// The refused build keeps the 1 gem and the workshop's state, and a SimpleWindow notice is
		// shown instead.
		Assert.Equal(1, stock.GetMaterialCount(27));
		Assert.Equal(state, workshop.unitState);
		Assert.NotNull(Object.FindObjectOfType<SimpleWindow>());
		TestGame.CloseWindows();

		// 9 more makes 10 gems; the build costs 2, leaving the 8 checked below.
		stock.Add(27, 9);
		Open<ConstructWindow>("321");
		GameHost.Click("ConstructWindow/Click");
		GameHost.Run(1);
		// The confirm window is clicked only if the game asks for one.
		if (Object.FindObjectOfType<ConfirmWindow>() != null) GameHost.Click("ConfirmWindow/OnConfirmClick");
		GameHost.Run(1);
		Assert.Equal(8, stock.GetMaterialCount(27));
		Assert.Equal(Unit.UnitState.NeedCollect, workshop.unitState);
	}

	/// <summary>
	/// Finds only non-public instance fields declared on the object's runtime type, as private
	/// fields of base classes are not returned this way; a wrong name makes GetField return null
	/// and the GetValue call throw NullReferenceException.
	/// </summary>
	static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

	[Fact]
	public void GoldenStatuePaysCoinsOnTapAndItsTimerIsSpedUpWithGems()
	{
		TestGame.StartInWorld();
		CloseWindows();
		var stock = Stock.instance;
		var golden = (Golden)GameHost.Units.First(u => u.sid == "308");
		// Waits up to 5 for the statue to fill before the tap can pay.
		Assert.True(GameHost.StepUntil(() => golden.unitState == Unit.UnitState.NeedCollect, 5), "golden never filled");
		int coins = stock.GetMaterialCount(26);
		GameHost.Tap("308");
		Assert.True(stock.GetMaterialCount(26) > coins, "golden paid no coins");
		// After paying, the statue starts producing again.
		Assert.Equal(Unit.UnitState.Product, golden.unitState);

		int gems = stock.GetMaterialCount(27);
		Open<SpeedWindowExtended>("308");
		GameHost.Click("SpeedWindowExtended/Click");
		if (Object.FindObjectOfType<ConfirmWindow>() != null) GameHost.Click("ConfirmWindow/OnConfirmClick");
		GameHost.Run(1);
		// Speeding up must cost some gems and leave the statue ready to collect again.
		Assert.True(stock.GetMaterialCount(27) < gems, "no gems paid");
		Assert.Equal(Unit.UnitState.NeedCollect, golden.unitState);
	}

	[Fact]
	public void TotemGetsTheChosenHeadForItsMaterials()
	{
		TestGame.StartInWorld();
		CloseWindows();
		var stock = Stock.instance;
		var totem = (Changer)GameHost.Units.First(u => u.sid == "314");
		int exp = stock.GetMaterialCount(29);
		Open<ChangerWindow>("314");
		// One right-arrow click moves to the head expected as Fox before building.
		GameHost.Click("ChangerWindow/OnRightArrowClick");
		GameHost.Click("ChangerWindow/Click");
		Assert.Equal(0, stock.GetMaterialCount(130));
		Assert.Equal(1, totem.unitLevel);
		// The chosen head becomes the totem's first head.
		Assert.Equal(Changer.Heads.Fox, totem.headsList[0]);
		Assert.Equal(exp + 5, stock.GetMaterialCount(29));
	}

	[Fact]
	public void QuestHelpLeadsToTheLockedMeadowWhichOpensForItsPrice()
	{
		TestGame.StartInWorld();
		CloseWindows();
		// The first quest's 5 of sid 124 brings quest 6; the coins and wood added next pay the
		// meadow's price.
		Stock.instance.Add(124, 5);
		GameHost.Run(2);
		TestGame.CloseWindows();
		Stock.instance.Add(26, 50);
		Stock.instance.Add(130, 5);
		Assert.True(GameHost.Click(Object.FindObjectsOfType<QuestScrollItem>().First(q => q.questId == "6").name));
		// The quest's Help button must lead to the window of the locked zone.
		Assert.True(GameHost.Click("Help"), GameHost.Screen());
		Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<OpenZoneWindow>() != null, 3), GameHost.Screen());
		GameHost.Click("OpenZoneWindow/Click");
		GameHost.Run(1);
		// Opening zone 2 also completes quest 6, which then leaves the open quests.
		Assert.True(Island.GetIsland().IsOpenZone("2"));
		Assert.False(QuestManager.instance.openQuests.ContainsKey("6"));
	}
}
