/*
 * Starts the game in its home world, checks the scene, units and island it loads, then quits and
 * checks that the quit's save reached both the stored user record and the prefs file on disk.
 */
using System.IO;
using SaveManagerNamespace;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartsIntoHomeWorldWithItsUnitsAndSavesOnQuit()
	{
		TestGame.StartInWorld();
		Assert.Equal("1", GameHost.Scene);
		Assert.NotEmpty(GameHost.Units);
		Assert.Equal("1", Island.GetIsland().islandName);

		GameHost.Quit();
		var user = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		Assert.True(user.Keys.Contains("mBox"), "the quit save writes the whole user record");
		var file = File.ReadAllText(Path.Combine(TestGame.DataPath, "PlayerPrefs.json"));
		Assert.Contains("\"SceneName1\"", file);
		Assert.Contains("mBox", file);
	}
}
