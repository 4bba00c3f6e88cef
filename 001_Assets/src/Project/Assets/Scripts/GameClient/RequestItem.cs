/*
 * Tracks one pending request: its id, its caller context, and an optional one-shot timer. When the
 * timer fires, it puts the id into a shared timeout queue. A timeout of zero or less creates no
 * timer.
 */
using System.Threading;

internal class RequestItem
{
  private DRADAVIO.Client.RequestTimeoutResultQueue timeoutReqQueue_;
  public uint id_ = uint.MaxValue;
  private int timeout_;
  private System.Threading.Timer timer_;
  public object context_;

  public RequestItem(
    DRADAVIO.Client.RequestTimeoutResultQueue timeoutReqQueue,
    uint id,
    object context,
    int timeout)
  {
    timeoutReqQueue_ = timeoutReqQueue;
    id_ = id;
    context_ = context;
    timeout_ = timeout;
    if (0 >= timeout_)
      return;
    // A period of -1 makes the timer fire once. The callback runs on a thread-pool thread, not the
    // thread that built the item.
    timer_ = new System.Threading.Timer(new TimerCallback(OnRequestTimeOut), (object) null, timeout_, -1);
  }

  public void OnRequestTimeOut(object state)
  {
    timeoutReqQueue_.Enqueue(id_);
  }

  /// <summary>
  /// Change(-1, -1) stops a timer that has not yet fired. Dropping the reference makes a second
  /// call do nothing.
  /// </summary>
  internal void DisableTimer()
  {
    if (timer_ == null)
      return;
    timer_.Change(-1, -1);
    timer_ = null;
  }
}
