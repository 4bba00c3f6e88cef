/*
 * Wraps a TCP socket whose connect and receive completions are not handled on the socket callback
 * thread: the static callbacks only package results and enqueue them. Connect starts an
 * asynchronous connect and returns. The ConnectResult queued by OnAsyncConnected carries
 * OnConnected as its callback, and OnConnected registers this socket's receive queue and starts
 * the receive loop. OnAsyncReceived queues each completion and starts the next receive only on
 * success, while OnReceived turns a queued result into data for the receive handler or into a
 * Close. Close unregisters the queue, marks the socket Disconnected and reports a reason to the
 * close handler.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace WELRIFEN
{
    public class TCPSocket_NoLock : ITCPSocket
    {
        /// <summary>
        /// Endpoint text shown in logs until OnConnected overwrites both endpoint strings.
        /// </summary>
        private const string NOT_CONNECTED = "NotConnected";
        
        /// <summary>
        /// State handed through BeginConnect to the static OnAsyncConnected, which has no instance
        /// of its own.
        /// </summary>
        internal class AsyncConnectContext
        {
            public Socket s_;
            public DRADAVIO.Client.ConnectResultQueue connectResultQueue_;
            public ITCPSocket.OnConnectCallback resultCallback;
        }

        /// <summary>
        /// Per-receive state for the static OnAsyncReceived. Every receive started from
        /// OnAsyncReceived gets a new instance.
        /// </summary>
        internal class AsyncReceiveContext_NoLock
        {
            /// <summary>
            /// Size of the buffer allocated for each later receive. The first receive uses
            /// readBuffer_ instead.
            /// </summary>
            public const int BufferSize = 1024;
            public TCPSocket_NoLock tcpSocket_;
            public Socket s_;
            public DRADAVIO.Client.ReceiveResultQueue_NoLock receiveResultQueue_;
            /// <summary>
            /// Allocated per context, so a result still waiting in the queue keeps its own bytes
            /// when the next receive completes.
            /// </summary>
            public byte [] buffer = new byte[BufferSize];
        }
        
        /// <summary>
        /// Codes stored in ReceiveResult.errorCode. OnReceived treats 0 as data, ReadStreamClosed
        /// as a normal close and every other code as a failure.
        /// </summary>
        internal enum ReceiveError
        {
            ReceiveError_Ok = 0,            // success
            ReceiveError_ReadStreamClosed,  // non-zero read-stream is closed
            ReceiveError_Disconnected,      // non-zero disconnected with tcp socket
            ReceiveError_ArgumentNullException,
            ReceiveError_ArgumentOutOfRangeException,
            ReceiveError_ArgumentException,
            ReceiveError_ObjectDisposedException,
            ReceiveError_InvalidOperationException,
            ReceiveError_SocketException,
            ReceiveError_Exception,
            ReceiveError_InvalidReceiveBytes
        }

        /// <summary>
        /// The client_ field initializer has already created a socket when this body runs, so its
        /// ReceiveBufferSize sizes the first receive buffer. If reading it throws, 1024 bytes are
        /// used.
        /// </summary>
        internal TCPSocket_NoLock( Common.SingletonManager singletonInstance )
        {
            singletonInstance_ = singletonInstance;

            try
            {
                readBuffer_ = new byte[client_.ReceiveBufferSize];
            }
            catch
            {
                readBuffer_ = new byte[1024];
            }
        }

        /// <summary>
        /// Runs on the socket's completion thread. It never calls handlers directly: it records the
        /// outcome in a ConnectResult with OnConnected attached and enqueues it. The finally block
        /// queues one result per completion, whether EndConnect succeeds or throws.
        /// </summary>
        internal static void OnAsyncConnected( IAsyncResult result )
        {
            AsyncConnectContext context = (AsyncConnectContext)result.AsyncState;

            ConnectResult connectResult = new ConnectResult();
            connectResult.onConnectedCallback = context.resultCallback;
            connectResult.socket_ = context.s_;

            try
            {
                // EndConnect throws on a failed connect. The Connected check covers a completion
                // that returned without connecting.
                context.s_.EndConnect( result );

                if ( context.s_.Connected == false )
                {
                    connectResult.errorCode = (int)ConnectError.ConnectError_NotConnected;
                    connectResult.socketErrorCode = 0;
                    connectResult.errorMessage = string.Empty;
                    connectResult.stackTrace = string.Empty;
                }
                else
                {
                    connectResult.errorCode = (int)ConnectError.ConnectError_Ok;
                    connectResult.socketErrorCode = 0;
                    connectResult.errorMessage = string.Empty;
                    connectResult.stackTrace = string.Empty;
                }
            }
            catch ( SocketException socketException )
            {
                connectResult.errorCode = (int)ConnectError.ConnectError_SocketException;
                connectResult.socketErrorCode = socketException.ErrorCode;
                connectResult.errorMessage = string.Empty;
                connectResult.stackTrace = socketException.StackTrace;
            }
            catch ( Exception exception )
            {
                connectResult.errorCode = (int)ConnectError.ConnectError_Exception;
                connectResult.socketErrorCode = 0;
                connectResult.errorMessage = exception.Message;
                connectResult.stackTrace = exception.StackTrace;
            }
            finally
            {
                context.connectResultQueue_.Enqueue ( connectResult );
            }
        }

        /// <summary>
        /// Runs on the socket's completion thread and, like OnAsyncConnected, only enqueues. A
        /// result is queued in every case. The next receive starts only when this one succeeded, so
        /// an error or a closed connection ends the loop.
        /// </summary>
        internal static void OnAsyncReceived ( IAsyncResult result )
        {
            AsyncReceiveContext_NoLock context = (AsyncReceiveContext_NoLock)result.AsyncState;
            DRADAVIO.Client.ReceiveResultQueue_NoLock.ReceiveResult receiveResult = new DRADAVIO.Client.ReceiveResultQueue_NoLock.ReceiveResult();
            
            receiveResult.tcpSocket = context.tcpSocket_;
            receiveResult.errorCode = (int)ReceiveError.ReceiveError_Ok;
            receiveResult.socketErrorCode = 0;
            receiveResult.errorMessage = string.Empty;
            receiveResult.bytes = 0;
            receiveResult.buffer = null;

            int bytes = 0;
            try
            {
                // The result refers to this same context.buffer, which is why the next receive
                // below writes into a newly allocated buffer.
                bytes = context.s_.EndReceive(result);              // 実際に受信したバイト数を取得

                receiveResult.bytes = bytes;
                receiveResult.buffer = context.buffer;

                // Zero bytes from EndReceive means the peer shut down its sending side. It is
                // reported as ReadStreamClosed so that OnReceived closes the socket.
                if (bytes == 0)     // データを受信しない
                {
                    receiveResult.errorCode = (int)ReceiveError.ReceiveError_ReadStreamClosed;      // 一応終了
                }
                else if (bytes < 0)
                {
                    receiveResult.errorCode = (int)ReceiveError.ReceiveError_InvalidReceiveBytes;
                }
            }
            catch (SocketException socketException)
            {
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_SocketException;
                receiveResult.socketErrorCode = socketException.ErrorCode;
                receiveResult.errorMessage = socketException.Message;
            }
            catch (ArgumentNullException argumentNullException)
            {
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_ArgumentNullException;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = argumentNullException.Message;
            }
            catch (ArgumentException argumentException)
            {
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_ArgumentException;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = argumentException.Message;
            }
            catch (ObjectDisposedException objectDisposedException)
            {
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_ObjectDisposedException;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = objectDisposedException.Message;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_InvalidOperationException;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = invalidOperationException.Message;
            }
            catch (Exception exception)
            {
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_Exception;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = exception.Message;
            }
            finally
            {
                context.receiveResultQueue_.Enqueue ( receiveResult );
            }

            // Any failure stops the loop here; the result already queued carries the reason.
            if (receiveResult.errorCode != (int)ReceiveError.ReceiveError_Ok) return;   // エラー

            // 次のバイト列を準備する

            AsyncReceiveContext_NoLock newContext = new AsyncReceiveContext_NoLock();            
            // A fresh context, and so a fresh buffer, keeps the bytes just queued intact while the
            // next receive writes.
            newContext.s_ = context.s_;
            newContext.tcpSocket_ = context.tcpSocket_;
            newContext.receiveResultQueue_ = context.receiveResultQueue_;
            try
            {
                // Passing OnAsyncReceived again makes each completion start the next receive,
                // which forms the receive loop.
                newContext.s_.BeginReceive(newContext.buffer, 0, newContext.buffer.Length, SocketFlags.None, OnAsyncReceived, newContext);
            }
            catch ( Exception exception )
            {
                // BeginReceive can throw before any completion, for example on a disposed socket.
                // That failure is queued as its own result so OnReceived still learns that the
                // loop stopped.
                DRADAVIO.Client.ReceiveResultQueue_NoLock.ReceiveResult errorCaseReceiveResult = new DRADAVIO.Client.ReceiveResultQueue_NoLock.ReceiveResult();

                errorCaseReceiveResult.tcpSocket = context.tcpSocket_;
                errorCaseReceiveResult.errorCode = (int)ReceiveError.ReceiveError_Ok;
                errorCaseReceiveResult.socketErrorCode = 0;
                errorCaseReceiveResult.errorMessage = string.Empty;
                errorCaseReceiveResult.bytes = 0;
                errorCaseReceiveResult.buffer = null;

                if ( exception is ArgumentNullException ) {
                    errorCaseReceiveResult.errorCode = (int)ReceiveError.ReceiveError_ArgumentNullException;
                    errorCaseReceiveResult.socketErrorCode = 0;
                    errorCaseReceiveResult.errorMessage = exception.Message;
                }
                else if ( exception is ObjectDisposedException ) {
                    errorCaseReceiveResult.errorCode = (int)ReceiveError.ReceiveError_ObjectDisposedException;
                    errorCaseReceiveResult.socketErrorCode = 0;
                    errorCaseReceiveResult.errorMessage = exception.Message;
                }
                else if ( exception is ArgumentOutOfRangeException ) {
                    errorCaseReceiveResult.errorCode = (int)ReceiveError.ReceiveError_ArgumentOutOfRangeException;
                    errorCaseReceiveResult.socketErrorCode = 0;
                    errorCaseReceiveResult.errorMessage = exception.Message;
                }
                else if ( exception is SocketException ) {
                    errorCaseReceiveResult.errorCode = (int)ReceiveError.ReceiveError_SocketException;
                    errorCaseReceiveResult.socketErrorCode = 0;
                    errorCaseReceiveResult.errorMessage = exception.Message;
                }
                else {
                    errorCaseReceiveResult.errorCode = (int)ReceiveError.ReceiveError_Exception;
                    errorCaseReceiveResult.socketErrorCode = 0;
                    errorCaseReceiveResult.errorMessage = exception.Message;
                }
                newContext.receiveResultQueue_.Enqueue ( errorCaseReceiveResult );
            }
        }

        /// <summary>
        /// Returns true once the connect has been started. Success or failure of the connection
        /// itself arrives later through the queued ConnectResult and OnConnected. A false return
        /// means the attempt never started.
        /// </summary>
        public override bool Connect ( string ip, int port )
        {
            IPEndPoint endPoint = SocketUtilities.CreateEndPointByAddress ( ip, port );

            singletonInstance_.log_.DebugLog_WelrifenTcp ( "[Connect TCPSocket()] state(" + state_ + "), connect to " + ( endPoint == null ? string.Empty : endPoint.ToString() ) );

            try
            {
                // Each call replaces client_ with a new socket. OnConnected compares against
                // client_ to drop completions that belong to an earlier attempt.
                client_ = SocketUtilities.CreateSocketByIPEndPoint ( endPoint );

                AsyncConnectContext context = new AsyncConnectContext();
                context.s_ = client_;
                context.resultCallback = new OnConnectCallback(OnConnected);
                // The connect result goes to the client's shared connect queue, not to this
                // socket's receive queue.
                context.connectResultQueue_ = singletonInstance_.dradavioClient_.GetConnectResultQueue();
                
                client_.BeginConnect ( endPoint, OnAsyncConnected, context );
            }
            catch ( ArgumentNullException argumentNullException )
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp ( "[Connect TCPSocket()] state(" + state_ + "), " + argumentNullException.ToString() );
                return false;
            }
            catch ( ArgumentOutOfRangeException argumentOutOfRangeException )
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp ( "[Connect TCPSocket()] state(" + state_ + "), " + argumentOutOfRangeException.ToString() );
                return false;
            }
            catch ( SocketException socketException )
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp ( "[Connect TCPSocket() state(" + state_ +"), SocketError(" + socketException.ErrorCode + ")]" );
                singletonInstance_.log_.DebugLog_WelrifenTcp ( socketException.StackTrace );

                // Only a SocketException also notifies the network error handler; the other
                // failures are just logged.
                OnNetworkError();
                return false;
            }
            catch ( ObjectDisposedException objectDisposedException )
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp ( "[Connect TCPSocket()] state(" + state_ + "), " + objectDisposedException.ToString() );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends synchronously the length bytes that start at offset, and returns true only when
        /// the reported byte count equals length. Any exception closes the socket with reason
        /// 1130250 before returning false.
        /// </summary>
        public override bool Send ( byte[] byteArray, uint offset, uint length )
        {
            // Only Disconnected is rejected. That is also the initial state, so sending before
            // OnConnected succeeds fails here.
            if ( state_ == SocketState.Disconnected ) {
                singletonInstance_.log_.DebugLog_WelrifenTcp ( "[Send TCPSocket()] state(" + state_ + "), Error : Write on disconnected socket" );
                return false;
            }

            try
            {
                int bytesSent = client_.Send ( byteArray, (int)offset, (int)length, SocketFlags.None );

                singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.Send(" + bytesSent + "[" + length + "])] state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
                singletonInstance_.log_.DebugLog_WelrifenTcp_Packet ( byteArray, offset, (uint)bytesSent );

                return (bytesSent == (int)length);
            }
            catch ( SocketException socketException )
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp ( "[Send TCPSocket() : SocketError(" + socketException.ErrorCode + ")] state(" + state_ + "), " + socketException.Message );
                singletonInstance_.log_.DebugLog_WelrifenTcp ( socketException.StackTrace );

                Close( 1130250 );
                return false;
            }
            catch ( Exception exception )
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp ( "[Send TCPSocket()] state(" + state_ + "), " + exception.Message );
                singletonInstance_.log_.DebugLog_WelrifenTcp ( exception.StackTrace );

                Close( 1130250 );
                return false;
            }
        }

        /// <summary>
        /// Sends the stream's whole buffer from offset 0 for GetLength bytes.
        /// </summary>
        public bool SendStream ( WELRIFENStream Stream )
        {
            return Send ( Stream.GetByteArray (), 0, Stream.GetLength () );
        }

        public override void SetData(System.Object data)
        {
            data_ = data;
        }
        
        public override System.Object GetData()
        {
            return data_;
        }

        public override string GetLocalEndPoint ()
        {
            return strLocalEndPoint_;
        }

        public override string GetRemoteEndPoint ()
        {
            return strRemoteEndPoint_;
        }

		public override WELRIFENStream GetReadStream ()
        {
            return readStream_;
        }
		
        public override void SetOnConnected(TCPSocketConnectEventHandler callback, Object context)
        {
            onConnected_ = callback;
            onConnectedContext_ = context;
        }
            
        public override void SetOnReceived(TCPSocketEventHandler callback, Object context)
        {
            onReceived_ = callback;
            onReceivedContext_ = context;
        }

        public override void SetOnClose(TCPSocketCloseEventHandler callback, Object context)
        {
            onClose_ = callback;
            onCloseContext_ = context;
        }

        /// <summary>
        /// Consumes one queued ReceiveResult. errorCode 0 appends the bytes to readStream_ and
        /// calls the receive handler. ReadStreamClosed closes with 1130251. Any other code closes
        /// with 1130252 for a disposed socket and -1 otherwise.
        /// </summary>
        public void OnReceived ( byte [] buffer, int bytesReceived, int errorCode, int socketError, string errorMsg )
        {
            singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.OnReceived] bytes(" + bytesReceived + "), error(" + errorCode + "), socketError(" + socketError + "), state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);

            if ( errorCode == 0 ) {
                // Only the first bytesReceived bytes of the buffer belong to this chunk.
                readStream_.Write ( buffer, bytesReceived );
                singletonInstance_.log_.DebugLog_WelrifenTcp_Packet ( readStream_, buffer, bytesReceived, bytesReceived );

                if (onReceived_ != null)
                {
                    onReceived_ ( this, onReceivedContext_ );
                }

                // Reset runs right after the handler returns, so the handler should read what it
                // needs during the call.
                readStream_.Reset();

            } else if ( errorCode == (int)ReceiveError.ReceiveError_ReadStreamClosed ) {
                // The Connected check keeps a late result from closing, and notifying for, a
                // socket that is already closed.
                if (state_ == SocketState.Connected) {
                    Close ( 1130251 );
                }
            } else {
                if (state_ == SocketState.Connected) {
                    int disconnectReason = 0;

                    if ( errorCode == (int)ReceiveError.ReceiveError_ObjectDisposedException ) {
                        disconnectReason = 1130252;
                    }
                    else {
                        disconnectReason = -1;
                    }

                    Close ( disconnectReason );
                }
            }
        }

        /// <summary>
        /// Handler attached to each ConnectResult. A socket that is not the current client_ belongs
        /// to an earlier Connect and is ignored. On success the socket becomes Connected and the
        /// receive loop starts. onConnected_ then gets 0, or 4 if the first BeginReceive failed. On
        /// failure onConnected_ gets the connect error code unchanged.
        /// </summary>
        private void OnConnected(Socket s, int errorCode, int socketError, string errorMsg, string stackTrace)
        {
            if (s != client_)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.OnConnected] An OnConnected event arrived, but socket does not match. The event is ignored.");
                return;
            }

            if ( errorCode == (int)ConnectError.ConnectError_Ok )
            {
                try
                {
                    strLocalEndPoint_ = string.Empty;
                    strRemoteEndPoint_ = string.Empty;
                }
                catch ( SocketException exception )
                {
                    singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.OnConnected] failed to get endpoint. socketError(" + exception.ErrorCode + ")");
                    onConnected_(this, onConnectedContext_, (int)ConnectError.ConnectError_SocketException);
                }
                catch ( Exception exception )
                {
                    singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.OnConnected] failed to get endpoint. (" + exception.ToString() + ")");
                    onConnected_(this, onConnectedContext_, (int)ConnectError.ConnectError_Exception);
                }

                // Set before BeginReceive, so a result that completes immediately is handled by
                // OnReceived as coming from a connected socket.
                state_ = TCPSocket_NoLock.SocketState.Connected;
                singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.OnConnected] state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
                

                /* 受信待ち開始 */
                AsyncReceiveContext_NoLock context = new AsyncReceiveContext_NoLock();

                context.s_ = client_;
                context.tcpSocket_ = this;
                context.receiveResultQueue_ = receiveResultQueue_;
                // The first receive reuses readBuffer_, sized in the constructor. Later receives
                // allocate their own buffer in OnAsyncReceived.
                context.buffer = readBuffer_;
                
                int errorCode2 = 0;
                try
                {
                    // The queue is registered before BeginReceive so results are collected from
                    // the first completion. It is removed again if the receive cannot be started.
                    singletonInstance_.dradavioClient_.recvQueueCollection_.Add ( receiveResultQueue_ );

                    client_.BeginReceive ( context.buffer, 0, context.buffer.Length, SocketFlags.None, OnAsyncReceived, context );
                }
                catch ( Exception exception )
                {
                    singletonInstance_.dradavioClient_.recvQueueCollection_.Remove ( receiveResultQueue_ );
                    singletonInstance_.log_.DebugLog_WelrifenTcp( "[TCPSocket.OnConnected] state(" + state_ + "), ReceivePendingFailed (" + exception.Message + ") : " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
                    errorCode2 = 4;
                }

                if (onConnected_ != null)
                {
                    onConnected_(this, onConnectedContext_, errorCode2);
                }
            }
            else
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.OnConnected] state(" + state_ + "), errorCode(" + errorCode + "), socketError(" + socketError + "), errorMsg(" + errorMsg + ")");
                onConnected_(this, onConnectedContext_, errorCode);
            }
        }

        /// <summary>
        /// Any state other than Disconnected counts as connected.
        /// </summary>
        private Boolean IsConnected(SocketState state)
        {
            return state == SocketState.Disconnected ? false : true;
        }

        /// <summary>
        /// Removes the receive queue first, even when already disconnected, so no further results
        /// for this socket are collected through it. Only the first call on a connected socket
        /// shuts down, closes and calls onClose_. Later calls return true without calling onClose_
        /// again.
        /// </summary>
        public override bool Close ( int disconnectReason )
        {
            singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.Close] : state(" + state_ + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);

            singletonInstance_.dradavioClient_.recvQueueCollection_.Remove ( receiveResultQueue_ );

            if(IsConnected(state_) == false)
            {
			    return true;
            }

			// Setting Disconnected before shutdown makes re-entrant calls, for example from
			// onClose_ or OnReceived, return early.
			state_ = SocketState.Disconnected;
			
            try
            {
			    // Shuts down only the sending direction before Close. A SocketException here is
			    // logged and the close goes on.
			    client_.Shutdown(SocketShutdown.Send);
            }
            catch ( SocketException socketException )
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.Shutdown] : state(" + state_ + "), + SocketException(" + socketException.ErrorCode + "), " + strLocalEndPoint_ + "<->" + strRemoteEndPoint_);
            }

            client_.Close ();

            if (onClose_ != null)
            {
                onClose_ ( this, disconnectReason, onCloseContext_ );
            }
            return true;
        }
        /// <summary>
        /// Calls onNetworkError_ if one is set. Connect calls this when a SocketException stops the
        /// attempt from starting.
        /// </summary>
        private void OnNetworkError()
        {
            singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.Shutdown] state(" + state_ + "), OnNetworkError");

            if(onNetworkError_ != null)
            {
                onNetworkError_(this, onNetworkErrorContext_);
            }
        }

        private void OnSecuityError()
        {
            singletonInstance_.log_.DebugLog_WelrifenTcp("[TCPSocket.Shutdown] state(" + state_ + "), OnSecurityError");

            if(onNetworkError_ != null)
            {
                onNetworkError_(this, onNetworkErrorContext_);
            }
        }

        /// <summary>
        /// There are only two states and no separate connecting state, so a socket stays
        /// Disconnected until OnConnected succeeds.
        /// </summary>
        private enum SocketState
		{
			Connected = 0,
			Disconnected
		};

        private SocketState state_ = SocketState.Disconnected;

        private byte[] readBuffer_;
        /// <summary>
        /// Created with the instance so the constructor can read its buffer size; Connect replaces
        /// it.
        /// </summary>
        private Socket client_ = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        /// <summary>
        /// Accumulates received bytes for the receive handler and is reset after every handler
        /// call.
        /// </summary>
        private WELRIFENStream readStream_ = new WELRIFENStream();

        private string strLocalEndPoint_ = NOT_CONNECTED;
        private string strRemoteEndPoint_ = NOT_CONNECTED;

        /// <summary>
        /// This socket's receive results. The queue is added to recvQueueCollection_ in OnConnected
        /// and removed by Close or by a failed first receive.
        /// </summary>
        internal DRADAVIO.Client.ReceiveResultQueue_NoLock receiveResultQueue_ = new DRADAVIO.Client.ReceiveResultQueue_NoLock();

        private TCPSocketConnectEventHandler onConnected_;
        private System.Object onConnectedContext_;

        private TCPSocketEventHandler onReceived_;
        private System.Object onReceivedContext_;

        private TCPSocketCloseEventHandler onClose_;
        private System.Object onCloseContext_;

        private TCPSocketEventHandler onNetworkError_;
        private System.Object onNetworkErrorContext_;

        System.Object data_;
        private Common.SingletonManager singletonInstance_;
    }
}
