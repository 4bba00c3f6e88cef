/*
 * Subclasses of three lobby-manager answer events and three lobby answer events, each adding one
 * public field: a Lobby for the lobby answers, a Room for the room answers.
 */
namespace DRADAVIO.Client {
	// The answer events with the lobby or room being joined while the request is pending.
	internal sealed class EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS : EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS {
		public Lobby prelobby_;
	}
	internal sealed class EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY : EVT_LOBBYMANAGER_ANS_JOIN_LOBBY {
		public Lobby prelobby_;
	}
	internal sealed class EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY : EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY {
		public Lobby prelobby_;
	}
	/// <summary>
	/// Nothing in these classes assigns preroom_ or prelobby_; they stay null until other code sets
	/// them.
	/// </summary>
	internal sealed class EVTIMPL_LOBBY_ANS_CREATE_ROOM : EVT_LOBBY_ANS_CREATE_ROOM {
		public Room preroom_;
	}
	internal sealed class EVTIMPL_LOBBY_ANS_JOIN_ROOM : EVT_LOBBY_ANS_JOIN_ROOM {
		public Room preroom_;
	}
	internal sealed class EVTIMPL_LOBBY_ANS_RESTORE_ROOM : EVT_LOBBY_ANS_RESTORE_ROOM {
		public Room preroom_;
	}
}
