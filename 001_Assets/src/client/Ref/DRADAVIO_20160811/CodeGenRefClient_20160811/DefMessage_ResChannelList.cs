/*
 * Defines a response message carrying a context id, an error value, a table name, a column list
 * and a list of StrList rows. It uses the same fixed field order, optional id prefix and id check
 * as the request message. The rows are sized, written and read through Serializer's message
 * helpers rather than as plain strings.
 */
using System;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using DRADAVIO.Client;

internal sealed class CDS_ResChannelList : XDR.IMessage
{
	public const int nMsgID = 43526346;
	/// <summary>
	/// Starts false, so the top-level message carries its id prefix.
	/// </summary>
	bool bSubMessageFlag;

	public int		contextid	= default(int);			// Context	
	public int		error		= default(int);
	public string	table		= default(string);
	public System.Collections.Generic.List<string> columns = new System.Collections.Generic.List<string>();
	public System.Collections.Generic.List<StrList> chnDataList = new System.Collections.Generic.List<StrList>();

	// Constructor
	public CDS_ResChannelList() : base()
	{
		this.bSubMessageFlag = false;
	}

	public override int GetID()
	{
		return nMsgID;
	}

	public override string GetName()
	{
		return "CDS_ResChannelList";
	}
	
	public override int GetLength()
	{
		int nLength = 0;

		if (!this.bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetIntLength(contextid);
		nLength += Serializer.GetIntLength(error);
		nLength += Serializer.GetStringLength(table, "utf-8");
		nLength += sizeof(int);
		foreach (string _value in columns) 
			nLength += Serializer.GetStringLength(_value, "utf-8");
		
		nLength += sizeof(int);
		// Rows are sized by Serializer.GetMessageLength and written by Serializer.SaveMessage; the
		// two must stay paired so the computed length matches the bytes written.
		foreach (XDR.IMessage _value in chnDataList) 
			nLength += Serializer.GetMessageLength(_value);

		return nLength;
	}
	
	public override void Save(BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveInt(stream, contextid);
		Serializer.SaveInt(stream, error);
		Serializer.SaveString(stream, table, "utf-8");
		stream.Write(IPAddress.HostToNetworkOrder(columns.Count));
		foreach (string _value in columns) 
			Serializer.SaveString(stream, _value, "utf-8");
		// The row count is written before the rows as a big-endian 4-byte int.
		stream.Write(IPAddress.HostToNetworkOrder(chnDataList.Count));
		foreach (XDR.IMessage _value in chnDataList) 
			Serializer.SaveMessage(stream, _value);
	}
	
	public override void Load(BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int nID = IPAddress.NetworkToHostOrder(stream.ReadInt32());				
			if (nID != nMsgID)
				throw new XDRException("CDS_ResChannelList.Load() - Invalid message identifier");
		}
		contextid = Serializer.LoadInt(stream);
		// error is only stored; nothing in Load acts on its value.
		error = Serializer.LoadInt(stream);
		table = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
		columns.Clear();
		int ncolumnslength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int ncolumnsIndex = 0; ncolumnsIndex < ncolumnslength; ncolumnsIndex++)
		{
			string _value = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			columns.Add(_value);
		}
		chnDataList.Clear();
		int nchnDataListlength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int nchnDataListIndex = 0; nchnDataListIndex < nchnDataListlength; nchnDataListIndex++)
		{
			// A fresh StrList is made for each row, so rows never share a list; StrList starts
			// with its sub-message flag set.
			StrList _value = new StrList();
			Serializer.LoadMessage(stream, _value);
			chnDataList.Add(_value);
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
