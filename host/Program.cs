using System;

// The start: plays the Unity player's part for the game (scenes as code, the player loop, the screen).
public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("host: the game's scenes are not in the build yet");
		return 0;
	}
}
