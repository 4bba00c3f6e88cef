/*
 * Routes lobby events to the callback registered on the lobby that each event belongs to. Dispatch
 * casts the message to EVT_LOBBY to reach its lobby and asks that Lobby for its ILobbyCallback. It
 * then uses the numeric id to pick the event's concrete type and forwards that type's fields to
 * the matching callback method, calling it directly on the current thread. The class holds no
 * state, so one instance can serve any number of lobbies.
 */
namespace DRADAVIO.Client { using System;
    internal sealed class LobbyDispatcher
    {
        public LobbyDispatcher()
        {
        }
        /// <summary>
        /// Every message passed here must be an EVT_LOBBY whose lobby field holds a Lobby. Any
        /// other message type makes the cast throw InvalidCastException, and a null lobby makes the
        /// GetCallback call throw NullReferenceException. Exceptions thrown inside a callback
        /// method are not caught here, so they reach the caller of Dispatch.
        /// </summary>
        public void Dispatch(EventMsg eventMsg)
        {
            ILobbyCallback callback = ((Lobby) ((EVT_LOBBY) eventMsg).lobby).GetCallback();
            // With no callback set, the event is dropped. Nothing is queued or retried, so events
            // that arrive before a callback is attached are not delivered later.
            if (callback != null)
            {
                // The id alone chooses the cast, so an id paired with a message of a different
                // type throws InvalidCastException. Ids that have no case here, such as 131092,
                // leave the switch without any call.
                switch (eventMsg.id)
                {
                    case 131073:
                    {
                        // The On… cases pass the event's fields without any context value. Only
                        // the Ans_ cases further down end with the event's context.
                        EVT_LOBBY_ON_RECEIVED_FROMLOBBY evt = (EVT_LOBBY_ON_RECEIVED_FROMLOBBY) eventMsg;
                        callback.OnReceiveFromLobby(evt.lobby, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131074:
                    {
                        EVT_LOBBY_ON_RECEIVED_FROMUSER evt = (EVT_LOBBY_ON_RECEIVED_FROMUSER) eventMsg;
                        callback.OnReceiveFromUser(evt.lobby, evt.sender, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131075:
                    {
                        EVT_LOBBY_ON_INVITE evt = (EVT_LOBBY_ON_INVITE) eventMsg;
                        // An invite within this lobby carries the room info, the room password and
                        // a payload. The 131099 variant also names the other lobby by its id,
                        // type, game number and channel group.
                        callback.OnInvite(evt.lobby, evt.invitor, evt.roomInfo, evt.roomPassword, evt.payload, evt.payloadSize);
                        break;
                    }
                    // Case order has no effect in a switch, so this id can sit next to the related
                    // invite case instead of in numeric order.
                    case 131099:
                    {
                        EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY evt = (EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY) eventMsg;
                        callback.OnInviteFromOtherLobby(evt.lobby, evt.invitor, evt.lobbyId, evt.lobbyType, evt.gameNo, evt.channelGroupId, evt.roomInfo, evt.roomPassword, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131076:
                    {
                        EVT_LOBBY_ANS_LEAVE_LOBBY evt = (EVT_LOBBY_ANS_LEAVE_LOBBY) eventMsg;
                        // From here through 131088, each case is an answer. It passes errorCode
                        // first, then its result fields and payload, and finally the event's
                        // context exactly as the message holds it.
                        callback.Ans_LeaveLobby(evt.lobby, evt.errorCode, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131077:
                    {
                        EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT evt = (EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT) eventMsg;
                        // Unlike the other answers, the total room count answer forwards no
                        // payload, only the count and the context.
                        callback.Ans_GetTotalRoomInfoCount(evt.lobby, evt.errorCode, evt.roomCount, evt.context);
                        break;
                    }
                    case 131078:
                    {
                        EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST evt = (EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST) eventMsg;
                        // The realtime and plain room list answers carry the same fields and
                        // differ only in which callback method receives them. The two lobby user
                        // list answers further down follow the same pattern.
                        callback.Ans_RealtimeRoomInfoList(evt.lobby, evt.errorCode, evt.roomInfoList, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131079:
                    {
                        EVT_LOBBY_ANS_GET_ROOMINFOLIST evt = (EVT_LOBBY_ANS_GET_ROOMINFOLIST) eventMsg;
                        callback.Ans_GetRoomInfoList(evt.lobby, evt.errorCode, evt.roomInfoList, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131080:
                    {
                        EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT evt = (EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT) eventMsg;
                        callback.Ans_GetTotalLobbyUserCount(evt.lobby, evt.errorCode, evt.userCount, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131081:
                    {
                        EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST evt = (EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST) eventMsg;
                        callback.Ans_GetRealtimeLobbyUserList(evt.lobby, evt.errorCode, evt.lobbyUserList, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131082:
                    {
                        EVT_LOBBY_ANS_GET_LOBBYUSERLIST evt = (EVT_LOBBY_ANS_GET_LOBBYUSERLIST) eventMsg;
                        callback.Ans_GetLobbyUserList(evt.lobby, evt.errorCode, evt.lobbyUserList, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131083:
                    {
                        EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM evt = (EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM) eventMsg;
                        callback.Ans_GetTicketToCreateRoom(evt.lobby, evt.errorCode, evt.createRoomTicket, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131084:
                    {
                        EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM evt = (EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM) eventMsg;
                        callback.Ans_GetTicketToJoinRoom(evt.lobby, evt.errorCode, evt.joinRoomTicket, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131085:
                    {
                        EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO evt = (EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO) eventMsg;
                        // The auto-join answer adds the matchMaking field alongside the join
                        // ticket.
                        callback.Ans_GetTicketToJoinRoomAuto(evt.lobby, evt.errorCode, evt.joinRoomTicket, evt.matchMaking, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131086:
                    {
                        EVT_LOBBY_ANS_CREATE_ROOM evt = (EVT_LOBBY_ANS_CREATE_ROOM) eventMsg;
                        // The create-room answer forwards the event's joinRoomTicket, not a create
                        // ticket. The create ticket arrives with id 131083.
                        callback.Ans_CreateRoom(evt.lobby, evt.errorCode, evt.joinRoomTicket, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131087:
                    {
                        EVT_LOBBY_ANS_JOIN_ROOM evt = (EVT_LOBBY_ANS_JOIN_ROOM) eventMsg;
                        // Join and restore answers both hand over the room and its user list in
                        // the same argument order.
                        callback.Ans_JoinRoom(evt.lobby, evt.errorCode, evt.room, evt.userlist, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131088:
                    {
                        EVT_LOBBY_ANS_RESTORE_ROOM evt = (EVT_LOBBY_ANS_RESTORE_ROOM) eventMsg;
                        callback.Ans_RestoreRoom(evt.lobby, evt.errorCode, evt.room, evt.userlist, evt.payload, evt.payloadSize, evt.context);
                        break;
                    }
                    case 131089:
                    {
                        EVT_LOBBY_ON_DISCONNECTED evt = (EVT_LOBBY_ON_DISCONNECTED) eventMsg;
                        // Disconnection passes only the lobby, with no error code or payload.
                        callback.OnDisconnected(evt.lobby);
                        break;
                    }
                    case 131090:
                    {
                        EVT_LOBBY_ON_KICKED evt = (EVT_LOBBY_ON_KICKED) eventMsg;
                        // A kick is a notification rather than an answer, so it carries an error
                        // code and payload but no context.
                        callback.OnKicked(evt.lobby, evt.errorCode, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131091:
                    {
                        EVT_LOBBY_ON_NOTICE evt = (EVT_LOBBY_ON_NOTICE) eventMsg;
                        // Notices forward only the text in noticeMsg.
                        callback.OnNotice(evt.lobby, evt.noticeMsg);
                        break;
                    }
                    case 131093:
                    {
                        EVT_LOBBY_ON_ADD_ROOMINFO evt = (EVT_LOBBY_ON_ADD_ROOMINFO) eventMsg;
                        // Room and user list changes name the target list by listId. Add and
                        // update also give a position, while remove gives only the entry that was
                        // removed.
                        callback.OnAddRoomInfo(evt.lobby, evt.errorCode, evt.listId, evt.position, evt.roomInfo, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131094:
                    {
                        EVT_LOBBY_ON_UPDATE_ROOMINFO evt = (EVT_LOBBY_ON_UPDATE_ROOMINFO) eventMsg;
                        callback.OnUpdateRoomInfo(evt.lobby, evt.errorCode, evt.listId, evt.position, evt.roomInfo, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131095:
                    {
                        EVT_LOBBY_ON_REMOVE_ROOMINFO evt = (EVT_LOBBY_ON_REMOVE_ROOMINFO) eventMsg;
                        callback.OnRemoveRoomInfo(evt.lobby, evt.errorCode, evt.listId, evt.roomInfo, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131096:
                    {
                        EVT_LOBBY_ON_ADD_LOBBYUSER evt = (EVT_LOBBY_ON_ADD_LOBBYUSER) eventMsg;
                        callback.OnAddLobbyUser(evt.lobby, evt.errorCode, evt.listId, evt.position, evt.lobbyUser, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131097:
                    {
                        EVT_LOBBY_ON_UPDATE_LOBBYUSER evt = (EVT_LOBBY_ON_UPDATE_LOBBYUSER) eventMsg;
                        callback.OnUpdateLobbyUser(evt.lobby, evt.errorCode, evt.listId, evt.position, evt.lobbyUser, evt.payload, evt.payloadSize);
                        break;
                    }
                    case 131098:
                    {
                        EVT_LOBBY_ON_REMOVE_LOBBYUSER evt = (EVT_LOBBY_ON_REMOVE_LOBBYUSER) eventMsg;
                        callback.OnRemoveLobbyUser(evt.lobby, evt.errorCode, evt.listId, evt.lobbyUser, evt.payload, evt.payloadSize);
                        break;
                    }
                }
            }
        }
    }
}
