// Stand-in for the game's room server: WELRIFEN/XRPC on loopback, answers the XR_* calls with the project's
// argument classes, routes XRP_Send_1 between the members of a room (RouteMsg) and sends the XRC_* pushes.
// A room is created under the number of a lobby's create ticket; a user joins with its lobby user token.
// A member whose connection drops keeps its place for restoreMs (the restore ticket's validity).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DRADAVIO.Client;
using DRADAVIO.Client._XRPCArgs;

namespace Servers
{
	public sealed class RoomServer : WelrifenHost
	{
		// Network status of a member in XRC_NotifyNetworkStatus_1.
		public const int Connected = 0;
		public const int Dropped = 1;

		private sealed class Member
		{
			public LobbyMember user;
			public RoomRecord room;
			public Connection connection;
			public uint welrifenId;
			public System.Threading.Timer expiry;
		}

		private readonly RoomServerSettings settings_;
		private readonly List<Member> members_ = new List<Member>();

		public RoomServer(ServerState state, RoomServerSettings settings) : base(state, (int)settings.port)
		{
			settings_ = settings;
			settings.port = (uint)Port;
			On<ReqArg_XR_CreateRoom_1>("XR_CreateRoom_1", CreateRoom);
			On<ReqArg_XR_JoinRoom_1>("XR_JoinRoom_1", JoinRoom);
			On<ReqArg_XR_RestoreSession_1>("XR_RestoreSession_1", Restore);
			On<ReqArg_XR_LeaveRoom_1>("XR_LeaveRoom_1", (c, a) => new AnsArg_XR_LeaveRoom_1 { errCode = Remove(Of(c), null) ? ErrorCode.DRADAVIO_SUCCESS : ErrorCode.DRADAVIO_RE_CANNOT_FIND_USER });
			On<ReqArg_XR_Send_1>("XR_Send_1", SendToRoom);
			On<ReqArg_XR_SetRoomProperty_1>("XR_SetRoomProperty_1", SetProperty);
			On<ReqArg_XR_SetRoomPassword_1>("XR_SetRoomPassword_1", SetPassword);
			On<ReqArg_XR_Alive_1>("XR_Alive_1", (c, a) => new AnsArg_XR_Alive_1());
			On<ReqArg_XR_Alive_2>("XR_Alive_2", (c, a) => { c.Push("XRC_Alive_1", null, 0); return null; });
		}

		public string Address => "WELRIFEN:/p=XTCP;ip=" + settings_.address + ";port=" + Port;

		private Member Of(Connection c)
		{
			Member m = c.Session as Member;
			return m != null && members_.Contains(m) ? m : null;
		}

		private IEnumerable<Member> Others(Member m) => members_.Where(x => x.room == m.room && x != m && x.connection != null);

		private XRPC.IMessage CreateRoom(Connection c, ReqArg_XR_CreateRoom_1 a)
		{
			AnsArg_XR_CreateRoom_1 ans = new AnsArg_XR_CreateRoom_1();
			if (!state_.Lobbies.Any(l => l.lobbyId == a.lobbyID) || !state_.TakeRoomNo(a.roomNo))
			{
				ans.errCode = ErrorCode.DRADAVIO_RE_NO_AUTHORIZATION;
				return ans;
			}
			RoomRecord room = state_.OpenRoom(a.lobbyID, a.roomNo, a.roomTitle, a.roomPassword, a.maxUsers, Address);
			c.Session = room;
			ans.roomNo = room.roomNo;
			ans.roomId = room.roomId;
			ans.roomWelrifenAddr = Address;
			return ans;
		}

