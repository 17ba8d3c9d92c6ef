/*
 * Orders entity field descriptors alphabetically by display name with the culture-sensitive
 * string.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Act.Framework.MutableEntities;

namespace EntityFieldOrdering
{
    internal class FieldDisplayNameComparer : System.Collections.Generic.IComparer<MutableEntityFieldDescriptor>
    {
        /// <summary>
        /// to sort alphabetically
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(MutableEntityFieldDescriptor x, MutableEntityFieldDescriptor y)
        {
            // x and x.DisplayName must be non-null; a null y.DisplayName makes x compare greater,
            // so y sorts first.
            int value = x.DisplayName.CompareTo(y.DisplayName);
            return value;
        }
    }
}
