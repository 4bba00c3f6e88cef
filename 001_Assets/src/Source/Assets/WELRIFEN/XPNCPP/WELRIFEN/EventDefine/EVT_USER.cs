/*
 * Event with no data that reports EVTID_USER.
 */
namespace WELRIFEN
{
	// @cond EvtInternalIgnorable
	internal class EVT_USER : Event
	{
		private const EventID	eventid = EventID.EVTID_USER;
		public EVT_USER()
		{

		}

		public EventID GetEvtId()
		{
			return EventID.EVTID_USER;
		}
	}
	// @endcond
}
