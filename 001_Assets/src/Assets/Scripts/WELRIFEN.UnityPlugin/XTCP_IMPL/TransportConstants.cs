/*
 * Gives transport-level names to values defined elsewhere: a send flag, the reasons a link closes,
 * and the message IDs of the two TCP connect answers. Each member equals its source constant, so a
 * cast to or from uint keeps the number unchanged.
 */
namespace WELRIFEN
{
    internal enum eSendPacketFlags : uint
    {
        Flag_Encrypt = Flag.XPNF_SECURE,
    }

    // Why a link was closed; DoOnDisconnected tells a refused connection from the others.
    internal enum LinkDisconnectedReason : uint
    {
        DisconnectedReason_NoError = 0,
        DisconnectedReason_Parsing_BadPacket = ErrorCode.XPNTE_TOO_LARGE_PACKET,
        DisconnectedReason_SequenceNumberError = ErrorCode.XPNTE_SEQUENCE_ERROR,
        DisconnectedReason_Parsing_BadProtocol = ErrorCode.XPNTE_HANDSHAKING_FAILED,
        DisconnectedReason_Parsing_NotHandShaked = ErrorCode.XPNTE_NOT_COMPLETED_HANDSHAKING,
        DisconnectedReason_Parsing_ConnectionRefused = ErrorCode.XPNSE_SESSION_JOIN_REJECTED,
        DisconnectedReason_CantLinkInit = ErrorCode.XPNCE_MEMORY_FAILED,
    }

    /// <summary>
    /// The IDs are those of TCP_TP.AnsConnect and AnsSecureConnect, so an incoming ID can be
    /// compared with these members directly.
    /// </summary>
    internal enum eTransport_TCP : uint
    {
        PID__ANS_CONNECT = TCP_TP.AnsConnect.nMsgID,
        PID__ANS_SECURE_CONNECT = TCP_TP.AnsSecureConnect.nMsgID,
    }
}
