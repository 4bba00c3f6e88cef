using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DRADAVIO.Client;
using Servers;

// The stand-in servers on free loopback ports, and clients that record what their callbacks get.
sealed class LobbyHarness : IDisposable
{
	public readonly ServerState State;
	public readonly List<LobbyServer> Lobbies;
	readonly List<Client> clients_ = new List<Client>();

	public LobbyHarness()
	{
		Settings settings = new Settings();
		settings.lobbies.Add(new LobbySettings { gameNo = 100, lobbyId = 1, lobbyName = "Meadow", lobbyType = 1, maxUsers = 10 });
		settings.lobbies.Add(new LobbySettings { gameNo = 100, lobbyId = 2, lobbyName = "Volcano", lobbyType = 1, maxUsers = 10 });
		settings.accounts.Add(new AccountSettings { userId = "alice", usn = 1001, password = "wonderland", ticket = "alice-ticket", nick = "Alice", age = 24, gender = ServerState.Female });
		settings.accounts.Add(new AccountSettings { userId = "bob", usn = 1002, password = "builder", ticket = "bob-ticket", nick = "Bob", age = 31, gender = ServerState.Male });
		settings.accounts.Add(new AccountSettings { userId = "carol", usn = 1003, password = "carol", ticket = "carol-ticket", nick = "Carol", age = 40, gender = ServerState.Female });
		settings.roomServers.Add(new RoomServerSettings { port = 24999 });
		State = new ServerState(settings);
		Lobbies = settings.lobbies.Select(l => new LobbyServer(State, l)).ToList();
	}

	public ILobbyInfo Info(uint lobbyId)
	{
		LobbySettings l = State.Lobbies.First(x => x.lobbyId == lobbyId);
		return new LobbyInfo(l.gameGroupId, l.gameNo, l.channelGroupId, l.channelGroupName, l.lobbyId, l.lobbyName, l.lobbyType, "127.0.0.1", l.port, l.maxUsers, 0, 0);
	}

	public Client NewClient(bool secure = false)
	{
		Client c = new Client(this, secure);
		clients_.Add(c);
		return c;
	}

	// A client whose user joined the lobby by its password (an account of the settings).
	public Client Member(string userId, uint lobbyId = 1)
	{
		Client c = NewClient();
		if (c.JoinPassword(userId, State.Accounts.First(a => a.userId == userId).password, lobbyId) != 0)
			throw new InvalidOperationException(userId + " could not join");
		return c;
	}

	public Client Guest(uint lobbyId = 1, bool secure = false)
	{
		Client c = NewClient(secure);
		if (c.JoinAnonymous(lobbyId) != 0)
			throw new InvalidOperationException("a guest could not join");
		return c;
	}

