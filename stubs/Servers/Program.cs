// Stand-in for the game's servers, on loopback: `dotnet run --project stubs/Servers -- <port>` starts the
// directory server (CDS) on that port and a lobby server for each lobby of servers.json (beside the program),
// on the lobby's port (0: a free one, which the CDS then reports).
// Operator commands come on standard input, one a line:
//   notice <lobbyId> <text> | kick <usn> [errorCode] | token <usn> | freeze <lobbyId> | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Servers
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 0;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: Servers <port>");
				Environment.Exit(2);
			}
			ServerState state = new ServerState(Settings.Load(Path.Combine(AppContext.BaseDirectory, "servers.json")));
			List<LobbyServer> lobbies = state.Lobbies.Select(l => new LobbyServer(state, l)).ToList();
			using (DirectoryServer cds = new DirectoryServer(state, port))
			{
				Console.WriteLine("CDS listening on 127.0.0.1:" + cds.Port);
				foreach (LobbyServer lobby in lobbies)
					Console.WriteLine("lobby " + lobby.LobbyId + " listening on 127.0.0.1:" + lobby.Port);
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (line.Trim() == "quit")
						return;
					Console.WriteLine(Command(lobbies, line));
				}
				Thread.Sleep(Timeout.Infinite);
			}
		}

		public static string Command(List<LobbyServer> lobbies, string line)
		{
			string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length < 2)
				return "?";
			switch (words[0])
			{
				case "notice":
					LobbyServer lobby = lobbies.FirstOrDefault(l => l.LobbyId.ToString() == words[1]);
					if (lobby == null || words.Length < 3)
						return "no such lobby";
					lobby.Notice(words[2]);
					return "ok";
				case "kick":
					int err = words.Length > 2 ? int.Parse(words[2]) : 0;
					return lobbies.Any(l => l.Kick(ulong.Parse(words[1]), err)) ? "ok" : "no such user";
				case "token":
					return lobbies.Any(l => l.RenewToken(ulong.Parse(words[1]))) ? "ok" : "no such user";
				case "freeze":
					LobbyServer frozen = lobbies.FirstOrDefault(l => l.LobbyId.ToString() == words[1]);
					if (frozen == null)
						return "no such lobby";
					frozen.Freeze();
					return "ok";
			}
			return "?";
		}
	}
}
