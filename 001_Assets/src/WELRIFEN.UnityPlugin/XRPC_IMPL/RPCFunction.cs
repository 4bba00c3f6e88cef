using System.IO;
using RCPStubFunction = XRPC.XRPC.RCPStubFunction;

namespace XRPC
{
    internal class RPCFunction
    {
        RCPStubFunction funcptr_;

        public uint checksum_;
        public RPCFunction(RCPStubFunction funcptr, uint checksum)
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
