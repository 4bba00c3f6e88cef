using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    /// <summary>
    /// Answer with four fields followed by a length-prefixed byte list. The order errCode, roomNo,
    /// roomId, roomWelrifenAddr, contentData is the wire order shared by GetLength, Save and Load.
    /// </summary>
    internal sealed class AnsArg_XR_CreateRoom_1: XRPC.IMessage
    {
        public const int nMsgID = 223208410;
        private bool bSubMessageFlag;

        public int errCode;
        public uint roomNo;
        public uint roomId;
        public string roomWelrifenAddr;
        public List<byte> contentData;

        public AnsArg_XR_CreateRoom_1()
        {
            bSubMessageFlag = true;

            // Created here so GetLength and Save can iterate it on a fresh instance that has never
            // been loaded.
            contentData = new List<byte>();

        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "AnsArg_XR_CreateRoom_1";
        }

        public override int GetLength()
        {
            int count = 0;

            if(!bSubMessageFlag)
            {
                count += Serializer.GetIntLength(nMsgID);
            }
            count += Serializer.GetIntLength(errCode);
            count += Serializer.GetUIntLength(roomNo);
            count += Serializer.GetUIntLength(roomId);
            // The 4 added after this covers the Int32 element count that Save writes before
            // contentData. An empty list still costs those 4 bytes.
            count += Serializer.GetStringLength(roomWelrifenAddr, "utf-8");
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
            Serializer.SaveInt(stream, errCode);
            Serializer.SaveUInt(stream, roomNo);
            Serializer.SaveUInt(stream, roomId);
            // The string is written and read with utf-8 in every method. Changing the encoding in
            // only one place would shift every later field.
            Serializer.SaveString(stream, roomWelrifenAddr, "utf-8");
            // list quantifier
            stream.Write(IPAddress.HostToNetworkOrder(contentData.Count));
            // One SaveByte per element, matching the element count written just before it.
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
                    throw new XDR.XDRException("AnsArg_XR_CreateRoom_1.Load() - Invalid message identifier");
                }
            }
            errCode = Serializer.LoadInt(stream);
            roomNo = Serializer.LoadUInt(stream);
            roomId = Serializer.LoadUInt(stream);
            roomWelrifenAddr = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            // Cleared first so that loading into a reused instance replaces the list instead of
            // appending to it.
            this.contentData.Clear();
            // The count arrives big-endian. A count of zero or below runs the loop no times and
            // leaves the list empty. ReadInt32 throws EndOfStreamException if fewer than 4 bytes
            // remain, and the fields assigned above keep their new values.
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
