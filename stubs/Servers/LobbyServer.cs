// Stand-in for one lobby of the game's lobby server: WELRIFEN/XRPC on loopback, answers the XL_* calls
// with the project's argument classes and sends the XLC_* pushes, all from the shared ServerState.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DRADAVIO.Client;
using DRADAVIO.Client._XRPCArgs;

namespace Servers
{
	public sealed class LobbyServer : WelrifenHost
	{
		private readonly LobbySettings lobby_;

		public LobbyServer(ServerState state, LobbySettings lobby) : base(state, (int)lobby.port)
		{
			lobby_ = lobby;
			lobby.port = (uint)Port;
			On<ReqArg_XL_JoinLobbyAnonymous_1>("XL_JoinLobbyAnonymous_1", JoinAnonymous);
			On<ReqArg_XL_JoinLobbyTicket_1>("XL_JoinLobbyTicket_1", (c, a) => Join(c, a.lobbyId, Account(a.userId, null), a.ticket, null, false));
			On<ReqArg_XL_JoinLobbyTicket_2>("XL_JoinLobbyTicket_2", (c, a) => Join(c, a.lobbyId, Account(null, a.usn), a.ticket, null, false));
			On<ReqArg_XL_JoinLobbyPassword_1>("XL_JoinLobbyPassword_1", (c, a) => Join(c, a.lobbyId, Account(a.userId, null), null, a.password, false));
			On<ReqArg_XL_RestoreLobbyTicket_1>("XL_RestoreLobbyTicket_1", (c, a) => Join(c, a.lobbyId, Account(a.userId, null), a.ticket, null, true));
			On<ReqArg_XL_RestoreLobbyTicket_2>("XL_RestoreLobbyTicket_2", (c, a) => Join(c, a.lobbyId, Account(null, a.usn), a.ticket, null, true));
			On<ReqArg_XL_RestoreLobbyPassword_1>("XL_RestoreLobbyPassword_1", (c, a) => Join(c, a.lobbyId, Account(a.userId, null), null, a.password, true));
			On<ReqArg_XL_LeaveLobby_1>("XL_LeaveLobby_1", Leave);
			On<ReqArg_XL_Send_1>("XL_Send_1", SendToLobby);
			On<ReqArg_XL_SendToUser_1>("XL_SendToUser_1", SendToUser);
			On<ReqArg_XL_InviteToRoom_1>("XL_InviteToRoom_1", Invite);
			On<ReqArg_XL_InviteToRoom_2>("XL_InviteToRoom_2", InviteFromOtherLobby);
			On<ReqArg_XL_GetTotalRoomInfoCount_1>("XL_GetTotalRoomInfoCount_1", RoomCount);
			On<ReqArg_XL_GetRoomInfoList_1>("XL_GetRoomInfoList_1", RoomList);
			On<ReqArg_XL_ReleaseRoomInfoList_1>("XL_ReleaseRoomInfoList_1", (c, a) => { Member(c)?.roomViews.Remove(a.roomViewId); return null; });
			On<ReqArg_XL_GetTotalLobbyUserCount_1>("XL_GetTotalLobbyUserCount_1", UserCount);
			On<ReqArg_XL_GetLobbyUserList_1>("XL_GetLobbyUserList_1", UserList);
			On<ReqArg_XL_ReleaseLobbyUserList_1>("XL_ReleaseLobbyUserList_1", (c, a) => { Member(c)?.userViews.Remove(a.userViewId); return null; });
			On<ReqArg_XL_RequestRoomServerToCreateRoom_1>("XL_RequestRoomServerToCreateRoom_1", TicketToCreateRoom);
			On<ReqArg_XL_RequestRoomServerToJoinRoom_1>("XL_RequestRoomServerToJoinRoom_1", TicketToJoinRoom);
			On<ReqArg_XL_RequestRoomServerToJoinRoomRandomly_1>("XL_RequestRoomServerToJoinRoomRandomly_1",
				(c, a) => TicketToJoinRoomAuto(c, a.roomFilterList, a.compareModeList, a.compareValueList, false));
			On<ReqArg_XL_RequestRoomServerToJoinRoomRandomly_2>("XL_RequestRoomServerToJoinRoomRandomly_2",
				(c, a) => TicketToJoinRoomAuto(c, a.roomFilterList, a.compareModeList, a.compareValueList, true));
			On<ReqArg_XL_Alive_1>("XL_Alive_1", (c, a) => new AnsArg_XL_Alive_1());
			On<ReqArg_XL_Alive_1>("XL_Alive_2", (c, a) => { c.Push("XLC_Alive_1", null, 0); return null; });
			state.Changed += RefreshViews;
		}

