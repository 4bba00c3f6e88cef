/*
 * Manages one client's membership in a room on a room server, reached through an XRPCConnector.
 * CreateRoom, JoinRoom and RestoreRoom check a ticket and then either start a connection or, for
 * JoinRoom on an existing connection, call the server directly. When they connect, the request
 * arguments travel as the connect context, and OnConnected or OnRestored sends the matching XR_*_1
 * call once the connection is up; the reply handlers copy room state into the fields and report
 * through the onJoined_ delegate. Leave, property and password requests register a pending item
 * with eventHandler_ and pass its id as the call context; the reply removes that item, fills it in
 * and queues it as an event. Handlers registered in RegisterRPC receive server pushes, update the
 * user list and properties, and queue events; SendKeepAlive, called from outside with the current
 * time, sends alive messages and disconnects when acknowledgements stop.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WELRIFEN;
using Common;
using DRADAVIO.Client._XRPCArgs;

namespace DRADAVIO.Client
{
	/// <summary>
	/// Roomクラス.
	/// </summary>
	internal sealed class Room : IRoom
	{
		/// <summary>
		/// Set to true by the first Release call so that later calls return at once; nothing in
		/// this class sets it back to false.
		/// </summary>
		private bool	  inReleasePhase_;
		private SingletonManager singletonInstance_;
		private DRADAVIOClient dradavio_;
		private EventHandler			 eventHandler_;

		/// <summary>
		/// True after CreateRoom and false after JoinRoom or RestoreRoom. OnConnected uses it to
		/// choose between the create and join calls, and it is passed to every onJoined_
		/// invocation.
		/// </summary>
		private bool	  isCreating_;
		/// <summary>
		/// Filled from the contentData of the create, join or restore reply, including replies
		/// whose errCode reports failure; inContentDataSize_ always mirrors its length.
		/// </summary>
		private byte[]	  inContentData_;
		private int		  inContentDataSize_;
		/// <summary>
		/// Kept so that the create reply can build joinRoomTicket_ with the same lobby id and
		/// session type.
		/// </summary>
		private CreateRoomTicket createRoomTicket_;
		private JoinRoomTicket	 joinRoomTicket_;
		/// <summary>
		/// Interval in milliseconds between alive sends, compared in SendKeepAlive against the time
		/// since the last request; SetAliveInterval changes it.
		/// </summary>
		private double			 aliveTimeout_ = 3000;
		/// <summary>
		/// When true, SendKeepAlive sends the acknowledged XR_Alive_1 carrying the measured RTT and
		/// enforces maxLatency_; when false it sends the one-way XR_Alive_2 with no timeout check.
		/// </summary>
		private bool			 aliveAck_ = true;

		/// <summary>
		/// Created in the constructor with this room's handlers attached; Release and Disconnect
		/// detach all three handlers.
		/// </summary>
		private XRPCConnector roomSvrConnector_;

		/// <summary>
		/// Every failure path passes null as userlist; only a successful join or restore reply
		/// passes a list.
		/// </summary>
		public delegate void OnRoomJoined (Room room, IRoomUserList userlist, bool isCreating, int errorCode, object context);
		public delegate void OnRoomLeaved (Room room, object context);
		public delegate void OnRoomKicked (Room room, object context);
		public delegate void OnRoomDisconnected (Room room, object context);
		/// <summary>
		/// onJoinedContext_ is also read back as a boxed uint request id for eventHandler_ by every
		/// join, create and restore callback.
		/// </summary>
		private OnRoomJoined	onJoined_;
		private object			onJoinedContext_;
		private OnRoomLeaved	onLeaved_;
		private object			onLeavedContext_;
		private OnRoomKicked	onKicked_;
		private object			onKickedContext_;
		private OnRoomDisconnected onDisconnected_;
		private object			onDisconnectedContext_;

		/// <summary>
		/// ロビー情報
		/// </summary>
		private Lobby lobby_;
		/// <summary>
		/// Captured once in the constructor; its usn_ and lobbyId_ form the prefix of every debug
		/// log line written by DebugLog_RoomXrpc.
		/// </summary>
		private LobbySessionId lobbySessionId_;
		private uint roomId_;
		private uint roomNo_;
		private string roomTitle_;
		private uint maxUsers_;
		private bool hasPassword_;
		private ROOMSTATE roomState_;
		private GAMESTATE gameState_;
		/// <summary>
		/// Set from the join or restore reply. It is sent as senderUserNo on unicast and used to
		/// find this client's own RoomUser in the list.
		/// </summary>
		private ulong myusn_;

		private IRoomCallback	callback_;
		private object			data_;
		private RoomUser		myRoomUser_;
		private RoomUserList	roomUserList_;
		/// <summary>
		/// Written by Disconnect(int) and by OnDisconnected with the connector's error code, and
		/// read through GetDisconnectReason.
		/// </summary>
		private int				disconnectReason_;
		/// <summary>
		/// Passed to InsertRequestItem for leave, property and password requests; it is 0 until
		/// SetReqTimeout is called.
		/// </summary>
		private int				timeOut_;
		/// <summary>
		/// Passed to the connector and adds XRPCCallFlags.Secure to every outgoing call in this
		/// class.
		/// </summary>
		private bool			secure_;

		// ALIVE応答なしと見なす時間(ミリ秒)
		private int maxLatency_ = 5000;
		// 最後にALIVE要求を送信した時刻
		private DateTime lastAliveReqTime_ = new DateTime(0);
		// 最後にALIVE応答を受信した時刻
		private DateTime lastAliveAckTime_ = new DateTime(0);
		// ALIVEの往復時間(ミリ秒)
		private double rtt_ = -1;

		/// <summary>
		/// Replaced by the dictionary of each accepted network status push, so this field and the
		/// queued event share the same instance.
		/// </summary>
		public Dictionary<ulong, int> networkStatusList_ = new Dictionary<ulong, int>();

		#region 公開メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Room(SingletonManager singletonInstance, EventHandler eventHandler, Lobby lobby, bool secure)
		{
			singletonInstance_ = singletonInstance;
			// The client object is later used to reach the LobbyManager and to read the receive
			// time of alive replies.
			dradavio_	  = singletonInstance.dradavioClient_;
			eventHandler_ = eventHandler;
			lobby_	  = lobby;
			// The lobby must be non-null here, because its session id is read immediately.
			lobbySessionId_ = lobby_.GetLobbySessionId();
			secure_   = secure;

			// OnConnected serves the create and join paths; RestoreRoom swaps in OnRestored.
			// RegisterRPC installs the server-to-client handlers on the peer.
			roomSvrConnector_ = new XRPCConnector(singletonInstance, secure_);
			roomSvrConnector_.SetOnConnect(OnConnected);
			roomSvrConnector_.SetOnDisconnect(OnDisconnected);
			roomSvrConnector_.SetRegisterRPC(RegisterRPC);
		}

		/// <summary>
		/// 解放処理
		/// </summary>
		/// <param name="reason">解放理由</param>
		public void Release(int reason)
		{
			// Makes Release idempotent: a second call does nothing.
			if (inReleasePhase_)
			{
				return ;
			}

			singletonInstance_.log_.DebugLog("Room.Release : reason=" + reason.ToString("X"));

			// The flag is set before disconnecting, so a call to Release made during the
			// disconnect returns early.
			inReleasePhase_ = true;
			if (roomSvrConnector_.IsConnected())
			{
				// Unlike Disconnect(int), the handlers are detached before Disconnect runs, so
				// OnDisconnected is no longer attached for this disconnect and disconnectReason_
				// is not updated.
				roomSvrConnector_.SetOnConnect(null);
				roomSvrConnector_.SetOnDisconnect(null);
				roomSvrConnector_.SetRegisterRPC(null);
				roomSvrConnector_.Disconnect(reason);
			}
		}

		/// <summary>
		/// ルームから切断する
		/// </summary>
		public void Disconnect()
		{
			// Uses LEAVE_ROOM as the reason.
			Disconnect((int)DRADAVIOErrorCode.LEAVE_ROOM);
		}

		/// <summary>
		/// ルームから切断する
		/// </summary>
		public void Disconnect(int reason)
		{
			// When not connected nothing happens, and disconnectReason_ keeps its previous value.
			if (roomSvrConnector_.IsConnected())
			{
				singletonInstance_.log_.DebugLog("Room.Disconnect : reason=" + reason.ToString("X"));

				// The reason is stored before the disconnect. If OnDisconnected still runs, it
				// overwrites the reason with the connector's error code.
				disconnectReason_ = reason;
				roomSvrConnector_.Disconnect(reason);
				// Here the handlers are detached only after Disconnect has been called, which is
				// the opposite order to Release.
				roomSvrConnector_.SetOnConnect(null);
				roomSvrConnector_.SetOnDisconnect(null);
				roomSvrConnector_.SetRegisterRPC(null);
			}
		}

		/// <summary>
		/// MaxLatencyを取得する
		/// MaxLatencyとは別スレッドからのネットワーク状態確認によって、
		/// ALIVE応答が長い間無いと判断する為に設定する値(ミリ秒)
		/// </summary>
		/// <returns></returns>
		public int GetMaxLatency()
		{
			// This value is set through SetAliveTimeout, not SetAliveInterval, and is the no-ack
			// limit that SendKeepAlive checks.
			return maxLatency_;
		}

		/// <summary>
		/// ロビーセッションIDを所得する。
		/// </summary>
		/// <returns></returns>
		public LobbySessionId GetLobbySessionId()
		{
			return lobbySessionId_;
		}

		/// <summary>
		/// ロビーを取得する
		/// </summary>
		/// <returns></returns>
		public ILobby GetLobby()
		{
			return lobby_;
		}

		/// <summary>
		/// ルームIDを取得する。
		/// </summary>
		/// <returns></returns>
		public uint GetRoomId()
		{
			return roomId_;
		}

		/// <summary>
		/// ルーム番号を取得する。
		/// </summary>
		/// <returns></returns>
		public uint GetRoomNo()
		{
			return roomNo_;
		}

		/// <summary>
		/// ルーム名を取得する
		/// </summary>
		/// <returns></returns>
		public string GetRoomTitle()
		{
			return roomTitle_;
		}

		/// <summary>
		/// 部屋にパスワードがかけられているか否かを取得する
		/// </summary>
		/// <returns></returns>
		public bool HasPassword()
		{
			return hasPassword_;
		}

		/// <summary>
		/// 最大ユーザー数を取得する
		/// </summary>
		/// <returns></returns>
		public uint GetMaxUsers()
		{
			return maxUsers_;
		}

		/// <summary>
		/// ルーム状態を取得する
		/// </summary>
		/// <returns></returns>
		public ROOMSTATE GetRoomState()
		{
			return roomState_;
		}

		/// <summary>
		/// ゲーム状態を取得する
		/// </summary>
		/// <returns></returns>
		public GAMESTATE GetGameState()
		{
			return gameState_;
		}

		/// <summary>
		/// ルームユーザー一覧を取得します。
		/// </summary>
		/// <returns></returns>
		public IRoomUserList GetRoomUserList()
		{
			// Null until a join or restore reply succeeds; the create reply does not set it.
			return roomUserList_;
		}

		/// <summary>
		/// 自分自身のルームユーザーを取得する。
		/// </summary>
		/// <returns></returns>
		public IRoomUser GetMyRoomUser()
		{
			// Null until a join or restore reply finds myusn_ in the list. OnDisconnected uses
			// this to tell whether a completed membership was lost.
			return myRoomUser_;
		}

		/// <summary>
		/// ルームのコールバックインターフェイスを所得する
		/// </summary>
		/// <returns></returns>
		public IRoomCallback GetCallback()
		{
			return callback_;
		}

		/// <summary>
		/// ルーム内ユーザー全員へ送信要求（ブロードキャスト送信）をする。
		/// </summary>
		/// <param name="payload"></param>
		/// <param name="payloadSize"></param>
		/// <returns></returns>
		public int Req_SendRoom(byte[] payload, int payloadSize)
		{
			// The broadcast is relayed by the room server without a reply handler, so NOERROR only
			// means the call was handed to XRPC; no event follows.
			ReqArg_XR_Send_1 args_XR_Send_1 = new ReqArg_XR_Send_1();
			DRADAVIOUtils.ArrayToList( payload, payloadSize, args_XR_Send_1.contentData );

			return Call_XR_Send_1(args_XR_Send_1, null);
		}

		/// <summary>
		/// ルーム内の指定ユーザー1名へメッセージを送信要求（ユニキャスト送信）する。
		/// </summary>
		/// <param name="iRoomUser"></param>
		/// <param name="payload"></param>
		/// <param name="payloadSize"></param>
		/// <returns></returns>
		public int Req_SendUser(IRoomUser iRoomUser, byte[] payload, int payloadSize)
		{
			// The peer's XRP_Send_1 handler reads this same argument type and looks up
			// senderUserNo in its own user list.
			Args_XRP_Send_1 args_XRP_Send_1 = new Args_XRP_Send_1();
			args_XRP_Send_1.senderUserNo = myusn_;
			DRADAVIOUtils.ArrayToList( payload, payloadSize, args_XRP_Send_1.contentData );

			// iRoomUser must be this library's RoomUser; any other implementation throws
			// InvalidCastException.
			RoomUser roomUser = (RoomUser)iRoomUser;
			XRPC.IRemote remote = roomUser.GetRemote();

			// The remote is cached on the RoomUser. On first use it is looked up from the
			// connector by the user's room id and stored; if that lookup yields null, the send
			// returns NOT_CONNECTED_ROOMSVR and the next send retries the lookup.
			if(remote == null)
			{
				// P2P 未接続
				remote = roomSvrConnector_.GetRemotePlayer(roomUser.GetRoomWelrifenId());
				roomUser.SetRemote(remote);
			}

			return Call_XRP_Send_1(remote, args_XRP_Send_1, null);
		}

		/// <summary>
		/// ルームを退室します（非同期）
		/// </summary>
		/// <param name="payload"></param>
		/// <param name="payloadSize"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public int Req_LeaveRoom(byte[] payload, int payloadSize, object context)
		{
			ReqArg_XR_LeaveRoom_1 args_XR_LeaveRoom_1 = new ReqArg_XR_LeaveRoom_1();
			DRADAVIOUtils.ArrayToList( payload, payloadSize, args_XR_LeaveRoom_1.contentData );

			// The event carries the room and the caller's context; OnReturn_XR_LeaveRoom_1 fills
			// in errorCode and payload and queues it.
			EVT_ROOM_ANS_LEAVE_ROOM ev = new EVT_ROOM_ANS_LEAVE_ROOM();
			ev.room	   = this;
			ev.context = context;

			// The pending item is inserted before the call so that the reply can find it by reqId;
			// when the call fails at once, it is removed again so no event is produced for it.
			uint reqId = eventHandler_.InsertRequestItem(ev, timeOut_);
			int ret = Call_XR_LeaveRoom_1(args_XR_LeaveRoom_1, reqId);
			if(ret != (int)DRADAVIOErrorCode.NOERROR)
			{
				eventHandler_.DeleteRequestItem(reqId);
			}
			return ret;
		}

		public int Req_LeaveRoom(byte[] payload, int payloadSize)
		{
			return Req_LeaveRoom(payload, payloadSize, null);
		}

		public int Req_LeaveRoom()
		{
			// Leaves with no payload, passing null and size 0 to ArrayToList.
			return Req_LeaveRoom(null, 0, null);
		}

		/// <summary>
		/// ルームの共有情報を設定する
		/// </summary>
		/// <param name="roomTitle"></param>
		/// <param name="maxUsers"></param>
		/// <param name="roomState"></param>
		/// <param name="gameState"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public int Req_SetRoomProperty(string roomTitle, uint maxUsers, ROOMSTATE roomState, GAMESTATE gameState, object context)
		{
			ReqArg_XR_SetRoomProperty_1 args_XR_SetRoomProperty_1 = new ReqArg_XR_SetRoomProperty_1();
			args_XR_SetRoomProperty_1.roomTitle = roomTitle;
			args_XR_SetRoomProperty_1.maxUsers = maxUsers;
			// Both states are sent as uint. The local fields change only when the server's reply
			// reports success.
			args_XR_SetRoomProperty_1.roomState = (uint)roomState;
			args_XR_SetRoomProperty_1.gameState = (uint)gameState;

			EVT_ROOM_ANS_SET_ROOMPROPERTY ev = new EVT_ROOM_ANS_SET_ROOMPROPERTY();
			ev.room	   = this;
			ev.context = context;

			uint reqId = eventHandler_.InsertRequestItem(ev, timeOut_);
			int ret = Call_XR_SetRoomProperty_1(args_XR_SetRoomProperty_1, reqId);
			if(ret != (int)DRADAVIOErrorCode.NOERROR)
			{
				eventHandler_.DeleteRequestItem(reqId);
			}
			return ret;
		}

		/// <summary>
		/// Convenience overload with a null context.
		/// </summary>
		public int Req_SetRoomProperty(string roomTitle, uint maxUsers, ROOMSTATE roomState, GAMESTATE gameState)
		{
			return Req_SetRoomProperty(roomTitle, maxUsers, roomState, gameState, null);
		}

		/// <summary>
		/// ルームにパスワードをセットする。
		/// </summary>
		/// <param name="roomPassword"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public int Req_SetRoomPassword(string roomPassword, object context)
		{
			// hasPassword_ is later taken from the server reply, not from whether roomPassword is
			// empty.
			ReqArg_XR_SetRoomPassword_1 args_XR_SetRoomPassword_1 = new ReqArg_XR_SetRoomPassword_1();
			args_XR_SetRoomPassword_1.roomPassword = roomPassword;

			EVT_ROOM_ANS_SET_ROOMPASSWORD ev = new EVT_ROOM_ANS_SET_ROOMPASSWORD();
			ev.room	   = this;
			ev.context = context;

			uint reqId = eventHandler_.InsertRequestItem(ev, timeOut_);
			int ret = Call_XR_SetRoomPassword_1(args_XR_SetRoomPassword_1, reqId);
			if(ret != (int)DRADAVIOErrorCode.NOERROR)
			{
				eventHandler_.DeleteRequestItem(reqId);
			}
			return ret;
		}

		/// <summary>
		/// Convenience overload with a null context.
		/// </summary>
		public int Req_SetRoomPassword(string roomPassword)
		{
			return Req_SetRoomPassword(roomPassword, null);
		}

		/// <summary>
		/// ルームに対するコールバックを設定する。
		/// </summary>
		/// <param name="callback"></param>
		public void SetCallback(IRoomCallback callback)
		{
			callback_ = callback;
		}

		/// <summary>
		/// 付属データを取得する
		/// </summary>
		/// <returns></returns>
		public object GetData()
		{
			return data_;
		}

		/// <summary>
		/// 付属データを設定する
		/// </summary>
		/// <param name="data"></param>
		public void SetData(object data)
		{
			data_ = data;
		}

		/// <summary>
		/// 通信タイムアウト時間をセットする
		/// </summary>
		/// <param name="msec"></param>
		public void SetReqTimeout(int msec)
		{
			timeOut_ = msec;
		}

		public void SetReqTimeout()
		{
			// Default request timeout of 5000 ms.
			SetReqTimeout(5000);
		}

		/// <summary>
		/// ALIVE送信間隔をセットする
		/// </summary>
		/// <param name="msec"></param>
		public void SetAliveInterval(int msec)
		{
			// Milliseconds between alive sends; this does not change maxLatency_.
			aliveTimeout_ = msec;
		}

		public void SetAliveInterval()
		{
			// Default alive interval of 5000 ms, which differs from the initial field value of
			// 3000.
			SetAliveInterval(5000);
		}

		public void SetAliveAck(bool aliveAck)
		{
			// Switches SendKeepAlive between acknowledged and one-way alive messages.
			aliveAck_ = aliveAck;
		}

		/// <summary>
		/// ルームへの参加イベントハンドラを指定する。
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetOnJoined(OnRoomJoined callback, object context)
		{
			// Precondition for create, join and restore: context must be a boxed uint request id
			// registered in eventHandler_. The callbacks unbox it, and a null context throws
			// NullReferenceException.
			onJoined_		= callback;
			onJoinedContext_= context;
		}

		/// <summary>
		/// ルーム退室イベントハンドラを指定する。
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetOnLeaved(OnRoomLeaved callback, object context)
		{
			// OnReturn_XR_LeaveRoom_1 clears the handler after calling it, so it fires at most
			// once per SetOnLeaved.
			onLeaved_		= callback;
			onLeavedContext_= context;
		}

		/// <summary>
		/// キックイベントハンドラを指定する。
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetOnKicked(OnRoomKicked callback, object context)
		{
			// The kick handler also gates the kick event itself: XRC_KickRoomUser_1 queues an
			// event and removes the room only while a handler is set, and clears it afterwards.
			onKicked_		= callback;
			onKickedContext_= context;
		}

		/// <summary>
		/// ルーム切断イベントハンドラを指定する。
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="context"></param>
		public void SetOnDisconnected(OnRoomDisconnected callback, object context)
		{
			// OnDisconnected does nothing at all while this handler is null, including the
			// disconnect event, and clears it after one use.
			onDisconnected_		= callback;
			onDisconnectedContext_= context;
		}

		/// <summary>
		/// 初回参加時に取得したルーム提供データを取得する
		/// </summary>
		/// <returns></returns>
		public byte[] GetInContentData()
		{
			// Holds the data from the most recent create, join or restore reply, or null before
			// any reply.
			return inContentData_;
		}

		/// <summary>
		/// 初回参加時に取得したルーム提供データのサイズを取得する
		/// </summary>
		/// <returns></returns>
		public int GetInContentDataSize()
		{
			return inContentDataSize_;
		}

		/// <summary>
		/// 参加チケットを取得する
		/// </summary>
		/// <returns></returns>
		public JoinRoomTicket GetJoinRoomTicket()
		{
			return joinRoomTicket_;
		}

		/// <summary>
		/// ルームに参加する（新規/既存参加共通）
		/// </summary>
		/// <param name="joinRoomTicket"></param>
		/// <param name="lobbyId"></param>
		/// <param name="roomPassword"></param>
		/// <param name="lobbyUserToken"></param>
		/// <param name="lobbyUserTokenSize"></param>
		/// <param name="contentData"></param>
		/// <param name="contentDataSize"></param>
		/// <returns></returns>
		public int JoinRoom(JoinRoomTicket joinRoomTicket, uint lobbyId, string roomPassword,
			byte[] lobbyUserToken, int lobbyUserTokenSize, byte[] contentData, int contentDataSize)
		{
			// 参加パラメータの妥当性を確認する
			if(! joinRoomTicket.IsValid() || joinRoomTicket.GetLobbyId() != lobbyId)
			{
				// 引数の値が不正です
				return (int)DRADAVIOErrorCode.INVALID_ARGUMENT;
			}

			// Kept so that OnDisconnected can build a RestoreRoomTicket from its lobby id, room
			// id, address and session type.
			joinRoomTicket_ = joinRoomTicket;
			isCreating_ = false;

			ReqArg_XR_JoinRoom_1 args_XR_JoinRoom_1 = new ReqArg_XR_JoinRoom_1();
			args_XR_JoinRoom_1.roomId = joinRoomTicket.GetRoomId();
			args_XR_JoinRoom_1.roomPassword = roomPassword;
			DRADAVIOUtils.ArrayToList( lobbyUserToken, lobbyUserTokenSize, args_XR_JoinRoom_1.lobbyUserToken );
			DRADAVIOUtils.ArrayToList( contentData, contentDataSize, args_XR_JoinRoom_1.contentData );

			XRPC.IRemote xrpc = roomSvrConnector_.GetRemote();
			if(xrpc == null)
			{
				// With no connection yet, the join arguments become the connect context. NOERROR
				// then only means the connection was started; the join result arrives later
				// through OnConnected and onJoined_.
				if(roomSvrConnector_.ConnectWELRIFENAddr( joinRoomTicket.GetWELRIFENAddr(), args_XR_JoinRoom_1 ) != DRADAVIOErrorCode.NOERROR)
				{
					// ルームサーバ接続エラー
					return (int)DRADAVIOErrorCode.COULD_NOT_CONNECT_ROOMSVR;
				}
			}
			else
			{
				// ルームサーバ接続済み.
				return Call_XR_JoinRoom_1(args_XR_JoinRoom_1, onJoinedContext_);
			}

			// Reached only after a connection attempt was started; the already-connected branch
			// returns the call result directly.
			return (int)DRADAVIOErrorCode.NOERROR;
		}

		private void OnRestored (int errorCode, object connectContext)
		{
			// 参加リクエストが異常完了していることを確認する
			uint reqId = (uint)onJoinedContext_;
			// If the pending join request id is no longer in eventHandler_, this connection result
			// is dropped.
			if(!eventHandler_.ContainsRequestItem(reqId))
			{
				singletonInstance_.log_.DebugLog("Room.OnRestored : Ignore event.(cannot find request)");
				return;
			}

			if(errorCode != (int)DRADAVIOErrorCode.NOERROR)
			{
				if(onJoined_ != null)
				{
					// ルームサーバ接続エラー
					onJoined_( this, null, isCreating_, errorCode, onJoinedContext_ );
				}
			}
			else
			{
				int protocolResult = 0;
				// connectContext is the ReqArg_XR_RestoreSession_1 that RestoreRoom passed to
				// ConnectWELRIFENAddr.
				protocolResult = Call_XR_RestoreSession_1((ReqArg_XR_RestoreSession_1)connectContext, null);

				if(protocolResult != (int)DRADAVIOErrorCode.NOERROR)
				{
					if(onJoined_ != null)
					{
						// ルームサーバ接続エラー
						onJoined_( this, null, isCreating_, protocolResult, onJoinedContext_ );
					}
				}
			}
		}

		public int RestoreRoom(RestoreRoomTicket restoreRoomTicket, ulong usn,
			uint lobbyId, byte[] lobbyUserToken, int lobbyUserTokenSize, byte[] contentData, int contentDataSize)
		{
			// 復帰チケットの妥当性を確認する
			if(! restoreRoomTicket.IsValid() || restoreRoomTicket.GetLobbyId() != lobbyId)
			{
				// 引数の値が不正です
				return (int)DRADAVIOErrorCode.INVALID_ARGUMENT;
			}

			// Replaces OnConnected for this connector, and the replacement stays installed until
			// Release or Disconnect clears the handler.
			roomSvrConnector_.SetOnConnect(OnRestored);
			// The join ticket is rebuilt from the restore ticket, with null as the last argument,
			// so a later disconnect can issue another restore ticket.
			joinRoomTicket_ = new JoinRoomTicket(restoreRoomTicket.GetLobbyId(),
				restoreRoomTicket.GetRoomId(), restoreRoomTicket.GetWELRIFENAddr(), restoreRoomTicket.GetSessionType(), null);
			isCreating_ = false;

			ReqArg_XR_RestoreSession_1 args_XR_RestoreSession_1 = new ReqArg_XR_RestoreSession_1();
			args_XR_RestoreSession_1.usn = usn;
			args_XR_RestoreSession_1.roomId = restoreRoomTicket.GetRoomId();
			DRADAVIOUtils.ArrayToList( lobbyUserToken, lobbyUserTokenSize, args_XR_RestoreSession_1.lobbyUserToken );
			DRADAVIOUtils.ArrayToList( contentData, contentDataSize, args_XR_RestoreSession_1.contentData );

			// When a connection already exists, nothing is sent here and NOERROR is returned; the
			// restore call is only issued from OnRestored.
			XRPC.IRemote xrpc = roomSvrConnector_.GetRemote();
			if(xrpc == null)
			{
				if(roomSvrConnector_.ConnectWELRIFENAddr( restoreRoomTicket.GetWELRIFENAddr(), args_XR_RestoreSession_1 )
					!= DRADAVIOErrorCode.NOERROR)
				{
					// ルームサーバ接続エラー
					return (int)DRADAVIOErrorCode.COULD_NOT_CONNECT_ROOMSVR;
				}
			}

			return (int)DRADAVIOErrorCode.NOERROR;

		}

		/// <summary>
		/// ルームを作成/参加する
		/// </summary>
		/// <param name="createRoomTicket"></param>
		/// <param name="lobbyId"></param>
		/// <param name="roomTitle"></param>
		/// <param name="maxUsers"></param>
		/// <param name="roomPassword"></param>
		/// <param name="contentData"></param>
		/// <param name="contentDataSize"></param>
		/// <returns></returns>
		public int CreateRoom(CreateRoomTicket createRoomTicket, uint lobbyId, string roomTitle,
			uint maxUsers, string roomPassword, byte[] contentData, int contentDataSize)
		{
			// ルーム作成パラメータの妥当性を確認する
			if(! createRoomTicket.IsValid() || createRoomTicket.GetLobbyId() != lobbyId)
			{
				// 引数の値が不正です
				return (int)DRADAVIOErrorCode.INVALID_ARGUMENT;
			}

			// Stored so that the reply handler can copy its lobby id and session type into the new
			// join ticket.
			createRoomTicket_ = createRoomTicket;
			isCreating_ = true;

			ReqArg_XR_CreateRoom_1 args_XR_CreateRoom_1 = new ReqArg_XR_CreateRoom_1();
			args_XR_CreateRoom_1.lobbyID = lobbyId;
			args_XR_CreateRoom_1.roomNo = createRoomTicket.GetRoomNo();
			args_XR_CreateRoom_1.roomTitle = roomTitle;
			args_XR_CreateRoom_1.maxUsers = maxUsers;
			args_XR_CreateRoom_1.roomPassword = roomPassword;
			args_XR_CreateRoom_1.roomSessionType = createRoomTicket.GetSessionType();
			DRADAVIOUtils.ArrayToList( contentData, contentDataSize, args_XR_CreateRoom_1.contentData );

			// Remembered so that OnReturn_XR_CreateRoom_1 can check that the reply names the same
			// room number.
			roomNo_ = args_XR_CreateRoom_1.roomNo;

			// Unlike JoinRoom, this always connects and does not check for an existing remote.
			if(roomSvrConnector_.ConnectWELRIFENAddr( createRoomTicket.GetWELRIFENAddr(), args_XR_CreateRoom_1 ) != DRADAVIOErrorCode.NOERROR)
			{
				// ルームサーバ接続エラー
				return (int)DRADAVIOErrorCode.COULD_NOT_CONNECT_ROOMSVR;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}

		#endregion

		#region 公開API(XRPC通信)

		/// <summary>
		/// ルームに対しクライアント(自分自身)の参加/作成要求
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_CreateRoom_1(ReqArg_XR_CreateRoom_1 args, object context)
		{
			// Each Call_XR_* method follows one pattern. It returns NOT_CONNECTED_ROOMSVR without
			// a remote, adds the Secure flag when secure_ is set, and passes AsyncCall a reply
			// handler, a new answer object and the context. When AsyncCall returns false it
			// returns RPC_FAILED.
			DebugLog_RoomXrpc("Call_XR_CreateRoom_1");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			if(!remote.AsyncCall(flags, OnReturn_XR_CreateRoom_1,
				new _XRPCArgs.AnsArg_XR_CreateRoom_1(),
				context, "XR_CreateRoom_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;

		}
		private void OnReturn_XR_CreateRoom_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
		{
			DebugLog_RoomXrpc("OnReturn_XR_CreateRoom_1");

			// 参加リクエストが異常完了していることを確認する
			uint reqId = (uint)onJoinedContext_;
			// Any create reply that arrives after the pending join request has left eventHandler_
			// is ignored.
			if(!eventHandler_.ContainsRequestItem(reqId))
			{
				singletonInstance_.log_.DebugLog("Room.OnReturn_XR_CreateRoom_1 : Ignore event.(cannot find request)");
				return;
			}

			if(rpcErrorCode == (int)DRADAVIOErrorCode.NOERROR)
			{
				_XRPCArgs.AnsArg_XR_CreateRoom_1 returnArgs = (_XRPCArgs.AnsArg_XR_CreateRoom_1)result;
				int xrpcResult = returnArgs.errCode;
				// Content data is stored before errCode is checked, so a failed reply still
				// replaces inContentData_.
				inContentData_ = returnArgs.contentData.ToArray();
				inContentDataSize_ = inContentData_.Length;
				if(xrpcResult != (int)DRADAVIOErrorCode.NOERROR)
				{
					// On a server error the failure is reported and the method returns; with no
					// onJoined_ set, execution continues to the room number check.
					if(onJoined_ != null)
					{
						// 作成処理失敗
						onJoined_( this, null, isCreating_, returnArgs.errCode, onJoinedContext_ );
						return;
					}
				}
				// A reply for a different room number is reported as ILLEGAL_DATA, and neither the
				// room id nor the join ticket is adopted.
				if(returnArgs.roomNo != roomNo_)
				{
					// ルーム番号の不一致(返却サーバ以外のルーム参加)
					xrpcResult = (int)DRADAVIOErrorCode.ILLEGAL_DATA;
				}
				else
				{
					// The new ticket uses the room id and address returned by the server and
					// passes this room as its last argument.
					joinRoomTicket_ = new JoinRoomTicket(createRoomTicket_.GetLobbyId(),
						returnArgs.roomId, returnArgs.roomWelrifenAddr, createRoomTicket_.GetSessionType(), this);
					roomId_ = returnArgs.roomId;
				}
				// A successful create is reported with a null user list; roomUserList_ and
				// myRoomUser_ are not set on this path.
				if(onJoined_ != null)
				{
					// 作成結果
					onJoined_( this, null, isCreating_, xrpcResult, onJoinedContext_ );
				}
			}
			else
			{
				// リクエスト送信/返却チャンネル異常
				if(onJoined_ != null)
				{
					// ルームサーバ接続エラー
					onJoined_( this, null, isCreating_, rpcErrorCode, onJoinedContext_ );
				}
			}
		}

		/// <summary>
		/// ルームに対しクライアント(自分自身)の参加/作成要求
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_JoinRoom_1(ReqArg_XR_JoinRoom_1 args, object context)
		{
			DebugLog_RoomXrpc("Call_XR_JoinRoom_1");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			if(!remote.AsyncCall(flags, OnReturn_XR_JoinRoom_1,
				new _XRPCArgs.AnsArg_XR_JoinRoom_1(),
				context, "XR_JoinRoom_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}
		private void OnReturn_XR_JoinRoom_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
		{
			DebugLog_RoomXrpc("OnReturn_XR_JoinRoom_1");

			// 参加リクエストが異常完了していることを確認する
			uint reqId = (uint)onJoinedContext_;
			// A join reply is ignored when the pending join request id is no longer registered
			// with eventHandler_.
			if(!eventHandler_.ContainsRequestItem(reqId))
			{
				singletonInstance_.log_.DebugLog("Room.OnReturn_XR_JoinRoom_1 : Ignore event.(cannot find request)");
				return;
			}

			if(rpcErrorCode == (int)DRADAVIOErrorCode.NOERROR)
			{
				_XRPCArgs.AnsArg_XR_JoinRoom_1 returnArgs = (_XRPCArgs.AnsArg_XR_JoinRoom_1)result;
				int xrpcResult = returnArgs.errCode;
				inContentData_ = returnArgs.contentData.ToArray();
				inContentDataSize_ = inContentData_.Length;
				// Server-side failure is reported without touching the room fields; if onJoined_
				// is null, execution continues to the field copy below.
				if(xrpcResult != (int)DRADAVIOErrorCode.NOERROR)
				{
					if(onJoined_ != null)
					{
						// 参加リクエスト処理失敗
						onJoined_( this, null, isCreating_, xrpcResult, onJoinedContext_ );
						return;
					}
				}

				// All shared room properties are replaced with the server's values.
				roomId_			= returnArgs.roomId;
				roomNo_			= returnArgs.roomNo;
				roomTitle_		= returnArgs.roomTitle;
				maxUsers_		= returnArgs.maxUsers;
				hasPassword_	= returnArgs.hasPassword;
				roomState_		= (ROOMSTATE)returnArgs.roomState;
				gameState_		= (GAMESTATE)returnArgs.gameState;
				myusn_		    = returnArgs.myusn;

				// Two separate RoomUserList objects are built from the same reply arrays. The
				// callback receives this one, while the room keeps the second, which the push
				// handlers later modify.
				RoomUserList roomUserList = new RoomUserList(returnArgs.usnList, returnArgs.userIdList,
					returnArgs.nickList, returnArgs.ageList, returnArgs.genderList, returnArgs.welrifenIdList, returnArgs.p2pWelrifenIdList, returnArgs.avatarIdList);
				this.roomUserList_ = new RoomUserList(returnArgs.usnList, returnArgs.userIdList,
					returnArgs.nickList, returnArgs.ageList, returnArgs.genderList, returnArgs.welrifenIdList, returnArgs.p2pWelrifenIdList, returnArgs.avatarIdList);
				// Null when myusn_ is not present in the returned lists.
				myRoomUser_ = roomUserList_.Find(myusn_);

				// When onJoined_ is set, errCode is NOERROR at this point, because a failing
				// errCode returned earlier.
				if(onJoined_ != null)
				{
					// 作成/参加結果
					onJoined_( this, roomUserList, isCreating_, returnArgs.errCode, onJoinedContext_ );
				}
			}
			else
			{
				// リクエスト送信/返却チャンネル異常
				if(onJoined_ != null)
				{
					// ルームサーバ接続エラー
					onJoined_( this, null, isCreating_, rpcErrorCode, onJoinedContext_ );
				}
			}
		}

		/// <summary>
		/// ルームに対しクライアント(自分自身)のセッション再生要求
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_RestoreSession_1(ReqArg_XR_RestoreSession_1 args, object context)
		{
			DebugLog_RoomXrpc("Call_XR_RestoreSession_1");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			if(!remote.AsyncCall(flags, OnReturn_XR_RestoreSession_1,
				new _XRPCArgs.AnsArg_XR_RestoreSession_1(),
				context, "XR_RestoreSession_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}
		private void OnReturn_XR_RestoreSession_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
		{
			DebugLog_RoomXrpc("OnReturn_XR_RestoreSession_1");

			// 参加リクエストが異常完了していることを確認する
			uint reqId = (uint)onJoinedContext_;
			// Restore replies pass through the same pending-request check as join and create
			// replies.
			if(!eventHandler_.ContainsRequestItem(reqId))
			{
				singletonInstance_.log_.DebugLog("Room.OnReturn_XR_RestoreSession_1 : Ignore event.(cannot find request)");
				return;
			}

			if(rpcErrorCode == (int)DRADAVIOErrorCode.NOERROR)
			{
				_XRPCArgs.AnsArg_XR_RestoreSession_1 returnArgs = (_XRPCArgs.AnsArg_XR_RestoreSession_1)result;
				int xrpcResult = returnArgs.errCode;
				inContentData_ = returnArgs.contentData.ToArray();
				inContentDataSize_ = inContentData_.Length;
				// The rest of this handler mirrors OnReturn_XR_JoinRoom_1: on success it replaces
				// the room fields, rebuilds both user lists and finds myRoomUser_ again.
				if(xrpcResult != (int)DRADAVIOErrorCode.NOERROR)
				{
					if(onJoined_ != null)
					{
						// 参加リクエスト処理失敗
						onJoined_( this, null, isCreating_, xrpcResult, onJoinedContext_ );
						return;
					}
				}

				roomId_			= returnArgs.roomId;
				roomNo_			= returnArgs.roomNo;
				roomTitle_		= returnArgs.roomTitle;
				maxUsers_		= returnArgs.maxUsers;
				hasPassword_	= returnArgs.hasPassword;
				roomState_		= (ROOMSTATE)returnArgs.roomState;
				gameState_		= (GAMESTATE)returnArgs.gameState;
				myusn_		    = returnArgs.myusn;

				RoomUserList roomUserList = new RoomUserList(returnArgs.usnList, returnArgs.userIdList,
					returnArgs.nickList, returnArgs.ageList, returnArgs.genderList, returnArgs.welrifenIdList, returnArgs.p2pWelrifenIdList, returnArgs.avatarIdList);
				this.roomUserList_ = new RoomUserList(returnArgs.usnList, returnArgs.userIdList,
					returnArgs.nickList, returnArgs.ageList, returnArgs.genderList, returnArgs.welrifenIdList, returnArgs.p2pWelrifenIdList, returnArgs.avatarIdList);
				myRoomUser_ = roomUserList_.Find(myusn_);

				if(onJoined_ != null)
				{
					// 作成/参加結果
					onJoined_( this, roomUserList, isCreating_, returnArgs.errCode, onJoinedContext_ );
				}
			}
			else
			{
				// リクエスト送信/返却チャンネル異常
				if(onJoined_ != null)
				{
					// ルームサーバ接続エラー
					onJoined_( this, null, isCreating_, rpcErrorCode, onJoinedContext_ );
				}
			}
		}

		/// <summary>
		/// ルームに対しクライアント(自分自身)の退室要求
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_LeaveRoom_1(ReqArg_XR_LeaveRoom_1 args, object context)
		{
			DebugLog_RoomXrpc("Call_XR_LeaveRoom_1");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			if(!remote.AsyncCall(flags, OnReturn_XR_LeaveRoom_1,
				new _XRPCArgs.AnsArg_XR_LeaveRoom_1(),
				context, "XR_LeaveRoom_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}
		private void OnReturn_XR_LeaveRoom_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
		{
			DebugLog_RoomXrpc("OnReturn_XR_LeaveRoom_1");
			// context is the reqId that Req_LeaveRoom passed to the call. DeleteRequestItem
			// returns the pending event, or null when no item is registered for that id.
			uint reqId				  = (uint)context;
			EVT_ROOM_ANS_LEAVE_ROOM ev = (EVT_ROOM_ANS_LEAVE_ROOM)eventHandler_.DeleteRequestItem(reqId);

			if(ev == null)
			{
				DebugLog_RoomXrpc("OnReturn_XR_LeaveRoom_1 : Ignore event.(cannot find request)");
				return ;
			}

			if(rpcErrorCode == (int)DRADAVIOErrorCode.NOERROR)
			{
				_XRPCArgs.AnsArg_XR_LeaveRoom_1 returnArgs = (_XRPCArgs.AnsArg_XR_LeaveRoom_1)result;
				ev.errorCode	= returnArgs.errCode;
				ev.payload		= returnArgs.contentData.ToArray();
				ev.payloadSize	= ev.payload.Length;
				// The event is queued before the outcome is checked, so the application gets a
				// leave answer even when the server rejects the request.
				eventHandler_.QueueEvent(ev);
				if(ev.errorCode == (int)DRADAVIOErrorCode.NOERROR)
				{
					// 退室結果
					if(onLeaved_ != null)
					{
						// The leave handler is cleared after use, so a second successful leave
						// reply does not call it again.
						onLeaved_( this, onLeavedContext_ );
						onLeaved_ = null;
					}
					// On success the room is handed to LobbyManager.RemoveOrphanRoom.
					LobbyManager lobbyManager = (LobbyManager)dradavio_.GetLobbyManager();
					lobbyManager.RemoveOrphanRoom( this );
				}
				else
				{
					// On rejection the room is not removed and onLeaved_ is not called; only the
					// queued event reports the error code.
					DebugLog_RoomXrpc("'LeaveRoom' request is rejected by the room server content.");
					return;
				}
			}
			else
			{
				// リクエスト送信/返却チャンネル異常
				// 退室成功したと見なす
				ev.errorCode	= rpcErrorCode;
				eventHandler_.QueueEvent(ev);
				if(onLeaved_ != null)
				{
					// 退室結果
					onLeaved_( this, onLeavedContext_ );
					onLeaved_ = null;
				}
				LobbyManager lobbyManager = (LobbyManager)dradavio_.GetLobbyManager();
				lobbyManager.RemoveOrphanRoom( this );
			}
		}

		/// <summary>
		/// ルームに対しクライアント(自分自身)の共有情報更新要求
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_SetRoomProperty_1(ReqArg_XR_SetRoomProperty_1 args, object context)
		{
			DebugLog_RoomXrpc("Call_XR_SetRoomProperty_1");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			if(!remote.AsyncCall(flags, OnReturn_XR_SetRoomProperty_1,
				new _XRPCArgs.AnsArg_XR_SetRoomProperty_1(),
				context, "XR_SetRoomProperty_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}
		private void OnReturn_XR_SetRoomProperty_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
		{
			DebugLog_RoomXrpc("OnReturn_XR_SetRoomProperty_1");

			uint reqId = (uint)context;
			EVT_ROOM_ANS_SET_ROOMPROPERTY ev = (EVT_ROOM_ANS_SET_ROOMPROPERTY)eventHandler_.DeleteRequestItem(reqId);
			if(ev == null)
			{
				DebugLog_RoomXrpc("OnReturn_XR_SetRoomProperty_1 : Ignore event.(cannot find request)");
				return;
			}

			if(rpcErrorCode == (int)DRADAVIOErrorCode.NOERROR)
			{
				_XRPCArgs.AnsArg_XR_SetRoomProperty_1 returnArgs = (_XRPCArgs.AnsArg_XR_SetRoomProperty_1)result;
				int xrpcResult		= returnArgs.errCode;
				// Local properties change only when the server reports success; hasPassword_ is
				// not part of this reply.
				if(xrpcResult == (int)DRADAVIOErrorCode.NOERROR)
				{
					roomTitle_	= returnArgs.roomTitle;
					maxUsers_	= returnArgs.maxUsers;
					roomState_	= (ROOMSTATE)returnArgs.roomState;
					gameState_	= (GAMESTATE)returnArgs.gameState;
				}
				ev.errorCode	= xrpcResult;
				ev.payload		= returnArgs.contentData.ToArray();
				ev.payloadSize	= ev.payload.Length;
			}
			else
			{
				// On transport failure the event's payload fields are left unset.
				ev.errorCode	= rpcErrorCode;
			}

			eventHandler_.QueueEvent(ev);
		}

		/// <summary>
		/// ルームに対しクライアント(自分自身)のルームパスワード設定要求
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_SetRoomPassword_1(ReqArg_XR_SetRoomPassword_1 args, object context)
		{
			DebugLog_RoomXrpc("Call_XR_SetRoomPassword_1");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			if(!remote.AsyncCall(flags, OnReturn_XR_SetRoomPassword_1,
				new _XRPCArgs.AnsArg_XR_SetRoomPassword_1(),
				context, "XR_SetRoomPassword_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}
		private void OnReturn_XR_SetRoomPassword_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
		{
			DebugLog_RoomXrpc("OnReturn_XR_SetRoomPassword_1");

			uint reqId = (uint)context;
			EVT_ROOM_ANS_SET_ROOMPASSWORD ev = (EVT_ROOM_ANS_SET_ROOMPASSWORD)eventHandler_.DeleteRequestItem(reqId);
			if(ev == null)
			{
				DebugLog_RoomXrpc("OnReturn_XR_SetRoomPassword_1 : Ignore event.(cannot find request)");
				return;
			}

			if(rpcErrorCode == (int)DRADAVIOErrorCode.NOERROR)
			{
				_XRPCArgs.AnsArg_XR_SetRoomPassword_1 returnArgs = (_XRPCArgs.AnsArg_XR_SetRoomPassword_1)result;
				int xrpcResult = returnArgs.errCode;
				// hasPassword_ takes the server's answer only on success; the payload is copied in
				// both cases.
				if(xrpcResult == (int)DRADAVIOErrorCode.NOERROR)
				{
					hasPassword_	= returnArgs.hasPassword;
				}
				ev.errorCode	= returnArgs.errCode;
				ev.payload		= returnArgs.contentData.ToArray();
				ev.payloadSize	= ev.payload.Length;
			}
			else
			{
				ev.errorCode	= rpcErrorCode;
			}

			eventHandler_.QueueEvent(ev);
		}

		/// <summary>
		/// ルームに対し参加ユーザ情報取得要求（ルーム情報取得時のタイミングズレ防止）
		/// </summary>
		private void OnReturn_XR_GetRoomUserList_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
		{
			DebugLog_RoomXrpc("OnReturn_XR_GetRoomUserList_1");

			uint reqId = (uint)context;
			EVT_ROOM_ANS_GET_ROOMUSERLIST ev = (EVT_ROOM_ANS_GET_ROOMUSERLIST)eventHandler_.DeleteRequestItem(reqId);
			if(ev == null)
			{
				DebugLog_RoomXrpc("OnReturn_XR_GetRoomUserList_1 : Ignore event.(cannot find request)");
				return;
			}

			if(rpcErrorCode == (int)DRADAVIOErrorCode.NOERROR)
			{
				_XRPCArgs.AnsArg_XR_GetRoomUserList_1 returnArgs = (_XRPCArgs.AnsArg_XR_GetRoomUserList_1)result;
				int xrpcResult		= returnArgs.errCode;
				if(xrpcResult == (int)DRADAVIOErrorCode.NOERROR)
				{
					// The existing list object is updated in place, so holders of roomUserList_
					// see the new members. myRoomUser_ is then looked up again by myusn_.
					this.roomUserList_.Update(returnArgs.usnList, returnArgs.userIdList,
						returnArgs.nickList, returnArgs.ageList, returnArgs.genderList, returnArgs.welrifenIdList, returnArgs.p2pWelrifenIdList, returnArgs.avatarIdList);
					this.myRoomUser_ = roomUserList_.Find(myusn_);
				}
				ev.errorCode	= xrpcResult;
				// The event carries the room's own list, even when the server reported an error.
				ev.roomUserList = roomUserList_;
				ev.payload		= returnArgs.contentData.ToArray();
				ev.payloadSize	= ev.payload.Length;
			}
			else
			{
				ev.errorCode	= rpcErrorCode;
			}

			eventHandler_.QueueEvent(ev);
		}

		/// <summary>
		/// ルーム全体への送信
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_Send_1(ReqArg_XR_Send_1 args, object context)
		{
			DebugLog_RoomXrpc("Call_XR_Send_1");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			// No reply handler and no answer object are given, so the call is one-way and produces
			// no event.
			if(!remote.AsyncCall(flags, null, null,
				context, "XR_Send_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}

		/// <summary>
		/// Alive送信（要求+応答)
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_Alive_1(ReqArg_XR_Alive_1 args, object context)
		{
			DebugLog_RoomXrpc("Call_XR_Alive_1");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			if(!remote.AsyncCall(flags, OnReturn_XR_Alive_1,
				new _XRPCArgs.AnsArg_XR_Alive_1(),
				context, "XR_Alive_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}
		private void OnReturn_XR_Alive_1(XRPC.IRemote remote, XRPC.IMessage result, int rpcErrorCode, object context)
		{
			DebugLog_RoomXrpc("OnReturn_XR_Alive_1");

			if(rpcErrorCode == (int)DRADAVIOErrorCode.NOERROR)
			{
				_XRPCArgs.AnsArg_XR_Alive_1 returnArgs = (_XRPCArgs.AnsArg_XR_Alive_1)result;
				if(returnArgs.errCode == (int)DRADAVIOErrorCode.NOERROR)
				{
					// RTT is the reply's receive time minus the time the last request was sent.
					// For example, a request at 10.000 s answered at 10.120 s gives rtt_ = 120.
					DateTime tm = singletonInstance_.dradavioClient_.GetCurrentReceiveResultTime();
					TimeSpan ts = tm.Subtract(lastAliveReqTime_);
					rtt_ = ts.TotalMilliseconds;
					// The ack time uses DateTime.Now. A newer ack clears the pending state that
					// SendKeepAlive checks.
					lastAliveAckTime_ = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// Alive送信（要求のみ)
		/// </summary>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XR_Alive_2(ReqArg_XR_Alive_2 args, object context)
		{
			DebugLog_RoomXrpc("Call_XL_Alive_2");
			XRPC.IRemote remote = roomSvrConnector_.GetRemote();
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			// A one-way alive; it never updates rtt_ or lastAliveAckTime_.
			if(!remote.AsyncCall(flags, null, null,
				context, "XR_Alive_2", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}

		/// <summary>
		/// ルーム内の指定ユーザーへの送信
		/// </summary>
		/// <param name="remote"></param>
		/// <param name="args"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private int Call_XRP_Send_1(XRPC.IRemote remote, Args_XRP_Send_1 args, object context)
		{
			DebugLog_RoomXrpc("Call_XRP_Send_1");
			// The remote here is the per-user player remote from Req_SendUser, yet a missing one
			// is reported with the room-server error code.
			if(remote == null)
			{
				// ルームサーバ未接続.
				return (int)DRADAVIOErrorCode.NOT_CONNECTED_ROOMSVR;
			}
			uint flags = 0;
			if(secure_)
			{
				flags |= (uint)XRPCCallFlags.Secure;
			}
			if(!remote.AsyncCall(flags, null, null,
				context, "XRP_Send_1", args))
			{
				return (int)DRADAVIOErrorCode.RPC_FAILED;
			}
			return (int)DRADAVIOErrorCode.NOERROR;
		}

		/// <summary>
		/// ルームサーバ接続完了コールバック
		/// </summary>
		/// <param name="errorCode"></param>
		/// <param name="connectContext"></param>
		private void OnConnected (int errorCode, object connectContext)
		{
			// 参加リクエストが異常完了していることを確認する
			uint reqId = (uint)onJoinedContext_;
			// Connection results are ignored once the pending join request id has left
			// eventHandler_.
			if(!eventHandler_.ContainsRequestItem(reqId))
			{
				singletonInstance_.log_.DebugLog("Room.OnConnected : Ignore event.(cannot find request)");
				return;
			}

			if(errorCode != (int)DRADAVIOErrorCode.NOERROR)
			{
				if(onJoined_ != null)
				{
					// ルームサーバ接続エラー
					onJoined_( this, null, isCreating_, errorCode, onJoinedContext_ );
				}
			}
			else
			{
				int protocolResult = 0;
				// connectContext must be the ReqArg type matching isCreating_, because it is
				// exactly the object given to ConnectWELRIFENAddr by CreateRoom or JoinRoom.
				if(isCreating_)
				{
					// A null context is enough here, because the reply handlers read
					// onJoinedContext_ directly.
					protocolResult = Call_XR_CreateRoom_1((ReqArg_XR_CreateRoom_1)connectContext, null);
				}
				else
				{
					protocolResult = Call_XR_JoinRoom_1((ReqArg_XR_JoinRoom_1)connectContext, null);
				}

				if(protocolResult != (int)DRADAVIOErrorCode.NOERROR)
				{
					if(onJoined_ != null)
					{
						// ルームサーバ接続エラー
						onJoined_( this, null, isCreating_, protocolResult, onJoinedContext_ );
					}
				}
			}
		}

		private void OnDisconnected (int errorCode)
		{
			if (onDisconnected_ != null)
			{
				// 切断通知
				onDisconnected_(this, onDisconnectedContext_);
				// The application callback runs before the reason is stored. A non-null
				// myRoomUser_ marks a completed join or restore and leads to a disconnect event
				// with a restore ticket; otherwise a pending join is failed.
				disconnectReason_ = errorCode;

				// 退室イベントが発生していなければルーム切断イベント発生
				if(myRoomUser_ != null)
				{
					// ルームサーバから切断された場合に切断イベント送出
					EVT_ROOM_ON_DISCONNECTED ev = new EVT_ROOM_ON_DISCONNECTED();
					// The event reports NOERROR and carries a RestoreRoomTicket built from
					// joinRoomTicket_, which RestoreRoom can accept later.
					ev.room		   = this;
					ev.errorCode		 = (int)DRADAVIOErrorCode.NOERROR;
					ev.restoreRoomTicket = new RestoreRoomTicket(
						joinRoomTicket_.GetLobbyId(),
						joinRoomTicket_.GetRoomId(),
						joinRoomTicket_.GetWELRIFENAddr(),
						joinRoomTicket_.GetSessionType());
					eventHandler_.QueueEvent(ev);
					LobbyManager lobbyManager = (LobbyManager)dradavio_.GetLobbyManager();
					lobbyManager.RemoveTempOrphanRoom( this );
				}
				else if(onJoined_ != null)
				{
					// 参加リクエストが異常完了していることを確認する
					uint reqId = (uint)onJoinedContext_;
					if(!eventHandler_.ContainsRequestItem(reqId))
					{
						singletonInstance_.log_.DebugLog("Room.OnDisconnected : Ignore event.(cannot find request)");
						return;
					}

					// A disconnect before the join completed is reported as
					// COULD_NOT_CONNECT_ROOMSVR, whatever the connector's error code was.
					onJoined_( this, null, isCreating_, (int)DRADAVIOErrorCode.COULD_NOT_CONNECT_ROOMSVR, onJoinedContext_ );
				}
				onDisconnected_ = null;
			}
		}

		public bool SendKeepAlive(DateTime curTime)
		{
			// With lastAliveReqTime_ still at DateTime(0), this span is very large, so the first
			// call sends at once.
			TimeSpan ts = curTime.Subtract(lastAliveReqTime_);
			// An ack is outstanding when the last request is newer than the last ack; both times
			// start at DateTime(0), so nothing is outstanding at first. While an ack is
			// outstanding, no new alive is sent.
			if(aliveAck_ && lastAliveReqTime_.CompareTo(lastAliveAckTime_)>0)
			{
				// With maxLatency_ = 5000, a request at t and no ack, a call at t + 5.2 s
				// disconnects with UNEXPECTED_DISCONNECTED.
				if(ts.TotalMilliseconds > maxLatency_)
				{
					// ALIVE無応答
					Disconnect((int)DRADAVIOErrorCode.UNEXPECTED_DISCONNECTED);
				}
			}
			else if(ts.TotalMilliseconds >= aliveTimeout_)
			{
				// This branch is the only path when aliveAck_ is false, so one-way alives are sent
				// every aliveTimeout_ with no latency check.
				int ret = (int)DRADAVIOErrorCode.NOERROR;
				if(aliveAck_)
				{
					ReqArg_XR_Alive_1 args_XR_Alive_1 = new ReqArg_XR_Alive_1();
					// rtt_ starts at -1, so the first request reports -1. The cast truncates, so
					// 120.7 becomes 120, and values above 5000 are capped at 5000.
					args_XR_Alive_1.rttValue = (int)rtt_;
					if(args_XR_Alive_1.rttValue > 5000)
					{
						args_XR_Alive_1.rttValue = 5000;
					}

					ret = Call_XR_Alive_1(args_XR_Alive_1, null);
				}
				else
				{
					ReqArg_XR_Alive_2 args_XR_Alive_2 = new ReqArg_XR_Alive_2();
					ret = Call_XR_Alive_2(args_XR_Alive_2, null);
				}
				// The request time advances only when the send succeeded, so a failed send is
				// retried on the next call and the method returns true only when an alive went
				// out.
				if(ret == (int)DRADAVIOErrorCode.NOERROR)
				{
					lastAliveReqTime_ = curTime;
					return true;
				}
			}
			return false;
		}

		public void RegisterRPC(WELRIFEN.IPeer peer)
		{
			// Each handler is registered under the name the sender calls, with a checksum
			// generated from the argument type that the handler loads.
			singletonInstance_.xrpc_.Register(peer, "XRC_Send_1",
				  XRC_Send_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(_XRPCArgs.Args_XRC_Send_1)), null);
			singletonInstance_.xrpc_.Register(peer, "XRP_Send_1",
				  XRP_Send_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(_XRPCArgs.Args_XRP_Send_1)), null);
			singletonInstance_.xrpc_.Register(peer, "XRC_JoinRoomUser_1",
				  XRC_JoinRoomUser_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(_XRPCArgs.Args_XRC_JoinRoomUser_1)), null);
			singletonInstance_.xrpc_.Register(peer, "XRC_LeaveRoomUser_1",
				  XRC_LeaveRoomUser_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(_XRPCArgs.Args_XRC_LeaveRoomUser_1)), null);
			singletonInstance_.xrpc_.Register(peer, "XRC_KickRoomUser_1",
				  XRC_KickRoomUser_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(_XRPCArgs.Args_XRC_KickRoomUser_1)), null);
			singletonInstance_.xrpc_.Register(peer, "XRC_UpdateRoomProperty_1",
				  XRC_UpdateRoomProperty_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(_XRPCArgs.Args_XRC_UpdateRoomProperty_1)), null);
			singletonInstance_.xrpc_.Register(peer, "XRC_Notice_1",
				  XRC_Notice_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(_XRPCArgs.Args_XRC_Notice_1)), null);
			// XRC_Alive_1 is registered with checksum 0, and its handler reads nothing from the
			// stream.
			singletonInstance_.xrpc_.Register(peer, "XRC_Alive_1",
				  XRC_Alive_1, 0, null);
			singletonInstance_.xrpc_.Register(peer, "XRC_NotifyNetworkStatus_1",
				  XRC_NotifyNetworkStatus_1, XRPC.Utils.XrpcCheckSumGenerate(typeof(_XRPCArgs.Args_XRC_NotifyNetworkStatus_1)), null);
		}

		private XRPC.IMessage XRC_Send_1(BinaryReader stream)
		{
			DebugLog_RoomXrpc("XRC_Send_1");
			Args_XRC_Send_1 args_XRC_Send_1 = new Args_XRC_Send_1();
			// Load reads the arguments from the incoming stream before the payload is copied into
			// the event.
			args_XRC_Send_1.Load(stream);

			EVT_ROOM_ON_RECEIVED_FROMROOM ev   = new EVT_ROOM_ON_RECEIVED_FROMROOM();
			ev.room		   = this;
			ev.errorCode		 = (int)DRADAVIOErrorCode.NOERROR;
			ev.payload		   = args_XRC_Send_1.contentData.ToArray();
			ev.payloadSize	   = ev.payload.Length;
			eventHandler_.QueueEvent(ev);

			// Returning null sends no reply message back to the server.
			return null;
		}

		private XRPC.IMessage XRP_Send_1(BinaryReader stream)
		{
			DebugLog_RoomXrpc("XRP_Send_1");
			Args_XRP_Send_1 args_XRP_Send_1 = new Args_XRP_Send_1();
			args_XRP_Send_1.Load(stream);

			EVT_ROOM_ON_RECEIVED_FROMUSER ev   = new EVT_ROOM_ON_RECEIVED_FROMUSER();
			ev.room		   = this;
			ev.errorCode		 = (int)DRADAVIOErrorCode.NOERROR;

			// The sender is looked up by the user number the peer sent. When it is not found, the
			// event is still queued with a null roomUser.
			RoomUser roomUser = roomUserList_.Find(args_XRP_Send_1.senderUserNo);
			if(roomUser == null)
			{
				DebugLog_RoomXrpc("XRP_Send_1 : The sender is not found");
			}
			ev.roomUser		= roomUser;
			ev.payload		   = args_XRP_Send_1.contentData.ToArray();
			ev.payloadSize	   = ev.payload.Length;
			eventHandler_.QueueEvent(ev);

			return null;
		}

		private XRPC.IMessage XRC_JoinRoomUser_1(BinaryReader stream)
		{
			DebugLog_RoomXrpc("XRC_JoinRoomUser_1");
			Args_XRC_JoinRoomUser_1 args_XRC_JoinRoomUser_1 = new Args_XRC_JoinRoomUser_1();
			args_XRC_JoinRoomUser_1.Load(stream);

			EVT_ROOM_ON_JOINROOMUSER ev   = new EVT_ROOM_ON_JOINROOMUSER();
			ev.room		   = this;
			ev.errorCode		 = (int)DRADAVIOErrorCode.NOERROR;
			ev.payload		   = args_XRC_JoinRoomUser_1.contentData.ToArray();
			ev.payloadSize	   = ev.payload.Length;

			// The P2P id is passed as 0 for users who join later, unlike users in the join reply
			// lists.
			RoomUser roomUser = new RoomUser(args_XRC_JoinRoomUser_1.usn, args_XRC_JoinRoomUser_1.userId,
				args_XRC_JoinRoomUser_1.nick, args_XRC_JoinRoomUser_1.age, args_XRC_JoinRoomUser_1.gender,
				args_XRC_JoinRoomUser_1.welrifenId, 0, args_XRC_JoinRoomUser_1.avatarId);
			// Appends the new user at the end, at index GetCount().
			roomUserList_.Insert( roomUserList_.GetCount(), roomUser );
			ev.roomUser = roomUser;
			eventHandler_.QueueEvent(ev);

			return null;
		}

		private XRPC.IMessage XRC_LeaveRoomUser_1(BinaryReader stream)
		{
			DebugLog_RoomXrpc("XRC_LeaveRoomUser_1");
			Args_XRC_LeaveRoomUser_1 args_XRC_LeaveRoomUser_1 = new Args_XRC_LeaveRoomUser_1();
			args_XRC_LeaveRoomUser_1.Load(stream);

			EVT_ROOM_ON_LEAVEROOMUSER ev   = new EVT_ROOM_ON_LEAVEROOMUSER();
			ev.room		   = this;
			ev.errorCode		 = (int)DRADAVIOErrorCode.NOERROR;
			// The user removed from the list is the one carried by the event.
			ev.roomUser		   = roomUserList_.Remove(args_XRC_LeaveRoomUser_1.usn);
			ev.payload		   = args_XRC_LeaveRoomUser_1.contentData.ToArray();
			ev.payloadSize	   = ev.payload.Length;

			eventHandler_.QueueEvent(ev);

			return null;
		}

		private XRPC.IMessage XRC_KickRoomUser_1(BinaryReader stream)
		{
			DebugLog_RoomXrpc("XRC_KickRoomUser_1");
			Args_XRC_KickRoomUser_1 args_XRC_KickRoomUser_1 = new Args_XRC_KickRoomUser_1();
			args_XRC_KickRoomUser_1.Load(stream);

			// ルームからキックされたイベント
			if(onKicked_ != null)
			{
				// Without a kick handler, a kick produces no event and the room stays registered.
				// Clearing the handler below makes later kick pushes do nothing.
				onKicked_( this, onKickedContext_ );
				EVT_ROOM_ON_KICKED ev   = new EVT_ROOM_ON_KICKED();
				ev.room		   = this;
				ev.errorCode		 = args_XRC_KickRoomUser_1.errCode;
				ev.payload		   = args_XRC_KickRoomUser_1.contentData.ToArray();
				ev.payloadSize	   = ev.payload.Length;
				eventHandler_.QueueEvent(ev);
				onKicked_ = null;
				LobbyManager lobbyManager = (LobbyManager)dradavio_.GetLobbyManager();
				lobbyManager.RemoveOrphanRoom( this );
			}

			return null;
		}

		private XRPC.IMessage XRC_UpdateRoomProperty_1(BinaryReader stream)
		{
			DebugLog_RoomXrpc("XRC_UpdateRoomProperty_1");
			Args_XRC_UpdateRoomProperty_1 args_XRC_UpdateRoomProperty_1 = new Args_XRC_UpdateRoomProperty_1();
			args_XRC_UpdateRoomProperty_1.Load(stream);

			EVT_ROOM_ON_UPDATE_ROOMPROPERTY ev   = new EVT_ROOM_ON_UPDATE_ROOMPROPERTY();
			ev.room		   = this;
			ev.errorCode		 = (int)DRADAVIOErrorCode.NOERROR;

			// The local properties, including hasPassword_, are overwritten before the event is
			// queued, so handlers already see the new values.
			roomTitle_			= args_XRC_UpdateRoomProperty_1.roomTitle;
			maxUsers_			= args_XRC_UpdateRoomProperty_1.maxUsers;
			hasPassword_		= args_XRC_UpdateRoomProperty_1.hasPassword;
			roomState_			= (ROOMSTATE)args_XRC_UpdateRoomProperty_1.roomState;
			gameState_			= (GAMESTATE)args_XRC_UpdateRoomProperty_1.gameState;
			ev.payload			= args_XRC_UpdateRoomProperty_1.contentData.ToArray();
			ev.payloadSize		= ev.payload.Length;
			eventHandler_.QueueEvent(ev);

			return null;
		}

		private XRPC.IMessage XRC_Notice_1(BinaryReader stream)
		{
			DebugLog_RoomXrpc("XRC_Notice_1");
			Args_XRC_Notice_1 args_XRC_Notice_1 = new Args_XRC_Notice_1();
			args_XRC_Notice_1.Load(stream);

			EVT_ROOM_ON_NOTICE ev   = new EVT_ROOM_ON_NOTICE();
			ev.room		   = this;
			ev.errorCode		 = (int)DRADAVIOErrorCode.NOERROR;
			ev.noticeMsg		 = args_XRC_Notice_1.noticeMsg;
			eventHandler_.QueueEvent(ev);

			return null;
		}

		private XRPC.IMessage XRC_Alive_1(BinaryReader stream)
		{
			DebugLog_RoomXrpc("XRC_Alive_1");
			// A server-initiated alive counts as an ack and clears the outstanding state in
			// SendKeepAlive.
			lastAliveAckTime_ = DateTime.Now;
			return null;

		}

		private XRPC.IMessage XRC_NotifyNetworkStatus_1(BinaryReader stream)
		{
			// サーバからノンブロッキング呼び出し
			DebugLog_RoomXrpc("XRC_NotifyNetworkStatus_1");

			Args_XRC_NotifyNetworkStatus_1 args_XRC_NotifyNetworkStatus_1 = new Args_XRC_NotifyNetworkStatus_1();
			args_XRC_NotifyNetworkStatus_1.Load(stream);

			EVT_ROOM_ON_NOTIFY_NETWORKSTATUS ev   = new EVT_ROOM_ON_NOTIFY_NETWORKSTATUS();
			ev.room		   = this;
			ev.errorCode		 = (int)DRADAVIOErrorCode.NOERROR;

			// When the two lists differ in length, the push is dropped: no event is queued and
			// networkStatusList_ is left unchanged.
			if(args_XRC_NotifyNetworkStatus_1.userNoList.Count != args_XRC_NotifyNetworkStatus_1.networkStatusList.Count)
			{
				DebugLog_RoomXrpc("[XRC_NotifyNetworkStatus_1] userNoList.Count != networkStatusList.Count. Ignore!");
				return null;
			}

			for(int i = 0; i < args_XRC_NotifyNetworkStatus_1.userNoList.Count; i++)
			{
				// Dictionary.Add throws ArgumentException if the same user number appears twice in
				// the push.
				ev.networkStatusList.Add(args_XRC_NotifyNetworkStatus_1.userNoList[i], args_XRC_NotifyNetworkStatus_1.networkStatusList[i]);
				// Assigned on every pass to the same dictionary. With empty lists the loop never
				// runs, so the field keeps its previous dictionary while an empty event is still
				// queued.
				networkStatusList_ = ev.networkStatusList;
			}

			eventHandler_.QueueEvent(ev);

			return null;
		}

		#endregion

		#region 非公開メソッド

		public int GetDisconnectReason()
		{
			return disconnectReason_;
		}
		private void DebugLog_RoomXrpc(string msg)
		{
			// Each message is prefixed with the session's usn and lobby id in hexadecimal.
			singletonInstance_.log_.DebugLog_Xrpc(string.Format("U(0x{0:X}),L(0x{1:X}) : {2}", lobbySessionId_.usn_, lobbySessionId_.lobbyId_, msg));
		}

		/// <summary>
		/// ネットワーク状態リストを取得する
		/// </summary>
		/// <returns></returns>
		public Dictionary<ulong, int> GetNetworkStatus()
		{
			return networkStatusList_;
		}

		/// <summary>
		/// MaxLatencyをセットする
		/// MaxLatencyとは別スレッドからのネットワーク状態確認によって、
		/// ALIVE応答が長い間無いと判断する為に設定する値(ミリ秒)
		/// </summary>
		/// <param name="timeout"></param>
		public void SetAliveTimeout(int timeout)
		{
			// This sets maxLatency_, the no-ack limit, not the send interval held in
			// aliveTimeout_.
			maxLatency_ = timeout;
		}

		#endregion

	}

}
