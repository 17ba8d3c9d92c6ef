// The rules the merge jobs rest on: the settings files, the Word HTML clean-up of e-mail bodies, the field values
// merged into content controls, the names of the merged files, and the activities and IDs that ActClass2 makes.
using System;
using System.IO;
using System.Linq;
using Act.Framework;
using Xunit;

namespace IxviVex.Tests
{
    public class RuleTests
    {
        [Fact]
        public void PlainTextPreferencesKeepTheWholeHistoryTypeAndAMissingFileGivesTheDefaults()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "# comment\nHistoryType=Document Attached\nTaxRate=12.5\nFilenameTemplate_Contact=Q {Contact.Contact}\nQuote for you\n");
            var settings = new Quotes4Act_Settings(file);
            File.Delete(file);

            Assert.Equal("Document Attached", settings.HistoryType);
            Assert.Equal(12.5m, settings.TaxRate);
            Assert.Equal("Q {Contact.Contact}", settings.FilenameTemplate_Contact);
            Assert.Equal("Quote for you", settings.EmailSubject);
            Assert.True(settings.MergeToPDF);

            var defaults = new Quotes4Act_Settings(file);
            Assert.Null(defaults.HistoryType);
            Assert.Equal(10m, defaults.TaxRate);
            Assert.Equal("Todo", defaults.ActivityType);
        }

        [Fact]
        public void SavedMergeSettingsReadBackTheirAdditionalAttachments()
        {
            Session.Run(s =>
            {
                string file = Path.GetTempFileName();
                var saved = new Quotes4Act_Settings { AdditionalAttachments = new System.Collections.Generic.List<string> { "/tmp/terms.pdf", "/tmp/prices.pdf" } };
                Quotes4Act_Settings.writeXmlConfiguration(saved, file);
                var read = Quotes4Act_Settings.readXmlConfiguration(new ActClass2(s.App), file);
                File.Delete(file);

                Assert.Equal(saved.AdditionalAttachments, read.AdditionalAttachments);
            });
        }

        [Fact]
        public void WordHtmlIsStrippedOfItsOwnMarkupForTheMailBody()
        {
            string html = "<html><head><meta charset=utf-8><xml>x</xml><style>p {}</style></head><body><p class=MsoNormal>Hello<o:p></o:p></p><!--[if gte mso 9]>y<![endif]--></body></html>";
            string body = Merge2Word.FilterWordDocHTML(html);
            Assert.Equal("<html><head></head><body><p class=MsoNormal>Hello</p></body></html>", body);
        }

        [Fact]
        public void MergeFieldsTakeTheFirstAlternativeWhoseRecordIsThereAndAmountsDropOnlyEmptyCents()
        {
            Session.Run(s =>
            {
                var ac = new ActClass2(s.App);
                var merge = new Merge2Word(ac);
                var contact = s.App.ActFramework.Contacts.GetContacts(null).First(c => c.FullName == "Chris Mallory");
                ac.Contacts.getFieldDescriptor_ByDisplayName("SMS Opt Out").SetValue(contact, false);
                var opportunity = s.App.ActFramework.Opportunities.GetOpportunities(null).First();
                Func<string, object, object> resolve = (field, opp) =>
                {
                    var args = new object[] { field, null, contact, null, null, opp, null, 0m, null };
                    return (bool)Session.Call(merge, "TryResolveMergeField", args) ? args[8] : "unresolved";
                };

                Assert.Equal("Chris Mallory", resolve("O:Opportunity Name;C:Contact", null));
                Assert.Null(resolve("O:No Such Field;C:Contact", opportunity)); // a failed look-up ends the search
                Assert.Equal(opportunity.Name, resolve("O:Opportunity Name;C:Contact", opportunity));
                Assert.Equal("01 Feb 2023", resolve("C:Create Date", null));
                Assert.Equal(true, resolve("!C:SMS Opt Out", null));
                Assert.Equal("unresolved", resolve("Co:Company;X:Contact", null));

                Assert.Equal("12", Session.Call(merge, "FormatAmount", 12.00m, false, ""));
                Assert.Equal("12.50", Session.Call(merge, "FormatAmount", 12.50m, false, ""));
                Assert.Equal("100 pcs", Session.Call(merge, "FormatAmount", 100m, false, " pcs"));
                merge.CloseLog(); // as a merge does at its end: the next merge opens the log file anew
            });
        }

        [Fact]
        public void MergedFilesAreNamedFromTheNameTemplateAndASecondSaveDoesNotOverwriteTheFirst()
        {
            Session.Run(s =>
            {
                var ac = new ActClass2(s.App);
                var merge = new Merge2Word(ac);
                var contact = s.App.ActFramework.Contacts.GetContacts(null).First(c => c.FullName == "Chris Mallory");
                var record = new Merge_Records(contact, null, null, null, RecordType.Contact);
                string template = Path.Combine(s.Templates, "Letter.docx"), temp = Environment.GetEnvironmentVariable("TEMP");

                Assert.Equal(ac.templatepath + "\\Chris Mallory.docx",
                    Session.Call(merge, "MergeFilePathText", "<#USER_APPLICATION_FOLDER>\\{<ContactField>.Contact}.docx", contact, null, null, null, null));
                // The template's name, the record's fields and the unique id fill the name template; a file name
                // loses the characters it may not hold, the folders stay; the name is placed under TEMP.
                Assert.Equal(temp + "\\out\\Letter for Chris Mallory (A, B).pdf",
                    Session.Call(merge, "GenerateOutputName", record, template, true, "out\\%%merge_file%% for {<ContactField>.Contact}/ %%unique_id%%", 0, "(A, B)"));

                var word = new WordClass(string.Empty, false, false, false);
                object[] save = { word, record, template, false, null, false, false, "%%merge_file%%", "", "", "", true };
                string first = (string)Session.Call(merge, "createFilename", save);
                string second = (string)Session.Call(merge, "createFilename", save);
                word.Close(false);

                Assert.Equal(temp + "\\Letter.docx", first);
                Assert.Matches(@"Letter [0-9a-f-]{36}\.docx$", second);
                Assert.True(File.Exists(first) && File.Exists(second));
                merge.CloseLog();
            });
        }

        [Fact]
        public void AnActivityScheduledAsTimedKeepsItsStartAndEnd()
        {
            Session.Run(s =>
            {
                var ac = new ActClass2(s.App);
                var fw = s.App.ActFramework;
                var contact = fw.Contacts.GetContacts(null).First(c => c.FullName == "Chris Mallory");
                var type = ac.Activities.get_ActivityType(Act.Framework.Activities.StandardActivityType.Call);
                DateTime start = DateTime.Today.AddDays(3).AddHours(9);

                ac.Activities.schedule_Activity(contact, type, start, 30, "Timed call", "", fw.CurrentUser, false, false, 0);
                ac.Activities.schedule_Activity(fw.Contacts.GetContactAsContactList(contact), type, start, 30, "Timed call for a list", "", fw.CurrentUser, false, false, 0);

                var activities = fw.Activities.GetActivitiesForContact(null, null, contact, Act.Framework.Activities.FirstInstanceRestriction.None).Cast<Act.Framework.Activities.Activity>();
                foreach (string regarding in new[] { "Timed call", "Timed call for a list" })
                {
                    var activity = activities.Single(a => a.Regarding == regarding);
                    Assert.False(activity.IsTimeless, regarding);
                    Assert.Equal(start, activity.StartTime);
                }
            });
        }

        [Fact]
        public void ClearingASeriesDeletesOnlyTheOpenActivitiesTaggedWithItsID()
        {
            Session.Run(s =>
            {
                var ac = new ActClass2(s.App);
                var fw = s.App.ActFramework;
                var contact = fw.Contacts.GetContacts(null).First(c => c.FullName == "Chris Mallory");
                var type = ac.Activities.get_ActivityType(Act.Framework.Activities.StandardActivityType.Call);
                foreach (string regarding in new[] { "&7\tFirst call", "&8\tOther series", "\tUntagged", "Plain call" })
                    ac.Activities.schedule_Activity(contact, type, DateTime.Today.AddDays(3), 30, regarding, "", fw.CurrentUser, false, false, 0);

                ac.Activities.clear_ActivitySeriesActivities(fw.Contacts.GetContactAsContactList(contact), "7");

                var left = fw.Activities.GetActivitiesForContact(null, null, contact, Act.Framework.Activities.FirstInstanceRestriction.None)
                    .Cast<Act.Framework.Activities.Activity>().Select(a => a.Regarding).ToList();
                Assert.DoesNotContain("&7\tFirst call", left);
                Assert.Contains("&8\tOther series", left);
                Assert.Contains("\tUntagged", left);
                Assert.Contains("Plain call", left);
            });
        }

        [Fact]
        public void TheNextContactIDFollowsTheHighestNumberEvenWhenIDsSortAsText()
        {
            Session.Run(s =>
            {
                var ac = new ActClass2(s.App);
                var contacts = s.App.ActFramework.Contacts.GetContacts(null).Cast<Act.Framework.Contacts.Contact>().ToList();
                var field = ac.Contacts.getFieldDescriptor("Department");
                foreach (var c in contacts) { field.SetValue(c, ""); c.Update(); }
                field.SetValue(contacts[0], "9"); contacts[0].Update();
                field.SetValue(contacts[1], "10"); contacts[1].Update();

                Assert.Equal("0011", ac.Contacts.nextID("Department", 100, 4, '0'));
            });
        }

        [Fact]
        public void ARelatedContactIsFoundByItsWholeRoleOnly()
        {
            Session.Run(s =>
            {
                var ac = new ActClass2(s.App);
                var contact = s.App.ActFramework.Contacts.GetContacts(null).First(c => c.FullName == "Chris Mallory");

                Assert.Equal("Dana Whitlock", ac.Relationships.getRelatedContact(contact, "Assistant").FullName);
                Assert.Null(ac.Relationships.getRelatedContact(contact, "Assist"));
            });
        }

        [Fact]
        public void SequentialNumbersGoOnFromTheHighestNumberOnceTheyOutgrowThePaddedWidth()
        {
            Session.Run(s =>
            {
                var ac = new ActClass2(s.App);
                var field = ac.Opportunities.getFieldDescriptor("User 1", true);
                var opportunities = s.App.ActFramework.Opportunities.GetOpportunities(null).ToList();
                field.SetValue(opportunities[0], "999");
                opportunities[0].Update();
                field.SetValue(opportunities[1], "1000");
                opportunities[1].Update();

                Assert.Equal("1001", ac.Numbering.nextSequentialNumber(field, "", '0', 3, 1));
                Assert.Equal("AA", ac.Numbering.NextRevision("Z"));
            });
        }

        [Fact]
        public void AGroupIdFollowsTheDefaultWhenNoGroupHoldsANumber()
        {
            Session.Run(s =>
            {
                var ac = new ActClass2(s.App);

                Assert.Equal("0101", ac.Groups.nextID("Description", 100, 4, '0'));
            });
        }
    }
}