		// A lobby whose state is above 2 (the ones the client's lobby list leaves out) refuses sessions.
		internal override bool TakesSessions => lobby_.state <= 2;

		// A user that drops without leaving can restore its session.
		internal override void OnClosed(Connection c)
		{
			LobbyMember member = Member(c);
			if (member == null)
				return;
			if (!member.left && !member.anonymous)
			{
				state_.Restores.RemoveAll(r => r.usn == member.usn);
				state_.Restores.Add(new RestoreRecord { usn = member.usn, lobbyId = member.lobbyId });
			}
			state_.RemoveMember(member);
		}

		private LobbyMember Member(Connection c)
		{
			LobbyMember member = c.Session as LobbyMember;
			return member != null && state_.Members.Contains(member) ? member : null;
		}

		private IEnumerable<LobbyMember> MembersHere => state_.Members.Where(m => m.lobbyId == lobby_.lobbyId);
		private IEnumerable<RoomRecord> RoomsHere => state_.Rooms.Where(r => r.lobbyId == lobby_.lobbyId);

		private AccountSettings Account(string userId, ulong? usn)
		{
			return state_.Accounts.FirstOrDefault(a => userId != null ? a.userId == userId : a.usn == usn);
		}

		private int CheckLobby(uint lobbyId)
		{
			if (lobbyId != lobby_.lobbyId)
				return ErrorCode.DRADAVIO_LE_LOBBYID_MISMATCH;
			if (MembersHere.Count() >= lobby_.maxUsers)
				return ErrorCode.DRADAVIO_LE_NO_AVAILABLE_USERSLOT;
			return ErrorCode.DRADAVIO_SUCCESS;
		}

		private LobbyMember Enter(Connection c, LobbyMember member)
		{
			member.lobbyId = lobby_.lobbyId;
			member.token = RandomNumberGenerator.GetBytes(16);
			member.connection = c;
			c.Session = member;
			state_.AddMember(member);
			return member;
		}

		private XRPC.IMessage JoinAnonymous(Connection c, ReqArg_XL_JoinLobbyAnonymous_1 a)
		{
			AnsArg_XL_JoinLobbyAnonymous_1 ans = new AnsArg_XL_JoinLobbyAnonymous_1();
			ans.errCode = CheckLobby(a.lobbyId);
			if (ans.errCode == ErrorCode.DRADAVIO_SUCCESS)
			{
				LobbyMember member = Enter(c, new LobbyMember { usn = state_.NewAnonymousUsn(), anonymous = true });
				ans.lobbyId = lobby_.lobbyId;
				ans.lobbyName = lobby_.lobbyName;
				ans.lobbyUserToken.AddRange(member.token);
			}
			return ans;
		}

		// Join or restore by ticket or password; the answers of the three joins and of the two restores have the same fields.
		private XRPC.IMessage Join(Connection c, uint lobbyId, AccountSettings account, List<byte> ticket, string password, bool restore)
		{
			int err = CheckLobby(lobbyId);
			if (err == ErrorCode.DRADAVIO_SUCCESS && account == null)
				err = ErrorCode.DRADAVIO_LE_INVALID_USER_ID;
			else if (err == ErrorCode.DRADAVIO_SUCCESS && ticket != null && !ticket.SequenceEqual(Encoding.UTF8.GetBytes(account.ticket)))
				err = ErrorCode.DRADAVIO_LE_INVALID_TICKET;
			else if (err == ErrorCode.DRADAVIO_SUCCESS && password != null && password != account.password)
				err = ErrorCode.DRADAVIO_LE_UNAUTHORIZED;
			else if (err == ErrorCode.DRADAVIO_SUCCESS && state_.Members.Any(m => m.usn == account.usn))
				err = ErrorCode.DRADAVIO_LE_USER_ALREADY_EXIST;
			else if (err == ErrorCode.DRADAVIO_SUCCESS && restore && !state_.Restores.Any(r => r.usn == account.usn && r.lobbyId == lobbyId))
				err = ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;

			LobbyMember member = null;
			if (err == ErrorCode.DRADAVIO_SUCCESS)
			{
				member = Enter(c, new LobbyMember { usn = account.usn, userId = account.userId, nick = account.nick, age = account.age,
					gender = account.gender, avatarId = account.avatarId, birthdate = account.birthdate });
			}
			if (!restore)
				return ticket != null ? JoinAnswer<AnsArg_XL_JoinLobbyTicket_1>(err, member, null) : JoinAnswer<AnsArg_XL_JoinLobbyPassword_1>(err, member, null);
			List<RoomRecord> rooms = member == null ? null : RoomsHere.Where(r => r.members.Any(m => m.usn == member.usn)).ToList();
			if (member != null)
				state_.Restores.RemoveAll(r => r.usn == member.usn);
			return ticket != null ? JoinAnswer<AnsArg_XL_RestoreLobbyTicket_1>(err, member, rooms) : JoinAnswer<AnsArg_XL_RestoreLobbyPassword_1>(err, member, rooms);
		}

