/*
 * Declares the client surface of a lobby-and-room service. IXLOClient hands out an ILobbyManager,
 * the manager fetches ILobbyInfo entries and enters an ILobby, and the lobby lists rooms and users
 * and opens IRoom handles. Every Req_ method returns an int, and the answers are shaped as Ans_
 * callbacks on the ILobbyManagerCallback, ILobbyCallback or IRoomCallback set on each object.
 * Entering a room follows a ticket chain: Ans_GetTicketToCreateRoom yields an ICreateRoomTicket,
 * Req_CreateRoom's answer yields an IJoinRoomTicket, and Req_JoinRoom's answer yields the IRoom.
 */
using System;
using WELRIFEN;
using System.Collections.Generic;
using UnityEngine;

namespace DRADAVIO.Client
{
	/// <summary>
	/// SetDebugOutputCallback takes two of these, one named for plain output and one for line
	/// output.
	/// </summary>
	public delegate void DebugOutput ( string message );

	public interface IXLOClient
	{
		/// <summary>
		/// The EventMsg returned here is the type DispatchMsg accepts, so the two are shaped to be
		/// called as a pair.
		/// </summary>
		EventMsg PollEventMsg();
		int DispatchMsg( EventMsg eventMsg );
		ILobbyManager GetLobbyManager();
		/// <summary>
		/// Lets a caller check an ILobby or IRoom it still holds before using it again.
		/// </summary>
		bool IsValidLobby( ILobby lobby );
		bool IsValidRoom( IRoom room );
		void SetDebugOutputCallback( DebugOutput debugOutput, DebugOutput debugOutputLine );
		void Init ();
		void Init ( bool secure );
		void Release ();
		void DisableLock ();
	};

	/// <summary>
	/// Read through GetRoomState on IRoom and IRoomInfo, and written with Req_SetRoomProperty.
	/// </summary>
	public enum ROOMSTATE
	{
		RS_CLOSE = 0,
		RS_OPEN = 1,
	}

	/// <summary>
	/// Read through GetGameState on IRoom and IRoomInfo, and written with Req_SetRoomProperty
	/// together with ROOMSTATE.
	/// </summary>
	public enum GAMESTATE
	{
		GS_STANDBY = 0,
		GS_RUNNING = 1,
	}

	/// <summary>
	/// Describes a room from the lobby side without joining it. It comes through IRoomInfoList, the
	/// invite callbacks and the realtime room-info callbacks, and SetData lets the caller attach
	/// any object to it.
	/// </summary>
	public interface IRoomInfo
	{
		uint					GetRoomNo();
		string					GetRoomTitle();
		bool					HasPassword();
		uint					GetCurUsers();
		uint GetMaleCount();
		uint GetFemaleCount();
		uint					GetMaxUsers();
		ROOMSTATE				GetRoomState();
		GAMESTATE				GetGameState();
		DateTime                GetCreationTime();
		object					GetData();
		void					SetData( object data );
	}


    /// <summary>
    /// Has the same getters as ILobbyUser. GetUserNo is a ulong, the key type of the network status
    /// dictionaries and the type that ILobby.Req_SendToLobbyUser takes.
    /// </summary>
    public interface IRoomUser
	{
		ulong	GetUserNo();
		string	GetId();
		string	GetNick();
		uint	GetAge();
		uint	GetGender();
		string	GetAvatarId();
		object	GetData();
		void	SetData( object data );
	}

	public interface IRoomUserList
	{
		IRoomUser	At( int index );
		int					GetCount();
	}


	/// <summary>
	/// Registered through IRoom.SetCallback. The Ans_ methods carry an int errorCode and the
	/// context object given to the matching Req_ overload, while the On methods bring notices that
	/// no request started.
	/// </summary>
	public interface IRoomCallback
	{
		/// <summary>
		/// Payloads arrive with a separate payloadSize instead of relying on the array length
		/// alone.
		/// </summary>
		void OnReceiveFromRoom( IRoom room, byte[] payload, int payloadSize );
		void OnReceiveFromUser( IRoom room, IRoomUser sender, byte[] payload, int payloadSize );

