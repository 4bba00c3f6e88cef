// Example of the DRADAVIO client library: asks the directory server for the lobbies of a game, prints them,
// joins the first one (anonymously, or with a user id and password) and prints its users and rooms.
// Start the stand-in first (`dotnet run --project stubs/Servers -- 24100`), then
// `dotnet run --project examples/Client -- 127.0.0.1 24100 [lobbyType] [gameNo] [userId password]`.
using System;
using System.Diagnostics;
using DRADAVIO.Client;

static class Program
{
	static IXLOClient client;
	static ILobbyInfoList lobbies;
	static ILobby lobby;
	static bool answered;

	sealed class Callback : ILobbyManagerCallback, ILobbyCallback
	{
		public void Ans_GetLobbyInfoList(ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context)
		{
			answered = true;
			if (errorCode != 0)
			{
				Console.WriteLine("lobby list failed: error 0x" + errorCode.ToString("X"));
				return;
			}
			lobbies = lobbyInfoList;
			Console.WriteLine(lobbyInfoList.GetCount() + " lobbies:");
			for (int i = 0; i < lobbyInfoList.GetCount(); i++)
			{
				ILobbyInfo info = lobbyInfoList.At(i);
				Console.WriteLine("  #" + info.GetLobbyID() + " " + info.GetLobbyName() + " (" + info.GetChannelGroupName() + ") at " + info.GetIp() + ":" + info.GetPort()
					+ ", users " + info.GetCurUserCount() + "/" + info.GetMaxUserCount());
			}
		}

		public void Ans_JoinLobbyAnonymous(ILobbyManager lobbyManager, int errorCode, ILobby joined, byte[] payload, int payloadSize, object context) { Joined(errorCode, joined); }
		public void Ans_JoinLobby(ILobbyManager lobbyManager, int errorCode, ILobby joined, byte[] payload, int payloadSize, object context) { Joined(errorCode, joined); }
		public void Ans_RestoreLobby(ILobbyManager lobbyManager, int errorCode, ILobby joined, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context) { }

		void Joined(int errorCode, ILobby joined)
		{
			answered = true;
			Console.WriteLine(errorCode == 0 ? "joined " + joined.GetLobbyName() : "join failed: error 0x" + errorCode.ToString("X"));
			if (errorCode == 0)
			{
				lobby = joined;
				lobby.SetCallback(this);
			}
		}

		public void Ans_GetLobbyUserList(ILobby l, int errorCode, ILobbyUserList list, byte[] payload, int payloadSize, object context)
		{
			answered = true;
			Console.WriteLine(list.GetCount() + " users:");
			for (int i = 0; i < list.GetCount(); i++)
				Console.WriteLine("  " + list.At(i).GetUserNo() + " " + list.At(i).GetId() + " " + list.At(i).GetNick());
		}

		public void Ans_GetRoomInfoList(ILobby l, int errorCode, IRoomInfoList list, byte[] payload, int payloadSize, object context)
		{
			answered = true;
			Console.WriteLine(list.GetCount() + " rooms:");
			for (int i = 0; i < list.GetCount(); i++)
				Console.WriteLine("  #" + list.At(i).GetRoomNo() + " " + list.At(i).GetRoomTitle() + " " + list.At(i).GetCurUsers() + "/" + list.At(i).GetMaxUsers());
		}

