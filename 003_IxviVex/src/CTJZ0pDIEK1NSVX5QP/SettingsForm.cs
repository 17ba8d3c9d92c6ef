/*
 * Loads an SMS add-in's stored settings into a tabbed form, shows or hides controls according to
 * what the provider, account and user role allow, and handles the result of a background
 * registration. LoadSettings copies values from ActApp.Settings into the controls and into
 * ActSettings, and picks a default entry in CountryCombo. It probes three contact field
 * descriptors to decide which field-creation buttons stay enabled, then builds a fresh
 * AlertSettings for the current database and calls LoadAlertSettings. OnRegistrationCompleted
 * disables the trial link when the worker returns a trial Registration. ActApp and ActSettings are
 * dereferenced without checks, so both must be set before LoadSettings runs.
 */
using IxviVex;
using IxviVex.SMS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CTJZ0pDIEK1NSVX5QP
{
	internal partial class SettingsForm : Form
	{
		/// <summary>
		/// Source of every value LoadSettings reads: stored settings, provider name, account links,
		/// install path and the database and user context.
		/// </summary>
		public ActClass_SMS ActApp;

		/// <summary>
		/// Replaced with a new instance on each LoadSettings call, carrying the current database
		/// name and host before LoadAlertSettings is invoked.
		/// </summary>
		public SMSAlerts_Settings AlertSettings;

		/// <summary>
		/// Receives copies of the activation flag and code in LoadSettings; it is never created
		/// here, so it must already exist.
		/// </summary>
		private PrinoLio_Settings ActSettings;

		private bool hasPendingChanges;

		private bool isLoading;

		private BackgroundWorker registrationWorker;

		private SMSAlerts_Settings currentSettings;

		public string SelectedCountry;

		private IContainer components;

		private TextBox usernameBox;

		private TextBox PasswordBox;

		private GroupBox credentialsGroup;

		private Label userLabel;

		private Label passwordLabel;

		private Button okButton;

		private Button applyButton;

		private SaveFileDialog exportFileDialog;

		private Button registerButton;

		private TabControl mainTabs;

		private TabPage smsTab;

		private TabPage alertsTab;

		private GroupBox proxyGroup;

		private Label proxyUserLabel;

		private Label proxyPasswordLabel;

		private Label proxyDomainLabel;

		private Label proxyServerLabel;

		private TextBox ProxyPasswordBox;

		private TextBox ProxyUserBox;

		private TextBox ProxyHostBox;

		private Label proxyPortLabel;

		private NumericUpDown AmountInput;

		private TextBox proxyDomainTextBox;

		private Label autoCheckLabel;

		private CheckBox UseProxyCheck;

		private CheckBox autoCheckRepliesCheckBox;

		private Label autoCheckMinutesLabel;

		private NumericUpDown autoCheckMinutesUpDown;

		private ErrorProvider validationErrors;

		private TabPage emailTab;

		private GroupBox emailServerGroup;

		private NumericUpDown ProxyPortInput;

		private Label emailHostLabel;

		private Label emailUserLabel;

		private Label emailSecretLabel;

		private Label emailPortCaption;

		private TextBox emailPasswordTextBox;

		private TextBox emailUsernameTextBox;

		private TextBox emailServerTextBox;

		private CheckBox includeOriginalTextCheckBox;

		private LinkLabel newAccountLink;

		private TabPage trialTab;

		private LinkLabel providerLink;

		private Label providerNameLabel;

		private Label providerInfoLabel;

		private LinkLabel trialAccountLink;

		private Label providerStatusLabel;

		private CheckBox debugModeCheckBox;

		private Label trialLabel;

		private TabPage templatesTab;

		private TextBox TemplatePathBox;

		private Label activityTemplateLabel;

		private CheckBox rememberCheck;

		private Button insertButton;

		private Button ActivateButton;

		private PictureBox logoPictureBox;

		private LinkLabel TrialAccountLink;

		private TextBox replyAddressTextBox;

		private Label replyAddressLabel;

		private Button browseButton;

		private TextBox LogoPathBox;

		private Label defaultTemplateLabel;

		private Label sendStatusLabel;

		private GroupBox logGroup;

		private Label logStatusLabel;

		private Button ProceedButton;

		private CheckBox AcceptTermsCheck;

		private TabPage advancedTab;

		private ToolStrip toolStrip;

		private GroupBox DatabaseGroup;

		private TextBox ActPasswordBox;

		private Label actPasswordLabel;

		private TextBox ActUsernameBox;

		private Label accountHostLabel;

		private FlowLayoutPanel panelsFlow;

		private ToolStrip toolbar;

		private ToolStripButton addToolButton;

		private ToolStripSeparator toolbarSeparator;

		private ToolStripButton refreshToolButton;

		private ToolStripButton exportToolButton;

		private ToolStripButton deleteToolButton;

		private ToolStripButton helpToolButton;

		private Panel actionPanel;

		private ToolStripButton settingsToolButton;

		private GroupBox schedulingGroup;

		private Button scheduleButton;

		private CheckBox includeCountryCodeCheckBox;

		private ComboBox CountryCombo;

		private Label countryLabel;

		private Label scheduleLabel;

		private Label countryHintLabel;

		private GroupBox activationGroup;

		private Button activateCodeButton;

		private TextBox activationCodeTextBox;

		private Label notesLabel;

		private ToolStripDropDownButton optionsDropDown;

		private ToolStripMenuItem fileMenuItem;

		private ToolStripMenuItem editMenuItem;

		private ToolStripMenuItem viewMenuItem;

		private ToolStripMenuItem helpMenuItem;

		private CheckBox sundayCheckBox;

		private CheckBox saturdayCheckBox;

		private CheckBox fridayCheckBox;

		private CheckBox thursdayCheckBox;

		private CheckBox wednesdayCheckBox;

		private CheckBox tuesdayCheckBox;

		private CheckBox mondayCheckBox;

		private DateTimePicker endTimePicker;

		private Label startDateLabel;

		private Label endDateLabel;

		private DateTimePicker startTimePicker;

		private Label timeOfDayLabel;

		private NumericUpDown intervalUpDown;

		private Label intervalLabel;

		private Label unitsLabel;

		private ToolStripMenuItem exitMenuItem;

		private Panel buttonPanel;

		private Label statusLabel;

		private Label databaseLabel;

		private Button adminButton;

		private Label lastCheckLabel;

		private GroupBox diagnosticsGroup;

		private Button contactFieldButton;

		private Button clearCacheButton;

		private Button createFieldButton;

		private Label errorLabel;

		private Label connectionLabel;

		private Label dbFieldLabel;

		private Label lastErrorLabel;

		private Label serverStatusLabel;

		private TextBox buildInfoTextBox;

		private LinkLabel supportLink;

		private Label supportLabel;

		private Label licenceLabel;

		private PictureBox bannerPictureBox;

		private LinkLabel websiteLink;

		private Button openLogButton;

		private Label uptimeLabel;

		private Label memoryLabel;

		private Label versionInfoLabel;

		private TabPage logTab;

		private DataGridView historyGrid;

		private ToolStrip historyToolStrip;

		private ToolStripButton historyRefreshButton;

		private ToolStripSeparator historySeparator;

		private ToolStripButton historyClearButton;

		private DataGridViewTextBoxColumn dateColumn;

		private DataGridViewTextBoxColumn messageColumn;

		private DataGridViewTextBoxColumn recipientColumn;

		private Label retryLabel;

		private CheckBox emailRepliesCheckBox;

		private CheckBox emailSslCheckBox;

		private CheckBox emailTlsCheckBox;

		private Button sendTestButton;

		private ToolStripDropDownButton toolsDropDown;

		private ToolStripMenuItem connectMenuItem;

		private ToolStripMenuItem syncMenuItem;

		private ToolStripMenuItem reportMenuItem;

		private System.Windows.Forms.RadioButton smtpRadio;

		private System.Windows.Forms.RadioButton ixviVexRadio;

		private System.Windows.Forms.RadioButton outlookRadio;

		private Label StatusLabel;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadSettings()
		{
			// Removes the history tab from the visible tabs; the page object itself stays
			// referenced by logTab.
			mainTabs.TabPages.Remove(logTab);
			versionInfoLabel.Text = string.Format(StringTable.StringTable.WBPbIhuf66(86976), ActApp.Context.getFileVersion());
			buildInfoTextBox.Text = StringTable.StringTable.WBPbIhuf66(86988);
			// The link's current text is its own format string, so the designer text must hold a
			// placeholder for the provider name, and string.Format throws FormatException on
			// malformed braces.
			providerLink.Text = string.Format(providerLink.Text, ActApp.smsprovider_name);
			SetControlText(providerNameLabel, FormatString(providerNameLabel.Text, ActApp.smsprovider_name));
			providerStatusLabel.Text = (string)FormatString(GetControlText(providerStatusLabel), ActApp.smsprovider_name);
			SetControlText(usernameBox, ActApp.Settings.Username);
			PasswordBox.Text = ActApp.Settings.Password;
			SetCheckBoxChecked(emailRepliesCheckBox, ActApp.Settings.EmailReplies);
			SetCheckBoxChecked(autoCheckRepliesCheckBox, ActApp.Settings.AutoCheck4Replies);
			// Calling the handler directly applies whatever it does for the freshly set checkbox
			// state, without relying on an event being raised.
			OnAutoCheckChanged(autoCheckRepliesCheckBox, null);
			// NumericUpDown.Value throws ArgumentOutOfRangeException when the stored minutes fall
			// outside the control's Minimum to Maximum range; the same holds for the port
			// assignments below.
			autoCheckMinutesUpDown.Value = ActApp.Settings.AutoCheck4RepliesWaitMinutes;
			// If these radio buttons share a container, checking one clears the others, so when
			// more than one flag is true the last assignment, SMTP, is the one left checked.
			outlookRadio.Checked = ActApp.Settings.EmailViaOutlook;
			ixviVexRadio.Checked = ActApp.Settings.EmailViaIxviVex;
			smtpRadio.Checked = ActApp.Settings.EmailViaSMTP;
			emailServerTextBox.Text = ActApp.Settings.Email_Server;
			emailUsernameTextBox.Text = ActApp.Settings.Email_Username;
			SetControlText(emailPasswordTextBox, ActApp.Settings.Email_Password);
			// The email port is shown in ProxyPortInput, converted to decimal for the control's
			// Value.
			SetNumericValue(ProxyPortInput, IntToDecimal(ActApp.Settings.Email_Port));
			includeOriginalTextCheckBox.Checked = ActApp.Settings.IncludeOriginalTextInReply;
			emailSslCheckBox.Checked = ActApp.Settings.Email_SSL;
			emailTlsCheckBox.Checked = ActApp.Settings.Email_TLS;
			ProxyHostBox.Text = ActApp.Settings.Proxy_Server;
			AmountInput.Value = ActApp.Settings.Proxy_Port;
			ProxyUserBox.Text = ActApp.Settings.Proxy_Username;
			ProxyPasswordBox.Text = ActApp.Settings.Proxy_Password;
			proxyDomainTextBox.Text = ActApp.Settings.Proxy_Domain;
			ActSettings.Is_Activated = ActApp.Settings.Is_Activated;
			ActSettings.Activation_Code = ActApp.Settings.Activation_Code;
			debugModeCheckBox.Checked = ActApp.Settings.DebugMode;
			UseProxyCheck.Checked = ActApp.Settings.DefaultProxySettings;

			// The auto-check controls are hidden as a group when the settings report no support;
			// their values are still loaded above.
			bool supportsAutoCheck = ActApp.Settings.Supports_AutoCheck4Replies;
			autoCheckMinutesLabel.Visible = supportsAutoCheck;
			autoCheckMinutesUpDown.Visible = supportsAutoCheck;
			autoCheckRepliesCheckBox.Visible = supportsAutoCheck;
			includeOriginalTextCheckBox.Visible = supportsAutoCheck;

			rememberCheck.Checked = ActApp.Settings.UseActivityTypeTemplates;
			TemplatePathBox.Text = ActApp.Settings.DefaultActivityTemplate;
			LogoPathBox.Text = ActApp.Settings.DefaultTemplate;
			replyAddressTextBox.Text = ActApp.getReplyEmailAddress();
			// The list must be filled before the selection logic below, because both the lookup by
			// name and the fallback loop search its items.
			PopulateCountryList();
			AcceptTermsCheck.Checked = ActApp.Settings.ReplyLogging;

			string defaultCountryName = null;
			// A fallback name is looked up only when no numeric default country is stored;
			// otherwise it stays null and the name branch in the loop never matches.
			if (!ActApp.Settings.DefaultCountry.HasValue)
			{
				defaultCountryName = ActApp.GetDefaultCountryName();
			}
			// A stored country name takes priority; a failed lookup or an empty name leaves the
			// index at -1 and triggers the fallback search.
			if (!string.IsNullOrEmpty(ActApp.Settings.DefaultCountry_Name))
			{
				CountryCombo.SelectedIndex = FindComboItemIndex(CountryCombo, ActApp.Settings.DefaultCountry_Name);
			}
			else
			{
				CountryCombo.SelectedIndex = -1;
			}
			// Fallback: with DefaultCountry = 44, the loop selects the first item whose code is
			// 44. When DefaultCountry has a value, matching by name is never tried. If nothing
			// matches, no country is selected.
			if (CountryCombo.SelectedIndex == -1)
			{
				for (int i = 0; i < GetComboItemCount(CountryCombo.Items); i++)
				{
					if (ActApp.Settings.DefaultCountry.HasValue)
					{
						// Each item is cast to IxviVex.Country. An item of another type would
						// throw InvalidCastException here.
						if (GetCountryCode((IxviVex.Country)GetComboItemAt(CountryCombo.Items, i)) == ActApp.Settings.DefaultCountry.Value)
						{
							CountryCombo.SelectedIndex = i;
							break;
						}
					}
					else if (!string.IsNullOrEmpty(defaultCountryName) && defaultCountryName == ((IxviVex.Country)CountryCombo.Items[i]).Name)
					{
						CountryCombo.SelectedIndex = i;
						break;
					}
				}
			}

			SetCheckBoxChecked(includeCountryCodeCheckBox, ActApp.Settings.IncludeCountryCode);
			ActivateButton.Text = StringTable.StringTable.WBPbIhuf66(87428);
			// Once the add-in is initialised, registration is disabled and the button gets
			// different text; otherwise it stays enabled.
			if (ActApp.isInitialised())
			{
				registerButton.Enabled = false;
				registerButton.Text = StringTable.StringTable.WBPbIhuf66(87472);
			}
			else
			{
				SetControlText(registerButton, StringTable.StringTable.WBPbIhuf66(87448));
			}

			// newAccountLink is shown when its link exists. trialLabel is shown only when both
			// links exist. When only the trial link exists, TrialAccountLink moves into
			// newAccountLink's place. The trial link's own visibility is not changed here.
			if (!string.IsNullOrEmpty(ActApp.newaccount_link))
			{
				newAccountLink.Visible = true;
			}
			if (!IsStringEmpty(ActApp.trialaccount_link) && !string.IsNullOrEmpty(ActApp.newaccount_link))
			{
				trialLabel.Visible = true;
			}
			if (!string.IsNullOrEmpty(ActApp.trialaccount_link) && IsStringEmpty(ActApp.newaccount_link))
			{
				TrialAccountLink.Location = newAccountLink.Location;
			}

			bool isSubscriber = ActApp.Context.actfwk.ActDatabase.IsSubscriber;
			bool isRestrictedUser;
			// A user is restricted unless they are Administrator or Manager; for an Administrator
			// GetUserRole is not called.
			if (ActApp.Context.actfwk.CurrentUser.Role != ActApp.Context.actfwk.Roles.Role_Administrator)
			{
				isRestrictedUser = (Act.Framework.Roles.Role)GetUserRole(ActApp.Context.actfwk.CurrentUser) != ActApp.Context.actfwk.Roles.Role_Manager;
			}
			else
			{
				isRestrictedUser = false;
			}
			// Set when any of the three probed fields is missing; it decides whether the
			// explanatory messages below are added.
			bool fieldMissing = false;
			// A field counts as present when getFieldDescriptor returns without throwing; any
			// exception counts as missing. A present field disables its button and relabels it. A
			// missing field disables the button only for subscribers or restricted users, so
			// others can still create it.
			try
			{
				ActApp.Context.Contacts.getFieldDescriptor(StringTable.StringTable.WBPbIhuf66(87498));
				createFieldButton.Enabled = false;
				createFieldButton.Text = StringTable.StringTable.WBPbIhuf66(87524);
				lastErrorLabel.Visible = false;
				retryLabel.Visible = true;
			}
			catch
			{
				if (isSubscriber | isRestrictedUser)
				{
					SetControlEnabled(createFieldButton, false);
				}
				fieldMissing = true;
			}
			try
			{
				ActApp.Context.Contacts.getFieldDescriptor(StringTable.StringTable.WBPbIhuf66(87566));
				clearCacheButton.Enabled = false;
				SetControlText(clearCacheButton, StringTable.StringTable.WBPbIhuf66(87596));
				dbFieldLabel.Visible = false;
			}
			catch
			{
				if (isSubscriber | isRestrictedUser)
				{
					clearCacheButton.Enabled = false;
				}
				fieldMissing = true;
			}
			try
			{
				ActApp.Context.Contacts.getFieldDescriptor(StringTable.StringTable.WBPbIhuf66(87642));
				contactFieldButton.Enabled = false;
				SetControlText(contactFieldButton, StringTable.StringTable.WBPbIhuf66(87680));
				connectionLabel.Visible = false;
			}
			catch
			{
				if (isSubscriber | isRestrictedUser)
				{
					SetControlEnabled(contactFieldButton, false);
				}
				fieldMissing = true;
			}
			// Cleared first because the messages below are appended; a user who is both restricted
			// and a subscriber gets both messages.
			errorLabel.Text = "";
			if (fieldMissing)
			{
				if (isRestrictedUser)
				{
					Label label = errorLabel;
					label.Text = (string)GetControlText(label) + StringTable.StringTable.WBPbIhuf66(87734);
				}
				if (isSubscriber)
				{
					Label label = errorLabel;
					label.Text = label.Text + StringTable.StringTable.WBPbIhuf66(87850);
				}
			}

			// A new instance is built on every call, so any earlier alert settings held by the
			// form are discarded before LoadAlertSettings fills this one for the current database
			// and host.
			AlertSettings = new SMSAlerts_Settings();
			AlertSettings.Act_DatabaseName = ActApp.Context.actfwk.CurrentDatabase;
			AlertSettings.Act_DatabaseHost = ActApp.Context.actfwk.CurrentHost;
			LoadAlertSettings(null, null);

			// RefreshPanels runs each time panelsFlow's visibility changes.
			AddVisibleChangedHandler(panelsFlow, new EventHandler(RefreshPanels));
			// When the install path lacks the expected substring, the test button is hidden and
			// the method ends here; otherwise its text changes only if a file built from the
			// install path and database name exists.
			if (!ActApp.Context.installpath.Contains(StringTable.StringTable.WBPbIhuf66(87946)))
			{
				sendTestButton.Visible = false;
				return;
			}
			bool fileFound = FileExists(string.Format(StringTable.StringTable.WBPbIhuf66(87956), ActApp.Context.installpath, ActApp.Context.actfwk.CurrentDatabase));
			if (fileFound)
			{
				sendTestButton.Text = StringTable.StringTable.WBPbIhuf66(88024);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRegistrationCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// RunWorkerCompletedEventArgs.Result rethrows when the worker failed or was cancelled,
			// so this read can throw before the null check applies.
			if (e.Result == null)
			{
				return;
			}
			// Results that are not a Registration, or not a trial, leave the form unchanged; a
			// trial result disables the trial link and shows the result's text in StatusLabel.
			IxviVex.Registration registration = e.Result as IxviVex.Registration;
			if (registration != null && registration.isTrial)
			{
				TrialAccountLink.Enabled = false;
				StatusLabel.Text = e.Result.ToString();
			}
		}
	}
}