		void Ans_LeaveRoom( IRoom room, int errorCode, byte[] payload, int payloadSize, object context );
		void Ans_GetRoomUserList( IRoom room, int errorCode, IRoomUserList roomUserList, byte[] payload, int payloadSize, object context );
		void Ans_SetRoomProperty( IRoom room, int errorCode, byte[] payload, int payloadSize, object context );
        void Ans_SetRoomPassword(IRoom room, int errorCode, byte[] payload, int payloadSize, object context);    

		/// <summary>
		/// The IRestoreRoomTicket passed here is the type that ILobby.Req_RestoreRoom takes to
		/// re-enter a room.
		/// </summary>
		void OnDisconnected( IRoom room, IRestoreRoomTicket restoreRoomTicket );
		void OnKicked( IRoom room, int reason, byte[] payload, int payloadSize );

		void OnJoinRoomUser( IRoom room, IRoomUser roomUser, byte[] payload, int payloadSize );
		void OnLeaveRoomUser( IRoom room, IRoomUser roomUser, byte[] payload, int payloadSize );
		void OnUpdateRoomProperty( IRoom room );

		void OnNotice( IRoom room, string noticeMsg );
        /// <summary>
        /// The dictionary is keyed by UInt64, the IRoomUser.GetUserNo type, and has the same shape
        /// that IRoom.GetNetworkStatus returns.
        /// </summary>
        void OnNofifyNetworkStatus(IRoom room, Dictionary<UInt64, int> networkStatusList);
	}


	/// <summary>
	/// Handle to an entered room, obtained through Ans_JoinRoom or Ans_RestoreRoom. The shorter
	/// Req_ overloads drop the trailing context, or the context and payload arguments.
	/// </summary>
	public interface IRoom
	{
		//接続中のRoomのRoomNo
		uint			GetRoomNo();
		string			GetRoomTitle();
		bool			HasPassword();
		uint			GetMaxUsers();
		ROOMSTATE		GetRoomState();
		GAMESTATE		GetGameState();
		IRoomUserList	GetRoomUserList();
		IRoomUser		GetMyRoomUser();
		ILobby			GetLobby();

		/// <summary>
		/// These sends pair by name with the IRoomCallback methods OnReceiveFromRoom and
		/// OnReceiveFromUser.
		/// </summary>
		int Req_SendRoom( byte[] payload, int payloadSize );
		int Req_SendUser( IRoomUser roomUser, byte[] payload, int payloadSize );
		int Req_LeaveRoom( byte[] payload, int payloadSize, object context );
		int Req_LeaveRoom( byte[] payload, int payloadSize );
		int Req_LeaveRoom();
		/// <summary>
		/// Sets the title, the user limit and both state enums in one request. Its answer shape is
		/// Ans_SetRoomProperty, and OnUpdateRoomProperty is the related notice.
		/// </summary>
		int Req_SetRoomProperty( string roomTitle, uint maxUsers, ROOMSTATE roomState, GAMESTATE gameState, object context );
		int Req_SetRoomProperty( string roomTitle, uint maxUsers, ROOMSTATE roomState, GAMESTATE gameState );
		int Req_SetRoomPassword( string roomPassword, object context );
		int Req_SetRoomPassword( string roomPassword );
        
		void SetCallback( IRoomCallback callback );
		object GetData();
		void SetData( object data );

		/// <summary>
		/// The int overload takes its value in msec, as the parameter names it. The parameterless
		/// overload takes no value.
		/// </summary>
		void SetReqTimeout( int msec );
		void SetReqTimeout();

		/// <summary>
		/// The alive interval takes msec; the ack flag and the timeout are set separately.
		/// </summary>
		void SetAliveInterval( int msec );
		void SetAliveInterval();
        void SetAliveAck(bool aliveAck);
        void SetAliveTimeout(int timeout);
		/// <summary>
		/// After a disconnect, GetDisconnectReason reports the reason as an int.
		/// </summary>
		void Disconnect();
		int GetDisconnectReason();
        Dictionary<UInt64, int> GetNetworkStatus();
	}

	/// <summary>
	/// Returned by ILobby.GetMyRoomList.
	/// </summary>
	public interface IRoomList
	{
		IRoom At ( int index );
		int GetCount ();
	}


