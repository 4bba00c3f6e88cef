using System;

using DRADAVIO.Client;

namespace DRADAVIO.Client {
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_RECEIVED_FROMLOBBY : EVT_LOBBY {
		/// <summary>
		/// payloadSize is a separate field that nothing here ties to payload.Length; whoever fills
		/// the message must set both, and the same pair recurs in most classes below.
		/// </summary>
		public byte[] payload;
		public int payloadSize;

		/// <summary>
		/// Fixes id to its EventID value so a handler that switches on id can cast the message to
		/// this class; every constructor below does the same for its own id.
		/// </summary>
		public EVT_LOBBY_ON_RECEIVED_FROMLOBBY() : base() {
			this.id = EventID.EVTID_LOBBY_ON_RECEIVED_FROMLOBBY;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_RECEIVED_FROMUSER : EVT_LOBBY {
		public ILobbyUser sender;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_RECEIVED_FROMUSER() : base() {
			this.id = EventID.EVTID_LOBBY_ON_RECEIVED_FROMUSER;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_INVITE : EVT_LOBBY {
		public ILobbyUser invitor;
		public IRoomInfo roomInfo;
		public String roomPassword;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_INVITE() : base() {
			this.id = EventID.EVTID_LOBBY_ON_INVITE;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY : EVT_LOBBY {
		/// <summary>
		/// Carries the EVT_LOBBY_ON_INVITE fields plus lobbyId, lobbyType, gameNo and
		/// channelGroupId. The first two are uint and the last two long, so mind the widths when
		/// copying them.
		/// </summary>
		public ILobbyUser invitor;
		public uint lobbyId;
		public uint lobbyType;
		public long gameNo;
		public long channelGroupId;
		public IRoomInfo roomInfo;
		public String roomPassword;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY() : base() {
			this.id = EventID.EVTID_LOBBY_ON_INVITE_FROMOTHERLOBBY;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_LEAVE_LOBBY : EVT_LOBBY {
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_LEAVE_LOBBY() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_LEAVE_LOBBY;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT : EVT_LOBBY {
		/// <summary>
		/// roomCount is a signed int, while userCount in EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT is
		/// uint.
		/// </summary>
		public int roomCount;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_GET_TOTALROOMINFOCOUNT;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST : EVT_LOBBY {
		public IRoomInfoList roomInfoList;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_REALTIME_ROOMINFOLIST;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_GET_ROOMINFOLIST : EVT_LOBBY {
		public IRoomInfoList roomInfoList;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_GET_ROOMINFOLIST() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_GET_ROOMINFOLIST;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT : EVT_LOBBY {
		public uint userCount;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST : EVT_LOBBY {
		public ILobbyUserList lobbyUserList;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_REALTIME_LOBBYUSERLIST;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_GET_LOBBYUSERLIST : EVT_LOBBY {
		public ILobbyUserList lobbyUserList;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_GET_LOBBYUSERLIST() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_GET_LOBBYUSERLIST;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM : EVT_LOBBY {
		public ICreateRoomTicket createRoomTicket;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_GET_TICKET_TO_CREATEROOM;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM : EVT_LOBBY {
		public IJoinRoomTicket joinRoomTicket;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_GET_TICKET_TO_JOINROOM;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO : EVT_LOBBY {
		public IJoinRoomTicket joinRoomTicket;
		/// <summary>
		/// matchMaking stays false when the sender leaves it unset.
		/// </summary>
		public bool matchMaking;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public class EVT_LOBBY_ANS_CREATE_ROOM : EVT_LOBBY {
		/// <summary>
		/// A create-room answer carries an IJoinRoomTicket, not an ICreateRoomTicket.
		/// </summary>
		public IJoinRoomTicket joinRoomTicket;
		public byte[] payload;
		public int payloadSize;

		/// <summary>
		/// This class and the join and restore answers below are not sealed. A derived constructor
		/// runs after this one and could reassign id, and a switch on id would then no longer reach
		/// this type.
		/// </summary>
		public EVT_LOBBY_ANS_CREATE_ROOM() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_CREATE_ROOM;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public class EVT_LOBBY_ANS_JOIN_ROOM : EVT_LOBBY {
		/// <summary>
		/// EVT_LOBBY itself only holds lobby, so the joined room and its user list travel in these
		/// extra fields.
		/// </summary>
		public IRoom room;
		public IRoomUserList userlist;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_JOIN_ROOM() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_JOIN_ROOM;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public class EVT_LOBBY_ANS_RESTORE_ROOM : EVT_LOBBY {
		public IRoom room;
		public IRoomUserList userlist;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ANS_RESTORE_ROOM() : base() {
			this.id = EventID.EVTID_LOBBY_ANS_RESTORE_ROOM;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_DISCONNECTED : EVT_LOBBY {
		/// <summary>
		/// Carries no payload; only lobby, context and errorCode describe the disconnect.
		/// </summary>
		public EVT_LOBBY_ON_DISCONNECTED() : base() {
			this.id = EventID.EVTID_LOBBY_ON_DISCONNECTED;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_KICKED : EVT_LOBBY {
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_KICKED() : base() {
			this.id = EventID.EVTID_LOBBY_ON_KICKED;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_NOTICE : EVT_LOBBY {
		public String noticeMsg;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_NOTICE() : base() {
			this.id = EventID.EVTID_LOBBY_ON_NOTICE;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_ADD_ROOMINFO : EVT_LOBBY {
		/// <summary>
		/// Add and update events carry both listId and position; the matching remove event carries
		/// listId only.
		/// </summary>
		public uint listId;
		public uint position;
		public IRoomInfo roomInfo;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_ADD_ROOMINFO() : base() {
			this.id = EventID.EVTID_LOBBY_ON_ADD_ROOMINFO;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_UPDATE_ROOMINFO : EVT_LOBBY {
		public uint listId;
		public uint position;
		public IRoomInfo roomInfo;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_UPDATE_ROOMINFO() : base() {
			this.id = EventID.EVTID_LOBBY_ON_UPDATE_ROOMINFO;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_REMOVE_ROOMINFO : EVT_LOBBY {
		/// <summary>
		/// No position here, unlike the add and update events, so only listId and roomInfo identify
		/// the entry.
		/// </summary>
		public uint listId;
		public IRoomInfo roomInfo;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_REMOVE_ROOMINFO() : base() {
			this.id = EventID.EVTID_LOBBY_ON_REMOVE_ROOMINFO;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_ADD_LOBBYUSER : EVT_LOBBY {
		public uint listId;
		public uint position;
		public ILobbyUser lobbyUser;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_ADD_LOBBYUSER() : base() {
			this.id = EventID.EVTID_LOBBY_ON_ADD_LOBBYUSER;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_UPDATE_LOBBYUSER : EVT_LOBBY {
		public uint listId;
		public uint position;
		public ILobbyUser lobbyUser;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_UPDATE_LOBBYUSER() : base() {
			this.id = EventID.EVTID_LOBBY_ON_UPDATE_LOBBYUSER;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby
	/// </summary>
	public sealed class EVT_LOBBY_ON_REMOVE_LOBBYUSER : EVT_LOBBY {
		/// <summary>
		/// As with room removal, only listId and lobbyUser identify the entry; there is no
		/// position.
		/// </summary>
		public uint listId;
		public ILobbyUser lobbyUser;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBY_ON_REMOVE_LOBBYUSER() : base() {
			this.id = EventID.EVTID_LOBBY_ON_REMOVE_LOBBYUSER;
		}
	}
}
