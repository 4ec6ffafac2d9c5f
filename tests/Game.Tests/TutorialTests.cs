using System.Linq;
using SaveManagerNamespace;
using Xunit;
using Object = UnityEngine.Object;

public class TutorialTests
{
	// Martin's speech bubble on the tutorial's layer.
	static string Dialog() => Object.FindObjectOfType<TutorialWindow>().GetComponentInChildren<UnitTipWindow>().labelText.text.Replace("\n", " ");

	static bool Phase(int phase) => GameHost.StepUntil(() => TutorialController.instance != null && TutorialController.instance.tutoPhase == phase, 3);

	// The tent the player took out of the stock, carried until its place is confirmed.
	static Unit CarriedTent() => GameHost.Units.FirstOrDefault(u => u.sid == "313" && u.replace.fromShop);

	// Job 5: a new player's first start is the tutorial; each phase's quest and Martin's words point at a unit or button, and a
	// click there opens the next. The last quest hands the island over to the main world, and the save keeps it after a restart.
	[Fact]
	public void ANewPlayerGoesThroughTheTutorialIntoTheMainWorld()
	{
		TestGame.StartInWorld(newPlayer: true);
		Assert.True(WorldManager.instance.IsTutorial);
		Assert.Equal("Open the backpack you brought", Dialog());
		Assert.Contains("QuestWindow/questTitle \"The backpack\"", QuestTests.Windows());
		GameHost.Click("QuestWindow/CloseWithSound");
		int coins = Stock.instance.GetMaterialCount(26);
		Assert.True(GameHost.Tap("3700"));
		Assert.True(Phase(2));
		Assert.True(Stock.instance.GetMaterialCount(26) > coins, "the backpack's treasure");
		Assert.Equal("Take the tent out of the stock", Dialog());

		GameHost.Click("openStock");
		GameHost.Run(1);
		var tent = Object.FindObjectsOfType<StockItem>().First(i => i.GetItemSid() == 313);
		Assert.True(GameHost.Click(tent.name + "/PutButton"));
		Assert.True(Phase(3));
		Assert.True(GameHost.StepUntil(() => CarriedTent() != null, 3));
		Assert.Equal("Put the tent up by the bush", Dialog());
		PlacementTests.Drag(CarriedTent(), new UnityEngine.Vector2(15, 14), 0.2f); // by the bush
		GameHost.Hold(ConfirmReplacePanel.Instance.confirm.transform.position, 0.1f); // the panel's button, through the game's raycast
		Assert.True(Phase(4));
		Assert.Null(CarriedTent());
		Assert.Equal("Clear the bush", Dialog());
		TestGame.CloseWindows();

		Assert.True(GameHost.Tap("3701"));
		Assert.True(GameHost.StepUntil(() => WorldManager.instance.IsMainWorld, 3));
		Assert.Null(TutorialController.instance);
		Assert.True(QuestManager.instance.openQuests.ContainsKey("7"));
		var user = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		Assert.Equal("False", user["isTutorial"].ToString());

		TestGame.Restart();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60), GameHost.Screen());
		Assert.True(WorldManager.instance.IsMainWorld);
		Assert.Null(TutorialController.instance);
		Assert.Equal(2, GameHost.Units.Count(u => u.sid == "313"));
		Assert.DoesNotContain(GameHost.Units, u => u.sid == "3700");
		Assert.True(QuestManager.instance.openQuests.ContainsKey("7"));
		Assert.All(new[] { "137", "128", "145", "138" }, q => Assert.True(QuestManager.instance.questDataDictionary[q].finish > 0, q + " done"));

		// The game goes on: quest 7's mission help opens its field's window with the wheat pointed at; wheat planted there
		// completes the quest, and quest 1 opens.
		TestGame.CloseWindows();
		GameHost.Click("questsGrid/200");
		Assert.Empty(TestGame.Logged(() => { GameHost.Click("Help"); GameHost.Run(1); }, UnityEngine.LogType.Exception));
		Assert.True(WindowManager.instance.IsWindowOpen<ProductFieldWindowNew>(), GameHost.Screen());
		Assert.Equal("124", Object.FindObjectsOfType<PlantItemNew>().Single(p => p.IsHighlight).SidOut);
		GameHost.Click("OnBuyClick");
		GameHost.Run(0.3f);
		GameHost.Hold(Hand.instance.transform.position, 0.1f, GameHost.Units.First(u => u.sid == "277").transform.position);
		Assert.True(GameHost.StepUntil(() => QuestManager.instance.openQuests.ContainsKey("1"), 3));
		Assert.False(QuestManager.instance.openQuests.ContainsKey("7"));
	}

	// In the tutorial only the unit the phase points at takes a tap, once; a quit before the end keeps nothing, so the next
	// start is the tutorial from its first phase again.
	[Fact]
	public void OnlyThePhasesUnitTakesATapAndAQuitMidwayStartsOver()
	{
		TestGame.StartInWorld(newPlayer: true);
		GameHost.Click("QuestWindow/CloseWithSound");
		Assert.True(GameHost.Tap("3701"));
		Assert.True(GameHost.Tap("11"));
		Assert.Equal(1, TutorialController.instance.tutoPhase);
		Assert.Equal(1, WorkersController.Instance.mworkers.getFreeSlavesCount(WorkersModel.Worker)); // no worker went to either

		Assert.True(GameHost.Tap("3700"));
		Assert.True(Phase(2));
		GameHost.Tap("3700", 2);
		GameHost.Run(1);
		Assert.Equal(2, TutorialController.instance.tutoPhase);

		TestGame.Restart();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60));
		Assert.True(WorldManager.instance.IsTutorial);
		Assert.True(Phase(1));
		Assert.Contains(GameHost.Units, u => u.sid == "3700");
	}
}
