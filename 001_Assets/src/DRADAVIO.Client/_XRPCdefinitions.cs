/*
 * Defines message argument classes that turn room, keepalive and peer-to-peer session fields into
 * a binary stream and back. Each class follows the same pattern: GetLength sums the encoded size,
 * Save writes the fields in a fixed order, and Load reads them back in that same order, so the
 * three must change together. Lists are encoded as a big-endian Int32 count followed by the
 * elements. A per-instance sub-message flag, true after construction, decides whether a big-endian
 * message identifier header comes before the body; when the flag is false, Load checks that header
 * and throws XDRException on a mismatch.
 */
namespace DRADAVIO.Client
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using XDR;
	using XDR.Translator;
	using XRPC;

	using IMessage = global::XRPC.IMessage;

	using AnsArg_XR_SetRoomProperty = _XRPCArgs.AnsArg_XR_SetRoomProperty_1;
	using ReqArg_XR_SetRoomPassword = _XRPCArgs.ReqArg_XR_SetRoomPassword_1;
	using AnsArg_XR_SetRoomPassword = _XRPCArgs.AnsArg_XR_SetRoomPassword_1;
	using ReqArg_XR_GetRoomUserList = _XRPCArgs.ReqArg_XR_GetRoomUserList_1;
	using AnsArg_XR_GetRoomUserList = _XRPCArgs.AnsArg_XR_GetRoomUserList_1;
	using ReqArg_XR_Send = _XRPCArgs.ReqArg_XR_Send_1;
	using ReqArg_XR_Alive = _XRPCArgs.ReqArg_XR_Alive_1;
	using ReqArg_XR_Ans_OpenP2PSession = _XRPCArgs.ReqArg_XR_Ans_OpenP2PSession_1;
	using ReqArg_XR_Ans_JoinP2PSession = _XRPCArgs.ReqArg_XR_Ans_JoinP2PSession_1;

	namespace _XRPCArgs
	{
		/// <summary>
		/// Body order on the wire is errCode, roomTitle, maxUsers, roomState, gameState, then the
		/// counted contentData bytes; Load reads in exactly this order, so inserting or moving a
		/// field changes the format for both sides.
		/// </summary>
		internal sealed class AnsArg_XR_SetRoomProperty_1 : IMessage
		{
			/// <summary>
			/// Identifier written as a header and checked by Load only when the sub-message flag is
			/// false; in the default mode it never reaches the stream.
			/// </summary>
			public const int nMsgID = 60325834;
			/// <summary>
			/// Read by GetLength, Save and Load alike, so it must not change between sizing a
			/// message and writing it, or the computed length will not match the bytes written.
			/// </summary>
			private bool bSubMessageFlag;

			public int errCode;
			public string roomTitle;
			public UInt32 maxUsers;
			public UInt32 roomState;
			public UInt32 gameState;
			/// <summary>
			/// Trailing variable-length payload, encoded as a 4-byte big-endian count followed by
			/// each byte through Serializer.SaveByte.
			/// </summary>
			public List<byte> contentData = new List<byte>();
			
			// constructor
			public AnsArg_XR_SetRoomProperty_1() :
				base()
			{
				// Defaults to header-less mode; callers that need the identifier header must call
				// SetSubMessageFlag(false) before GetLength, Save or Load.
				bSubMessageFlag = true;
			}

			/// <summary>
			/// Returns the same constant used for the header; it is a plain method, not one of the
			/// overrides.
			/// </summary>
			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "AnsArg_XR_SetRoomProperty_1";
			}

			/// <summary>
			/// Sums the encoded size of each field in the same order Save writes them, so the
			/// result can size a buffer before Save runs; any field added to Save must be added
			/// here too.
			/// </summary>
			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				// errCode is the first body field, so in default mode its encoding starts the
				// stream.
				length += Serializer.GetIntLength( errCode );
				length += Serializer.GetStringLength( roomTitle, "utf-8" );
				length += Serializer.GetUIntLength( maxUsers );
				length += Serializer.GetUIntLength( roomState );
				length += Serializer.GetUIntLength( gameState );
				// Four bytes for the contentData count prefix, matching the Int32 written in Save
				// even when the list is empty.
				length += sizeof( Int32 );
				foreach( byte element in contentData ) {
					length += Serializer.GetByteLength( element );
				}

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					// Header written big-endian through HostToNetworkOrder so that Load on any
					// host gets the same identifier back with NetworkToHostOrder.
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				Serializer.SaveInt( stream, errCode );
				Serializer.SaveString( stream, roomTitle, "utf-8" );
				Serializer.SaveUInt( stream, maxUsers );
				Serializer.SaveUInt( stream, roomState );
				Serializer.SaveUInt( stream, gameState );
				// The list count bypasses Serializer and is written as a raw big-endian Int32,
				// which is why GetLength counts it as sizeof(Int32) rather than through a
				// Serializer length call.
				stream.Write( IPAddress.HostToNetworkOrder( contentData.Count ) );
				foreach( byte element in contentData ) {
					Serializer.SaveByte( stream, element );
				}
			}

			/// <summary>
			/// Mirrors Save: an optional header check, then each field in write order, with count
			/// prefixes converted back from network byte order.
			/// </summary>
			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					// Reads the 4-byte header and rejects the stream with XDRException if it holds
					// a different identifier, before any field has been overwritten.
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "AnsArg_XR_SetRoomProperty_1.Load() - Invalid message identifier" );
					}
				}

				errCode = Serializer.LoadInt( stream );
				// The loaded title is passed through DRADAVIOUtils.MakeStringNonNull before it is
				// stored.
				roomTitle = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
				maxUsers = Serializer.LoadUInt( stream );
				roomState = Serializer.LoadUInt( stream );
				gameState = Serializer.LoadUInt( stream );
				// Clearing first makes Load replace rather than append when an instance is reused;
				// without it a second Load would keep the earlier bytes.
				contentData.Clear();
				Int32 lengthUntilFinishContentData = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				// The count drives the loop directly: with 3 the next three bytes are read; with 0
				// or a negative value the list stays empty and no bytes are consumed.
				for( int iElement=0; iElement<lengthUntilFinishContentData; iElement++ )
				{
					byte element = Serializer.LoadByte( stream );
					contentData.Add( element );
				}
			}

			/// <summary>
			/// Must be set the same way on the writing and the reading side, because the stream
			/// does not say whether a header is present: a reader in header mode would take the
			/// first four body bytes as the identifier.
			/// </summary>
			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Request body: the password string followed by the counted contentData bytes, read back
		/// by Load in that order.
		/// </summary>
		internal sealed class ReqArg_XR_SetRoomPassword_1 : IMessage
		{
			public const int nMsgID = 209176058;
			private bool bSubMessageFlag;

			public string roomPassword;
			public List<byte> contentData = new List<byte>();
			
			// constructor
			public ReqArg_XR_SetRoomPassword_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "ReqArg_XR_SetRoomPassword_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				// Only one string field comes before the list prefix, so the size is the encoded
				// password, 4 bytes of count, and each byte's encoded length.
				length += Serializer.GetStringLength( roomPassword, "utf-8" );
				length += sizeof( Int32 );
				foreach( byte element in contentData ) {
					length += Serializer.GetByteLength( element );
				}

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				Serializer.SaveString( stream, roomPassword, "utf-8" );
				stream.Write( IPAddress.HostToNetworkOrder( contentData.Count ) );
				foreach( byte element in contentData ) {
					Serializer.SaveByte( stream, element );
				}
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "ReqArg_XR_SetRoomPassword_1.Load() - Invalid message identifier" );
					}
				}

				roomPassword = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
				contentData.Clear();
				Int32 lengthUntilFinishContentData = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishContentData; iElement++ )
				{
					byte element = Serializer.LoadByte( stream );
					contentData.Add( element );
				}
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Answer body: errCode, the hasPassword boolean, then counted contentData; the same three
		/// steps in GetLength, Save and Load must stay aligned.
		/// </summary>
		internal sealed class AnsArg_XR_SetRoomPassword_1 : IMessage
		{
			public const int nMsgID = 18336634;
			private bool bSubMessageFlag;

			public int errCode;
			public bool hasPassword;
			public List<byte> contentData = new List<byte>();
			
			// constructor
			public AnsArg_XR_SetRoomPassword_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "AnsArg_XR_SetRoomPassword_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				length += Serializer.GetIntLength( errCode );
				// Boolean size comes from Serializer.GetBooleanLength so it matches whatever width
				// SaveBoolean writes.
				length += Serializer.GetBooleanLength( hasPassword );
				length += sizeof( Int32 );
				foreach( byte element in contentData ) {
					length += Serializer.GetByteLength( element );
				}

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				Serializer.SaveInt( stream, errCode );
				Serializer.SaveBoolean( stream, hasPassword );
				stream.Write( IPAddress.HostToNetworkOrder( contentData.Count ) );
				foreach( byte element in contentData ) {
					Serializer.SaveByte( stream, element );
				}
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "AnsArg_XR_SetRoomPassword_1.Load() - Invalid message identifier" );
					}
				}

				errCode = Serializer.LoadInt( stream );
				hasPassword = Serializer.LoadBoolean( stream );
				contentData.Clear();
				Int32 lengthUntilFinishContentData = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishContentData; iElement++ )
				{
					byte element = Serializer.LoadByte( stream );
					contentData.Add( element );
				}
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Carries only contentData, so in default mode a request with an empty list encodes as
		/// nothing but the 4-byte zero count.
		/// </summary>
		internal sealed class ReqArg_XR_GetRoomUserList_1 : IMessage
		{
			public const int nMsgID = 88548058;
			private bool bSubMessageFlag;

			public List<byte> contentData = new List<byte>();
			
			// constructor
			public ReqArg_XR_GetRoomUserList_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "ReqArg_XR_GetRoomUserList_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				length += sizeof( Int32 );
				foreach( byte element in contentData ) {
					length += Serializer.GetByteLength( element );
				}

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				stream.Write( IPAddress.HostToNetworkOrder( contentData.Count ) );
				foreach( byte element in contentData ) {
					Serializer.SaveByte( stream, element );
				}
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "ReqArg_XR_GetRoomUserList_1.Load() - Invalid message identifier" );
					}
				}

				contentData.Clear();
				Int32 lengthUntilFinishContentData = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishContentData; iElement++ )
				{
					byte element = Serializer.LoadByte( stream );
					contentData.Add( element );
				}
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Answer with errCode followed by eight per-user lists and contentData, each list with its
		/// own count prefix; the counts are written independently, so nothing in the encoding
		/// forces the lists to the same length, and a reader pairing entries by index should
		/// compare the counts.
		/// </summary>
		internal sealed class AnsArg_XR_GetRoomUserList_1 : IMessage
		{
			public const int nMsgID = 265270458;
			private bool bSubMessageFlag;

			public int errCode;
			/// <summary>
			/// The lists are written and read in declaration order: usnList, userIdList, nickList,
			/// ageList, genderList, welrifenIdList, p2pWelrifenIdList, avatarIdList, then
			/// contentData.
			/// </summary>
			public List<UInt64> usnList = new List<UInt64>();
			public List<string> userIdList = new List<string>();
			public List<string> nickList = new List<string>();
			public List<byte> ageList = new List<byte>();
			public List<byte> genderList = new List<byte>();
			public List<UInt32> welrifenIdList = new List<UInt32>();
			public List<UInt32> p2pWelrifenIdList = new List<UInt32>();
			public List<string> avatarIdList = new List<string>();
			public List<byte> contentData = new List<byte>();
			
			// constructor
			public AnsArg_XR_GetRoomUserList_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "AnsArg_XR_GetRoomUserList_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				// Nine count prefixes add 36 bytes; for example, in default mode with two entries
				// in each of the eight per-user lists and no contentData, the size is errCode's
				// length plus 36 plus the encoded lengths of those sixteen entries.
				length += Serializer.GetIntLength( errCode );
				length += sizeof( Int32 );
				foreach( UInt64 element in usnList ) {
					length += Serializer.GetULongLength( element );
				}
				length += sizeof( Int32 );
				foreach( string element in userIdList ) {
					length += Serializer.GetStringLength( element, "utf-8" );
				}
				length += sizeof( Int32 );
				foreach( string element in nickList ) {
					length += Serializer.GetStringLength( element, "utf-8" );
				}
				length += sizeof( Int32 );
				foreach( byte element in ageList ) {
					length += Serializer.GetByteLength( element );
				}
				length += sizeof( Int32 );
				foreach( byte element in genderList ) {
					length += Serializer.GetByteLength( element );
				}
				length += sizeof( Int32 );
				foreach( UInt32 element in welrifenIdList ) {
					length += Serializer.GetUIntLength( element );
				}
				length += sizeof( Int32 );
				foreach( UInt32 element in p2pWelrifenIdList ) {
					length += Serializer.GetUIntLength( element );
				}
				length += sizeof( Int32 );
				foreach( string element in avatarIdList ) {
					length += Serializer.GetStringLength( element, "utf-8" );
				}
				length += sizeof( Int32 );
				foreach( byte element in contentData ) {
					length += Serializer.GetByteLength( element );
				}

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				Serializer.SaveInt( stream, errCode );
				// Each list is written as its own count followed by its elements; swapping any two
				// of these blocks would make Load put data into the wrong list.
				stream.Write( IPAddress.HostToNetworkOrder( usnList.Count ) );
				foreach( UInt64 element in usnList ) {
					Serializer.SaveULong( stream, element );
				}
				stream.Write( IPAddress.HostToNetworkOrder( userIdList.Count ) );
				foreach( string element in userIdList ) {
					Serializer.SaveString( stream, element, "utf-8" );
				}
				stream.Write( IPAddress.HostToNetworkOrder( nickList.Count ) );
				foreach( string element in nickList ) {
					Serializer.SaveString( stream, element, "utf-8" );
				}
				stream.Write( IPAddress.HostToNetworkOrder( ageList.Count ) );
				foreach( byte element in ageList ) {
					Serializer.SaveByte( stream, element );
				}
				stream.Write( IPAddress.HostToNetworkOrder( genderList.Count ) );
				foreach( byte element in genderList ) {
					Serializer.SaveByte( stream, element );
				}
				stream.Write( IPAddress.HostToNetworkOrder( welrifenIdList.Count ) );
				foreach( UInt32 element in welrifenIdList ) {
					Serializer.SaveUInt( stream, element );
				}
				stream.Write( IPAddress.HostToNetworkOrder( p2pWelrifenIdList.Count ) );
				foreach( UInt32 element in p2pWelrifenIdList ) {
					Serializer.SaveUInt( stream, element );
				}
				stream.Write( IPAddress.HostToNetworkOrder( avatarIdList.Count ) );
				foreach( string element in avatarIdList ) {
					Serializer.SaveString( stream, element, "utf-8" );
				}
				stream.Write( IPAddress.HostToNetworkOrder( contentData.Count ) );
				foreach( byte element in contentData ) {
					Serializer.SaveByte( stream, element );
				}
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "AnsArg_XR_GetRoomUserList_1.Load() - Invalid message identifier" );
					}
				}

				errCode = Serializer.LoadInt( stream );
				// Each list is cleared just before its own count is read, so a failure partway
				// through leaves earlier lists holding new data and later ones holding old data.
				usnList.Clear();
				Int32 lengthUntilFinishUsnList = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishUsnList; iElement++ )
				{
					// usnList entries are 64-bit values read with LoadULong, matching SaveULong in
					// Save and GetULongLength in GetLength.
					UInt64 element = Serializer.LoadULong( stream );
					usnList.Add( element );
				}
				userIdList.Clear();
				Int32 lengthUntilFinishUserIdList = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishUserIdList; iElement++ )
				{
					// Strings are run through DRADAVIOUtils.MakeStringNonNull one element at a
					// time before being added.
					string element = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
					userIdList.Add( element );
				}
				nickList.Clear();
				Int32 lengthUntilFinishNickList = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishNickList; iElement++ )
				{
					string element = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
					nickList.Add( element );
				}
				ageList.Clear();
				Int32 lengthUntilFinishAgeList = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishAgeList; iElement++ )
				{
					byte element = Serializer.LoadByte( stream );
					ageList.Add( element );
				}
				genderList.Clear();
				Int32 lengthUntilFinishGenderList = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishGenderList; iElement++ )
				{
					byte element = Serializer.LoadByte( stream );
					genderList.Add( element );
				}
				welrifenIdList.Clear();
				Int32 lengthUntilFinishWelrifenIdList = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishWelrifenIdList; iElement++ )
				{
					UInt32 element = Serializer.LoadUInt( stream );
					welrifenIdList.Add( element );
				}
				p2pWelrifenIdList.Clear();
				Int32 lengthUntilFinishP2PWelrifenIdList = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishP2PWelrifenIdList; iElement++ )
				{
					UInt32 element = Serializer.LoadUInt( stream );
					p2pWelrifenIdList.Add( element );
				}
				avatarIdList.Clear();
				Int32 lengthUntilFinishAvatarIdList = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishAvatarIdList; iElement++ )
				{
					string element = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
					avatarIdList.Add( element );
				}
				contentData.Clear();
				Int32 lengthUntilFinishContentData = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishContentData; iElement++ )
				{
					byte element = Serializer.LoadByte( stream );
					contentData.Add( element );
				}
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Carries only an opaque counted byte payload; in default mode its encoding is the 4-byte
		/// big-endian count followed by the bytes.
		/// </summary>
		internal sealed class ReqArg_XR_Send_1 : IMessage
		{
			public const int nMsgID = 47552986;
			private bool bSubMessageFlag;

			public List<byte> contentData = new List<byte>();
			
			// constructor
			public ReqArg_XR_Send_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "ReqArg_XR_Send_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				length += sizeof( Int32 );
				foreach( byte element in contentData ) {
					length += Serializer.GetByteLength( element );
				}

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				stream.Write( IPAddress.HostToNetworkOrder( contentData.Count ) );
				foreach( byte element in contentData ) {
					Serializer.SaveByte( stream, element );
				}
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "ReqArg_XR_Send_1.Load() - Invalid message identifier" );
					}
				}

				contentData.Clear();
				Int32 lengthUntilFinishContentData = IPAddress.NetworkToHostOrder( stream.ReadInt32() );

				for( int iElement=0; iElement<lengthUntilFinishContentData; iElement++ )
				{
					byte element = Serializer.LoadByte( stream );
					contentData.Add( element );
				}
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Single rttValue field; with the flag false the encoding is the identifier header
		/// followed by that value.
		/// </summary>
		internal sealed class ReqArg_XR_Alive_1 : IMessage
		{
			public const int nMsgID = 164474394;
			private bool bSubMessageFlag;

			public Int32 rttValue;
			
			// constructor
			public ReqArg_XR_Alive_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "ReqArg_XR_Alive_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				// The whole body is one Int32, so the size is just its Serializer length plus the
				// optional header.
				length += Serializer.GetIntLength( rttValue );

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				Serializer.SaveInt( stream, rttValue );
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "ReqArg_XR_Alive_1.Load() - Invalid message identifier" );
					}
				}

				rttValue = Serializer.LoadInt( stream );
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Shares nMsgID 164474394 with ReqArg_XR_Alive_1 but has no body fields, so the header
		/// check cannot tell the two apart; both sides must agree on which class is in use.
		/// </summary>
		internal sealed class ReqArg_XR_Alive_2 : IMessage
		{
			public const int nMsgID = 164474394;
			private bool bSubMessageFlag;

			// constructor
			public ReqArg_XR_Alive_2() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "ReqArg_XR_Alive_2";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}


				// With no fields, the length is zero in default mode and only the header length
				// when the flag is false.
				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

			}

			/// <summary>
			/// Consumes the header only when the flag is false; in default mode it reads nothing
			/// from the stream.
			/// </summary>
			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "ReqArg_XR_Alive_1.Load() - Invalid message identifier" );
					}
				}

			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Answer to the keepalive request, with its own identifier and a single errCode field.
		/// </summary>
		internal sealed class AnsArg_XR_Alive_1 : IMessage
		{
			public const int nMsgID = 164498970;
			private bool bSubMessageFlag;

			public Int32 errCode;
			
			// constructor
			public AnsArg_XR_Alive_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "AnsArg_XR_Alive_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				length += Serializer.GetIntLength( errCode );

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				Serializer.SaveInt( stream, errCode );
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "ReqArg_XL_Alive_1.Load() - Invalid message identifier" );
					}
				}

				errCode = Serializer.LoadInt( stream );
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Body order is errCode, the hostWELRIFENAddr string, then p2pWelrifenId; there are no
		/// lists, so only the string's encoded length varies.
		/// </summary>
		internal sealed class ReqArg_XR_Ans_OpenP2PSession_1 : IMessage
		{
			public const int nMsgID = 10175130;
			private bool bSubMessageFlag;

			public Int32 errCode;
			public string hostWELRIFENAddr;
			public UInt32 p2pWelrifenId;
			
			// constructor
			public ReqArg_XR_Ans_OpenP2PSession_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "ReqArg_XR_Ans_OpenP2PSession_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				length += Serializer.GetIntLength( errCode );
				length += Serializer.GetStringLength( hostWELRIFENAddr, "utf-8" );
				length += Serializer.GetUIntLength( p2pWelrifenId );

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				Serializer.SaveInt( stream, errCode );
				Serializer.SaveString( stream, hostWELRIFENAddr, "utf-8" );
				Serializer.SaveUInt( stream, p2pWelrifenId );
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "ReqArg_XR_Ans_OpenP2PSession_1.Load() - Invalid message identifier" );
					}
				}

				errCode = Serializer.LoadInt( stream );
				hostWELRIFENAddr = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString( stream, "utf-8" ) );
				p2pWelrifenId = Serializer.LoadUInt( stream );
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

		/// <summary>
		/// Two fields, errCode then p2pWelrifenId, with no string or list data.
		/// </summary>
		internal sealed class ReqArg_XR_Ans_JoinP2PSession_1 : IMessage
		{
			public const int nMsgID = 215006538;
			private bool bSubMessageFlag;

			public Int32 errCode;
			public UInt32 p2pWelrifenId;
			
			// constructor
			public ReqArg_XR_Ans_JoinP2PSession_1() :
				base()
			{
				bSubMessageFlag = true;
			}

			public int GetID()
			{
				return nMsgID;
			}

			public override string GetName()
			{
				return "ReqArg_XR_Ans_JoinP2PSession_1";
			}

			public override int GetLength()
			{
				int length = 0;

				if( !bSubMessageFlag ) {
					length += Serializer.GetIntLength( nMsgID );
				}

				length += Serializer.GetIntLength( errCode );
				length += Serializer.GetUIntLength( p2pWelrifenId );

				return length;
			}

			public override void Save( BinaryWriter stream )
			{
				if( !bSubMessageFlag ) {
					stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );
				}

				Serializer.SaveInt( stream, errCode );
				Serializer.SaveUInt( stream, p2pWelrifenId );
			}

			public override void Load( BinaryReader stream )
			{
				if( !bSubMessageFlag ) {
					int validationInt = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
					if( validationInt != nMsgID ) {
						throw new XDRException( "ReqArg_XR_Ans_JoinP2PSession_1.Load() - Invalid message identifier" );
					}
				}

				errCode = Serializer.LoadInt( stream );
				p2pWelrifenId = Serializer.LoadUInt( stream );
			}

			public void SetSubMessageFlag( bool bSubMessageFlag )
			{
				this.bSubMessageFlag = bSubMessageFlag;
			}

			public bool GetSubMessageFlag()
			{
				return bSubMessageFlag;
			}
		}

	} // _XRPCArgs

} // DRADAVIO.Client
