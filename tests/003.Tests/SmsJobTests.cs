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
                Assert.Equal(new[] { "447700900018: Hello {Contact}" }, s.Sent());
                Assert.Contains(s.Histories("Chris Mallory"), h => h.StartsWith("Sent SMS"));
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
                    var sender = s.Sender;
                    sender.InitialiseDatabase(out _, out _, out _);
                    var chris = s.Contact("Chris Mallory");
                    var mobile = s.App.ActFramework.PhoneManager.GetPhoneNumberFieldDescriptor("Mobile Phone");
                    // The reply address names a group ("{{Sales;"): the reply then goes to the sending user's e-mail.
                    bool ok = sender.SendSingleSMS(chris, mobile, sender.generateMessageID(), "Can you come?", "{{Sales;", RecordHistory.FullHistoryDetails);
                    Assert.True(ok, string.Join(";", s.Messages) + string.Join(";", s.Sent()));
                    string uid = (string)System.Xml.Linq.XDocument.Load(Path.Combine(s.Sms, "sent.xml")).Root.Elements().Single().Attribute("uid");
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
                    Assert.True(sender.HasOptedOut(s.Contact("Chris Mallory")));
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
        public void RepliesAreCheckedOnTheTimer()
        {
            Session.Run(s =>
            {
                var sender = s.Sender;
                var timer = Session.Field<System.Timers.Timer>(sender, "myTimer"); // started at logon, for 1 minute
                Assert.True(timer.Enabled);
                Assert.Equal(60000, timer.Interval);
                sender.InitialiseDatabase(out _, out _, out _);
                var mobile = s.App.ActFramework.PhoneManager.GetPhoneNumberFieldDescriptor("Mobile Phone");
                sender.SendSingleSMS(s.Contact("Dana Whitlock"), mobile, sender.generateMessageID(), "Lunch?", "", RecordHistory.FullHistoryDetails);
                string uid = (string)System.Xml.Linq.XDocument.Load(Path.Combine(s.Sms, "sent.xml")).Root.Elements().Single().Attribute("uid");
                File.WriteAllText(Path.Combine(s.Sms, "replies.txt"), "447700900022\tYes please\t" + uid + "\n");
                timer.Interval = 100; // the next tick now, not in a minute
                Assert.True(s.WaitFor(() => s.Histories("Dana Whitlock").Any(h => h.StartsWith("SMS Reply") && h.Contains("Yes please"))));
                Assert.True(s.WaitFor(() => File.Exists(Path.Combine(s.Sms, "confirmed.txt"))));
                Assert.True(timer.Enabled); // restarted for the next check
            }, Session.Account("<Site Check4Replies=\"True\"><Check4RepliesWaitMinutes>1</Check4RepliesWaitMinutes></Site>"));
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
                    Session.Field<TextBox>(f, "usernameBox").Text = "demo";
                    s.Answer("Yes"); // activate now: the licence server refuses
                    Session.Field<Button>(f, "applyButton").PerformClick();
                });
                Assert.True(s.Click("Process"));
                Assert.True(invalidKept);
                string saved = File.ReadAllText(s.SettingsFile);
                Assert.Contains("<Proxy_Server>proxy.example</Proxy_Server>", saved);
                Assert.Contains("<Proxy_Port>3128</Proxy_Port>", saved);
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

        [Fact]
        public void TrialSignUpIsRefusedByTheLicenceServer()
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
        public void ApiSendImmediatelyNeedsActivation()
        {
            Session.Run(s =>
            {
                var api = new PrinoLio(s.App.ActFramework, "", "");
                api.GetSMSCredentials(out string user, out string password);
                Assert.Equal("demo", user);
                Assert.Throws<PrinoLio_ActivationException>(() => api.SendSMS_Immediately(s.Contact("Chris Mallory"), "Mobile Phone", "Hi"));
                Assert.Empty(s.Sent());
            }, Session.Account());
        }
    }
}
