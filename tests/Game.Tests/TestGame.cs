using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host's scenes on a fresh save folder and steps it.
public static class TestGame
{
	public static string DataPath { get; private set; }

	public static void StartFresh()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		GameHost.Start();
	}

	public static void StartInWorld(float seconds = 90)
	{
		StartFresh();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, seconds), "world not ready; " + GameHost.Screen());
	}
}
