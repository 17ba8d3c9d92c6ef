using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace FileOrdering
{
	/// <summary>
	/// Sorts files by last write time in UTC, oldest first. A null sorts before any file.
	/// </summary>
	internal class FileDateComparer : IComparer<FileInfo>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Compare(FileInfo x, FileInfo y)
		{
			int result;
			if (x != null && y == null)
			{
				result = 1;
			}
			else if (x == null && y != null)
			{
				result = -1;
			}
			else if (x == null && y == null)
			{
				result = 0;
			}
			else
			{
				// Both arguments are non-null here.
				result = x.LastWriteTimeUtc.CompareTo(y.LastWriteTimeUtc);
			}
			return result;
		}
	}
}
