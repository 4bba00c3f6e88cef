/*
 * Keeps a table for each peer of callable functions keyed by the hash of their name, and routes
 * incoming requests to them. Register adds or replaces entries, UnregisterPeer drops a whole
 * peer's table, and Unregister removes one name. Call reads the request's 4-byte checksum, looks
 * up the function by the ID from the packet header and rejects a checksum mismatch. Otherwise it
 * wraps the request in a CallContext, which RPCCallEvent runs at once on the same thread.
 */
using System.Collections.Generic;
using System.Net;
using System.IO;
using WELRIFEN;

namespace XRPC
{
    // RPC基础信息表节点
    internal class RPCBasicInfo
    {
        public uint securityFlag_;     // 安全级别
        public RPCFunction rpcFunction_;
        public uint handlerID_;        // 消息处理器ID，以对等体为单位，对等体内部唯一
        public uint checkSum_;
        /// <summary>
        /// The 0 initializer is always replaced by the constructor's context argument, which may be
        /// null.
        /// </summary>
        public object context_ = 0;    // 用于携带额外的上下文数据

        public RPCBasicInfo(uint sf, RPCFunction rpcFunction, uint handlerID, uint checkSum, object context)
        {
            securityFlag_ = sf;
            rpcFunction_ = rpcFunction;
            handlerID_ = handlerID;
            checkSum_ = checkSum;
            context_ = context;
        }
    }

    // xrpc桩的总表
    internal class XRPCStub
    {
        /// <summary>
        /// The outer key is the peer and the inner key is the name hash from
        /// GetXrpcFunctionNameHashValue, so two names with the same hash share one entry.
        /// </summary>
        private Dictionary<IPeer, Dictionary<uint, RPCBasicInfo>> rpcTable = new Dictionary<IPeer, Dictionary<uint, RPCBasicInfo>>();

        public XRPCStub()
        {
        }

        // 把对象绑定到xrpcstub,可以设置handlerID
        public void Register(IPeer peer, uint sf, string funcName, RPCFunction rpcFunction)
        {
            // The shorter overloads default the handler ID to 0 and the context to null.
            Register(peer, sf, funcName, rpcFunction, 0, null);
        }

        public void Register(IPeer peer, uint sf, string funcName, RPCFunction rpcFunction, uint hID)
        {
            Register(peer, sf, funcName, rpcFunction, hID, null);
        }

        public void Register(IPeer peer, uint sf, string funcName, RPCFunction rpcFunction, uint hID, object ctx)
        {
            // The checksum stored in the entry is copied from the RPCFunction, and it is the value
            // Call compares against.
            uint checkSum = rpcFunction.checksum_;
            uint key = Utils.GetXrpcFunctionNameHashValue(funcName);

            // A known peer gets the entry added or overwritten; a new peer first gets a fresh
            // table.
            if (rpcTable.ContainsKey(peer))
            {
                rpcTable[peer][key] = new RPCBasicInfo(sf, rpcFunction, hID, checkSum, ctx);
            }
            else
            {
                Dictionary<uint, RPCBasicInfo> funcTable = new Dictionary<uint, RPCBasicInfo>();
                funcTable[key] = new RPCBasicInfo(sf, rpcFunction, hID, checkSum, ctx);
                rpcTable[peer] = funcTable;
            }
        }

        // 注销对等体
        public void UnregisterPeer(IPeer peer)
        {
            // Removing an unknown peer does nothing.
            rpcTable.Remove(peer);    // 注销一个表示对等体节点的哈希表
        }
        // 注销一个特定ID的RPC基础信息表节点
        public void Unregister(IPeer peer, string funcName)
        {
            // Unknown peers are ignored, and removing a name that was never registered does
            // nothing.
            if (rpcTable.ContainsKey(peer))
            {
                uint id = Utils.GetXrpcFunctionNameHashValue(funcName);
                rpcTable[peer].Remove(id);
            }
        }

        // xrpc的工作：将消息转发给适当的对象，调对该函数的RPCFunction，路由
        //在XRPC的HOOK函数中被调用
        public uint Call(IPeer peer, uint senderId, uint funcId,
                                 BinaryReader stream, uint bytesReceived,
                                 uint errorCode, bool bNeed2Answer, uint seq, uint callflag)
        {
            // The checksum is read before any lookup, so it is consumed from the stream even when
            // the peer or function is unknown.
            uint funcCheckSum = (uint)IPAddress.NetworkToHostOrder(stream.ReadInt32());

            if (rpcTable.ContainsKey(peer))
            {
                RPCBasicInfo RPCinfo;
                // funcId is used directly as the key, so the packet header must carry the same
                // name hash that Register computed.
                rpcTable[peer].TryGetValue(funcId, out RPCinfo);
                if (RPCinfo != null)
                {
                    if (funcCheckSum != RPCinfo.checkSum_)
                    {
                        // A mismatch returns before the handler runs.
                        return ErrorCode.XRPC_CHECKSUM_ERROR;
                    }
 
                    // Subtracting 4 removes the checksum just read from the byte count given to
                    // the handler.
                    CallContext context = new CallContext(peer, senderId, RPCinfo.rpcFunction_, stream,
                                                          bytesReceived - 4, bNeed2Answer,
                                                          funcId, seq, callflag,RPCinfo.context_);
                    RPCCallEvent(0, 0, context);
                }
            }

            // A completed call and an unknown peer or function both return XRPC_COMMON_ERROR,
            // which is 0; only a checksum mismatch returns anything else.
            return ErrorCode.XRPC_COMMON_ERROR;
        }

        // 处理其它类型的完成包
        public void RPCCallEvent(uint errorCode, uint numberOfBytesTransferred, object context)
        {
            // Both numeric arguments are ignored, and a context that is not a CallContext makes
            // the cast throw InvalidCastException. The handler runs synchronously inside Call.
            CallContext resultData = (CallContext)context;
            resultData.rpcFunction_.Call(resultData.xmemPtr_, resultData.bytesReceived_);
        }
    }
}
