/*
 * Orders field descriptors by DisplayName for use with a sort, using culture-sensitive
 * string.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    internal class SortFieldDescriptors : System.Collections.Generic.IComparer<Act.Framework.MutableEntities.MutableEntityFieldDescriptor>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(Act.Framework.MutableEntities.MutableEntityFieldDescriptor x, Act.Framework.MutableEntities.MutableEntityFieldDescriptor y)
        {
            // A null DisplayName on x throws, while a null DisplayName on y sorts y first.
            int rValue = x.DisplayName.CompareTo(y.DisplayName);
            return rValue;
        }
    }
}
