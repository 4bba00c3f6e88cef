/*
 * Client-side session layer that joins a host through a transport provider and frames user
 * payloads for it. Init creates the transport and registers this object as its callback, and Join
 * starts the connection. The host's join answer, handled in OnRecved, records this peer's id, the
 * host id and the link; Send, Leave and the routing path all depend on these. Outgoing payloads
 * get a one-byte direct header when they are addressed to the direct peer, or a routing header
 * otherwise. Incoming bytes are switched on their first byte and passed on through
 * params_.callback.
 */
using System;

namespace WELRIFEN
{
// @cond InternalIgnorable
	internal class HostPeerSessionProvider : ISessionProvider, ITransportProviderCallback
	{
		// basic variables
		bool					inited_ = false;		// there is true if Init() method is completed
		SessionProviderParams	params_;
		private bool			isHost_ = false;		// identity for checking session role. true is the host, false is a relay
		/// <summary>
		/// Assigned from the host's join answer and stays 0 until then.
		/// </summary>
		private uint			myWelrifenId_;
		/// <summary>
		/// Also taken from the host's join answer.
		/// </summary>
		private uint			hostId_;
		private uint			onSentSeq_;				// sequence number increased of id of onSent with increasing of time sequantially
														// belows can be increased the variable
														//     HostPeerSessionProvider::Send(). each send() call onSentSeq_ is increase.

		private ILink			myLink_;
		/// <summary>
		/// The one peer reachable without routing. After joining it is the host, so sends to
		/// hostId_ go direct.
		/// </summary>
		private PeerInfo		directPeer_;
		private Common.SingletonManager singletonInstance_;

		public HostPeerSessionProvider(Common.SingletonManager singletonInstance)
		{
			singletonInstance_ = singletonInstance;
		}

		
		/// <summary>
		/// A second call fails until Uninit runs. p is kept as params_, and its transportProvider
		/// field is overwritten with a newly created transport.
		/// </summary>
		public bool Init(SessionProviderParams p)
		{
			if (inited_)
				return false;

			if (params_ != null)
				params_ = null;

			params_ = p;

			// Create a transport provider designated by p.ttype_
			params_.transportProvider = TransportProviderFactory.CreateTransportProvider(params_.ttype, singletonInstance_);
			if (params_.transportProvider == null)
			{
				return false;
			}

			TransportProviderParams ttProviderParams = new TransportProviderParams();

			ttProviderParams.callback = this;
			ttProviderParams.fullAddressUrl = params_.fullAddressUrl;
			// The bit with value 4 in the caller's flags turns on transport security.
			ttProviderParams.security = ((params_.flags & 4) == 4) ? true : false;
			ttProviderParams.userContext = null;

			// If the transport fails to initialise, params_ is cleared, so calls that read params_
			// need a new successful Init.
			if (!params_.transportProvider.Init(ttProviderParams))
			{
				params_ = null;
				return false;
			}

			inited_ = true;
			return true;
		}
		
		/// <summary>
		/// inited_ is cleared first, so a repeated Uninit returns false. The uninit event is raised
		/// synchronously before params_ is dropped.
		/// </summary>
		public bool Uninit()
		{
			if (inited_ == false)
				return false;
			inited_ = false;
			
			if (params_ != null)
			{
				params_.transportProvider.Uninit();
				params_.callback.OnUninitCompleted(0, true);
				params_ = null;
			}
			return true;
		}
		
		/// <summary>
		/// Needs a successful Init because it reads params_. A true result only means the connect
		/// was started; the outcome arrives later through OnConnected or the join answer.
		/// </summary>
		public bool Join(string targetAddr)
		{
			return params_.transportProvider.Connect(targetAddr, null);
		}
		
		public bool Leave()
		{
			if (isHost_ == true)
			{
				// host can't leave the session
				return false;
			}
			if (null == myLink_)
			{
				return false;
			}

			// The number is a disconnect reason passed to the transport as is.
			if (!params_.transportProvider.Disconnect(myLink_, 987147))
			{
				return false;
			}

			return true;
		}

		public bool Kick(System.UInt32 player)
		{
			return false;
		}

		public bool Host()
		{
			return false;
		}

