/*
 * Holds, unchanged after construction, the lobby ID, room number, WELRIFEN address and session
 * type that ICreateRoomTicket exposes.
 */
namespace DRADAVIO.Client
{
  internal class CreateRoomTicket : ICreateRoomTicket
  {
    private uint lobbyId_;
    private uint roomNo_;
    private string welrifenAddr_;
    private byte sessionType_;
    private bool isValid_;

    public CreateRoomTicket(uint lobbyId, uint roomNo, string welrifenAddr, byte sessionType)
    {
      lobbyId_ = lobbyId;
      roomNo_ = roomNo;
      welrifenAddr_ = welrifenAddr;
      sessionType_ = sessionType;
      // isValid_ is set true here and never cleared in this class, so IsValid returns true for
      // every constructed ticket.
      isValid_ = true;
    }

    public uint GetRoomNo()
    {
      return roomNo_;
    }

    public string GetWELRIFENAddr()
    {
      return welrifenAddr_;
    }

    public byte GetSessionType()
    {
      return sessionType_;
    }

    public uint GetLobbyId()
    {
      return lobbyId_;
    }

    public bool IsValid()
    {
      return isValid_;
    }
  }
}
