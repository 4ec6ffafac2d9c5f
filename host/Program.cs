// The start: the game on the host's scenes, its screen printed and typed commands read as the finger.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	const string Help = "commands: screen | click <object path or name> | tap <unit sid, #id or type> | wait <seconds> | quit";

	public static int Main(string[] args)
	{
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			for (string l; (l = Console.ReadLine()) != null;) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		GameHost.Start();
		Console.WriteLine(Help);
		for (bool quit = false; !quit && !Application.quitRequested && !lines.IsCompleted;)
		{
			if (!lines.TryTake(out var line)) { GameHost.Frame(); continue; }
			var parts = line.Trim().Split(' ', 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "": break;
				case "screen": Console.WriteLine(GameHost.Screen()); break;
				case "click": if (!GameHost.Click(arg)) Console.WriteLine("no object " + arg); break;
				case "tap": if (!GameHost.Tap(arg)) Console.WriteLine("no unit " + arg); break;
				case "wait" when float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s): GameHost.Run(s); break;
				case "quit": quit = true; break;
				default: Console.WriteLine(Help); break;
			}
		}
		GameHost.Quit();
		return 0;
	}
}