		public bool CloseHost()
		{
			return false;
		}

		/// <summary>
		/// Example with myWelrifenId_ 5: id 5 with flag bit 64 is refused. Id UInt32.MaxValue with
		/// bit 32 becomes a routed broadcast and reports true whatever Broadcast returns. An id
		/// equal to the direct peer's goes direct, and any other id is wrapped for routing through
		/// the host.
		/// </summary>
		public bool Send( System.UInt32 id, WELRIFENMemory packet, System.Object context, System.UInt32 flags)
		{
			if (id == myWelrifenId_ && myWelrifenId_ != System.UInt32.MaxValue && (flags & 64u) != 0)
			{
				return false;
			}

			if (id == System.UInt32.MaxValue && (flags & 32u) != 0)
			{
				Broadcast(myWelrifenId_, packet, flags);
				return true;
			}

			if (directPeer_ == null || directPeer_.welrifenId_ != id)
			{
				return SendRoutingReqToHost(id, packet, context, flags);
			}
			return SendDirectMsg(directPeer_.link_, packet, flags);
		}
		
		public System.UInt32 GetId()
		{
			return myWelrifenId_;
		}

		public System.UInt32 GetHostId()
		{
			return hostId_;
		}

		public bool IsHost()
		{
			return isHost_;
		}

		public string GetProviderName()
		{
			return "HostPeer";
		}

		public SessionProviderParams GetParams()
		{
			return params_;
		}

		/// <summary>
		/// Post-increment, so the first call returns 0 and the next returns 1. The counter wraps to
		/// 0 after UInt32.MaxValue because C# arithmetic is unchecked by default.
		/// </summary>
		public uint GetContextNumber()
		{
			return onSentSeq_++;
		}
		
		private bool IsRoutingMsg(System.UInt32 recverId)
		{
			if (myWelrifenId_ == recverId)
				return false;

			return true;
		}
		
		private bool Broadcast(System.UInt32 senderId, WELRIFENMemory packet, System.UInt32 flags)
		{
			return SendRoutingReqToHost(UInt32.MaxValue, packet, null, flags);
		}
		
		/// <summary>
		/// Works only after joining, since myLink_ is the host link. A context number is used up
		/// even if serialising the header then fails.
		/// </summary>
		private bool SendRoutingReqToHost( System.UInt32 recverId, WELRIFENMemory packet, System.Object context, System.UInt32 flags)
		{
			if (isHost_ == true)
			{
				return false;
			}

			if (myLink_ == null)
			{
				return false;
			}

			uint nctx = GetContextNumber();

			RouteMsg routeMsg = new RouteMsg();
			routeMsg.senderId = myWelrifenId_;
			routeMsg.recverId = recverId;
			routeMsg.nctx = nctx;
			routeMsg.flags = flags;
			
			// Writes the 17-byte routing header into packet before it is handed to the transport.
			if (!routeMsg.Save(packet))
			{
				return false;
			}
			if (!params_.transportProvider.Send(myLink_, packet, flags))
			{
				return false;
			}
			return true;
		}
		
