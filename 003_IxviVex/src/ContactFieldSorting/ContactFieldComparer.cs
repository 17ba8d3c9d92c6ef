/*
 * Orders contact field descriptors by display name, with nulls placed first; Compare settles null
 * and identical pairs itself and passes the rest to CompareDisplayNames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Act.Framework.Contacts;
using System.Runtime.CompilerServices;

namespace ContactFieldSorting
{
    class ContactFieldComparer : IComparer<ContactFieldDescriptor>
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Compare(ContactFieldDescriptor c, ContactFieldDescriptor e)
			{
			int result;
			if (c == e)
				{
				result = 0;
				}
			else
				{
				if (c == null && e != null)
					{
					result = -1;
					}
				else
					{
						if (c != null && e == null)
							{
							result = 1;
							}
						else
							{
								result = CompareDisplayNames(c.DisplayName, e.DisplayName);
							}
					}
				}
			return result;
			}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareDisplayNames(object c, object e)
    	{
			// Both values are cast to string, so a non-string display name throws
			// InvalidCastException; String.CompareTo then gives a culture-sensitive order.
			return ((string)c).CompareTo((string)e);
		}
	}
}
