/*
 * Holds one lobby's descriptive record: game and channel identifiers, lobby id, name and type,
 * server address and port, and user and room counts. All of these are fixed at construction and
 * read back through ILobbyInfo getters. The one mutable slot is an object that a caller can attach
 * with SetData and read with GetData.
 */
using System;

namespace DRADAVIO.Client
{
    internal sealed class LobbyInfo : ILobbyInfo
    {
        /// <summary>
        /// Arguments are stored as given without validation. A null name or a current user count
        /// above the maximum passes through unchanged.
        /// </summary>
        public LobbyInfo(Int64 gameGroupId, Int64 gameNo, Int64 channelGroupId, string channelGroupName, uint lobbyId, string lobbyName, uint lobbyType, string address, uint port, uint maxUserCount, uint curUserCount, uint curRoomCount)
        {
            gameGroupId_ = gameGroupId;
            gameNo_ = gameNo;
            channelGroupId_ = channelGroupId;
            channelGroupName_ = channelGroupName;
            lobbyId_ = lobbyId;
            lobbyName_ = lobbyName;
            lobbyType_ = lobbyType;
            address_ = address;
            port_ = port;
            maxUserCount_ = maxUserCount;
            curUserCount_ = curUserCount;
            curRoomCount_ = curRoomCount;
            // No data is attached until SetData is called, so GetData returns null before then.
            data_ = null;
        }

        public Int64 GetGameGroupId()
        {
            return gameGroupId_;
        }

        public Int64 GetGameNo()
        {
            return gameNo_;
        }

        public uint GetLobbyType()
        {
            return lobbyType_;
        }

        /// <summary>
        /// The room and user counts are the values given at construction, and nothing in this class
        /// refreshes them afterwards.
        /// </summary>
        public uint GetCurrentRoomCount()
        {
            return curRoomCount_;
        }

        public uint GetLobbyID()
        {
            return lobbyId_;
        }

        public string GetLobbyName()
        {
            return lobbyName_;
        }

        public Int64 GetChannelGroupId()
        {
            return channelGroupId_;
        }

        public string GetChannelGroupName()
        {
            return channelGroupName_;
        }

        public uint GetCurUserCount()
        {
            return curUserCount_;
        }

        public uint GetMaxUserCount()
        {
            return maxUserCount_;
        }

        public void SetData(object data)
        {
            // Each call replaces any earlier value. This class stores only the reference and never
            // reads the object itself.
            data_ = data;
        }

        public object GetData()
        {
            return data_;
        }

        public string GetIp()
        {
            // Each call runs the stored address through the WELRIFEN socket utility again.
            // GetAddress returns the same address without conversion.
            return WELRIFEN.SocketUtilities.CreateIPAddressStringByAddress(address_);
        }

        public string GetAddress()
        {
            return address_;
        }

        public uint GetPort()
        {
            return port_;
        }

        private Int64 gameGroupId_;
        private Int64 gameNo_;
        private Int64 channelGroupId_;
        private string channelGroupName_;
        private uint lobbyId_;
        private string lobbyName_;
        private uint lobbyType_;
        private string address_;
        private uint port_;
        private uint maxUserCount_;
        private uint curUserCount_;
        private uint curRoomCount_;
        private object data_;
    }
}
