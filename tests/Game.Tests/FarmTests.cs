/*
 * Plays the farm on a readied world: planting, boosting and harvesting fields, watering an apple
 * tree, feeding a cow, and the powder keg's blast. Units are found by their data id written with
 * '#', and most actions tap a unit to open its window and then drag the hand tool onto it with
 * DragHandTo. TapPast waits for a wandering invader to leave a unit before tapping it, and
 * SpeedUpWithGems clicks the extended speed window's gem button, confirming if asked. Stock counts
 * are set or read before each step, so each assertion shows what an action took or gave.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FarmTests
{
	/// <summary>
	/// Matches '#' plus the unit's data id; a unit without data gives '#' alone, which matches none
	/// of the ids passed here.
	/// </summary>
	static Unit Unit(string id) => GameHost.Units.First(u => "#" + u.unitData?.id == id);
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);
	static bool Opens<T>() where T : Window => GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<T>(), 3);

	// The finger presses on the hand tool (RaycastThrow picks it on the Unit layer) and drags it onto the unit.
	static void DragHandTo(Unit unit)
	{
		// Waits 0.3 before dragging the hand tool brought up by the last tap or click.
		GameHost.Run(0.3f);
		GameHost.Drag("Hand", "#" + unit.unitData.id);
	}

	// The player waits until the walking monkey (the invader nearby) is not in front of the unit, then taps it.
	static void TapPast(string id)
	{
		var b = Unit(id).GetComponent<Collider>().bounds;
		// Widens the unit's bounds by 0.6 in x and y, 0.3 on each side, so an invader just beside
		// it also counts as in the way.
		b = new Bounds(b.center, b.size + new Vector3(0.6f, 0.6f, 0));
		// Overlap is tested on x and y only; the wait gives up after 40 and the tap below happens
		// anyway, as its result is ignored.
		GameHost.StepUntil(() => !Object.FindObjectsOfType<Invader>().SelectMany(i => i.GetComponents<Collider>()).Any(c => c.enabled
			&& c.bounds.min.x < b.max.x && b.min.x < c.bounds.max.x && c.bounds.min.y < b.max.y && b.min.y < c.bounds.max.y), 40);
		GameHost.Tap(id);
	}

	// The speed window's gem button, confirmed if the game asks.
	static void SpeedUpWithGems()
	{
		GameHost.Click("SpeedWindowExtended/Click");
		// If no confirm appears, Opens spends its full wait of 3 before moving on.
		if (Opens<ConfirmWindow>()) GameHost.Click("ConfirmWindow/OnConfirmClick");
		GameHost.Run(0.5f);
	}

	[Fact]
	public void PlantsBoostsWithManureAndHarvestsFields()
	{
		ProductionTests.Ready();
		// Two manure, one for each of the two fields the hand sweeps over.
		Stock.instance.SetStockValue(345, 2);
		int coins = Count(26), wheat = Count(124);
		Unit a = Unit("#6"), b = Unit("#7");
		GameHost.Tap("#6");
		Assert.True(Opens<ProductFieldWindowNew>(), GameHost.Screen());
		GameHost.Click("OnBuyClick");
		DragHandTo(a);
		Assert.Equal(new[] { "140", "140" }, new[] { a.formulaId[0], b.formulaId[0] }); // the seed hand sweeps over both neighbouring fields
		// Planting both fields costs 10 coins in all.
		Assert.Equal(coins - 10, Count(26));
		GameHost.Tap("#6");
		Assert.True(Opens<SpeedWindow>());
		// The speed window's button brings the manure hand, which leaves both fields ready once
		// dragged.
		GameHost.Click("SpeedWindow/Click");
		DragHandTo(a);
		Assert.Equal(0, Count(345));
		Assert.Equal(new[] { global::Unit.UnitState.NeedCollect, global::Unit.UnitState.NeedCollect }, new[] { a.unitState, b.unitState });
		GameHost.Tap("#6");
		DragHandTo(a);
		// Harvesting the two fields gives 6 wheat and sets their formula to "0".
		Assert.Equal(wheat + 6, Count(124));
		Assert.Equal(new[] { "0", "0" }, new[] { a.formulaId[0], b.formulaId[0] });
	}

	[Fact]
	public void FieldRefusesLockedSeedsPlantingWithoutCoinsAndEarlyHarvest()
	{
		ProductionTests.Ready();
		Unit a = Unit("#6");
		GameHost.Tap("#6");
		Assert.True(Opens<ProductFieldWindowNew>());
		var sugarcane = Object.FindObjectsOfType<PlantItemNew>().First(p => p.PlantSid == "141");
		// Sends OnClick to the sugarcane item's own OnBuyClick child, as each plant item has a
		// child of that name.
		UICamera.Notify(sugarcane.transform.Find("OnBuyClick").gameObject, "OnClick", null);
		GameHost.Run(0.5f);
		Assert.True(WindowManager.instance.IsWindowOpen<ProductFieldWindowNew>(), "sugarcane opens at level 2: no hand");
		// No hand is called for the locked seed.
		Assert.False(Hand.instance.calledUnit);
		Stock.instance.SetStockValue(26, 0);
		GameHost.Click("OnBuyClick");
		DragHandTo(a);
		// "" marks an empty field: without coins the seed is not planted and the bank opens
		// instead.
		Assert.Equal("", a.formulaId[0]);
		Assert.True(Opens<BankWindow>(), "no coins for the seed: the bank opens");
		TestGame.CloseWindows();
		Stock.instance.SetStockValue(26, 100);
		GameHost.Tap("#6");
		Assert.True(Opens<ProductFieldWindowNew>());
		GameHost.Click("OnBuyClick");
		DragHandTo(a);
		Assert.Equal("140", a.formulaId[0]);
		int wheat = Count(124);
		GameHost.Tap("#6");
		Assert.True(Opens<SpeedWindow>(), "a growing field is not harvested but offers a speed-up");
		GameHost.Click("SpeedWindow/Click");
		DragHandTo(a);
		// Dragging after the speed window leaves the field growing and the wheat count unchanged.
		Assert.Equal(global::Unit.UnitState.Product, a.unitState);
		Assert.Equal(wheat, Count(124));
	}

	[Fact]
	public void WatersSpeedsUpAndHarvestsAnAppleTree()
	{
		ProductionTests.Ready();
		Stock.instance.SetStockValue(34, 1);
		int gems = Count(27), apples = Count(134);
		var tree = Unit("#8");
		TapPast("#8");
		DragHandTo(tree);
		// The one water is used and the tree starts growing.
		Assert.Equal(0, Count(34));
		Assert.Equal(global::Unit.UnitState.Product, tree.unitState);
		TapPast("#8");
		Assert.True(Opens<SpeedWindowExtended>());
		SpeedUpWithGems();
		// The speed-up costs 1 gem.
		Assert.Equal(gems - 1, Count(27));
		Assert.Equal(global::Unit.UnitState.NeedCollect, tree.unitState);
		TapPast("#8");
		DragHandTo(tree);
		Assert.Equal(apples + 3, Count(134));
		// After one harvest the tree's capacity reads 4.
		Assert.Equal(4, tree.capacity);
	}

	[Fact]
	public void FeedsACowByDoubleTapAndCollectsMilk()
	{
		ProductionTests.Ready();
		Stock.instance.SetStockValue(124, 2);
		int milk = Count(133);
		var cow = Unit("#9");
		// Two taps feed the cow, using both wheat.
		GameHost.Tap("#9", 2);
		Assert.Equal(0, Count(124));
		Assert.Equal(global::Unit.UnitState.Product, cow.unitState);
		GameHost.Tap("#9");
		Assert.True(Opens<SpeedWindowExtended>());
		SpeedUpWithGems();
		Assert.Equal(global::Unit.UnitState.NeedCollect, cow.unitState);
		GameHost.Tap("#9");
		DragHandTo(cow);
		Assert.Equal(milk + 1, Count(133));
		// After the milk is collected the cow goes back to state None.
		Assert.Equal(global::Unit.UnitState.None, cow.unitState);
	}

	[Fact]
	public void CowAndTreeRefuseFeedingWithoutFeed()
	{
		ProductionTests.Ready();
		Stock.instance.SetStockValue(124, 0);
		Stock.instance.SetStockValue(34, 0);
		GameHost.Tap("#9", 2);
		// With no wheat, the double tap leaves the cow unfed.
		Assert.Equal(global::Unit.UnitState.None, Unit("#9").unitState);
		TapPast("#8");
		DragHandTo(Unit("#8"));
		Assert.Equal(global::Unit.UnitState.None, Unit("#8").unitState);
	}

	[Fact]
	public void PowderKegBlastsTheResourcesInReach()
	{
		ProductionTests.Ready();
		Stock.instance.Add(130, 5);
		WindowManager.instance.helper.OpenZoneWindow(202); // the meadow the resources stand in opens for its price
		GameHost.Run(1);
		GameHost.Click("OpenZoneWindow/Click");
		// Wood is read after the zone is paid, so the +1 checked below comes from the blast alone.
		int wood = Count(130);
		Unit near = Unit("#32"), far = Unit("#33"), keg = Unit("#31");
		GameHost.Tap("#31");
		DragHandTo(keg);
		GameHost.Run(3);
		Assert.Equal(wood + 1, Count(130));
		// The near resource drops from 3, the count it keeps in the locked-zone test, to 2, while
		// the far one stays at 3.
		Assert.Equal(2, near.capacity);
		Assert.Equal(3, far.capacity);
		// A UnityEngine.Object converts to false once destroyed, so this checks the keg was
		// removed.
		Assert.False(keg, "the keg is gone");
	}

	[Fact]
	public void PowderKegSparesResourcesInALockedZone()
	{
		ProductionTests.Ready();
		var keg = Unit("#31");
		GameHost.Tap("#31");
		DragHandTo(keg);
		GameHost.Run(3);
		// With zone 202 still locked, resource #32 keeps its capacity of 3.
		Assert.Equal(3, Unit("#32").capacity);
		Assert.False(keg, "the keg is gone");
	}
}
