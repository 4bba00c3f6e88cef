/*
 * Holds what one incoming RPC call needs to run and be answered: the peer and caller, the function
 * to run, the reader over the arguments with the byte count received, and the header values.
 */
using System.IO;
using WELRIFEN;

namespace XRPC
{
    internal class CallContext
    {
        public IPeer peer_;
        public uint callerID_;
        public RPCFunction rpcFunction_;
        public BinaryReader xmemPtr_;
        public uint bytesReceived_;
        /// <summary>
        /// Together with funcid_, seq_ and callflag_, these mirror the values
        /// Utils.DisassembleXrpcHeader reads from a request header.
        /// </summary>
        public bool bNeed2Answer_;
        public uint funcid_;
        public uint seq_;
        public uint callflag_;
        public object context_;

        public CallContext(IPeer peer, uint callerID, RPCFunction rpcFunction, BinaryReader xmemPtr
            , uint bytesReceived, bool bNeed2Answer, uint funcid, uint seq, uint callflag, object context)
        {
            this.peer_ = peer;
            this.callerID_ = callerID;
            this.rpcFunction_ = rpcFunction;
            this.xmemPtr_ = xmemPtr;
            this.bytesReceived_ = bytesReceived;
            this.bNeed2Answer_ = bNeed2Answer;
            this.funcid_ = funcid;
            this.seq_ = seq;
            this.callflag_ = callflag;
            this.context_ = context;
        }
    }
}
