/*
 * Drives the whole game through TestGame and GameHost against the test server to check account
 * features: the cloud backup and admin gifts, the ban notices shown by CheaterWindow, linking and
 * unlinking a Facebook account, choosing another device's save, and the Google Play sign-in.
 * TestGame.Server(json) changes the server's control settings and TestGame.Server() reads back its
 * state, including the saves kept per user ID, while TestGame.Requests(ctr, act) lists the
 * requests the game sent. Each test that changes a control value clears it again in finally, so a
 * later test does not start with a gift or a ban.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AccountTests
{
	[Fact]
	public void CloudBackupPushesTheSaveAndBringsAdminGifts()
	{
		// The gift adds 5 of sid 27 on a sync; waiting for 15 means the fresh save is expected to
		// hold 10 before it.
		TestGame.Server("{\"adminGift\":[{\"27\":5}]}");
		try
		{
			TestGame.StartInWorld();
			Assert.True(GameHost.StepUntil(() => Stock.instance.GetMaterialCount(27) == 15, 20));
			SocialNetworking.instance.SyncUserData(); // the next sync brings no gift again
			GameHost.Run(3);
			Assert.Equal(15, Stock.instance.GetMaterialCount(27));
			// The new count must also reach the user prefs the game saves, not only Stock.
			Assert.Contains("\"27\":15", PrefsManager.GetObj(PrefsTypes.User).ToString());
			// The server keeps each pushed save under the user's ID; it must hold the user block
			// and the units of world 1.
			var save = TestGame.Server()["saves"][User.instance.userID];
			Assert.Equal(User.instance.userID, (string)save["user"]["uID"]);
			Assert.NotNull(save["worlds"]["1"]["units"]);
		}
		finally { TestGame.Server("{\"adminGift\":null}"); }
	}

	// The ban notice's buttons as the screen lists them.
	static string[] CheaterButtons() => GameHost.Screen().Split('\n').Where(l => l.Contains("CheaterWindow/") && l.EndsWith("(button)"))
		.Select(l => l.Substring(l.IndexOf("CheaterWindow/") + 14).Replace(" (button)", "")).ToArray();

	[Fact]
	public void TimeRewindBanBlocksPushesAndRestoresTheBackup()
	{
		TestGame.StartInWorld();
		// Waits for the game's first push, so the server holds a save to copy.
		Assert.True(GameHost.StepUntil(() => TestGame.Server()["saves"]?[User.instance.userID] != null, 20));
		var backup = TestGame.Server()["saves"][User.instance.userID].AsObject();
		// The copy is changed to 77 of sid 27, so that seeing 77 in the stock later proves this
		// copy was restored and not the regular save.
		backup["stock"]["27"] = 77;
		// Posts the copy as the same form-encoded sync push the game sends, but under the user ID
		// with "backup" appended.
		using (var http = new HttpClient())
			http.PostAsync("http://t-mob1.game.example/", new StringContent("data=" + new JsonObject
				{ ["ctr"] = "sync", ["act"] = "push", ["uID"] = User.instance.userID + "backup", ["data"] = backup.ToJsonString() }.ToJsonString())).Wait();
		TestGame.Server("{\"ban\":\"1\"}");
		try
		{
			// Pushes are counted before the restart, so the equality below shows the banned start
			// sent none.
			int pushes = TestGame.Requests("sync", "push").Count;
			// Restarts with sameDevice set, as the backup above was posted for this user's ID.
			TestGame.StartInWorld(sameDevice: true);
			Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<CheaterWindow>() != null, 20), GameHost.Screen());
			Assert.Equal(pushes, TestGame.Requests("sync", "push").Count);
			Assert.Equal(new[] { "ButtonClick" }, CheaterButtons());
			Assert.True(GameHost.Click("ButtonClick"));
			// Clicking the notice's one button reloads the world; the wait ends only when the
			// stock shows the backup's 77.
			Assert.True(GameHost.StepUntil(() => GameHost.WorldReady && Stock.instance != null && Stock.instance.GetMaterialCount(27) == 77, 30), GameHost.Screen());
		}
		finally { TestGame.Server("{\"ban\":null}"); }
	}

	[Fact]
	public void SaveRepairBanAsksTheServerToUnban()
	{
		TestGame.Server("{\"ban\":\"4\"}");
		try
		{
			TestGame.StartInWorld();
			Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<CheaterWindow>() != null, 20), GameHost.Screen());
			Assert.Equal(new[] { "ButtonClick" }, CheaterButtons());
			Assert.True(GameHost.Click("ButtonClick"));
			// The click must send a user/unban request and bring the local ban type back to
			// NO_BAN; the server's own ban control must then be cleared too.
			Assert.True(GameHost.StepUntil(() => TestGame.Requests("user", "unban").Count > 0 && UnixTime.instance.GetBanType() == BanType.NO_BAN, 10));
			Assert.Null(TestGame.Server()["control"]["ban"]);
		}
		finally { TestGame.Server("{\"ban\":null}"); }
	}

	[Fact]
	public void PaymentsCrackBanHasNoWayOut()
	{
		TestGame.Server("{\"ban\":\"2\"}");
		try
		{
			int pushes = TestGame.Requests("sync", "push").Count;
			TestGame.StartInWorld();
			Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<CheaterWindow>() != null, 20), GameHost.Screen());
			Assert.Empty(CheaterButtons()); // no way out: neither its button nor a close button
			// One more unit of game time lets a late label appear before the check below.
			GameHost.Run(1);
			Assert.DoesNotContain(GameHost.Screen().Split('\n'), l => l.Contains("CheaterWindow/") && l.Contains("buttonLabel")); // nor its button's label
			Assert.Equal(BanType.PAYMENTS_CRACK_BAN, UnixTime.instance.GetBanType());
			Assert.Equal(pushes, TestGame.Requests("sync", "push").Count);
		}
		finally { TestGame.Server("{\"ban\":null}"); }
	}

	// Settings' Facebook button: logged in once the server holds this device's save under the account.
	internal static string LogInToFacebook()
	{
		SettingsTests.OpenSettings();
		Assert.True(GameHost.Click("LoginFB"));
		// Both conditions are needed: a platform id only shows the login finished, while the fk in
		// the server's save shows the link reached the server; the null-conditionals keep the wait
		// going while no save exists yet.
		Assert.True(GameHost.StepUntil(() => !string.IsNullOrEmpty(SocialNetworking.instance.platformId)
			&& (string)TestGame.Server()["saves"]?[User.instance.userID]?["user"]?["fk"] == SocialNetworking.instance.platformId, 20), GameHost.Screen());
		return SocialNetworking.instance.platformId;
	}

	[Fact]
	public void FacebookLoginInSettingsLinksTheSaveToTheAccountAndLogoutUnlinksIt()
	{
		TestGame.StartInWorld();
		var account = LogInToFacebook();
		Assert.Equal(1, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb));
		// Exactly one link request, carrying the account's id as fk, must follow the login.
		Assert.Single(TestGame.Requests("user", "link"), r => (string)r["fk"] == account);
		SettingsTests.OpenSettings();
		Assert.Contains("[FbIcoGreen]", GameHost.Screen());
		// With the account linked the same button logs out, and at once: the next lines check
		// without stepping the game.
		Assert.True(GameHost.Click("LoginFB"));
		Assert.False(SocialNetworking.instance.IsFBLogged);
		Assert.Equal(0, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb));
		SettingsTests.OpenSettings();
		Assert.Contains("[FbIcoRed]", GameHost.Screen());
	}

	[Fact]
	public void AnotherDevicesSaveOfTheSameFacebookAccountIsChosenInTheSyncWindow()
	{
		// A unique account name per run keeps saves that other runs made under the account out of
		// the sync window.
		Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", "Sync " + Guid.NewGuid().ToString("N"));
		try
		{
			TestGame.StartInWorld();
			// Adds the difference so coins end at exactly 1234, e.g. 200 held plus 1034 added;
			// that count identifies this save in the sync window.
			Stock.instance.Add(26, 1234 - Stock.instance.GetMaterialCount(26));
			LogInToFacebook();
			// A second start, without sameDevice, plays the other device logging into the same
			// account.
			TestGame.StartInWorld();
			SettingsTests.OpenSettings();
			Assert.True(GameHost.Click("LoginFB"));
			Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<GameSyncWindow>(), 10), GameHost.Screen());
			// Entry 2 of the window's grid must be the first device's save, known by its 1234
			// coins.
			Assert.Contains("GameSyncWindow/grid/2/coinsCount \"1234\"", GameHost.Screen());
			Assert.True(GameHost.Click("2/Choose"));
			Assert.True(GameHost.Click("GameSyncWindow/Sync"));
			Assert.True(GameHost.StepUntil(() => GameHost.WorldReady && Stock.instance.GetMaterialCount(26) == 1234, 30), GameHost.Screen());
			Assert.NotEmpty(QuestManager.instance.questDataDictionary); // the chosen save's quests came with it
		}
		finally { Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", null); }
	}

	[Fact]
	public void GooglePlaySignsInAtTheStartAndItsGreenButtonShowsTheLeaderboards()
	{
		TestGame.StartInWorld();
		Assert.Equal(1, (int)PrefsManager.GetObj(PrefsTypes.NeedConnectGameServices));
		SettingsTests.OpenSettings();
		Assert.Contains("[GPIcoGreen]", GameHost.Screen());
		// TestGame.Logged returns the messages logged during the click, where the leaderboards UI
		// must be announced while the settings window stays open.
		var logged = TestGame.Logged(() => Assert.True(GameHost.Click("LoginGameService")));
		Assert.Contains(logged, m => m.StartsWith("Google Play Games: leaderboards UI"));
		Assert.True(WindowManager.instance.IsWindowOpen<SettingsWindow>());
	}
}
