/*
 * A request message carrying a request time and three habitat mana values as doubles, converted to
 * and from a binary stream. GetLength, Save and Load all use the order unRequestTime,
 * dbStarHabitatMana, dbHabitatMana1, dbHabitatMana2. The big-endian ID leads unless the
 * sub-message flag is set, and Load throws an XDRException if the ID read is different.
 */
using System.IO;
using System.Net;
using XDR;

public sealed class WOOPAROOMT_REQ_WOOPAROO_EVOLVE_END : IMessage
{
	public const int nMsgID = 197696954;
	private bool   bSubMessageFlag;
	
        public ulong   unRequestTime;
        /// <summary>
        /// The three doubles share one type, so swapping any two in Save or Load would still read
        /// without error but put the values in the wrong fields.
        /// </summary>
        public double  dbStarHabitatMana;
        public double  dbHabitatMana1;  // 네트웍 결과에 따른 서식지의 마나 충전, 클라이언트는 마나 충전을 여기의 값을 근거로 해서 한다.
        public double  dbHabitatMana2;
	
	public WOOPAROOMT_REQ_WOOPAROO_EVOLVE_END( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( ) {
		return nMsgID;
	}
	
	public override string  GetName( ) {
		return "WOOPAROOMT_REQ_WOOPAROO_EVOLVE_END";
	}
	
	public override int     GetLength( ) {
		int	nLength = 0;

		// The header is counted only on the branch where Save writes it.
		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		nLength	+= Translator.Serializer.GetULongLength( this.unRequestTime );
		nLength	+= Translator.Serializer.GetDoubleLength( this.dbStarHabitatMana );
		nLength	+= Translator.Serializer.GetDoubleLength( this.dbHabitatMana1 );
		nLength	+= Translator.Serializer.GetDoubleLength( this.dbHabitatMana2 );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream ) {
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		Translator.Serializer.SaveULong( stream, this.unRequestTime );
		Translator.Serializer.SaveDouble( stream, this.dbStarHabitatMana );
		Translator.Serializer.SaveDouble( stream, this.dbHabitatMana1 );
		Translator.Serializer.SaveDouble( stream, this.dbHabitatMana2 );
	}
	
	/// <summary>
	/// The ID check runs before any field is touched, so on a mismatch the existing field values
	/// stay as they were.
	/// </summary>
	public override void    Load( BinaryReader stream ) {
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if( nID != nMsgID ) throw new XDRException( "WOOPAROOMT_REQ_WOOPAROO_EVOLVE_END.Load() - Invalid message identifier" );
		}
		this.unRequestTime	= Translator.Serializer.LoadULong( stream );
		this.dbStarHabitatMana	= Translator.Serializer.LoadDouble( stream );
		this.dbHabitatMana1	= Translator.Serializer.LoadDouble( stream );
		this.dbHabitatMana2	= Translator.Serializer.LoadDouble( stream );
	}
	
	public override void    SetSubMessageFlag( bool bSubMessageFlag ) {
		this.bSubMessageFlag = bSubMessageFlag;
	}

	public override bool    GetSubMessageFlag( ) {
		return this.bSubMessageFlag;
	}
}
