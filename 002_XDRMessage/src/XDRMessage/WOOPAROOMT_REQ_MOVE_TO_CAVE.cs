/*
 * A request message carrying a request time, unWooparooInsNo, unHabitatInsNo and a habitat mana
 * value, and converting them to and from a binary stream. GetLength, Save and Load handle these
 * four fields in one fixed order. When the sub-message flag is false, the big-endian message ID
 * comes first, and Load throws an XDRException if the ID read is not this class's.
 */
using System.IO;
using System.Net;
using XDR;

public sealed class WOOPAROOMT_REQ_MOVE_TO_CAVE : IMessage
{
	public const int nMsgID = 194891162;
	private bool   bSubMessageFlag;
	
        public ulong   unRequestTime;
        public ushort  unWooparooInsNo; // 이동 시키고자 하는 구파루의 인스턴스 번호
        public ushort  unHabitatInsNo;  // 이동 시키고자 하는 서식지의 인스턴스 번호
        public double  dbHabitatMana;   // 서식지의 마나 충전, 풀일 경우 dbHabitatMana == colHabitat.DB.dbMana
	
	public WOOPAROOMT_REQ_MOVE_TO_CAVE( )
	{
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( )
	{
		return nMsgID;
	}
	
	public override string  GetName( )
	{
		return "WOOPAROOMT_REQ_MOVE_TO_CAVE";
	}
	
	public override int     GetLength( )
	{
		int	nLength = 0;

		// The ID is counted only when Save will write it, so both methods branch on the same flag.
		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		nLength	+= Translator.Serializer.GetULongLength( this.unRequestTime );
		nLength	+= Translator.Serializer.GetUShortLength( this.unWooparooInsNo );
		nLength	+= Translator.Serializer.GetUShortLength( this.unHabitatInsNo );
		nLength	+= Translator.Serializer.GetDoubleLength( this.dbHabitatMana );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream )
	{
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		// The wire order is time, Wooparoo number, habitat number, mana.
		// WOOPAROOMT_REQ_MOVE_TO_HABITAT puts the habitat number before the Wooparoo number, so
		// the two layouts are not interchangeable.
		Translator.Serializer.SaveULong( stream, this.unRequestTime );
		Translator.Serializer.SaveUShort( stream, this.unWooparooInsNo );
		Translator.Serializer.SaveUShort( stream, this.unHabitatInsNo );
		Translator.Serializer.SaveDouble( stream, this.dbHabitatMana );
	}
	
	public override void    Load( BinaryReader stream )
	{
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if( nID != nMsgID ) throw new XDRException( "WOOPAROOMT_REQ_MOVE_TO_CAVE.Load() - Invalid message identifier" );
		}
		// Reads must follow the Save order exactly, since nothing in the stream marks where one
		// field ends.
		this.unRequestTime	= Translator.Serializer.LoadULong( stream );
		this.unWooparooInsNo	= Translator.Serializer.LoadUShort( stream );
		this.unHabitatInsNo	= Translator.Serializer.LoadUShort( stream );
		this.dbHabitatMana	= Translator.Serializer.LoadDouble( stream );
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
