/*
 * Holds an error code and a map from stone number to owned count. On the wire come the optional
 * ID, the error code, a 4-byte entry count in network byte order, and then each key and value as
 * ushorts through Translator.Serializer. GetLength, Save and Load all keep that order.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;

public sealed class WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT : IMessage
{
	public const int nMsgID = 134200250;
	private bool   bSubMessageFlag;
	
        public uint    unError;
        public Dictionary< ushort, ushort > counts = new Dictionary< ushort, ushort > (); // 속성석 번호 -> 보유 수
	
	public WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( ) {
		return nMsgID;
	}
	
	public override string  GetName( ) {
		return "WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT";
	}
	
	public override int     GetLength( ) {
		int	nLength = 0;

		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		nLength	+= Translator.Serializer.GetUIntLength( this.unError );
		nLength	+= 4;
		// Each entry costs two ushort lengths, so 3 entries add 3 × 2 ushort lengths after the 4
		// bytes of the count.
		nLength	+= this.counts.Count * ( Translator.Serializer.GetUShortLength( 0 ) * 2 );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream ) {
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		Translator.Serializer.SaveUInt( stream, this.unError );
		stream.Write( IPAddress.HostToNetworkOrder(this.counts.Count) );
		foreach( KeyValuePair< ushort, ushort > count in this.counts ) {
			Translator.Serializer.SaveUShort( stream, count.Key );
			Translator.Serializer.SaveUShort( stream, count.Value );
		}
	}
	
	public override void    Load( BinaryReader stream ) {
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if( nID != nMsgID ) throw new XDRException( "WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT.Load() - Invalid message identifier" );
		}
		this.unError	= Translator.Serializer.LoadUInt( stream );
		// Clears first, so reloading a reused message keeps no entries from an earlier load.
		this.counts.Clear();
		int nCount	= IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for( int i=0; i<nCount; i++ ) {
			ushort unStoneNo	= Translator.Serializer.LoadUShort( stream );
			// A repeated key overwrites the earlier value, and a count of zero or below reads no
			// entries.
			this.counts[unStoneNo]	= Translator.Serializer.LoadUShort( stream );
		}
	}
	
	public override void    SetSubMessageFlag( bool bSubMessageFlag ) {
		this.bSubMessageFlag = bSubMessageFlag;
	}

	public override bool    GetSubMessageFlag( ) {
		return this.bSubMessageFlag;
	}
}
