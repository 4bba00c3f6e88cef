// Stand-in for the game's server (not here): a loopback HTTP server on 127.0.0.1 (a free port) that keeps each player's
// magic stones and wooparoos, answers the stone list and evolves a wooparoo into its holy form for the stones of its quiz.
// The client POSTs its XDR requests one after another to http://127.0.0.1:<port>/<player>; the answers come back the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class GameServer : IDisposable
{
	public const uint ERROR_NO_WOOPAROO = 201000;
	public const uint ERROR_NOT_ENOUGH_MAGIC_ELEMENT = 202000;
	const ushort JOKER_STONE_ID = 10;

	public class Player
	{
		public Dictionary<ushort, ushort> stones = new Dictionary<ushort, ushort>();		// stone number -> count
		public Dictionary<ushort, ushort> wooparoos = new Dictionary<ushort, ushort>();	// instance number -> wooparoo number
	}

	readonly HttpListener _listener = new HttpListener();
	readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();

	public string url { get; private set; }
	public List<XDR.IMessage> requests = new List<XDR.IMessage>();	// what arrived, in order (lock the server to read)

	public GameServer()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		url = "http://127.0.0.1:" + port + "/";
		_listener.Prefixes.Add(url);
		_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>The player's state, made on first use; lock the server while changing it.</summary>
	public Player this[string name]
	{
		get {
			lock(this) {
				Player player;
				if(!_players.TryGetValue(name, out player)) {
					_players[name] = player = new Player();
				}
				return player;
			}
		}
	}

	void Serve()
	{
		while(_listener.IsListening) {
			HttpListenerContext context;
			try {
				context = _listener.GetContext();
			} catch(Exception) {
				return;
			}
			try {
				var body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);
				byte[] answer;
				lock(this) {
					answer = Answer(this[context.Request.Url.AbsolutePath.Trim('/')], body.ToArray());
				}
				context.Response.ContentType = "application/octet-stream";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
			} catch(Exception e) {
				context.Response.StatusCode = 400;
				Console.Error.WriteLine("GameServer: " + e.Message);
			}
			context.Response.Close();
		}
	}

	byte[] Answer(Player player, byte[] body)
	{
		var reader = new BinaryReader(new MemoryStream(body));
		var answers = new MemoryStream();
		var writer = new BinaryWriter(answers);
		while(reader.BaseStream.Position < reader.BaseStream.Length) {
			long start = reader.BaseStream.Position;
			int id = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			reader.BaseStream.Position = start;
			switch(id) {
			case WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT.nMsgID:
				var ask = new WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT();
				ask.Load(reader);
				this.requests.Add(ask);
				var list = new WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT();
				list.counts = new Dictionary<ushort, ushort>(player.stones);
				list.Save(writer);
				break;
			case WOOPAROOMT_REQ_STAR2_EVOLVE.nMsgID:
				var request = new WOOPAROOMT_REQ_STAR2_EVOLVE();
				request.Load(reader);
				this.requests.Add(request);
				var evolve = new WOOPAROOMT_RES_STAR2_EVOLVE();
				evolve.unError = Evolve(player, request.targetinstanceNo);
				evolve.Save(writer);
				break;
			default:
				throw new InvalidDataException("unknown message " + id);
			}
		}
		return answers.ToArray();
	}

	// Takes one stone for each attribute of the wooparoo's quiz, a joker where that stone is out, and evolves it.
	static uint Evolve(Player player, ushort instanceNo)
	{
		ushort serialNo;
		if(!player.wooparoos.TryGetValue(instanceNo, out serialNo) || !MasterData.data.starEvolveQuiz.ContainsKey(serialNo)) {
			return ERROR_NO_WOOPAROO;
		}
		var left = new Dictionary<ushort, ushort>(player.stones);
		foreach(uint attribute in MasterData.data.starEvolveQuiz[serialNo].attributes) {
			ushort stone = (ushort)attribute;
			ushort count;
			if(!left.TryGetValue(stone, out count) || count == 0) {
				stone = JOKER_STONE_ID;
				if(!left.TryGetValue(stone, out count) || count == 0) {
					return ERROR_NOT_ENOUGH_MAGIC_ELEMENT;
				}
			}
			left[stone] = (ushort)(count - 1);
		}
		player.stones = left;
		player.wooparoos[instanceNo] = (ushort)MasterData.data.wooparoos[serialNo].nextEvolve;
		return 0;
	}

	public void Dispose()
	{
		_listener.Close();
	}
}
