// Stand-in for the host side of the game servers' transport: WELRIFEN frames over TCP on loopback
// (u32 length, u16 sequence, u8 flags), the handshake (plain or secure), the HPSP session messages
// and XRPC requests, answers and pushes, written with the project's own message classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using WELRIFEN;
using WELRIFEN.Security;
using WELRIFEN.TCP_TP;

namespace Servers
{
	public abstract class WelrifenHost : IDisposable
	{
		internal const uint HostId = 1;
		private const byte FlagInternal = 0x01;
		internal const byte FlagSecure = 0x02;

		private protected delegate XRPC.IMessage Handler(Connection c, XRPC.IMessage args);

		protected readonly ServerState state_;
		private readonly Dictionary<uint, KeyValuePair<Type, Handler>> handlers_ = new Dictionary<uint, KeyValuePair<Type, Handler>>();
		private bool frozen_;
		private readonly TcpListener listener_;
		private readonly List<Connection> connections_ = new List<Connection>();
		private uint nextPeerId_ = 100;

		protected WelrifenHost(ServerState state, int port)
		{
			state_ = state;
			listener_ = new TcpListener(IPAddress.Loopback, port);
			listener_.Start();
			new Thread(AcceptLoop) { IsBackground = true, Name = GetType().Name }.Start();
		}

		public int Port => ((IPEndPoint)listener_.LocalEndpoint).Port;

		private protected void On<T>(string name, Func<Connection, T, XRPC.IMessage> handler) where T : XRPC.IMessage, new()
		{
			handlers_[XRPC.Utils.GetXrpcFunctionNameHashValue(name)] = new KeyValuePair<Type, Handler>(typeof(T), (c, a) => handler(c, (T)a));
		}

		// A request or one-way call from a client, to the handler its name was registered with; runs under the state's lock.
		private void OnCall(Connection c, uint funcId, ushort seq, uint callFlag, uint checksum, BinaryReader reader)
		{
			KeyValuePair<Type, Handler> handler;
			if (frozen_ || !handlers_.TryGetValue(funcId, out handler))
				return;
			if (checksum != XRPC.Utils.XrpcCheckSumGenerate(handler.Key))
			{
				c.Answer(funcId, seq, callFlag, (int)XRPC.ErrorCode.XRPC_CHECKSUM_ERROR, null);
				return;
			}
			XRPC.IMessage args = (XRPC.IMessage)Activator.CreateInstance(handler.Key);
			args.Load(reader);
			XRPC.IMessage result = handler.Value(c, args);
			if (result != null)
				c.Answer(funcId, seq, callFlag, 0, result);
		}

		// A message a client sends through the host to another client of the session (RouteMsg); runs under the state's lock.
		internal virtual void OnRoute(Connection from, uint recverId, byte[] payload) { }

		// The host stops answering (a hung server): no answer, no push, connections stay open.
		public void Freeze()
		{
			lock (state_.Gate)
				frozen_ = true;
		}

		// A client's connection ended; runs under the state's lock.
		internal virtual void OnClosed(Connection connection) { }

		// Whether the host takes new sessions now (else AnsJoinSession refuses them).
		internal virtual bool TakesSessions => true;

		public void Dispose()
		{
			listener_.Stop();
			lock (state_.Gate)
			{
				foreach (Connection c in connections_.ToArray())
					c.Close();
			}
		}

