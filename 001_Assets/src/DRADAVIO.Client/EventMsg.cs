using System;

namespace DRADAVIO.Client {
	/// <summary>
	/// Base of every event message. Until a sender fills them in, id reads INVALID_ID and errorCode
	/// reads DRADAVIO_FAILED, so an untouched message looks like a failure. Only the leaf classes
	/// set id; EVT_LOBBY, EVT_ROOM and EVT_LOBBYMANAGER leave it at -1.
	/// </summary>
	public class EventMsg {
		/// <summary>
		/// context
		/// </summary>
		public Object context;
		/// <summary>
		/// ID
		/// </summary>
		public int id = EventID.INVALID_ID;
		/// <summary>
		/// Error Code
		/// </summary>
		public int errorCode = ErrorCode.DRADAVIO_FAILED;
	}
	/// <summary>
	/// DRADAVIOEvent message for lobby manager
	/// </summary>
	public class EVT_LOBBYMANAGER : EventMsg {
		/// <summary>
		/// the lobby manager object
		/// </summary>
		public ILobbyManager lobbyManager = null;
	}
	/// <summary>
	/// DRADAVIOEvent message for lobby
	/// </summary>
	public class EVT_LOBBY : EventMsg {
		/// <summary>
		/// the lobby object
		/// </summary>
		public ILobby lobby = null;
	}
	/// <summary>
	/// DRADAVIOEvent message for room
	/// </summary>
	public class EVT_ROOM : EventMsg {
		/// <summary>
		/// the room object
		/// </summary>
		public IRoom room = null;
	}
}
