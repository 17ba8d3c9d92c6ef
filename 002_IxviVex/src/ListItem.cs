/*
 * Pairs a name with an arbitrary value. Display, Name and ToString all return the name, while Val
 * and Value both return the value.
 */
namespace IxviVex
{
    using System.Windows.Forms;

    public class ListItem
    {
        public string _Name;
        public object _Value;

        public string Display { get => _Name; }
        public string Name { get => _Name; }
        public object Val { get => _Value; }

        public object Value { get => _Value; }

        public override string ToString()
        {
            return _Name;
        }

        public override int GetHashCode()
        {
            return Display?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Equality looks only at names, matching GetHashCode, so items with the same name but
        /// different values count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ListItem li = obj as ListItem;
            if (li == null) return false;
            return Display == li.Display;
        }
    }
}
