/*
 * SingletonManager gathers the client, log, engine, XRPC objects and per-peer waiter pools, and
 * Log sends debug text to whichever output callback is set. FindWaiterPool looks pools up first by
 * peer, then by sender id.
 */
using System.Collections.Generic;
using System.Text;

using DRADAVIO.Client;
using WELRIFEN;
using XRPC;

namespace Common
{
    // The objects one DRADAVIOClient shares with its lobbies, rooms, peers and sockets.
    internal sealed class SingletonManager
    {
        public DRADAVIOClient dradavioClient_;
        public Log log_;
        public Engine engine_;
        public XRPC.XRPC xrpc_;
        public XRPCStub xrpcStub_;
        /// <summary>
        /// Nothing in this class adds entries; FindWaiterPool returns null unless both the peer and
        /// its sender id are present.
        /// </summary>
        public Dictionary<IPeer, Dictionary<uint, WaiterPool>> waiterPools_ = new Dictionary<IPeer, Dictionary<uint, WaiterPool>>();

        public void Init(DRADAVIOClient dradavioClient, Log log, Engine engine, XRPC.XRPC xrpc, XRPCStub xrpcStub)
        {
            dradavioClient_ = dradavioClient;
            log_ = log;
            engine_ = engine;
            xrpc_ = xrpc;
            xrpcStub_ = xrpcStub;
        }

        public WaiterPool FindWaiterPool(IPeer peer, uint senderId)
        {
            Dictionary<uint, WaiterPool> pools;
            WaiterPool pool;
            if (!waiterPools_.TryGetValue(peer, out pools) || !pools.TryGetValue(senderId, out pool))
                return null;
            return pool;
        }
    }

    // Debug output: each line goes to the callback set by IXLOClient.SetDebugOutputCallback.
    internal sealed class Log
    {
        private DebugOutput debugOutput_;
        private DebugOutput debugOutputLine_;

        public void SetCallback(DebugOutput debugOutput, DebugOutput debugOutputLine)
        {
            debugOutput_ = debugOutput;
            debugOutputLine_ = debugOutputLine;
        }

        public void DebugLog(string message)
        {
            // The line callback wins and gets the text as is; only without it does the plain
            // callback get the text with a newline added, and with neither set the message is
            // dropped.
            if (debugOutputLine_ != null)
                debugOutputLine_(message);
            else if (debugOutput_ != null)
                debugOutput_(message + "\n");
        }

        public void DebugLog_Xrpc(string message)
        {
            DebugLog("[XRPC] " + message);
        }

        public void DebugLog_WelrifenTcp(string message)
        {
            DebugLog("[WELRIFEN TCP] " + message);
        }

        public void DebugLog_WelrifenTcp_Packet(byte[] packet, uint offset, uint length)
        {
            // Returns before building the hex dump, so nothing is formatted when no callback would
            // print it.
            if (debugOutputLine_ == null && debugOutput_ == null)
                return;
            DebugLog_WelrifenTcp("sent " + length + " bytes:" + Hex(packet, (int)offset, (int)length));
        }

        public void DebugLog_WelrifenTcp_Packet(WELRIFENStream stream, byte[] packet, int length, int received)
        {
            if (debugOutputLine_ == null && debugOutput_ == null)
                return;
            // The byte count shown is received, while the dump covers the first length bytes of
            // packet.
            DebugLog_WelrifenTcp("received " + received + " bytes:" + Hex(packet, 0, length));
        }

        private static string Hex(byte[] packet, int offset, int length)
        {
            StringBuilder sb = new StringBuilder();
            // Stops at the array's end even if offset plus length runs past it; each byte becomes
            // a space and two uppercase hex digits, so {0x0A, 0xFF} gives " 0A FF".
            for (int i = offset; i < offset + length && i < packet.Length; i++)
                sb.Append(' ').Append(packet[i].ToString("X2"));
            return sb.ToString();
        }
    }
}
