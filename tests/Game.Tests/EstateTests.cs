using System.Linq;
using Xunit;
using Object = UnityEngine.Object;

public class EstateTests
{
	static T Find<T>(string sid) where T : Unit => (T)GameHost.Units.First(u => u.sid == sid);

	static void Open<T>(string sid) where T : Window
	{
		GameHost.Tap(sid);
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<T>(), 3), typeof(T).Name + " not open\n" + GameHost.Screen());
	}

	// Job 45: the quarry's store (full after a long time away, capped at 10) is collected; the next ore comes a whole cycle (5 s) after the collect.
	[Fact]
	public void QuarryMinesOreOverTime()
	{
		ProductionTests.Ready();
		var quarry = Find<Mining>("304");
		int ore = Stock.instance.GetMaterialCount(135);
		GameHost.Tap("304");
		Assert.Equal(ore + 10, Stock.instance.GetMaterialCount(135));
		Open<MiningWindow>("304");
		Assert.Equal("0/10", TestGame.Label("minedItemsLabel"));
		Assert.Matches("00:00:0[45]", TestGame.Label("leftTimeLabel"));
		GameHost.Run(3);
		Assert.Equal(Unit.UnitState.Product, quarry.unitState);
		Assert.True(GameHost.StepUntil(() => TestGame.Label("minedItemsLabel") == "1/10", 4));
		Assert.Equal(Unit.UnitState.NeedCollect, quarry.unitState);
		GameHost.Click("CloseWithSound");
		GameHost.Tap("304");
		Assert.Equal(ore + 11, Stock.instance.GetMaterialCount(135));
	}

	// Job 49: the tribute is built from wood, its tribute timer is sped up with gems and the tribute (coins) collected; the built guide flies to 1450.
	[Fact]
	public void TributeIsBuiltAndPaysItsTributeAndTheGuideFliesHome()
	{
		ProductionTests.Ready();
		var tribute = Find<Tribute>("311");
		int exp = Stock.instance.GetMaterialCount(29), coins = Stock.instance.GetMaterialCount(26);
		Open<ConstructWindow>("311");
		GameHost.Click("ConstructWindow/Click");
		Assert.Equal(0, Stock.instance.GetMaterialCount(130));
		GameHost.Tap("311");
		Assert.Equal((2, Unit.UnitState.Product), (tribute.unitLevel, tribute.unitState));
		Assert.Equal(exp + 5, Stock.instance.GetMaterialCount(29));
		Open<SpeedWindowExtended>("311");
		GameHost.Click("SpeedWindowExtended/Click");
		if (Object.FindObjectOfType<ConfirmWindow>() != null) GameHost.Click("ConfirmWindow/OnConfirmClick");
		Assert.Equal(Unit.UnitState.NeedCollect, tribute.unitState);
		GameHost.Tap("311");
		Assert.Equal(coins + 5, Stock.instance.GetMaterialCount(26));
		Assert.Equal(Unit.UnitState.Product, tribute.unitState);

		GameHost.Tap("312");
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1450" && GameHost.WorldReady, 30), GameHost.Screen());
	}
}
