/*
 * Runs the XTCP transport: it opens a TCP socket, sends a plain or secure connect request, and
 * frames each message with a header carrying payload length, flags and a sequence number. Socket
 * callbacks drive the flow: OnConnected creates a TCPLink and stores it on the socket, OnReceived
 * parses headers and payloads from the read stream, and OnDisconnected turns a close into a failed
 * connect or a disconnect notice. Before the handshake only internal packets are accepted; the
 * connect answer marks the link handshaked and, when secure, creates the CryptoManager used for
 * encrypted traffic.
 */
namespace WELRIFEN
{
    using System;
    using System.IO;
    using global::WELRIFEN.Security;
    using global::WELRIFEN.TCP_TP;
    using Common;

    internal class TcpTransportProvider : ITransportProvider
    {
        /// <summary>
        /// Bits of the header flag byte: INTERNAL marks packets handled by the transport itself,
        /// SECURE marks an encrypted payload.
        /// </summary>
        private const int XPNTF_INTERNAL	= 0x01;
        private const int XPNTF_SECURE		= 0x02;

        /// <summary>
        /// Payload lengths above this limit make GetTransportHeader fail, which disconnects the
        /// link as a bad packet.
        /// </summary>
        private const uint XTCP_MAX_PACKET_SIZE = 2072576;	// 0x1F9800

        private bool inited_;
        private TransportProviderParams params_;
        private SingletonManager singletonInstance_;
        /// <summary>
        /// Set only by HandleAnsSecureConnect and shared by every link of this provider for
        /// encryption and decryption.
        /// </summary>
        private CryptoManager cryptoManager_;

        internal TcpTransportProvider(SingletonManager singletonInstance)
        {
            this.singletonInstance_ = singletonInstance;
        }

        /// <summary>
        /// Refuses a second Init while initialized; the completion callback runs synchronously
        /// before true is returned.
        /// </summary>
        public bool Init(TransportProviderParams p)
        {
            if (this.inited_)
                return false;

            if (this.params_ != null)
                this.params_ = null;

            this.params_ = p;

            this.inited_ = true;
            this.params_.callback.OnInitCompleted(this.params_, true);

            return true;
        }

        /// <summary>
        /// Always returns true; the uninit callback fires only when parameters were set, and
        /// clearing inited_ also ends a running receive loop at its next pass.
        /// </summary>
        public bool Uninit()
        {
            if (this.inited_)
                this.inited_ = false;

            if (this.params_ != null)
            {
                this.params_.callback.OnUninitCompleted(this.params_);
                this.params_ = null;
            }
            
            return true;
        }

        public bool Connect(string addr, object context)
        {
            ITCPSocket socket = null;

            try
            {
                // The client setting picks between the two socket implementations; a constructor
                // exception is logged and reported as false.
                if (this.singletonInstance_.dradavioClient_.NoLock()) // posix, bb
                    socket = new TCPSocket_NoLock(this.singletonInstance_);
                else
                    socket = new TCPSocket(this.singletonInstance_);
            }
            catch (Exception e)
            {
                this.singletonInstance_.log_.DebugLog("[TcpTransportProvider.Connect()] exception : " + e.ToString());
                return false;
            }

            socket.SetOnConnected(OnConnected, this);
            socket.SetOnReceived(OnReceived, this);
            socket.SetOnClose(OnDisconnected, this);

            // The address is read in the WELRIFENAddress form, e.g. "WELRIFEN:/ip=host;port=9000";
            // a missing port gives null, which Convert.ToInt32 turns into 0, and a non-numeric
            // port throws FormatException.
            WELRIFENAddress welrifenAddr = new WELRIFENAddress(addr);
            string ip = welrifenAddr.GetValue("ip");
            string sPort = welrifenAddr.GetValue("port");
            int port = Convert.ToInt32(sPort);
            if (socket.Connect(ip, port) == false)
                return false;

            return true;
        }

        
        public bool Disconnect(ILink link, int reason)
        {
            if(link == null)
                return false;

            TCPLink tcpLink = (TCPLink)link;

            // 먼저 디스커넥트 사유 설정
            tcpLink.SetDisconnectReason(reason);
            // 다음 실제 소켓에게 디스커넥트 호출
            if (tcpLink.GetTCPSocket().Close(reason) == false)
                return false;

            return true;
        }

