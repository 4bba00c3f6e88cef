using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{

/**
 * Queue to receive data
 */
public class ReceiveResultQueue
{
	/**
	* @class ReceiveResult
	* */
	public class ReceiveResult
	{
		public delegate void OnReceived(byte[] buffer, int bytesReceived, int errorCode, int socketErrorCode, string errorMessage);

		public WELRIFEN.TCPSocket tcpSocket;
		public int errorCode;
		public int socketErrorCode;
		public string errorMessage;
		public int bytes;
		public byte[] buffer;
		/// <summary>
		/// Set when the object is built, in local time, not when it is enqueued.
		/// </summary>
		public DateTime timeStamp = DateTime.Now;
	}

	/// <summary>
	/// The same lock guards both ends, so any number of threads may enqueue and dequeue; order
	/// stays FIFO.
	/// </summary>
	private Queue<ReceiveResult> queue_ = new Queue<ReceiveResult>();

	private Object lock_ = new Object();

	public ReceiveResultQueue()
	{
	}

	/**
	* @brief Send is called to add to queue
	* @param Receive parameters to enqueue
	* @return void
	*/
	public void Enqueue(ReceiveResult r)
	{
		lock (lock_)
		{
			queue_.Enqueue(r);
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
		// When the queue is empty, r stays null and the method returns false without waiting.
		lock (lock_)
		{
			if (queue_.Count > 0)
			{
				r = queue_.Dequeue();
				ret = true;
			}
		}

		return ret;
	}
}

}