	/// <summary>
	/// Field selectors for ILobbyUserFilterList.AddFilter. Each one is paired with a
	/// LobbyUserComparison and an Int64 operand, as in AddFilter(LUF_AGE, LUC_GREATER_AND_EQUAL,
	/// 20). LUF_COMPOSITE stands apart at 10000.
	/// </summary>
	public enum LobbyUserFilter
	{
		LUF_AGE					= 0,
		LUF_MALE				= 1,
		LUF_FEMALE				= 2,
		LUF_NORMALSESSION		= 3,
		LUF_VIRTUALSESSION		= 4,
		LUF_COMPOSITE			= 10000
	}

	/// <summary>
	/// Uses the same names and values (0 to 6) as RoomInfoComparison, with LUC_DONOTUSE at 0.
	/// </summary>
	public enum LobbyUserComparison
	{
		LUC_DONOTUSE = 0,
		LUC_GREATER = 1,
		LUC_GREATER_AND_EQUAL = 2,
		LUC_EQUAL = 3,
		LUC_LESS_AND_EQUAL = 4,
		LUC_LESS = 5,
		LUC_NOT_EQUAL = 6
	};

	public enum LobbyUserSort
	{
		LUS_JOINTIME_ASCEND					= 0,
		LUS_JOINTIME_DESCEND				= 1,
		LUS_COMPOSITE						= 10000
	}


    /// <summary>
    /// Created by ILobby.CreateILobbyUserFilterList and passed to the lobby user count and list
    /// requests. Clear lets one instance be refilled.
    /// </summary>
    public interface ILobbyUserFilterList
    {
		void AddFilter ( LobbyUserFilter filterFlag, LobbyUserComparison comparison, Int64 value );
		void Clear ();
    }


    public interface ILobbyUser
	{
		ulong	GetUserNo();
		string	GetId();
		string	GetNick();
		uint	GetAge();
		uint	GetGender();
		string	GetAvatarId();
		void	SetData( object data );
		object	GetData();
	}

	/// <summary>
	/// One page of users. GetFromIndex has the type of the fromIndex that the list requests take,
	/// and GetId is the uint listId that the realtime user callbacks and Req_ReleaseLobbyUserList
	/// take.
	/// </summary>
	public interface ILobbyUserList
	{
		uint		GetId();
		ILobbyUser	At( int index );
		int			GetCount();
		uint		GetFromIndex();
	}


	/// <summary>
	/// Most flags come in opposing pairs (open/close, standby/running, password/no password),
	/// followed by RIF_AVAILABLETOJOIN at 6 and RIF_COMPOSITE at 10000.
	/// </summary>
	public enum RoomInfoFilter
	{
		RIF_OPEN				= 0,
		RIF_CLOSE				= 1,
		RIF_STANDBY				= 2,
		RIF_RUNNING				= 3,
		RIF_HASPASSWORD			= 4,
		RIF_NON_HASPASSWORD		= 5,
		RIF_AVAILABLETOJOIN		= 6,
		RIF_COMPOSITE			= 10000
	}

	public enum RoomInfoComparison
	{
		RIC_DONOTUSE			= 0,
		RIC_GREATER				= 1,
		RIC_GREATER_AND_EQUAL	= 2,
		RIC_EQUAL				= 3,
		RIC_LESS_AND_EQUAL		= 4,
		RIC_LESS				= 5,
		RIC_NOT_EQUAL			= 6
	};

	/// <summary>
	/// Besides room number and creation time, lists can be ordered by RIS_MATCH_QUALITY at 4.
	/// </summary>
	public enum RoomInfoSort
	{
    	RIS_ROOMNO_ASCEND		= 0,
		RIS_ROOMNO_DESCEND		= 1,
		RIS_CREATETIME_ASCEND	= 2,
		RIS_CREATETIME_DESCEND	= 3,
		RIS_MATCH_QUALITY		= 4,
		RIS_COMPOSITE			= 10000
	}


    /// <summary>
    /// Created by ILobby.CreateIRoomInfoFilterList and used by Req_GetTotalRoomInfoCount, both room
    /// list requests and Req_GetTicketToJoinRoomAuto.
    /// </summary>
    public interface IRoomInfoFilterList
    {
		void AddFilter ( RoomInfoFilter filterFlag, RoomInfoComparison comparison, Int64 value );
		void Clear ();
    }

