/*
 * Gives the client's own names to ErrorCode and WELRIFEN.Flag values, so callers compare against
 * these constants instead of the raw codes.
 */
namespace DRADAVIO.Client {
	// Names the lobby and room code gives to codes of ErrorCode.
	internal static class DRADAVIOConst {
		public const int XLOERR_NONE = ErrorCode.DRADAVIO_SUCCESS;
	}

	internal static class DRADAVIOErrorCode {
		/// <summary>
		/// DRADAVIO_ERR_NONE and NOERROR are two names for the same success code and compare equal.
		/// </summary>
		public const int DRADAVIO_ERR_NONE = ErrorCode.DRADAVIO_SUCCESS;
		public const int NOERROR = ErrorCode.DRADAVIO_SUCCESS;
		public const int INVALID_ARGUMENT = ErrorCode.DRADAVIO_CE_INVALID_PARAM;
		public const int RPC_FAILED = ErrorCode.DRADAVIO_CE_RPC_CALL_FAIL;
		public const int COULD_NOT_CONNECT_ROOMSVR = ErrorCode.DRADAVIO_CE_ROOM_CONNECT_FAIL;
		public const int NOT_CONNECTED_ROOMSVR = ErrorCode.DRADAVIO_CE_ROOM_NOT_CONNECTED;
		public const int ILLEGAL_DATA = ErrorCode.DRADAVIO_CE_ROOM_ASSERT;
		public const int LEAVE_ROOM = ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_LEAVE;
		public const int UNEXPECTED_DISCONNECTED = ErrorCode.DRADAVIO_CE_RPC_CALL_INTERRUPTED_DISCONNECTED;
	}

	/// <summary>
	/// Secure has the same bits as WELRIFEN.Flag.XPNF_SECURE, so a cast between them passes the
	/// flag through unchanged.
	/// </summary>
	internal enum XRPCCallFlags : uint {
		Secure = WELRIFEN.Flag.XPNF_SECURE,
	}
}
