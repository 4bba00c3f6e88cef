/*
 * Event for received user data. recvedBuffer starts just after the command byte, and bytesReceived
 * counts the bytes that follow it.
 */
using System;
using System.IO;

namespace WELRIFEN
{
	// @cond EvtInternalIgnorable
	internal class EVT_RECEIVED : Event
	{
		private const EventID	eventid = EventID.EVTID_RECEIVED;
		public UInt32			senderId = UInt32.MaxValue;
		public BinaryReader		recvedBuffer;
		public UInt32			bytesReceived;
		

		public EVT_RECEIVED()
		{
		}

		public EventID GetEvtId()
		{
			return EventID.EVTID_RECEIVED;
		}
	}
	// @endcond
}
