using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace LandeLor.Start
{
	/// <summary>
	/// The start: does the engine's part for the game. Arguments: the data folder (the device's storage and the
	/// servers' accounts; ~/.local/share/LandeLor by default) and, optionally, the first scene (Boot by default, or
	/// Debug, a sample or a test scene). It loads the scene and ticks frames in real time, and reads the device's typed
	/// commands from standard input (see Device).
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			string data = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LandeLor");
			string scene = args.Length > 1 ? args[1] : Scenes.BOOT;
			Console.Out.Flush();
			TextWriter output = TextWriter.Synchronized(Console.Out);
			using (Host host = new Host(data, output))
			{
				if (!Engine.HasScene(scene))
				{
					output.WriteLine("no scene " + scene);
					return 1;
				}
				BlockingCollection<string> lines = new BlockingCollection<string>();
				new Thread(() =>
				{
					string line;
					while ((line = Console.In.ReadLine()) != null)
					{
						lines.Add(line);
					}
					lines.CompleteAdding();
				}) { IsBackground = true }.Start();
				Stopwatch clock = Stopwatch.StartNew();
				Device device = new Device(output, seconds => Run(seconds, clock));
				bool quitting = false;
				Application.quitting += () => quitting = true;
				Engine.LoadScene(scene);
				while (!device.quit && !quitting)
				{
					string line;
					if (lines.TryTake(out line, 0))
					{
						output.WriteLine("> " + line);
						device.Command(line);
					}
					else if (lines.IsCompleted)
					{
						break;
					}
					else
					{
						Run(0f, clock);
					}
				}
			}
			return 0;
		}

		/// <summary>Ticks frames in real time for the seconds (at least one frame).</summary>
		static void Run(float seconds, Stopwatch clock)
		{
			float end = Time.unscaledTime + seconds;
			do
			{
				double next = clock.Elapsed.TotalSeconds + Engine.frameTime;
				Engine.Tick();
				int sleep = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
				if (sleep > 0)
				{
					Thread.Sleep(sleep);
				}
			}
			while (Time.unscaledTime < end);
		}
	}
}
