/*
 * Tracks RPC calls still waiting for an answer, keyed first by peer and then by request sequence
 * number, each entry holding the remote, result callback, result message and caller context.
 * IRemote registers an entry before sending a request that expects an answer and, on release,
 * calls every pending callback before dropping the peer's entries.
 */
using System.Collections.Generic;

using WELRIFEN;

namespace XRPC
{
    internal class RetRPCInfo
    {
        public IRemote remote_;
        public IRemote.AsyncRPCResultCallback callbackFunc_;
        public IMessage result_;
        public object context_;

        public RetRPCInfo(IRemote remote, IRemote.AsyncRPCResultCallback callbackFunc, IMessage result, object context)
        {
            remote_ = remote;
            callbackFunc_ = callbackFunc;
            result_ = result;
            context_ = context;
        }
    }

    internal class WaiterPool
    {
        Dictionary<IPeer, Dictionary<uint, RetRPCInfo>> waiterPool_
            = new Dictionary<IPeer, Dictionary<uint, RetRPCInfo>>();

        /// <summary>
        /// Counts peers that have entries, not the waiting calls themselves.
        /// </summary>
        public int GetCount()
        {
            return this.waiterPool_.Count;
        }

        /// <summary>
        /// Enumerates the live outer dictionary, so adding or removing entries during enumeration
        /// throws InvalidOperationException.
        /// </summary>
        public Dictionary<IPeer, Dictionary<uint, RetRPCInfo>>.Enumerator GetEnumerator()
        {
            return this.waiterPool_.GetEnumerator();
        }

        public RetRPCInfo GetWaiterData(IPeer peer, uint seq)
        {
            Dictionary<uint, RetRPCInfo> waiters;
            RetRPCInfo await_info;
            // Null means no waiter exists for that peer and sequence.
            if (!this.waiterPool_.TryGetValue(peer, out waiters) || !waiters.TryGetValue(seq, out await_info))
                return null;
            return await_info;
        }

        public void SetWaiterData(IPeer peer, uint seq, IRemote remote, IRemote.AsyncRPCResultCallback callbackFunc, IMessage result, object context)
        {
            if (!this.waiterPool_.ContainsKey(peer))
            {
                Dictionary<uint, RetRPCInfo> dic = new Dictionary<uint,RetRPCInfo>();
                dic.Add(seq, new RetRPCInfo(remote, callbackFunc, result, context));
                this.waiterPool_[peer] = dic;
            }
            else
            {
                if (this.waiterPool_[peer].ContainsKey(seq))
                {
                    /* seq 다써서 다시 처음부터 seq 부여할 때 겹치면 기존 항목을 덮어쓴다. */
                }
                this.waiterPool_[peer][seq] = new RetRPCInfo(remote, callbackFunc, result, context);
            }
        }

        /// <summary>
        /// Missing peers or sequences are ignored; an emptied inner dictionary stays in place.
        /// </summary>
        public void DeleteWaiterData(IPeer peer, uint seq)
        {
            if (this.waiterPool_.ContainsKey(peer))
            {
                if (this.waiterPool_[peer].ContainsKey(seq))
                {
                    this.waiterPool_[peer].Remove(seq);
                }
            }
        }

        /// <summary>
        /// Drops every waiter of the peer without calling any callback.
        /// </summary>
        public void DeleteWaiterPool(IPeer peer)
        {
            if (this.waiterPool_.ContainsKey(peer))
            {
                this.waiterPool_.Remove(peer);
            }
        }
    }
}
