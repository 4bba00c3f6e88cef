using System;
using System.Collections.Generic;

namespace DRADAVIO.Client
{
    // Utility class
    internal sealed class DRADAVIOUtils
    {
        /// <summary>
        /// Replaces aList's contents with the first count bytes. A null array leaves the list
        /// empty. count must not be larger than the array length.
        /// </summary>
        public static void ArrayToList(byte[] byteArray, int count, List<byte> aList)
        {
            aList.Clear();
            aList.Capacity = count;
            if (byteArray == null)
            {
                return;
            }
            for (uint i = 0; i < count; ++i)
            {
                aList.Add(byteArray[i]);
            }
        }

        public static string MakeStringNonNull(string canBeNull)
        {
            // Convert a null string into an empty string, which will not be null.
            if (canBeNull == null)
                return string.Empty;

            return canBeNull;
        }
    }
}
