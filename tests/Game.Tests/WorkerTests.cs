/*
 * Drives worker flows end to end through GameHost and checks stock, free worker counts, unit
 * capacities, open windows and label text. Each test starts from ProductionTests.Ready(), then
 * taps units or clicks named buttons and advances the game with Run or StepUntil before asserting.
 * The static properties query the scene again on every read, so they reflect whatever objects
 * exist at that moment. ItemClick clicks a button inside a list entry chosen by its title label.
 */
using System.Linq;
using Xunit;
using Object = UnityEngine.Object;

public class WorkerTests
{
	static Resource Forest => Object.FindObjectsOfType<Resource>().First(r => r.sid == "11");
	/// <summary>
	/// Takes the first sid "305" resource whose replace is not blocked.
	/// </summary>
	static Resource Rock => Object.FindObjectsOfType<Resource>().First(r => r.sid == "305" && !r.replace.isBlocked);
	static Unit Wigwam => GameHost.Units.First(u => u.sid == "310");
	/// <summary>
	/// Counts free slaves of the WorkersModel.Worker kind; the tests expect 1 after Ready, 2 after
	/// a hire and 0 once the worker and the hero are both busy.
	/// </summary>
	static int Free => WorkersController.Instance.mworkers.getFreeSlavesCount(WorkersModel.Worker);
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	// A button of the item whose title label reads title (an offer in a list window).
	static void ItemClick<T>(string title, string button) where T : UnityEngine.Component
	{
		// First throws if no T has a titleLabel with exactly this text; the button is a child
		// found by name and gets OnClick directly, then Run(1) lets the game react.
		var item = Object.FindObjectsOfType<T>().First(i => i.transform.Find("titleLabel").GetComponent<UILabel>().text == title);
		UICamera.Notify(item.transform.Find(button).gameObject, "OnClick", null);
		GameHost.Run(1);
	}

	[Fact]
	public void ChopsAForestForWoodWithEnergy()
	{
		ProductionTests.Ready();
		var forest = Forest;
		int wood = Stock.instance.GetMaterialCount(130), energy = Stock.instance.GetMaterialCount(28);
		GameHost.Tap("#" + forest.unitData.id);
		// StepUntil returns false if wood never reaches one more within its bound of 3, and
		// Screen() becomes the failure message.
		Assert.True(GameHost.StepUntil(() => Stock.instance.GetMaterialCount(130) == wood + 1, 3), GameHost.Screen());
		Assert.Equal(energy - 1, Stock.instance.GetMaterialCount(28));
		// Capacity stays 3 when no chop happens (see the test without energy), so one chop leaves
		// 2.
		Assert.Equal(2, forest.capacity);
	}

	[Fact]
	public void ChoppingWithoutEnergyGivesNothing()
	{
		ProductionTests.Ready();
		var forest = Forest;
		// With energy at zero the tap yields nothing, so wood and capacity keep their values.
		Stock.instance.SetStockValue(28, 0);
		int wood = Stock.instance.GetMaterialCount(130);
		GameHost.Tap("#" + forest.unitData.id);
		GameHost.Run(1);
		Assert.Equal(wood, Stock.instance.GetMaterialCount(130));
		Assert.Equal(3, forest.capacity);
	}

	[Fact]
	public void BuysAWorkerAndCookiesInTheWorkersShop()
	{
		ProductionTests.Ready();
		Stock.instance.SetStockValue(27, 20);
		int cookies = Count(150);
		Assert.True(GameHost.Click("openWorkerPurchase"));
		Assert.Equal("Worker", WindowManager.instance.GetWindow<PurchaseWorkersWindow>().currentView);
		ItemClick<PurchaseItem>("Hire a worker", "BuyItem");
		// Free goes from 1 to 2 once the hire lands, and exactly one Slave object must exist in
		// the scene.
		Assert.True(GameHost.StepUntil(() => Free == 2, 3), GameHost.Screen());
		Assert.Equal("2/2", TestGame.Label("Worker"));
		Assert.Single(Object.FindObjectsOfType<Slave>());
		ItemClick<PurchaseItem>("Cookie box", "BuyItem");
		Assert.Equal(cookies + 5, Count(150));
		// Stock 27 was set to 20, so the two purchases together must take 12 of it, leaving 8.
		Assert.Equal(20 - 10 - 2, Count(27));
	}

