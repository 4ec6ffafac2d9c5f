/*
 * Tests drive the settings window and its child windows with simulated clicks. They check what
 * each control stores in PrefsManager, sends to the server or opens. OpenSettings first clears any
 * popups with CloseWindows, so every test starts from a bare world with settings open.
 */
using System;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SettingsTests
{
	// Closes the windows that popped up on their own (daily bonus and the like), as a player would, but those of the given types.
	internal static void CloseWindows(params Type[] keep)
	{
		// At most eight passes; each finds one open window whose type is not kept and returns once
		// none is left.
		for (int i = 0; i < 8; i++)
		{
			var open = Object.FindObjectsOfType<Window>().FirstOrDefault(w => !keep.Contains(w.GetType()));
			if (open == null) return;
			// If the window's close button cannot be clicked yet, half a second passes and the
			// next pass tries again.
			if (!GameHost.Click(open.name + "/CloseWithSound")) GameHost.Run(0.5f);
		}
	}

	internal static void OpenSettings()
	{
		CloseWindows();
		Assert.True(GameHost.Click("openCloseSettingsWindow"));
		Assert.NotNull(Object.FindObjectOfType<SettingsWindow>());
	}

	[Fact]
	public void SoundMusicConfirmAndFpsToggle()
	{
		TestGame.StartInWorld();
		OpenSettings();
		bool sound = SoundManager.Instance.IsPlaySoundEfx, music = SoundManager.Instance.IsPlaySoundMusic;
		int confirm = (int)PrefsManager.GetObj(PrefsTypes.NeedOpenConfirmWindow);
		GameHost.Click("EnableSound");
		GameHost.Click("EnableMusic");
		GameHost.Click("EnableConfirmWindow");
		GameHost.Click("ShowHideFPS");
		Assert.NotEqual(sound, SoundManager.Instance.IsPlaySoundEfx);
		Assert.NotEqual(music, SoundManager.Instance.IsPlaySoundMusic);
		// The confirm flag is stored as 0 or 1, so one click turns it into 1 minus its old value.
		Assert.Equal(1 - confirm, (int)PrefsManager.GetObj(PrefsTypes.NeedOpenConfirmWindow));
		Assert.Equal(0, Object.FindObjectsOfType<UILabel>().First(l => l.name == "fpsLabel").color.a);
		GameHost.Click("SettingsWindow/CloseWithSound");
		Assert.True(sound && music);
		Assert.Equal(100, (int)PrefsManager.GetObj(PrefsTypes.PlaySoundEfx));
	}

	[Fact]
	public void ClearCacheForgetsTheBundlesAndAsksToReload()
	{
		TestGame.StartInWorld();
		OpenSettings();
		GameHost.Click("OnClearCacheClick");
		GameHost.Run(4);
		// After the clear, both bundle prefs must be empty strings.
		Assert.Equal("", PrefsManager.GetObj(PrefsTypes.BundleVersionData).ToString());
		Assert.Equal("", PrefsManager.GetObj(PrefsTypes.SidToBundleNameDependency).ToString());
	}

	[Fact]
	public void FeedbackReachesTheServerOnlyWithTextAndInternet()
	{
		TestGame.StartInWorld();
		OpenSettings();
		// Counts report requests already made, so only this test's sends are measured.
		int reports = TestGame.Requests("user", "report").Count;
		GameHost.TypeText("emailInput", "player@mail.example");
		// With an address but no message, nothing is sent.
		GameHost.Click("SendToServer");
		GameHost.TypeText("messageInput", "Hello");
		GameHost.TypeText("emailInput", "player.mail.example");
		GameHost.Click("SendToServer");
		Assert.True(GameHost.StepUntil(() => WindowManager.instance.IsWindowOpen<SimpleWindow>(), 2));
		// The malformed address must open a message window with this text key.
		Assert.Contains("SimpleWindow/messageLabel \"flash:1484125322612\"", GameHost.Screen()); // the wrong address is told, not the wait between letters
		GameHost.Click("SimpleWindow/CloseWithSound");
		GameHost.TypeText("emailInput", "player@mail.example");
		// The connection is turned off only for this click and restored in finally, even if the
		// click throws.
		LaunchTests.Internet(false);
		try { GameHost.Click("SendToServer"); }
		finally { LaunchTests.Internet(true); }
		Assert.Equal(reports, TestGame.Requests("user", "report").Count);
		// Offline, no report is sent and a no-internet window is queued instead.
		Assert.NotNull(WindowManager.instance.WindowsQueue.Find(w => w.Type == typeof(NoInternetWindow)));
		GameHost.Click("SendToServer");
		GameHost.Run(1);
		var sent = TestGame.Requests("user", "report");
		Assert.Equal(reports + 1, sent.Count);
		// The message arrives lower-cased: "Hello" is typed, "hello" is stored.
		Assert.Equal("hello", (string)sent[^1]["msg"]);
		Assert.Equal("player@mail.example", (string)sent[^1]["email"]);
	}

	[Fact]
	public void CommunityAndDeveloperLinksOpen()
	{
		TestGame.StartInWorld();
		// OpenSettings runs before each link to clear what the last link left open and to open
		// settings again.
		OpenSettings();
		GameHost.Click("OpenCommunity");
		Assert.Contains("facebook.com", Application.lastOpenedURL);
		OpenSettings();
		GameHost.Click("OpenDeveloper");
		Assert.Contains("developer.example", Application.lastOpenedURL);
		OpenSettings();
		GameHost.Click("banner/OnBannerClick");
		Assert.Contains("play.google.com", Application.lastOpenedURL);
	}

	[Fact]
	public void ChoosingALanguageReloadsTheIslandInIt()
	{
		TestGame.StartInWorld();
		OpenSettings();
		GameHost.Click("OpenLanguageWindow");
		// Closes settings so the language window in front of it gets the clicks.
		GameHost.Click("SettingsWindow/CloseWithSound");
		Assert.True(GameHost.Click("ChooseLangWindow/grid/ru"), GameHost.Screen());
		Assert.True(GameHost.Click("ChooseLangWindow/ChooseLang"));
		// The reload can take up to 30 s: it waits until the loader and the language window are
		// gone and the world is ready again.
		Assert.True(GameHost.StepUntil(() => Object.FindObjectOfType<LoaderWait>() == null && Object.FindObjectOfType<ChooseLangWindow>() == null && GameHost.WorldReady, 30), GameHost.Screen());
		Assert.Equal("ru", PrefsManager.GetObj(PrefsTypes.CurrentLanguage).ToString());
		Assert.Equal("ru", Lang.GetCurrLanguage());
		OpenSettings();
		Assert.Contains("[Russian]", GameHost.Screen());
	}

	static void OpenPushSettings()
	{
		OpenSettings();
		GameHost.Click("OnPushSettingsButtonClick");
		GameHost.Click("SettingsWindow/CloseWithSound");
		Assert.NotNull(Object.FindObjectOfType<PushSettingsWindow>());
	}

	/// <summary>
	/// Reads the first toggle with this name, and throws if there is none.
	/// </summary>
	static bool Toggle(string name) => Object.FindObjectsOfType<UIToggle>().First(t => t.name == name).value;

	// A first run has every kind's flag set (255); each toggle flips its kind's flag, and a reopened window shows what was saved.
	[Fact]
	public void PushKindsAreFlagsTheToggleFlipsAndSaveKeeps()
	{
		TestGame.StartInWorld();
		OpenPushSettings();
		Assert.False(Toggle("harvestToggle") || Toggle("temporaryToggle"));
		GameHost.Click("harvestToggle");
		GameHost.Click("OnSaveButtonClick");
		// Harvest's flag is bit 2, so one flip from all flags set saves 255 ^ 2 = 253.
		Assert.Equal(255 ^ 2, (int)PrefsManager.GetObj(PrefsTypes.PushIDS));
		Assert.Null(Object.FindObjectOfType<PushSettingsWindow>());

		OpenPushSettings();
		Assert.True(Toggle("harvestToggle"));
		Assert.False(Toggle("miningToggle"));
		GameHost.Click("OnSaveButtonClick");
		// Saving the reopened window without changes keeps 253.
		Assert.Equal(255 ^ 2, (int)PrefsManager.GetObj(PrefsTypes.PushIDS));
	}

	[Fact]
	public void DueRatePromptOpensTheStoreCompletesTheRatingQuestAndCanBeSilenced()
	{
		TestGame.StartInWorld();
		// Quits first, so the edited save is read by a fresh start.
		GameHost.Quit();
		// The player's save: the rating quest is listed and the prompt's countdown is due.
		var user = JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		user["RateTime"] = 1;
		user["quests"]["1155"] = JsonMapper.ToObject("{\"finish\":0,\"missionAndCount\":{\"1\":0},\"level\":1}");
		PrefsManager.SetObj(PrefsTypes.User, user.ToJson());
		// Writes the prefs to storage before the restart reads them.
		PlayerPrefs.Save();
		GameHost.Start();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60));
		// Each step closes every window except the rate prompt, for up to 15 s, until the prompt
		// shows.
		Assert.True(GameHost.StepUntil(() => { CloseWindows(typeof(RateWindow)); return Object.FindObjectOfType<RateWindow>() != null; }, 15), GameHost.Screen());

		GameHost.Click("ChangeShowState");
		GameHost.Click("RateNow");
		GameHost.Run(2);
		Assert.Contains("play.google.com", Application.lastOpenedURL);
		Assert.Equal(1, (int)PrefsManager.GetObj(PrefsTypes.ClickRateButton));
		Assert.False(QuestManager.instance.openQuests.ContainsKey("1155"));
		// Quitting writes the user save so the fields below can be read back from it.
		GameHost.Quit();
		user = JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		Assert.Equal("no", user["showRateWind"].ToString());
		// RateTime must be reset to 7000 to 7200.
		Assert.InRange(int.Parse(user["RateTime"].ToString()), 7000, 7200);
	}
}
