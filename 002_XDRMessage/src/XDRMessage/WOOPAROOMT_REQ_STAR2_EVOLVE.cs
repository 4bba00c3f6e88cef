/*
 * Carries the request time, the instance number of the wooparoo to evolve and the habitat mana as
 * one message. GetLength, Save and Load walk the fields in the same order, and they must stay in
 * step so the written bytes match the length and parse back. Unless the sub-message flag is set,
 * the message starts with its 4-byte ID in network byte order.
 */
using System.IO;
using System.Net;
using XDR;

public sealed class WOOPAROOMT_REQ_STAR2_EVOLVE : IMessage
{
	public const int nMsgID = 163673786;
	private bool   bSubMessageFlag;
	
        public ulong   unRequestTime;
        public ushort  targetinstanceNo; // 성좌 진화시킬 우파루의 인스턴스 번호
        public double  dbHabitatMana; // 서식지의 마나 충전
	
	public WOOPAROOMT_REQ_STAR2_EVOLVE( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( ) {
		return nMsgID;
	}
	
	public override string  GetName( ) {
		return "WOOPAROOMT_REQ_STAR2_EVOLVE";
	}
	
	public override int     GetLength( ) {
		int	nLength = 0;

		// As a sub-message nested in another message, the ID is left out of both the length and
		// the bytes.
		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		nLength	+= Translator.Serializer.GetULongLength( this.unRequestTime );
		nLength	+= Translator.Serializer.GetUShortLength( this.targetinstanceNo );
		nLength	+= Translator.Serializer.GetDoubleLength( this.dbHabitatMana );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream ) {
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		Translator.Serializer.SaveULong( stream, this.unRequestTime );
		Translator.Serializer.SaveUShort( stream, this.targetinstanceNo );
		Translator.Serializer.SaveDouble( stream, this.dbHabitatMana );
	}
	
	public override void    Load( BinaryReader stream ) {
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			// A stream holding another message's ID throws XDRException before any field is read.
			if( nID != nMsgID ) throw new XDRException( "WOOPAROOMT_REQ_STAR2_EVOLVE.Load() - Invalid message identifier" );
		}
		this.unRequestTime	= Translator.Serializer.LoadULong( stream );
		this.targetinstanceNo	= Translator.Serializer.LoadUShort( stream );
		this.dbHabitatMana	= Translator.Serializer.LoadDouble( stream );
	}
	
	public override void    SetSubMessageFlag( bool bSubMessageFlag ) {
		this.bSubMessageFlag = bSubMessageFlag;
	}

	public override bool    GetSubMessageFlag( ) {
		return this.bSubMessageFlag;
	}
}
