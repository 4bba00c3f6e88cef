/*
 * Declares the contracts for a layered networking stack. IPeer is the top layer that applications
 * drive: it sends bytes, joins and leaves sessions, and reports events either to a registered
 * callback or through polling. Under it, an ISessionProvider handles session roles such as host,
 * player ids and kicks, and an ITransportProvider handles raw links, which appear as ILink
 * objects. Each provider has a matching callback interface for its completions and notices.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace WELRIFEN
{
	/// <summary>
	/// EVTID_INITIALIZED through EVTID_SYSTEM take the values 0 to 7 by implicit numbering, and
	/// EVTID_USER is set apart at 10000.
	/// </summary>
	enum EventID
	{
		EVTID_INITIALIZED = 0,
		EVTID_UNINITIALIZED,
		EVTID_RECEIVED,
		EVTID_SENT,
		EVTID_JOINED,
		EVTID_LEFT,
		EVTID_CHANGED_HOST,
		EVTID_SYSTEM, 
		EVTID_USER = 10000
	};
	
	interface IEventHandler
	{
		void EventHandler ( IPeer peer, EventID eventID, Event evt, System.Object context );
	}

	interface Event
	{
		EventID GetEvtId ();
	}

	enum PlugInReturnType
	{
		HOOK_PASS = 0,
		HOOK_RETURN = 1
	}

	/// <summary>
	/// Has the same parameter list as IEventHandler.EventHandler, so a handler's method can be
	/// bound to this delegate and passed to SetEventCallBack.
	/// </summary>
	delegate void OnWelrifenEvent ( IPeer peer, EventID eventID, Event evt, Object context );

	interface IPeer
	{
		void SetEventCallBack ( OnWelrifenEvent callback, System.Object context );
		
		void SetPoll ();
		bool IsPoll ();
		Event PollEvent ();
		
		bool QueueUserEvent ( int userEventId, System.Object context );
		bool Send ( uint targetId, byte[] msg, System.Object context, uint flags );
		
		SessionType GetSessionProviderType ();
		TransportType GetTransportProviderType ();
		
		uint GetId ();
		uint GetHostId ();

		bool JoinSession ( string fullAddressUrl, int flags );
		bool LeaveSession ();
		
		/// <summary>
		/// Hooks are registered under a string name, and UnhookEventCallback removes one by that
		/// same name.
		/// </summary>
		void HookEventCallback ( PlugIn.PeerHookEventHandler callback, String hookName, System.Object hookContext );
		bool UnhookEventCallback ( String hookName );
	}

	enum SessionType
	{
		ServerClient = 0,
		HostPeer = 0

	}

	enum TransportType
	{
		XTCP = 0
	}

	interface ISessionProvider
	{
		bool Init ( SessionProviderParams p );
		bool Uninit ();
		
		bool Join ( String targetAddr );
		bool Leave ();
		bool Kick ( uint player );
		
		bool Host ();
		bool CloseHost ();
		
		/// <summary>
		/// Unlike IPeer.Send, which takes a byte[], both provider layers send a WELRIFENMemory, and
		/// each reports its own GetMaxHeaderSizeOfUserMsg.
		/// </summary>
		bool Send ( uint id, WELRIFENMemory pakcet, Object context, uint flags );
		
		uint GetId ();
		uint GetHostId ();
		bool IsHost ();
		
		uint GetMaxHeaderSizeOfUserMsg ();
		
		String GetProviderName ();
		SessionProviderParams GetParams ();
	}

	interface ISessionProviderCallback
	{
		void OnInitCompleted( SessionProviderParams p, bool success );
		void OnUninitCompleted( int errorCode, bool success );
		void OnJoined( uint host, uint player, int errorCode );
		void OnLeft( uint player, int errorCode );
		/// <summary>
		/// The session-level OnSent hands back the packet buffer with an offset, a length and the
		/// caller's context, while the transport-level OnSent reports only a sentBytes count.
		/// </summary>
		void OnSent( uint player, int errorCode, byte[] packet, int offset, int len, Object context );
		void OnRecved( uint player, int errorCode, byte[] msg, int offset, int len );
		void OnChangedHost( uint oldHost, uint newHost );
	}

	interface ITransportProvider
	{
		bool Init ( TransportProviderParams p );
		bool Uninit ();

		bool Connect ( String addr, Object context );
		bool Disconnect ( ILink link, int reason );

		// コネクションに紐付いたメッセージを送る
		bool Send( ILink link, WELRIFENMemory msg, uint flags );
		
		String GetProviderName ();
		TransportProviderParams GetParams ();
		
		uint GetMaxHeaderSizeOfUserMsg();
	}

	interface ITransportProviderCallback
	{
		void OnInitCompleted( TransportProviderParams p, bool success );
		void OnUninitCompleted ( TransportProviderParams p );
		void OnConnected( ILink link, int errorCode, Object context );
		// 送信完了時に通知
		void OnSent( ILink link, int errorCode, int sentBytes );
		// トランスポートからデータを受信した際に通知
		void OnRecved( ILink link, int errorCode, byte[] msg, int len );
		void OnAccepted ( ILink link, int errorCode );		
		void OnDisconnected( ILink link, int errorCode );
	}

	// リンク
	interface ILink
	{
		// リンクに関連付けするデータを登録
		void SetData ( System.Object data );
		System.Object GetData ();
		
		// リンクの詳細情報を取得(IP, Portなど)
		String GetLocalAddress ();
		String GetRemoteAddress ();
	}
}
