/*
 * Defines a request message whose fields are written to and read from a binary stream in a fixed
 * order, with list counts as big-endian 4-byte ints. Unless the sub-message flag is set, the
 * stream begins with nMsgID, which Load checks before reading any field. GetLength must add up
 * exactly what Save writes, so any field that is added or reordered has to change GetLength, Save
 * and Load together.
 */
using System;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using DRADAVIO.Client;

internal sealed class CDS_ReqChannelList : XDR.IMessage
{
	public const int nMsgID = 204180842;
	/// <summary>
	/// Starts false, so the message id is written and expected unless SetSubMessageFlag turns it
	/// on.
	/// </summary>
	bool bSubMessageFlag;

	public int		contextid	= default(int);			// Context	
	public string table		= default(string);
	public string keyType	= default(string);
	public System.Collections.Generic.List<string> keyData = new System.Collections.Generic.List<string>();
	public System.Collections.Generic.List<string> columns = new System.Collections.Generic.List<string>();
	public string order		= default(string);

	// Constructor
	public CDS_ReqChannelList() : base()
	{
		this.bSubMessageFlag = false;
	}

	public override int GetID()
	{
		return nMsgID;
	}

	public override string GetName()
	{
		return "CDS_ReqChannelList";
	}
	
	public override int GetLength()
	{
		int nLength = 0;

		if (!this.bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetIntLength( contextid );
		nLength += Serializer.GetStringLength(table, "utf-8");
		nLength += Serializer.GetStringLength(keyType, "utf-8");

		// Each list adds a 4-byte count before its strings, so an empty list still adds these 4
		// bytes.
		nLength += sizeof(int);
		foreach (string _value in keyData) 
			nLength += Serializer.GetStringLength(_value, "utf-8");
		
		nLength += sizeof(int);
		foreach (string _value in columns) 
			nLength += Serializer.GetStringLength(_value, "utf-8");
		
		nLength += Serializer.GetStringLength(order, "utf-8");

		return nLength;
	}
	
	public override void Save(BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveInt(stream, contextid);
		Serializer.SaveString(stream, table, "utf-8");
		Serializer.SaveString(stream, keyType, "utf-8");
		// For keyData holding two strings, this writes the bytes 00 00 00 02 and then both
		// strings.
		stream.Write(IPAddress.HostToNetworkOrder(keyData.Count));
		foreach (string _value in keyData) 
			Serializer.SaveString(stream, _value, "utf-8");
		stream.Write(IPAddress.HostToNetworkOrder(columns.Count));
		foreach (string _value in columns) 
			Serializer.SaveString(stream, _value, "utf-8");
		Serializer.SaveString(stream, order, "utf-8");
	}
	
	public override void Load(BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int nID = IPAddress.NetworkToHostOrder(stream.ReadInt32());				
			// A mismatched id throws XDRException after only the id has been consumed from the
			// stream.
			if (nID != nMsgID)
				throw new XDRException("CDS_ReqChannelList.Load() - Invalid message identifier");
		}
		contextid = Serializer.LoadInt(stream);
		// A null from LoadString becomes an empty string, so loaded string fields are never null.
		table = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
		keyType = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
		// Lists are cleared before reading, so loading into a reused object replaces entries
		// rather than appending them; a count of zero or less leaves the list empty.
		keyData.Clear();
		int nkeyDatalength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int nkeyDataIndex = 0; nkeyDataIndex < nkeyDatalength; nkeyDataIndex++)
		{
			string _value = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			keyData.Add(_value);
		}
		columns.Clear();
		int ncolumnslength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int ncolumnsIndex = 0; ncolumnsIndex < ncolumnslength; ncolumnsIndex++)
		{
			string _value = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			columns.Add(_value);
		}
		order = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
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
