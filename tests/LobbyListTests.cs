/*
 * Checks the room and user queries of a lobby: one-shot counts and pages, and realtime lists that
 * the server keeps updating until they are released. Each test seeds rooms with h.Room or users
 * with the join helpers. It then issues a request through Call, which returns the answer's error
 * code and leaves the payload in Result. Realtime pushes are read from the client's Log.
 */
using System;
using System.Linq;
using DRADAVIO.Client;
using Servers;
using Xunit;

// Counts, lists and realtime views of the rooms and users of a lobby, computed by the stand-in from its state.
public class LobbyListTests
{
	/// <summary>
	/// Builds a filter list with one equality test of the flag against value; callers pass 1 to ask
	/// for rooms where the flag holds.
	/// </summary>
	static IRoomInfoFilterList Rooms(ILobby lobby, RoomInfoFilter flag, long value)
	{
		IRoomInfoFilterList filters = lobby.CreateIRoomInfoFilterList();
		filters.AddFilter(flag, RoomInfoComparison.RIC_EQUAL, value);
		return filters;
	}

	/// <summary>
	/// Reads indexes 0 to GetCount()-1 in order, so the array keeps the server's sort order.
	/// </summary>
	static uint[] RoomNos(IRoomInfoList list) => Enumerable.Range(0, list.GetCount()).Select(i => list.At(i).GetRoomNo()).ToArray();
	static string[] UserIds(ILobbyUserList list) => Enumerable.Range(0, list.GetCount()).Select(i => list.At(i).GetId()).ToArray();

	[Fact]
	public void RoomCountWithFilters()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client c = h.Guest(1);
			// Room 2 has a password, room 3 is closed and room 4 is in lobby 2, so lobby 1 holds
			// three rooms, two of them open.
			h.Room(1, "open");
			h.Room(2, "locked", "pw");
			RoomRecord closed = h.Room(3, "closed");
			closed.roomState = (uint)ROOMSTATE.RS_CLOSE;
			h.Room(4, "elsewhere", lobbyId: 2);

