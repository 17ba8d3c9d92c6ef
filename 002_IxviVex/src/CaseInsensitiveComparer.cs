/*
 * Compares characters for equality without regard to case by lowering both with char.ToLower,
 * which uses the current culture, before comparing them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    internal class CaseInsensitiveComparer : IEqualityComparer<char>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(char x, char y)
        {
            bool result;
            try
            {
                // 'A' and 'a' both lower to 'a', so they count as equal; any exception from the
                // lowering is turned into false.
                result = (char.ToLower(x) == char.ToLower(y));
            }
            catch
            {
                result = false;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(char obj)
        {
            int hashCode = base.GetHashCode();
            return hashCode;
        }
    }
}