	[Fact]
	public void WithoutCookiesTheWorkerStaysAndTheCookieShopOpens()
	{
		ProductionTests.Ready();
		Stock.instance.SetStockValue(150, 0);
		GameHost.Tap("#" + Rock.unitData.id);
		// Without cookies the tap opens a SimpleWindow instead of sending the worker, so Free
		// stays 1 and the rock keeps capacity 3; closing that window leads to the cookie view of
		// the shop.
		GameHost.Run(1.5f);
		Assert.True(WindowManager.instance.IsWindowOpen<SimpleWindow>(), GameHost.Screen());
		Assert.Equal(1, Free);
		Assert.Equal(3, Rock.capacity);
		GameHost.Click("CloseWithSound");
		Assert.True(WindowManager.instance.IsWindowOpen<PurchaseWorkersWindow>(), GameHost.Screen());
		Assert.Equal("cookie", WindowManager.instance.GetWindow<PurchaseWorkersWindow>().currentView);
	}

	[Fact]
	public void TheStopButtonRecallsTheWorkerAndTheHero()
	{
		ProductionTests.Ready();
		var stop = TopPanelBridge.UIPanel.GetStopButton();
		var hero = Object.FindObjectsOfType<WorkerModel>().First(w => w.sid == "2");
		int cookies = Count(150), energy = Count(28);
		GameHost.Tap("#" + Rock.unitData.id);
		GameHost.Tap("#" + Forest.unitData.id);
		// The two taps occupy both the free worker and the hero, which also shows the stop button.
		Assert.Equal(0, Free);
		Assert.True(hero.isWorking);
		Assert.True(stop.activeSelf);
		Assert.True(GameHost.Click("stopWorkButton"));
		Assert.Equal(1, Free);
		Assert.False(hero.isWorking);
		// Running on after the stop checks that nothing is delivered or spent later and both
		// resources keep capacity 3.
		GameHost.Run(2);
		Assert.Equal((cookies, energy), (Count(150), Count(28)));
		Assert.Equal((3, 3), (Rock.capacity, Forest.capacity));
		Assert.False(stop.activeSelf);
	}

	[Fact]
	public void TheWigwamHiresAWorkerForItsTime()
	{
		ProductionTests.Ready();
		Assert.True(GameHost.Tap("310"));
		GameHost.Run(1);
		// A new hire offers one hour; once hired, the timer has ticked only a few seconds, hence
		// the "00:59:5" prefix.
		Assert.Equal("01:00:00", TestGame.Label("hireTimeLabel"));
		Assert.True(GameHost.Click("HireClick"));
		Assert.True(GameHost.StepUntil(() => Free == 2, 3), GameHost.Screen());
		Assert.Equal(Unit.UnitState.Product, Wigwam.unitState);
		GameHost.Tap("310");
		GameHost.Run(1);
		Assert.StartsWith("00:59:5", TestGame.Label("leftTimerLabel"));
		GameHost.Click("CloseWithSound");
		// the helper walks among the units: while one in front of it takes the finger (and opens that unit's window, which the player
		// closes), the player taps again a moment later
		bool HiredWorkerShown() => WindowManager.instance.IsWindowOpen<WigwamInfoWindow>() && TestGame.Label("windowTitle") == "Hired worker";
		// Up to 30 tap-and-close rounds; if the helper window never shows, the title assertion
		// below fails.
		for (int i = 0; i < 30 && !HiredWorkerShown(); i++)
		{
			GameHost.Tap("Slave");
			GameHost.Run(1);
			if (!HiredWorkerShown()) GameHost.Click("CloseWithSound");
		}
		Assert.Equal("Hired worker", TestGame.Label("windowTitle"));
		Assert.StartsWith("00:59:", TestGame.Label("leftTimerLabel"));
	}

	[Fact]
	public void AFriendSendsOneHelperAndThenWaitsEightHours()
	{
		ProductionTests.Ready();
		GameHost.Tap("310");
		GameHost.Run(1);
		// Hiring through this friend item closes the hire window and leaves the wigwam in state
		// None, unlike HireClick, which sets Product.
		ItemClick<WorkersHireItem>("Bralebex", "Click");
		Assert.True(GameHost.StepUntil(() => Free == 2, 3), GameHost.Screen());
		Assert.False(WindowManager.instance.IsWindowOpen<WorkersHireWindowView>());
		Assert.Equal(Unit.UnitState.None, Wigwam.unitState);
		GameHost.Tap("310");
		GameHost.Run(1);
		var bralebex = Object.FindObjectsOfType<WorkersHireItem>().First(i => i.transform.Find("titleLabel").GetComponent<UILabel>().text == "Bralebex");
		// On reopening, the friend's take-energy button is hidden and its wait reads just under
		// eight hours.
		Assert.False(bralebex.transform.Find("takeEnergyButton").gameObject.activeSelf);
		Assert.StartsWith("07:59:5", bralebex.transform.Find("leftTimeLabel").GetComponent<UILabel>().text);
	}
}
