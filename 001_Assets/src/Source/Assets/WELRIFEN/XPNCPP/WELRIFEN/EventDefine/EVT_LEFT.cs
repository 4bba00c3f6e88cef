/*
 * Event for a peer leaving. playerId stays UInt32.MaxValue until set, and errorCode carries the
 * reason the session layer reported.
 */
using System;


namespace WELRIFEN
{
	// @cond EvtInternalIgnorable
	internal class EVT_LEFT : Event
	{
		private const EventID	eventid = EventID.EVTID_LEFT;
		public UInt32			playerId = UInt32.MaxValue;
		public Int32			errorCode;
		
		
		public EVT_LEFT()
		{

		}

		public EventID GetEvtId()
		{
			return EventID.EVTID_LEFT;
		}
	}
	// @endcond
}
