/*
 * Orders list items by name using culture-sensitive string comparison.
 */
namespace IxviVex
{
    using System.Collections.Generic;

    internal class sortListItems : IComparer<ListItem>
    {
        public int Compare(ListItem x, ListItem y)
        {
            return x.Display.CompareTo(y.Display);
        }
    }
}
