/*
 * Declares event classes for host changes, initialization and join results, each reporting its
 * EventID through GetEvtId; id fields start at XPNID.XPNID_INVALID so an unset id can be told
 * apart.
 */
namespace WELRIFEN
{
	//
	// Event Class Declarations
	//

	//////////////////////////////////////////////////
	//// EVT_CHANGED_HOST
	////////////////
	internal class EVT_CHANGED_HOST : Event
	{
		const EventID eventid = EventID.EVTID_CHANGED_HOST;

		public uint oldHost     = XPNID.XPNID_INVALID;
		public uint newHost     = XPNID.XPNID_INVALID;

		public EventID GetEvtId()
		{
			return EventID.EVTID_CHANGED_HOST;
		}
	}


	//////////////////////////////////////////////////
	//// EVT_INITIALIZED
	////////////////
	internal class EVT_INITIALIZED : Event
	{
		const EventID eventid = EventID.EVTID_INITIALIZED;


		public EventID GetEvtId()
		{
			return EventID.EVTID_INITIALIZED;
		}
	}

	//////////////////////////////////////////////////
	//// EVT_JOINED
	////////////////
	internal class EVT_JOINED : Event
	{
		const EventID eventid = EventID.EVTID_JOINED;

		public int errorCode;
		/// <summary>
		/// Stays XPNID_INVALID until assigned; errorCode starts at zero.
		/// </summary>
		public uint hostId    = XPNID.XPNID_INVALID;
		public uint playerId  = XPNID.XPNID_INVALID;

		public EventID GetEvtId()
		{
			return EventID.EVTID_JOINED;
		}
	}
}