		private bool SendDirectMsg(ILink link, WELRIFENMemory msg, System.UInt32 flags)
		{
			DirectMsg directMsg = new DirectMsg();
			if (directMsg.Save(msg) == false)
			{
				return false;
			}
			
			if (params_.transportProvider.Send(link, msg, flags) == false)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Storing the PeerInfo as the link's data lets a link be mapped back to its peer id.
		/// </summary>
		private bool SetDirectLink(uint playerId, ILink link)
		{
			PeerInfo newPeer = new PeerInfo(playerId, link);
			link.SetData(newPeer);
			directPeer_ = newPeer;
			
			return true;
		}

		private void DispatchUserMsg(uint senderId, byte[] payload, uint offset, uint len)
		{
			// The error code is always 0 here. offset and len already skip the session header.
			params_.callback.OnRecved(senderId, 0, payload, (int)offset, (Int32)len);
		}

		public System.UInt32 GetMaxHeaderSizeOfUserMsg()
		{
			// The routing header (17 bytes) is the larger of the two session headers, so it bounds
			// the space reserved for each message.
			return RouteMsg.GetHeaderSize();
		}

		//
		// Callback functions from transport provider
		//

		public void OnInitCompleted(TransportProviderParams p, bool success)
		{
			params_.callback.OnInitCompleted(params_, success);
		}

		public void OnUninitCompleted(TransportProviderParams p)
		{
		}

		/// <summary>
		/// Only failures are reported here. A successful connection is reported once the host's
		/// join answer arrives.
		/// </summary>
		public void OnConnected(ILink link, int errorCode, object context)
		{
			if ( errorCode != 0 )
			{
				params_.callback.OnJoined(UInt32.MaxValue, UInt32.MaxValue, errorCode);
				return;
			}
		}

		public void OnSent(ILink link, int errorCode, int sentBytes)
		{
		}

		public void OnRecved(ILink link, int errorCode, byte[] msg, int len)
		{
			// The first byte of every session message is its Header.cmdId.
			uint sig = (uint)msg[0];
			
			// Dispatch received message
			switch ( sig )
			{
				// routed user message
				case Header.HPSP_CMDID_ROUTE_MSG:
				{
					RouteMsg routeMsg = new RouteMsg();
					System.IO.MemoryStream ms = new System.IO.MemoryStream(msg, 0, len);
					System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
					routeMsg.Load(br);
					
					UInt32 senderId = routeMsg.senderId;
					
					// Example: a 30-byte routed message yields a payload at offset 17 with length
					// 13.
					DispatchUserMsg(senderId, msg, RouteMsg.GetHeaderSize(), (UInt32)len - RouteMsg.GetHeaderSize());
					break;
				}
				// direct user message
				case Header.HPSP_CMDID_DIRECT_MSG:
				{
					// Direct messages carry no sender id, so the sender is taken to be the direct
					// peer. If there is none, the message is dropped.
					if (directPeer_ == null)
						return;

					UInt32 senderId = directPeer_.welrifenId_;
					DispatchUserMsg(senderId, msg, DirectMsg.GetHeaderSize(), (UInt32)len - DirectMsg.GetHeaderSize());
					break;
				}
				// answering session joining
				case Header.HPSP_CMDID_ANS_JOIN_SESSION:
				{
					System.IO.MemoryStream ms = new System.IO.MemoryStream(msg, 0, len);
					System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
					AnsJoinSession ansJoinSession = new AnsJoinSession();
					ansJoinSession.Load(br);
					
					// A nonzero error from the host closes the link and reports the join failure
					// with both ids set to UInt32.MaxValue.
					if (ansJoinSession.errorCode != 0)
					{
						params_.transportProvider.Disconnect(link, 987148);
						params_.callback.OnJoined(UInt32.MaxValue, UInt32.MaxValue, (int)ansJoinSession.errorCode);
						return;
					}
					
					// This state is stored before OnJoined runs, so a handler can already use
					// GetId, GetHostId and Send.
					SetDirectLink(ansJoinSession.welrifenHostId, link);
					myWelrifenId_ = ansJoinSession.welrifenYourId;
					hostId_ = ansJoinSession.welrifenHostId;
					myLink_ = link;

					params_.callback.OnJoined(ansJoinSession.welrifenHostId, ansJoinSession.welrifenYourId, 0);	// session join success
					break;
				}
				case Header.HPSP_CMDID_NOTI_CLOSE_SESSION:
				{
					params_.transportProvider.Disconnect(myLink_, 987159);
					break;
				}
				case Header.HPSP_CMDID_ROUTE_ACK:
				{
					break;
				}
			}
		}

		public void OnAccepted(ILink link, int errorCode)
		{
			// no more thing to do
		}

		/// <summary>
		/// Reports the direct peer (the host) as left whichever link disconnected. Before a
		/// successful join nothing is reported.
		/// </summary>
		public void OnDisconnected(ILink link, int errorCode)
		{
			PeerInfo peerInfo = directPeer_;
			
			if (peerInfo == null)
			{
				return;
			}

			System.UInt32 leftPeer = UInt32.MaxValue;
			leftPeer = peerInfo.welrifenId_;

			params_.callback.OnLeft(leftPeer, errorCode);
		}
	}
	// @endcond
}