	/// <summary>
	/// One page of rooms. GetId is the uint listId that OnAddRoomInfo, OnUpdateRoomInfo,
	/// OnRemoveRoomInfo and Req_ReleaseRoomInfoList carry or take.
	/// </summary>
	public interface IRoomInfoList
	{
		uint		GetId();
		IRoomInfo	At( int index );
		int			GetCount();
		uint		GetFromIndex();
	}


	/// <summary>
	/// Delivered by Ans_RestoreLobby. Each ticket in it is an IRestoreRoomTicket, the type
	/// Req_RestoreRoom takes.
	/// </summary>
	public interface IRestoreRoomTicketList
	{
		IRestoreRoomTicket	At( int index );
		int						GetCount();
	}

	/// <summary>
	/// Registered through ILobby.SetCallback. It covers the answers to ILobby requests plus pushed
	/// notices.
	/// </summary>
	public interface ILobbyCallback
	{
		void OnReceiveFromLobby( ILobby lobby, byte[] payload, int payloadSize );
		void OnReceiveFromUser( ILobby lobby, ILobbyUser sender, byte[] payload, int payloadSize );
		void OnInvite( ILobby lobby, ILobbyUser invitor, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize );
		/// <summary>
		/// lobbyId has the uint type of Req_InviteToOtherLobbyUser's lobbyId, lobbyType and gameNo
		/// have the types Req_GetLobbyInfoList takes, and channelGroupId matches
		/// ILobbyInfo.GetChannelGroupId.
		/// </summary>
		void OnInviteFromOtherLobby( ILobby lobby, ILobbyUser invitor, uint lobbyId, uint lobbyType, Int64 gameNo, Int64 channelGroupId, IRoomInfo roomInfo, string roomPassword, byte[] payload, int payloadSize );

		void Ans_LeaveLobby( ILobby lobby, int errorCode, byte[] payload, int payloadSize, object context );
		void Ans_GetTotalRoomInfoCount( ILobby lobby, int errorCode, int roomCount, object context );
		void Ans_RealtimeRoomInfoList( ILobby lobby, int errorCode, IRoomInfoList roomInfoList, byte[] payload, int payloadSize, object context );
		void Ans_GetRoomInfoList( ILobby lobby, int errorCode, IRoomInfoList roomInfoList, byte[] payload, int payloadSize, object context );
		void Ans_GetTotalLobbyUserCount( ILobby lobby, int errorCode, uint userCount, byte[] payload, int payloadSize, object context );
		void Ans_GetLobbyUserList( ILobby lobby, int errorCode, ILobbyUserList lobbyUserList, byte[] payload, int payloadSize, object context );
		void Ans_GetRealtimeLobbyUserList( ILobby lobby, int errorCode, ILobbyUserList lobbyUserList, byte[] payload, int payloadSize, object context );
		void Ans_GetTicketToCreateRoom( ILobby lobby, int errorCode, ICreateRoomTicket createRoomTicket, byte[] payload, int payloadSize, object context );
		void Ans_GetTicketToJoinRoom( ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, byte[] payload, int payloadSize, object context );
		/// <summary>
		/// Carries the same matchMaking bool that Req_GetTicketToJoinRoomAuto takes.
		/// </summary>
		void Ans_GetTicketToJoinRoomAuto( ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, bool matchMaking, byte[] payload, int payloadSize, object context );
		void Ans_CreateRoom( ILobby lobby, int errorCode, IJoinRoomTicket joinRoomTicket, byte[] payload, int payloadSize, object context );
		void Ans_JoinRoom( ILobby lobby, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context );
		void Ans_RestoreRoom( ILobby lobby, int errorCode, IRoom room, IRoomUserList userlist, byte[] payload, int payloadSize, object context );

