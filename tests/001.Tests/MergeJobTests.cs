// One test a job of the Word merge plug-in, each started from its menu item in the Act! stand-in host.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.Histories;
using Xunit;

namespace IxviVex.Tests
{
    public class MergeJobTests
    {
        const string Menu = "Quotes4act!.urn/IxviVex";

        [Fact]
        public void MergesTheCurrentOpportunityAndThenTheCurrentLookupIntoATemplateAndAttachesTheDocumentsToHistories()
        {
            Session.Run(s =>
            {
                var opportunity = s.App.ActFramework.Opportunities.GetOpportunities(null).First(o => o.GetContacts(null).Count > 0);
                s.App.ShowView(new Act.UI.ActView("Opportunities"));
                s.App.SelectRecord(opportunity);
                Action<bool> quote = lookup => Dialog(s, f =>
                {
                    Session.Find<RadioButton>(f, lookup ? "rbCurrentLookup" : "rbCurrentRecord").Checked = true;
                    Session.Find<CheckBox>(f, "chkDocument").Checked = true;
                    Session.Find<TextBox>(f, "txtTemplate").Text = Path.Combine(s.Templates, "Quote.docx");
                    Session.Find<RadioButton>(f, "rbWord").Checked = true;
                    Session.Find<CheckBox>(f, "chkAttach").Checked = true;
                    Session.Find<ComboBox>(f, "cmbHistoryType").Text = "Document Attached";
                    Session.Find<CheckBox>(f, "chkOpen").Checked = true; // Mono opens no document: quietly passed over
                });
                Func<string[]> merged = () => s.App.ActFramework.Histories.GetHistories(null, (Act.Framework.IFilterCriteria[])null)
                    .Where(h => h.Attachment != null).Select(h => h.Attachment.FileName).ToArray();

                quote(false);
                Assert.True(s.Click(Menu + "|WordMerge"), string.Join(" | ", s.Messages));

                Assert.True(s.Messages.Count == 0, string.Join(" | ", s.Messages));
                string document = File.ReadAllText(merged().Single());
                Assert.Contains(opportunity.Name, document);
                Assert.Contains(opportunity.GetContacts(null)[0].FullName, document);
                Assert.EndsWith(".docx", merged().Single());

                // The current lookup: a document and a history for each of its opportunities.
                string[] before = merged();
                quote(true);
                Assert.True(s.Click(Menu + "|WordMerge"), string.Join(" | ", s.Messages));

                Assert.True(s.Messages.Count == 0, string.Join(" | ", s.Messages));
                var documents = merged().Except(before).Select(File.ReadAllText).ToList();
                var lookup = s.App.ApplicationState.CurrentOpportunityList;
                Assert.Equal(lookup.Count, documents.Count);
                foreach (var o in lookup) Assert.Single(documents, d => d.Contains(o.Name));
            });
        }

        /// <summary>Answers the selection dialog: no document, no e-mail, unless <paramref name="set"/> says so.</summary>
        static void Dialog(Session s, Action<Form> set)
        {
            s.On(f =>
            {
                if (!(f is frmMailMerge2)) return false;
                Session.Find<CheckBox>(f, "chkEmail").Checked = false;
                Session.Find<CheckBox>(f, "chkDocument").Checked = false;
                set(f);
                Session.Find<Button>(f, "btnOK").PerformClick();
                return true;
            });
        }

        static Act.Framework.Contacts.Contact WithEmail(Session s)
        {
            var contact = s.App.ActFramework.Contacts.GetContacts(null).First(c => !string.IsNullOrEmpty(c.EmailAddress));
            s.App.ShowView(new Act.UI.ActView("Contacts"));
            s.App.SelectRecord(contact);
            return contact;
        }

