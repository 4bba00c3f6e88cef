/*
 * Keeps socket connect results in a first-in, first-out queue guarded by one lock, so results can
 * be added from any thread while a consumer polls Dequeue, which returns false and a null result
 * when the queue is empty.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{

/**
 * Class for connecting to Queue.
 */
public class ConnectResultQueue
{
	private Queue<WELRIFEN.ITCPSocket.ConnectResult> queue_ = new Queue<WELRIFEN.ITCPSocket.ConnectResult>();

	private Object csLock_ = new Object();

	public ConnectResultQueue()
	{
	}

	public void Enqueue(WELRIFEN.ITCPSocket.ConnectResult cb)
	{
		lock (csLock_)
		{
			queue_.Enqueue(cb);
		}
	}

	public bool Dequeue(out WELRIFEN.ITCPSocket.ConnectResult cb)
	{
		bool ret = false;

		cb = null;
		lock (csLock_)
		{
			if (queue_.Count > 0)
			{
				cb = queue_.Dequeue();
				ret = true;
			}
		}

		return ret;
	}
}

}
