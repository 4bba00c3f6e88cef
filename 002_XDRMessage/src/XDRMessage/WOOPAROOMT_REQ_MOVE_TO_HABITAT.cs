/*
 * A request message with a request time, unHabitatInsNo and unWooparooInsNo, converted to and from
 * a binary stream. GetLength, Save and Load handle the fields in that order. The big-endian
 * message ID leads unless the sub-message flag is set, and Load throws an XDRException on a
 * different ID.
 */
using System.IO;
using System.Net;
using XDR;

public sealed class WOOPAROOMT_REQ_MOVE_TO_HABITAT : IMessage
{
	public const int nMsgID = 106932970;
	private bool   bSubMessageFlag;
	
        public ulong   unRequestTime;
        public ushort  unHabitatInsNo;  // 이동 시키고자 하는 서식지의 인스턴스 번호
        public ushort  unWooparooInsNo; // 이동 시키고자 하는 구파루의 인스턴스 번호
	
	public WOOPAROOMT_REQ_MOVE_TO_HABITAT( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( )
	{
		return nMsgID;
	}
	
	public override string  GetName( )
	{
		return "WOOPAROOMT_REQ_MOVE_TO_HABITAT";
	}
	
	public override int     GetLength( )
	{
		int	nLength = 0;

		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		nLength	+= Translator.Serializer.GetULongLength( this.unRequestTime );
		nLength	+= Translator.Serializer.GetUShortLength( this.unHabitatInsNo );
		nLength	+= Translator.Serializer.GetUShortLength( this.unWooparooInsNo );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream )
	{
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		// The habitat number is written before the Wooparoo number, the reverse of
		// WOOPAROOMT_REQ_MOVE_TO_CAVE. Load reads them in this same order.
		Translator.Serializer.SaveULong( stream, this.unRequestTime );
		Translator.Serializer.SaveUShort( stream, this.unHabitatInsNo );
		Translator.Serializer.SaveUShort( stream, this.unWooparooInsNo );
	}
	
	public override void    Load( BinaryReader stream ) {
		// With the flag set no ID is read, so Load cannot tell this message from another one with
		// the same field layout.
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if( nID != nMsgID ) throw new XDRException( "WOOPAROOMT_REQ_MOVE_TO_HABITAT.Load() - Invalid message identifier" );
		}
		// The ID check above runs before any assignment, so a mismatched message leaves all three
		// fields unchanged.
		this.unRequestTime	= Translator.Serializer.LoadULong( stream );
		this.unHabitatInsNo	= Translator.Serializer.LoadUShort( stream );
		this.unWooparooInsNo	= Translator.Serializer.LoadUShort( stream );
	}
	
	public override void    SetSubMessageFlag( bool bSubMessageFlag )
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}

	public override bool    GetSubMessageFlag( )
	{
		return this.bSubMessageFlag;
	}
}
