/*
 * Defines binary message bodies for lobby join and restore exchanges. Each type pairs a fixed
 * field set with three routines that must agree: GetLength sums the byte sizes, Save writes the
 * fields, and Load reads them back in the same sequence. Scalars and strings go through the XDR
 * Serializer. Each byte list is framed by a 4-byte element count, converted with
 * IPAddress.HostToNetworkOrder and written straight to the BinaryWriter, followed by one
 * Serializer byte per element. Every instance starts in sub-message mode, where no message
 * identifier is written or expected. Calling SetSubMessageFlag(false) before Save or Load adds a
 * leading identifier, which Load verifies and rejects with XDRException on mismatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using XRPC;
using IMessage = XRPC.IMessage;

namespace DRADAVIO.Client._XRPCArgs
{
    /// <summary>
    /// Answer to an anonymous lobby join. It carries an error code, the lobby identifier and name,
    /// a token as a byte list, and an opaque content byte list, serialized in exactly that order.
    /// </summary>
    internal sealed class AnsArg_XL_JoinLobbyAnonymous_1 : IMessage
    {
        /// <summary>
        /// Written as a leading header only when the sub-message flag is false. Load compares the
        /// decoded header with this value.
        /// </summary>
        public const int nMsgID = 155702746;
        /// <summary>
        /// True means the body is embedded without its own identifier. Every constructor here sets
        /// it to true, so a standalone frame needs SetSubMessageFlag(false) first.
        /// </summary>
        private bool bSubMessageFlag;
        public int errCode;
        public UInt32 lobbyId;
        public string lobbyName;
        public List<byte> lobbyUserToken;
        public List<byte> contentData;

        /// <summary>
        /// Allocating both lists here lets Save and GetLength enumerate them without null checks
        /// and lets Load clear and refill the same instances. String fields stay null until they
        /// are assigned or loaded.
        /// </summary>
        public AnsArg_XL_JoinLobbyAnonymous_1()
        {
            this.lobbyUserToken = new List<byte>();
            this.contentData = new List<byte>();
            this.bSubMessageFlag = true;
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "AnsArg_XL_JoinLobbyAnonymous_1";
        }

        /// <summary>
        /// Adds each field's Serializer size in the order Save writes them, plus 4 bytes per list
        /// for its count prefix. For example, with the flag true, a 3-byte token and empty content
        /// data, the total is the errCode, lobbyId and lobbyName sizes, plus 4 + 3 × GetByteLength,
        /// plus 4. A field added to Save but not here makes buffers sized from this value wrong.
        /// </summary>
        public override int GetLength()
        {
            int nBufferSize = 0;
            // The identifier size is counted only when Save will actually write it, so the length
            // follows the flag.
            if (!(this.bSubMessageFlag))
            {
                nBufferSize += Serializer.GetIntLength(nMsgID);
            }
            nBufferSize += Serializer.GetIntLength(errCode);
            nBufferSize += Serializer.GetUIntLength(lobbyId);
            nBufferSize += Serializer.GetStringLength(lobbyName, "utf-8");
            // The fixed 4 matches the Int32 count that Save writes before the list bytes. An empty
            // list still costs these 4 bytes.
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarlobbyUserToken in lobbyUserToken)
            {
                nBufferSize += Serializer.GetByteLength(itemVarlobbyUserToken);
            }
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarcontentData in contentData)
            {
                nBufferSize += Serializer.GetByteLength(itemVarcontentData);
            }
            return nBufferSize;
        }

        /// <summary>
        /// Writes errCode, lobbyId, lobbyName, the token list and the content list, in that order.
        /// Load reads the same sequence, so both must change together.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (!(this.bSubMessageFlag))
            {
                // BinaryWriter writes an Int32 little-endian. Swapping to network order first
                // therefore puts the identifier on the wire big-endian on little-endian hosts, and
                // Load applies the reverse swap.
                int _msgId = IPAddress.HostToNetworkOrder(nMsgID);
                stream.Write(_msgId);
            }
            Serializer.SaveInt(stream, errCode);
            Serializer.SaveUInt(stream, lobbyId);
            Serializer.SaveString(stream, lobbyName, "utf-8");
            // The count goes out as a raw Int32 in network order ahead of the bytes. This tells
            // the reader how many single-byte reads follow.
            int _lobbyUserToken_num = IPAddress.HostToNetworkOrder(lobbyUserToken.Count);
            stream.Write(_lobbyUserToken_num);
            foreach (byte itemVarlobbyUserToken in lobbyUserToken)
            {
                Serializer.SaveByte(stream, itemVarlobbyUserToken);
            }
            int _contentData_num = IPAddress.HostToNetworkOrder(contentData.Count);
            stream.Write(_contentData_num);
            foreach (byte itemVarcontentData in contentData)
            {
                Serializer.SaveByte(stream, itemVarcontentData);
            }
        }
        /// <summary>
        /// Fills this instance from the stream in the order Save wrote it. If the stream ends
        /// early, BinaryReader throws EndOfStreamException; fields already read keep their new
        /// values and later ones keep their old ones.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                // Checked only outside sub-message mode. A mismatching header aborts before any
                // field is touched.
                if (_msgId != nMsgID)
                {
                    throw new XDRException("AnsArg_XL_JoinLobbyAnonymous_1.Load() - Invalid message identifier");
                }
            }
            errCode = Serializer.LoadInt(stream);
            lobbyId = Serializer.LoadUInt(stream);
            lobbyName = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            // Clearing first means reloading a reused instance replaces the old token instead of
            // appending to it.
            lobbyUserToken.Clear();
            // The count is read as a raw Int32 and swapped back from network order. A count of 0
            // or any negative value skips the loop and leaves the list empty.
            int _lobbyUserToken_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _lobbyUserToken_num; ++varj)
            {
                byte itemVarlobbyUserToken = Serializer.LoadByte(stream);
                lobbyUserToken.Add(itemVarlobbyUserToken);
            }
            // Cleared for the same reason as the token list, so a second Load on one instance
            // yields only the newly read content bytes.
            contentData.Clear();
            int _contentData_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _contentData_num; ++varj)
            {
                byte itemVarcontentData = Serializer.LoadByte(stream);
                contentData.Add(itemVarcontentData);
            }
        }

        /// <summary>
        /// Set this before GetLength, Save or Load, since all three branch on it. If Save and Load
        /// run with different settings, one side expects the 4-byte identifier where the other
        /// wrote the first field, and every later read is shifted.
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
    /// Request to join a lobby with a ticket, keyed by a string user identifier. On the wire the
    /// ticket list comes before lobbyId, unlike the declaration order, because GetLength, Save and
    /// Load all place it there.
    /// </summary>
    internal sealed class ReqArg_XL_JoinLobbyTicket_1 : IMessage
    {
        /// <summary>
        /// The same value is used by ReqArg_XL_JoinLobbyTicket_2 and both RestoreLobbyTicket
        /// requests. When the identifier header is in use, Load's check accepts bytes from any of
        /// these four layouts, so the receiver must already know which type to expect.
        /// </summary>
        public const int nMsgID = 240818922;
        private bool bSubMessageFlag;
        public string userId;
        public UInt32 lobbyId;
        public List<byte> ticket;
        public List<byte> contentData;

        /// <summary>
        /// Both byte lists start empty, so Save with nothing assigned writes two zero counts and no
        /// list bytes.
        /// </summary>
        public ReqArg_XL_JoinLobbyTicket_1()
        {
            this.ticket = new List<byte>();
            this.contentData = new List<byte>();
            this.bSubMessageFlag = true;
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_JoinLobbyTicket_1";
        }

        /// <summary>
        /// Sums the sizes in wire order: userId, 4 plus the ticket bytes, lobbyId, and 4 plus the
        /// content bytes. The identifier is added first when the flag is false.
        /// </summary>
        public override int GetLength()
        {
            int nBufferSize = 0;
            if (!(this.bSubMessageFlag))
            {
                nBufferSize += Serializer.GetIntLength(nMsgID);
            }
            nBufferSize += Serializer.GetStringLength(userId, "utf-8");
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarticket in ticket)
            {
                nBufferSize += Serializer.GetByteLength(itemVarticket);
            }
            nBufferSize += Serializer.GetUIntLength(lobbyId);
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarcontentData in contentData)
            {
                nBufferSize += Serializer.GetByteLength(itemVarcontentData);
            }
            return nBufferSize;
        }

        /// <summary>
        /// Writes userId, then the counted ticket bytes, then lobbyId, then the counted content
        /// bytes.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.HostToNetworkOrder(nMsgID);
                stream.Write(_msgId);
            }
            Serializer.SaveString(stream, userId, "utf-8");
            int _ticket_num = IPAddress.HostToNetworkOrder(ticket.Count);
            stream.Write(_ticket_num);
            foreach (byte itemVarticket in ticket)
            {
                Serializer.SaveByte(stream, itemVarticket);
            }
            Serializer.SaveUInt(stream, lobbyId);
            int _contentData_num = IPAddress.HostToNetworkOrder(contentData.Count);
            stream.Write(_contentData_num);
            foreach (byte itemVarcontentData in contentData)
            {
                Serializer.SaveByte(stream, itemVarcontentData);
            }
        }
        /// <summary>
        /// Reads the fields back in Save's order. Each list is cleared before it is refilled, so a
        /// reused instance holds only the bytes from this stream.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (_msgId != nMsgID)
                {
                    throw new XDRException("ReqArg_XL_JoinLobbyTicket_1.Load() - Invalid message identifier");
                }
            }
            // Strings are read with the same utf-8 encoding name that Save passes. Writing and
            // reading with different encodings would garble non-ASCII text.
            userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            ticket.Clear();
            int _ticket_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _ticket_num; ++varj)
            {
                byte itemVarticket = Serializer.LoadByte(stream);
                ticket.Add(itemVarticket);
            }
            // lobbyId follows the ticket bytes, so a wrong ticket count shifts this read and every
            // one after it.
            lobbyId = Serializer.LoadUInt(stream);
            contentData.Clear();
            int _contentData_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _contentData_num; ++varj)
            {
                byte itemVarcontentData = Serializer.LoadByte(stream);
                contentData.Add(itemVarcontentData);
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
    /// Ticket join request that identifies the user by a 64-bit usn instead of a string userId. The
    /// rest of the layout and the message identifier match ReqArg_XL_JoinLobbyTicket_1.
    /// </summary>
    internal sealed class ReqArg_XL_JoinLobbyTicket_2 : IMessage
    {
        public const int nMsgID = 240818922;
        private bool bSubMessageFlag;
        public UInt64 usn;
        public UInt32 lobbyId;
        public List<byte> ticket;
        public List<byte> contentData;

        /// <summary>
        /// The same two lists are allocated as in the string-keyed variant, while usn starts at
        /// zero as a plain field.
        /// </summary>
        public ReqArg_XL_JoinLobbyTicket_2()
        {
            this.ticket = new List<byte>();
            this.contentData = new List<byte>();
            this.bSubMessageFlag = true;
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_JoinLobbyTicket_2";
        }

        /// <summary>
        /// Differs from the string-keyed variant only in the first term: the ULong size of usn
        /// replaces the userId string size.
        /// </summary>
        public override int GetLength()
        {
            int nBufferSize = 0;
            if (!(this.bSubMessageFlag))
            {
                nBufferSize += Serializer.GetIntLength(nMsgID);
            }
            nBufferSize += Serializer.GetULongLength(usn);
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarticket in ticket)
            {
                nBufferSize += Serializer.GetByteLength(itemVarticket);
            }
            nBufferSize += Serializer.GetUIntLength(lobbyId);
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarcontentData in contentData)
            {
                nBufferSize += Serializer.GetByteLength(itemVarcontentData);
            }
            return nBufferSize;
        }

        /// <summary>
        /// Writes usn first through SaveULong, then the ticket count and bytes, lobbyId, and the
        /// content count and bytes.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.HostToNetworkOrder(nMsgID);
                stream.Write(_msgId);
            }
            Serializer.SaveULong(stream, usn);
            int _ticket_num = IPAddress.HostToNetworkOrder(ticket.Count);
            stream.Write(_ticket_num);
            foreach (byte itemVarticket in ticket)
            {
                Serializer.SaveByte(stream, itemVarticket);
            }
            Serializer.SaveUInt(stream, lobbyId);
            int _contentData_num = IPAddress.HostToNetworkOrder(contentData.Count);
            stream.Write(_contentData_num);
            foreach (byte itemVarcontentData in contentData)
            {
                Serializer.SaveByte(stream, itemVarcontentData);
            }
        }
        /// <summary>
        /// Reads usn, the ticket, lobbyId and the content data in Save's order. Bytes written by
        /// the string-keyed variant would be parsed here with the start of the userId encoding
        /// taken as usn, and every later field would be misaligned.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (_msgId != nMsgID)
                {
                    throw new XDRException("ReqArg_XL_JoinLobbyTicket_1.Load() - Invalid message identifier");
                }
            }
            usn = Serializer.LoadULong(stream);
            ticket.Clear();
            int _ticket_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _ticket_num; ++varj)
            {
                byte itemVarticket = Serializer.LoadByte(stream);
                ticket.Add(itemVarticket);
            }
            // As in the string-keyed request, lobbyId is read only after the full ticket list has
            // been consumed.
            lobbyId = Serializer.LoadUInt(stream);
            contentData.Clear();
            int _contentData_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _contentData_num; ++varj)
            {
                byte itemVarcontentData = Serializer.LoadByte(stream);
                contentData.Add(itemVarcontentData);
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
    /// Answer to a ticket join. It has the anonymous answer's fields, then the user's profile (usn,
    /// userId, nick, one-byte age and gender, avatarId, birthdate), then the content data.
    /// </summary>
    internal sealed class AnsArg_XL_JoinLobbyTicket_1 : IMessage
    {
        public const int nMsgID = 64079338;
        private bool bSubMessageFlag;
        public int errCode;
        public UInt32 lobbyId;
        public string lobbyName;
        public List<byte> lobbyUserToken;
        public UInt64 usn;
        public string userId;
        public string nick;
        public byte age;
        public byte gender;
        public string avatarId;
        public string birthdate;
        public List<byte> contentData;

        /// <summary>
        /// Only the two lists are created. The five string fields stay null until Load runs or a
        /// caller sets them, and Save hands whatever they hold to Serializer.SaveString.
        /// </summary>
        public AnsArg_XL_JoinLobbyTicket_1()
        {
            this.lobbyUserToken = new List<byte>();
            this.contentData = new List<byte>();
            this.bSubMessageFlag = true;
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "AnsArg_XL_JoinLobbyTicket_1";
        }

        /// <summary>
        /// Adds sizes in Save's order: errCode, lobbyId, lobbyName, 4 plus the token bytes, usn,
        /// userId, nick, age, gender, avatarId, birthdate, then 4 plus the content bytes. Age and
        /// gender each add one GetByteLength term.
        /// </summary>
        public override int GetLength()
        {
            int nBufferSize = 0;
            if (!(this.bSubMessageFlag))
            {
                nBufferSize += Serializer.GetIntLength(nMsgID);
            }
            nBufferSize += Serializer.GetIntLength(errCode);
            nBufferSize += Serializer.GetUIntLength(lobbyId);
            nBufferSize += Serializer.GetStringLength(lobbyName, "utf-8");
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarlobbyUserToken in lobbyUserToken)
            {
                nBufferSize += Serializer.GetByteLength(itemVarlobbyUserToken);
            }
            nBufferSize += Serializer.GetULongLength(usn);
            nBufferSize += Serializer.GetStringLength(userId, "utf-8");
            nBufferSize += Serializer.GetStringLength(nick, "utf-8");
            nBufferSize += Serializer.GetByteLength(age);
            nBufferSize += Serializer.GetByteLength(gender);
            nBufferSize += Serializer.GetStringLength(avatarId, "utf-8");
            nBufferSize += Serializer.GetStringLength(birthdate, "utf-8");
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarcontentData in contentData)
            {
                nBufferSize += Serializer.GetByteLength(itemVarcontentData);
            }
            return nBufferSize;
        }

        /// <summary>
        /// The token list sits between lobbyName and usn. Its count and bytes must be written
        /// before the profile fields so that Load finds usn at the right offset.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.HostToNetworkOrder(nMsgID);
                stream.Write(_msgId);
            }
            Serializer.SaveInt(stream, errCode);
            Serializer.SaveUInt(stream, lobbyId);
            Serializer.SaveString(stream, lobbyName, "utf-8");
            int _lobbyUserToken_num = IPAddress.HostToNetworkOrder(lobbyUserToken.Count);
            stream.Write(_lobbyUserToken_num);
            foreach (byte itemVarlobbyUserToken in lobbyUserToken)
            {
                Serializer.SaveByte(stream, itemVarlobbyUserToken);
            }
            Serializer.SaveULong(stream, usn);
            Serializer.SaveString(stream, userId, "utf-8");
            Serializer.SaveString(stream, nick, "utf-8");
            // age and gender are byte fields written with SaveByte, so each takes one Serializer
            // byte and holds only values from 0 to 255.
            Serializer.SaveByte(stream, age);
            Serializer.SaveByte(stream, gender);
            Serializer.SaveString(stream, avatarId, "utf-8");
            Serializer.SaveString(stream, birthdate, "utf-8");
            int _contentData_num = IPAddress.HostToNetworkOrder(contentData.Count);
            stream.Write(_contentData_num);
            foreach (byte itemVarcontentData in contentData)
            {
                Serializer.SaveByte(stream, itemVarcontentData);
            }
        }
        /// <summary>
        /// Runs the optional identifier check, then reads every field in Save's order, clearing
        /// each list before refilling it.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (_msgId != nMsgID)
                {
                    throw new XDRException("AnsArg_XL_JoinLobbyTicket_1.Load() - Invalid message identifier");
                }
            }
            errCode = Serializer.LoadInt(stream);
            lobbyId = Serializer.LoadUInt(stream);
            lobbyName = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            lobbyUserToken.Clear();
            int _lobbyUserToken_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _lobbyUserToken_num; ++varj)
            {
                byte itemVarlobbyUserToken = Serializer.LoadByte(stream);
                lobbyUserToken.Add(itemVarlobbyUserToken);
            }
            // usn is read only after the whole token list, so the token count must be right for
            // the profile fields to decode.
            usn = Serializer.LoadULong(stream);
            userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            nick = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            // LoadByte consumes exactly what SaveByte wrote for age, and the next call does the
            // same for gender.
            age = Serializer.LoadByte(stream);
            gender = Serializer.LoadByte(stream);
            avatarId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            birthdate = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            // The content list is cleared and refilled last, since it is the final item in the
            // body.
            contentData.Clear();
            int _contentData_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _contentData_num; ++varj)
            {
                byte itemVarcontentData = Serializer.LoadByte(stream);
                contentData.Add(itemVarcontentData);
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
    /// Request to join a lobby with a user identifier and password, both utf-8 strings, followed by
    /// lobbyId and content data. It has no ticket list, so the body has one count prefix.
    /// </summary>
    internal sealed class ReqArg_XL_JoinLobbyPassword_1 : IMessage
    {
        public const int nMsgID = 89543498;
        private bool bSubMessageFlag;
        public string userId;
        public string password;
        public UInt32 lobbyId;
        public List<byte> contentData;

        /// <summary>
        /// Only contentData needs allocating, since it is the only list field.
        /// </summary>
        public ReqArg_XL_JoinLobbyPassword_1()
        {
            this.contentData = new List<byte>();
            this.bSubMessageFlag = true;
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_JoinLobbyPassword_1";
        }

        /// <summary>
        /// The size is the userId and password string sizes, the lobbyId size, and 4 plus the
        /// content bytes. The identifier is added first when the flag is false.
        /// </summary>
        public override int GetLength()
        {
            int nBufferSize = 0;
            if (!(this.bSubMessageFlag))
            {
                nBufferSize += Serializer.GetIntLength(nMsgID);
            }
            nBufferSize += Serializer.GetStringLength(userId, "utf-8");
            nBufferSize += Serializer.GetStringLength(password, "utf-8");
            nBufferSize += Serializer.GetUIntLength(lobbyId);
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarcontentData in contentData)
            {
                nBufferSize += Serializer.GetByteLength(itemVarcontentData);
            }
            return nBufferSize;
        }

        /// <summary>
        /// Writes userId, password, lobbyId and the counted content bytes, in that order.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.HostToNetworkOrder(nMsgID);
                stream.Write(_msgId);
            }
            Serializer.SaveString(stream, userId, "utf-8");
            Serializer.SaveString(stream, password, "utf-8");
            Serializer.SaveUInt(stream, lobbyId);
            int _contentData_num = IPAddress.HostToNetworkOrder(contentData.Count);
            stream.Write(_contentData_num);
            foreach (byte itemVarcontentData in contentData)
            {
                Serializer.SaveByte(stream, itemVarcontentData);
            }
        }
        /// <summary>
        /// Reads the same four items in Save's order after the optional identifier check.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (_msgId != nMsgID)
                {
                    throw new XDRException("ReqArg_XL_JoinLobbyPassword_1.Load() - Invalid message identifier");
                }
            }
            userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            password = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            lobbyId = Serializer.LoadUInt(stream);
            // Clearing keeps a reused instance from appending new content bytes to old ones.
            contentData.Clear();
            int _contentData_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _contentData_num; ++varj)
            {
                byte itemVarcontentData = Serializer.LoadByte(stream);
                contentData.Add(itemVarcontentData);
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
    /// Answer to a password join. Its fields and wire order are the same as
    /// AnsArg_XL_JoinLobbyTicket_1 and only the identifier and name differ, so with the header off,
    /// equal field values give identical bodies.
    /// </summary>
    internal sealed class AnsArg_XL_JoinLobbyPassword_1 : IMessage
    {
        public const int nMsgID = 193657706;
        private bool bSubMessageFlag;
        public int errCode;
        public UInt32 lobbyId;
        public string lobbyName;
        public List<byte> lobbyUserToken;
        public UInt64 usn;
        public string userId;
        public string nick;
        public byte age;
        public byte gender;
        public string avatarId;
        public string birthdate;
        public List<byte> contentData;

        /// <summary>
        /// Like the ticket answer, only the token and content lists are allocated, and the strings
        /// start null.
        /// </summary>
        public AnsArg_XL_JoinLobbyPassword_1()
        {
            this.lobbyUserToken = new List<byte>();
            this.contentData = new List<byte>();
            this.bSubMessageFlag = true;
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "AnsArg_XL_JoinLobbyPassword_1";
        }

        /// <summary>
        /// The same sum as the ticket answer: the profile terms sit between the token list and the
        /// content data, and each list adds its 4-byte count.
        /// </summary>
        public override int GetLength()
        {
            int nBufferSize = 0;
            if (!(this.bSubMessageFlag))
            {
                nBufferSize += Serializer.GetIntLength(nMsgID);
            }
            nBufferSize += Serializer.GetIntLength(errCode);
            nBufferSize += Serializer.GetUIntLength(lobbyId);
            nBufferSize += Serializer.GetStringLength(lobbyName, "utf-8");
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarlobbyUserToken in lobbyUserToken)
            {
                nBufferSize += Serializer.GetByteLength(itemVarlobbyUserToken);
            }
            nBufferSize += Serializer.GetULongLength(usn);
            nBufferSize += Serializer.GetStringLength(userId, "utf-8");
            nBufferSize += Serializer.GetStringLength(nick, "utf-8");
            nBufferSize += Serializer.GetByteLength(age);
            nBufferSize += Serializer.GetByteLength(gender);
            nBufferSize += Serializer.GetStringLength(avatarId, "utf-8");
            nBufferSize += Serializer.GetStringLength(birthdate, "utf-8");
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarcontentData in contentData)
            {
                nBufferSize += Serializer.GetByteLength(itemVarcontentData);
            }
            return nBufferSize;
        }

        /// <summary>
        /// Writes the header when the flag is false, then the ticket answer's field sequence. Load
        /// below reads that sequence unchanged.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.HostToNetworkOrder(nMsgID);
                stream.Write(_msgId);
            }
            Serializer.SaveInt(stream, errCode);
            Serializer.SaveUInt(stream, lobbyId);
            Serializer.SaveString(stream, lobbyName, "utf-8");
            int _lobbyUserToken_num = IPAddress.HostToNetworkOrder(lobbyUserToken.Count);
            stream.Write(_lobbyUserToken_num);
            foreach (byte itemVarlobbyUserToken in lobbyUserToken)
            {
                Serializer.SaveByte(stream, itemVarlobbyUserToken);
            }
            Serializer.SaveULong(stream, usn);
            Serializer.SaveString(stream, userId, "utf-8");
            Serializer.SaveString(stream, nick, "utf-8");
            Serializer.SaveByte(stream, age);
            Serializer.SaveByte(stream, gender);
            Serializer.SaveString(stream, avatarId, "utf-8");
            Serializer.SaveString(stream, birthdate, "utf-8");
            int _contentData_num = IPAddress.HostToNetworkOrder(contentData.Count);
            stream.Write(_contentData_num);
            foreach (byte itemVarcontentData in contentData)
            {
                Serializer.SaveByte(stream, itemVarcontentData);
            }
        }
        /// <summary>
        /// Mirrors Save. A header that does not match this type's identifier throws before errCode
        /// is read.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (_msgId != nMsgID)
                {
                    throw new XDRException("AnsArg_XL_JoinLobbyPassword_1.Load() - Invalid message identifier");
                }
            }
            errCode = Serializer.LoadInt(stream);
            lobbyId = Serializer.LoadUInt(stream);
            lobbyName = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            // Cleared before the count is read so the token reflects only this stream.
            lobbyUserToken.Clear();
            int _lobbyUserToken_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _lobbyUserToken_num; ++varj)
            {
                byte itemVarlobbyUserToken = Serializer.LoadByte(stream);
                lobbyUserToken.Add(itemVarlobbyUserToken);
            }
            usn = Serializer.LoadULong(stream);
            userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            nick = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            // Age and gender are read as single bytes, matching the two SaveByte calls in Save.
            age = Serializer.LoadByte(stream);
            gender = Serializer.LoadByte(stream);
            avatarId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            birthdate = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            // Content data closes the body, so a short stream fails here last, after all profile
            // fields are updated.
            contentData.Clear();
            int _contentData_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _contentData_num; ++varj)
            {
                byte itemVarcontentData = Serializer.LoadByte(stream);
                contentData.Add(itemVarcontentData);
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
    /// Request to restore a lobby session with a ticket, keyed by a string userId. Its layout and
    /// identifier are identical to ReqArg_XL_JoinLobbyTicket_1, so on the wire only the chosen type
    /// tells restore from join.
    /// </summary>
    internal sealed class ReqArg_XL_RestoreLobbyTicket_1 : IMessage
    {
        public const int nMsgID = 240818922;
        private bool bSubMessageFlag;
        public string userId;
        public UInt32 lobbyId;
        public List<byte> ticket;
        public List<byte> contentData;

        /// <summary>
        /// Allocates the ticket and content lists so the count prefixes can always be written, even
        /// as zero.
        /// </summary>
        public ReqArg_XL_RestoreLobbyTicket_1()
        {
            this.ticket = new List<byte>();
            this.contentData = new List<byte>();
            this.bSubMessageFlag = true;
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_RestoreLobbyTicket_1";
        }

        /// <summary>
        /// Sums userId, 4 plus the ticket bytes, lobbyId, and 4 plus the content bytes, plus the
        /// identifier when the flag is false, matching Save below.
        /// </summary>
        public override int GetLength()
        {
            int nBufferSize = 0;
            if (!(this.bSubMessageFlag))
            {
                nBufferSize += Serializer.GetIntLength(nMsgID);
            }
            nBufferSize += Serializer.GetStringLength(userId, "utf-8");
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarticket in ticket)
            {
                nBufferSize += Serializer.GetByteLength(itemVarticket);
            }
            nBufferSize += Serializer.GetUIntLength(lobbyId);
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarcontentData in contentData)
            {
                nBufferSize += Serializer.GetByteLength(itemVarcontentData);
            }
            return nBufferSize;
        }

        /// <summary>
        /// Writes userId, the counted ticket bytes, lobbyId and the counted content bytes, in the
        /// order GetLength assumes.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.HostToNetworkOrder(nMsgID);
                stream.Write(_msgId);
            }
            Serializer.SaveString(stream, userId, "utf-8");
            int _ticket_num = IPAddress.HostToNetworkOrder(ticket.Count);
            stream.Write(_ticket_num);
            foreach (byte itemVarticket in ticket)
            {
                Serializer.SaveByte(stream, itemVarticket);
            }
            Serializer.SaveUInt(stream, lobbyId);
            int _contentData_num = IPAddress.HostToNetworkOrder(contentData.Count);
            stream.Write(_contentData_num);
            foreach (byte itemVarcontentData in contentData)
            {
                Serializer.SaveByte(stream, itemVarcontentData);
            }
        }
        /// <summary>
        /// Reads the fields back in Save's order, clearing each list first so repeated loads do not
        /// accumulate bytes.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (_msgId != nMsgID)
                {
                    throw new XDRException("ReqArg_XL_RestoreLobbyTicket_1.Load() - Invalid message identifier");
                }
            }
            userId = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            ticket.Clear();
            int _ticket_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _ticket_num; ++varj)
            {
                byte itemVarticket = Serializer.LoadByte(stream);
                ticket.Add(itemVarticket);
            }
            // lobbyId comes after the ticket bytes, as in the join request with the same layout.
            lobbyId = Serializer.LoadUInt(stream);
            contentData.Clear();
            int _contentData_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _contentData_num; ++varj)
            {
                byte itemVarcontentData = Serializer.LoadByte(stream);
                contentData.Add(itemVarcontentData);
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
    /// usn-keyed restore request that matches ReqArg_XL_JoinLobbyTicket_2 in layout and identifier.
    /// The leading field is a 64-bit value rather than a string.
    /// </summary>
    internal sealed class ReqArg_XL_RestoreLobbyTicket_2 : IMessage
    {
        public const int nMsgID = 240818922;
        private bool bSubMessageFlag;
        public UInt64 usn;
        public UInt32 lobbyId;
        public List<byte> ticket;
        public List<byte> contentData;

        /// <summary>
        /// Both lists start empty, giving zero counts if Save runs before any bytes are added.
        /// </summary>
        public ReqArg_XL_RestoreLobbyTicket_2()
        {
            this.ticket = new List<byte>();
            this.contentData = new List<byte>();
            this.bSubMessageFlag = true;
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_RestoreLobbyTicket_2";
        }

        /// <summary>
        /// The first term is the ULong size of usn, followed by the ticket count and bytes,
        /// lobbyId, and the content count and bytes.
        /// </summary>
        public override int GetLength()
        {
            int nBufferSize = 0;
            if (!(this.bSubMessageFlag))
            {
                nBufferSize += Serializer.GetIntLength(nMsgID);
            }
            nBufferSize += Serializer.GetULongLength(usn);
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarticket in ticket)
            {
                nBufferSize += Serializer.GetByteLength(itemVarticket);
            }
            nBufferSize += Serializer.GetUIntLength(lobbyId);
            nBufferSize += 4; // sizeof(list)
            foreach (byte itemVarcontentData in contentData)
            {
                nBufferSize += Serializer.GetByteLength(itemVarcontentData);
            }
            return nBufferSize;
        }

        /// <summary>
        /// Writes usn, the ticket list, lobbyId and the content list, in the order GetLength sums
        /// them.
        /// </summary>
        public override void Save(BinaryWriter stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.HostToNetworkOrder(nMsgID);
                stream.Write(_msgId);
            }
            Serializer.SaveULong(stream, usn);
            int _ticket_num = IPAddress.HostToNetworkOrder(ticket.Count);
            stream.Write(_ticket_num);
            foreach (byte itemVarticket in ticket)
            {
                Serializer.SaveByte(stream, itemVarticket);
            }
            Serializer.SaveUInt(stream, lobbyId);
            int _contentData_num = IPAddress.HostToNetworkOrder(contentData.Count);
            stream.Write(_contentData_num);
            foreach (byte itemVarcontentData in contentData)
            {
                Serializer.SaveByte(stream, itemVarcontentData);
            }
        }
        /// <summary>
        /// Reads usn, the ticket, lobbyId and the content data in Save's order, after checking the
        /// identifier when the flag is false.
        /// </summary>
        public override void Load(BinaryReader stream)
        {
            if (!(this.bSubMessageFlag))
            {
                int _msgId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if (_msgId != nMsgID)
                {
                    throw new XDRException("ReqArg_XL_RestoreLobbyTicket_1.Load() - Invalid message identifier");
                }
            }
            usn = Serializer.LoadULong(stream);
            ticket.Clear();
            int _ticket_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _ticket_num; ++varj)
            {
                byte itemVarticket = Serializer.LoadByte(stream);
                ticket.Add(itemVarticket);
            }
            lobbyId = Serializer.LoadUInt(stream);
            contentData.Clear();
            int _contentData_num = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for (int varj = 0; varj < _contentData_num; ++varj)
            {
                byte itemVarcontentData = Serializer.LoadByte(stream);
                contentData.Add(itemVarcontentData);
            }
        }

        /// <summary>
        /// As in the other types, the flag must match on both sides before Save and Load, or the
        /// identifier and the first field are confused.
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
