namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal sealed class SessionProviderFactory
	{
		public SessionProviderFactory()
		{
		}

        /// <summary>
        /// Only ServerClient maps to a provider; every other session type returns null.
        /// </summary>
        static public ISessionProvider CreateSessionProvider(SessionType type, Common.SingletonManager singletonInstance)
		{
			// CreateSessionProvider for defined session protocol in the place for adding session protocol module.
			switch (type)
			{
				case SessionType.ServerClient:
					return new HostPeerSessionProvider(singletonInstance);
			}
			return null;
		}
	}
	// @endcond
}
