/*
 * Routing header used for every message not sent directly: a command byte, then sender id,
 * receiver id, context number and send flags as big-endian 32-bit values, 17 bytes in all. The
 * receiver id is UInt32.MaxValue for a broadcast. On receipt only senderId is used, to attribute
 * the payload.
 */
using System;
using System.IO;
using System.Net;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class RouteMsg : Header
	{
		public UInt32 senderId;
		public UInt32 recverId;
		public UInt32 nctx;
		public UInt32 flags;
		
		public RouteMsg()
		{
			cmdId = (byte)HPSP_CMDID_ROUTE_MSG;
		}
		
		static public UInt32 GetHeaderSize()
		{
			return sizeof(Byte) + sizeof(UInt32) + sizeof(UInt32) + sizeof(UInt32) + sizeof(UInt32);
		}
		
		public bool Save(WELRIFENMemory welrifenMemory)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write( cmdId );
			bw.Write( IPAddress.HostToNetworkOrder((int)senderId) );
			bw.Write( IPAddress.HostToNetworkOrder((int)recverId) );
			bw.Write( IPAddress.HostToNetworkOrder((int)nctx) );
			bw.Write( IPAddress.HostToNetworkOrder((int)flags) );
			bw.Flush();
			
			return welrifenMemory.Write(ms.GetBuffer(), (uint)ms.Length);
		}
		
		/// <summary>
		/// Read failures, such as a message shorter than 17 bytes, return false instead of
		/// throwing.
		/// </summary>
		public bool Load(BinaryReader binaryReader)
		{
			try
			{
				cmdId = binaryReader.ReadByte();
				senderId = (uint)IPAddress.NetworkToHostOrder((int)binaryReader.ReadUInt32());
				recverId = (uint)IPAddress.NetworkToHostOrder((int)binaryReader.ReadUInt32());
				nctx = (uint)IPAddress.NetworkToHostOrder((int)binaryReader.ReadUInt32());
				flags = (uint)IPAddress.NetworkToHostOrder((int)binaryReader.ReadUInt32());
			}
			catch(System.Exception)
			{
				return false;
			}
			return true;
		}
	}
	// @endcond
}
