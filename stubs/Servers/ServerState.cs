// Stand-in for what the game servers share: the lobbies and accounts of the settings, the users in
// the lobbies, the room registry (the lobby server hands out room numbers, the room server opens and
// updates the rooms) and the records a dropped user restores from. Everything under Gate.
using System;
using System.Collections.Generic;
using System.Linq;
using DRADAVIO.Client;

namespace Servers
{
	public sealed class LobbyMember
	{
		public ulong usn;
		public string userId = "";
		public string nick = "";
		public byte age;
		public byte gender;
		public string avatarId = "";
		public string birthdate = "";
		public bool anonymous;
		public uint lobbyId;
		public long joinOrder;
		public byte[] token;
		public bool left;
		internal Connection connection;
		internal readonly Dictionary<uint, ListView<RoomRecord>> roomViews = new Dictionary<uint, ListView<RoomRecord>>();
		internal readonly Dictionary<uint, ListView<LobbyMember>> userViews = new Dictionary<uint, ListView<LobbyMember>>();
	}

	public sealed class RoomRecord
	{
		public uint lobbyId;
		public uint roomNo;
		public uint roomId;
		public string title = "";
		public string password = "";
		public uint maxUsers;
		public uint roomState = (uint)ROOMSTATE.RS_OPEN;
		public uint gameState;
		public int creationTime;
		public string welrifenAddr = "";
		public readonly List<LobbyMember> members = new List<LobbyMember>();

		public uint CurUsers => (uint)members.Count;
		public uint CurMales => (uint)members.Count(m => m.gender == ServerState.Male);
		public uint CurFemales => (uint)members.Count(m => m.gender == ServerState.Female);
		public bool Available => roomState == (uint)ROOMSTATE.RS_OPEN && CurUsers < maxUsers;
	}

	// What a dropped user (not one who left) gets back with a restore: the lobby and the rooms still holding it.
	public sealed class RestoreRecord
	{
		public ulong usn;
		public uint lobbyId;
	}

	public sealed class ServerState
	{
		public const byte Male = 1;
		public const byte Female = 2;

		public readonly object Gate = new object();
		private ulong nextAnonymousUsn_ = 1UL << 40;
		private long nextJoinOrder_;
		private uint nextRoomNo_ = 1;
		private uint nextRoomId_ = 1;
		private readonly HashSet<uint> handedOut_ = new HashSet<uint>();

		public ServerState(Settings settings)
		{
			Lobbies = settings.lobbies;
			Accounts = settings.accounts;
			RoomServers = settings.roomServers;
		}

		public List<LobbySettings> Lobbies { get; }
		public List<AccountSettings> Accounts { get; }
		public List<RoomServerSettings> RoomServers { get; }
		public List<LobbyMember> Members { get; } = new List<LobbyMember>();
		public List<RoomRecord> Rooms { get; } = new List<RoomRecord>();
		public List<RestoreRecord> Restores { get; } = new List<RestoreRecord>();

		// Told after every change of the users or rooms, under Gate: the lobby servers refresh their realtime views.
		public event Action Changed;

		public int UserCount(uint lobbyId)
		{
			lock (Gate)
				return Members.Count(m => m.lobbyId == lobbyId);
		}

		public int RoomCount(uint lobbyId)
		{
			lock (Gate)
				return Rooms.Count(r => r.lobbyId == lobbyId);
		}

		internal ulong NewAnonymousUsn()
		{
			return nextAnonymousUsn_++;
		}

		internal void AddMember(LobbyMember member)
		{
			member.joinOrder = nextJoinOrder_++;
			Members.Add(member);
			NotifyChanged();
		}

		internal void RemoveMember(LobbyMember member)
		{
			Members.Remove(member);
			NotifyChanged();
		}

		internal uint NewRoomNo()
		{
			handedOut_.Add(nextRoomNo_);
			return nextRoomNo_++;
		}

		// A create ticket's room number holds for one room.
		internal bool TakeRoomNo(uint roomNo)
		{
			return handedOut_.Remove(roomNo);
		}

		// The address a room ticket names: the first room server of the settings.
		internal string RoomServerAddress()
		{
			if (RoomServers.Count == 0)
				return null;
			return "WELRIFEN:/p=XTCP;ip=" + RoomServers[0].address + ";port=" + RoomServers[0].port;
		}

		// The room server opens a room under the number the lobby handed out.
		public RoomRecord OpenRoom(uint lobbyId, uint roomNo, string title, string password, uint maxUsers, string welrifenAddr)
		{
			lock (Gate)
			{
				RoomRecord room = new RoomRecord { lobbyId = lobbyId, roomNo = roomNo, roomId = nextRoomId_++, title = title, password = password ?? "",
					maxUsers = maxUsers, creationTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), welrifenAddr = welrifenAddr };
				Rooms.Add(room);
				NotifyChanged();
				return room;
			}
		}

		// After a room's fields or members changed.
		public void UpdateRoom(RoomRecord room)
		{
			lock (Gate)
				NotifyChanged();
		}

		public void CloseRoom(RoomRecord room)
		{
			lock (Gate)
			{
				Rooms.Remove(room);
				NotifyChanged();
			}
		}

		internal void NotifyChanged()
		{
			Changed?.Invoke();
		}
	}
}
