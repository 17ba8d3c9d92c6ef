// frmMailMerge2: the merge selection dialog (the form is missing; written from Merge2Word.MergeEntity, which shows it and
// reads its Settings, the selected contacts, companies, groups and opportunities, the merge records and the
// invoicing records). It shows the records of the current view (the current record with its linked records, or
// the current lookup), the output (document, PDF, history, e-mail) and the follow-up activity; OK builds the merge
// records with Merge_Records.GetRecordCombinations. "Save settings..." writes the choices as a settings file that
// the settings menu runs. Given a settings file to run (showProgress), it merges the current record at once.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;

namespace IxviVex
{
    public class frmMailMerge2 : Form
    {
        private readonly ActClass2 actContext;
        private readonly Merge2Word merge2Word;
        private readonly CustomSubEntity subEntity;
        private readonly bool runSettings;
        private readonly string viewName;

        private readonly RadioButton rbCurrentRecord = new RadioButton { Name = "rbCurrentRecord", Text = "Current record", Checked = true, AutoSize = true };
        private readonly RadioButton rbCurrentLookup = new RadioButton { Name = "rbCurrentLookup", Text = "Current lookup", AutoSize = true };
        private readonly CheckedListBox lstContacts = new CheckedListBox { Name = "lstContacts", CheckOnClick = true };
        private readonly CheckedListBox lstCompanies = new CheckedListBox { Name = "lstCompanies", CheckOnClick = true };
        private readonly CheckedListBox lstGroups = new CheckedListBox { Name = "lstGroups", CheckOnClick = true };
        private readonly CheckedListBox lstOpportunities = new CheckedListBox { Name = "lstOpportunities", CheckOnClick = true };

        private readonly CheckBox chkDocument = new CheckBox { Name = "chkDocument", Text = "Merge to document", AutoSize = true };
        private readonly TextBox txtTemplate = new TextBox { Name = "txtTemplate", Width = 330 };
        private readonly RadioButton rbWord = new RadioButton { Name = "rbWord", Text = "Word", AutoSize = true, Checked = true };
        private readonly RadioButton rbPDF = new RadioButton { Name = "rbPDF", Text = "PDF", AutoSize = true };
        private readonly CheckBox chkAttach = new CheckBox { Name = "chkAttach", Text = "Attach to history", AutoSize = true };
        private readonly ComboBox cmbHistoryType = new ComboBox { Name = "cmbHistoryType", Width = 150 };
        private readonly CheckBox chkOpen = new CheckBox { Name = "chkOpen", Text = "Open document", AutoSize = true };
        private readonly TextBox txtFilename = new TextBox { Name = "txtFilename", Width = 330 };
        private readonly TextBox txtPassword = new TextBox { Name = "txtPassword", Width = 150 };

        private readonly CheckBox chkEmail = new CheckBox { Name = "chkEmail", Text = "Merge to e-mail", AutoSize = true };
        private readonly CheckBox chkRelated = new CheckBox { Name = "chkRelated", Text = "Related contacts", AutoSize = true };
        private readonly TextBox txtSubject = new TextBox { Name = "txtSubject", Width = 330 };
        private readonly TextBox txtBodyTemplate = new TextBox { Name = "txtBodyTemplate", Width = 330 };
        private readonly TextBox txtAttachmentTemplate = new TextBox { Name = "txtAttachmentTemplate", Width = 330 };
        private readonly TextBox txtTo = new TextBox { Name = "txtTo", Width = 330 };
        private readonly TextBox txtCC = new TextBox { Name = "txtCC", Width = 330 };
        private readonly TextBox txtBCC = new TextBox { Name = "txtBCC", Width = 330 };
        private readonly CheckBox chkAttachPDF = new CheckBox { Name = "chkAttachPDF", Text = "Attach as PDF", AutoSize = true };
        private readonly CheckBox chkSelectedDocs = new CheckBox { Name = "chkSelectedDocs", Text = "Attach selected documents", AutoSize = true };
        private readonly CheckBox chkSendNow = new CheckBox { Name = "chkSendNow", Text = "Send immediately", AutoSize = true };

