/*
 * Wraps one WELRIFEN peer as a connection to a single XRPC remote host. Connect and
 * ConnectWELRIFENAddr only start a session join and report immediate failures as return codes. The
 * outcome arrives later through OnEvent, which on EVTID_JOINED stores the host's remote and calls
 * the OnConnected callback with the saved context. remote_ holds the connection state: it is set
 * on a successful join or host change and cleared on a failed join, Disconnect or EVTID_LEFT.
 * Callbacks that are not set are skipped.
 */
using UnityEngine;


namespace DRADAVIO.Client
{
    class XRPCConnector
    {
        public delegate void OnConnected(int errorCode, object connectContext);
        public delegate void OnDisconnected(int errorCode);
        public delegate void RegisterRPC(WELRIFEN.IPeer peer);

        private Common.SingletonManager inst_;
        private WELRIFEN.IPeer peer_;
        private XRPC.IRemote remote_ = null;

        private OnConnected fnOnConnected_ = null;
        private OnDisconnected fnOnDisconnected_ = null;
        private RegisterRPC fnRegisterRPC_ = null;

        private object connectContext_;

        private bool secure_;

        public XRPCConnector(Common.SingletonManager singletonInstance, bool secure)
        {
            inst_ = singletonInstance;
            secure_ = secure;
            // The peer is created once per connector and bound to OnEvent straight away, so every
            // later session event arrives there.
            peer_ = WELRIFEN.WELRIFEN.CreatePeer(WELRIFEN.SessionType.ServerClient, WELRIFEN.TransportType.XTCP, singletonInstance);
            peer_.SetEventCallBack(OnEvent, null);
        }

        //XRPC
        public bool IsConnected()
        {
            return !(remote_ == null);
        }

        public string GetId()
        {
            return peer_.GetId() + "<->" + peer_.GetHostId();
        }

        /// <summary>
        /// Returns 1 for a null ip, 2 when JoinSession refuses to start, and 0 when the join was
        /// started; 0 does not mean connected yet.
        /// </summary>
        public int Connect(string ip, uint port, object connectContext)
        {
            if (ip == null)
                return 1;

            // Overwritten by each call, so only the latest context reaches the OnConnected
            // callback.
            connectContext_ = connectContext;

            int options = 0;
            if (secure_)
            {
                // The value 4 is the only option this method ever adds, and only when the
                // connector was built with secure set.
                options |= 4;
            }

            // Try TCP or SSL
            string welrifenAddr = "WELRIFEN:/p=XTCP;ip=" + ip + ";port=" + port;
            // For ip "host" and port 7000, the joined address is
            // "WELRIFEN:/p=XTCP;ip=host;port=7000".
            if (!peer_.JoinSession(welrifenAddr, options))
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Same as Connect, except that the caller supplies the complete address string instead of
        /// the XTCP form being built here.
        /// </summary>
        public int ConnectWELRIFENAddr(string welrifenAddr, object connectContext)
        {
            if (welrifenAddr == null)
                return 1;

            connectContext_ = connectContext;

            int options = 0;
            if (secure_)
            {
                options |= 4;
            }

            // Try TCP or SSL
            if (!peer_.JoinSession(welrifenAddr, options))
            {
                return 2;
            }

            return 0;
        }

        public void Disconnect(int reason)
        {
            // Disconnecting while not connected does nothing, and LeaveSession is not called.
            if (remote_ == null)
            {
                return;
            }

            // The reason is logged in hexadecimal, so a reason of 255 appears as FF.
            inst_.log_.DebugLog("XRPCConnector.Disconnect : reason=" + reason.ToString("X"));
            XRPC.IRemote tmpRemote = remote_;

            // remote_ is cleared before the remote is freed and the session left, so an EVTID_LEFT
            // handled afterwards finds it null and does not free the same remote again.
            remote_ = null;
            inst_.xrpc_.FreeRemote(tmpRemote, reason);
            peer_.LeaveSession();
        }

        public XRPC.IRemote GetRemote()
        {
            return remote_;
        }

        /// <summary>
        /// Looks up a remote on this peer by the given id, whereas GetRemote returns the stored
        /// host remote.
        /// </summary>
        public XRPC.IRemote GetRemotePlayer(uint welrifenId)
        {
            return inst_.xrpc_.GetRemote(peer_, welrifenId);
        }

        public void SetOnConnect(OnConnected onConnected)
        {
            fnOnConnected_ = onConnected;
        }

        public void SetOnDisconnect(OnDisconnected onDisconnected)
        {
            fnOnDisconnected_ = onDisconnected;
        }

        public void SetRegisterRPC(RegisterRPC registerRPC)
        {
            fnRegisterRPC_ = registerRPC;
        }

        public void OnEvent(WELRIFEN.IPeer peer, WELRIFEN.EventID eventID, WELRIFEN.Event evt, object context)
        {
            switch (eventID)
            {
                // The built-in XRPC registration runs before the user's RegisterRPC callback.
                case WELRIFEN.EventID.EVTID_INITIALIZED:
                    // Register RPC.
                    inst_.xrpc_.XRPCInit(peer_);
                    // User RPC
                    if (fnRegisterRPC_ != null)
                    {
                        fnRegisterRPC_(peer_);
                    }
                    break;

                case WELRIFEN.EventID.EVTID_UNINITIALIZED:
                    inst_.xrpc_.XRPCUninit(peer_);
                    break;

                case WELRIFEN.EventID.EVTID_JOINED:
                {
                    WELRIFEN.EVT_JOINED evtJoined = (WELRIFEN.EVT_JOINED)evt;
                    int errorCode = 0;
                    // On success the callback receives 0. A join error leaves remote_ null, so
                    // IsConnected stays false, and the error code is passed to the callback.
                    if (evtJoined.errorCode == 0)
                    {
                        remote_ = inst_.xrpc_.GetRemote(peer_, evtJoined.hostId);
                    }
                    else
                    {
                        remote_ = null;
                        errorCode = evtJoined.errorCode;
                    }
                    if (fnOnConnected_ != null)
                    {
                        fnOnConnected_(errorCode, connectContext_);
                    }
                }
                    break;

                case WELRIFEN.EventID.EVTID_LEFT:
                {
                    WELRIFEN.EVT_LEFT evtLeft = (WELRIFEN.EVT_LEFT)evt;
                    // Frees the remote with a fixed reason code only if Disconnect has not already
                    // done so; the OnDisconnected callback runs in both cases with the event's
                    // error code.
                    if (remote_ != null)
                    {
                        inst_.log_.DebugLog("XRPCConnector.OnEvent - Left, remote is not null");
                        XRPC.IRemote tmpRemote = remote_;
                        remote_ = null;
                        inst_.xrpc_.FreeRemote(tmpRemote, 1130246);
                    }

                    if (fnOnDisconnected_ != null)
                    {
                        fnOnDisconnected_(evtLeft.errorCode);
                    }
                }
                    break;

                case WELRIFEN.EventID.EVTID_CHANGED_HOST:
                {
                    WELRIFEN.EVT_CHANGED_HOST evtChangedHost = (WELRIFEN.EVT_CHANGED_HOST)evt;
                    // A host change repoints remote_ at the new host without calling either
                    // callback.
                    remote_ = inst_.xrpc_.GetRemote(peer_, evtChangedHost.newHost);
                }
                break;
            }
        }
    }
}
