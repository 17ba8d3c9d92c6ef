/*
 * Lets the user enter the SMS account login and send a message to the current contact, saving the
 * login only if that send succeeds. Page_Load builds an IxviVex.PrinoLio object over the session's
 * Act! framework and reads the stored web credentials into the form and fields. It also looks up
 * the current contact. The save button's handler then writes to the Windows event log and sends
 * the message at once. Initialise_Database separately makes sure an "SMS" activity type exists
 * with four named history types.
 */
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Shared.Collections;
using Act.Web.Framework;
using Act.Web.Framework.Core;
using IxviVex;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;



namespace PrinoLio.Web
{
	public partial class Config : Act.Web.Framework.Page
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected Label lblContactName;
		protected TextBox txtMessage;
		protected TextBox txtUsername;
		protected TextBox txtPassword;
		protected DropDownList ddPhoneNumbers;
		protected Button btnSave;
		protected System.Web.UI.WebControls.Image imgLogo;
		protected ScriptManager ScriptManager1;

		/// <summary>
		/// Set only when the session's contact lookup returns at least one row; otherwise it stays
		/// null and is still passed to SendSMS_Immediately by the click handler.
		/// </summary>
		protected Contact currentContact = null;
		List<ListItem> phone_numbers = new List<ListItem>();
		protected string replyto;
		/// <summary>
		/// Password read from the stored credentials on every request, so the click handler can
		/// fall back to it when the password box is left empty.
		/// </summary>
		private string storedPassword;

		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// On a postback the text boxes already hold the posted values; GetWebCredentials then
			// supplies the stored username, password and the replyto field that the click handler
			// reuses.
			IxviVex.PrinoLio SMS = new IxviVex.PrinoLio(((SessionManager)ACTSessionManager).Framework,txtUsername.Text,txtPassword.Text);

			SMS.GetWebCredentials(out  string username, out  string password, out replyto);
            
			// Filling the username only on the first request keeps a username the user typed from
			// being replaced by the stored one on postback.
			if (!IsPostBack)
				txtUsername.Text = username;
			storedPassword = password;
			// The session's contact ID string is parsed with the Guid constructor, which throws on
			// a null or non-GUID value.
			ContactList contacts = ((SessionManager)ACTSessionManager).Framework.Contacts.GetContactsByID(null,new Guid(ACTSessionManager.CurrentContactID));
			if (contacts != null && contacts.Count > 0)
			{
				currentContact = contacts[0];
				// Shows the contact's full name followed by the company in square brackets.
				lblContactName.Text = string.Format(@"{0} [{1}]", currentContact.FullName, currentContact.Company);
				if (!IsPostBack)
					populatePhoneFieldList();
			}

