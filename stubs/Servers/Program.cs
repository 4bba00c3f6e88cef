// Stand-in for the game's servers, on loopback: `dotnet run --project stubs/Servers -- <port>` starts the
// directory server (CDS) on that port with the lobbies of servers.json beside the program.
// Operator commands come on standard input, one a line ("quit" stops).
using System;
using System.IO;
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
			using (DirectoryServer cds = new DirectoryServer(state, port))
			{
				Console.WriteLine("CDS listening on 127.0.0.1:" + cds.Port + " with " + state.Lobbies.Count + " lobbies");
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (line.Trim() == "quit")
						return;
				}
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
