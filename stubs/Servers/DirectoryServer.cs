// Stand-in for the directory server ("CDS") the client asks for the lobby list: plain TCP on loopback,
// int32 big-endian length + XDR CDS_ReqChannelList in, int32 length + CDS_ResChannelList out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Servers
{
	public sealed class DirectoryServer : IDisposable
	{
		private readonly ServerState state_;
		private readonly TcpListener listener_;
		private readonly Thread thread_;

		public DirectoryServer(ServerState state, int port)
		{
			state_ = state;
			listener_ = new TcpListener(IPAddress.Loopback, port);
			listener_.Start();
			thread_ = new Thread(AcceptLoop) { IsBackground = true, Name = "CDS" };
			thread_.Start();
		}

		public int Port => ((IPEndPoint)listener_.LocalEndpoint).Port;

		public void Dispose()
		{
			listener_.Stop();
		}

		private void AcceptLoop()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener_.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		private void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					BinaryReader reader = new BinaryReader(stream);
					BinaryWriter writer = new BinaryWriter(stream);
					while (true)
					{
						int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
						CDS_ReqChannelList req = new CDS_ReqChannelList();
						req.Load(new BinaryReader(new MemoryStream(reader.ReadBytes(length))));
						CDS_ResChannelList res = Answer(req);
						writer.Write(IPAddress.HostToNetworkOrder(res.GetLength()));
						res.Save(writer);
						writer.Flush();
					}
				}
				catch (EndOfStreamException) { }
				catch (IOException) { }
			}
		}

		// The rows of the lobbies whose type and game number (and channel group, when asked) match, in lobby-id order.
		internal CDS_ResChannelList Answer(CDS_ReqChannelList req)
		{
			CDS_ResChannelList res = new CDS_ResChannelList();
			res.contextid = req.contextid;
			res.table = req.table;
			if (req.table != "LobbyServer" || req.keyType != "DRADAVIO" || req.keyData.Count < 2)
			{
				res.error = 1;
				return res;
			}
			IEnumerable<LobbySettings> rows = state_.Lobbies.Where(l => l.lobbyType.ToString() == req.keyData[0] && l.gameNo.ToString() == req.keyData[1]);
			if (req.keyData.Count > 2)
				rows = rows.Where(l => l.channelGroupId.ToString() == req.keyData[2]);
			foreach (LobbySettings l in rows.OrderBy(l => l.lobbyId))
			{
				StrList row = new StrList();
				row.strList.AddRange(new string[] {
					l.gameGroupId.ToString(), l.gameNo.ToString(), l.channelGroupId.ToString(), l.channelGroupName,
					l.lobbyId.ToString(), l.lobbyName, l.lobbyType.ToString(), l.address, l.port.ToString(),
					l.maxUsers.ToString(), state_.UserCount(l.lobbyId).ToString(), state_.RoomCount(l.lobbyId).ToString(), l.state.ToString() });
				res.chnDataList.Add(row);
			}
			return res;
		}
	}
}
