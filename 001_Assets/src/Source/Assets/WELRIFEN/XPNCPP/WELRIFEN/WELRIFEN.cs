/*
 * Entry point that creates a Peer for the given session and transport types; the Peer chooses its
 * session provider from the session type.
 */
using System.Security;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class WELRIFEN
	{
		public WELRIFEN()
		{
		}

		//
		// WELRIFEN::CreatePeer()
		//
		// factory method
		internal static IPeer CreatePeer(SessionType stype, TransportType ttype, Common.SingletonManager singletonInstance)
		{
			return new Peer(stype, ttype, singletonInstance);
		}
	}
	// @endcond

}
