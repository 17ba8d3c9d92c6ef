namespace IxviVex
{
    /// <summary>
    ///   Provides information about ListItem
    /// </summary>
    public class ListItem
    {
        /// <summary>
        /// Public fields, so changing _Name also changes Display, Name and equality.
        /// </summary>
        public string _Name;
        public object _Value;

        #region properties

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string Display
        {
            get { return _Name; }
        }

        /// <summary>
        /// Gets the item name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Gets the Value of ListItem.
        /// </summary>
        /// <value>The value.</value>
        public object Val
        {
            // Val and Value return the same field.
            get { return _Value; }
        }

        /// <summary>
        /// Gets the Value of ListItem.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get { return _Value; }
        }

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ListItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="val">The val.</param>
        public ListItem(string name, object val)
        {
            _Name = name;
            _Value = val;
        }
        #endregion

        /// <summary>
        /// See <see cref="Display"/>.
        /// </summary>
        /// <returns></returns>
        public override string ToString() { return _Name; }

        /// <summary>
        /// See .NET help.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() { return Display == null ? 0 : Display.GetHashCode(); }

        /// <summary>
        /// See .NET help.
        /// </summary>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            ListItem li2 = obj as ListItem;
            if (li2 == null) { return false; }
            // Equality uses the display text only and ignores Value, so two items with the same
            // name but different values count as equal in Contains, Remove and IndexOf.
            return (this.Display == li2.Display);
        }
    }
}
