/*
 * Defines the argument messages that the client exchanges over XRPC: restoring a lobby session by
 * ticket or by password, leaving a lobby, and asking for a room info list. Every class follows one
 * pattern: GetLength adds up the encoded size, Save writes the fields in a fixed order, and Load
 * reads them back in that same order, so the three methods must change together, field for field.
 * Each instance has its own bSubMessageFlag, which is true after construction and decides whether
 * a leading message identifier is written and checked. Every list is encoded as an Int32 element
 * count, byte-swapped with HostToNetworkOrder, followed by its elements one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using XDR;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    /*
    *
    *   ANSWER AnsArg_XL_RestoreLobbyTicket_1
    *
    */
    sealed class AnsArg_XL_RestoreLobbyTicket_1 : XRPC.IMessage
    {
        /// <summary>
        /// Written ahead of the fields only when bSubMessageFlag is false. Load then reads the
        /// first 32-bit value, compares it with this constant and throws XDRException if they
        /// differ. The class keeps no other identifying marker in the encoding.
        /// </summary>
        public const int nMsgID = 64079338;
        /// <summary>
        /// Starts as true in the constructor, so by default the identifier header is neither
        /// written nor expected. The writer's Save and the reader's Load must use the same setting.
        /// If the writer leaves the header out but the reader expects it, the reader takes errCode
        /// as the identifier, and the check fails unless that value happens to equal nMsgID.
        /// </summary>
        private bool bSubMessageFlag;
        public int errCode;
        public uint lobbyId;
        public string lobbyName;
        /// <summary>
        /// Encoded as a count and then one Serializer.SaveByte call per byte, not as a single
        /// block, so GetLength also adds one GetByteLength per element.
        /// </summary>
        public List<byte> lobbyUserToken;
        public UInt64 usn;
        public string userId;
        public string nick;
        public byte age;
        public byte gender;
        public string avatarId;
        public string birthdate;
        public List<uint> roomIdList;
        /// <summary>
        /// roomIdList, this list and roomSessionTypeList are each written with their own count.
        /// Nothing in Save or Load requires the three counts to match.
        /// </summary>
        public List<string> roomServerWelrifenAddrList;
        public List<byte> roomSessionTypeList;
        /// <summary>
        /// Last field on the stream, written after the room lists, with its own count prefix.
        /// </summary>
        public List<byte> contentData;

        /// <summary>
        /// All list fields are created here, so GetLength, Save and Load can use them without null
        /// checks. If a list field is later set to null, Save throws NullReferenceException when it
        /// reads that list's Count.
        /// </summary>
        public AnsArg_XL_RestoreLobbyTicket_1()
        {
            bSubMessageFlag = true;
            lobbyUserToken = new List<byte>();
            roomIdList = new List<uint>();
            roomServerWelrifenAddrList = new List<string>();
            roomSessionTypeList = new List<byte>();
            contentData = new List<byte>();
        }

        /// <summary>
        /// Returns the constant whatever bSubMessageFlag is set to. The flag only controls whether
        /// the identifier is also encoded.
        /// </summary>
        public int GetID()
        {
            return nMsgID;
        }


        override public string GetName()
        {
            return "AnsArg_XL_RestoreLobbyTicket_1";
        }
        /// <summary>
        /// Walks the fields in exactly the order Save writes them. Each list adds 4 bytes for its
        /// count plus the size of each element. For example, a three-byte lobbyUserToken adds 4 + 3
        /// × GetByteLength.
        /// </summary>
        override public Int32 GetLength()
        {
            Int32 len;
            len = 0;
            // The header size is counted under the same condition that makes Save write it, so
            // both sides agree on whether those bytes exist.
            if(bSubMessageFlag == false)
            {
                len += Serializer.GetIntLength(nMsgID);
            }
            len += Serializer.GetIntLength(errCode);
            len += Serializer.GetUIntLength(lobbyId);
            len += Serializer.GetStringLength(lobbyName, "utf-8");
            // These 4 bytes cover the count that Save writes with stream.Write.
            // BinaryWriter.Write(int) always emits exactly 4 bytes, whatever the value.
            len += 4;
            foreach(byte element in lobbyUserToken)
            {
                len += Serializer.GetByteLength(element);
            }
            len += Serializer.GetULongLength(usn);
            len += Serializer.GetStringLength(userId, "utf-8");
            len += Serializer.GetStringLength(nick, "utf-8");
            len += Serializer.GetByteLength(age);
            len += Serializer.GetByteLength(gender);
            len += Serializer.GetStringLength(avatarId, "utf-8");
            len += Serializer.GetStringLength(birthdate, "utf-8");
            // Count prefix for roomIdList. The next two constant 4s do the same for the string
            // list and roomSessionTypeList, and the last one is for contentData.
            len += 4;
            foreach(uint element in roomIdList)
            {
                len += Serializer.GetUIntLength(element);
            }
            len += 4;
            foreach(string element in roomServerWelrifenAddrList)
            {
                len += Serializer.GetStringLength(element, "utf-8");
            }
            len += 4;
            foreach(byte element in roomSessionTypeList)
            {
                len += Serializer.GetByteLength(element);
            }
            len += 4;
            foreach(byte element in contentData)
            {
                len += Serializer.GetByteLength(element);
            }
            return len;
        }


        /// <summary>
        /// Writes each field in declaration order, and every list is preceded by its count. Load
        /// relies on this exact sequence, so inserting or moving a field here needs the same change
        /// in Load and GetLength.
        /// </summary>
        override public void Save(BinaryWriter stream)
        {
            if(bSubMessageFlag == false)
            {
                // HostToNetworkOrder swaps the value to big-endian before BinaryWriter writes it
                // out little-endian. On a little-endian host, the four bytes therefore leave in
                // network order.
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            }
            Serializer.SaveInt(stream, errCode);
            Serializer.SaveUInt(stream, lobbyId);
            Serializer.SaveString(stream, lobbyName, "utf-8");
            // The count goes out before the token bytes. With three bytes on a little-endian host,
            // this writes 00 00 00 03 and then the three token bytes.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(lobbyUserToken.Count));
            foreach(byte element in lobbyUserToken)
            {
                Serializer.SaveByte(stream, element);
            }
            // usn comes after the whole token list, so a wrong token count on either side shifts
            // every field after it.
            Serializer.SaveULong(stream, usn);
            Serializer.SaveString(stream, userId, "utf-8");
            Serializer.SaveString(stream, nick, "utf-8");
            Serializer.SaveByte(stream, age);
            Serializer.SaveByte(stream, gender);
            Serializer.SaveString(stream, avatarId, "utf-8");
            Serializer.SaveString(stream, birthdate, "utf-8");
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomIdList.Count));
            foreach(uint element in roomIdList)
            {
                Serializer.SaveUInt(stream, element);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomServerWelrifenAddrList.Count));
            foreach(string element in roomServerWelrifenAddrList)
            {
                Serializer.SaveString(stream, element, "utf-8");
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomSessionTypeList.Count));
            foreach(byte element in roomSessionTypeList)
            {
                Serializer.SaveByte(stream, element);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach(byte element in contentData)
            {
                Serializer.SaveByte(stream, element);
            }
        }

        /// <summary>
        /// Restores the fields in Save's order. If the stream is truncated, stream.ReadInt32 throws
        /// EndOfStreamException at any of the count reads.
        /// </summary>
        override public void Load(BinaryReader stream)
        {
            if(bSubMessageFlag == false)
            {
                // Undoes the swap applied in Save before comparing with nMsgID. The local is named
                // lenOfString but holds the identifier that was read.
                Int32 lenOfString = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (lenOfString != nMsgID)
                {
                    throw new XDRException("AnsArg_XL_RestoreLobbyTicket_1.Load() - Invalid message identifier");
                }
            }
            errCode = Serializer.LoadInt(stream);
            lobbyId = Serializer.LoadUInt(stream);
            lobbyName = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            // Clearing first means a second Load on the same instance replaces the earlier
            // contents instead of appending to them.
            lobbyUserToken.Clear();
            {
                // NetworkToHostOrder reverses Save's swap. The bytes 00 00 00 03, read
                // little-endian, give 0x03000000, and the swap turns that back into 3. The loop
                // runs iLen times; with zero or a negative iLen it adds nothing.
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    lobbyUserToken.Add(element);
                }
            }
            usn = Serializer.LoadULong(stream);
            userId = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            nick = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            age = Serializer.LoadByte(stream);
            gender = Serializer.LoadByte(stream);
            avatarId = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            birthdate = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            // Like lobbyUserToken, this list is cleared before its count and elements are read.
            roomIdList.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    uint element = Serializer.LoadUInt(stream);
                    roomIdList.Add(element);
                }
            }
            roomServerWelrifenAddrList.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    // Each string element goes through DRADAVIOUtils.MakeStringNonNull, just like
                    // the scalar string fields above.
                    string element = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
                    roomServerWelrifenAddrList.Add(element);
                }
            }
            roomSessionTypeList.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    roomSessionTypeList.Add(element);
                }
            }
            contentData.Clear();
            {
                // contentData is read last, matching its final position in Save.
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    contentData.Add(element);
                }
            }
        }

    
        /// <summary>
        /// GetLength, Save and Load all read this flag, so set it before calling any of them.
        /// Changing it between GetLength and Save makes the computed length differ from what Save
        /// writes.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }

        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }


    };  // sealed class AnsArg_XL_RestoreLobbyTicket_1




    /*
    *
    *   REQUEST ReqArg_XL_RestoreLobbyPassword_1
    *
    */
    sealed class ReqArg_XL_RestoreLobbyPassword_1 : XRPC.IMessage
    {
        /// <summary>
        /// Goes on the stream first only when bSubMessageFlag is false, and Load checks it under
        /// the same condition.
        /// </summary>
        public const int nMsgID = 240818922;
        private bool bSubMessageFlag;
        public string userId;
        /// <summary>
        /// Encoded as a UTF-8 string through Serializer.SaveString, in the same way as userId.
        /// Nothing here alters it before encoding.
        /// </summary>
        public string password;
        public uint lobbyId;
        public List<byte> contentData;

        /// <summary>
        /// Only contentData needs allocating, because the other fields are strings or value types.
        /// </summary>
        public ReqArg_XL_RestoreLobbyPassword_1()
        {
            bSubMessageFlag = true;
            contentData = new List<byte>();
        }

        public int GetID()
        {
            return nMsgID;
        }


        override public string GetName()
        {
            return "ReqArg_XL_RestoreLobbyPassword_1";
        }
        /// <summary>
        /// Sums the fields in Save's order. With contentData empty, the result is the two string
        /// lengths, plus the lobbyId length, plus 4 for the zero count, plus the header size when
        /// the flag is false.
        /// </summary>
        override public Int32 GetLength()
        {
            Int32 len;
            len = 0;
            if(bSubMessageFlag == false)
            {
                len += Serializer.GetIntLength(nMsgID);
            }
            len += Serializer.GetStringLength(userId, "utf-8");
            len += Serializer.GetStringLength(password, "utf-8");
            len += Serializer.GetUIntLength(lobbyId);
            len += 4;
            foreach(byte element in contentData)
            {
                len += Serializer.GetByteLength(element);
            }
            return len;
        }


        override public void Save(BinaryWriter stream)
        {
            if(bSubMessageFlag == false)
            {
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            }
            // The order is userId, password, lobbyId, then contentData. Load reads them in exactly
            // this order, so the two must be changed together.
            Serializer.SaveString(stream, userId, "utf-8");
            Serializer.SaveString(stream, password, "utf-8");
            Serializer.SaveUInt(stream, lobbyId);
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach(byte element in contentData)
            {
                Serializer.SaveByte(stream, element);
            }
        }

        override public void Load(BinaryReader stream)
        {
            if(bSubMessageFlag == false)
            {
                Int32 lenOfString = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (lenOfString != nMsgID)
                {
                    throw new XDRException("ReqArg_XL_RestoreLobbyPassword_1.Load() - Invalid message identifier");
                }
            }
            // Both strings are read before lobbyId, matching Save. Swapping these lines would
            // misread every field after them.
            userId = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            password = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            lobbyId = Serializer.LoadUInt(stream);
            // Cleared so that repeated loads into the same instance don't keep old bytes.
            contentData.Clear();
            {
                // The count is swapped back from network order. The bytes 00 00 00 02 yield 2 on a
                // little-endian host, and the loop then reads two bytes.
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    contentData.Add(element);
                }
            }
        }

    
        /// <summary>
        /// Must match the setting the peer used, because it decides whether Save and Load include
        /// the 4-byte identifier.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }

        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }


    };  // sealed class ReqArg_XL_RestoreLobbyPassword_1




    /*
    *
    *   ANSWER AnsArg_XL_RestoreLobbyPassword_1
    *
    */
    sealed class AnsArg_XL_RestoreLobbyPassword_1 : XRPC.IMessage
    {
        /// <summary>
        /// This identifier value, and the full field list and order, are the same as in
        /// AnsArg_XL_RestoreLobbyTicket_1. A stream written by either class therefore loads into
        /// the other, and the identifier check passes for both.
        /// </summary>
        public const int nMsgID = 64079338;
        private bool bSubMessageFlag;
        /// <summary>
        /// Read first after the optional header. Load puts no constraint on its value.
        /// </summary>
        public int errCode;
        public uint lobbyId;
        public string lobbyName;
        public List<byte> lobbyUserToken;
        public UInt64 usn;
        public string userId;
        public string nick;
        public byte age;
        public byte gender;
        public string avatarId;
        public string birthdate;
        public List<uint> roomIdList;
        public List<string> roomServerWelrifenAddrList;
        public List<byte> roomSessionTypeList;
        public List<byte> contentData;

        /// <summary>
        /// Creates every list up front, so encoding an untouched instance writes a zero count for
        /// each list.
        /// </summary>
        public AnsArg_XL_RestoreLobbyPassword_1()
        {
            bSubMessageFlag = true;
            lobbyUserToken = new List<byte>();
            roomIdList = new List<uint>();
            roomServerWelrifenAddrList = new List<string>();
            roomSessionTypeList = new List<byte>();
            contentData = new List<byte>();
        }

        public int GetID()
        {
            return nMsgID;
        }


        override public string GetName()
        {
            return "AnsArg_XL_RestoreLobbyPassword_1";
        }
        /// <summary>
        /// Mirrors Save field for field. Each of the five lists adds 4 for its count plus the size
        /// of each element, so five empty lists contribute 20.
        /// </summary>
        override public Int32 GetLength()
        {
            Int32 len;
            len = 0;
            if(bSubMessageFlag == false)
            {
                len += Serializer.GetIntLength(nMsgID);
            }
            len += Serializer.GetIntLength(errCode);
            len += Serializer.GetUIntLength(lobbyId);
            len += Serializer.GetStringLength(lobbyName, "utf-8");
            len += 4;
            foreach(byte element in lobbyUserToken)
            {
                len += Serializer.GetByteLength(element);
            }
            len += Serializer.GetULongLength(usn);
            len += Serializer.GetStringLength(userId, "utf-8");
            len += Serializer.GetStringLength(nick, "utf-8");
            len += Serializer.GetByteLength(age);
            len += Serializer.GetByteLength(gender);
            len += Serializer.GetStringLength(avatarId, "utf-8");
            len += Serializer.GetStringLength(birthdate, "utf-8");
            // Count prefix for roomIdList, which is followed by one GetUIntLength per room id.
            len += 4;
            foreach(uint element in roomIdList)
            {
                len += Serializer.GetUIntLength(element);
            }
            len += 4;
            foreach(string element in roomServerWelrifenAddrList)
            {
                len += Serializer.GetStringLength(element, "utf-8");
            }
            len += 4;
            foreach(byte element in roomSessionTypeList)
            {
                len += Serializer.GetByteLength(element);
            }
            len += 4;
            foreach(byte element in contentData)
            {
                len += Serializer.GetByteLength(element);
            }
            return len;
        }


        /// <summary>
        /// Writes the same sequence as AnsArg_XL_RestoreLobbyTicket_1.Save. Load below depends on
        /// this order.
        /// </summary>
        override public void Save(BinaryWriter stream)
        {
            if(bSubMessageFlag == false)
            {
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            }
            Serializer.SaveInt(stream, errCode);
            Serializer.SaveUInt(stream, lobbyId);
            Serializer.SaveString(stream, lobbyName, "utf-8");
            // The token count is written before the token bytes. Load reads the count first to
            // know how many bytes belong to the token before usn starts.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(lobbyUserToken.Count));
            foreach(byte element in lobbyUserToken)
            {
                Serializer.SaveByte(stream, element);
            }
            Serializer.SaveULong(stream, usn);
            Serializer.SaveString(stream, userId, "utf-8");
            Serializer.SaveString(stream, nick, "utf-8");
            Serializer.SaveByte(stream, age);
            Serializer.SaveByte(stream, gender);
            Serializer.SaveString(stream, avatarId, "utf-8");
            Serializer.SaveString(stream, birthdate, "utf-8");
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomIdList.Count));
            foreach(uint element in roomIdList)
            {
                Serializer.SaveUInt(stream, element);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomServerWelrifenAddrList.Count));
            foreach(string element in roomServerWelrifenAddrList)
            {
                Serializer.SaveString(stream, element, "utf-8");
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomSessionTypeList.Count));
            foreach(byte element in roomSessionTypeList)
            {
                Serializer.SaveByte(stream, element);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach(byte element in contentData)
            {
                Serializer.SaveByte(stream, element);
            }
        }

        /// <summary>
        /// Reads fields in Save's order, and throws XDRException when a required identifier does
        /// not match.
        /// </summary>
        override public void Load(BinaryReader stream)
        {
            if(bSubMessageFlag == false)
            {
                Int32 lenOfString = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (lenOfString != nMsgID)
                {
                    throw new XDRException("AnsArg_XL_RestoreLobbyPassword_1.Load() - Invalid message identifier");
                }
            }
            errCode = Serializer.LoadInt(stream);
            lobbyId = Serializer.LoadUInt(stream);
            lobbyName = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            // Cleared before refilling, so the list ends up holding only this stream's token.
            lobbyUserToken.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    lobbyUserToken.Add(element);
                }
            }
            usn = Serializer.LoadULong(stream);
            userId = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            nick = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            age = Serializer.LoadByte(stream);
            gender = Serializer.LoadByte(stream);
            avatarId = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            birthdate = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
            roomIdList.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    uint element = Serializer.LoadUInt(stream);
                    roomIdList.Add(element);
                }
            }
            // Every string read from the stream is passed through DRADAVIOUtils.MakeStringNonNull
            // before it is added.
            roomServerWelrifenAddrList.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    string element = DRADAVIOUtils.MakeStringNonNull( Serializer.LoadString(stream, "utf-8") );
                    roomServerWelrifenAddrList.Add(element);
                }
            }
            roomSessionTypeList.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    roomSessionTypeList.Add(element);
                }
            }
            // Last field. The stream position after this loop is the end of this message's
            // encoding.
            contentData.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    contentData.Add(element);
                }
            }
        }

    
        /// <summary>
        /// Controls only the identifier header. The field encoding is the same either way.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }

        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }


    };  // sealed class AnsArg_XL_RestoreLobbyPassword_1




    /*
    *
    *   REQUEST ReqArg_XL_LeaveLobby_1
    *
    */
    sealed class ReqArg_XL_LeaveLobby_1 : XRPC.IMessage
    {
        /// <summary>
        /// Checked on Load and written on Save only when bSubMessageFlag is false.
        /// </summary>
        public const int nMsgID = 65714554;
        private bool bSubMessageFlag;
        /// <summary>
        /// The only payload field, so the encoding is just an optional header, a count and the
        /// bytes.
        /// </summary>
        public List<byte> contentData;

        public ReqArg_XL_LeaveLobby_1()
        {
            bSubMessageFlag = true;
            contentData = new List<byte>();
        }

        public int GetID()
        {
            return nMsgID;
        }


        override public string GetName()
        {
            return "ReqArg_XL_LeaveLobby_1";
        }
        /// <summary>
        /// With the flag true and two content bytes, this returns 4 + 2 × GetByteLength. Clearing
        /// the flag adds GetIntLength(nMsgID).
        /// </summary>
        override public Int32 GetLength()
        {
            Int32 len;
            len = 0;
            if(bSubMessageFlag == false)
            {
                len += Serializer.GetIntLength(nMsgID);
            }
            len += 4;
            foreach(byte element in contentData)
            {
                len += Serializer.GetByteLength(element);
            }
            return len;
        }


        override public void Save(BinaryWriter stream)
        {
            if(bSubMessageFlag == false)
            {
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            }
            // An empty contentData still writes the 4-byte count, here 00 00 00 00, so the message
            // is never zero-length.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach(byte element in contentData)
            {
                Serializer.SaveByte(stream, element);
            }
        }

        override public void Load(BinaryReader stream)
        {
            if(bSubMessageFlag == false)
            {
                Int32 lenOfString = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (lenOfString != nMsgID)
                {
                    throw new XDRException("ReqArg_XL_LeaveLobby_1.Load() - Invalid message identifier");
                }
            }
            // Cleared first, so a reused instance holds only the newly read bytes.
            contentData.Clear();
            {
                // A count of zero leaves contentData empty, and the reader then sits right after
                // these 4 bytes.
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    contentData.Add(element);
                }
            }
        }

    
        /// <summary>
        /// Setting this to false before Save makes the identifier the first 4 bytes, and Load then
        /// requires them.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }

        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }


    };  // sealed class ReqArg_XL_LeaveLobby_1




    /*
    *
    *   ANSWER AnsArg_XL_LeaveLobby_1
    *
    */
    sealed class AnsArg_XL_LeaveLobby_1 : XRPC.IMessage
    {
        /// <summary>
        /// Checked against the first 32-bit value only when the header is enabled.
        /// </summary>
        public const int nMsgID = 153186826;
        private bool bSubMessageFlag;
        /// <summary>
        /// Encoded before contentData. Load assigns it straight from the stream without any check.
        /// </summary>
        public int errCode;
        public List<byte> contentData;

        public AnsArg_XL_LeaveLobby_1()
        {
            bSubMessageFlag = true;
            contentData = new List<byte>();
        }

        public int GetID()
        {
            return nMsgID;
        }


        override public string GetName()
        {
            return "AnsArg_XL_LeaveLobby_1";
        }
        override public Int32 GetLength()
        {
            Int32 len;
            len = 0;
            if(bSubMessageFlag == false)
            {
                len += Serializer.GetIntLength(nMsgID);
            }
            // errCode's size is counted ahead of the count prefix, in the same position Save
            // writes it.
            len += Serializer.GetIntLength(errCode);
            len += 4;
            foreach(byte element in contentData)
            {
                len += Serializer.GetByteLength(element);
            }
            return len;
        }


        override public void Save(BinaryWriter stream)
        {
            if(bSubMessageFlag == false)
            {
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            }
            // errCode goes first, then contentData's count and bytes. Load reads them in this
            // order.
            Serializer.SaveInt(stream, errCode);
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(contentData.Count));
            foreach(byte element in contentData)
            {
                Serializer.SaveByte(stream, element);
            }
        }

        override public void Load(BinaryReader stream)
        {
            if(bSubMessageFlag == false)
            {
                Int32 lenOfString = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (lenOfString != nMsgID)
                {
                    throw new XDRException("AnsArg_XL_LeaveLobby_1.Load() - Invalid message identifier");
                }
            }
            // Read before the list, matching Save. Reading the count first would treat errCode's
            // bytes as the length.
            errCode = Serializer.LoadInt(stream);
            contentData.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    contentData.Add(element);
                }
            }
        }

    
        /// <summary>
        /// Has to be set the same way on both ends, because it adds or removes the leading
        /// identifier.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }

        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }


    };  // sealed class AnsArg_XL_LeaveLobby_1




    /*
    *
    *   REQUEST ReqArg_XL_GetRoomInfoList_1
    *
    */
    sealed class ReqArg_XL_GetRoomInfoList_1 : XRPC.IMessage
    {
        /// <summary>
        /// Written and checked only when bSubMessageFlag is false.
        /// </summary>
        public const int nMsgID = 98500842;
        private bool bSubMessageFlag;
        /// <summary>
        /// The four uint fields here are encoded one after another, before any list.
        /// </summary>
        public uint roomViewId;
        public uint fromIndex;
        public uint count;
        public uint roomSortFlag;
        public List<uint> roomFilterList;
        /// <summary>
        /// compareModeList, compareValueList and roomFilterList each carry their own count. The
        /// encoding does not require their lengths to match.
        /// </summary>
        public List<byte> compareModeList;
        /// <summary>
        /// Each element is encoded with Serializer.SaveLong, and GetLength counts each one with
        /// GetLongLength.
        /// </summary>
        public List<long> compareValueList;
        /// <summary>
        /// The last field, encoded after all three lists.
        /// </summary>
        public bool notifying;

        /// <summary>
        /// Allocates the three lists, so an unset request encodes three zero counts.
        /// </summary>
        public ReqArg_XL_GetRoomInfoList_1()
        {
            bSubMessageFlag = true;
            roomFilterList = new List<uint>();
            compareModeList = new List<byte>();
            compareValueList = new List<long>();
        }

        public int GetID()
        {
            return nMsgID;
        }


        override public string GetName()
        {
            return "ReqArg_XL_GetRoomInfoList_1";
        }
        /// <summary>
        /// Adds the four uint sizes, then 4 plus the element sizes for each list, then the
        /// boolean's size. For example, two filters, two modes and two values with the flag true
        /// give four uint lengths + 4 + 2 × uint + 4 + 2 × byte + 4 + 2 × long + the boolean
        /// length.
        /// </summary>
        override public Int32 GetLength()
        {
            Int32 len;
            len = 0;
            if(bSubMessageFlag == false)
            {
                len += Serializer.GetIntLength(nMsgID);
            }
            len += Serializer.GetUIntLength(roomViewId);
            len += Serializer.GetUIntLength(fromIndex);
            len += Serializer.GetUIntLength(count);
            len += Serializer.GetUIntLength(roomSortFlag);
            len += 4;
            foreach(uint element in roomFilterList)
            {
                len += Serializer.GetUIntLength(element);
            }
            len += 4;
            foreach(byte element in compareModeList)
            {
                len += Serializer.GetByteLength(element);
            }
            len += 4;
            foreach(long element in compareValueList)
            {
                len += Serializer.GetLongLength(element);
            }
            // The boolean's size is added last, matching notifying's position after the lists in
            // Save.
            len += Serializer.GetBooleanLength(notifying);
            return len;
        }


        /// <summary>
        /// Writes the scalars, then the three counted lists, then notifying. Load mirrors this
        /// sequence.
        /// </summary>
        override public void Save(BinaryWriter stream)
        {
            if(bSubMessageFlag == false)
            {
                stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
            }
            Serializer.SaveUInt(stream, roomViewId);
            Serializer.SaveUInt(stream, fromIndex);
            Serializer.SaveUInt(stream, count);
            Serializer.SaveUInt(stream, roomSortFlag);
            // Each list's count goes out just before its elements. Without the count, Load could
            // not tell where roomFilterList ends and compareModeList begins.
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(roomFilterList.Count));
            foreach(uint element in roomFilterList)
            {
                Serializer.SaveUInt(stream, element);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(compareModeList.Count));
            foreach(byte element in compareModeList)
            {
                Serializer.SaveByte(stream, element);
            }
            stream.Write(System.Net.IPAddress.HostToNetworkOrder(compareValueList.Count));
            foreach(long element in compareValueList)
            {
                Serializer.SaveLong(stream, element);
            }
            // Written after compareValueList, so any miscount in an earlier list also misplaces
            // this value.
            Serializer.SaveBoolean(stream, notifying);
        }

        /// <summary>
        /// Restores the scalars first, then each list after clearing it, then notifying, all in
        /// Save's order.
        /// </summary>
        override public void Load(BinaryReader stream)
        {
            if(bSubMessageFlag == false)
            {
                Int32 lenOfString = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (lenOfString != nMsgID)
                {
                    throw new XDRException("ReqArg_XL_GetRoomInfoList_1.Load() - Invalid message identifier");
                }
            }
            // The four uint reads must stay in this exact order, because they are not labelled in
            // the stream.
            roomViewId = Serializer.LoadUInt(stream);
            fromIndex = Serializer.LoadUInt(stream);
            count = Serializer.LoadUInt(stream);
            roomSortFlag = Serializer.LoadUInt(stream);
            roomFilterList.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    uint element = Serializer.LoadUInt(stream);
                    roomFilterList.Add(element);
                }
            }
            // Clearing before reading stops modes left from an earlier Load from mixing with new
            // ones.
            compareModeList.Clear();
            {
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    byte element = Serializer.LoadByte(stream);
                    compareModeList.Add(element);
                }
            }
            compareValueList.Clear();
            {
                // The loop runs iLen times and reads one long each time. A negative count adds
                // nothing.
                Int32 iLen = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
                for(int worki = 0; worki < iLen; worki++)
                {
                    long element = Serializer.LoadLong(stream);
                    compareValueList.Add(element);
                }
            }
            // Read last, once all list elements have been consumed.
            notifying = Serializer.LoadBoolean(stream);
        }

    
        /// <summary>
        /// Decides whether the 4-byte identifier comes before roomViewId on Save and is expected on
        /// Load.
        /// </summary>
        public void SetSubMessageFlag(bool bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }

        public bool GetSubMessageFlag()
        {
            return this.bSubMessageFlag;
        }


    };  // sealed class ReqArg_XL_GetRoomInfoList_1


}
