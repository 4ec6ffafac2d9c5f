using System.Linq;
using SaveManagerNamespace;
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

	// Job 33: a long press lifts a placed unit; it is carried to another cell, turned with the panel's rotate button and confirmed there.
	[Fact]
	public void ALongPressedUnitIsCarriedTurnedAndConfirmedOnAnotherCell()
	{
		ProductionTests.Ready();
		var statue = GameHost.Units.First(u => u.sid == "308");
		var from = statue.replace.positionInGrid;
		Drag(statue, new Vector2(3, 3));
		Assert.True(MainCameraController.instance.replaceMode);
		Press(Panel.rotate);
		Press(Panel.confirm);
		Assert.False(MainCameraController.instance.replaceMode);
		Assert.Equal(new Vector2(3, 3), statue.replace.positionInGrid);
		Assert.True(Island.GetIsland().grid[3, 3].isWall, "its new cell is taken");
		Assert.False(Island.GetIsland().grid[(int)from.x, (int)from.y].isWall, "its old cell is free");
		var saved = Saved(statue);
		Assert.Equal("3", saved["x"].ToString());
		Assert.Equal("-1", saved["rotation"].ToString());
	}

	// Dropped on a cell another unit takes, a unit can't be confirmed; a tap on the ground puts it back where it stood.
	[Fact]
	public void AUnitDroppedOnATakenCellCannotBeConfirmedAndGoesBack()
	{
		ProductionTests.Ready();
		var statue = GameHost.Units.First(u => u.sid == "308");
		var from = statue.replace.positionInGrid;
		Drag(statue, new Vector2(6, 6));
		Assert.Equal(new Vector2(6, 6), statue.replace.positionInGrid);
		Assert.False(Panel.confirm.GetComponent<Collider>().enabled, "the workshop stands there");
		GameHost.Hold(new[] { new Vector3(-3, 1, 0), new Vector3(3, 1, 0), new Vector3(-2, 2, 0) }.First(p => !Object.FindObjectsOfType<Collider>().Any(c => c.gameObject.layer == 10 && Near(c, p, 0.3f))), 0.1f); // the ground, where no lantern flies
		Assert.False(MainCameraController.instance.replaceMode);
		Assert.Equal(from, statue.replace.positionInGrid);
	}

	// A bench returned to the stock comes back from the stock window, paid with itself; a deleted statue is gone once its warning is confirmed.
	[Fact]
	public void AStoredUnitComesBackFromTheStockAndADeletedOneIsGone()
	{
		ProductionTests.Ready();
		var stock = Stock.instance;
		int benches = GameHost.Units.Count(u => u.sid == "306"), stored = stock.GetMaterialCount(306);
		GameHost.Hold(At(GameHost.Units.First(u => u.sid == "306")), 1.5f);
		Press(Panel.returnToStock);
		Assert.Equal(stored + 1, stock.GetMaterialCount(306));
		Assert.Equal(benches - 1, GameHost.Units.Count(u => u.sid == "306"));

		GameHost.Click("openStock");
		var item = Object.FindObjectsOfType<StockItem>().First(i => i.nameLabel.text == "Bench");
		GameHost.Click(item.name + "/Click");
		Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<StockWindow>() == null && GameHost.Units.Any(u => u.sid == "306" && u.replace.fromShop), 3));
		Drag(GameHost.Units.First(u => u.sid == "306" && u.replace.fromShop), new Vector2(3, 3), 0.2f);
		Press(Panel.confirm);
		Assert.Equal(stored, stock.GetMaterialCount(306));
		Assert.Equal(benches, GameHost.Units.Count(u => u.sid == "306"));

		var statue = GameHost.Units.First(u => u.sid == "308");
		int id = statue.replace.id;
		GameHost.Hold(At(statue), 1.5f);
		Press(Panel.delete);
		Assert.True(WindowManager.instance.IsWindowOpen<WarningDeleteWindow>());
		GameHost.Click("WarningDeleteWindow/DeleteUnit");
		Assert.DoesNotContain(GameHost.Units, u => u.sid == "308");
		Assert.True(WorldManager.instance.MergeUnitData());
		Assert.False(SavedUnits().Keys.Contains(id.ToString()));
	}

	// Job 34: a path bought in the shop is put down, a run is drawn from it, and the confirmed run is paid per tile.
	[Fact]
	public void APathFromTheShopIsLaidInARunAndPaidPerTile()
	{
		ProductionTests.Ready();
		int coins = Stock.instance.GetMaterialCount(26), paths = GameHost.Units.Count(u => u.sid == "307");
		var tile = BuyPath(new Vector2(3, 3));
		Assert.Equal(coins, Stock.instance.GetMaterialCount(26));
		GameHost.Hold(At(tile, 3), 0.2f, Middle(4, 3), Middle(5, 3), Middle(6, 3));
		Press(Panel.confirm);
		Assert.Equal(paths + 4, GameHost.Units.Count(u => u.sid == "307"));
		Assert.Equal(coins - 4 * 2, Stock.instance.GetMaterialCount(26));
		Assert.True(new[] { 3, 4, 5, 6 }.All(x => GameHost.Units.Any(u => u.sid == "307" && u.replace.positionInGrid == new Vector2(x, 3))));
	}

	// A run drawn into a locked zone keeps and pays only the tiles that can stand.
	[Fact]
	public void ARunIntoALockedZoneIsPaidOnlyForTheTilesThatStand()
	{
		ProductionTests.Ready();
		int coins = Stock.instance.GetMaterialCount(26), paths = GameHost.Units.Count(u => u.sid == "307");
		var tile = BuyPath(new Vector2(13, 3));
		GameHost.Hold(At(tile, 3), 0.2f, Middle(15, 3), Middle(17, 3));
		Assert.Equal(5, DuplicateController.instance.goDuplicates.Count);
		Press(Panel.confirm);
		Assert.Equal(paths + 3, GameHost.Units.Count(u => u.sid == "307"));
		Assert.Equal(coins - 3 * 2, Stock.instance.GetMaterialCount(26));
	}

	static ConfirmReplacePanel Panel => ConfirmReplacePanel.Instance;

	static Vector3 Cell(float x, float y) => Island.GetIsland().transform.TransformPoint(Island.ConvertToUnityDimention(new Vector2(x, y)));

	static Vector3 Middle(int x, int y) => (Cell(x, y) + Cell(x + 1, y + 1)) / 2;

	// Where a finger presses the unit: the point of its collider nearest the middle that no other unit's collider covers (the finger may wait a little for a walker nearby to pass).
	static Vector3 At(Unit u, float wait = 0)
	{
		var own = u.GetComponentInChildren<Collider>();
		var b = own.bounds;
		Vector3? Free(float walker) => Enumerable.Range(0, 81).Select(i => b.center + Vector3.Scale(b.extents, new Vector3(i % 9 / 4.5f - 0.9f, i / 9 / 4.5f - 0.9f, 0))).OrderBy(p => (p - b.center).sqrMagnitude)
			.Cast<Vector3?>().FirstOrDefault(p => !Object.FindObjectsOfType<Collider>().Any(c => c.gameObject != own.gameObject && c.enabled && c.gameObject.layer == own.gameObject.layer
				&& Near(c, p.Value, c.GetComponent<Walk>() ? walker : 0)));
		Vector3? free = null;
		if (wait > 0) GameHost.StepUntil(() => (free = Free(0.15f)) != null, wait);
		return free ?? Free(0) ?? b.center;
	}

	static bool Near(Collider c, Vector3 p, float margin) => Mathf.Abs(p.x - c.bounds.center.x) <= c.bounds.extents.x + margin && Mathf.Abs(p.y - c.bounds.center.y) <= c.bounds.extents.y + margin;

	// A finger on the unit, held (a long press lifts a placed one) and slid so the unit lands on the cell: the game carries it some cells above the finger (Replace.CalculateNewOffset).
	internal static void Drag(Unit u, Vector2 to, float hold = 1.5f)
	{
		int lift = Mathf.CeilToInt(u.lengthXwidth.x / 2 + u.replace.CalculateNewOffset());
		var at = At(u);
		GameHost.Hold(at, hold, at + Cell(to.x + lift, to.y + lift) - u.transform.parent.position);
	}

	// A panel button is a sprite over the unit, tapped through the game's raycast.
	static void Press(ConfirmReplace button) => GameHost.Tap(button.name);

	// The shop's path (sid 307, 2 coins a tile), carried to the cell and put down there (its first confirm).
	static Unit BuyPath(Vector2 cell)
	{
		GameHost.Click("openShopNew");
		GameHost.Run(1);
		UICamera.Notify(Object.FindObjectsOfType<ChooseItemTypeButton>().First(b => b.ShopItemType == ShopItemType.Decor).gameObject, "OnClick", null);
		GameHost.Run(0.5f);
		var item = Object.FindObjectsOfType<ShopItem>().First(i => i.ItemData != null && i.ItemNameLabel.text == "Path");
		GameHost.Click(item.transform.parent.name + "/" + item.name + "/Button");
		Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<ShopWindowNew>() == null && GameHost.Units.Any(u => u.sid == "307" && u.replace.fromShop), 3));
		var tile = GameHost.Units.First(u => u.sid == "307" && u.replace.fromShop);
		Drag(tile, cell, 0.2f);
		Press(Panel.confirm);
		Assert.True(((TileDecor)tile).IsFirstPlaced);
		return tile;
	}

	internal static LitJson.JsonData SavedUnits() => LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.SceneName).ToString())["1"]["units"];

	static LitJson.JsonData Saved(Unit u)
	{
		Assert.True(WorldManager.instance.MergeUnitData());
		return SavedUnits()[u.replace.id.ToString()];
	}

	static GameObject Field(object o, string name) => (GameObject)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
}
