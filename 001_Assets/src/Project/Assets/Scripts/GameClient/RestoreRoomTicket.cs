/*
 * Records where a room session can be restored: lobby, room, address and session type. The record
 * marks itself invalid 60 seconds after it is built, or earlier through SetInvalid.
 */
using System.Threading;

namespace DRADAVIO.Client
{
  internal class RestoreRoomTicket : IRestoreRoomTicket
  {
    private uint lobbyId_;
    private uint roomId_;
    private string welrifenAddr_;
    private byte sessionType_;
    private bool isValid_;
    private System.Threading.Timer invalidTimer_;

    public RestoreRoomTicket(uint lobbyId, uint roomId, string welrifenAddr, byte sessionType)
    {
      lobbyId_ = lobbyId;
      roomId_ = roomId;
      welrifenAddr_ = welrifenAddr;
      sessionType_ = sessionType;
      isValid_ = true;
      // A due time of 60000 ms with period -1 fires once. The state argument is not read by
      // OnInvalidTime.
      invalidTimer_ = new System.Threading.Timer(new TimerCallback(OnInvalidTime), (object) 0, 60000, -1);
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

    public void SetInvalid()
    {
      isValid_ = false;
    }

    /// <summary>
    /// Runs on a thread-pool thread when the 60-second timer expires.
    /// </summary>
    private void OnInvalidTime(object state)
    {
      SetInvalid();
    }
  }
}