		// The join and restore answers carry the same lobby and profile fields; a restore adds the rooms.
		private T JoinAnswer<T>(int err, LobbyMember m, List<RoomRecord> rooms) where T : XRPC.IMessage, new()
		{
			T ans = new T();
			Set(ans, "errCode", err);
			if (m == null)
				return ans;
			Set(ans, "lobbyId", lobby_.lobbyId);
			Set(ans, "lobbyName", lobby_.lobbyName);
			((List<byte>)typeof(T).GetField("lobbyUserToken").GetValue(ans)).AddRange(m.token);
			Set(ans, "usn", m.usn);
			Set(ans, "userId", m.userId);
			Set(ans, "nick", m.nick);
			Set(ans, "age", m.age);
			Set(ans, "gender", m.gender);
			Set(ans, "avatarId", m.avatarId);
			Set(ans, "birthdate", m.birthdate);
			if (rooms != null)
			{
				((List<uint>)typeof(T).GetField("roomIdList").GetValue(ans)).AddRange(rooms.Select(r => r.roomId));
				((List<string>)typeof(T).GetField("roomServerWelrifenAddrList").GetValue(ans)).AddRange(rooms.Select(r => r.welrifenAddr));
				((List<byte>)typeof(T).GetField("roomSessionTypeList").GetValue(ans)).AddRange(rooms.Select(r => (byte)0));
			}
			return ans;
		}

		internal static void Set(object message, string field, object value)
		{
			message.GetType().GetField(field).SetValue(message, value);
		}

		private XRPC.IMessage Leave(Connection c, ReqArg_XL_LeaveLobby_1 a)
		{
			AnsArg_XL_LeaveLobby_1 ans = new AnsArg_XL_LeaveLobby_1();
			LobbyMember member = Member(c);
			if (member == null)
			{
				ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;
				return ans;
			}
			member.left = true;
			state_.RemoveMember(member);
			return ans;
		}

		private XRPC.IMessage SendToLobby(Connection c, ReqArg_XL_Send_1 a)
		{
			LobbyMember sender = Member(c);
			if (sender == null)
				return null;
			foreach (LobbyMember m in MembersHere.Where(m => m != sender).ToList())
			{
				Args_XLC_Send_1 push = new Args_XLC_Send_1();
				push.contentData.AddRange(a.contentData);
				m.connection.Push("XLC_Send_1", push);
			}
			return null;
		}

		private XRPC.IMessage SendToUser(Connection c, ReqArg_XL_SendToUser_1 a)
		{
			LobbyMember sender = Member(c);
			LobbyMember target = MembersHere.FirstOrDefault(m => m.usn == a.usn);
			if (sender == null || target == null)
				return null;
			Args_XLC_SendFromUser_1 push = new Args_XLC_SendFromUser_1();
			push.usn = sender.usn; push.userId = sender.userId; push.nick = sender.nick; push.age = sender.age; push.gender = sender.gender; push.avatarId = sender.avatarId;
			push.contentData.AddRange(a.contentData);
			target.connection.Push("XLC_SendFromUser_1", push);
			return null;
		}

