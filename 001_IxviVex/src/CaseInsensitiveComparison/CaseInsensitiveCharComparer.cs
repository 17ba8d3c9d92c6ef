/*
 * Treats two characters as equal when their current-culture lowercase forms match.
 */
using System;
using System.Collections.Generic;

namespace CaseInsensitiveComparison
{
    internal class CaseInsensitiveCharComparer : System.Collections.Generic.IEqualityComparer<char>
    {
        public bool Equals(char cX, char cY)
        {
            try
            {
                // For example, 'Q' and 'q' both lower to 'q', giving true.
                return (char.ToLower(cX) == char.ToLower(cY));
            }
            catch { }
            return false;
        }
        public int GetHashCode(char c)
        {
            return base.GetHashCode();
        }
    }
}
