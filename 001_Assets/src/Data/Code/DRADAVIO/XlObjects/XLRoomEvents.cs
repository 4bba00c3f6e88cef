/*
 * Room event that carries a per-user network status map keyed by UInt64, with its id fixed in the
 * constructor.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
	public sealed class EVT_ROOM_ON_NOTIFY_NETWORKSTATUS : EVT_ROOM
	{
		public Dictionary<UInt64, int> networkStatusList = new Dictionary<UInt64, int>();

		public EVT_ROOM_ON_NOTIFY_NETWORKSTATUS()
		{
			id = 196627;
		}
	}
}
