/*
 * Option bit flags: each nonzero constant is a distinct single bit, so they combine with OR.
 */
namespace WELRIFEN
{
	internal class Flag
	{
		public const uint XPNF_DEFAULT = 0x00000000u;
		public const uint XPNF_SECURE = 0x00000004u;
		public const uint XPNF_PLUGIN = 0x00000010u;
		public const uint XPNF_BROADCAST = 0x00000020u;
		public const uint XPNF_NOLOOPBACK = 0x00000040u;
	}
}
