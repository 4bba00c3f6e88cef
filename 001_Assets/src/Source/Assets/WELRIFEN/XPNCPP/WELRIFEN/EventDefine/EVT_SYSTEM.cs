/*
 * Event with no data whose id is EVTID_SYSTEM.
 */
namespace WELRIFEN
{
	// @cond EvtInternalIgnorable
	internal class EVT_SYSTEM : Event
	{
		private const EventID	eventid = EventID.EVTID_SYSTEM;
		public EVT_SYSTEM()
		{
		}

		public EventID GetEvtId()
		{
			return EventID.EVTID_SYSTEM;
		}
	}
	// @endcond
}
