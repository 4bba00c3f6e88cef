/*
 * Drives lobby and room clients through LobbyHarness for each room job. InRoom builds every
 * scenario: the first user gets a create ticket, creates the room and joins it with the join
 * ticket that answer returns, then every other user gets a join ticket by the room number and
 * joins. Each answer's Result is the input to the next request, so that order is required. Tests
 * then check callbacks through Got and Log, answer payloads through Result, and the server side
 * through h.State, whose Restores are read under its Gate lock.
 */
using System;
using System.Linq;
using System.Text;
using DRADAVIO.Client;
using Servers;
using Xunit;

// The room jobs, each from the lobby's tickets through the room server stand-in to the room callbacks, two or three clients in a room.
public class RoomTests
{
	static readonly byte[] Hello = Encoding.UTF8.GetBytes("hello");

	// Alice gets a create ticket, creates the room and joins it; the others join it with tickets from the lobby.
	static LobbyHarness.Client[] InRoom(LobbyHarness h, string password, params string[] userIds) => InRoom(h, password, false, userIds);

	/// <summary>
	/// The first user id is always the creator, so at least one id is required or clients[0]
	/// throws. Every Call must answer 0, so any failing step fails the calling test at once. The
	/// secure flag goes to every member.
	/// </summary>
	static LobbyHarness.Client[] InRoom(LobbyHarness h, string password, bool secure, params string[] userIds)
	{
		LobbyHarness.Client[] clients = userIds.Select(u => h.Member(u, 1, secure)).ToArray();
		LobbyHarness.Client alice = clients[0];
		Assert.Equal(0, alice.Call("Ans_GetTicketToCreateRoom", l => l.Req_GetTicketToCreateRoom()));
		ICreateRoomTicket create = (ICreateRoomTicket)alice.Result;
		Assert.Equal(0, alice.Call("Ans_CreateRoom", l => l.Req_CreateRoom(create, "Fun", 4, password)));
		IJoinRoomTicket join = (IJoinRoomTicket)alice.Result;
		Assert.Equal(0, alice.Call("Ans_JoinRoom", l => l.Req_JoinRoom(join, password)));
		foreach (LobbyHarness.Client c in clients.Skip(1))
		{
			// Later users join by the room number read from the creator's ticket, each with a
			// ticket of their own and the same password.
			Assert.Equal(0, c.Call("Ans_GetTicketToJoinRoom", l => l.Req_GetTicketToJoinRoom(create.GetRoomNo())));
			Assert.Equal(0, c.Call("Ans_JoinRoom", l => l.Req_JoinRoom((IJoinRoomTicket)c.Result, password)));
		}
		return clients;
	}

	[Fact]
	public void CreateAndJoinByTicketsAndAWrongPasswordIsRefused()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client[] c = InRoom(h, "pw", "alice", "bob");
			// Single also asserts that exactly one room record exists on the server side.
			RoomRecord room = h.State.Rooms.Single();
			Assert.Equal(room.roomId, ((Room)c[0].Room).GetJoinRoomTicket().GetRoomId());
			// Bob's Ans_JoinRoom result is the member list in join order, alice then bob.
			IRoomUserList users = (IRoomUserList)c[1].Result;
			Assert.Equal(new[] { "alice", "bob" }, Enumerable.Range(0, users.GetCount()).Select(i => users.At(i).GetId()));
			Assert.Equal("bob", c[1].Room.GetMyRoomUser().GetId());
			Assert.True(c[0].Got("OnJoinRoomUser bob"));
			Assert.Equal(2, c[0].Room.GetRoomUserList().GetCount());