        [Fact]
        public void EmailsTheMergeThroughOutlookWithTheMergedAttachment()
        {
            Session.Run(s =>
            {
                var contact = WithEmail(s);
                Dialog(s, f =>
                {
                    Session.Find<CheckBox>(f, "chkEmail").Checked = true;
                    Session.Find<TextBox>(f, "txtSubject").Text = "Your quotation";
                    Session.Find<TextBox>(f, "txtAttachmentTemplate").Text = Path.Combine(s.Templates, "Letter.docx");
                    Session.Find<CheckBox>(f, "chkAttachPDF").Checked = true;
                    Session.Find<TextBox>(f, "txtTo").Text = "E-mail";
                    Session.Find<CheckBox>(f, "chkSendNow").Checked = true;
                });

                Assert.True(s.Click(Menu + "|WordMerge"));

                Assert.True(s.Messages.Count == 0, string.Join(" | ", s.Messages));
                string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(s.Folder, "outbox"), "*.eml").Single());
                Assert.Contains(contact.EmailAddress, mail);
                Assert.Contains(".pdf", mail);
            });
        }

        [Fact]
        public void SchedulesTheFollowUpActivityAfterTheMerge()
        {
            Session.Run(s =>
            {
                var contact = WithEmail(s);
                Dialog(s, f =>
                {
                    Session.Find<CheckBox>(f, "chkActivity").Checked = true;
                    Session.Find<ComboBox>(f, "cmbActivityType").Text = "Call";
                    Session.Find<TextBox>(f, "txtRegarding").Text = "Follow up the quote";
                    Session.Find<TextBox>(f, "txtStartsIn").Text = "2 Days";
                    Session.Find<ComboBox>(f, "cmbScheduledFor").SelectedItem = "pat"; // the other user, picked from the list
                });

                Assert.True(s.Click(Menu + "|WordMerge"));

                Assert.True(s.Messages.Count == 0, string.Join(" | ", s.Messages));
                var activities = s.App.ActFramework.Activities.GetActivitiesForContact(null, null, contact, Act.Framework.Activities.FirstInstanceRestriction.None);
                var activity = activities.Cast<Act.Framework.Activities.Activity>().Single(a => a.Regarding == "Follow up the quote");
                Assert.Equal(DateTime.Today.AddDays(2), activity.StartTime.Date);
                Assert.Equal(s.App.ActFramework.Users.GetUser("pat").ID, activity.ScheduledForUserId);
                Assert.Equal("Normal", activity.Priority.Name); // the dialog's default
            });
        }

        [Fact]
        public void AFollowUpStartingInWholeHoursIsTimedFromNow()
        {
            Session.Run(s =>
            {
                var contact = WithEmail(s);
                Dialog(s, f =>
                {
                    Session.Find<CheckBox>(f, "chkActivity").Checked = true;
                    Session.Find<ComboBox>(f, "cmbActivityType").Text = "Call";
                    Session.Find<TextBox>(f, "txtRegarding").Text = "Call back";
                    Session.Find<TextBox>(f, "txtStartsIn").Text = "2 Hours";
                });
                DateTime before = DateTime.Now;

                Assert.True(s.Click(Menu + "|WordMerge"));

                Assert.True(s.Messages.Count == 0, string.Join(" | ", s.Messages));
                var activities = s.App.ActFramework.Activities.GetActivitiesForContact(null, null, contact, Act.Framework.Activities.FirstInstanceRestriction.None);
                var activity = activities.Cast<Act.Framework.Activities.Activity>().Single(a => a.Regarding == "Call back");
                Assert.False(activity.IsTimeless);
                Assert.InRange(activity.StartTime, before.AddHours(2).AddMinutes(-1), DateTime.Now.AddHours(2).AddMinutes(1));
            });
        }

        [Fact]
        public void RunsASavedMergeSettingsFileFromItsMenuItem()
        {
            Session.Run(s =>
            {
                WithEmail(s);

                Assert.True(s.Click("Quotes4act!.urn/Quote_as_PDF.xml"), "settings menu item");

                Assert.True(s.Messages.Count == 0, string.Join(" | ", s.Messages));
                var history = s.App.ActFramework.Histories.GetHistories(null, (Act.Framework.IFilterCriteria[])null).Single(h => h.Attachment != null);
                Assert.EndsWith(".pdf", history.Attachment.FileName);
                Assert.StartsWith("%PDF", File.ReadAllText(history.Attachment.FileName));
            });
        }

        [Fact]
        public void CreatesANewTemplateAndEditsItWithTheMergeFieldPicker()
        {
            // The picker names the built-in entities and their field lists by hidden texts (markers that do not
            // match each other), so the field is picked from the sample database's custom table Quotes.
            Session.Run(s =>
            {
                string file = Path.Combine(s.Folder, "New template.docx");
                // In the picker: the Quotes table's Total inserted at Word's selection; the user saves in Word and
                // closes the picker.
                Action pick = () =>
                {
                    Form picker = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "MergeFieldForm");
                    var fields = (ComboBox)Session.Field(picker, "FieldCmbBx");
                    ((ComboBox)Session.Field(picker, "EntityCmbBx")).SelectedItem = "Quotes";
                    fields.SelectedIndex = fields.Items.Cast<System.ComponentModel.PropertyDescriptor>().ToList().FindIndex(f => f.DisplayName == "Total");
                    ((Button)Session.Field(picker, "Insrt")).PerformClick();
                    Session.Call(((WordClass)Session.Field(picker, "page")).doc, "SaveAs", new object[] { file }.Concat(new object[15]).ToArray());
                    picker.Close();
                };

                Assert.True(s.Click(Menu + "|WordMerge|NewTemplate"));
                pick();
                Assert.Matches(@"^\{ DOCVARIABLE \S*QUOTE\S*TOTAL \}$", File.ReadAllText(file));

                // Edit: the template chosen in the open-file dialog, a second field inserted.
                s.On(f =>
                {
                    if (f.GetType().Name != "DialogForm") return false;
                    object dialog = Session.Field(f, "owner");
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog)).Text = file;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog)).PerformClick();
                    return true;
                });
                Assert.True(s.Click(Menu + "|WordMerge|EditTemplate"));
                pick();

                Assert.True(s.Messages.Count == 0, string.Join(" | ", s.Messages));
                Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(file), @"\{ DOCVARIABLE \S*QUOTE\S*TOTAL \}").Count);
            });
        }
    }
}
