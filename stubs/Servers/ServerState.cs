// Stand-in for what the game servers share: the lobbies of the settings and, as the lobby and
// room servers join this program, their users and rooms.
using System.Collections.Generic;

namespace Servers
{
	public sealed class ServerState
	{
		public ServerState(Settings settings)
		{
			Lobbies = settings.lobbies;
		}

		public List<LobbySettings> Lobbies { get; }

		public uint LobbyPort(LobbySettings lobby)
		{
			return lobby.port;
		}

		public int UserCount(uint lobbyId)
		{
			return 0;
		}

		public int RoomCount(uint lobbyId)
		{
			return 0;
		}
	}
}