			// The ticket is granted despite the password; refusal comes only at join, after which
			// carol has no room and the server count stays at 2.
			LobbyHarness.Client carol = h.Member("carol");
			Assert.Equal(0, carol.Call("Ans_GetTicketToJoinRoom", l => l.Req_GetTicketToJoinRoom(room.roomNo)));
			Assert.Equal(ErrorCode.DRADAVIO_RE_INVALID_ROOMPASSWORD, carol.Call("Ans_JoinRoom", l => l.Req_JoinRoom((IJoinRoomTicket)carol.Result, "guess")));
			Assert.Null(carol.Room);
			Assert.Equal(2u, room.CurUsers);
		}
	}

	/// <summary>
	/// Looks a member up by id in that client's own view of the room; First throws if the id is
	/// absent.
	/// </summary>
	static IRoomUser User(IRoom room, string userId)
	{
		return Enumerable.Range(0, room.GetRoomUserList().GetCount()).Select(i => room.GetRoomUserList().At(i)).First(u => u.GetId() == userId);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SendToTheRoomAndToOneUserThroughTheHost(bool secure)
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			// Three members with no password, so a third client can be checked for what it must
			// not receive.
			LobbyHarness.Client[] c = InRoom(h, "", secure, "alice", "bob", "carol");
			Assert.Equal(0, c[0].Room.Req_SendRoom(Hello, Hello.Length));
			Assert.True(c[1].Got("Room.OnReceiveFromRoom") && c[2].Got("Room.OnReceiveFromRoom"));
			Assert.Equal(Hello, c[1].Result);

			// Bob sends to alice alone; alice's Result pairs the sender, bob, with the payload.
			Assert.Equal(0, c[1].Room.Req_SendUser(User(c[1].Room, "alice"), Hello, Hello.Length));
			Assert.True(c[0].Got("Room.OnReceiveFromUser"));
			Tuple<IRoomUser, byte[]> got = (Tuple<IRoomUser, byte[]>)c[0].Result;
			Assert.Equal("bob", got.Item1.GetId());
			Assert.Equal(Hello, got.Item2);
			// The condition never holds, so the pump runs its full 200 and any stray delivery has
			// time to arrive; carol must not see bob's message to alice, and alice must not get
			// her own broadcast back.
			h.Pump(() => false, 200);
			Assert.DoesNotContain("Room.OnReceiveFromUser", c[2].Log);
			Assert.DoesNotContain("Room.OnReceiveFromRoom", c[0].Log);
		}
	}

	[Fact]
	public void LeaveTellsTheOthersAndTheLastOneClosesTheRoom()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client[] c = InRoom(h, "", "alice", "bob");
			// Bob leaving is reported to alice and shrinks her list to 1; when alice, the last
			// member, leaves, the server drops the room record.
			Assert.Equal(0, c[1].InRoom("Ans_LeaveRoom", r => r.Req_LeaveRoom()));
			Assert.True(c[0].Got("OnLeaveRoomUser bob"));
			Assert.Equal(1, c[0].Room.GetRoomUserList().GetCount());
			Assert.Equal(0, c[0].InRoom("Ans_LeaveRoom", r => r.Req_LeaveRoom()));
			Assert.Empty(h.State.Rooms);
		}
	}

	[Fact]
	public void RoomPropertyAndPasswordReachTheOthersAndTheLobby()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client[] c = InRoom(h, "", "alice", "bob");
			LobbyHarness.Client carol = h.Member("carol");
			// The new title and game state reach bob through OnUpdateRoomProperty, and carol,
			// still in the lobby, sees the title in the first entry of the room list sorted by
			// ascending room number.
			Assert.Equal(0, c[0].InRoom("Ans_SetRoomProperty", r => r.Req_SetRoomProperty("Serious", 3, ROOMSTATE.RS_OPEN, GAMESTATE.GS_RUNNING)));
			Assert.Equal("Serious", c[0].Room.GetRoomTitle());
			Assert.True(c[1].Got("OnUpdateRoomProperty Serious"));
			Assert.Equal(GAMESTATE.GS_RUNNING, c[1].Room.GetGameState());
			Assert.Equal(0, carol.Call("Ans_GetRoomInfoList", l => l.Req_GetRoomInfoList(0, 10, RoomInfoSort.RIS_ROOMNO_ASCEND, null)));
			Assert.Equal("Serious", ((IRoomInfoList)carol.Result).At(0).GetRoomTitle());

			Assert.Equal(0, c[0].InRoom("Ans_SetRoomPassword", r => r.Req_SetRoomPassword("secret")));
			Assert.True(c[0].Room.HasPassword());
			// The setter sees HasPassword at once, bob only after the update is pumped through;
			// carol's empty password is then refused.
			Assert.True(h.Pump(() => c[1].Room.HasPassword()));
			Assert.Equal(0, carol.Call("Ans_GetTicketToJoinRoom", l => l.Req_GetTicketToJoinRoom(h.State.Rooms[0].roomNo)));
			Assert.Equal(ErrorCode.DRADAVIO_RE_INVALID_ROOMPASSWORD, carol.Call("Ans_JoinRoom", l => l.Req_JoinRoom((IJoinRoomTicket)carol.Result, "")));
		}
	}

	[Fact]
	public void RestoreAfterADropWithinTheTicketsValidityAndNotAfter()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client[] c = InRoom(h, "", "alice", "bob");
			LobbyHarness.Client bob = c[1];
			// A room-only drop gives bob a restore ticket as the OnDisconnected result and changes
			// the network status alice is told about; restoring sets it back.
			bob.Room.Disconnect();
			Assert.True(bob.Got("Room.OnDisconnected"));
			IRestoreRoomTicket ticket = (IRestoreRoomTicket)bob.Result;
			Assert.True(c[0].Got("OnNofifyNetworkStatus 1001=0,1002=1"));

			Assert.Equal(0, bob.Call("Ans_RestoreRoom", l => l.Req_RestoreRoom(ticket)));
			Assert.True(c[0].Got("OnNofifyNetworkStatus 1001=0,1002=0"));
			Assert.Equal(2, bob.Room.GetRoomUserList().GetCount());
			Assert.Equal(0, bob.Room.Req_SendRoom(Hello, Hello.Length));
			Assert.True(c[0].Got("Room.OnReceiveFromRoom"));

			// After the second drop alice is told bob left, and the same ticket is then rejected.
			bob.Room.Disconnect();
			Assert.True(c[0].Got("OnLeaveRoomUser bob"));
			Assert.Equal(ErrorCode.DRADAVIO_RE_REJECTED_RESTORE_SESSION, bob.Call("Ans_RestoreRoom", l => l.Req_RestoreRoom(ticket)));
		}
	}

	// Lobby and room dropped: the restored lobby gives the room's restore ticket; the member comes back with its new lobby token
	// and is still reached under the id the others know it by. Lobby only dropped: no ticket for the room still held, which still works.
	[Fact]
	public void RestoreWithTheTicketOfTheRestoredLobby()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client[] c = InRoom(h, "", "alice", "bob");
			// Dropping both connections is waited out until the harness holds exactly one restore
			// record.
			c[1].Room.Disconnect();
			c[1].Lobby.Disconnect();
			Assert.True(h.Pump(() => { lock (h.State.Gate) return h.State.Restores.Count == 1; }));

			LobbyHarness.Client bob = h.NewClient();
			// The new client restores the lobby by password, and the room's restore ticket comes
			// back as the first entry of its RestoreTickets.
			Assert.Equal(0, bob.Run("Ans_RestoreLobby", () => bob.Xlo.GetLobbyManager().Req_RestoreLobbyPassword("bob", "builder", h.Info(1), null, 0)));
			Assert.Equal(0, bob.Call("Ans_RestoreRoom", l => l.Req_RestoreRoom(bob.RestoreTickets.At(0))));
			Assert.Equal("bob", bob.Room.GetMyRoomUser().GetId());
			// Alice still reaches bob by the id she knew him by.
			Assert.Equal(0, c[0].Room.Req_SendUser(User(c[0].Room, "bob"), Hello, Hello.Length));
			Assert.True(bob.Got("Room.OnReceiveFromUser"));

			// Alice drops only her lobby; her room connection is kept, so the lobby restore lists
			// no room ticket and her room send still reaches bob.
			c[0].Lobby.Disconnect();
			Assert.True(h.Pump(() => { lock (h.State.Gate) return h.State.Restores.Count == 1; }));
			byte[] ticket = Encoding.UTF8.GetBytes("alice-ticket");
			Assert.Equal(0, c[0].Run("Ans_RestoreLobby", () => c[0].Xlo.GetLobbyManager().Req_RestoreLobbyTicket("alice", ticket, ticket.Length, h.Info(1), null, 0)));
			Assert.Equal(0, c[0].RestoreTickets.GetCount());
			Assert.Equal(0, c[0].Room.Req_SendRoom(Hello, Hello.Length));
			Assert.True(bob.Got("Room.OnReceiveFromRoom"));
		}
	}

	[Fact]
	public void NoticeAndKickFromTheOperatorsCommands()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client[] c = InRoom(h, "", "alice", "bob");
			// Program.Command takes the lobby servers, the room server list and a text command,
			// answering "ok" on success.
			var rooms = new System.Collections.Generic.List<RoomServer> { h.Rooms };
			Assert.Equal("ok", Program.Command(h.Lobbies, rooms, "notice 1 closing soon"));
			Assert.True(c[0].Got("Room.OnNotice") && c[1].Got("Room.OnNotice"));
			Assert.Equal("closing soon", c[1].Result);

			// The kick's second argument, 77, is what bob's client reports as ErrorCode; alice is
			// told bob left and the room count drops to 1.
			Assert.Equal("ok", Program.Command(h.Lobbies, rooms, "kick 1002 77"));
			Assert.True(c[1].Got("Room.OnKicked"));
			Assert.Equal(77, c[1].ErrorCode);
			Assert.True(c[0].Got("OnLeaveRoomUser bob"));
			Assert.Equal(1u, h.State.Rooms.Single().CurUsers);
		}
	}

	[Fact]
	public void KeepAliveHoldsTheRoomUntilItStopsAnswering()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client[] c = InRoom(h, "", "alice", "bob");
			// With an interval of 100 and a timeout of 500, a pump of 1500, three timeouts long,
			// must pass without a disconnect while the server answers.
			c[0].Room.SetAliveInterval(100);
			c[0].Room.SetAliveTimeout(500);
			h.Pump(() => false, 1500);
			Assert.DoesNotContain("Room.OnDisconnected", c[0].Log);

			// Once the room server stops answering, the keep-alive timeout must raise
			// OnDisconnected within 4000.
			h.Rooms.Freeze();
			Assert.True(h.Pump(() => c[0].Log.Contains("Room.OnDisconnected"), 4000));
		}
	}
}
