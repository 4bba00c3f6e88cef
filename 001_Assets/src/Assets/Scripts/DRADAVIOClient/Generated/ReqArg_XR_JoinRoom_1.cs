using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    /// <summary>
    /// Request with roomId and roomPassword, then two independently length-prefixed byte lists,
    /// lobbyUserToken followed by contentData. Swapping the list order in only one method would
    /// make Load read each list's bytes into the other.
    /// </summary>
    internal sealed class ReqArg_XR_JoinRoom_1: XRPC.IMessage
    {
        public const int nMsgID = 110222506;
        private bool bSubMessageFlag;

        public uint roomId;
        public string roomPassword;
        public List<byte> lobbyUserToken;
        public List<byte> contentData;

        public ReqArg_XR_JoinRoom_1()
        {
            bSubMessageFlag = true;

            // Both lists are created here so GetLength and Save can iterate them before any Load.
            lobbyUserToken = new List<byte>();
            contentData = new List<byte>();

        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XR_JoinRoom_1";
        }

        public override int GetLength()
        {
            int count = 0;

            if(!bSubMessageFlag)
            {
                count += Serializer.GetIntLength(nMsgID);
            }
            // With both lists empty, the lists add 8 bytes, two 4-byte counts, on top of the
            // lengths of roomId and roomPassword.
            count += Serializer.GetUIntLength(roomId);
            count += Serializer.GetStringLength(roomPassword, "utf-8");
            // list quantifier
            count += 4;
            foreach(var subValue in this.lobbyUserToken)
            {
                count += Serializer.GetByteLength(subValue);
            } // list quantifier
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
            Serializer.SaveUInt(stream, roomId);
            // The string is written with utf-8, matching GetLength and Load.
            Serializer.SaveString(stream, roomPassword, "utf-8");
            // list quantifier
            stream.Write(IPAddress.HostToNetworkOrder(lobbyUserToken.Count));
            foreach(var subValue in lobbyUserToken)
            {
                Serializer.SaveByte(stream, subValue);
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
                    throw new XDR.XDRException("ReqArg_XR_JoinRoom_1.Load() - Invalid message identifier");
                }
            }
            roomId = Serializer.LoadUInt(stream);
            roomPassword = DRADAVIOUtils.MakeStringNonNull(Serializer.LoadString(stream, "utf-8"));
            // Cleared first so that loading into a reused instance replaces the token instead of
            // appending to it.
            this.lobbyUserToken.Clear();
            // The count arrives big-endian. A count of zero or below leaves lobbyUserToken empty,
            // and the next Int32 is read as contentData's count.
            int lobbyUserTokenCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
            for(int lobbyUserTokenIndex = 0; lobbyUserTokenIndex < lobbyUserTokenCount; lobbyUserTokenIndex++)
            {
                byte lobbyUserTokenTmp = Serializer.LoadByte(stream);
                this.lobbyUserToken.Add(lobbyUserTokenTmp);
            }
            // contentData's count is read only after all lobbyUserToken bytes are consumed, so a
            // wrong token count shifts this read and everything after it.
            this.contentData.Clear();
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
