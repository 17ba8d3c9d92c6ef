/*
 * Keeps connection details for a SQL Server database and turns data rows into typed values. One
 * value is encoded with a fixed key and written to a file whose path comes from the host's install
 * path and current database; LoadSettings reads it back into DatabaseName. CreateConnection builds
 * a SqlConnection from ServerName, databaseName, an explicit string or the host framework's
 * current host and database, and GetDataTable uses it to fill one named table. The static helpers
 * read a column by name or index and fall back to a default, MinValue, zero, empty or null when
 * the column is missing or its value doesn't convert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using static HiddenStrings.ObfuscatorRuntime;

using Act.Framework;

namespace Act.Client.Storage
{
    partial class ConnectionSettings
    {
        #region Internal Variables
        /// <summary>
        /// Key passed to both EncDec.encodeString and EncDec.decodeString, so a file saved under
        /// one key reads back correctly only with the same key; set once in the constructor.
        /// </summary>
        private string encryptionKey;
        /// <summary>
        /// Chooses the third branch of CreateConnection, but only when ServerName and the explicit
        /// connection string are both empty.
        /// </summary>
        public bool IsTrustedConnection;
        private IxviVex.ActClass2 actClass;
        private ActFramework actFramework;
        private Act.UI.ActApplication actApplication;
        /// <summary>
        /// Passed as format argument 3 in the last branch of CreateConnection only.
        /// </summary>
        public string ConnectionSuffix;
        private string databaseName;
        public string ServerName;
        /// <summary>
        /// Replaced on every CreateConnection call; GetDataTable fills from whichever connection
        /// the latest call built.
        /// </summary>
        private SqlConnection connection;
        
        #endregion

        public string DatabaseName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string value = databaseName;
                return value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                databaseName = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSettingsFilePath()
        {
            // The current database name sits between two table strings, forming a format pattern
            // into which installpath is then put as argument 0, so each database gets its own
            // settings file.
            string format = string.Concat(StringTable.StringTable.WBPbIhuf66(10228), actClass.actfwk.CurrentDatabase, StringTable.StringTable.WBPbIhuf66(10292));
            string filePath = string.Format(format, actClass.installpath);
            return filePath;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveSettings(string value)
        {
            // Null or empty input skips encoding and is written as is, so LoadSettings later reads
            // an empty file and returns it without decoding.
            if (!string.IsNullOrEmpty(value))
            {
                value = IxviVex.EncDec.encodeString(value, encryptionKey);
            }

            try
            {
                // The false argument overwrites the file rather than appending, so the file holds
                // only the last saved value.
                System.IO.StreamWriter writer = new System.IO.StreamWriter(GetSettingsFilePath(), false);
                writer.Write(value);
                writer.Close();
            }
            catch (Exception ex)
            {
                // Errors are shown only in an interactive session; in a service or other
                // non-interactive process they are swallowed and the caller gets no sign that the
                // save failed.
                if (System.Environment.UserInteractive)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(StringTable.StringTable.WBPbIhuf66(10304), GetSettingsFilePath(), ex.Message), StringTable.StringTable.WBPbIhuf66(10400), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadSettings()
        {
            try
            {
                string content = File.ReadAllText(GetSettingsFilePath());
                if (!string.IsNullOrEmpty(content))
                {
                    // Decoding uses the same encryptionKey as SaveSettings; an empty file skips
                    // decoding.
                    content = IxviVex.EncDec.decodeString(content, encryptionKey);
                }
                // The loaded text becomes the database name used by CreateConnection, so a
                // successful load changes which connection string branch is taken.
                DatabaseName = content;
                return content;
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive)
                    MessageBox.Show(string.Format(StringTable.StringTable.WBPbIhuf66(10458), GetSettingsFilePath(), ex.Message), StringTable.StringTable.WBPbIhuf66(10556), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            // Reached only after a read or decode failure; DatabaseName keeps its previous value
            // in that case.
            return null;
        }

        /// <summary>Constructor method</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ConnectionSettings(IxviVex.ActClass2 host, string serverName, string dbName)
        {
            // Defaults are set first; ServerName and DatabaseName are then overwritten by the
            // arguments below.
            encryptionKey = StringTable.StringTable.WBPbIhuf66(10658);
            IsTrustedConnection = false;
            ConnectionSuffix = StringTable.StringTable.WBPbIhuf66(10680);
            databaseName = null;
            ServerName = null;
            wmaLSt03RJ9sBhnC6ZE(this);

            // host is dereferenced at once for actfwk and actapp, so a null host throws here.
            actClass = host;
            actFramework = actClass.actfwk;
            actApplication = actClass.actapp;

            ServerName = serverName;
            DatabaseName = dbName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateConnection(string connectionString = null)
        {
            // Branch order matters: a non-empty ServerName wins even when the caller passes a
            // connection string. For example, ServerName "SRV" with connectionString "X" builds
            // from ServerName and databaseName, and "X" is ignored.
            if (!string.IsNullOrEmpty(ServerName))
            {
                connection = new SqlConnection(string.Format(StringTable.StringTable.WBPbIhuf66(10702), ServerName, databaseName));
            }
            else if (!string.IsNullOrEmpty(connectionString))
            {
                connection = new SqlConnection(connectionString);
            }
            else if (IsTrustedConnection || string.IsNullOrWhiteSpace(databaseName))
            {
                // Used when no server or explicit string is given and either IsTrustedConnection
                // is set or databaseName is null, empty or whitespace; only the framework's
                // current host and database are formatted in.
                connection = new SqlConnection(string.Format(StringTable.StringTable.WBPbIhuf66(10766), actClass.actfwk.CurrentHost, actClass.actfwk.CurrentDatabase));
            }
            else
            {
                // Format arguments are, in order, current host, current database, databaseName and
                // ConnectionSuffix.
                connection = new SqlConnection(string.Format(StringTable.StringTable.WBPbIhuf66(10900), actClass.actfwk.CurrentHost, actClass.actfwk.CurrentDatabase, databaseName, ConnectionSuffix));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloseConnection()
        {
            // Closing only an open connection lets this run after failed or already-closed
            // connections without throwing.
            if (connection != null && connection.State == System.Data.ConnectionState.Open)
            {
                connection.Close();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable GetDataTable(string query, string connectionString = null)
        {
            CreateConnection(connectionString);
            // SqlDataAdapter.Fill opens a closed connection itself and closes it again afterwards,
            // so no explicit Open is needed here.
            SqlDataAdapter adapter = new SqlDataAdapter(query, connection);
            DataSet dataSet = new DataSet();
            adapter.Fill(dataSet, StringTable.StringTable.WBPbIhuf66(11036));
            CloseConnection();
            // The table is looked up by name from the filled DataSet; the lookup key must match
            // the name given to Fill or the indexer returns null.
            DataTable table = dataSet.Tables[StringTable.StringTable.WBPbIhuf66(11048)];
            return table;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime GetDateTime(DataRow row, string columnName, string format)
        {
            object value = row[columnName];
            // A DBNull value is not null, so it goes on to parsing; its ToString is empty,
            // TryParseExact fails and MinValue is returned.
            if (value == null)
            {
                return System.DateTime.MinValue;
            }
            if (value.GetType() == typeof(DateTime))
            {
                return (DateTime)value;
            }
            DateTime parsed;
            // AssumeUniversal treats text without zone information as UTC, and the parsed value
            // comes back converted to local time.
            if (DateTime.TryParseExact(value.ToString(), format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out parsed))
            {
                return parsed;
            }
            return System.DateTime.MinValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Guid GetGuid(System.Data.DataRow row, string columnName)
        {
            object value = row[columnName];
            // Both null and DBNull give Guid.Empty.
            if (value == null || value == System.DBNull.Value)
            {
                return System.Guid.Empty;
            }
            if (value.GetType() == typeof(System.Guid))
            {
                return (System.Guid)value;
            }
            // Text that is not a valid Guid makes the Guid constructor throw FormatException;
            // there is no fallback here.
            return new System.Guid(value.ToString());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetInt(System.Data.DataRow row, string columnName)
        {
            object value = row[columnName];
            // DBNull reaches TryParse as empty text and yields 0, as does any text that is not a
            // whole number.
            if (value == null)
            {
                return 0;
            }
            if (value.GetType() == typeof(int))
            {
                return (int)value;
            }
            int parsed;
            // Only integer text parses: a long 5 becomes "5" and returns 5, but a decimal 5.0
            // becomes "5.0", which fails and returns 0.
            if (int.TryParse(value.ToString(), out parsed))
            {
                return parsed;
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetString(System.Data.DataRow row, string columnName)
        {
            object value = row[columnName];
            if (value == null)
            {
                return string.Empty;
            }
            // DBNull.ToString() returns an empty string, so database nulls also come back empty.
            return value.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FormatUtcRangeFilter(System.DateTime start, System.DateTime end, string argument)
        {
            // ToUniversalTime treats Local and Unspecified values as local time and leaves Utc
            // values unchanged before formatting.
            string startText = start.ToUniversalTime().ToString(StringTable.StringTable.WBPbIhuf66(12722));
            string endText = end.ToUniversalTime().ToString(StringTable.StringTable.WBPbIhuf66(12762));
            // Pattern arguments are argument as 0, start as 1 and end as 2.
            string result = string.Format(StringTable.StringTable.WBPbIhuf66(11060), argument, startText, endText);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FormatUtcRangeParams(System.DateTime start, System.DateTime end, string argument, string extra)
        {
            // Same UTC conversion as FormatUtcRangeFilter, with extra added as argument 3.
            string result = string.Format(
                StringTable.StringTable.WBPbIhuf66(12802), argument,
                start.ToUniversalTime().ToString(StringTable.StringTable.WBPbIhuf66(14604)),
                end.ToUniversalTime().ToString(StringTable.StringTable.WBPbIhuf66(14644)), extra);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FormatUtcRangeQuery(System.DateTime start, System.DateTime end, string argument, string extra)
        {
            // Same argument order as FormatUtcRangeParams, with a different pattern and date
            // formats.
            string result = string.Format(
                StringTable.StringTable.WBPbIhuf66(14684), argument,
                start.ToUniversalTime().ToString(StringTable.StringTable.WBPbIhuf66(16426)),
                end.ToUniversalTime().ToString(StringTable.StringTable.WBPbIhuf66(16466)), extra);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FormatUtcRangeCommand(System.DateTime start, System.DateTime end, string argument, string extra)
        {
            // Same argument order again: argument, UTC start, UTC end, extra.
            string result = string.Format(
                StringTable.StringTable.WBPbIhuf66(16506), argument,
                start.ToUniversalTime().ToString(StringTable.StringTable.WBPbIhuf66(18142)),
                end.ToUniversalTime().ToString(StringTable.StringTable.WBPbIhuf66(18182)), extra);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string JoinActivityNames(global::Act.Framework.Activities.ActivityType[] activityTypes)
        {
            StringBuilder builder = new StringBuilder();
            foreach (global::Act.Framework.Activities.ActivityType activityType in activityTypes)
            {
                // Each activity name is formatted with the same pattern and appended; an empty
                // array gives an empty string.
                builder.Append(string.Format(StringTable.StringTable.WBPbIhuf66(18222), activityType.Name));
            }
            // TrimEnd removes every trailing comma, not just one, so a list ending in "A,B," comes
            // back as "A,B".
            string result = builder.ToString().TrimEnd(new char[] { ',' });
            return result;
        }

        #region Functions
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.DateTime GetDateTimeOrMin(System.Data.DataRow row, string columnName)
        {
            // Missing, DBNull or unparsable values all become DateTime.MinValue.
            System.DateTime result = ParseDateTime(row, columnName, System.DateTime.MinValue);

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.DateTime ParseDateTime(System.Data.DataRow row, string columnName, System.DateTime defaultValue)
        {
            // Checking the column first turns a missing column into the default instead of an
            // ArgumentException from the row indexer.
            if (!row.Table.Columns.Contains(columnName))
            {
                return defaultValue;
            }
            object value = row[columnName];
            if (value.GetType() == typeof(System.DateTime))
            {
                return (System.DateTime)value;
            }
            // A double is read as an OLE Automation date, counting whole days from the OLE base
            // date with the fraction as time of day, so 1.5 is noon on the day after that base.
            if (value is double)
            {
                return System.DateTime.FromOADate((double)value);
            }
            System.DateTime parsed;
            // TryParse uses the current culture, so the same text can parse differently on
            // machines with different regional settings; DBNull gives empty text and returns the
            // default.
            if (System.DateTime.TryParse(value.ToString(), out parsed))
            {
                return parsed;
            }
            return defaultValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.DateTime GetLocalDateTime(System.Data.DataRow row, string columnName)
        {
            System.DateTime result = GetDateTimeOrMin(row, columnName);
            // TimeZone.ToLocalTime returns Local values unchanged and treats any other kind as
            // UTC, shifting it by the current zone's offset.
            return System.TimeZone.CurrentTimeZone.ToLocalTime(result);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Nullable<System.DateTime> GetNullableDateTime(System.Data.DataRow row, int columnIndex)
        {
            // An index at or beyond the column count gives null rather than throwing.
            if (columnIndex < row.Table.Columns.Count)
            {
                object value = row[columnIndex];
                if (value.GetType() == typeof(System.DateTime))
                {
                    return (System.DateTime)value;
                }
                if (value is double)
                {
                    return System.DateTime.FromOADate((double)value);
                }
                System.DateTime parsed;
                // DBNull and unparsable text fall through to null; doubles are handled as OLE
                // dates as in ParseDateTime.
                if (System.DateTime.TryParse(value.ToString(), out parsed))
                {
                    return parsed;
                }
            }
            return default(System.Nullable<System.DateTime>);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Nullable<int> GetNullableInt(System.Data.DataRow row, string columnName)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object value = row[columnName];
                // An exact int is returned directly; other types go through their text, so DBNull
                // and "5.0" both give null.
                if (value.GetType() == typeof(int))
                {
                    return (int)value;
                }
                int parsed;
                if (int.TryParse(value.ToString(), out parsed))
                {
                    return parsed;
                }
            }
            return default(System.Nullable<int>);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int GetIntOrDefault(System.Data.DataRow row, string columnName, int defaultValue)
        {
            if (row.Table.Columns.Contains(columnName))
            {
                object value = row[columnName];
                // Same conversion as GetNullableInt, but the caller's default replaces null.
                if (value.GetType() == typeof(int))
                {
                    return (int)value;
                }
                int parsed;
                if (int.TryParse(value.ToString(), out parsed))
                {
                    return parsed;
                }
            }
            return defaultValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal GetDecimal(System.Data.DataRow row, string columnName)
        {
            decimal result = GetDecimalOrDefault(row, columnName, decimal.Zero);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal ParseCurrency(string text)
        {
            decimal result;
            try
            {
                // A table string is removed before parsing; NumberStyles.Currency then accepts the
                // culture's currency symbol, group separators and parentheses for negatives, so
                // "(1,234.50)" in an en-US culture gives -1234.50.
                text = text.Replace(StringTable.StringTable.WBPbIhuf66(18238), "");
                result = decimal.Parse(text, System.Globalization.NumberStyles.Currency, System.Globalization.NumberFormatInfo.CurrentInfo);
            }
            catch
            {
                // Any exception, including a null argument, gives zero, so callers can't tell a
                // zero amount from bad input.
                result = decimal.Zero;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal GetDecimalOrDefault(System.Data.DataRow row, string columnName, decimal defaultValue)
        {
            if (!row.Table.Columns.Contains(columnName))
            {
                return defaultValue;
            }
            object value = row[columnName];
            if (value.GetType() == typeof(decimal))
            {
                return (decimal)value;
            }
            string text = value.ToString();
            // Text starting with the table prefix goes through ParseCurrency, which returns zero
            // rather than defaultValue when it fails.
            if (text.StartsWith(StringTable.StringTable.WBPbIhuf66(18244)))
            {
                return ParseCurrency(text.Trim());
            }
            decimal parsed;
            // Other text has a table string removed and is parsed with the current culture;
            // failure returns defaultValue.
            if (decimal.TryParse(text.Replace(StringTable.StringTable.WBPbIhuf66(18250), ""), out parsed))
            {
                return parsed;
            }
            return defaultValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetTrimmedString(System.Data.DataRow row, string columnName)
        {
            try
            {
                // Any exception from the lookup is swallowed below and gives an empty string.
                if (row.Table.Columns.Contains(columnName))
                {
                    object value = row[columnName];
                    if (value != null)
                    {
                        return value.ToString().Trim();
                    }
                    return string.Empty;
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetTrimmedStringByIndex(System.Data.DataRow row, int columnIndex)
        {
            if (columnIndex < row.Table.Columns.Count)
            {
                // A DBNull cell gives an empty string because DBNull.ToString() is empty.
                return row[columnIndex].ToString().Trim();
            }
            return string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal GetParsedDecimal(System.Data.DataRow row, string columnName)
        {
            if (!row.Table.Columns.Contains(columnName))
            {
                return decimal.Zero;
            }
            object value = row[columnName];
            string text = value.ToString().Trim();
            // Missing columns and unparsable values both give zero, through the check above and
            // ParseCurrency's catch.
            return ParseCurrency(text);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool GetBoolByIndex(System.Data.DataRow row, int columnIndex)
        {
            // The list of accepted true words is rebuilt on every call; matching against it with
            // Contains is exact and case-sensitive.
            System.Collections.Generic.List<string> trueValues = new System.Collections.Generic.List<string>();
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18256));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18266));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18276));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18282));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18288));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18298));

            if (columnIndex > row.Table.Columns.Count)
            {
                return false;
            }
            bool parsed;
            string text = GetTrimmedStringByIndex(row, columnIndex);
            // bool.TryParse accepts "true" or "false" in any letter case; anything else is checked
            // against the list, and a miss returns false.
            if (bool.TryParse(text.ToString(), out parsed))
            {
                return parsed;
            }
            return trueValues.Contains(text);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool GetBoolByName(System.Data.DataRow row, string columnName)
        {
            // Same word list and matching as GetBoolByIndex, read by column name instead of index.
            System.Collections.Generic.List<string> trueValues = new System.Collections.Generic.List<string>();
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18304));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18314));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18324));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18330));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18336));
            trueValues.Add(StringTable.StringTable.WBPbIhuf66(18346));

            // A missing column gives false before the value is read.
            if (!row.Table.Columns.Contains(columnName))
            {
                return false;
            }
            bool parsed;
            string text = GetTrimmedString(row, columnName);
            if (bool.TryParse(text.ToString(), out parsed))
            {
                return parsed;
            }
            return trueValues.Contains(text);
        }
        #endregion
    }
}
