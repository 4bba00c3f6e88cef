/*
 * Defines the argument records for lobby messages: room list answers, lobby user list requests and
 * answers, requests to release either list, and two layouts of an invite request. Each class holds
 * public scalar fields and generic lists. GetLength predicts the byte count, Save writes the
 * fields in a fixed order, and Load reads them back in the same order. A private sub-message flag
 * decides whether a leading message ID is counted, written and checked. The flag starts true, so
 * the ID is left out unless SetSubMessageFlag(false) is called first. Every list goes on the wire
 * as a 4-byte element count followed by its elements, one Serializer call per element.
 */
using System;
using System.IO;
using System.Net;

namespace DRADAVIO.Client._XRPCArgs
{
    //
    // Get Room List on Lobby
    //
    
    // AnsArg_XL_GetRoomInfoList_1(254674058)
    internal sealed class AnsArg_XL_GetRoomInfoList_1 : XRPC.IMessage
    {
        #region Declaration
        
        // Embeded Message ID: 254674058
        public const int nMsgID = 254674058;
        
        /// <summary>
        /// Starts true, so a new instance neither writes nor expects the leading ID. GetLength,
        /// Save and Load all test this flag, so set it before calling any of them, and give writer
        /// and reader the same value. If Save runs with false and Load with true, Load reads the ID
        /// as errCode and every later field shifts by one 4-byte word.
        /// </summary>
        private bool bSubMessageFlag = true;
        
        /// <summary>
        /// First field in the body, read right after the optional ID. Save and Load treat it as an
        /// ordinary signed int and attach no meaning to its value.
        /// </summary>
        public int errCode;
        public uint roomViewId;
        public uint fromIndex;
        /// <summary>
        /// Each of the twelve lists from here down is written with its own count. This class never
        /// ties their lengths together: Save writes whatever each list holds, and Load fills each
        /// list from its own count.
        /// </summary>
        public System.Collections.Generic.List<uint> roomIdList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<uint> roomNoList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<String> titleList = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<bool> hasPasswordList = new System.Collections.Generic.List<bool>();
        public System.Collections.Generic.List<uint> curUsersList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<uint> curMalesList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<uint> curFemalesList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<uint> maxUsersList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<uint> roomStateList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<uint> gameStateList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<int> creationTimeList = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Saved one element at a time through SaveByte, so each byte costs GetByteLength in
        /// GetLength rather than being written as a single block.
        /// </summary>
        public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List<byte>();
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// Returns the constant whatever the sub-message flag is set to. Unlike the other members
        /// in this class, it carries no override modifier.
        /// </summary>
        public int GetID ()
        {
            return nMsgID;
        }
        
        /// <summary>
        /// Returns a fixed literal that matches the class name and the text used in Load's
        /// exception message.
        /// </summary>
        public override string GetName ()
        {
            return "AnsArg_XL_GetRoomInfoList_1";
        }
        
        #endregion
        
        #region XRPC.IMessage
        
