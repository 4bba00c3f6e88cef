/*
 * One-byte notice carrying only its command id; on receiving it, HostPeerSessionProvider
 * disconnects its link to the host. Save writes that byte into the given memory and returns the
 * memory's write result.
 */
using System;
using System.IO;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class NotiCloseSession : Header
	{
		public NotiCloseSession()
		{
			cmdId = (byte)HPSP_CMDID_NOTI_CLOSE_SESSION;
		}
		
		static public UInt32 GetHeaderSize()
		{
			return sizeof(Byte);
		}
		
		public bool Save(WELRIFENMemory welrifenMemory)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write( cmdId );

			bw.Flush();
			
			bool ret = welrifenMemory.Write(ms.GetBuffer(), (uint)ms.Length);
			bw.Close();
			return ret;
		}
	}
	// @endcond
}
