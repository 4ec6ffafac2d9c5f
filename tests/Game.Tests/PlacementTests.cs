using System.Linq;
using UnityEngine;
using Xunit;

public class PlacementTests
{
	[Fact]
	public void ACellTakenByAUnitOrInALockedZoneRefusesAnother()
	{
		TestGame.StartInWorld();
		GameHost.Run(2); // units take their cells once placed
		var bench = GameHost.Units.First(u => u.sid == "306").replace;
		Assert.False(Replace.CheckPlaceForDuplicate(bench, new Vector2(6, 6)), "the workshop stands there");
		Assert.True(Replace.CheckPlaceForDuplicate(bench, new Vector2(3, 3)));
		Assert.False(Replace.CheckPlaceForDuplicate(bench, new Vector2(17, 3)), "zone 202 is locked");
	}

	// The zone window the game opens for a locked zone (quest help and the zone's trigger call the same helper).
	[Fact]
	public void ALockedZoneOpensOnlyForItsFullPrice()
	{
		TestGame.StartInWorld();
		ConstructionTests.CloseWindows();
		var stock = Stock.instance;
		var island = Island.GetIsland();
		WindowManager.instance.helper.OpenZoneWindow(202);
		GameHost.Run(1);
		var window = Object.FindObjectOfType<OpenZoneWindow>();
		Assert.False(Field(window, "openButton").activeSelf, "5 of sid 130 are wanted, the stock has 2");
		Assert.True(Field(window, "openButtonBuy").activeSelf);

		stock.Add(130, 3);
		int coins = stock.GetMaterialCount(26);
		GameHost.Click("OpenZoneWindow/Click");
		Assert.True(island.IsOpenZone("2"));
		Assert.True(GameHost.Units.Where(u => u.replace.positionInGrid.x >= 16).All(u => !u.replace.isBlocked), "units in the zone stay blocked");
		Assert.Equal(coins - 50, stock.GetMaterialCount(26));
		Assert.Equal(0, stock.GetMaterialCount(130));
	}

	static GameObject Field(object o, string name) => (GameObject)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
}
