namespace WELRIFEN
{
    // Why a TCPSocket closed: the numbers TCPSocket_NoLock writes at the same places.
    internal enum DisconnectReason
    {
        DisconnectReason_SocketException = 1130250,
        DisconnectReason_PeerDisconnect = 1130251,
        DisconnectReason_Exception = 1130252,
        DisconnectReason_WithoutReason = -1,
    }
}
