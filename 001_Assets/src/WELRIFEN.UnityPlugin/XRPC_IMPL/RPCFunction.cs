/*
 * Pairs an RPC stub delegate with a checksum; Call runs the stub on the given reader and returns
 * the message it produces.
 */
using System.IO;
using RPCStubFunction = XRPC.XRPC.RPCStubFunction;

namespace XRPC
{
    internal class RPCFunction
    {
        RPCStubFunction funcptr_;

        public uint checksum_;
        public RPCFunction(RPCStubFunction funcptr, uint checksum)
        {
            funcptr_ = funcptr;
            checksum_ = checksum;
        }

        public IMessage Call(BinaryReader stream, uint bytes)
        {
            IMessage ret = funcptr_(stream);
            return ret;
        }
    }
}
