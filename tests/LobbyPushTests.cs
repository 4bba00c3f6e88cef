using System.Reflection;
using DRADAVIO.Client;
using Servers;
using Xunit;

// Room tickets from the lobby, what the operator pushes, and the keep-alive.
public class LobbyPushTests
{
	[Fact]
	public void TicketToCreateARoomNamesTheRoomServer()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.NewClient(), guest = h.NewClient();
			Assert.Equal(0, alice.JoinPassword("alice", "wonderland"));
			Assert.Equal(0, alice.Call("Ans_GetTicketToCreateRoom", l => l.Req_GetTicketToCreateRoom()));
			ICreateRoomTicket ticket = (ICreateRoomTicket)alice.Result;
			Assert.Equal("WELRIFEN:/p=XTCP;ip=127.0.0.1;port=24999", ticket.GetWELRIFENAddr());
			Assert.Equal(1u, ticket.GetLobbyId());
			Assert.Equal(0, alice.Call("Ans_GetTicketToCreateRoom", l => l.Req_GetTicketToCreateRoom()));
			Assert.NotEqual(ticket.GetRoomNo(), ((ICreateRoomTicket)alice.Result).GetRoomNo());

			Assert.Equal(0, guest.JoinAnonymous(1));
			Assert.Equal(ErrorCode.DRADAVIO_LE_ANONYMOUS_CREATEROOM, guest.Call("Ans_GetTicketToCreateRoom", l => l.Req_GetTicketToCreateRoom()));
		}
	}

	[Fact]
	public void TicketToJoinARoomByNumberAutomaticallyOrByMatchmaking()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.Member("alice");
			RoomRecord quiet = h.Room(1, "quiet");
			RoomRecord busy = h.Room(2, "busy");
			RoomRecord locked = h.Room(3, "locked", "pw");
			lock (h.State.Gate)
				busy.members.Add(new LobbyMember { usn = 9 });

			Assert.Equal(0, alice.Call("Ans_GetTicketToJoinRoom", l => l.Req_GetTicketToJoinRoom(3)));
			Assert.Equal(locked.roomId, ((IJoinRoomTicket)alice.Result).GetRoomId());
			Assert.Equal(ErrorCode.DRADAVIO_LE_CANNOT_FIND_ROOM, alice.Call("Ans_GetTicketToJoinRoom", l => l.Req_GetTicketToJoinRoom(42)));

			Assert.Equal(0, alice.Call("Ans_GetTicketToJoinRoomAuto", l => l.Req_GetTicketToJoinRoomAuto(null, false)));
			Assert.Equal(quiet.roomId, ((IJoinRoomTicket)alice.Result).GetRoomId());
			Assert.Equal(0, alice.Call("Ans_GetTicketToJoinRoomAuto", l => l.Req_GetTicketToJoinRoomAuto(null, true)));
			Assert.Equal(busy.roomId, ((IJoinRoomTicket)alice.Result).GetRoomId());
			Assert.Equal(busy.welrifenAddr, ((IJoinRoomTicket)alice.Result).GetWELRIFENAddr());
		}
	}

	[Fact]
	public void NoticeTokenAndKickPushes()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.Member("alice");
			LobbyServer lobby = h.Lobbies[0];

			lobby.Notice("maintenance at noon");
			Assert.True(alice.Got("OnNotice"));
			Assert.Equal("maintenance at noon", alice.Result);

			FieldInfo token = alice.Lobby.GetType().GetField("lobbyUserToken_", BindingFlags.NonPublic | BindingFlags.Instance);
			byte[] before = (byte[])token.GetValue(alice.Lobby);
			Assert.True(lobby.RenewToken(1001));
			Assert.True(h.Pump(() => !System.Linq.Enumerable.SequenceEqual(before, (byte[])token.GetValue(alice.Lobby))));

			Assert.True(lobby.Kick(1001, 77));
			Assert.True(alice.Got("OnKicked"));
			Assert.Equal(77, alice.ErrorCode);
			Assert.True(h.Pump(() => !alice.Xlo.IsValidLobby(alice.Lobby)));
		}
	}

	[Fact]
	public void KeepAliveHoldsTheLobbyUntilItStopsAnswering()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.Member("alice");
			alice.Lobby.SetAliveInterval(100);
			alice.Lobby.SetAliveTimeout(500);
			h.Pump(() => false, 2300);
			Assert.DoesNotContain("OnDisconnected", alice.Log);

			h.Lobbies[0].Freeze();
			Assert.True(h.Pump(() => alice.Log.Contains("OnDisconnected"), 4000));
		}
	}
}
