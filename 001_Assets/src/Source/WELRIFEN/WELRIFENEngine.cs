/*
 * Runs registered callbacks in registration order on each Tick. UnregisterTick only nulls the
 * slot, so indices stay stable if it is called during Tick, and Tick removes the null slots later.
 */
using System;
using System.Collections.Generic;
using WELRIFEN;

namespace WELRIFEN
{
	internal class Engine
	{
		public delegate void TickCallback();

		List<TickCallback> tickList = new List<TickCallback>();

		//------------
		// Interfaces
		//------------
		public Engine()
		{
		}

		public void RegisterTick(TickCallback tickCallback)
		{
			tickList.Add(tickCallback);
		}

		public bool UnregisterTick(TickCallback tickCallback)
		{
			int nTickCallback = tickList.IndexOf(tickCallback);

			if (nTickCallback < 0)
				return false;

			tickList[nTickCallback] = null;

			return true;
		}

		public void Tick()
		{
			// Count is read again on each pass, so callbacks added during Tick run in the same
			// pass.
			for (int nTickCallback = 0; nTickCallback < tickList.Count; ++nTickCallback)
			{
				TickCallback tickCallback = tickList[nTickCallback];
				if (tickCallback != null) tickCallback();
				else { tickList.RemoveAt(nTickCallback); nTickCallback--; }
			}
		}

	}
}
