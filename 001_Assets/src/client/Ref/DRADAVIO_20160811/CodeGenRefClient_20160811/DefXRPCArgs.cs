/*
 * Defines the argument payloads for XRPC calls, each an XRPC.IMessage with GetName, GetLength,
 * Save and Load. Unlike the XDR messages, they have no message id and no sub-message flag, so the
 * bytes begin directly with the first field. Byte lists are written as a big-endian 4-byte count
 * followed by each byte through Serializer.SaveByte. Load reads the fields in exactly the order
 * Save writes them.
 */
using System;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using XRPC;

namespace DRADAVIO.Client._XRPCArgs
{
	internal sealed class Args_XLC_Send_1 : XRPC.IMessage
	{
		/// <summary>
		/// An opaque byte list; nothing here interprets its contents.
		/// </summary>
		public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List<byte>();

		// Constructor
		public Args_XLC_Send_1() : base()
		{
		}

		public override string GetName()
		{
			return "Args_XLC_Send_1";
		}
		
		public override int GetLength()
		{
			int nLength = 0;

			// Three content bytes give 4 for the count plus three times Serializer.GetByteLength.
			nLength += sizeof(int);
			foreach (byte _value in contentData) 
				nLength += Serializer.GetByteLength(_value);

			return nLength;
		}
		
		public override void Save(BinaryWriter stream)
		{
			stream.Write(IPAddress.HostToNetworkOrder(contentData.Count));
			foreach (byte _value in contentData) 
				Serializer.SaveByte(stream, _value);
		}
		
		public override void Load(BinaryReader stream)
		{
			contentData.Clear();
			// The list is cleared first so reloading does not append, and a count of zero or less
			// yields an empty list.
			int ncontentDatalength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			for (int ncontentDataIndex = 0; ncontentDataIndex < ncontentDatalength; ncontentDataIndex++)
			{
				byte _value = Serializer.LoadByte(stream);
				contentData.Add(_value);
			}
		}
	}

	internal sealed class Args_XLC_SendFromUser_1 : XRPC.IMessage
	{
		public ulong	usn = default(ulong);			// User serial number	
		public string	userId = default(string);		// User ID
		public string	nick = default(string);			// Nick
		public byte		age = default(byte);			// Age
		public byte		gender = default(byte);			// Male/Female
		public string	avatarId = default(string);		// Avatar identifier
		public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List<byte>();

		// Constructor
		public Args_XLC_SendFromUser_1() : base()
		{
		}

		public override string GetName()
		{
			return "Args_XLC_SendFromUser_1";
		}
		
		public override int GetLength()
		{
			int nLength = 0;

			nLength += Serializer.GetULongLength(usn);
			nLength += Serializer.GetStringLength(userId, "utf-8");
			nLength += Serializer.GetStringLength(nick, "utf-8");
			nLength += Serializer.GetByteLength(age);
			nLength += Serializer.GetByteLength(gender);
			nLength += Serializer.GetStringLength(avatarId, "utf-8");

			nLength += sizeof(int);
			foreach (byte _value in contentData) 
				nLength += Serializer.GetByteLength(_value);

			return nLength;
		}
		
		/// <summary>
		/// Fields go out as usn, userId, nick, age, gender, avatarId and then the content bytes.
		/// Load reads them back in the same order, so reordering one side alone misreads every
		/// later field.
		/// </summary>
		public override void Save(BinaryWriter stream)
		{
			Serializer.SaveULong(stream, usn);
			Serializer.SaveString(stream, userId, "utf-8");
			Serializer.SaveString(stream, nick, "utf-8");
			Serializer.SaveByte(stream, age);
			Serializer.SaveByte(stream, gender);
			Serializer.SaveString(stream, avatarId, "utf-8");
			stream.Write(IPAddress.HostToNetworkOrder(contentData.Count));
			foreach (byte _value in contentData) 
				Serializer.SaveByte(stream, _value);
		}
		
		public override void Load(BinaryReader stream)
		{
			usn = Serializer.LoadULong(stream);
			// A null from LoadString becomes an empty string, so loaded strings are never null.
			userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			nick = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			age = Serializer.LoadByte(stream);
			gender = Serializer.LoadByte(stream);
			avatarId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
			contentData.Clear();
			int ncontentDatalength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			for (int ncontentDataIndex = 0; ncontentDataIndex < ncontentDatalength; ncontentDataIndex++)
			{
				byte _value = Serializer.LoadByte(stream);
				contentData.Add(_value);
			}
		}
	}

	internal sealed class Args_XLC_Notice_1 : XRPC.IMessage
	{
		public string noticeMsg = default(string);		// Server notice for client

		// Constructor
		public Args_XLC_Notice_1() : base()
		{
		}

		public override string GetName()
		{
			return "Args_XLC_Notice_1";
		}
		
		public override int GetLength()
		{
			int nLength = 0;

			// The length is only the serialized notice string; no count or id is added.
			nLength += Serializer.GetStringLength(noticeMsg, "utf-8");

			return nLength;
		}
		
		public override void Save(BinaryWriter stream)
		{
			Serializer.SaveString(stream, noticeMsg, "utf-8");
		}
		
		public override void Load(BinaryReader stream)
		{
			noticeMsg = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
		}
	}

	/// <summary>
	/// Uses the same byte-list layout as Args_XLC_Send_1 and holds only the token bytes.
	/// </summary>
	internal sealed class Args_XLC_UpdateLobbyUserToken_1 : XRPC.IMessage
	{
		public System.Collections.Generic.List<byte> lobbyUserToken = new System.Collections.Generic.List<byte>();

		// Constructor
		public Args_XLC_UpdateLobbyUserToken_1() : base()
		{
		}

		public override string GetName()
		{
			return "Args_XLC_UpdateLobbyUserToken_1";
		}
		
		public override int GetLength()
		{
			int nLength = 0;

			nLength += sizeof(int);
			foreach (byte _value in lobbyUserToken) 
				nLength += Serializer.GetByteLength(_value);

			return nLength;
		}
		
		public override void Save(BinaryWriter stream)
		{
			stream.Write(IPAddress.HostToNetworkOrder(lobbyUserToken.Count));
			foreach (byte _value in lobbyUserToken) 
				Serializer.SaveByte(stream, _value);
		}
		
		public override void Load(BinaryReader stream)
		{
			// Cleared first, so a reused instance holds only the newly read token.
			lobbyUserToken.Clear();
			int nlobbyUserTokenlength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			for (int nlobbyUserTokenIndex = 0; nlobbyUserTokenIndex < nlobbyUserTokenlength; nlobbyUserTokenIndex++)
			{
				byte _value = Serializer.LoadByte(stream);
				lobbyUserToken.Add(_value);
			}
		}
	}

}
