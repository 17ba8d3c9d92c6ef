/*
 * Builds a modal dialog that composes an SMS from an optional template and sends it to one contact
 * or to a list of contacts, taken from the host's current contact and list or from an activity's
 * contacts. One constructor uses the current contact and list and may start a background credit
 * check; the other shows a checked picker of the activity's contacts and syncs Contact and
 * Contacts through ContactPickerClosed. The raw template lives in TemplateText, and
 * TemplatePickedPostLogic decides whether the message box shows it as is (several recipients) or
 * merged for one contact. SendClick routes to SendToSingleContact or SendToContacts; once trial
 * credits are loaded, a single send runs on a BackgroundWorker whose completion handler records
 * history and closes the dialog. The reply-to address is loaded on Load and saved on closing only
 * when it was changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using IxviVex;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Shared.Collections;
using Act.Shared.Windows.Forms;


namespace SmsSending
{
    partial class SmsComposeForm : Form
    {
        private IContainer components = null;
        private RadioButton rbDifferent;
        private RadioButton rbLastContact;
        private Label lblRepliesTo;
        private Button btnSend;
        private Button btnCancel;
        private ComboBox cbRepliesTo;
        private Label lblReplyAddress;
        private TextBox tbRepliesTo;
        private Label lbCharacters;
        private ToolStrip toolStrip;
        private ToolStripButton btnOpenTemplate;
        private ToolStripButton btnSaveTemplate;
        private Label lblPhoneNumber;
        private ComboBox cbPhoneNumber;
        private Label lblSendTo;
        private Panel pnlTopLine;
        private Panel pnlBottomLine;
        private ComboBox cbContacts;
        private PictureBox pbLogo;
        private RichTextBox rtbMessageText;
        private ToolStripLabel lbTrial;

        /// <summary>
        /// Recipient list for multi-contact sends; null means single-contact mode, which
        /// ContactPickerClosed sets when exactly one contact is checked.
        /// </summary>
        private ContactList Contacts = null;
        /// <summary>
        /// Contact used for merging and for single sends; null hides the current-contact option and
        /// makes SendToSingleContact refuse to send.
        /// </summary>
        private Contact Contact = null;
        /// <summary>
        /// Activity whose contacts fill the picker; it is null in the current-contact constructor
        /// and is passed to every merge.
        /// </summary>
        private IActivity Activity = null;
        private ActClass2 actApp;
        private ActClass_SMS actClass_Main;
        private ContactFieldDescriptor cfdTextboxContact;
        private PhoneNumberFieldDescriptor phFieldDesc;
        /// <summary>
        /// Checked picker created only by the activity constructor; when it is visible,
        /// TemplatePickedPostLogic uses its checked count instead of the radio buttons.
        /// </summary>
        private CheckedComboBox contactPicker;
        /// <summary>
        /// Raw template kept apart from the message box so it can be merged again whenever the
        /// recipients change; null or empty means the box text is left as it is.
        /// </summary>
        private string TemplateText = null;
        private BackgroundWorker credits;
        private BackgroundWorker sendSMS;
        /// <summary>
        /// Credit count from the trial registration; it stays null outside trial mode, and a null
        /// never compares as below one.
        /// </summary>
        private int? trialCredits = null;
        /// <summary>
        /// Set once a trial registration has been fetched; it sends single messages through the
        /// background SMS worker instead of SendSingleSMS.
        /// </summary>
        private bool CreditsLoaded = false;
        protected bool isDirty = false;
        /// <summary>
        /// Formats used by UpdateCharacterCount: {0} is the character count and {1} the number of
        /// 160-character messages.
        /// </summary>
        private string lbCharactersFormatZeroText = "{0} characters";
        private string lbCharactersFormatMessagesText = "{0} characters ({1} messages)";

        /// <summary>
        /// Disposes the designer container when called from code, then lets the base form dispose
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the fixed-size dialog: recipient radio buttons at the top, the message box
        /// between two divider lines, phone and reply-to choices below it, and a toolbar for
        /// template files. It also wires the click, load and closing handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbDifferent = new RadioButton();
            this.rbLastContact = new RadioButton();
            this.cbRepliesTo = new ComboBox();
            this.lblRepliesTo = new Label();
            this.btnSend = new Button();
            this.btnCancel = new Button();
            this.lblReplyAddress = new Label();
            this.tbRepliesTo = new TextBox();
            this.lbCharacters = new Label();
            this.toolStrip = new ToolStrip();
            this.btnOpenTemplate = new ToolStripButton();
            this.btnSaveTemplate = new ToolStripButton();
            this.lbTrial = new ToolStripLabel();
            this.lblPhoneNumber = new Label();
            this.cbPhoneNumber = new ComboBox();
            this.lblSendTo = new Label();
            this.pnlTopLine = new Panel();
            this.pnlBottomLine = new Panel();
            this.cbContacts = new ComboBox();
            this.pbLogo = new PictureBox();
            this.rtbMessageText = new RichTextBox();
            this.toolStrip.SuspendLayout();
            ((ISupportInitialize)(this.pbLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // rbDifferent
            // 
            this.rbDifferent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.rbDifferent.AutoEllipsis = true;
            this.rbDifferent.Location = new Point(68, 53);
            this.rbDifferent.Name = "rbDifferent";
            this.rbDifferent.Size = new Size(332, 19);
            this.rbDifferent.TabIndex = 0;
            this.rbDifferent.Text = "Selected contacts";
            this.rbDifferent.CheckedChanged += new EventHandler(this.rbDifferent_CheckedChanged);
            // 
            // rbLastContact
            // 
            this.rbLastContact.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.rbLastContact.AutoEllipsis = true;
            this.rbLastContact.Checked = true;
            this.rbLastContact.Location = new Point(68, 29);
            this.rbLastContact.Name = "rbLastContact";
            this.rbLastContact.Size = new Size(332, 19);
            this.rbLastContact.TabIndex = 1;
            this.rbLastContact.TabStop = true;
            this.rbLastContact.Text = "Current contact";
            // 
            // cbRepliesTo
            // 
            this.cbRepliesTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cbRepliesTo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbRepliesTo.Items.AddRange(new object[] {
            "Use Your Preferred E-mail Address",
            "Use a Different E-mail Address Below:"});
            this.cbRepliesTo.Location = new Point(104, 287);
            this.cbRepliesTo.Name = "cbRepliesTo";
            this.cbRepliesTo.Size = new Size(296, 21);
            this.cbRepliesTo.TabIndex = 4;
            this.cbRepliesTo.SelectedIndexChanged += new EventHandler(this.cbRepliesTo_SelectedIndexChanged);
            // 
            // lblRepliesTo
            // 
            this.lblRepliesTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblRepliesTo.Location = new Point(2, 286);
            this.lblRepliesTo.Name = "lblRepliesTo";
            this.lblRepliesTo.Size = new Size(96, 21);
            this.lblRepliesTo.TabIndex = 5;
            this.lblRepliesTo.Text = "Reply To:";
            this.lblRepliesTo.TextAlign = ContentAlignment.MiddleRight;
            // 
            // btnSend
            // 
            this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSend.Location = new Point(203, 347);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(96, 24);
            this.btnSend.TabIndex = 6;
            this.btnSend.Text = "Send";
            this.btnSend.Click += new EventHandler(this.SendClick);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Location = new Point(304, 347);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(96, 24);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.CloseClick);
            // 
            // lblReplyAddress
            // 
            this.lblReplyAddress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblReplyAddress.Location = new Point(2, 312);
            this.lblReplyAddress.Name = "lblReplyAddress";
            this.lblReplyAddress.Size = new Size(96, 20);
            this.lblReplyAddress.TabIndex = 14;
            this.lblReplyAddress.Text = "E-mail Address:";
            this.lblReplyAddress.TextAlign = ContentAlignment.MiddleRight;
            // 
            // tbRepliesTo
            // 
            this.tbRepliesTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbRepliesTo.Location = new Point(104, 313);
            this.tbRepliesTo.Name = "tbRepliesTo";
            this.tbRepliesTo.Size = new Size(296, 20);
            this.tbRepliesTo.TabIndex = 15;
            // 
            // lbCharacters
            // 
            this.lbCharacters.Location = new Point(5, 88);
            this.lbCharacters.Name = "lbCharacters";
            this.lbCharacters.Size = new Size(368, 16);
            this.lbCharacters.TabIndex = 16;
            this.lbCharacters.Text = "0 characters";
            this.lbCharacters.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = SystemColors.Control;
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.btnOpenTemplate,
            this.btnSaveTemplate,
            this.lbTrial});
            this.toolStrip.Location = new Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new Size(406, 25);
            this.toolStrip.TabIndex = 17;
            this.toolStrip.Text = "toolStrip";
            // 
            // btnOpenTemplate
            // 
            this.btnOpenTemplate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnOpenTemplate.Image = IxviVex.Properties.Resources.Open;
            this.btnOpenTemplate.ImageTransparentColor = Color.Magenta;
            this.btnOpenTemplate.Name = "btnOpenTemplate";
            this.btnOpenTemplate.Size = new Size(23, 22);
            this.btnOpenTemplate.Text = "Open Template";
            this.btnOpenTemplate.ToolTipText = "Open a message template";
            this.btnOpenTemplate.Click += new EventHandler(this.OpenTemplateClick);
            // 
            // btnSaveTemplate
            // 
            this.btnSaveTemplate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnSaveTemplate.Image = IxviVex.Properties.Resources.Save;
            this.btnSaveTemplate.ImageTransparentColor = Color.Magenta;
            this.btnSaveTemplate.Name = "btnSaveTemplate";
            this.btnSaveTemplate.Size = new Size(23, 22);
            this.btnSaveTemplate.Text = "Save Template";
            this.btnSaveTemplate.ToolTipText = "Save the message as a template";
            this.btnSaveTemplate.Click += new EventHandler(this.SaveTemplateClick);
            // 
            // lbTrial
            // 
            this.lbTrial.Alignment = ToolStripItemAlignment.Right;
            this.lbTrial.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lbTrial.Name = "lbTrial";
            this.lbTrial.Size = new Size(56, 22);
            this.lbTrial.Text = "Trial";
            // 
            // lblPhoneNumber
            // 
            this.lblPhoneNumber.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblPhoneNumber.Location = new Point(2, 260);
            this.lblPhoneNumber.Name = "lblPhoneNumber";
            this.lblPhoneNumber.Size = new Size(96, 21);
            this.lblPhoneNumber.TabIndex = 19;
            this.lblPhoneNumber.Text = "Phone Number:";
            this.lblPhoneNumber.TextAlign = ContentAlignment.MiddleRight;
            // 
            // cbPhoneNumber
            // 
            this.cbPhoneNumber.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cbPhoneNumber.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPhoneNumber.Items.AddRange(new object[] {
            "Mobile Phone",
            "Business Phone"});
            this.cbPhoneNumber.Location = new Point(104, 261);
            this.cbPhoneNumber.Name = "cbPhoneNumber";
            this.cbPhoneNumber.Size = new Size(296, 21);
            this.cbPhoneNumber.TabIndex = 18;
            // 
            // lblSendTo
            // 
            this.lblSendTo.AutoSize = true;
            this.lblSendTo.Location = new Point(8, 35);
            this.lblSendTo.Name = "lblSendTo";
            this.lblSendTo.Size = new Size(54, 13);
            this.lblSendTo.TabIndex = 20;
            this.lblSendTo.Text = "Send To:";
            // 
            // pnlTopLine
            // 
            this.pnlTopLine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlTopLine.BorderStyle = BorderStyle.FixedSingle;
            this.pnlTopLine.Location = new Point(8, 80);
            this.pnlTopLine.Name = "pnlTopLine";
            this.pnlTopLine.Size = new Size(392, 1);
            this.pnlTopLine.TabIndex = 21;
            // 
            // pnlBottomLine
            // 
            this.pnlBottomLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlBottomLine.BorderStyle = BorderStyle.FixedSingle;
            this.pnlBottomLine.Location = new Point(5, 251);
            this.pnlBottomLine.Name = "pnlBottomLine";
            this.pnlBottomLine.Size = new Size(395, 1);
            this.pnlBottomLine.TabIndex = 22;
            // 
            // cbContacts
            // 
            this.cbContacts.FormattingEnabled = true;
            this.cbContacts.Location = new Point(68, 31);
            this.cbContacts.Name = "cbContacts";
            this.cbContacts.Size = new Size(332, 21);
            this.cbContacts.TabIndex = 23;
            // 
            // pbLogo
            // 
            this.pbLogo.BackColor = Color.White;
            this.pbLogo.Image = IxviVex.Properties.Resources.prinolio_28;
            this.pbLogo.Location = new Point(5, 347);
            this.pbLogo.Name = "pbLogo";
            this.pbLogo.Size = new Size(136, 28);
            this.pbLogo.SizeMode = PictureBoxSizeMode.Zoom;
            this.pbLogo.TabIndex = 24;
            this.pbLogo.TabStop = false;
            // 
            // rtbMessageText
            // 
            this.rtbMessageText.BorderStyle = BorderStyle.None;
            this.rtbMessageText.Location = new Point(5, 107);
            this.rtbMessageText.Name = "rtbMessageText";
            this.rtbMessageText.Size = new Size(395, 138);
            this.rtbMessageText.TabIndex = 25;
            this.rtbMessageText.Text = "";
            // 
            // SmsComposeForm
            // 
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(406, 378);
            this.Controls.Add(this.rtbMessageText);
            this.Controls.Add(this.pbLogo);
            this.Controls.Add(this.cbContacts);
            this.Controls.Add(this.pnlBottomLine);
            this.Controls.Add(this.pnlTopLine);
            this.Controls.Add(this.lblSendTo);
            this.Controls.Add(this.lblPhoneNumber);
            this.Controls.Add(this.cbPhoneNumber);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.lbCharacters);
            this.Controls.Add(this.tbRepliesTo);
            this.Controls.Add(this.lblReplyAddress);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.lblRepliesTo);
            this.Controls.Add(this.cbRepliesTo);
            this.Controls.Add(this.rbLastContact);
            this.Controls.Add(this.rbDifferent);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmsComposeForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "PRINOLIO";
            this.FormClosing += new FormClosingEventHandler(this.SmsComposeForm_FormClosing);
            this.Load += new EventHandler(this.Form1_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((ISupportInitialize)(this.pbLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="app"></param>
        public SmsComposeForm(SmsGateway.SmsSender app)
        {
            InitializeComponent();
            this.Text = this.Text + " (" + ActClass_SMS.VersionString + ")";
            // The plain contacts combo is not used in this mode; the radio buttons choose the
            // recipients.
            this.cbContacts.Visible = false;

            actClass_Main = app;
            actApp = app.Context;
            lbTrial.Text = "";

            // The credit check runs only in trial mode with a token. It runs on a worker thread,
            // so the dialog opens without waiting for the network call.
            if (actClass_Main.Settings.inTrial == true && !string.IsNullOrWhiteSpace(actClass_Main.Settings.trialToken))
            {
                credits = new BackgroundWorker();
                credits.DoWork += GetCreditInfo;
                credits.RunWorkerCompleted += CreditsFetchComplete;
                credits.RunWorkerAsync();
            }

            // Recipients are the host's current contact and current contact list at the moment the
            // dialog opens.
            this.Contact = actApp.actapp.ApplicationState.CurrentContact;
            Contacts = actApp.actapp.ApplicationState.CurrentContactList;
            this.Activity = null;

            string af = actClass_Main.Settings.DefaultTemplate;
            // A default template is read only if a path is set and the file exists, so the box
            // opens already holding the merged text.
            if (!string.IsNullOrEmpty(af) && System.IO.File.Exists(af))
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(af);
                TemplateText = sr.ReadToEnd();
                sr.Close();

                TemplatePickedPostLogic();
            }

            // Must run after Contact and Contacts are set, because it labels or hides the radio
            // buttons based on them.
            InitializeSendOptions();
        }

        /// <summary>
        /// Runs on the UI thread after GetCreditInfo. A null result leaves the form unchanged, with
        /// CreditsLoaded false, so sends take the SendSingleSMS path.
        /// </summary>
        private void CreditsFetchComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result == null)
            {
                return;
            }

            Registration registration = e.Result as Registration;
            if (registration != null && registration.isTrial)
            {
                trialCredits = registration.trialCredits;

                lbTrial.Text = registration.ToShortTrialString();

                this.CreditsLoaded = true;
                // Send is disabled when no credits remain or the trial ended before today; for
                // example, trialCredits of 0 or an expiry of yesterday both disable it.
                if (this.trialCredits < 1 || (registration.trialExpiry.HasValue && registration.trialExpiry.Value < DateTime.Today))
                {
                    btnSend.Enabled = false;
                }
                // Trial mode allows only the current contact, so the selected-contacts option is
                // forced off and disabled.
                this.rbLastContact.Checked = true;
                this.rbDifferent.Enabled = false;
            }
        }

        /// <summary>
        /// Runs on the worker thread and blocks on the async fetch by reading Result; the
        /// registration becomes the worker result that CreditsFetchComplete reads.
        /// </summary>
        private void GetCreditInfo(object sender, DoWorkEventArgs e)
        {
            TrialRegistration.RegistrationClient trial = new TrialRegistration.RegistrationClient();

            Registration registration = trial.FetchTrialAsync(actClass_Main.Settings.trialToken).Result;

            e.Result = registration;
        }

        /// <summary>
        /// Activity variant: the recipients are the activity's contacts sorted by name, all checked
        /// in a picker, and the first of them becomes Contact.
        /// </summary>
        public SmsComposeForm(SmsGateway.SmsSender app, IActivity activity, string templateText)
        {
            InitializeComponent();
            // The radio buttons are hidden here; the picker's checked items choose between a
            // single send and a multi send.
            this.rbDifferent.Visible = false;
            this.rbLastContact.Visible = false;

            actClass_Main = app;
            actApp = app.Context;
            this.Text = this.Text + " (" + ActClass_SMS.VersionString + ")";

            Activity = activity;

            this.Contacts = actApp.actfwk.Activities.ActivityContactsAsContactList(Activity, actApp.Contacts.SortBy_ContactName);
            this.Contact = (Contacts != null && Contacts.Count > 0) ? Contacts[0] : null;

            // The picker takes the hidden contacts combo's size and location, so it fills the same
            // slot in the layout.
            contactPicker = new CheckedComboBox();
            contactPicker.Size = this.cbContacts.Size;
            contactPicker.Location = this.cbContacts.Location;
            this.cbContacts.Visible = false;
            foreach (Contact c in this.Contacts)
            {
                this.contactPicker.Items.Add(c, true);
            }
            this.Controls.Add(contactPicker);

            // Template precedence is the passed text, then the template for this activity type,
            // then the configured default activity template; a file path is read only if the file
            // exists.
            if (!string.IsNullOrEmpty(templateText))
            {
                TemplateText = templateText;
            }
            else
            {
                String templateDefault = actClass_Main.GetActivityTemplate(Activity.Type);
                if (String.IsNullOrEmpty(templateDefault))
                {
                    templateDefault = app.Settings.DefaultActivityTemplate;
                }

                if (!string.IsNullOrEmpty(templateDefault) && File.Exists(templateDefault))
                {
                    StreamReader templateReader = new StreamReader(templateDefault);
                    TemplateText = templateReader.ReadToEnd();
                    templateReader.Close();
                }
            }

            // Merges now with the first contact; ContactPickerClosed below runs it again once the
            // checked state is applied.
            TemplatePickedPostLogic();

            // These buttons stay hidden, but their Checked state still drives
            // TemplatePickedPostLogic and SendClick.
            if (this.Contacts.Count > 0)
            {
                this.rbDifferent.Checked = true;
            }
            else
            {
                this.rbLastContact.Checked = true;
            }

            InitializeSendOptions();
            // Called once by hand to sync Contact and Contacts with the initial all-checked state,
            // and only then subscribed, so each later close of the picker does the same.
            ContactPickerClosed(null, null);
            contactPicker.ComboBoxClosed += ContactPickerClosed;
        }

        /// <summary>
        /// Maps the picker's checked items onto the send mode. Exactly one checked contact gives a
        /// single send to that contact, with Contacts cleared. Zero or several reload Contacts by
        /// ID and select the multi send: three checked contacts give a three-item list, and none
        /// gives an empty list.
        /// </summary>
        private void ContactPickerClosed(object sender, EventArgs e)
        {
            if (contactPicker.CheckedItems.Count == 1)
            {
                this.Contact = (Contact)this.contactPicker.CheckedItems[0];
                this.Contacts = null;
                // Changing these radio buttons can raise rbLastContact's CheckedChanged, which
                // rebinds the phone choices and merges again before the explicit call at the end.
                this.rbLastContact.Checked = true;
            }
            else
            {
                List<Guid> ContactIDs = new List<Guid>();
                foreach (Contact ct in this.contactPicker.CheckedItems)
                {
                    ContactIDs.Add(ct.ID);
                }
                this.Contacts = actApp.actfwk.Contacts.GetContactsByID((SortCriteria[])null, ContactIDs.ToArray());

                this.rbDifferent.Checked = true;
            }

            TemplatePickedPostLogic();
        }

        /// <summary>
        /// Attached by InitializeSendOptions after the first phone binding, so earlier Checked
        /// changes in the constructors do not trigger it. It refreshes the phone choices and the
        /// merged text for the new recipient mode.
        /// </summary>
        private void rbLastContact_CheckedChanged(object sender, EventArgs e)
        {
            BindPhoneNumberFields();
            TemplatePickedPostLogic();
        }

        /// <summary>
        /// Setup shared by both constructors: picks the reply-to mode, looks up the phone and
        /// e-mail field descriptors by display name, binds the phone choices, labels or hides the
        /// recipient options and attaches the text handlers.
        /// </summary>
        private void InitializeSendOptions()
        {
            // Index 1 is the different-address option; cbRepliesTo_SelectedIndexChanged then
            // enables the reply box, and GetRecordHistoryOption returns FullHistoryDetails.
            this.cbRepliesTo.SelectedIndex = 1;

            this.phFieldDesc = actApp.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor("Mobile Phone");
            this.cfdTextboxContact = actApp.actfwk.Contacts.GetContactFieldDescriptor("E-mail");

            BindPhoneNumberFields();

            this.rbLastContact.CheckedChanged += new EventHandler(rbLastContact_CheckedChanged);

            if (this.Contact != null)
            {
                // The label becomes, for example, "Current contact {name} ({company})"; with no
                // contact the option is hidden.
                this.rbLastContact.Text = string.Format("{0} {1} ({2})", this.rbLastContact.Text, this.Contact.FullName, this.Contact.Company);
            }
            else
            {
                this.rbLastContact.Visible = false;
            }

            if (Contacts != null)
            {
                // Pluralised count: one contact gives "(1 contact)", three give "(3 contacts)".
                this.rbDifferent.Text = string.Format("{0} ({1} contact{2})", this.rbDifferent.Text, this.Contacts.Count, (this.Contacts.Count != 1) ? "s" : "");
            }
            else
            {
                this.rbDifferent.Visible = false;
            }

            // TemplatePickedPostLogic detaches and reattaches this handler each time it writes the
            // box.
            this.rtbMessageText.TextChanged += new EventHandler(rtbMessageText_TextChanged);
            this.tbRepliesTo.TextChanged += new EventHandler(tbRepliesTo_TextChanged);
            // Free typing is allowed only when the sending class permits it; otherwise the box is
            // disabled and only template loading changes it.
            this.rtbMessageText.Enabled = this.actClass_Main.CanIFreeTypeMesssages();
        }

        private void tbRepliesTo_TextChanged(object sender, EventArgs e)
        {

        }

        private void rbDifferent_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs only for edits made while the handler is attached; TemplatePickedPostLogic detaches
        /// it for its own writes.
        /// </summary>
        private void rtbMessageText_TextChanged(object sender, EventArgs e)
        {
            UpdateCharacterCount();

            // With a template active, edits in multi-contact mode become the new raw template, so
            // the send uses them. In single mode the template is dropped, so later merges no
            // longer overwrite the hand-edited text.
            if (!string.IsNullOrEmpty(TemplateText))
            {
                if (rbDifferent.Checked)
                {
                    TemplateText = rtbMessageText.Text;
                }
                else
                {
                    TemplateText = null;
                }
            }
        }

        /// <summary>
        /// Counts 160-character blocks by integer division: 100 characters give 100/160 = 0 and
        /// show "100 characters", while 200 give 1 and show "200 characters (2 messages)".
        /// </summary>
        private void UpdateCharacterCount()
        {
            int smsCount = rtbMessageText.Text.Length / 160;

            lbCharacters.Text = smsCount != 0 ? string.Format(lbCharactersFormatMessagesText, rtbMessageText.Text.Length, smsCount + 1) :
                                                string.Format(lbCharactersFormatZeroText, rtbMessageText.Text.Length);
        }

        /// <summary>
        /// Reads the chosen file whole into TemplateText, starting in the template folder, and
        /// merges it into the box for the current recipients.
        /// </summary>
        private void OpenTemplateClick(object sender, EventArgs e)
        {
            OpenFileDialog templateReader = new OpenFileDialog();
            templateReader.InitialDirectory = actApp.templatepath;
            templateReader.Filter = "XML Template Files (*.xml)|*.xml|All Files (*.*)|*.*";

            if (templateReader.ShowDialog() == DialogResult.OK)
            {
                StreamReader inputStream = new StreamReader(templateReader.FileName);
                TemplateText = inputStream.ReadToEnd();
                inputStream.Close();

                TemplatePickedPostLogic();
            }
        }

        /// <summary>
        /// Saves the box as it stands, which may be merged text rather than the raw template,
        /// overwriting any existing file.
        /// </summary>
        private void SaveTemplateClick(object sender, EventArgs e)
        {
            SaveFileDialog sf = new SaveFileDialog();
            sf.InitialDirectory = actApp.templatepath;
            sf.Filter = "XML Template Files (*.xml)|*.xml|All Files (*.*)|*.*";
            sf.DefaultExt = "xml";
            sf.Title = "Save Template";

            if (sf.ShowDialog() == DialogResult.OK)
            {
                StreamWriter tbr = new StreamWriter(sf.FileName, false);
                tbr.Write(rtbMessageText.Text);
                tbr.Close();
            }
        }

        /// <summary>
        /// Generates the message text from the template for the selected contacts.
        /// </summary>
        private void TemplatePickedPostLogic()
        {
            // Detaching keeps this method's own writes from reaching rtbMessageText_TextChanged,
            // which would replace or clear TemplateText. The handler is removed twice because the
            // constructors can leave it attached twice, once by an earlier call here and once by
            // InitializeSendOptions; removing a handler that is not attached does nothing.
            this.rtbMessageText.TextChanged -= new EventHandler(rtbMessageText_TextChanged);
            this.rtbMessageText.TextChanged -= new EventHandler(rtbMessageText_TextChanged);

            if (!string.IsNullOrEmpty(this.TemplateText))
            {
                // With the picker visible, more than one checked contact shows the raw template;
                // otherwise the template is merged with Contact.
                bool pickerVisible = (contactPicker != null) && contactPicker.Visible;

                if (pickerVisible)
                {
                    if (contactPicker.CheckedItems.Count > 1)
                    {
                        this.rtbMessageText.Text = this.TemplateText;
                    }
                    else
                    {
                        this.rtbMessageText.Text = actClass_Main.merge.MergeText(this.TemplateText, this.Contact, (Company)null, (Opportunity)null, this.Activity);
                    }
                }
                else if (this.rbDifferent.Checked || (this.Activity != null && this.Contacts != null && this.Contacts.Count > 1))
                {
                    // Without the picker, the multi-contact option, or an activity with several
                    // contacts, also keeps the raw template.
                    this.rtbMessageText.Text = this.TemplateText;
                }
                else
                {
                    // Single recipient: placeholders are filled from Contact and the activity,
                    // with no company or opportunity.
                    this.rtbMessageText.Text = actClass_Main.merge.MergeText(this.TemplateText, this.Contact, (Company)null, (Opportunity)null, this.Activity);
                }
            }

            // The count is refreshed even when no template is active, and the handler is
            // reattached last so user edits are tracked again.
            UpdateCharacterCount();
            this.rtbMessageText.TextChanged += new EventHandler(rtbMessageText_TextChanged);
        }

        /// <summary>
        /// This function sends the SMS to the current contact or to the selected contacts.
        /// </summary>
        private void SendClick(object sender, EventArgs e)
        {
            try
            {
                // Both buttons stay disabled while sending. Every early exit re-enables them
                // except the background path, which leaves that to its completion handler.
                EnableSendButtons(false);

                // Without a history type for sent messages nothing can be recorded, so the send is
                // refused.
                if (actClass_Main.htSent == null)
                {
                    MessageBox.Show("No history type found. Messages will not be recorded.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    EnableSendButtons(true);
                    return;
                }

                PhoneNumberFieldDescriptor phPicked = GetPhoneFieldToSendToWithSelection();

                if (phPicked == null)
                {
                    MessageBox.Show("No phone number has been selected.", "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    EnableSendButtons(true);
                    return;
                }

                // A single send checks opt-out here, before the confirmation; SendToContacts
                // checks each list member itself.
                if (this.rbLastContact.Checked)
                {
                    if (this.actClass_Main.HasOptedOut(Contact))
                    {
                        MessageBox.Show("This contact has opted out of receiving SMS messages.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        EnableSendButtons(true);
                        return;
                    }

                    // A null result means the background worker took over; the buttons stay
                    // disabled until sendSMS_RunWorkerCompleted runs.
                    bool? sent = SendToSingleContact(phPicked);

                    if (sent == true)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else if (sent == false)
                    {
                        EnableSendButtons(true);
                    }
                }
                else
                {
                    // Any false result, including a declined confirmation or the per-send limit,
                    // re-enables the buttons.
                    if (SendToContacts(phPicked))
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else
                    {
                        EnableSendButtons(true);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception from either path is shown and the buttons are re-enabled; debug
                // mode shows the inner exception message instead of the stack trace.
                if (actClass_Main.Settings.DebugMode)
                {
                    MessageBox.Show(string.Format("Error: {0}\r\n{1}", ex.Message, (ex.InnerException != null) ? ex.InnerException.Message : ""), "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(string.Concat(new string[] { "There was an error sending the message:\r\n", ex.Message, Environment.NewLine, Environment.NewLine, ex.StackTrace }), "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                EnableSendButtons(true);
            }
        }

        /// <summary>
        /// Sends the message to the current contact.
        /// </summary>
        /// <returns>True when sent, false when not sent, null when the message is sent in the background.</returns>
        private bool? SendToSingleContact(PhoneNumberFieldDescriptor ph)
        {
            try
            {
                EnableSendButtons(false);

                if (this.Contact == null)
                {
                    MessageBox.Show("No contact has been selected.", "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    EnableSendButtons(true);
                    return false;
                }

                // The chosen descriptor reads the number from the contact, which is then formatted
                // with the default country and the country-code setting.
                PhoneNumber phone = ph.GetValue(this.Contact) as PhoneNumber;
                string phoneNumber = actClass_Main.formatPhoneNumber(phone, actClass_Main.Settings.DefaultCountry, actClass_Main.Settings.IncludeCountryCode);

                // The prompt reads, for example, "Send this message to {name} ({company}) at
                // +{number} (Mobile Phone)?"; the company part is left out when empty, and the
                // plus appears only with country codes enabled.
                string confirmText = string.Format("Send this message to {0}{1} at {2} ({3})?",
                    this.Contact.FullName,
                    string.IsNullOrEmpty(this.Contact.Company) ? "" : " (" + this.Contact.Company + ")",
                    (actClass_Main.Settings.IncludeCountryCode ? "+" : "") + phoneNumber,
                    ph.DisplayName);

                DialogResult dr = MessageBox.Show(confirmText, "Send SMS", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (dr == DialogResult.Yes)
                {
                    // CreditsLoaded is set only after a trial registration loads, so trial sends
                    // go to the remote service on a worker thread and this method returns null at
                    // once.
                    if (CreditsLoaded == true)
                    {
                        sendSMS = new BackgroundWorker();

                        sendSMS.DoWork += sendSMS_DoWork;
                        sendSMS.RunWorkerCompleted += sendSMS_RunWorkerCompleted;

                        SmsRecord sms = new SmsRecord();
                        sms.contactId = this.Contact.ID.ToString("D");
                        sms.contactName = this.Contact.FullName;
                        sms.contactCompany = this.Contact.Company;
                        sms.dbName = actApp.actfwk.CurrentDatabase;
                        sms.dbUsername = actClass_Main.Settings.trialEmail;
                        sms.message = rtbMessageText.Text;
                        // The remote send always gets a plus-prefixed number, whatever the
                        // country-code setting.
                        sms.phoneNumber = "+" + phoneNumber;
                        sms.trialToken = actClass_Main.Settings.trialToken;

                        sendSMS.RunWorkerAsync(sms);

                        return null;
                    }

                    // Otherwise the send is synchronous, with a fresh message ID, the reply-to
                    // text and the history option taken from the reply-to combo.
                    return actClass_Main.SendSingleSMS(this.Contact, ph, actClass_Main.generateMessageID(), this.rtbMessageText.Text, this.tbRepliesTo.Text, GetRecordHistoryOption());
                }

                // Declining the confirmation counts as not sent, so SendClick re-enables the
                // buttons.
                return false;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(string.Format("There was an error sending the message:\r\n{0}\r\n{1}", ex.Message, actClass_Main.Settings.DebugMode ? ex.StackTrace : ""), "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Maps the reply-to choice to a history level: the preferred-address option gives
        /// NoHistoryDetails, anything else FullHistoryDetails.
        /// </summary>
        private RecordHistory GetRecordHistoryOption()
        {
            return (this.cbRepliesTo.Text == "Use Your Preferred E-mail Address") ? RecordHistory.NoHistoryDetails : RecordHistory.FullHistoryDetails;
        }

        /// <summary>
        /// Runs on the UI thread after sendSMS_DoWork; exceptions thrown there, including the
        /// opt-out and missing-contact checks, arrive in e.Error.
        /// </summary>
        private void sendSMS_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                EnableSendButtons(true);
                return;
            }

            SmsRecord sms = e.Result as SmsRecord;

            // Success is recognised only by the status text containing "Message sent". On success,
            // history is recorded with full details for this contact and the dialog closes with
            // OK; any other status is shown as an error and the buttons are re-enabled.
            if (
                !string.IsNullOrWhiteSpace(sms.sendStatus) &&
                sms.sendStatus.Contains("Message sent")
                )
            {
                actClass_Main.recordSentHistory(
                    RecordHistory.FullHistoryDetails,
                    actApp.actfwk.Contacts.GetContactAsContactList(Contact),
                    actApp.Users.get_MyRecord(),
                    sms.phoneNumber,
                    this.rtbMessageText.Text,
                    new uint?(actClass_Main.generateMessageID()),
                    tbRepliesTo.Text,
                    actClass_Main.htSent,
                    null,
                    null,
                    actApp.actfwk.CurrentUser,
                    false);

                MessageBox.Show(sms.sendStatus, "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Information);

                this.DialogResult = DialogResult.OK;

                Close();
            }
            else
            {
                MessageBox.Show(sms.sendStatus, "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                EnableSendButtons(true);
            }
        }

        /// <summary>
        /// Runs on a worker thread. It rechecks the app, the contact and the opt-out state,
        /// throwing so the completion handler can report the reason, then blocks on the remote send
        /// and stores its status on the record it returns.
        /// </summary>
        private void sendSMS_DoWork(object sender, DoWorkEventArgs e)
        {
            SmsRecord sms = e.Argument as SmsRecord;

            if (sms == null)
            {
                return;
            }

            if (actApp == null)
            {
                throw new Exception("App was not loaded");
            }

            if (this.Contact == null)
            {
                throw new Exception("Contact was not loaded");
            }

            if (actClass_Main.HasOptedOut(Contact))
            {
                throw new Exception("This contact has decided to opt-out of further SMS communication.");
            }

            TrialRegistration.RegistrationClient trial = new TrialRegistration.RegistrationClient();
            string status = trial.SendSmsAsync(sms).Result;
            sms.sendStatus = status;
            e.Result = sms;
        }

        /// <summary>
        /// Retrieves the phone field to send the sms to.
        /// </summary>
        /// <returns>Returns the phone field to send sms to.</returns>
        private PhoneNumberFieldDescriptor GetPhoneFieldToSendToWithSelection()
        {
            PhoneNumberFieldDescriptor retVal;

            // Combo items are expected to be ListItem entries wrapping a descriptor; no selection,
            // or a Value of another type, yields null, which SendClick reports.
            retVal = ((this.cbPhoneNumber.SelectedItem != null) ? ((this.cbPhoneNumber.SelectedItem as ListItem).Value as PhoneNumberFieldDescriptor) : null);

            return retVal;
        }

        private void LoadReplyEmailAddress()
        {
            string replyEmail = actClass_Main.getReplyEmailAddress();
            this.tbRepliesTo.Text = replyEmail;
            // Tag keeps the loaded address so SmsComposeForm_FormClosing can tell whether the user
            // changed it.
            this.tbRepliesTo.Tag = replyEmail;
        }

        private void SaveReplyEmailAddress()
        {
            actClass_Main.saveReplyEmailAddress(tbRepliesTo.Text);
        }

        /// <summary>
        /// Sends the message to all selected contacts that have a number and have not opted out.
        /// </summary>
        /// <param name="ph"></param>
        /// <returns></returns>
        private bool SendToContacts(PhoneNumberFieldDescriptor ph)
        {
            // Each early return hands back false, and SendClick then re-enables the buttons.
            EnableSendButtons(false);

            if (Contacts == null || Contacts.Count == 0)
            {
                MessageBox.Show("No contacts have been selected.", "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Error);
                EnableSendButtons(true);
                return false;
            }

            // The list check reads the phone as a plain contact field, looked up by the
            // descriptor's display name.
            ContactFieldDescriptor phoneField = (ContactFieldDescriptor)actApp.Contacts.getFieldDescriptor(ph.DisplayName);
            int validCount = 0;
            int missingCount = 0;
            int optedOutCount = 0;
            List<Guid> contactIDs = new List<Guid>();

            foreach (Contact contact in Contacts)
            {
                // A failing opt-out check is ignored, so that contact is judged only on whether it
                // has a phone number.
                try
                {
                    if (actClass_Main.HasOptedOut(contact))
                    {
                        optedOutCount++;
                        continue;
                    }
                }
                catch
                {
                }

                if (string.IsNullOrEmpty(actApp.Contacts.getField_String(contact, phoneField, (string)null)))
                {
                    missingCount++;
                }
                else
                {
                    validCount++;
                    contactIDs.Add(contact.ID);
                }
            }

            string confirmText = string.Empty;

            if (validCount == 0)
            {
                // For example, 2 opted out and 1 missing give "No messages have been sent: 2 opted
                // out, 1 lacks a phone number."
                MessageBox.Show(string.Format("No messages have been sent: {0} opted out, {1} lack{2} a phone number.", optedOutCount, missingCount, (missingCount != 1) ? "" : "s"), "PRINOLIO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                EnableSendButtons(true);
                return false;
            }

            // The wording depends on what was skipped. For example, 5 contacts with 2 opted out
            // and none missing give "2 contacts have opted out of SMS messages. Send the message
            // to the other 3 contacts using their Mobile Phone number?".
            if (validCount == Contacts.Count)
            {
                confirmText = string.Format("Send the message to all {0} contact{1}?", Contacts.Count, (Contacts.Count != 1) ? "s" : "");
            }
            else if (optedOutCount > 0 && missingCount == 0)
            {
                confirmText = string.Format("{0} contact{1} {5} opted out of SMS messages. Send the message to the other {2} contact{3} using their {4} number?",
                    optedOutCount, (optedOutCount != 1) ? "s" : "", validCount, (validCount != 1) ? "s" : "", ph.DisplayName, (optedOutCount != 1) ? "have" : "has");
            }
            else if (optedOutCount > 0 && missingCount > 0)
            {
                confirmText = string.Format("{0} contact{1} without a {4} number and {5} contact{6} who {7} opted out will be skipped. Send the message to the {2} contact{3} that remain{8}?",
                    missingCount, (missingCount != 1) ? "s" : "", validCount, (validCount != 1) ? "s" : "", ph.DisplayName,
                    optedOutCount, (optedOutCount != 1) ? "s" : "", (optedOutCount != 1) ? "have" : "has", (validCount != 1) ? "" : "s");
            }
            else
            {
                // Only missing numbers remain in this branch: 1 missing and 4 valid, with the
                // field Mobile Phone, give "1 contact lacks a Mobile Phone number and gets
                // skipped. Send the message to the other 4 contacts?".
                confirmText = string.Format("{0} contact{1} lack{5} a {4} number and get{6} skipped. Send the message to the other {2} contact{3}?",
                    missingCount, (missingCount != 1) ? "s" : "", validCount, (validCount != 1) ? "s" : "", ph.DisplayName,
                    (missingCount != 1) ? "" : "s", (missingCount != 1) ? "" : "s");
            }

            // The limit applies only when set above zero and counts only valid recipients; with a
            // limit of 10, 12 valid contacts are refused even if others were skipped.
            if (
                (actClass_Main.Settings.MaximumMessages_PerSend.HasValue) &&
                (actClass_Main.Settings.MaximumMessages_PerSend.Value > 0) &&
                (validCount > actClass_Main.Settings.MaximumMessages_PerSend.Value)
                )
            {
                MessageBox.Show(string.Format("You can only send to {0} contact{1} at a time.", actClass_Main.Settings.MaximumMessages_PerSend.Value, (actClass_Main.Settings.MaximumMessages_PerSend.Value <= 1) ? "" : "s"), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Only contacts that passed both checks are reloaded into the list that is sent.
            ContactList tempContactsList = actApp.actfwk.Contacts.GetContactsByID((SortCriteria[])null, contactIDs.ToArray());

            DialogResult dr = MessageBox.Show(confirmText, "Send Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr != DialogResult.Yes)
            {
                return false;
            }

            // The raw template is preferred over the box text, so multi sends keep their
            // placeholders; this merge passes no contact, only the activity.
            string body = actClass_Main.merge.MergeText(!string.IsNullOrEmpty(TemplateText) ? TemplateText : rtbMessageText.Text, (Contact)null, (Company)null, (Opportunity)null, Activity);

            // The list overload receives the phone field by display name rather than as a
            // descriptor.
            actClass_Main.SendSingleSMS(tempContactsList, ph.DisplayName, body, this.tbRepliesTo.Text, GetRecordHistoryOption());

            return true;
        }

        private void CloseClick(object sender, EventArgs e)
        {
            Close();
        }

        private void EnableSendButtons(bool c)
        {
            // Cancel is toggled together with Send, so that button cannot close the dialog
            // mid-send.
            this.btnSend.Enabled = c;
            this.btnCancel.Enabled = c;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            LoadReplyEmailAddress();
        }

        private void SmsComposeForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves only when the address differs from the one loaded in Form1_Load, compared as
            // strings.
            if ((string)tbRepliesTo.Tag != tbRepliesTo.Text)
            {
                SaveReplyEmailAddress();
            }
        }

        private void cbRepliesTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the different-address option makes the reply box editable; the preferred option
            // disables it.
            if (cbRepliesTo.SelectedIndex > -1)
            {
                string prefix = this.cbRepliesTo.Items[this.cbRepliesTo.SelectedIndex].ToString();

                if (prefix == "Use Your Preferred E-mail Address")
                {
                    this.tbRepliesTo.Enabled = false;
                }
                else if (prefix == "Use a Different E-mail Address Below:")
                {
                    this.tbRepliesTo.Enabled = true;
                }
            }
        }
    }
}