		void OnDisconnected( ILobby lobby );
		void OnKicked( ILobby lobby, int reason, byte[] payload, int payloadSize );
		void OnNotice( ILobby lobby, string noticeMsg );
		/// <summary>
		/// The add and update notices give a list position, while the remove notices give only the
		/// listId and the removed entry.
		/// </summary>
		void OnAddRoomInfo( ILobby lobby, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize );
		void OnUpdateRoomInfo( ILobby lobby, int errorCode, uint listId, uint position, IRoomInfo roomInfo, byte[] payload, int payloadSize );
		void OnRemoveRoomInfo( ILobby lobby, int errorCode, uint listId, IRoomInfo roomInfo, byte[] payload, int payloadSize );
		void OnAddLobbyUser( ILobby lobby, int errorCode, uint listId, uint position, ILobbyUser lobbyUser, byte[] payload, int payloadSize );
		void OnUpdateLobbyUser( ILobby lobby, int errorCode, uint listId, uint position, ILobbyUser lobbyUser, byte[] payload, int payloadSize );
		void OnRemoveLobbyUser( ILobby lobby, int errorCode, uint listId, ILobbyUser lobbyUser, byte[] payload, int payloadSize );
	}

	/// <summary>
	/// Handle to an entered lobby, from Ans_JoinLobby, Ans_JoinLobbyAnonymous or Ans_RestoreLobby.
	/// </summary>
	public interface ILobby
	{
		uint					GetLobbyId();
		string					GetLobbyName();
		IRoomInfoList			GetRoomInfoList();
		/// <summary>
		/// The realtime getters take a listId, while GetRoomInfoList and GetLobbyUserList take
		/// none.
		/// </summary>
		IRoomInfoList			GetRealtimeRoomInfoList( uint listId );
		ILobbyUserList			GetLobbyUserList();
		ILobbyUserList			GetRealtimeLobbyUserList( uint listId );
		IRoomList				GetMyRoomList();
		ILobbyUser				GetMyLobbyUser();

		IRoomInfoFilterList		CreateIRoomInfoFilterList();
		ILobbyUserFilterList	CreateILobbyUserFilterList();

