// The jobs of the SMS alert program (004 Plugin.exe), each run as a user runs it: mono Plugin.exe <settings> [flags],
// against a copy of Data/alerts-db.xml, the stand-in SMS gateway and e-mail API that Plugin.exe.config names (on free
// ports in the tests' copy of the program).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Stubs.EmailApi;
using Stubs.SmsGateway;
using Xunit;

namespace IxviVex.Tests
{
    /// <summary>The stand-in servers on free ports, and a copy of the program whose Plugin.exe.config names them.</summary>
    public sealed class Servers : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "004tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Program;
        private readonly GatewayServer gateway = new GatewayServer();
        private readonly EmailApiServer email = new EmailApiServer();

        public Servers()
        {
            Directory.CreateDirectory(Path.Combine(Root, "sms"));
            File.WriteAllText(Path.Combine(Root, "sms", "accounts.xml"),
                "<accounts><account userId=\"demo\" password=\"pw\" type=\"prepaid\" creditLimit=\"100\" creditRemaining=\"100\"/></accounts>");
            string bin = Directory.CreateDirectory(Path.Combine(Root, "bin")).FullName, sms = Address(), mail = Address();
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)) File.Copy(f, Path.Combine(bin, Path.GetFileName(f)));
            Program = Path.Combine(bin, "Plugin.exe");
            File.WriteAllText(Program + ".config", File.ReadAllText(Program + ".config").Replace("http://127.0.0.1:8091/", sms).Replace("http://127.0.0.1:8093/", mail));
            gateway.Start(sms, Path.Combine(Root, "sms"));
            email.Start(mail, Path.Combine(Root, "email"));
        }

        private static string Address()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            gateway.Stop();
            email.Stop();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    public class AlertJobTests : IClassFixture<Servers>
    {
        private const string Chris = "447700900018", Alice = "447700900001", Bob = "447700900002", Carol = "61412345678", Dan = "15550107788";
        private readonly Servers servers;
        private readonly string work;

        public AlertJobTests(Servers servers)
        {
            this.servers = servers;
            work = Path.Combine(servers.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(work, "templates"));
            foreach (string f in Directory.GetFiles(Path.Combine(Bin, "Data", "templates")))
                File.Copy(f, Path.Combine(work, "templates", Path.GetFileName(f)));
            File.WriteAllText(Path.Combine(work, "alerts-db.xml"), File.ReadAllText(Path.Combine(Bin, "Data", "alerts-db.xml"))
                .Replace("@START@", DateTime.Now.AddMinutes(30).ToString("yyyy-MM-ddTHH:mm:00"))
                .Replace("@YEARAGO@", DateTime.Today.AddYears(-1).ToString("yyyy-MM-ddT00:00:00")));
        }

        private static string Bin { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        private string Settings(string alerts, string database = "alerts-db.xml")
        {
            string file = Path.Combine(work, "alerts.xml");
            File.WriteAllText(file, "<SMSAlerts_Settings><Act_DatabaseName>" + Path.Combine(work, database) + "</Act_DatabaseName>" +
                "<Act_DatabaseHost>localhost</Act_DatabaseHost><Act_Username>chris</Act_Username><Act_Password></Act_Password>" +
                "<Task_Frequency>60</Task_Frequency>" + string.Concat(Enum.GetNames(typeof(DayOfWeek)).Select(d => "<Task_" + d + ">true</Task_" + d + ">")) +
                "<Alerts>" + alerts + "</Alerts></SMSAlerts_Settings>");
            return file;
        }

        private string Alert(string kind, string window = "<Task_StartTime>00:00</Task_StartTime><Task_EndTime>23:59</Task_EndTime>")
        {
            return "<Alert_Settings>" + kind + "<Users>chris</Users><SMS_Username>demo</SMS_Username><SMS_Password>pw</SMS_Password>" +
                window + "</Alert_Settings>";
        }

        private string Meeting(string sendTo) { return Alert("<Activity_Types>Meeting</Activity_Types><Template>" + Path.Combine(work, "templates", "meeting.txt") + "</Template><SendTo>" + sendTo + "</SendTo>"); }
        private string FollowUp(string window = null) { return window == null ? Alert(FollowUpKind) : Alert(FollowUpKind, window); }
        private string FollowUpKind { get { return "<Trigger_FieldNames>Follow-up Date</Trigger_FieldNames><Template>" + Path.Combine(work, "templates", "followup.txt") + "</Template>"; } }

        private int Run(out string output, params string[] args)
        {
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { "\"" + servers.Program + "\"" }.Concat(args.Select(a => "\"" + a + "\""))))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = work,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(info))
            {
                var err = p.StandardError.ReadToEndAsync();
                output = p.StandardOutput.ReadToEnd() + err.Result;
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>Runs Plugin.exe (exit 0), and gives the recipients of the messages that the gateway got in that run.</summary>
        private string[] Sent(params string[] args)
        {
            string file = Path.Combine(servers.Root, "sms", "sent.xml");
            Func<XElement[]> sent = () => File.Exists(file) ? XDocument.Load(file).Root.Elements("message").ToArray() : new XElement[0];
            int before = sent().Length;
            string o;
            Assert.Equal(0, Run(out o, args));
            return sent().Skip(before).Select(m => (string)m.Attribute("recipient")).ToArray();
        }

        private XDocument Database { get { return XDocument.Load(Path.Combine(work, "alerts-db.xml")); } }

        private string[] AlertHistoriesOf(string contactId)
        {
            XDocument db = Database;
            var ids = db.Root.Element("links").Elements("link").Where(l => (string)l.Attribute("kind") == "HistoryContact" && (string)l.Attribute("to") == contactId).Select(l => (string)l.Attribute("from"));
            return db.Root.Element("records").Elements("record").Where(r => ids.Contains((string)r.Attribute("id")))
                .Select(r => r.Elements("value").First(v => (string)v.Attribute("column") == "REGARDING").Value).ToArray();
        }

        private string Log { get { return File.ReadAllText(Directory.GetFiles(Path.Combine(work, "logfiles"), "alerts_*.txt").Single()); } }

        [Fact]
        public void NoArguments_ExitsZero()
        {
            string o;
            Assert.Equal(0, Run(out o));
        }

        [Fact]
        public void MissingSettingsFile_ExitsMinusOneWithItsMessage()
        {
            string o;
            Assert.Equal(255, Run(out o, Path.Combine(work, "none.xml"))); // -1
            Assert.Contains("is not found: " + Path.Combine(work, "none.xml"), o);
        }

        [Fact]
        public void IncompleteDatabaseSettings_ExitsMinusOne()
        {
            string file = Settings(FollowUp());
            File.WriteAllText(file, File.ReadAllText(file).Replace("<Act_Username>chris</Act_Username>", ""));
            string o;
            Assert.Equal(255, Run(out o, file)); // -1
            Assert.Contains("Database settings are incomplete.", o);
        }

        [Fact]
        public void ActivityReminder_TextsTheContactsAndTheUser_AndKeepsTheOptedOutOut()
        {
            string[] sent = Sent(Settings(Meeting("User and Contacts ~")));

            // Alice, and the organising user about Alice; Bob has opted out.
            Assert.Equal(new[] { Alice, Chris }, sent.OrderBy(s => s));
            Assert.Equal(2, AlertHistoriesOf("00000000-0000-0000-0001-000000000002").Length);
            Assert.Contains("Opted out", Assert.Single(AlertHistoriesOf("00000000-0000-0000-0001-000000000003")));
            Assert.Contains("Bob Baker - Baker Bros has opted out", Log);
            XElement alice = Database.Root.Element("records").Elements("record").Single(r => (string)r.Attribute("id") == "00000000-0000-0000-0001-000000000002");
            Assert.Contains(alice.Elements("value"), v => (string)v.Attribute("column") == "cf_950");
        }

        [Fact]
        public void FieldDateTrigger_TextsOnce_EvenWhenRunAgainInTheWindow()
        {
            string file = Settings(FollowUp());
            Assert.Equal(new[] { Carol }, Sent(file));
            Assert.Single(AlertHistoriesOf("00000000-0000-0000-0001-000000000004"));
            Assert.Empty(Sent(file));
            Assert.Contains("Already sent", Log);
        }

        [Fact]
        public void Anniversary_TextsTheContactOneYearOn()
        {
            string file = Settings(Alert("<Trigger_FieldNames>Join Date</Trigger_FieldNames><Anniversary>1 year</Anniversary><Template>" + Path.Combine(work, "templates", "anniversary.txt") + "</Template>"));
            Assert.Equal(new[] { Dan }, Sent(file));
            Assert.Contains("Alert ID=Join Date --ts", AlertHistoriesOf("00000000-0000-0000-0001-000000000005").Single());
        }

        [Fact]
        public void SeveralTriggerFields_EachContactIsTextedOnItsOwnFieldsDate()
        {
            string fields = "<Trigger_FieldNames>Follow-up Date;Join Date</Trigger_FieldNames>";
            Assert.Equal(new[] { Dan }, Sent(Settings(Alert(fields + "<Anniversary>1 year</Anniversary><Template>" + Path.Combine(work, "templates", "anniversary.txt") + "</Template>"))));
            // Over a span of dates (the last 400 days), the send id holds the date of the field that falls in it.
            Assert.Equal(new[] { Dan, Carol }, Sent(Settings(Alert(fields + "<Trigger_After>true</Trigger_After><Days_From>400</Days_From><Days_To>0</Days_To><Template>" + Path.Combine(work, "templates", "followup.txt") + "</Template>"))).OrderBy(s => s));
            Assert.Contains(AlertHistoriesOf("00000000-0000-0000-0001-000000000005"), h => h.Contains("Join Date_" + DateTime.Today.AddYears(-1).ToString("yyyy-MM-dd")));
        }

        [Fact]
        public void FieldDateTrigger_AnUnknownFirstUserLeavesTheOthersToTheTrigger()
        {
            Assert.Equal(new[] { Carol }, Sent(Settings(FollowUp().Replace("<Users>chris</Users>", "<Users>ghost;chris;chris</Users>"))));
        }

        [Fact]
        public void ActivityReminder_WithoutTheSmsAlertHistoryType_IsNotSentAgainAndAgain()
        {
            File.WriteAllText(Path.Combine(work, "no-alert-type.xml"), File.ReadAllText(Path.Combine(work, "alerts-db.xml")).Replace("<value column=\"NAME\">SMS Alert</value>", "<value column=\"NAME\">SMS Other</value>"));
            Assert.Empty(Sent(Settings(Meeting("User and Contacts ~"), "no-alert-type.xml")));
            Assert.Contains("[E!] Exception thrown in checking to see if its already been sent", Log);
        }

        [Fact]
        public void NoSend_SendsNothing()
        {
            Assert.Empty(Sent(Settings(Meeting("User and Contacts ~") + FollowUp()), "--no-send"));
            Assert.Contains("Sending Alerts is DISABLED", Log);
        }

        [Fact]
        public void OutsideTheWindow_NothingIsSent_UnlessRunTimesAreIgnored()
        {
            DateTime now = DateTime.Now;
            string window = "<Task_StartTime>" + now.AddHours(-3).ToString("HH:mm") + "</Task_StartTime><Task_EndTime>" + now.AddHours(-2).ToString("HH:mm") + "</Task_EndTime>";
            string file = Settings(FollowUp(window));
            Assert.Empty(Sent(file));
            Assert.Equal(new[] { Carol }, Sent(file, "--ignore-run-times"));
        }

        [Fact]
        public void TheWindowIsGivenInTheUsersTimeZone()
        {
            // A window of an hour around the time it is now in the zone furthest from here whose date is today's (the
            // program puts the window on today's date) and whose time is an hour or more from its midnight.
            double here = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
            int hours = Enumerable.Range(-12, 27).Where(h => DateTime.UtcNow.AddHours(h).Date == DateTime.Today && DateTime.UtcNow.AddHours(h).Hour >= 1 && DateTime.UtcNow.AddHours(h).Hour < 23)
                .OrderByDescending(h => Math.Abs(h - here)).First();
            DateTime there = DateTime.UtcNow.AddHours(hours);
            string zone = "Etc/GMT" + (hours > 0 ? "-" : "+") + Math.Abs(hours);
            string window = "<Task_StartTime>" + there.AddMinutes(-30).ToString("HH:mm") + "</Task_StartTime><Task_EndTime>" + there.AddMinutes(30).ToString("HH:mm") + "</Task_EndTime><User_Timezone>" + zone + "</User_Timezone>";
            Assert.Equal(new[] { Carol }, Sent(Settings(FollowUp(window))));
        }

        [Fact]
        public void FailedHistoryLog_IsReportedThroughTheEmailApi()
        {
            Directory.CreateDirectory(Path.Combine(work, "logfiles"));
            File.WriteAllText(Path.Combine(work, "logfiles", "alerts_history.log"), "00000000-0000-0000-0001-000000000004\t103\t2024-01-01\tx\tSMS #1 to 61412345678\tHello\r\n");
            string mails = Path.Combine(servers.Root, "email");
            int before = Directory.Exists(mails) ? Directory.GetFiles(mails).Length : 0;
            Sent(Settings(FollowUp()), "--no-send");
            string mail = File.ReadAllText(Directory.GetFiles(mails).OrderBy(f => File.GetLastWriteTimeUtc(f)).Last());
            Assert.Equal(before + 1, Directory.GetFiles(mails).Length);
            Assert.Contains("Failed SMS Alert History Records", mail);
            Assert.Contains("SMS #1 to 61412345678", mail);
        }

        [Fact]
        public void FailedHistoryLog_ThatCannotBeReported_LeavesTheAlertToRun()
        {
            Directory.CreateDirectory(Path.Combine(work, "logfiles"));
            File.WriteAllText(Path.Combine(work, "logfiles", "alerts_history.log"), "00000000-0000-0000-0001-000000000004\t103\t2024-01-01\tx\tSMS #1 to 61412345678\tHello\r\n");
            // The report fails with no inner error: the user has no contact record.
            File.WriteAllText(Path.Combine(work, "no-user-contact.xml"), File.ReadAllText(Path.Combine(work, "alerts-db.xml")).Replace("<value column=\"CONTACTID\" kind=\"guid\">00000000-0000-0000-0001-000000000001</value>", ""));
            Sent(Settings(FollowUp(), "no-user-contact.xml"), "--no-send");
            Assert.Contains("Type: System.NullReferenceException", Log);
            Assert.Contains("[#] Found 1 contact", Log);
        }
    }
}
