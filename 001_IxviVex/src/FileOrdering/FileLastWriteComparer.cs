/*
 * Orders files by last write time, oldest first, with null entries placed before any file.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace FileOrdering
{
    internal class FileLastWriteComparer : System.Collections.Generic.IComparer<System.IO.FileInfo>
    {
        public int Compare(System.IO.FileInfo objX, System.IO.FileInfo objY)
        {
            //Handle nulls coming in
            if (objX == null && objY == null) return 0;

            if (objX != null && objY == null) return 1;

            if (objX == null && objY != null) return (-1);

            DateTime dtX = objX.LastWriteTimeUtc;

            // Comparing UTC values keeps the order independent of local time-zone and
            // daylight-saving conversion.
            int iResult = dtX.CompareTo(objY.LastWriteTimeUtc);

            return iResult;
        }//End Compare
    }
}
