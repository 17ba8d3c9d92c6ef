/*
 * Turns delimited text from a file or stream into a single-table DataSet, reads typed values back
 * out of DataRow cells with fallbacks, and writes DataTable, DataRow and DataGridView contents out
 * as delimited text. The file-based ProcessFile overloads check the path, open a read-only
 * FileStream and pass it to the stream overload, which does all the parsing through
 * TextFieldParser. The reading helpers take rows from such a table and turn text cells into dates,
 * numbers, booleans or trimmed strings. Failures come back as an ErrorInfo out string, a null or
 * default return, or a message box shown only when the process is interactive. All members are
 * static and share no state.
 */
#nullable disable
using IxviVex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace IxviVex
{
    public class ParseTextToDataSet
    {
        /// <summary>
        /// Picks the delimiter from the file name and hands the work to the char-delimiter
        /// overload. If the lowercased name ends with the suffix returned by the string lookup,
        /// fields are split on tab; otherwise they are split on comma.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataSet ProcessFile(
          string FILENAME,
          string TABLENAME,
          bool CONTAINSHEADERROW,
          out string ErrorInfo)
        {
            char DELIMITER = ',';
            if (FILENAME.ToLower().EndsWith(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)8912)))
                DELIMITER = '\t';
            return ProcessFile(FILENAME, TABLENAME, DELIMITER, CONTAINSHEADERROW, out ErrorInfo);
        }

        /// <summary>
        /// Returns null with an empty ErrorInfo when the file does not exist, so ErrorInfo alone
        /// cannot tell a missing file from other failures. Parsing errors are caught inside the
        /// stream overload and come back through ErrorInfo. This method's own catch handles errors
        /// from opening the file: they are shown in a message box only when interactive, and
        /// ErrorInfo stays empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataSet ProcessFile(
          string FILENAME,
          string TABLENAME,
          char DELIMITER,
          bool CONTAINSHEADERROW,
          out string ErrorInfo)
        {
            ErrorInfo = string.Empty;
            if (!File.Exists(FILENAME))
                return (DataSet)null;
            try
            {
                FileStream fileStream = new FileStream(FILENAME, FileMode.Open, FileAccess.Read);
                DataSet dataSet = ProcessFile((Stream)fileStream, TABLENAME, DELIMITER, CONTAINSHEADERROW, out ErrorInfo);
                // Errors while closing are swallowed so that an already-built DataSet is still
                // returned.
                try
                {
                    fileStream.Close();
                }
                catch
                {
                }
                return dataSet;
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive)
                    MessageBox.Show(ex.Message, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)8924), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return (DataSet)null;
        }

        /// <summary>
        /// Core parser behind every ProcessFile path. The first record decides how many columns the
        /// table has, and every later record is added through Rows.Add(object[]). A record with
        /// more fields than columns throws, so the whole call returns null with the message in
        /// ErrorInfo; a shorter record leaves its trailing cells at their defaults. An empty stream
        /// yields no first record, reading its Length throws, and the result is likewise null with
        /// the exception message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataSet ProcessFile(
          System.IO.Stream INPUTSTREAM,
          string TABLENAME,
          char DELIMITER,
          bool CONTAINSHEADERROW,
          out string ErrorInfo)
        {
            ErrorInfo = string.Empty;
            try
            {
                Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(INPUTSTREAM);
                parser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                parser.SetDelimiters(DELIMITER.ToString());
                DataSet dataSet = new DataSet(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)8976));
                dataSet.Tables.Add(TABLENAME);
                string[] fields = parser.ReadFields();
                // With a header row, the first record supplies the column names and is not stored
                // as data; without one, it becomes the first data row.
                if (CONTAINSHEADERROW)
                {
                    for (int index = 0; index < fields.Length; index++)
                    {
                        string heading = fields[index];
                        string columnName = heading;
                        int suffix = 1;
                        // Duplicate headings are renamed by formatting the heading with a counter
                        // that starts at 1 and climbs until the name is unused. For headings A, A,
                        // A: the second becomes the formatted name of A and 1; the third tries 1,
                        // finds it taken, and uses 2.
                        while (dataSet.Tables[0].Columns.Contains(columnName))
                            columnName = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)8988), (object)heading, (object)suffix++);
                        // The column type is resolved by name from a looked-up string, so every
                        // column gets that same type.
                        dataSet.Tables[0].Columns.Add(columnName, Type.GetType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9006)));
                    }
                }
                else
                {
                    // Generated names come from formatting a 1-based counter, so the first column
                    // uses 1, the second 2, and so on.
                    int columnNumber = 1;
                    for (int index = 0; index < fields.Length; index++)
                    {
                        string columnName = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9036), (object)columnNumber++);
                        dataSet.Tables[0].Columns.Add(columnName, Type.GetType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9058)));
                    }
                    // The first record fits exactly, because one column was just created for each
                    // of its fields.
                    dataSet.Tables[0].Rows.Add((object[])fields);
                }
                // Remaining records are appended one at a time until the parser reports end of
                // data.
                while (!parser.EndOfData)
                {
                    fields = parser.ReadFields();
                    dataSet.Tables[0].Rows.Add((object[])fields);
                }
                parser.Close();
                return dataSet;
            }
            catch (Exception ex)
            {
                ErrorInfo = ex.Message;
                return (DataSet)null;
            }
        }

        /// <summary>
        /// Behaves like the comma path of ProcessFile, except that an error opening the stream is
        /// not caught here and propagates to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataSet ProcessCSVFile(
          string FILENAME,
          string TABLENAME,
          bool CONTAINSHEADERROW,
          out string ErrorInfo)
        {
            ErrorInfo = string.Empty;
            if (!File.Exists(FILENAME))
                return (DataSet)null;
            FileStream fileStream = new FileStream(FILENAME, FileMode.Open, FileAccess.Read);
            return ProcessFile((Stream)fileStream, TABLENAME, ',', CONTAINSHEADERROW, out ErrorInfo);
        }

        /// <summary>
        /// Variant that always treats the first record as headings and takes its delimiter from a
        /// looked-up string rather than a parameter. Duplicate headings get the same counter-based
        /// renaming as ProcessFile. Any exception, including one from an empty stream, yields null
        /// with the message in errorInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataSet ProcessCSVFile(Stream inputStream, string tableName, out string errorInfo)
        {
            errorInfo = string.Empty;
            try
            {
                Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(inputStream);
                parser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                parser.SetDelimiters(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9088));
                DataSet dataSet = new DataSet(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9094));
                dataSet.Tables.Add(tableName);
                string[] fields = parser.ReadFields();
                for (int index = 0; index < fields.Length; index++)
                {
                    string heading = fields[index];
                    string columnName = heading;
                    int suffix = 1;
                    while (dataSet.Tables[0].Columns.Contains(columnName))
                        columnName = string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9112), (object)heading, (object)suffix++);
                    dataSet.Tables[0].Columns.Add(columnName, Type.GetType(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9130)));
                }
                while (!parser.EndOfData)
                {
                    fields = parser.ReadFields();
                    dataSet.Tables[0].Rows.Add((object[])fields);
                }
                parser.Close();
                return dataSet;
            }
            catch (Exception ex)
            {
                errorInfo = ex.Message;
                return (DataSet)null;
            }
        }

        /// <summary>
        /// Non-nullable form that maps a missing or unparsable value to DateTime.MinValue, so
        /// callers must compare against MinValue to detect that no date was found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime ReadData_Date(DataRow row, string columnName)
        {
            DateTime? date = ParseTextToDataSet.ReadData_Date(row, columnName, new DateTime?());
            if (!date.HasValue)
                return DateTime.MinValue;
            return date.Value;
        }

        /// <summary>
        /// Nullable form that returns null when the column is absent or its value cannot be read as
        /// a date.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime? ReadData_DateN(DataRow row, string columnName) => ParseTextToDataSet.ReadData_Date(row, columnName, new DateTime?());

        /// <summary>
        /// Tries three readings in order: a stored DateTime is returned as is, a double is treated
        /// as an OLE Automation date (45000.5 becomes noon of that day), and anything else is
        /// parsed from its text with the current culture. An empty cell holds DBNull, whose text is
        /// empty, so TryParse fails and defaultvalue comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime? ReadData_Date(
          DataRow row,
          string columnName,
          DateTime? defaultvalue)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object obj = row[columnName];
                if (obj.GetType() == typeof(DateTime))
                    return new DateTime?((DateTime)obj);
                if (obj is double)
                    return new DateTime?(DateTime.FromOADate((double)obj));
                DateTime result;
                if (DateTime.TryParse(obj.ToString(), out result))
                    return new DateTime?(result);
            }
            return defaultvalue;
        }

        /// <summary>
        /// Uses the same order as the other overload, but text must match dateformat exactly under
        /// a culture created from a looked-up name with user overrides on, and the parsed time is
        /// taken as local. The format applies only to cells that are neither DateTime nor double.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime? ReadData_Date(
          DataRow row,
          string columnName,
          string dateformat,
          DateTime? defaultvalue)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object obj = row[columnName];
                if (obj.GetType() == typeof(DateTime))
                    return new DateTime?((DateTime)obj);
                if (obj is double)
                    return new DateTime?(DateTime.FromOADate((double)obj));
                DateTime result;
                IFormatProvider provider = (IFormatProvider) new CultureInfo(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9160), true);
                if (DateTime.TryParseExact(obj.ToString(), dateformat, provider, DateTimeStyles.AssumeLocal, out result))
                    return new DateTime?(result);
            }
            return defaultvalue;
        }

        /// <summary>
        /// Returns a boxed int directly and otherwise parses the cell text with int.TryParse. A
        /// missing column, a DBNull cell, or text such as "12.5" or "1,000" yields null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int? ReadData_Int(DataRow row, string columnName)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object obj = row[columnName];
                if (obj.GetType() != typeof(int))
                {
                    int num;
                    if (int.TryParse(obj.ToString(), out num))
                        return new int?(num);
                }
                else
                    return new int?((int)obj);
            }
            return new int?();
        }

        /// <summary>
        /// Unsigned counterpart: a negative value such as "-3" fails to parse and gives null, as
        /// does any value beyond the uint range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint? ReadData_UInt(DataRow row, string columnName)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object obj = row[columnName];
                if (obj.GetType() != typeof(uint))
                {
                    uint num;
                    if (uint.TryParse(obj.ToString(), out num))
                        return new uint?(num);
                }
                else
                    return new uint?((uint)obj);
            }
            return new uint?();
        }

        /// <summary>
        /// Non-nullable int reader that falls back to defaultvalue, instead of null, for a missing
        /// column or unparsable text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ReadData_Int(DataRow row, string columnName, int defaultvalue)
        {
            if (!row.Table.Columns.Contains(columnName))
                return defaultvalue;
            object obj = row[columnName];
            if (obj.GetType() == typeof(int))
                return (int)obj;
            int num;
            if (int.TryParse(obj.ToString(), out num))
                return num;
            return defaultvalue;
        }

        /// <summary>
        /// Shortcut that uses zero as the fallback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Decimal ReadData_Decimal(DataRow row, string columnName) => ParseTextToDataSet.ReadData_Decimal(row, columnName, Decimal.Zero);

        /// <summary>
        /// Removes every occurrence of a looked-up substring, then parses the rest with
        /// NumberStyles.Currency in the current culture. That accepts the culture's currency
        /// symbol, thousands separators and parentheses for negatives. Any failure, including a
        /// null argument, gives zero rather than an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Decimal currencytodecimal(string currencyvalue)
        {
            Decimal num;
            try
            {
                currencyvalue = currencyvalue.Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9174), "");
                num = Decimal.Parse(currencyvalue, NumberStyles.Currency, (IFormatProvider)NumberFormatInfo.CurrentInfo);
            }
            catch
            {
                num = Decimal.Zero;
            }
            return num;
        }

        /// <summary>
        /// Decimal cells are returned unchanged. Text starting with a looked-up prefix goes through
        /// currencytodecimal, whose failures give zero rather than defaultvalue. Other text has a
        /// looked-up substring removed before Decimal.TryParse, and defaultvalue is used when that
        /// fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Decimal ReadData_Decimal(DataRow row, string columnName, Decimal defaultvalue)
        {
            if (!row.Table.Columns.Contains(columnName))
                return defaultvalue;
            object obj = row[columnName];
            if (obj.GetType() == typeof(Decimal))
                return (Decimal)obj;
            string str = obj.ToString();
            if (str.StartsWith(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9180)))
                return ParseTextToDataSet.currencytodecimal(str.Trim());
            Decimal num2;
            if (Decimal.TryParse(str.Replace(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9186), ""), out num2))
                return num2;
            return defaultvalue;
        }

        /// <summary>
        /// Returns the trimmed text of the cell, or an empty string when the column is missing or
        /// anything throws; a DBNull cell also gives an empty string because its text is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadData_String(DataRow row, string columnName)
        {
            try
            {
                if (row.Table.Columns.Contains(columnName))
                {
                    object obj = row[columnName];
                    if (obj != null)
                        return obj.ToString().Trim();
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Index-based variant with no exception guard: an index at or past the column count gives
        /// an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadData_String(DataRow row, int columnIndex)
        {
            if (columnIndex < row.Table.Columns.Count)
                return row[columnIndex].ToString().Trim();
            return string.Empty;
        }

        /// <summary>
        /// Looks the cell up by position and converts its trimmed text with currencytodecimal; any
        /// exception from the lookup is swallowed and zero is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Decimal ReadData_Currency(DataRow row, int columnIndex)
        {
            try
            {
                if (columnIndex <= row.Table.Columns.Count)
                {
                    object obj = row[columnIndex];
                    if (obj != null)
                        return ParseTextToDataSet.currencytodecimal(obj.ToString().Trim());
                }
            }
            catch
            {
            }
            return Decimal.Zero;
        }

        /// <summary>
        /// Name-based currency reader: a missing column yields zero, and otherwise the trimmed text
        /// goes to currencytodecimal, which itself returns zero on bad input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Decimal ReadData_Currency(DataRow row, string columnName)
        {
            if (!row.Table.Columns.Contains(columnName))
                return Decimal.Zero;
            object obj = row[columnName];
            return ParseTextToDataSet.currencytodecimal(obj.ToString().Trim());
        }

        /// <summary>
        /// Reads the trimmed cell text and returns the parsed value when it is a bool literal.
        /// Otherwise the result is true only when the text exactly matches one of the six looked-up
        /// strings, compared case-sensitively. A missing column gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ReadData_Bool(DataRow row, string columnName)
        {
            List<string> strings = new List<string>()
            {
                eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9192),
                eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9202),
                eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9212),
                eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9218),
                eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9224),
                eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9234)
            };
            if (!row.Table.Columns.Contains(columnName))
                return false;
            bool result = false;
            string str = ParseTextToDataSet.ReadData_String(row, columnName);
            // bool.TryParse ignores case and surrounding whitespace, so "TRUE" and " false " are
            // settled here before the list is consulted.
            if (!bool.TryParse(str.ToString(), out result))
                return strings.Contains(str);
            return result;
        }

        /// <summary>
        /// Builds the whole text in memory: a heading line from each column's HeaderText, then one
        /// line per grid row, skipping any column whose Name equals a looked-up string. Values go
        /// through a looked-up format with a separator argument that is empty only for the column
        /// at the last index. The file is overwritten, and any error is shown in a message box only
        /// when interactive; otherwise it is dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void exportDataGridView2CSV(DataGridView dgv, string filename)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                for (int index = 0; index < dgv.Columns.Count; index++)
                {
                    DataGridViewColumn column = dgv.Columns[index];
                    if (column.Name != eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9240))
                        stringBuilder.Append(string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9258), (object)column.HeaderText, (object)(index != dgv.Columns.Count - 1 ? eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9278) : "")));
                }
                stringBuilder.Append(Environment.NewLine);
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    for (int index1 = 0; index1 < dgv.Columns.Count; index1++)
                    {
                        if (dgv.Columns[index1].Name != eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9284))
                            stringBuilder.Append(string.Format(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9302), row.Cells[index1].Value, (object)(index1 != dgv.Columns.Count - 1 ? eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9322) : "")));
                    }
                    stringBuilder.Append(Environment.NewLine);
                }
                StreamWriter streamWriter = new StreamWriter(filename);
                streamWriter.Write(stringBuilder.ToString());
                streamWriter.Close();
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive)
                    MessageBox.Show(ex.Message, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9328), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Writes the table to EXPORT_FILENAME, overwriting it, with an optional heading line of
        /// column names. Each value goes through a looked-up format, and the first character of
        /// each assembled line is dropped before the line is added. Exceptions are not caught here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void exportDataTable2CSV(DataTable TABLE, string EXPORT_FILENAME, bool INCLUDEHEADINGS)
        {
            StringBuilder b1 = new StringBuilder();
            StringBuilder stringBuilder = new StringBuilder();
            if (INCLUDEHEADINGS)
            {
                foreach (DataColumn column in TABLE.Columns)
                    stringBuilder.AppendFormat(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9380), (object)column.ColumnName);
                b1.AppendLine(stringBuilder.ToString().Substring(1));
            }
            foreach (DataRow row in TABLE.Rows)
            {
                stringBuilder = new StringBuilder();
                foreach (DataColumn dataColumn in TABLE.Columns)
                    stringBuilder.AppendFormat(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9396), row[dataColumn]);
                b1.AppendLine(stringBuilder.ToString().Substring(1));
            }
            StreamWriter streamWriter = new StreamWriter(EXPORT_FILENAME);
            streamWriter.Write(b1.ToString());
            streamWriter.Close();
        }

        /// <summary>
        /// Appends one row to filename and writes a heading line of column names first only when
        /// the file does not yet exist, so repeated calls build one file with a single heading.
        /// Each line is built as in exportDataTable2CSV: the format is applied per value and the
        /// first character is dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void exportDataRow2CSV(DataRow r, string filename)
        {
            StringBuilder b1 = new StringBuilder();
            StringBuilder stringBuilder;
            // The existence check happens before the writer opens the file; the append-mode
            // StreamWriter creates the file when it is absent.
            bool file = !File.Exists(filename);
            if (file)
            {
                stringBuilder = new StringBuilder();
                foreach (DataColumn column in r.Table.Columns)
                    stringBuilder.AppendFormat(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9412), (object)column.ColumnName);
                b1.AppendLine(stringBuilder.ToString().Substring(1));
            }
            stringBuilder = new StringBuilder();
            foreach (DataColumn column in r.Table.Columns)
                stringBuilder.AppendFormat(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9428), r[column]);
            b1.AppendLine(stringBuilder.ToString().Substring(1));
            StreamWriter streamWriter = new StreamWriter(filename, true);
            streamWriter.Write(b1.ToString());
            streamWriter.Close();
        }

        /// <summary>
        /// Returns the row's values as one line without writing anything, built the same way as the
        /// export methods; exportDataHeadings2CSV builds the matching heading line from the same
        /// columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExportDataRow2CSV(DataRow r)
        {
            StringBuilder stringBuilder1 = new StringBuilder();
            foreach (DataColumn column in r.Table.Columns)
                stringBuilder1.AppendFormat(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9444), r[column]);
            return stringBuilder1.ToString().Substring(1);
        }

        /// <summary>
        /// Returns the column names of the row's table as one line, in column order, using the same
        /// format-then-drop-first-character scheme.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string exportDataHeadings2CSV(DataRow r)
        {
            StringBuilder stringBuilder1 = new StringBuilder();
            foreach (DataColumn column in r.Table.Columns)
                stringBuilder1.AppendFormat(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9460), (object)column.ColumnName);
            return stringBuilder1.ToString().Substring(1);
        }

        /// <summary>
        /// Works like exportDataRow2CSV, but the caller supplies the delimiter, which is passed to
        /// the looked-up format as the second argument for each name and value. The heading line is
        /// still written only when the file is new.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void exportDataRow(
          DataRow r,
          string filename,
          char delimiter)
        {
            StringBuilder stringBuilder1 = new StringBuilder();
            StringBuilder stringBuilder;
            bool file = !File.Exists(filename);
            if (file)
            {
                stringBuilder = new StringBuilder();
                foreach (DataColumn column in r.Table.Columns)
                    stringBuilder.AppendFormat(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9476), (object)column.ColumnName, (object)delimiter);
                stringBuilder1.AppendLine(stringBuilder.ToString().Substring(1));
            }
            stringBuilder = new StringBuilder();
            foreach (DataColumn column in r.Table.Columns)
                stringBuilder.AppendFormat(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9496), r[column], (object)delimiter);
            stringBuilder1.AppendLine(stringBuilder.ToString().Substring(1));
            StreamWriter streamWriter = new StreamWriter(filename, true);
            streamWriter.Write(stringBuilder1.ToString());
            streamWriter.Close();
        }

        /// <summary>
        /// Reads a delimited file into Country objects, passing the second field of each record
        /// parsed as an integer and the first field as text to the Country constructor. A missing
        /// file returns an empty list with an empty ErrorInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Country> ProcessCountryCodeCSVFile(string FILENAME, out string ErrorInfo)
        {
            ErrorInfo = string.Empty;
            List<Country> countryList = new List<Country>();
            if (File.Exists(FILENAME))
            {
                try
                {
                    FileStream fileStream = new FileStream(FILENAME, FileMode.Open, FileAccess.Read);
                    // Parser errors are caught here: the message goes to ErrorInfo and the list is
                    // replaced with an empty one, so partial results are not returned. Errors
                    // opening the file fall to the outer catch, which shows a message box only
                    // when interactive and returns the still-empty list.
                    try
                    {
                        Microsoft.VisualBasic.FileIO.TextFieldParser textFieldParser = new Microsoft.VisualBasic.FileIO.TextFieldParser((Stream)fileStream);
                        textFieldParser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                        textFieldParser.SetDelimiters(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9516));
                        while (!textFieldParser.EndOfData)
                        {
                            string[] fields = textFieldParser.ReadFields();
                            // A record whose second field is missing or not an integer throws here
                            // and is skipped silently, so one bad line does not stop the rest.
                            try
                            {
                                countryList.Add(new Country(int.Parse(fields[1]), fields[0]));
                            }
                            catch
                            {
                            }
                        }
                        textFieldParser.Close();
                    }
                    catch (Exception ex)
                    {
                        ErrorInfo = ex.Message;
                        countryList = new List<Country>();
                    }
                }
                catch (Exception ex)
                {
                    if (Environment.UserInteractive)
                        MessageBox.Show(ex.Message, eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.e6ehhpDAp((int)9522), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            return countryList;
        }
    }
}
