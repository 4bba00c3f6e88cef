/*
 * Holds the users of a room, built from parallel per-field lists with one entry per user number.
 * Update rebuilds every entry with new RoomUser objects, while Insert, Remove and RemoveRoomUser
 * edit the list one entry at a time. Find and Remove match on user number and take the first match
 * only.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{

sealed class RoomUserList : IRoomUserList
{
	private List<RoomUser> roomUserList_;

	public RoomUserList(
		List<UInt64> usnList,
		List<string> userIdList,
		List<string> nickList,
		List<byte> ageList,
		List<byte> genderList,
		List<uint> welrifenIdList,
		List<uint> p2pWelrifenIdList,
		List<string> avatarIdList)
	{
		roomUserList_ = new List<RoomUser>();

		// The count comes from usnList, so every other list must be at least as long. The byte age
		// and gender values widen to uint in RoomUser.
		int count = usnList.Count;
		for (int i = 0; i < count; i++)
		{
			roomUserList_.Add(
				new RoomUser(
					usnList[i], userIdList[i], nickList[i], ageList[i], genderList[i],
					welrifenIdList[i], p2pWelrifenIdList[i], avatarIdList[i]));
		}
	}

	public void Update(
		List<UInt64> usnList,
		List<string> userIdList,
		List<string> nickList,
		List<byte> ageList,
		List<byte> genderList,
		List<uint> welrifenIdList,
		List<uint> p2pWelrifenIdList,
		List<string> avatarIdList)
	{
		// Clearing and rebuilding creates new RoomUser objects, so data or remotes set on earlier
		// objects are not carried over, and RemoveRoomUser with an old reference returns false.
		roomUserList_.Clear();

		int count = usnList.Count;
		for (int i = 0; i < count; i++)
		{
			roomUserList_.Add(
				new RoomUser(
					usnList[i], userIdList[i], nickList[i], ageList[i], genderList[i],
					welrifenIdList[i], p2pWelrifenIdList[i], avatarIdList[i]));
		}
	}

	public IRoomUser At(Int32 index)
	{
		if (roomUserList_.Count <= index)
		{
			return null;
		}

		return roomUserList_[index];
	}

	public int GetCount()
	{
		return roomUserList_.Count;
	}

	/// <summary>
	/// Same rules as appending: an index equal to Count or inside the list returns true, and an
	/// index past the end appends but returns false.
	/// </summary>
	public bool Insert(Int32 index, RoomUser roomUser)
	{
		if (roomUserList_.Count == index)
		{
			roomUserList_.Add(roomUser);
			return true;
		}
		else if (roomUserList_.Count < index)
		{
			roomUserList_.Add(roomUser);
			return false;
		}
		else
		{
			roomUserList_.Insert(index, roomUser);
			return true;
		}
	}

	public RoomUser Find(UInt64 userNo)
	{
		RoomUser ru = null;

		int count = roomUserList_.Count;
		for (int i = 0; i < count; i++)
		{
			if (userNo == roomUserList_[i].GetUserNo())
			{
				ru = roomUserList_[i];
				break;
			}
		}

		return ru;
	}

	public RoomUser Remove(ulong userNo)
	{
		RoomUser ru = null;

		int count = roomUserList_.Count;
		for (int i = 0; i < count; i++)
		{
			if (userNo == roomUserList_[i].GetUserNo())
			{
				ru = roomUserList_[i];
				roomUserList_.RemoveAt(i);
				break;
			}
		}

		return ru;
	}

	public bool RemoveRoomUser(RoomUser roomUser)
	{
		return roomUserList_.Remove(roomUser);
	}
}

}
