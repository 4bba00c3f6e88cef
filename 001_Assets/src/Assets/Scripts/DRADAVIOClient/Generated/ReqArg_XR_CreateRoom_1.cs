using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    /// <summary>
    /// Request with six scalar and string fields followed by the contentData byte list. The field
    /// order is the wire order shared by GetLength, Save and Load. A new field has to go in at the
    /// same position in all three methods.
    /// </summary>
    internal sealed class ReqArg_XR_CreateRoom_1: XRPC.IMessage
    {
        public const int nMsgID = 63168186;
        private bool bSubMessageFlag;

        public uint lobbyID;
        public uint roomNo;
        public string roomTitle;
        public uint maxUsers;
        public string roomPassword;
        public byte roomSessionType;
        public List<byte> contentData;

        public ReqArg_XR_CreateRoom_1()
        {
            bSubMessageFlag = true;

            // Created here so GetLength and Save can iterate it on a fresh instance.
            contentData = new List<byte>();

        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XR_CreateRoom_1";
        }

        public override int GetLength()
        {
            int count = 0;

            if(!bSubMessageFlag)
            {
                count += Serializer.GetIntLength(nMsgID);
            }
            count += Serializer.GetUIntLength(lobbyID);
            count += Serializer.GetUIntLength(roomNo);
            // Both strings use utf-8 in GetLength, Save and Load. Changing the encoding in only
            // one place would make the counted length or the read position disagree with what was
            // written.
            count += Serializer.GetStringLength(roomTitle, "utf-8");
            count += Serializer.GetUIntLength(maxUsers);
            count += Serializer.GetStringLength(roomPassword, "utf-8");
            count += Serializer.GetByteLength(roomSessionType);
            // list quantifier
            count += 4;
            foreach(var subValue in this.contentData)
            {
                count += Serializer.GetByteLength(subValue);
            }

            return count;
        }

        public override void Save(BinaryWriter stream)
        {
            if(!bSubMessageFlag)
            {
                stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
            }
            Serializer.SaveUInt(stream, lobbyID);
            Serializer.SaveUInt(stream, roomNo);
            Serializer.SaveString(stream, roomTitle, "utf-8");
            Serializer.SaveUInt(stream, maxUsers);
            Serializer.SaveString(stream, roomPassword, "utf-8");
            // roomSessionType sits between roomPassword and the contentData count. Load reads it
            // in the same place.
            Serializer.SaveByte(stream, roomSessionType);
            // list quantifier
            stream.Write(IPAddress.HostToNetworkOrder(contentData.Count));
            foreach(var subValue in contentData)
            {
                Serializer.SaveByte(stream, subValue);
            }
        }

        public override void Load(BinaryReader stream)
        {
            if(!bSubMessageFlag)
            {
                Int32 nMsgIDVal = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if(nMsgIDVal != nMsgID)
                {
                    throw new XDR.XDRException("ReqArg_XR_CreateRoom_1.Load() - Invalid message identifier");
                }
            }
            // Fields are read in exactly the order Save wrote them. Any field read out of place
            // misaligns everything after it.
            lobbyID = Serializer.LoadUInt(stream);
            roomNo = Serializer.LoadUInt(stream);
            roomTitle = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            maxUsers = Serializer.LoadUInt(stream);
            roomPassword = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            roomSessionType = Serializer.LoadByte(stream);
            // Cleared first so that loading into a reused instance replaces the list instead of
            // appending to it.
            this.contentData.Clear();
            // The count arrives big-endian. A count of zero or below leaves the list empty.
            // ReadInt32 throws EndOfStreamException if fewer than 4 bytes remain, and the fields
            // assigned above keep their new values.
            int contentDataCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int contentDataIndex = 0; contentDataIndex < contentDataCount; contentDataIndex++)
            {
                byte contentDataTmp = Serializer.LoadByte(stream);
                this.contentData.Add(contentDataTmp);
            }

        }

        ///<summary>
        ///Set the flag that governs whether or not this message will save/restore its unique message identifier.
        ///For instance, the first message in an XRPC query and the last message in an XRPC answer would not
        ///send their identifiers, since they are fully determined by the XRPC alone.  However, any other
        ///messages in the XRPC would not have such determinism, and thus would send their identifiers.
        ///@param bSubMessageFlag Whether or not to suppress the sending of the unique identifier for this message.
        ///</summary>
        public void SetSubMessageFlag(Boolean bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }

        ///<summary>
        ///@return Returns whether or not this message will transmit is unique message identifier.
        ///</summary>
        public Boolean GetSubMessageFlag()
        {
            return bSubMessageFlag;
        }

    }
}
