/*
 * Orders database field descriptors by display name, or by column name when the first descriptor's
 * display name is null or empty.
 */
namespace App.Sorting.DbFields
{
    using Act.Framework.ComponentModel;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class DbFieldComparer : IComparer<DBFieldDescriptor>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(DBFieldDescriptor c, DBFieldDescriptor e)
        {
            // Only c is tested here: if c lacks a display name, both sides compare by ColumnName
            // and e's display name is ignored.
            if (string.IsNullOrEmpty(c.DisplayName))
            {
                return c.ColumnName.CompareTo(e.ColumnName);
            }
            return c.DisplayName.CompareTo(e.DisplayName);
        }
    }
}
