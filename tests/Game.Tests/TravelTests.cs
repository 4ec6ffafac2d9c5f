using System.Linq;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class TravelTests
{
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
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1450" && GameHost.WorldReady, 30), GameHost.Screen());
		Assert.Equal("1450", Island.GetIsland().islandName);
		Assert.Equal("1450", PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString());
		TestGame.CloseWindows();
		Assert.True(GameHost.Click("HomeButton"));
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1" && GameHost.WorldReady, 30), GameHost.Screen());
		Assert.Contains(GameHost.Units, u => u.sid == "3288");
	}

	[Fact]
	public void TreasureIslandFlightIsRefusedWithoutItsCostAndPaidWithIt()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		int coins = Stock.instance.GetMaterialCount(26);
		Stock.instance.Take(26, coins - 99, null);
		Fly("1460");
		Assert.True(WindowManager.instance.IsWindowOpen<TreasureFlightWindow>(), GameHost.Screen());
		GameHost.Click("TreasureFlightWindow/Click");
		GameHost.Run(2);
		Assert.Equal("1", GameHost.Scene);
		Assert.Equal(99, Stock.instance.GetMaterialCount(26));

		Stock.instance.Add(26, 1);
		Fly("1460");
		GameHost.Click("TreasureFlightWindow/Click");
		Assert.True(GameHost.StepUntil(() => GameHost.Scene == "1460" && GameHost.WorldReady, 30), GameHost.Screen());
		Assert.Equal(WorldState.TREASURE_WORLD, WorldManager.instance.worldState);
		GameHost.Quit();
		var user = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		Assert.Equal("0", user["stock"]["26"].ToString());
	}

	static void DragToHold(int sid)
	{
		var ship = WindowManager.instance.GetWindow<ShipWindow>();
		var item = ship.stockGrid.GetComponentsInChildren<ShipItem>().First(i => i.sid == sid).gameObject;
		UICamera.currentTouch = new UICamera.MouseOrTouch { current = item, pressed = item, last = item };
		UICamera.Notify(item, "OnPress", true);
		UICamera.Notify(item, "OnDragStart", null);
		UICamera.currentTouch.current = ship.shipDropContainer;
		UICamera.Notify(item, "OnDragEnd", null);
		UICamera.currentTouch = null;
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
		WindowManager.instance.GetWindow<ShipReplaceWindow>().AddReplaceCount(100);
		Assert.True(GameHost.Click("ShipReplaceWindow/Replace"));
		Assert.Equal(25, SceneGameData.instance.shipSidAndCount[130]);
		Assert.Equal(5, Stock.instance.GetMaterialCount(130));
		Assert.Equal("25/25", WindowManager.instance.GetWindow<ShipWindow>().shipCapacityLabel.text);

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
		var stone = GameHost.Units.OfType<TotemChangeable>().Single();
		int wood = Stock.instance.GetMaterialCount(130);
		GameHost.Tap("2716");
		GameHost.Run(1);
		Assert.True(WindowManager.instance.IsWindowOpen<StonehengeRenewWindow>(), GameHost.Screen());
		Assert.True(GameHost.Click("StonehengeRenewWindow/BuyButton"));
		Assert.Equal(wood - 1, Stock.instance.GetMaterialCount(130));
		Assert.Equal(Unit.UnitState.Upgrade, stone.unitState);

		GameHost.Run(stone.upgradeUnitTime + 2);
		TestGame.CloseWindows();
		GameHost.Tap("2716");
		GameHost.Run(1);
		Assert.Equal(2, stone.unitLevel);
	}
}
