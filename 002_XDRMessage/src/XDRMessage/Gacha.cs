/*
 * Carries gacha data as one message: a counted list of Master_Gacha entries, a counted list of
 * Master_GachaReward entries, then two prices. GetLength, Save and Load walk the fields in the
 * same order, so the size, the written layout and the read layout stay in step; a change to one of
 * them must be made in all three. Unless the sub-message flag is set, the stream starts with the
 * big-endian message ID, and Load rejects any other ID with an XDRException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;

public sealed class Gacha : IMessage
{
	public const int nMsgID = 136453546;
	/// <summary>
	/// When true, GetLength, Save and Load all skip the ID header. Save and Load must see the same
	/// value, or Load takes the ID as field data.
	/// </summary>
	private bool   bSubMessageFlag;
	
	public List< Master_Gacha >	prizeList		= new List< Master_Gacha > ();           
	public List< Master_GachaReward > rewardList	= new List< Master_GachaReward > ();	
	public int normalPrice;
	public int premiumPrice;
	
	public Gacha( ) {
		this.bSubMessageFlag	= false;
	}
	
	public override int     GetID( )
	{
		return nMsgID;
	}
	
	public override string  GetName( )
	{
		return "Gacha";
	}
	
	public override int     GetLength( )
	{
		int	nLength = 0;

		if( false == this.bSubMessageFlag ) {
			nLength	+= Translator.Serializer.GetIntLength( nMsgID );
		}
		// Counts the 4-byte Int32 that Save writes for prizeList.Count; the second 4 below does
		// the same for rewardList.Count.
		nLength	+= 4;
		foreach( IMessage objMessage in this.prizeList) {
			nLength	+= Translator.Serializer.GetMessageLength( objMessage );
		}
		nLength	+= 4;
		foreach( IMessage objMessage in this.rewardList) {
			nLength	+= Translator.Serializer.GetMessageLength( objMessage );
		}
		nLength	+= Translator.Serializer.GetIntLength( this.normalPrice );
		nLength += Translator.Serializer.GetIntLength( this.premiumPrice );
		return	( nLength );
	}
	
	public override void    Save( BinaryWriter stream )
	{
		if( false == this.bSubMessageFlag ) {
			stream.Write( IPAddress.HostToNetworkOrder(nMsgID) );
		}
		// Each list is written as a big-endian count followed by its entries, which is how Load
		// knows how many entries to read back.
		stream.Write( IPAddress.HostToNetworkOrder(this.prizeList.Count) );
		foreach( IMessage objMessage in this.prizeList) {
			Translator.Serializer.SaveMessage( stream, objMessage );
		}
		stream.Write( IPAddress.HostToNetworkOrder(this.rewardList.Count) );
		foreach( IMessage objMessage in this.rewardList) {
			Translator.Serializer.SaveMessage( stream, objMessage );
		}
		Translator.Serializer.SaveInt( stream, this.normalPrice );
		Translator.Serializer.SaveInt( stream, this.premiumPrice );
	}
	
	public override void    Load( BinaryReader stream )
	{
		if( false == this.bSubMessageFlag ) {
			int	nID	= IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if( nID != nMsgID ) throw new XDRException( "Gacha.Load() - Invalid message identifier" );
		}
		// Clearing first makes a reused instance hold only this stream's entries instead of
		// appending them to earlier ones.
		this.prizeList.Clear();
		// A zero or negative count leaves the list empty, since the loop then never runs.
		int nPrizeCount	= IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for( int i=0; i<nPrizeCount; i++ ) {
			Master_Gacha	objData	= new Master_Gacha();
			Translator.Serializer.LoadMessage( stream, objData );
			this.prizeList.Add( objData );
		}
		this.rewardList.Clear();
		int nRewardCount	= IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for( int i=0; i<nRewardCount; i++ ) {
			Master_GachaReward	objData	= new Master_GachaReward();
			Translator.Serializer.LoadMessage( stream, objData );
			this.rewardList.Add( objData );
		}
		// The prices come after both lists, so a wrong count in either list shifts where these two
		// ints are read from.
		this.normalPrice	= Translator.Serializer.LoadInt( stream );
		this.premiumPrice	= Translator.Serializer.LoadInt( stream );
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
