using DRADAVIO.Client;

namespace DRADAVIO.Client {
	/// <summary>
	/// DRADAVIO event message for Lobby Manager
	/// </summary>
	public sealed class EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST : EVT_LOBBYMANAGER {
		/// <summary>
		/// The only lobby manager answer without a payload and payloadSize pair.
		/// </summary>
		public ILobbyInfoList lobbyInfoList;

		public EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST() : base() {
			this.id = EventID.EVTID_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby Manager
	/// </summary>
	public class EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS : EVT_LOBBYMANAGER {
		/// <summary>
		/// This class and the two below are not sealed. Each declares its own lobby field because
		/// EVT_LOBBYMANAGER has none.
		/// </summary>
		public ILobby lobby;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS() : base() {
			this.id = EventID.EVTID_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby Manager
	/// </summary>
	public class EVT_LOBBYMANAGER_ANS_JOIN_LOBBY : EVT_LOBBYMANAGER {
		public ILobby lobby;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBYMANAGER_ANS_JOIN_LOBBY() : base() {
			this.id = EventID.EVTID_LOBBYMANAGER_ANS_JOIN_LOBBY;
		}
	}
	/// <summary>
	/// DRADAVIO event message for Lobby Manager
	/// </summary>
	public class EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY : EVT_LOBBYMANAGER {
		public ILobby lobby;
		/// <summary>
		/// Beyond the lobby, a restore answer also hands back restoreRoomTicketList.
		/// </summary>
		public IRestoreRoomTicketList restoreRoomTicketList;
		public byte[] payload;
		public int payloadSize;

		public EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY() : base() {
			this.id = EventID.EVTID_LOBBYMANAGER_ANS_RESTORE_LOBBY;
		}
	}
}