			// Handlers attached in code are not kept across requests, so this runs on every load;
			// Load comes before postback events, so the click is still delivered.
			btnSave.Click += new EventHandler(btnSend_Click);

		}

		void btnSend_Click(object sender, EventArgs e)
		{
			// An empty password box means "keep the stored password", so saving never replaces it
			// with an empty string.
			string password = string.IsNullOrEmpty(txtPassword.Text) ? storedPassword : txtPassword.Text;
			IxviVex.PrinoLio SMS = new IxviVex.PrinoLio(((SessionManager)ACTSessionManager).Framework, txtUsername.Text, password);
			ListItem item = ddPhoneNumbers.SelectedItem;
			// Logging is best effort: creating the "SMS4Web" source needs rights the process may
			// lack, and any failure just clears logOk so the later success entry is skipped.
			System.Diagnostics.EventLog hLog = new System.Diagnostics.EventLog();
			bool logOk = true;
			try
			{
				if (!System.Diagnostics.EventLog.SourceExists("SMS4Web"))
					System.Diagnostics.EventLog.CreateEventSource("SMS4Web", "Application");
				hLog.Source = "SMS4Web";
				hLog.WriteEntry(string.Format("{0}-{1}", item.Text, item.Value), System.Diagnostics.EventLogEntryType.Information, 8);
			}
			catch
			{
				logOk = false;
			}
			hLog.Close();

			// If the send fails, nothing is logged, saved or closed and the page simply
			// re-renders.
			if (SMS.SendSMS_Immediately(currentContact, item.Value, txtMessage.Text, replyto))
			{
				if (logOk)
				{
					hLog = new System.Diagnostics.EventLog();
					hLog.Source = "SMS4Web";
					hLog.WriteEntry(string.Format(@"Send Successful"), System.Diagnostics.EventLogEntryType.Information, 8);
					hLog.Close();
				}
				// Saving only after a successful send means a failed attempt leaves the stored
				// credentials unchanged.
				SMS.SaveWebCredentials(txtUsername.Text, password, replyto);
				ScriptManager.RegisterStartupScript(this, this.GetType(), "closePage", "closePopup();", true);
			}

		}

		#region [ Helper Functions ]
		/// <summary>
		/// Resolves a contact field by trying several name forms in turn. A name containing a dot
		/// uses its second character to pick a Local (upper case) or NonLocal lookup and returns
		/// that result directly. Otherwise it tries the SQL name, then a case-insensitive match on
		/// display names. Any exception, for example from a one-character name such as ".", ends in
		/// the "Invalid Field Name" exception.
		/// </summary>
		private ContactFieldDescriptor getFieldDescriptor(string _FieldName)
		{
			try
			{
				if (_FieldName.IndexOf(@".") > -1)
					if (char.IsUpper(_FieldName[1]))
						return ((SessionManager)ACTSessionManager).Framework.Contacts.GetContactFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.Local);
					else
						return ((SessionManager)ACTSessionManager).Framework.Contacts.GetContactFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.NonLocal);

				try
				{
					ContactFieldDescriptor cfd = ((SessionManager)ACTSessionManager).Framework.Contacts.GetContactFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.SQL);
					if (cfd != null)
						return cfd;
				}
				catch
				{

				}

				ContactFieldDescriptor[] cfds = ((SessionManager)ACTSessionManager).Framework.Contacts.GetContactFieldDescriptors();
				foreach (ContactFieldDescriptor icfd in cfds)
				{
					if (_FieldName.ToLower() == icfd.DisplayName.ToLower())
						return icfd;
				}
			}
			catch
			{
			}
			throw new Exception(string.Format(@"Invalid Field Name: {0}", _FieldName));

		}

		#endregion

		/// <summary>
		/// Load must be wired before base.OnInit so Page_Load runs for this request.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new EventHandler(this.Page_Load);
		}

		protected void btnInitialise_Click(object sender, EventArgs e)
		{
			Initialise_Database();
		}

		#region [ Database Initialisation Functions ]
		/// <summary>
		/// Ensures the "SMS" activity type and its "Sent SMS", "SMS Reply", "SMS Alert" and "SMS
		/// Error" history types exist. If the type is missing, it is created with all four types
		/// and the image of "Personal Activity". If it exists, only the missing history types are
		/// appended to its current ones.
		/// </summary>
		public void Initialise_Database()
		{
			ActFramework actfwk = ((SessionManager)ACTSessionManager).Framework;
			ActivityType at = actfwk.Activities.GetActivityType("SMS");
			if (at == null)
			{
				BareCustomHistoryType[] history_bare = new BareCustomHistoryType[]{
					new BareCustomHistoryType(@"Sent SMS",@"",HistoryClearType.Always,true),
					new BareCustomHistoryType(@"SMS Reply",@"",HistoryClearType.Never,false),
					new BareCustomHistoryType(@"SMS Alert",@"",HistoryClearType.Never,false),
					new BareCustomHistoryType(@"SMS Error",@"",HistoryClearType.IfSuccessful,false),
				};
				ActivityType PA = actfwk.Activities.GetActivityType("Personal Activity");
				actfwk.Activities.InsertCustomActivityType(@"SMS", @"", PA.Image, true, history_bare);
				at = actfwk.Activities.GetActivityType("SMS");
			}
			else if (at != null)
			{
				HistoryType sent = actfwk.Histories.GetHistoryType("Sent SMS");
				HistoryType receive = actfwk.Histories.GetHistoryType("SMS Reply");
				HistoryType alert = actfwk.Histories.GetHistoryType("SMS Alert");
				HistoryType error = actfwk.Histories.GetHistoryType("SMS Error");
				// c counts the missing history types so the array is sized exactly: with 3
				// existing types and 2 missing, history_bare has length 5.
				int c = 0;
				if (sent == null) c++;
				if (receive == null) c++;
				if (alert == null) c++;
				if (error == null) c++;

				HistoryType[] h = actfwk.Histories.GetHistoryTypes(at,false,true);
				BareCustomHistoryType[] history_bare = new BareCustomHistoryType[h.Length + c];

				// These flags record whether any existing type already uses Always or
				// IfSuccessful. A new type then takes Never instead. With one IfSuccessful type
				// present, Reply, Alert and Error are added as Never.
				bool always = false;
				bool successful = false;
				int i = 0;
				for (i = 0; i < h.Length; i++)
				{
					history_bare[i] = new BareCustomHistoryType(h[i]);
					if (h[i].ClearType == HistoryClearType.Always)
						always = true;
					else if (h[i].ClearType == HistoryClearType.IfSuccessful)
						successful = true;
				}
				if (sent == null)
				{
					HistoryClearType hct = always ? HistoryClearType.Never : HistoryClearType.Always;
					history_bare[i++] = new BareCustomHistoryType(@"Sent SMS",@"PrinoLio! Message Sent",hct,false);
				}
				if (receive == null)
				{
					HistoryClearType hct = successful ? HistoryClearType.Never : HistoryClearType.IfSuccessful;
					history_bare[i++] = new BareCustomHistoryType(@"SMS Reply",@"PrinoLio! Message Reply",hct,false);
				}
				if (alert == null)
				{
					HistoryClearType hct = successful ? HistoryClearType.Never : HistoryClearType.IfSuccessful;
					history_bare[i++] = new BareCustomHistoryType(@"SMS Alert",@"PrinoLio! Automated Alert",hct,false);
				}
				if (error == null)
				{
					HistoryClearType hct = successful ? HistoryClearType.Never : HistoryClearType.IfSuccessful;
					history_bare[i++] = new BareCustomHistoryType(@"SMS Error",@"PrinoLio! Automated Alert",hct,false);
				}
				// The activity type is rewritten only when at least one of the four was missing.
				if (sent == null || receive == null || alert == null || error == null)
					actfwk.Activities.UpdateCustomActivityType(at, true, history_bare);
			}

		}
		#endregion
	}
}
