
/*
 * Sends room events to the callback registered on their room. Every incoming message is first
 * treated as an EVT_ROOM to reach its Room and that room's IRoomCallback. If no callback is set,
 * the event is dropped before its ID is examined. Otherwise the event ID picks the concrete event
 * type, whose fields are passed to the matching callback method, and unknown IDs are ignored.
 */
namespace DRADAVIO.Client
{
/**
 * Dispatch Event.
 *
 */
sealed class RoomDispatcher
{
	public RoomDispatcher()
	{
	}

	public void Dispatch(EventMsg eventMsg)
	{
		// The cast to EVT_ROOM happens before the ID is checked, so any message passed here must
		// derive from EVT_ROOM and carry a Room, or the cast throws.
		IRoomCallback roomCallback = ((Room)((EVT_ROOM)eventMsg).room).GetCallback();
		if (roomCallback == null)
		{
			return;
		}

		// Each case casts to the type that belongs to its ID, so an ID paired with a different
		// message class throws InvalidCastException instead of reaching a callback.
		switch (eventMsg.id)
		{
		case EventID.EVTID_ROOM_ON_RECEIVED_FROMROOM:
			{
				EVT_ROOM_ON_RECEIVED_FROMROOM eprm = (EVT_ROOM_ON_RECEIVED_FROMROOM)eventMsg;
				roomCallback.OnReceiveFromRoom(eprm.room, eprm.payload, eprm.payloadSize);
			}
			break;
		case EventID.EVTID_ROOM_ON_RECEIVED_FROMUSER:
			{
				EVT_ROOM_ON_RECEIVED_FROMUSER eprm = (EVT_ROOM_ON_RECEIVED_FROMUSER)eventMsg;
				roomCallback.OnReceiveFromUser(eprm.room, eprm.roomUser, eprm.payload, eprm.payloadSize);
			}
			break;
		case EventID.EVTID_ROOM_ANS_LEAVE_ROOM:
			{
				EVT_ROOM_ANS_LEAVE_ROOM eprm = (EVT_ROOM_ANS_LEAVE_ROOM)eventMsg;
				roomCallback.Ans_LeaveRoom(eprm.room, eprm.errorCode, eprm.payload, eprm.payloadSize, eprm.context);
			}
			break;
		case EventID.EVTID_ROOM_ANS_GET_ROOMUSERLIST:
			{
				EVT_ROOM_ANS_GET_ROOMUSERLIST eprm = (EVT_ROOM_ANS_GET_ROOMUSERLIST)eventMsg;
				roomCallback.Ans_GetRoomUserList(eprm.room, eprm.errorCode, eprm.roomUserList, eprm.payload, eprm.payloadSize, eprm.context);
			}
			break;
		case EventID.EVTID_ROOM_ANS_SET_ROOMPROPERTY:
			{
				EVT_ROOM_ANS_SET_ROOMPROPERTY eprm = (EVT_ROOM_ANS_SET_ROOMPROPERTY)eventMsg;
				roomCallback.Ans_SetRoomProperty(eprm.room, eprm.errorCode, eprm.payload, eprm.payloadSize, eprm.context);
			}
			break;
		case EventID.EVTID_ROOM_ANS_SET_ROOMPASSWORD:
			{
				EVT_ROOM_ANS_SET_ROOMPASSWORD eprm = (EVT_ROOM_ANS_SET_ROOMPASSWORD)eventMsg;
				roomCallback.Ans_SetRoomPassword(eprm.room, eprm.errorCode, eprm.payload, eprm.payloadSize, eprm.context);
			}
			break;
		case EventID.EVTID_ROOM_ON_DISCONNECTED:
			{
				EVT_ROOM_ON_DISCONNECTED eprm = (EVT_ROOM_ON_DISCONNECTED)eventMsg;
				// Only the room and its restore ticket are passed on. There is no error code or
				// payload in this event.
				roomCallback.OnDisconnected(eprm.room, eprm.restoreRoomTicket);
			}
			break;
		case EventID.EVTID_ROOM_ON_KICKED:
			{
				EVT_ROOM_ON_KICKED eprm = (EVT_ROOM_ON_KICKED)eventMsg;
				roomCallback.OnKicked(eprm.room, eprm.errorCode, eprm.payload, eprm.payloadSize);
			}
			break;
		case EventID.EVTID_ROOM_ON_JOINROOMUSER:
			{
				EVT_ROOM_ON_JOINROOMUSER eprm = (EVT_ROOM_ON_JOINROOMUSER)eventMsg;
				roomCallback.OnJoinRoomUser(eprm.room, eprm.roomUser, eprm.payload, eprm.payloadSize);
			}
			break;
		case EventID.EVTID_ROOM_ON_LEAVEROOMUSER:
			{
				EVT_ROOM_ON_LEAVEROOMUSER eprm = (EVT_ROOM_ON_LEAVEROOMUSER)eventMsg;
				roomCallback.OnLeaveRoomUser(eprm.room, eprm.roomUser, eprm.payload, eprm.payloadSize);
			}
			break;
		case EventID.EVTID_ROOM_ON_UPDATE_ROOMPROPERTY:
			{
				EVT_ROOM_ON_UPDATE_ROOMPROPERTY eprm = (EVT_ROOM_ON_UPDATE_ROOMPROPERTY)eventMsg;
				// Only the room is passed, so the callback reads the updated properties from the
				// room itself.
				roomCallback.OnUpdateRoomProperty(eprm.room);
			}
			break;
		case EventID.EVTID_ROOM_ON_NOTICE:
			{
				EVT_ROOM_ON_NOTICE eprm = (EVT_ROOM_ON_NOTICE)eventMsg;
				roomCallback.OnNotice(eprm.room, eprm.noticeMsg);
			}
			break;
		case EventID.EVTID_ROOM_ON_NOTIFY_NETWORKSTATUS:
			{
				EVT_ROOM_ON_NOTIFY_NETWORKSTATUS eprm = (EVT_ROOM_ON_NOTIFY_NETWORKSTATUS)eventMsg;
				roomCallback.OnNofifyNetworkStatus(eprm.room, eprm.networkStatusList);
			}
			break;
		// IDs without a case end here with no callback call and no error.
		default:
			break;
		}
	}
}

}
