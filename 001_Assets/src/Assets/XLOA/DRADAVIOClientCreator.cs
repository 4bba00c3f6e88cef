/*
 * Holds one DRADAVIOClient, created when the class is first used, and returns that same instance
 * from every GetIXLOClient call.
 */
using System.Timers;
using Common;

namespace DRADAVIO.Client
{
    public class Creator
    {
        public Creator() { }

        private static IXLOClient dradavioClient = new DRADAVIOClient();

        public static IXLOClient GetIXLOClient()
        {
            return dradavioClient;
        }
    }
}