		private XRPC.IMessage Invite(Connection c, ReqArg_XL_InviteToRoom_1 a)
		{
			LobbyMember sender = Member(c);
			LobbyMember target = MembersHere.FirstOrDefault(m => m.usn == a.usn);
			RoomRecord room = RoomsHere.FirstOrDefault(r => r.roomNo == a.roomNo);
			if (sender == null || target == null || room == null)
				return null;
			Args_XLC_InviteToRoom_1 push = new Args_XLC_InviteToRoom_1();
			push.usn = sender.usn; push.userId = sender.userId; push.nick = sender.nick; push.age = sender.age; push.gender = sender.gender; push.avatarId = sender.avatarId;
			push.roomNo = room.roomNo; push.title = room.title; push.hasPassword = room.password.Length > 0; push.curUsers = room.CurUsers;
			push.curMales = room.CurMales; push.curFemales = room.CurFemales; push.maxUsers = room.maxUsers; push.roomState = room.roomState;
			push.gameState = room.gameState; push.creationTime = room.creationTime; push.password = room.password;
			push.contentData.AddRange(a.contentData);
			target.connection.Push("XLC_InviteToRoom_1", push);
			return null;
		}

		private XRPC.IMessage InviteFromOtherLobby(Connection c, ReqArg_XL_InviteToRoom_2 a)
		{
			LobbyMember sender = Member(c);
			LobbyMember target = state_.Members.FirstOrDefault(m => m.usn == a.usn && m.lobbyId == a.lobbyId);
			RoomRecord room = RoomsHere.FirstOrDefault(r => r.roomNo == a.roomNo);
			if (sender == null || target == null || room == null)
				return null;
			Args_XLC_InviteToRoom_2 push = new Args_XLC_InviteToRoom_2();
			push.lobbyId = lobby_.lobbyId; push.lobbyType = lobby_.lobbyType; push.gameNo = lobby_.gameNo; push.channelGroupId = lobby_.channelGroupId;
			push.usn = sender.usn; push.userId = sender.userId; push.nick = sender.nick; push.age = sender.age; push.gender = sender.gender; push.avatarId = sender.avatarId;
			push.roomNo = room.roomNo; push.title = room.title; push.curUsers = room.CurUsers; push.curMales = room.CurMales; push.curFemales = room.CurFemales;
			push.maxUsers = room.maxUsers; push.roomState = room.roomState; push.gameState = room.gameState; push.password = room.password;
			push.contentData.AddRange(a.contentData);
			target.connection.Push("XLC_InviteToRoom_2", push);
			return null;
		}

		// Room filters: open, closed, standby, running, has a password, has none, available to join.
		private static long RoomAttribute(RoomRecord r, uint flag)
		{
			switch ((RoomInfoFilter)flag)
			{
				case RoomInfoFilter.RIF_OPEN: return r.roomState == (uint)ROOMSTATE.RS_OPEN ? 1 : 0;
				case RoomInfoFilter.RIF_CLOSE: return r.roomState == (uint)ROOMSTATE.RS_CLOSE ? 1 : 0;
				case RoomInfoFilter.RIF_STANDBY: return r.gameState == (uint)GAMESTATE.GS_STANDBY ? 1 : 0;
				case RoomInfoFilter.RIF_RUNNING: return r.gameState == (uint)GAMESTATE.GS_RUNNING ? 1 : 0;
				case RoomInfoFilter.RIF_HASPASSWORD: return r.password.Length > 0 ? 1 : 0;
				case RoomInfoFilter.RIF_NON_HASPASSWORD: return r.password.Length == 0 ? 1 : 0;
				case RoomInfoFilter.RIF_AVAILABLETOJOIN: return r.Available ? 1 : 0;
			}
			return 0;
		}

		private static Comparison<RoomRecord> RoomSort(uint flag)
		{
			switch ((RoomInfoSort)flag)
			{
				case RoomInfoSort.RIS_ROOMNO_DESCEND: return (x, y) => y.roomNo.CompareTo(x.roomNo);
				case RoomInfoSort.RIS_CREATETIME_ASCEND: return (x, y) => x.creationTime != y.creationTime ? x.creationTime.CompareTo(y.creationTime) : x.roomId.CompareTo(y.roomId);
				case RoomInfoSort.RIS_CREATETIME_DESCEND: return (x, y) => x.creationTime != y.creationTime ? y.creationTime.CompareTo(x.creationTime) : y.roomId.CompareTo(x.roomId);
				case RoomInfoSort.RIS_MATCH_QUALITY: return (x, y) => x.CurUsers != y.CurUsers ? y.CurUsers.CompareTo(x.CurUsers) : x.roomNo.CompareTo(y.roomNo);
			}
			return (x, y) => x.roomNo.CompareTo(y.roomNo);
		}

