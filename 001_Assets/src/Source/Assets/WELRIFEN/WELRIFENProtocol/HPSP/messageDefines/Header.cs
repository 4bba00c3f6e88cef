/*
 * Base for session messages: cmdId is the first byte of each message and holds one of these
 * command ids, which HostPeerSessionProvider.OnRecved switches on.
 */
using System;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class Header
	{
		public const UInt32 HPSP_CMDID_DIRECT_MSG = 0;
		public const UInt32 HPSP_CMDID_ROUTE_MSG = 1;
		public const UInt32 HPSP_CMDID_ANS_JOIN_SESSION = 2;
		public const UInt32 HPSP_CMDID_NOTI_CLOSE_SESSION = 3;
		public const UInt32 HPSP_CMDID_ROUTE_ACK = 4;
		
		public byte cmdId;
		
		public Header()
		{
		}
	}
	// @endcond
}
