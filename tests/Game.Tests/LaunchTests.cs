/*
 * Checks the launch path: the time, game data and language pack requests, the version checks that
 * hold or let loading go on, the no-internet window and its retry, and update objects and news.
 * Tests set the server's version reply with TestGame.Server or cut the network by rewriting
 * /etc/hosts through Internet. Each test restores its setting in a finally block, so later tests
 * start connected and with no version reply.
 */
using System;
using System.IO;
using System.Linq;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LaunchTests
{
	// The private network's hosts file (tests run inside it): without its names, the game's internet check finds no internet.
	static string hosts;

	/// <summary>
	/// Requires IN_GAME_NET to be "1". The first call stores the hosts file's contents; after that,
	/// on writes back that stored copy and off leaves only localhost.
	/// </summary>
	internal static void Internet(bool on)
	{
		Assert.Equal("1", Environment.GetEnvironmentVariable("IN_GAME_NET"));
		hosts ??= File.ReadAllText("/etc/hosts");
		File.WriteAllText("/etc/hosts", on ? hosts : "127.0.0.1 localhost\n");
	}

	[Fact]
	public void StartFetchesGameDataBundlesAndTheLanguagePack()
	{
		// Counting user/time requests before the start shows that this start sent at least one
		// more.
		int times = TestGame.Requests("user", "time").Count;
		TestGame.StartInWorld();
		Assert.True(TestGame.Requests("user", "time").Count > times);
		Assert.NotEmpty(TestGame.Requests("gamedata", "getdiff"));
		Assert.Equal("en", PrefsManager.GetObj(PrefsTypes.CurrentLanguage).ToString());
		Assert.Contains("units", PrefsManager.GetObj(PrefsTypes.BundleVersionData).ToString());
		Assert.True(AssetBundleLoader.instance.AloneBundles.ContainsKey("en"));
	}

	[Fact]
	public void CriticalUpdateHoldsTheLoaderAndSendsToTheStore()
	{
		// With a critical version reply, the window's close does nothing and Ok opens the store
		// page. Loading then stays in PreGameScene without fetching the time.
		TestGame.Server("{\"version\":{\"android\":\"1.1\",\"critical\":\"1\"}}");
		try
		{
			TestGame.StartFresh();
			GameHost.Run(8);
			Assert.NotNull(Object.FindObjectOfType<NeedUpdateVersionWindow>());
			Assert.False(GameHost.Click("NeedUpdateVersionWindow/CloseWithSound")); // no close while the update is critical
			Assert.True(GameHost.Click("OkClick"));
			Assert.Contains("play.google.com", Application.lastOpenedURL);
			GameHost.Run(5);
			Assert.Equal("PreGameScene", GameHost.Scene);
			Assert.False(UnixTime.instance.IsTimeGet);
		}
		finally { TestGame.Server("{\"version\":null}"); }
	}

	[Fact]
	public void NonCriticalUpdateIsClosedAndLoadingGoesOn()
	{
		// A non-critical reply opens the same window, but it can be closed and the world loads
		// within 45 seconds.
		TestGame.Server("{\"version\":{\"android\":\"9.9\",\"critical\":\"0\"}}");
		try
		{
			TestGame.StartFresh();
			Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<NeedUpdateVersionWindow>(), 10));
			Assert.True(GameHost.Click("NeedUpdateVersionWindow/CloseWithSound"));
			Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 45), GameHost.Screen());
		}
		finally { TestGame.Server("{\"version\":null}"); }
	}

	[Fact]
	public void AppVersionIsOlderOnlyWhenAPartIsLowerAfterEqualOnes()
	{
		// With app version 1.2.3, CheckVersion is true when the given version is not newer. For
		// example, "1.1.9" matches the first part and has 1 < 2 in the second, giving true. "1.2"
		// and "1.2.3" also give true, while "1.3.0" and "2" are newer and give false.
		Application.version = "1.2.3";
		try
		{
			Assert.False(UnixTime.CheckVersion("1.3.0"));
			Assert.False(UnixTime.CheckVersion("2"));
			Assert.True(UnixTime.CheckVersion("1.1.9"));
			Assert.True(UnixTime.CheckVersion("0.2.9"));
			Assert.True(UnixTime.CheckVersion("1.2"));
			Assert.True(UnixTime.CheckVersion("1.2.3"));
		}
		finally { Application.version = "1.0"; }
	}

	[Fact]
	public void NoInternetAtStartShowsTheWindowAndRetryLoads()
	{
		Internet(false);
		try
		{
			// With the network cut, the start shows NoInternetWindow and fetches no time;
			// restoring it and clicking CheckInternet loads the world.
			TestGame.StartFresh();
			GameHost.Run(3);
			Assert.Contains("NoInternetWindow/CheckInternet", GameHost.Screen());
			Assert.False(UnixTime.instance.IsTimeGet);
			Internet(true);
			Assert.True(GameHost.Click("CheckInternet"));
			Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 90), GameHost.Screen());
			TestGame.Restart();
			// Waiting for IsTimeGet after the restart puts the next cut after the time request.
			Assert.True(GameHost.StepUntil(() => UnixTime.instance.IsTimeGet, 10));
			Internet(false); // cut as the bundles download: the download is tried again until the connection is back
			GameHost.Run(3);
			Assert.Equal("PreGameScene", GameHost.Scene);
			Internet(true);
			Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 90), GameHost.Screen());
			Assert.True(AssetBundleLoader.instance.AloneBundles.ContainsKey("en"));
		}
		finally { Internet(true); }
	}

	[Fact]
	public void AnUpdatePlacesItsObjectOnTheIslandAndRemembersIt()
	{
		TestGame.StartInWorld();
		GameHost.Run(1);
		// Two units with sid "306" are expected after one second.
		Assert.Equal(2, GameHost.Units.Count(u => u.sid == "306"));
		GameHost.Quit();
		var user = PrefsManager.GetObj(PrefsTypes.User).ToString();
		// In the saved user, the checkedUpdateList that follows "UpdateUnits" must mark update 1.
		Assert.Contains("\"checkedUpdateList\":{\"1\":\"1\"}", user.Substring(user.IndexOf("UpdateUnits")));
	}

	[Fact]
	public void UpdateNewsShowsTheNewestUpdateOncePerDay()
	{
		TestGame.StartInWorld();
		// Each step calls SettingsTests.CloseWindows with UpdateNewsWindow's type until that
		// window exists. OpenCount 1 and an OnceAtDay time later than now are then expected.
		Assert.True(GameHost.StepUntil(() => { SettingsTests.CloseWindows(typeof(UpdateNewsWindow)); return Object.FindObjectOfType<UpdateNewsWindow>() != null; }, 10), GameHost.Screen());
		Assert.Contains("\"First update\"", GameHost.Screen());
		Assert.Contains(Object.FindObjectsOfType<UpdateWindowItem>(), i => i.sid == 308);
		Assert.Equal(1, (int)PrefsManager.GetObj(PrefsTypes.OpenCount));
		Assert.True((int)PrefsManager.GetObj(PrefsTypes.OnceAtDay) > UnixTime.instance.GetNowTime());
	}

	[Fact]
	public void TappingAnObjectOfANewerVersionSaysItComesWithAnUpdate()
	{
		TestGame.StartInWorld();
		GameHost.Run(5);
		TestGame.CloseWindows();
		// Tapping unit "2760" opens a SimpleWindow titled "Lighthouse" whose message shows the raw
		// key as it stands.
		Assert.True(GameHost.Tap("2760"));
		GameHost.Run(1);
		var screen = GameHost.Screen();
		Assert.Contains("SimpleWindow/titleLabel \"Lighthouse\"", screen);
		Assert.Contains("SimpleWindow/messageLabel \"flash:1476959403791\"", screen);
	}
}
