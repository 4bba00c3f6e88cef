/*
 * Holds one gacha prize entry (day, item type and serial, rate, mark) and converts it to and from
 * a binary stream. GetLength, Save and Load handle the fields in the same order. Gacha builds its
 * prizeList from these entries. With the sub-message flag false, the stream carries the big-endian
 * ID first, and Load throws an XDRException when that ID does not match.
 */
using System.IO;
using System.Net;
using XDR;

public sealed class Master_Gacha : IMessage
{
	public const int nMsgID = 268071210;
	private bool   bSubMessageFlag;
	
	public byte 	dayOfWeek;		// 0:월  1:화  2:수   3:목   4:금   5:토   6:일
	public ushort 	itemTypeNo;
	public ushort 	itemSerialNo;
	public float    rate;
	public byte		mark;			// 0 : none  1 : prismaria  2 : preliamo
	
	public Master_Gacha( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( )
	{
		return nMsgID;
	}
	
	public override string  GetName( )
	{
		return "Master_Gacha";
	}
	
	public override int     GetLength( )
	{
		int	nLength = 0;

		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		nLength	+= Translator.Serializer.GetByteLength( this.dayOfWeek );
		nLength	+= Translator.Serializer.GetUShortLength( this.itemTypeNo );
		nLength	+= Translator.Serializer.GetUShortLength( this.itemSerialNo );
		nLength	+= Translator.Serializer.GetFloatLength( this.rate );
		nLength	+= Translator.Serializer.GetByteLength( this.mark );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream )
	{
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		// The write order here is the wire layout. Load reads in the same order, so reordering
		// only one side shifts every later field.
		Translator.Serializer.SaveByte( stream, this.dayOfWeek );
		Translator.Serializer.SaveUShort( stream, this.itemTypeNo );
		Translator.Serializer.SaveUShort( stream, this.itemSerialNo );
		Translator.Serializer.SaveFloat( stream, this.rate );
		Translator.Serializer.SaveByte( stream, this.mark );
	}
	
	public override void    Load( BinaryReader stream )
	{
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if( nID != nMsgID ) throw new XDRException( "Master_Gacha.Load() - Invalid message identifier" );
		}
		// No range check is made, so a dayOfWeek or mark outside the listed codes is kept exactly
		// as read.
		this.dayOfWeek	= Translator.Serializer.LoadByte( stream );
		this.itemTypeNo	= Translator.Serializer.LoadUShort( stream );
		this.itemSerialNo	= Translator.Serializer.LoadUShort( stream );
		this.rate	= Translator.Serializer.LoadFloat( stream );
		this.mark	= Translator.Serializer.LoadByte( stream );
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
