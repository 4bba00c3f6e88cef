namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class Peer : IPeer
	{
		private SessionType	stype_;
		private TransportType	ttype_;

		private ISessionProvider sessionprovider_;
		private EventGateway eventGateway_ = new EventGateway();

		/**
		 * Constructor
		 * Create a session with specified providers.
		 **/
		public Peer(SessionType stype, TransportType ttype, Common.SingletonManager singletonInstance)
		{
			// The factory returns null for every type except ServerClient; Send checks for this
			// case.
			stype_ = stype;
			ttype_ = ttype;
			
			// choose a provider of session through sesssion type & choose one of transports
			sessionprovider_ = SessionProviderFactory.CreateSessionProvider(stype_, singletonInstance);
		}

		/**
		 * SetEventCallBack()
		 * Mode: callback
		 **/ 
		public void SetEventCallBack(OnWelrifenEvent callback, System.Object context)
		{
			eventGateway_.SetEventCallback(this, callback, context);
		}

		/**
		 * SetPoll()
		 * Mode: Polling
		 **/ 
		public void SetPoll()
		{
			eventGateway_.SetPoll(this);
		}

		/**
		 * IsPoll()
		 **/ 
		public bool IsPoll()
		{
			return eventGateway_.IsPoll();
		}

		public System.UInt32 GetId()
		{
			return sessionprovider_.GetId();
		}

		public System.UInt32 GetHostId()
		{
			return sessionprovider_.GetHostId();
		}

		public Event PollEvent()
		{
			return eventGateway_.PollEvent();
		}

		public bool QueueUserEvent(int userEventId, System.Object context)
		{
			return true;
		}

		public bool Send(System.UInt32 targetId, byte[] msg, System.Object context, System.UInt32 flags)
		{
			if (sessionprovider_ == null || sessionprovider_.GetParams() == null || sessionprovider_.GetParams().transportProvider == null)
				return false;

			System.UInt32 transportHeaderSize = sessionprovider_.GetParams().transportProvider.GetMaxHeaderSizeOfUserMsg();
			System.UInt32 sessionHeaderSize = sessionprovider_.GetMaxHeaderSizeOfUserMsg();

			// command byte
			System.UInt32 commandSize = sizeof(System.Byte);
			// Example: a 100-byte msg with the 17-byte route header and 1 command byte needs 118
			// bytes plus the transport header.
			System.UInt32 capacity = (System.UInt32)msg.Length + transportHeaderSize + sessionHeaderSize + commandSize;

			WELRIFENMemory payload = new WELRIFENMemory(capacity);
			payload.Write(msg, (uint)(msg.Length));

			// Flag bit 16 marks a command message. The receiving gateway passes it to hooks only,
			// never to the user callback.
			if ( (flags & 16u) != 0 )
			{
				payload.WriteByte(1);	// 1 means user defined command message. So It will invoke plugin of the command. 
			}
			else
			{
				payload.WriteByte(0);	// 0 means user defined message without command
			}

			// The session provider adds its own header and chooses direct or routed delivery.
			bool ret = sessionprovider_.Send(targetId, payload, context, flags);

			return ret;
		}

		public SessionType GetSessionProviderType()
		{
			return stype_;
		}

		public TransportType GetTransportProviderType()
		{
			return ttype_;
		}

		/// <summary>
		/// The address must name, through p, the same transport as this peer; otherwise it fails
		/// before Init.
		/// </summary>
		public bool JoinSession(string fullAddressUrl, System.Int32 flags) // p=Tcp&a=127.0.0.1&port=30000
		{
			WELRIFENAddress welrifenAddress = new WELRIFENAddress(fullAddressUrl);
			string transportType = welrifenAddress.GetValue("p");

			if (transportType == null)
				return false;

			if (transportType != WELRIFENAddress.GetTransportTypeString(GetTransportProviderType()))
				return false;

			SessionProviderParams p = new SessionProviderParams();

			p.fullAddressUrl = fullAddressUrl;
			p.transportProvider = null;
			p.initWelrifenId = System.UInt32.MaxValue;
			p.callback = eventGateway_;
			p.isHost = false;			// not used because is always false1
			p.autoHostMigration = false;	// not used because host peer can't change.
			p.notifyInOutAll = false;	// not used because peer can't update peer list
			p.flags = flags;
			p.ttype = ttype_;

			// Init()
			if (sessionprovider_.Init(p) == false)
			{
				// A failed Init leaves the provider uninitialised, so JoinSession may be called
				// again.
				p = null;
				return false;
			}

			// join session
			if (sessionprovider_.Join(fullAddressUrl) == false)
			{
				// A failed Join leaves the provider inited, so call LeaveSession before retrying
				// or Init will refuse.
				return false;
			}
			return true;
		}

		public bool LeaveSession()
		{
			bool ret = true;

			// Uninit still runs when Leave fails, so a peer that never joined is still torn down.
			if (sessionprovider_.Leave() == false)
			{
				ret = false;
			}

			// Uninit()
			// If uninit fail, the socket shutdown be failed. If call Init() later with same socket, Init() will be fail.
			// So remove user session and try process it again.
			if (sessionprovider_.Uninit() == false)
			{
				ret = false;
			}
			
			return ret;
		}

		public void HookEventCallback(PlugIn.PeerHookEventHandler callback, System.String hookName, System.Object context)
		{
			eventGateway_.HookEventCallback(callback, hookName, context);
		}

		public bool UnhookEventCallback(System.String hookName)
		{
			return eventGateway_.UnhookEventCallback(hookName);
		}

	}
	// @endcond
}
