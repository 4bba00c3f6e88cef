using System;
using XRPC;

namespace DRADAVIO.Client
{

/// <summary>
/// Everything except data_ and remote_ is fixed at construction. Those two stay null until their
/// setters are called.
/// </summary>
sealed class RoomUser : IRoomUser
{
	private UInt64 userNo_;
	private string id_;
	private string nick_;
	private uint age_;
	private uint gender_;
	private string avatarId_;
	private uint roomWelrifenId_;
	private uint p2pWelrifenId_;
	private object data_;
	private IRemote remote_;

	public RoomUser(
		UInt64 userNo,
		string id,
		string nick,
		uint age,
		uint gender,
		uint roomWelrifenId,
		uint p2pWelrifenId,
		string avatarId)
	{
		userNo_ = userNo;
		id_ = id;
		nick_ = nick;
		age_ = age;
		gender_ = gender;
		roomWelrifenId_ = roomWelrifenId;
		p2pWelrifenId_ = p2pWelrifenId;
		avatarId_ = avatarId;
	}

	/**
	 * @brief Get 64bit User Number
	 * @return 64bit User Number
	 */
	public UInt64 GetUserNo()
	{
		return userNo_;
	}

	/**
	 * @brief Get User ID
	 * @return User ID
	 */
	public string GetId()
	{
		return id_;
	}

	/**
	 * @brief Get Nickname
	 * @return Nickname
	 */
	public string GetNick()
	{
		return nick_;
	}

	/**
	 * @brief Get age
	 * @return age
	 */
	public uint GetAge()
	{
		return age_;
	}

	/**
	 * @brief Get gender
	 * @return gender
	 */
	public uint GetGender()
	{
		return gender_;
	}

	/**
	 * @brief Get AvatarId
	 * @return AvatarId
	 */
	public string GetAvatarId()
	{
		return avatarId_;
	}

	/**
	 * @brief Get user data
	 * @return user data
	 */
	public object GetData()
	{
		return data_;
	}

	/**
	 * @brief set user data
	 * @return void
	 */
	public void SetData(object data)
	{
		data_ = data;
	}

	/**
	 * @brief room welrifen id
	 * @return room welrifen id
	 */
	public uint GetRoomWelrifenId()
	{
		return roomWelrifenId_;
	}

	/**
	 * @brief p2p welrifen id
	 * @return p2p welrifen id
	 */
	public uint GetP2pWelrifenId()
	{
		return p2pWelrifenId_;
	}

	/**
	 * @brief get remote
	 * @return remote
	 */
	public IRemote GetRemote()
	{
		return remote_;
	}

	/**
	 * @brief set remote
	 * @return void
	 */
	public void SetRemote(IRemote remote)
	{
		remote_ = remote;
	}
}

}
