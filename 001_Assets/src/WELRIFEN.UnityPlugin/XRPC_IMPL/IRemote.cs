/*
 * Sends asynchronous XRPC requests to one peer and matches answers to callbacks through its own
 * WaiterPool, which the constructor registers in the singleton under the peer and welrifenID.
 * AsyncCall puts an 11-byte header, a 4-byte argument checksum and the serialized arguments into
 * one buffer; Release answers every pending call with the disconnect reason.
 */
using System.Collections.Generic;
using System.IO;

using Common;
using WELRIFEN;

namespace XRPC
{
    internal class IRemote
    {
        public delegate void AsyncRPCResultCallback(IRemote remote, IMessage result, int errorcode, object context);

        SingletonManager inst_;
        IPeer peer_;
        uint welrifenID_;
        uint seq_;
        WaiterPool waiterPool_ = new WaiterPool();

        public IRemote(SingletonManager inst, IPeer peer, uint welrifenID)
        {
            this.inst_ = inst;
            this.peer_ = peer;
            this.welrifenID_ = welrifenID;
            // A second remote with the same peer and id replaces the earlier pool in the registry.
            if (inst_.waiterPools_.ContainsKey(peer_))
            {
                inst_.waiterPools_[peer_][welrifenID] = this.waiterPool_;
            }
            else
            {
                Dictionary<uint, WaiterPool> pool = new Dictionary<uint, WaiterPool>();
                pool[welrifenID] = this.waiterPool_;
                inst_.waiterPools_.Add(peer_, pool);
            }
        }

        public void Release(int disconnectReason)
        {
            inst_.log_.DebugLog_Xrpc("Remote.Release : reason=" + disconnectReason.ToString("X"));
            // Removes the registry entry for the whole peer, including pools of other ids.
            inst_.waiterPools_.Remove(peer_);
            Dictionary<IPeer, Dictionary<uint, RetRPCInfo>>.Enumerator iter = waiterPool_.GetEnumerator();
            // Each pending callback receives the disconnect reason as its error code; callbacks
            // must not add or remove waiters on this remote while the loop runs.
            while (iter.MoveNext())
            {
                KeyValuePair<IPeer, Dictionary<uint, RetRPCInfo>> k = iter.Current;
                Dictionary<uint, RetRPCInfo> retinfo = k.Value;
                Dictionary<uint, RetRPCInfo>.Enumerator iter1 = retinfo.GetEnumerator();
                while (iter1.MoveNext())
                {
                    KeyValuePair<uint, RetRPCInfo> k1 = iter1.Current;
                    RetRPCInfo r = k1.Value;
                    r.callbackFunc_(r.remote_, r.result_, disconnectReason, r.context_);
                }
            }
            waiterPool_.DeleteWaiterPool(peer_);
        }

        public bool AsyncCall(uint cf, AsyncRPCResultCallback resultCallback, IMessage result, object context, string funcName, IMessage args_)
        {
            if (funcName == null)                
                return false;

            // 전송 메모리 확보
            byte[] byteArray = new byte[15 + args_.GetLength()];

            // 15 bytes are the 11-byte header plus the 4-byte checksum; the stream wraps this
            // fixed array, so args_.Save must not write more than GetLength bytes, and the whole
            // array, with any unused zero tail, is passed to Send.
            MemoryStream stream = new MemoryStream(byteArray);
            // With a result callback, the waiter is stored under seq_ before the post-increment,
            // so the header carries the number the answer is matched on; without one, sequence 0
            // is sent and nothing is registered.
            BinaryWriter bw = new BinaryWriter(stream, new System.Text.UTF8Encoding());

            // 리턴값이 있는 함수이면 ..
            if (resultCallback != null)
            {
                // 시퀀스 번호를 적어놓으면..
                waiterPool_.SetWaiterData(peer_, seq_, this, resultCallback, result, context);

                // XRPC 쓰여진 XRPC 헤더를 확보, 시퀀스에는 할당된 식별자를 넣어준다.
                Utils.AssembleXrpcRequestHeader(bw, Utils.GetXrpcFunctionNameHashValue(funcName), seq_++, true, cf);
            }
            else
                Utils.AssembleXrpcRequestHeader(bw, Utils.GetXrpcFunctionNameHashValue(funcName), 0, false, cf);

            // 체크섬
            uint checksum = Utils.XrpcCheckSumGenerate(args_.GetType());
            // Written big-endian, like the function id and sequence in the header.
            bw.Write(System.Net.IPAddress.HostToNetworkOrder((int)checksum));

            // 파라미터 인스턴스 저장
            args_.Save(bw);
            bw.Flush();
            bw.Close();
            stream.Close();

            // 전송
            if (!peer_.Send(welrifenID_, byteArray, null, cf | (uint)eWELRIFENFlags.XPNT__STREAM))
                return false;

            return true;
        }
    }
}