        private readonly CheckBox chkActivity = new CheckBox { Name = "chkActivity", Text = "Schedule activity", AutoSize = true };
        private readonly ComboBox cmbActivityType = new ComboBox { Name = "cmbActivityType", Width = 150 };
        private readonly TextBox txtRegarding = new TextBox { Name = "txtRegarding", Width = 330 };
        private readonly TextBox txtStartsIn = new TextBox { Name = "txtStartsIn", Width = 150 };
        private readonly TextBox txtDuration = new TextBox { Name = "txtDuration", Width = 150 };
        private readonly TextBox txtLocation = new TextBox { Name = "txtLocation", Width = 330 };
        private readonly ComboBox cmbPriority = new ComboBox { Name = "cmbPriority", Width = 150 };
        private readonly ComboBox cmbScheduledFor = new ComboBox { Name = "cmbScheduledFor", Width = 150 };

        private readonly CheckBox chkInvoices = new CheckBox { Name = "chkInvoices", Text = "Merge approved invoices", AutoSize = true };
        private readonly ProgressBar progress = new ProgressBar { Dock = DockStyle.Bottom, Height = 12, Visible = false };

        public Quotes4Act_Settings Settings { get; private set; }
        public ContactList SelectedContacts { get; private set; }
        public CompanyList SelectedCompanies { get; private set; }
        public GroupList SelectedGroups { get; private set; }
        public OpportunityList SelectedOpportunities { get; private set; }
        public List<Merge_Records> MergeRecords { get; private set; }
        public Dictionary<string, FenlaVia_MergeRecord> FenlaVia_InvoicingRecords { get; private set; }

        public frmMailMerge2(ActClass2 ac, Quotes4Act_Settings settings, Merge2Word m2w, bool showProgress, bool documentAttachment, bool relatedContacts)
            : this(null, ac, settings, m2w, showProgress, documentAttachment, relatedContacts) { }

