/*
 * Runs the DRADAVIO client as a game would, from Creator.GetIXLOClient() and Init. It runs against
 * a DirectoryServer on loopback, or against a port with no listener. Requests return at once;
 * their answers arrive only while Pump polls and dispatches events. The callback then keeps the
 * error code and list for the asserts. A second class round-trips bytes through WELRIFEN's
 * CryptoManager.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DRADAVIO.Client;
using Servers;
using Xunit;

// The DRADAVIO client against the loopback stand-in servers, through Creator.GetIXLOClient() as a game uses it.
public class NetworkTests
{
	sealed class LobbyManagerCallback : ILobbyManagerCallback
	{
		public int answers;
		/// <summary>
		/// Stays -1 until an answer comes, so a lost answer is never read as success 0.
		/// </summary>
		public int errorCode = -1;
		public ILobbyInfoList lobbyInfoList;

		public void Ans_GetLobbyInfoList(ILobbyManager lobbyManager, int errorCode, ILobbyInfoList lobbyInfoList, object context)
		{
			answers++;
			this.errorCode = errorCode;
			this.lobbyInfoList = lobbyInfoList;
		}
		/// <summary>
		/// Join and restore answers are ignored, since these tests only request lobby lists.
		/// </summary>
		public void Ans_JoinLobbyAnonymous(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context) { }
		public void Ans_JoinLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, byte[] payload, int payloadSize, object context) { }
		public void Ans_RestoreLobby(ILobbyManager lobbyManager, int errorCode, ILobby lobby, IRestoreRoomTicketList restoreRoomTicketList, byte[] payload, int payloadSize, object context) { }
	}

	static IXLOClient NewClient(ILobbyManagerCallback callback)
	{
		IXLOClient client = Creator.GetIXLOClient();
		client.Init();
		client.GetLobbyManager().SetCallback(callback);
		return client;
	}

	// Polls and dispatches until the condition holds (at most 5 s).
	static void Pump(IXLOClient client, Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		// The loop ends at 5 s without failing, leaving the callers' asserts to report a missing
		// answer. It sleeps 2 ms when the queue is empty so it does not spin.
		while (!done() && clock.ElapsedMilliseconds < 5000)
		{
			EventMsg msg = client.PollEventMsg();
			if (msg != null)
				client.DispatchMsg(msg);
			else
				Thread.Sleep(2);
		}
	}

	static LobbySettings Lobby(uint id, string name, uint type, long gameNo, uint port)
	{
		return new LobbySettings { gameGroupId = 1, gameNo = gameNo, channelGroupId = 1, channelGroupName = "Main", lobbyId = id, lobbyName = name, lobbyType = type, port = port, maxUsers = 30 };
	}

	[Fact]
	public void LobbyInfoListHoldsTheMatchingLobby()
	{
		Settings settings = new Settings();
		settings.lobbies.Add(Lobby(4, "Meadow", 1, 100, 30004));
		settings.lobbies.Add(Lobby(5, "Other game", 1, 200, 30005));
		using (DirectoryServer cds = new DirectoryServer(new ServerState(settings), 0))
		{
			LobbyManagerCallback callback = new LobbyManagerCallback();
			IXLOClient client = NewClient(callback);

			// The request carries 1 and 100, matching Meadow's gameGroupId and gameNo, so "Other
			// game", with gameNo 200, is left out. No user has joined, hence the user count of 0.
			Assert.Equal(0, client.GetLobbyManager().Req_GetLobbyInfoList("127.0.0.1", (uint)cds.Port, 1, 100));
			Pump(client, () => callback.answers > 0);
			client.Release();

			Assert.Equal(0, callback.errorCode);
			Assert.Equal(1, callback.lobbyInfoList.GetCount());
			ILobbyInfo info = callback.lobbyInfoList.At(0);
			Assert.Equal(4u, info.GetLobbyID());
			Assert.Equal("Meadow", info.GetLobbyName());
			Assert.Equal("127.0.0.1", info.GetIp());
			Assert.Equal(30004u, info.GetPort());
			Assert.Equal(0u, info.GetCurUserCount());
			Assert.Equal(30u, info.GetMaxUserCount());
		}
	}

	[Fact]
	public void RefusedDirectoryConnectionAnswersWithAnError()
	{
		// The listener takes a free loopback port and stops at once, leaving a port that refuses
		// connections.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();

		LobbyManagerCallback callback = new LobbyManagerCallback();
		IXLOClient client = NewClient(callback);
		// The request itself still succeeds; the connect failure arrives once through the
		// callback, with no list.
		Assert.Equal(0, client.GetLobbyManager().Req_GetLobbyInfoList("127.0.0.1", (uint)port, 1, 100));
		Pump(client, () => callback.answers > 0);
		client.Release();

		Assert.Equal(1, callback.answers);
		Assert.Equal(ErrorCode.DRADAVIO_CE_LLS_CONNECT_FAIL, callback.errorCode);
		Assert.Null(callback.lobbyInfoList);
	}
}

public class CryptoManagerTests
{
	[Fact]
	public void DecryptGivesBackAPacketThatIsNoMultipleOfTheBlockSize()
	{
		byte[] plain = System.Text.Encoding.UTF8.GetBytes("echo:hey");
		WELRIFEN.Security.CryptoManager crypto = new WELRIFEN.Security.CryptoManager(new byte[] { 1, 2, 3, 4 }, new byte[] { 5, 6, 7, 8 });
		// The 8-byte "echo:hey" must come back exactly, with nothing added, after Encrypt then
		// Decrypt.
		Assert.Equal(plain, crypto.Decrypt(crypto.Encrypt(plain)));
	}
}
