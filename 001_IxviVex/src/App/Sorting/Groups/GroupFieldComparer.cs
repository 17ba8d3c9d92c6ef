/*
 * Sorts group field descriptors by their display names using culture-sensitive string comparison.
 */
namespace App.Sorting.Groups
{
    using Act.Framework.Groups;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class GroupFieldComparer : IComparer<GroupFieldDescriptor>
    {
        /// <summary>
        /// Equal names return zero, so duplicates may end up in either order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(GroupFieldDescriptor c, GroupFieldDescriptor e) => 
            c.DisplayName.CompareTo(e.DisplayName);
    }
}