		private static long UserAttribute(LobbyMember m, uint flag)
		{
			switch ((LobbyUserFilter)flag)
			{
				case LobbyUserFilter.LUF_AGE: return m.age;
				case LobbyUserFilter.LUF_MALE: return m.gender == ServerState.Male ? 1 : 0;
				case LobbyUserFilter.LUF_FEMALE: return m.gender == ServerState.Female ? 1 : 0;
				case LobbyUserFilter.LUF_NORMALSESSION: return 1;
			}
			return 0;
		}

		private static Comparison<LobbyMember> UserSort(uint flag)
		{
			if ((LobbyUserSort)flag == LobbyUserSort.LUS_JOINTIME_DESCEND)
				return (x, y) => y.joinOrder.CompareTo(x.joinOrder);
			return (x, y) => x.joinOrder.CompareTo(y.joinOrder);
		}

		private static string RoomSignature(RoomRecord r)
		{
			return r.title + "|" + r.password + "|" + r.CurUsers + "|" + r.CurMales + "|" + r.CurFemales + "|" + r.maxUsers + "|" + r.roomState + "|" + r.gameState;
		}

		private static string UserSignature(LobbyMember m)
		{
			return m.nick + "|" + m.age + "|" + m.gender + "|" + m.avatarId;
		}

		private XRPC.IMessage RoomCount(Connection c, ReqArg_XL_GetTotalRoomInfoCount_1 a)
		{
			AnsArg_XL_GetTotalRoomInfoCount_1 ans = new AnsArg_XL_GetTotalRoomInfoCount_1();
			Func<RoomRecord, bool> filter = ListView<RoomRecord>.Filters(a.roomFilterFlagList, a.compareModeList, a.compareValueList, RoomAttribute);
			ans.rooms = (uint)RoomsHere.Count(filter);
			return ans;
		}

		private XRPC.IMessage RoomList(Connection c, ReqArg_XL_GetRoomInfoList_1 a)
		{
			ListView<RoomRecord> view = new ListView<RoomRecord> { id = a.roomViewId, from = a.fromIndex, count = a.count, sort = RoomSort(a.roomSortFlag),
				filter = ListView<RoomRecord>.Filters(a.roomFilterList, a.compareModeList, a.compareValueList, RoomAttribute), signature = RoomSignature };
			List<RoomRecord> rooms = Open(a.notifying ? Member(c)?.roomViews : null, view, RoomsHere);
			AnsArg_XL_GetRoomInfoList_1 ans = new AnsArg_XL_GetRoomInfoList_1();
			ans.roomViewId = a.roomViewId;
			ans.fromIndex = a.fromIndex;
			foreach (RoomRecord r in rooms)
			{
				ans.roomIdList.Add(r.roomId); ans.roomNoList.Add(r.roomNo); ans.titleList.Add(r.title); ans.hasPasswordList.Add(r.password.Length > 0);
				ans.curUsersList.Add(r.CurUsers); ans.curMalesList.Add(r.CurMales); ans.curFemalesList.Add(r.CurFemales); ans.maxUsersList.Add(r.maxUsers);
				ans.roomStateList.Add(r.roomState); ans.gameStateList.Add(r.gameState); ans.creationTimeList.Add(r.creationTime);
			}
			return ans;
		}

		private XRPC.IMessage UserCount(Connection c, ReqArg_XL_GetTotalLobbyUserCount_1 a)
		{
			AnsArg_XL_GetTotalLobbyUserCount_1 ans = new AnsArg_XL_GetTotalLobbyUserCount_1();
			ans.users = (uint)MembersHere.Count(ListView<LobbyMember>.Filters(a.lobbyUserFilterFlagList, a.compareModeList, a.compareValueList, UserAttribute));
			return ans;
		}

		private XRPC.IMessage UserList(Connection c, ReqArg_XL_GetLobbyUserList_1 a)
		{
			ListView<LobbyMember> view = new ListView<LobbyMember> { id = a.userViewId, from = a.fromIndex, count = a.count, sort = UserSort(a.lobbyUserSortFlag),
				filter = ListView<LobbyMember>.Filters(a.lobbyUserFilterFlagList, a.compareModeList, a.compareValueList, UserAttribute), signature = UserSignature };
			List<LobbyMember> users = Open(a.notifying ? Member(c)?.userViews : null, view, MembersHere);
			AnsArg_XL_GetLobbyUserList_1 ans = new AnsArg_XL_GetLobbyUserList_1();
			ans.userViewId = a.userViewId;
			ans.fromIndex = a.fromIndex;
			foreach (LobbyMember m in users)
			{
				ans.usnList.Add(m.usn); ans.userIdList.Add(m.userId); ans.nickList.Add(m.nick);
				ans.ageList.Add(m.age); ans.genderList.Add(m.gender); ans.avatarIdList.Add(m.avatarId);
			}
			return ans;
		}

