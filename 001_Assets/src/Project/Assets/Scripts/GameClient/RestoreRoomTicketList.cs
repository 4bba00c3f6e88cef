/*
 * Builds restore tickets for one lobby from parallel per-room lists. It offers lookup by position
 * and removal by room id.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
  internal class RestoreRoomTicketList : IRestoreRoomTicketList
  {
    private List<RestoreRoomTicket> restoreRoomTicketList_ = new List<RestoreRoomTicket>();

    public RestoreRoomTicketList(
      uint lobbyId,
      List<uint> roomIdList,
      List<string> welrifenAddrList,
      List<byte> sessionTypeList)
    {
      // The length of roomIdList sets the count. The address and session-type lists must be at
      // least as long. Each new ticket starts its own 60-second validity timer, so all the tickets
      // expire about 60 seconds after this list is built.
      int count = roomIdList.Count;
      for (int index = 0; index < count; ++index)
        restoreRoomTicketList_.Add(new RestoreRoomTicket(lobbyId, roomIdList[index], welrifenAddrList[index], sessionTypeList[index]));
    }

    /// <summary>
    /// An index at or past the end returns null instead of throwing.
    /// </summary>
    public IRestoreRoomTicket At(int index)
    {
      return restoreRoomTicketList_.Count <= index ? (IRestoreRoomTicket) null : (IRestoreRoomTicket) restoreRoomTicketList_[index];
    }

    public int GetCount()
    {
      return restoreRoomTicketList_.Count;
    }

    /// <summary>
    /// Removes the first ticket with that room id and returns it, or returns null if no ticket has
    /// that room id.
    /// </summary>
    public RestoreRoomTicket Remove(uint roomId)
    {
      RestoreRoomTicket restoreRoomTicket = (RestoreRoomTicket) null;
      int count = restoreRoomTicketList_.Count;
      for (int index = 0; index < count; ++index)
      {
        if (roomId == restoreRoomTicketList_[index].GetRoomId())
        {
          restoreRoomTicket = restoreRoomTicketList_[index];
          restoreRoomTicketList_.RemoveAt(index);
          break;
        }
      }
      return restoreRoomTicket;
    }
  }
}