		private void AcceptLoop()
		{
			try
			{
				while (true)
				{
					Socket socket = listener_.AcceptSocket();
					socket.NoDelay = true;
					Connection connection;
					lock (state_.Gate)
					{
						connection = new Connection(this, socket, nextPeerId_++);
						connections_.Add(connection);
					}
					new Thread(() => Serve(connection)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		private void Serve(Connection c)
		{
			try
			{
				NetworkStream stream = new NetworkStream(c.socket_);
				BinaryReader reader = new BinaryReader(stream);
				while (true)
				{
					TcpTransportHeader header = new TcpTransportHeader();
					header.Load(reader);
					byte[] payload = reader.ReadBytes((int)header.payloadLength);
					if (payload.Length < header.payloadLength)
						break;
					if ((header.flag & FlagInternal) != 0)
						Handshake(c, payload);
					else
					{
						if ((header.flag & FlagSecure) != 0 && c.crypto_ != null)
							payload = c.crypto_.Decrypt(payload);
						Received(c, payload);
					}
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			catch (SocketException) { }
			lock (state_.Gate)
			{
				c.Close();
				if (connections_.Remove(c))
					OnClosed(c);
			}
		}

		private void Handshake(Connection c, byte[] payload)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(payload));
			int id = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(payload, 0));
			MemoryStream answer = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(answer);
			if (id == ReqSecureConnect.nMsgID)
			{
				new ReqSecureConnect().Load(reader);
				AnsSecureConnect ans = new AnsSecureConnect();
				ans.IV.AddRange(RandomNumberGenerator.GetBytes(16));
				ans.Key_Cipher.AddRange(RandomNumberGenerator.GetBytes(32));
				ans.Key_SHA1.AddRange(SHA1.HashData(ans.Key_Cipher.ToArray()));
				ans.Save(writer);
				c.SendFrame(answer.ToArray(), FlagInternal);
				c.crypto_ = new CryptoManager(ans.Key_Cipher.ToArray(), ans.IV.ToArray());
			}
			else
			{
				new ReqConnect().Load(reader);
				new AnsConnect().Save(writer);
				c.SendFrame(answer.ToArray(), FlagInternal);
			}
			AnsJoinSession join = new AnsJoinSession();
			join.welrifenHostId = HostId;
			join.welrifenYourId = c.Id;
			if (!TakesSessions)
				join.errorCode = (uint)WELRIFEN.ErrorCode.XPNSE_SESSION_JOIN_REJECTED;
			WELRIFENMemory memory = new WELRIFENMemory(AnsJoinSession.GetHeaderSize());
			join.Save(memory);
			c.SendUserFrame(memory.GetByteArray());
		}

		// [HPSP command][user command][XRPC ...]; a RouteMsg (command, sender, receiver, context, flags) goes on to its receiver.
		private void Received(Connection c, byte[] payload)
		{
			if (payload.Length > RouteMsg.GetHeaderSize() && payload[0] == Header.HPSP_CMDID_ROUTE_MSG)
			{
				lock (state_.Gate)
				{
					if (!c.closed_ && !frozen_)
						OnRoute(c, (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(payload, 5)), payload);
				}
				return;
			}
			if (payload.Length < 2 || payload[0] != Header.HPSP_CMDID_DIRECT_MSG)
				return;
			BinaryReader reader = new BinaryReader(new MemoryStream(payload, 2, payload.Length - 2));
			if (!XRPC.Utils.IsValidXrpcPacket(reader))
				return;
			bool isRequest, needAnswer;
			uint callFlag, funcId, seq;
			XRPC.Utils.DisassembleXrpcHeader(reader, out isRequest, out needAnswer, out callFlag, out funcId, out seq);
			if (!isRequest)
				return;
			uint checksum = (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());
			lock (state_.Gate)
			{
				if (!c.closed_)
					OnCall(c, funcId, (ushort)seq, callFlag, checksum, reader);
			}
		}
	}

	// One client of a WelrifenHost.
	public sealed class Connection
	{
		internal readonly WelrifenHost host_;
		internal readonly Socket socket_;
		internal CryptoManager crypto_;
		internal bool closed_;
		private readonly object sendLock_ = new object();
		private ushort sendSeq_;

		internal Connection(WelrifenHost host, Socket socket, uint id)
		{
			host_ = host;
			socket_ = socket;
			Id = id;
		}

		public uint Id { get; }

		// What the server keeps for this client (its lobby user, its room member).
		public object Session { get; set; }

		internal void SendFrame(byte[] payload, byte flag)
		{
			lock (sendLock_)
			{
				if (closed_)
					return;
				WELRIFENMemory memory = new WELRIFENMemory((uint)payload.Length + TcpTransportHeader.GetHeaderSize());
				memory.Write(payload, (uint)payload.Length);
				TcpTransportHeader header = new TcpTransportHeader();
				header.payloadLength = (uint)payload.Length;
				header.sequence = sendSeq_++;
				header.flag = flag;
				header.Save(memory);
				try
				{
					socket_.Send(memory.GetByteArray());
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			}
		}

		internal void SendUserFrame(byte[] payload)
		{
			if (crypto_ != null)
				SendFrame(crypto_.Encrypt(payload), WelrifenHost.FlagSecure);
			else
				SendFrame(payload, 0);
		}

		// A direct message from the host: [0 DirectMsg][0 user command][data]
		private void SendDirect(byte[] data)
		{
			WELRIFENMemory memory = new WELRIFENMemory((uint)data.Length + 2);
			memory.Write(data, (uint)data.Length);
			memory.WriteByte(0);
			new DirectMsg().Save(memory);
			SendUserFrame(memory.GetByteArray());
		}

		// The answer to a request: "XRPC", info, function id, sequence, error, result (when no error).
		internal void Answer(uint funcId, ushort seq, uint callFlag, int error, XRPC.IMessage result)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(new byte[] { (byte)'X', (byte)'R', (byte)'P', (byte)'C', (byte)(callFlag & XRPC.Utils.XRPC_CALLFLAG_MASK) });
			writer.Write(IPAddress.HostToNetworkOrder((int)funcId));
			writer.Write(IPAddress.HostToNetworkOrder((short)seq));
			writer.Write(IPAddress.HostToNetworkOrder(error));
			if (error == 0 && result != null)
				result.Save(writer);
			writer.Flush();
			SendDirect(stream.ToArray());
		}

		// A call of the server to the client (a push); the client answers none.
		internal void Push(string funcName, XRPC.IMessage args, uint checksum)
		{
			PushCall(funcName, args == null ? null : args.Save, checksum);
		}

		// The room pushes' argument classes are XDR messages.
		internal void Push(string funcName, XDR.IMessage args)
		{
			PushCall(funcName, args.Save, XRPC.Utils.XrpcCheckSumGenerate(args.GetType()));
		}

		private void PushCall(string funcName, Action<BinaryWriter> save, uint checksum)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			XRPC.Utils.AssembleXrpcRequestHeader(writer, XRPC.Utils.GetXrpcFunctionNameHashValue(funcName), 0, false, crypto_ != null ? Flag.XPNF_SECURE : 0);
			writer.Write(IPAddress.HostToNetworkOrder((int)checksum));
			if (save != null)
				save(writer);
			writer.Flush();
			SendDirect(stream.ToArray());
		}

		internal void Push(string funcName, XRPC.IMessage args)
		{
			Push(funcName, args, XRPC.Utils.XrpcCheckSumGenerate(args.GetType()));
		}

		// A routed message as it came in, with the sender the host knows it by.
		internal void Forward(byte[] payload, uint senderId)
		{
			byte[] copy = (byte[])payload.Clone();
			BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)senderId)).CopyTo(copy, 1);
			SendUserFrame(copy);
		}

		// Ends the session: NotiCloseSession, then the connection closes.
		internal void CloseSession()
		{
			SendUserFrame(new byte[] { (byte)Header.HPSP_CMDID_NOTI_CLOSE_SESSION });
			Close();
		}

		internal void Close()
		{
			lock (sendLock_)
			{
				if (closed_)
					return;
				closed_ = true;
			}
			try
			{
				socket_.Shutdown(SocketShutdown.Both);
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
			socket_.Close();
		}
	}
}
