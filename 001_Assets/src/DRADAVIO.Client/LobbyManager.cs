/*
 * Manages the client's lobby work through two paths. The first fetches a lobby list from a CDS
 * server over a short-lived TCP socket: an async connect, then one send, then Tick polling
 * registered on the engine until a length-prefixed reply is complete, then ResetCdsData. The
 * second has Lobby objects join or restore a lobby; each waits in preLobbyList_ until its join
 * callback moves it to lobbyList_ or releases it. Every request registers an event with
 * eventHandler_ and later takes it back by reqId to fill in and queue the answer. Rooms of lobbies
 * that leave, are kicked or disconnect are kept in two per-session maps.
 */
using System;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;

using WELRIFEN;
using Common;

namespace DRADAVIO.Client
{
    /// <summary>
    /// Only one CDS request can be outstanding at a time, guarded by isCdsReqInProgress_. Join and
    /// restore requests have no such limit; each one gets its own pending Lobby and request item.
    /// </summary>
    internal sealed class LobbyManager : ILobbyManager
    {
        private SingletonManager singletonInstance_ = null;
        /// <summary>
        /// Socket for the current CDS request. It is created in __Req_GetLobbyInfoList and set back
        /// to null by ResetCdsData or Release.
        /// </summary>
        private Socket cdsClientSocket_ = null;
        /// <summary>
        /// Set at the very end of __Req_GetLobbyInfoList and cleared by ResetCdsData. While it is
        /// true, a new lobby-list request returns 0x00113104 and the pending one is left as it is.
        /// </summary>
        private bool isCdsReqInProgress_ = false;
        /// <summary>
        /// Default request timeout in milliseconds. It is used whenever the per-call timeout is
        /// zero or negative, and it stays 0 until SetReqTimeout is called.
        /// </summary>
        private int timeOut_ = 0;
        /// <summary>
        /// Collects CDS reply bytes across Tick calls, since a reply can arrive in several pieces.
        /// ResetCdsData empties it.
        /// </summary>
        private MemoryStream cdsBuffer_ = null;
        /// <summary>
        /// Reader over cdsBuffer_ that reads the 4-byte length prefix and then loads the reply
        /// body.
        /// </summary>
        private BinaryReader cdsStreamReader_ = null;
        /// <summary>
        /// Holds the reqId and request body of the in-flight CDS request. CdsOnConnected and Tick
        /// read it. Each new request replaces it, and ResetCdsData does not clear it.
        /// </summary>
        private LobbyManager.Req_GetLobbyInfoListContext contextArray_ = null;
        private EventHandler eventHandler_ = null;
        private ILobbyManagerCallback callback_ = null;
        private Object data_ = null;
        /// <summary>
        /// Lobbies whose join or restore completed with no error. Keep-alives and Release work over
        /// this list.
        /// </summary>
        private LobbyList lobbyList_ = new LobbyList();
        /// <summary>
        /// Lobbies whose join or restore has started but has not been answered yet. An entry leaves
        /// on the answer, on OnLobbyJoinedTimeout, or at once when the start call fails.
        /// </summary>
        private LobbyList preLobbyList_ = new LobbyList();
        /// <summary>
        /// Passed unchanged to every Lobby this class constructs.
        /// </summary>
        private bool secure_;

        /// <summary>
        /// Rooms taken from lobbies that left or were kicked, grouped by the lobby's session id.
        /// Lookups use LobbySessionIdEqualityComparer.
        /// </summary>
        private Dictionary<LobbySessionId, RoomList> myOrphanRooms_ = new Dictionary<LobbySessionId, RoomList>(new LobbySessionIdEqualityComparer());
        /// <summary>
        /// Room lists of lobbies that disconnected, each kept under its session id. OnLobbyRestored
        /// hands a list to the restored lobby with the same session id and removes the entry.
        /// </summary>
        private Dictionary<LobbySessionId, RoomList> myTempOrphanRooms_ = new Dictionary<LobbySessionId, RoomList>(new LobbySessionIdEqualityComparer());

        /// <summary>
        /// Only the receive buffer and its reader are built here. The CDS socket is created per
        /// request, and timeOut_ stays 0 until SetReqTimeout runs.
        /// </summary>
        public LobbyManager(SingletonManager singletonInstance,
                    EventHandler eventHandler,
                    bool secure)
        {
            singletonInstance_ = singletonInstance;
            cdsBuffer_ = new MemoryStream();
            cdsStreamReader_ = new BinaryReader(cdsBuffer_);
            eventHandler_ = eventHandler;
            secure_ = secure;
        }

        /// <summary>
        /// Releases the rooms in both orphan maps first, then each joined lobby's own rooms
        /// followed by the lobby itself. After that it drops the callbacks and closes the CDS
        /// reader, buffer and socket. Because cdsBuffer_ and cdsStreamReader_ end up null, no CDS
        /// method can run after this.
        /// </summary>
        public void Release()
        {
            // orphan Room
            foreach (var pair in myOrphanRooms_)
            {
                var list = pair.Value;
                int n = list.GetCount();
                for (int i = 0; i < n; i++)
                {
                    // The lists hold Room objects; the cast relies on that.
                    var room = (Room)list.At(i);
                    room.Release(0x00113F07);
                }
            }
            myOrphanRooms_.Clear();
            // temp orphan Room
            foreach (var pair in myTempOrphanRooms_)
            {
                var list = pair.Value;
                int n = list.GetCount();
                for (int i = 0; i < n; i++)
                {
                    var room = (Room)list.At(i);
                    room.Release(0x00113F07);
                }
            }
            myTempOrphanRooms_.Clear();

            // lobbyList_
            int lobbyNum = lobbyList_.GetCount();
            for (int i = 0; i < lobbyNum; i++)
            {
                Lobby lobby = (Lobby)lobbyList_.At(i);
                // A lobby's rooms are released before the lobby itself.
                IRoomList roomList = lobby.GetMyRoomList();
                int roomnum = roomList.GetCount();
                for (int j = 0; j < roomnum; j++)
                {
                    Room room = (Room)roomList.At(j);
                    room.Release(0x00113F07);
                }
                lobby.Release(0x00113F07);
            }
            callback_ = null;
            eventHandler_ = null;
            // BinaryReader.Close also closes the MemoryStream beneath it, so the following
            // cdsBuffer_.Close finds the stream already closed.
            cdsStreamReader_.Close();
            cdsStreamReader_ = null;
            cdsBuffer_.Close();
            cdsBuffer_ = null;
            // The socket is non-null only while a CDS request has started and has not been reset.
            if (cdsClientSocket_ != null)
            {
                cdsClientSocket_.Close();
                cdsClientSocket_ = null;
            }
            isCdsReqInProgress_ = false;
        }

        // @~english
        // Obtains a lobby list
        public ILobbyList GetMyLobbyList()
        {
            return lobbyList_;
        }

        // @~english
        // Verifies the availability of the lobby.
        public bool IsValidLobby(ILobby iLobby)
        {
            return lobbyList_.IsValidLobby(iLobby);
        }

        // @~english
        // Verifies the availability of the room.
        public bool IsValidRoom(IRoom iRoom)
        {
            // Asks each joined lobby in turn and returns true at the first lobby that knows the
            // room. With no lobbies it returns false. The argument is cast to Room, so it must be
            // that concrete type.
            int lobbyNum = lobbyList_.GetCount();
            for (int i = 0; i < lobbyNum; i++)
            {
                Lobby lobby = lobbyList_.GetLobby(i);
                if (lobby.IsValidRoom((Room)iRoom) == true)
                {
                    return true;
                }
            }
            return false;
        }

