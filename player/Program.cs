// The start: the program the engine host would be.
// dotnet run --project player [-- --script FILE] [--server URL] [--data DIR (default: the temp folder's player-data)]
using System;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string script = null, server = null;
			string data = Path.Combine(Path.GetTempPath(), "player-data");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--script":
						script = args[i + 1];
						break;
					case "--server":
						server = args[i + 1];
						break;
					case "--data":
						data = args[i + 1];
						break;
					default:
						Console.Error.WriteLine("usage: player [--script FILE] [--server URL] [--data DIR]");
						return 2;
				}
			}

			Host host = new Host(Path.GetFullPath(data), server);
			Console.WriteLine("[player] server " + host.serverUrl + ", data " + Path.GetFullPath(data));
			TextReader input = script == null ? Console.In : new StreamReader(script);
			string line;
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line);
				try
				{
					Console.Write(host.Run(line));
				}
				catch (Exception e)
				{
					Console.WriteLine("[player] " + e.Message);
				}
			}
			if (!Engine.QuitRequested)
			{
				host.Run("quit");
			}
			host.server?.Stop();
			return 0;
		}
	}
}
