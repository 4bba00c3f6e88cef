namespace DRADAVIO.Client {
	/// <summary>
	/// Event ids follow the same layout as the error codes. The third byte names the source (0x01
	/// for lobby manager, 0x02 for lobby, 0x03 for room) and the low 16 bits number the event, so
	/// 0x020007 &amp; 0xFF0000 equals EVTID_LOBBY. INVALID_ID (-1) is what EventMsg.id holds until
	/// a message constructor overwrites it. Like the error codes these are const, so callers must
	/// be rebuilt when a value changes.
	/// </summary>
	public sealed class EventID {
		/// <summary>
		/// invalid event id
		/// </summary>
		public const int INVALID_ID = (int)(-1);

		#region Lobby Manager Id
		/// <summary>
		/// event id for lobby manager
		/// </summary>
		public const int EVTID_LOBBYMANAGER = (int)(0x010000);
		/// <summary>
		/// Each id below is assigned by the constructor of the EVT_LOBBYMANAGER_* class of the same
		/// name, which is how a handler maps an id back to a message type.
		/// </summary>
		public const int EVTID_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST = (int)(0x010001);
		public const int EVTID_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS = (int)(0x010002);
		public const int EVTID_LOBBYMANAGER_ANS_JOIN_LOBBY = (int)(0x010003);
		public const int EVTID_LOBBYMANAGER_ANS_RESTORE_LOBBY = (int)(0x010004);
		#endregion
		#region Lobby Id
		/// <summary>
		/// event id for lobby
		/// </summary>
		public const int EVTID_LOBBY = (int)(0x020000);
		/// <summary>
		/// when received a message from the lobby
		/// </summary>
		public const int EVTID_LOBBY_ON_RECEIVED_FROMLOBBY = (int)(0x020001);
		/// <summary>
		/// when received a message from an user
		/// </summary>
		public const int EVTID_LOBBY_ON_RECEIVED_FROMUSER = (int)(0x020002);
		/// <summary>
		/// when user is invited by other user
		/// </summary>
		public const int EVTID_LOBBY_ON_INVITE = (int)(0x020003);
		/// <summary>
		/// From here on each id with a matching EVT_LOBBY_* class is set by that class's
		/// constructor; keep the id and the class name paired when adding events.
		/// </summary>
		public const int EVTID_LOBBY_ANS_LEAVE_LOBBY = (int)(0x020004);
		public const int EVTID_LOBBY_ANS_GET_TOTALROOMINFOCOUNT = (int)(0x020005);
		public const int EVTID_LOBBY_ANS_REALTIME_ROOMINFOLIST = (int)(0x020006);
		public const int EVTID_LOBBY_ANS_GET_ROOMINFOLIST = (int)(0x020007);
		public const int EVTID_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT = (int)(0x020008);
		public const int EVTID_LOBBY_ANS_REALTIME_LOBBYUSERLIST = (int)(0x020009);
		public const int EVTID_LOBBY_ANS_GET_LOBBYUSERLIST = (int)(0x02000a);
		public const int EVTID_LOBBY_ANS_GET_TICKET_TO_CREATEROOM = (int)(0x02000b);
		public const int EVTID_LOBBY_ANS_GET_TICKET_TO_JOINROOM = (int)(0x02000c);
		public const int EVTID_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO = (int)(0x02000d);
		public const int EVTID_LOBBY_ANS_CREATE_ROOM = (int)(0x02000e);
		public const int EVTID_LOBBY_ANS_JOIN_ROOM = (int)(0x02000f);
		public const int EVTID_LOBBY_ANS_RESTORE_ROOM = (int)(0x020010);
		public const int EVTID_LOBBY_ON_DISCONNECTED = (int)(0x020011);
		public const int EVTID_LOBBY_ON_KICKED = (int)(0x020012);
		public const int EVTID_LOBBY_ON_NOTICE = (int)(0x020013);
		public const int EVTID_LOBBY_ON_UPDATE = (int)(0x020014);
		public const int EVTID_LOBBY_ON_ADD_ROOMINFO = (int)(0x020015);
		public const int EVTID_LOBBY_ON_UPDATE_ROOMINFO = (int)(0x020016);
		public const int EVTID_LOBBY_ON_REMOVE_ROOMINFO = (int)(0x020017);
		public const int EVTID_LOBBY_ON_ADD_LOBBYUSER = (int)(0x020018);
		public const int EVTID_LOBBY_ON_UPDATE_LOBBYUSER = (int)(0x020019);
		public const int EVTID_LOBBY_ON_REMOVE_LOBBYUSER = (int)(0x02001a);
		public const int EVTID_LOBBY_ON_INVITE_FROMOTHERLOBBY = (int)(0x02001b);
		#endregion
		#region Room Id
		/// <summary>
		/// event id for room
		/// </summary>
		public const int EVTID_ROOM = (int)(0x030000);
		/// <summary>
		/// when received a message from the room
		/// </summary>
		public const int EVTID_ROOM_ON_RECEIVED_FROMROOM = (int)(0x030001);
		/// <summary>
		/// when received a message from an user
		/// </summary>
		public const int EVTID_ROOM_ON_RECEIVED_FROMUSER = (int)(0x030002);
		/// <summary>
		/// Each id with a matching EVT_ROOM_* class is set by that class's constructor, the same
		/// pairing as for the lobby ids.
		/// </summary>
		public const int EVTID_ROOM_ANS_LEAVE_ROOM = (int)(0x030003);
		public const int EVTID_ROOM_ANS_GET_ROOMUSERLIST = (int)(0x030004);
		public const int EVTID_ROOM_ANS_SET_ROOMPROPERTY = (int)(0x030005);
		public const int EVTID_ROOM_ANS_SET_ROOMPASSWORD = (int)(0x030006);
		public const int EVTID_ROOM_ON_DISCONNECTED = (int)(0x030007);
		public const int EVTID_ROOM_ON_KICKED = (int)(0x030008);
		public const int EVTID_ROOM_ON_JOINROOMUSER = (int)(0x030009);
		public const int EVTID_ROOM_ON_LEAVEROOMUSER = (int)(0x030010);
		public const int EVTID_ROOM_ON_UPDATE_ROOMPROPERTY = (int)(0x030011);
		public const int EVTID_ROOM_ON_NOTICE = (int)(0x030012);
		/// <summary>
		/// network status is changed
		/// </summary>
		public const int EVTID_ROOM_ON_NOTIFY_NETWORKSTATUS = (int)(0x030013);
		#endregion
	}
}
