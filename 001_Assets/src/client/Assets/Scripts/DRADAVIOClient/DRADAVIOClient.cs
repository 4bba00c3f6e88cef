/*
 * Runs the client's event loop on whichever thread calls PollEventMsg. Init builds the shared
 * SingletonManager and, from it, the engine, event handler, lobby manager and result queues. Each
 * PollEventMsg call does the following in order: ticks the engine, turns timed-out request ids
 * into error events, runs queued connect callbacks, hands queued received data to its sockets, and
 * takes one event from the event handler. It then sends lobby and room keep-alives, at most once
 * per KEEP_ALIVE_INTERVAL milliseconds. Other code feeds the loop through the queue getters and
 * AddTimeoutRequest. DisableLock switches receive handling from the single ReceiveResultQueue to
 * the collection of ReceiveResultQueue_NoLock queues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using WELRIFEN;

namespace DRADAVIO.Client
{
    /// <summary>
    /// Most members dereference fields that only Init sets. PollEventMsg, PollKeepAlive,
    /// AddTimeoutRequest and the forwarding methods therefore throw NullReferenceException before
    /// Init or after Release.
    /// </summary>
    public sealed class DRADAVIOClient : IXLOClient
    {
        // Public Methods

        public DRADAVIOClient()
        {
        }

        //
        // DisableLock
        //  : 이벤트폴링을 쓰레드 안전하게 하지 않는다.
        //    쓰레드 안전하지 않으므로 이벤트폴링시 조심해야 한다.
        //
        public void DisableLock()
        {
            // Only sets a flag that PollEventMsg and NoLock read, so it takes effect from the next
            // poll. No method ever sets the flag back to false.
            nolock_ = true;
        }

        public void Init()
        {
            // Same as Init(false), so the lobby manager is built without the secure option.
            Init(false);
        }

        public void Init(bool secure)
        {
            // The SingletonManager has to be created and initialised first, because the XRPC
            // instance is constructed with it and engine_ is read back from it only after its Init
            // call.
            singletonInstance_ = new Common.SingletonManager();
            singletonInstance_.Init(this, new Common.Log(), new WELRIFEN.Engine(), new XRPC.XRPC(singletonInstance_), new XRPC.XRPCStub());
            engine_ = singletonInstance_.engine_;
            // secure_ is set before the LobbyManager is constructed because its value is passed to
            // that constructor.
            secure_ = secure;
            eventHandler_ = new EventHandler(singletonInstance_);
            lobbyManager_ = new LobbyManager(singletonInstance_, eventHandler_, secure_);
            reqTimeoutResultQueue_ = new RequestTimeoutResultQueue();
            connectResultQueue_ = new ConnectResultQueue();
            // The no-lock receive queues start empty, and nothing in this class adds to them;
            // ProcessReceiveResult_NoLock drains whatever the internal field holds.
            recvQueueCollection_ = new Collection<ReceiveResultQueue_NoLock>();
            receiveResultQueue_ = new ReceiveResultQueue();
            singletonInstance_.log_.DebugLog("[DRADAVIOClient.Init()]");
        }

        public void Release()
        {
            // Release can run before Init, since the log and the lobby manager are only touched
            // when they are not null.
            if (singletonInstance_ != null)
            {
                singletonInstance_.log_.DebugLog("[DRADAVIOClient.Release()]");
            }

            engine_ = null;
            eventHandler_ = null;
            if (lobbyManager_ != null)
            {
                // The lobby manager is the only component released explicitly; the others are just
                // dropped.
                lobbyManager_.Release();
            }
            lobbyManager_ = null;
            reqTimeoutResultQueue_ = null;
            connectResultQueue_ = null;
            // Unlike the other fields, the no-lock queue collection is reset to an empty
            // collection rather than null, so any queues registered earlier are forgotten.
            recvQueueCollection_ = new Collection<ReceiveResultQueue_NoLock>();
            receiveResultQueue_ = null;
            singletonInstance_ = null;
        }

        /// <summary>
        /// Each step below drains its whole queue, so one call may run many callbacks and socket
        /// handlers while still returning a single event from the handler.
        /// </summary>
        public EventMsg PollEventMsg()
        {
            engine_.Tick();
            // Timed-out requests are converted first, so their error events are already queued
            // when the event handler is polled below.
            RemoveRequestTimeout();
            ProcessConnectResult();
            
            // nolock_ decides which kind of receive queue is drained; results placed in the other
            // kind are not processed while this setting holds.
            if (nolock_)
            {
                ProcessReceiveResult_NoLock();
            }
            else
            {
                ProcessReceiveResult();
            }

            EventMsg msg = eventHandler_.PollEventMsg();

            // Called on every poll after the event has been taken; PollKeepAlive itself limits how
            // often keep-alives are actually sent.
            PollKeepAlive();
            
            return msg;
        }

        public void PollKeepAlive()
        {
            // Uses local wall-clock time, so if the clock moves backwards, diffMs stays at or
            // below the interval until the clock passes the old timestamp plus the interval.
            double diffMs = System.DateTime.Now.Subtract(prevKeepAliveTime_).TotalMilliseconds;
            // The test is strictly greater. With the last keep-alive at 10.000 s, polls at 10.600
            // s and 11.000 s (diff 1000) do nothing, and a poll at 11.050 s (diff 1050) sends and
            // resets the timer.
            if (diffMs > KEEP_ALIVE_INTERVAL)
            {
                lobbyManager_.PollLobbyKeepAlive();

                ILobbyList myLobbyList = lobbyManager_.GetMyLobbyList();
                // Each entry is cast directly to Lobby, so the list must hold Lobby instances; any
                // other ILobby implementation throws InvalidCastException here.
                for (int i = 0; i < myLobbyList.GetCount(); i++)
                {
                    Lobby myLobby = ((Lobby)myLobbyList.At(i));
                    myLobby.PollRoomKeepAlive();
                }

                // Orphan and temporary orphan rooms are polled separately from the rooms of the
                // joined lobbies above.
                lobbyManager_.PollOrphanRoomKeepAlive();
                lobbyManager_.PollTempOrphanRoomKeepAlive();
                
                // The timestamp is taken after all keep-alives are sent, so the next interval
                // counts from the end of this batch.
                prevKeepAliveTime_ = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Only queues the id; the matching request is removed and reported as an error event on
        /// the next PollEventMsg.
        /// </summary>
        public void AddTimeoutRequest(uint reqId)
        {
            reqTimeoutResultQueue_.Enqueue(reqId);
        }

        public int DispatchMsg(EventMsg eventMsg)
        {
            return eventHandler_.Dispatch(eventMsg);
        }

        public ILobbyManager GetLobbyManager()
        {
            return lobbyManager_;
        }

        public RequestTimeoutResultQueue GetTimeoutRequestQueue()
        {
            return reqTimeoutResultQueue_;
        }

        public ConnectResultQueue GetConnectResultQueue()
        {
            return connectResultQueue_;
        }

        public ReceiveResultQueue GetReceiveResultQueue()
        {
            return receiveResultQueue_;
        }

        public bool IsValidLobby(ILobby iLobby)
        {
            return lobbyManager_.IsValidLobby(iLobby);
        }

        public bool IsValidRoom(IRoom iRoom)
        {
            return lobbyManager_.IsValidRoom(iRoom);
        }

        public bool NoLock()
        {
            return nolock_;
        }

        public void QueueEvent(EventMsg eventMsg)
        {
            eventHandler_.QueueEvent(eventMsg);
        }
        public void SetDebugOutputCallback(DebugOutput debugOutput, DebugOutput debugOutputLine)
        {
            // Needs Init first, because the log lives on the SingletonManager.
            singletonInstance_.log_.SetCallback(debugOutput, debugOutputLine);
        }

        internal WELRIFEN.Engine GetEngine()
        {
            return engine_;
        }

        // Private Methods

        private void RemoveRequestTimeout()
        {
            // Drains every queued request id. For each id, DeleteRequestItem takes the pending
            // request's event out of the event handler, and a null result skips the id. For the
            // known event ids, per-request cleanup runs first: the CDS request is cancelled for
            // the lobby info list, the pending lobby goes to OnLobbyJoinedTimeout for lobby joins
            // and restore, and the pending room goes to OnRoomJoinedTimeout for room create, join
            // and restore.
            uint outReqId = 0;
            while (reqTimeoutResultQueue_.Dequeue(out outReqId))
            {
                EventMsg eventMsg = (EventMsg)eventHandler_.DeleteRequestItem(outReqId);
                if (eventMsg != null)
                {
                    // Each id is paired with one event type. If the as-cast or the owner lookup
                    // fails, only a debug line is written, and the event is still queued with the
                    // error code below.
                    if (eventMsg.id == 65537)
                    {
                        EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST evt = eventMsg as EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST;
                        if (evt != null)
                        {
                            LobbyManager lobbyManager = evt.lobbyManager as LobbyManager;
                            if (lobbyManager != null)
                            {
                                lobbyManager.CancelRequestToCds();
                            }
                            else
                            {
                                singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] cannot cancel cds request : lobbymanager is null");
                            }
                        }
                        else
                        {
                            singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] cannot cancel cds request : event is null or is not EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST");
                        }
                    }
                    else if (eventMsg.id == 65538)
                    {
                        EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS evt = eventMsg as EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS;
                        if (evt != null)
                        {
                            LobbyManager lobbyManager = evt.lobbyManager as LobbyManager;
                            if (lobbyManager != null)
                            {
                                lobbyManager.OnLobbyJoinedTimeout(evt.prelobby_);
                            }
                            else
                            {
                                singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] lobbymanager is invalid");
                            }
                            // prelobby_ is cleared even when the lobby manager could not be found,
                            // so the queued error event no longer refers to the pending lobby.
                            evt.prelobby_ = null;
                        }
                        else
                        {
                            singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] event is invalid");
                        }
                    }
                    else if (eventMsg.id == 65539)
                    {
                        EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY evt = eventMsg as EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY;
                        if (evt != null)
                        {
                            LobbyManager lobbyManager = evt.lobbyManager as LobbyManager;
                            if (lobbyManager != null)
                            {
                                lobbyManager.OnLobbyJoinedTimeout(evt.prelobby_);
                            }
                            else
                            {
                                singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] lobbymanager is invalid");
                            }
                            evt.prelobby_ = null;
                        }
                        else
                        {
                            singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] event is invalid");
                        }
                    }
                    else if (eventMsg.id == 65540)
                    {
                        EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY evt = eventMsg as EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY;
                        if (evt != null)
                        {
                            LobbyManager lobbyManager = evt.lobbyManager as LobbyManager;                            
                            if (lobbyManager != null)
                            {
                                lobbyManager.OnLobbyJoinedTimeout(evt.prelobby_);
                            }
                            else
                            {
                                singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] lobbymanager is invalid");
                            }
                            evt.prelobby_ = null;
                        }
                        else
                        {
                            singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] event is invalid");
                        }
                    }
                    else if (eventMsg.id == 131086)
                    {
                        EVTIMPL_LOBBY_ANS_CREATE_ROOM evt = eventMsg as EVTIMPL_LOBBY_ANS_CREATE_ROOM;
                        if (evt != null)
                        {
                            Lobby lobby = evt.lobby as Lobby;
                            if (lobby != null)
                            {
                                lobby.OnRoomJoinedTimeout(evt.preroom_);
                            }
                            else
                            {
                                singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] lobby is invalid");
                            }
                            // preroom_ is cleared even when the lobby could not be found, so the
                            // queued error event no longer refers to the pending room.
                            evt.preroom_ = null;
                        }
                        else
                        {
                            singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] event is invalid");
                        }
                    }
                    else if (eventMsg.id == 131087)
                    {
                        EVTIMPL_LOBBY_ANS_JOIN_ROOM evt = eventMsg as EVTIMPL_LOBBY_ANS_JOIN_ROOM;
                        if (evt != null)
                        {
                            Lobby lobby = evt.lobby as Lobby;
                            if (lobby != null)
                            {
                                lobby.OnRoomJoinedTimeout(evt.preroom_);
                            }
                            else
                            {
                                singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] lobby is invalid");
                            }
                            evt.preroom_ = null;
                        }
                        else
                        {
                            singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] event is invalid");
                        }
                    }
                    else if (eventMsg.id == 131088)
                    {
                        EVTIMPL_LOBBY_ANS_RESTORE_ROOM evt = eventMsg as EVTIMPL_LOBBY_ANS_RESTORE_ROOM;
                        if (evt != null)
                        {
                            Lobby lobby = evt.lobby as Lobby;
                            if (lobby != null)
                            {
                                lobby.OnRoomJoinedTimeout(evt.preroom_);
                            }
                            else
                            {
                                singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] lobby is invalid");
                            }
                            evt.preroom_ = null;
                        }
                        else
                        {
                            singletonInstance_.log_.DebugLog("[DRADAVIOClient.RemoveRequestTimeout] event is invalid");
                        }
                    }

                    // Applied to every found event after the cleanup branches, including ids not
                    // listed above, so the receiver gets the request's own event back carrying
                    // this code instead of a reply.
                    eventMsg.errorCode = 1126402;

                    eventHandler_.QueueEvent(eventMsg);
                }
            }
        }

        private void ProcessConnectResult()
        {
            // Runs each connect callback in queue order on the polling thread, passing on the
            // socket and error details stored with the result.
            ITCPSocket.ConnectResult result = null;

            while (connectResultQueue_.Dequeue(out result))
            {
                result.onConnectedCallback.Invoke(result.socket_, result.errorCode, result.socketErrorCode, result.errorMessage, result.stackTrace);
            }
        }

        /// <summary>
        /// Drains the queues one after another: all results of one queue are handled before any
        /// result of the next.
        /// </summary>
        public void ProcessReceiveResult_NoLock()
        {
            // Have to iterate by copy of collection.
            // eg) Ban occur by GameRule violation during receive rpc msg on receivequeue in round-robin
            ReceiveResultQueue_NoLock[] recvQCopyCollection = new ReceiveResultQueue_NoLock[recvQueueCollection_.Count];
            // Because the loop walks this snapshot, a queue added during processing waits until
            // the next poll, and a queue removed during processing is still drained this time.
            recvQueueCollection_.CopyTo(recvQCopyCollection, 0);

            foreach (ReceiveResultQueue_NoLock recvQ in recvQCopyCollection)
            {
                ReceiveResultQueue_NoLock.ReceiveResult result = null;

                while (recvQ.Dequeue(out result))
                {
                    // The timestamp is stored before OnReceived, so a handler calling
                    // GetCurrentReceiveResultTime sees the time of the result it is handling.
                    currentReceiveResultTime_ = result.timeStamp;
                    result.tcpSocket.OnReceived(result.buffer, result.bytes, result.errorCode, result.socketErrorCode, result.errorMessage);
                }
            }
        }

        private void ProcessReceiveResult()
        {
            ReceiveResultQueue.ReceiveResult result = null;

            // The single shared queue used while nolock_ is false; each result is handled the same
            // way as on the no-lock path.
            while (receiveResultQueue_.Dequeue(out result))
            {
                currentReceiveResultTime_ = result.timeStamp;
                result.tcpSocket.OnReceived(result.buffer, result.bytes, result.errorCode, result.socketErrorCode, result.errorMessage);
            }
        }

        public DateTime GetCurrentReceiveResultTime()
        {
            // Holds the timestamp of the most recently handled result; Release does not reset it.
            return currentReceiveResultTime_;
        }

        // Private Fields

        internal const int KEEP_ALIVE_INTERVAL = 1000;

        private Engine engine_ = null;
        private EventHandler eventHandler_ = null;
        private LobbyManager lobbyManager_ = null;
        private Common.SingletonManager singletonInstance_ = null;
        private RequestTimeoutResultQueue reqTimeoutResultQueue_ = null;
        private ConnectResultQueue connectResultQueue_ = null;
        /// <summary>
        /// Internal, and nothing in this class adds to it; both Init and Release replace it with an
        /// empty collection.
        /// </summary>
        internal Collection<ReceiveResultQueue_NoLock> recvQueueCollection_ = null;
        private ReceiveResultQueue receiveResultQueue_ = null;
        /// <summary>
        /// Initialised when the object is constructed, not in Init, so the wait before the first
        /// keep-alive counts from construction.
        /// </summary>
        private DateTime prevKeepAliveTime_ = System.DateTime.Now;

        /// <summary>
        /// The zero-tick value, midnight on 1 January of year 1, which stays until the first
        /// receive result is processed.
        /// </summary>
        private DateTime currentReceiveResultTime_ = new System.DateTime(0);

        /// <summary>
        /// Only used to pass the secure option to the LobbyManager in Init.
        /// </summary>
        private bool secure_ = false;
        /// <summary>
        /// Read once per poll; only DisableLock sets it.
        /// </summary>
        private bool nolock_ = false;
    }
}