		public void Ans_LeaveLobby(ILobby l, int errorCode, byte[] payload, int payloadSize, object context) { answered = true; }
		public void OnReceiveFromLobby(ILobby l, byte[] payload, int payloadSize) { }
		public void OnReceiveFromUser(ILobby l, ILobbyUser sender, byte[] payload, int payloadSize) { }
		public void OnInvite(ILobby l, ILobbyUser invitor, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize) { }
		public void OnInviteFromOtherLobby(ILobby l, ILobbyUser invitor, uint lobbyId, uint lobbyType, long gameNo, long channelGroupId, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize) { }
		public void Ans_GetTotalRoomInfoCount(ILobby l, int errorCode, int roomCount, object context) { }
		public void Ans_RealtimeRoomInfoList(ILobby l, int errorCode, IRoomInfoList roomInfoList, byte[] payload, int payloadSize, object context) { }
		public void Ans_GetTotalLobbyUserCount(ILobby l, int errorCode, uint userCount, byte[] payload, int payloadSize, object context) { }
		public void Ans_GetRealtimeLobbyUserList(ILobby l, int errorCode, ILobbyUserList lobbyUserList, byte[] payload, int payloadSize, object context) { }
		public void Ans_GetTicketToCreateRoom(ILobby l, int errorCode, ICreateRoomTicket createRoomTicket, byte[] payload, int payloadSize, object context) { }
		public void Ans_GetTicketToJoinRoom(ILobby l, int errorCode, IJoinRoomTicket joinRoomTicket, byte[] payload, int payloadSize, object context) { }
		public void Ans_GetTicketToJoinRoomAuto(ILobby l, int errorCode, IJoinRoomTicket joinRoomTicket, bool matchMaking, byte[] payload, int payloadSize, object context) { }
		public void Ans_CreateRoom(ILobby l, int errorCode, IJoinRoomTicket joinRoomTicket, byte[] payload, int payloadSize, object context) { }
		public void Ans_JoinRoom(ILobby l, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context) { }
		public void Ans_RestoreRoom(ILobby l, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context) { }
		public void OnDisconnected(ILobby l) { Console.WriteLine("disconnected"); }
		public void OnKicked(ILobby l, int reason, byte[] payload, int payloadSize) { Console.WriteLine("kicked: " + reason); }
		public void OnNotice(ILobby l, string noticeMsg) { Console.WriteLine("notice: " + noticeMsg); }
		public void OnAddRoomInfo(ILobby l, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize) { }
		public void OnUpdateRoomInfo(ILobby l, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize) { }
		public void OnRemoveRoomInfo(ILobby l, int errorCode, uint listId, IRoomInfo roomInfo, byte[] payload, int payloadSize) { }
		public void OnAddLobbyUser(ILobby l, int errorCode, uint listId, uint position, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { }
		public void OnUpdateLobbyUser(ILobby l, int errorCode, uint listId, uint position, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { }
		public void OnRemoveLobbyUser(ILobby l, int errorCode, uint listId, ILobbyUser lobbyUser, byte[] payload, int payloadSize) { }
	}

	// Sends a request, then polls and dispatches until its answer arrived (at most 10 s).
	static bool Await(int rv)
	{
		if (rv != 0)
		{
			Console.WriteLine("request refused: error 0x" + rv.ToString("X"));
			return false;
		}
		answered = false;
		Stopwatch clock = Stopwatch.StartNew();
		while (!answered && clock.ElapsedMilliseconds < 10000)
		{
			EventMsg msg = client.PollEventMsg();
			if (msg != null)
				client.DispatchMsg(msg);
			else
				System.Threading.Thread.Sleep(5);
		}
		return answered;
	}

	static int Main(string[] args)
	{
		string ip = args.Length > 0 ? args[0] : "127.0.0.1";
		uint port = args.Length > 1 ? uint.Parse(args[1]) : 24100;
		uint lobbyType = args.Length > 2 ? uint.Parse(args[2]) : 1;
		long gameNo = args.Length > 3 ? long.Parse(args[3]) : 100;

		client = Creator.GetIXLOClient();
		client.Init();
		Callback callback = new Callback();
		ILobbyManager manager = client.GetLobbyManager();
		manager.SetCallback(callback);

		bool ok = Await(manager.Req_GetLobbyInfoList(ip, port, lobbyType, gameNo)) && lobbies != null && lobbies.GetCount() > 0
			&& Await(args.Length > 5 ? manager.Req_JoinLobbyPassword(args[4], args[5], lobbies.At(0)) : manager.Req_JoinLobbyAnonymous(lobbies.At(0))) && lobby != null
			&& Await(lobby.Req_GetLobbyUserList(0, 100, LobbyUserSort.LUS_JOINTIME_ASCEND, null))
			&& Await(lobby.Req_GetRoomInfoList(0, 100, RoomInfoSort.RIS_ROOMNO_ASCEND, null))
			&& Await(lobby.Req_LeaveLobby());
		client.Release();
		return ok ? 0 : 1;
	}
}
