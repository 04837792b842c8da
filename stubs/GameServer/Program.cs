// Stand-in of the game's server and of the exit-ad API, as a program of its own:
//   dotnet run --project stubs/GameServer -- [PORT] [--maintenance]
// serves http://127.0.0.1:PORT/ (default 8080) until it is killed; --maintenance answers every
// servlet request with the maintenance message.
using System;
using System.Threading;

internal static class Program {

	private const int DEFAULT_PORT = 8080;

	private static readonly string[] MAINTENANCE_MESSAGES = {
		"ただいまメンテナンス中じゃ",
		"しばらくしてから",
		"また来るのじゃ"
	};

	private static int Main (string[] args) {
		int port = DEFAULT_PORT;
		bool maintenance = false;
		foreach (string arg in args) {
			if (arg == "--maintenance") {
				maintenance = true;
			} else if (!int.TryParse(arg, out port) || port < 0 || port > 65535) {
				Console.Error.WriteLine("usage: GameServer [PORT] [--maintenance]");
				return 2;
			}
		}

		GameServer server = new GameServer(port);
		if (maintenance) {
			server.maintenanceMessages = MAINTENANCE_MESSAGES;
		}
		server.Start();
		Console.WriteLine("[server] listening on " + server.url + (maintenance ? " (maintenance)" : ""));
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}
