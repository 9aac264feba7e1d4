using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game in Menu and plays it from standard input, one command a line, while the frames
/// run paced to real time. Option --from-scene: the designer's build.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Host host = new Host(Array.IndexOf(args, "--from-scene") >= 0, true);
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();
		while (!Engine.QuitRequested && !lines.IsCompleted)
		{
			string line;
			if (lines.TryTake(out line))
				host.Run(line);
			else
				host.Step();
		}
	}
}
