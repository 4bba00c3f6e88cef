/*
 * Settings bag that Peer fills before HostPeerSessionProvider.Init. Init reads ttype,
 * fullAddressUrl and flags and stores the transport it creates back into transportProvider.
 */
using System;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class SessionProviderParams
	{
		public String fullAddressUrl = String.Empty;
		public ISessionProviderCallback callback;
		public ITransportProvider transportProvider;
		public UInt32 initWelrifenId;
		public bool autoHostMigration;
		public object userContext;
		public bool isHost;
		public bool notifyInOutAll;
		public int flags;
		public TransportType ttype;

		public SessionProviderParams()
		{
		}
	}
	// @endcond
}
