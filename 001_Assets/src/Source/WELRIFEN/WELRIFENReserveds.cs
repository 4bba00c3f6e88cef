/*
 * Holds XPNID_INVALID, all bits set, the default for unassigned host and player ids.
 */
namespace WELRIFEN
{
	internal sealed class XPNID
	{
		public const uint XPNID_INVALID = 0xffffffff;
	}
}
