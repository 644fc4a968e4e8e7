// Stands in for the game's server: runs it alone.
// dotnet run --project stubs/GameServer [-- --port N] [--gamedb Resources/live/gamedb/gamedb_JAPAN.json]
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8642;
			string gameDb = null;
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
			}
			GameServer server = new GameServer(gameDb);
			server.Start(port);
			Console.WriteLine("GameServer listening on " + server.url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
