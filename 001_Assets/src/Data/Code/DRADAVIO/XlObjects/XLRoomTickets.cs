/*
 * Read-only views of the data behind a create, join or restore room request: lobby, room number or
 * ID, WELRIFEN address and session type, with a validity check.
 */
namespace DRADAVIO.Client
{
	public interface ICreateRoomTicket
	{
		bool	IsValid();
		uint	GetLobbyId();
		uint	GetRoomNo();
		string	GetWELRIFENAddr();
		byte	GetSessionType();
	}

	public interface IJoinRoomTicket
	{
		bool	IsValid();
		uint	GetLobbyId();
		uint	GetRoomId();
		string	GetWELRIFENAddr();
		byte	GetSessionType();
	}

	public interface IRestoreRoomTicket
	{
		bool	IsValid();
		uint	GetLobbyId();
		uint	GetRoomId();
		string	GetWELRIFENAddr();
		byte	GetSessionType();
	}
}
