using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StarObservatoryTests
{
	const int Gems = 27, Coins = 26, Lens = 3366, FrozenTime = 3420, DoublePoints = 3421;

	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	static StarObservatoryWindow Sky => WindowManager.instance.GetWindow<StarObservatoryWindow>();

	static SearchDTO Game => (SearchDTO)typeof(StarObservatoryWindow).GetField("searchDTO", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Sky);

	// The observatory tapped on the home island; its rules window, if the first visit opens it, closed.
	static void OpenObservatory()
	{
		Assert.True(GameHost.Tap("3313"));
		GameHost.Run(1);
		GameHost.Click("StarObservatoryWindowHelpWindow/CloseWithSound");
		Assert.True(WindowManager.instance.IsWindowOpen<StarObservatoryWindow>());
	}

	// The finger held on the sky where a part of it is (the lens follows a held finger) until done.
	static bool Hold(Func<Transform> on, Func<bool> done, float seconds)
	{
		float end = Time.time + seconds;
		Input.SetMouseButton(0, true);
		while (!done() && Time.time < end)
		{
			Input.mousePosition = UICamera.mainCamera.WorldToScreenPoint(on().position);
			GameHost.Frame();
		}
		Input.SetMouseButton(0, false);
		GameHost.Frame();
		return done();
	}

	// The lens held on a constellation the panel asks for until it is taken; its sid.
	static string TakeConstellation()
	{
		var wanted = Game.NeedToTakeGalaxies.ToList();
		var item = Sky.GetComponentsInChildren<StarObservatoryWindowItem>().First(i => wanted.Contains(i.sid));
		Assert.True(Hold(() => item.transform, () => !Game.NeedToTakeGalaxies.Contains(item.sid), 8), "constellation " + item.sid + " not taken");
		return item.sid;
	}

	// A tier's get button in the reward window.
	static GameObject GetButton(int tier) => (GameObject)typeof(StarObservatoryWindowRewardWindowRewardItem).GetField("getRewardButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
		.GetValue(WindowManager.instance.GetWindow<StarObservatoryWindowRewardWindow>().GetComponentsInChildren<StarObservatoryWindowRewardWindowRewardItem>(true)[tier]);

	// The points the game hands out while playing, constellations' or stars'.
	static List<int> Taken(Action play, bool stars)
	{
		var points = new List<int>();
		Action<int> add = points.Add;
		if (stars) StarObservatoryWindowLens.OnItemTaken += add; else StarObservatoryWindowItem.OnItemTaken += add;
		try { play(); }
		finally { StarObservatoryWindowLens.OnItemTaken -= add; StarObservatoryWindowItem.OnItemTaken -= add; }
		return points;
	}

	[Fact]
	public void LensPaidGameWithDoublePointsEndsInTheTierReward()
	{
		TradeTests.StartOnTheIsland();
		int gems = Count(Gems), coins = Count(Coins);
		OpenObservatory();
		GameHost.Click("OnStartButton");
		Assert.False(Sky.isGame);
		Assert.Empty(Sky.GetComponentsInChildren<StarObservatoryWindowItem>());

		GameHost.Click("OnLensBuyButton");
		GameHost.Click("multiplyPoints.buy");
		Assert.Equal((gems - 2 - 3, 1, 1), (Count(Gems), Count(Lens), Count(DoublePoints)));
		Assert.Equal("ShopItemButtonGreen", Sky.GetComponentsInChildren<UISprite>().First(s => s.name == "UISpriteStartButton").spriteName);

		GameHost.Click("OnStartButton");
		Assert.True(Sky.isGame);
		Assert.Equal(0, Count(Lens));
		Assert.Equal(6, Sky.GetComponentsInChildren<StarObservatoryWindowItem>().Length);
		GameHost.Click("multiplyPoints.use");
		Assert.Equal(0, Count(DoublePoints));

		var constellations = Taken(() => { Assert.DoesNotContain(TakeConstellation(), Game.NeedToTakeGalaxies); TakeConstellation(); }, false);
		Assert.Equal(new[] { 40, 40 }, constellations);
		var star = Sky.GetComponentsInChildren<StarObservatoryWindowStarItem>().First();
		int before = Game.AllPointsPerGame;
		Assert.Equal(new[] { 10 }, Taken(() => Assert.True(Hold(() => star.transform, () => Game.AllPointsPerGame > before, 5)), true));

		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<StarObservatoryWindowRewardWindow>(), 40));
		Assert.False(Sky.isGame);
		Assert.InRange(EventsManager.Instance.starMGPoints, 90, 149);
		Assert.Equal(new[] { true, false }, new[] { GetButton(0).activeSelf, GetButton(1).activeSelf });
		GameHost.Click("tier1/getRewardButton");
		Assert.Equal(coins + 100, Count(Coins));
		Assert.False(GetButton(0).activeSelf);
	}

	// The freeze booster stops the clock for its time; in the observatory's first game too, the clock then runs on.
	[Fact]
	public void FrozenTimeRunsOutAndTheClockGoesOn()
	{
		TradeTests.StartOnTheIsland();
		OpenObservatory();
		GameHost.Click("OnLensBuyButton");
		GameHost.Click("freezeTime.buy");
		GameHost.Click("OnStartButton");
		GameHost.Click("freezeTime.use");
		Assert.Equal(0, Count(FrozenTime));
		int time = Game.Time;
		GameHost.Run(5);
		Assert.Equal(time, Game.Time);
		Assert.True(GameHost.StepUntil(() => Game.Time < time, 8), "the clock stayed frozen");
	}

	// A game left early still counts its points; the points and the tier taken are read back from the save at the next start.
	[Fact]
	public void PointsAndTheTakenTierOutlastARestart()
	{
		TradeTests.StartOnTheIsland();
		OpenObservatory();
		GameHost.Click("OnLensBuyButton");
		GameHost.Click("OnStartButton");
		for (int i = 0; i < 3; i++) TakeConstellation();
		GameHost.Click("StarObservatoryWindow/CloseWithSound");
		Assert.True(WindowManager.instance.IsWindowOpen<StarObservatoryWindowRewardWindow>());
		int points = EventsManager.Instance.starMGPoints;
		Assert.InRange(points, 60, 149);
		GameHost.Click("tier1/getRewardButton");
		GameHost.Run(2);
		GameHost.Click("StarObservatoryWindowRewardWindow/CloseWithSound");
		GameHost.Click("StarObservatoryWindow/CloseWithSound");
		Assert.False(WindowManager.instance.IsWindowOpen<StarObservatoryWindow>());
		GameHost.Quit();

		// The next start on this device and folder, as a new process: what the last run left on the game's static events dropped.
		GameHost.Start();
		typeof(TestGame).GetMethod("DropStaleHandlers", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60), GameHost.Screen());
		GameHost.Run(5);
		TestGame.CloseWindows();
		OpenObservatory();
		GameHost.Click("OnRewardButton");
		Assert.Equal(points + "/150", WindowManager.instance.GetWindow<StarObservatoryWindowRewardWindow>().GetComponentsInChildren<UILabel>().First(l => l.name == "pointsLabel").text);
		Assert.False(GetButton(0).activeSelf);
	}
}
