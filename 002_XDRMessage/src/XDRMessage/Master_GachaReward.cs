/*
 * Holds one reward row keyed by level, with two sets of ten unsigned counters (suffixes _1 and
 * _2), and converts it to and from a binary stream. GetLength, Save and Load list the same
 * twenty-one fields in the same order: level first, then the ten _1 values, then the ten _2
 * values. Gacha reads a counted list of these rows after its prize list. When the sub-message flag
 * is false, a big-endian ID precedes the fields, and Load throws an XDRException on a mismatch.
 */
using System.IO;
using System.Net;
using XDR;

public sealed class Master_GachaReward : IMessage
{
	public const int nMsgID = 57954394;
	/// <summary>
	/// When true, GetLength, Save and Load all skip the ID header. Save and Load must agree on it,
	/// or Load takes the first four bytes as the ID or as field data.
	/// </summary>
	private bool   bSubMessageFlag;
	
	/// <summary>
	/// The only byte-sized field; everything after it is a uint.
	/// </summary>
	public byte     level;			// 유저 레벨
	
	public uint     manaball0_1;
	public uint     manaball1_1;
	public uint     manaball2_1;
	public uint     food0_1;		
	public uint     food1_1;
	public uint     food2_1;
	public uint		gem_1;
	public uint		ruby0_1;
	public uint		ruby1_1;
	public uint		ruby2_1;
	
	/// <summary>
	/// The _2 set repeats the _1 set's names in the same order. Both sets are written back to back
	/// with no count or separator between them.
	/// </summary>
	public uint     manaball0_2;
	public uint     manaball1_2;
	public uint     manaball2_2;
	public uint     food0_2;
	public uint     food1_2;
	public uint     food2_2;
	public uint		gem_2;	
	public uint		ruby0_2;
	public uint		ruby1_2;
	public uint		ruby2_2;
	
	public Master_GachaReward( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( )
	{
		return nMsgID;
	}
	
	public override string  GetName( )
	{
		return "Master_GachaReward";
	}
	
	public override int     GetLength( )
	{
		int	nLength = 0;

		// The header is counted only on the branch where Save writes it, so GetLength follows Save
		// for either flag value.
		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		// Every field after the header is added here in the order Save writes it. A new field
		// needs a line here, in Save and in Load, all at the same position.
		nLength	+= Translator.Serializer.GetByteLength( this.level );
		nLength	+= Translator.Serializer.GetUIntLength( this.manaball0_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.manaball1_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.manaball2_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.food0_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.food1_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.food2_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.gem_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.ruby0_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.ruby1_1 );
		nLength	+= Translator.Serializer.GetUIntLength( this.ruby2_1 );
		
		nLength	+= Translator.Serializer.GetUIntLength( this.manaball0_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.manaball1_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.manaball2_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.food0_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.food1_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.food2_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.gem_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.ruby0_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.ruby1_2 );
		nLength	+= Translator.Serializer.GetUIntLength( this.ruby2_2 );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream )
	{
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		// The field order fixes the wire layout: level, then the manaball, food, gem and ruby
		// values for set _1, then the same for set _2.
		Translator.Serializer.SaveByte( stream, this.level );
		Translator.Serializer.SaveUInt( stream, this.manaball0_1 );
		Translator.Serializer.SaveUInt( stream, this.manaball1_1 );
		Translator.Serializer.SaveUInt( stream, this.manaball2_1 );
		Translator.Serializer.SaveUInt( stream, this.food0_1 );
		Translator.Serializer.SaveUInt( stream, this.food1_1 );
		Translator.Serializer.SaveUInt( stream, this.food2_1 );
		Translator.Serializer.SaveUInt( stream, this.gem_1 );
		Translator.Serializer.SaveUInt( stream, this.ruby0_1 );
		Translator.Serializer.SaveUInt( stream, this.ruby1_1 );
		Translator.Serializer.SaveUInt( stream, this.ruby2_1 );
		
		Translator.Serializer.SaveUInt( stream, this.manaball0_2 );
		Translator.Serializer.SaveUInt( stream, this.manaball1_2 );
		Translator.Serializer.SaveUInt( stream, this.manaball2_2 );
		Translator.Serializer.SaveUInt( stream, this.food0_2 );
		Translator.Serializer.SaveUInt( stream, this.food1_2 );
		Translator.Serializer.SaveUInt( stream, this.food2_2 );
		Translator.Serializer.SaveUInt( stream, this.gem_2 );
		Translator.Serializer.SaveUInt( stream, this.ruby0_2 );
		Translator.Serializer.SaveUInt( stream, this.ruby1_2 );
		Translator.Serializer.SaveUInt( stream, this.ruby2_2 );
	}
	
	public override void    Load( BinaryReader stream )
	{
		if( false == this.bSubMessageFlag ) {
			// The header is read as a raw Int32 and converted back from big-endian, mirroring the
			// HostToNetworkOrder write in Save.
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if( nID != nMsgID ) throw new XDRException( "Master_GachaReward.Load() - Invalid message identifier" );
		}
		// Load overwrites every field in place, so one instance can be reused for each row read.
		this.level	= Translator.Serializer.LoadByte( stream );
		this.manaball0_1	= Translator.Serializer.LoadUInt( stream );
		this.manaball1_1	= Translator.Serializer.LoadUInt( stream );
		this.manaball2_1	= Translator.Serializer.LoadUInt( stream );
		this.food0_1	= Translator.Serializer.LoadUInt( stream );
		this.food1_1	= Translator.Serializer.LoadUInt( stream );
		this.food2_1	= Translator.Serializer.LoadUInt( stream );
		this.gem_1	= Translator.Serializer.LoadUInt( stream );
		this.ruby0_1	= Translator.Serializer.LoadUInt( stream );
		this.ruby1_1	= Translator.Serializer.LoadUInt( stream );
		this.ruby2_1	= Translator.Serializer.LoadUInt( stream );
		
		// The _2 set starts right after ruby2_1. Swapping any two of these same-typed reads would
		// still succeed but put the values in the wrong fields.
		this.manaball0_2	= Translator.Serializer.LoadUInt( stream );
		this.manaball1_2	= Translator.Serializer.LoadUInt( stream );
		this.manaball2_2	= Translator.Serializer.LoadUInt( stream );
		this.food0_2	= Translator.Serializer.LoadUInt( stream );
		this.food1_2	= Translator.Serializer.LoadUInt( stream );
		this.food2_2	= Translator.Serializer.LoadUInt( stream );
		this.gem_2	= Translator.Serializer.LoadUInt( stream );		
		this.ruby0_2	= Translator.Serializer.LoadUInt( stream );
		this.ruby1_2	= Translator.Serializer.LoadUInt( stream );
		this.ruby2_2	= Translator.Serializer.LoadUInt( stream );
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
