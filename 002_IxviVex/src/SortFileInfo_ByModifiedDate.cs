/*
 * Orders FileInfo objects oldest first by last write time in UTC. Null entries sort before any
 * file, and two nulls are equal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    internal class SortFileInfo_ByModifiedDate : IComparer<FileInfo>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(FileInfo x, FileInfo y)
        {
            int rValue;
            if (x == null && y == null)
            {
                rValue = 0;
            }
            else if (x != null && y == null)
            {
                rValue = 1;
            }
            else if (x == null)
            {
                rValue = -1;
            }
            else
            {
                // UTC keeps the order independent of local time-zone shifts. A file that does not
                // exist reports the earliest file time and so sorts first.
                DateTime ModifiedDate = x.LastWriteTimeUtc;
                rValue = ModifiedDate.CompareTo(y.LastWriteTimeUtc);
            }
            return rValue;
        }
    }
}
