/*
 * Defines the abstract contract for one TCP connection. Callers register connect, receive and
 * close handlers, each with its own context object, then start a connection by address and port,
 * send byte ranges, read incoming data through a stream, and close with a reason code.
 * ConnectResult carries the outcome of an asynchronous connect attempt together with the callback
 * that should consume it, and its errorCode holds a ConnectError value cast to int.
 */
using System.Net.Sockets;

namespace WELRIFEN
{
    public abstract class ITCPSocket
    {
        internal enum ConnectError
        {
            ConnectError_Ok,
            ConnectError_NotConnected,
            ConnectError_SocketException,
            ConnectError_Exception,
            ConnectError_ReceivePendingFailed,
        };

        public class ConnectResult
        {
            public OnConnectCallback onConnectedCallback;
            public int errorCode;
            public int socketErrorCode;
            public string errorMessage;
            public string stackTrace;
            public Socket socket_;
        };

        public delegate void TCPSocketEventHandler(ITCPSocket tcpSocket, object context);

        public delegate void TCPSocketConnectEventHandler(ITCPSocket tcpSocket, object context, int error);

        public delegate void TCPSocketCloseEventHandler(ITCPSocket tcpSocket, int disconnectReason, object context);

        public abstract void SetOnConnected(TCPSocketConnectEventHandler callback, object context);

        public abstract void SetOnReceived(TCPSocketEventHandler callback, object context);

        public abstract void SetOnClose(TCPSocketCloseEventHandler callback, object context);

        /// <summary>
        /// Receives the fields of a ConnectResult when a connect attempt finishes: the socket it
        /// belongs to, a ConnectError code, the socket error code (0 when none), a message and a
        /// stack trace.
        /// </summary>
        public delegate void OnConnectCallback(
            Socket s,
            int erorCode,
            int socketErrorCode,
            string msg,
            string stackTrace);

        public abstract bool Connect
            (
            string ip, 
            int port);

        public abstract bool Send(
            byte[] byteArray,
            uint offset,
            uint length);

        public abstract string GetLocalEndPoint();

        public abstract string GetRemoteEndPoint();

        public abstract void SetData(object data);

        public abstract object GetData();

        public abstract WELRIFENStream GetReadStream();

        public abstract bool Close(int disconnectReason);
    };

}
