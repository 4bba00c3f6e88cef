/*
 * Tests the lobby join, restore, leave and messaging calls end to end. Each request goes out
 * through the lobby manager or the joined ILobby, and the test waits until the matching answer or
 * push has been polled and dispatched. Run sends a manager request before any lobby exists, Call
 * sends one on the joined lobby, and both return the answer's error code. Server state is read
 * through h.State, under h.State.Gate where the servers may be writing it.
 */
using System;
using System.Linq;
using System.Text;
using DRADAVIO.Client;
using Servers;
using Xunit;

// The lobby jobs, each from IXLOClient through PollEventMsg/DispatchMsg to its callback, against the lobby stand-in.
public class LobbyTests
{
	/// <summary>
	/// The ticket bytes used for alice in the ticket join and the ticket restore.
	/// </summary>
	static readonly byte[] AliceTicket = Encoding.UTF8.GetBytes("alice-ticket");

	[Fact]
	public void JoinAnonymous()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client c = h.Guest(1);
			Assert.Equal("Meadow", c.Lobby.GetLobbyName());
			Assert.Equal(1u, c.Lobby.GetLobbyId());
			Assert.Equal(1, h.State.UserCount(1));
		}
	}

	[Fact]
	public void AClosedLobbyRefusesTheSessionAndTheJoinEndsWithThatError()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			// The lobby record's state is changed before any client connects. The join then fails
			// in the WELRIFEN session layer rather than with a DRADAVIO lobby code, and no lobby
			// is handed out.
			h.State.Lobbies[0].state = 3;
			LobbyHarness.Client c = h.NewClient();
			Assert.Equal(WELRIFEN.ErrorCode.XPNSE_SESSION_JOIN_REJECTED, c.JoinAnonymous(1));
			Assert.Null(c.Lobby);
		}
	}

	[Fact]
	public void JoinByTicketWithUserIdOrUsn()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client byId = h.NewClient();
			// A ticket join may name the user by id or by user number: alice's id resolves to
			// 1001, and bob's number 1002 resolves to the id "bob".
			Assert.Equal(0, byId.Run("Ans_JoinLobby", () => byId.Xlo.GetLobbyManager().Req_JoinLobbyTicket("alice", AliceTicket, AliceTicket.Length, h.Info(1))));
			Assert.Equal(1001ul, byId.Lobby.GetMyLobbyUser().GetUserNo());

			LobbyHarness.Client byUsn = h.NewClient();
			byte[] ticket = Encoding.UTF8.GetBytes("bob-ticket");
			Assert.Equal(0, byUsn.Run("Ans_JoinLobby", () => byUsn.Xlo.GetLobbyManager().Req_JoinLobbyTicket(1002ul, ticket, ticket.Length, h.Info(1))));
			Assert.Equal("bob", byUsn.Lobby.GetMyLobbyUser().GetId());

			LobbyHarness.Client wrong = h.NewClient();
			// Bob's ticket sent with user number 1003 does not match, so the join is refused as an
			// invalid ticket.
			Assert.Equal(ErrorCode.DRADAVIO_LE_INVALID_TICKET, wrong.Run("Ans_JoinLobby", () => wrong.Xlo.GetLobbyManager().Req_JoinLobbyTicket(1003ul, ticket, ticket.Length, h.Info(1))));
		}
	}

	[Fact]
	public void JoinByPasswordAndAWrongPasswordIsRefused()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client c = h.NewClient();
			// A refused password leaves no lobby, and the same client can then join with the right
			// password.
			Assert.Equal(ErrorCode.DRADAVIO_LE_UNAUTHORIZED, c.JoinPassword("alice", "guess"));
			Assert.Null(c.Lobby);
			Assert.Equal(0, c.JoinPassword("alice", "wonderland"));
			Assert.Equal("Alice", c.Lobby.GetMyLobbyUser().GetNick());
			Assert.Equal(1001ul, c.Lobby.GetMyLobbyUser().GetUserNo());
		}
	}

	[Fact]
	public void RestoreAfterADropByTicketOrPasswordGivesTheRoomsBack()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client first = h.Member("alice");
			RoomRecord room = h.Room(5, "Fun");
			// Alice's record, the only member in the state, is put into room 5 so that her drop
			// leaves a restore record naming that room.
			lock (h.State.Gate)
				room.members.Add(h.State.Members.Single());
			// Unlike a leave, Disconnect makes the server keep a restore record; the pump waits
			// for that record.
			first.Lobby.Disconnect();
			Assert.True(h.Pump(() => { lock (h.State.Gate) return h.State.Restores.Count == 1; }));

			LobbyHarness.Client again = h.NewClient();
			Assert.Equal(0, again.Run("Ans_RestoreLobby", () => again.Xlo.GetLobbyManager().Req_RestoreLobbyTicket("alice", AliceTicket, AliceTicket.Length, h.Info(1), null, 0)));
			// The ticket restore returns one room ticket, for room 5 at its room server address.
			Assert.Equal(1, again.RestoreTickets.GetCount());
			Assert.Equal(room.roomId, again.RestoreTickets.At(0).GetRoomId());
			Assert.Equal(room.welrifenAddr, again.RestoreTickets.At(0).GetWELRIFENAddr());

			// The second drop must again leave a single record before the password restore is
			// tried.
			again.Lobby.Disconnect();
			Assert.True(h.Pump(() => { lock (h.State.Gate) return h.State.Restores.Count == 1; }));
			LobbyHarness.Client byPassword = h.NewClient();
			Assert.Equal(0, byPassword.Run("Ans_RestoreLobby", () => byPassword.Xlo.GetLobbyManager().Req_RestoreLobbyPassword("alice", "wonderland", h.Info(1), null, 0)));
			Assert.Equal(1001ul, byPassword.Lobby.GetMyLobbyUser().GetUserNo());

			// nothing to restore for a user that did not drop
			LobbyHarness.Client bob = h.NewClient();
			Assert.Equal(ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER, bob.Run("Ans_RestoreLobby", () => bob.Xlo.GetLobbyManager().Req_RestoreLobbyPassword("bob", "builder", h.Info(1), null, 0)));
		}
	}

	[Fact]
	public void LeaveEndsTheSessionWithoutARestoreRecord()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client c = h.Member("alice");
			// A leave empties lobby 1 and removes it from the manager's list, and unlike
			// Disconnect it leaves no restore record.
			Assert.Equal(0, c.Call("Ans_LeaveLobby", l => l.Req_LeaveLobby()));
			Assert.Equal(0, h.State.UserCount(1));
			Assert.True(h.Pump(() => c.Xlo.GetLobbyManager().GetMyLobbyList().GetCount() == 0));
			lock (h.State.Gate)
				Assert.Empty(h.State.Restores);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SendToLobbyReachesTheOthersOfThatLobby(bool secure)
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			// Three guests share lobby 1 and one is in lobby 2, run once with plain sessions and
			// once with secure ones.
			LobbyHarness.Client a = h.Guest(1, secure), b = h.Guest(1, secure), c = h.Guest(1, secure), other = h.Guest(2, secure);

			byte[] hello = Encoding.UTF8.GetBytes("hello, lobby of seventeen+ bytes");
			Assert.Equal(0, a.Lobby.Req_SendToLobby(hello, hello.Length));
			Assert.True(h.Pump(() => b.Log.Contains("OnReceiveFromLobby") && c.Log.Contains("OnReceiveFromLobby")));
			Assert.Equal(hello, (byte[])b.Result);
			// The extra 100 ms lets any misrouted copy arrive before the sender and the lobby 2
			// guest are checked for none.
			h.Pump(() => false, 100);
			Assert.DoesNotContain("OnReceiveFromLobby", a.Log);
			Assert.DoesNotContain("OnReceiveFromLobby", other.Log);
		}
	}

	[Fact]
	public void SendToOneUser()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.Member("alice"), bob = h.Member("bob");
			byte[] hi = { 1, 2, 3 };
			// 1002 is bob's user number; the push carries alice as the sender and the bytes
			// unchanged.
			Assert.Equal(0, alice.Lobby.Req_SendToLobbyUser(1002ul, hi, hi.Length));
			Assert.True(bob.Got("OnReceiveFromUser"));
			Tuple<ILobbyUser, byte[]> got = (Tuple<ILobbyUser, byte[]>)bob.Result;
			Assert.Equal("alice", got.Item1.GetId());
			Assert.Equal(hi, got.Item2);
		}
	}

	[Fact]
	public void InviteInTheSameLobbyAndToAnother()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.Member("alice"), bob = h.Member("bob"), carol = h.Member("carol", 2);
			h.Room(9, "Party", "secret");

			// The invite push names alice as sender, gives the room's title, and passes the room's
			// password on.
			Assert.Equal(0, alice.Lobby.Req_Invite(9, 1002ul));
			Assert.True(bob.Got("OnInvite"));
			Tuple<ILobbyUser, IRoomInfo, string> invite = (Tuple<ILobbyUser, IRoomInfo, string>)bob.Result;
			Assert.Equal(1001ul, invite.Item1.GetUserNo());
			Assert.Equal("Party", invite.Item2.GetRoomTitle());
			Assert.Equal("secret", invite.Item3);

			// Carol, 1003, is in lobby 2, so her push carries the inviter's lobby id 1 along with
			// room 9.
			Assert.Equal(0, alice.Lobby.Req_InviteToOtherLobbyUser(9, 1003ul, 2, null, 0));
			Assert.True(carol.Got("OnInviteFromOtherLobby"));
			Tuple<ILobbyUser, uint, IRoomInfo, string> other = (Tuple<ILobbyUser, uint, IRoomInfo, string>)carol.Result;
			Assert.Equal(1u, other.Item2);
			Assert.Equal(9u, other.Item3.GetRoomNo());
		}
	}
}
