using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace QuizMaker.Player
{
	/// <summary>
	/// The start: plays the engine's part in real time, about 30 frames a second, and runs the
	/// commands typed on standard input, one a line. Options: --data DIR (persistentDataPath),
	/// --screen WIDTHxHEIGHT.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data")
				{
					Application.persistentDataPath = System.IO.Path.GetFullPath(args[i + 1]);
				}
				else if (args[i] == "--screen")
				{
					string[] size = args[i + 1].Split('x');
					Screen.width = int.Parse(size[0], CultureInfo.InvariantCulture);
					Screen.height = int.Parse(size[1], CultureInfo.InvariantCulture);
				}
			}

			BlockingCollection<string> input = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					input.Add(line);
				}
				input.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			Player player = new Player();
			player.Start();
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			double waitUntil = 0;
			while (!player.QuitRequested)
			{
				Thread.Sleep(33);
				double now = clock.Elapsed.TotalSeconds;
				Host.Frame((float)(now - last));
				last = now;
				if (now < waitUntil)
					continue;
				if (input.IsCompleted)
					break;
				if (input.TryTake(out string command))
				{
					Console.WriteLine("> " + command);
					float seconds = Player.WaitSeconds(command);
					if (seconds > 0)
						waitUntil = now + seconds;
					else
						Console.Write(player.Execute(command));
				}
			}
			return 0;
		}
	}
}