		int Req_SendToLobby ( byte[] payload, int payloadSize );
		int Req_SendToLobbyUser ( UInt64 userNo, byte[] payload, int payloadSize );
		/// <summary>
		/// Release requests take the listId of a realtime list.
		/// </summary>
		int Req_ReleaseRoomInfoList ( uint listId );
		int Req_ReleaseLobbyUserList ( uint listId );
		/// <summary>
		/// Invites name a room by its uint room number and a user by UInt64. The other-lobby form
		/// also takes the target lobbyId.
		/// </summary>
		int Req_Invite ( uint roomNo, UInt64 userNo, byte[] payload, int payloadSize );
		int Req_Invite ( uint roomNo, UInt64 userNo );
		int Req_InviteToOtherLobbyUser ( uint roomNo, UInt64 userNo, uint lobbyId, byte[] payload, int payloadSize );
		int Req_LeaveLobby ( byte[] payload, int payloadSize, object context );
		int Req_LeaveLobby ( byte[] payload, int payloadSize );
		int Req_LeaveLobby ();
		int Req_GetTotalRoomInfoCount ( IRoomInfoFilterList roomInfoFilterList, object context );
		int Req_GetTotalRoomInfoCount ( IRoomInfoFilterList roomInfoFilterList );
		/// <summary>
		/// The realtime list requests add a listId in front of the fromIndex, count, sort and
		/// filter arguments of the plain list requests.
		/// </summary>
		int Req_RealtimeRoomInfoList ( uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList, object context );
		int Req_RealtimeRoomInfoList ( uint listId, uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList );		
		int Req_GetRoomInfoList ( uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList, object context );
		int Req_GetRoomInfoList ( uint fromIndex, uint count, RoomInfoSort sortFlag, IRoomInfoFilterList roomInfoFilterList );		
		int Req_GetTotalLobbyUserCount ( ILobbyUserFilterList lobbyUserFilterList, object context );
		int Req_GetTotalLobbyUserCount ( ILobbyUserFilterList lobbyUserFilterList );
		int Req_RealtimeLobbyUserList ( uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList, object context );
		int Req_RealtimeLobbyUserList ( uint listId, uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList );		
		int Req_GetLobbyUserList ( uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList, object context );
		int Req_GetLobbyUserList ( uint fromIndex, uint count, LobbyUserSort sortFlag, ILobbyUserFilterList lobbyUserFilterList );
		int Req_GetTicketToCreateRoom ( byte[] payload, int payloadSize, object context );
		int Req_GetTicketToCreateRoom ( byte[] payload, int payloadSize );
		int Req_GetTicketToCreateRoom ();
		int Req_GetTicketToJoinRoom ( uint roomNo, byte[] payload, int payloadSize, object context );
		int Req_GetTicketToJoinRoom ( uint roomNo, byte[] payload, int payloadSize );
		int Req_GetTicketToJoinRoom ( uint roomNo );
		int Req_GetTicketToJoinRoomAuto ( IRoomInfoFilterList roomInfoFilterList, bool matchMaking, byte[] payload, int payloadSize, object context );
		int Req_GetTicketToJoinRoomAuto ( IRoomInfoFilterList roomInfoFilterList, bool matchMaking, byte[] payload, int payloadSize );
		int Req_GetTicketToJoinRoomAuto ( IRoomInfoFilterList roomInfoFilterList, bool matchMaking );		
		/// <summary>
		/// The _Timeout form adds an int createRoomTimeout before the payload. Req_JoinRoom_Timeout
		/// and Req_RestoreRoom_Timeout follow the same shape.
		/// </summary>
		int Req_CreateRoom ( ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, byte[] payload, int payloadSize, object context );
		int Req_CreateRoom ( ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, byte[] payload, int payloadSize );
		int Req_CreateRoom ( ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword );		
		int Req_CreateRoom_Timeout ( ICreateRoomTicket createRoomTicket, string roomTitle, uint maxUsers, string roomPassword, int createRoomTimeout, byte[] payload, int payloadSize, object context );
		int Req_JoinRoom ( IJoinRoomTicket joinRoomTicket, string roomPassword, byte[] payload, int payloadSize, object context );
		int Req_JoinRoom ( IJoinRoomTicket joinRoomTicket, string roomPassword, byte[] payload, int payloadSize );
		int Req_JoinRoom ( IJoinRoomTicket joinRoomTicket, string roomPassword );		
		int Req_JoinRoom_Timeout ( IJoinRoomTicket joinRoomTicket, string roomPassword, int joinRoomTimeout, byte[] payload, int payloadSize, object context );
		int Req_RestoreRoom ( IRestoreRoomTicket restoreRoomTicket, byte[] payload, int payloadSize, object context );
		int Req_RestoreRoom ( IRestoreRoomTicket restoreRoomTicket, byte[] payload, int payloadSize );
		int Req_RestoreRoom ( IRestoreRoomTicket restoreRoomTicket );
		int Req_RestoreRoom_Timeout ( IRestoreRoomTicket restoreRoomTicket, int joinRoomTimeout, byte[] payload, int payloadSize, object context );

		void SetCallback( ILobbyCallback callback );
		void SetData( object data );
		object GetData();

		void SetReqTimeout( int msec );
		void SetReqTimeout();

		void SetAliveInterval( int msec );
		void SetAliveAck ( bool aliveAck );
		void SetAliveTimeout ( int timeout );
		void Disconnect();
		int GetDisconnectReason();
	}

	/// <summary>
	/// A lobby entry with its IP and port. It comes from Ans_GetLobbyInfoList and is the lobbyInfo
	/// argument of every join and restore request on ILobbyManager.
	/// </summary>
	public interface ILobbyInfo
	{
		uint	GetLobbyID();
		string  GetLobbyName();
		Int64   GetChannelGroupId();
		string	GetChannelGroupName();
		uint	GetCurUserCount();
		uint	GetMaxUserCount();
		string	GetIp();
		uint	GetPort();
		void	SetData( object data );
		object	GetData();
	}

	public interface ILobbyList
	{
		ILobby At ( int index );
		int GetCount ();
	}

	public interface ILobbyInfoList
	{
		ILobbyInfo At ( int index );
		int GetCount ();
	}


