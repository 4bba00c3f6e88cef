namespace DRADAVIO.Client {
	public sealed class ErrorCode {
		/// <summary>
		/// error code prefix
		/// </summary>
		public const int DRADAVIO_ERROR = 0x110000;	// prefix

		#region CommonModule
		/// <summary>
		/// common module error code prefix
		/// </summary>
		public const int DRADAVIO_COMMON_ERROR = 0x110000;	// prefix

		/// <summary>
		/// success
		/// </summary>
		public const int DRADAVIO_SUCCESS = 0;
		/// <summary>
		/// fail
		/// </summary>
		public const int DRADAVIO_FAILED = -1;
		/// <summary>
		/// invalid parameter is used
		/// </summary>
		public const int DRADAVIO_INVALID_PARAMETER = 0x110001;
		/// <summary>
		/// not enough memory
		/// </summary>
		public const int DRADAVIO_NOT_ENOUGH_MEMORY = 0x110002;
		/// <summary>
		/// event callback is not valid
		/// </summary>
		public const int DRADAVIO_INVALID_EVENT_CALLBACK = 0x110003;
		/// <summary>
		/// handle is not valid
		/// </summary>
		public const int DRADAVIO_INVALID_HANDLE = 0x110004;
		/// <summary>
		/// function not implemented
		/// </summary>
		public const int DRADAVIO_NOT_IMPLEMENTED = 0x110005;
		/// <summary>
		/// buffer overflow
		/// </summary>
		public const int DRADAVIO_BUFFER_OVERFLOW = 0x110006;
		/// <summary>
		/// createing something is failed
		/// </summary>
		public const int DRADAVIO_CREATE_FAILED = 0x110007;
		/// <summary>
		/// assert
		/// </summary>
		public const int DRADAVIO_NOT_PROPER_OP = 0x110008;
		/// <summary>
		/// io is requested on virtual session.
		/// </summary>
		public const int DRADAVIO_IO_ON_VIRTUAL_SESSION = 0x110009;
		#endregion

		#region LobbyModule
		/// <summary>
		/// lobby module error code prefix
		/// </summary>
		public const int DRADAVIO_LOBBY_ERROR = 0x111000;	// prefix
		/// <summary>
		/// lobby id mismatch 
		/// </summary>
		public const int DRADAVIO_LE_LOBBYID_MISMATCH = 0x111001;
		/// <summary>
		/// cannot find user in lobby
		/// </summary>
		public const int DRADAVIO_LE_CANNOT_FIND_USER = 0x111002;
		/// <summary>
		/// cannot find room server
		/// </summary>
		public const int DRADAVIO_LE_CANNOT_FIND_ROOMSERVER = 0x111003;
		/// <summary>
		/// joining room with anonymous user is not allowed
		/// </summary>
		public const int DRADAVIO_LE_ANONYMOUS_JOINROOM = 0x111004;
		/// <summary>
		/// creating room with anonymous user is not allowed
		/// </summary>
		public const int DRADAVIO_LE_ANONYMOUS_CREATEROOM = 0x111005;
		/// <summary>
		/// lobby user token is invalid
		/// </summary>
		public const int DRADAVIO_LE_INVALID_LOBBY_USER_TOKEN = 0x111006;
		/// <summary>
		/// cannot get rpc context
		/// </summary>
		public const int DRADAVIO_LE__FAIL_TO_GET_XRPC_CONTEXT = 0x111007;
		/// <summary>
		/// invalid roomnumber 
		/// </summary>
		public const int DRADAVIO_LE_INVALID_ROOMNUMBER = 0x111008;
		/// <summary>
		/// cannot find room in room list 
		/// </summary>
		public const int DRADAVIO_LE_CANNOT_FIND_ROOM = 0x111009;
		/// <summary>
		/// game doesn't have the access priviledge
		/// </summary>
		public const int DRADAVIO_LE_UNAUTHORIZED = 0x11100a;
		/// <summary>
		/// user doesn't have the no grants for doing the operation
		/// </summary>
		public const int DRADAVIO_LE_FORBIDDEN = 0x11100b;
		/// <summary>
		/// erro occur during processing a request
		/// </summary>
		public const int DRADAVIO_LE_SERVICE_FAILURE = 0x11100c;
		/// <summary>
		/// timeout occur during processing a request
		/// </summary>
		public const int DRADAVIO_LE_SERVICE_TIMEOUT = 0x11100d;
		/// <summary>
		/// socail id doesn't exist
		/// </summary>
		public const int DRADAVIO_LE_INVALID_USER_ID = 0x11100e;
		/// <summary>
		/// room is not available because joinroom or idle start timer is expired
		/// </summary>
		public const int DRADAVIO_LE_ROOM_IS_NOT_AVAILABLE = 0x11100f;
		/// <summary>
		/// could not close the room due to an error
		/// </summary>
		public const int DRADAVIO_LE_ROOM_CLOSE_STATE = 0x111010;
		/// <summary>
		/// joined ticket is not available
		/// </summary>
		public const int DRADAVIO_LE_INVALID_TICKET = 0x111011;
		/// <summary>
		/// subscriber list is full 
		/// </summary>
		public const int DRADAVIO_LE_NOMORE_SUBSCRIPTION = 0x111012;
		/// <summary>
		/// no availability of usrslot in room
		/// </summary>
		public const int DRADAVIO_LE_NO_AVAILABLE_USERSLOT = 0x111013;
		/// <summary>
		/// user lobby token is expired
		/// </summary>
		public const int DRADAVIO_LE_EXPIRED_LOBBY_USER_TOKEN = 0x111014;
		/// <summary>
		/// user lobby token is orphan
		/// </summary>
		public const int DRADAVIO_LE_ORPHAN_LOBBY_USER_TOKEN = 0x111015;
		/// <summary>
		/// banished user requests lobby joining
		/// </summary>
		public const int DRADAVIO_LE_BANISH_USER = 0x111016;
		/// <summary>
		/// the specifited filter doesn't exist
		/// </summary>
		public const int DRADAVIO_LE_FILTER_MISMATCH = 0x111017;
		/// <summary>
		/// already connected user try to join
		/// </summary>
		public const int DRADAVIO_LE_USER_ALREADY_EXIST = 0x111018;
		/// <summary>
		/// joined by other user
		/// </summary>
		public const int DRADAVIO_LE_JOINED_BY_OTHERUSER = 0x111019;
		/// <summary>
		/// restored by other user
		/// </summary>
		public const int DRADAVIO_LE_RESTORED_BY_OTHERUSER = 0x111020;
		/// <summary>
		/// joinroomauto failed
		/// </summary>
		public const int DRADAVIO_LE_JOINROOMAUTO_FAILED = 0x111021;
		#endregion

		#region LobbyContentModule
		/// <summary>
		/// lobby content module error code prefix
		/// </summary>
		public const int DRADAVIO_LOBBY_CONTENT_ERROR = 0x111f00;	// prefix
		#endregion

		#region RoomModule
		/// <summary>
		/// room module error code prefix
		/// </summary>
		public const int DRADAVIO_ROOM_ERROR = 0x112000;	// prefix

		/// <summary>
		/// invalid userid
		/// </summary>
		public const int DRADAVIO_RE_CANNOT_FIND_USER = 0x112001;
		/// <summary>
		/// cannot find room
		/// </summary>
		public const int DRADAVIO_RE_CANNOT_FIND_ROOM = 0x112002;
		/// <summary>
		/// user token is invalid
		/// </summary>
		public const int DRADAVIO_RE_INVALID_USERTOKEN = 0x112003;
		/// <summary>
		/// room password doesn't match
		/// </summary>
		public const int DRADAVIO_RE_INVALID_ROOMPASSWORD = 0x112004;
		/// <summary>
		/// cannot find available room
		/// </summary>
		public const int DRADAVIO_RE_NO_AVAILABLE_ROOM = 0x112005;
		/// <summary>
		/// internal error in processing a request
		/// </summary>
		public const int DRADAVIO_RE_INTERNAL_ERROR = 0x112006;
		/// <summary>
		/// could not close the room due to an error
		/// </summary>
		public const int DRADAVIO_RE_ROOM_CLOSE_STATE = 0x112007;
		/// <summary>
		/// no availability of usrslot in room
		/// </summary>
		public const int DRADAVIO_RE_NO_AVAILABLE_USERSLOT = 0x112008;
		/// <summary>
		/// game doesn't have the access priviledge
		/// </summary>
		public const int DRADAVIO_RE_NO_AUTHORIZATION = 0x112009;
		/// <summary>
		/// user token or joined ticket is not available becuaese the roomcontents rejected it
		/// </summary>
		public const int DRADAVIO_RE_REJECTED_BY_CONTENT = 0x11200a;
		/// <summary>
		/// user requests login after login timeout
		/// </summary>
		public const int DRADAVIO_RE_LOGIN_TIMEOUT = 0x11200b;
		/// <summary>
		/// user doesn't have the no grants for doing the operation
		/// </summary>
		public const int DRADAVIO_RE_FORBIDDEN = 0x11200c;
		/// <summary>
		/// cannot find room contents
		/// </summary>
		public const int DRADAVIO_RE_CANNOT_FIND_ROOMCONTENT = 0x11200d;
		/// <summary>
		/// cannot access room contents
		/// </summary>
		public const int DRADAVIO_RE_CONTENT_INTERNAL_ERROR = 0x11200e;
		/// <summary>
		/// request the routed request is already destoyed by the host user
		/// </summary>
		public const int DRADAVIO_RE_ALREADY_DESTROYED = 0x11200f;
		/// <summary>
		/// error occur during processing a request
		/// </summary>
		public const int DRADAVIO_RE_SERVICE_FAILURE = 0x112010;
		/// <summary>
		/// timeout occur during processing a request
		/// </summary>
		public const int DRADAVIO_RE_SERVICE_TIMEOUT = 0x112011;
		/// <summary>
		/// invalid virtual session ticket was provided
		/// </summary>
		public const int DRADAVIO_RE_INVALID_VIRTUALSESSION = 0x112012;
		/// <summary>
		/// cannot find virtual session
		/// </summary>
		public const int DRADAVIO_RE_CANNOT_FIND_VIRTUALSESSION = 0x112013;
		/// <summary>
		/// iid doesn't match
		/// </summary>
		public const int DRADAVIO_RE_INVALID_ROOMIID = 0x112014;
		/// <summary>
		/// same user joined troom
		/// </summary>
		public const int DRADAVIO_RE_JOINED_BY_OTHERUSER = 0x112015;
		/// <summary>
		/// failed to restore
		/// </summary>
		public const int DRADAVIO_RE_REJECTED_RESTORE_SESSION = 0x112016;
		/// <summary>
		/// destoryed
		/// </summary>
		public const int DRADAVIO_RE_ROOM_DESTROYED = 0x112017;
		#endregion

		#region RoomContentModule
		/// <summary>
		/// room content module error code prefix
		/// </summary>
		public const int DRADAVIO_ROOM_CONTENT_ERROR = 0x112f00;	// prefix
		#endregion

		#region ClientModule
		/// <summary>
		/// client module error code prefix
		/// </summary>
		public const int DRADAVIO_CLIENT_ERROR = 0x113000;	// prefix
		#region LLSProtocol
		/// <summary>
		/// invalid parameter
		/// </summary>
		public const int DRADAVIO_CE_INVALID_PARAM = 0x113001;
		/// <summary>
		/// request timeout
		/// </summary>
		public const int DRADAVIO_CE_REQUEST_TIMEOUT = 0x113002;
		/// <summary>
		/// invalid event message
		/// </summary>
		public const int DRADAVIO_CE_INVALID_EVENTMSG = 0x113003;
		/// <summary>
		/// rpc call failed
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_FAIL = 0x113004;
		/// <summary>
		/// lls connect fail
		/// </summary>
		public const int DRADAVIO_CE_LLS_CONNECT_FAIL = 0x113101;
		/// <summary>
		/// lls send fail
		/// </summary>
		public const int DRADAVIO_CE_LLS_SEND_FAIL = 0x113102;
		/// <summary>
		/// overlapped request
		/// </summary>
		public const int DRADAVIO_CE_LLS_OVERLAPPED_REQUEST = 0x113104;
		#endregion
		#region LobbyProtocol
		/// <summary>
		/// lobby connect fail
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_CONNECT_FAIL = 0x113201;
		/// <summary>
		/// lobby not connected
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_NOT_CONNECTED = 0x113202;
		/// <summary>
		/// lobby assert
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_ASSERT = 0x113203;
		/// <summary>
		/// lobby roominfolist not found
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_ROOMINFOLIST_NOT_FOUND = 0x113204;
		/// <summary>
		/// lobby roominfo not found 
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_ROOMINFO_NOT_FOUND = 0x113205;
		/// <summary>
		/// lobby lobbyuserlist not found
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_LOBBYUSERLIST_NOT_FOUND = 0x113206;
		/// <summary>
		/// lobby lobbyuser not found
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_LOBBYUSER_NOT_FOUND = 0x113207;
		/// <summary>
		/// lobby invalid index
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_INVALID_INDEX = 0x113208;
		/// <summary>
		/// lobby invalid session type
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_INVALID_SESSIONTYPE = 0x113209;
		/// <summary>
		/// lobby invalid roomservert ticket
		/// </summary>
		public const int DRADAVIO_CE_LOBBY_INVALID_ROOMSERVERTICKET = 0x113210;
		#endregion
		#region RoomProtocol
		/// <summary>
		/// room connect fail
		/// </summary>
		public const int DRADAVIO_CE_ROOM_CONNECT_FAIL = 0x113031;
		/// <summary>
		/// room not connected 
		/// </summary>
		public const int DRADAVIO_CE_ROOM_NOT_CONNECTED = 0x113032;
		/// <summary>
		/// room assert
		/// </summary>
		public const int DRADAVIO_CE_ROOM_ASSERT = 0x113033;
		#endregion
		#region RpcCallInterruptedReason
		/// <summary>
		/// client disconnected because connection was rejected by the other peer for incorrect handshaking 
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED = 0x113f00;
		/// <summary>
		/// client disconnected because of unknown error
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_UNKNOWN = 0x113f01;
		/// <summary>
		/// client disconnected because of invalid error
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_INVALID = 0x113f02;
		/// <summary>
		/// client disconnected because of request timeout
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_KEEPALIVEREQUESTTIMEOUT = 0x113f03;
		/// <summary>
		/// client disconnected because of user leave
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_LEAVE = 0x113f04;
		/// <summary>
		/// client disconnected because of user kicking
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_KICKED = 0x113f05;
		/// <summary>
		/// client disconnected because of connection closed
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_DISCONNECTED = 0x113f06;
		/// <summary>
		/// client disconnected because of client shutdown
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_SHUTDOWN = 0x113f07;
		/// <summary>
		/// client disconnected because of user calling disconnect
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_USERCALLDISCONNECT = 0x113f08;
		/// <summary>
		/// client disconnected because of rejecting handshaking
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_XPNHANDSHAKINGFAILED = 0x113f09;
		/// <summary>
		/// client disconnected because of sending failed
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_SENDFAILED = 0x113f0a;
		/// <summary>
		/// client disconnected because of netstream closed
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_READSTREAMCLOSED = 0x113f0b;
		/// <summary>
		/// client disconnected because of socket dispose call
		/// </summary>
		public const int DRADAVIO_CE_RPC_CALL_INTERRUPTED_SOCKETDISPOSED = 0x113f0c;
		#endregion
		#endregion

		#region XRPCErrorCode
		/// <summary>
		/// rpc error code prefix
		/// </summary>
		public const int XRPC_ERROR = 0x100000;	// prefix

		#region Common
		/// <summary>
		/// rpc common error code prefix
		/// </summary>
		public const int XRPC_COMMON_ERROR = 0x100000;	// prefix

		/// <summary>
		/// success
		/// </summary>
		public const int XRPC_SUCCESS = 0;
		/// <summary>
		/// fail
		/// </summary>
		public const int XRPC_FAILED = -1;
		/// <summary>
		/// invalid parameter is used
		/// </summary>
		public const int XRPC_INVALID_PARAMETER = 0x100001;
		/// <summary>
		/// not enough memory
		/// </summary>
		public const int XRPC_NOT_ENOUGH_MEMORY = 0x100002;
		/// <summary>
		/// event callback invalid
		/// </summary>
		public const int XRPC_INVALID_EVENT_CALLBACK = 0x100003;
		/// <summary>
		/// invalid handle 
		/// </summary>
		public const int XRPC_INVALID_HANDLE = 0x100004;
		/// <summary>
		/// function not implemented
		/// </summary>
		public const int XRPC_CALL_NOT_IMPLEMENTED = 0x100005;
		/// <summary>
		/// buffer overflow
		/// </summary>
		public const int XRPC_BUFFER_OVERFLOW = 0x100006;
		/// <summary>
		/// creating something is failed
		/// </summary>
		public const int XRPC_CREATE_FAILED = 0x100007;

		/// <summary>
		/// doing something is not proper
		/// </summary>
		public const int XRPC_NOT_PROPER_OP = 0x10000c;
		/// <summary>
		/// XRC is not initalized yet.
		/// </summary>
		public const int XRPC_NOT_INITED = 0x10000d;
		#endregion
		#region Call Failure
		/// <summary>
		/// rpc call error code prefix
		/// </summary>
		public const int XRPC_CALL_ERROR = 0x101000;	// prefix
		/// <summary>
		/// timeout occur
		/// </summary>
		public const int XRPC_TIMEOUT = 0x101000;
		/// <summary>
		/// An error occured during the intepretation of the invoked method
		/// </summary>
		public const int XRPC_CALL_FAILED = 0x101001;
		/// <summary>
		/// checksum is not valid
		/// </summary>
		public const int XRPC_CHECKSUM_ERROR = 0x101002;
		/// <summary>
		/// request rejected becuase the RPCHandler is not supposed to handle the request
		/// </summary>
		public const int XRPC_HOST_ONLY_ERROR = 0x101003;
		/// <summary>
		/// failed to handover the request to RPCHandler and no response to sender is also available
		/// </summary>
		public const int XRPC_PROXY_SEND_FAILED = 0x101004;
		/// <summary>
		/// couldn't get requested session in processing request
		/// </summary>
		public const int XRPC_INVALID_RPCINFO = 0x101005;
		/// <summary>
		/// deserialize error
		/// </summary>
		public const int XRPC_DESERIALIZE_FAILED = 0x101006;
		/// <summary>
		/// session is already resigtered
		/// </summary>
		public const int XRPC_ALREADY_REGISTERED = 0x101007;
		/// <summary>
		/// session handle doesn't match 
		/// </summary>
		public const int XRPC_INVALID_HANDLER_ID = 0x101008;
		/// <summary>
		/// welrifen link is already closed
		/// </summary>
		public const int XRPC_WELRIFEN_LINK_CLOSED = 0x101009;
		#endregion
		#region Core
		/// <summary>
		/// rpc core error code prefix
		/// </summary>
		public const int XRPC_CORE_ERROR = 0x102000;	// prefix
		/// <summary>
		/// a few command header are not properly assembled
		/// </summary>
		public const int XRPC_ASSEMBLE_HEADER_FAILED = 0x102000;
		/// <summary>
		/// a few command header are not properly disassembled
		/// </summary>
		public const int XRPC_DISASSEMBLE_HEADER_FAILED = 0x102001;
		/// <summary>
		/// failed to allocate an item in the wait pool
		/// </summary>
		public const int XRPC_WAITPOOL_ALLOC_FAILED = 0x102002;
		#endregion
		#region EncodingRules
		/// <summary>
		/// rpc encoding rules error code prefix
		/// </summary>
		public const int XRPC_ENCODINGRULES_ERROR = 0x103000;	// prefix
		/// <summary>
		/// serialize failed
		/// </summary>
		public const int XRPC_SERIALIZE_FAILED = 0x103000;
		#endregion
		#endregion

		#region WELRIFENErrorCode
		/// <summary>
		/// welrifen prefix
		/// </summary>
		public const int WELRIFEN_PROJECT_ID = 0x0F0000;

		/// <summary>
		/// session error codes
		/// </summary>
		public const int WELRIFEN_SESSION_ERROR_PREFIX = 0x0F1000;
		/// <summary>
		/// transport error codes
		/// </summary>
		public const int WELRIFEN_TRANSPORT_ERROR_PREFIX = 0x0F2000;
		/// <summary>
		/// common error codes
		/// </summary>
		public const int WELRIFEN_COMMON_ERROR_PREFIX = 0x0F3000;

		#region Common Codes
		/// <summary>
		/// memory alloc fail in core
		/// </summary>
		public const int XPNCE_MEMORY_FAILED = 0x0F3001;
		/// <summary>
		/// already inited by other one
		/// </summary>
		public const int XPNCE_ALREADY_INITED = 0x0F3002;
		/// <summary>
		/// not supported function
		/// </summary>
		public const int XPNCE_NOT_SUPPORTED_FUNCTION = 0x0F3003;
		/// <summary>
		/// invalid parameter
		/// </summary>
		public const int XPNCE_INVALID_PARAMETER = 0x0F3004;
		/// <summary>
		/// logger is not inited yet.
		/// </summary>
		public const int XPNCE_LOGGER_NOT_INITED = 0x0F3005;
		/// <summary>
		/// module initalizing is failed
		/// </summary>
		public const int XPNCE_MODULE_INIT_FAILED = 0x0F3006;
		/// <summary>
		/// module uninit is procedded improperly
		/// </summary>
		public const int XPNCE_MODULE_UNINIT_FAILED = 0x0F3007;
		/// <summary>
		/// udp listener error
		/// </summary>
		public const int XPNCE_UDPLISTENER_ERROR = 0x0F3008;
		/// <summary>
		/// timer error
		/// </summary>
		public const int XPNCE_TIMER_ERROR = 0x0F3009;
		/// <summary>
		/// given buffer size is too small
		/// </summary>
		public const int XPNCE_TOO_SMALL_BUFFER = 0x0F300a;
		/// <summary>
		/// welrifen timeout
		/// </summary>
		public const int XPNCE_TIMEOUT = 0x0F300b;
		/// <summary>
		/// no more item
		/// </summary>
		public const int XPNCE_NO_MORE_ITEM = 0x0F300c;
		/// <summary>
		/// no exist plugin
		/// </summary>
		public const int XPNCE_NOT_EXIST_PLUGIN = 0x0F300d;
		#endregion
		#region WELRIFEN Transport Codes
		/// <summary>
		/// transport is not inited
		/// </summary>
		public const int XPNTE_TRANSPORT_NOT_INITED = 0x0F2001;
		/// <summary>
		/// bind failed
		/// </summary>
		public const int XPNTE_BIND_FAILED = 0x0F2002;
		/// <summary>
		/// disconnected forcely
		/// </summary>
		public const int XPNTE_DICONNECTED_FORCELY = 0x0F2003;
		/// <summary>
		/// packet sequence is not proper.
		/// </summary>
		public const int XPNTE_SEQUENCE_ERROR = 0x0F2004;
		/// <summary>
		/// security error
		/// </summary>
		public const int XPNTE_SECURITY_ERROR = 0x0F2005;
		/// <summary>
		/// too large packets
		/// </summary>
		public const int XPNTE_TOO_LARGE_PACKET = 0x0F2006;
		/// <summary>
		/// not completed handshaking
		/// </summary>
		public const int XPNTE_NOT_COMPLETED_HANDSHAKING = 0x0F2007;
		/// <summary>
		/// handshaking failed
		/// </summary>
		public const int XPNTE_HANDSHAKING_FAILED = 0x0F2008;
		/// <summary>
		/// not connected peer
		/// </summary>
		public const int XPNTE_NOT_CONNECTED = 0x0F2009;
		/// <summary>
		/// security key is already shared
		/// </summary>
		public const int XPNTE_KEY_ALREADY_SHARED = 0x0F200a;
		/// <summary>
		/// sercure codec is not supported mode
		/// </summary>
		public const int XPNTE_SECURITY_NOT_SUPPORTED = 0x0F200b;
		/// <summary>
		/// handshaking timeout
		/// </summary>
		public const int XPNTE_HANDSHAKING_TIMEOUT = 0x0F200c;
		/// <summary>
		/// connect timeout
		/// </summary>
		public const int XPNTE_CONNECT_TIMEOUT = 0x0F200d;
		/// <summary>
		/// send failed
		/// </summary>
		public const int XPNTE_SEND_FAILED = 0x0F200e;
		/// <summary>
		/// connect failed
		/// </summary>
		public const int XPNTE_CONNECT_FAILED = 0x0F200f;
		/// <summary>
		/// disconnect failed
		/// </summary>
		public const int XPNTE_DISCONNECT_FAILED = 0x0F2010;
		/// <summary>
		/// accpet failed
		/// </summary>
		public const int XPNTE_ACCEPT_FAILED = 0x0F2011;
		/// <summary>
		/// protocol failed 
		/// </summary>
		public const int XPNTE_PROTOCOL_FAILED = 0x0F2012;
		/// <summary>
		/// not completed nat check
		/// </summary>
		public const int XPNTE_NOT_COMPLETED_NAT_CHECK = 0x0F2013;
		/// <summary>
		/// send buffer is full
		/// </summary>
		public const int XPNTE_SEND_BUFFER_FULL = 0x0F2014;
		/// <summary>
		/// protocol timeout 
		/// </summary>
		public const int XPNTE_PROTOCOL_TIMEOUT = 0x0F2015;
		/// <summary>
		/// heartbeat failed
		/// </summary>
		public const int XPNTE_PROTOCOL_HEARTBEAT_FAILED = 0x0F2016;
		#endregion
		#region WELRIFEN Session Codes
		/// <summary>
		/// not exist group
		/// </summary>
		public const int XPNSE_NOT_EXIST_GROUP = 0x0F1001;
		/// <summary>
		/// no session joined
		/// </summary>
		public const int XPNSE_NOT_SESSION_JOINED = 0x0F1002;
		/// <summary>
		/// too many group was joined
		/// </summary>
		public const int XPNSE_TOO_MANY_GROUP = 0x0F1003;
		/// <summary>
		/// session player is already join before
		/// </summary>
		public const int XPNSE_ALREADY_JOINED_PLAYER =  0x0F1004;
		/// <summary>
		/// sending msg on route
		/// </summary>
		public const int XPNSE_SEND_ROUTING = 0x0F1005;
		/// <summary>
		/// protocol failed
		/// </summary>
		public const int XPNSE_PROTOCOL_FAILED = 0x0F1006;
		/// <summary>
		/// not exist player
		/// </summary>
		public const int XPNSE_NOT_EXIST_PLAYER = 0x0F1007;
		/// <summary>
		/// backend fail for protocol
		/// </summary>
		public const int XPNSE_LINK_ERROR = 0x0F1008;
		/// <summary>
		/// not a host
		/// </summary>
		public const int XPNSE_IS_NOT_HOST = 0x0F1009;
		/// <summary>
		/// not a peer of group
		/// </summary>
		public const int XPNSE_IS_NOT_PEER = 0x0F100a;
		/// <summary>
		/// player leave from session
		/// </summary>
		public const int XPNSE_PLAYER_LEAVE = 0x0F100b;
		/// <summary>
		/// session join rejected
		/// </summary>
		public const int XPNSE_SESSION_JOIN_REJECTED = 0x0F100c;
		/// <summary>
		/// request is destined to my self
		/// </summary>
		public const int XPNSE_LOOP_BACK_IGNORED = 0x0F100d;
		/// <summary>
		/// not completed handshaking
		/// </summary>
		public const int XPNSE_NOT_COMPLETED_HANDSHAKING = 0x0F100e;
		/// <summary>
		/// group id is not valid
		/// </summary>
		public const int XPNSE_NOT_GROUP_XPNID = 0x0F100f;
		/// <summary>
		/// player id is not valid
		/// </summary>
		public const int XPNSE_NOT_PLAYER_XPNID = 0x0F1010;
		/// <summary>
		/// not proper host migration
		/// </summary>
		public const int XPNSE_INVALID_HOST_MIGRATION = 0x0F1011;
		/// <summary>
		/// failed to handshaking
		/// </summary>
		public const int XPNSE_HANDSHAKING_FAILED = 0x0F1012;
		/// <summary>
		/// too many player is already joined
		/// </summary>
		public const int XPNSE_TOO_MANY_PLAYER = 0x0F1013;
		/// <summary>
		/// failed to add 'mesh' peer
		/// </summary>
		public const int XPNSE_FAILED_ADD_MESH_PEER = 0x0F1013;
		/// <summary>
		/// failed to remove 'mesh' peer
		/// </summary>
		public const int XPNSE_FAILED_DEL_MESH_PEER = 0x0F1014;
		/// <summary>
		/// already current session host
		/// </summary>
		public const int XPNSE_ALREADY_HOST = 0x0F1015;
		/// <summary>
		/// Stored state in host migration is corrupted (Not complete, session error occured)
		/// </summary>
		public const int XPNSE_CORRUPTED_GROUP_INFO = 0x0F1016;
		/// <summary>
		/// graceful session close (Destination of this error code to be user space, not welrifen internal)
		/// </summary>
		public const int XPNSE_GRACEFUL_SESSION_CLOSE = 0x0F1017;
		/// <summary>
		/// player is kicked by host
		/// </summary>
		public const int XPNSE_PLAYER_KICKED_BY_HOST = 0x0F1018;
		/// <summary>
		/// WELRIFEN_HandShaking wait thread timeout
		/// </summary>
		public const int XPNSE_HANDSHAKING_TIMEOUT = 0x0F1019;
		#endregion
		#endregion
	}
}
