/*
 * Runs the client side of a lobby session. It connects to a lobby server, performs one of seven
 * join or restore exchanges, then sends lobby requests and handles notifications the server
 * pushes. Each Join* or Restore* method records joinType_ and passes its request args to the
 * connector; OnConnected casts them back and sends the matching join call, and the join reply
 * handler fills in the session fields and reports through onJoined_. Most answered requests
 * register an answer event with eventHandler_, send its request id as the call context, then take
 * the event back by id in the reply handler, fill it and queue it. Room create, join and restore
 * keep a Room in preRoomList_ until its join callback either moves it to roomList_ or releases it,
 * while pushes bound in RegisterRPC update the realtime lists, the user token and the keep-alive
 * state.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Common;
using DRADAVIO.Client._XRPCArgs;


namespace DRADAVIO.Client
{
    /// <summary>
    /// One instance tracks a single lobby connection through lobbySvrConnector_. The eventHandler_
    /// passed in holds pending requests by id and receives queued answer events, and it is shared
    /// with every Room this lobby creates.
    /// </summary>
    internal sealed class Lobby : ILobby
    {
        /// <summary>
        /// Callback signatures for the lobby's owner. Each one hands back the context object that
        /// was registered with the matching Set* method. The join callback's context is also
        /// unboxed as a UInt32 request id by the join handlers below.
        /// </summary>
        public delegate void OnLobbyDisconnected(Lobby lobby, object context);
        /// <summary>
        /// errorCode is one of three kinds: a connect or transport error, a local failure to issue
        /// the join call, or the errCode the server returned in its join reply.
        /// </summary>
        public delegate void OnLobbyJoined(Lobby lobby, JOINTYPE joinType, int errorCode, object context);
        public delegate void OnLobbyKicked(Lobby lobby, object context);
        public delegate void OnLobbyLeaved(Lobby lobby, object context);

        public enum JOINTYPE
        {
            ANONYMOUS = 0,
            TICKET1 = 1,
            TICKET2 = 2,
            PASSWORD = 3,

            // for restore only

            RESTORETICKET1 = 4,
            RESTORETICKET2 = 5,
            RESTOREPASSWORD = 6,
        };

        /// <summary>
        /// Release sets this once and nothing clears it, so only the first Release call logs or
        /// disconnects.
        /// </summary>
        private bool inReleasePhase_;
        private SingletonManager singletonInstance_;
        private EventHandler eventHandler_;
        private XRPCConnector lobbySvrConnector_;

        /// <summary>
        /// Minimum gap in milliseconds between keep-alive sends in SendKeepAlive. SetAliveInterval
        /// changes it.
        /// </summary>
        private int aliveTimeout_ = 3000; // 3 sec - default value
        /// <summary>
        /// When true, keep-alives use XL_Alive_1, which has a reply handler, and SendKeepAlive
        /// waits for that reply before sending again. When false, XL_Alive_2 goes out with no reply
        /// handler and only the interval applies.
        /// </summary>
        private bool aliveAck_ = true;
        /// <summary>
        /// How long in milliseconds an acknowledged keep-alive may stay unanswered before
        /// SendKeepAlive disconnects. SetAliveTimeout changes it; SetAliveInterval does not.
        /// </summary>
        private int maxLatency_ = 5000; // 5 sec - default value
        /// <summary>
        /// Both times start at tick 0, so they compare equal and the first SendKeepAlive does not
        /// wait for an ack. The request time is later taken from the caller's curTime, and the ack
        /// time from DateTime.Now.
        /// </summary>
        private DateTime lastAliveReqTime_ = new DateTime(0);
        private DateTime lastAliveAckTime_ = new DateTime(0);

        /// <summary>
        /// The join callback's context doubles as the id of the pending join request. OnConnected,
        /// each join reply handler, OnDisconnected (before a user exists) and XLC_KickLobbyUser_1
        /// unbox it as UInt32 and look it up in eventHandler_. It must therefore be a boxed UInt32
        /// while a join is in progress, since unboxing null or another type throws.
        /// </summary>
        private OnLobbyJoined onJoined_;
        private object onJoinedContext_;
        private OnLobbyLeaved onLeaved_;
        private object onLeavedContext_;
        private OnLobbyKicked onKicked_;
        private object onKickedContext_;
        private OnLobbyDisconnected onDisconnected_;
        private object onDisconnectedContext_;

        //input data for swap start
        byte[] inContentData_;
        /// <summary>
        /// Holds the content from the most recent join or restore reply that arrived without a
        /// transport error. It is replaced even when the server's errCode reports a failure, and
        /// the size is the list count at that time.
        /// </summary>
        int inContentDataSize_;
        //input data for swap end

        private JOINTYPE joinType_;
        /// <summary>
        /// Null until a join or restore succeeds. OnDisconnected uses its presence to tell a
        /// dropped session apart from a failed join. An anonymous join sets a LobbyUser built with
        /// no arguments.
        /// </summary>
        private LobbyUser myLobbyUser_;

        /// <summary>
        /// Taken from the argument of each join or restore call, not from the reply. It is used for
        /// room tickets, room requests and the restore ticket list.
        /// </summary>
        private uint lobbyId_;
        private string lobbyName_;

        /// <summary>
        /// Passed to Room.JoinRoom and Room.RestoreRoom. It is set from each successful join reply
        /// and replaced whenever XLC_UpdateLobbyUserToken_1 arrives.
        /// </summary>
        private byte[] lobbyUserToken_;
        private int lobbyUserTokenSize_;

        /// <summary>
        /// Result of the last successful one-shot room info query. It starts as an empty list, so
        /// GetRoomInfoList never returns null before the first query.
        /// </summary>
        private RoomInfoList roomInfoList_ = new RoomInfoList();
        /// <summary>
        /// Room info views that the server keeps updating, keyed by the view id returned in the
        /// reply. The XLC_*RoomInfo_1 push handlers ignore any view id that is not in this map.
        /// </summary>
        private Dictionary<uint, IRoomInfoList> realtimeRoomInfoListMap_ = new Dictionary<uint, IRoomInfoList>();

        /// <summary>
        /// Result of the last successful one-shot lobby user query. It starts as an empty list.
        /// </summary>
        private LobbyUserList lobbyUserList_ = new LobbyUserList();
        /// <summary>
        /// Lobby user views kept current by XLC_*LobbyUser_1 pushes, keyed by the reply's view id.
        /// Pushes for view ids that are not present are dropped without an event.
        /// </summary>
        private Dictionary<uint, ILobbyUserList> realtimeLobbyUserListMap_ = new Dictionary<uint, ILobbyUserList>();

        /// <summary>
        /// Rooms whose create, join or restore is still in flight. The answer event also holds the
        /// new room in preroom_, and OnRoomJoined, OnRoomRestored or OnRoomJoinedTimeout later
        /// takes it out.
        /// </summary>
        private RoomList preRoomList_ = new RoomList();
        /// <summary>
        /// Rooms whose join or restore succeeded. PollRoomKeepAlive walks this list, and the leave,
        /// kick and disconnect callbacks remove rooms from it.
        /// </summary>
        private RoomList roomList_ = new RoomList();
        /// <summary>
        /// Null until a restore reply succeeds. After that it holds the tickets for the rooms the
        /// server listed, minus any room already in roomList_ at that moment.
        /// </summary>
        public RestoreRoomTicketList restoreRoomTicketList_ = null;

        private ILobbyCallback callback_;
        private object data_;
        /// <summary>
        /// A non-null value means a session is active. The room create, join and restore requests
        /// refuse with 1126914 while it is null, and a successful leave or a kick during a session
        /// sets it back to null.
        /// </summary>
        private LobbySessionId lobbySessionId_;
        /// <summary>
        /// Set by Disconnect(int) and overwritten by OnDisconnected with the connector's error
        /// code; Release does not touch it.
        /// </summary>
        private int disconnectReason_;
        /// <summary>
        /// Timeout passed with every registered request. It stays 0 until SetReqTimeout is called;
        /// the parameterless overload sets 5000.
        /// </summary>
        private int timeOut_;

        /// <summary>
        /// When true, every outgoing call ORs 4 into its options. The same flag is passed to the
        /// connector and to every Room this lobby creates.
        /// </summary>
        private bool secure_;


        /// <summary>
        /// Only wires the connector's callbacks. No connection is made until a Join* or Restore*
        /// method calls Connect.
        /// </summary>
        public Lobby(SingletonManager singletonInstance, EventHandler eventHandler, bool secure)
        {
            this.singletonInstance_ = singletonInstance;
            this.eventHandler_ = eventHandler;
            this.secure_ = secure;
            this.lobbySvrConnector_ = new XRPCConnector(singletonInstance, this.secure_);

            this.lobbySvrConnector_.SetOnConnect(OnConnected);
            this.lobbySvrConnector_.SetOnDisconnect(OnDisconnected);
            this.lobbySvrConnector_.SetRegisterRPC(RegisterRPC);
        }


        /// <summary>
        /// Shuts the lobby down at most once. The flag is set before anything else, so a second
        /// call returns at once even if the first found no connection.
        /// </summary>
        public void Release(int reason)
        {
            if (this.inReleasePhase_ == true)
            {
                return;
            }

            this.singletonInstance_.log_.DebugLog("Lobby.Release : reason=" + reason.ToString("X"));
            this.inReleasePhase_ = true;

            // The connector's callbacks are cleared before Disconnect, so the connector no longer
            // holds this lobby's handlers during or after the disconnect. When there is no
            // connection, only the flag changes.
            if (this.lobbySvrConnector_.IsConnected() == true)
            {
                this.lobbySvrConnector_.SetOnConnect(null);
                this.lobbySvrConnector_.SetOnDisconnect(null);
                this.lobbySvrConnector_.SetRegisterRPC(null);
                this.lobbySvrConnector_.Disconnect(reason);
            }
        }


        /// <summary>
        /// Uses the fixed reason code 1130248.
        /// </summary>
        public void Disconnect()
        {
            this.Disconnect(1130248);
        }


        /// <summary>
        /// Does nothing when not connected. Unlike Release, it records the reason first so
        /// GetDisconnectReason can report it, and it issues the disconnect before it clears the
        /// callbacks.
        /// </summary>
        public void Disconnect(int reason)
        {
            if (this.lobbySvrConnector_.IsConnected() == true)
            {
                this.singletonInstance_.log_.DebugLog("Lobby.Disconnect : reason=" + reason.ToString("X"));

                this.disconnectReason_ = reason;
                this.lobbySvrConnector_.Disconnect(reason);
                this.lobbySvrConnector_.SetOnConnect(null);
                this.lobbySvrConnector_.SetOnDisconnect(null);
                this.lobbySvrConnector_.SetRegisterRPC(null);
            }
        }


        public int GetMaxLatency() { return this.maxLatency_; }
        public LobbySessionId GetLobbySessionId() { return this.lobbySessionId_; }
        public uint GetLobbyId() { return this.lobbyId_; }
        public string GetLobbyName() { return this.lobbyName_; }
        public IRoomInfoList GetRoomInfoList() { return this.roomInfoList_; }

        /// <summary>
        /// Returns null for an id that no successful realtime query has stored, or one that
        /// Req_ReleaseRoomInfoList has already removed.
        /// </summary>
        public IRoomInfoList GetRealtimeRoomInfoList(uint listId)
        {
            if (this.realtimeRoomInfoListMap_.ContainsKey(listId) == false)
            {
                return null;
            }

            return this.realtimeRoomInfoListMap_[listId];
        }


        public ILobbyUserList GetLobbyUserList() { return this.lobbyUserList_; }

        /// <summary>
        /// Returns null for an id that no successful realtime lobby user query has stored, or one
        /// already released.
        /// </summary>
        public ILobbyUserList GetRealtimeLobbyUserList(uint listId)
        {
            if (this.realtimeLobbyUserListMap_.ContainsKey(listId) == false)
            {
                return null;
            }

            return this.realtimeLobbyUserListMap_[listId];
        }


        /// <summary>
        /// Returns only rooms that have finished joining. Rooms still in preRoomList_ are not
        /// included.
        /// </summary>
        public IRoomList GetMyRoomList() { return this.roomList_; }
        public ILobbyUser GetMyLobbyUser() { return this.myLobbyUser_; }

        public IRoomInfoFilterList CreateIRoomInfoFilterList() { return new RoomInfoFilterList(); }
        public ILobbyUserFilterList CreateILobbyUserFilterList() { return new LobbyUserFilterList(); }


        /// <summary>
        /// Returns the stored array itself, which the next join or restore reply replaces.
        /// </summary>
        public byte[] GetInContentData() { return this.inContentData_; }
        public int GetInContentDataSize() { return this.inContentDataSize_; }
        public RestoreRoomTicketList GetRestoreRoomTicketList() { return restoreRoomTicketList_; }


        /// <summary>
        /// The context stored here is unboxed as UInt32 by the join handlers, so callers that start
        /// a join should pass the join's request id.
        /// </summary>
        public void SetOnJoined(OnLobbyJoined callback, object context)
        {
            this.onJoined_ = callback;
            this.onJoinedContext_ = context;
        }


        /// <summary>
        /// The leave reply handler clears onLeaved_ after the first reply it sees, so it must be
        /// set again before another leave.
        /// </summary>
        public void SetOnLeaved(OnLobbyLeaved callback, object context)
        {
            this.onLeaved_ = callback;
            this.onLeavedContext_ = context;
        }


        /// <summary>
        /// A kick during an active session clears onKicked_ after calling it, and no
        /// EVT_LOBBY_ON_KICKED is queued while it is null.
        /// </summary>
        public void SetOnKicked(OnLobbyKicked callback, object context)
        {
            this.onKicked_ = callback;
            this.onKickedContext_ = context;
        }


        /// <summary>
        /// OnDisconnected clears this after a normal run, so the callback fires at most once per
        /// registration.
        /// </summary>
        public void SetOnDisconnected(OnLobbyDisconnected callback, object context)
        {
            this.onDisconnected_ = callback;
            this.onDisconnectedContext_ = context;
        }
        /// <summary>
        /// Delegates to roomList_, so rooms still pending in preRoomList_ are not checked.
        /// </summary>
        public bool IsValidRoom(Room room)
        {
            return this.roomList_.IsValidRoom(room);
        }


        /// <summary>
        /// Starts the connection only. XLOERR_NONE means Connect reported no error; the join
        /// outcome arrives later through onJoined_, either from OnConnected or from a join reply
        /// handler.
        /// </summary>
        public int JoinLobbyAnonymous(string ip, UInt32 port, UInt32 lobbyId, byte[] contentData, int contentDataSize)
        {
            this.joinType_ = JOINTYPE.ANONYMOUS;
            this.lobbyId_ = lobbyId;

            ReqArg_XL_JoinLobbyAnonymous_1 args = new ReqArg_XL_JoinLobbyAnonymous_1();
            args.lobbyId = lobbyId;
            DRADAVIOUtils.ArrayToList(contentData, contentDataSize, args.contentData);

            // Any error from Connect becomes 1126913. The args object given to Connect comes back
            // to OnConnected as its connect context.
            if (this.lobbySvrConnector_.Connect(ip, port, args) != DRADAVIOConst.XLOERR_NONE)
            {
                return 1126913;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }
        /// <summary>
        /// Identifies the user by user id string and sets TICKET1, so OnConnected sends
        /// XL_JoinLobbyTicket_1 with these args.
        /// </summary>
        public int JoinLobbyTicket(string ip, UInt32 port, UInt32 lobbyId, string userId, byte[] ticket, int ticketSize, byte[] contentData, int contentDataSize)
        {
            this.joinType_ = JOINTYPE.TICKET1;
            this.lobbyId_ = lobbyId;

            ReqArg_XL_JoinLobbyTicket_1 args = new ReqArg_XL_JoinLobbyTicket_1();
            args.userId = userId;
            DRADAVIOUtils.ArrayToList(ticket, ticketSize, args.ticket);
            args.lobbyId = lobbyId;
            DRADAVIOUtils.ArrayToList(contentData, contentDataSize, args.contentData);

            if (this.lobbySvrConnector_.Connect(ip, port, args) != DRADAVIOConst.XLOERR_NONE)
            {
                return 1126913;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Same flow as the user id overload but sends the numeric user number and sets TICKET2.
        /// Its reply is handled by OnReturn_XL_JoinLobbyTicket_1.
        /// </summary>
        public int JoinLobbyTicket(string ip, UInt32 port,
                                    UInt32 lobbyId, UInt64 usn, byte[] ticket, int ticketSize,
                                    byte[] contentData, int contentDataSize)
        {
            this.joinType_ = JOINTYPE.TICKET2;
            this.lobbyId_ = lobbyId;

            ReqArg_XL_JoinLobbyTicket_2 args = new ReqArg_XL_JoinLobbyTicket_2();
            args.usn = usn;
            DRADAVIOUtils.ArrayToList(ticket, ticketSize, args.ticket);
            args.lobbyId = lobbyId;
            DRADAVIOUtils.ArrayToList(contentData, contentDataSize, args.contentData);

            if (this.lobbySvrConnector_.Connect(ip, port, args) != DRADAVIOConst.XLOERR_NONE)
            {
                return 1126913;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Sends the user id and password in the args handed to Connect; OnConnected sends them as
        /// XL_JoinLobbyPassword_1 once connected.
        /// </summary>
        public int JoinLobbyPassword(string ip, UInt32 port, UInt32 lobbyId, string userId, string password, byte[] contentData, int contentDataSize)
        {
            this.joinType_ = JOINTYPE.PASSWORD;
            this.lobbyId_ = lobbyId;

            ReqArg_XL_JoinLobbyPassword_1 args = new ReqArg_XL_JoinLobbyPassword_1();
            args.userId = userId;
            args.password = password;
            args.lobbyId = lobbyId;
            DRADAVIOUtils.ArrayToList(contentData, contentDataSize, args.contentData);

            if (this.lobbySvrConnector_.Connect(ip, port, args) != DRADAVIOConst.XLOERR_NONE)
            {
                return 1126913;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Restore variants differ from joins only in joinType_ and in the call that is sent. On
        /// success their replies also build restoreRoomTicketList_.
        /// </summary>
        public int RestoreLobbyTicket(string ip, UInt32 port,
                                            UInt32 lobbyId, string userId, byte[] ticket, int ticketSize,
                                            byte[] contentData, int contentDataSize)
        {
            this.joinType_ = JOINTYPE.RESTORETICKET1;
            this.lobbyId_ = lobbyId;

            ReqArg_XL_RestoreLobbyTicket_1 args = new ReqArg_XL_RestoreLobbyTicket_1();
            args.userId = userId;
            DRADAVIOUtils.ArrayToList(ticket, ticketSize, args.ticket);
            args.lobbyId = lobbyId;
            DRADAVIOUtils.ArrayToList(contentData, contentDataSize, args.contentData);

            if (this.lobbySvrConnector_.Connect(ip, port, args) != DRADAVIOConst.XLOERR_NONE)
            {
                return 1126913;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Numeric user number variant of the ticket restore. Its reply shares
        /// OnReturn_XL_RestoreLobbyTicket_1 with the user id variant.
        /// </summary>
        public int RestoreLobbyTicket(string ip, UInt32 port,
                                    UInt32 lobbyId, UInt64 usn, byte[] ticket, int ticketSize,
                                            byte[] contentData, int contentDataSize)
        {
            this.joinType_ = JOINTYPE.RESTORETICKET2;
            this.lobbyId_ = lobbyId;

            ReqArg_XL_RestoreLobbyTicket_2 args = new ReqArg_XL_RestoreLobbyTicket_2();
            args.usn = usn;
            DRADAVIOUtils.ArrayToList(ticket, ticketSize, args.ticket);
            args.lobbyId = lobbyId;
            DRADAVIOUtils.ArrayToList(contentData, contentDataSize, args.contentData);

            if (this.lobbySvrConnector_.Connect(ip, port, args) != DRADAVIOConst.XLOERR_NONE)
            {
                return 1126913;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Password restore. It sets RESTOREPASSWORD, so OnConnected sends
        /// XL_RestoreLobbyPassword_1 with these args.
        /// </summary>
        public int RestoreLobbyPassword(string ip, UInt32 port,
                                            UInt32 lobbyId, string userId, string password,
                                            byte[] contentData, int contentDataSize)
        {
            this.joinType_ = JOINTYPE.RESTOREPASSWORD;
            this.lobbyId_ = lobbyId;

            ReqArg_XL_RestoreLobbyPassword_1 args = new ReqArg_XL_RestoreLobbyPassword_1();
            args.userId = userId;
            args.password = password;
            args.lobbyId = lobbyId;
            DRADAVIOUtils.ArrayToList(contentData, contentDataSize, args.contentData);

            if (this.lobbySvrConnector_.Connect(ip, port, args) != DRADAVIOConst.XLOERR_NONE)
            {
                return 1126913;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Send only: no request id is registered and no reply handler is attached. The return
        /// value only reports whether the call could be handed to the remote.
        /// </summary>
        public int Req_SendToLobby(byte[] payload, int payloadSize)
        {
            ReqArg_XL_Send_1 args = new ReqArg_XL_Send_1();
            DRADAVIOUtils.ArrayToList(payload, payloadSize, args.contentData);

            return this.Call_XL_Send_1(args, null);
        }


        /// <summary>
        /// Like Req_SendToLobby, but it addresses one user by user number and expects no reply.
        /// </summary>
        public int Req_SendToLobbyUser(UInt64 userNo, byte[] payload, int payloadSize)
        {
            ReqArg_XL_SendToUser_1 args = new ReqArg_XL_SendToUser_1();
            args.usn = userNo;
            DRADAVIOUtils.ArrayToList(payload, payloadSize, args.contentData);

            return this.Call_XL_SendToUser_1(args, null);
        }


        /// <summary>
        /// Rejects unknown ids with 1126916 before any network call. The map entry is removed only
        /// when the release call was issued, so a failed send keeps the view and its push updates.
        /// </summary>
        public int Req_ReleaseRoomInfoList(UInt32 listId)
        {
            if (this.realtimeRoomInfoListMap_.ContainsKey(listId) == false)
            {
                return 1126916;
            }

            ReqArg_XL_ReleaseRoomInfoList_1 args = new ReqArg_XL_ReleaseRoomInfoList_1();
            args.roomViewId = listId;

            // The view id goes to the server as roomViewId, the same key the realtime reply stored
            // it under.
            int rv = this.Call_XL_ReleaseRoomInfoList_1(args, null);
            if (rv == DRADAVIOConst.XLOERR_NONE)
            {
                this.realtimeRoomInfoListMap_.Remove(listId);
            }

            return rv;
        }


        /// <summary>
        /// Rejects unknown ids with 1126918 and keeps the map entry when the release call cannot be
        /// issued.
        /// </summary>
        public int Req_ReleaseLobbyUserList(UInt32 listId)
        {
            if (this.realtimeLobbyUserListMap_.ContainsKey(listId) == false)
            {
                return 1126918;
            }

            ReqArg_XL_ReleaseLobbyUserList_1 args = new ReqArg_XL_ReleaseLobbyUserList_1();
            args.userViewId = listId;

            int rv = this.Call_XL_ReleaseLobbyUserList_1(args, null);
            if (rv == DRADAVIOConst.XLOERR_NONE)
            {
                this.realtimeLobbyUserListMap_.Remove(listId);
            }

            return rv;
        }


        /// <summary>
        /// Invites a user of this lobby to a room. No reply is awaited, so success only means the
        /// call was issued.
        /// </summary>
        public int Req_Invite(UInt32 roomNo, UInt64 userNo, byte[] payload, int payloadSize)
        {
            ReqArg_XL_InviteToRoom_1 args = new ReqArg_XL_InviteToRoom_1();
            args.roomNo = roomNo;
            args.usn = userNo;
            DRADAVIOUtils.ArrayToList(payload, payloadSize, args.contentData);

            return this.Call_XL_InviteToRoom_1(args, null);
        }


        /// <summary>
        /// Sets routing and the target lobbyId so the server can pass the invite to a user in
        /// another lobby; it is still sent without a reply handler.
        /// </summary>
        public int Req_InviteToOtherLobbyUser(UInt32 roomNo, UInt64 userNo, UInt32 lobbyId, byte[] payload, int payloadSize)
        {
            ReqArg_XL_InviteToRoom_2 args = new ReqArg_XL_InviteToRoom_2();
            args.usn = userNo;
            args.roomNo = roomNo;
            args.routing = true;
            args.lobbyId = lobbyId;
            DRADAVIOUtils.ArrayToList(payload, payloadSize, args.contentData);

            return this.Call_XL_InviteToRoom_2(args, null);
        }


        /// <summary>
        /// Answered-request pattern used by the Req_* methods below: register the answer event to
        /// get an id, send the call with that id as context, and delete the registration if the
        /// send fails so no entry waits for a reply that will never come.
        /// </summary>
        public int Req_LeaveLobby(byte[] payload, int payloadSize, object context)
        {
            ReqArg_XL_LeaveLobby_1 args = new ReqArg_XL_LeaveLobby_1();
            DRADAVIOUtils.ArrayToList(payload, payloadSize, args.contentData);

            EVT_LOBBY_ANS_LEAVE_LOBBY tmpEvt = new EVT_LOBBY_ANS_LEAVE_LOBBY();
            tmpEvt.lobby = this;
            tmpEvt.context = context;

            // The event is registered before the call, so the id already exists when the reply
            // handler looks it up.
            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeOut_);

            int rv = this.Call_XL_LeaveLobby_1(args, reqId);

            // Any non-zero result, whether 1126914 (no remote) or 1126404 (call rejected), removes
            // the registration.
            if (rv != 0)
            {
                eventHandler_.DeleteRequestItem(reqId);
            }

            return rv;
        }


        /// <summary>
        /// Asks only for the number of matching rooms; the count comes back in
        /// EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT.
        /// </summary>
        public int Req_GetTotalRoomInfoCount(IRoomInfoFilterList iRoomInfoFilterList, object context)
        {
            // A null filter becomes an empty RoomInfoFilterList. A non-null filter must be the
            // concrete RoomInfoFilterList, because the explicit cast throws InvalidCastException
            // for any other implementation of the interface.
            RoomInfoFilterList roomInfoFilterList = (RoomInfoFilterList)iRoomInfoFilterList;
            if (roomInfoFilterList == null)
            {
                roomInfoFilterList = new RoomInfoFilterList();
            }

            ReqArg_XL_GetTotalRoomInfoCount_1 args = new ReqArg_XL_GetTotalRoomInfoCount_1();
            args.roomFilterFlagList = roomInfoFilterList.GetFilterList();
            args.compareModeList = roomInfoFilterList.GetCompareModeList();
            args.compareValueList = roomInfoFilterList.GetCompareValueList();

            EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT tmpEvt = new EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT();
            tmpEvt.lobby = this;
            tmpEvt.context = context;

            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeOut_);

            int rv = this.Call_XL_GetTotalRoomInfoCount_1(args, reqId);

            if (rv != 0)
            {
                eventHandler_.DeleteRequestItem(reqId);
            }

            return rv;
        }


        /// <summary>
        /// One-shot query: view id 0 and notifying false. A successful reply replaces
        /// roomInfoList_.
        /// </summary>
        public int Req_GetRoomInfoList(uint fromIndex, uint count, RoomInfoSort sortFlag,
                                        IRoomInfoFilterList iRoomInfoFilterList, object context)
        {
            return this.Req_GetRoomInfoListImpl(0, fromIndex, count, sortFlag, iRoomInfoFilterList, false, context);
        }


        /// <summary>
        /// Realtime query: notifying is true, and a successful reply stores the list in
        /// realtimeRoomInfoListMap_ under the view id the server returns.
        /// </summary>
        public int Req_RealtimeRoomInfoList(uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag,
                                        IRoomInfoFilterList iRoomInfoFilterList, object context)
        {
            return this.Req_GetRoomInfoListImpl(listId, fromIndex, count, sortFlag, iRoomInfoFilterList, true, context);
        }


        /// <summary>
        /// Passed as the call context so the reply handler learns both the request id and which
        /// answer event type was registered. The handler casts the event according to notifying, so
        /// the two must stay in step.
        /// </summary>
        internal class Req_GetRoomInfoListContext
        {
            public UInt32 reqId;
            public bool notifying;
        };


        /// <summary>
        /// Shared body of the one-shot and realtime room queries. fromIndex and count select a page
        /// of the result, and the filter's three parallel lists go out unchanged.
        /// </summary>
        public int Req_GetRoomInfoListImpl(uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList iRoomInfoFilterList, bool notifying, object context)
        {
            RoomInfoFilterList roomInfoFilterList = (RoomInfoFilterList)iRoomInfoFilterList;
            if (roomInfoFilterList == null)
            {
                roomInfoFilterList = new RoomInfoFilterList();
            }

            ReqArg_XL_GetRoomInfoList_1 args = new ReqArg_XL_GetRoomInfoList_1();
            // For one-shot queries listId is 0; for realtime queries it is the caller's chosen
            // view id.
            args.roomViewId = listId;
            args.fromIndex = fromIndex;
            args.count = count;
            args.roomSortFlag = (UInt32)sortFlag;
            args.roomFilterList = roomInfoFilterList.GetFilterList();
            args.compareModeList = roomInfoFilterList.GetCompareModeList();
            args.compareValueList = roomInfoFilterList.GetCompareValueList();
            args.notifying = notifying;

            EventMsg tmpEvt = null;

            // The event type chosen here must match the cast in OnReturn_XL_GetRoomInfoList_1,
            // which branches on the same notifying flag.
            if (notifying)
            {
                tmpEvt = new EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST(); ;
            }
            else
            {
                tmpEvt = new EVT_LOBBY_ANS_GET_ROOMINFOLIST(); ;
            }

            ((EVT_LOBBY)tmpEvt).lobby = this;
            ((EVT_LOBBY)tmpEvt).context = context;

            UInt32 reqId = eventHandler_.InsertRequestItem(tmpEvt, timeOut_);

            // Unlike the other answered requests, this one sends a context object rather than a
            // bare request id.
            Req_GetRoomInfoListContext reqContext = new Req_GetRoomInfoListContext();
            reqContext.reqId = reqId;
            reqContext.notifying = notifying;

            int rv = this.Call_XL_GetRoomInfoList_1(args, reqContext);

            if (rv != 0)
            {
                eventHandler_.DeleteRequestItem(reqId);
            }

            return rv;
        }


        /// <summary>
        /// Counts lobby users that match the filter. A null filter becomes empty, and a non-null
        /// filter must be the concrete LobbyUserFilterList or the cast throws.
        /// </summary>
        public int Req_GetTotalLobbyUserCount(ILobbyUserFilterList iLobbyUserFilterList, object context)
        {
            LobbyUserFilterList lobbyUserFilterList = (LobbyUserFilterList)iLobbyUserFilterList;
            if (lobbyUserFilterList == null)
            {
                lobbyUserFilterList = new LobbyUserFilterList();
            }

            ReqArg_XL_GetTotalLobbyUserCount_1 args = new ReqArg_XL_GetTotalLobbyUserCount_1();
            args.lobbyUserFilterFlagList = lobbyUserFilterList.GetFilterList();
            args.compareModeList = lobbyUserFilterList.GetCompareModeList();
            args.compareValueList = lobbyUserFilterList.GetCompareValueList();

            EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT tmpEvt = new EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT();
            tmpEvt.lobby = this;
            tmpEvt.context = context;

            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeOut_);

            int rv = this.Call_XL_GetTotalLobbyUserCount_1(args, reqId);

            if (rv != 0)
            {
                eventHandler_.DeleteRequestItem(reqId);
            }

            return rv;
        }


        /// <summary>
        /// One-shot lobby user page with view id 0. A successful reply replaces lobbyUserList_.
        /// </summary>
        public int Req_GetLobbyUserList(uint fromIndex, uint count, LobbyUserSort sortFlag,
                                        ILobbyUserFilterList iLobbyUserFilterList, object context)
        {
            return this.Req_GetLobbyUserListImpl(0, fromIndex, count, sortFlag, iLobbyUserFilterList, false, context);
        }

        /// <summary>
        /// Realtime lobby user view. A successful reply stores the list under the returned view id,
        /// and pushes for that id then keep it current.
        /// </summary>
        public int Req_RealtimeLobbyUserList(uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag,
                                        ILobbyUserFilterList iLobbyUserFilterList, object context)
        {
            return this.Req_GetLobbyUserListImpl(listId, fromIndex, count, sortFlag, iLobbyUserFilterList, true, context);
        }


        /// <summary>
        /// Carries the request id and the notifying flag to OnReturn_XL_GetLobbyUserList_1, which
        /// casts the registered event to match the flag.
        /// </summary>
        internal class Req_GetLobbyUserListContext
        {
            public UInt32 reqId;
            public bool notifying;
        };


        /// <summary>
        /// Lobby user counterpart of Req_GetRoomInfoListImpl, with the same context and rollback
        /// handling.
        /// </summary>
        public int Req_GetLobbyUserListImpl(uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag,
                                            ILobbyUserFilterList iLobbyUserFilterList, bool notifying, object context)
        {
            LobbyUserFilterList lobbyUserFilterList = (LobbyUserFilterList)iLobbyUserFilterList;
            if (lobbyUserFilterList == null)
            {
                lobbyUserFilterList = new LobbyUserFilterList();
            }

            ReqArg_XL_GetLobbyUserList_1 args = new ReqArg_XL_GetLobbyUserList_1();
            args.userViewId = listId;
            args.fromIndex = fromIndex;
            args.count = count;
            args.lobbyUserSortFlag = (UInt32)sortFlag;
            args.lobbyUserFilterFlagList = lobbyUserFilterList.GetFilterList();
            args.compareModeList = lobbyUserFilterList.GetCompareModeList();
            args.compareValueList = lobbyUserFilterList.GetCompareValueList();
            args.notifying = notifying;

            EventMsg tmpEvt = null;
            if (notifying)
            {
                tmpEvt = new EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST(); ;
            }
            else
            {
                tmpEvt = new EVT_LOBBY_ANS_GET_LOBBYUSERLIST(); ;
            }

            ((EVT_LOBBY)tmpEvt).lobby = this;
            ((EVT_LOBBY)tmpEvt).context = context;

            UInt32 reqId = eventHandler_.InsertRequestItem(tmpEvt, timeOut_);

            Req_GetLobbyUserListContext reqContext = new Req_GetLobbyUserListContext();
            reqContext.reqId = reqId;
            reqContext.notifying = notifying;

            int rv = this.Call_XL_GetLobbyUserList_1(args, reqContext);

            if (rv != 0)
            {
                eventHandler_.DeleteRequestItem(reqId);
            }

            return rv;
        }


        /// <summary>
        /// Asks the lobby for a room server on which to create a room. A successful reply turns
        /// into a CreateRoomTicket for Req_CreateRoom.
        /// </summary>
        public int Req_GetTicketToCreateRoom(byte[] payload, int payloadSize, object context)
        {
            ReqArg_XL_RequestRoomServerToCreateRoom_1 args = new ReqArg_XL_RequestRoomServerToCreateRoom_1();
            DRADAVIOUtils.ArrayToList(payload, payloadSize, args.contentData);

            EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM tmpEvt = new EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM();
            tmpEvt.lobby = this;
            tmpEvt.context = context;

            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeOut_);

            int rv = this.Call_XL_RequestRoomServerToCreateRoom_1(args, reqId);

            if (rv != DRADAVIOConst.XLOERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
            }

            return rv;
        }


        /// <summary>
        /// Asks for a ticket to join a given room number. The JoinRoomTicket in the reply is then
        /// passed to Req_JoinRoom.
        /// </summary>
        public int Req_GetTicketToJoinRoom(uint roomNo, byte[] payload, int payloadSize, object context)
        {
            ReqArg_XL_RequestRoomServerToJoinRoom_1 args = new ReqArg_XL_RequestRoomServerToJoinRoom_1();
            args.roomNo = roomNo;
            DRADAVIOUtils.ArrayToList(payload, payloadSize, args.contentData);

            EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM tmpEvt = new EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM();
            tmpEvt.lobby = this;
            tmpEvt.context = context;

            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeOut_);

            int rv = this.Call_XL_RequestRoomServerToJoinRoom_1(args, reqId);

            if (rv != DRADAVIOConst.XLOERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
            }

            return rv;
        }


        /// <summary>
        /// Picks a room by filter. Both branches register the same answer event type and are
        /// answered by one reply handler; matchMaking only decides which call is sent and is
        /// recorded on the event.
        /// </summary>
        public int Req_GetTicketToJoinRoomAuto(IRoomInfoFilterList iRoomInfoFilterList, bool matchMaking, byte[] payload, int payloadSize, object context)
        {
            RoomInfoFilterList roomInfoFilterList = (RoomInfoFilterList)iRoomInfoFilterList;
            if (roomInfoFilterList == null)
            {
                roomInfoFilterList = new RoomInfoFilterList();
            }

            // matchMaking true sends XL_RequestRoomServerToJoinRoomRandomly_2 and returns from
            // inside the branch, so the code after it runs only for the _1 call.
            if (matchMaking)
            {
                ReqArg_XL_RequestRoomServerToJoinRoomRandomly_2 args2 = new ReqArg_XL_RequestRoomServerToJoinRoomRandomly_2();
                args2.roomFilterList = roomInfoFilterList.GetFilterList();
                args2.compareModeList = roomInfoFilterList.GetCompareModeList();
                args2.compareValueList = roomInfoFilterList.GetCompareValueList();
                DRADAVIOUtils.ArrayToList(payload, payloadSize, args2.contentData);

                EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO tmpEvt2 = new EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO();
                tmpEvt2.lobby = this;
                tmpEvt2.context = context;
                tmpEvt2.matchMaking = true;

                uint reqId2 = eventHandler_.InsertRequestItem(tmpEvt2, timeOut_);

                int rv2 = this.Call_XL_RequestRoomServerToJoinRoomRandomly_2(args2, reqId2);

                if (rv2 != DRADAVIOConst.XLOERR_NONE)
                {
                    eventHandler_.DeleteRequestItem(reqId2);
                }

                return rv2;
            }

            // Non-matchmaking path: same filter and payload, sent as
            // XL_RequestRoomServerToJoinRoomRandomly_1.
            ReqArg_XL_RequestRoomServerToJoinRoomRandomly_1 args = new ReqArg_XL_RequestRoomServerToJoinRoomRandomly_1();
            args.roomFilterList = roomInfoFilterList.GetFilterList();
            args.compareModeList = roomInfoFilterList.GetCompareModeList();
            args.compareValueList = roomInfoFilterList.GetCompareValueList();
            DRADAVIOUtils.ArrayToList(payload, payloadSize, args.contentData);

            EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO tmpEvt = new EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO();
            tmpEvt.lobby = this;
            tmpEvt.context = context;
            tmpEvt.matchMaking = false;

            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeOut_);

            int rv = this.Call_XL_RequestRoomServerToJoinRoomRandomly_1(args, reqId);

            if (rv != DRADAVIOConst.XLOERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
            }

            return rv;
        }


        /// <summary>
        /// A createRoomTimeout of 0 makes the full overload fall back to timeOut_.
        /// </summary>
        public int Req_CreateRoom(ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, byte[] payload, int payloadSize, object context)
        {
            return this.Req_CreateRoom(createRoomTicket, roomTitle, maxUsers, roomPassword, 0, payload, payloadSize, context);
        }


        /// <summary>
        /// Creates a room through a new Room object instead of a lobby call. The answer event is
        /// registered here, the room reports back through OnRoomJoined with the request id, and the
        /// room stays in preRoomList_ until OnRoomJoinedTimeout removes it.
        /// </summary>
        public int Req_CreateRoom(ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, int createRoomTimeout, byte[] payload, int payloadSize, object context)
        {
            // A null ticket or title returns 1126401 before anything is registered, so there is
            // nothing to roll back.
            if (createRoomTicket == null || roomTitle == null)
            {
                this.singletonInstance_.log_.DebugLog("[Lobby::Req_CreateRoom - createRoomTicket] invalid param");
                return 1126401;
            }

            // No session means no join has succeeded yet, or a leave or kick has ended it, and the
            // request is refused with 1126914.
            if (this.lobbySessionId_ == null)
            {
                this.singletonInstance_.log_.DebugLog("[Lobby::Req_CreateRoom] session is not initiated");
                return 1126914;
            }

            EVTIMPL_LOBBY_ANS_CREATE_ROOM tmpEvt = new EVTIMPL_LOBBY_ANS_CREATE_ROOM();
            tmpEvt.lobby = this;
            tmpEvt.context = context;

            // A positive createRoomTimeout wins; otherwise timeOut_ is used. For example, with
            // timeOut_ 5000, passing 12000 gives 12000, while passing 0 or -1 gives 5000.
            int timeout = 0;
            if (createRoomTimeout > 0)
            {
                timeout = createRoomTimeout;
            }
            else
            {
                timeout = timeOut_;
            }

            // The id returned here becomes the Room's join context, which is how OnRoomJoined
            // finds this event again.
            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeout);

            // The new room shares this lobby's event handler and secure flag. Its leave, kick and
            // disconnect callbacks all point back to this lobby.
            Room room = new Room(singletonInstance_, eventHandler_, this, secure_);
            room.SetOnJoined(OnRoomJoined, reqId);
            room.SetOnLeaved(OnRoomLeaved, null);
            room.SetOnKicked(OnRoomKicked, null);
            room.SetOnDisconnected(OnRoomDisconnected, null);
            preRoomList_.InsertRoom(room); //same reason with Req_JoinRoom
            tmpEvt.preroom_ = room;//same reason with Req_JoinRoom

            // The ticket must be the concrete CreateRoomTicket, because the cast throws for any
            // other implementation.
            int rv = room.CreateRoom((CreateRoomTicket)createRoomTicket, lobbyId_, roomTitle, maxUsers, roomPassword, payload, payloadSize);

            // Rolls back all three steps on failure: the registration, the preRoomList_ entry and
            // the room itself, which is released with 1130242.
            if (rv != DRADAVIOConst.XLOERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preRoomList_.RemoveRoom(room);
                room.Release(1130242);
            }

            return rv;
        }


        /// <summary>
        /// A joinRoomTimeout of 0 makes the full overload use timeOut_.
        /// </summary>
        public int Req_JoinRoom(IJoinRoomTicket iJoinRoomTicket, string roomPassword, byte[] payload, int payloadSize, object context)
        {
            return this.Req_JoinRoom(iJoinRoomTicket, roomPassword, 0, payload, payloadSize, context);
        }


        /// <summary>
        /// Joins through a Room object. The answer event is registered, the room reports through
        /// OnRoomJoined with the request id as context, and OnRoomJoined moves the room from
        /// preRoomList_ to roomList_.
        /// </summary>
        public int Req_JoinRoom(IJoinRoomTicket iJoinRoomTicket, string roomPassword, int joinRoomTimeout, byte[] payload, int payloadSize, object context)
        {
            if (iJoinRoomTicket == null)
            {
                this.singletonInstance_.log_.DebugLog("[Lobby::Req_JoinRoom() - JoinRoomTicket] invalid param");
                return 1126401;
            }

            if (this.lobbySessionId_ == null)
            {
                this.singletonInstance_.log_.DebugLog("[Lobby::Req_JoinRoom] session is not initiated");
                return 1126914;
            }

            EVTIMPL_LOBBY_ANS_JOIN_ROOM tmpEvt = new EVTIMPL_LOBBY_ANS_JOIN_ROOM();
            tmpEvt.lobby = this;
            tmpEvt.context = context;

            int timeout = 0;
            if (joinRoomTimeout > 0)
            {
                timeout = joinRoomTimeout;
            }
            else
            {
                timeout = timeOut_;
            }

            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeout);

            // The ticket must be the concrete JoinRoomTicket, because the cast throws for any
            // other implementation.
            JoinRoomTicket joinRoomTicket = (JoinRoomTicket)iJoinRoomTicket;
            Room room = joinRoomTicket.GetRoom();

            // Only a new Room is put into preRoomList_ and preroom_. A room carried by the ticket
            // is reused as it is.
            if (room == null)
            {
                room = new Room(singletonInstance_, eventHandler_, this, secure_);
                preRoomList_.InsertRoom(room);//Refer to OnRoomJoinedTimeout. This line should be before OnRoomJoinedTimeout
                tmpEvt.preroom_ = room;//Refer to OnRoomJoinedTimeout
            }

            // The callbacks are set on either room, so a reused room also reports this request's
            // id to OnRoomJoined.
            room.SetOnJoined(OnRoomJoined, reqId);
            room.SetOnLeaved(OnRoomLeaved, null);
            room.SetOnKicked(OnRoomKicked, null);
            room.SetOnDisconnected(OnRoomDisconnected, null);

            // Passes the current lobbyUserToken_, so a token pushed by XLC_UpdateLobbyUserToken_1
            // before this call is the one sent.
            int rv = room.JoinRoom(joinRoomTicket, lobbyId_, roomPassword, lobbyUserToken_, lobbyUserTokenSize_, payload, payloadSize);
            // On failure a reused room is still released, even though the RemoveRoom on
            // preRoomList_ finds nothing for it.
            if (rv != DRADAVIOConst.XLOERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preRoomList_.RemoveRoom(room);
                room.Release(1130242);
            }

            return rv;
        }


        /// <summary>
        /// A joinRoomTimeout of 0 makes the full overload use timeOut_.
        /// </summary>
        public int Req_RestoreRoom(IRestoreRoomTicket restoreRoomTicket, byte[] payload, int payloadSize, object context)
        {
            return this.Req_RestoreRoom(restoreRoomTicket, 0, payload, payloadSize, context);
        }


        /// <summary>
        /// Restores a room session with a new Room object. Its join result goes to OnRoomRestored,
        /// not OnRoomJoined, and the same timeout rule as Req_JoinRoom applies.
        /// </summary>
        public int Req_RestoreRoom(IRestoreRoomTicket restoreRoomTicket, int joinRoomTimeout, byte[] payload, int payloadSize, object context)
        {
            if (restoreRoomTicket == null)
            {
                this.singletonInstance_.log_.DebugLog("[LobbyManager:Req_RestoreRoom()] invalid param");
                return 1126401;
            }

            if (this.lobbySessionId_ == null)
            {
                this.singletonInstance_.log_.DebugLog("[Lobby::Req_RestoreRoom] session is not initiated");
                return 1126914;
            }

            EVTIMPL_LOBBY_ANS_RESTORE_ROOM tmpEvt = new EVTIMPL_LOBBY_ANS_RESTORE_ROOM();
            tmpEvt.lobby = this;
            tmpEvt.context = context;

            int timeout = 0;
            if (joinRoomTimeout > 0)
            {
                timeout = joinRoomTimeout;
            }
            else
            {
                timeout = timeOut_;
            }

            uint reqId = eventHandler_.InsertRequestItem(tmpEvt, timeout);

            // The room is put into preRoomList_ and preroom_ before the restore call, which
            // OnRoomJoinedTimeout relies on.
            Room room = new Room(singletonInstance_, eventHandler_, this, secure_);
            preRoomList_.InsertRoom(room);//Refer to OnRoomJoinedTimeout. This line should be before OnRoomJoinedTimeout
            tmpEvt.preroom_ = room;//Refer to OnRoomJoinedTimeout

            // The request id is the join context, which OnRoomRestored uses to take back
            // EVTIMPL_LOBBY_ANS_RESTORE_ROOM.
            room.SetOnJoined(OnRoomRestored, reqId);
            room.SetOnLeaved(OnRoomLeaved, null);
            room.SetOnKicked(OnRoomKicked, null);
            room.SetOnDisconnected(OnRoomDisconnected, null);

            // The join handlers set lobbySessionId_ and myLobbyUser_ together, so the session
            // check above also ensures GetUserNo has a user to call.
            int rv = room.RestoreRoom((RestoreRoomTicket)restoreRoomTicket, myLobbyUser_.GetUserNo(), lobbyId_, lobbyUserToken_, lobbyUserTokenSize_, payload, payloadSize);

            // Same rollback as create and join: delete the registration, drop the pending room,
            // and release it with 1130242.
            if (rv != DRADAVIOConst.XLOERR_NONE)
            {
                eventHandler_.DeleteRequestItem(reqId);
                preRoomList_.RemoveRoom(room);
                room.Release(1130242);
            }

            return rv;
        }


        public void SetCallback(ILobbyCallback callback)
        {
            callback_ = callback;
        }


        public ILobbyCallback GetCallback()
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
        /// Sets the minimum gap between keep-alive sends, not the wait for an ack; that wait is
        /// maxLatency_.
        /// </summary>
        public void SetAliveInterval(int msec)
        {
            aliveTimeout_ = msec;
        }


        /// <summary>
        /// Decides between the answered XL_Alive_1 and the unanswered XL_Alive_2, and whether
        /// SendKeepAlive waits for an ack.
        /// </summary>
        public void SetAliveAck(bool aliveAck)
        {
            this.aliveAck_ = aliveAck;
        }


        /// <summary>
        /// Applies only to requests registered after this call; requests already pending keep the
        /// timeout they were given.
        /// </summary>
        public void SetReqTimeout(int msec)
        {
            this.timeOut_ = msec;
        }


        /// <summary>
        /// Called with the current time. It returns true only when a keep-alive was sent. With the
        /// defaults (3000 interval, 5000 latency, ack on), a send at T followed by an ack at T+200
        /// allows the next send at T+3000. With no ack, calls return false until T+5001, when the
        /// lobby disconnects with 1130243.
        /// </summary>
        public bool SendKeepAlive(DateTime curTime)
        {
            TimeSpan subTime = curTime.Subtract(this.lastAliveReqTime_);

            // An ack is outstanding when the last send is newer than the last ack. While that
            // holds, nothing is sent, whatever the interval.
            if (aliveAck_ == true && lastAliveReqTime_.CompareTo(lastAliveAckTime_) > 0)
            {
                // Only waiting longer than maxLatency_ disconnects; the method still returns false
                // either way.
                if (subTime.TotalMilliseconds > this.maxLatency_)
                {
                    this.Disconnect(1130243);
                }
                return false;
            }

            // With no outstanding ack, a send happens once aliveTimeout_ has passed since the last
            // successful send. The tick-0 start makes the first call send at once.
            if (subTime.TotalMilliseconds >= this.aliveTimeout_)
            {
                int rv = 0;
                // Both calls send an empty ReqArg_XL_Alive_1; only XL_Alive_1 gets
                // OnReturn_XL_Alive_1 to record the ack.
                if (this.aliveAck_ == true)
                {
                    rv = this.Call_XL_Alive_1(new ReqArg_XL_Alive_1(), null);
                }
                else
                {
                    rv = this.Call_XL_Alive_2(new ReqArg_XL_Alive_1(), null);
                }

                // lastAliveReqTime_ moves only when the call was issued, so a failed send is
                // retried on the next call.
                if (rv == DRADAVIOConst.XLOERR_NONE)
                {
                    this.lastAliveReqTime_ = curTime;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets maxLatency_, the ack wait used by SendKeepAlive, not the send interval.
        /// </summary>
        public void SetAliveTimeout(int timeout)
        {
            maxLatency_ = timeout;
        }

        /// <summary>
        /// The short overloads from here on forward to the full versions with a null payload, size
        /// 0 and a null context.
        /// </summary>
        public int Req_Invite(uint roomNo, ulong userNo)
        {
            return Req_Invite(roomNo, userNo, null, 0);
        }

        public int Req_InviteToOtherLobbyUser(uint roomNo, ulong userNo, uint lobbyId)
        {
            return Req_InviteToOtherLobbyUser(roomNo, userNo, lobbyId, null, 0);
        }

        public int Req_LeaveLobby()
        {
            return Req_LeaveLobby(null, 0, null);
        }

        public int Req_LeaveLobby(byte[] payload, int payloadSize)
        {
            return Req_LeaveLobby(payload, payloadSize, null);
        }

        public int Req_GetTotalRoomInfoCount(IRoomInfoFilterList roomInfoFilterList)
        {
            return Req_GetTotalRoomInfoCount(roomInfoFilterList, null);
        }

        public int Req_RealtimeRoomInfoList(uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList)
        {
            return Req_RealtimeRoomInfoList(listId, fromIndex, count, sortFlag, roomInfoFilterList, null);
        }

        public int Req_GetRoomInfoList(uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList)
        {
            return Req_GetRoomInfoList(fromIndex, count, sortFlag, roomInfoFilterList, null);
        }

        public int Req_GetTotalLobbyUserCount(ILobbyUserFilterList lobbyUserFilterList)
        {
            return Req_GetTotalLobbyUserCount(lobbyUserFilterList, null);
        }

        public int Req_RealtimeLobbyUserList(uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList)
        {
            return Req_RealtimeLobbyUserList(listId, fromIndex, count, sortFlag, lobbyUserFilterList, null);
        }

        public int Req_GetLobbyUserList(uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList)
        {
            return Req_GetLobbyUserList(fromIndex, count, sortFlag, lobbyUserFilterList, null);
        }

        public int Req_GetTicketToCreateRoom()
        {
            return Req_GetTicketToCreateRoom(null, 0, null);
        }

        public int Req_GetTicketToCreateRoom(byte[] payload, int payloadSize)
        {
            return Req_GetTicketToCreateRoom(payload, payloadSize, null);
        }

        public int Req_GetTicketToJoinRoom(uint roomNo)
        {
            return Req_GetTicketToJoinRoom(roomNo, null, 0, null);
        }

        public int Req_GetTicketToJoinRoom(uint roomNo, byte[] payload, int payloadSize)
        {
            return Req_GetTicketToJoinRoom(roomNo, payload, payloadSize, null);
        }

        public int Req_GetTicketToJoinRoomAuto(IRoomInfoFilterList roomInfoFilterList, bool matchMaking)
        {
            return Req_GetTicketToJoinRoomAuto(roomInfoFilterList, matchMaking, null, 0, null);
        }

        public int Req_GetTicketToJoinRoomAuto(IRoomInfoFilterList roomInfoFilterList, bool matchMaking, byte[] payload, int payloadSize)
        {
            return Req_GetTicketToJoinRoomAuto(roomInfoFilterList, matchMaking, payload, payloadSize, null);
        }

        public int Req_CreateRoom(ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword)
        {
            return Req_CreateRoom(createRoomTicket, roomTitle, maxUsers, roomPassword, null, 0, null);
        }

        public int Req_CreateRoom(ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, byte[] payload, int payloadSize)
        {
            return Req_CreateRoom(createRoomTicket, roomTitle, maxUsers, roomPassword, payload, payloadSize, null);
        }

        public int Req_JoinRoom(IJoinRoomTicket joinRoomTicket, string roomPassword)
        {
            return Req_JoinRoom(joinRoomTicket, roomPassword, null, 0, null);
        }

        public int Req_JoinRoom(IJoinRoomTicket joinRoomTicket, string roomPassword, byte[] payload, int payloadSize)
        {
            return Req_JoinRoom(joinRoomTicket, roomPassword, payload, payloadSize, null);
        }

        public int Req_RestoreRoom(IRestoreRoomTicket restoreRoomTicket)
        {
            return Req_RestoreRoom(restoreRoomTicket, null, 0, null);
        }

        public int Req_RestoreRoom(IRestoreRoomTicket restoreRoomTicket, byte[] payload, int payloadSize)
        {
            return Req_RestoreRoom(restoreRoomTicket, payload, payloadSize, null);
        }

        /// <summary>
        /// The _Timeout names forward to the overloads that take an explicit timeout; 0 or less
        /// still means timeOut_.
        /// </summary>
        public int Req_CreateRoom_Timeout(ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, int createRoomTimeout, byte[] payload, int payloadSize, object context)
        {
            return Req_CreateRoom(createRoomTicket, roomTitle, maxUsers, roomPassword, createRoomTimeout, payload, payloadSize, context);
        }

        public int Req_JoinRoom_Timeout(IJoinRoomTicket joinRoomTicket, string roomPassword, int joinRoomTimeout, byte[] payload, int payloadSize, object context)
        {
            return Req_JoinRoom(joinRoomTicket, roomPassword, joinRoomTimeout, payload, payloadSize, context);
        }

        public int Req_RestoreRoom_Timeout(IRestoreRoomTicket restoreRoomTicket, int joinRoomTimeout, byte[] payload, int payloadSize, object context)
        {
            return Req_RestoreRoom(restoreRoomTicket, joinRoomTimeout, payload, payloadSize, context);
        }
        /// <summary>
        /// Returns the reason from the last Disconnect(int) or OnDisconnected; it is 0 if neither
        /// has run.
        /// </summary>
        public int GetDisconnectReason()
        {
            return disconnectReason_;
        }

        /// <summary>
        /// Sets the default timeout of 5000 ms for requests registered after this call.
        /// </summary>
        public void SetReqTimeout()
        {
            SetReqTimeout(5000);
        }

        // Outgoing RPC
        private void DebugLog_LobbyXrpc(string msg)
        {
            // Prefixes every RPC trace with the user number and lobby id in hex. For user 255 in
            // lobby 16 the line reads U(0xFF),L(0x10) : followed by the message, and before a join
            // succeeds the user shows as ?.
            if(myLobbyUser_ != null)
            {
                singletonInstance_.log_.DebugLog_Xrpc(String.Format("U(0x{0:X}),L(0x{1:X}) : {2}", myLobbyUser_.GetUserNo(), lobbyId_, msg));
            }
            else
            {
                singletonInstance_.log_.DebugLog_Xrpc(String.Format("U(?),L(0x{0:X}) : {1}", lobbyId_, msg));
            }
        }

        /// <summary>
        /// Pattern shared by every Call_* method below. No remote gives 1126914; otherwise the call
        /// is sent by name with an empty answer object for the reply handler to fill, and a
        /// rejected AsyncCall gives 1126404.
        /// </summary>
        private int Call_XL_JoinLobbyAnonymous_1(ReqArg_XL_JoinLobbyAnonymous_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_JoinLobbyAnonymous_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            // Options start at 0 and gain 4 only when secure_ is set; the same rule appears in
            // every Call_* method.
            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_JoinLobbyAnonymous_1, new AnsArg_XL_JoinLobbyAnonymous_1(), context, "XL_JoinLobbyAnonymous_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Handles the anonymous join reply. The join request is only looked up here, not removed,
        /// and the result always goes out through onJoined_ rather than a queued event.
        /// </summary>
        private void OnReturn_XL_JoinLobbyAnonymous_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_JoinLobbyAnonymous_1");

            // Unboxing requires onJoinedContext_ to be a boxed UInt32; a null or differently typed
            // context throws here.
            UInt32 prevJoinId = (UInt32)this.onJoinedContext_;
            if (eventHandler_.ContainsRequestItem(prevJoinId) == false)
            {
                singletonInstance_.log_.DebugLog("Lobby.OnReturn_XL_JoinLobbyAnonymous_1 : Ignore event.(cannot find request)");
                return;
            }

            // A transport error skips every field update and reports rpcErrorCode, and the session
            // stays unset.
            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_JoinLobbyAnonymous_1 ans = (AnsArg_XL_JoinLobbyAnonymous_1)result;

                // The reply content is stored before the server's errCode is checked, so
                // GetInContentData also shows content from rejected joins.
                this.inContentData_ = ans.contentData.ToArray();
                this.inContentDataSize_ = ans.contentData.Count;

                // A server-side rejection is reported with the server's errCode, and the session
                // fields stay as they were.
                if (ans.errCode != DRADAVIOConst.XLOERR_NONE && this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                    return;
                }

                // An anonymous session id is built from the lobby id alone; the ticket and
                // password joins also pass the user number.
                this.lobbySessionId_ = new LobbySessionId(ans.lobbyId);
                this.lobbyName_ = ans.lobbyName;
                this.lobbyUserToken_ = ans.lobbyUserToken.ToArray();
                this.lobbyUserTokenSize_ = this.lobbyUserToken_.Length;
                // An anonymous join has no profile in its reply, so the user is
                // default-constructed. It still counts as joined in OnDisconnected.
                this.myLobbyUser_ = new LobbyUser();

                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                }
            }
            else
            {
                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, rpcErrorCode, this.onJoinedContext_);
                }
            }
        }


        private int Call_XL_JoinLobbyTicket_1(ReqArg_XL_JoinLobbyTicket_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_JoinLobbyTicket_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_JoinLobbyTicket_1, new AnsArg_XL_JoinLobbyTicket_1(), context, "XL_JoinLobbyTicket_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Numeric user number ticket join. It uses the TICKET1 answer type and reply handler.
        /// </summary>
        private int Call_XL_JoinLobbyTicket_2(ReqArg_XL_JoinLobbyTicket_2 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_JoinLobbyTicket_2");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            // Shares OnReturn_XL_JoinLobbyTicket_1 and AnsArg_XL_JoinLobbyTicket_1 with the user
            // id variant, so both ticket joins must return the same answer layout.
            if (remote.AsyncCall(option, OnReturn_XL_JoinLobbyTicket_1, new AnsArg_XL_JoinLobbyTicket_1(), context, "XL_JoinLobbyTicket_2", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Handles the replies of both ticket joins. Its check order and error reporting match the
        /// anonymous handler, but on success it keeps the user's profile.
        /// </summary>
        private void OnReturn_XL_JoinLobbyTicket_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_JoinLobbyTicket_1");

            UInt32 prevJoinId = (UInt32)this.onJoinedContext_;
            if (eventHandler_.ContainsRequestItem(prevJoinId) == false)
            {
                singletonInstance_.log_.DebugLog("Lobby.OnReturn_XL_JoinLobbyTicket_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_JoinLobbyTicket_1 ans = (AnsArg_XL_JoinLobbyTicket_1)result;

                this.inContentData_ = ans.contentData.ToArray();
                this.inContentDataSize_ = ans.contentData.Count;

                if (ans.errCode != DRADAVIOConst.XLOERR_NONE && this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                    return;
                }

                // The session id combines the user number and lobby id from the reply.
                this.lobbySessionId_ = new LobbySessionId(ans.usn, ans.lobbyId);
                this.lobbyName_ = ans.lobbyName;
                this.lobbyUserToken_ = ans.lobbyUserToken.ToArray();
                this.lobbyUserTokenSize_ = this.lobbyUserToken_.Length;
                // age and gender are cast to uint for the LobbyUser constructor, as in every place
                // here that builds a user from a message.
                this.myLobbyUser_ = new LobbyUser(ans.usn, ans.userId, ans.nick, (uint)ans.age, (uint)ans.gender, ans.avatarId);

                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                }
            }
            else
            {
                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, rpcErrorCode, this.onJoinedContext_);
                }
            }
        }


        private int Call_XL_JoinLobbyPassword_1(ReqArg_XL_JoinLobbyPassword_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_JoinLobbyPassword_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_JoinLobbyPassword_1, new AnsArg_XL_JoinLobbyPassword_1(), context, "XL_JoinLobbyPassword_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Handles the password join reply, with the same steps as the ticket handler.
        /// </summary>
        private void OnReturn_XL_JoinLobbyPassword_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_JoinLobbyPassword_1");

            UInt32 prevJoinId = (UInt32)this.onJoinedContext_;
            if (eventHandler_.ContainsRequestItem(prevJoinId) == false)
            {
                singletonInstance_.log_.DebugLog("Lobby.OnReturn_XL_JoinLobbyPassword_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_JoinLobbyPassword_1 ans = (AnsArg_XL_JoinLobbyPassword_1)result;

                this.inContentData_ = ans.contentData.ToArray();
                this.inContentDataSize_ = ans.contentData.Count;

                if (ans.errCode != DRADAVIOConst.XLOERR_NONE && this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                    return;
                }

                this.lobbySessionId_ = new LobbySessionId(ans.usn, ans.lobbyId);
                this.lobbyName_ = ans.lobbyName;
                this.lobbyUserToken_ = ans.lobbyUserToken.ToArray();
                this.lobbyUserTokenSize_ = this.lobbyUserToken_.Length;
                this.myLobbyUser_ = new LobbyUser(ans.usn, ans.userId, ans.nick, (uint)ans.age, (uint)ans.gender, ans.avatarId);

                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                }
            }
            else if (this.onJoined_ != null)
            {
                this.onJoined_(this, this.joinType_, rpcErrorCode, this.onJoinedContext_);
            }
        }


        private int Call_XL_RestoreLobbyTicket_1(ReqArg_XL_RestoreLobbyTicket_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_RestoreLobbyTicket_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_RestoreLobbyTicket_1, new AnsArg_XL_RestoreLobbyTicket_1(), context, "XL_RestoreLobbyTicket_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Numeric user number ticket restore. Its reply goes to the same handler as the user id
        /// variant.
        /// </summary>
        private int Call_XL_RestoreLobbyTicket_2(ReqArg_XL_RestoreLobbyTicket_2 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_RestoreLobbyTicket_2");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            // Reuses OnReturn_XL_RestoreLobbyTicket_1 and its answer type, so both ticket restores
            // need the same answer layout.
            if (remote.AsyncCall(option, OnReturn_XL_RestoreLobbyTicket_1, new AnsArg_XL_RestoreLobbyTicket_1(), context, "XL_RestoreLobbyTicket_2", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Handles the replies of both ticket restores. It does everything a ticket join does and
        /// also builds the list of rooms that can be restored.
        /// </summary>
        private void OnReturn_XL_RestoreLobbyTicket_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_RestoreLobbyTicket_1");

            UInt32 prevJoinId = (UInt32)this.onJoinedContext_;
            if (eventHandler_.ContainsRequestItem(prevJoinId) == false)
            {
                singletonInstance_.log_.DebugLog("Lobby.OnReturn_XL_RestoreLobbyTicket_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_RestoreLobbyTicket_1 ans = (AnsArg_XL_RestoreLobbyTicket_1)result;

                this.inContentData_ = ans.contentData.ToArray();
                this.inContentDataSize_ = ans.contentData.Count;

                if (ans.errCode != DRADAVIOConst.XLOERR_NONE && this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                    return;
                }

                this.lobbySessionId_ = new LobbySessionId(ans.usn, ans.lobbyId);
                this.lobbyName_ = ans.lobbyName;
                this.lobbyUserToken_ = ans.lobbyUserToken.ToArray();
                this.lobbyUserTokenSize_ = this.lobbyUserToken_.Length;
                // Built from the reply's parallel room id, address and session type lists, but
                // tagged with lobbyId_ from the request rather than the reply's lobby id.
                this.restoreRoomTicketList_ = new RestoreRoomTicketList(lobbyId_, ans.roomIdList, ans.roomServerWelrifenAddrList, ans.roomSessionTypeList);

                //RemoveRoomTicket
                int roomCnt = roomList_.GetCount();
                // Drops tickets for rooms this lobby already holds. If the server lists rooms A, B
                // and C and roomList_ holds B, tickets for A and C remain.
                for (int i = 0; i < roomCnt; ++i)
                {
                    Room room = (Room)roomList_.At(i);
                    restoreRoomTicketList_.Remove(room.GetRoomId());
                }

                this.myLobbyUser_ = new LobbyUser(ans.usn, ans.userId, ans.nick, (uint)ans.age, (uint)ans.gender, ans.avatarId);

                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                }
            }
            else
            {
                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, rpcErrorCode, this.onJoinedContext_);
                }
            }
        }


        private int Call_XL_RestoreLobbyPassword_1(ReqArg_XL_RestoreLobbyPassword_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_RestoreLobbyPassword_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_RestoreLobbyPassword_1, new AnsArg_XL_RestoreLobbyPassword_1(), context, "XL_RestoreLobbyPassword_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Handles the password restore reply, with the same steps as the ticket restore handler.
        /// </summary>
        private void OnReturn_XL_RestoreLobbyPassword_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_RestoreLobbyPassword_1");

            UInt32 prevJoinId = (UInt32)this.onJoinedContext_;
            if (eventHandler_.ContainsRequestItem(prevJoinId) == false)
            {
                singletonInstance_.log_.DebugLog("Lobby.OnReturn_XL_RestoreLobbyPassword_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_RestoreLobbyPassword_1 ans = (AnsArg_XL_RestoreLobbyPassword_1)result;

                this.inContentData_ = ans.contentData.ToArray();
                this.inContentDataSize_ = ans.contentData.Count;

                if (ans.errCode != DRADAVIOConst.XLOERR_NONE && this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                    return;
                }

                this.lobbySessionId_ = new LobbySessionId(ans.usn, ans.lobbyId);
                this.lobbyName_ = ans.lobbyName;
                this.lobbyUserToken_ = ans.lobbyUserToken.ToArray();
                this.lobbyUserTokenSize_ = this.lobbyUserToken_.Length;
                // As with the ticket restore, the ticket list uses lobbyId_ from the request.
                this.restoreRoomTicketList_ = new RestoreRoomTicketList(lobbyId_, ans.roomIdList, ans.roomServerWelrifenAddrList, ans.roomSessionTypeList);

                //RemoveRoomTicket
                int roomCnt = roomList_.GetCount();
                for (int i = 0; i < roomCnt; ++i)
                {
                    Room room = (Room)roomList_.At(i);
                    restoreRoomTicketList_.Remove(room.GetRoomId());
                }

                this.myLobbyUser_ = new LobbyUser(ans.usn, ans.userId, ans.nick, (uint)ans.age, (uint)ans.gender, ans.avatarId);

                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, ans.errCode, this.onJoinedContext_);
                }
            }
            else if (this.onJoined_ != null)
            {
                this.onJoined_(this, this.joinType_, rpcErrorCode, this.onJoinedContext_);
            }
        }


        /// <summary>
        /// Send-only call: the null reply handler and null answer object mean no reply is
        /// processed.
        /// </summary>
        private int Call_XL_Send_1(ReqArg_XL_Send_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_Send_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            // context is null from Req_SendToLobby, since no request was registered.
            if (remote.AsyncCall(option, null, null, context, "XL_Send_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        private int Call_XL_SendToUser_1(ReqArg_XL_SendToUser_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_SendToUser_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, null, null, context, "XL_SendToUser_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Sent without a reply handler. Req_ReleaseRoomInfoList removes the local view as soon as
        /// this call returns XLOERR_NONE.
        /// </summary>
        private int Call_XL_ReleaseRoomInfoList_1(ReqArg_XL_ReleaseRoomInfoList_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_ReleaseRoomInfoList_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            // The only payload is the view id set by Req_ReleaseRoomInfoList.
            if (remote.AsyncCall(option, null, null, context, "XL_ReleaseRoomInfoList_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        private int Call_XL_ReleaseLobbyUserList_1(ReqArg_XL_ReleaseLobbyUserList_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_ReleaseLobbyUserList_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, null, null, context, "XL_ReleaseLobbyUserList_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        private int Call_XL_InviteToRoom_1(ReqArg_XL_InviteToRoom_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_InviteToRoom_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, null, null, context, "XL_InviteToRoom_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        private int Call_XL_InviteToRoom_2(ReqArg_XL_InviteToRoom_2 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_InviteToRoom_2");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, null, null, context, "XL_InviteToRoom_2", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Sends the leave with the registered request id as context, which
        /// OnReturn_XL_LeaveLobby_1 unboxes.
        /// </summary>
        private int Call_XL_LeaveLobby_1(ReqArg_XL_LeaveLobby_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_LeaveLobby_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_LeaveLobby_1, new AnsArg_XL_LeaveLobby_1(), context, "XL_LeaveLobby_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Answered-request handlers such as this one take the registration out with
        /// DeleteRequestItem and fill the returned event. A null result means the request is
        /// already gone, so the reply is dropped.
        /// </summary>
        private void OnReturn_XL_LeaveLobby_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_LeaveLobby_1");

            UInt32 reqId = (UInt32)context;
            // The cast assumes the id was registered with an EVT_LOBBY_ANS_LEAVE_LOBBY, as
            // Req_LeaveLobby does.
            EVT_LOBBY_ANS_LEAVE_LOBBY tmpEvt = (EVT_LOBBY_ANS_LEAVE_LOBBY)eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                DebugLog_LobbyXrpc("OnReturn_XL_LeaveLobby_1 : Ignore event.(cannot find request)");
                return;
            }

            // The answer event is queued whether the leave succeeded or failed; only the onLeaved_
            // callback depends on the result.
            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_LeaveLobby_1 ans = (AnsArg_XL_LeaveLobby_1)result;

                tmpEvt.errorCode = ans.errCode;
                tmpEvt.payload = ans.contentData.ToArray();
                tmpEvt.payloadSize = tmpEvt.payload.Length;

                if (this.onLeaved_ != null)
                {
                    // onLeaved_ runs only for an accepted leave, yet it is cleared after any reply
                    // that gets past the transport check.
                    if (tmpEvt.errorCode == DRADAVIOConst.XLOERR_NONE)
                    {
                        this.onLeaved_(this, this.onLeavedContext_);
                        // The session is cleared after the callback, so the callback still sees
                        // the old session id.
                        this.lobbySessionId_ = null;
                    }
                    // Clearing here means a second leave reply cannot fire the callback again.
                    this.onLeaved_ = null;
                }

                eventHandler_.QueueEvent(tmpEvt);
            }
            else
            {
                // A transport error only sets errorCode; payload and payloadSize keep their
                // defaults.
                tmpEvt.errorCode = rpcErrorCode;
                eventHandler_.QueueEvent(tmpEvt);
            }
        }


        private int Call_XL_GetTotalRoomInfoCount_1(ReqArg_XL_GetTotalRoomInfoCount_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_GetTotalRoomInfoCount_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_GetTotalRoomInfoCount_1, new AnsArg_XL_GetTotalRoomInfoCount_1(), context, "XL_GetTotalRoomInfoCount_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Fills the registered count event. On a transport error roomCount is left unset and only
        /// errorCode reports the failure.
        /// </summary>
        private void OnReturn_XL_GetTotalRoomInfoCount_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_GetTotalRoomInfoCount_1");

            // The context is the bare request id from Req_GetTotalRoomInfoCount.
            UInt32 reqId = (UInt32)context;
            EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT tmpEvt = (EVT_LOBBY_ANS_GET_TOTALROOMINFOCOUNT)eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                DebugLog_LobbyXrpc("OnReturn_XL_GetTotalRoomInfoCount_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_GetTotalRoomInfoCount_1 ans = (AnsArg_XL_GetTotalRoomInfoCount_1)result;

                tmpEvt.errorCode = ans.errCode;
                tmpEvt.roomCount = (int)ans.rooms;
            }
            else
            {
                tmpEvt.errorCode = rpcErrorCode;
            }

            eventHandler_.QueueEvent(tmpEvt);
        }


        private int Call_XL_GetRoomInfoList_1(ReqArg_XL_GetRoomInfoList_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_GetRoomInfoList_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_GetRoomInfoList_1, new AnsArg_XL_GetRoomInfoList_1(), context, "XL_GetRoomInfoList_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Serves both room info queries. The request context says which event type was registered,
        /// and the list is stored in roomInfoList_ or in the realtime map according to that flag.
        /// </summary>
        private void OnReturn_XL_GetRoomInfoList_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_GetRoomInfoList_1");

            // Unlike most handlers, this one expects a Req_GetRoomInfoListContext as context, not
            // a boxed id.
            Req_GetRoomInfoListContext reqContext = (Req_GetRoomInfoListContext)context;

            UInt32 reqId = reqContext.reqId;
            bool notifying = reqContext.notifying;
            // errorCode starts as the transport error and is replaced by the server's errCode when
            // the transport succeeded.
            int errorCode = rpcErrorCode;
            RoomInfoList roomInfoList = null;
            byte[] payload = null;
            int payloadSize = 0;
            UInt32 listId = 0;

            EventMsg tmpEvt = eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                DebugLog_LobbyXrpc("OnReturn_XL_GetRoomInfoList_1 : Ignore event.(cannot find request)");
                return;
            }

            // On a transport error the list and payload stay null and the size stays 0 in the
            // queued event.
            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_GetRoomInfoList_1 ans = (AnsArg_XL_GetRoomInfoList_1)result;

                errorCode = ans.errCode;
                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    roomInfoList = new RoomInfoList(ans.roomViewId, ans.fromIndex,
                                                    ans.roomIdList, ans.roomNoList, ans.titleList, ans.hasPasswordList, ans.curUsersList,
                                                    ans.curMalesList, ans.curFemalesList, ans.maxUsersList, ans.roomStateList, ans.gameStateList, ans.creationTimeList);

                    // The key for the realtime map comes from the reply's view id, not from the
                    // listId the caller sent.
                    listId = ans.roomViewId;
                }

                // Payload is filled even when the server's errCode is a failure, so callers can
                // read the server's content either way.
                payload = ans.contentData.ToArray();
                payloadSize = payload.Length;
            }

            // Both branches fill the same four fields; they differ only in the event type and in
            // where a successful list is stored.
            if (notifying)
            {
                EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST topEvt = (EVT_LOBBY_ANS_REALTIME_ROOMINFOLIST)tmpEvt;

                topEvt.errorCode = errorCode;
                topEvt.roomInfoList = roomInfoList;
                topEvt.payload = payload;
                topEvt.payloadSize = payloadSize;

                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    // Assigning by index overwrites any earlier list with the same view id instead
                    // of throwing.
                    this.realtimeRoomInfoListMap_[listId] = roomInfoList;
                }

                eventHandler_.QueueEvent(topEvt);
            }
            else
            {
                EVT_LOBBY_ANS_GET_ROOMINFOLIST topEvt = (EVT_LOBBY_ANS_GET_ROOMINFOLIST)tmpEvt;

                topEvt.errorCode = errorCode;
                topEvt.roomInfoList = roomInfoList;
                topEvt.payload = payload;
                topEvt.payloadSize = payloadSize;

                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    // Only a successful one-shot query replaces roomInfoList_; failures keep the
                    // previous list.
                    this.roomInfoList_ = roomInfoList;
                }

                eventHandler_.QueueEvent(topEvt);
            }
        }


        private int Call_XL_GetTotalLobbyUserCount_1(ReqArg_XL_GetTotalLobbyUserCount_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_GetTotalLobbyUserCount_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_GetTotalLobbyUserCount_1, new AnsArg_XL_GetTotalLobbyUserCount_1(), context, "XL_GetTotalLobbyUserCount_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Fills the lobby user count event, following the same rules as the room count handler.
        /// </summary>
        private void OnReturn_XL_GetTotalLobbyUserCount_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_GetTotalLobbyUserCount_1");

            UInt32 reqId = (UInt32)context;
            EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT tmpEvt = (EVT_LOBBY_ANS_GET_TOTALLOBBYUSERCOUNT)eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                DebugLog_LobbyXrpc("OnReturn_XL_GetTotalLobbyUserCount_1 : Ignore event.(cannot find request)");
                return;
            }


            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_GetTotalLobbyUserCount_1 ans = (AnsArg_XL_GetTotalLobbyUserCount_1)result;

                tmpEvt.errorCode = ans.errCode;
                tmpEvt.userCount = ans.users;
            }
            else
            {
                tmpEvt.errorCode = rpcErrorCode;
            }

            eventHandler_.QueueEvent(tmpEvt);
        }


        private int Call_XL_GetLobbyUserList_1(ReqArg_XL_GetLobbyUserList_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_GetLobbyUserList_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_GetLobbyUserList_1, new AnsArg_XL_GetLobbyUserList_1(), context, "XL_GetLobbyUserList_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Lobby user counterpart of OnReturn_XL_GetRoomInfoList_1, with the same context, error
        /// and storage rules.
        /// </summary>
        private void OnReturn_XL_GetLobbyUserList_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_GetLobbyUserList_1");

            Req_GetLobbyUserListContext reqContext = (Req_GetLobbyUserListContext)context;

            UInt32 reqId = reqContext.reqId;
            bool notifying = reqContext.notifying;
            int errorCode = rpcErrorCode;
            LobbyUserList lobbyUserList = null;
            byte[] payload = null;
            int payloadSize = 0;
            UInt32 listId = 0;

            EventMsg tmpEvt = eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                DebugLog_LobbyXrpc("OnReturn_XL_GetLobbyUserList_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_GetLobbyUserList_1 ans = (AnsArg_XL_GetLobbyUserList_1)result;

                errorCode = ans.errCode;
                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    lobbyUserList = new LobbyUserList(ans.userViewId, ans.fromIndex,
                                                    ans.usnList, ans.userIdList, ans.nickList, ans.ageList, ans.genderList, ans.avatarIdList);

                    listId = ans.userViewId;
                }

                payload = ans.contentData.ToArray();
                payloadSize = payload.Length;
            }

            if (notifying)
            {
                EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST topEvt = (EVT_LOBBY_ANS_REALTIME_LOBBYUSERLIST)tmpEvt;

                topEvt.errorCode = errorCode;
                topEvt.lobbyUserList = lobbyUserList;
                topEvt.payload = payload;
                topEvt.payloadSize = payloadSize;

                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    // Keyed by the reply's userViewId; pushes for that id now update this list.
                    this.realtimeLobbyUserListMap_[listId] = lobbyUserList;
                }

                eventHandler_.QueueEvent(topEvt);
            }
            else
            {
                EVT_LOBBY_ANS_GET_LOBBYUSERLIST topEvt = (EVT_LOBBY_ANS_GET_LOBBYUSERLIST)tmpEvt;

                topEvt.errorCode = errorCode;
                topEvt.lobbyUserList = lobbyUserList;
                topEvt.payload = payload;
                topEvt.payloadSize = payloadSize;

                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    // Only a successful one-shot lobby user query replaces lobbyUserList_.
                    this.lobbyUserList_ = lobbyUserList;
                }

                eventHandler_.QueueEvent(topEvt);
            }
        }


        /// <summary>
        /// Sends the create-room ticket request with the request id as context.
        /// </summary>
        private int Call_XL_RequestRoomServerToCreateRoom_1(ReqArg_XL_RequestRoomServerToCreateRoom_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_RequestRoomServerToCreateRoom_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_RequestRoomServerToCreateRoom_1, new AnsArg_XL_RequestRoomServerToCreateRoom_1(), context, "XL_RequestRoomServerToCreateRoom_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Converts the reply into a CreateRoomTicket. The event carries the ticket only when both
        /// the transport and the server succeeded and the session type is supported.
        /// </summary>
        private void OnReturn_XL_RequestRoomServerToCreateRoom_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_RequestRoomServerToCreateRoom_1 : " + rpcErrorCode);

            UInt32 reqId = (UInt32)context;
            EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM tmpEvt = (EVT_LOBBY_ANS_GET_TICKET_TO_CREATEROOM)eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                DebugLog_LobbyXrpc("OnReturn_XL_RequestRoomServerToCreateRoom_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_RequestRoomServerToCreateRoom_1 ans = (AnsArg_XL_RequestRoomServerToCreateRoom_1)result;

                DebugLog_LobbyXrpc("error : " + rpcErrorCode);

                int errorCode = ans.errCode;
                CreateRoomTicket createRoomTicket = null;

                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    // Only session type 0 produces a ticket. Any other type turns a server success
                    // into 1126921 with a null ticket.
                    if (ans.roomSessionType == 0)
                    {
                        createRoomTicket = new CreateRoomTicket(lobbyId_, ans.roomNo, ans.roomServerWelrifenAddr, ans.roomSessionType);
                    }
                    else
                    {
                        // The payload is still copied below, so the event carries the server
                        // content along with 1126921.
                        errorCode = 1126921;
                    }
                }

                tmpEvt.createRoomTicket = createRoomTicket;
                tmpEvt.errorCode = errorCode;
                tmpEvt.payload = ans.contentData.ToArray();
                tmpEvt.payloadSize = tmpEvt.payload.Length;
            }
            else
            {
                tmpEvt.errorCode = rpcErrorCode;
            }

            eventHandler_.QueueEvent(tmpEvt);
        }


        private int Call_XL_RequestRoomServerToJoinRoom_1(ReqArg_XL_RequestRoomServerToJoinRoom_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_RequestRoomServerToJoinRoom_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_RequestRoomServerToJoinRoom_1, new AnsArg_XL_RequestRoomServerToJoinRoom_1(), context, "XL_RequestRoomServerToJoinRoom_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Converts the reply into a JoinRoomTicket under the same session type rule as the create
        /// ticket handler.
        /// </summary>
        private void OnReturn_XL_RequestRoomServerToJoinRoom_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_RequestRoomServerToJoinRoom_1");

            UInt32 reqId = (UInt32)context;
            EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM tmpEvt = (EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOM)eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                DebugLog_LobbyXrpc("OnReturn_XL_RequestRoomServerToJoinRoom_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_RequestRoomServerToJoinRoom_1 ans = (AnsArg_XL_RequestRoomServerToJoinRoom_1)result;

                int errorCode = ans.errCode;
                JoinRoomTicket joinRoomTicket = null;

                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    if (ans.roomSessionType == 0)
                    {
                        // The last argument is null; Req_JoinRoom builds a new Room when the
                        // ticket's GetRoom returns null.
                        joinRoomTicket = new JoinRoomTicket(lobbyId_, ans.roomId, ans.roomServerWelrifenAddr, ans.roomSessionType, null);
                    }
                    else
                    {
                        errorCode = 1126921;
                    }
                }

                tmpEvt.joinRoomTicket = joinRoomTicket;
                tmpEvt.errorCode = errorCode;
                tmpEvt.payload = ans.contentData.ToArray();
                tmpEvt.payloadSize = tmpEvt.payload.Length;
            }
            else
            {
                tmpEvt.errorCode = rpcErrorCode;
            }

            eventHandler_.QueueEvent(tmpEvt);
        }


        /// <summary>
        /// Non-matchmaking random join. Its reply is handled by
        /// OnReturn_XL_RequestRoomServerToJoinRoomRandomly_1.
        /// </summary>
        private int Call_XL_RequestRoomServerToJoinRoomRandomly_1(ReqArg_XL_RequestRoomServerToJoinRoomRandomly_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_RequestRoomServerToJoinRoomRandomly_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_RequestRoomServerToJoinRoomRandomly_1, new AnsArg_XL_RequestRoomServerToJoinRoomRandomly_1(), context, "XL_RequestRoomServerToJoinRoomRandomly_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Matchmaking variant. It differs only in the call name it sends.
        /// </summary>
        private int Call_XL_RequestRoomServerToJoinRoomRandomly_2(ReqArg_XL_RequestRoomServerToJoinRoomRandomly_2 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_RequestRoomServerToJoinRoomRandomly_2");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            // Reuses the _1 reply handler and answer type, so both random join calls must return
            // the same answer layout.
            if (remote.AsyncCall(option, OnReturn_XL_RequestRoomServerToJoinRoomRandomly_1, new AnsArg_XL_RequestRoomServerToJoinRoomRandomly_1(), context, "XL_RequestRoomServerToJoinRoomRandomly_2", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Answers both random join variants; the matchMaking flag set at request time stays on the
        /// event.
        /// </summary>
        private void OnReturn_XL_RequestRoomServerToJoinRoomRandomly_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_RequestRoomServerToJoinRoomRandomly_1");

            UInt32 reqId = (UInt32)context;
            EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO tmpEvt = (EVT_LOBBY_ANS_GET_TICKET_TO_JOINROOMAUTO)eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                DebugLog_LobbyXrpc("OnReturn_XL_RequestRoomServerToJoinRoomRandomly_1 : Ignore event.(cannot find request)");
                return;
            }

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_RequestRoomServerToJoinRoomRandomly_1 ans = (AnsArg_XL_RequestRoomServerToJoinRoomRandomly_1)result;

                int errorCode = ans.errCode;
                JoinRoomTicket joinRoomTicket = null;

                if (errorCode == DRADAVIOConst.XLOERR_NONE)
                {
                    if (ans.roomSessionType == 0)
                    {
                        joinRoomTicket = new JoinRoomTicket(lobbyId_, ans.roomId, ans.roomServerWelrifenAddr, ans.roomSessionType, null);
                    }
                    else
                    {
                        errorCode = 1126921;
                    }
                }

                tmpEvt.joinRoomTicket = joinRoomTicket;
                tmpEvt.errorCode = errorCode;
                tmpEvt.payload = ans.contentData.ToArray();
                tmpEvt.payloadSize = tmpEvt.payload.Length;
            }
            else
            {
                tmpEvt.errorCode = rpcErrorCode;
            }

            eventHandler_.QueueEvent(tmpEvt);
        }


        /// <summary>
        /// Answered keep-alive. SendKeepAlive waits on the ack that OnReturn_XL_Alive_1 records.
        /// </summary>
        private int Call_XL_Alive_1(ReqArg_XL_Alive_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_Alive_1");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            if (remote.AsyncCall(option, OnReturn_XL_Alive_1, new AnsArg_XL_Alive_1(), context, "XL_Alive_1", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        /// <summary>
        /// Records an ack only when both the transport and the server report success; otherwise the
        /// outstanding ack keeps counting toward maxLatency_.
        /// </summary>
        private void OnReturn_XL_Alive_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
        {
            DebugLog_LobbyXrpc("OnReturn_XL_Alive_1");

            if (rpcErrorCode == DRADAVIOConst.XLOERR_NONE)
            {
                AnsArg_XL_Alive_1 ans = (AnsArg_XL_Alive_1)result;
                // The ack time uses DateTime.Now, which SendKeepAlive compares against the curTime
                // it was given.
                if (ans.errCode == DRADAVIOConst.XLOERR_NONE)
                {
                    this.lastAliveAckTime_ = DateTime.Now;
                }
            }
        }


        /// <summary>
        /// Unanswered keep-alive used when aliveAck_ is false. It sends the same empty argument
        /// type as XL_Alive_1.
        /// </summary>
        private int Call_XL_Alive_2(ReqArg_XL_Alive_1 args, object context)
        {
            DebugLog_LobbyXrpc("Call_XL_Alive_2");

            XRPC.IRemote remote = this.lobbySvrConnector_.GetRemote();
            if (remote == null)
            {
                return 1126914;
            }

            uint option = 0;

            if (secure_ == true)
            {
                option |= 4u;
            }

            // With no reply handler, lastAliveAckTime_ never moves on this path, which is why
            // SendKeepAlive skips the ack wait when aliveAck_ is false.
            if (remote.AsyncCall(option, null, null, context, "XL_Alive_2", args) == false)
            {
                return 1126404;
            }

            return DRADAVIOConst.XLOERR_NONE;
        }


        private void OnConnected(int errorCode, object connectContext)
        {
            // If the join is no longer registered, the connect result is dropped without calling
            // onJoined_.
            UInt32 reqId = (UInt32)this.onJoinedContext_;
            if (eventHandler_.ContainsRequestItem(reqId) == false)
            {
                singletonInstance_.log_.DebugLog("Lobby.OnConnected : Ignore event.(cannot find request)");
                return;
            }

            // A failed connect is reported through onJoined_ with the connector's error code, and
            // no join call is made.
            if (errorCode != DRADAVIOConst.XLOERR_NONE)
            {
                if (this.onJoined_ != null)
                {
                    this.onJoined_(this, this.joinType_, errorCode, this.onJoinedContext_);
                }
            }
            else
            {
                int rv = 0;

                switch (this.joinType_)
                {
                    case JOINTYPE.ANONYMOUS:
                        ReqArg_XL_JoinLobbyAnonymous_1 args1 = (ReqArg_XL_JoinLobbyAnonymous_1)connectContext;
                        rv = this.Call_XL_JoinLobbyAnonymous_1(args1, null);
                        break;
                    case JOINTYPE.TICKET1:
                        ReqArg_XL_JoinLobbyTicket_1 args2 = (ReqArg_XL_JoinLobbyTicket_1)connectContext;
                        rv = this.Call_XL_JoinLobbyTicket_1(args2, null);
                        break;
                    case JOINTYPE.TICKET2:
                        ReqArg_XL_JoinLobbyTicket_2 args3 = (ReqArg_XL_JoinLobbyTicket_2)connectContext;
                        rv = this.Call_XL_JoinLobbyTicket_2(args3, null);
                        break;
                    case JOINTYPE.PASSWORD:
                        ReqArg_XL_JoinLobbyPassword_1 args4 = (ReqArg_XL_JoinLobbyPassword_1)connectContext;
                        rv = this.Call_XL_JoinLobbyPassword_1(args4, null);
                        break;
                    case JOINTYPE.RESTORETICKET1:
                        ReqArg_XL_RestoreLobbyTicket_1 args5 = (ReqArg_XL_RestoreLobbyTicket_1)connectContext;
                        rv = this.Call_XL_RestoreLobbyTicket_1(args5, null);
                        break;
                    case JOINTYPE.RESTORETICKET2:
                        ReqArg_XL_RestoreLobbyTicket_2 args6 = (ReqArg_XL_RestoreLobbyTicket_2)connectContext;
                        rv = this.Call_XL_RestoreLobbyTicket_2(args6, null);
                        break;
                    case JOINTYPE.RESTOREPASSWORD:
                        ReqArg_XL_RestoreLobbyPassword_1 args7 = (ReqArg_XL_RestoreLobbyPassword_1)connectContext;
                        rv = this.Call_XL_RestoreLobbyPassword_1(args7, null);
                        break;
                }

                // Failure to issue the join call, such as 1126914 or 1126404, is reported through
                // onJoined_ at once.
                if (rv != DRADAVIOConst.XLOERR_NONE)
                {
                    if (this.onJoined_ != null)
                    {
                        this.onJoined_(this, this.joinType_, rv, this.onJoinedContext_);
                    }
                }
            }
        }


        /// <summary>
        /// Runs only while onDisconnected_ is set. After the callback it either queues a disconnect
        /// event for a joined lobby or fails a pending join with 1126913.
        /// </summary>
        private void OnDisconnected(int errorCode)
        {
            if (this.onDisconnected_ != null)
            {
                this.onDisconnected_(this, this.onDisconnectedContext_);
                // disconnectReason_ is updated after the callback, so GetDisconnectReason called
                // inside the callback still returns the earlier value.
                this.disconnectReason_ = errorCode;

                // A set myLobbyUser_ means a join succeeded, so the disconnect is reported as a
                // queued event with XLOERR_NONE.
                if (this.myLobbyUser_ != null)
                {
                    EVT_LOBBY_ON_DISCONNECTED tmpEvt = new EVT_LOBBY_ON_DISCONNECTED();
                    tmpEvt.lobby = this;
                    tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
                    eventHandler_.QueueEvent(tmpEvt);
                }
                else if (this.onJoined_ != null)
                {
                    // A join still in progress is failed with 1126913. Returning early when its
                    // request is gone skips the reset of onDisconnected_ below.
                    UInt32 reqId = (UInt32)this.onJoinedContext_;
                    if (eventHandler_.ContainsRequestItem(reqId) == false)
                    {
                        singletonInstance_.log_.DebugLog("Lobby.OnReturn_XL_RestoreLobbyPassword_1 : Ignore event.(cannot find request)");
                        return;
                    }
                    this.onJoined_(this, this.joinType_, 1126913, this.onJoinedContext_);
                }

                // Cleared so that one registration produces at most one disconnect callback.
                this.onDisconnected_ = null;
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        // internal

        public void PollRoomKeepAlive()
        {
            // Every room is given the same timestamp, so all rooms measure their keep-alive gaps
            // against one instant per poll.
            DateTime curTime = DateTime.Now;

            // roomCnt is read after PreventFromChangingSize, and the two calls must stay paired
            // around the loop.
            roomList_.PreventFromChangingSize();

            int roomCnt = roomList_.GetCount();
            for (int i = 0; i < roomCnt; ++i)
            {
                Room room = (Room)roomList_.GetRoom(i);
                room.SendKeepAlive(curTime);
            }

            roomList_.AllowToChangeSize();
        }


        /////////////////////////////////////////////////////////////////////////////
        // internal

        internal void OnRoomJoinedTimeout(Room room)
        {
            // A null room is only logged. Otherwise the room leaves preRoomList_ if it is still
            // there and is released with 1126402 either way.
            if (room == null)
            {
                singletonInstance_.log_.DebugLog("[Room.OnRoomJoinedTimeout] room is null");
                return;
            }

            singletonInstance_.log_.DebugLog(string.Format("[Room.OnRoomJoinedTimeout]"));

            // A room already moved out, for instance by OnRoomJoined or OnRoomRestored, is only
            // logged and still released below.
            if (this.preRoomList_.RemoveRoom(room) == false)
            {
                singletonInstance_.log_.DebugLog("[Room.OnRoomJoinedTimeout] cannot find the room in preRoomList_");
            }

            // Released with 1126402, unlike the 1130242 used when a request fails before any
            // reply.
            room.Release(1126402);
        }


        /// <summary>
        /// Join callback for rooms from Req_CreateRoom and Req_JoinRoom. It takes the answer event
        /// back by the request id in context and fills it. Created rooms are left in preRoomList_,
        /// while joined rooms move to roomList_ or are released.
        /// </summary>
        private void OnRoomJoined(Room room, IRoomUserList userlist, bool isCreating, int errorCode, object context)
        {
            if (isCreating == true)
            {
                this.singletonInstance_.log_.DebugLog(string.Format("[Room Created(0x{0:X8})] RoomNo:{1}, RoomId:{2}", errorCode, room.GetRoomNo(), room.GetRoomId()));
            }
            else
            {
                this.singletonInstance_.log_.DebugLog(string.Format("[Room Joined(0x{0:X8})] RoomNo:{1}, RoomId:{2}", errorCode, room.GetRoomNo(), room.GetRoomId()));
            }

            // The context is the request id given to SetOnJoined, and unboxing requires it to be a
            // boxed UInt32.
            UInt32 reqId = (UInt32)context;
            EVT_LOBBY tmpEvt = (EVT_LOBBY)eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                this.singletonInstance_.log_.DebugLog("OnRoomJoined : Ignore event.(cannot find request)");
                return;
            }

            //save input data
            byte[] inContentData = room.GetInContentData();
            // The room's content is read before the room may be released below, so the answer
            // carries it on failure too.
            int inContentDataSize = room.GetInContentDataSize();
            
            JoinRoomTicket joinRoomTicket = room.GetJoinRoomTicket();

            // The join ticket is passed on only for a successful create.
            if (errorCode != DRADAVIOConst.XLOERR_NONE)
            {
                joinRoomTicket = null;
            }

            if (isCreating == true)
            {
                // The id was registered with EVTIMPL_LOBBY_ANS_CREATE_ROOM, and this cast treats
                // it as EVT_LOBBY_ANS_CREATE_ROOM.
                EVT_LOBBY_ANS_CREATE_ROOM newEvt = (EVT_LOBBY_ANS_CREATE_ROOM)tmpEvt;
                newEvt.joinRoomTicket = joinRoomTicket;
                newEvt.errorCode = errorCode;
                newEvt.payload = inContentData;
                newEvt.payloadSize = inContentDataSize;
                eventHandler_.QueueEvent(newEvt);//Wait for OnRoomJoinedTimeout
            }
            else
            {
                // A room missing from preRoomList_, such as one reused from a ticket, turns a
                // success into 1126915 and is released below.
                if (this.preRoomList_.RemoveRoom(room) == false)
                {
                    errorCode = 1126915;
                }

                // On any error the room is released and the event reports a null room.
                if (errorCode != DRADAVIOConst.XLOERR_NONE)
                {
                    room.Release(1130242);
                    room = null;
                    joinRoomTicket = null; // this should be null in room created

                }
                else
                {
                    // Only a successful join makes the room visible through GetMyRoomList and
                    // keep-alive polling.
                    roomList_.InsertRoom(room);
                }

                EVT_LOBBY_ANS_JOIN_ROOM newEvt = (EVT_LOBBY_ANS_JOIN_ROOM)tmpEvt;
                newEvt.errorCode = errorCode;
                newEvt.room = room;
                newEvt.userlist = userlist;
                newEvt.payload = inContentData;
                newEvt.payloadSize = inContentDataSize;
                eventHandler_.QueueEvent(newEvt);//Wait for OnRoomJoinedTimeout
            }
        }


        /// <summary>
        /// Join callback for Req_RestoreRoom. It uses the same request id lookup as OnRoomJoined
        /// but always fills a restore answer event.
        /// </summary>
        private void OnRoomRestored(Room room, IRoomUserList userlist, bool isCreating, int errorCode, object context)
        {
            this.singletonInstance_.log_.DebugLog(string.Format("[Room Restored] error({0}), RoomNo:{1}, RoomId:{2}", errorCode, room.GetRoomNo(), room.GetRoomId()));

            UInt32 reqId = (UInt32)context;
            EVT_LOBBY tmpEvt = (EVT_LOBBY)eventHandler_.DeleteRequestItem(reqId);
            if (tmpEvt == null)
            {
                this.singletonInstance_.log_.DebugLog("OnRoomRestored : Ignore event.(cannot find request)");
                return;
            }

            byte[] restoreContentData = room.GetInContentData();
            int restoreContentDataSize = room.GetInContentDataSize();

            // A failed restore drops and releases the room, so the event reports a null room.
            if (errorCode != DRADAVIOConst.XLOERR_NONE)
            {
                this.preRoomList_.RemoveRoom(room);
                room.Release(1130242);
                room = null;
            }
            else
            {
                // The success branch inserts the room into roomList_ and reports 1126915 if it was
                // missing from preRoomList_.
                if (this.preRoomList_.RemoveRoom(room) == false)
                {
                    errorCode = 1126915;
                }

                this.roomList_.InsertRoom(room);
            }

            EVT_LOBBY_ANS_RESTORE_ROOM newEvt = (EVT_LOBBY_ANS_RESTORE_ROOM)tmpEvt;
            newEvt.room = room;
            newEvt.errorCode = errorCode;
            newEvt.userlist = userlist;
            newEvt.payload = restoreContentData;
            newEvt.payloadSize = restoreContentDataSize;
            eventHandler_.QueueEvent(newEvt);
        }


        /// <summary>
        /// Releases with 1130244 before removing the room from roomList_; the removal result is not
        /// used.
        /// </summary>
        private void OnRoomLeaved(Room room, object context)
        {
            this.singletonInstance_.log_.DebugLog(string.Format("[Room Leaved] RoomNo:{0}, RoomId:{1}", room.GetRoomNo(), room.GetRoomId()));

            room.Release(1130244);
            bool isValid = this.roomList_.RemoveRoom(room);
        }


        /// <summary>
        /// Kick counterpart, releasing with 1130245 before removing the room from roomList_.
        /// </summary>
        private void OnRoomKicked(Room room, object context)
        {
            this.singletonInstance_.log_.DebugLog(string.Format("[Room Kicked] RoomNo:{0}, RoomId:{1}", room.GetRoomNo(), room.GetRoomId()));

            room.Release(1130245);
            bool isValid = this.roomList_.RemoveRoom(room);
        }


        /// <summary>
        /// Disconnect counterpart, releasing with 1130246 before removing the room from roomList_.
        /// </summary>
        private void OnRoomDisconnected(Room room, object context)
        {
            this.singletonInstance_.log_.DebugLog(string.Format("[Room Disconnected] RoomNo:{0}, RoomId:{1}", room.GetRoomNo(), room.GetRoomId()));

            room.Release(1130246);
            bool isValid = this.roomList_.RemoveRoom(room);
        }


        /// <summary>
        /// Replaces roomList_ with the given list and drops restore tickets for the rooms it holds.
        /// restoreRoomTicketList_ must already be set by a restore reply, otherwise the Remove call
        /// throws.
        /// </summary>
        internal void RestoreMyRoomList(RoomList roomList)
        {
            roomList_ = roomList;
            // The count is read on each pass, unlike the fixed roomCnt used in the restore reply
            // handlers.
            for (int i = 0; i < roomList_.GetCount(); ++i)
            {
                restoreRoomTicketList_.Remove(((Room)roomList_.At(i)).GetRoomId());
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        // internal

        //Incoming RPC
        public void RegisterRPC(WELRIFEN.IPeer peer)
        {
            // Binds the server-to-client calls to this lobby's handlers by name, each with a
            // checksum computed from its argument type.
            singletonInstance_.xrpc_.Register(peer, "XLC_Send_1", this.XLC_Send_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_Send_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_SendFromUser_1", this.XLC_SendFromUser_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_SendFromUser_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_Notice_1", this.XLC_Notice_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_Notice_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_UpdateLobbyUserToken_1", this.XLC_UpdateLobbyUserToken_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_UpdateLobbyUserToken_1)), null);

            singletonInstance_.xrpc_.Register(peer, "XLC_AddRoomInfo_1", this.XLC_AddRoomInfo_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_AddRoomInfo_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_UpdateRoomInfo_1", this.XLC_UpdateRoomInfo_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_UpdateRoomInfo_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_RemoveRoomInfo_1", this.XLC_RemoveRoomInfo_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_RemoveRoomInfo_1)), null);

            singletonInstance_.xrpc_.Register(peer, "XLC_AddLobbyUser_1", this.XLC_AddLobbyUser_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_AddLobbyUser_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_UpdateLobbyUser_1", this.XLC_UpdateLobbyUser_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_UpdateLobbyUser_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_RemoveLobbyUser_1", this.XLC_RemoveLobbyUser_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_RemoveLobbyUser_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_KickLobbyUser_1", this.XLC_KickLobbyUser_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_KickLobbyUser_1)), null);

            singletonInstance_.xrpc_.Register(peer, "XLC_InviteToRoom_1", this.XLC_InviteToRoom_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_InviteToRoom_1)), null);
            singletonInstance_.xrpc_.Register(peer, "XLC_InviteToRoom_2", this.XLC_InviteToRoom_2, XRPC.Utils.XrpcCheckSumGenerate(typeof(Args_XLC_InviteToRoom_2)), null);

            // Registered with 0 in place of a type checksum; its handler never reads the stream.
            singletonInstance_.xrpc_.Register(peer, "XLC_Alive_1", this.XLC_Alive_1, 0, null);
        }


        /// <summary>
        /// Each push handler below builds its argument object, fills it with Load from the stream,
        /// turns it into a queued event and returns null.
        /// </summary>
        private XRPC.IMessage XLC_Send_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_Send_1");

            Args_XLC_Send_1 args = new Args_XLC_Send_1();
            args.Load(stream);

            EVT_LOBBY_ON_RECEIVED_FROMLOBBY tmpEvt = new EVT_LOBBY_ON_RECEIVED_FROMLOBBY();
            tmpEvt.lobby = this;
            tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
            tmpEvt.payload = args.contentData.ToArray();
            tmpEvt.payloadSize = tmpEvt.payload.Length;
            eventHandler_.QueueEvent(tmpEvt);

            return null;
        }


        /// <summary>
        /// The sender is rebuilt from the profile fields in the push, so it is a new LobbyUser, not
        /// one from any stored list.
        /// </summary>
        private XRPC.IMessage XLC_SendFromUser_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_SendFromUser_1");

            Args_XLC_SendFromUser_1 args = new Args_XLC_SendFromUser_1();
            args.Load(stream);

            EVT_LOBBY_ON_RECEIVED_FROMUSER tmpEvt = new EVT_LOBBY_ON_RECEIVED_FROMUSER();
            tmpEvt.lobby = this;
            tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
            // age and gender are cast to uint the same way as in the join handlers.
            tmpEvt.sender = new LobbyUser(args.usn, args.userId, args.nick, (uint)args.age, (uint)args.gender, args.avatarId);
            tmpEvt.payload = args.contentData.ToArray();
            tmpEvt.payloadSize = tmpEvt.payload.Length;
            eventHandler_.QueueEvent(tmpEvt);

            return null;
        }


        /// <summary>
        /// Queues the notice text as it arrived; no lobby state changes.
        /// </summary>
        private XRPC.IMessage XLC_Notice_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_Notice_1");

            Args_XLC_Notice_1 args = new Args_XLC_Notice_1();
            args.Load(stream);

            EVT_LOBBY_ON_NOTICE tmpEvt = new EVT_LOBBY_ON_NOTICE();
            tmpEvt.lobby = this;
            tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
            tmpEvt.noticeMsg = args.noticeMsg;
            eventHandler_.QueueEvent(tmpEvt);

            return null;
        }


        /// <summary>
        /// Replaces the token that later room join and restore calls send. It queues no event.
        /// </summary>
        private XRPC.IMessage XLC_UpdateLobbyUserToken_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_UpdateLobbyUserToken_1");

            Args_XLC_UpdateLobbyUserToken_1 args = new Args_XLC_UpdateLobbyUserToken_1();
            args.Load(stream);

            // The size is taken from the new array, keeping token and size in step.
            lobbyUserToken_ = args.lobbyUserToken.ToArray();
            lobbyUserTokenSize_ = lobbyUserToken_.Length;

            return null;
        }


        /// <summary>
        /// Adds an entry to a realtime room view. Pushes for view ids not in the map are dropped
        /// with no event.
        /// </summary>
        private XRPC.IMessage XLC_AddRoomInfo_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_AddRoomInfo_1");

            Args_XLC_AddRoomInfo_1 args = new Args_XLC_AddRoomInfo_1();
            args.Load(stream);

            // A view that was never stored, or was already released, gets no event at all.
            if (this.realtimeRoomInfoListMap_.ContainsKey(args.roomViewId) == true)
            {
                EVT_LOBBY_ON_ADD_ROOMINFO tmpEvt = new EVT_LOBBY_ON_ADD_ROOMINFO();
                tmpEvt.lobby = this;

                RoomInfoList roomInfoList = (RoomInfoList)this.realtimeRoomInfoListMap_[args.roomViewId];
                RoomInfo roomInfo = new RoomInfo(args.roomId, args.roomNo, args.title, args.hasPassword,
                                                    args.curUsers, args.curMales, args.curFemales, args.maxUsers,
                                                    (ROOMSTATE)args.roomState, (GAMESTATE)args.gameState, args.creationTime);

                // Inserts at the server's position. If the insert fails, the event carries 1126920
                // with the same data, so listeners still see what was pushed.
                if (roomInfoList.Insert((int)args.position, roomInfo) == true)
                {
                    tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
                    tmpEvt.listId = args.roomViewId;
                    tmpEvt.position = args.position;
                    tmpEvt.roomInfo = roomInfo;
                    tmpEvt.payload = args.contentData.ToArray();
                    tmpEvt.payloadSize = tmpEvt.payload.Length;
                }
                else
                {
                    // The failure event mirrors the success event's fields, so only errorCode
                    // tells them apart.
                    tmpEvt.errorCode = 1126920;
                    tmpEvt.listId = args.roomViewId;
                    tmpEvt.position = args.position;
                    tmpEvt.roomInfo = roomInfo;
                    tmpEvt.payload = args.contentData.ToArray();
                    tmpEvt.payloadSize = tmpEvt.payload.Length;
                }

                eventHandler_.QueueEvent(tmpEvt);
            }

            return null;
        }


        /// <summary>
        /// Updates an entry found by room number. The entry is removed, updated in place and
        /// inserted again at the pushed position.
        /// </summary>
        private XRPC.IMessage XLC_UpdateRoomInfo_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_UpdateRoomInfo_1");

            Args_XLC_UpdateRoomInfo_1 args = new Args_XLC_UpdateRoomInfo_1();
            args.Load(stream);

            if (this.realtimeRoomInfoListMap_.ContainsKey(args.roomViewId) == true)
            {
                EVT_LOBBY_ON_UPDATE_ROOMINFO tmpEvt = new EVT_LOBBY_ON_UPDATE_ROOMINFO();
                tmpEvt.lobby = this;

                RoomInfoList roomInfoList = (RoomInfoList)this.realtimeRoomInfoListMap_[args.roomViewId];
                // The lookup is by room number, not room id.
                RoomInfo roomInfo = roomInfoList.Find(args.roomNo);
                if (roomInfo != null)
                {
                    // The entry is out of the list before Insert runs. If the insert fails, the
                    // updated entry is no longer in the list and the event reports 1126920.
                    roomInfoList.RemoveRoomInfo(roomInfo);
                    roomInfo.Update(args.roomId, args.roomNo, args.title, args.hasPassword,
                                    args.curUsers, args.curMales, args.curFemales, args.maxUsers,
                                    (ROOMSTATE)args.roomState, (GAMESTATE)args.gameState, args.creationTime);

                    // The same RoomInfo object is reinserted, so earlier references to it see the
                    // new values.
                    if (roomInfoList.Insert((int)args.position, roomInfo) == true)
                    {
                        tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
                        tmpEvt.listId = args.roomViewId;
                        tmpEvt.position = args.position;
                        tmpEvt.roomInfo = roomInfo;
                        tmpEvt.payload = args.contentData.ToArray();
                        tmpEvt.payloadSize = tmpEvt.payload.Length;
                    }
                    else
                    {
                        tmpEvt.listId = args.roomViewId;
                        tmpEvt.position = args.position;
                        tmpEvt.errorCode = 1126920;
                        tmpEvt.roomInfo = roomInfo;
                        tmpEvt.payload = args.contentData.ToArray();
                        tmpEvt.payloadSize = tmpEvt.payload.Length;
                    }
                }
                else
                {
                    // For an unknown room number only lobby and errorCode are set; listId,
                    // roomInfo and payload keep their defaults.
                    tmpEvt.errorCode = 1126917; // Can't find roominfo
                }

                eventHandler_.QueueEvent(tmpEvt);
            }

            return null;
        }


        /// <summary>
        /// Removes an entry by room number from a realtime room view, and the event carries the
        /// removed entry.
        /// </summary>
        private XRPC.IMessage XLC_RemoveRoomInfo_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_RemoveRoomInfo_1");

            Args_XLC_RemoveRoomInfo_1 args = new Args_XLC_RemoveRoomInfo_1();
            args.Load(stream);

            if (this.realtimeRoomInfoListMap_.ContainsKey(args.roomViewId) == true)
            {
                EVT_LOBBY_ON_REMOVE_ROOMINFO tmpEvt = new EVT_LOBBY_ON_REMOVE_ROOMINFO();
                tmpEvt.lobby = this;

                RoomInfoList roomInfoList = (RoomInfoList)this.realtimeRoomInfoListMap_[args.roomViewId];
                // Remove returns the removed entry, or null when the room number is absent, which
                // leads to 1126917.
                RoomInfo roomInfo = roomInfoList.Remove(args.roomNo);
                if (roomInfo != null)
                {
                    tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
                    tmpEvt.listId = args.roomViewId;
                    tmpEvt.roomInfo = roomInfo;
                    tmpEvt.payload = args.contentData.ToArray();
                    tmpEvt.payloadSize = tmpEvt.payload.Length;
                }
                else
                {
                    tmpEvt.errorCode = 1126917; // Can't find roominfo
                }

                eventHandler_.QueueEvent(tmpEvt);
            }

            return null;
        }


        /// <summary>
        /// Adds a user to a realtime lobby user view under the same rules as XLC_AddRoomInfo_1.
        /// </summary>
        private XRPC.IMessage XLC_AddLobbyUser_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_AddLobbyUser_1");

            Args_XLC_AddLobbyUser_1 args = new Args_XLC_AddLobbyUser_1();
            args.Load(stream);

            if (this.realtimeLobbyUserListMap_.ContainsKey(args.userViewId) == true)
            {
                EVT_LOBBY_ON_ADD_LOBBYUSER tmpEvt = new EVT_LOBBY_ON_ADD_LOBBYUSER();
                tmpEvt.lobby = this;

                LobbyUserList lobbyUserList = (LobbyUserList)this.realtimeLobbyUserListMap_[args.userViewId];
                LobbyUser lobbyUser = new LobbyUser(args.usn, args.userId, args.nick, (uint)args.age, (uint)args.gender, args.avatarId);

                // A failed insert still queues an event, with 1126920 and the pushed user.
                if (lobbyUserList.Insert((int)args.position, lobbyUser) == true)
                {
                    tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
                    tmpEvt.listId = args.userViewId;
                    tmpEvt.position = args.position;
                    tmpEvt.lobbyUser = lobbyUser;
                    tmpEvt.payload = args.contentData.ToArray();
                    tmpEvt.payloadSize = tmpEvt.payload.Length;
                }
                else
                {
                    tmpEvt.errorCode = 1126920;
                    tmpEvt.listId = args.userViewId;
                    tmpEvt.position = args.position;
                    tmpEvt.lobbyUser = lobbyUser;
                    tmpEvt.payload = args.contentData.ToArray();
                    tmpEvt.payloadSize = tmpEvt.payload.Length;
                }

                eventHandler_.QueueEvent(tmpEvt);
            }

            return null;
        }


        /// <summary>
        /// Lobby user counterpart of XLC_UpdateRoomInfo_1: find by user number, remove, update in
        /// place and reinsert at the pushed position.
        /// </summary>
        private XRPC.IMessage XLC_UpdateLobbyUser_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_UpdateLobbyUser_1");

            Args_XLC_UpdateLobbyUser_1 args = new Args_XLC_UpdateLobbyUser_1();
            args.Load(stream);

            if (this.realtimeLobbyUserListMap_.ContainsKey(args.userViewId) == true)
            {
                EVT_LOBBY_ON_UPDATE_LOBBYUSER tmpEvt = new EVT_LOBBY_ON_UPDATE_LOBBYUSER();
                tmpEvt.lobby = this;

                LobbyUserList lobbyUserList = (LobbyUserList)this.realtimeLobbyUserListMap_[args.userViewId];
                // An unknown user number produces 1126919 with only lobby and errorCode set.
                LobbyUser lobbyUser = lobbyUserList.Find(args.usn);
                if (lobbyUser != null)
                {
                    lobbyUserList.RemoveLobbyUser(lobbyUser);
                    lobbyUser.Update(args.usn, args.userId, args.nick, args.age, args.gender, args.avatarId);

                    if (lobbyUserList.Insert((int)args.position, lobbyUser) == true)
                    {
                        tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
                        tmpEvt.listId = args.userViewId;
                        tmpEvt.position = args.position;
                        tmpEvt.lobbyUser = lobbyUser;
                        tmpEvt.payload = args.contentData.ToArray();
                        tmpEvt.payloadSize = tmpEvt.payload.Length;
                    }
                    else
                    {
                        tmpEvt.listId = args.userViewId;
                        tmpEvt.position = args.position;
                        tmpEvt.errorCode = 1126920;
                        tmpEvt.lobbyUser = lobbyUser;
                        tmpEvt.payload = args.contentData.ToArray();
                        tmpEvt.payloadSize = tmpEvt.payload.Length;
                    }
                }
                else
                {
                    tmpEvt.errorCode = 1126919; // Can't find user
                }

                eventHandler_.QueueEvent(tmpEvt);
            }

            return null;
        }


        /// <summary>
        /// Removes a user by user number; the event carries the removed user, or 1126919 when the
        /// user is absent.
        /// </summary>
        private XRPC.IMessage XLC_RemoveLobbyUser_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_RemoveLobbyUser_1");

            Args_XLC_RemoveLobbyUser_1 args = new Args_XLC_RemoveLobbyUser_1();
            args.Load(stream);

            if (this.realtimeLobbyUserListMap_.ContainsKey(args.userViewId) == true)
            {
                EVT_LOBBY_ON_REMOVE_LOBBYUSER tmpEvt = new EVT_LOBBY_ON_REMOVE_LOBBYUSER();
                tmpEvt.lobby = this;

                LobbyUserList lobbyUserList = (LobbyUserList)this.realtimeLobbyUserListMap_[args.userViewId];
                LobbyUser lobbyUser = lobbyUserList.Remove(args.usn);
                if (lobbyUser != null)
                {
                    tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
                    tmpEvt.listId = args.userViewId;
                    tmpEvt.lobbyUser = lobbyUser;
                    tmpEvt.payload = args.contentData.ToArray();
                    tmpEvt.payloadSize = tmpEvt.payload.Length;
                }
                else
                {
                    tmpEvt.errorCode = 1126919; // Can't find user
                }

                eventHandler_.QueueEvent(tmpEvt);
            }

            return null;
        }


        /// <summary>
        /// The server drops this client from the lobby. Before a session exists the kick becomes a
        /// failed join; during a session it ends the session through onKicked_ and a queued kick
        /// event.
        /// </summary>
        private XRPC.IMessage XLC_KickLobbyUser_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_KickLobbyUser_1");

            Args_XLC_KickLobbyUser_1 args = new Args_XLC_KickLobbyUser_1();
            args.Load(stream);

            // With no session the server's errCode is reported through onJoined_, and only while
            // the join request is still registered.
            if (this.lobbySessionId_ == null)
            {
                // Ready to join lobby

                if (this.onJoined_ != null)
                {
                    // The same UInt32 unboxing rule as the other join handlers applies.
                    UInt32 reqId = (UInt32)this.onJoinedContext_;
                    if (eventHandler_.ContainsRequestItem(reqId) == false)
                    {
                        singletonInstance_.log_.DebugLog("Lobby.XLC_KickLobbyUser_1 : Ignore event.(cannot find request)");
                        return null;
                    }

                    this.onJoined_(this, this.joinType_, args.errCode, this.onJoinedContext_);
                }
            }
            else
            {
                // Ready to release lobby

                if (this.onKicked_ != null)
                {
                    // The callback runs before the session is cleared, so it still sees the old
                    // session id.
                    this.onKicked_(this, this.onKickedContext_);
                    // After this, room create, join and restore requests return 1126914 until a
                    // new join succeeds.
                    this.lobbySessionId_ = null;

                    EVT_LOBBY_ON_KICKED tmpEvt = new EVT_LOBBY_ON_KICKED();
                    tmpEvt.lobby = this;

                    tmpEvt.errorCode = args.errCode;
                    tmpEvt.payload = args.contentData.ToArray();
                    tmpEvt.payloadSize = tmpEvt.payload.Length;

                    eventHandler_.QueueEvent(tmpEvt);

                    // Cleared after queuing, so a second kick during the same registration neither
                    // calls back nor queues an event.
                    this.onKicked_ = null;
                }
            }

            return null;
        }


        /// <summary>
        /// An invite from a user in this lobby. The room info is built with room id 0 and the
        /// password flag sent by the server.
        /// </summary>
        private XRPC.IMessage XLC_InviteToRoom_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_InviteToRoom_1");

            Args_XLC_InviteToRoom_1 args = new Args_XLC_InviteToRoom_1();
            args.Load(stream);

            EVT_LOBBY_ON_INVITE tmpEvt = new EVT_LOBBY_ON_INVITE();
            tmpEvt.lobby = this;

            tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
            tmpEvt.invitor = new LobbyUser(args.usn, args.userId, args.nick, (uint)args.age, (uint)args.gender, args.avatarId);
            // Room id 0 is used because the push carries a room number but no room id.
            tmpEvt.roomInfo = new RoomInfo(0, args.roomNo, args.title, args.hasPassword,
                                            args.curUsers, args.curMales, args.curFemales, args.maxUsers,
                                            (ROOMSTATE)args.roomState, (GAMESTATE)args.gameState, args.creationTime);
            tmpEvt.roomPassword = args.password;
            tmpEvt.payload = args.contentData.ToArray();
            tmpEvt.payloadSize = tmpEvt.payload.Length;

            eventHandler_.QueueEvent(tmpEvt);

            return null;
        }


        /// <summary>
        /// An invite routed from another lobby. It also carries the source lobby's id, type, game
        /// number and channel group.
        /// </summary>
        private XRPC.IMessage XLC_InviteToRoom_2(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_InviteToRoom_2");

            Args_XLC_InviteToRoom_2 args = new Args_XLC_InviteToRoom_2();
            args.Load(stream);

            EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY tmpEvt = new EVT_LOBBY_ON_INVITE_FROMOTHERLOBBY();
            tmpEvt.lobby = this;

            tmpEvt.errorCode = DRADAVIOConst.XLOERR_NONE;
            tmpEvt.invitor = new LobbyUser(args.usn, args.userId, args.nick, (uint)args.age, (uint)args.gender, args.avatarId);
            tmpEvt.lobbyId = args.lobbyId;
            tmpEvt.lobbyType = args.lobbyType;
            tmpEvt.gameNo = args.gameNo;
            tmpEvt.channelGroupId = args.channelGroupId;
            // The password flag is derived from the password itself: null or an empty string gives
            // false, and any other text gives true. Creation time is set to 0.
            tmpEvt.roomInfo = new RoomInfo(0, args.roomNo, args.title, args.password != null && args.password.Length > 0,
                                            args.curUsers, args.curMales, args.curFemales, args.maxUsers,
                                            (ROOMSTATE)args.roomState, (GAMESTATE)args.gameState, 0);
            tmpEvt.roomPassword = args.password;
            tmpEvt.payload = args.contentData.ToArray();
            tmpEvt.payloadSize = tmpEvt.payload.Length;

            eventHandler_.QueueEvent(tmpEvt);

            return null;
        }


        /// <summary>
        /// Server-initiated keep-alive. Its arrival counts as an ack for SendKeepAlive.
        /// </summary>
        private XRPC.IMessage XLC_Alive_1(System.IO.BinaryReader stream)
        {
            DebugLog_LobbyXrpc("XLC_Alive_1");

            // Uses DateTime.Now like OnReturn_XL_Alive_1, so either kind of ack ends the wait in
            // SendKeepAlive.
            this.lastAliveAckTime_ = DateTime.Now;

            return null;
        }


    }
}
