// One test a job of the SMS plug-in, each started from the plug-in's "SMS" tool-bar button (or its items) in the
// Act! stand-in host, on a copy of the sample database, against the stand-in SMS gateway and licence server.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IxviVex.Tests
{
    public class SmsJobTests
    {
        [Fact]
        public void SendToCurrentContact()
        {
            Session.Run(s =>
            {
                s.Answer("OK"); // set up the database for SMS
                s.OnForm("SmsComposeForm", f =>
                {
                    Session.Field<RichTextBox>(f, "rtbMessageText").Text = "Hello {Contact}";
                    s.Answer("Yes");
                    Session.Field<Button>(f, "btnSend").PerformClick();
                });
                Assert.True(s.Click("SMS"));
                // The set-up made the SMS activity type with its history types.
                var sms = s.App.ActFramework.Activities.GetActivityTypes().Single(t => t.Name == "SMS");
                var types = s.App.ActFramework.Histories.GetHistoryTypes(sms, false, true).Select(h => h.Name).ToList();
                Assert.Contains("Sent SMS", types);
                Assert.Contains("SMS Reply", types);
                Assert.Equal(new[] { "447700900018: Hello {Contact}" }, s.Sent());
                // The reply address is the one the README's set-up writes in the reply-address file (S43432).
                Assert.Contains(s.Histories("Chris Mallory"), h => h.StartsWith("Sent SMS") && h.Contains("(chris.mallory@ardent.example)"));
            }, Session.Account());
        }

        [Fact]
        public void SendToLookupSkipsOptedOutAndNumberless()
        {
            Session.Run(s =>
            {
                s.Answer("OK");
                s.OnForm("SmsComposeForm", f =>
                {
                    Session.Field<RadioButton>(f, "rbDifferent").Checked = true;
                    Session.Field<RichTextBox>(f, "rtbMessageText").Text = "Meeting at 10";
                    s.Answer("Yes");
                    Session.Field<Button>(f, "btnSend").PerformClick();
                });
                Assert.True(s.Click("SMS"));
                Assert.True(s.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name.StartsWith("ProgressForm"))));
                var sent = s.Sent();
                Assert.Equal(4, sent.Count);
                Assert.DoesNotContain(sent, m => m.StartsWith("15550107799")); // Hannah Lund opted out
                Assert.Contains("447700900022: Meeting at 10", sent);
                Assert.Contains("61412345678: Meeting at 10", sent);
                Assert.Empty(s.Histories("Fiona Reyes").Where(h => h.StartsWith("Sent SMS"))); // no mobile number
                Assert.Contains(s.Histories("Dana Whitlock"), h => h.StartsWith("Sent SMS"));
            }, Session.Account());
        }

        [Fact]
        public void CheckRepliesRecordsStopAndForwardsByEmail()
        {
            string mail = Path.Combine(Path.GetTempPath(), "003-mail-" + Guid.NewGuid().ToString("N"));
            var smtp = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l 127.0.0.1:18125 -c aiosmtpd.handlers.Mailbox " + mail) { UseShellExecute = false });
            try
            {
                Session.Run(s =>
                {
                    Assert.True(s.WaitFor(() => { try { using (new System.Net.Sockets.TcpClient("127.0.0.1", 18125)) return true; } catch { return false; } }));
                    // The reply address names a group ("{{Sales;"): the reply then goes to the sending user's e-mail.
                    string uid = s.SendSms("Chris Mallory", "Can you come?", "{{Sales;", out _);
                    File.WriteAllText(Path.Combine(s.Sms, "replies.txt"), "447700900018\tStop\t" + uid + "\n");
                    DataGridView grid = null;
                    s.OnForm("RepliesForm", f =>
                    {
                        grid = Session.Field<DataGridView>(f, "repliesGrid");
                        Session.Field<Button>(f, "checkButton").PerformClick();
                        f.Close();
                    });
                    Assert.True(s.Click("Report"));
                    Assert.Equal(1, grid.Rows.Count);
                    Assert.Equal("Stop", grid.Rows[0].Cells[4].Value);
                    Assert.True(s.Sender.HasOptedOut(s.Contact("Chris Mallory")));
                    Assert.Contains(s.Histories("Chris Mallory"), h => h.StartsWith("SMS Reply") && h.Contains("Stop"));
                    Assert.True(s.WaitFor(() => Directory.Exists(Path.Combine(mail, "new")) && Directory.GetFiles(Path.Combine(mail, "new")).Length > 0), "the reply was not e-mailed");
                    string forwarded = File.ReadAllText(Directory.GetFiles(Path.Combine(mail, "new"))[0]);
                    Assert.Contains("To: chris.mallory@ardent.example", forwarded);
                    Assert.Contains("Stop", forwarded);
                }, Session.Account("<Sender><EmailViaSMTP>True</EmailViaSMTP><EmailReplies>True</EmailReplies><Email_Server>127.0.0.1</Email_Server><Email_Port>18125</Email_Port><Email_Username>sms@ardent.example</Email_Username></Sender>"));
            }
            finally
            {
                smtp.Kill();
                try { Directory.Delete(mail, true); } catch { }
            }
        }

        [Fact]
        public void AReplyEmailThatFailedIsSentWholeOnTheNextCheck()
        {
            string mail = Path.Combine(Path.GetTempPath(), "003-mail-" + Guid.NewGuid().ToString("N"));
            System.Diagnostics.Process smtp = null;
            try
            {
                Session.Run(s =>
                {
                    string uid = s.SendSms("Chris Mallory", "Can you come?", "{{Sales;", out _);
                    File.WriteAllText(Path.Combine(s.Sms, "replies.txt"), "447700900018\tSee you at ten\t" + uid + "\n");
                    // No mail server yet: the reply's e-mail (a text of several lines) fails and is queued.
                    s.OnForm("RepliesForm", f => { Session.Field<Button>(f, "checkButton").PerformClick(); f.Close(); });
                    Assert.True(s.Click("Report"));
                    smtp = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/python3",
                        "-m aiosmtpd -n -l 127.0.0.1:18126 -c aiosmtpd.handlers.Mailbox " + mail) { UseShellExecute = false });
                    Assert.True(s.WaitFor(() => { try { using (new System.Net.Sockets.TcpClient("127.0.0.1", 18126)) return true; } catch { return false; } }));
                    // The next check sends the queued e-mail, with the reply's text.
                    s.OnForm("RepliesForm", f => { Session.Field<Button>(f, "checkButton").PerformClick(); f.Close(); });
                    Assert.True(s.Click("Report"));
                    Assert.True(s.WaitFor(() => Directory.Exists(Path.Combine(mail, "new")) && Directory.GetFiles(Path.Combine(mail, "new")).Length > 0), "the queued reply was not e-mailed");
                    string forwarded = File.ReadAllText(Directory.GetFiles(Path.Combine(mail, "new"))[0]);
                    Assert.Contains("To: chris.mallory@ardent.example", forwarded);
                    Assert.Contains("See you at ten", forwarded);
                }, Session.Account("<Sender><EmailViaSMTP>True</EmailViaSMTP><EmailReplies>True</EmailReplies><Email_Server>127.0.0.1</Email_Server><Email_Port>18126</Email_Port><Email_Username>sms@ardent.example</Email_Username></Sender>"));
            }
            finally
            {
                if (smtp != null) smtp.Kill();
                try { Directory.Delete(mail, true); } catch { }
            }
        }

        [Fact]
        public void RepliesAreCheckedOnTheTimer()
        {
            Session.Run(s =>
            {
                var sender = s.Sender;
                var timer = Session.Field<System.Timers.Timer>(sender, "myTimer"); // started at logon, for 1 minute
                Assert.True(timer.Enabled);
                Assert.Equal(60000, timer.Interval);
                string uid = s.SendSms("Dana Whitlock", "Lunch?", "", out _);
                File.WriteAllText(Path.Combine(s.Sms, "replies.txt"), "447700900022\tYes please\t" + uid + "\n");
                timer.Interval = 100; // the next tick now, not in a minute
                Assert.True(s.WaitFor(() => s.Histories("Dana Whitlock").Any(h => h.StartsWith("SMS Reply") && h.Contains("Yes please"))));
                Assert.True(s.WaitFor(() => File.Exists(Path.Combine(s.Sms, "confirmed.txt"))));
                Assert.True(s.WaitFor(() => timer.Enabled)); // restarted for the next check (once the tick's handler ends)
            }, Session.Account("<Site Check4Replies=\"True\"><Check4RepliesWaitMinutes>1</Check4RepliesWaitMinutes></Site>"));
        }

        [Fact]
        public void SettingsTurnTheReplyTimerOnAndOff()
        {
            // Ticked in the settings: the plug-in's sender (the one the settings dialog leaves in place) checks on its timer.
            Session.Run(s =>
            {
                s.Answer("OK"); // set up the database for SMS
                var before = s.Sender;
                s.OnForm("SettingsForm", f =>
                {
                    Session.Field<CheckBox>(f, "autoCheckRepliesCheckBox").Checked = true;
                    Session.Field<NumericUpDown>(f, "autoCheckMinutesUpDown").Value = 1;
                    Session.Field<Button>(f, "applyButton").PerformClick();
                });
                Assert.True(s.Click("Process"));
                Assert.NotSame(before, s.Sender);
                var timer = Session.Field<System.Timers.Timer>(s.Sender, "myTimer");
                Assert.True(timer != null && timer.Enabled, string.Join(";", s.Messages));
                Assert.Equal(60000, timer.Interval);
                var old = Session.Field<System.Timers.Timer>(before, "myTimer");
                Assert.True(old == null || !old.Enabled); // the replaced sender checks no more
            }, Session.Account());
            // Unticked: the timer started at logon stops.
            Session.Run(s =>
            {
                s.Answer("OK");
                var timer = Session.Field<System.Timers.Timer>(s.Sender, "myTimer");
                Assert.True(timer.Enabled);
                s.OnForm("SettingsForm", f =>
                {
                    Session.Field<CheckBox>(f, "autoCheckRepliesCheckBox").Checked = false;
                    Session.Field<Button>(f, "applyButton").PerformClick();
                });
                Assert.True(s.Click("Process"));
                Assert.False(timer.Enabled, string.Join(";", s.Messages));
            }, Session.Account("<Site Check4Replies=\"True\"><Check4RepliesWaitMinutes>1</Check4RepliesWaitMinutes></Site>"));
        }

        [Fact]
        public void TemplateEditorInsertsAFieldAndSaves()
        {
            Session.Run(s =>
            {
                string file = Path.Combine(s.Folder, "reminder.txt");
                string text = null;
                s.OnForm("MainForm", f =>
                {
                    var fields = Session.Field<ComboBox>(f, "fieldComboBox"); // the contact fields
                    fields.SelectedIndex = fields.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("Mobile Phone");
                    var box = Session.Field<RichTextBox>(f, "templateTextBox");
                    box.Text = "Call me on ";
                    box.SelectionStart = box.TextLength;
                    Session.Field<Button>(f, "insertButton").PerformClick(); // its placeholder (a hidden format) at the caret
                    // Open and Save As can't run: their file dialogs' filters are hidden texts. The template is taken as
                    // opened from its file, as Open leaves it.
                    f.GetType().GetField("isNewDocument", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(f, false);
                    f.GetType().GetField("FilePath").SetValue(f, file);
                    Session.Field<ToolStripSplitButton>(f, "saveSplitButton").PerformButtonClick();
                    text = box.Text;
                    Session.Field<ToolStripButton>(f, "newButton").PerformClick();
                    Assert.Equal("", box.Text);
                    f.Close();
                });
                Assert.True(s.Click("Setup"));
                Assert.Equal("Call me on S548", text);
                Assert.Equal(text, File.ReadAllText(file));
            }, Session.Account());
        }

        /// <summary>Opens the settings' alert set-up tab (on a database set up for SMS, with the set-up that <paramref name="saved"/> writes, if any) and runs <paramref name="act"/> there.</summary>
        private static void OnAlertTab(Session s, Action<Form, string> act, Action<Form, string> saved = null)
        {
            s.Sender.InitialiseDatabase(out _, out _, out _);
            s.OnForm("SettingsForm", f =>
            {
                // The alert settings file: the plug-ins' data folder and the task's name (hidden texts around them).
                Func<string> named = () => (string)f.GetType().GetMethod("BuildConnectionName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, null);
                saved?.Invoke(f, named()); // the set-up that the tab loads when it opens
                Session.Field<TabControl>(f, "mainTabs").SelectedTab = Session.Field<TabPage>(f, "advancedTab");
                string file = named();
                try { act(f, file); }
                finally
                {
                    File.Delete(file);
                    // The form closes without asking whether to save the alert set-up again (a user's "No").
                    f.GetType().GetField("hasPendingChanges", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(f, false);
                    f.Close();
                }
            });
            Assert.True(s.Click("Process"));
        }

        [Fact]
        public void AlertSetUpSavesTheFilePluginExeReads()
        {
            Session.Run(s =>
            {
                IxviVex.SMS.Alert_Settings[] alerts = null;
                OnAlertTab(s, (f, file) =>
                {
                    Session.Field<ToolStripMenuItem>(f, "connectMenuItem").PerformClick(); // an activity alert
                    Session.Field<ToolStripMenuItem>(f, "syncMenuItem").PerformClick(); // a field trigger
                    Session.Field<ToolStripMenuItem>(f, "reportMenuItem").PerformClick(); // an anniversary
                    Session.Field<TextBox>(f, "ActPasswordBox").Text = "secret";
                    Session.Field<ToolStripButton>(f, "deleteToolButton").PerformClick(); // save
                    var saved = IxviVex.SMS.SMSAlerts_Settings.Load_Settings(file);
                    Assert.Equal("Sample", saved.Act_DatabaseName);
                    Assert.Equal("chris", saved.Act_Username);
                    Assert.Equal("secret", saved.Act_Password);
                    alerts = saved.Alerts.ToArray();
                });
                Assert.Equal(3, alerts.Length);
                Assert.Equal(10, alerts[0].Lead_Time);
                Assert.Equal("demo", alerts[0].SMS_Username);
                Assert.False(string.IsNullOrEmpty(alerts[1].Trigger_FieldNames));
                Assert.False(string.IsNullOrEmpty(alerts[2].Anniversary));
                foreach (var alert in alerts) // the times are read as Plugin.exe reads them
                    Assert.True(DateTime.Parse(alert.Task_StartTime) < DateTime.Parse(alert.Task_EndTime));
            }, Session.Account());
        }

        [Fact]
        public void AnAlertKeepsItsTimeZoneWhenTheSetUpIsSavedAgain()
        {
            Session.Run(s =>
            {
                // Not the local zone, which the panels list first.
                string zone = TimeZoneInfo.GetSystemTimeZones().Last(z => z.Id != TimeZoneInfo.Local.Id).Id;
                string kept = null;
                OnAlertTab(s, (f, file) =>
                {
                    Session.Field<ToolStripButton>(f, "deleteToolButton").PerformClick(); // save
                    kept = IxviVex.SMS.SMSAlerts_Settings.Load_Settings(file).Alerts.Single().User_Timezone;
                }, (f, file) => IxviVex.SMS.SMSAlerts_Settings.save_Settings(new IxviVex.SMS.SMSAlerts_Settings
                {
                    Task_Name = Session.Field<TextBox>(f, "taskStatusBox").Text, // the file's name is made from it
                    Act_DatabaseName = "Sample", Act_Username = "chris", Act_Password = "secret",
                    Alerts = new System.Collections.Generic.List<IxviVex.SMS.Alert_Settings> { new IxviVex.SMS.Alert_Settings { Anniversary = "Birth Date", User_Timezone = zone } }
                }, file));
                Assert.Equal(zone, kept);
            }, Session.Account());
        }

        [Fact]
        public void AlertScheduleIsRegisteredDisabledEnabledAndDeleted()
        {
            Session.Run(s =>
            {
                string tasks = Path.Combine(s.Folder, "tasks", "tasks.xml");
                Func<System.Xml.Linq.XElement> task = () => System.Xml.Linq.XDocument.Load(tasks).Root.Element("task");
                var states = new System.Collections.Generic.List<string>();
                OnAlertTab(s, (f, file) =>
                {
                    var toggle = Session.Field<Button>(f, "toggleTaskButton");
                    // The button's first caption is a hidden text, so its "Create" branch never runs in the program;
                    // here the caption says what the code compares it with.
                    toggle.Text = "Create Service";
                    s.OnForm("frmWindowsUser", u => ((Form)u).AcceptButton.PerformClick()); // the account the task runs as
                    toggle.PerformClick();
                    var exec = task().Element("exec");
                    Assert.EndsWith("Plugin.exe\"", (string)exec.Attribute("path"));
                    Assert.Equal("\"" + file + "\"", (string)exec.Attribute("arguments"));
                    Assert.Equal("Monday, Tuesday, Wednesday, Thursday, Friday", (string)task().Element("weeklyTrigger").Attribute("days"));
                    states.Add((string)task().Attribute("enabled"));
                    toggle.PerformClick(); // disable
                    states.Add((string)task().Attribute("enabled"));
                    toggle.PerformClick(); // enable
                    states.Add((string)task().Attribute("enabled"));
                    s.Answer("OK"); // delete it?
                    Session.Field<ToolStripMenuItem>(f, "exitMenuItem").PerformClick();
                    states.Add(task() == null ? "deleted" : "kept");
                });
                Assert.Equal(new[] { "true", "false", "true", "deleted" }, states);
            }, Session.Account());
        }

        [Fact]
        public void SettingsCreateTheSmsContactFields()
        {
            Session.Run(s =>
            {
                s.Answer("OK"); // set up the database for SMS
                var buttons = new System.Collections.Generic.List<Button>();
                s.OnForm("SettingsForm", f =>
                {
                    foreach (string name in new[] { "createFieldButton", "clearCacheButton", "contactFieldButton" })
                    {
                        buttons.Add(Session.Field<Button>(f, name));
                        buttons.Last().PerformClick();
                    }
                    f.Close();
                });
                Assert.True(s.Click("Process"));
                // The fields' names are hidden texts (markers here).
                var fields = s.App.ActFramework.Contacts.GetContactFieldDescriptors().ToDictionary(d => d.DisplayName, d => d.ACTFieldType);
                Assert.Equal(Act.Framework.Database.FieldDataType.Character, fields["S96792"]);
                Assert.Equal(Act.Framework.Database.FieldDataType.Memo, fields["S96860"]);
                Assert.Equal(Act.Framework.Database.FieldDataType.Memo, fields["S96936"]);
                Assert.All(buttons, b => Assert.False(b.Enabled));
            }, Session.Account());
        }

        [Fact]
        public void SettingsValidateAndSaveAndActivationIsRefused()
        {
            Session.Run(s =>
            {
                s.Answer("OK"); // set up the database for SMS
                bool invalidKept = false;
                s.OnForm("SettingsForm", f =>
                {
                    Session.Field<TextBox>(f, "ProxyHostBox").Text = "proxy.example";
                    Session.Field<NumericUpDown>(f, "AmountInput").Value = 0;
                    Session.Field<Button>(f, "applyButton").PerformClick(); // a proxy host needs a port: nothing is saved
                    invalidKept = f.Visible && !File.ReadAllText(s.SettingsFile).Contains("proxy.example");
                    Session.Field<NumericUpDown>(f, "AmountInput").Value = 3128;
                    Session.Field<RadioButton>(f, "smtpRadio").Checked = true; // replies e-mailed through this server
                    Session.Field<TextBox>(f, "emailServerTextBox").Text = "smtp.ardent.example";
                    Session.Field<NumericUpDown>(f, "ProxyPortInput").Value = 2525; // (the e-mail port)
                    Session.Field<TextBox>(f, "LogoPathBox").Text = "reminder.txt"; // (the default template)
                    Session.Field<TextBox>(f, "usernameBox").Text = "demo";
                    s.Answer("Yes"); // activate now: the licence server refuses
                    Session.Field<Button>(f, "applyButton").PerformClick();
                });
                Assert.True(s.Click("Process"));
                Assert.True(invalidKept);
                string saved = File.ReadAllText(s.SettingsFile);
                Assert.Contains("<Proxy_Server>proxy.example</Proxy_Server>", saved);
                Assert.Contains("<Proxy_Port>3128</Proxy_Port>", saved);
                Assert.Contains("<EmailViaSMTP>True</EmailViaSMTP>", saved);
                Assert.Contains("<Email_Server>smtp.ardent.example</Email_Server>", saved);
                Assert.Contains("<Email_Port>2525</Email_Port>", saved);
                Assert.Contains("<DefaultTemplate>reminder.txt</DefaultTemplate>", saved);
                Assert.False(s.Sender.Settings.Is_Activated);
                Assert.Contains("activateSMSforACT", File.ReadAllText(Path.Combine(s.Folder, "licence", "requests.log")));
            }, Session.Account());
        }

        [Fact]
        public void DatabaseSetUpIsRefusedForAStandardUserOrOnASubscriber()
        {
            Session.Run(s =>
            {
                Assert.True(s.Click("SMS"));
                Assert.Contains(s.Messages, m => m.StartsWith("S5808"));
                Assert.Null(s.App.ActFramework.Activities.GetActivityTypes().FirstOrDefault(t => t.Name == "SMS"));
            }, Session.Account(), "pat");
            Session.Run(s =>
            {
                Assert.True(s.Click("SMS"));
                Assert.Equal(new[] { "S5024: S4264" }, s.Messages);
                Assert.Null(s.App.ActFramework.Activities.GetActivityTypes().FirstOrDefault(t => t.Name == "SMS"));
            }, Session.Account(), null, db => db.Replace("<settings>", "<settings><setting name=\"Subscriber\">True</setting>"));
        }

        /// <summary>The sign-up is reached and refused; the request never reaches the licence stand-in, as its Accept
        /// header is a hidden media type (S128336), which the HTTP client refuses to send.</summary>
        [Fact]
        public void TrialSignUpIsRefused()
        {
            Session.Run(s =>
            {
                s.Answer("OK"); // set up the database for SMS
                s.OnForm("SignUpForm", f => Session.Field<Button>(f, "openAccountButton").PerformClick());
                s.OnForm("RegistrationForm", f =>
                {
                    s.On(m =>
                    {
                        if (!m.GetType().FullName.Contains("MessageBox")) return false;
                        s.Messages.Add("refused: " + m.Text + ": " + Session.MessageText(m));
                        m.Close();
                        Session.Later(f, () => f.Close());
                        return true;
                    });
                    Session.Field<Button>(f, "registerButton").PerformClick();
                });
                Assert.True(s.Click("SMS"));
                Assert.True(s.WaitFor(() => s.Messages.Any(m => m.StartsWith("refused"))));
                Assert.True(string.IsNullOrEmpty(s.Sender.Settings.trialToken));
            });
        }

        [Fact]
        public void ApiKeepsCredentialsListsTemplatesAndSendsOnlyWhenActivated()
        {
            Session.Run(s =>
            {
                var api = new PrinoLio(s.App.ActFramework, "", "");
                api.GetSMSCredentials(out string user, out string password);
                Assert.Equal("demo", user);
                api.SaveWebCredentials("web-user", "web-pw", "replies@ardent.example");
                Assert.True(new PrinoLio(s.App.ActFramework, "", "").GetWebCredentials(out string webUser, out string webPassword, out string replyTo));
                Assert.Equal(new[] { "web-user", "web-pw", "replies@ardent.example" }, new[] { webUser, webPassword, replyTo });
                string webFile = (string)typeof(ActClass_SMS).GetMethod("GetWebSettingsFileName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(s.Sender, null);
                Assert.DoesNotContain("web-pw", File.ReadAllText(webFile));
                string templates = s.Sender.Context.templatepath + "/sms";
                Directory.CreateDirectory(templates);
                File.WriteAllText(Path.Combine(templates, "Reminder.rtf"), "Hello");
                Assert.Equal(new[] { "Reminder.rtf" }, api.GetSMSTemplates().Select(f => Path.GetFileName(f.Replace('\\', '/'))));
                Assert.Throws<PrinoLio_ActivationException>(() => api.SendSMS_Immediately(s.Contact("Chris Mallory"), "Mobile Phone", "Hi"));
                Assert.Empty(s.Sent());
            }, Session.Account());
        }
    }
}
