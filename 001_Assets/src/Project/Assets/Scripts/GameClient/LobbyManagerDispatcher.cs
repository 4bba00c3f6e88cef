/*
 * Routes lobby-manager answer events to the callback registered on the lobby manager that raised
 * them. Dispatch takes the manager from the event, asks it for its callback, and then uses the
 * event id to choose a concrete answer type. It forwards that answer's fields to the matching Ans_
 * method. Events that arrive while no callback is set, and ids with no case, are dropped without
 * notice.
 */
namespace DRADAVIO.Client
{
  internal sealed class LobbyManagerDispatcher
  {
    public LobbyManagerDispatcher()
    {
    }

    public void Dispatch(EventMsg eventMsg)
    {
      // Each event is treated as an EVT_LOBBYMANAGER so its lobbyManager field can be read before
      // the id is checked. An event of any other type throws InvalidCastException here.
      LobbyManager lobbyManager = (LobbyManager)((EVT_LOBBYMANAGER)eventMsg).lobbyManager;
      ILobbyManagerCallback callback = lobbyManager.GetCallback();
      if (callback == null)
        return;
      // Each case casts to one answer type, so an id paired with the wrong message type throws
      // instead of forwarding fields.
      switch (eventMsg.id)
      {
        case 65537:
          EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST managerGetLobbyinfolist = (EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST) eventMsg;
          callback.Ans_GetLobbyInfoList(managerGetLobbyinfolist.lobbyManager, managerGetLobbyinfolist.errorCode, managerGetLobbyinfolist.lobbyInfoList, managerGetLobbyinfolist.context);
          break;
        case 65538:
          EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS eventLobbymanagerAnsJoinLobbyAnonymous = (EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS) eventMsg;
          callback.Ans_JoinLobbyAnonymous(eventLobbymanagerAnsJoinLobbyAnonymous.lobbyManager, eventLobbymanagerAnsJoinLobbyAnonymous.errorCode, eventLobbymanagerAnsJoinLobbyAnonymous.lobby, eventLobbymanagerAnsJoinLobbyAnonymous.payload, eventLobbymanagerAnsJoinLobbyAnonymous.payloadSize, eventLobbymanagerAnsJoinLobbyAnonymous.context);
          break;
        case 65539:
          EVT_LOBBYMANAGER_ANS_JOIN_LOBBY eventLobbymanagerAnsJoinLobby = (EVT_LOBBYMANAGER_ANS_JOIN_LOBBY) eventMsg;
          callback.Ans_JoinLobby(eventLobbymanagerAnsJoinLobby.lobbyManager, eventLobbymanagerAnsJoinLobby.errorCode, eventLobbymanagerAnsJoinLobby.lobby, eventLobbymanagerAnsJoinLobby.payload, eventLobbymanagerAnsJoinLobby.payloadSize, eventLobbymanagerAnsJoinLobby.context);
          break;
        case 65540:
          EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY eventLobbymanagerAnsRestoreLobby = (EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY) eventMsg;
          callback.Ans_RestoreLobby(eventLobbymanagerAnsRestoreLobby.lobbyManager, eventLobbymanagerAnsRestoreLobby.errorCode, eventLobbymanagerAnsRestoreLobby.lobby, eventLobbymanagerAnsRestoreLobby.restoreRoomTicketList, eventLobbymanagerAnsRestoreLobby.payload, eventLobbymanagerAnsRestoreLobby.payloadSize, eventLobbymanagerAnsRestoreLobby.context);
          break;
      }
    }
  }
}
