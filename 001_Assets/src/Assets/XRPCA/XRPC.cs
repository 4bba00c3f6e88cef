/*
 * Connects the XRPC layer to a peer. XRPCInit hooks OnRPCHook into the peer's events under the
 * name XRPCHook, and XRPCUninit drops the peer's stub table and removes that hook. Incoming XRPC
 * packets are split by their header into requests, which go to the shared stub table through Call,
 * and replies. A reply's 4-byte error code and optional result are handed to the waiting callback,
 * found by peer, sender and call sequence. Register adds named handlers to the same stub table,
 * and GetRemote and FreeRemote create and release IRemote references.
 */
using System.Net;
using System.IO;
using WELRIFEN;

namespace XRPC
{
    internal class XRPC
    {
        // 系统总管
        private Common.SingletonManager inst_;

        /// <summary>
        /// A registered handler receives a reader and returns an IMessage, which inside namespace
        /// XRPC resolves to XRPC.IMessage rather than XDR.IMessage.
        /// </summary>
        public delegate IMessage RPCStubFunction(BinaryReader stream);

        /// <summary>
        /// inst_ supplies the stub table and the waiter pools used for every peer this object
        /// serves.
        /// </summary>
        public XRPC(Common.SingletonManager inst)
        {
            inst_ = inst;
        }

        public bool XRPCInit(IPeer peer)
        {
            // The hook name is the key that XRPCUninit later passes to UnhookEventCallback.
            peer.HookEventCallback(new PlugIn.PeerHookEventHandler(OnRPCHook), "XRPCHook", null);
            return true;
        }


        // 负责删除RPC桩对象
        public bool XRPCUninit(IPeer peer)
        {
            // A null peer returns false without touching the stub table.
            if (peer == null)
                return false;

            // 将对应的对等体的RPC桩总表删除
            inst_.xrpcStub_.UnregisterPeer(peer);

            // The stub table is cleared before the hook is removed, and the return value reflects
            // only the unhook.
            return peer.UnhookEventCallback("XRPCHook");
        }

        // 获取一个对指定对等体的通信引用
        public IRemote GetRemote(IPeer peer, uint id)
        {
            if (peer == null)
                return null;

            // Each call builds a new IRemote carrying inst_, the peer and the id.
            return new IRemote(inst_, peer, id);
        }

        // 释放一个对指定对等体的通信引用
        public void FreeRemote(IRemote remote, int disconnectReason)
        {
            if (remote != null)
            {
                // A null remote is ignored; otherwise the reason code is passed to Release.
                remote.Release(disconnectReason);
            }
        }

        // RPC注册
        public bool Register(IPeer peer, string funcName, RPCStubFunction rpcFunction, uint checksum, object context)
        {
            // Null peer, handler or name returns false; the checksum and context are not checked.
            if (peer == null || rpcFunction == null || funcName == null)
            {
                return false;
            }
            // Registration always uses security flag 0 and handler ID 0. The checksum travels
            // inside the RPCFunction, from which the stub copies it, and a later registration
            // under the same name replaces this one.
            inst_.xrpcStub_.Register(peer, 0/*未预留接口*/, funcName,
                                     new RPCFunction(rpcFunction, checksum),
                                     0,
                                     context);
            return true;
        }

        // XRPC的HOOK函数
        private PlugInReturnType OnRPCHook(IPeer peer, EventID evtId, Event evt, object context, object hookContext)
        {
            switch (evtId)
            {
                case EventID.EVTID_RECEIVED:
                    {
                        // A RECEIVED event carrying any other event type would throw
                        // InvalidCastException here.
                        EVT_RECEIVED evtRecved = (EVT_RECEIVED)evt;
                        BinaryReader recvBuffer = evtRecved.recvedBuffer;

                        // 判断是否是XRPC协议包
                        if (!Utils.IsValidXrpcPacket(recvBuffer))
                        {
                            // Packets that fail the XRPC check return HOOK_PASS; every packet past
                            // this check returns HOOK_RETURN.
                            return PlugInReturnType.HOOK_PASS;
                        }

                        uint error = 0;

                        bool is_request_or_notify; // 是否为请求或是通知
                        bool is_require_result; // 是否需要提供应答

                        uint call_flag; //调用标志
                        uint function_id; //函数的ID
                        uint call_sequence; //调用序号

                        // A header that fails to parse ends handling with HOOK_RETURN, with no
                        // dispatch and no callback.
                        if (!Utils.DisassembleXrpcHeader(recvBuffer, out is_request_or_notify,
                                                  out is_require_result, out call_flag,
                                                  out function_id, out call_sequence))
                        {
                            return PlugInReturnType.HOOK_RETURN;
                        }

                        // Requests and notifications go to the stub table with an initial error of
                        // 0. The count passed is bytesReceived minus 11, and Call takes off a
                        // further 4 after reading the checksum.
                        if (is_request_or_notify)
                        {
                            // 收到请求, 调用相应的函数处理
                            error = inst_.xrpcStub_.Call(peer, evtRecved.senderId, function_id,
                                                  recvBuffer,
                                                  evtRecved.bytesReceived - 11,
                                                  error, is_require_result, call_sequence, call_flag);
                        }
                        else
                        {
                            // 收到应答
                            
                            //获取应答包里的错误码
                            error = (uint)IPAddress.NetworkToHostOrder(recvBuffer.ReadInt32());
                            // For a reply, the 4-byte big-endian error code has just been read;
                            // the pool is found by peer and sender, then the waiter inside it by
                            // call sequence.
                            RetRPCInfo retRPC = null;

                            // 找到对应的等待池
                            WaiterPool pool = inst_.FindWaiterPool(peer, evtRecved.senderId);
                            if (pool != null)
                            {
                                retRPC = pool.GetWaiterData(peer, call_sequence);
                            }

                            // An unknown pool or sequence still ends with HOOK_RETURN, and no
                            // callback runs.
                            if (retRPC == null)
                            {
                                // 没有对应的等待数据
                                return PlugInReturnType.HOOK_RETURN;
                            }
                            else
                            {
                                // 读取数据
                                if (error == 0 && retRPC.result_ != null)
                                {
                                    // The result is loaded only when the error code is 0 and the
                                    // waiter supplied a result object; otherwise the callback gets
                                    // it unfilled. The waiter entry is deleted before the callback
                                    // runs, and the callback receives the remote, the result, the
                                    // error cast to int and the stored context.
                                    retRPC.result_.Load(recvBuffer);
                                }

                                // 删除等待数据
                                pool.DeleteWaiterData(peer, call_sequence);

                                // 调用回调函数
                                retRPC.callbackFunc_(retRPC.remote_, retRPC.result_,
                                                     (int)error, retRPC.context_);
                            }
                        }
                    }
                    // Every XRPC packet that reaches this point ends with HOOK_RETURN, whether it
                    // was dispatched as a request or matched as a reply.
                    return PlugInReturnType.HOOK_RETURN;
                // Lifecycle and membership events are not acted on here and return HOOK_PASS.
                case EventID.EVTID_INITIALIZED:
                    return PlugInReturnType.HOOK_PASS;

                case EventID.EVTID_UNINITIALIZED:
                    return PlugInReturnType.HOOK_PASS;

                case EventID.EVTID_JOINED:
                    return PlugInReturnType.HOOK_PASS;

                // 对等体离开
                case EventID.EVTID_LEFT:

                    return PlugInReturnType.HOOK_PASS;
                case EventID.EVTID_CHANGED_HOST:

                    return PlugInReturnType.HOOK_PASS;
                default:
                    return PlugInReturnType.HOOK_PASS;
            }
        }
    }
}
