/*
 * Each request is stored in a timeout checker, which returns a uint id that later lookups and
 * removals use to match the answer. Events leave the queue in the order they were queued. Each
 * polled event is passed to one of three dispatchers, chosen by the upper half of its id.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
    // Event hub of a DRADAVIOClient: keeps the pending requests (with their timeouts),
    // queues the answer and push events, and hands each polled event to its dispatcher.
    internal sealed class EventHandler
    {
        private RequestTimeOutChecker requestTimeOutChecker_;
        private Queue<EventMsg> eventQueue_ = new Queue<EventMsg>();
        private LobbyManagerDispatcher lobbyManagerDispatcher_ = new LobbyManagerDispatcher();
        private LobbyDispatcher lobbyDispatcher_ = new LobbyDispatcher();
        private RoomDispatcher roomDispatcher_ = new RoomDispatcher();

        public EventHandler(Common.SingletonManager singletonInstance)
        {
            requestTimeOutChecker_ = new RequestTimeOutChecker(singletonInstance);
        }

        public uint InsertRequestItem(EventMsg eventMsg, int timeOut)
        {
            return requestTimeOutChecker_.InsertRequest(eventMsg, timeOut);
        }

        public EventMsg DeleteRequestItem(uint requestId)
        {
            // The checker returns the stored item untyped, so it is cast back to EventMsg.
            return (EventMsg)requestTimeOutChecker_.DeleteRequest(requestId);
        }

        public bool ContainsRequestItem(uint requestId)
        {
            return requestTimeOutChecker_.ContainsRequest(requestId);
        }

        public void QueueEvent(EventMsg eventMsg)
        {
            eventQueue_.Enqueue(eventMsg);
        }

        public EventMsg PollEventMsg()
        {
            // Queue.Dequeue throws on an empty queue, so returning null instead lets a polling
            // loop see that nothing is waiting.
            if (eventQueue_.Count == 0)
                return null;
            return eventQueue_.Dequeue();
        }

        public int Dispatch(EventMsg eventMsg)
        {
            if (eventMsg == null)
                return ErrorCode.DRADAVIO_CE_INVALID_EVENTMSG;

            // The group constants are shifted the same way, so only the upper 16 bits choose the
            // dispatcher. The lower 16 bits play no part in this choice.
            switch (eventMsg.id >> 16)
            {
                case EventID.EVTID_LOBBYMANAGER >> 16:
                    lobbyManagerDispatcher_.Dispatch(eventMsg);
                    break;
                case EventID.EVTID_LOBBY >> 16:
                    lobbyDispatcher_.Dispatch(eventMsg);
                    break;
                case EventID.EVTID_ROOM >> 16:
                    roomDispatcher_.Dispatch(eventMsg);
                    break;
                default:
                    return ErrorCode.DRADAVIO_CE_INVALID_EVENTMSG;
            }
            // Success only means the group was known; the chosen dispatcher's own outcome is not
            // returned.
            return ErrorCode.DRADAVIO_SUCCESS;
        }
    }
}
