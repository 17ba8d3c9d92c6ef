using System;
using System.Data;
using System.Windows.Forms;

namespace DistinctRows
{
    internal class DistinctRowBuilder
    {
        #region fields

        public DataSet TargetDataSet;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="DistinctRowBuilder"/> class.
        /// </summary>
        /// <param name="ds">The ds.</param>
        public DistinctRowBuilder(ref System.Data.DataSet ds)
        {
            // The builder keeps this reference, and every table it builds is added to that set.
            TargetDataSet = ds;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DistinctRowBuilder"/> class.
        /// </summary>
        public DistinctRowBuilder()
        {
            TargetDataSet = null;
        }

        #endregion

        #region pseudo private

        /// <summary>
        /// Check for equality of column values.
        /// </summary>
        /// <param name="oldObject">Original column value.</param>
        /// <param name="newObject">New column value.</param>
        /// <returns></returns>
        private bool ColumnValuesEqual(object oldObject, object newObject)
        {
            // DBNull values count as equal to each other and unequal to any real value.
            if (oldObject == System.DBNull.Value && newObject == System.DBNull.Value)
            {
                return true;
            }
            else if (oldObject == System.DBNull.Value || newObject == System.DBNull.Value)
            {
                return false;
            }
            else
            {
                return oldObject.Equals(newObject);
            }
        }

        #endregion

        #region pseudo public

        /// <summary>
        /// Gets the unique.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="dataTableResponses">The data table responses.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns></returns>
        public System.Data.DataTable BuildDistinct(string tableName, System.Data.DataTable dataTableResponses, string columnName)
        {
            System.Data.DataTable DataTable_UniqueValues = new DataTable(tableName);
            DataTable_UniqueValues.Columns.Add(columnName, dataTableResponses.Columns[columnName].DataType);
            object oValue = null;
            // An empty filter selects every row, sorted by the column, so equal values sit next to
            // each other; for example 3, 1, 3 becomes 1, 3, 3 and yields {1, 3}.
            System.Data.DataRow[] dataRows = dataTableResponses.Select("", columnName);
            for (int i = 0; i < dataRows.Length; i++)
            {
                System.Data.DataRow row = dataRows[i];
                // oValue is null only before the first row; DBNull is not null, so a DBNull value
                // is still kept once, like any other value.
                if (oValue == null || !ColumnValuesEqual(oValue, row[columnName]))
                {
                    oValue = row[columnName];
                    DataTable_UniqueValues.Rows.Add(new object[] { oValue }); // Add new unique value
                }
            }
            if (TargetDataSet != null)
            {
                // The DataSet throws if it already holds a table with the same name, so every call
                // needs its own tableName.
                TargetDataSet.Tables.Add(DataTable_UniqueValues);
            }
            return DataTable_UniqueValues;
        }
        #endregion
    }
}
