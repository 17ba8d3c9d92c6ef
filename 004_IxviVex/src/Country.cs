/*
 * Holds a country's numeric code and name for display, orders field descriptors by display name,
 * and builds a one-column table of distinct values from a DataTable column. Country formats both
 * parts as "Name (Code)". DataSetHelper sorts source rows by the chosen column, keeps each value
 * that differs from the one before it, and adds the result to the DataSet it was built with.
 */
using System;

namespace IxviVex
{
    public class Country
    {
        private int countryCode;
        public int CountryCode { get { return countryCode; } }
        private string name;
        public string Name { get { return name; } }
        /// <summary>
        /// Gives the same text as ToString: for name "Canada" and code 1 it yields "Canada (1)".
        /// </summary>
        public string Display { get { return String.Format("{0} ({1})", Name, CountryCode.ToString()); } }

        #region Constructors
        /// <summary>
        /// Internal, so countries can only be created by code in this assembly.
        /// </summary>
        internal Country(int countryCode, string name)
        {
            this.countryCode = 1;
            this.countryCode  = countryCode;
            this.name = name;
        }
        #endregion

        #region Methods

        public override string ToString()
        {
            return String.Format("{0} ({1})", Name, CountryCode.ToString());
        }

        #endregion
    }

    class SortFieldDescriptors : System.Collections.Generic.IComparer<Act.Framework.MutableEntities.MutableEntityFieldDescriptor>
    {
        /// <summary>
        /// Orders descriptors alphabetically by their DisplayName, cast to string.
        /// </summary>
        public int Compare(Act.Framework.MutableEntities.MutableEntityFieldDescriptor x, Act.Framework.MutableEntities.MutableEntityFieldDescriptor y)
        {
            return ((string)x.DisplayName).CompareTo((string)y.DisplayName);
        }
    }


    class DataSetHelper
    {
        public System.Data.DataSet ds;

        public DataSetHelper(ref System.Data.DataSet _DataSet)
        {
            ds = _DataSet;
        }

        /// <summary>
        /// Lets a run of DBNull cells in the sorted column count as one value rather than being
        /// split.
        /// </summary>
        private bool ColumnEqual(object _A, object _B)
        {
            if (_A == DBNull.Value && _B == DBNull.Value)  //  both are DBNull.Value
                return true;
            if (_A == DBNull.Value || _B == DBNull.Value)  //  only one is DBNull.Value
                return false;
            return (_A.Equals(_B));  //  value type standard comparison
        }

        /// <summary>
        /// Selecting with an empty filter and the column as sort order puts equal values side by
        /// side, so comparing each row only to the last kept value is enough. For example, source
        /// values B, A, B, A sort to A, A, B, B and yield rows A and B.
        /// </summary>
        public System.Data.DataTable SelectDistinctValues(string _ResultTableName, System.Data.DataTable _SourceTable, string _FilterColumnName)
        {
            System.Data.DataTable dt = new System.Data.DataTable(_ResultTableName);
            dt.Columns.Add(_FilterColumnName, _SourceTable.Columns[_FilterColumnName].DataType);

            object LastValue = null;
            foreach (System.Data.DataRow dr in _SourceTable.Select("", _FilterColumnName))
            {
                bool notEqual;
                // LastValue is null only before the first row, because DBNull.Value is not null,
                // so the first row is always kept.
                if (LastValue == null)
                    notEqual = true;
                else
                    notEqual = !ColumnEqual(LastValue, dr[_FilterColumnName]);
                if (notEqual)
                {
                    LastValue = dr[_FilterColumnName];
                    dt.Rows.Add(new object[] { LastValue });
                }
            }
            // Without a DataSet, the table is only returned.
            if (ds != null) ds.Tables.Add(dt);
            return dt;
        }
    }
}
