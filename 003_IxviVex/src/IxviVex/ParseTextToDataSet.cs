/*
 * Reads delimited text into a DataSet holding one table of string columns, reads typed values back
 * out of DataRow cells, and writes tables, rows and grids as quoted delimited text. The
 * filename-based import overloads open a read-only FileStream and pass it to the stream overload.
 * That overload uses TextFieldParser to turn the first line into column names or a first data row,
 * then adds each later line as a row. The ReadData_ helpers take a row and a column name or a
 * 1-based index, and fall back to a default when the column is absent or its text does not parse;
 * ReadData_Decimal and both ReadData_Currency overloads share currencytodecimal. The export
 * methods build their text in a StringBuilder, most of them prefixing each field with a separator
 * and cutting the first character of each line, and the file-based row exports append to the file
 * and write a heading line only when the file does not exist yet.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using Microsoft.VisualBasic.FileIO;

namespace IxviVex
{

    /// <summary>
    /// Holds only static methods and no fields, so calls share no state with each other.
    /// </summary>
    public class ParseTextToDataSet
    {
        /// <summary>
        /// Method to import Delimited text file to dataset
        /// </summary>
        /// <param name="FILENAME">Import text file name with full path</param>
        /// <returns></returns>
        public static System.Data.DataSet ProcessFile(string FILENAME, string TABLENAME, bool CONTAINSHEADERROW, out string ErrorInfo)
        {
            // A name ending in .txt is compared after lowercasing, so .TXT also counts, and is
            // read as tab-separated; every other name, including .csv, is read as comma-separated.
            char DELIMITER = ',';
            if (FILENAME.ToLower().EndsWith(".txt"))
                DELIMITER = '\t';
            return ProcessFile(FILENAME, TABLENAME, DELIMITER, CONTAINSHEADERROW, out ErrorInfo);
        }
        /// <summary>
        /// Returns null with an empty ErrorInfo when the file does not exist. Otherwise ErrorInfo
        /// is whatever the stream overload set, because the out parameter is passed straight
        /// through.
        /// </summary>
        public static System.Data.DataSet ProcessFile(string FILENAME, string TABLENAME, char DELIMITER, bool CONTAINSHEADERROW, out string ErrorInfo)
        {
            ErrorInfo = string.Empty;
            if (File.Exists(FILENAME))
            {
                try
                {
                    // The stream is opened read-only and closed after parsing. A failure while
                    // opening it lands in the catch below rather than in ErrorInfo.
                    System.IO.FileStream fs = new FileStream(FILENAME, FileMode.Open, FileAccess.Read);
                    if (fs != null)
                    {
                        System.Data.DataSet ds = ProcessFile((Stream)fs, TABLENAME, DELIMITER, CONTAINSHEADERROW, out ErrorInfo);
                        try
                        {
                            // A failure while closing is ignored, so the DataSet that was already
                            // parsed is still returned.
                            fs.Close();
                        }
                        catch { }
                        return ds;
                    }
                }
                catch (Exception ex)
                {
                    // The error is shown in a message box only when the process runs in
                    // user-interactive mode. Either way the method falls through to return null,
                    // with ErrorInfo still empty.
                    if (System.Environment.UserInteractive)
                        System.Windows.Forms.MessageBox.Show(ex.Message, "Process Import file", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return null;
        }
        /// <summary>
        /// Parses the stream with the given single-character delimiter into a DataSet named MyData,
        /// holding one table named TABLENAME. Any exception, including one caused by a bad line, is
        /// caught and reported through ErrorInfo with a null result, so callers must check for
        /// null.
        /// </summary>
        public static System.Data.DataSet ProcessFile(System.IO.Stream INPUTSTREAM, string TABLENAME, char DELIMITER, bool CONTAINSHEADERROW, out string ErrorInfo)
        {
            ErrorInfo = string.Empty;
            try
            {
                System.Data.DataSet ds = null;
                System.Collections.IEnumerator rowEnum = null;
                string[] heading1 = null;
                string value = "", h = "";// value is the row value, h is the header for each column
                int idx, j = 0;

                // TextFieldParser handles quoted fields, so a delimiter inside double quotes stays
                // part of the field.
                Microsoft.VisualBasic.FileIO.TextFieldParser csv = new TextFieldParser(INPUTSTREAM);
                csv.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                csv.SetDelimiters(new string[] { DELIMITER.ToString() });
                ds = new System.Data.DataSet("MyData");
                ds.Tables.Add(TABLENAME);
                // The first line is read before branching on CONTAINSHEADERROW. For an empty
                // stream ReadFields returns null, so the use of heading1 below throws and the
                // method returns null with the exception message.
                heading1 = csv.ReadFields();
                //Find list of columns from first line - column headings
                if (CONTAINSHEADERROW)
                {
                    for (idx = 0; idx < heading1.Length; idx++)
                    {
                        value = heading1[idx];
                        h = value;
                        j = 1;
                        // Duplicate headings get a numeric suffix. For headings Name, Name, Name,
                        // the third heading tries Name, then Name1, and settles on Name2, so the
                        // columns become Name, Name1 and Name2. The counter restarts at 1 for each
                        // heading.
                        while (ds.Tables[0].Columns.Contains(h))
                        {
                            h = string.Format("{0}{1}", value, j++);
                        }
                        // Every column is typed as string, so the ReadData_ helpers see text
                        // rather than typed values in tables built here.
                        ds.Tables[0].Columns.Add(h, System.Type.GetType("System.String"));
                    }
                }
                else
                {
                    // Without a header row, columns are named Column1 up to ColumnN, where N is
                    // the field count of the first line, and that line is then kept as the first
                    // data row.
                    j = 1;
                    rowEnum = heading1.GetEnumerator();
                    while (rowEnum.MoveNext())
                    {
                        value = (string)rowEnum.Current;
                        ds.Tables[0].Columns.Add(string.Format("Column{0}", j++), System.Type.GetType("System.String"));
                    }
                    ds.Tables[0].Rows.Add(heading1);

                }
                // Each remaining line becomes one row. A line with fewer fields than columns
                // leaves the remaining cells as DBNull. A line with more fields makes Rows.Add
                // throw, which ends the import with a null result.
                while (!csv.EndOfData)
                {
                    heading1 = (string[])csv.ReadFields();
                    ds.Tables[0].Rows.Add((object[])heading1);
                }
                csv.Close();
                return ds;
            }
            catch (Exception ex)
            {
                ErrorInfo = ex.Message;
                return null;
            }

           
        }

        /// <summary>
        /// Method to import a CSV file into a dataset using the Microsoft.VisualBasic libraries/assemblies
        /// </summary>
        /// <param name="FILENAME">Path+filename of CSV file to import</param>
        /// <returns>DataSet containing csv data with a single table</returns>
        public static System.Data.DataSet ProcessCSVFile(string FILENAME, string TABLENAME, bool CONTAINSHEADERROW, out string ErrorInfo)
        {
            // Always splits on commas. An exception while opening the file is not caught here and
            // reaches the caller, while parse errors still come back through ErrorInfo from the
            // stream overload.
            ErrorInfo = string.Empty;
            if (File.Exists(FILENAME))
            {
                System.IO.FileStream fs = new FileStream(FILENAME, FileMode.Open, FileAccess.Read);
                if (fs != null)
                {
                    System.Data.DataSet ds = ProcessFile((Stream)fs, TABLENAME, ',', CONTAINSHEADERROW, out ErrorInfo);
                    fs.Close();
                    return ds;
                }
            }
            return null;
        }
        /// <summary>
        /// Parses like the stream ProcessFile overload with a comma delimiter, except that the
        /// first line always supplies the column names and the DataSet is named MyCSVData.
        /// </summary>
        public static System.Data.DataSet ProcessCSVFile(Stream inputStream,string tableName, out string errorInfo)
        {
            errorInfo = string.Empty;
            try
            {
                System.Data.DataSet ds = null;
                string[] heading1 = null;

                Microsoft.VisualBasic.FileIO.TextFieldParser csv = new TextFieldParser(inputStream);
                csv.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                csv.SetDelimiters(new string[] { "," });
                ds = new System.Data.DataSet("MyCSVData");
                ds.Tables.Add(tableName);

                heading1 = csv.ReadFields();
                //Find list of columns from first line - column headings
                for (int idx = 0; idx < heading1.Length; idx++)
                {
                    string value = heading1[idx];
                    string h = value;
                    int j = 1;
                    // Duplicate headings are suffixed the same way as in ProcessFile, so A, A
                    // becomes A and A1.
                    while (ds.Tables[0].Columns.Contains(h))
                    {
                        h = string.Format("{0}{1}", value, j++);
                    }
                    ds.Tables[0].Columns.Add(h, System.Type.GetType("System.String"));
                }

                // Lines follow the same rules as in ProcessFile: extra fields make the add throw,
                // and the catch returns null with the message.
                while (!csv.EndOfData)
                {
                    heading1 = (string[])csv.ReadFields();
                    ds.Tables[0].Rows.Add((object[])heading1);
                }
                csv.Close();
                return ds;
            }
            catch (Exception ex)
            {
                errorInfo = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Read the value of the column in the row. returns DateTime.MinValue if the row does not contain the column or it contains a value that is not a system.datetime
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static System.DateTime ReadData_Date(System.Data.DataRow row, string columnName)
        {
            // A null result from the three-argument overload, meaning a missing column or an
            // unreadable value, becomes DateTime.MinValue.
            System.Nullable<DateTime> pd = ReadData_Date(row, columnName, null);
            return (pd==null ? System.DateTime.MinValue : pd.Value);
        }
        /// <summary>
        /// Returns null, not DateTime.MinValue, when nothing can be read.
        /// </summary>
        public static System.Nullable<System.DateTime> ReadData_DateN(System.Data.DataRow row, string columnName)
        {
            return ReadData_Date(row, columnName, null);
        }
        /// <summary>
        /// Tries three readings in order. A stored DateTime is returned as it is, a double is read
        /// as an OLE Automation date through DateTime.FromOADate, and anything else has its text
        /// parsed by DateTime.TryParse under the current culture. Tables from ProcessFile hold only
        /// strings, so only the text branch applies to them. A DBNull cell gives empty text, which
        /// fails to parse and yields defaultvalue.
        /// </summary>
        public static System.Nullable<System.DateTime> ReadData_Date(System.Data.DataRow row, string columnName, System.Nullable<System.DateTime> defaultvalue)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object o= row[columnName];
                if (o.GetType() == typeof(DateTime))
                    return (DateTime)o;
                if (o is double)
                    return DateTime.FromOADate((double)o);
                else
                {
                    System.DateTime value;
                    if (System.DateTime.TryParse(o.ToString(), out value))
                        return value;
                }
            }
            return defaultvalue;
        }
        /// <summary>
        /// Follows the same order as the overload above, but the text must match dateformat
        /// exactly. It is read with the en-AU culture for month names and separators, and a value
        /// without an offset is taken as local time.
        /// </summary>
        public static System.Nullable<System.DateTime> ReadData_Date(System.Data.DataRow row, string columnName, string dateformat, System.Nullable<System.DateTime> defaultvalue)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object o = row[columnName];
                if (o.GetType() == typeof(DateTime))
                    return (DateTime)o;
                if (o is double)
                    return DateTime.FromOADate((double)o);
                else
                {
                    System.DateTime value;
                    IFormatProvider f = new  System.Globalization.CultureInfo("en-AU", true);
                    if (System.DateTime.TryParseExact(o.ToString(),dateformat,f,System.Globalization.DateTimeStyles.AssumeLocal,out value))
                        return value;
                }
            }
            return defaultvalue;
        }

        /// <summary>
        /// Read the value of the column in the row. returns Nullable<int> if the row does not contain the column or it contains a value that is not an int
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static System.Nullable<int> ReadData_Int(System.Data.DataRow row, string columnName)
        {
            // A stored Int32 is returned directly; anything else goes through int.TryParse on its
            // text. So "42" gives 42, while "42.0", "1,000", an empty cell or a number beyond
            // Int32 range gives null.
            if (row.Table.Columns.Contains(columnName))
            {
                object o = row[columnName];
                if (o.GetType() == typeof(System.Int32))
                    return (int)o;
                else
                {
                    int value;
                    if (int.TryParse(o.ToString(), out value))
                        return value;
                }
            }
            return new Nullable<int>();
        }
        /// <summary>
        /// Unlike ReadData_Int, a negative value gives null, because uint.TryParse rejects negative
        /// numbers.
        /// </summary>
        public static System.Nullable<uint> ReadData_UInt(System.Data.DataRow row, string columnName)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object o = row[columnName];
                // A non-negative Int32 is unboxed as int and then converted to uint. Negative
                // values fall through to text parsing, which yields no value.
                if (o.GetType() == typeof(System.Int32) && (int)o >= 0)
                    return (uint)(int)o;
                else
                {
                    uint value;
                    if (uint.TryParse(o.ToString(), out value))
                        return value;
                }
            }
            return new Nullable<uint>();
        }
        /// <summary>
        /// Read the value of the column in the row. returns deffaultvalue if the row does not contain the column or it contains a value that is not an int
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <param name="defaultvalue">value return if value in cell is not a number</param>
        /// <returns>Contetns of cell or default value (if any)</returns>
        public static int ReadData_Int(System.Data.DataRow row, string columnName, int defaultvalue)
        {
            object o = new object();
            // Parses the same way as the nullable ReadData_Int, returning defaultvalue wherever
            // that overload returns null.
            if (row.Table.Columns.Contains(columnName))
            {
                o = row[columnName];
                if (o.GetType() == typeof(System.Int32))
                    return (int)o;
                else
                {
                    int value;
                    if (int.TryParse(o.ToString(), out value))
                        return value;
                }
            }
            return defaultvalue;
        }

        /// <summary>
        /// Returns 0 when the column is missing or its value does not parse.
        /// </summary>
        public static decimal ReadData_Decimal(System.Data.DataRow row, string columnName)
        {
            return ReadData_Decimal(row, columnName, 0);
        }
        /// <summary>
        /// Removes every pound sign, then parses with NumberStyles.Currency under the current
        /// culture. That style accepts the culture's currency symbol, thousands separators, a
        /// decimal point and parentheses for negatives, so under a culture whose symbol is $,
        /// "$1,234.50" gives 1234.50 and "(5.00)" gives -5. Any failure, including a null argument,
        /// is caught and gives 0, so a real zero and unreadable text look the same.
        /// </summary>
        public static decimal currencytodecimal(string currencyvalue)
        {
            decimal returnvalue;
            try
            {
                currencyvalue = currencyvalue.Replace("£", "");
                returnvalue = decimal.Parse(currencyvalue, System.Globalization.NumberStyles.Currency);
            }
            catch
            {
                returnvalue = 0;
            }
            return returnvalue;
        }
        /// <summary>
        /// Read the value of the column in the row. returns default value if the row does not contain the column or it contains a value that is not an int
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <param name="defaultvalue"></param>
        /// <returns></returns>
        public static decimal ReadData_Decimal(System.Data.DataRow row, string columnName, decimal defaultvalue)
        {
            decimal returnvalue;
            object o;
            string s;
            // A stored decimal is returned as it is. Text starting with $ goes through
            // currencytodecimal and so gives 0, not defaultvalue, when it does not parse. Other
            // text has every comma removed before decimal.TryParse under the current culture, so
            // "1,234.5" becomes 1234.5.
            if (row.Table.Columns.Contains(columnName))
            {
                o = row[columnName];
                if (o.GetType() == typeof(System.Decimal))
                    return (decimal)o;
                s = o.ToString();
                if (s.StartsWith("$"))
                {
                    returnvalue = currencytodecimal(s.Trim());
                    return returnvalue;
                }
                else
                {
                    decimal value;
                    if (System.Decimal.TryParse(s.Replace(",", ""), out value))
                        return value;
                }
            }
            return defaultvalue;
        }
        /// <summary>
        /// Read the value of the column in the row. returns string.empty if the row does not contain the column or it contains a value that is not an string
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static string ReadData_String(System.Data.DataRow row, string columnName)
        {
            try
            {
                // Any exception is swallowed, so the caller gets an empty string both for a
                // missing column and for a failure while reading.
                bool col = row.Table.Columns.Contains(columnName);
                if (col)
                {
                    object o = row[columnName];
                    // A DBNull cell has empty text, so it also yields an empty string. Other
                    // values come back as their text with surrounding whitespace trimmed.
                    if (o != null)
                        return o.ToString().Trim();
                }
            }
            catch { }
            return string.Empty;
        }
        /// <summary>
        /// Read the value of the column in the row. returns string.empty if the row does not contain the column or it contains a value that is not an string
        /// columnIndex is 1 based column number
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public static string ReadData_String(System.Data.DataRow row, int columnIndex)
        {
            // row[int] is 0-based, so the 1-based columnIndex is shifted down by one. An index
            // below 1 throws IndexOutOfRangeException. Nothing here catches it.
            bool col = (columnIndex <= row.Table.Columns.Count);
            object o;
            if (col)
            {
                o = row[columnIndex - 1];
                if (o != null)
                    return o.ToString().Trim();
            }
            // An index above the column count also yields an empty string.
            return string.Empty;
        }
        /// <summary>
        /// Uses the same 1-based index as ReadData_String, but here the try block turns an index
        /// below 1 into decimal.Zero instead of an exception.
        /// </summary>
        public static decimal ReadData_Currency(System.Data.DataRow row, int columnIndex)
        {
            bool col = (columnIndex <= row.Table.Columns.Count);
            object o;
            string s;
            try
            {
                if (col)
                {
                    o = row[columnIndex - 1];
                    if (o != null)
                    {
                        s = o.ToString().Trim();
                        return currencytodecimal(s);
                    }
                }
            }
            catch { }
            return decimal.Zero;
        }
        /// <summary>
        /// Trimmed cell text goes to currencytodecimal, so a missing column, an empty or DBNull
        /// cell and unreadable text all give decimal.Zero.
        /// </summary>
        public static decimal ReadData_Currency(System.Data.DataRow row, string columnName)
        {
            bool col = row.Table.Columns.Contains(columnName);
            object o;
            string s;
            if (col)
            {
                o = row[columnName];
                s = o.ToString().Trim();
                return currencytodecimal(s);
            }
            else
                return decimal.Zero;

        }
        /// <summary>
        /// Read the value of the column in the row. returns false if the row does not contain the column or it contains a value that is not a recognised true value
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static bool ReadData_Bool(System.Data.DataRow row, string columnName)
        {
            // A missing column or any exception yields false.
            try
            {
                bool col = row.Table.Columns.Contains(columnName);
                if (col)
                {
                    var val = ReadData_String(row, columnName);
                    bool b;
                    // bool.TryParse accepts True or False in any letter case. Other trimmed text
                    // is matched exactly and case-sensitively against the fixed list, so "1", "y"
                    // and "ok" give true, while "Y", "No" or an empty cell give false.
                    if (!System.Boolean.TryParse(val.ToString(), out b))
                        return new List<string> {"1", "true", "yes", "checked", "ok", "y"}.Contains(val);
                    else
                        return b;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Writes the grid's header texts and cell values as a comma-separated file, leaving out
        /// any column named ETA_STATUS from both the heading and every row. Fields are
        /// double-quoted, and a line break ends every line, including the last.
        /// </summary>
        public static void exportDataGridView2CSV(System.Windows.Forms.DataGridView dgv, string filename)
        {
            try
            {
                //export gridview to .csv file
                StringBuilder strbld = new StringBuilder();
                for (int i = 0; i < dgv.Columns.Count; i++)
                {
                    System.Windows.Forms.DataGridViewColumn col = dgv.Columns[i];
                    //Skip the ETA column
                    if (col.Name!="ETA_STATUS")
                        strbld.Append(string.Format("\"{0}\"{1}", col.HeaderText, (i == dgv.Columns.Count - 1 ? "" : ",")));
                }
                strbld.Append(Environment.NewLine); //Adding End Of Line (EOL),
                foreach (System.Windows.Forms.DataGridViewRow dr in dgv.Rows)
                {
                    for (int i = 0; i < dgv.Columns.Count; i++)
                    {
                        // Cell values are converted with Convert.ToString, which gives empty text
                        // for null, and embedded double quotes are doubled, so He said "hi" is
                        // written as "He said ""hi""".
                        if (dgv.Columns[i].Name != "ETA_STATUS")
                            strbld.Append(string.Format("\"{0}\"{1}", Convert.ToString(dr.Cells[i].Value).Replace("\"", "\"\""), (i == dgv.Columns.Count - 1 ? "" : ",")));
                    }
                    strbld.Append(Environment.NewLine);//Adding End Of Line (EOL),5
                }


                // A StreamWriter given only a path overwrites any existing file. Errors here or
                // above are shown in a message box only in user-interactive mode and are never
                // thrown to the caller.
                StreamWriter OBJstreamWriter = new System.IO.StreamWriter(filename);
                OBJstreamWriter.Write(strbld.ToString());
                OBJstreamWriter.Close();//close
            }
            catch (Exception ex)
            {
                if (System.Environment.UserInteractive)
                    System.Windows.Forms.MessageBox.Show(ex.Message, "Export to csv", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Writes the whole table as quoted comma-separated text, overwriting the file, and catches
        /// no exceptions. A table with no columns leaves an empty line builder, so Substring(1)
        /// throws.
        /// </summary>
        public static void exportDataTable2CSV(System.Data.DataTable TABLE, string EXPORT_FILENAME, bool INCLUDEHEADINGS)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            System.IO.StreamWriter OBJstreamWriter = null;
            bool headers = INCLUDEHEADINGS;
            if (headers)
            {
                foreach (DataColumn col in TABLE.Columns)
                    sb2.AppendFormat(",\"{0}\"", col.ColumnName);
                sb.AppendLine(sb2.ToString().Substring(1));
            }
            foreach (DataRow dr in TABLE.Rows)
            {
                sb2 = new StringBuilder();
                // Values use the cell's ToString, so DBNull becomes empty text and numbers follow
                // the current culture. Double quotes inside a value are doubled.
                foreach (DataColumn col in TABLE.Columns)
                    sb2.AppendFormat(",\"{0}\"", dr[col].ToString().Replace("\"", "\"\""));
                sb.AppendLine(sb2.ToString().Substring(1));
            }
            OBJstreamWriter = new System.IO.StreamWriter(EXPORT_FILENAME);
            OBJstreamWriter.Write(sb.ToString());
            OBJstreamWriter.Close();
        }
        /// <summary>
        /// Appends one row to a comma-separated file. A heading line from the row's table is
        /// written first only when the file does not exist yet, so repeated calls build one file
        /// with a single heading. The existence check runs before the writer opens in append mode,
        /// which creates the file when needed.
        /// </summary>
        public static void exportDataRow2CSV(DataRow r, string filename)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = null;
            System.IO.StreamWriter OBJstreamWriter = null;
            if (!File.Exists(filename))
            {
                sb2 = new StringBuilder();
                foreach (DataColumn col in r.Table.Columns)
                    sb2.AppendFormat(",\"{0}\"", col.ColumnName);
                sb.AppendLine(sb2.ToString().Substring(1));
            }
            sb2 = new StringBuilder();
            foreach (DataColumn col in r.Table.Columns)
                sb2.AppendFormat(",\"{0}\"", r[col].ToString().Replace("\"", "\"\""));
            sb.AppendLine(sb2.ToString().Substring(1));
            OBJstreamWriter = new System.IO.StreamWriter(filename, true);
            OBJstreamWriter.Write(sb.ToString());
            OBJstreamWriter.Close();
        }
        /// <summary>
        /// Returns the same quoted, comma-separated line that exportDataRow2CSV writes for a row,
        /// without a trailing line break.
        /// </summary>
        public static String ExportDataRow2CSV(System.Data.DataRow r)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataColumn col in r.Table.Columns)
                sb.AppendFormat(",\"{0}\"", r[col].ToString().Replace("\"", "\"\""));
            return sb.ToString().Substring(1);
        }
        /// <summary>
        /// Column names are written without quotes or quote doubling, unlike the quoted output of
        /// the other exports.
        /// </summary>
        public static String exportDataHeadings2CSV(System.Data.DataRow r)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataColumn col in r.Table.Columns)
                sb.AppendFormat(",{0}", col.ColumnName);
            // Each name is prefixed with a comma, and Substring(1) removes the leading one.
            return sb.ToString().Substring(1);
        }
        /// <summary>
        /// Writes the table with a caller-chosen delimiter, quoting every heading and value, and
        /// overwrites the file.
        /// </summary>
        public static void exportDataTable(System.Data.DataTable dt, string filename, char delimiter, bool removeRTF)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            System.IO.StreamWriter OBJstreamWriter = null;

            foreach (DataColumn dc in dt.Columns)
                sb2.AppendFormat("{1}\"{0}\"", dc.ColumnName, delimiter);
            // Here the delimiter precedes each field, so Substring(1) removes the leading
            // delimiter from every line.
            sb.AppendLine(sb2.ToString().Substring(1));

            foreach (DataRow dr in dt.Rows)
            {
                sb2 = new StringBuilder();
                foreach (DataColumn dc in dt.Columns)
                {
                    var dv = dr[dc].ToString();
                    var v = dv;
                    // With removeRTF, each value first goes through
                    // ActClass2.remove_RichTextFormating. Then every occurrence of the delimiter,
                    // and of a double quote followed by an asterisk, is removed before the usual
                    // quote doubling.
                    if (removeRTF)
                    {
                        v = ActClass2.remove_RichTextFormating(v);
                        v = v.Replace(delimiter.ToString(), "").Replace("\"*", "");
                    }
                    sb2.AppendFormat("{1}\"{0}\"", v.Replace("\"", "\"\""), delimiter);
                }
                sb.AppendLine(sb2.ToString().Substring(1));
            }
            OBJstreamWriter = new System.IO.StreamWriter(filename);
            OBJstreamWriter.Write(sb.ToString());
            OBJstreamWriter.Close();
        }
        /// <summary>
        /// Delimiter-parameter counterpart of exportDataRow2CSV: appends one quoted row and writes
        /// a quoted heading line only when the file does not exist yet.
        /// </summary>
        public static void exportDataRow(System.Data.DataRow r, string filename, char delimiter)
        {
            StringBuilder sb = new StringBuilder(), sb2;
            System.IO.StreamWriter OBJstreamWriter = null;

            if (!File.Exists(filename))
            {
                sb2 = new StringBuilder();
                foreach (DataColumn dc in r.Table.Columns)
                    sb2.AppendFormat("{1}\"{0}\"", dc.ColumnName, delimiter);
                sb.AppendLine(sb2.ToString().Substring(1));
            }
            
            sb2 = new StringBuilder();
            foreach (DataColumn dc in r.Table.Columns)
                sb2.AppendFormat("{1}\"{0}\"", r[dc].ToString().Replace("\"", "\"\""), delimiter);
            sb.AppendLine(sb2.ToString().Substring(1));
 
            OBJstreamWriter = new System.IO.StreamWriter(filename, true);
            OBJstreamWriter.Write(sb.ToString());
            OBJstreamWriter.Close();
        }
        /// <summary>
        /// Tab-separated shortcut for exportDataTable that passes removeRTF through.
        /// </summary>
        public static void exportDataTable2TXT(System.Data.DataTable dt, string filename, bool removeRTF)
        {
            exportDataTable(dt, filename, '\t', removeRTF);
        }
        /// <summary>
        /// Leaves rich-text removal off.
        /// </summary>
        public static void exportDataTable2TXT(System.Data.DataTable dt, string filename)
        {
            exportDataTable(dt,filename,'\t',false);
        }
        /// <summary>
        /// Reads a comma-separated file into a list of Country values, each built from the line's
        /// second field parsed as an integer and its first field. It has no header handling. The
        /// result is an empty list, never null, when the file is missing or reading fails.
        /// </summary>
        public static System.Collections.Generic.List<Country> ProcessCountryCodeCSVFile(string FILENAME, out string ErrorInfo)
        {
            ErrorInfo = string.Empty;
            System.Collections.Generic.List<Country> countries = new List<Country>();
            if (File.Exists(FILENAME))
            {
                try
                {
                    System.IO.FileStream fs = new FileStream(FILENAME, FileMode.Open, FileAccess.Read);
                    if (fs != null)
                    {
                        try
                        {
                            Microsoft.VisualBasic.FileIO.TextFieldParser csv = new TextFieldParser(fs);
                            csv.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                            csv.SetDelimiters(new string[] { "," });
                            while (!csv.EndOfData)
                            {
                                string[] ss = csv.ReadFields();
                                // A line whose second field is missing or not an integer, such as
                                // a heading line with text in that position, is skipped by this
                                // catch.
                                try
                                {
                                    countries.Add(new Country(int.Parse(ss[1]), ss[0]));
                                }
                                catch { }
                            }
                            csv.Close();
                        }
                        catch (Exception ex)
                        {
                            // An error from the parser itself discards the countries read so far.
                            // The caller therefore gets either every parsable line or an empty
                            // list with ErrorInfo set.
                            ErrorInfo = ex.Message;
                            countries = new List<Country>();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors while opening the file are shown only in user-interactive mode, leave
                    // ErrorInfo empty and return the empty list.
                    if (System.Environment.UserInteractive)
                        System.Windows.Forms.MessageBox.Show(ex.Message, "Import country codes", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return countries;
        }
    }
}