        public bool Send(ILink link, WELRIFENMemory msg, uint flags)
        {
            TCPLink tcpLink = (TCPLink)link;

            // Encryption happens only when the caller asks for it and the link is both secure and
            // handshaked; otherwise the payload goes out as given.
            if((flags & (uint)eSendPacketFlags.Flag_Encrypt) == (uint)eSendPacketFlags.Flag_Encrypt && tcpLink.IsSecure() && tcpLink.IsHandShaked())
                return SendSecure(tcpLink, msg, flags);

            return SendUnSecure(tcpLink, msg, flags);
        }

        public string GetProviderName()
        {
            return "XTCP";
        }

        public TransportProviderParams GetParams()
        {
            return this.params_;
        }

        private bool IsSecure()
        {
            return this.params_.security;
        }

        private bool DoOnConnected(TCPLink tcpLink)
        {
            ITCPSocket socket = tcpLink.GetTCPSocket();
            // Storing the link on the socket is what lets OnReceived and OnDisconnected recover it
            // through GetData.
            socket.SetData(tcpLink);
        
            // ReqConnect 전송한다. 이거 전송이 빠르게 마무리 되지 않아도 OnConnected 리턴하고 내부 정보를 받도록 한다.
            if(SendConnectRequest(tcpLink) == false)
                return false;
            
            return true;
        }

        private void DoOnReceived(TCPLink tcpLink, bool isConnector)
        {
            ITCPSocket socket = tcpLink.GetTCPSocket();

            TcpTransportHeader header = new TcpTransportHeader();

            // Loops so several complete packets in one receive are all processed; it ends when
            // Uninit clears inited_, when data runs short, or after any disconnect.
            while(this.inited_)
            {
                // The header is zeroed each pass because GetTransportHeader leaves it untouched
                // when data is incomplete, and a zero payload length is then the signal to stop.
                header.payloadLength = 0;
                header.sequence = 0;
                header.flag = 0;
                if(!GetTransportHeader(socket.GetReadStream(), header))
                {
                    Disconnect(tcpLink, unchecked((int)LinkDisconnectedReason.DisconnectedReason_Parsing_BadPacket));
                    break;
                }

                if(header.payloadLength == 0)
                    return;                

                if(!tcpLink.recvSeq(header.sequence))
                {
                    Disconnect(tcpLink, unchecked((int)LinkDisconnectedReason.DisconnectedReason_SequenceNumberError));
                    break;
                }

                // After the handshake every packet goes to the user callback; before it, only
                // packets flagged INTERNAL are accepted and any other one disconnects with
                // NotHandShaked.
                if(tcpLink.IsHandShaked())
                {
                    byte[] byteArray = new byte[header.payloadLength];
                    socket.GetReadStream().Read(byteArray, header.payloadLength);

                    HandleUserPacket(tcpLink, header, byteArray, header.payloadLength);
                }
                else
                {
                    if((header.flag & XPNTF_INTERNAL) != 0)
                    {
                        if(!DispatchInternalPacket(tcpLink, socket.GetReadStream(), isConnector))
                        {
                            Disconnect(tcpLink, unchecked((int)LinkDisconnectedReason.DisconnectedReason_Parsing_BadProtocol));
                            break;
                        }
                    }
                    else
                    {
                        Disconnect(tcpLink, unchecked((int)LinkDisconnectedReason.DisconnectedReason_Parsing_NotHandShaked));
                        break;
                    }
                }
            }
        }

        private void DoOnDisconnected(TCPLink tcpLink, bool connector)
        {
            // Before the handshake a close means the connect failed, so the connector gets it
            // through OnConnected, with a reason of 0 turned into BadProtocol. ConnectionRefused
            // is skipped because HandleAnsConnect and HandleAnsSecureConnect pass it to Disconnect
            // and then call OnConnected themselves.
            if (tcpLink.IsHandShaked() == false)
            {
                int disconnectReason = tcpLink.GetDisconnectReason();

                if(disconnectReason != 
                    (int)LinkDisconnectedReason.DisconnectedReason_Parsing_ConnectionRefused)
                {
                    if (disconnectReason == 0)
                        disconnectReason = (int)LinkDisconnectedReason.DisconnectedReason_Parsing_BadProtocol;

                    if (connector)
                        params_.callback.OnConnected(tcpLink, disconnectReason, tcpLink.GetConnectContext());
                }
            }
            else
                this.params_.callback.OnDisconnected(tcpLink, tcpLink.GetDisconnectReason());
        }

