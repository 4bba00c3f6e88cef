/*
 * Implements ITCPSocket over a System.Net.Sockets.Socket using the Begin/End asynchronous pattern,
 * passing every completion back through queues held by the client singleton. Connect starts
 * BeginConnect, and the static OnAsyncConnected packs the outcome into a ConnectResult and
 * enqueues it; OnConnected is stored in that result as its callback rather than being called from
 * the completion. When the connect succeeds, OnConnected marks the socket Connected and arms the
 * first receive. OnAsyncReceived enqueues each read result and re-arms itself while reads succeed,
 * and OnReceived handles each drained result by feeding readStream_ to the receive handler or
 * closing the connection. Send is synchronous and closes the socket on any exception.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Common;
using DRADAVIO.Client;

namespace WELRIFEN
{
    public class TCPSocket : ITCPSocket
    {
        //非接続時の文字列
        const string NOT_CONNECTED = "NotConnected";

        //受信スレッドでReadするバッファ
        byte[] readBuffer_ = null;

        //TCP接続完了通知
        TCPSocketConnectEventHandler onConnected_ =
            null;

        //TCPSocketConnectEventHandlerの検索パラメータとなるcontext
        object onConnectedContext_ = null;

        //受信完了通知
        TCPSocketEventHandler onReceived_ =
            null;

        //受信バッファ
        WELRIFENStream readStream_ = new WELRIFENStream();

        //onReceivedのcontext
        object onReceivedContext_ = null;

        /// <summary>
        /// Close handler and its context; Close calls it once per actual disconnect, after the
        /// socket is closed, passing the disconnect reason.
        /// </summary>
        TCPSocketCloseEventHandler onClose_ = null;
        object onCloseContext_ = null;

        /// <summary>
        /// Network error handler and its context; OnNetworkError and OnSecuityError call it only
        /// when it is non-null.
        /// </summary>
        TCPSocketEventHandler onNetworkError_ = null;
        object onNetworkErrorContext_ = null;

        //ソケット
        Socket client_ = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        //このソケットの状態
        SocketState state_ = SocketState.Disconnected;

        //ローカルエンドポイント(IP:Port)
        string strLocalEndPoint_ = NOT_CONNECTED;

        //リモートエンドポイント(IP:Port)
        string strRemoteEndPoint_ = NOT_CONNECTED;

        /// <summary>
        /// Opaque object stored by SetData and returned by GetData; nothing in this class reads it.
        /// </summary>
        object data_ = null;

        /// <summary>
        /// Supplies the logger and the client object whose connect and receive result queues carry
        /// asynchronous completions back to this socket.
        /// </summary>
        SingletonManager singletonInstance_;

        /// <summary>
        /// The read buffer is sized from the socket created by the field initializer, which Connect
        /// later replaces. This buffer serves only the first receive after each successful connect.
        /// </summary>
        internal TCPSocket(SingletonManager singletonInstance)
        {
            singletonInstance_ = singletonInstance;

            try
            {
                readBuffer_ = new byte[client_.ReceiveBufferSize];
            }
            catch (Exception)
            {
                // If reading ReceiveBufferSize throws, a 1024-byte buffer is used instead, the
                // same size as the buffers allocated for later reads.
                readBuffer_ = new byte[1024];
            }
        }

        /// <summary>
        /// Codes stored in ReceiveResult.errorCode by OnAsyncReceived and interpreted by
        /// OnReceived. Ok appends data, and ReadStreamClosed means the peer ended the stream.
        /// ObjectDisposedException maps to DisconnectReason_Exception, and any other value maps to
        /// DisconnectReason_WithoutReason.
        /// </summary>
        internal enum ReceiveError
        {
            ReceiveError_Ok,
            ReceiveError_ReadStreamClosed,
            ReceiveError_Disconnected,
            ReceiveError_ArgumentNullException,
            ReceiveError_ArgumentOutOfRangeException,
            ReceiveError_ArgumentException,
            ReceiveError_ObjectDisposedException,
            ReceiveError_InvalidOperationException,
            ReceiveError_SocketException,
            ReceiveError_Exception,
            ReceiveError_InvalidReceiveBytes,
        };

        //ソケットの状態
        enum SocketState
        {
            //接続完了
            Connected,
            //非接続状態
            Disconnected,
        };

        /// <summary>
        /// State passed through BeginConnect to OnAsyncConnected: the socket being connected, the
        /// queue that receives the result, and the callback to attach to that result.
        /// </summary>
        internal class AsyncConnectContext
        {
            public Socket s_;
            public ConnectResultQueue connectResultQueue_;
            public OnConnectCallback resultCallback;
        };

        /// <summary>
        /// State for one pending BeginReceive. Each re-armed read gets a fresh context and
        /// therefore a fresh 1024-byte buffer, so a buffer already handed out in an enqueued result
        /// is not overwritten by the next read. The first read after connecting replaces this
        /// default buffer with readBuffer_.
        /// </summary>
        internal class AsyncReceiveContext
        {
            public const int BufferSize = 1024;
            public byte[] buffer = new byte[BufferSize];
            public TCPSocket tcpSocket_;
            public Socket s_;
            public ReceiveResultQueue receiveResultQueue_;
        }

        /// <summary>
        /// Runs as the BeginConnect completion, on whatever thread the socket uses for it. The
        /// finally block enqueues the result on every path through the try, including the early
        /// return for a socket that is not connected, so each started connect yields one queued
        /// result. A SocketException keeps its error code and stack trace but no message; any other
        /// exception keeps its message and stack trace.
        /// </summary>
        internal static void OnAsyncConnected
            (
                System.IAsyncResult result
            )
        {
            AsyncConnectContext context = (AsyncConnectContext)result.AsyncState;

            ITCPSocket.ConnectResult connectResult = new ITCPSocket.ConnectResult();

            // The callback and socket are set before the try, so even a failed attempt reaches
            // OnConnected, and OnConnected can match the socket against client_.
            connectResult.onConnectedCallback = context.resultCallback;
            connectResult.socket_ = context.s_;
            try
            {
                context.s_.EndConnect(result);

                // EndConnect can return without throwing, so the Connected flag is checked as
                // well; a socket that is still not connected is reported as
                // ConnectError_NotConnected rather than as success.
                if (context.s_.Connected == false)
                {
                    connectResult.errorCode = (int)ITCPSocket.ConnectError.ConnectError_NotConnected;
                    connectResult.socketErrorCode = 0;
                    connectResult.errorMessage = String.Empty;
                    connectResult.stackTrace = String.Empty;
                    return;
                }

                connectResult.errorCode = (int)ITCPSocket.ConnectError.ConnectError_Ok;
                connectResult.socketErrorCode = 0;
                connectResult.errorMessage = String.Empty;
                connectResult.stackTrace = String.Empty;
            }
            catch (SocketException socketException)
            {
                connectResult.errorCode = (int)ITCPSocket.ConnectError.ConnectError_SocketException;
                connectResult.socketErrorCode = socketException.ErrorCode;
                connectResult.errorMessage = String.Empty;
                connectResult.stackTrace = socketException.StackTrace;
            }
            catch (Exception exception)
            {
                connectResult.errorCode = (int)ITCPSocket.ConnectError.ConnectError_Exception;
                connectResult.socketErrorCode = 0;
                connectResult.errorMessage = exception.Message;
                connectResult.stackTrace = exception.StackTrace;
            }
            finally
            {
                // スレッドセーフにschedulerに取得したデータを返却する。
                context.connectResultQueue_.Enqueue(connectResult);
            }
        }

        /// <summary>
        /// Completion for one BeginReceive. It records the byte count and buffer, turns EOF and
        /// exceptions into ReceiveError codes, and enqueues the result in finally. Only if the
        /// result is Ok does it start the next BeginReceive with a new context. This forms a read
        /// loop that runs until the first EOF or error, with every outcome, including the final
        /// one, delivered through the queue.
        /// </summary>
        internal static void OnAsyncReceived
            (
            System.IAsyncResult result
            )
        {
            AsyncReceiveContext context = (AsyncReceiveContext)result.AsyncState;

            ReceiveResultQueue.ReceiveResult receiveResult =
                new ReceiveResultQueue.ReceiveResult();

            receiveResult.tcpSocket = context.tcpSocket_;
            receiveResult.errorCode = (int)ReceiveError.ReceiveError_Ok;
            receiveResult.socketErrorCode = 0;
            receiveResult.errorMessage = String.Empty;
            receiveResult.bytes = 0;
            receiveResult.buffer = null;

            int received = 0;

            try
            {
                received = context.s_.EndReceive(result);

                // The buffer is handed to the result by reference. Later reads use a new context
                // buffer, so this one is not written again by this loop.
                receiveResult.bytes = received;
                receiveResult.buffer = context.buffer;

                // Zero bytes from EndReceive means the peer closed its sending side. OnReceived
                // turns this code into a close with DisconnectReason_PeerDisconnect while the
                // socket is still Connected.
                if (received == 0)
                {
                    // 読み込んだバイト数が0の
                    // 場合は、EOFに達したと判断してソケットをクローズする。                    
                    receiveResult.errorCode = (int)ReceiveError.ReceiveError_ReadStreamClosed;
                }
                else if (received <= 0)
                {
                    receiveResult.errorCode = (int)ReceiveError.ReceiveError_InvalidReceiveBytes;
                }
            }
            catch (System.Net.Sockets.SocketException socketException)
            {
                // この例外はリセットからのアボートまたは
                // 終了時に都合が悪いバイトを読み込んでソケットを終了させます。
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_SocketException;
                receiveResult.socketErrorCode = socketException.ErrorCode;
                receiveResult.errorMessage = socketException.Message;
            }
            catch (ArgumentNullException argNullexception)
            {
                // ArgumentNullException : bufferがnullの場合
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_ArgumentNullException;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = argNullexception.Message;
            }
            catch (ArgumentException argexception)
            {
                // ArgumentException : offsetが範囲外または
                //                     countが指定した
                //                     バッファのサイズを超えた場合
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_ArgumentException;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = argexception.Message;
            }
            catch (ObjectDisposedException objectDisposedException)
            {
                // ObjectDisposedException : 後続の読み取り操作がキャンセルされた場合
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_ObjectDisposedException;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = objectDisposedException.Message;
            }
            catch (InvalidOperationException invalidOperationExcepiont)
            {
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_InvalidOperationException;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = invalidOperationExcepiont.Message;
            }
            catch (System.Exception exception)
            {
                receiveResult.errorCode = (int)ReceiveError.ReceiveError_Exception;
                receiveResult.socketErrorCode = 0;
                receiveResult.errorMessage = exception.Message;
            }
            finally
            {
                // スレッドセーフにschedulerに取得したデータを返却する。
                context.receiveResultQueue_.Enqueue(receiveResult);
            }

            // The result for this read is already queued before the next read is armed, so queued
            // results keep arrival order for this socket. On EOF or error no further read is
            // started.
            if (receiveResult.errorCode == (int)ReceiveError.ReceiveError_Ok)
            {
                AsyncReceiveContext nextReceiveContext =
                    new AsyncReceiveContext();

                nextReceiveContext.s_ = context.s_;
                nextReceiveContext.tcpSocket_ = context.tcpSocket_;
                nextReceiveContext.receiveResultQueue_ = context.receiveResultQueue_;

                try
                {
                    context.s_.BeginReceive(
                        nextReceiveContext.buffer,
                        0,
                        nextReceiveContext.buffer.Length,
                        SocketFlags.None,
                        OnAsyncReceived,
                        nextReceiveContext);
                }
                catch (System.Exception exception)
                {
                    // If re-arming throws, a second result with an error code is queued for the
                    // same socket. OnReceived then closes the connection if it is still Connected.
                    ReceiveResultQueue.ReceiveResult receiveErrorResult =
                        new ReceiveResultQueue.ReceiveResult();

                    receiveErrorResult.tcpSocket = context.tcpSocket_;
                    // Every branch below overwrites this code, so this result never reaches
                    // OnReceived as Ok.
                    receiveErrorResult.errorCode = (int)ReceiveError.ReceiveError_Ok;
                    receiveErrorResult.socketErrorCode = 0;
                    receiveErrorResult.errorMessage = String.Empty;
                    receiveErrorResult.bytes = 0;
                    receiveErrorResult.buffer = null;

                    if (exception is System.ArgumentNullException)
                    {
                        // ArgumentNullException : bufferがnullの場合
                        receiveErrorResult.errorCode = (int)ReceiveError.ReceiveError_ArgumentNullException;
                        receiveErrorResult.socketErrorCode = 0;
                        receiveErrorResult.errorMessage = exception.Message;
                    }
                    else if (exception is System.ObjectDisposedException)
                    {
                        // ObjectDisposedException : 後続の読み取り操作がキャンセルされた場合
                        receiveErrorResult.errorCode = (int)ReceiveError.ReceiveError_ObjectDisposedException;
                        receiveErrorResult.socketErrorCode = 0;
                        receiveErrorResult.errorMessage = exception.Message;

                    }
                    else if (exception is System.ArgumentOutOfRangeException)
                    {
                        // ArgumentOutOfRangeException : offsetがバッファ外を指している、
                        //                               または読み込んだバイト数がバッファのサイズより大きい場合
                        receiveErrorResult.errorCode = (int)ReceiveError.ReceiveError_ArgumentOutOfRangeException;
                        receiveErrorResult.socketErrorCode = 0;
                        receiveErrorResult.errorMessage = exception.Message;
                    }
                    else if (exception is System.Net.Sockets.SocketException)
                    {
                        // SocketException : リセットからのアボートまたはクローズ時使用不能なバイトを読み込んで終了
                        receiveErrorResult.errorCode = (int)ReceiveError.ReceiveError_SocketException;
                        receiveErrorResult.socketErrorCode = 0;
                        receiveErrorResult.errorMessage = exception.Message;
                    }
                    else
                    {
                        receiveErrorResult.errorCode = (int)ReceiveError.ReceiveError_Exception;
                        receiveErrorResult.socketErrorCode = 0;
                        receiveErrorResult.errorMessage = exception.Message;
                    }

                    // スレッドセーフにschedulerに取得したデータを返却する。
                    nextReceiveContext.receiveResultQueue_.Enqueue(receiveErrorResult);
                }
            }
        }

        /// <summary>
        /// Resolves the address, replaces client_ with a new socket for that endpoint, and starts
        /// an asynchronous connect. A true return only means the attempt was started; the outcome
        /// arrives later through OnConnected. The caught exception types are logged and return
        /// false. state_ is not changed here.
        /// </summary>
        public override bool Connect(
            string ip,
            int port)
        {
            IPEndPoint endPoint = SocketUtilities.CreateEndPointByAddress(ip, port);

            // The log shows an empty target when the endpoint could not be created.
            singletonInstance_.log_.DebugLog_WelrifenTcp(
                "[Connect TCPSocket()] state("
                + state_
                + "), connect to "
                + (endPoint == null ? String.Empty : endPoint.ToString()));

            try
            {
                // Replacing client_ is what lets OnConnected discard results from an earlier
                // Connect call, because it compares the result's socket with client_.
                client_ = SocketUtilities.CreateSocketByIPEndPoint(endPoint);

                AsyncConnectContext asyncConnectContext =
                    new AsyncConnectContext();

                asyncConnectContext.s_ = client_;

                // OnConnected is bound to this instance, so the static completion can route its
                // result back here through the queue.
                asyncConnectContext.resultCallback = OnConnected;

                // コールバック用のクラスメンバ
                ConnectResultQueue connectResultQueue =
                    singletonInstance_.dradavioClient_.GetConnectResultQueue();

                // すでにスレッド生成済みのオブジェクトを使う
                asyncConnectContext.connectResultQueue_ = connectResultQueue;

                // BeginConnect returns at once. OnAsyncConnected later runs with
                // asyncConnectContext as its AsyncState.
                client_.BeginConnect(
                    endPoint,
                    OnAsyncConnected,
                    asyncConnectContext);
            }
            catch (ArgumentNullException exception)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[Connect TCPSocket()] state("
                    + state_
                    + "), "
                    + exception.ToString());
                return false;
            }
            catch (ArgumentOutOfRangeException exception)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[Connect TCPSocket()] state("
                    + state_
                    + "), "
                    + exception.ToString());
                return false;
            }
            catch (SocketException exception)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[Connect TCPSocket() state("
                    + state_
                    + "), SocketError("
                    + exception.ErrorCode
                    + ")]");

                singletonInstance_.log_.DebugLog_WelrifenTcp(exception.StackTrace);

                // Only the SocketException path notifies the network error handler; the other
                // caught exceptions just log and return false.
                OnNetworkError();
                return false;
            }
            catch (ObjectDisposedException exception)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[Connect TCPSocket()] state("
                    + state_
                    + "), "
                    + exception.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends synchronously on the calling thread. It refuses while Disconnected, and returns
        /// true only when the byte count reported by Socket.Send equals length. On any exception it
        /// closes the connection with DisconnectReason_SocketException and returns false. offset
        /// and length are cast from uint to int before the call.
        /// </summary>
        public override bool Send(
            byte[] byteArray,
            uint offset,
            uint length)
        {
            // 非接続状態なら、失敗として帰る

            if (state_ == SocketState.Disconnected)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[Send TCPSocket()] state("
                    + state_
                    + "), "
                    + "Error : Write on disconnected socket");
                return false;
            }

            try
            {
                int sentBytes = client_.Send(byteArray, (int)offset, (int)length, SocketFlags.None);

                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[TCPSocket.Send("
                    + sentBytes
                    + "["
                    + length
                    + "])] state("
                    + state_
                    + "), "
                    + strLocalEndPoint_
                    + "<->"
                    + strRemoteEndPoint_);

                // Only the bytes actually sent are logged, starting at offset.
                singletonInstance_.log_.DebugLog_WelrifenTcp_Packet(byteArray, offset, (uint)sentBytes);

                // A partial send returns false but leaves the connection open. For example, a
                // length of 100 with 60 bytes sent returns false, and the socket stays Connected.
                return sentBytes == length;
            }
            catch (SocketException exception)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[Send TCPSocket() : SocketError("
                    + exception.ErrorCode
                    + ")] state("
                    + state_
                    + "), "
                    + exception.Message);

                singletonInstance_.log_.DebugLog_WelrifenTcp(exception.StackTrace);

                //コネクション切断
                Close((int)DisconnectReason.DisconnectReason_SocketException);

                return false;
            }
            catch (Exception exception)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[Send TCPSocket()] state("
                    + state_
                    + "), "
                    + exception.Message);

                singletonInstance_.log_.DebugLog_WelrifenTcp(exception.StackTrace);

                //コネクション切断
                Close((int)DisconnectReason.DisconnectReason_SocketException);

                return false;
            }
        }


        /// <summary>
        /// Sends the stream's byte array from offset 0 for the stream's reported length, under the
        /// same result and close rules as Send.
        /// </summary>
        public bool SendStream(WELRIFENStream Stream)
        {
            return Send(Stream.GetByteArray(), 0, Stream.GetLength());
        }

        public override void SetData(object data)
        {
            data_ = data;
        }

        public override object GetData()
        {
            return data_;
        }

        /// <summary>
        /// Returns NOT_CONNECTED until a successful connect; OnConnected then sets the string to
        /// empty.
        /// </summary>
        public override string GetLocalEndPoint()
        {
            return strLocalEndPoint_;
        }

        public override string GetRemoteEndPoint()
        {
            return strRemoteEndPoint_;
        }

        /// <summary>
        /// Gives handlers access to readStream_. During the receive callback it holds the bytes
        /// just received, and OnReceived resets it right after the callback returns, so a handler
        /// must read what it needs before returning.
        /// </summary>
        public override WELRIFENStream GetReadStream()
        {
            return readStream_;
        }

        // set method
        public override void SetOnConnected(TCPSocketConnectEventHandler callback, object context)
        {
            // Each Set method keeps a single handler and context and overwrites any earlier pair.
            onConnected_ = callback;
            onConnectedContext_ = context;
        }

        public override void SetOnReceived(TCPSocketEventHandler callback, object context)
        {
            onReceived_ = callback;
            onReceivedContext_ = context;
        }

        public override void SetOnClose(TCPSocketCloseEventHandler callback, object context)
        {
            onClose_ = callback;
            onCloseContext_ = context;
        }

        //受信完了時に受信予約スレッドから呼ばれる
        // buffer = 受信スレッドでReadしたバッファ
        // bytesReceived = 受信バイト数
        // errorCode = エラー番号
        // errorMsg = エラー文字列
        public void OnReceived(byte[] buffer, int bytesReceived, int errorCode,
            int socketError, string errorMsg)
        {
            // Handles one drained ReceiveResult. The errorCode decides whether data is delivered,
            // the peer's EOF closes the connection, or another error closes it.
            singletonInstance_.log_.DebugLog_WelrifenTcp(
                "[TCPSocket.OnReceived] bytes("
                + bytesReceived
                + "), error("
                + errorCode
                + "), socketError("
                + socketError
                + "), state("
                + state_
                + "), "
                + strLocalEndPoint_
                + "<->"
                + strRemoteEndPoint_);

            // Success path: the received bytes are written to readStream_, the receive handler
            // runs synchronously, and the stream is reset before the next result is handled.
            if (errorCode == (int)ReceiveError.ReceiveError_Ok)
            {
                readStream_.Write(buffer, bytesReceived);

                singletonInstance_.log_.DebugLog_WelrifenTcp_Packet(readStream_, buffer, bytesReceived, bytesReceived);

                if (onReceived_ != null)
                {
                    onReceived_(this, onReceivedContext_);
                }

                readStream_.Reset();
            }
            else if (errorCode == (int)ReceiveError.ReceiveError_ReadStreamClosed)
            {
                // EOF closes only a socket still marked Connected. After a local Close the state
                // is already Disconnected, so a trailing EOF from the read loop changes nothing.
                if (state_ == SocketState.Connected)
                {
                    // 相手が切断
                    Close((int)DisconnectReason.DisconnectReason_PeerDisconnect);
                }
                else
                {
                    // 切断後整合性を保てない
                }
                return;
            }
            else if (state_ == SocketState.Connected)
            {
                int disconnectReason = 0;

                // ObjectDisposedException maps to DisconnectReason_Exception, and every other
                // error code maps to DisconnectReason_WithoutReason.
                if (errorCode == (int)ReceiveError.ReceiveError_ObjectDisposedException)
                {
                    disconnectReason = (int)DisconnectReason.DisconnectReason_Exception;
                }
                else
                {
                    disconnectReason = (int)DisconnectReason.DisconnectReason_WithoutReason;
                }

                // 切断
                Close(disconnectReason);
            }
        }

        //TCP接続完了通知処理
        // s = 接続したソケット
        // errorCode = エラー番号(0は成功)
        // socketError = ソケットエラー番号
        // errorMsg = エラー文字列
        void OnConnected(Socket s, int errorCode, int socketError, string errorMsg, string stackTrace)
        {
            // Results for a socket that is no longer client_, such as one from an earlier Connect
            // that a newer call replaced, are logged and dropped without notifying the handler.
            if (s != client_)
            { // コールバック対象のソケットの照合
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[TCPSocket.OnConnected] An OnConnected event arrived, but socket does not match. The event is ignored.");
                return;
            }

            if (errorCode == (int)ITCPSocket.ConnectError.ConnectError_Ok)
            {
                try
                {
                    // After a successful connect both endpoint strings become empty, so
                    // GetLocalEndPoint and GetRemoteEndPoint return an empty string instead of
                    // NOT_CONNECTED.
                    strLocalEndPoint_ = String.Empty;
                    strRemoteEndPoint_ = String.Empty;
                }
                catch (System.Net.Sockets.SocketException socketException)
                {
                    singletonInstance_.log_.DebugLog_WelrifenTcp(
                        "[TCPSocket.OnConnected] failed to get endpoint. socketError("
                        + socketException.ErrorCode
                        + ")");

                    // コールバック通知
                    onConnected_(this, onConnectedContext_, (int)ITCPSocket.ConnectError.ConnectError_SocketException);
                }
                catch (System.Exception exception)
                {
                    singletonInstance_.log_.DebugLog_WelrifenTcp(
                        "[TCPSocket.OnConnected] failed to get endpoint. ("
                        + exception.ToString()
                        + ")");

                    // コールバック通知
                    onConnected_(this, onConnectedContext_, (int)ITCPSocket.ConnectError.ConnectError_Exception);
                }

                // state_ becomes Connected before the first read is armed, so Send, Close and
                // OnReceived treat the connection as open from here on.
                state_ = SocketState.Connected;

                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[TCPSocket.OnConnected] state("
                    + state_
                    + "), "
                    + strLocalEndPoint_
                    + "<->"
                    + strRemoteEndPoint_);

                // 受信スタート
                AsyncReceiveContext asyncReceiveContext =
                    new AsyncReceiveContext();

                asyncReceiveContext.s_ = client_;
                asyncReceiveContext.tcpSocket_ = this;
                // Read results go to the client's receive queue, separate from the queue that
                // delivered this connect result.
                asyncReceiveContext.receiveResultQueue_ =
                    singletonInstance_.dradavioClient_.GetReceiveResultQueue();
                // The first read uses readBuffer_, sized in the constructor; later reads in the
                // loop use the buffers OnAsyncReceived allocates.
                asyncReceiveContext.buffer = readBuffer_;

                // If the first BeginReceive throws, the handler receives
                // ConnectError_ReceivePendingFailed instead of Ok, and state_ stays Connected.
                int errorCode_ = (int)ITCPSocket.ConnectError.ConnectError_Ok;

                try
                {
                    client_.BeginReceive(
                        asyncReceiveContext.buffer,
                        0,
                        asyncReceiveContext.buffer.Length,
                        SocketFlags.None,
                        OnAsyncReceived,
                        asyncReceiveContext);
                }
                catch (System.Exception exception)
                {
                    singletonInstance_.log_.DebugLog_WelrifenTcp(
                        "[TCPSocket.OnConnected] state("
                        + state_
                        + "), ReceivePendingFailed ("
                        + exception.Message
                        + ") : "
                        + strLocalEndPoint_
                        + "<->"
                        + strRemoteEndPoint_);

                    errorCode_ = (int)ITCPSocket.ConnectError.ConnectError_ReceivePendingFailed;
                }

                // コールバック通知
                if (onConnected_ != null)
                {
                    onConnected_(this, onConnectedContext_, errorCode_);
                }

                return;
            }

            // On a failed connect, state_ is left as it was, and the handler receives the
            // ConnectError code that OnAsyncConnected stored.
            singletonInstance_.log_.DebugLog_WelrifenTcp(
                "[TCPSocket.OnConnected] state("
                + state_
                + "), errorCode("
                + errorCode
                + "), socketError("
                + socketError
                + "), errorMsg("
                + errorMsg
                + ")");

            // コールバック通知
            onConnected_(this, onConnectedContext_, errorCode);
        }

        // 指定した接続状態にあるかどうかを調べる
        bool IsConnected(SocketState state)
        {
            // Tests only the state passed in; any value other than Disconnected counts as
            // connected.
            return (state != SocketState.Disconnected) ? true : false;
        }

        //切断処理
        public override bool Close(int disconnectReason)
        {
            // Repeated calls, and calls before any connect, return true without touching the
            // socket or raising onClose_. Otherwise the state is set to Disconnected before any
            // socket call, so a Close re-entered from the close handler, from Send or from a late
            // receive error returns early. A failed Shutdown is logged, the socket is still
            // closed, and the handler receives the reason.
            singletonInstance_.log_.DebugLog_WelrifenTcp(
                "[TCPSocket.Close] : state("
                + state_
                + "), "
                + strLocalEndPoint_
                + "<->"
                + strRemoteEndPoint_);

            // もうすでにクローズ済みかどうかを調べて直ちに返却する
            if (IsConnected(state_) == false)
            {
                return true;
            }

            // ここから切断終了処理開始

            state_ = SocketState.Disconnected;

            try
            {
                // Shutting down the sending side first lets the peer see an orderly end of stream
                // before the handle is released.
                client_.Shutdown(SocketShutdown.Send);
            }
            catch (SocketException exception)
            {
                singletonInstance_.log_.DebugLog_WelrifenTcp(
                    "[TCPSocket.Shutdown] : state("
                    + state_
                    + "), + SocketException("
                    + exception.ErrorCode
                    + "), "
                    + strLocalEndPoint_
                    + "<->"
                    + strRemoteEndPoint_);
            }

            // ソケットを閉じる
            client_.Close();

            // The handler runs after client_ is closed, so it cannot send on this connection.
            if (onClose_ != null)
            {
                onClose_(this, disconnectReason, onCloseContext_);
            }

            return true;
        }

        /// <summary>
        /// Called from Connect when starting the connection throws SocketException; it logs and
        /// forwards to the network error handler if one is set.
        /// </summary>
        void OnNetworkError()
        {
            singletonInstance_.log_.DebugLog_WelrifenTcp(
                "[TCPSocket.Shutdown] state("
                + state_
                + "), OnNetworkError");

            if (onNetworkError_ != null)
            {
                onNetworkError_(this, onNetworkErrorContext_);
            }
        }

        /// <summary>
        /// Logs a security error and then raises the same onNetworkError_ handler as
        /// OnNetworkError.
        /// </summary>
        void OnSecuityError()
        {
            singletonInstance_.log_.DebugLog_WelrifenTcp(
                "[TCPSocket.Shutdown] state("
                + state_
                + "), OnSecurityError");

            if (onNetworkError_ != null)
            {
                onNetworkError_(this, onNetworkErrorContext_);
            }
        }
    };
}
