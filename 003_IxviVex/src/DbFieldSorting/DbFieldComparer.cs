/*
 * Non-generic comparer that orders DB field descriptors by display name, placing null items ahead
 * of any non-null one.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using Act.Framework.ComponentModel;
using System.Runtime.CompilerServices;

namespace DbFieldSorting
{
    class DbFieldComparer : IComparer
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		int IComparer.Compare(object c, object e)
    	{
			int result;
			if (c == e)
			{
				result = 0;
			}
			else if (c == null && e != null)
			{
				result = -1;
			}
			else if (c != null && e == null)
			{
				result = 1;
			}
			else
			{
				// These casts throw InvalidCastException when either item is not a
				// DBFieldDescriptor, for example when a list of mixed types is sorted.
				DBFieldDescriptor o = (DBFieldDescriptor)c;
				DBFieldDescriptor r = (DBFieldDescriptor)e;
				result = o.DisplayName.CompareTo(r.DisplayName);
			}
			return result;
		}
	}
}
