using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Act.Framework;
using Act.Framework.Histories;
using IxviVex;
using Act.Shared.Collections;
using System.Windows.Forms;

namespace ActDataAccess {

	/// <summary>
	/// This is the Access Database Extensions for the SMSTodays.
	/// This class performs direct access to the Access database for
	/// various reports etc. This bypasses the need to call the plugins
	/// themselves in these complex instances.
	/// </summary>
	internal class OleDbReportGateway {

		/// <summary>
		/// This is our ole connection object
		/// </summary>
		private OleDbConnection connection;
		/// <summary>
		/// This is the format for our ole connection string
		/// </summary>
		private string connectionStringFormat = StringTable.StringTable.WBPbIhuf66(76758);
		/// <summary>
		/// This is our parent class.
		/// </summary>
		private ActClass_SMS parent;
		/// <summary>
		/// The major version of the ACT Core application.
		/// </summary>
		private int majorVersion = 0;
		/// <summary>
		/// The minor version of the ACT Core application.
		/// </summary>
		private int minorVersion = 0;
		/// <summary>
		/// Indicates that the connection string has been read from the framework.
		/// </summary>
		public bool Connected = false;

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <c>OleDbReportGateway</c> class.
		/// </summary>
		/// <param name="c">The parent object.</param>
		public OleDbReportGateway(ActClass_SMS c) {

			// Setup the parent object
			this.parent = c;

			#region Connection String for Access MDB

			// Load this, despite if the application fails to load...
			if (string.IsNullOrEmpty(this.parent.Settings.OleDatabase)) {
				this.parent.Settings.OleDatabase = this.parent.Context.actfwk.ActDatabase.DatabasePath.Replace(StringTable.StringTable.WBPbIhuf66(76868), StringTable.StringTable.WBPbIhuf66(76880));
			}

			this.majorVersion = this.parent.Context.getVersion_Major();
			this.minorVersion = this.parent.Context.getVersion_Minor();
			#endregion
		}
		#endregion


		#region OpenDatabase
		/// <summary>
		/// Opens the OleDb Database
		/// </summary>
		public void EnsureConnection() {
			
			string connectionString = string.Empty;

			// Define local variables
			bool bool_Success = false;
			bool prompt = false;

			do {
				try {
					// Startup our connection to the database.
					this.connection = new OleDbConnection();

					#region Determine connection string style
					if (this.majorVersion == 9 || (this.majorVersion == 10 && this.minorVersion < 2)) {
						#region 2005/2007/2008 database
						// Set the database string						
						this.connection.ConnectionString = string.Format(this.connectionStringFormat,
							this.parent.Context.actfwk.CurrentUser.UserLogOn,
							string.IsNullOrEmpty(this.parent.Settings.OlePassword) ? "" : StringTable.StringTable.WBPbIhuf66(76892) + this.parent.Settings.OlePassword,
							this.parent.Settings.OleDatabase);
						connectionString = this.connection.ConnectionString;
						#endregion
					} else if (this.majorVersion == 10 || this.majorVersion == 11) {
						#region 2010 database
						string database = ActClass_Reflection.getProperty(this.parent.Context.actfwk, StringTable.StringTable.WBPbIhuf66(76916)) as string;
						connectionString = database;
						this.connection.ConnectionString = database;
						#endregion
					} else {
						#region Later database versions
						string database = ActClass_Reflection.getProperty(this.parent.Context.actfwk, StringTable.StringTable.WBPbIhuf66(76950)) as string;
						connectionString = database;
						this.connection.ConnectionString = database;
						this.Connected = true;
						#endregion
					}
					#endregion

					this.connection.Open();
					bool_Success = true;
				}
				catch (Exception e) {
					if (Environment.UserInteractive) {
						MessageBox.Show(connectionString + System.Environment.NewLine +
						  System.Environment.NewLine +
						  e.Message, e.GetType().ToString());

						// Prompt for the password?
						frmUserDetails details = new frmUserDetails(parent.Context.actfwk.CurrentUser.UserLogOn, parent.Settings.OlePassword);
						// Are we going to cancel?
						if (details.ShowDialog() == DialogResult.Cancel) {
							// Throw an error... we have to be able to read
							// the entire database file.
							throw new Exception(StringTable.StringTable.WBPbIhuf66(76986));
						}

						this.parent.Settings.OlePassword = details.txtPassword.Text;
						this.parent.Settings.OleDatabase = details.txtDatabase.Text;
						prompt = true;
					} else {
						throw;
					}
				}
				// Try until we're able to login....
			} while (!bool_Success);

			// Store the details entered by the user.
			if (bool_Success && prompt) {
				this.parent.writeXmlConfiguration();
			}
		}
		#endregion

