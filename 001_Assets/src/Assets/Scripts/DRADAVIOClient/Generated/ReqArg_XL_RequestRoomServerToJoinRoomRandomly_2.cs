/*
 * Converts a message of four lists (uint filters, byte compare modes, long compare values and
 * opaque bytes) to and from its wire form through the XDR Serializer. Each list is written as a
 * 4-byte big-endian count followed by its elements, in the order roomFilterList, compareModeList,
 * compareValueList, contentData. GetLength, Save and Load must keep that same order, or every
 * later count is read from the wrong bytes. As in the other argument classes, the instance starts
 * as a sub-message with no leading ID, and SetSubMessageFlag(false) adds a checked nMsgID in
 * front.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    internal sealed class ReqArg_XL_RequestRoomServerToJoinRoomRandomly_2: XRPC.IMessage
    {
        public const int nMsgID = 175962258;
        private bool bSubMessageFlag;

        /// <summary>
        /// The lists are independent on the wire: each carries its own count, and nothing here
        /// checks that the filter, mode and value lists have matching lengths.
        /// </summary>
        public List<uint> roomFilterList;
        public List<byte> compareModeList;
        /// <summary>
        /// Each value goes through Serializer.SaveLong and LoadLong, and its size in GetLength
        /// comes from GetLongLength.
        /// </summary>
        public List<long> compareValueList;
        public List<byte> contentData;

        public ReqArg_XL_RequestRoomServerToJoinRoomRandomly_2()
        {
            bSubMessageFlag = true;

            roomFilterList = new List<uint>();
            compareModeList = new List<byte>();
            compareValueList = new List<long>();
            contentData = new List<byte>();
        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_RequestRoomServerToJoinRoomRandomly_2";
        }

        public override int GetLength()
        {
            // With the flag true and all four lists empty, the result is 16: four counts of 4
            // bytes and no elements.
            int count = 0;

            if(!bSubMessageFlag)
            {
                count += Serializer.GetIntLength(nMsgID);
            }
            // list quantifier
            count += 4;
            foreach(var subValue in this.roomFilterList)
            {
                count += Serializer.GetUIntLength(subValue);
            }
            // list quantifier
            count += 4;
            foreach(var subValue in this.compareModeList)
            {
                count += Serializer.GetByteLength(subValue);
            }
            // list quantifier
            count += 4;
            foreach(var subValue in this.compareValueList)
            {
                count += Serializer.GetLongLength(subValue);
            }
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
            // list quantifier
            stream.Write(IPAddress.HostToNetworkOrder(roomFilterList.Count));
            // An empty list still writes its count of 0, so the next list's count always follows
            // in the same place.
            foreach(var subValue in roomFilterList)
            {
                Serializer.SaveUInt(stream, subValue);
            }
            // list quantifier
            stream.Write(IPAddress.HostToNetworkOrder(compareModeList.Count));
            foreach(var subValue in compareModeList)
            {
                Serializer.SaveByte(stream, subValue);
            }
            // list quantifier
            stream.Write(IPAddress.HostToNetworkOrder(compareValueList.Count));
            foreach(var subValue in compareValueList)
            {
                Serializer.SaveLong(stream, subValue);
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
                if(nMsgIDVal != nMsgID)
                {
                    throw new XDR.XDRException("ReqArg_XL_RequestRoomServerToJoinRoomRandomly_2.Load() - Invalid message identifier");
                }
            }
            // Each list is cleared just before its own count is read. If the stream ends partway,
            // the lists already read hold new data while later ones keep their old content.
            this.roomFilterList.Clear();
            int roomFilterListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            // A count of 0 skips the loop and leaves the list empty.
            for(int roomFilterListIndex = 0; roomFilterListIndex < roomFilterListCount; roomFilterListIndex++)
            {
                uint roomFilterListTmp = Serializer.LoadUInt(stream);
                this.roomFilterList.Add(roomFilterListTmp);
            }
            this.compareModeList.Clear();
            int compareModeListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int compareModeListIndex = 0; compareModeListIndex < compareModeListCount; compareModeListIndex++)
            {
                byte compareModeListTmp = Serializer.LoadByte(stream);
                this.compareModeList.Add(compareModeListTmp);
            }
            this.compareValueList.Clear();
            int compareValueListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int compareValueListIndex = 0; compareValueListIndex < compareValueListCount; compareValueListIndex++)
            {
                long compareValueListTmp = Serializer.LoadLong(stream);
                this.compareValueList.Add(compareValueListTmp);
            }
            this.contentData.Clear();
            int contentDataCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int contentDataIndex = 0; contentDataIndex < contentDataCount; contentDataIndex++)
            {
                byte contentDataTmp = Serializer.LoadByte(stream);
                this.contentData.Add(contentDataTmp);
            }
        }

        /// <summary>
        /// Writer and reader must use the same setting, or Load takes the ID for the first list
        /// count, or the first count for an ID.
        /// </summary>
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
