/*
 * Keeps the client's lobbies in an ordered list and allows changes to that list to be held back.
 * Between PreventFromChangingSize and AllowToChangeSize, InsertLobby and RemoveLobby record
 * DelayOperation entries instead of editing the list. AllowToChangeSize then replays those entries
 * in the order they were called. During the hold, At, GetCount, GetLobby and IsValidLobby see only
 * the changes already applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DRADAVIO.Client
{
    internal sealed class LobbyList : ILobbyList
    {
        public struct DelayOperation
        {
            public enum OpCode
            {
                Insert,
                Remove
            }

            public DelayOperation(OpCode opcode, Lobby lobby)
            {
                op = opcode;
                this.lobby = lobby;
            }

            public OpCode op;
            public Lobby  lobby;
        }

        public LobbyList()
        {
        }

        public ILobby At(int index)
        {
            if (index >= lobbyList_.Count)
            {
                return null;
            }
            return lobbyList_[index];
        }

        public int GetCount()
        {
            return lobbyList_.Count;
        }

        public void InsertLobby(Lobby lobby)
        {
            if (canChangeSize_)
            {
                // Add does not check for duplicates, so inserting the same lobby twice lists it
                // twice.
                lobbyList_.Add(lobby);
            }
            else
            {
                delayOperations_.Add(new DelayOperation(DelayOperation.OpCode.Insert, lobby));
            }
        }

        public bool RemoveLobby(Lobby lobby)
        {
            if (canChangeSize_)
            {
                return lobbyList_.Remove(lobby);
            }
            else
            {
                // During a hold, true only means the lobby is in the list right now. A lobby whose
                // insert is still queued returns false. Removing the same lobby twice queues two
                // removes, and the second one finds nothing when replayed.
                if (lobbyList_.Contains(lobby))
                {
                    delayOperations_.Add(new DelayOperation(DelayOperation.OpCode.Remove, lobby));
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsValidLobby(ILobby lobby)
        {
            return lobbyList_.Contains(lobby);
        }

        public Lobby GetLobby(int index)
        {
            // Like At, this returns null past the end. The cast holds because InsertLobby accepts
            // only Lobby.
            return (index >= lobbyList_.Count) ? null : (Lobby)lobbyList_[index];
        }

        internal void PreventFromChangingSize()
        {
            // This is a flag, not a counter, so a single AllowToChangeSize call ends any number of
            // nested holds.
            canChangeSize_ = false;
        }

        internal void AllowToChangeSize()
        {
            canChangeSize_ = true;

            foreach (var op in delayOperations_)
            {
                switch (op.op)
                {
                    case DelayOperation.OpCode.Insert:
                        lobbyList_.Add(op.lobby);
                        break;
                    case DelayOperation.OpCode.Remove:
                        // Remove drops only the first matching entry.
                        var successful = lobbyList_.Remove(op.lobby); // ignore result
                        break;
                }
            }
            delayOperations_.Clear();
        }

        private List<ILobby> lobbyList_ = new List<ILobby>();
        private Collection<DelayOperation> delayOperations_ = new Collection<DelayOperation>();
        private bool canChangeSize_ = true;
    }
}