	// Polls and dispatches every client until the condition holds (at most 5 s).
	public bool Pump(Func<bool> done, int ms = 5000)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < ms)
		{
			bool any = false;
			foreach (Client c in clients_)
			{
				EventMsg msg = c.Xlo.PollEventMsg();
				if (msg != null)
				{
					c.Xlo.DispatchMsg(msg);
					any = true;
				}
			}
			if (!any)
				Thread.Sleep(2);
		}
		return done();
	}

	public RoomRecord Room(uint roomNo, string title, string password = "", uint maxUsers = 4, uint lobbyId = 1)
	{
		return State.OpenRoom(lobbyId, roomNo, title, password, maxUsers, State.RoomServers.Count > 0 ? "WELRIFEN:/p=XTCP;ip=127.0.0.1;port=" + State.RoomServers[0].port : "");
	}

	public void Dispose()
	{
		foreach (Client c in clients_)
			c.Xlo.Release();
		foreach (LobbyServer l in Lobbies)
			l.Dispose();
	}

	public sealed class Client : ILobbyManagerCallback, ILobbyCallback
	{
		readonly LobbyHarness harness_;
		public readonly IXLOClient Xlo;
		public ILobby Lobby;
		public readonly List<string> Log = new List<string>();
		public int ErrorCode = -1;
		public object Result;
		public IRestoreRoomTicketList RestoreTickets;

		public Client(LobbyHarness harness, bool secure)
		{
			harness_ = harness;
			Xlo = new DRADAVIOClient();
			Xlo.Init(secure);
			Xlo.GetLobbyManager().SetCallback(this);
		}

		// Runs a request and pumps until its answer (name) arrives; returns the answer's error code.
		public int Run(string answer, Func<int> request)
		{
			int count = Log.Count(x => x == answer);
			int rv = request();
			if (rv != 0)
				return rv;
			harness_.Pump(() => Log.Count(x => x == answer) > count);
			return ErrorCode;
		}

		public bool Got(string what) => harness_.Pump(() => Log.Contains(what));

		public int JoinAnonymous(uint lobbyId) => Run("Ans_JoinLobbyAnonymous", () => Xlo.GetLobbyManager().Req_JoinLobbyAnonymous(harness_.Info(lobbyId)));
		public int JoinPassword(string userId, string password, uint lobbyId = 1) => Run("Ans_JoinLobby", () => Xlo.GetLobbyManager().Req_JoinLobbyPassword(userId, password, harness_.Info(lobbyId), null, 0));
		public int Call(string answer, Func<ILobby, int> request) => Run(answer, () => request(Lobby));

		void Answer(string name, int errorCode, object result)
		{
			ErrorCode = errorCode;
			Result = result;
			Log.Add(name);
		}

		void Joined(string name, int errorCode, ILobby lobby)
		{
			if (errorCode == 0)
			{
				Lobby = lobby;
				lobby.SetCallback(this);
			}
			Answer(name, errorCode, lobby);
		}

		public void Ans_GetLobbyInfoList(ILobbyManager m, int errorCode, ILobbyInfoList list, object context) => Answer("Ans_GetLobbyInfoList", errorCode, list);
		public void Ans_JoinLobbyAnonymous(ILobbyManager m, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context) => Joined("Ans_JoinLobbyAnonymous", errorCode, lobby);
		public void Ans_JoinLobby(ILobbyManager m, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context) => Joined("Ans_JoinLobby", errorCode, lobby);
		public void Ans_RestoreLobby(ILobbyManager m, int errorCode, ILobby lobby, IRestoreRoomTicketList tickets, byte[] payload, int payloadSize, object context)
		{
			RestoreTickets = tickets;
			Joined("Ans_RestoreLobby", errorCode, lobby);
		}

		public void OnReceiveFromLobby(ILobby lobby, byte[] payload, int payloadSize) => Answer("OnReceiveFromLobby", 0, payload);
		public void OnReceiveFromUser(ILobby lobby, ILobbyUser sender, byte[] payload, int payloadSize) => Answer("OnReceiveFromUser", 0, Tuple.Create(sender, payload));
		public void OnInvite(ILobby lobby, ILobbyUser invitor, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize) => Answer("OnInvite", 0, Tuple.Create(invitor, roomInfo, roomPassword));
		public void OnInviteFromOtherLobby(ILobby lobby, ILobbyUser invitor, uint lobbyId, uint lobbyType, long gameNo, long channelGroupId, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize)
			=> Answer("OnInviteFromOtherLobby", 0, Tuple.Create(invitor, lobbyId, roomInfo, roomPassword));
		public void Ans_LeaveLobby(ILobby lobby, int errorCode, byte[] payload, int payloadSize, object context) => Answer("Ans_LeaveLobby", errorCode, null);
		public void Ans_GetTotalRoomInfoCount(ILobby lobby, int errorCode, int roomCount, object context) => Answer("Ans_GetTotalRoomInfoCount", errorCode, roomCount);
		public void Ans_RealtimeRoomInfoList(ILobby lobby, int errorCode, IRoomInfoList list, byte[] payload, int payloadSize, object context) => Answer("Ans_RealtimeRoomInfoList", errorCode, list);
		public void Ans_GetRoomInfoList(ILobby lobby, int errorCode, IRoomInfoList list, byte[] payload, int payloadSize, object context) => Answer("Ans_GetRoomInfoList", errorCode, list);
		public void Ans_GetTotalLobbyUserCount(ILobby lobby, int errorCode, uint userCount, byte[] payload, int payloadSize, object context) => Answer("Ans_GetTotalLobbyUserCount", errorCode, userCount);
		public void Ans_GetLobbyUserList(ILobby lobby, int errorCode, ILobbyUserList list, byte[] payload, int payloadSize, object context) => Answer("Ans_GetLobbyUserList", errorCode, list);
		public void Ans_GetRealtimeLobbyUserList(ILobby lobby, int errorCode, ILobbyUserList list, byte[] payload, int payloadSize, object context) => Answer("Ans_GetRealtimeLobbyUserList", errorCode, list);
		public void Ans_GetTicketToCreateRoom(ILobby lobby, int errorCode, ICreateRoomTicket ticket, byte[] payload, int payloadSize, object context) => Answer("Ans_GetTicketToCreateRoom", errorCode, ticket);
		public void Ans_GetTicketToJoinRoom(ILobby lobby, int errorCode, IJoinRoomTicket ticket, byte[] payload, int payloadSize, object context) => Answer("Ans_GetTicketToJoinRoom", errorCode, ticket);
		public void Ans_GetTicketToJoinRoomAuto(ILobby lobby, int errorCode, IJoinRoomTicket ticket, bool matchMaking, byte[] payload, int payloadSize, object context) => Answer("Ans_GetTicketToJoinRoomAuto", errorCode, ticket);
		public void Ans_CreateRoom(ILobby lobby, int errorCode, IJoinRoomTicket ticket, byte[] payload, int payloadSize, object context) => Answer("Ans_CreateRoom", errorCode, ticket);
		public void Ans_JoinRoom(ILobby lobby, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context) => Answer("Ans_JoinRoom", errorCode, room);
		public void Ans_RestoreRoom(ILobby lobby, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context) => Answer("Ans_RestoreRoom", errorCode, room);
		public void OnDisconnected(ILobby lobby) => Answer("OnDisconnected", 0, lobby);
		public void OnKicked(ILobby lobby, int reason, byte[] payload, int payloadSize) => Answer("OnKicked", reason, null);
		public void OnNotice(ILobby lobby, string noticeMsg) => Answer("OnNotice", 0, noticeMsg);
		public void OnAddRoomInfo(ILobby lobby, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize) => Log.Add("OnAddRoomInfo " + position + " " + roomInfo.GetRoomNo());
		public void OnUpdateRoomInfo(ILobby lobby, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize) => Log.Add("OnUpdateRoomInfo " + position + " " + roomInfo.GetRoomNo());
		public void OnRemoveRoomInfo(ILobby lobby, int errorCode, uint listId, IRoomInfo roomInfo, byte[] payload, int payloadSize) => Log.Add("OnRemoveRoomInfo " + roomInfo.GetRoomNo());
		public void OnAddLobbyUser(ILobby lobby, int errorCode, uint listId, uint position, ILobbyUser user, byte[] payload, int payloadSize) => Log.Add("OnAddLobbyUser " + position + " " + user.GetId());
		public void OnUpdateLobbyUser(ILobby lobby, int errorCode, uint listId, uint position, ILobbyUser user, byte[] payload, int payloadSize) => Log.Add("OnUpdateLobbyUser " + position + " " + user.GetId());
		public void OnRemoveLobbyUser(ILobby lobby, int errorCode, uint listId, ILobbyUser user, byte[] payload, int payloadSize) => Log.Add("OnRemoveLobbyUser " + user.GetId());
	}
}
