/*
 * Serializes the description of a user joining a room: usn, userId, nick, age, gender, welrifenId,
 * avatarId, a p2pSession flag, peerIP and a trailing byte list. Strings are encoded as UTF-8
 * through Serializer, and numbers go through its typed Save and Load helpers. The byte list
 * travels as a big-endian Int32 count followed by the bytes. GetLength, Save and Load walk the
 * fields in one fixed order and must stay aligned, because Load reads by position with no field
 * tags to resync on.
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
	sealed class Args_XRC_JoinRoomUser_1 : IMessage
	{
		public const int nMsgID = 93273882;
		
		
		
		private bool bSubMessageFlag;
		public ulong usn;
		public string userId;
		public string nick;
		public byte age;
		public byte gender;
		public uint welrifenId;
		public string avatarId;
		public bool p2pSession;
		public string peerIP;
		public List<byte>contentData = new List<byte>();
		
		public Args_XRC_JoinRoomUser_1()
		{
			// Defaults to sub-message mode, in which no nMsgID header is written, read or counted
			// in GetLength.
			this.bSubMessageFlag = true;
		}
		//method
		public override int GetID()
		{
			return Args_XRC_JoinRoomUser_1.nMsgID;
		}
		public override String GetName()
		{
			return "Args_XRC_JoinRoomUser_1";
		}
		
		public override int GetLength()
		{
			int ret = 0;
			if( this.bSubMessageFlag == false )
			{
				ret += Serializer.GetIntLength( Args_XRC_JoinRoomUser_1.nMsgID );
			}
			ret += Serializer.GetULongLength( this.usn );
			// String sizes come from the UTF-8 encoding of the text, so non-ASCII ids or nicks
			// take more bytes than characters; "é" alone is two bytes. The exact count is left to
			// Serializer.GetStringLength.
			ret += Serializer.GetStringLength( this.userId, "utf-8" );
			ret += Serializer.GetStringLength( this.nick, "utf-8" );
			ret += Serializer.GetByteLength( this.age );
			ret += Serializer.GetByteLength( this.gender );
			ret += Serializer.GetUIntLength( this.welrifenId );
			ret += Serializer.GetStringLength( this.avatarId, "utf-8" );
			ret += Serializer.GetBooleanLength( this.p2pSession );
			ret += Serializer.GetStringLength( this.peerIP, "utf-8" );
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
				stream.Write( IPAddress.HostToNetworkOrder( Args_XRC_JoinRoomUser_1.nMsgID ) );
			}
			// The write order here is the wire layout: Load reads usn first and peerIP last.
			// Moving a line in one method without the other shifts every later field.
			Serializer.SaveULong( stream,this.usn );
			Serializer.SaveString( stream, this.userId, "utf-8" );
			Serializer.SaveString( stream, this.nick, "utf-8" );
			Serializer.SaveByte( stream,this.age );
			Serializer.SaveByte( stream,this.gender );
			Serializer.SaveUInt( stream,this.welrifenId );
			Serializer.SaveString( stream, this.avatarId, "utf-8" );
			Serializer.SaveBoolean( stream,this.p2pSession );
			Serializer.SaveString( stream, this.peerIP, "utf-8" );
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
				int _nMsgID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
				// A wrong ID throws XDRException before usn is read, so no field of this instance
				// is overwritten.
				if( _nMsgID != Args_XRC_JoinRoomUser_1.nMsgID )
				{
					throw new XDR.XDRException("Args_XRC_JoinRoomUser_1.Load() - Invalid message identifier");
				}
			}
			this.usn = Serializer.LoadULong( stream);
			this.userId = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
			this.nick = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
			this.age = Serializer.LoadByte( stream);
			this.gender = Serializer.LoadByte( stream);
			this.welrifenId = Serializer.LoadUInt( stream);
			this.avatarId = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
			this.p2pSession = Serializer.LoadBoolean( stream);
			this.peerIP = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
			this.contentData.Clear();
			// The count comes from ReadInt32 converted from network order; if it is zero or
			// negative, no bytes are read and contentData ends empty.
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
