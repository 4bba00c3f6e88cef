/*
 * One registered hook: its name, used for unhooking, the handler, and a context handed back on
 * each call. A handler that returns HOOK_RETURN stops later hooks and the user callback.
 */
namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class PlugIn
	{
		public delegate PlugInReturnType PeerHookEventHandler(IPeer peer, EventID evtId, Event evt, System.Object callbackContext, System.Object hookContext);

		public string name_;
		public PeerHookEventHandler callback_;
		public System.Object hookContext_;

		public PlugIn(string name, PeerHookEventHandler callback, System.Object hookContext)
		{
			name_ = name;
			callback_ = callback;
			hookContext_ = hookContext;
		}
	}
	// @endcond
}