		#region CloseDatabase
		/// <summary>
		/// Closes the OleDb database
		/// </summary>
		public void CloseConnection() {
			#region Close Connection
			if (this.connection.State == ConnectionState.Open) {
				this.connection.Close();
			}
			#endregion
		}
		#endregion

		#region Sample Query - Executes a SELECT on the Database
		/// <summary>
		/// This is a sample method of... selecting, and outputting the
		/// result of a select statement.
		/// </summary>
		/// <returns></returns>
		public DataTable RunQuery(string sql) {
			try {
				EnsureConnection();

				OleDbCommand cmd;
				DataSet ds;

				cmd = new OleDbCommand(sql, connection);
				ds = new DataSet();

				OleDbDataAdapter da = new OleDbDataAdapter(cmd);

				int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(77030));

				CloseConnection();

				DataTable dt = (DataTable)ds.Tables[StringTable.StringTable.WBPbIhuf66(77040)];

				return dt;
			}
			catch (Exception ex) {
				if (Environment.UserInteractive) {
					MessageBox.Show(ex.Message + StringTable.StringTable.WBPbIhuf66(77050) + ex.StackTrace);
				}
				return null;
			}
		}
		#endregion

		#region SelectDataSet
		/// <summary>
		/// SELECT's data from the database - using a direct specified query
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public DataTable RunNamedQuery(string sql) {
			try {
				EnsureConnection();

				OleDbCommand cmd;
				DataSet ds;

				cmd = new OleDbCommand(sql, connection);
				ds = new DataSet();

				OleDbDataAdapter da = new OleDbDataAdapter(cmd);
				int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(77058));

				CloseConnection();

				return ds.Tables[StringTable.StringTable.WBPbIhuf66(77076)];
			}
			catch (Exception ex) {
				if (Environment.UserInteractive) {
					MessageBox.Show(ex.Message + StringTable.StringTable.WBPbIhuf66(77094) + ex.StackTrace);
				}
				return null;
			}
		}
		#endregion

		#region GetActiveDataSetByDates

		/// <summary>
		/// Performs a select based on the save date.
		/// </summary>
		/// <param name="saveStartDate">The start save date.</param>
		/// <param name="saveEndDate">The end save date.</param>
		/// <param name="whereClause">The where clause.</param>
		/// <param name="contacts">The contact id's.</param>
		/// <returns>A datatable.</returns>
		public DataTable GetPeriodRecordsForUser(DateTime saveStartDate, DateTime saveEndDate,
		string whereClause, int contacts) {
			try {
				EnsureConnection();

				OleDbCommand cmd;
				DataSet ds;

				string sql = string.Format(StringTable.StringTable.WBPbIhuf66(77102),
					saveStartDate.ToString(StringTable.StringTable.WBPbIhuf66(77972)),
					saveEndDate.ToString(StringTable.StringTable.WBPbIhuf66(78014)),
					whereClause, contacts);

				cmd = new OleDbCommand(sql, connection);
				ds = new DataSet();

				OleDbDataAdapter da = new OleDbDataAdapter(cmd);
				int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(78056));

				CloseConnection();

				DataTable dt = ds.Tables[StringTable.StringTable.WBPbIhuf66(78074)];

				return dt;
			}
			catch (Exception ex) {
				if (Environment.UserInteractive) {
					MessageBox.Show(ex.Message + StringTable.StringTable.WBPbIhuf66(78092) + ex.StackTrace);
				}
				return null;
			}
		}
		#endregion

		#region GetActiveSDataSetByCategoryID

		/// <summary>
		/// Performs a select based on the save date range.
		/// </summary>
		/// <param name="saveDate">The save date.</param>
		/// <param name="saveEndDate">The save end date.</param>
		/// <param name="categoryId">The category as an integer.</param>
		/// <returns>A datatable.</returns>
		public DataTable GetPeriodRecordsByCode(DateTime saveDate,
		DateTime saveEndDate, int categoryId) {
			try {
				EnsureConnection();

				OleDbCommand cmd;
				DataSet ds;

				string sql = string.Format(StringTable.StringTable.WBPbIhuf66(78100),
					saveDate.ToString(StringTable.StringTable.WBPbIhuf66(78960)),
					saveEndDate.ToString(StringTable.StringTable.WBPbIhuf66(79002)),
					categoryId);
				cmd = new OleDbCommand(sql, connection);
				ds = new DataSet();

				OleDbDataAdapter da = new OleDbDataAdapter(cmd);
				int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(79044));

				CloseConnection();
				DataTable dt = ds.Tables[StringTable.StringTable.WBPbIhuf66(79062)];
				return dt;
			}
			catch (Exception ex) {
				if (Environment.UserInteractive) {
					MessageBox.Show(ex.Message + StringTable.StringTable.WBPbIhuf66(79080) + ex.StackTrace);
				}
				return null;
			}

		}
		#endregion

		#region Get People C2Q1_Active By Dates
		/// <summary>
		/// Performs a search based on the save dates and a qualification string
		/// then converts it into a clause that includes the people (e.g. footer for a
		/// footer search query).
		/// </summary>
		/// <param name="startSaveDate">The start save date.</param>
		/// <param name="endSaveDate">The end save date.</param>
		/// <param name="qualification">The qualification used in the query.</param>
		/// <returns>A datatable.</returns>
		public DataTable GetPeriodRecordsByFilter(DateTime startSaveDate,
		DateTime endSaveDate, string qualification) {
			try {
				EnsureConnection();

				OleDbCommand cmd;
				DataSet ds;

				string sql = string.Format(StringTable.StringTable.WBPbIhuf66(79088),
					startSaveDate.ToString(StringTable.StringTable.WBPbIhuf66(79886)),
					endSaveDate.ToString(StringTable.StringTable.WBPbIhuf66(79928)), qualification);
				cmd = new OleDbCommand(sql, connection);
				ds = new DataSet();

				OleDbDataAdapter da = new OleDbDataAdapter(cmd);
				int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(79970));

				CloseConnection();
				return ds.Tables[StringTable.StringTable.WBPbIhuf66(79988)];
			}
			catch (Exception ex) {
				if (Environment.UserInteractive) {
					MessageBox.Show(ex.Message + StringTable.StringTable.WBPbIhuf66(80006) + ex.StackTrace);
				}
				return null;
			}
		}
		#endregion

		#region Get groups added by dates

		/// <summary>
		/// Gets the groups added by dates.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns>The newly created datatable (based on the dates)</returns>
		public DataTable GetPeriodRows(DateTime startDate,
		DateTime endDate) {

			this.EnsureConnection();
			string sql = 
				string.Format(StringTable.StringTable.WBPbIhuf66(80014),
				startDate.ToString(StringTable.StringTable.WBPbIhuf66(80734)),
				endDate.ToString(StringTable.StringTable.WBPbIhuf66(80776)));

			OleDbCommand cmd = new OleDbCommand(sql, connection);
			DataSet ds = new DataSet();
			OleDbDataAdapter da = new OleDbDataAdapter(cmd);
			int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(80818));

			this.CloseConnection();
			DataTable dt = ds.Tables[StringTable.StringTable.WBPbIhuf66(80836)];
			return dt;
		}
		#endregion

		#region Get by History Type / Dates
		/// <summary>
		/// Gets all history records within a range by a specific history type.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <param name="type">The history type.</param>
		/// <returns>A datatable</returns>
		public DataTable GetHistoryByType(DateTime startDate,
		DateTime endDate, HistoryType type) {

			this.EnsureConnection();

			string sql =
				string.Format(StringTable.StringTable.WBPbIhuf66(80854), startDate.ToString(StringTable.StringTable.WBPbIhuf66(81714)),
				endDate.ToString(StringTable.StringTable.WBPbIhuf66(81738)), type.HistoryTypeId);

			OleDbCommand cmd = new OleDbCommand(sql, connection);
			DataSet ds = new DataSet();

			OleDbDataAdapter da = new OleDbDataAdapter(cmd);
			int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(81762));
			this.CloseConnection();

			return ds.Tables[StringTable.StringTable.WBPbIhuf66(81780)];
		}
		#endregion

		#region Get history table rows only
		/// <summary>
		/// Gets history records from a selected range.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns>The new datatable.</returns>
		public DataTable GetPeriodTable(DateTime startDate,
		DateTime endDate) {

			EnsureConnection();

			string sql = string.Format(StringTable.StringTable.WBPbIhuf66(81798), startDate.ToString(StringTable.StringTable.WBPbIhuf66(82646)), endDate.ToString(StringTable.StringTable.WBPbIhuf66(82670)));
			OleDbCommand cmd = new OleDbCommand(sql, connection);
			DataSet ds = new DataSet();
			OleDbDataAdapter da = new OleDbDataAdapter(cmd);
			int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(82694));
			this.CloseConnection();

			return (DataTable)ds.Tables[StringTable.StringTable.WBPbIhuf66(82712)];
		}
		#endregion

		#region Get table row from history by a list of actions
		/// <summary>
		/// Gets a specific table row from history (based on a list of actions
		/// allowed).
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <param name="inClause">The list of actions allowed.</param>
		/// <returns>A datatable of records.</returns>
		public System.Data.DataTable GetPeriodTableByText(DateTime startDate, DateTime endDate, string inClause) {

			String sql;

			sql = string.Format(StringTable.StringTable.WBPbIhuf66(82730), startDate.ToString(StringTable.StringTable.WBPbIhuf66(83514)), endDate.ToString(StringTable.StringTable.WBPbIhuf66(83538)), inClause);

			OleDbCommand cmd; cmd = new OleDbCommand(sql, connection);
			DataSet ds; ds = new DataSet();

			OleDbDataAdapter da = new OleDbDataAdapter(cmd);
			int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(83562));

			return ds.Tables[StringTable.StringTable.WBPbIhuf66(83580)];
		}
		#endregion

		#region Get Categories based on a specific date range...
		/// <summary>
		/// Gets the category applications (table) based on a specific date range.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <param name="categoryId">The category Id.</param>
		/// <returns>The datatable.</returns>
		public DataTable GetPeriodTableByFilterText(DateTime startDate,
		DateTime endDate, string categoryId) {

			string sql;

			sql = string.Format(StringTable.StringTable.WBPbIhuf66(83598),
				startDate.ToString(StringTable.StringTable.WBPbIhuf66(84394)),
				endDate.ToString(StringTable.StringTable.WBPbIhuf66(84418)), categoryId);

			OleDbCommand cmd; cmd = new OleDbCommand(sql, connection);
			DataSet ds; ds = new DataSet();

			OleDbDataAdapter da = new OleDbDataAdapter(cmd);
			int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(84442));

			return ds.Tables[StringTable.StringTable.WBPbIhuf66(84460)];
		}
		#endregion


		#region Get entries based on a date range
		/// <summary>
		/// Gets entries based on a specified date range.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <returns>The datatable.</returns>
		public DataTable GetTableBetween(string startDate, string endDate) {

			string sql;
			OleDbCommand cmd;
			DataSet ds;
			OleDbDataAdapter da;

			sql = string.Format(StringTable.StringTable.WBPbIhuf66(84478), startDate, endDate);

			cmd = new OleDbCommand(sql, connection);
			ds = new DataSet();

			da = new OleDbDataAdapter(cmd);

			// Added try-catch incase the select fails (table does not exist)
			try {
				int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(84860));

				return ds.Tables[StringTable.StringTable.WBPbIhuf66(84878)];
			}
			catch (Exception) {
				// Error on the SELECT or returning of the table
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Gets the results with the extended user coded information about a counselor
		/// and an indicator to the number of people.
		/// </summary>
		/// <param name="start">The start.</param>
		/// <param name="end">The end.</param>
		/// <param name="aclACT">The acl act.</param>
		/// <param name="count">The count.</param>
		/// <returns>A dictionary of results.</returns>
		public Dictionary<string, List<DataRow>> GroupRowsByContact(DateTime start, DateTime end, ActClass2 aclACT, out int count) {

			ActClass2 actclass = (ActClass2)aclACT;

			DataTable dt = GetPeriodTable(start, end);

			count = dt.Rows.Count;

			Dictionary<string, List<DataRow>> dictCounslorList = new Dictionary<string, List<DataRow>>();
			Act.Framework.Contacts.Contact c;
			Guid guid = Guid.Empty;
			object data = null;

			foreach (DataRow r in dt.Rows) {
				data = r[StringTable.StringTable.WBPbIhuf66(84896)];

				if (data.GetType() == typeof(Guid)) {
					guid = (Guid)data;
				}
				else {
					guid = new Guid(data.ToString());
				}

				// Laid out for readability
				c = actclass.Contacts.getContact(guid);
				string name = String.Format(StringTable.StringTable.WBPbIhuf66(84950), c.FullName, guid.ToString(StringTable.StringTable.WBPbIhuf66(84966)));

				#region Uses old-school / CMM style programming
				if (dictCounslorList.ContainsKey(name)) {
					List<DataRow> list = dictCounslorList[name];
					list.Add(r);
					dictCounslorList[name] = list;
				}
				else {
					dictCounslorList.Add(name, new List<DataRow>(new DataRow[] { r }));
				}
				#endregion
			}
			return dictCounslorList;
		}

		/// <summary>
		/// Gets the string VALUES list of a contact list table.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns>The string.</returns>
		private string GetContactIdList(Act.Framework.Contacts.ContactList list) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (Act.Framework.Contacts.Contact c in list) {
				sb.Append(String.Format(StringTable.StringTable.WBPbIhuf66(84972), c.ID.ToString(StringTable.StringTable.WBPbIhuf66(84988))));
			}
			return sb.ToString().TrimEnd(new char[] { ',' });
		}

		/// <summary>
		/// Gets history rows/list based on contacts in list.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns>The history rows based on the contact list.</returns>
		public DataTable GetContactTable(Act.Framework.Contacts.ContactList list) {

			this.EnsureConnection();

			string sql = string.Format(StringTable.StringTable.WBPbIhuf66(84994), GetContactIdList(list));

			OleDbCommand cmd = new OleDbCommand(sql, connection);
			DataSet ds = new DataSet();

			OleDbDataAdapter da = new OleDbDataAdapter(cmd);
			int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(85816));
			this.CloseConnection();

			return ds.Tables[StringTable.StringTable.WBPbIhuf66(85834)];
		}
		

		/// <summary>
		/// Gets data table from history based on a date range where the contact
		/// list is limited to the specified contact table (so things like product
		/// enhancements can be managed at the lower level.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <param name="list">The list.</param>
		/// <returns>The datatable.</returns>
		public DataTable GetContactTableForPeriod(DateTime startDate, DateTime endDate, Act.Framework.Contacts.ContactList list) {
			
			string sql;
			OleDbCommand cmd;
			DataSet ds;

			this.EnsureConnection();

			sql = string.Format(StringTable.StringTable.WBPbIhuf66(85852), GetContactIdList(list),
				startDate.ToString(StringTable.StringTable.WBPbIhuf66(86786)),
				endDate.ToString(StringTable.StringTable.WBPbIhuf66(86810)));

			cmd = new OleDbCommand(sql, connection);
			ds = new DataSet();

			OleDbDataAdapter da = new OleDbDataAdapter(cmd);
			int rows = da.Fill(ds, StringTable.StringTable.WBPbIhuf66(86834));
			this.CloseConnection();
			return ds.Tables[StringTable.StringTable.WBPbIhuf66(86852)];
		}

		/// <summary>
		/// Gets the counselor breakdown of actions.
		/// </summary>
		/// <param name="start">The start.</param>
		/// <param name="end"></param>
		/// <param name="aclACT"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public Dictionary<string, List<DataRow>> GroupPeriodRowsByContact(DateTime start, DateTime end, ActClass2 aclACT, out int count) {
			DataTable dt;

			if (start == DateTime.MinValue) {
				dt = this.GetContactTable(aclACT.actapp.ApplicationState.CurrentContactList);
			}
			else {
				dt = this.GetContactTableForPeriod(start, end, aclACT.actapp.ApplicationState.CurrentContactList);
			}

			count = dt.Rows.Count;
			Dictionary<string, List<DataRow>> dictCounslorList = new Dictionary<string, List<DataRow>>();
			Act.Framework.Contacts.Contact c;
			Guid guid = Guid.Empty;
			object data = null;

			foreach (DataRow r in dt.Rows) {
				data = r[StringTable.StringTable.WBPbIhuf66(86870)];

				if (data.GetType() == typeof(Guid)) {
					guid = (Guid)data;
				}
				else {
					guid = new Guid(data.ToString());
				}

				// Laid out for readability
				c = aclACT.Contacts.getContact(guid);
				String name = String.Format(StringTable.StringTable.WBPbIhuf66(86924), c.FullName, guid.ToString(StringTable.StringTable.WBPbIhuf66(86940)));

				#region Uses old-school / CMM style programming
				if (dictCounslorList.ContainsKey(name)) {
					List<DataRow> list = dictCounslorList[name];
					list.Add(r);
					dictCounslorList[name] = list;
				}
				else {
					dictCounslorList.Add(name, new List<DataRow>(new DataRow[] { r }));
				}
				#endregion
			}
			return dictCounslorList;
		}

		/// <summary>
		/// Returns the data as a string if and only if the specific object
		/// is not null.
		/// </summary>
		/// <param name="row">The row of the datatable.</param>
		/// <param name="column">The column of the datatable.</param>
		/// <returns>The string object returned.</returns>
		public static string GetRowString(DataRow row, string column) {
			if (row[column] == null) {
				return string.Empty;
			}
			return row[column].ToString();
		}

		/// <summary>
		/// This returns a date time object if and only if the object is not NULL.
		/// </summary>
		/// <param name="row">The row of the datatable.</param>
		/// <param name="column">The column of the datatable.</param>
		/// <returns>The date time returned.</returns>
		public static DateTime GetRowDateTime(DataRow row, string column) {
			object data = null;
			if ((row[column] != null)) {
				data = row[column];
			}
			else {
				data = null;
			}

			DateTime time;
			if ((data == null)) {
				time = DateTime.MinValue;
			}
			else {
				bool isDatetime = typeof(DateTime) == data.GetType();

				if (isDatetime) {
					time = (DateTime)data;
				}
				else {
					DateTime timeout;
					if (DateTime.TryParse(data.ToString(), out timeout)) {
						time = timeout;
					}
					else {
						time = DateTime.MinValue;
					}
				}
			}
			return time;
		}

		/// <summary>
		/// Returns the GUID of the row's column
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="column">The column.</param>
		/// <returns></returns>
		public static Guid GetRowGuid(DataRow row, string column) {
			object data = row[column];
			Guid guid;

			if ((data != null) && data != DBNull.Value) {
				if (data.GetType() == typeof(Guid)) {
					guid = (Guid)data;
				}
				else {
					guid = new Guid(data.ToString());
				}
			}
			else {
				guid = Guid.Empty;
			}
			return guid;
		}

	}

}
