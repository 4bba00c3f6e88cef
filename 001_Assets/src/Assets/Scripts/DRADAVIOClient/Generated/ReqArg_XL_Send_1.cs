/*
 * Converts a message holding one opaque byte list to and from its wire form: a 4-byte big-endian
 * count, then each byte through Serializer.SaveByte. GetLength, Save and Load follow that same
 * layout. The instance starts as a sub-message, so no ID is written or read until
 * SetSubMessageFlag(false) is called.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    internal sealed class ReqArg_XL_Send_1: XRPC.IMessage
    {
        public const int nMsgID = 202541425;
        private bool bSubMessageFlag;

        public List<byte> contentData;

        public ReqArg_XL_Send_1()
        {
            bSubMessageFlag = true;

            contentData = new List<byte>();
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_Send_1";
        }

        public override int GetLength()
        {
            int count = 0;

            if(!bSubMessageFlag)
            {
                // Only a top-level message (flag false) counts the 4-byte ID in front of the list.
                count += Serializer.GetIntLength(nMsgID);
            }
            // list quantifier
            count += 4;
            // Two bytes give 4 for the count plus GetByteLength of each of them.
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
                // The ID is read big-endian and must equal nMsgID, or XDRException is thrown
                // before the list is touched.
                if(nMsgIDVal != nMsgID)
                {
                    throw new XDR.XDRException("ReqArg_XL_Send_1.Load() - Invalid message identifier");
                }
            }
            // Cleared first so a reused instance holds only what this call reads.
            this.contentData.Clear();
            int contentDataCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int contentDataIndex = 0; contentDataIndex < contentDataCount; contentDataIndex++)
            {
                byte contentDataTmp = Serializer.LoadByte(stream);
                this.contentData.Add(contentDataTmp);
            }
        }

        public void SetSubMessageFlag(Boolean bSubMessageFlag)
        {
            this.bSubMessageFlag = bSubMessageFlag;
        }

        public Boolean GetSubMessageFlag()
        {
            return bSubMessageFlag;
        }
    }
}
