/*
 * Holds the lobby ID, room ID, WELRIFEN address and session type that IJoinRoomTicket exposes,
 * plus a Room reference.
 */
namespace DRADAVIO.Client
{
  internal class JoinRoomTicket : IJoinRoomTicket
  {
    private uint lobbyId_;
    private uint roomId_;
    private string welrifenAddr_;
    private byte sessionType_;
    private bool isValid_;
    /// <summary>
    /// Not part of IJoinRoomTicket; it can only be reached through GetRoom on the concrete class.
    /// </summary>
    private Room room_;

    public JoinRoomTicket(uint lobbyId, uint roomId, string welrifenAddr, byte sessionType, Room room)
    {
      lobbyId_ = lobbyId;
      roomId_ = roomId;
      welrifenAddr_ = welrifenAddr;
      sessionType_ = sessionType;
      room_ = room;
      // Never cleared in this class, so IsValid is true for every constructed ticket.
      isValid_ = true;
    }

    public uint GetRoomId()
    {
      return roomId_;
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

    public Room GetRoom()
    {
      return room_;
    }
  }
}
