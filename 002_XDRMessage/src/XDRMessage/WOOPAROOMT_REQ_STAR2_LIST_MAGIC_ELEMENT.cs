/*
 * Holds only the request time. Save writes the 4-byte message ID in network byte order, unless the
 * sub-message flag is set, and then the time through Translator.Serializer; Load reads them back
 * in the same order, and GetLength adds up the same parts.
 */
using System.IO;
using System.Net;
using XDR;

public sealed class WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT : IMessage
{
	public const int nMsgID = 134200234;
	private bool   bSubMessageFlag;
	
        public ulong   unRequestTime;
	
	public WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( ) {
		return nMsgID;
	}
	
	public override string  GetName( ) {
		return "WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT";
	}
	
	public override int     GetLength( ) {
		int	nLength = 0;

		// The flag has to match on both ends, because a sub-message is written and read without
		// its ID.
		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		nLength	+= Translator.Serializer.GetULongLength( this.unRequestTime );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream ) {
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		Translator.Serializer.SaveULong( stream, this.unRequestTime );
	}
	
	public override void    Load( BinaryReader stream ) {
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			// Rejects any other message's ID.
			if( nID != nMsgID ) throw new XDRException( "WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT.Load() - Invalid message identifier" );
		}
		this.unRequestTime	= Translator.Serializer.LoadULong( stream );
	}
	
	public override void    SetSubMessageFlag( bool bSubMessageFlag ) {
		this.bSubMessageFlag = bSubMessageFlag;
	}

	public override bool    GetSubMessageFlag( ) {
		return this.bSubMessageFlag;
	}
}
