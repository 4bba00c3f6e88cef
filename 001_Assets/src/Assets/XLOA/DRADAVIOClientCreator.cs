using System.Timers;
using Common;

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
