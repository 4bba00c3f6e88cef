/*
 * Pairs a usn with a lobby id as a key; the comparer treats two ids as equal only when both fields
 * match and hashes them by XOR of the two field hashes.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
    // A user's session in one lobby: the key of the rooms kept when the lobby connection drops.
    internal sealed class LobbySessionId
    {
        public ulong usn_;
        public uint lobbyId_;

        /// <summary>
        /// usn_ stays 0 with this constructor.
        /// </summary>
        public LobbySessionId(uint lobbyId)
        {
            lobbyId_ = lobbyId;
        }

        public LobbySessionId(ulong usn, uint lobbyId)
        {
            usn_ = usn;
            lobbyId_ = lobbyId;
        }
    }

    internal sealed class LobbySessionIdEqualityComparer : IEqualityComparer<LobbySessionId>
    {
        public bool Equals(LobbySessionId x, LobbySessionId y)
        {
            // Two nulls are equal; a null and a non-null are not.
            if (x == null || y == null)
                return x == y;
            return x.usn_ == y.usn_ && x.lobbyId_ == y.lobbyId_;
        }

        public int GetHashCode(LobbySessionId id)
        {
            return id.usn_.GetHashCode() ^ id.lobbyId_.GetHashCode();
        }
    }
}
