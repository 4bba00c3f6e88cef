/*
 * Serializes a message made of a usn and a byte list, optionally preceded by nMsgID. Save writes
 * the fields in the order Load reads them, and GetLength sums a size term for each piece Save
 * writes. All three consult bSubMessageFlag the same way, so writer and reader must agree on it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using XDR;
using System.Collections.Generic;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
	sealed class Args_XRC_LeaveRoomUser_1 : IMessage
	{
		public const int nMsgID = 123485914;
		
		
		private bool bSubMessageFlag;
		public ulong usn;
		public List<byte>contentData = new List<byte>();
		
		public Args_XRC_LeaveRoomUser_1()
		{
			this.bSubMessageFlag = true;
		}
		//method
		public override int GetID()
		{
			return Args_XRC_LeaveRoomUser_1.nMsgID;
		}
		public override String GetName()
		{
			return "Args_XRC_LeaveRoomUser_1";
		}
		
		public override int GetLength()
		{
			int ret = 0;
			if( this.bSubMessageFlag == false )
			{
				ret += Serializer.GetIntLength( Args_XRC_LeaveRoomUser_1.nMsgID );
			}
			ret += Serializer.GetULongLength( this.usn );
			// Four bytes for the count that stream.Write emits as an Int32. For a usn and two
			// content bytes, the total is GetULongLength(usn) + 4 + two GetByteLength terms.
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
				stream.Write( IPAddress.HostToNetworkOrder( Args_XRC_LeaveRoomUser_1.nMsgID ) );
			}
			Serializer.SaveULong( stream,this.usn );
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
				// Checked only when the flag is false: the ID is read in network order, and any
				// other value throws XDRException.
				int _nMsgID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
				if( _nMsgID != Args_XRC_LeaveRoomUser_1.nMsgID )
				{
					throw new XDR.XDRException("Args_XRC_LeaveRoomUser_1.Load() - Invalid message identifier");
				}
			}
			this.usn = Serializer.LoadULong( stream);
			this.contentData.Clear();
			int contentData_count = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			for(int i = 0; i < contentData_count; i++){
				byte _tmpcontentData = Serializer.LoadByte(stream);
				this.contentData.Add(_tmpcontentData);
			}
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
