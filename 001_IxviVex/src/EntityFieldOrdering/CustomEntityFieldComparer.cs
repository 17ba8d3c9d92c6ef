/*
 * Orders custom entity field descriptors alphabetically by display name, using the current
 * culture's ordering.
 */
namespace EntityFieldOrdering
{
    using Act.Framework.CustomEntities;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class CustomEntityFieldComparer : IComparer<CustomEntityFieldDescriptor>
    {
        /// <summary>
        /// A non-null string compares greater than null, so an e with a null display name sorts
        /// before c.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(CustomEntityFieldDescriptor c, CustomEntityFieldDescriptor e) => 
            c.DisplayName.CompareTo(e.DisplayName);
    }
}