	/// <summary>
	/// Registered through ILobbyManager.SetCallback. Ans_RestoreLobby also delivers the
	/// IRestoreRoomTicketList.
	/// </summary>
	public interface ILobbyManagerCallback
	{
		void Ans_GetLobbyInfoList( ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context );
		void Ans_JoinLobbyAnonymous( ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context );
		void Ans_JoinLobby( ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context );
		void Ans_RestoreLobby( ILobbyManager lobbyManager, int errorCode, ILobby lobby, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context );
	}

	/// <summary>
	/// Join and restore come in ticket, password and (join only) anonymous forms. The ticket and
	/// password forms identify the user by string userId, and the ticket forms also have overloads
	/// that use a ulong usn. Each form has a _Timeout overload that adds an int timeout before the
	/// payload.
	/// </summary>
	public interface ILobbyManager
	{
		ILobbyList GetMyLobbyList ();
		/// <summary>
		/// The overloads with an Int64 channelGroupId add it after gameNo, and the _Timeout forms
		/// add cdsConnectTimeout before the context.
		/// </summary>
		int Req_GetLobbyInfoList ( string ip, uint port, uint lobbyType, Int64 gameNo, object context );
		int Req_GetLobbyInfoList ( string ip, uint port, uint lobbyType, Int64 gameNo );
		int Req_GetLobbyInfoList_Timeout ( string ip, uint port, uint lobbyType, Int64 gameNo, int cdsConnectTimeout, object context );
		int Req_GetLobbyInfoList ( string ip, uint port, uint lobbyType, Int64 gameNo, Int64 channelGroupId, object context );
		int Req_GetLobbyInfoList ( string ip, uint port, uint lobbyType, Int64 gameNo, Int64 channelGroupId );		
		int Req_GetLobbyInfoList_Timeout ( string ip, uint port, uint lobbyType, Int64 gameNo, Int64 channelGroupId, int cdsConnectTimeout, object context );
		int Req_JoinLobbyAnonymous ( ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context );
		int Req_JoinLobbyAnonymous ( ILobbyInfo lobbyInfo, byte[] payload, int payloadSize );
		int Req_JoinLobbyAnonymous ( ILobbyInfo lobbyInfo );		
		int Req_JoinLobbyAnonymous_Timeout ( ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context );
		int Req_JoinLobbyTicket ( string userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context );
		int Req_JoinLobbyTicket ( string userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize );
		int Req_JoinLobbyTicket ( string userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo );		
		int Req_JoinLobbyTicket_Timeout ( string userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context );
		int Req_JoinLobbyTicket ( ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context );
		int Req_JoinLobbyTicket ( ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize );
		int Req_JoinLobbyTicket ( ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo );		
		int Req_JoinLobbyTicket_Timeout ( ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context );
		int Req_JoinLobbyPassword ( string userId, string password, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context );
		int Req_JoinLobbyPassword ( string userId, string password, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize );
		int Req_JoinLobbyPassword ( string userId, string password, ILobbyInfo lobbyInfo );		
		int Req_JoinLobbyPassword_Timeout ( string userId, string password, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context );
		int Req_RestoreLobbyTicket ( string userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context );
		int Req_RestoreLobbyTicket ( string userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize );
		int Req_RestoreLobbyTicket ( string userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo );		
		int Req_RestoreLobbyTicket_Timeout ( string userId, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context );
		int Req_RestoreLobbyTicket ( ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context );
		int Req_RestoreLobbyTicket ( ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize );
		int Req_RestoreLobbyTicket ( ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo );		
		int Req_RestoreLobbyTicket_Timeout ( ulong usn, byte[] ticket, int ticketSize, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context );
		int Req_RestoreLobbyPassword ( string userId, string password, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize, object context );
		int Req_RestoreLobbyPassword ( string userId, string password, ILobbyInfo lobbyInfo, byte[] payload, int payloadSize );
		int Req_RestoreLobbyPassword ( string userId, string password, ILobbyInfo lobbyInfo );		
		int Req_RestoreLobbyPassword_Timeout ( string userId, string password, ILobbyInfo lobbyInfo, int joinLobbyTimeout, byte[] payload, int payloadSize, object context );
		
		void SetCallback( ILobbyManagerCallback callback );
		void SetData( object data );
		object GetData();

		void SetReqTimeout( int msec );
		void SetReqTimeout();
	}
}