		// The view's list now; a realtime view is kept (under its id) with what the client got.
		private static List<T> Open<T>(Dictionary<uint, ListView<T>> realtimeViews, ListView<T> view, IEnumerable<T> all) where T : class
		{
			List<T> shown = view.Compute(all);
			if (realtimeViews != null)
			{
				view.Hold(shown);
				realtimeViews[view.id] = view;
			}
			return shown;
		}

		// After any change of users or rooms: each realtime view of this lobby's users gets the differences.
		private void RefreshViews()
		{
			foreach (LobbyMember m in MembersHere.ToList())
			{
				foreach (ListView<RoomRecord> view in m.roomViews.Values)
				{
					view.Refresh(RoomsHere,
						r => m.connection.Push("XLC_RemoveRoomInfo_1", new Args_XLC_RemoveRoomInfo_1 { roomViewId = view.id, roomNo = r.roomNo }),
						(r, i) => m.connection.Push("XLC_AddRoomInfo_1", RoomPush<Args_XLC_AddRoomInfo_1>(view.id, (uint)i, r)),
						(r, i) => m.connection.Push("XLC_UpdateRoomInfo_1", RoomPush<Args_XLC_UpdateRoomInfo_1>(view.id, (uint)i, r)));
				}
				foreach (ListView<LobbyMember> view in m.userViews.Values)
				{
					view.Refresh(MembersHere,
						u => m.connection.Push("XLC_RemoveLobbyUser_1", new Args_XLC_RemoveLobbyUser_1 { userViewId = view.id, usn = u.usn }),
						(u, i) => m.connection.Push("XLC_AddLobbyUser_1", UserPush<Args_XLC_AddLobbyUser_1>(view.id, (uint)i, u)),
						(u, i) => m.connection.Push("XLC_UpdateLobbyUser_1", UserPush<Args_XLC_UpdateLobbyUser_1>(view.id, (uint)i, u)));
				}
			}
		}

		// The add and update pushes carry the same fields.
		private static T RoomPush<T>(uint viewId, uint position, RoomRecord r) where T : XRPC.IMessage, new()
		{
			return Fill(new T(), new[] { "roomViewId", "position", "roomId", "roomNo", "title", "hasPassword", "curUsers", "curMales", "curFemales", "maxUsers", "roomState", "gameState", "creationTime" },
				viewId, position, r.roomId, r.roomNo, r.title, r.password.Length > 0, r.CurUsers, r.CurMales, r.CurFemales, r.maxUsers, r.roomState, r.gameState, r.creationTime);
		}

		private static T UserPush<T>(uint viewId, uint position, LobbyMember m) where T : XRPC.IMessage, new()
		{
			return Fill(new T(), new[] { "userViewId", "position", "usn", "userId", "nick", "age", "gender", "avatarId" },
				viewId, position, m.usn, m.userId, m.nick, m.age, m.gender, m.avatarId);
		}

		internal static T Fill<T>(T message, string[] fields, params object[] values)
		{
			for (int i = 0; i < fields.Length; i++)
				Set(message, fields[i], values[i]);
			return message;
		}

		private XRPC.IMessage TicketToCreateRoom(Connection c, ReqArg_XL_RequestRoomServerToCreateRoom_1 a)
		{
			AnsArg_XL_RequestRoomServerToCreateRoom_1 ans = new AnsArg_XL_RequestRoomServerToCreateRoom_1();
			LobbyMember member = Member(c);
			string address = state_.RoomServerAddress();
			if (member == null)
				ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;
			else if (member.anonymous)
				ans.errCode = ErrorCode.DRADAVIO_LE_ANONYMOUS_CREATEROOM;
			else if (address == null)
				ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_ROOMSERVER;
			else
			{
				ans.roomNo = state_.NewRoomNo();
				ans.roomServerWelrifenAddr = address;
			}
			return ans;
		}

