// Stands in for the Unity player: the program's start. Starts the game (Game.Start), runs frames at
// 30 a second, prints what the screen shows, and reads typed commands that stand in for touch:
//   click <object path> | type <object path> <text> | show | wait <seconds> | quit
// The engine's log (Debug.Log) goes to Player.log in the device folder, as a player's log does;
// warnings and errors stay on the console. Argument: the device folder (default: GAME_DEVICE_DIR or ./device).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		const double SecondsAfterInputEnds = 30;

		public static int Main(string[] args)
		{
			Game.Start(args.Length > 0 ? Path.GetFullPath(args[0]) : null);
			string log = Path.Combine(Application.persistentDataPath, "Player.log");
			Console.SetOut(new StreamWriter(log, false) { AutoFlush = true });
			Game.Out.WriteLine("Player: device folder " + Application.persistentDataPath + ", log " + log);
			Game.Out.WriteLine("Commands: click <path> | type <path> <text> | show | wait <seconds> | quit");

			var lines = new ConcurrentQueue<string>();
			bool ended = false;
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
				ended = true;
			}) { IsBackground = true }.Start();

			Stopwatch sinceEnd = null;
			float waitUntil = 0f;
			while (true)
			{
				Game.Step(true);
				if (Time.time < waitUntil) continue;
				string command;
				while (Time.time >= waitUntil && lines.TryDequeue(out command))
				{
					string[] parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 0) continue;
					float seconds;
					switch (parts[0])
					{
						case "quit": return 0;
						case "show": Game.Show(); break;
						case "click" when parts.Length >= 2: Game.Click(string.Join(" ", parts, 1, parts.Length - 1)); break;
						case "type" when parts.Length >= 2: Game.Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
						case "wait" when parts.Length == 2 && float.TryParse(parts[1], out seconds): waitUntil = Time.time + seconds; break;
						default: Game.Out.WriteLine("?? " + command); break;
					}
				}
				if (ended && lines.IsEmpty)
				{
					if (sinceEnd == null) sinceEnd = Stopwatch.StartNew();
					if (sinceEnd.Elapsed.TotalSeconds > SecondsAfterInputEnds) return 0;
				}
			}
		}
	}
}
