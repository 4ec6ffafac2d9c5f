/*
 * Drives the bakery (sid "300") and a field through the game's own taps and clicks to check
 * crafting, speed-up, collecting, the save over a restart and the refusals. Each test starts with
 * Ready, which brings the world up and closes the windows the start queued. Order then reuses an
 * open production window or taps the bakery to open it, double-clicks the recipe found by its
 * private formula id, and presses Create only when the recipe window shows it. Wheat (sid 124) is
 * set directly before ordering, so the counts asserted afterwards follow from the recipe's cost of
 * 3.
 */
using System.Linq;
using Xunit;
using Object = UnityEngine.Object;

public class ProductionTests
{
	// The world is up and the windows the start queues are closed.
	public static void Ready()
	{
		TestGame.StartInWorld();
		// The news window is taken as the sign that the start has queued its windows; the result
		// is ignored, so the closing loop still runs if it never opens.
		GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<UpdateNewsWindow>(), 10);
		// Up to 20 closes; the loop ends only once the queue is empty and stays empty for a
		// further second of stepping, so a window queued late is closed too.
		for (int i = 0; i < 20 && !(WindowManager.instance.IsQueueEmpty() && !GameHost.StepUntil(() => !WindowManager.instance.IsQueueEmpty(), 1)); i++)
			GameHost.Click("CloseWithSound");
	}

	static Building Bakery => Object.FindObjectsOfType<Building>().First(b => b.sid == "300");

	// Tap the bakery, double-click the recipe, press Create in the recipe window if it shows.
	static void Order(string formula)
	{
		if (!WindowManager.instance.IsWindowOpen<ProductionWindow>())
		{
			GameHost.Tap("300");
			Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<ProductionWindow>(), 3), GameHost.Screen());
		}
		// The recipe is matched on the private field fId through reflection, because Order is
		// given the formula id and not the output.
		var item = Object.FindObjectsOfType<ProductionItem>().First(p => (string)typeof(ProductionItem)
			.GetField("fId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(p) == formula);
		GameHost.Click(item.gameObject, 2);
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<RecipeWindow>(), 2));
		// productButton is read by reflection; it is inactive when the stock is short, and then
		// the recipe window is left open, which the refusal test relies on.
		var create = (UnityEngine.GameObject)typeof(RecipeWindow).GetField("productButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.GetValue(WindowManager.instance.GetWindow<RecipeWindow>());
		if (create.activeSelf) GameHost.Click("Create");
	}

	[Fact]
	public void CraftsBreadSpeedsItUpAndCollects()
	{
		Ready();
		// 5 wheat less the recipe's 3 leaves the 2 asserted below.
		Stock.instance.SetStockValue(124, 5);
		int gems = Stock.instance.GetMaterialCount(27), bread = Stock.instance.GetMaterialCount(132);
		Order("1");
		Assert.Equal(2, Stock.instance.GetMaterialCount(124));
		Assert.Equal("1", Bakery.formulaId[0]);
		GameHost.Click("SpeedUpProduct");
		Assert.Equal(gems - 1, Stock.instance.GetMaterialCount(27));
		GameHost.Click("CloseWithSound");
		// A second tap on the bakery, once the sped-up bread is done, collects it into the stock.
		GameHost.Tap("300");
		GameHost.Run(1);
		Assert.Equal(bread + 1, Stock.instance.GetMaterialCount(132));

		// The bread double-clicked in the stock leads to the bakery, its recipe pointed at.
		TestGame.CloseWindows();
		GameHost.Click("openStock");
		GameHost.Run(1);
		var stocked = Object.FindObjectsOfType<StockItem>().First(i => i.GetItemSid() == 132);
		// Logged gathers exceptions raised during the double-click; none may occur on the way from
		// the stock to the bakery.
		Assert.Empty(TestGame.Logged(() => { GameHost.Click(stocked.gameObject, 2); GameHost.Run(1); }, UnityEngine.LogType.Exception));
		Assert.True(WindowManager.instance.IsWindowOpen<ProductionWindow>(), GameHost.Screen());
		Assert.Equal("132", Object.FindObjectsOfType<ProductionItem>().Single(p => p.IsHighlight).sidOut);
	}

	// Work under way is in the save a quit writes: the bakery's order and the field's crop are there at the next start.
	[Fact]
	public void AnOrderAndAPlantedFieldLastOverARestart()
	{
		Ready();
		Stock.instance.SetStockValue(124, 5);
		Order("1");
		GameHost.Click("CloseWithSound");
		// "#6" is the field whose unitData id is 6, whose crop formula "140" is checked after the
		// restart.
		GameHost.Tap("#6");
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<ProductFieldWindowNew>(), 3), GameHost.Screen());
		GameHost.Click("OnBuyClick");
		GameHost.Run(0.3f);
		GameHost.Drag("Hand", "#6");
		TestGame.Restart();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60), GameHost.Screen());
		GameHost.Run(1);
		Assert.Equal("1", Bakery.formulaId[0]);
		Assert.Equal("140", GameHost.Units.First(u => u.unitData?.id == 6).formulaId[0]);
	}

	[Fact]
	public void RefusesRecipeWithoutMaterialAndWhenQueueIsFull()
	{
		Ready();
		GameHost.Tap("300");
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<ProductionWindow>(), 3), GameHost.Screen());
		GameHost.Run(1);
		Assert.Empty(TestGame.Logged(() => GameHost.Drag("productionItem", "buildingTitle"), UnityEngine.LogType.Exception)); // a recipe pressed shows its tooltip
		Assert.Equal("Bread", TestGame.Label("recipeTipTitle"));
		Order("1");
		Assert.Equal(2, Stock.instance.GetMaterialCount(124));
		Assert.True(WindowManager.instance.IsWindowOpen<RecipeWindow>(), "short of wheat: no Create button");
		// A slot holding "" or "0" counts as free here, so no order was placed.
		Assert.Empty(Bakery.formulaId.Where(f => f != "" && f != "0"));
		GameHost.Click("CloseWithSound");
		Stock.instance.SetStockValue(124, 9);
		Order("1");
		// Order taps the bakery only when its window is closed, so a second call reuses it.
		Order("1");
		// 9 less one order's 3 is 6, so the second order took nothing.
		Assert.Equal(6, Stock.instance.GetMaterialCount(124));
		Assert.True(WindowManager.instance.IsWindowOpen<SimpleWindow>(), "one open slot: the second order is refused");
	}
}
