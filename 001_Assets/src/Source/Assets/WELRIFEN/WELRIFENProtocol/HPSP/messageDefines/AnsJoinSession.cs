/*
 * Host's answer to a join request: a command byte followed by the host id, the joining peer's
 * assigned id and an error code. Each number is a big-endian 32-bit value, and
 * HostPeerSessionProvider reads the message with Load.
 */
using System;
using System.IO;
using System.Net;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class AnsJoinSession : Header
	{
		public uint welrifenHostId;
		public uint welrifenYourId;
		public uint errorCode;
		
		public AnsJoinSession()
		{
			cmdId = (byte)HPSP_CMDID_ANS_JOIN_SESSION;
		}
		
		static public UInt32 GetHeaderSize()
		{
			// 1 + 4 + 4 + 4 = 13 bytes on the wire.
			return sizeof(Byte) + sizeof(UInt32) + sizeof(UInt32) + sizeof(UInt32);
		}
		
		public bool Save(WELRIFENMemory welrifenMemory)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write( cmdId );
			// BinaryWriter writes little-endian, so swapping to network order first puts the bytes
			// on the wire big-endian.
			bw.Write( IPAddress.HostToNetworkOrder((int)welrifenHostId) );
			bw.Write( IPAddress.HostToNetworkOrder((int)welrifenYourId) );
			bw.Write( IPAddress.HostToNetworkOrder((int)errorCode) );
			bw.Flush();
			
			// GetBuffer can be longer than the written data, so only ms.Length bytes are passed.
			bool ret = welrifenMemory.Write(ms.GetBuffer(), (uint)ms.Length);
			bw.Close();
			return ret;
		}
		
		public bool Load(BinaryReader binaryReader)
		{
			try
			{
				cmdId = binaryReader.ReadByte();
				welrifenHostId = (uint)IPAddress.NetworkToHostOrder((int)binaryReader.ReadUInt32());
				welrifenYourId = (uint)IPAddress.NetworkToHostOrder((int)binaryReader.ReadUInt32());
				errorCode = (uint)IPAddress.NetworkToHostOrder((int)binaryReader.ReadUInt32());
			}
			catch (System.Exception)
			{
				// A message that is too short throws on read and returns false. Fields read before
				// the failure keep their new values.
				return false;
			}
			return true;
		}
	}
	// @endcond
}
