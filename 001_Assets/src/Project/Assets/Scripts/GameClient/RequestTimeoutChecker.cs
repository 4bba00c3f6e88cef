/*
 * Gives out request ids and keeps a RequestItem for each one until DeleteRequest removes it. Each
 * item's timer reports expiry into the timeout queue taken from the client reached through
 * SingletonManager.
 */
using Common;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
  internal sealed class RequestTimeOutChecker
  {
    private Dictionary<uint, RequestItem> requestItemList_ = new Dictionary<uint, RequestItem>();
    private SingletonManager singletonInstance_;
    private uint requestSeq_;

    public RequestTimeOutChecker(SingletonManager singletonInstance)
    {
      singletonInstance_ = singletonInstance;
      requestSeq_ = 0U;
    }

    public void Release()
    {
    }

    public uint InsertRequest(object context, int timeOut)
    {
      // Masking keeps ids in 0..65535. After 65535 is returned, the counter becomes 65536 and the
      // next call masks it to 0. The dictionary assignment then replaces any entry still stored
      // under that id.
      requestSeq_ &= (uint) ushort.MaxValue;
      RequestItem requestItem = new RequestItem(singletonInstance_.dradavioClient_.GetTimeoutRequestQueue(), requestSeq_, context, timeOut);
      requestItemList_[requestSeq_] = requestItem;
      return requestSeq_++;
    }

    /// <summary>
    /// Stops the timer before removing the item, then returns the caller's context. An unknown id
    /// returns null.
    /// </summary>
    public object DeleteRequest(uint requestId)
    {
      if (!requestItemList_.ContainsKey(requestId))
        return (object) null;
      RequestItem requestItem = requestItemList_[requestId];
      requestItem.DisableTimer();
      requestItemList_.Remove(requestId);
      return requestItem.context_;
    }

    public bool ContainsRequest(uint requestId)
    {
      return requestItemList_.ContainsKey(requestId);
    }
  }
}
