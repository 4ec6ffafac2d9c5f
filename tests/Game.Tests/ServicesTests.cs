/*
 * Tests check the game's background services against the test server: the server clock,
 * time-travel detection, statistics upload, bundle loading, touch panning, ambience and push data.
 * Server() fetches the server's control document, where the requests it recorded are looked up.
 * Now is the host's UTC clock, which the game's clock is measured against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	/// <summary>
	/// These flags reach the private instance fields that the tests read or set by reflection.
	/// </summary>
	const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

	/// <summary>
	/// Blocks on the request and parses the reply as a JSON object.
	/// </summary>
	static JsonObject Server() => JsonNode.Parse(new HttpClient().GetStringAsync("http://t-mob1.game.example/_control").Result).AsObject();

	static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	[Fact]
	public void ServerClockTicksEverySecondAndResyncsOnResume()
	{
		TestGame.StartInWorld();
		var clock = UnixTime.instance;
		Assert.InRange(clock.GetNowTime() - Now, -2, 2);
		// Moves the private server time 500 s behind. This shows that the clock keeps ticking from
		// there and then resyncs after a resume.
		typeof(UnixTime).GetField("serverTime", Private).SetValue(clock, clock.GetNowTime() - 500);
		int before = clock.GetNowTime();
		GameHost.Run(3);
		// Over 3 s of game time the clock should advance by 2 to 4 s, allowing for frame edges.
		Assert.InRange(clock.GetNowTime() - before, 2, 4);
		// Unpausing the player loop triggers the resume check, which must bring the clock back
		// within 2 s of the host.
		PlayerLoop.Pause(false);
		Assert.True(GameHost.StepUntil(() => clock.IsTimeGet && Math.Abs(clock.GetNowTime() - Now) <= 2, 5));
	}

	[Fact]
	public void ResumeWithTheServerClockMovedAddsATimeTravelPenaltyPointAndBacksUpTheSave()
	{
		TestGame.StartInWorld();
		var traveler = TimeTraveler.instance;
		TestGame.Server("{\"timeShift\":3600}"); // the first check takes the server's clock as it is
		try
		{
			PlayerLoop.Pause(false);
			GameHost.Run(2);
		}
		finally { TestGame.Server("{\"timeShift\":null}"); }
		// The first resume only takes the shifted clock as its base, so no penalty point is given
		// yet.
		Assert.Equal(0, traveler.PPoints);
		PlayerLoop.Pause(false);
		GameHost.Run(2);
		// The second resume sees the clock move against that base, giving one point. The point is
		// saved in the pref's leading field and a backup of the save reaches the server.
		Assert.Equal(1, traveler.PPoints);
		Assert.StartsWith("1,", PrefsManager.GetObj(PrefsTypes.TimeTraveler).ToString());
		Assert.True(GameHost.StepUntil(() => TestGame.Server()["saves"]?[User.instance.userID + "backup"]?["user"] != null, 5));
	}

	[Fact]
	public void StatisticsBatchReachesTheServerGzippedAndDecodable()
	{
		TestGame.StartInWorld();
		StatisticsCollector.instance.AddToStat(StatisticType.session, 4321, new List<string> { "length", "s1" });
		// Forces the batch out rather than waiting for the collector's own send.
		StatisticsCollector.instance.TrySentDataWebRequest();
		GameHost.Run(2);
		// The null-conditional lets a missing statistics node become an empty list, so Contains
		// fails with a clear message.
		var sessions = Server()["statistics"]?.AsObject().Where(p => p.Key.StartsWith("sessions")).Select(p => p.Value.ToJsonString());
		Assert.Contains(sessions ?? new string[0], s => s.Contains("\"s1\":4321"));
	}

	[Fact]
	public void BundlesComeFromTheAssetHostAndAFailedOneIsReportedToTheServer()
	{
		TestGame.StartInWorld();
		var loader = AssetBundleLoader.instance;
		Assert.Contains("actions_json", loader.AloneBundles.Keys);
		Assert.Contains("\"units\"", PrefsManager.GetObj(PrefsTypes.BundleVersionData).ToString());

		var known = (Dictionary<string, object>)typeof(AssetBundleLoader).GetField("bundleNamesAndVersion", Private).GetValue(loader);
		// Registers an unknown bundle in the loader's private version table, so loading it makes a
		// request the asset host answers with 404.
		known["gone_bundle"] = new Dictionary<string, object> { { "version", 1 } };
		loader.StartCoroutine(loader.LoadAloneBundle("gone_bundle"));
		GameHost.Run(2);
		Assert.Contains(Server()["log"].AsObject(), p => p.Value["ctr"]?.ToString() == "errorlog" && p.Value["message"].ToString().Contains("404"));
	}

	[Fact]
	public void DraggingAFingerPansTheCameraTheOtherWay()
	{
		TestGame.StartInWorld();
		// Clearing the window queue keeps any window from taking the touches.
		WindowManager.instance.ClearQueue();
		GameHost.Run(1);
		var start = Camera.main.transform.position;
		var finger = new Vector3(300, 300, 0);
		// Twenty frames move the finger 10 right and 5 up each. The camera must end up moved left
		// and down.
		for (int i = 0; i < 20; i++, finger += new Vector3(10, 5, 0))
		{
			Input.mousePosition = finger;
			Input.touches = new[] { new Touch { fingerId = 0, position = finger } };
			GameHost.Frame();
		}
		Input.touches = new Touch[0];
		GameHost.Run(1);
		var moved = Camera.main.transform.position - start;
		Assert.True(moved.x < 0 && moved.y < 0, moved.ToString());
	}

	[Fact]
	public void AmbienceSpawnsTheLanternsAndMoorsTheTradeBoat()
	{
		TestGame.StartInWorld();
		GameHost.Run(2);
		var lantern = UnityEngine.Object.FindObjectOfType<Lantern>().transform;
		var at = lantern.position;
		GameHost.Run(1);
		Assert.NotEqual(at, lantern.position); // it drifts
		Assert.True(UnityEngine.Object.FindObjectOfType<BoatSpawner>().transform.childCount > 0);
	}

	[Fact]
	public void CollectingAGoldenDecorRecordsItsNextFinishForThePushNotice()
	{
		TestGame.StartInWorld();
		GameHost.Run(3);
		// Drains up to nine queued windows so the tap reaches the decor.
		for (int i = 0; i < 9 && !WindowManager.instance.IsQueueEmpty(); i++) WindowManager.instance.WindowsQueue[0].Window.CloseWindow();
		var golden = UnityEngine.Object.FindObjectsOfType<Golden>().First(g => g.sid == "308");
		Assert.True(GameHost.Tap("308"));
		var pushes = LitJson.JsonMapper.ToJson(PushNotifications.ScenesData.PushesScenesData.GetInstance());
		// After collecting, the push data must record world "1" with the decor's next finish time.
		Assert.Contains("{\"WorldName\":\"1\",\"BestTime\":" + golden.crafted + "}", pushes);
	}
}
