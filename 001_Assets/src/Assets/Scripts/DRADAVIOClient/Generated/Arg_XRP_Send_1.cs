/*
 * Reads and writes a message made of a senderUserNo and a byte list. Save writes an optional
 * 4-byte big-endian message ID, then the number, then an Int32 count and each byte. Load consumes
 * the same sequence and GetLength sums its sizes, so the three must change together.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using XDR;
using System.Collections.Generic;
using XDR.Translator;
using XRPC;

namespace DRADAVIO.Client._XRPCArgs
{
	sealed class Args_XRP_Send_1 : XRPC.IMessage
	{
		public const int nMsgID = 11714762;
		
		private bool bSubMessageFlag;
		public ulong senderUserNo;
		public List<byte>contentData = new List<byte>();
		
		public Args_XRP_Send_1()
		{
			this.bSubMessageFlag = true;
		}
		//method
		public int GetID()
		{
			return Args_XRP_Send_1.nMsgID;
		}
		public override String GetName()
		{
			return "Args_XRP_Send_1";
		}
		
		public override int GetLength()
		{
			int ret = 0;
			if( this.bSubMessageFlag == false )
			{
				ret += Serializer.GetIntLength( Args_XRP_Send_1.nMsgID );
			}
			ret += Serializer.GetULongLength( this.senderUserNo );
			ret += 4;
			foreach( byte item in contentData )
			{
				ret += Serializer.GetByteLength( item );
			}
			return ret;
		}
		public override void Save(BinaryWriter stream)
		{
			if( this.bSubMessageFlag == false )
			{
				stream.Write( IPAddress.HostToNetworkOrder( Args_XRP_Send_1.nMsgID ) );
			}
			Serializer.SaveULong( stream,this.senderUserNo );
			// The count is a 4-byte int converted to big-endian, so a list of 300 bytes is
			// prefixed by 00 00 01 2C.
			stream.Write( IPAddress.HostToNetworkOrder( this.contentData.Count ));
			foreach( byte item in this.contentData )
			{
				Serializer.SaveByte( stream, item );
			}
		}
		public override void Load(BinaryReader stream)
		{
			if( this.bSubMessageFlag == false )
			{
				// The ID is only read when the flag is false; a mismatching ID throws XDRException
				// before any field is touched.
				int _nMsgID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
				if( _nMsgID != Args_XRP_Send_1.nMsgID )
				{
					throw new XDR.XDRException("Args_XRP_Send_1.Load() - Invalid message identifier");
				}
			}
			this.senderUserNo = Serializer.LoadULong( stream);
			this.contentData.Clear();
			int contentData_count = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			// A count of zero or less runs the loop no times and leaves the list empty.
			for(int i = 0; i < contentData_count; i++){
				byte _tmpcontentData = Serializer.LoadByte(stream);
				this.contentData.Add(_tmpcontentData);
			}
		}
		public void SetSubMessageFlag( bool bSubMessageFlag )
		{
			this.bSubMessageFlag = bSubMessageFlag;
		}
		public bool GetSubMessageFlag()
		{
			return this.bSubMessageFlag;
		}
	}
}