		private int CheckJoiner(Connection c)
		{
			LobbyMember member = Member(c);
			if (member == null)
				return ErrorCode.DRADAVIO_LE_CANNOT_FIND_USER;
			if (member.anonymous)
				return ErrorCode.DRADAVIO_LE_ANONYMOUS_JOINROOM;
			return ErrorCode.DRADAVIO_SUCCESS;
		}

		private XRPC.IMessage TicketToJoinRoom(Connection c, ReqArg_XL_RequestRoomServerToJoinRoom_1 a)
		{
			AnsArg_XL_RequestRoomServerToJoinRoom_1 ans = new AnsArg_XL_RequestRoomServerToJoinRoom_1();
			RoomRecord room = RoomsHere.FirstOrDefault(r => r.roomNo == a.roomNo);
			ans.errCode = CheckJoiner(c);
			if (ans.errCode == ErrorCode.DRADAVIO_SUCCESS && room == null)
				ans.errCode = ErrorCode.DRADAVIO_LE_CANNOT_FIND_ROOM;
			else if (ans.errCode == ErrorCode.DRADAVIO_SUCCESS && room.roomState != (uint)ROOMSTATE.RS_OPEN)
				ans.errCode = ErrorCode.DRADAVIO_LE_ROOM_CLOSE_STATE;
			else if (ans.errCode == ErrorCode.DRADAVIO_SUCCESS && !room.Available)
				ans.errCode = ErrorCode.DRADAVIO_LE_ROOM_IS_NOT_AVAILABLE;
			if (ans.errCode == ErrorCode.DRADAVIO_SUCCESS)
			{
				ans.roomId = room.roomId;
				ans.roomServerWelrifenAddr = room.welrifenAddr;
			}
			return ans;
		}

		// Automatic join: the lowest-numbered open room with a free place and no password that passes the filters;
		// matchmaking: of those, the fullest.
		private XRPC.IMessage TicketToJoinRoomAuto(Connection c, List<uint> flags, List<byte> modes, List<long> values, bool matchMaking)
		{
			AnsArg_XL_RequestRoomServerToJoinRoomRandomly_1 ans = new AnsArg_XL_RequestRoomServerToJoinRoomRandomly_1();
			ans.errCode = CheckJoiner(c);
			if (ans.errCode != ErrorCode.DRADAVIO_SUCCESS)
				return ans;
			List<RoomRecord> rooms = RoomsHere.Where(ListView<RoomRecord>.Filters(flags, modes, values, RoomAttribute)).Where(r => r.Available && r.password.Length == 0).ToList();
			rooms.Sort(RoomSort((uint)(matchMaking ? RoomInfoSort.RIS_MATCH_QUALITY : RoomInfoSort.RIS_ROOMNO_ASCEND)));
			if (rooms.Count == 0)
			{
				ans.errCode = ErrorCode.DRADAVIO_LE_JOINROOMAUTO_FAILED;
				return ans;
			}
			ans.roomId = rooms[0].roomId;
			ans.roomServerWelrifenAddr = rooms[0].welrifenAddr;
			return ans;
		}

		// What the operator does (standard input of the program, or tests directly).
		public void Notice(string text)
		{
			lock (state_.Gate)
			{
				foreach (LobbyMember m in MembersHere.ToList())
					m.connection.Push("XLC_Notice_1", new Args_XLC_Notice_1 { noticeMsg = text });
			}
		}

		public bool Kick(ulong usn, int errCode)
		{
			lock (state_.Gate)
			{
				LobbyMember m = MembersHere.FirstOrDefault(x => x.usn == usn);
				if (m == null)
					return false;
				m.left = true;
				m.connection.Push("XLC_KickLobbyUser_1", new Args_XLC_KickLobbyUser_1 { errCode = errCode });
				state_.RemoveMember(m);
				return true;
			}
		}

		public bool RenewToken(ulong usn)
		{
			lock (state_.Gate)
			{
				LobbyMember m = MembersHere.FirstOrDefault(x => x.usn == usn);
				if (m == null)
					return false;
				m.token = RandomNumberGenerator.GetBytes(16);
				Args_XLC_UpdateLobbyUserToken_1 push = new Args_XLC_UpdateLobbyUserToken_1();
				push.lobbyUserToken.AddRange(m.token);
				m.connection.Push("XLC_UpdateLobbyUserToken_1", push);
				return true;
			}
		}

		public uint LobbyId => lobby_.lobbyId;
	}
}
