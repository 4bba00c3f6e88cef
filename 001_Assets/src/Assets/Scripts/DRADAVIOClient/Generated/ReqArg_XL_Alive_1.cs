using System;
using System.Net;
using System.IO;
using XDR.Translator;

namespace DRADAVIO.Client._XRPCArgs
{
    /// <summary>
    /// Request with no payload. In the default sub-message mode GetLength returns 0 and Save writes
    /// nothing. Only with the flag cleared does the message carry anything, and then the identifier
    /// is the whole message.
    /// </summary>
    internal sealed class ReqArg_XL_Alive_1: XRPC.IMessage
    {
        public const int nMsgID = 164498970;
        private bool bSubMessageFlag;


        public ReqArg_XL_Alive_1()
        {
            // Starts in sub-message mode, so by default this message adds no bytes to the stream.
            bSubMessageFlag = true;

        }

        public int GetID()
        {
            return nMsgID;
        }

        public override string GetName()
        {
            return "ReqArg_XL_Alive_1";
        }

        public override int GetLength()
        {
            int count = 0;

            if(!bSubMessageFlag)
            {
                count += Serializer.GetIntLength(nMsgID);
            }

            return count;
        }

        public override void Save(BinaryWriter stream)
        {
            if(!bSubMessageFlag)
            {
                stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
            }
        }

        public override void Load(BinaryReader stream)
        {
            if(!bSubMessageFlag)
            {
                // Read big-endian to match Save. Any other value throws XDRException.
                Int32 nMsgIDVal = IPAddress.NetworkToHostOrder(stream.ReadInt32());
                if(nMsgIDVal != nMsgID)
                {
                    throw new XDR.XDRException("ReqArg_XL_Alive_1.Load() - Invalid message identifier");
                }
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