        /// <summary>
        /// Sums the same items that Save writes, in the same order, so any field added to Save must
        /// be added here too. Example: with the flag true and every list empty, the result is the
        /// lengths of errCode, roomViewId and fromIndex plus 12 × 4 = 48 bytes of list counts.
        /// </summary>
        public override int GetLength ()
        {
            int nLength = 0;
            if (! bSubMessageFlag) {
                // The ID is counted only when it will actually be written, mirroring the same test
                // in Save and Load.
                nLength += ( XDR.Translator.Serializer.GetIntLength( nMsgID ) );
            }
            
            nLength += ( XDR.Translator.Serializer.GetIntLength( errCode ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( roomViewId ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( fromIndex ) );
            
            // This 4 covers the count that Save writes with stream.Write on an int, which always
            // emits 4 bytes. It is added even for an empty list.
            nLength += 4;
            foreach (uint rv1 in roomIdList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (uint rv1 in roomNoList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (String rv1 in titleList) {
                // Sized with the same utf-8 encoding that Save uses, so the cost follows the
                // encoded form of the string, not its character count.
                nLength += ( XDR.Translator.Serializer.GetStringLength( rv1 , "utf-8") );
            }
            
            nLength += 4;
            foreach (bool rv1 in hasPasswordList) {
                nLength += ( XDR.Translator.Serializer.GetBooleanLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (uint rv1 in curUsersList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (uint rv1 in curMalesList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (uint rv1 in curFemalesList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (uint rv1 in maxUsersList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (uint rv1 in roomStateList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (uint rv1 in gameStateList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (int rv1 in creationTimeList) {
                nLength += ( XDR.Translator.Serializer.GetIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (byte rv1 in contentData) {
                nLength += ( XDR.Translator.Serializer.GetByteLength( rv1 ) );
            }
            
            return nLength;
        }
        
        /// <summary>
        /// Writes the optional ID, then the three scalars, then the twelve lists in declaration
        /// order. Load depends on exactly this order.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (! bSubMessageFlag) {
                // The ID is written directly with BinaryWriter after IPAddress.HostToNetworkOrder,
                // not through the Serializer. Load undoes it with ReadInt32 and
                // NetworkToHostOrder.
                stream.Write(IPAddress.HostToNetworkOrder( nMsgID ));
            }
            
            XDR.Translator.Serializer.SaveInt( stream, errCode);
            XDR.Translator.Serializer.SaveUInt( stream, roomViewId);
            XDR.Translator.Serializer.SaveUInt( stream, fromIndex);
            
            // Each count uses the same HostToNetworkOrder int write as the ID, and Load reverses
            // it with NetworkToHostOrder before looping.
            stream.Write(IPAddress.HostToNetworkOrder( roomIdList.Count ));
            foreach (uint rv1 in roomIdList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( roomNoList.Count ));
            foreach (uint rv1 in roomNoList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( titleList.Count ));
            foreach (String rv1 in titleList) {
                // The encoding passed here must match the one Load passes to LoadString, or the
                // bytes cannot be read back as the same text.
                XDR.Translator.Serializer.SaveString( stream, rv1, "utf-8");
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( hasPasswordList.Count ));
            foreach (bool rv1 in hasPasswordList) {
                XDR.Translator.Serializer.SaveBoolean( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( curUsersList.Count ));
            foreach (uint rv1 in curUsersList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( curMalesList.Count ));
            foreach (uint rv1 in curMalesList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( curFemalesList.Count ));
            foreach (uint rv1 in curFemalesList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( maxUsersList.Count ));
            foreach (uint rv1 in maxUsersList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( roomStateList.Count ));
            foreach (uint rv1 in roomStateList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( gameStateList.Count ));
            foreach (uint rv1 in gameStateList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( creationTimeList.Count ));
            foreach (int rv1 in creationTimeList) {
                XDR.Translator.Serializer.SaveInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( contentData.Count ));
            foreach (byte rv1 in contentData) {
                XDR.Translator.Serializer.SaveByte( stream, rv1);
            }
            
        }
        
        /// <summary>
        /// Reads fields in the order Save wrote them. There is no length or end check, so a stream
        /// built under a different layout fails or misreads at whichever field first disagrees.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (! bSubMessageFlag) {
                // Reading the ID consumes 4 bytes whether or not it matches.
                int nMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32());
                if (nMessageID != nMsgID) {
                    // Thrown before any field has been assigned, so the instance keeps its
                    // previous values when the ID is wrong.
                    throw new XDR.XDRException( "AnsArg_XL_GetRoomInfoList_1.Load() - Invalid message identifier" );
                }
            }
            errCode = XDR.Translator.Serializer.LoadInt( stream );
            roomViewId = XDR.Translator.Serializer.LoadUInt( stream );
            fromIndex = XDR.Translator.Serializer.LoadUInt( stream );
            // Each list is cleared before it is filled, so loading into a reused instance replaces
            // the old contents instead of appending to them.
            roomIdList.Clear();
            // If the count read here is zero or negative, the loop body never runs, the list stays
            // empty, and the next read starts right after the count.
            int n10 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv11 = 0; rv11 < n10; rv11++) {
                uint rv10 = XDR.Translator.Serializer.LoadUInt( stream );
                roomIdList.Add( rv10);
            }
            roomNoList.Clear();
            int n12 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv13 = 0; rv13 < n12; rv13++) {
                uint rv12 = XDR.Translator.Serializer.LoadUInt( stream );
                roomNoList.Add( rv12);
            }
            titleList.Clear();
            int n14 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv15 = 0; rv15 < n14; rv15++) {
                // Every loaded title passes through DRADAVIOUtils.MakeStringNonNull before it is
                // stored in the list.
                String rv14 = DRADAVIOUtils.MakeStringNonNull( XDR.Translator.Serializer.LoadString( stream , "utf-8") );
                titleList.Add( rv14);
            }
            hasPasswordList.Clear();
            int n16 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv17 = 0; rv17 < n16; rv17++) {
                bool rv16 = XDR.Translator.Serializer.LoadBoolean( stream );
                hasPasswordList.Add( rv16);
            }
            curUsersList.Clear();
            int n18 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv19 = 0; rv19 < n18; rv19++) {
                uint rv18 = XDR.Translator.Serializer.LoadUInt( stream );
                curUsersList.Add( rv18);
            }
            curMalesList.Clear();
            int n20 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv21 = 0; rv21 < n20; rv21++) {
                uint rv20 = XDR.Translator.Serializer.LoadUInt( stream );
                curMalesList.Add( rv20);
            }
            curFemalesList.Clear();
            int n22 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv23 = 0; rv23 < n22; rv23++) {
                uint rv22 = XDR.Translator.Serializer.LoadUInt( stream );
                curFemalesList.Add( rv22);
            }
            maxUsersList.Clear();
            int n24 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv25 = 0; rv25 < n24; rv25++) {
                uint rv24 = XDR.Translator.Serializer.LoadUInt( stream );
                maxUsersList.Add( rv24);
            }
            roomStateList.Clear();
            int n26 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv27 = 0; rv27 < n26; rv27++) {
                uint rv26 = XDR.Translator.Serializer.LoadUInt( stream );
                roomStateList.Add( rv26);
            }
            gameStateList.Clear();
            int n28 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv29 = 0; rv29 < n28; rv29++) {
                uint rv28 = XDR.Translator.Serializer.LoadUInt( stream );
                gameStateList.Add( rv28);
            }
            creationTimeList.Clear();
            int n30 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv31 = 0; rv31 < n30; rv31++) {
                int rv30 = XDR.Translator.Serializer.LoadInt( stream );
                creationTimeList.Add( rv30);
            }
            contentData.Clear();
            // The final list. Nothing after it is read, so any extra bytes in the stream are left
            // for the caller.
            int n32 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv33 = 0; rv33 < n32; rv33++) {
                byte rv32 = XDR.Translator.Serializer.LoadByte( stream );
                contentData.Add( rv32);
            }
            
        }
        
        /// <summary>
        /// Must be called before GetLength, Save or Load for the new value to affect what they
        /// count, write or read.
        /// </summary>
        public void SetSubMessageFlag (bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        
        public bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        
        #endregion
   }
    
    // Reset Room Information List
    
    // ReqArg_XL_ReleaseRoomInfoList_1(2355674)
    internal sealed class ReqArg_XL_ReleaseRoomInfoList_1 : XRPC.IMessage
    {
        #region Declaration
        
        // Embeded Message ID: 2355674
        public const int nMsgID = 2355674;
        
        /// <summary>
        /// Same role as in the other classes here: true by default, and while it is true the ID is
        /// left out of length, output and input.
        /// </summary>
        private bool bSubMessageFlag = true;
        
        /// <summary>
        /// The only body field. With the flag true, it is the whole message.
        /// </summary>
        public uint roomViewId;
        
        #endregion
        
        #region Properties
        
        public int GetID ()
        {
            return nMsgID;
        }
        
        public override string GetName ()
        {
            return "ReqArg_XL_ReleaseRoomInfoList_1";
        }
        
        #endregion
        
        #region XRPC.IMessage
        
        /// <summary>
        /// With the flag true the result is just GetUIntLength(roomViewId). With the flag false it
        /// is the ID length plus that amount.
        /// </summary>
        public override int GetLength ()
        {
            int nLength = 0;
            if (! bSubMessageFlag) {
                nLength += ( XDR.Translator.Serializer.GetIntLength( nMsgID ) );
            }
            
            nLength += ( XDR.Translator.Serializer.GetUIntLength( roomViewId ) );
            
            return nLength;
        }
        
        public override void Save(BinaryWriter stream)
        {
            if (! bSubMessageFlag) {
                stream.Write(IPAddress.HostToNetworkOrder( nMsgID ));
            }
            
            // A single write, so Load only has to read one uint after the optional ID check.
            XDR.Translator.Serializer.SaveUInt( stream, roomViewId);
            
        }
        
        /// <summary>
        /// Reads the optional ID and checks it, then reads roomViewId. The ID check throws before
        /// roomViewId is changed.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (! bSubMessageFlag) {
                int nMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32());
                if (nMessageID != nMsgID) {
                    throw new XDR.XDRException( "ReqArg_XL_ReleaseRoomInfoList_1.Load() - Invalid message identifier" );
                }
            }
            roomViewId = XDR.Translator.Serializer.LoadUInt( stream );
            
        }
        
        public void SetSubMessageFlag (bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        
        public bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        
        #endregion
   }
    
    //
    // Get User List on Lobby
    //
    
    // ReqArg_XL_GetLobbyUserList_1(101535818)
    internal sealed class ReqArg_XL_GetLobbyUserList_1 : XRPC.IMessage
    {
        #region Declaration
        
        // Embeded Message ID: 101535818
        public const int nMsgID = 101535818;
        
        /// <summary>
        /// Defaults to true like the other classes here. Set it before calling GetLength, Save or
        /// Load.
        /// </summary>
        private bool bSubMessageFlag = true;
        
        /// <summary>
        /// The four uints from here on are written first, in this order, and read back in the same
        /// order by Load.
        /// </summary>
        public uint userViewId;
        public uint fromIndex;
        public uint count;
        public uint lobbyUserSortFlag;
        /// <summary>
        /// These three lists are written back to back, each with its own count. Neither Save nor
        /// Load checks that their lengths agree.
        /// </summary>
        public System.Collections.Generic.List<uint> lobbyUserFilterFlagList = new System.Collections.Generic.List<uint>();
        public System.Collections.Generic.List<byte> compareModeList = new System.Collections.Generic.List<byte>();
        public System.Collections.Generic.List<long> compareValueList = new System.Collections.Generic.List<long>();
        /// <summary>
        /// This trailing bool comes after all three lists. Load reaches it only after consuming
        /// every list element, so a wrong count in any list shifts where it is read from.
        /// </summary>
        public bool notifying;
        
        #endregion
        
        #region Properties
        
        public int GetID ()
        {
            return nMsgID;
        }
        
        public override string GetName ()
        {
            return "ReqArg_XL_GetLobbyUserList_1";
        }
        
        #endregion
        
        #region XRPC.IMessage
        
        /// <summary>
        /// Example: with the flag true and all three lists empty, the result is the four uint
        /// lengths, plus 3 × 4 = 12 bytes of counts, plus GetBooleanLength(notifying).
        /// </summary>
        public override int GetLength ()
        {
            int nLength = 0;
            if (! bSubMessageFlag) {
                nLength += ( XDR.Translator.Serializer.GetIntLength( nMsgID ) );
            }
            
            nLength += ( XDR.Translator.Serializer.GetUIntLength( userViewId ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( fromIndex ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( count ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( lobbyUserSortFlag ) );
            
            nLength += 4;
            foreach (uint rv1 in lobbyUserFilterFlagList) {
                nLength += ( XDR.Translator.Serializer.GetUIntLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (byte rv1 in compareModeList) {
                nLength += ( XDR.Translator.Serializer.GetByteLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (long rv1 in compareValueList) {
                // Each long is sized by GetLongLength, matching the SaveLong call in Save and the
                // LoadLong call in Load.
                nLength += ( XDR.Translator.Serializer.GetLongLength( rv1 ) );
            }
            
            nLength += ( XDR.Translator.Serializer.GetBooleanLength( notifying ) );
            
            return nLength;
        }
        
        /// <summary>
        /// Writes the optional ID, the four uints, the three counted lists and then notifying, in
        /// that order.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (! bSubMessageFlag) {
                stream.Write(IPAddress.HostToNetworkOrder( nMsgID ));
            }
            
            XDR.Translator.Serializer.SaveUInt( stream, userViewId);
            XDR.Translator.Serializer.SaveUInt( stream, fromIndex);
            XDR.Translator.Serializer.SaveUInt( stream, count);
            XDR.Translator.Serializer.SaveUInt( stream, lobbyUserSortFlag);
            
            stream.Write(IPAddress.HostToNetworkOrder( lobbyUserFilterFlagList.Count ));
            foreach (uint rv1 in lobbyUserFilterFlagList) {
                XDR.Translator.Serializer.SaveUInt( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( compareModeList.Count ));
            foreach (byte rv1 in compareModeList) {
                XDR.Translator.Serializer.SaveByte( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( compareValueList.Count ));
            foreach (long rv1 in compareValueList) {
                XDR.Translator.Serializer.SaveLong( stream, rv1);
            }
            
            // Written last. Load reads it last too, after compareValueList.
            XDR.Translator.Serializer.SaveBoolean( stream, notifying);
        }
        
        /// <summary>
        /// Reads in the same order Save writes. Each list is cleared before it is filled, so
        /// reusing the instance does not mix old elements with new ones.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (! bSubMessageFlag) {
                int nMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32());
                if (nMessageID != nMsgID) {
                    throw new XDR.XDRException( "ReqArg_XL_GetLobbyUserList_1.Load() - Invalid message identifier" );
                }
            }
            userViewId = XDR.Translator.Serializer.LoadUInt( stream );
            fromIndex = XDR.Translator.Serializer.LoadUInt( stream );
            count = XDR.Translator.Serializer.LoadUInt( stream );
            lobbyUserSortFlag = XDR.Translator.Serializer.LoadUInt( stream );
            lobbyUserFilterFlagList.Clear();
            // A count of zero or less leaves lobbyUserFilterFlagList empty and moves straight on
            // to the next count.
            int n2 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv3 = 0; rv3 < n2; rv3++) {
                uint rv2 = XDR.Translator.Serializer.LoadUInt( stream );
                lobbyUserFilterFlagList.Add( rv2);
            }
            compareModeList.Clear();
            int n4 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv5 = 0; rv5 < n4; rv5++) {
                byte rv4 = XDR.Translator.Serializer.LoadByte( stream );
                compareModeList.Add( rv4);
            }
            compareValueList.Clear();
            int n6 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv7 = 0; rv7 < n6; rv7++) {
                long rv6 = XDR.Translator.Serializer.LoadLong( stream );
                compareValueList.Add( rv6);
            }
            // Read only after the last list loop finishes, matching the position Save gives it.
            notifying = XDR.Translator.Serializer.LoadBoolean( stream );
            
        }
        
        public void SetSubMessageFlag (bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        
        public bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        
        #endregion
   }
    
    // AnsArg_XL_GetLobbyUserList_1(26104346)
    internal sealed class AnsArg_XL_GetLobbyUserList_1 : XRPC.IMessage
    {
        #region Declaration
        
        // Embeded Message ID: 26104346
        public const int nMsgID = 26104346;
        
        /// <summary>
        /// Defaults to true, so the message ID is neither written nor expected until
        /// SetSubMessageFlag(false) is called.
        /// </summary>
        private bool bSubMessageFlag = true;
        
        /// <summary>
        /// Written first in the body, before the view ID and start index.
        /// </summary>
        public int errCode;
        public uint userViewId;
        public uint fromIndex;
        /// <summary>
        /// This list and the six after it are each counted separately. Nothing here ties their
        /// lengths to one another.
        /// </summary>
        public System.Collections.Generic.List<ulong> usnList = new System.Collections.Generic.List<ulong>();
        public System.Collections.Generic.List<String> userIdList = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<String> nickList = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<byte> ageList = new System.Collections.Generic.List<byte>();
        public System.Collections.Generic.List<byte> genderList = new System.Collections.Generic.List<byte>();
        public System.Collections.Generic.List<String> avatarIdList = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List<byte>();
        
        #endregion
        
        #region Properties
        
        public int GetID ()
        {
            return nMsgID;
        }
        
        public override string GetName ()
        {
            return "AnsArg_XL_GetLobbyUserList_1";
        }
        
        #endregion
        
        #region XRPC.IMessage
        
        /// <summary>
        /// Example: with the flag true and all seven lists empty, the result is the lengths of
        /// errCode, userViewId and fromIndex plus 7 × 4 = 28 bytes of counts.
        /// </summary>
        public override int GetLength ()
        {
            int nLength = 0;
            if (! bSubMessageFlag) {
                nLength += ( XDR.Translator.Serializer.GetIntLength( nMsgID ) );
            }
            
            nLength += ( XDR.Translator.Serializer.GetIntLength( errCode ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( userViewId ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( fromIndex ) );
            
            nLength += 4;
            foreach (ulong rv1 in usnList) {
                // Each ulong costs GetULongLength, matching the SaveULong and LoadULong calls used
                // for this list.
                nLength += ( XDR.Translator.Serializer.GetULongLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (String rv1 in userIdList) {
                // All three string lists in this class are sized, saved and loaded with utf-8.
                // Change all three sites together.
                nLength += ( XDR.Translator.Serializer.GetStringLength( rv1 , "utf-8") );
            }
            
            nLength += 4;
            foreach (String rv1 in nickList) {
                nLength += ( XDR.Translator.Serializer.GetStringLength( rv1 , "utf-8") );
            }
            
            nLength += 4;
            foreach (byte rv1 in ageList) {
                nLength += ( XDR.Translator.Serializer.GetByteLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (byte rv1 in genderList) {
                nLength += ( XDR.Translator.Serializer.GetByteLength( rv1 ) );
            }
            
            nLength += 4;
            foreach (String rv1 in avatarIdList) {
                nLength += ( XDR.Translator.Serializer.GetStringLength( rv1 , "utf-8") );
            }
            
            nLength += 4;
            foreach (byte rv1 in contentData) {
                nLength += ( XDR.Translator.Serializer.GetByteLength( rv1 ) );
            }
            
            return nLength;
        }
        
        /// <summary>
        /// Writes the optional ID, the three scalars, and then the seven lists in declaration
        /// order.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (! bSubMessageFlag) {
                stream.Write(IPAddress.HostToNetworkOrder( nMsgID ));
            }
            
            XDR.Translator.Serializer.SaveInt( stream, errCode);
            XDR.Translator.Serializer.SaveUInt( stream, userViewId);
            XDR.Translator.Serializer.SaveUInt( stream, fromIndex);
            
            stream.Write(IPAddress.HostToNetworkOrder( usnList.Count ));
            foreach (ulong rv1 in usnList) {
                // Written with SaveULong, so Load must use LoadULong at the same position for the
                // stream to stay aligned.
                XDR.Translator.Serializer.SaveULong( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( userIdList.Count ));
            foreach (String rv1 in userIdList) {
                XDR.Translator.Serializer.SaveString( stream, rv1, "utf-8");
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( nickList.Count ));
            foreach (String rv1 in nickList) {
                XDR.Translator.Serializer.SaveString( stream, rv1, "utf-8");
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( ageList.Count ));
            foreach (byte rv1 in ageList) {
                XDR.Translator.Serializer.SaveByte( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( genderList.Count ));
            foreach (byte rv1 in genderList) {
                XDR.Translator.Serializer.SaveByte( stream, rv1);
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( avatarIdList.Count ));
            foreach (String rv1 in avatarIdList) {
                XDR.Translator.Serializer.SaveString( stream, rv1, "utf-8");
            }
            
            stream.Write(IPAddress.HostToNetworkOrder( contentData.Count ));
            foreach (byte rv1 in contentData) {
                XDR.Translator.Serializer.SaveByte( stream, rv1);
            }
            
        }
        
        /// <summary>
        /// Checks the ID only when the flag is false, then reads each field in Save's order,
        /// clearing each list before it is filled.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (! bSubMessageFlag) {
                int nMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32());
                if (nMessageID != nMsgID) {
                    throw new XDR.XDRException( "AnsArg_XL_GetLobbyUserList_1.Load() - Invalid message identifier" );
                }
            }
            // Assigned only after the optional ID check has passed.
            errCode = XDR.Translator.Serializer.LoadInt( stream );
            userViewId = XDR.Translator.Serializer.LoadUInt( stream );
            fromIndex = XDR.Translator.Serializer.LoadUInt( stream );
            usnList.Clear();
            // A count of zero or less skips the loop and leaves usnList empty.
            int n8 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv9 = 0; rv9 < n8; rv9++) {
                ulong rv8 = XDR.Translator.Serializer.LoadULong( stream );
                usnList.Add( rv8);
            }
            userIdList.Clear();
            int n10 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv11 = 0; rv11 < n10; rv11++) {
                // Each loaded string passes through DRADAVIOUtils.MakeStringNonNull before it is
                // added, the same as for nickList and avatarIdList.
                String rv10 = DRADAVIOUtils.MakeStringNonNull( XDR.Translator.Serializer.LoadString( stream , "utf-8") );
                userIdList.Add( rv10);
            }
            nickList.Clear();
            int n12 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv13 = 0; rv13 < n12; rv13++) {
                String rv12 = DRADAVIOUtils.MakeStringNonNull( XDR.Translator.Serializer.LoadString( stream , "utf-8") );
                nickList.Add( rv12);
            }
            ageList.Clear();
            int n14 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv15 = 0; rv15 < n14; rv15++) {
                byte rv14 = XDR.Translator.Serializer.LoadByte( stream );
                ageList.Add( rv14);
            }
            genderList.Clear();
            int n16 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv17 = 0; rv17 < n16; rv17++) {
                byte rv16 = XDR.Translator.Serializer.LoadByte( stream );
                genderList.Add( rv16);
            }
            avatarIdList.Clear();
            int n18 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv19 = 0; rv19 < n18; rv19++) {
                String rv18 = DRADAVIOUtils.MakeStringNonNull( XDR.Translator.Serializer.LoadString( stream , "utf-8") );
                avatarIdList.Add( rv18);
            }
            // The last list in this layout. Bytes beyond it are not consumed.
            contentData.Clear();
            int n20 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv21 = 0; rv21 < n20; rv21++) {
                byte rv20 = XDR.Translator.Serializer.LoadByte( stream );
                contentData.Add( rv20);
            }
            
        }
        
        /// <summary>
        /// Set this before GetLength, Save or Load for the flag to take effect.
        /// </summary>
        public void SetSubMessageFlag (bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        
        public bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        
        #endregion
   }
    
    // Discard User Information List
    
    // ReqArg_XL_ReleaseLobbyUserList_1(63305514)
    internal sealed class ReqArg_XL_ReleaseLobbyUserList_1 : XRPC.IMessage
    {
        #region Declaration
        
        // Embeded Message ID: 63305514
        public const int nMsgID = 63305514;
        
        /// <summary>
        /// True by default, so only userViewId is counted, written and read.
        /// </summary>
        private bool bSubMessageFlag = true;
        
        /// <summary>
        /// The only body field. The whole body is a single uint.
        /// </summary>
        public uint userViewId;
        
        #endregion
        
        #region Properties
        
        public int GetID ()
        {
            return nMsgID;
        }
        
        public override string GetName ()
        {
            return "ReqArg_XL_ReleaseLobbyUserList_1";
        }
        
        #endregion
        
        #region XRPC.IMessage
        
        /// <summary>
        /// With the flag true the result is GetUIntLength(userViewId). With the flag false it is
        /// the ID length plus that amount.
        /// </summary>
        public override int GetLength ()
        {
            int nLength = 0;
            if (! bSubMessageFlag) {
                nLength += ( XDR.Translator.Serializer.GetIntLength( nMsgID ) );
            }
            
            nLength += ( XDR.Translator.Serializer.GetUIntLength( userViewId ) );
            
            return nLength;
        }
        
        public override void Save(BinaryWriter stream)
        {
            if (! bSubMessageFlag) {
                stream.Write(IPAddress.HostToNetworkOrder( nMsgID ));
            }
            
            // Load reads this back with LoadUInt, which must stay paired with this SaveUInt.
            XDR.Translator.Serializer.SaveUInt( stream, userViewId);
            
        }
        
        public override void Load(BinaryReader stream)
        {
            if (! bSubMessageFlag) {
                int nMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32());
                if (nMessageID != nMsgID) {
                    throw new XDR.XDRException( "ReqArg_XL_ReleaseLobbyUserList_1.Load() - Invalid message identifier" );
                }
            }
            // Assigned only after the optional ID check has passed. A mismatched ID throws first.
            userViewId = XDR.Translator.Serializer.LoadUInt( stream );
            
        }
        
        public void SetSubMessageFlag (bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        
        public bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        
        #endregion
   }
    
    // ReqArg_XL_InviteToRoom_1(257540698)
    internal sealed class ReqArg_XL_InviteToRoom_1 : XRPC.IMessage
    {
        #region Declaration
        
        // Embeded Message ID: 257540698
        public const int nMsgID = 257540698;
        
        /// <summary>
        /// True by default. It decides whether the shared invite ID is written before usn.
        /// </summary>
        private bool bSubMessageFlag = true;
        
        /// <summary>
        /// Written first after the optional ID, as an 8-byte-class value through SaveULong and
        /// LoadULong.
        /// </summary>
        public ulong usn;
        public uint roomNo;
        /// <summary>
        /// Follows roomNo with a 4-byte count, then one SaveByte call per element.
        /// </summary>
        public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List<byte>();
        
        #endregion
        
        #region Properties
        
        public int GetID ()
        {
            return nMsgID;
        }
        
        public override string GetName ()
        {
            return "ReqArg_XL_InviteToRoom_1";
        }
        
        #endregion
        
        #region XRPC.IMessage
        
        /// <summary>
        /// Example: with the flag true and contentData empty, the result is GetULongLength(usn) +
        /// GetUIntLength(roomNo) + 4. Each byte in contentData then adds its GetByteLength.
        /// </summary>
        public override int GetLength ()
        {
            int nLength = 0;
            if (! bSubMessageFlag) {
                nLength += ( XDR.Translator.Serializer.GetIntLength( nMsgID ) );
            }
            
            nLength += ( XDR.Translator.Serializer.GetULongLength( usn ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( roomNo ) );
            
            nLength += 4;
            foreach (byte rv1 in contentData) {
                nLength += ( XDR.Translator.Serializer.GetByteLength( rv1 ) );
            }
            
            return nLength;
        }
        
        /// <summary>
        /// Writes usn, then roomNo, then the counted contentData. ReqArg_XL_InviteToRoom_2 puts two
        /// extra fields between roomNo and the list.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (! bSubMessageFlag) {
                stream.Write(IPAddress.HostToNetworkOrder( nMsgID ));
            }
            
            XDR.Translator.Serializer.SaveULong( stream, usn);
            XDR.Translator.Serializer.SaveUInt( stream, roomNo);
            
            stream.Write(IPAddress.HostToNetworkOrder( contentData.Count ));
            foreach (byte rv1 in contentData) {
                XDR.Translator.Serializer.SaveByte( stream, rv1);
            }
            
        }
        
        /// <summary>
        /// The ID check here accepts the same ID as ReqArg_XL_InviteToRoom_2, so it cannot tell the
        /// two layouts apart. The body is read as usn, roomNo, then contentData.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (! bSubMessageFlag) {
                int nMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32());
                if (nMessageID != nMsgID) {
                    throw new XDR.XDRException( "ReqArg_XL_InviteToRoom_1.Load() - Invalid message identifier" );
                }
            }
            usn = XDR.Translator.Serializer.LoadULong( stream );
            roomNo = XDR.Translator.Serializer.LoadUInt( stream );
            // Cleared before it is filled, so loading twice into one instance does not stack bytes
            // from both loads.
            contentData.Clear();
            int n2 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv3 = 0; rv3 < n2; rv3++) {
                byte rv2 = XDR.Translator.Serializer.LoadByte( stream );
                contentData.Add( rv2);
            }
            
        }
        
        public void SetSubMessageFlag (bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        
        public bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        
        #endregion
   }
    
    // ReqArg_XL_InviteToRoom_2(257540698)
    internal sealed class ReqArg_XL_InviteToRoom_2 : XRPC.IMessage
    {
        #region Declaration
        
        // Embeded Message ID: 257540698
        public const int nMsgID = 257540698;
        
        /// <summary>
        /// Same flag behaviour as the other classes here: while it is true, nothing about the ID
        /// reaches the stream.
        /// </summary>
        private bool bSubMessageFlag = true;
        
        public ulong usn;
        public uint roomNo;
        /// <summary>
        /// routing and lobbyId sit between roomNo and contentData. This is the only layout
        /// difference from ReqArg_XL_InviteToRoom_1, which uses the same message ID.
        /// </summary>
        public bool routing;
        public uint lobbyId;
        public System.Collections.Generic.List<byte> contentData = new System.Collections.Generic.List<byte>();
        
        #endregion
        
        #region Properties
        
        public int GetID ()
        {
            return nMsgID;
        }
        
        public override string GetName ()
        {
            return "ReqArg_XL_InviteToRoom_2";
        }
        
        #endregion
        
        #region XRPC.IMessage
        
        /// <summary>
        /// Adds GetBooleanLength(routing) and GetUIntLength(lobbyId) to what
        /// ReqArg_XL_InviteToRoom_1 counts, in the same position they hold in Save.
        /// </summary>
        public override int GetLength ()
        {
            int nLength = 0;
            if (! bSubMessageFlag) {
                nLength += ( XDR.Translator.Serializer.GetIntLength( nMsgID ) );
            }
            
            nLength += ( XDR.Translator.Serializer.GetULongLength( usn ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( roomNo ) );
            nLength += ( XDR.Translator.Serializer.GetBooleanLength( routing ) );
            nLength += ( XDR.Translator.Serializer.GetUIntLength( lobbyId ) );
            
            nLength += 4;
            foreach (byte rv1 in contentData) {
                nLength += ( XDR.Translator.Serializer.GetByteLength( rv1 ) );
            }
            
            return nLength;
        }
        
        /// <summary>
        /// Writes usn, roomNo, routing and lobbyId, then the counted contentData.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (! bSubMessageFlag) {
                stream.Write(IPAddress.HostToNetworkOrder( nMsgID ));
            }
            
            XDR.Translator.Serializer.SaveULong( stream, usn);
            XDR.Translator.Serializer.SaveUInt( stream, roomNo);
            XDR.Translator.Serializer.SaveBoolean( stream, routing);
            XDR.Translator.Serializer.SaveUInt( stream, lobbyId);
            
            stream.Write(IPAddress.HostToNetworkOrder( contentData.Count ));
            foreach (byte rv1 in contentData) {
                XDR.Translator.Serializer.SaveByte( stream, rv1);
            }
            
        }
        
        /// <summary>
        /// A stream saved by ReqArg_XL_InviteToRoom_1 passes this ID check, but here the bytes
        /// after roomNo are read as routing and lobbyId instead of as the contentData count.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (! bSubMessageFlag) {
                int nMessageID = IPAddress.NetworkToHostOrder( stream.ReadInt32());
                if (nMessageID != nMsgID) {
                    throw new XDR.XDRException( "ReqArg_XL_InviteToRoom_2.Load() - Invalid message identifier" );
                }
            }
            usn = XDR.Translator.Serializer.LoadULong( stream );
            roomNo = XDR.Translator.Serializer.LoadUInt( stream );
            // Read between roomNo and lobbyId, matching the order in Save.
            routing = XDR.Translator.Serializer.LoadBoolean( stream );
            lobbyId = XDR.Translator.Serializer.LoadUInt( stream );
            contentData.Clear();
            // A count of zero or less leaves contentData empty after the Clear above.
            int n4 = IPAddress.NetworkToHostOrder( stream.ReadInt32());
            for (int rv5 = 0; rv5 < n4; rv5++) {
                byte rv4 = XDR.Translator.Serializer.LoadByte( stream );
                contentData.Add( rv4);
            }
            
        }
        
        /// <summary>
        /// Set before GetLength, Save or Load so that all three agree on whether the ID is present.
        /// </summary>
        public void SetSubMessageFlag (bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        
        public bool GetSubMessageFlag ()
        {
            return this.bSubMessageFlag;
        }
        
        #endregion
   }

}
