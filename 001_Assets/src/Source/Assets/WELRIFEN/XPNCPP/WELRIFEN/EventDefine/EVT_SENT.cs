/*
 * Event type that only identifies itself as EVTID_SENT and carries no data.
 */
namespace WELRIFEN
{
	// @cond EvtInternalIgnorable
	internal class EVT_SENT : Event
	{
		private const EventID	eventid = EventID.EVTID_SENT;
		
		public EVT_SENT()
		{

		}

		public EventID GetEvtId()
		{
			return EventID.EVTID_SENT;
		}
	}
	// @endcond
}
