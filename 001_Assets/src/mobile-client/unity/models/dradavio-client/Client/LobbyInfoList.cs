/*
 * Builds a list of LobbyInfo records from rows of strings, one candidate per StrList. Only rows
 * whose value at index 12 is 2 or less are kept. Callers then read the list by position through At
 * and GetCount.
 */
using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
    internal sealed class LobbyInfoList : ILobbyInfoList
    {
        public LobbyInfoList(List<StrList> chnDateList)
        {
            var count = chnDateList.Count;
            for ( var i = 0; i < count; ++i ) {
                var strlist = chnDateList[i].strList;
                // Index 3*4, which is 12, is used only as this filter and is not stored. For
                // example, "2" is kept and "3" is skipped. Every row needs at least 13 entries,
                // and a non-numeric or out-of-range value in any converted column makes the
                // Convert call throw.
                if ( Convert.ToInt32(strlist[3*4]) <= 2 ) {
                    // Columns 0 to 11 map, in order, onto the LobbyInfo constructor's parameters.
                    var info = new LobbyInfo(
                            Convert.ToInt64(strlist[0]), 
                            Convert.ToInt64(strlist[1]), 
                            Convert.ToInt64(strlist[2]), 
                            strlist[3],  
                            Convert.ToUInt32(strlist[4]),  
                            strlist[5], 
                            Convert.ToUInt32(strlist[6]), 
                            strlist[7], 
                            Convert.ToUInt32(strlist[8]), 
                            Convert.ToUInt32(strlist[9]), 
                            Convert.ToUInt32(strlist[10]), 
                            Convert.ToUInt32(strlist[11])
                            );
                    lobbyInfoList_.Add(info);
                }
            }
        }

        public ILobbyInfo At(int index)
        {
            // Indices at or past the end return null. A negative index is not checked here, so the
            // List indexer throws.
            if( index >= lobbyInfoList_.Count)
            {
                return null;
            }
            return lobbyInfoList_[index];
        }

        public int GetCount()
        {
            return lobbyInfoList_.Count;
        }

        private List<LobbyInfo> lobbyInfoList_ = new List<LobbyInfo>();
    }

}
