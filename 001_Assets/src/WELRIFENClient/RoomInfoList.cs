/*
 * Holds one page of room entries, identified by a list ID and the index that the page starts from.
 * The list is built from parallel per-field lists and is then kept up to date by Insert, Remove
 * and RemoveRoomInfo. At returns entries as IRoomInfo, while Find and Remove return the concrete
 * RoomInfo for in-place updates.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{

sealed class RoomInfoList : IRoomInfoList
{
	private uint listId_;

	private uint fromIndex_;

	private List<RoomInfo> roomInfoList_;

	public RoomInfoList()
	{
		listId_ = 0;
		fromIndex_ = 0;
		roomInfoList_ = new List<RoomInfo>();
	}

	public RoomInfoList(
		uint listId,
		uint fromIndex,
		List<uint> roomIdList,
		List<uint> roomNoList,
		List<string> titleList,
		List<bool> hasPasswordList,
		List<uint> curUsersList,
		List<uint> curMalesList,
		List<uint> curFemalesList,
		List<uint> maxUsersList,
		List<uint> roomStateList,
		List<uint> gameStateList,
		List<int> creationTimeList)
	{
		roomInfoList_ = new List<RoomInfo>();

		listId_ = listId;
		fromIndex_ = fromIndex;

		// The count comes from roomIdList, so every other field list must hold at least that many
		// entries, or indexing throws.
		int count = roomIdList.Count;
		for (int i = 0; i < count; i++)
		{
			roomInfoList_.Add(
				new RoomInfo(
					roomIdList[i],
					roomNoList[i],
					titleList[i],
					hasPasswordList[i],
					curUsersList[i],
					curMalesList[i],
					curFemalesList[i],
					maxUsersList[i],
					(ROOMSTATE)roomStateList[i],
					(GAMESTATE)gameStateList[i],
					creationTimeList[i]));
		}
	}

	public uint GetId()
	{
		return listId_;
	}

	/// <summary>
	/// An index at or past the end returns null instead of throwing.
	/// </summary>
	public IRoomInfo At(Int32 index)
	{
		if (roomInfoList_.Count <= index)
		{
			return null;
		}

		return roomInfoList_[index];
	}

	public int GetCount()
	{
		return roomInfoList_.Count;
	}

	public uint GetFromIndex()
	{
		return fromIndex_;
	}

	/// <summary>
	/// An index equal to Count appends and returns true, and an index inside the list inserts
	/// there. An index past the end still appends but returns false: with three entries, Insert(5,
	/// r) puts r at position 3.
	/// </summary>
	public bool Insert(Int32 index, RoomInfo roomInfo)
	{
		if (roomInfoList_.Count == index)
		{
			roomInfoList_.Add(roomInfo);
			return true;
		}
		else if (roomInfoList_.Count < index)
		{
			roomInfoList_.Add(roomInfo);
			return false;
		}
		else
		{
			roomInfoList_.Insert(index, roomInfo);
			return true;
		}
	}

	/// <summary>
	/// Scans the list in order and returns the first entry with a matching room number, or null if
	/// there is none.
	/// </summary>
	public RoomInfo Find(UInt32 roomNo)
	{
		RoomInfo ri = null;

		int count = roomInfoList_.Count;
		for (int i = 0; i < count; i++)
		{
			if (roomNo == roomInfoList_[i].GetRoomNo())
			{
				ri = roomInfoList_[i];
				break;
			}
		}

		return ri;
	}

	public RoomInfo Remove(uint roomNo)
	{
		RoomInfo ri = null;

		int count = roomInfoList_.Count;
		for (int i = 0; i < count; i++)
		{
			if (roomNo == roomInfoList_[i].GetRoomNo())
			{
				ri = roomInfoList_[i];
				roomInfoList_.RemoveAt(i);
				break;
			}
		}

		return ri;
	}

	public bool RemoveRoomInfo(RoomInfo roomInfo)
	{
		return roomInfoList_.Remove(roomInfo);
	}
}

}
