/*
 * Holds a single uint error code. Save puts the 4-byte ID in network byte order ahead of it unless
 * the message is flagged as a sub-message. Load checks that ID and throws XDRException on a
 * mismatch, and GetLength counts the same parts.
 */
using System.IO;
using System.Net;
using XDR;

public sealed class WOOPAROOMT_RES_STAR2_EVOLVE : IMessage
{
	public const int nMsgID = 163673802;
	private bool   bSubMessageFlag;
	
        public uint    unError;
	
	public WOOPAROOMT_RES_STAR2_EVOLVE( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( ) {
		return nMsgID;
	}
	
	public override string  GetName( ) {
		return "WOOPAROOMT_RES_STAR2_EVOLVE";
	}
	
	public override int     GetLength( ) {
		int	nLength = 0;

		// The length and the bytes must agree: both include the ID only when the sub-message flag
		// is false.
		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		nLength	+= Translator.Serializer.GetUIntLength( this.unError );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream ) {
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		Translator.Serializer.SaveUInt( stream, this.unError );
	}
	
	public override void    Load( BinaryReader stream ) {
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if( nID != nMsgID ) throw new XDRException( "WOOPAROOMT_RES_STAR2_EVOLVE.Load() - Invalid message identifier" );
		}
		this.unError	= Translator.Serializer.LoadUInt( stream );
	}
	
	public override void    SetSubMessageFlag( bool bSubMessageFlag ) {
		this.bSubMessageFlag = bSubMessageFlag;
	}

	public override bool    GetSubMessageFlag( ) {
		return this.bSubMessageFlag;
	}
}
