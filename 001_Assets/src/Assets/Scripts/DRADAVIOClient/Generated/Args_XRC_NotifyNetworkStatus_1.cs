/*
 * Serializes two lists: userNoList of ulong and networkStatusList of int. Each list is written as
 * its own big-endian Int32 count followed by its items, with the user list first. Load reads the
 * lists back in the same order. Because each list carries its own count, Load rebuilds them
 * separately and keeps whatever lengths were written.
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
	sealed class Args_XRC_NotifyNetworkStatus_1 : IMessage
	{
		public const int nMsgID = 142170282;
		
		private bool bSubMessageFlag;
		public List<ulong>userNoList = new List<ulong>();
		public List<int>networkStatusList = new List<int>();
		
		public Args_XRC_NotifyNetworkStatus_1()
		{
			this.bSubMessageFlag = true;
		}
		//method
		public override int GetID()
		{
			return Args_XRC_NotifyNetworkStatus_1.nMsgID;
		}
		public override String GetName()
		{
			return "Args_XRC_NotifyNetworkStatus_1";
		}
		
		public override int GetLength()
		{
			int ret = 0;
			if( this.bSubMessageFlag == false )
			{
				ret += Serializer.GetIntLength( Args_XRC_NotifyNetworkStatus_1.nMsgID );
			}
			// Each list contributes 4 bytes for its count plus its items. Two users and two
			// statuses give 4 + 2×GetULongLength + 4 + 2×GetIntLength.
			ret += 4;
			foreach( ulong item in userNoList )
			{
				ret += Serializer.GetULongLength( item );
			}
			ret += 4;
			foreach( int item in networkStatusList )
			{
				ret += Serializer.GetIntLength( item );
			}
			return ret;
		}
		public override void Save(BinaryWriter stream)
		{
			if( this.bSubMessageFlag == false )
			{
				stream.Write( IPAddress.HostToNetworkOrder( Args_XRC_NotifyNetworkStatus_1.nMsgID ) );
			}
			
			// The user count precedes its entries, and the status count comes only after all user
			// entries. Load must therefore finish the first list before reading the second count.
			stream.Write( IPAddress.HostToNetworkOrder( this.userNoList.Count ));
			foreach( ulong item in this.userNoList )
			{
				Serializer.SaveULong( stream, item );
			}
			stream.Write( IPAddress.HostToNetworkOrder( this.networkStatusList.Count ));
			foreach( int item in this.networkStatusList )
			{
				Serializer.SaveInt( stream, item );
			}
		}
		public override void Load(BinaryReader stream)
		{
			if( this.bSubMessageFlag == false )
			{
				int _nMsgID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
				if( _nMsgID != Args_XRC_NotifyNetworkStatus_1.nMsgID )
				{
					throw new XDR.XDRException("Args_XRC_NotifyNetworkStatus_1.Load() - Invalid message identifier");
				}
			}
			this.userNoList.Clear();
			int userNoList_count = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			for(int i = 0; i < userNoList_count; i++){
				ulong _tmpuserNoList = Serializer.LoadULong(stream);
				this.userNoList.Add(_tmpuserNoList);
			}
			this.networkStatusList.Clear();
			// A zero or negative count skips the loop and leaves networkStatusList empty. The list
			// was cleared just above, so old statuses are not kept.
			int networkStatusList_count = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			for(int i = 0; i < networkStatusList_count; i++){
				int _tmpnetworkStatusList = Serializer.LoadInt(stream);
				this.networkStatusList.Add(_tmpnetworkStatusList);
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
