/*
 * Receives session-provider callbacks and turns each one into an event object, delivered in one of
 * two modes. In poll mode events are queued for PollEvent and plugins are not consulted. In
 * callback mode registered plugins see the event first, in the order they were added, and the user
 * callback runs only if none returns HOOK_RETURN. SetEventCallback and SetPoll choose the mode and
 * record the peer passed to handlers. If neither is called, callback_ stays null and events are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class EventGateway : ISessionProviderCallback
	{
		/// <summary>
		/// Holds events only in poll mode, and nothing limits its size.
		/// </summary>
		private Queue<Event>			eventQ_ = new Queue<Event>();
		private List<PlugIn>			plugIns_ = new List<PlugIn>();
		private bool					poll_;
		private OnWelrifenEvent				callback_;
		private System.Object			callbackContext_;
		private IPeer					peer_;

		public EventGateway()
		{

		}

		public void SetEventCallback(IPeer peer, OnWelrifenEvent callback, System.Object context)
		{
			peer_ = peer;
			callback_ = callback;
			callbackContext_ = context;

			poll_ = false;
		}

		public void SetPoll( IPeer peer)
		{
			peer_ = peer;
			
			poll_ = true;
		}

		public bool IsPoll()
		{
			return poll_;
		}


		public Event PollEvent()
		{
			// Returns null when the queue is empty rather than throwing.
			if (eventQ_.Count <= 0)
				return null;
			return eventQ_.Dequeue();
		}

		/// <summary>
		/// Names need not be unique, and hooks run in the order they were added.
		/// </summary>
		public void HookEventCallback(PlugIn.PeerHookEventHandler callback, string hookName, System.Object context)
		{
			plugIns_.Add(new PlugIn(hookName, callback, context));
		}

		/// <summary>
		/// Removes only the first hook with that name.
		/// </summary>
		public bool UnhookEventCallback(string hookName)
		{
			for (int i = 0; i < plugIns_.Count; i++)
			{
				if (plugIns_[i].name_ == hookName)
				{
					plugIns_.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public PlugInReturnType HookEvent(Event evt)
		{
			for (int i = 0; i < plugIns_.Count; i++)
			{
				// Every hook gets the same callbackContext_ set by SetEventCallback, plus its own
				// hookContext_.
				PlugInReturnType ret = plugIns_[i].callback_(peer_, evt.GetEvtId(), evt, callbackContext_, plugIns_[i].hookContext_);
				switch (ret)
				{
					case PlugInReturnType.HOOK_RETURN:
						return PlugInReturnType.HOOK_RETURN;
					default:
						break;
				}
			}

			return PlugInReturnType.HOOK_PASS;
		}

		public void OnInitCompleted(SessionProviderParams p, bool success)
		{
			EVT_INITIALIZED evt = new EVT_INITIALIZED();

			if (poll_)
			{
				eventQ_.Enqueue(evt);
			}
			else
			{
				// With no user callback set, the event is dropped and the plugins are not run
				// either.
				if (callback_ != null)
				{
					PlugInReturnType ret = HookEvent(evt);
					switch(ret)
					{
						case PlugInReturnType.HOOK_RETURN:
							return;
					}

					callback_(peer_, EventID.EVTID_INITIALIZED, evt, callbackContext_);
				}
			}
		}

		public void OnUninitCompleted(Int32 errorCode, bool success)
		{
			EVT_UNINITIALIZED evt = new EVT_UNINITIALIZED();

			if (poll_)
			{
				eventQ_.Enqueue(evt);
			}
			else
			{
				if (callback_ != null)
				{
					PlugInReturnType ret = HookEvent(evt);
					switch(ret)
					{
						case PlugInReturnType.HOOK_RETURN:
							return;
					}
					callback_(peer_, EventID.EVTID_UNINITIALIZED, evt, callbackContext_);
				}
			}
		}

		public void OnJoined(UInt32 host, UInt32 player, Int32 errorCode)
		{
			EVT_JOINED evt = new EVT_JOINED();

			evt.hostId = host;
			evt.playerId = player;
			evt.errorCode = errorCode;

			if (poll_)
			{
				eventQ_.Enqueue(evt);
			}
			else
			{
				if (callback_ != null)
				{
					PlugInReturnType ret = HookEvent(evt);
					switch(ret)
					{
						case PlugInReturnType.HOOK_RETURN:
							return;
					}

					callback_(peer_, EventID.EVTID_JOINED, evt, callbackContext_);
				}
			}
		}

		public void OnLeft(UInt32 playerId, Int32 errorCode)
		{
			EVT_LEFT evt = new EVT_LEFT();

			evt.playerId = playerId;
			evt.errorCode = errorCode;

			if (poll_)
			{
				eventQ_.Enqueue(evt);
			}
			else
			{
				if (callback_ != null)
				{
					PlugInReturnType ret = HookEvent(evt);
					switch(ret)
					{
						case PlugInReturnType.HOOK_RETURN:
							return;
					}

					callback_(peer_, EventID.EVTID_LEFT, evt, callbackContext_);
				}
			}
		}

		public void OnSent(UInt32 player, Int32 errorCode, byte[] packet, Int32 offset, Int32 len, System.Object context)
		{
		}

		public void OnRecved(UInt32 playerId, Int32 errorCode, byte[] msg, Int32 offset, Int32 len)
		{
			EVT_RECEIVED evt = new EVT_RECEIVED();

			evt.senderId = playerId;

			// The byte at offset is the command marker written by the sender. A nonzero value
			// marks a command for plugins, and zero marks ordinary user data.
			UInt32 command = msg[offset];
			// The reader skips the command byte, so handlers see only the user bytes; for example
			// len 13 gives 12 readable bytes.
			MemoryStream msm = new MemoryStream(msg, offset+1, len-1);
			BinaryReader binaryReader = new BinaryReader(msm);
			evt.recvedBuffer = binaryReader;
			evt.bytesReceived = (UInt32)(len-1);

			if (poll_)
			{
				// queue the event for polling
				eventQ_.Enqueue(evt);
			}
			else
			{
				// Command messages go only to plugins. Their return value is ignored and the user
				// callback is not called.
				if (command > 0)
				{
					// pass a command message to the plugins
					HookEvent(evt);
				}
				else
				{
					if (HookEvent(evt) == PlugInReturnType.HOOK_PASS)
					{
						// call a callback
						if ( callback_ != null )
						{
							callback_(peer_, EventID.EVTID_RECEIVED, evt, callbackContext_);
						}
					}
				}
			}

			// In callback mode the reader is closed once handlers return, so handlers must read it
			// during the call. Polled events keep the reader open for the consumer.
			if (!poll_)
				binaryReader.Close();
		}

		public void OnChangedHost( UInt32 oldHost, UInt32 newHost)
		{
			EVT_CHANGED_HOST evt = new EVT_CHANGED_HOST();

			evt.oldHost = oldHost;
			evt.newHost = newHost;

			if (poll_)
			{
				eventQ_.Enqueue(evt);
			}
			else
			{
				if (callback_ != null)
				{
					PlugInReturnType ret = HookEvent(evt);
					switch(ret)
					{
						case PlugInReturnType.HOOK_RETURN:
							return;
					}

					callback_(peer_, EventID.EVTID_CHANGED_HOST, evt, callbackContext_);
				}
			}
		}
	}
	// @endcond
}
