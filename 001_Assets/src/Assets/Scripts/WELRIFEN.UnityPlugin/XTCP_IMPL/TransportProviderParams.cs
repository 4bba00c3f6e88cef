/*
 * Settings a transport provider receives in Init and hands back through its callbacks.
 */
namespace WELRIFEN
{
    internal class TransportProviderParams
    {
        public ITransportProviderCallback callback;
        public string fullAddressUrl;
        public bool security;
        public object userContext;
    }
}