        // @~english
        // Initiates a request to CDS to obtain lobby information:Asynchronous
        public int Req_GetLobbyInfoList(String ip, uint port, uint lobbyType, Int64 gameNo, object context)
        {
            // No channel group and a timeout of 0 are passed, so timeOut_ applies and the request
            // carries two keys.
            return __Req_GetLobbyInfoList(ip, port, lobbyType, gameNo, 0, 0, context, false);
        }

        // @~english
        // Initiates a request to CDS to obtain lobby information:Asynchronous
        public int Req_GetLobbyInfoList(String ip, uint port, uint lobbyType, Int64 gameNo, Int64 channelGroupId, object context)
        {
            // Same as the overload above, but the channel group id is sent as a third key.
            return __Req_GetLobbyInfoList(ip, port, lobbyType, gameNo, channelGroupId, 0, context, true);
        }

        // @~english
        // @brief Initiates a request to CDS to obtain lobby information
        internal int __Req_GetLobbyInfoList(String ip, uint port, uint lobbyType, Int64 gameNo, Int64 channelGroupId, int cdsConnectTimeout, object context, bool useChannelGroupId)
        {
            // A return of DRADAVIO_ERR_NONE only means the connect has begun. The lobby list
            // arrives later as a queued EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST event, built in
            // CdsOnRecved or in the failure branches of CdsOnConnected.
            singletonInstance_.log_.DebugLog("LobbyManager.Req_GetLobbyInfoList");
            if (isCdsReqInProgress_ == true)
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.Req_LobbyInfoList] overlapped request is ignored.");
                return 0x00113104;
            }
            // A null ip is rejected here. An empty ip reaches the ArgumentException handler below
            // instead.
            if (ip == null)
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.Req_LobbyInfoList] invalid param");
                return 0x00113001;
            }
            try
            {
                // CdsOnConnected reads contextArray_, which is only set further down. So the
                // connect callback must not run before this method returns.
                IPEndPoint endPoint = SocketUtilities.CreateEndPointByAddress(ip, (int)port);
                cdsClientSocket_ = SocketUtilities.CreateSocketByIPEndPoint(endPoint);
                TCPSocket.AsyncConnectContext dataForConnect = new TCPSocket.AsyncConnectContext();
                dataForConnect.s_ = cdsClientSocket_;
                dataForConnect.resultCallback = new ITCPSocket.OnConnectCallback(CdsOnConnected);
                // The connect result is given to the client's connect-result queue rather than
                // handled inline.
                dataForConnect.connectResultQueue_ = singletonInstance_.dradavioClient_.GetConnectResultQueue();
                cdsClientSocket_.BeginConnect(endPoint, new AsyncCallback(TCPSocket.OnAsyncConnected), dataForConnect);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                singletonInstance_.log_.DebugLog("[Req_LobbyInfoList LobbyManager()] cdsClientSocket_.Connect(" + ip + ", " + port + ") failed. port number is not valid.");
                return 0x00113101;
            }
            catch (ArgumentException)
            {
                singletonInstance_.log_.DebugLog("[Req_LobbyInfoList LobbyManager()] invalid param : ip length is zero.");
                return 0x00113001;
            }
            catch
            {
                singletonInstance_.log_.DebugLog("[Req_LobbyInfoList LobbyManager()] cdsClientSocket_.Connect(" + ip + ", " + port + ") failed.");
                return 0x00113101;
            }

            EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST eventType = new EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST();
            eventType.lobbyManager = this;
            eventType.context = context;
            // Example: a cdsConnectTimeout of 3000 gives 3000 ms. A value of 0 gives timeOut_,
            // which is 5000 after SetReqTimeout().
            int timeout = cdsConnectTimeout > 0 ? cdsConnectTimeout : this.timeOut_;
            // The reqId returned here is the key that CdsOnConnected and CdsOnRecved later pass to
            // DeleteRequestItem to get this event back.
            uint reqId = eventHandler_.InsertRequestItem(eventType, timeout);
            // Keys are sent as decimal strings in a fixed order. Example: lobbyType 2, gameNo 100
            // and channelGroupId 7 give keyData "2", "100", "7", with the third key added only
            // when useChannelGroupId is set.
            CDS_ReqChannelList req_channelList = new CDS_ReqChannelList();
            req_channelList.table = "LobbyServer";
            req_channelList.keyType = "DRADAVIO";
            req_channelList.keyData.Add(lobbyType.ToString());
            req_channelList.keyData.Add(gameNo.ToString());
            if (useChannelGroupId == true)
            {
                req_channelList.keyData.Add(channelGroupId.ToString());
            }
            req_channelList.order = "LobbyID";
            // A fresh context replaces any earlier one, so the CDS callbacks always refer to the
            // latest request.
            this.contextArray_ = new LobbyManager.Req_GetLobbyInfoListContext();
            contextArray_.reqId = reqId;
            contextArray_.req = req_channelList;
            // The flag is set last, so every early return above leaves it false.
            isCdsReqInProgress_ = true;
            return DRADAVIOErrorCode.DRADAVIO_ERR_NONE;
        }

        // @~english
        // The lobby entry is to register in the Lobby safe anonymous man.
        public int Req_JoinLobbyAnonymous(ILobbyInfo iLobbyInfo, byte[] payload, int payloadSize, object context)
        {
            // Passes a timeout of 0, so timeOut_ is used.
            return __Req_JoinLobbyAnonymous(iLobbyInfo, 0, payload, payloadSize, context);
        }

        // @~english
        // The lobby entry is to register in the Lobby safe anonymous man.
        internal int __Req_JoinLobbyAnonymous(ILobbyInfo iLobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            // Registers the answer event, creates a pending Lobby, wires its callbacks and starts
            // the join. The returned code only covers the start; the final result comes through
            // OnLobbyJoined. The same sequence is repeated in every join and restore method below,
            // differing only in the checks, the event type and the Lobby call.
            singletonInstance_.log_.DebugLog("Req_JoinLobbyAnonymous");
            if (iLobbyInfo == null)
            {
                singletonInstance_.log_.DebugLog("[Req_JoinLobbyAnonymous LobbyManager()] invalid param");
                return 0x00113001;
            }

            EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS eventType = new EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS();
            eventType.lobbyManager = this;
            eventType.context = context;
            int timeout = joinLobbyTimeout > 0 ? joinLobbyTimeout : this.timeOut_;
            // This reqId is handed to SetOnJoined as its context, and that is how OnLobbyJoined
            // finds the event again.
            uint reqId = eventHandler_.InsertRequestItem(eventType, timeout);
            Lobby preLobby = new Lobby(singletonInstance_, eventHandler_, secure_);
            // The lobby is inserted before the join starts, so that the answer callbacks can find
            // it and remove it from preLobbyList_.
            preLobbyList_.InsertLobby(preLobby);
            // Only the joined callback needs the reqId. The leave, kick and disconnect handlers
            // ignore their context, so they get null.
            preLobby.SetOnJoined(OnLobbyJoined, reqId);
            preLobby.SetOnLeaved(OnLobbyLeaved, null);
            preLobby.SetOnKicked(OnLobbyKicked, null);
            preLobby.SetOnDisconnected(OnLobbyDisconnected, null);
            eventType.prelobby_ = preLobby;
            // The cast requires the concrete LobbyInfo type. The ticket variants call the
            // interface getters directly instead.
            LobbyInfo lobbyInfo = (LobbyInfo)iLobbyInfo;
            int err = preLobby.JoinLobbyAnonymous(lobbyInfo.GetIp(), lobbyInfo.GetPort(), lobbyInfo.GetLobbyID(),
                                                payload, payloadSize);
            // On a failed start, the request item is deleted, the lobby is taken out of
            // preLobbyList_ and it is released. No answer event is then queued for a request that
            // never began.
            if (err != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preLobbyList_.RemoveLobby(preLobby);
                preLobby.Release(0x00113F02);
            }
            return err;

        }

        // @~english
        // @brief Lobby Login - Log in with ticket issued by the authentication server
        public int Req_JoinLobbyTicket(String userId, byte[] ticket, int ticketSize, ILobbyInfo iLobbyInfo, byte[] payload, int payloadSize, object context)
        {
            // Passes a timeout of 0, so timeOut_ is used.
            return __Req_JoinLobbyTicket(userId, ticket, ticketSize, iLobbyInfo, 0, payload, payloadSize, context);
        }

        // @~english
        // @brief Lobby Login - Log in with ticket issued by the authentication server
        internal int __Req_JoinLobbyTicket(String userId, byte[] ticket, int ticketSize, ILobbyInfo iLobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            // userId and ticket must be non-null. ticketSize and payload are passed on without
            // checks.
            singletonInstance_.log_.DebugLog("Req_JoinLobbyTicket1 - userId");
            if ((iLobbyInfo == null) || (userId == null) || (ticket == null))
            {
                singletonInstance_.log_.DebugLog("[Req_JoinLobbyTicket LobbyManager()] invalid param");
                return 0x00113001;
            }

            EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY eventType = new EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY();
            eventType.lobbyManager = this;
            eventType.context = context;
            int timeout = joinLobbyTimeout > 0 ? joinLobbyTimeout : this.timeOut_;
            uint reqId = eventHandler_.InsertRequestItem(eventType, timeout);
            Lobby preLobby = new Lobby(singletonInstance_, eventHandler_, secure_);
            preLobbyList_.InsertLobby(preLobby);
            preLobby.SetOnJoined(OnLobbyJoined, reqId);
            preLobby.SetOnLeaved(OnLobbyLeaved, null);
            preLobby.SetOnKicked(OnLobbyKicked, null);
            preLobby.SetOnDisconnected(OnLobbyDisconnected, null);
            eventType.prelobby_ = preLobby;
            int err = preLobby.JoinLobbyTicket(iLobbyInfo.GetIp(), iLobbyInfo.GetPort(), iLobbyInfo.GetLobbyID(),
                            userId, ticket, ticketSize, payload, payloadSize);
            if (err != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preLobbyList_.RemoveLobby(preLobby);
                preLobby.Release(0x00113F02);
            }
            return err;
        }

        public int Req_JoinLobbyTicket(ulong usn, byte[] ticket, int ticketSize, ILobbyInfo iLobbyInfo, byte[] payload, int payloadSize, object context)
        {
            // Same as the userId form but identifies the user by usn, with a timeout of 0.
            return __Req_JoinLobbyTicket(usn, ticket, ticketSize, iLobbyInfo, 0, payload, payloadSize, context);
        }

        internal int __Req_JoinLobbyTicket(ulong usn, byte[] ticket, int ticketSize, ILobbyInfo iLobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            // There is no userId in this variant, so only lobbyInfo and ticket are checked.
            singletonInstance_.log_.DebugLog("Req_JoinLobbyTicket - usn");
            if ((iLobbyInfo == null) || (ticket == null))
            {
                singletonInstance_.log_.DebugLog("[Req_JoinLobbyTicket LobbyManager()] invalid param");
                return 0x00113001;
            }

            EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY eventType = new EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY();
            eventType.lobbyManager = this;
            eventType.context = context;
            int timeout = joinLobbyTimeout > 0 ? joinLobbyTimeout : this.timeOut_;
            uint reqId = eventHandler_.InsertRequestItem(eventType, timeout);
            Lobby preLobby = new Lobby(singletonInstance_, eventHandler_, secure_);
            preLobbyList_.InsertLobby(preLobby);
            preLobby.SetOnJoined(OnLobbyJoined, reqId);
            preLobby.SetOnLeaved(OnLobbyLeaved, null);
            preLobby.SetOnKicked(OnLobbyKicked, null);
            preLobby.SetOnDisconnected(OnLobbyDisconnected, null);
            eventType.prelobby_ = preLobby;
            int err = preLobby.JoinLobbyTicket(iLobbyInfo.GetIp(), iLobbyInfo.GetPort(), iLobbyInfo.GetLobbyID(),
                            usn, ticket, ticketSize, payload, payloadSize);
            if (err != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preLobbyList_.RemoveLobby(preLobby);
                preLobby.Release(0x00113F02);
            }
            return err;
        }

        public int Req_JoinLobbyPassword(String userId, String password, ILobbyInfo iLobbyInfo, byte[] payload, int payloadSize, object context)
        {
            // Passes a timeout of 0, so timeOut_ is used.
            return __Req_JoinLobbyPassword(userId, password, iLobbyInfo, 0, payload, payloadSize, context);
        }

        internal int __Req_JoinLobbyPassword(String userId, String password, ILobbyInfo iLobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            // userId and password must both be non-null, and lobbyInfo must be a concrete
            // LobbyInfo for the cast below.
            singletonInstance_.log_.DebugLog("Req_JoinLobbyPassword");
            if ((iLobbyInfo == null) || (userId == null) || (password == null))
            {
                singletonInstance_.log_.DebugLog("[Req_JoinLobbyPassword LobbyManager()] invalid param");
                return 0x00113001;
            }
            LobbyInfo lobbyInfo = (LobbyInfo)iLobbyInfo;

            EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY eventType = new EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY();
            eventType.lobbyManager = this;
            eventType.context = context;
            int timeout = joinLobbyTimeout > 0 ? joinLobbyTimeout : this.timeOut_;
            uint reqId = eventHandler_.InsertRequestItem(eventType, timeout);
            Lobby preLobby = new Lobby(singletonInstance_, eventHandler_, secure_);
            preLobbyList_.InsertLobby(preLobby);
            preLobby.SetOnJoined(OnLobbyJoined, reqId);
            preLobby.SetOnLeaved(OnLobbyLeaved, null);
            preLobby.SetOnKicked(OnLobbyKicked, null);
            preLobby.SetOnDisconnected(OnLobbyDisconnected, null);
            eventType.prelobby_ = preLobby;
            int err = preLobby.JoinLobbyPassword(lobbyInfo.GetIp(), lobbyInfo.GetPort(), lobbyInfo.GetLobbyID(),
                        userId, password, payload, payloadSize);
            if (err != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preLobbyList_.RemoveLobby(preLobby);
                preLobby.Release(0x00113F02);
            }
            return err;
        }

        public int Req_RestoreLobbyTicket(String userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context)
        {
            // Passes a timeout of 0, so timeOut_ is used.
            return __Req_RestoreLobbyTicket(userId, ticket, ticketSize, lobbyInfo, 0, payload, payloadSize, context);
        }
        internal int __Req_RestoreLobbyTicket(String userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            // Unlike the ticket join, this method does not null-check ticket; only lobbyInfo and
            // userId are checked.
            singletonInstance_.log_.DebugLog("Req_RestoreLobbyTicket");
            if ((lobbyInfo == null) || (userId == null))
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.Req_RestoreLobbyTicket()] invalid param");
                return 0x00113001;
            }
            LobbyInfo lobbyInfoX = (LobbyInfo)lobbyInfo;

            // A restore registers EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY. OnLobbyRestored casts
            // the event back to the restore answer type, so the two must stay paired.
            EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY eventType = new EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY();
            eventType.lobbyManager = this;
            eventType.context = context;
            int timeout = joinLobbyTimeout > 0 ? joinLobbyTimeout : this.timeOut_;
            uint reqId = eventHandler_.InsertRequestItem(eventType, timeout);
            Lobby preLobby = new Lobby(singletonInstance_, eventHandler_, secure_);
            preLobbyList_.InsertLobby(preLobby);

            // OnLobbyRestored is used instead of OnLobbyJoined, so that a successful restore also
            // gives back the rooms kept for the same session.
            preLobby.SetOnJoined(OnLobbyRestored, reqId);
            preLobby.SetOnLeaved(OnLobbyLeaved, null);
            preLobby.SetOnKicked(OnLobbyKicked, null);
            preLobby.SetOnDisconnected(OnLobbyDisconnected, null);

            eventType.prelobby_ = preLobby;

            int err = preLobby.RestoreLobbyTicket(lobbyInfoX.GetIp(), lobbyInfoX.GetPort(), lobbyInfoX.GetLobbyID(),
                                   userId, ticket, ticketSize, payload, payloadSize);
            if (err != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preLobbyList_.RemoveLobby(preLobby);
                preLobby.Release(0x00113F02);
            }
            return err;
        }

        public int Req_RestoreLobbyTicket(ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context)
        {
            // Same restore as the userId form, but keyed by usn, with a timeout of 0.
            return __Req_RestoreLobbyTicket(usn, ticket, ticketSize, lobbyInfo, 0, payload, payloadSize, context);
        }
        internal int __Req_RestoreLobbyTicket(ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            singletonInstance_.log_.DebugLog("Req_RestoreLobbyTicket");
            // Only lobbyInfo is checked; ticket may be null when it reaches the Lobby.
            if (lobbyInfo == null)
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.Req_RestoreLobbyTicket()] invalid param");
                return 0x00113001;
            }
            LobbyInfo lobbyInfoX = (LobbyInfo)lobbyInfo;

            EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY eventType = new EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY();
            eventType.lobbyManager = this;
            eventType.context = context;
            int timeout = joinLobbyTimeout > 0 ? joinLobbyTimeout : this.timeOut_;
            uint reqId = eventHandler_.InsertRequestItem(eventType, timeout);
            Lobby preLobby = new Lobby(singletonInstance_, eventHandler_, secure_);
            preLobbyList_.InsertLobby(preLobby);

            preLobby.SetOnJoined(OnLobbyRestored, reqId);
            preLobby.SetOnLeaved(OnLobbyLeaved, null);
            preLobby.SetOnKicked(OnLobbyKicked, null);
            preLobby.SetOnDisconnected(OnLobbyDisconnected, null);

            eventType.prelobby_ = preLobby;

            int err = preLobby.RestoreLobbyTicket(lobbyInfoX.GetIp(), lobbyInfoX.GetPort(), lobbyInfoX.GetLobbyID(),
                                   usn, ticket, ticketSize, payload, payloadSize);
            if (err != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preLobbyList_.RemoveLobby(preLobby);
                preLobby.Release(0x00113F02);
            }
            return err;
        }

        public int Req_RestoreLobbyPassword(String userId, String password, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context)
        {
            // Passes a timeout of 0, so timeOut_ is used.
            return __Req_RestoreLobbyPassword(userId, password, lobbyInfo, 0, payload, payloadSize, context);
        }

        internal int __Req_RestoreLobbyPassword(String userId, String password, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            singletonInstance_.log_.DebugLog("Req_RestoreLobbyPassword");
            // password is not null-checked here, unlike in __Req_JoinLobbyPassword.
            if ((lobbyInfo == null) || (userId == null))
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.Req_RestoreLobbyPassword()] invalid param");
                return 0x00113001;
            }
            LobbyInfo lobbyInfoX = (LobbyInfo)lobbyInfo;

            EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY eventType = new EVTIMPL_LOBBYMANAGER_ANS_RESTORE_LOBBY();
            eventType.lobbyManager = this;
            eventType.context = context;
            int timeout = joinLobbyTimeout > 0 ? joinLobbyTimeout : this.timeOut_;
            uint reqId = eventHandler_.InsertRequestItem(eventType, timeout);
            Lobby preLobby = new Lobby(singletonInstance_, eventHandler_, secure_);
            preLobbyList_.InsertLobby(preLobby);

            preLobby.SetOnJoined(OnLobbyRestored, reqId);
            preLobby.SetOnLeaved(OnLobbyLeaved, null);
            preLobby.SetOnKicked(OnLobbyKicked, null);
            preLobby.SetOnDisconnected(OnLobbyDisconnected, null);

            eventType.prelobby_ = preLobby;

            int err = preLobby.RestoreLobbyPassword(lobbyInfoX.GetIp(), lobbyInfoX.GetPort(), lobbyInfoX.GetLobbyID(),
                                   userId, password, payload, payloadSize);
            if (err != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preLobbyList_.RemoveLobby(preLobby);
                preLobby.Release(0x00113F02);
            }
            return err;
        }

        public void SetCallback(ILobbyManagerCallback callback)
        {
            callback_ = callback;
        }

        public ILobbyManagerCallback GetCallback()
        {
            return callback_;
        }

        public void SetData(object data)
        {
            data_ = data;
        }

        public object GetData()
        {
            return data_;
        }

        /// <summary>
        /// The value is used only for requests whose own timeout argument is zero or negative.
        /// </summary>
        public void SetReqTimeout(int msec)
        {
            timeOut_ = msec;
        }

        /// <summary>
        /// Every joined lobby is sent a keep-alive stamped with the same time. The count n is read
        /// once, so the list size is held fixed between PreventFromChangingSize and
        /// AllowToChangeSize while the loop runs.
        /// </summary>
        public void PollLobbyKeepAlive()
        {
            DateTime now = DateTime.Now;
            lobbyList_.PreventFromChangingSize();
            int n = lobbyList_.GetCount();
            for (int i = 0; i < n; i++)
            {
                Lobby item = lobbyList_.GetLobby(i);
                item.SendKeepAlive(now);
            }
            lobbyList_.AllowToChangeSize();
        }

        /// <summary>
        /// Does the same as PollLobbyKeepAlive for each session's list of left or kicked rooms,
        /// holding each list's size fixed during its loop.
        /// </summary>
        public void PollOrphanRoomKeepAlive()
        {
            DateTime now = DateTime.Now;
            foreach (var pair in myOrphanRooms_)
            {
                RoomList roomList = pair.Value;
                roomList.PreventFromChangingSize();
                int n = roomList.GetCount();
                for (int i = 0; i < n; i++)
                {
                    Room room = roomList.GetRoom(i);
                    room.SendKeepAlive(now);
                }
                roomList.AllowToChangeSize();
            }
        }

        /// <summary>
        /// Does the same for the rooms of disconnected lobbies that are still waiting for a
        /// restore.
        /// </summary>
        public void PollTempOrphanRoomKeepAlive()
        {
            DateTime now = DateTime.Now;
            foreach (var pair in myTempOrphanRooms_)
            {
                RoomList roomList = pair.Value;
                roomList.PreventFromChangingSize();
                int n = roomList.GetCount();
                for (int i = 0; i < n; i++)
                {
                    Room room = roomList.GetRoom(i);
                    room.SendKeepAlive(now);
                }
                roomList.AllowToChangeSize();
            }
        }

        /// <summary>
        /// Removes a pending lobby whose join timed out and releases it. The lobby is released even
        /// when it is not found in preLobbyList_; that case is only logged. No answer event is
        /// queued here. A null lobby is logged and ignored.
        /// </summary>
        internal void OnLobbyJoinedTimeout(Lobby lobby)
        {
            if (lobby == null)
            {
                this.singletonInstance_.log_.DebugLog("[Lobby OnLobbyJoinedTimeout] lobby is null");
                return;
            }
            this.singletonInstance_.log_.DebugLog(String.Format("[Lobby OnLobbyJoinedTimeout] Usn:?, LobbyId:0x{0:X}",
                         lobby.GetLobbyId()));

            if (this.preLobbyList_.RemoveLobby(lobby) == false)
            {
                this.singletonInstance_.log_.DebugLog("[Lobby OnLobbyJoinedTimeout] cannot find the lobby in prelobbylist");
            }
            lobby.Release(0x00113002);
        }

        /// <summary>
        /// Completes a join. The context is the reqId given to SetOnJoined. If the request item is
        /// already gone, the lobby is left untouched. Otherwise the lobby leaves preLobbyList_ and
        /// is either moved into lobbyList_ on success or released with a null lobby reported.
        /// Either way the answer event is queued with the payload received from the server.
        /// </summary>
        private void OnLobbyJoined(Lobby lobby, Lobby.JOINTYPE joinType, int errorCode, object context)
        {
            // The user number is logged only on success; on failure the lobby user may be missing,
            // so "?" is logged instead.
            if (errorCode == DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                this.singletonInstance_.log_.DebugLog(String.Format("[Lobby Joined(0x{0:X})] Usn:0x{1:X}, LobbyId:0x{2:X}",
                                                        errorCode, lobby.GetMyLobbyUser().GetUserNo(), lobby.GetLobbyId()));
            }
            else
            {
                this.singletonInstance_.log_.DebugLog(String.Format("[Lobby Joined(0x{0:X})] Usn:?, LobbyId:0x{1:X}",
                                                        errorCode, lobby.GetLobbyId()));
            }
            // This is an unboxing cast, so the context must be exactly a uint, as set in the join
            // methods.
            uint reqId = (uint)context;
            EVT_LOBBYMANAGER eventType = (EVT_LOBBYMANAGER)this.eventHandler_.DeleteRequestItem(reqId);
            if (eventType == null)
            {
                singletonInstance_.log_.DebugLog(String.Format("[Lobby Joined(0x{0:X})] Ignore event.(cannot find request)",
                                                                errorCode, lobby.GetLobbyId()));
                return;
            }

            Lobby retLobby = lobby;
            // The payload is read before the lobby can be released below, so it still reaches the
            // event.
            byte[] inContentData = lobby.GetInContentData();
            int inContentDataSize = lobby.GetInContentDataSize();
            // A lobby that is no longer pending is treated as failed. Even a DRADAVIO_ERR_NONE
            // result is replaced by 0x00113203.
            if (this.preLobbyList_.RemoveLobby(lobby) == false)
            {
                errorCode = 0x00113203;
            }
            if (errorCode != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                lobby.Release(0x00113F02);
                retLobby = null;
            }
            else
            {
                this.lobbyList_.InsertLobby(lobby);
            }

            // The event type depends on the join path. Anonymous joins registered the anonymous
            // answer event and the other joins registered EVTIMPL_LOBBYMANAGER_ANS_JOIN_LOBBY, so
            // each cast matches what was inserted.
            if ((int)joinType == (int)Lobby.JOINTYPE.ANONYMOUS)
            {
                EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS eventTypeEx = (EVT_LOBBYMANAGER_ANS_JOIN_LOBBY_ANONYMOUS)eventType;
                eventTypeEx.lobby = retLobby;
                eventTypeEx.errorCode = errorCode;
                eventTypeEx.payload = inContentData;
                eventTypeEx.payloadSize = inContentDataSize;

                eventHandler_.QueueEvent(eventTypeEx);
            }
            else
            {
                EVT_LOBBYMANAGER_ANS_JOIN_LOBBY eventTypeEx = (EVT_LOBBYMANAGER_ANS_JOIN_LOBBY)eventType;
                eventTypeEx.lobby = retLobby;
                eventTypeEx.errorCode = errorCode;
                eventTypeEx.payload = inContentData;
                eventTypeEx.payloadSize = inContentDataSize;

                eventHandler_.QueueEvent(eventTypeEx);
            }
        }

        /// <summary>
        /// Completes a restore in the same way OnLobbyJoined completes a join. It also reports the
        /// lobby's restore room ticket list and, on success, gives back any rooms kept when the
        /// same session disconnected.
        /// </summary>
        private void OnLobbyRestored(Lobby lobby, Lobby.JOINTYPE joinType, int errorCode, object context)
        {
            if (errorCode == DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                singletonInstance_.log_.DebugLog(String.Format("[Lobby Restored(0x{0:X})] Usn:0x{1:X}, LobbyId:0x{2:X}",
                                                                errorCode, lobby.GetMyLobbyUser().GetUserNo(), lobby.GetLobbyId()));
            }
            else
            {
                singletonInstance_.log_.DebugLog(String.Format("[Lobby Restored(0x{0:X})] Usn:?, LobbyId:0x{1:X}",
                                                                errorCode, lobby.GetLobbyId()));
            }
            uint reqId = (uint)context;
            EVT_LOBBYMANAGER eventType = (EVT_LOBBYMANAGER)eventHandler_.DeleteRequestItem(reqId);
            if (eventType == null)
            {
                singletonInstance_.log_.DebugLog(String.Format("[Lobby Restored(0x{0:X})] Ignore event.(cannot find request)",
                                                                errorCode, lobby.GetLobbyId()));
                return;
            }
            Lobby retLobby = lobby;
            byte[] inContentData = lobby.GetInContentData();
            int inContentDataSize = lobby.GetInContentDataSize();
            // Captured before a possible release so that the event still carries it.
            RestoreRoomTicketList restoreRoomTicketList = lobby.GetRestoreRoomTicketList();

            if (preLobbyList_.RemoveLobby(lobby) == false)
            {
                errorCode = 0x00113203;
            }
            if (errorCode != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                lobby.Release(0x00113F02);
                retLobby = null;
            }
            else
            {
                lobbyList_.InsertLobby(lobby);
                // Example: session S disconnected with 2 rooms, so myTempOrphanRooms_[S] holds
                // them. A restore that yields a lobby with session S passes those 2 rooms to
                // RestoreMyRoomList and removes key S, so the list has a single owner.
                if (myTempOrphanRooms_.ContainsKey(lobby.GetLobbySessionId()))
                {
                    lobby.RestoreMyRoomList(myTempOrphanRooms_[lobby.GetLobbySessionId()]);
                    myTempOrphanRooms_.Remove(lobby.GetLobbySessionId());
                }
            }

            EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY eventTypeEx = (EVT_LOBBYMANAGER_ANS_RESTORE_LOBBY)eventType;
            eventTypeEx.lobby = retLobby;
            eventTypeEx.errorCode = errorCode;
            eventTypeEx.payload = inContentData;
            eventTypeEx.payloadSize = inContentDataSize;
            eventTypeEx.restoreRoomTicketList = restoreRoomTicketList;

            eventHandler_.QueueEvent(eventTypeEx);
        }

        /// <summary>
        /// Copies each room of the lobby's own list into myOrphanRooms_ under the lobby's session
        /// id. The list is created on first use and appended to afterwards. Example: two lobbies
        /// with session S and 1 and 2 rooms leave one after the other, and S ends up with 3 rooms.
        /// A lobby with no rooms adds no key.
        /// </summary>
        private void AddOrphanRooms(Lobby lobby)
        {
            RoomList orphanList = (RoomList)lobby.GetMyRoomList();
            int num = orphanList.GetCount();
            if (num > 0)
            {
                if (myOrphanRooms_.ContainsKey(lobby.GetLobbySessionId()) == false)
                {
                    myOrphanRooms_[lobby.GetLobbySessionId()] = new RoomList();
                }
                for (int i = 0; i < num; i++)
                {
                    myOrphanRooms_[lobby.GetLobbySessionId()].InsertRoom((Room)orphanList.At(i));
                }
            }
        }

        /// <summary>
        /// The rooms are copied out before the lobby is removed and released, since AddOrphanRooms
        /// reads the lobby's room list.
        /// </summary>
        private void OnLobbyLeaved(Lobby lobby, object context)
        {
            this.singletonInstance_.log_.DebugLog(String.Format("[Lobby Leaved] Usn:0x{0:X}, LobbyId:0x{1:X}",
                                    lobby.GetMyLobbyUser().GetUserNo(), lobby.GetLobbyId()));
            this.AddOrphanRooms(lobby);

            this.lobbyList_.RemoveLobby(lobby);
            lobby.Release(0x00113F04);
        }
        
        /// <summary>
        /// Handled like a leave, including the room hand-off, but the lobby is released with a
        /// different code.
        /// </summary>
        private void OnLobbyKicked(Lobby lobby, object context)
        {
            this.singletonInstance_.log_.DebugLog(String.Format("[Lobby Kicked] Usn:0x{0:X}, LobbyId:0x{1:X}",
                                    lobby.GetMyLobbyUser().GetUserNo(), lobby.GetLobbyId()));
            this.AddOrphanRooms(lobby);

            this.lobbyList_.RemoveLobby(lobby);
            lobby.Release(0x00113F05);
        }
        /// <summary>
        /// Unlike a leave or kick, the lobby's own room list object is stored, replacing any
        /// earlier list for that session. Nothing is stored when the session id is null or the list
        /// is empty. The user number is guarded because a disconnected lobby may have no user.
        /// </summary>
        private void OnLobbyDisconnected(Lobby lobby, object context)
        {
            string s_user = lobby.GetMyLobbyUser() != null ? lobby.GetMyLobbyUser().GetUserNo().ToString("X") : "?";
            this.singletonInstance_.log_.DebugLog(String.Format("[Lobby Disconnected] Usn:0x{0}, LobbyId:0x{1:X}",
                                    s_user, lobby.GetLobbyId()));
            LobbySessionId lobbySessionId = lobby.GetLobbySessionId();
            if (lobbySessionId != null)
            {
                RoomList orphanList = (RoomList)lobby.GetMyRoomList();
                if (orphanList.GetCount() > 0)
                {
                    this.myTempOrphanRooms_[lobbySessionId] = orphanList;
                }
            }

            this.lobbyList_.RemoveLobby(lobby);
            lobby.Release(0x00113F06);
        }

        /// <summary>
        /// Only the socket-side state is reset here. The request item registered for the lobby-list
        /// request is not deleted by this method.
        /// </summary>
        internal void CancelRequestToCds()
        {
            singletonInstance_.log_.DebugLog("[LobbyManager.CancelRequestToCds]");
            if (this.isCdsReqInProgress_ == true)
            {
                ResetCdsData();
            }
            else
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.CancelRequestToCds] no request to cds is in progresss.");
            }
        }
        
        // @~english
        // @brief Initialize CDS Connection
        private void ResetCdsData()
        {
            // Ends every CDS request, whether it succeeded, failed or was cancelled. It clears the
            // busy flag, empties the buffer, stops Tick polling, and shuts down and closes the
            // socket. When there is no socket, those socket steps are skipped.
            singletonInstance_.log_.DebugLog("[LobbyManager Cds Data Reset]");
            isCdsReqInProgress_ = false;
            // MemoryStream.SetLength(0) also moves Position to 0, so the next reply is written
            // from offset 0.
            cdsBuffer_.SetLength(0);
            singletonInstance_.engine_.UnregisterTick(Tick);
            if (cdsClientSocket_ != null)
            {
                if (cdsClientSocket_.Connected == true)
                {
                    try
                    {
                        // @~english
                        // @brief The connection on the server side is passively closed
                        // @~japanese
                        // @brief サーバー側の接続を受動的に閉じるために切断を即時行う
                        cdsClientSocket_.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception e)
                    {
                        singletonInstance_.log_.DebugLog("[LobbyManager.ResetCdsData.Shutdown] failed : " + e.Message);
                    }
                }
                cdsClientSocket_.Close();
                cdsClientSocket_ = null;
            }
        }

        /// <summary>
        /// Runs when the async connect finishes. Events for a socket other than the current one,
        /// such as one left from a reset request, are ignored. On a connect error the request is
        /// answered with 0x00113101. On success the request is framed and sent once; Tick polling
        /// starts if the send succeeds, and otherwise the request is answered with 0x00113102.
        /// </summary>
        private void CdsOnConnected(
            Socket s, int errorCode, int socketErrorCode, String errorMsg, String stackTrace)
        {
            if (s != this.cdsClientSocket_)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp("[LobbyManager.CdsOnConnected] An OnConnected event arrived, but socket does not match. The event is ignored.");
                return;
            }
            else if (this.cdsClientSocket_ == null)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp("[LobbyManager.CdsOnConnected] An OnConnected event arrived, but socket is null. The event is ignored.");
                return;
            }
            else if (errorCode != DRADAVIOErrorCode.DRADAVIO_ERR_NONE)
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.CdsOnConnected] errorCode(" + errorCode + "), socketError(" + socketErrorCode + "), errorMsg(" + errorMsg + ")");
                singletonInstance_.log_.DebugLog("[LobbyManager.CdsOnConnected] stack : " + stackTrace);

                ResetCdsData();
                // A null event means the request item is no longer registered, so there is nothing
                // to answer.
                EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST eventType = (EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST)eventHandler_.DeleteRequestItem(contextArray_.reqId);
                if (eventType == null)
                {
                    singletonInstance_.log_.DebugLog(String.Format("[CdsOnConnected LobbyManager()] Cannot find connect request."));
                    return;
                }
                eventType.errorCode = 0x00113101;
                eventHandler_.QueueEvent(eventType);
                return;
            }
            CDS_ReqChannelList sendData = contextArray_.req;
            MemoryStream memStream = new MemoryStream();
            BinaryWriter writeStream = new BinaryWriter(memStream);
            // Frame layout: a 4-byte big-endian body length, then the serialized body. Example: a
            // 40-byte body is preceded by 00 00 00 28. CdsOnRecved reads replies framed the same
            // way.
            writeStream.Write(IPAddress.HostToNetworkOrder(sendData.GetLength()));
            sendData.Save(writeStream); //Send data serialized
            writeStream.Flush();

            bool isSendSuccess = false;
            SocketError errorCode2;
            int sentSize = 0;

            try
            {
                // @~english
                // @brief Request was sent to CDS
                sentSize += cdsClientSocket_.Send(memStream.GetBuffer(), sentSize, ((int)memStream.Length - sentSize), SocketFlags.None, out errorCode2);
                if (errorCode2 == SocketError.Success)
                {
                    isSendSuccess = true;
                }
                else
                {
                    singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : " + errorCode2.ToString());
                }
            }
            catch (ArgumentNullException)
            {
                singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : ArgumentNullException");
            }
            catch (ArgumentOutOfRangeException)
            {
                singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : ArgumentOutOfRangeException");
            }
            catch (ObjectDisposedException)
            {
                singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : ObjectDisposedException");
            }
            catch (SocketException e)
            {
                singletonInstance_.log_.DebugLog("[CdsOnConnected LobbyManager()] cdsClientSocket_.Send() failed : SocketException(" + e.ErrorCode + ")");
            }
            // Closing the writer also closes memStream.
            writeStream.Close();

            if (isSendSuccess)
            {
                // @~english
                // @brief Prepares to receive the response from the CDS.
                // @~japanese
                // @brief CDSからのレスポンスを受け取る準備を行う。
                singletonInstance_.engine_.RegisterTick(Tick);
            }
            else
            {
                ResetCdsData();
                EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST eventType = (EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST)eventHandler_.DeleteRequestItem(contextArray_.reqId);
                if (eventType == null)
                {
                    singletonInstance_.log_.DebugLog(String.Format("[CdsOnConnected LobbyManager()] Cannot find connect request."));
                    return;
                }
                eventType.errorCode = 0x00113102;
                eventHandler_.QueueEvent(eventType);
            }
        }

        /// <summary>
        /// Called by the engine while registered. It hands the count of bytes waiting to
        /// CdsOnRecved. A lost connection or any exception ends the request through CdsOnClosed.
        /// </summary>
        private void Tick()
        {
            if (cdsClientSocket_ == null)
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.Tick] ERROR : socket is null");
                return;
            }
            if (cdsClientSocket_.Connected == false)
            {
                CdsOnClosed();
                return;
            }
            try
            {
                int available = cdsClientSocket_.Available;
                if (available > 0)
                {
                    // The reqId comes from the current context, so the reply is matched to the
                    // latest lobby-list request.
                    CdsOnRecved(available, contextArray_.reqId);
                }
            }
            catch (SocketException e)
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.Tick] SocketException (" + e.ErrorCode + ")");
                CdsOnClosed();
            }
            catch (Exception e)
            {
                singletonInstance_.log_.DebugLog("[LobbyManager.Tick] Exception (" + e.ToString() + ")");
                CdsOnClosed();
            }
        }

        /// <summary>
        /// Only resets the CDS state; no answer event is queued here.
        /// </summary>
        private void CdsOnClosed()
        {
            singletonInstance_.log_.DebugLog("[LobbyManager.CdsOnClosed]");
            ResetCdsData();
        }

        /// <summary>
        /// Appends at least the waiting bytes to cdsBuffer_, then checks whether a whole framed
        /// reply is present. If it is not, the buffer keeps its bytes for the next Tick. If it is,
        /// polling stops, the body is parsed and the answer is queued, and ResetCdsData ends the
        /// request.
        /// </summary>
        private void CdsOnRecved(int available, uint reqId)
        {
            if (cdsClientSocket_ == null)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp("[LobbyManager.CdsOnRecved] ERROR : socket cannnot be null. The packet is ignored.");
                return;
            }

            int receiveSize = 0;
            // At most 256 bytes are read per Receive call.
            byte[] buffIn = new byte[256];    // Reduces the amount of stack used.

            while (true)
            {
                // The loop stops once the total received reaches available. Example: with
                // available 600, the calls return 256, 256 and 88.
                int recvsize = cdsClientSocket_.Receive(buffIn);
                this.cdsBuffer_.Write(buffIn, 0, recvsize);
                receiveSize += recvsize;

                if (receiveSize >= available)
                {
                    break;
                }
            }

            // Writes leave Position at the end. It is restored on the early returns so that the
            // next Write appends rather than overwriting.
            long curPosition = cdsBuffer_.Position;
            cdsBuffer_.Position = 0;
            if (cdsBuffer_.Length < 4)
            {
                singletonInstance_.log_.DebugLog("[cdsOnRecved LobbyManager()] readStream.GetAvailableBytes() < 4 - no error");
                cdsBuffer_.Position = curPosition;
                return;
            }

            // The prefix is big-endian and does not count its own 4 bytes. Example: 00 00 01 00
            // gives len 256, so the buffer needs at least 260 bytes.
            uint len = (uint)System.Net.IPAddress.NetworkToHostOrder((Int32)(cdsStreamReader_.ReadUInt32()));
            if (cdsBuffer_.Length < (len + 4))
            {
                singletonInstance_.log_.DebugLog("[cdsOnRecved LobbyManager()] readStream.GetAvailableBytes() < len - no error");
                // @~english
                // An entire message portion still has not arrived.
                // @~japanese
                // まだメッセージ一式分が到着していない。途中から読み戻す
                cdsBuffer_.Position = curPosition;
                return;
            }

            CDS_ResChannelList channelList = new CDS_ResChannelList();

            // Polling is stopped before parsing so that Tick does not deliver this reply a second
            // time.
            singletonInstance_.engine_.UnregisterTick(Tick);
            // Skips the length prefix. Any bytes after len + 4 are dropped by ResetCdsData below.
            cdsBuffer_.Position = 4;
            channelList.Load(cdsStreamReader_);

            // @~english
            // The response of the CDS, the transmission of the response to the Application side
            // @~japanese
            // CDSのレスポンスを受け取って、レスポンスをアプリケーション側に伝搬する
            EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST eventType = (EVT_LOBBYMANAGER_ANS_GET_LOBBYINFOLIST)eventHandler_.DeleteRequestItem(reqId);
            if (eventType == null)
            {
                singletonInstance_.log_.DebugLog("[cdsOnRecved LobbyManager()] Ignore event.(cannot find request)");
            }
            else
            {
                LobbyInfoList lobbyInfoList = new LobbyInfoList(channelList.chnDataList);
                eventType.lobbyInfoList = lobbyInfoList;
                eventType.errorCode = DRADAVIOErrorCode.DRADAVIO_ERR_NONE;
                eventHandler_.QueueEvent(eventType);
            }

            // The socket is closed after a single reply, so each lobby-list request uses its own
            // connection.
            ResetCdsData();
        }

        // @~english
        // @param　room Object of Room class
        internal bool RemoveOrphanRoom(Room room)
        {
            if (this.myOrphanRooms_.ContainsKey(room.GetLobbySessionId()))
            {
                return this.myOrphanRooms_[room.GetLobbySessionId()].RemoveRoom(room);
            }
            return false;
        }
        // @~english
        // @param　room Object of Room class
        internal bool RemoveTempOrphanRoom(Room room)
        {
            if (this.myTempOrphanRooms_.ContainsKey(room.GetLobbySessionId()))
            {
                return this.myTempOrphanRooms_[room.GetLobbySessionId()].RemoveRoom(room);
            }
            return false;
        }

        // @~english
        // For DEBUG test only
        // @param count answer of the indicated number
        internal bool DebugTest_OrphanRoomCount(int count)
        {
            // Compares against the number of session ids, not the number of rooms.
            return ((count == this.myOrphanRooms_.Count) ? true : false);
        }

        // @~english
        // For DEBUG test only
        // @param count answer of the indicated number
        internal bool DebugTest_TempOrphanRoomCount(int count)
        {
            return ((count == this.myTempOrphanRooms_.Count) ? true : false);
        }

        /// <summary>
        /// Pairs the reqId and request body of the one in-flight CDS request, so the connect and
        /// receive callbacks can find both.
        /// </summary>
        internal class Req_GetLobbyInfoListContext
        {
            public uint reqId;
            public CDS_ReqChannelList req;

            public Req_GetLobbyInfoListContext()
            {
            }
        }

        /// <summary>
        /// The caller's timeout is used when it is positive; otherwise timeOut_ applies.
        /// </summary>
        public int Req_GetLobbyInfoList_Timeout(String ip, uint port, uint lobbyType, Int64 gameNo, int cdsConnectTimeout, object context)
        {
            return __Req_GetLobbyInfoList(ip, port, lobbyType, gameNo, 0, cdsConnectTimeout, context, false);
        }

        public int Req_GetLobbyInfoList_Timeout(String ip, uint port, uint lobbyType, Int64 gameNo, Int64 channelGroupId, int cdsConnectTimeout, object context)
        {
            return __Req_GetLobbyInfoList(ip, port, lobbyType, gameNo, channelGroupId, cdsConnectTimeout, context, true);
        }

        /// <summary>
        /// joinLobbyTimeout follows the same rule: a value of zero or less falls back to timeOut_.
        /// </summary>
        public int Req_JoinLobbyAnonymous_Timeout(ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            return __Req_JoinLobbyAnonymous(lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
        }

        public int Req_JoinLobbyTicket_Timeout(String userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            return __Req_JoinLobbyTicket(userId, ticket, ticketSize, lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
        }

        public int Req_JoinLobbyTicket_Timeout(ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            return __Req_JoinLobbyTicket(usn, ticket, ticketSize, lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
        }

        public int Req_JoinLobbyPassword_Timeout(String userId, String password, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            return __Req_JoinLobbyPassword(userId, password, lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
        }

        public int Req_RestoreLobbyTicket_Timeout(String userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            return __Req_RestoreLobbyTicket(userId, ticket, ticketSize, lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
        }

        public int Req_RestoreLobbyTicket_Timeout(ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            return __Req_RestoreLobbyTicket(usn, ticket, ticketSize, lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
        }

        public int Req_RestoreLobbyPassword_Timeout(String userId, String password, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context)
        {
            return __Req_RestoreLobbyPassword(userId, password, lobbyInfo, joinLobbyTimeout, payload, payloadSize, context);
        }

        /// <summary>
        /// This and the overloads below pass a null context and, where it applies, a null payload
        /// with size 0.
        /// </summary>
        public int Req_GetLobbyInfoList(String ip, uint port, uint lobbyType, Int64 gameNo)
        {
            return Req_GetLobbyInfoList(ip, port, lobbyType, gameNo, null);
        }

        public int Req_GetLobbyInfoList(String ip, uint port, uint lobbyType, Int64 gameNo, Int64 channelGroupId)
        {
            return Req_GetLobbyInfoList(ip, port, lobbyType, gameNo, channelGroupId, null);
        }

        public int Req_JoinLobbyAnonymous(ILobbyInfo lobbyInfo, byte[] payload, int payloadSize)
        {
            return Req_JoinLobbyAnonymous(lobbyInfo, payload, payloadSize, null);
        }

        public int Req_JoinLobbyAnonymous(ILobbyInfo lobbyInfo)
        {
            return Req_JoinLobbyAnonymous(lobbyInfo, null, 0, null);
        }

        public int Req_JoinLobbyTicket(String userId,
                                         byte[] ticket,
                                         int ticketSize,
                                         ILobbyInfo lobbyInfo,
                                         byte[] payload,
                                         int payloadSize)
        {
            return Req_JoinLobbyTicket(userId, ticket, ticketSize, lobbyInfo, payload, payloadSize, null);
        }

        public int Req_JoinLobbyTicket(String userId,
                                         byte[] ticket,
                                         int ticketSize,
                                         ILobbyInfo lobbyInfo)
        {
            return Req_JoinLobbyTicket(userId, ticket, ticketSize, lobbyInfo, null, 0, null);
        }

        public int Req_JoinLobbyTicket(ulong usn,
                                          byte[] ticket,
                                          int ticketSize,
                                          ILobbyInfo lobbyInfo,
                                          byte[] payload,
                                          int payloadSize)
        {
            return Req_JoinLobbyTicket(usn, ticket, ticketSize, lobbyInfo, payload, payloadSize, null);
        }

        public int Req_JoinLobbyTicket(ulong usn,
                                          byte[] ticket,
                                          int ticketSize,
                                          ILobbyInfo lobbyInfo)
        {
            return Req_JoinLobbyTicket(usn, ticket, ticketSize, lobbyInfo, null, 0, null);
        }

        public int Req_JoinLobbyPassword(String userId,
                                           String password,
                                           ILobbyInfo lobbyInfo,
                                           byte[] payload,
                                           int payloadSize)
        {
            return Req_JoinLobbyPassword(userId, password, lobbyInfo, payload, payloadSize, null);
        }

        public int Req_JoinLobbyPassword(String userId,
                                           String password,
                                           ILobbyInfo lobbyInfo)
        {
            return Req_JoinLobbyPassword(userId, password, lobbyInfo, null, 0, null);
        }

        public int Req_RestoreLobbyTicket(String userId,
                                             byte[] ticket,
                                             int ticketSize,
                                             ILobbyInfo lobbyInfo,
                                             byte[] payload,
                                             int payloadSize)
        {
            return Req_RestoreLobbyTicket(userId, ticket, ticketSize, lobbyInfo, payload, payloadSize, null);
        }

        public int Req_RestoreLobbyTicket(String userId,
                                             byte[] ticket,
                                             int ticketSize,
                                             ILobbyInfo lobbyInfo)
        {
            return Req_RestoreLobbyTicket(userId, ticket, ticketSize, lobbyInfo, null, 0, null);
        }

        public int Req_RestoreLobbyTicket(ulong usn,
                                              byte[] ticket,
                                              int ticketSize,
                                              ILobbyInfo lobbyInfo,
                                              byte[] payload,
                                              int payloadSize)
        {
            return Req_RestoreLobbyTicket(usn, ticket, ticketSize, lobbyInfo, payload, payloadSize, null);
        }

        public int Req_RestoreLobbyTicket(ulong usn,
                                              byte[] ticket,
                                              int ticketSize,
                                              ILobbyInfo lobbyInfo)
        {
            return Req_RestoreLobbyTicket(usn, ticket, ticketSize, lobbyInfo, null, 0, null);
        }

        public int Req_RestoreLobbyPassword(String userId,
                                              String password,
                                              ILobbyInfo lobbyInfo,
                                              byte[] payload,
                                              int payloadSize)
        {
            return Req_RestoreLobbyPassword(userId, password, lobbyInfo, payload, payloadSize, null);
        }

        public int Req_RestoreLobbyPassword(String userId,
                                              String password,
                                              ILobbyInfo lobbyInfo)
        {
            return Req_RestoreLobbyPassword(userId, password, lobbyInfo, null, 0, null);
        }

        /// <summary>
        /// Sets the default request timeout to 5000 ms.
        /// </summary>
        public void SetReqTimeout()
        {
            SetReqTimeout(5000);
        }
    }
}
