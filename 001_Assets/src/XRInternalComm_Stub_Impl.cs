/*
 * Defines the argument messages of an XRPC protocol for joining a room, restoring a session,
 * leaving a room and setting room properties, each one mapping a fixed set of fields to and from a
 * binary stream. Every class uses the same three methods: GetLength adds up the encoded size of
 * each field, Save writes the fields in declared order, and Load reads them back in that same
 * order. The three methods must list the fields identically, or a reader falls out of step with
 * the bytes. Each list is encoded as a four-byte big-endian count followed by its elements. A
 * per-instance flag, true after construction, decides whether a four-byte message id comes before
 * the fields, and Load checks that id against nMsgID only when it is present.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DRADAVIO.Client._XRPCArgs
{
    /// <summary>
    /// Answer to a room join: an error code, the room's scalar fields, the caller's usn, then nine
    /// lists that each carry their own length prefix. Its fields, their order and their encoding
    /// match AnsArg_XR_RestoreSession_1 one for one.
    /// </summary>
    internal sealed class AnsArg_XR_JoinRoom_1 : XRPC.IMessage
    {
        /// <summary>
        /// Counted, written and checked only when bSubMessageFlag is false.
        /// AnsArg_XR_RestoreSession_1 declares the same value, so a header written by either class
        /// passes the other's check in Load.
        /// </summary>
        public const int nMsgID = 145198570;
        /// <summary>
        /// True after construction, which leaves the id header out of GetLength, Save and Load
        /// alike. Because all three methods read this one flag, the writer and the reader of a
        /// stream must agree on it, or the reader takes the first field as the id, or the id as the
        /// first field.
        /// </summary>
        private bool bSubMessageFlag;
        public Int32 errCode;
        public UInt32 roomId;
        public UInt32 roomNo;
        public String roomTitle;
        public UInt32 maxUsers;
        public bool hasPassword;
        public UInt32 roomState;
        public UInt32 gameState;
        public UInt64 myusn;
        /// <summary>
        /// The lists start out allocated and empty, so a freshly built instance encodes each of
        /// them as a zero count with no elements. Load clears and refills these same list objects
        /// rather than replacing them.
        /// </summary>
        public System.Collections.Generic.List<UInt64> usnList = new System.Collections.Generic.List<UInt64>();
        public System.Collections.Generic.List<String> userIdList = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<String> nickList = new System.Collections.Generic.List<String>();
        /// <summary>
        /// Byte lists are encoded element by element through SaveByte, and LoadByte reads them
        /// back. Each element adds GetByteLength to the size rather than a fixed one byte.
        /// </summary>
        public System.Collections.Generic.List<Byte> ageList = new System.Collections.Generic.List<Byte>();
        public System.Collections.Generic.List<Byte> genderList = new System.Collections.Generic.List<Byte>();
        public System.Collections.Generic.List<UInt32> welrifenIdList = new System.Collections.Generic.List<UInt32>();
        public System.Collections.Generic.List<UInt32> p2pWelrifenIdList = new System.Collections.Generic.List<UInt32>();
        public System.Collections.Generic.List<String> avatarIdList = new System.Collections.Generic.List<String>();
        /// <summary>
        /// Opaque trailing payload. Every message in this namespace ends with a contentData list in
        /// the same count-then-bytes form.
        /// </summary>
        public System.Collections.Generic.List<Byte> contentData = new System.Collections.Generic.List<Byte>();

        /// <summary>
        /// Starts in sub-message mode, so a new instance omits the id header until
        /// SetSubMessageFlag(false) is called.
        /// </summary>
        public AnsArg_XR_JoinRoom_1()
        {
            bSubMessageFlag = true;
        }
        public int GetID()
        {
            return nMsgID;
        }
        public override string GetName()
        {
            return "AnsArg_XR_JoinRoom_1";
        }
        /// <summary>
        /// Returns the byte count that Save will produce for the current field values, adding sizes
        /// in the exact order Save writes them. Each list adds a fixed 4 for its Int32 count plus
        /// the sizes of its elements. With the flag true and every list empty, the result is the
        /// scalar field sizes plus 9 × 4 = 36 bytes of counts.
        /// </summary>
        public override int GetLength()
        {
            int dataLength = 0;
            // The header is counted only when Save would also write it, keeping the two in step.
            if (!bSubMessageFlag)
                dataLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
            dataLength += XDR.Translator.Serializer.GetIntLength(errCode);
            dataLength += XDR.Translator.Serializer.GetUIntLength(roomId);
            dataLength += XDR.Translator.Serializer.GetUIntLength(roomNo);
            // The size of a string field depends on the UTF-8 encoding of the current roomTitle,
            // so the length must be computed again after the title changes.
            dataLength += XDR.Translator.Serializer.GetStringLength(roomTitle, "utf-8");
            dataLength += XDR.Translator.Serializer.GetUIntLength(maxUsers);
            dataLength += XDR.Translator.Serializer.GetBooleanLength(hasPassword);
            dataLength += XDR.Translator.Serializer.GetUIntLength(roomState);
            dataLength += XDR.Translator.Serializer.GetUIntLength(gameState);
            dataLength += XDR.Translator.Serializer.GetULongLength(myusn);
            // This 4 matches the Int32 count that Save writes through BinaryWriter.Write(int)
            // ahead of the usnList items. Each of the eight lists that follow adds its own 4 the
            // same way.
            dataLength += 4;
            foreach (UInt64 element in usnList)
            {
                dataLength += XDR.Translator.Serializer.GetULongLength(element);
            }
            dataLength += 4;
            foreach (String element in userIdList)
            {
                dataLength += XDR.Translator.Serializer.GetStringLength(element, "utf-8");
            }
            dataLength += 4;
            foreach (String element in nickList)
            {
                dataLength += XDR.Translator.Serializer.GetStringLength(element, "utf-8");
            }
            dataLength += 4;
            foreach (Byte element in ageList)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            dataLength += 4;
            foreach (Byte element in genderList)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            dataLength += 4;
            foreach (UInt32 element in welrifenIdList)
            {
                dataLength += XDR.Translator.Serializer.GetUIntLength(element);
            }
            dataLength += 4;
            foreach (UInt32 element in p2pWelrifenIdList)
            {
                dataLength += XDR.Translator.Serializer.GetUIntLength(element);
            }
            dataLength += 4;
            foreach (String element in avatarIdList)
            {
                dataLength += XDR.Translator.Serializer.GetStringLength(element, "utf-8");
            }
            dataLength += 4;
            foreach (Byte element in contentData)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            return dataLength;
        }
        /// <summary>
        /// Writes the header (if enabled), then the scalars, then each list as a count followed by
        /// its items. The order here defines the wire layout that Load and GetLength mirror.
        /// </summary>
        public override void Save(System.IO.BinaryWriter stream)
        {
            if (!bSubMessageFlag)
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            XDR.Translator.Serializer.SaveInt(stream, errCode);
            XDR.Translator.Serializer.SaveUInt(stream, roomId);
            XDR.Translator.Serializer.SaveUInt(stream, roomNo);
            XDR.Translator.Serializer.SaveString(stream, roomTitle, "utf-8");
            XDR.Translator.Serializer.SaveUInt(stream, maxUsers);
            XDR.Translator.Serializer.SaveBoolean(stream, hasPassword);
            XDR.Translator.Serializer.SaveUInt(stream, roomState);
            XDR.Translator.Serializer.SaveUInt(stream, gameState);
            XDR.Translator.Serializer.SaveULong(stream, myusn);
            // Each count is taken from its own list at write time, and nothing here checks that
            // the per-user lists have equal lengths. For a count of 3 on a little-endian host the
            // bytes written are 00 00 00 03.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(usnList.Count));
            foreach (UInt64 usnListItem in usnList)
            {
                XDR.Translator.Serializer.SaveULong(stream, usnListItem);
            }
            // Strings in a list are each written through SaveString with UTF-8, so their sizes
            // vary element by element, as GetLength also counts them.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(userIdList.Count));
            foreach (String userIdListItem in userIdList)
            {
                XDR.Translator.Serializer.SaveString(stream, userIdListItem, "utf-8");
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(nickList.Count));
            foreach (String nickListItem in nickList)
            {
                XDR.Translator.Serializer.SaveString(stream, nickListItem, "utf-8");
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(ageList.Count));
            foreach (Byte ageListItem in ageList)
            {
                XDR.Translator.Serializer.SaveByte(stream, ageListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(genderList.Count));
            foreach (Byte genderListItem in genderList)
            {
                XDR.Translator.Serializer.SaveByte(stream, genderListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(welrifenIdList.Count));
            foreach (UInt32 welrifenIdListItem in welrifenIdList)
            {
                XDR.Translator.Serializer.SaveUInt(stream, welrifenIdListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(p2pWelrifenIdList.Count));
            foreach (UInt32 p2pWelrifenIdListItem in p2pWelrifenIdList)
            {
                XDR.Translator.Serializer.SaveUInt(stream, p2pWelrifenIdListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(avatarIdList.Count));
            foreach (String avatarIdListItem in avatarIdList)
            {
                XDR.Translator.Serializer.SaveString(stream, avatarIdListItem, "utf-8");
            }
            // contentData is written last, so any bytes after it in the stream are not part of
            // this message.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach (Byte contentDataItem in contentData)
            {
                XDR.Translator.Serializer.SaveByte(stream, contentDataItem);
            }
        }
        /// <summary>
        /// Overwrites every field from the stream, in Save's order. If the stream ends early, or a
        /// helper throws partway through, the fields already read keep their new values and the
        /// rest keep their old ones.
        /// </summary>
        public override void Load(System.IO.BinaryReader stream)
        {
            if (!bSubMessageFlag)
            {
                // The raw Int32 is turned back from network order before it is compared, matching
                // the conversion Save applies.
                int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                // A mismatch throws before any field is assigned, so the instance stays unchanged
                // in that case.
                if (id != nMsgID)
                    throw new XDR.XDRException("AnsArg_XR_JoinRoom_1.Load() - Invalid message identifier");
            }
            errCode = XDR.Translator.Serializer.LoadInt(stream);
            roomId = XDR.Translator.Serializer.LoadUInt(stream);
            roomNo = XDR.Translator.Serializer.LoadUInt(stream);
            // The loaded title is passed through DRADAVIOUtils.MakeStringNonNull before it is
            // stored. The list strings below are treated the same way.
            roomTitle = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
            maxUsers = XDR.Translator.Serializer.LoadUInt(stream);
            hasPassword = XDR.Translator.Serializer.LoadBoolean(stream);
            roomState = XDR.Translator.Serializer.LoadUInt(stream);
            gameState = XDR.Translator.Serializer.LoadUInt(stream);
            myusn = XDR.Translator.Serializer.LoadULong(stream);
            // Clearing first means a reused instance holds only the new elements rather than
            // appending them to the old ones.
            usnList.Clear();
            // The count is read as a signed Int32. A zero or negative value skips the loop and
            // leaves the list empty without reading any elements.
            int usnListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < usnListLength; i++)
            {
                // LoadULong's result is stored as UInt64, the same type Save wrote through
                // SaveULong.
                UInt64 usnListElement = (UInt64)XDR.Translator.Serializer.LoadULong(stream);
                usnList.Add(usnListElement);
            }
            userIdList.Clear();
            int userIdListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < userIdListLength; i++)
            {
                String userIdListElement = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
                userIdList.Add(userIdListElement);
            }
            nickList.Clear();
            int nickListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < nickListLength; i++)
            {
                String nickListElement = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
                nickList.Add(nickListElement);
            }
            ageList.Clear();
            int ageListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < ageListLength; i++)
            {
                Byte ageListElement = XDR.Translator.Serializer.LoadByte(stream);
                ageList.Add(ageListElement);
            }
            // Counts are read one list at a time, just before that list's elements. Every list
            // therefore has to be consumed in full before the next count is read.
            genderList.Clear();
            int genderListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < genderListLength; i++)
            {
                Byte genderListElement = XDR.Translator.Serializer.LoadByte(stream);
                genderList.Add(genderListElement);
            }
            welrifenIdList.Clear();
            int welrifenIdListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < welrifenIdListLength; i++)
            {
                UInt32 welrifenIdListElement = (UInt32)XDR.Translator.Serializer.LoadUInt(stream);
                welrifenIdList.Add(welrifenIdListElement);
            }
            p2pWelrifenIdList.Clear();
            int p2pWelrifenIdListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < p2pWelrifenIdListLength; i++)
            {
                UInt32 p2pWelrifenIdListElement = (UInt32)XDR.Translator.Serializer.LoadUInt(stream);
                p2pWelrifenIdList.Add(p2pWelrifenIdListElement);
            }
            avatarIdList.Clear();
            int avatarIdListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < avatarIdListLength; i++)
            {
                String avatarIdListElement = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
                avatarIdList.Add(avatarIdListElement);
            }
            contentData.Clear();
            // The last count read, for the contentData bytes that Save writes at the end.
            int contentDataLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < contentDataLength; i++)
            {
                Byte contentDataElement = XDR.Translator.Serializer.LoadByte(stream);
                contentData.Add(contentDataElement);
            }
        }
        /// <summary>
        /// Must be set before GetLength, Save or Load is called, because each of them checks the
        /// flag once, at its start.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }
    }
    /// <summary>
    /// Request to restore a session: a usn and a roomId, followed by two byte lists, lobbyUserToken
    /// and contentData.
    /// </summary>
    internal sealed class ReqArg_XR_RestoreSession_1 : XRPC.IMessage
    {
        /// <summary>
        /// Compared in Load only when the header is enabled through SetSubMessageFlag(false).
        /// </summary>
        public const int nMsgID = 110222506;
        private bool bSubMessageFlag;
        public UInt64 usn;
        public UInt32 roomId;
        /// <summary>
        /// A token carried as raw bytes and written as a count followed by the bytes. An empty list
        /// still costs 4 bytes for its count.
        /// </summary>
        public System.Collections.Generic.List<Byte> lobbyUserToken = new System.Collections.Generic.List<Byte>();
        public System.Collections.Generic.List<Byte> contentData = new System.Collections.Generic.List<Byte>();

        public ReqArg_XR_RestoreSession_1()
        {
            bSubMessageFlag = true;
        }
        public int GetID()
        {
            return nMsgID;
        }
        public override string GetName()
        {
            return "ReqArg_XR_RestoreSession_1";
        }
        /// <summary>
        /// With the flag true and both lists empty, the result is GetULongLength(usn) +
        /// GetUIntLength(roomId) + 8, the 8 being the two list counts.
        /// </summary>
        public override int GetLength()
        {
            int dataLength = 0;
            if (!bSubMessageFlag)
                dataLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
            dataLength += XDR.Translator.Serializer.GetULongLength(usn);
            dataLength += XDR.Translator.Serializer.GetUIntLength(roomId);
            dataLength += 4;
            foreach (Byte element in lobbyUserToken)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            dataLength += 4;
            foreach (Byte element in contentData)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            return dataLength;
        }
        /// <summary>
        /// Writes usn, then roomId, then the token list and the payload list. Load reads them back
        /// in exactly this order.
        /// </summary>
        public override void Save(System.IO.BinaryWriter stream)
        {
            if (!bSubMessageFlag)
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            XDR.Translator.Serializer.SaveULong(stream, usn);
            XDR.Translator.Serializer.SaveUInt(stream, roomId);
            // The token's count is written in network order ahead of its bytes, the same way every
            // list count in this file is written.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(lobbyUserToken.Count));
            foreach (Byte lobbyUserTokenItem in lobbyUserToken)
            {
                XDR.Translator.Serializer.SaveByte(stream, lobbyUserTokenItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach (Byte contentDataItem in contentData)
            {
                XDR.Translator.Serializer.SaveByte(stream, contentDataItem);
            }
        }
        /// <summary>
        /// Reads the two scalars, then refills both byte lists from their counts.
        /// </summary>
        public override void Load(System.IO.BinaryReader stream)
        {
            if (!bSubMessageFlag)
            {
                int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (id != nMsgID)
                    throw new XDR.XDRException("ReqArg_XR_RestoreSession_1.Load() - Invalid message identifier");
            }
            usn = XDR.Translator.Serializer.LoadULong(stream);
            roomId = XDR.Translator.Serializer.LoadUInt(stream);
            // The token is cleared before it is refilled, so a short token read into a reused
            // instance leaves no old bytes behind.
            lobbyUserToken.Clear();
            // A zero or negative count leaves lobbyUserToken empty, and the next Int32 in the
            // stream is then read as the contentData count.
            int lobbyUserTokenLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < lobbyUserTokenLength; i++)
            {
                Byte lobbyUserTokenElement = XDR.Translator.Serializer.LoadByte(stream);
                lobbyUserToken.Add(lobbyUserTokenElement);
            }
            contentData.Clear();
            int contentDataLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < contentDataLength; i++)
            {
                Byte contentDataElement = XDR.Translator.Serializer.LoadByte(stream);
                contentData.Add(contentDataElement);
            }
        }
        /// <summary>
        /// Turning the flag off makes Save write the id and Load expect it. Both ends must use the
        /// same setting.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }
    }
    /// <summary>
    /// Answer to a session restore. Its fields, order and encoding match AnsArg_XR_JoinRoom_1
    /// exactly, so a given byte sequence decodes the same way through either class.
    /// </summary>
    internal sealed class AnsArg_XR_RestoreSession_1 : XRPC.IMessage
    {
        /// <summary>
        /// The same value as AnsArg_XR_JoinRoom_1.nMsgID, so the header check in Load accepts the
        /// output of either class.
        /// </summary>
        public const int nMsgID = 145198570;
        private bool bSubMessageFlag;
        public Int32 errCode;
        public UInt32 roomId;
        public UInt32 roomNo;
        public String roomTitle;
        public UInt32 maxUsers;
        public bool hasPassword;
        public UInt32 roomState;
        public UInt32 gameState;
        public UInt64 myusn;
        public System.Collections.Generic.List<UInt64> usnList = new System.Collections.Generic.List<UInt64>();
        public System.Collections.Generic.List<String> userIdList = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<String> nickList = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<Byte> ageList = new System.Collections.Generic.List<Byte>();
        public System.Collections.Generic.List<Byte> genderList = new System.Collections.Generic.List<Byte>();
        public System.Collections.Generic.List<UInt32> welrifenIdList = new System.Collections.Generic.List<UInt32>();
        public System.Collections.Generic.List<UInt32> p2pWelrifenIdList = new System.Collections.Generic.List<UInt32>();
        public System.Collections.Generic.List<String> avatarIdList = new System.Collections.Generic.List<String>();
        public System.Collections.Generic.List<Byte> contentData = new System.Collections.Generic.List<Byte>();

        public AnsArg_XR_RestoreSession_1()
        {
            bSubMessageFlag = true;
        }
        public int GetID()
        {
            return nMsgID;
        }
        public override string GetName()
        {
            return "AnsArg_XR_RestoreSession_1";
        }
        /// <summary>
        /// The sum follows Save's order. Each of the nine lists adds a 4-byte count plus its
        /// element sizes, and the string elements are measured in UTF-8.
        /// </summary>
        public override int GetLength()
        {
            int dataLength = 0;
            if (!bSubMessageFlag)
                dataLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
            dataLength += XDR.Translator.Serializer.GetIntLength(errCode);
            dataLength += XDR.Translator.Serializer.GetUIntLength(roomId);
            dataLength += XDR.Translator.Serializer.GetUIntLength(roomNo);
            dataLength += XDR.Translator.Serializer.GetStringLength(roomTitle, "utf-8");
            dataLength += XDR.Translator.Serializer.GetUIntLength(maxUsers);
            dataLength += XDR.Translator.Serializer.GetBooleanLength(hasPassword);
            dataLength += XDR.Translator.Serializer.GetUIntLength(roomState);
            dataLength += XDR.Translator.Serializer.GetUIntLength(gameState);
            dataLength += XDR.Translator.Serializer.GetULongLength(myusn);
            // Each 4 matches an Int32 count that Save writes directly, not through the Serializer.
            dataLength += 4;
            foreach (UInt64 element in usnList)
            {
                dataLength += XDR.Translator.Serializer.GetULongLength(element);
            }
            dataLength += 4;
            foreach (String element in userIdList)
            {
                dataLength += XDR.Translator.Serializer.GetStringLength(element, "utf-8");
            }
            dataLength += 4;
            foreach (String element in nickList)
            {
                dataLength += XDR.Translator.Serializer.GetStringLength(element, "utf-8");
            }
            dataLength += 4;
            foreach (Byte element in ageList)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            dataLength += 4;
            foreach (Byte element in genderList)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            dataLength += 4;
            foreach (UInt32 element in welrifenIdList)
            {
                dataLength += XDR.Translator.Serializer.GetUIntLength(element);
            }
            dataLength += 4;
            foreach (UInt32 element in p2pWelrifenIdList)
            {
                dataLength += XDR.Translator.Serializer.GetUIntLength(element);
            }
            dataLength += 4;
            foreach (String element in avatarIdList)
            {
                dataLength += XDR.Translator.Serializer.GetStringLength(element, "utf-8");
            }
            dataLength += 4;
            foreach (Byte element in contentData)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            return dataLength;
        }
        /// <summary>
        /// Writes the same byte layout as AnsArg_XR_JoinRoom_1.Save. A field added here changes
        /// only this class's layout, and the matching Load and GetLength have to follow.
        /// </summary>
        public override void Save(System.IO.BinaryWriter stream)
        {
            if (!bSubMessageFlag)
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            XDR.Translator.Serializer.SaveInt(stream, errCode);
            XDR.Translator.Serializer.SaveUInt(stream, roomId);
            XDR.Translator.Serializer.SaveUInt(stream, roomNo);
            XDR.Translator.Serializer.SaveString(stream, roomTitle, "utf-8");
            XDR.Translator.Serializer.SaveUInt(stream, maxUsers);
            XDR.Translator.Serializer.SaveBoolean(stream, hasPassword);
            XDR.Translator.Serializer.SaveUInt(stream, roomState);
            XDR.Translator.Serializer.SaveUInt(stream, gameState);
            XDR.Translator.Serializer.SaveULong(stream, myusn);
            // The usn count goes out before its items, one SaveULong for each entry in list order.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(usnList.Count));
            foreach (UInt64 usnListItem in usnList)
            {
                XDR.Translator.Serializer.SaveULong(stream, usnListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(userIdList.Count));
            foreach (String userIdListItem in userIdList)
            {
                XDR.Translator.Serializer.SaveString(stream, userIdListItem, "utf-8");
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(nickList.Count));
            foreach (String nickListItem in nickList)
            {
                XDR.Translator.Serializer.SaveString(stream, nickListItem, "utf-8");
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(ageList.Count));
            foreach (Byte ageListItem in ageList)
            {
                XDR.Translator.Serializer.SaveByte(stream, ageListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(genderList.Count));
            foreach (Byte genderListItem in genderList)
            {
                XDR.Translator.Serializer.SaveByte(stream, genderListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(welrifenIdList.Count));
            foreach (UInt32 welrifenIdListItem in welrifenIdList)
            {
                XDR.Translator.Serializer.SaveUInt(stream, welrifenIdListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(p2pWelrifenIdList.Count));
            foreach (UInt32 p2pWelrifenIdListItem in p2pWelrifenIdList)
            {
                XDR.Translator.Serializer.SaveUInt(stream, p2pWelrifenIdListItem);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(avatarIdList.Count));
            foreach (String avatarIdListItem in avatarIdList)
            {
                XDR.Translator.Serializer.SaveString(stream, avatarIdListItem, "utf-8");
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach (Byte contentDataItem in contentData)
            {
                XDR.Translator.Serializer.SaveByte(stream, contentDataItem);
            }
        }
        /// <summary>
        /// Reads the header (if enabled), then the scalars and the nine lists in Save's order. Each
        /// list is cleared before it is refilled.
        /// </summary>
        public override void Load(System.IO.BinaryReader stream)
        {
            if (!bSubMessageFlag)
            {
                int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (id != nMsgID)
                    throw new XDR.XDRException("AnsArg_XR_RestoreSession_1.Load() - Invalid message identifier");
            }
            // errCode is the first field after the optional header, so the header setting changes
            // which four bytes are read as the error code.
            errCode = XDR.Translator.Serializer.LoadInt(stream);
            roomId = XDR.Translator.Serializer.LoadUInt(stream);
            roomNo = XDR.Translator.Serializer.LoadUInt(stream);
            roomTitle = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
            maxUsers = XDR.Translator.Serializer.LoadUInt(stream);
            hasPassword = XDR.Translator.Serializer.LoadBoolean(stream);
            roomState = XDR.Translator.Serializer.LoadUInt(stream);
            gameState = XDR.Translator.Serializer.LoadUInt(stream);
            myusn = XDR.Translator.Serializer.LoadULong(stream);
            // Lists are cleared one at a time, as they are reached. If reading stops earlier,
            // later lists still hold the contents of a previous Load.
            usnList.Clear();
            int usnListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < usnListLength; i++)
            {
                UInt64 usnListElement = (UInt64)XDR.Translator.Serializer.LoadULong(stream);
                usnList.Add(usnListElement);
            }
            userIdList.Clear();
            int userIdListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < userIdListLength; i++)
            {
                String userIdListElement = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
                userIdList.Add(userIdListElement);
            }
            nickList.Clear();
            int nickListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < nickListLength; i++)
            {
                String nickListElement = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
                nickList.Add(nickListElement);
            }
            ageList.Clear();
            int ageListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < ageListLength; i++)
            {
                Byte ageListElement = XDR.Translator.Serializer.LoadByte(stream);
                ageList.Add(ageListElement);
            }
            genderList.Clear();
            int genderListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < genderListLength; i++)
            {
                Byte genderListElement = XDR.Translator.Serializer.LoadByte(stream);
                genderList.Add(genderListElement);
            }
            welrifenIdList.Clear();
            int welrifenIdListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < welrifenIdListLength; i++)
            {
                UInt32 welrifenIdListElement = (UInt32)XDR.Translator.Serializer.LoadUInt(stream);
                welrifenIdList.Add(welrifenIdListElement);
            }
            p2pWelrifenIdList.Clear();
            int p2pWelrifenIdListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < p2pWelrifenIdListLength; i++)
            {
                UInt32 p2pWelrifenIdListElement = (UInt32)XDR.Translator.Serializer.LoadUInt(stream);
                p2pWelrifenIdList.Add(p2pWelrifenIdListElement);
            }
            avatarIdList.Clear();
            int avatarIdListLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < avatarIdListLength; i++)
            {
                String avatarIdListElement = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
                avatarIdList.Add(avatarIdListElement);
            }
            contentData.Clear();
            // Zero or a negative count leaves contentData empty.
            int contentDataLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < contentDataLength; i++)
            {
                Byte contentDataElement = XDR.Translator.Serializer.LoadByte(stream);
                contentData.Add(contentDataElement);
            }
        }
        /// <summary>
        /// Set this before measuring, writing or reading, because each method checks the flag once,
        /// at its start.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }
    }
    /// <summary>
    /// Request to leave a room. Its only field is the contentData payload.
    /// </summary>
    internal sealed class ReqArg_XR_LeaveRoom_1 : XRPC.IMessage
    {
        public const int nMsgID = 73642074;
        private bool bSubMessageFlag;
        public System.Collections.Generic.List<Byte> contentData = new System.Collections.Generic.List<Byte>();

        public ReqArg_XR_LeaveRoom_1()
        {
            bSubMessageFlag = true;
        }
        public int GetID()
        {
            return nMsgID;
        }
        public override string GetName()
        {
            return "ReqArg_XR_LeaveRoom_1";
        }
        /// <summary>
        /// With the flag true and contentData empty the result is exactly 4, the count alone. With
        /// the flag false it becomes GetIntLength(nMsgID) + 4.
        /// </summary>
        public override int GetLength()
        {
            int dataLength = 0;
            if (!bSubMessageFlag)
                dataLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
            dataLength += 4;
            foreach (Byte element in contentData)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            return dataLength;
        }
        /// <summary>
        /// The smallest layout here: an optional header, then a count and the payload bytes.
        /// </summary>
        public override void Save(System.IO.BinaryWriter stream)
        {
            if (!bSubMessageFlag)
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            // Even an empty payload writes a four-byte count of zero, so the message is never zero
            // bytes long.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach (Byte contentDataItem in contentData)
            {
                XDR.Translator.Serializer.SaveByte(stream, contentDataItem);
            }
        }
        /// <summary>
        /// Checks the header when it is enabled, then rebuilds contentData from the count that
        /// follows.
        /// </summary>
        public override void Load(System.IO.BinaryReader stream)
        {
            if (!bSubMessageFlag)
            {
                int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (id != nMsgID)
                    throw new XDR.XDRException("ReqArg_XR_LeaveRoom_1.Load() - Invalid message identifier");
            }
            // The payload is cleared before it is refilled, so a reused instance holds only the
            // bytes of the latest read.
            contentData.Clear();
            // A zero or negative count leaves contentData empty without reading further bytes.
            int contentDataLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < contentDataLength; i++)
            {
                Byte contentDataElement = XDR.Translator.Serializer.LoadByte(stream);
                contentData.Add(contentDataElement);
            }
        }
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }
    }
    /// <summary>
    /// Answer to leaving a room: an error code followed by the contentData payload.
    /// </summary>
    internal sealed class AnsArg_XR_LeaveRoom_1 : XRPC.IMessage
    {
        public const int nMsgID = 59138506;
        private bool bSubMessageFlag;
        public Int32 errCode;
        public System.Collections.Generic.List<Byte> contentData = new System.Collections.Generic.List<Byte>();

        public AnsArg_XR_LeaveRoom_1()
        {
            bSubMessageFlag = true;
        }
        public int GetID()
        {
            return nMsgID;
        }
        public override string GetName()
        {
            return "AnsArg_XR_LeaveRoom_1";
        }
        /// <summary>
        /// Adds the optional header, the size of errCode, 4 for the payload count and the payload
        /// bytes, in the order Save writes them.
        /// </summary>
        public override int GetLength()
        {
            int dataLength = 0;
            if (!bSubMessageFlag)
                dataLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
            dataLength += XDR.Translator.Serializer.GetIntLength(errCode);
            dataLength += 4;
            foreach (Byte element in contentData)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            return dataLength;
        }
        public override void Save(System.IO.BinaryWriter stream)
        {
            if (!bSubMessageFlag)
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            // errCode comes before the payload, and Load reads it first for the same reason.
            XDR.Translator.Serializer.SaveInt(stream, errCode);
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach (Byte contentDataItem in contentData)
            {
                XDR.Translator.Serializer.SaveByte(stream, contentDataItem);
            }
        }
        /// <summary>
        /// Reads errCode and then the payload, after the optional header check.
        /// </summary>
        public override void Load(System.IO.BinaryReader stream)
        {
            if (!bSubMessageFlag)
            {
                int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (id != nMsgID)
                    throw new XDR.XDRException("AnsArg_XR_LeaveRoom_1.Load() - Invalid message identifier");
            }
            // Read as a signed Int32, matching SaveInt on the writing side.
            errCode = XDR.Translator.Serializer.LoadInt(stream);
            contentData.Clear();
            int contentDataLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < contentDataLength; i++)
            {
                Byte contentDataElement = XDR.Translator.Serializer.LoadByte(stream);
                contentData.Add(contentDataElement);
            }
        }
        /// <summary>
        /// This flag has to match the peer's setting, just as in the other messages.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }
    }
    /// <summary>
    /// Request to change room properties: title, maxUsers, roomState, gameState and then the
    /// payload. Its field set differs from the answers above; for example it carries no hasPassword
    /// or roomNo.
    /// </summary>
    internal sealed class ReqArg_XR_SetRoomProperty_1 : XRPC.IMessage
    {
        public const int nMsgID = 196406090;
        private bool bSubMessageFlag;
        public String roomTitle;
        public UInt32 maxUsers;
        public UInt32 roomState;
        public UInt32 gameState;
        public System.Collections.Generic.List<Byte> contentData = new System.Collections.Generic.List<Byte>();

        public ReqArg_XR_SetRoomProperty_1()
        {
            bSubMessageFlag = true;
        }
        public int GetID()
        {
            return nMsgID;
        }
        public override string GetName()
        {
            return "ReqArg_XR_SetRoomProperty_1";
        }
        /// <summary>
        /// The string size depends on the UTF-8 length of roomTitle. The three UInt32 fields and
        /// the payload count add their sizes after it, in Save's order.
        /// </summary>
        public override int GetLength()
        {
            int dataLength = 0;
            if (!bSubMessageFlag)
                dataLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
            // roomTitle goes through the Serializer unchanged here, so what its length helper does
            // with a null title decides the result.
            dataLength += XDR.Translator.Serializer.GetStringLength(roomTitle, "utf-8");
            dataLength += XDR.Translator.Serializer.GetUIntLength(maxUsers);
            dataLength += XDR.Translator.Serializer.GetUIntLength(roomState);
            dataLength += XDR.Translator.Serializer.GetUIntLength(gameState);
            dataLength += 4;
            foreach (Byte element in contentData)
            {
                dataLength += XDR.Translator.Serializer.GetByteLength(element);
            }
            return dataLength;
        }
        /// <summary>
        /// Writes the title first, then the three UInt32 fields, then the payload. Load depends on
        /// this order.
        /// </summary>
        public override void Save(System.IO.BinaryWriter stream)
        {
            if (!bSubMessageFlag)
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            // The string is written through SaveString with UTF-8, the same encoding GetLength
            // measures and Load reads.
            XDR.Translator.Serializer.SaveString(stream, roomTitle, "utf-8");
            XDR.Translator.Serializer.SaveUInt(stream, maxUsers);
            XDR.Translator.Serializer.SaveUInt(stream, roomState);
            XDR.Translator.Serializer.SaveUInt(stream, gameState);
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach (Byte contentDataItem in contentData)
            {
                XDR.Translator.Serializer.SaveByte(stream, contentDataItem);
            }
        }
        /// <summary>
        /// Reads the fields in Save's order after the optional header check, and refills
        /// contentData from its count.
        /// </summary>
        public override void Load(System.IO.BinaryReader stream)
        {
            if (!bSubMessageFlag)
            {
                int id = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (id != nMsgID)
                    throw new XDR.XDRException("ReqArg_XR_SetRoomProperty_1.Load() - Invalid message identifier");
            }
            // The title is passed through DRADAVIOUtils.MakeStringNonNull on reading, while Save
            // writes it without that step.
            roomTitle = DRADAVIOUtils.MakeStringNonNull(XDR.Translator.Serializer.LoadString(stream, "utf-8"));
            maxUsers = XDR.Translator.Serializer.LoadUInt(stream);
            roomState = XDR.Translator.Serializer.LoadUInt(stream);
            gameState = XDR.Translator.Serializer.LoadUInt(stream);
            // Cleared before it is refilled, as in every Load in this file.
            contentData.Clear();
            int contentDataLength = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int i = 0; i < contentDataLength; i++)
            {
                Byte contentDataElement = XDR.Translator.Serializer.LoadByte(stream);
                contentData.Add(contentDataElement);
            }
        }
        /// <summary>
        /// As with the other messages, set the flag before GetLength, Save or Load, and use the
        /// same setting on both ends.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }
        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }
    }
}
