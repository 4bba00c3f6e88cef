using System;

using DRADAVIO.Client;

namespace DRADAVIO.Client {
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ON_RECEIVED_FROMROOM : EVT_ROOM {
		/// <summary>
		/// Same payload and payloadSize pair as the lobby messages; nothing here checks payloadSize
		/// against payload.Length.
		/// </summary>
		public byte[] payload;
		public int payloadSize;

		/// <summary>
		/// Fixes id to its EventID value. Every room message class here is sealed, so no derived
		/// constructor can reassign it.
		/// </summary>
		public EVT_ROOM_ON_RECEIVED_FROMROOM() : base() {
			this.id = EventID.EVTID_ROOM_ON_RECEIVED_FROMROOM;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ON_RECEIVED_FROMUSER : EVT_ROOM {
		public IRoomUser roomUser;
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ON_RECEIVED_FROMUSER() : base() {
			this.id = EventID.EVTID_ROOM_ON_RECEIVED_FROMUSER;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ANS_LEAVE_ROOM : EVT_ROOM {
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ANS_LEAVE_ROOM() : base() {
			this.id = EventID.EVTID_ROOM_ANS_LEAVE_ROOM;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ANS_GET_ROOMUSERLIST : EVT_ROOM {
		public IRoomUserList roomUserList;
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ANS_GET_ROOMUSERLIST() : base() {
			this.id = EventID.EVTID_ROOM_ANS_GET_ROOMUSERLIST;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ANS_SET_ROOMPROPERTY : EVT_ROOM {
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ANS_SET_ROOMPROPERTY() : base() {
			this.id = EventID.EVTID_ROOM_ANS_SET_ROOMPROPERTY;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ANS_SET_ROOMPASSWORD : EVT_ROOM {
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ANS_SET_ROOMPASSWORD() : base() {
			this.id = EventID.EVTID_ROOM_ANS_SET_ROOMPASSWORD;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ON_DISCONNECTED : EVT_ROOM {
		/// <summary>
		/// The only room message without a payload; it hands back restoreRoomTicket instead.
		/// </summary>
		public IRestoreRoomTicket restoreRoomTicket;

		public EVT_ROOM_ON_DISCONNECTED() : base() {
			this.id = EventID.EVTID_ROOM_ON_DISCONNECTED;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ON_KICKED : EVT_ROOM {
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ON_KICKED() : base() {
			this.id = EventID.EVTID_ROOM_ON_KICKED;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ON_JOINROOMUSER : EVT_ROOM {
		/// <summary>
		/// Join and leave events both report the affected user in roomUser.
		/// </summary>
		public IRoomUser roomUser;
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ON_JOINROOMUSER() : base() {
			this.id = EventID.EVTID_ROOM_ON_JOINROOMUSER;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ON_LEAVEROOMUSER : EVT_ROOM {
		public IRoomUser roomUser;
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ON_LEAVEROOMUSER() : base() {
			this.id = EventID.EVTID_ROOM_ON_LEAVEROOMUSER;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ON_UPDATE_ROOMPROPERTY : EVT_ROOM {
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ON_UPDATE_ROOMPROPERTY() : base() {
			this.id = EventID.EVTID_ROOM_ON_UPDATE_ROOMPROPERTY;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Room
	/// </summary>
	public sealed class EVT_ROOM_ON_NOTICE : EVT_ROOM {
		public String noticeMsg;
		public byte[] payload;
		public int payloadSize;

		public EVT_ROOM_ON_NOTICE() : base() {
			this.id = EventID.EVTID_ROOM_ON_NOTICE;
		}
	}
}
