/*
 * Holds the client's Room objects with a switch that defers size changes. While
 * PreventFromChangingSize is in effect, InsertRoom and RemoveRoom only record DelayOperation
 * entries, so Count and the indices used by At and GetRoom stay stable. AllowToChangeSize then
 * applies the recorded operations in the order they were made and clears them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DRADAVIO.Client
{

sealed class RoomList : IRoomList
{
	private List<Room> roomList_ = new List<Room>();
	private Collection<DelayOperation> delayOperations_ = new Collection<DelayOperation>();
	private bool canChangeSize_ = true;

	public RoomList()
	{
	}

	public IRoom At(int index)
	{
		if (index >= roomList_.Count)
		{
			return null;
		}

		return roomList_[index];
	}

	public int GetCount()
	{
		return roomList_.Count;
	}

	public void InsertRoom(Room room)
	{
		if (canChangeSize_)
		{
			roomList_.Add(room);
		}
		else
		{
			delayOperations_.Add(new DelayOperation(DelayOperation.OpCode.Insert, room));
		}
	}

	public bool RemoveRoom(Room room)
	{
		if (canChangeSize_)
		{
			return roomList_.Remove(room);
		}
		else
		{
			// Membership is checked against the current list only, so a room whose insert is still
			// pending is reported as not found.
			if (roomList_.Contains(room))
			{
				// NOTE: I assume success immediately in this method.
				delayOperations_.Add(new DelayOperation(DelayOperation.OpCode.Remove, room));
				return true;
			}
			return false;
		}
	}

	public bool IsValidRoom(Room room)
	{
		return roomList_.Contains(room);
	}

	public Room GetRoom(int index)
	{
		if (index >= roomList_.Count)
		{
			return null;
		}
		else
		{
			return roomList_[index];
		}
	}

	internal void PreventFromChangingSize()
	{
		canChangeSize_ = false;
	}

	internal void AllowToChangeSize()
	{
		canChangeSize_ = true;

		// The operations are replayed in their recorded order, so an insert followed by a remove
		// of the same room leaves it absent.
		foreach (DelayOperation op in delayOperations_)
		{
			if (op.op == DelayOperation.OpCode.Insert)
			{
				roomList_.Add(op.room);
			}
			else if (op.op == DelayOperation.OpCode.Remove)
			{
				bool ret = roomList_.Remove(op.room);
			}
		}
		delayOperations_.Clear();
	}

	public struct DelayOperation
	{
		public OpCode op;
		public Room room;

		public DelayOperation(OpCode opcode, Room room)
		{
			this.op = opcode;
			this.room = room;
		}

		public enum OpCode
		{
			Insert = 0,
			Remove = 1
		}
	}
}

}
