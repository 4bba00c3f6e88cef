/*
 * Keeps an ordered, id-tagged page of lobby users, starting at a given index. The page can be
 * built from parallel per-field lists and then edited in place by position or by user number.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
  internal sealed class LobbyUserList : ILobbyUserList
  {
    private uint listId_;
    private uint fromIndex_;
    private List<LobbyUser> lobbyUserList_;

    public LobbyUserList()
    {
      listId_ = 0U;
      fromIndex_ = 0U;
      lobbyUserList_ = new List<LobbyUser>();
    }

    /// <summary>
    /// The length of usnList sets the user count. Every other list must have at least that many
    /// entries, or the indexer throws ArgumentOutOfRangeException. Ages and genders arrive as bytes
    /// and are widened to uint.
    /// </summary>
    public LobbyUserList(
      uint listId,
      uint fromIndex,
      List<ulong> usnList,
      List<string> userIdList,
      List<string> nickList,
      List<byte> ageList,
      List<byte> genderList,
      List<string> avatarIdList)
    {
      lobbyUserList_ = new List<LobbyUser>();
      listId_ = listId;
      fromIndex_ = fromIndex;
      int count = usnList.Count;
      for (int index = 0; index < count; ++index)
        lobbyUserList_.Add(new LobbyUser(usnList[index], userIdList[index], nickList[index], (uint) ageList[index], (uint) genderList[index], avatarIdList[index]));
    }

    public uint GetId()
    {
      return listId_;
    }

    /// <summary>
    /// Any index at or past the end returns null. A negative index reaches the list indexer, which
    /// throws.
    /// </summary>
    public ILobbyUser At(int index)
    {
      return lobbyUserList_.Count <= index ? (ILobbyUser) null : (ILobbyUser) lobbyUserList_[index];
    }

    public int GetCount()
    {
      return lobbyUserList_.Count;
    }

    public uint GetFromIndex()
    {
      return fromIndex_;
    }

    /// <summary>
    /// The return value tells whether the user landed at the requested position. An index beyond
    /// the end still adds the user, but at the tail, and returns false. For example, with 3 users
    /// and index 5, the user goes to position 3 and the result is false. A negative index throws
    /// from List.Insert.
    /// </summary>
    public bool Insert(int index, LobbyUser lobbyUser)
    {
      if (lobbyUserList_.Count == index)
      {
        lobbyUserList_.Add(lobbyUser);
        return true;
      }
      if (lobbyUserList_.Count < index)
      {
        lobbyUserList_.Add(lobbyUser);
        return false;
      }
      lobbyUserList_.Insert(index, lobbyUser);
      return true;
    }

    /// <summary>
    /// Scans from the front and returns the first user whose number matches, or null if none does.
    /// </summary>
    public LobbyUser Find(ulong userNo)
    {
      LobbyUser lobbyUser = (LobbyUser) null;
      int count = lobbyUserList_.Count;
      for (int index = 0; index < count; ++index)
      {
        if (userNo == lobbyUserList_[index].GetUserNo())
        {
          lobbyUser = lobbyUserList_[index];
          break;
        }
      }
      return lobbyUser;
    }

    /// <summary>
    /// Removes only the first match and returns it, or null when no user has that number.
    /// </summary>
    public LobbyUser Remove(ulong userNo)
    {
      LobbyUser lobbyUser = (LobbyUser) null;
      int count = lobbyUserList_.Count;
      for (int index = 0; index < count; ++index)
      {
        if (userNo == lobbyUserList_[index].GetUserNo())
        {
          lobbyUser = lobbyUserList_[index];
          lobbyUserList_.RemoveAt(index);
          break;
        }
      }
      return lobbyUser;
    }

    /// <summary>
    /// LobbyUser defines no Equals, so this matches the exact instance, not a user with the same
    /// number.
    /// </summary>
    public bool RemoveLobbyUser(LobbyUser lobbyUser)
    {
      return lobbyUserList_.Remove(lobbyUser);
    }
  }
}
