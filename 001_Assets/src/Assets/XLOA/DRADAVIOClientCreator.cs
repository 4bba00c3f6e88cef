using System.Timers;
using DRADAVIO.Client.Common;

namespace DRADAVIO.Client
{
    public class Creator
    {
        public Creator() { }

        private static IXLOClient dradavioClinet = new DRADAVIOClient();

        public static IXLOClient GetIXLOClient()
        {
            return dradavioClinet;
        }
    }
}
