/*
 * Pairs a session id with the link that reaches that peer; it is stored both as the direct peer
 * and as the link's data.
 */
namespace WELRIFEN
{
	// @cond InternalIgnorable
	internal class PeerInfo
	{
		public System.UInt32 welrifenId_;
		public ILink link_;

		public PeerInfo(System.UInt32 welrifenId, ILink link)
		{
			welrifenId_ = welrifenId;
			link_ = link;
		}
	}
	// @endcond
}
