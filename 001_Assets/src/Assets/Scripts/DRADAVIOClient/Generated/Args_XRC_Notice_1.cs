/*
 * Serializes a message holding a single UTF-8 string, noticeMsg, with a big-endian nMsgID in front
 * when bSubMessageFlag is false. GetLength, Save and Load each branch on that flag, so writing and
 * reading must use the same setting.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using XDR;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
	sealed class Args_XRC_Notice_1 : IMessage
	{
		public const int nMsgID = 212672138;
		
		
		
		private bool bSubMessageFlag;
		public string noticeMsg;
		
		public Args_XRC_Notice_1()
		{
			this.bSubMessageFlag = true;
		}
		//method
		public override int GetID()
		{
			return Args_XRC_Notice_1.nMsgID;
		}
		public override String GetName()
		{
			return "Args_XRC_Notice_1";
		}
		
		public override int GetLength()
		{
			int ret = 0;
			if( this.bSubMessageFlag == false )
			{
				ret += Serializer.GetIntLength( Args_XRC_Notice_1.nMsgID );
			}
			// There is no count term here; the string's own length handling is left to
			// Serializer.GetStringLength and SaveString.
			ret += Serializer.GetStringLength( this.noticeMsg, "utf-8" );
			return ret;
		}
		public override void Save(BinaryWriter stream)
		{
			if( this.bSubMessageFlag == false )
			{
				stream.Write( IPAddress.HostToNetworkOrder( Args_XRC_Notice_1.nMsgID ) );
			}
			Serializer.SaveString( stream, this.noticeMsg, "utf-8" );
		}
		public override void Load(BinaryReader stream)
		{
			if( this.bSubMessageFlag == false )
			{
				// The ID is read only outside sub-message mode. On a mismatch, XDRException is
				// thrown and noticeMsg keeps its old value.
				int _nMsgID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
				if( _nMsgID != Args_XRC_Notice_1.nMsgID )
				{
					throw new XDR.XDRException("Args_XRC_Notice_1.Load() - Invalid message identifier");
				}
			}
			this.noticeMsg = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
		}
		public override void SetSubMessageFlag( bool bSubMessageFlag )
		{
			this.bSubMessageFlag = bSubMessageFlag;
		}
		public override bool GetSubMessageFlag()
		{
			return this.bSubMessageFlag;
		}
	}
}
