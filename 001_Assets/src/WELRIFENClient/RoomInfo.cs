/*
 * Holds one room's listing fields: ID, number, title, password flag, user counts, limits, states
 * and creation time. The constructor and Update write the same set of fields, so an existing
 * RoomInfo can be refreshed in place and keeps its identity. The attached user data is set only
 * through SetData and is never touched by the constructor or Update. The creation time is kept as
 * whole seconds since the Unix epoch and is only converted to a UTC DateTime when it is asked for.
 */
using System;

namespace DRADAVIO.Client
{

sealed class RoomInfo : IRoomInfo
{
	// Room ID
	private uint roomId_;

	// Room Number
	private uint roomNo_;

	// Room title
	private string title_;

	// Room with password or not
	private bool hasPassword_;

	// Current user count
	private uint curUsers_;

	// Current male user count
	private uint curMales_;

	// Current female user count
	private uint curFemales_;

	// Max user count
	private uint maxUsers_;

	// Room ROOMSTATE
	private ROOMSTATE roomState_;

	// Room GAMESTATE
	private GAMESTATE gameState_;

	// Room Creation Time
	private int creationTime_;

	// User data
	private object data_;

	public RoomInfo(
		uint roomId,
		uint roomNo,
		string title,
		bool hasPassword,
		uint curUsers,
		uint curMales,
		uint curFemales,
		uint maxUsers,
		ROOMSTATE roomState,
		GAMESTATE gameState,
		int creationTime)
	{
		roomId_ = roomId;
		roomNo_ = roomNo;
		title_ = title;
		hasPassword_ = hasPassword;
		curUsers_ = curUsers;
		curMales_ = curMales;
		curFemales_ = curFemales;
		maxUsers_ = maxUsers;
		roomState_ = roomState;
		gameState_ = gameState;
		creationTime_ = creationTime;
	}

	public uint GetRoomId()
	{
		return roomId_;
	}

	public uint GetRoomNo()
	{
		return roomNo_;
	}

	public string GetRoomTitle()
	{
		return title_;
	}

	public bool HasPassword()
	{
		return hasPassword_;
	}

	public uint GetCurUsers()
	{
		return curUsers_;
	}

	public uint GetMaleCount()
	{
		return curMales_;
	}

	public uint GetFemaleCount()
	{
		return curFemales_;
	}

	public uint GetMaxUsers()
	{
		return maxUsers_;
	}

	public ROOMSTATE GetRoomState()
	{
		return roomState_;
	}

	public GAMESTATE GetGameState()
	{
		return gameState_;
	}

	/// <summary>
	/// Converts seconds since the Unix epoch to a Windows file time: seconds times one million
	/// gives microseconds, the offset shifts the origin to the file-time epoch, and times ten gives
	/// 100-nanosecond ticks. For example, creationTime_ 60 gives 60,000,000 plus the offset
	/// microseconds, which is one minute after the Unix epoch in UTC.
	/// </summary>
	public DateTime GetCreationTime()
	{
		long offsetFromFileTime = 11644473600000000L; // this is time count from 1601 to 1970
		long ticksMicrosec = ((long)creationTime_) * 1000000L + offsetFromFileTime;
		long ticks100Nanosec = ticksMicrosec * 10L;
		DateTime ret = DateTime.FromFileTimeUtc(ticks100Nanosec);

		return ret;
	}

	public object GetData()
	{
		return data_;
	}

	/// <summary>
	/// The stored object stays attached across Update calls because Update leaves data_ unchanged.
	/// </summary>
	public void SetData(object data)
	{
		data_ = data;
	}

	public void Update(
		uint roomId,
		uint roomNo,
		string title,
		bool hasPassword,
		uint curUsers,
		uint curMales,
		uint curFemales,
		uint maxUsers,
		ROOMSTATE roomState,
		GAMESTATE gameState,
		int creationTime)
	{
		roomId_ = roomId;
		roomNo_ = roomNo;
		title_ = title;
		hasPassword_ = hasPassword;
		curUsers_ = curUsers;
		curMales_ = curMales;
		curFemales_ = curFemales;
		maxUsers_ = maxUsers;
		roomState_ = roomState;
		gameState_ = gameState;
		creationTime_ = creationTime;
	}
}

}
