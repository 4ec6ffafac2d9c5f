using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host's scenes on a fresh save folder and steps it.
public static class TestGame
{
	public static string DataPath { get; private set; }

	// The messages the game logs while run runs, of the given types (all when none is given).
	public static System.Collections.Generic.List<string> Logged(Action run, params UnityEngine.LogType[] types)
	{
		var logged = new System.Collections.Generic.List<string>();
		UnityEngine.Application.LogCallback log = (message, stack, type) => { if (types.Length == 0 || types.Contains(type)) logged.Add(message); };
		UnityEngine.Application.logMessageReceived += log;
		try { run(); }
		finally { UnityEngine.Application.logMessageReceived -= log; }
		return logged;
	}

	// The Facebook accounts that logged in during this run of the tests (the stand-in's file), apart from those of other runs.
	static readonly string FacebookAccounts = Path.Combine(Path.GetTempPath(), "game-test-facebook-" + Guid.NewGuid().ToString("N") + ".json");

	public static void StartFresh(bool sameDevice = false, bool newPlayer = false)
	{
		Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNTS", FacebookAccounts);
		Facebook.Unity.FB.LogOut(); // as a new process: nobody logged in or signed in until the game does it
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		if (!newPlayer) PastTheTutorial();
		if (!sameDevice) UnityEngine.SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString("N"); // a new device: no earlier test's save on the server
		GameHost.Start();
		DropStaleHandlers();
		if (!UnityEngine.Object.FindObjectOfType<MainThread>()) new UnityEngine.GameObject("MainThread").AddComponent<MainThread>().Init(); // WebRequestPost's static constructor made it once per process
	}

	// The game started again on the same device and save, as in a new process.
	public static void Restart()
	{
		GameHost.Quit();
		GameHost.Start();
		DropStaleHandlers();
	}

	// As in a new process: the carrying state is back at its start, handlers that objects of an earlier run left on the game's static events are dropped,
	// and the update objects already placed are forgotten (the save says which were).
	static void DropStaleHandlers()
	{
		StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.Default); // no unit carried: a unit an earlier game left carried (the pet) is gone
		typeof(UpdateUnitsSpawner).GetProperty("UpdateUnitsData").SetValue(null, default(UpdateUnitsSaveData));
		LoadManager.LoadCompletedWithoutErrors = true; // an earlier game's failed load stopped that game's saves only
		typeof(Stock).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null); // the stock starts empty: loading a save sets only the counts it names
		foreach (var t in typeof(Window).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsLiteral && f.GetValue(null) is Delegate d)
					f.SetValue(null, d.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object o && !o) && !(h.Target is RotateUnit)).Aggregate((Delegate)null, Delegate.Combine)); // a rotate handler is a carried unit's: none at a start
	}

	// Tests not about the tutorial start past it: a new player's save without the tutorial's flag, tent and quests, quest 1 open.
	static void PastTheTutorial()
	{
		var save = System.Text.Json.Nodes.JsonNode.Parse(UnityEngine.Resources.Load<UnityEngine.TextAsset>("DefaultSaveData/Save").text);
		save["isTutorial"] = false;
		save["stock"].AsObject().Remove("313");
		save["quests"] = System.Text.Json.Nodes.JsonNode.Parse("{\"1\":{\"finish\":0,\"missionAndCount\":{\"1\":0},\"level\":1}}");
		SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.User, save.ToJsonString());
	}

	public static void StartInWorld(float seconds = 90, bool sameDevice = false, bool newPlayer = false)
	{
		StartFresh(sameDevice, newPlayer);
		if (!GameHost.StepUntil(() => GameHost.WorldReady, seconds / 2)) StartFresh(true, newPlayer); // one more start where an earlier game of this process left the loader stuck
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, seconds / 2), "world not ready; " + GameHost.Screen());
	}

	// The GameServer stand-in's whole state (saves, log, …); a JSON body first sets its control values (null clears one).
	public static System.Text.Json.Nodes.JsonNode Server(string control = null)
	{
		using var http = new System.Net.Http.HttpClient();
		var url = "http://t-mob1.game.example/_control";
		var reply = control == null ? http.GetStringAsync(url).Result
			: http.PostAsync(url, new System.Net.Http.StringContent(control)).Result.Content.ReadAsStringAsync().Result;
		return System.Text.Json.Nodes.JsonNode.Parse(reply);
	}

	// The requests the server received with this ctr/act, oldest first.
	public static System.Collections.Generic.List<System.Text.Json.Nodes.JsonNode> Requests(string ctr, string act)
	{
		var found = new System.Collections.Generic.List<System.Text.Json.Nodes.JsonNode>();
		if (Server()["log"] is System.Text.Json.Nodes.JsonObject log)
			foreach (var p in log)
				if ((string)p.Value["ctr"] == ctr && (string)p.Value["act"] == act) found.Add(p.Value);
		return found;
	}

	// Closes the windows the start queued (daily bonus, news…) the way a player does.
	public static void CloseWindows()
	{
		for (int i = 0; i < 10 && WindowManager.instance.WindowsQueue.Count > 0; i++) { GameHost.Click("CloseWithSound"); GameHost.Run(1); }
	}

	public static string Label(string name) => UnityEngine.Object.FindObjectsOfType<UILabel>().First(l => l.name == name).text;

	// A top-panel counter as the panel's own field holds it.
	public static string Hud(string field) => ((UILabel)typeof(TopPanel).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
		.GetValue(UnityEngine.Object.FindObjectOfType<TopPanel>())).text;
}
