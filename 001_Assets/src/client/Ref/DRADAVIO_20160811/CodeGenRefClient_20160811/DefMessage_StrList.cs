/*
 * Defines a message holding a list of strings, written as a big-endian 4-byte count followed by
 * each string. It starts as a sub-message, so by default Save writes no id prefix and Load expects
 * none.
 */
using System;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using DRADAVIO.Client;

internal sealed class StrList : XDR.IMessage
{
	public const int nMsgID = 192022186;
	bool bSubMessageFlag;

	public System.Collections.Generic.List<string> strList = new System.Collections.Generic.List<string>();

	// Constructor
	public StrList() : base()
	{
		// True here, unlike the channel list messages; SetSubMessageFlag(false) makes Save write
		// nMsgID first and Load check it.
		this.bSubMessageFlag = true;
	}

	public override int GetID()
	{
		return nMsgID;
	}

	public override string GetName()
	{
		return "StrList";
	}
	
	public override int GetLength()
	{
		int nLength = 0;

		if (!this.bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);

		// An empty list still takes the 4-byte count.
		nLength += sizeof(int);
		foreach (string _value in strList) 
			nLength += Serializer.GetStringLength(_value, "utf-8");

		return nLength;
	}
	
	public override void Save(BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		stream.Write(IPAddress.HostToNetworkOrder(strList.Count));
		foreach (string _value in strList) 
			Serializer.SaveString(stream, _value, "utf-8");
	}
	
	public override void Load(BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int nID = IPAddress.NetworkToHostOrder(stream.ReadInt32());				
			if (nID != nMsgID)
				throw new XDRException("StrList.Load() - Invalid message identifier");
		}
		// Clearing first makes a reused StrList hold only the newly loaded strings.
		strList.Clear();
		int nstrListlength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int nstrListIndex = 0; nstrListIndex < nstrListlength; nstrListIndex++)
		{
			string _value = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			strList.Add(_value);
		}
	}
	
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag()
	{
		return bSubMessageFlag;
	}
}
