// The start: the game on the host's scenes, its screen printed and typed commands read as the finger.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// Reads console lines on a background thread into a blocking queue while the main thread advances
/// game frames whenever no command is waiting. Each line is split into a command word and its
/// argument, then dispatched to GameHost, and a failed action prints a message. The loop ends on
/// quit, on an application quit request, or once input has ended and the queue is drained;
/// GameHost.Quit then runs.
/// </summary>
public static class Program
{
	const string Help = "commands: screen | click <object path, path#n or name> | doubleclick <object> | drag <UI item> <UI target> or <world button, unit or x,y> <to> ... | type <input field> <text>"
		+ " | tap <unit sid, #id or type, world button or x,y> [times] | hold <unit, world button, UI part or x,y> <seconds> [<slid to> ...] | wait <seconds> | pause | resume | quit";

	public static int Main(string[] args)
	{
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			// ReadLine returns null at end of input, and CompleteAdding then lets the main loop
			// see IsCompleted once the queue is empty.
			for (string l; (l = Console.ReadLine()) != null;) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		GameHost.Start();
		Console.WriteLine(Help);
		for (bool quit = false; !quit && !Application.quitRequested && !lines.IsCompleted;)
		{
			// TryTake without a timeout returns at once, so the game advances one frame per loop
			// turn while no line waits.
			if (!lines.TryTake(out var line)) { GameHost.Frame(); continue; }
			// A split count of 2 keeps the argument whole: "type name hello world" gives the
			// argument "name hello world".
			var parts = line.Trim().Split(' ', 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			var words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var first = words.FirstOrDefault() ?? "";
			switch (parts[0])
			{
				case "": break;
				case "screen": Console.WriteLine(GameHost.Screen()); break;
				case "click": if (!GameHost.Click(arg)) Console.WriteLine("no object " + arg); break;
				case "doubleclick": if (!GameHost.Click(arg, 2)) Console.WriteLine("no object " + arg); break;
				case "drag" when words.Length > 1: if (!GameHost.Drag(first, words.Skip(1).ToArray())) Console.WriteLine("no object " + arg); break;
				// The text is the argument minus its first word, so "hello world" in that example
				// keeps its inner space.
				case "type": if (!GameHost.TypeText(first, arg.Substring(first.Length).Trim())) Console.WriteLine("no input " + first); break;
				case "tap": if (!GameHost.Tap(first, words.Length > 1 && int.TryParse(words[1], out var times) ? times : 1)) Console.WriteLine("no unit or world button " + first); break;
				// The invariant culture makes "0.5" parse under any locale; a failed parse falls
				// to default and prints the help.
				case "hold" when words.Length > 1 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var held):
					if (!GameHost.Hold(first, held, words.Skip(2).ToArray())) Console.WriteLine("no unit, world button or point in " + arg); break;
				case "wait" when float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s): GameHost.Run(s); break;
				case "pause": PlayerLoop.Pause(true); break; // the phone's home button
				case "resume": PlayerLoop.Pause(false); break;
				case "quit": PlayerLoop.Pause(true); quit = true; break; // Android: the app paused, then closed
				default: Console.WriteLine(Help); break;
			}
		}
		GameHost.Quit();
		return 0;
	}
}
