/*
 * Event with no data, raised by EventGateway when the session provider finishes uninitialising.
 */
namespace WELRIFEN
{
	// @cond EvtInternalIgnorable
	internal class EVT_UNINITIALIZED : Event
	{
		private const EventID	eventid = EventID.EVTID_UNINITIALIZED;
		public EVT_UNINITIALIZED()
		{

		}

		public EventID GetEvtId()
		{
			return EventID.EVTID_UNINITIALIZED;
		}
	}
	// @endcond
}
