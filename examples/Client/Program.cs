// Example of the DRADAVIO client library: asks the directory server for the lobbies of a game and prints them.
// Start the stand-in first (`dotnet run --project stubs/Servers -- 24100`), then
// `dotnet run --project examples/Client -- 127.0.0.1 24100 [lobbyType] [gameNo]`.
using System;
using System.Diagnostics;
using DRADAVIO.Client;

static class Program
{
	sealed class LobbyManagerCallback : ILobbyManagerCallback
	{
		public bool answered;

		public void Ans_GetLobbyInfoList(ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context)
		{
			answered = true;
			if (errorCode != 0)
			{
				Console.WriteLine("lobby list failed: error 0x" + errorCode.ToString("X"));
				return;
			}
			Console.WriteLine(lobbyInfoList.GetCount() + " lobbies:");
			for (int i = 0; i < lobbyInfoList.GetCount(); i++)
			{
				ILobbyInfo info = lobbyInfoList.At(i);
				Console.WriteLine("  #" + info.GetLobbyID() + " " + info.GetLobbyName() + " (" + info.GetChannelGroupName() + ") at " + info.GetIp() + ":" + info.GetPort()
					+ ", users " + info.GetCurUserCount() + "/" + info.GetMaxUserCount());
			}
		}

		public void Ans_JoinLobbyAnonymous(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context) { }
		public void Ans_JoinLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context) { }
		public void Ans_RestoreLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context) { }
	}

	static int Main(string[] args)
	{
		string ip = args.Length > 0 ? args[0] : "127.0.0.1";
		uint port = args.Length > 1 ? uint.Parse(args[1]) : 24100;
		uint lobbyType = args.Length > 2 ? uint.Parse(args[2]) : 1;
		long gameNo = args.Length > 3 ? long.Parse(args[3]) : 100;

		IXLOClient client = Creator.GetIXLOClient();
		client.Init();
		LobbyManagerCallback callback = new LobbyManagerCallback();
		client.GetLobbyManager().SetCallback(callback);

		int rv = client.GetLobbyManager().Req_GetLobbyInfoList(ip, port, lobbyType, gameNo);
		if (rv != 0)
		{
			Console.WriteLine("request refused: error 0x" + rv.ToString("X"));
			return 1;
		}
		Stopwatch clock = Stopwatch.StartNew();
		while (!callback.answered && clock.ElapsedMilliseconds < 10000)
		{
			EventMsg msg = client.PollEventMsg();
			if (msg != null)
				client.DispatchMsg(msg);
			else
				System.Threading.Thread.Sleep(5);
		}
		client.Release();
		return callback.answered ? 0 : 1;
	}
}