        public frmMailMerge2(CustomSubEntity primary, ActClass2 ac, Quotes4Act_Settings settings, Merge2Word m2w, bool showProgress, bool documentAttachment, bool relatedContacts)
        {
            actContext = ac;
            merge2Word = m2w;
            subEntity = primary;
            runSettings = showProgress;
            Settings = settings ?? new Quotes4Act_Settings();
            viewName = ac.actapp == null || ac.actapp.CurrentView == null ? "" : ac.actapp.CurrentView.InterfaceDisplayName();

            Text = "Merge to Word";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(900, 560);

            chkSelectedDocs.Enabled = documentAttachment;
            chkRelated.Enabled = relatedContacts;
            chkInvoices.Visible = CustomFunctionatlity.FenlaVia_Enabled;

            var records = new GroupBox { Text = "Records", Location = new Point(8, 8), Size = new Size(420, 500) };
            var choice = Flow(rbCurrentRecord, rbCurrentLookup);
            choice.Location = new Point(8, 14);
            records.Controls.Add(choice);
            AddList(records, "Contacts", lstContacts, 40);
            AddList(records, "Companies", lstCompanies, 155);
            AddList(records, "Groups", lstGroups, 270);
            AddList(records, "Opportunities", lstOpportunities, 385);
            rbCurrentRecord.CheckedChanged += (s, e) => FillRecords();

            var output = new TableLayoutPanel { Location = new Point(436, 8), Size = new Size(456, 500), ColumnCount = 2, AutoScroll = true };
            Row(output, chkDocument, Flow(rbWord, rbPDF));
            Row(output, "Template", Browse(txtTemplate, "Word or HTML file|*.doc;*.docx;*.dot;*.dotx;*.htm;*.html"));
            Row(output, "File name", txtFilename);
            Row(output, "Password", txtPassword);
            Row(output, chkAttach, cmbHistoryType);
            Row(output, chkOpen, chkInvoices);
            Row(output, chkEmail, Flow(chkRelated, chkSendNow));
            Row(output, "Subject", txtSubject);
            Row(output, "Body template", Browse(txtBodyTemplate, "Word or HTML file|*.doc;*.docx;*.dot;*.dotx;*.htm;*.html"));
            Row(output, "Attachment", Browse(txtAttachmentTemplate, "Word file|*.doc;*.docx;*.dot;*.dotx"));
            Row(output, "To fields", txtTo);
            Row(output, "CC fields", txtCC);
            Row(output, "BCC", txtBCC);
            Row(output, chkAttachPDF, chkSelectedDocs);
            Row(output, chkActivity, cmbActivityType);
            Row(output, "Regarding", txtRegarding);
            Row(output, "Starts in", txtStartsIn);
            Row(output, "Duration", txtDuration);
            Row(output, "Location", txtLocation);
            Row(output, "Priority", cmbPriority);
            Row(output, "Scheduled for", cmbScheduledFor);

            var ok = new Button { Text = "Merge", DialogResult = DialogResult.OK, Location = new Point(730, 520), Name = "btnOK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(812, 520), Name = "btnCancel" };
            var save = new Button { Text = "Save settings...", Location = new Point(436, 520), AutoSize = true, Name = "btnSave" };
            save.Click += (s, e) => SaveSettings();
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { records, output, ok, cancel, save, progress });

            cmbPriority.Items.AddRange(new object[] { "Low", "Normal", "High" });
            cmbScheduledFor.Items.Add("Current User");
            try { cmbScheduledFor.Items.AddRange(actContext.Framework.Users.Users.Select(u => (object)u.UserLogOn).ToArray()); } catch { }
            try { cmbHistoryType.Items.AddRange(actContext.Framework.Histories.GetHistoryTypes(null, false).Select(t => (object)t.Name).ToArray()); } catch { }
            try { cmbActivityType.Items.AddRange(actContext.Framework.Activities.GetActivityTypes().Select(t => (object)t.Name).ToArray()); } catch { }
            ShowSettings(Settings);
            FillRecords();
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) Accept(); };
            if (runSettings)
                Shown += (s, e) => { progress.Visible = true; progress.Style = ProgressBarStyle.Marquee; DialogResult = DialogResult.OK; };
        }

        private static FlowLayoutPanel Flow(params Control[] controls)
        {
            var f = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = new Padding(0) };
            f.Controls.AddRange(controls);
            return f;
        }

        private static void AddList(GroupBox box, string caption, CheckedListBox list, int top)
        {
            box.Controls.Add(new Label { Text = caption, Location = new Point(8, top), AutoSize = true });
            list.Location = new Point(8, top + 18);
            list.Size = new Size(400, 92);
            box.Controls.Add(list);
        }

        private static void Row(TableLayoutPanel t, object left, Control right)
        {
            t.Controls.Add(left as Control ?? new Label { Text = (string)left, AutoSize = true, Anchor = AnchorStyles.Left });
            t.Controls.Add(right);
        }

        private Control Browse(TextBox box, string filter)
        {
            var b = new Button { Text = "...", Width = 28 };
            b.Click += (s, e) =>
            {
                using (var o = new OpenFileDialog { Filter = filter, InitialDirectory = actContext.templatepath })
                    if (o.ShowDialog(this) == DialogResult.OK) box.Text = o.FileName;
            };
            return Flow(box, b);
        }

        private void ShowSettings(Quotes4Act_Settings s)
        {
            rbCurrentLookup.Checked = s.UseCurrentLookup;
            chkDocument.Checked = s.MergeToDocument;
            rbPDF.Checked = s.MergeToPDF;
            txtTemplate.Text = s.DocumentTemplate;
            txtFilename.Text = s.FilenameTemplate;
            txtPassword.Text = s.DocumentPassword;
            chkAttach.Checked = s.AttachDocument;
            cmbHistoryType.Text = s.HistoryType;
            chkOpen.Checked = s.OpenDocument;
            chkEmail.Checked = s.MergeToEmail;
            chkRelated.Checked = s.MergeToRelatedContacts && chkRelated.Enabled;
            chkSendNow.Checked = s.SendImmediately;
            txtSubject.Text = s.EmailSubject;
            txtBodyTemplate.Text = s.EmailBodyTemplate;
            txtAttachmentTemplate.Text = s.EmailAttachmentTemplate;
            txtTo.Text = s.GetToFields();
            txtCC.Text = s.GetCCFields();
            txtBCC.Text = s.Email_BCC;
            chkAttachPDF.Checked = s.AttachAsPDF;
            chkSelectedDocs.Checked = s.AttachSelectedDocuments && chkSelectedDocs.Enabled;
            chkActivity.Checked = s.ScheduleActivity;
            cmbActivityType.Text = s.ActivityType;
            txtRegarding.Text = s.ActivityRegarding;
            txtStartsIn.Text = s.ActivityStartsIn;
            txtDuration.Text = s.ActivityDuration;
            txtLocation.Text = s.ActivityLocation;
            cmbPriority.Text = s.ActivityPriority;
            cmbScheduledFor.Text = string.IsNullOrEmpty(s.ActivityScheduledFor) ? "Current User" : s.ActivityScheduledFor;
        }

        /// <summary>The dialog's choices as settings; the recipients are resolved as the settings file reader does.</summary>
        private Quotes4Act_Settings ReadSettings()
        {
            var s = Settings;
            s.UseCurrentRecord = rbCurrentRecord.Checked;
            s.UseCurrentLookup = rbCurrentLookup.Checked;
            s.MergeToDocument = chkDocument.Checked;
            s.MergeToPDF = rbPDF.Checked;
            s.MergeToWord = rbWord.Checked;
            s.DocumentTemplate = txtTemplate.Text;
            s.FilenameTemplate = txtFilename.Text;
            s.DocumentPassword = txtPassword.Text;
            s.AttachDocument = chkAttach.Checked;
            s.HistoryType = cmbHistoryType.Text;
            s.OpenDocument = chkOpen.Checked;
            s.MergeToEmail = chkEmail.Checked;
            s.MergeToRelatedContacts = chkRelated.Checked;
            s.SendImmediately = chkSendNow.Checked;
            s.EmailSubject = txtSubject.Text;
            s.EmailBodyTemplate = txtBodyTemplate.Text;
            s.EmailAttachmentTemplate = txtAttachmentTemplate.Text;
            s.Email_BCC = txtBCC.Text;
            s.Email_IncludeBCC = !string.IsNullOrWhiteSpace(txtBCC.Text);
            s.AttachAsPDF = chkAttachPDF.Checked;
            s.AttachAsWord = !chkAttachPDF.Checked;
            s.AttachSelectedDocuments = chkSelectedDocs.Checked;
            s.ScheduleActivity = chkActivity.Checked;
            s.ActivityType = cmbActivityType.Text;
            s.ActivityRegarding = txtRegarding.Text;
            s.ActivityStartsIn = txtStartsIn.Text;
            s.ActivityDuration = txtDuration.Text;
            s.ActivityLocation = txtLocation.Text;
            s.ActivityPriority = cmbPriority.Text;
            s.ActivityScheduledFor = cmbScheduledFor.Text;
            s.ToEmailFieldDescriptors = Recipients(txtTo.Text);
            s.CCEmailFieldDescriptors = Recipients(txtCC.Text);
            return s;
        }

        /// <summary>The recipient fields, by display name: "Field" is a contact, company or group field of the merged
        /// records, "Relationship.Field" the contact field of the contacts related that way.</summary>
        private List<object> Recipients(string fields)
        {
            var list = new List<object>();
            foreach (string entry in (fields ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()))
            {
                int dot = entry.IndexOf('.');
                MutableEntityFieldDescriptor field = Descriptor(dot < 0 ? entry : entry.Substring(dot + 1), dot >= 0);
                if (field == null) continue;
                if (dot < 0) list.Add(field);
                else list.Add(new Quotes4Act_RelatedContactField { Label = entry, FieldDescriptor = field, Relationship = entry.Substring(0, dot) });
            }
            return list;
        }

        private MutableEntityFieldDescriptor Descriptor(string name, bool contactOnly)
        {
            try { return actContext.Contacts.getFieldDescriptor(name); } catch { }
            if (contactOnly) return null;
            try { return actContext.Companies.getFieldDescriptor(name); } catch { }
            try { return actContext.Groups.getFieldDescriptor(name); } catch { }
            return null;
        }

        private void SaveSettings()
        {
            using (var d = new SaveFileDialog { Filter = "Merge settings|*.xml", InitialDirectory = merge2Word.GetSettingsTemplatesFolder() })
            {
                if (d.ShowDialog(this) != DialogResult.OK) return;
                Quotes4Act_Settings.writeXmlConfiguration(ReadSettings(), d.FileName);
                merge2Word.AddSettingsTemplateMenus();
            }
        }

        /// <summary>The records to list: the current record of the view and its linked records, or the view's lookup, every record of it checked.</summary>
        private void FillRecords()
        {
            foreach (var l in new[] { lstContacts, lstCompanies, lstGroups, lstOpportunities }) l.Items.Clear();
            var state = actContext.actapp == null ? null : actContext.actapp.ApplicationState;
            MutableEntity primary = subEntity;
            if (primary == null && state != null)
            {
                switch (viewName)
                {
                    case "Contacts": primary = state.CurrentContact; break;
                    case "Companies": primary = state.CurrentCompany; break;
                    case "Groups": primary = state.CurrentGroup; break;
                    case "Opportunities": primary = state.CurrentOpportunity; break;
                }
            }
            if (rbCurrentLookup.Checked && subEntity == null && state != null)
            {
                if (primary is Contact) Fill(lstContacts, state.CurrentContactList.Cast<MutableEntity>(), null);
                else if (primary is Company) Fill(lstCompanies, state.CurrentCompanyList.Cast<MutableEntity>(), null);
                else if (primary is Group) Fill(lstGroups, state.CurrentGroupList.Cast<MutableEntity>(), null);
                else if (primary is Opportunity) Fill(lstOpportunities, state.CurrentOpportunityList.Cast<MutableEntity>(), null);
                return;
            }
            if (primary is Contact)
            {
                var c = (Contact)primary;
                Fill(lstContacts, new[] { c }, c);
                if (c.CompanyID != Guid.Empty) Fill(lstCompanies, actContext.Framework.Companies.GetCompaniesByID(null, c.CompanyID).Cast<MutableEntity>(), null);
                Fill(lstGroups, actContext.Framework.Groups.GetGroupsByStaticContact(c, null).Cast<MutableEntity>(), null);
                Fill(lstOpportunities, c.GetOpportunities(null).Cast<MutableEntity>(), null);
            }
            else if (primary is Company)
            {
                var co = (Company)primary;
                Fill(lstCompanies, new[] { co }, co);
                Fill(lstContacts, co.GetContacts(null).Cast<MutableEntity>(), null);
                Fill(lstOpportunities, co.GetOpportunities(null).Cast<MutableEntity>(), null);
            }
            else if (primary is Group)
            {
                var g = (Group)primary;
                Fill(lstGroups, new[] { g }, g);
                Fill(lstContacts, g.GetContacts(null).Cast<MutableEntity>(), null);
                Fill(lstOpportunities, g.GetOpportunities(null).Cast<MutableEntity>(), null);
            }
            else if (primary is Opportunity)
            {
                var o = (Opportunity)primary;
                Fill(lstOpportunities, new[] { o }, o);
                Fill(lstContacts, o.GetContacts(null).Cast<MutableEntity>(), null);
                Fill(lstCompanies, o.GetCompanies(null).Cast<MutableEntity>(), null);
                Fill(lstGroups, o.GetGroups(null).Cast<MutableEntity>(), null);
            }
            else if (primary is CustomSubEntity)
            {
                var ce = (CustomSubEntity)primary;
                Fill(lstContacts, ce.GetContacts(null).Cast<MutableEntity>(), null);
                Fill(lstCompanies, ce.GetCompanies(null).Cast<MutableEntity>(), null);
                Fill(lstGroups, ce.GetGroups(null).Cast<MutableEntity>(), null);
                Fill(lstOpportunities, ce.GetOpportunities(null).Cast<MutableEntity>(), null);
            }
        }

        /// <summary>Lists the records; the current one (or, with none named, every one) is checked.</summary>
        private static void Fill(CheckedListBox list, IEnumerable<MutableEntity> items, MutableEntity current)
        {
            foreach (var item in items)
                list.Items.Add(item, current == null || item.ID == current.ID);
            list.Invalidate(); // Mono draws the last item's check only when the list is redrawn
        }

        private Guid[] Checked(CheckedListBox list)
        {
            return list.CheckedItems.Cast<MutableEntity>().Select(e => e.ID).ToArray();
        }

        /// <summary>OK: the settings, the checked records and the merge records that they make.</summary>
        private void Accept()
        {
            Settings = ReadSettings();
            var fw = actContext.Framework;
            SelectedContacts = fw.Contacts.GetContactsByID(null, Checked(lstContacts));
            SelectedCompanies = fw.Companies.GetCompaniesByID(null, Checked(lstCompanies));
            SelectedGroups = fw.Groups.GetGroupsByID(null, Checked(lstGroups));
            SelectedOpportunities = fw.Opportunities.GetOpportunitiesByID(null, Checked(lstOpportunities));
            FenlaVia_InvoicingRecords = chkInvoices.Visible && chkInvoices.Checked
                ? CustomFunctionatlity.GetCompaniesToMerge(actContext, SelectedCompanies.Count == 1 ? SelectedCompanies[0] : null) : null;

            if (subEntity != null)
                MergeRecords = Merge_Records.GetRecordCombinations(subEntity, SelectedContacts, SelectedCompanies, SelectedGroups, SelectedOpportunities);
            else if (Settings.UseCurrentLookup)
            {
                switch (viewName)
                {
                    case "Companies": MergeRecords = Merge_Records.GetRecordCombinations((MutableEntityList)SelectedCompanies); break;
                    case "Groups": MergeRecords = Merge_Records.GetRecordCombinations((MutableEntityList)SelectedGroups); break;
                    case "Opportunities": MergeRecords = Merge_Records.GetRecordCombinations((MutableEntityList)SelectedOpportunities); break;
                    default: MergeRecords = Merge_Records.GetRecordCombinations((MutableEntityList)SelectedContacts); break;
                }
            }
            else
            {
                MergeRecords = new List<Merge_Records>();
                switch (viewName)
                {
                    case "Companies":
                        foreach (Company co in SelectedCompanies) MergeRecords.AddRange(Merge_Records.GetRecordCombinations(co, SelectedContacts, SelectedGroups, SelectedOpportunities));
                        break;
                    case "Groups":
                        foreach (Group g in SelectedGroups) MergeRecords.AddRange(Merge_Records.GetRecordCombinations(g, SelectedContacts, SelectedCompanies, SelectedOpportunities));
                        break;
                    case "Opportunities":
                        foreach (Opportunity o in SelectedOpportunities) MergeRecords.AddRange(Merge_Records.GetRecordCombinations(o, SelectedContacts, SelectedCompanies, SelectedGroups));
                        break;
                    default:
                        foreach (Contact c in SelectedContacts) MergeRecords.AddRange(Merge_Records.GetRecordCombinations(c, SelectedCompanies, SelectedGroups, SelectedOpportunities));
                        break;
                }
            }
        }
    }
}
