/*
 * Pairs a display name with an arbitrary value for use in lists, and supplies comparers for
 * sorting items by name and for matching characters regardless of case. Equality and hashing of
 * ListItem rest on the name alone, so two items with the same name but different values are equal.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace IxviVex
{
    public class ListItem
    {
        public string _Name;
        public string Display { get { return _Name; } }

        public object _Value;
        /// <summary>
        /// Name, Display and ToString all return the same name field, and Val and Value both return
        /// the stored value.
        /// </summary>
        public string Name { get { return _Name; } }
        public object Val { get { return _Value; } }
        public object Value { get { return _Value; } }

        [SuppressMessage("Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase", Justification = "Val is globally private.")]
        public ListItem(string name, object val)
        {
            _Name = name; _Value = val;
        }

        public override string ToString()
        {
            return _Name;
        }

        /// <summary>
        /// The hash follows the display name, so two items equal by name land in the same hash
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return Display == null ? 0 : Display.GetHashCode();
        }

        /// <summary>
        /// Values are ignored, so ListItem("A", 1) equals ListItem("A", 2). Null and any object
        /// that is not a ListItem compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ListItem item = obj as ListItem;
            bool isEqualName = false;
            if (item == null)
                isEqualName = false;
            else
                isEqualName = (this.Display == item.Display);
            return isEqualName;
        }
    }

    class sortListItems : System.Collections.Generic.IComparer<ListItem>
    {
        /// <summary>
        /// Orders items by display name using string.CompareTo, which is culture-sensitive.
        /// </summary>
        public int Compare(ListItem x, ListItem y)
        {
            return ((string)x.Display).CompareTo(y.Display);
        }
    }

    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    class CaseInsenitiveComparer : System.Collections.Generic.IEqualityComparer<char>
    {
        /// <summary>
        /// Lowercases both characters before comparing, so 'A' and 'a' are equal; any exception
        /// yields false.
        /// </summary>
        public bool Equals(char x, char y)
        {
            try { return (char.ToLower(x) == char.ToLower(y)); }
            catch { return false; }
        }
        public int GetHashCode(char obj)
        {
            return base.GetHashCode();
        }
    }
}
