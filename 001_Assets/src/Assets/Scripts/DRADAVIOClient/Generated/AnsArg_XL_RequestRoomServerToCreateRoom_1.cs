/*
 * Converts a message made of an int errCode, a uint roomNo, a UTF-8 address string, a session-type
 * byte and a byte list to and from its wire form through the XDR Serializer. GetLength, Save and
 * Load walk the fields in one fixed order, so a field that is added, removed or moved must change
 * in all three, or reads fall out of step with writes. A new instance is a sub-message that writes
 * and reads no ID. After SetSubMessageFlag(false), a big-endian nMsgID comes before the data, and
 * Load rejects any other value there.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    internal sealed class AnsArg_XL_RequestRoomServerToCreateRoom_1: XRPC.IMessage
    {
        public const int nMsgID = 207914465;
        /// <summary>
        /// While true, nMsgID is left out of GetLength, Save and Load alike.
        /// </summary>
        private bool bSubMessageFlag;

        public int errCode;
        public uint roomNo;
        public string roomServerWelrifenAddr;
        public byte roomSessionType;
        public List<byte> contentData;

        public AnsArg_XL_RequestRoomServerToCreateRoom_1()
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
            return "AnsArg_XL_RequestRoomServerToCreateRoom_1";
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
            count += Serializer.GetStringLength(roomServerWelrifenAddr, "utf-8");
            count += Serializer.GetByteLength(roomSessionType);
            // list quantifier
            count += 4;
            // For example, three bytes in contentData add 4 for the count plus GetByteLength of
            // each of the three.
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
            Serializer.SaveString(stream, roomServerWelrifenAddr, "utf-8");
            Serializer.SaveByte(stream, roomSessionType);
            // list quantifier
            stream.Write(IPAddress.HostToNetworkOrder(contentData.Count));
            // The count is written big-endian: 3 becomes the bytes 00 00 00 03 on a little-endian
            // host, and Load turns it back with NetworkToHostOrder.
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
                // The throw comes before any field is assigned, so on a wrong ID the fields keep
                // their previous values.
                if(nMsgIDVal != nMsgID)
                {
                    throw new XDR.XDRException("AnsArg_XL_RequestRoomServerToCreateRoom_1.Load() - Invalid message identifier");
                }
            }
            errCode = Serializer.LoadInt(stream);
            roomNo = Serializer.LoadUInt(stream);
            roomServerWelrifenAddr = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            roomSessionType = Serializer.LoadByte(stream);
            // Cleared first so that a reused instance ends up with only the loaded bytes instead
            // of appending them to old ones.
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