        private bool SendConnectRequest(TCPLink tcpLink)
        {
            // The request goes into a growable stream; GetBuffer may be longer than the data, so
            // only stream.Length bytes are handed to InternalSend.
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);

            if(IsSecure())
            {
                ReqSecureConnect reqConnect = new ReqSecureConnect();
                reqConnect.Save(bw);
                bw.Flush();
            }
            else
            {
                ReqConnect reqConnect = new ReqConnect();
                reqConnect.Save(bw);
                bw.Flush();
            }

            return InternalSend(tcpLink, stream.GetBuffer(), (uint)stream.Length);
        }

        private void HandleUserPacket(TCPLink tcpLink, TcpTransportHeader header, byte[] byteArray, uint bufLen)
        {
            // Decryption applies only when the link is secure and the sender set the SECURE bit;
            // the original payload length is passed on in both cases.
            if (tcpLink.IsSecure() && (header.flag & XPNTF_SECURE) == XPNTF_SECURE)
            {
                CryptoManager cm = this.cryptoManager_;
                byteArray = cm.Decrypt(byteArray);
                this.params_.callback.OnRecved(tcpLink, 0, byteArray, (int)bufLen);
            }
            else
                this.params_.callback.OnRecved(tcpLink, 0, byteArray, (int)bufLen);
        }
    

        public uint GetMaxHeaderSizeOfUserMsg()
        {
            return TcpTransportHeader.GetHeaderSize();
        }

        /// <summary>
        /// 내부적으로 쓰이는 패킷을 파싱한다.
        /// </summary>
        /// <returns>false 일 경우 Disconnect 시키도록 한다.</returns>
        private bool DispatchInternalPacket(TCPLink tcpLink, WELRIFENStream stream, bool isConnector)
        {
            // The packet id is only peeked, so it stays in the stream for the answer's Load. Any
            // other id is not handled and still returns true.
            int packetID = stream.PeekInt();
            switch (packetID)
            {
            case (int)(uint)eTransport_TCP.PID__ANS_CONNECT:
                if (!isConnector) 
                    return false; // connector가 아닌 link가 ans_connect를 받았다?
                this.HandleAnsConnect(tcpLink, stream);
                break;

            case (int)(uint)eTransport_TCP.PID__ANS_SECURE_CONNECT:
                if (!isConnector)
                    return false; // connector가 아닌 link가 ans_secure_connect를 받았다?
                this.HandleAnsSecureConnect(tcpLink, stream);
                break;
            }

            return true;
        }

        private void HandleAnsConnect(TCPLink tcpLink, WELRIFENStream stream)
        {
            AnsConnect ansConnect = new AnsConnect();

            ansConnect.Load(stream.GetBinaryReader());
            // A nonzero error code refuses the connection; either way the code then goes to
            // OnConnected, where 0 means success.
            if (ansConnect.errorCode != 0)
                Disconnect(tcpLink, unchecked((int)LinkDisconnectedReason.DisconnectedReason_Parsing_ConnectionRefused));
            else
                tcpLink.SetHandShaked();

            this.params_.callback.OnConnected(tcpLink, (int)ansConnect.errorCode, tcpLink.GetConnectContext());
        }

        private void HandleAnsSecureConnect(TCPLink tcpLink, WELRIFENStream stream)
        {
            AnsSecureConnect ansConnect = new AnsSecureConnect();

            ansConnect.Load(stream.GetBinaryReader());
            if (ansConnect.errorCode != 0)
                Disconnect(tcpLink, unchecked((int)LinkDisconnectedReason.DisconnectedReason_Parsing_ConnectionRefused));
            else
            {
                // The server's key and IV become the provider-wide CryptoManager, replacing any
                // earlier one.
                this.cryptoManager_ = new CryptoManager(ansConnect.Key_Cipher.ToArray(), ansConnect.IV.ToArray());
                tcpLink.SetHandShaked(0);
            }

            this.params_.callback.OnConnected(tcpLink, (int)ansConnect.errorCode, tcpLink.GetConnectContext());
        }

        private bool SendSecure(TCPLink tcpLink, WELRIFENMemory packet, uint flags)
        {
            CryptoManager cryptoManager = this.cryptoManager_;

            // The written region is copied out, encrypted and copied back at the same offset;
            // SendPacket still takes the payload length from GetWrittenLength, so the send covers
            // the same range as before encryption.
            byte[] byteArray = new byte[packet.GetWrittenLength()];
            Array.Copy(packet.GetByteArray(), packet.GetPosition(), byteArray, 0, byteArray.Length);
            byteArray = cryptoManager.Encrypt(byteArray);

            Array.Copy(byteArray, 0, packet.GetByteArray(), packet.GetPosition(), byteArray.Length);            

            return SendPacket(tcpLink, packet, flags, false);
        }

