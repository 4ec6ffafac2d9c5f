using System.Linq;
using Xunit;

public class MegaFieldTests
{
	static MegaField Field => (MegaField)GameHost.Units.First(u => u.sid == "316");
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);
	static bool Opens<T>() where T : Window => GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<T>(), 3);

	// The player taps the mega-field and picks a seed in its window.
	static void Plant(string seed)
	{
		if (!WindowManager.instance.IsWindowOpen<MegaFieldWindow>()) GameHost.Tap("316");
		Assert.True(Opens<MegaFieldWindow>(), GameHost.Screen());
		Assert.True(GameHost.Click(seed + "/OnBuyClick"));
	}

	// Job 42: golden wheat is planted, sped up with a gem and harvested; the window comes back and golden sugarcane grows out its 30 s; a field deleted while growing stays deleted.
	[Fact]
	public void GrowsOneCropAndThenAnotherIntoStockAndADeletedGrowingFieldStaysDeleted()
	{
		ProductionTests.Ready();
		int coins = Count(26), energy = Count(28), wheat = Count(124), sugarcane = Count(121);
		Plant("142");
		Assert.Equal((coins - 20, "142", Unit.UnitState.Product), (Count(26), Field.formulaId[0], Field.unitState));
		GameHost.Run(3);
		Assert.Equal(Unit.UnitState.Product, Field.unitState); // a crop grows its time, not one tick
		GameHost.Tap("316");
		Assert.True(Opens<SpeedWindow>());
		GameHost.Click("SpeedWindow/Click");
		if (Opens<ConfirmWindow>()) GameHost.Click("ConfirmWindow/OnConfirmClick");
		Assert.True(GameHost.StepUntil(() => Field.unitState == Unit.UnitState.NeedCollect, 2));
		GameHost.Tap("316");
		Assert.Equal(wheat + 10, Count(124));
		Assert.Equal("0", Field.formulaId[0]);
		GameHost.Run(2); // the harvest quest's reward comes
		TestGame.CloseWindows();
		coins = Count(26);
		Plant("143");
		Assert.Equal((coins - 15, energy - 2, "143"), (Count(26), Count(28), Field.formulaId[0]));
		Assert.True(GameHost.StepUntil(() => Field.unitState == Unit.UnitState.NeedCollect, 35));
		TestGame.CloseWindows();
		GameHost.Tap("316");
		Assert.Equal(sugarcane + 6, Count(121));

		Plant("143"); // a field deleted while it grows stays out of the island's save once its crop's time is past
		TestGame.CloseWindows();
		int id = Field.replace.id;
		PlacementTests.Drag(Field, new UnityEngine.Vector2(20, 20));
		GameHost.Tap("DeleteButton");
		Assert.True(Opens<WarningDeleteWindow>(), GameHost.Screen());
		GameHost.Click("WarningDeleteWindow/DeleteUnit");
		GameHost.Run(35);
		Assert.True(WorldManager.instance.MergeUnitData());
		Assert.False(PlacementTests.SavedUnits().Keys.Contains(id.ToString()));
	}

	// A seed dearer than the coins opens the bank after the notice; one needing more energy than is left, the energy purchase. Nothing is taken or planted.
	[Fact]
	public void RefusesASeedWithoutCoinsOrEnergy()
	{
		ProductionTests.Ready();
		int coins = Count(26);
		Plant("144");
		Assert.True(Opens<SimpleWindow>());
		GameHost.Click("SimpleWindow/CloseWithSound");
		Assert.True(Opens<BankWindow>(), GameHost.Screen());
		Assert.Equal((coins, ""), (Count(26), Field.formulaId[0]));
		TestGame.CloseWindows();
		Stock.instance.SetStockValue(28, 1);
		Plant("143");
		Assert.True(Opens<SimpleWindow>());
		GameHost.Click("SimpleWindow/CloseWithSound");
		Assert.True(Opens<PurchaseWindow>(), GameHost.Screen());
		Assert.Equal((coins, 1, ""), (Count(26), Count(28), Field.formulaId[0]));
	}
}
