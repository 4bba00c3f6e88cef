/*
 * Acknowledgement for a routed message: a command byte, the context number being acknowledged and
 * an error code. It is 9 bytes, with both numbers in big-endian order. HostPeerSessionProvider
 * accepts this command but takes no action on it.
 */
using System;
using System.IO;
using System.Net;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class RouteAck : Header
	{
		public uint nctx;
		public uint errorCode;
		
		public RouteAck()
		{
			cmdId = (byte)HPSP_CMDID_ROUTE_ACK;
		}
		
		static public UInt32 GetHeaderSize()
		{
			return sizeof(Byte) + sizeof(UInt32) + sizeof(UInt32);
		}
		
		public bool Save(WELRIFENMemory welrifenMemory)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write( cmdId );
			bw.Write( IPAddress.HostToNetworkOrder((int)nctx) );
			bw.Write( IPAddress.HostToNetworkOrder((int)errorCode) );
			bw.Flush();
			
			bool ret = welrifenMemory.Write(ms.GetBuffer(), (uint)ms.Length);
			bw.Close();
			return ret;
		}
	}
	// @endcond
}