        private bool SendUnSecure(TCPLink tcpLink, WELRIFENMemory packet, uint flags)
        {
            return SendPacket(tcpLink, packet, flags, false);
        }

        private bool InternalSend(TCPLink tcpLink, byte[] internalMsg, uint bufLen)
        {
            // Reserves header-size bytes in front of the message so SendPacket can save the header
            // into the same buffer without another copy.
            WELRIFENMemory test = new WELRIFENMemory(bufLen + TcpTransportHeader.GetHeaderSize());
            if (test.Write(internalMsg, bufLen) == false)
                return false;
            
            return SendPacket(tcpLink, test, 0, true);
        }

        private bool SendPacket(TCPLink tcpLink, WELRIFENMemory packet, uint flags, bool internalPacket)
        {
            // Example: for a 20-byte payload in a buffer of 20 plus header size, payloadLength is
            // 20; the range sent afterwards, from GetPosition for GetWrittenLength bytes, includes
            // whatever header.Save wrote in front of it.
            TcpTransportHeader header = new TcpTransportHeader();

            header.payloadLength = packet.GetWrittenLength();
            header.flag |= (byte)((flags & (uint)eSendPacketFlags.Flag_Encrypt) == (uint)eSendPacketFlags.Flag_Encrypt ? XPNTF_SECURE : 0);
            if (internalPacket)
                header.flag |= XPNTF_INTERNAL;

            header.sequence = tcpLink.SendSeq();

            if (header.Save(packet) == false)
                return false;

            return tcpLink.GetTCPSocket().Send(packet.GetByteArray(), packet.GetPosition(), packet.GetWrittenLength());
        }

        private bool GetTransportHeader(WELRIFENStream stream, TcpTransportHeader header)
        {
            // Returns true with the header untouched when data is incomplete, and false only when
            // the length exceeds XTCP_MAX_PACKET_SIZE. Example: with 100 bytes after the header
            // but a peeked length of 150, the packet is partial and the caller waits for more.
            uint availBytes = stream.GetAvailableBytes();
            if (availBytes < TcpTransportHeader.GetHeaderSize())
                return true;

            // The first four bytes, read big-endian without consuming them, are taken as the
            // payload length.
            uint bytes = stream.PeekUInt();
            if (bytes > XTCP_MAX_PACKET_SIZE)
                return false;

            if (bytes > (availBytes - TcpTransportHeader.GetHeaderSize()))    // Partial Packet Received
                return true;

            BinaryReader reader = stream.GetBinaryReader();
            header.Load(reader);
    
            return true;
        }

        private void OnConnected(ITCPSocket tcpSocket, object context, int error)
        {
            if (error != (int)LinkDisconnectedReason.DisconnectedReason_NoError)
            {
                params_.callback.OnConnected(null, unchecked((int)LinkDisconnectedReason.DisconnectedReason_Parsing_BadProtocol), context);
                return;
            }

            TCPLink tcpLink = new TCPLink(tcpSocket);
            tcpLink.SetConnectContext(context);
            if (!DoOnConnected(tcpLink))
            {
                params_.callback.OnConnected(null, unchecked((int)LinkDisconnectedReason.DisconnectedReason_Parsing_BadProtocol), context);
                // The close handler is removed first so DoOnDisconnected cannot report this failed
                // connect a second time.
                tcpSocket.SetOnClose(null, null);
                tcpSocket.Close(unchecked((int)LinkDisconnectedReason.DisconnectedReason_CantLinkInit));
            }
        }

        private void OnReceived(ITCPSocket tcpSocket, object context)
        {
            TCPLink tcpLink = (TCPLink)tcpSocket.GetData();
            DoOnReceived(tcpLink, true);
        }

        private void OnDisconnected(ITCPSocket tcpSocket, int disconnectReason, object context)
        {
            TCPLink tcpLink = (TCPLink)tcpSocket.GetData();

            // The socket's close reason overwrites any reason stored earlier by Disconnect.
            tcpLink.SetDisconnectReason(disconnectReason);
            DoOnDisconnected( tcpLink, true);
        }
    }
}
