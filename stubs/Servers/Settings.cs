// Stand-in for the game servers' configuration: the lobbies, accounts and room servers
// the loopback servers serve, read from servers.json beside the program.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Servers
{
	public sealed class LobbySettings
	{
		public long gameGroupId { get; set; }
		public long gameNo { get; set; }
		public long channelGroupId { get; set; }
		public string channelGroupName { get; set; } = "";
		public uint lobbyId { get; set; }
		public string lobbyName { get; set; } = "";
		public uint lobbyType { get; set; }
		public string address { get; set; } = "127.0.0.1";
		public uint port { get; set; }
		public uint maxUsers { get; set; }
		public int state { get; set; }
	}

	public sealed class AccountSettings
	{
		public string userId { get; set; } = "";
		public ulong usn { get; set; }
		public string password { get; set; } = "";
		public string ticket { get; set; } = "";
		public string nick { get; set; } = "";
		public byte age { get; set; }
		public byte gender { get; set; }
		public string avatarId { get; set; } = "";
		public string birthdate { get; set; } = "";
	}

	public sealed class RoomServerSettings
	{
		public string address { get; set; } = "127.0.0.1";
		public uint port { get; set; }
	}

	public sealed class Settings
	{
		public List<LobbySettings> lobbies { get; set; } = new List<LobbySettings>();
		public List<AccountSettings> accounts { get; set; } = new List<AccountSettings>();
		public List<RoomServerSettings> roomServers { get; set; } = new List<RoomServerSettings>();

		public static Settings Load(string path)
		{
			return JsonSerializer.Deserialize<Settings>(File.ReadAllText(path), new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
		}
	}
}
