/*
 * Per-connection state for a TCP socket: the owner's data object, a per-connect context, the
 * disconnect reason, handshake and security flags, and 16-bit send and receive sequence counters.
 */
using System;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class TCPLink : ILink
	{
		private ITCPSocket			tcpSocket_;
		private System.Object		linkContext_;
		private System.Object		contextPerConnect_;

		private int					disconnectReason_;
		private UInt32				sendSeq_;
		private UInt32				recvSeq_;
		private bool				security_;
		private bool				handshaked_;

		public TCPLink(ITCPSocket tcpSocket)
		{
			tcpSocket_ = tcpSocket;
		}

		public void SetData(System.Object linkContext)
		{
			linkContext_ = linkContext;
		}

		public System.Object GetData()
		{
			return linkContext_;
		}

		public System.String GetLocalAddress()
		{
			return tcpSocket_.GetLocalEndPoint();
		}

		public System.String GetRemoteAddress()
		{
			return tcpSocket_.GetRemoteEndPoint();
		}

		public void SetConnectContext(object context)
		{
			contextPerConnect_ = context;
		}

		public object GetConnectContext()
		{
			return contextPerConnect_;
		}

		public ITCPSocket GetTCPSocket()
		{
			return tcpSocket_;
		}

		public void SetDisconnectReason(System.Int32 reason)
		{
			disconnectReason_ = reason;
		}

		public System.Int32 GetDisconnectReason()
		{
			return disconnectReason_;
		}

		public bool IsHandShaked()
		{
			return handshaked_;
		}

		public void SetHandShaked()
		{
			handshaked_ = true;
		}

		/// <summary>
		/// The key is not stored; this overload only marks the link as both handshaked and secure.
		/// </summary>
		public void SetHandShaked(System.Int32 key)
		{
			handshaked_ = true;
			security_ = true;
		}

		public bool IsSecure()
		{
			return security_;
		}

		public System.UInt16 SendSeq()
		{
			// Returns the counter's low 16 bits and then increments it. The stored counter keeps
			// growing, and the mask makes 65536 come out as 0.
			return (System.UInt16)(sendSeq_++ & 0xFFFF);
		}

		/// <summary>
		/// Accepts only the exact expected number. On a match the expectation advances modulo
		/// 65536: for example 0xFFFF is accepted and the next expected value is 0. A mismatch
		/// changes nothing.
		/// </summary>
		public bool recvSeq(System.UInt32 recvSeq)
		{
			if (recvSeq == recvSeq_)
			{
				recvSeq_++;
				recvSeq_ = recvSeq_ & 0xFFFF;
				return true;
			}
			else
			{
				return false; // seq not matched
			}
		}
	}
	// @endcond
}
