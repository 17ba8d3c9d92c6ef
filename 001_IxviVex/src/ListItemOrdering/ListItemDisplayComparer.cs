/*
 * Orders list items alphabetically by their Display text, which is the item's name, using
 * culture-sensitive string comparison.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security;
using System.Xml.Serialization;

namespace ListItemOrdering
{
    internal class ListItemDisplayComparer : System.Collections.Generic.IComparer<IxviVex.ListItem>
    {
        //Compares Display names
        public int Compare(IxviVex.ListItem a, IxviVex.ListItem b)
        {
            // Both a and a.Display must be non-null.
            int value = a.Display.CompareTo(b.Display);
            return value;
        }
    }
}