			// A null filter list counts every room of lobby 1, including the closed one.
			Assert.Equal(0, c.Call("Ans_GetTotalRoomInfoCount", l => l.Req_GetTotalRoomInfoCount(null)));
			Assert.Equal(3, c.Result);
			Assert.Equal(0, c.Call("Ans_GetTotalRoomInfoCount", l => l.Req_GetTotalRoomInfoCount(Rooms(l, RoomInfoFilter.RIF_HASPASSWORD, 1))));
			Assert.Equal(1, c.Result);
			// The open filter drops closed room 3 and keeps rooms 1 and 2, so the locked room
			// counts as open.
			Assert.Equal(0, c.Call("Ans_GetTotalRoomInfoCount", l => l.Req_GetTotalRoomInfoCount(Rooms(l, RoomInfoFilter.RIF_OPEN, 1))));
			Assert.Equal(2, c.Result);
		}
	}

	[Fact]
	public void RoomListWithFilterSortFromAndCount()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client c = h.Guest(1);
			foreach (uint no in new uint[] { 3, 1, 4, 2, 5 })
				h.Room(no, "room " + no, no == 4 ? "pw" : "");

			// Only room 4 has a password, so the filter leaves 1, 2, 3 and 5. Descending order
			// gives 5, 3, 2, 1, and a page starting at 1 with count 2 yields 3 and 2. The start
			// index is therefore zero-based and applied after filtering and sorting.
			Assert.Equal(0, c.Call("Ans_GetRoomInfoList", l => l.Req_GetRoomInfoList(1, 2, RoomInfoSort.RIS_ROOMNO_DESCEND, Rooms(l, RoomInfoFilter.RIF_NON_HASPASSWORD, 1))));
			Assert.Equal(new uint[] { 3, 2 }, RoomNos((IRoomInfoList)c.Result));
			Assert.Equal("room 3", ((IRoomInfoList)c.Result).At(0).GetRoomTitle());
		}
	}

	[Fact]
	public void RealtimeRoomListGetsAddUpdateRemoveUntilReleased()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client c = h.Guest(1);
			RoomRecord two = h.Room(2, "two");
			// The id 7 names this list for the later GetRealtimeRoomInfoList and release calls.
			Assert.Equal(0, c.Call("Ans_RealtimeRoomInfoList", l => l.Req_RealtimeRoomInfoList(7, 0, 10, RoomInfoSort.RIS_ROOMNO_ASCEND, null)));
			Assert.Equal(new uint[] { 2 }, RoomNos((IRoomInfoList)c.Result));

			RoomRecord one = h.Room(1, "one");
			// Room 1 sorts ahead of room 2, so it is added at position 0 and moves room 2 to
			// position 1, where room 2's update is then reported.
			Assert.True(c.Got("OnAddRoomInfo 0 1"));
			two.title = "two!";
			h.State.UpdateRoom(two);
			Assert.True(c.Got("OnUpdateRoomInfo 1 2"));
			h.State.CloseRoom(one);
			Assert.True(c.Got("OnRemoveRoomInfo 1"));
			IRoomInfoList held = c.Lobby.GetRealtimeRoomInfoList(7);
			Assert.Equal(new uint[] { 2 }, RoomNos(held));
			Assert.Equal("two!", held.At(0).GetRoomTitle());

			// The 100 ms pump lets the release take effect before the log length is taken, and the
			// 200 ms after adding room 3 gives any stray push time to arrive.
			Assert.Equal(0, c.Lobby.Req_ReleaseRoomInfoList(7));
			h.Pump(() => false, 100);
			int pushes = c.Log.Count;
			h.Room(3, "three");
			h.Pump(() => false, 200);
			Assert.Equal(pushes, c.Log.Count);
		}
	}

	[Fact]
	public void UserCountWithFilters()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.Member("alice"), bob = h.Member("bob"), carol = h.Member("carol");

			ILobbyUserFilterList women = alice.Lobby.CreateILobbyUserFilterList();
			women.AddFilter(LobbyUserFilter.LUF_FEMALE, LobbyUserComparison.LUC_EQUAL, 1);
			// The expected counts of 2 depend on the profiles of the three joined members; bob and
			// carol are joined only so that they are counted. The count comes back unsigned.
			Assert.Equal(0, alice.Call("Ans_GetTotalLobbyUserCount", l => l.Req_GetTotalLobbyUserCount(women)));
			Assert.Equal(2u, alice.Result);
			ILobbyUserFilterList over30 = alice.Lobby.CreateILobbyUserFilterList();
			over30.AddFilter(LobbyUserFilter.LUF_AGE, LobbyUserComparison.LUC_GREATER, 30);
			Assert.Equal(0, alice.Call("Ans_GetTotalLobbyUserCount", l => l.Req_GetTotalLobbyUserCount(over30)));
			Assert.Equal(2u, alice.Result);
		}
	}

	[Fact]
	public void UserListSortedFromAndCount()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.Member("alice"), bob = h.Member("bob"), carol = h.Member("carol");
			// Members join as alice, bob, carol, so newest first is carol, bob, alice, and a page
			// of two stops at bob.
			Assert.Equal(0, alice.Call("Ans_GetLobbyUserList", l => l.Req_GetLobbyUserList(0, 2, LobbyUserSort.LUS_JOINTIME_DESCEND, null)));
			Assert.Equal(new[] { "carol", "bob" }, UserIds((ILobbyUserList)alice.Result));
		}
	}

	[Fact]
	public void RealtimeUserListGetsJoinsAndLeavesUntilReleased()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client alice = h.NewClient(), bob = h.NewClient(), carol = h.NewClient();
			Assert.Equal(0, alice.JoinPassword("alice", "wonderland"));
			// The answer comes to Ans_GetRealtimeLobbyUserList even though the request is
			// Req_RealtimeLobbyUserList.
			Assert.Equal(0, alice.Call("Ans_GetRealtimeLobbyUserList", l => l.Req_RealtimeLobbyUserList(3, 0, 10, LobbyUserSort.LUS_JOINTIME_ASCEND, null)));
			Assert.Equal(new[] { "alice" }, UserIds((ILobbyUserList)alice.Result));

			Assert.Equal(0, bob.JoinPassword("bob", "builder"));
			// Bob joins after alice, so ascending join time puts him at position 1.
			Assert.True(alice.Got("OnAddLobbyUser 1 bob"));
			Assert.Equal(0, bob.Call("Ans_LeaveLobby", l => l.Req_LeaveLobby()));
			Assert.True(alice.Got("OnRemoveLobbyUser bob"));
			Assert.Equal(new[] { "alice" }, UserIds(alice.Lobby.GetRealtimeLobbyUserList(3)));

			Assert.Equal(0, alice.Lobby.Req_ReleaseLobbyUserList(3));
			// Pumping around carol's join gives any stray push time to arrive, so the missing add
			// event shows that the release took effect.
			h.Pump(() => false, 100);
			Assert.Equal(0, carol.JoinPassword("carol", "carol"));
			h.Pump(() => false, 200);
			Assert.DoesNotContain("OnAddLobbyUser 1 carol", alice.Log);
		}
	}
}
