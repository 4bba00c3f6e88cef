/*
 * Maps a transport type to a new provider; XTCP yields a TcpTransportProvider and any other type
 * yields null.
 */
namespace WELRIFEN
{
    using Common;

    internal class TransportProviderFactory
    {
        public TransportProviderFactory()
        {

        }

        internal static ITransportProvider CreateTransportProvider(TransportType type, SingletonManager singletonInstance)
        {
            switch (type)
            {
                case TransportType.XTCP:
                    return new TcpTransportProvider(singletonInstance);
            }

            return null;
        }
    }
}
