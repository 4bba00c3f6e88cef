using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{

/**
 * Queue to receive data
 */
class ReceiveResultQueue_NoLock
{
	/// <summary>
	/// One slot is always left empty so that rIndex_ == wIndex_ means empty. That gives a capacity
	/// of N - 1 = 499 items.
	/// </summary>
	private const int N = 500;
	/**
	* @class ReceiveResult
	* */
	public class ReceiveResult
	{
		public delegate void OnReceived(byte[] buffer, int bytesReceived, int errorCode, int socketErrorCode, string errorMessage);

		public WELRIFEN.TCPSocket_NoLock tcpSocket;
		public int errorCode;
		public int socketErrorCode;
		public string errorMessage;
		public int bytes;
		public byte[] buffer;
		public DateTime timeStamp = DateTime.Now;
	}

	/// <summary>
	/// Only Dequeue moves rIndex_ and only Enqueue moves wIndex_. This takes no lock, so it relies
	/// on one producer thread and one consumer thread.
	/// </summary>
	private volatile int rIndex_ = 0;
	private volatile int wIndex_ = 0;
	private ReceiveResult[] array_ = new ReceiveResult[N];

	public ReceiveResultQueue_NoLock()
	{
	}

	/**
	* @brief Send is called to add to queue
	* @param Receive parameters to enqueue
	* @return void
	*/
	public void Enqueue(ReceiveResult r)
	{
		// The ring is full when the next write slot is the read slot. Enqueue never drops an item;
		// it sleeps 1 ms at a time until the consumer frees a slot.
		while ((wIndex_ == N - 1 ? 0 : wIndex_ + 1) == rIndex_)
		{
			System.Threading.Thread.Sleep(1);
		}
		// The item is stored before wIndex_ moves, so the consumer never sees a slot that has not
		// been written yet.
		array_[wIndex_] = r;
		if (wIndex_ == N - 1)
		{
			wIndex_ = 0;
		}
		else
		{
			wIndex_++;
		}
	}

	/**
	* @brief Receive the queue.
	* @param Receive parameters to receive
	* @return true or false
	*/
	public bool Dequeue(out ReceiveResult r)
	{
		bool ret = false;

		r = null;
		if (rIndex_ != wIndex_)
		{
			r = array_[rIndex_];
			// Clears the slot so the ring does not keep the result alive after it is taken.
			array_[rIndex_] = null;
			ret = true;

			// rIndex_ moves only after the slot is read and cleared, so the producer cannot reuse
			// the slot early.
			rIndex_++;
			if (rIndex_ == N)
			{
				rIndex_ = 0;
			}
		}

		return ret;
	}
}

}
