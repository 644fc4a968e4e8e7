// Stands in for the game's server: runs it alone.
// dotnet run --project stubs/GameServer [-- --port N] [--gamedb Resources/live/gamedb/gamedb_JAPAN.json] [--data DIR]
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8642;
			string gameDb = null, state = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[i + 1]);
				}
				else if (args[i] == "--gamedb")
				{
					gameDb = args[i + 1];
				}
				else if (args[i] == "--data")
				{
					// The data folder, as the player's in-process server has: the accounts in server.json, notices.json beside it.
					Directory.CreateDirectory(args[i + 1]);
					state = Path.Combine(Path.GetFullPath(args[i + 1]), "server.json");
				}
			}
			GameServer server = new GameServer(gameDb, state);
			server.Start(port);
			Console.WriteLine("GameServer listening on " + server.url + (state == null ? string.Empty : ", state " + state));
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
