using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    /// <summary>
    /// Request made of three length-prefixed lists in a fixed order: roomFilterFlagList,
    /// compareModeList, compareValueList. Each list carries its own count. Neither Save nor Load
    /// requires the three counts to be equal, so callers must keep them in step themselves.
    /// </summary>
    internal sealed class ReqArg_XL_GetTotalRoomInfoCount_1: XRPC.IMessage
    {
        public const int nMsgID = 174420314;
        private bool bSubMessageFlag;

        public List<uint> roomFilterFlagList;
        public List<byte> compareModeList;
        public List<long> compareValueList;

        public ReqArg_XL_GetTotalRoomInfoCount_1()
        {
            bSubMessageFlag = true;

            // All three lists are created here so GetLength and Save can iterate them before any
            // Load.
            roomFilterFlagList = new List<uint>();
            compareModeList = new List<byte>();
            compareValueList = new List<long>();

        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_GetTotalRoomInfoCount_1";
        }

        public override int GetLength()
        {
            // With the default flag and three empty lists this totals 12. That is the 4-byte count
            // prefix of each list with no elements.
            int count = 0;

            if(!bSubMessageFlag)
            {
                count += Serializer.GetIntLength(nMsgID);
            }
            // list quantifier
            count += 4;
            foreach(var subValue in this.roomFilterFlagList)
            {
                count += Serializer.GetUIntLength(subValue);
            } // list quantifier
            // Prefix for compareModeList. It is added even when the list is empty, because Save
            // always writes the count.
            count += 4;
            foreach(var subValue in this.compareModeList)
            {
                count += Serializer.GetByteLength(subValue);
            } // list quantifier
            count += 4;
            foreach(var subValue in this.compareValueList)
            {
                count += Serializer.GetLongLength(subValue);
            }

            return count;
        }

        public override void Save(BinaryWriter stream)
        {
            if(!bSubMessageFlag)
            {
                // Written only outside sub-message mode, matching the test in GetLength and Load.
                stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
            }
            // list quantifier
            stream.Write(IPAddress.HostToNetworkOrder(roomFilterFlagList.Count));
            foreach(var subValue in roomFilterFlagList)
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
        }

        public override void Load(BinaryReader stream)
        {
            if(!bSubMessageFlag)
            {
                Int32 nMsgIDVal = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if(nMsgIDVal != nMsgID)
                {
                    throw new XDR.XDRException("ReqArg_XL_GetTotalRoomInfoCount_1.Load() - Invalid message identifier");
                }
            }

            // Each list is cleared just before its count is read, so a reused instance ends up
            // holding only what this stream contains.
            this.roomFilterFlagList.Clear();
            // Counts are big-endian Int32 values, matching HostToNetworkOrder in Save. A count of
            // zero or below adds nothing to the list.
            int roomFilterFlagListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int roomFilterFlagListIndex = 0; roomFilterFlagListIndex < roomFilterFlagListCount; roomFilterFlagListIndex++)
            {
                uint roomFilterFlagListTmp = Serializer.LoadUInt(stream);
                this.roomFilterFlagList.Add(roomFilterFlagListTmp);
            }
            this.compareModeList.Clear();
            // Read only after every roomFilterFlagList element has been consumed. A wrong first
            // count shifts this count and every value after it.
            int compareModeListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int compareModeListIndex = 0; compareModeListIndex < compareModeListCount; compareModeListIndex++)
            {
                byte compareModeListTmp = Serializer.LoadByte(stream);
                this.compareModeList.Add(compareModeListTmp);
            }
            this.compareValueList.Clear();
            // Read last because Save writes this list last. Reordering the lists in only one
            // method would make each list's data load into another.
            int compareValueListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int compareValueListIndex = 0; compareValueListIndex < compareValueListCount; compareValueListIndex++)
            {
                long compareValueListTmp = Serializer.LoadLong(stream);
                this.compareValueList.Add(compareValueListTmp);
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