		private XRPC.IMessage JoinRoom(Connection c, ReqArg_XR_JoinRoom_1 a)
		{
			LobbyMember user = state_.Members.FirstOrDefault(m => m.token.SequenceEqual(a.lobbyUserToken));
			RoomRecord room = state_.Rooms.FirstOrDefault(r => r.roomId == a.roomId && r.welrifenAddr == Address);
			int err = ErrorCode.DRADAVIO_SUCCESS;
			if (user == null)
				err = ErrorCode.DRADAVIO_RE_INVALID_USERTOKEN;
			else if (room == null || room.lobbyId != user.lobbyId)
				err = ErrorCode.DRADAVIO_RE_CANNOT_FIND_ROOM;
			else if (room.roomState != (uint)ROOMSTATE.RS_OPEN)
				err = ErrorCode.DRADAVIO_RE_ROOM_CLOSE_STATE;
			else if (room.password.Length > 0 && room.password != a.roomPassword)
				err = ErrorCode.DRADAVIO_RE_INVALID_ROOMPASSWORD;
			else if (room.CurUsers >= room.maxUsers)
				err = ErrorCode.DRADAVIO_RE_NO_AVAILABLE_USERSLOT;
			if (err != ErrorCode.DRADAVIO_SUCCESS)
				return new AnsArg_XR_JoinRoom_1 { errCode = err };

			Member member = new Member { user = user, room = room, connection = c, welrifenId = c.Id };
			c.Session = member;
			foreach (Member m in Others(member))
			{
				m.connection.Push("XRC_JoinRoomUser_1", new Args_XRC_JoinRoomUser_1 { usn = user.usn, userId = user.userId, nick = user.nick, age = user.age,
					gender = user.gender, welrifenId = member.welrifenId, avatarId = user.avatarId, peerIP = "" });
			}
			members_.Add(member);
			room.members.Add(user);
			state_.UpdateRoom(room);
			return RoomAnswer<AnsArg_XR_JoinRoom_1>(member);
		}

		// A member that dropped comes back on a new connection, with the token of its (restored) lobby session.
		private XRPC.IMessage Restore(Connection c, ReqArg_XR_RestoreSession_1 a)
		{
			Member member = members_.FirstOrDefault(m => m.connection == null && m.user.usn == a.usn && m.room.roomId == a.roomId);
			LobbyMember user = state_.Members.FirstOrDefault(m => m.usn == a.usn && m.token.SequenceEqual(a.lobbyUserToken));
			if (member == null)
				return new AnsArg_XR_RestoreSession_1 { errCode = ErrorCode.DRADAVIO_RE_REJECTED_RESTORE_SESSION };
			if (user == null)
				return new AnsArg_XR_RestoreSession_1 { errCode = ErrorCode.DRADAVIO_RE_INVALID_USERTOKEN };
			member.expiry.Dispose();
			member.room.members[member.room.members.IndexOf(member.user)] = user;
			member.user = user;
			member.connection = c;
			c.Session = member;
			NotifyNetworkStatus(member);
			return RoomAnswer<AnsArg_XR_RestoreSession_1>(member);
		}

		// The join and restore answers have the same fields: the room and its users.
		private T RoomAnswer<T>(Member me) where T : XRPC.IMessage, new()
		{
			RoomRecord r = me.room;
			T ans = LobbyServer.Fill(new T(), new[] { "roomId", "roomNo", "roomTitle", "maxUsers", "hasPassword", "roomState", "gameState", "myusn" },
				r.roomId, r.roomNo, r.title, r.maxUsers, r.password.Length > 0, r.roomState, r.gameState, me.user.usn);
			System.Func<string, IList> list = name => (IList)typeof(T).GetField(name).GetValue(ans);
			foreach (Member m in members_.Where(x => x.room == r))
			{
				list("usnList").Add(m.user.usn); list("userIdList").Add(m.user.userId); list("nickList").Add(m.user.nick); list("ageList").Add(m.user.age);
				list("genderList").Add(m.user.gender); list("welrifenIdList").Add(m.welrifenId); list("p2pWelrifenIdList").Add(0u); list("avatarIdList").Add(m.user.avatarId);
			}
			return ans;
		}

		// A member leaves (or is kicked, or its place expired): the others hear of it; an empty room closes.
		private bool Remove(Member member, Args_XRC_KickRoomUser_1 kick)
		{
			if (member == null)
				return false;
			if (kick != null)
				member.connection?.Push("XRC_KickRoomUser_1", kick);
			members_.Remove(member);
			member.room.members.Remove(member.user);
			foreach (Member m in Others(member))
				m.connection.Push("XRC_LeaveRoomUser_1", new Args_XRC_LeaveRoomUser_1 { usn = member.user.usn });
			if (member.room.members.Count == 0)
				state_.CloseRoom(member.room);
			else
				state_.UpdateRoom(member.room);
			return true;
		}

