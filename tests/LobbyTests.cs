using System.Linq;
using DRADAVIO.Client;
using Servers;
using Xunit;

// The lobby jobs, each from IXLOClient through PollEventMsg/DispatchMsg to its callback, against the lobby stand-in.
public class LobbyTests
{
	[Fact]
	public void JoinAnonymous()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client c = h.NewClient();
			Assert.Equal(0, c.JoinAnonymous(1));
			Assert.Equal("Meadow", c.Lobby.GetLobbyName());
			Assert.Equal(1u, c.Lobby.GetLobbyId());
			Assert.Equal(1, h.State.UserCount(1));
		}
	}

	[Fact]
	public void JoinByPasswordAndAWrongPasswordIsRefused()
	{
		using (LobbyHarness h = new LobbyHarness())
		{
			LobbyHarness.Client c = h.NewClient();
			Assert.Equal(ErrorCode.DRADAVIO_LE_UNAUTHORIZED, c.JoinPassword("alice", "guess"));
			Assert.Null(c.Lobby);
			Assert.Equal(0, c.JoinPassword("alice", "wonderland"));
			Assert.Equal("Alice", c.Lobby.GetMyLobbyUser().GetNick());
			Assert.Equal(1001ul, c.Lobby.GetMyLobbyUser().GetUserNo());
		}
	}
}
