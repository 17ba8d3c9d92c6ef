/*
 * Composes and sends an SMS to the current Act! contact from stored account settings, with
 * optional message templates. Page_Load reads the credentials and stops with an alert if no
 * username is stored. It then loads the contact; on the first request it fills the phone and
 * template lists and loads the blank template. Template choice is tracked in
 * Session["CurrentTemplate"]; on postback the message box is reloaded only when the dropdown's
 * selection differs from it. The send handler substitutes the account username into the text, logs
 * to the event log, sends, and reports the outcome with a browser alert. Helpers set up and check
 * the SMS activity and history types.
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
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;

namespace PrinoLio.Web
{
	public partial class Send : Act.Web.Framework.Page
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected Label lblContactName;
		protected Label lblCredentials;
		protected TextBox txtMessage;
		protected DropDownList ddPhoneNumbers;
		protected DropDownList ddlTemplate;
		protected Button btnSend;
		protected System.Web.UI.WebControls.Image imgLogo;
		protected ScriptManager MainScriptManager;
		protected UpdatePanel pnlTemplateSelect;
		protected ScriptManager ScriptManager1;

		protected Contact currentContact = null;
		List<ListItem> phone_numbers = new List<ListItem>();

		/// <summary>
		/// Start empty and are filled from the stored credentials in Page_Load and again in the
		/// send handler.
		/// </summary>
		private string SMS_Username = "";
		private string SMS_Password = "";
		private bool template_changed = false;
		private string current_template = null;
		protected string replyto;

		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			try
			{
				if (ACTSessionManager == null) throw new Exception("ACTSessionManager is Null");
				IxviVex.PrinoLio SMS = new IxviVex.PrinoLio(((SessionManager)ACTSessionManager).Framework, SMS_Username, SMS_Password);

				SMS.GetWebCredentials(out SMS_Username, out SMS_Password, out replyto);

				if (string.IsNullOrWhiteSpace(SMS_Username))
					throw new Exception("Invalid SMS Account settings.  Please configure PrinoLio! within Act! for Windows.");
				
                // The format has one placeholder, so only the username is shown.
                lblCredentials.Text = string.Format(@"{0}", SMS_Username, SMS_Password);
				
				ContactList contacts = ((SessionManager)ACTSessionManager).Framework.Contacts.GetContactsByID(null,new Guid(ACTSessionManager.CurrentContactID));
				if (contacts != null && contacts.Count > 0)
				{
					currentContact = contacts[0];
					lblContactName.Text = string.Format(@"{0} [{1}]", currentContact.FullName, currentContact.Company);
					if (!IsPostBack)
					{
						populatePhoneFieldList();
						string[] templates =  SMS.GetSMSTemplates();
						
						// A ListItem with a null value reports its text as Value, so this entry's
						// value reads "<Blank Message>"; Load_Template checks for that text for
						// this reason.
						ddlTemplate.Items.Add(new ListItem(@"<Blank Message>",null));
						foreach (var template in templates)
						{
							// Display text is the file name without extension, for example
							// "C:\Templates\Reminder.txt" shows as "Reminder", while the value
							// keeps the full path for reading.
							ddlTemplate.Items.Add(new ListItem(Path.GetFileNameWithoutExtension(template), template));
						}
						// This handler is attached only on the first request; on postbacks a
						// template change is detected by comparing against the session value
						// instead.
						ddlTemplate.SelectedIndexChanged += DdlTemplate_SelectedIndexChanged;
						ddlTemplate.SelectedIndex = 0;
						// Called directly so the blank entry is applied at once: the message box
						// is cleared and the session value recorded.
						DdlTemplate_SelectedIndexChanged(null, null);
					}
					else
					{
						// DropDownList.Text is the selected value. A postback from the send button
						// matches the stored selection and keeps the user's edited text, while a
						// new selection reloads the template over it.
						current_template = Session["CurrentTemplate"] as string;
						if (current_template == null || current_template != ddlTemplate.Text)
						{
							Load_Template();
							template_changed = false;
						}
						Session["CurrentTemplate"] = ddlTemplate.Text;
						
					}
				}
			}
			catch (Exception ex)
			{
				// Message and stack trace are JavaScript-encoded so quotes or line breaks in them
				// cannot break the alert script.
				ScriptManager.RegisterStartupScript(this, typeof(string), "Failure", string.Format(@"alert('{0}');",System.Web.HttpUtility.JavaScriptStringEncode(ex.Message+ex.StackTrace)), true);
			}
		}

		/// <summary>
		/// Records the selection in the session, then clears the message for the blank entry or
		/// fills it with the template file merged against the current contact. If the file no
		/// longer exists, the message box is left as it was. Any error text is placed in the
		/// message box instead of being thrown.
		/// </summary>
		private void Load_Template()
		{
			if (ddlTemplate != null && ddlTemplate.SelectedItem != null)
			{
				try
				{
					Session["CurrentTemplate"] = ddlTemplate.Text;
					string template = ddlTemplate.SelectedItem.Value;
					if ( string.IsNullOrWhiteSpace(template)
						|| ddlTemplate.Text == @"<Blank Message>")
					{
						txtMessage.Text = "";
					}
					else if (File.Exists(template))
					{
						string fileBody = File.ReadAllText(template);
						// The merge object wraps the session framework; the three trailing nulls
						// are passed through to MergeText unchanged.
						ActClass_TextMerge MailMerger = new ActClass_TextMerge(new ActClass2(((SessionManager)ACTSessionManager).Framework));
						string processedBody = MailMerger.MergeText(fileBody, currentContact, null, null, null);
						txtMessage.Text = processedBody;
					}
				}
				catch (Exception ex)
				{
					txtMessage.Text = ex.Message;
				}
			}
		}

		private void DdlTemplate_SelectedIndexChanged(object sender, EventArgs e)
		{
			template_changed = true;
			Load_Template();

		}

		/// <summary>
		/// Stores the current template and message in the session, re-reads the credentials and
		/// passes them to SetSMSCredentials before sending. The event log entry records the raw
		/// message box text, not the username-substituted text that is sent.
		/// </summary>
		public void btnSend_Click(object sender, EventArgs e)
		{
			System.Diagnostics.EventLog hLog = new System.Diagnostics.EventLog();
			try
			{
				Session["CurrentTemplate"] = ddlTemplate.Text;
				Session["CurrentMessage"] = txtMessage.Text;
				IxviVex.PrinoLio SMS = new IxviVex.PrinoLio(((SessionManager)ACTSessionManager).Framework, SMS_Username, SMS_Password);

				SMS.GetWebCredentials(out SMS_Username, out SMS_Password, out replyto);
				SMS.SetSMSCredentials(SMS_Username, SMS_Password, replyto);

				ListItem item = ddPhoneNumbers.SelectedItem;
				string message = txtMessage.Text;
				// Personalise Message with information from Username
				if (!string.IsNullOrWhiteSpace(message))
					message = message.Replace(@"[USERNAME]", SMS_Username);
				bool logOk = true;
				try
				{
					if (!System.Diagnostics.EventLog.SourceExists("SMS4Web"))
						System.Diagnostics.EventLog.CreateEventSource("SMS4Web", "Application");
					hLog.Source = "SMS4Web";
					hLog.WriteEntry(string.Format("{0}-{1}\n{2}", item.Text, item.Value,txtMessage.Text), System.Diagnostics.EventLogEntryType.Information, 8);
				}
				catch
				{
					logOk = false;
				}
				// On success the browser shows an alert, then closes the window, and the message
				// box is cleared for the re-rendered page.
				if (SMS.SendSMS_Immediately(currentContact, item.Value, message, replyto))
				{
					if (logOk)
						hLog.WriteEntry(string.Format(@"Send successful"), System.Diagnostics.EventLogEntryType.Information, 8);
					ScriptManager.RegisterStartupScript(this, typeof(string), "Send Successful", @"alert('Message sent succcessfully');", true);
					ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), "closePage", "window.close();", true);
					txtMessage.Text = "";
				}
				else
				{
					if (logOk)
						hLog.WriteEntry(string.Format(@"Send unsuccessful"), System.Diagnostics.EventLogEntryType.Information, 8);
					ScriptManager.RegisterStartupScript(this, typeof(string), "Send Unsuccessful", @"alert('Message send failed');", true);
				}
			}
			catch (Exception ex)
			{
				ScriptManager.RegisterStartupScript(this, typeof(string), "Failure", string.Format(@"alert('{0}');",System.Web.HttpUtility.JavaScriptStringEncode(ex.Message+ex.StackTrace)), true);
			}
			finally
			{
				try
				{
					if (hLog != null)
						hLog.Close();
				}
				catch
				{
				}
			}
		}

		#region [ Helper Functions ]
	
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

		#region [ Database Initialisation Functions ]
		/// <summary>
		/// Same setup as Config.Initialise_Database but uses the name "SMS Sent" and returns right
		/// after creating the type. Errors are reported through a JavaScript alert rather than
		/// thrown.
		/// </summary>
		public void Initialise_Database()
		{
			try
			{
				ActFramework actfwk = ((SessionManager)ACTSessionManager).Framework;

				ActivityType at = actfwk.Activities.GetActivityType("SMS");
				if (at == null)
				{
					ScriptManager.RegisterStartupScript(this, typeof(string), "Prompt", @"SMS Activity Type Not Found - Creating Activity Type", true);
                    //Modify History Types here
					BareCustomHistoryType[] history_bare = new BareCustomHistoryType[]{
						new BareCustomHistoryType(@"SMS Sent",@"",HistoryClearType.Always,true),
						new BareCustomHistoryType(@"SMS Reply",@"",HistoryClearType.Never,false),
						new BareCustomHistoryType(@"SMS Alert",@"",HistoryClearType.Never,false),
						new BareCustomHistoryType(@"SMS Error",@"",HistoryClearType.IfSuccessful,false),
					};

					ActivityType PA = actfwk.Activities.GetActivityType("Personal Activity");

					actfwk.Activities.InsertCustomActivityType(@"SMS", @"", PA.Image, true, history_bare);
					at = actfwk.Activities.GetActivityType("SMS");

					ScriptManager.RegisterStartupScript(this, typeof(string), "Prompt", string.Format(@"SMS Activity Type Create - {0}", at != null ? "true" : "false"), true);
					return;
				}
				else if (at != null)
				{
					HistoryType sent = actfwk.Histories.GetHistoryType("SMS Sent");
					HistoryType receive = actfwk.Histories.GetHistoryType("SMS Reply");
					HistoryType alert = actfwk.Histories.GetHistoryType("SMS Alert");
					HistoryType error = actfwk.Histories.GetHistoryType("SMS Error");

					// Sizes the array to existing types plus missing ones, so i ends exactly at
					// its length after the appends below.
					int c = 0;
					if (sent == null) c++;
					if (receive == null) c++;
					if (alert == null) c++;
					if (error == null) c++;

					HistoryType[] h = actfwk.Histories.GetHistoryTypes(at, false, true);
					BareCustomHistoryType[] history_bare = new BareCustomHistoryType[h.Length + c];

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
						history_bare[i++] = new BareCustomHistoryType(@"SMS Sent", @"PrinoLio! Message Sent", hct, false);
					}
					if (receive == null)
					{
						HistoryClearType hct = successful ? HistoryClearType.Never : HistoryClearType.IfSuccessful;
						history_bare[i++] = new BareCustomHistoryType(@"SMS Reply", @"PrinoLio! Message Reply", hct, false);
					}
					if (alert == null)
					{
						HistoryClearType hct = successful ? HistoryClearType.Never : HistoryClearType.IfSuccessful;
						history_bare[i++] = new BareCustomHistoryType(@"SMS Alert", @"PrinoLio! Automated Alert", hct, false);
					}
					if (error == null)
					{
						HistoryClearType hct = successful ? HistoryClearType.Never : HistoryClearType.IfSuccessful;
						history_bare[i++] = new BareCustomHistoryType(@"SMS Error", @"PrinoLio! Automated Alert", hct, false);
					}
					if (sent == null || receive == null || alert == null || error == null)
						actfwk.Activities.UpdateCustomActivityType(at, true, history_bare);
				}
			}
			catch(Exception ex)
			{
				ScriptManager.RegisterStartupScript(this, typeof(string), "Failure", string.Format(@"alert('{0}');", System.Web.HttpUtility.JavaScriptStringEncode(ex.Message + ex.StackTrace)), true);

			}
				
		}

		/// <summary>
		/// True only when the "SMS" activity type exists and all four of "SMS Sent", "SMS Reply",
		/// "SMS Alert" and "SMS Error" appear among its history types. Names are matched exactly,
		/// so "Sent SMS" does not count.
		/// </summary>
		public bool Is_Database_Initialised(ActFramework actfwk)
		{
			bool initialised_atype=false;
			ActivityType at = actfwk.Activities.GetActivityType("SMS");
			if (at != null)
			{
				HistoryType[] h = actfwk.Histories.GetHistoryTypes(at,true);
				bool sent = false, receive = false, alert = false, error = false;
				foreach (HistoryType ht in h)
				{
					if (ht.Name == "SMS Sent") sent = true;
					else if (ht.Name == "SMS Reply") receive = true;
					else if (ht.Name == "SMS Alert") alert = true;
					else if (ht.Name == "SMS Error") error = true;
				}

				initialised_atype = sent & receive & alert & error;
			}

			return initialised_atype;
		}
		#endregion

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new EventHandler(this.Page_Load);
		}
	}

	/// <summary>
	/// Orders field descriptors by display name using culture-sensitive string comparison. Nulls
	/// sort first, and two nulls or the same instance compare equal.
	/// </summary>
	class cfdSorter : IComparer<ContactFieldDescriptor>
	{
		public int Compare(ContactFieldDescriptor x, ContactFieldDescriptor y)
		{
			if (x == y) return 0;
			else if (x == null && y != null) return -1;
			else if (x != null && y == null) return 1;

			return ((System.ComponentModel.MemberDescriptor)x).DisplayName.CompareTo((y as System.ComponentModel.MemberDescriptor).DisplayName);
		}
	}
}