		// A member's connection dropped without leaving: it keeps its place until the restore ticket runs out.
		internal override void OnClosed(Connection c)
		{
			Member member = Of(c);
			RoomRecord created = c.Session as RoomRecord;
			if (created != null && created.members.Count == 0)
				state_.CloseRoom(created);
			if (member == null || member.connection != c)
				return;
			member.connection = null;
			NotifyNetworkStatus(member);
			member.expiry = new System.Threading.Timer(_ =>
			{
				lock (state_.Gate)
				{
					if (member.connection == null && members_.Contains(member))
						Remove(member, null);
				}
			}, null, settings_.restoreMs, Timeout.Infinite);
		}

		private void NotifyNetworkStatus(Member member)
		{
			Args_XRC_NotifyNetworkStatus_1 push = new Args_XRC_NotifyNetworkStatus_1();
			foreach (Member m in members_.Where(x => x.room == member.room))
			{
				push.userNoList.Add(m.user.usn);
				push.networkStatusList.Add(m.connection != null ? Connected : Dropped);
			}
			foreach (Member m in Others(member))
				m.connection.Push("XRC_NotifyNetworkStatus_1", push);
		}

		private XRPC.IMessage SendToRoom(Connection c, ReqArg_XR_Send_1 a)
		{
			Member sender = Of(c);
			if (sender == null)
				return null;
			foreach (Member m in Others(sender))
			{
				Args_XRC_Send_1 push = new Args_XRC_Send_1();
				push.contentData.AddRange(a.contentData);
				m.connection.Push("XRC_Send_1", push);
			}
			return null;
		}

		// XRP_Send_1 and any other message of one member to another of the same room goes through as it is.
		internal override void OnRoute(Connection from, uint recverId, byte[] payload)
		{
			Member sender = Of(from);
			Member target = sender == null ? null : Others(sender).FirstOrDefault(m => m.welrifenId == recverId);
			if (target != null)
				target.connection.Forward(payload, sender.welrifenId);
		}

		private XRPC.IMessage SetProperty(Connection c, ReqArg_XR_SetRoomProperty_1 a)
		{
			Member member = Of(c);
			if (member == null)
				return new AnsArg_XR_SetRoomProperty_1 { errCode = ErrorCode.DRADAVIO_RE_CANNOT_FIND_USER };
			RoomRecord r = member.room;
			r.title = a.roomTitle;
			r.maxUsers = a.maxUsers;
			r.roomState = a.roomState;
			r.gameState = a.gameState;
			PropertyChanged(member);
			return new AnsArg_XR_SetRoomProperty_1 { roomTitle = r.title, maxUsers = r.maxUsers, roomState = r.roomState, gameState = r.gameState };
		}

		private XRPC.IMessage SetPassword(Connection c, ReqArg_XR_SetRoomPassword_1 a)
		{
			Member member = Of(c);
			if (member == null)
				return new AnsArg_XR_SetRoomPassword_1 { errCode = ErrorCode.DRADAVIO_RE_CANNOT_FIND_USER };
			member.room.password = a.roomPassword ?? "";
			PropertyChanged(member);
			return new AnsArg_XR_SetRoomPassword_1 { hasPassword = member.room.password.Length > 0 };
		}

		private void PropertyChanged(Member member)
		{
			RoomRecord r = member.room;
			foreach (Member m in Others(member))
			{
				m.connection.Push("XRC_UpdateRoomProperty_1", new Args_XRC_UpdateRoomProperty_1 { roomTitle = r.title, maxUsers = r.maxUsers,
					hasPassword = r.password.Length > 0, roomState = r.roomState, gameState = r.gameState });
			}
			state_.UpdateRoom(r);
		}

		// What the operator does (standard input of the program, or tests directly).
		public void Notice(uint lobbyId, string text)
		{
			lock (state_.Gate)
			{
				foreach (Member m in members_.Where(x => x.room.lobbyId == lobbyId && x.connection != null))
					m.connection.Push("XRC_Notice_1", new Args_XRC_Notice_1 { noticeMsg = text });
			}
		}

		public bool Kick(ulong usn, int errCode)
		{
			lock (state_.Gate)
			{
				List<Member> kicked = members_.Where(m => m.user.usn == usn).ToList();
				foreach (Member m in kicked)
					Remove(m, new Args_XRC_KickRoomUser_1 { errCode = errCode });
				return kicked.Count > 0;
			}
		}
	}
}
