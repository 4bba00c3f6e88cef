/*
 * Keeps IDs of timed-out requests in a lock-guarded first-in, first-out queue; Dequeue returns
 * false and sets reqId to zero when empty, so callers must check the return value to tell an empty
 * queue apart from a real ID zero.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{

/**
 * @brief Class for client request to Queue when timed out.
 */
public class RequestTimeoutResultQueue
{
	private Queue<uint> queue_ = new Queue<uint>();

	private Object csLock_ = new Object();

	public RequestTimeoutResultQueue()
	{
	}

	public void Enqueue(uint reqId)
	{
		lock (csLock_)
		{
			queue_.Enqueue(reqId);
		}
	}

	public bool Dequeue(out uint reqId)
	{
		bool ret = false;

		reqId = 0;
		lock (csLock_)
		{
			if (queue_.Count > 0)
			{
				reqId = queue_.Dequeue();
				ret = true;
			}
		}

		return ret;
	}
}

}
