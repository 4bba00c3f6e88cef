/*
 * Header for a message sent straight to the direct peer. It is just the command byte, so
 * GetHeaderSize is 1 and the payload starts at offset 1 when received.
 */
using System;
using System.IO;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class DirectMsg : Header
	{
		public DirectMsg()
		{
			cmdId = (byte)HPSP_CMDID_DIRECT_MSG;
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
