using System;
using System.Linq;
using System.Net;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Xunit;

namespace PrinoLio.Web.Tests
{
    /// <summary>The jobs of the web pages, each on a site of its own, and the rules they rest on.</summary>
    public class WebJobTests : IDisposable
    {
        private const string Dana = "00000000-0000-0000-0001-000000000002";
        private readonly WebSite site = new WebSite();

        public void Dispose() { site.Dispose(); }

        private void Initialise()
        {
            using (WebSession s = site.Session()) s.Post(s.Get("Config.aspx"), "btnInitialise");
        }

        private static WebPage SaveAccount(WebSession s, string password)
        {
            return s.Post(s.Get("Config.aspx"), "btnSave", "txtUsername", "demo", "txtPassword", password, "txtMessage", "Test");
        }

        private static WebPage ChooseTemplate(WebSession s)
        {
            WebPage send = s.Get("Send.aspx");
            return s.PostBack(send, "MainScriptManager", "pnlTemplateSelect", "ddlTemplate", send.Options("ddlTemplate")[1].Item1);
        }

        [Fact]
        public void MenuShowsSmsContactOnlyOnceWebCredentialsAreSaved()
        {
            using (WebSession s = site.Session()) Assert.DoesNotContain("SMS Contact", s.Get("Default.aspx").Html);
            Initialise();
            using (WebSession s = site.Session()) SaveAccount(s, "pw");
            using (WebSession s = site.Session())
            {
                WebPage home = s.Get("Default.aspx");
                Assert.Contains("<script type=\"text/javascript\" src=\"./Plugins/PrinoLio/PrinoLio.js\"></script>", home.Html);
                Assert.Contains("onclick=\"PrinoLioSMSContact(); return false;\">SMS Contact</a>", home.Html);
            }
        }

        [Fact]
        public void SendPageWithoutCredentialsShowsTheCodesError()
        {
            using (WebSession s = site.Session())
                Assert.StartsWith("Invalid SMS Account settings.  Please configure PrinoLio! within Act! for Windows.", s.Get("Send.aspx").Alerts().Single());
        }

        [Fact]
        public void ConfigSavesTheTypedAccountOnlyWhenItsTestSmsIsSent()
        {
            Initialise();
            using (WebSession s = site.Session())
            {
                WebPage refused = SaveAccount(s, "wrong");
                Assert.Equal(HttpStatusCode.InternalServerError, refused.Status);
                Assert.Contains("Authentication failed for user &#39;demo&#39;", refused.Html);
            }
            using (WebSession s = site.Session()) Assert.Single(s.Get("Send.aspx").Alerts());

            using (WebSession s = site.Session()) Assert.Contains("closePopup();", SaveAccount(s, "pw").Html);
            Assert.Equal("447700900018", (string)site.Sent().Single().Attribute("recipient"));
            using (WebSession s = site.Session()) Assert.Equal("demo", s.Get("Send.aspx").Text("lblCredentials"));
        }

        [Fact]
        public void InitialiseCreatesTheSmsActivityTypeAndItsFourHistoryTypes()
        {
            Assert.Null(site.Framework().Activities.GetActivityType("SMS"));
            Initialise();
            ActFramework framework = site.Framework();
            ActivityType sms = framework.Activities.GetActivityType("SMS");
            Assert.Equal(new[] { "SMS Alert", "SMS Error", "SMS Reply", "Sent SMS" },
                framework.Histories.GetHistoryTypes(sms, false, true).Select(h => h.Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void SendPageShowsTheContactItsPhoneFieldsAndTheTemplates()
        {
            Initialise();
            using (WebSession s = site.Session()) SaveAccount(s, "pw");
            using (WebSession s = site.Session())
            {
                s.Get("Default.aspx?contactid=" + Dana);
                WebPage send = s.Get("Send.aspx");
                Assert.Equal("Dana Whitlock [Ardent Tools Ltd]", send.Text("lblContactName"));
                Assert.Equal(new[] { Tuple.Create("TBL_CONTACT.MOBILE_PHONE", "Mobile Phone: +44 7700 900022"), Tuple.Create("TBL_CONTACT.BUSINESS_PHONE", "Phone: +44 20 7946 0022") },
                    send.Options("ddPhoneNumbers"));
                Assert.Equal(new[] { "<Blank Message>", "Order ready" }, send.Options("ddlTemplate").Select(o => o.Item2));
            }
        }

        [Fact]
        public void ChoosingATemplateFillsTheMergedMessage()
        {
            Initialise();
            using (WebSession s = site.Session()) SaveAccount(s, "pw");
            using (WebSession s = site.Session())
            {
                s.Get("Default.aspx?contactid=" + Dana);
                Assert.Equal("Hello Dana, your order [USERNAME] is ready.", ChooseTemplate(s).Form()["txtMessage"]);
            }
        }

        [Fact]
        public void SendSendsThroughTheGatewayAndWritesTheHistory()
        {
            Initialise();
            using (WebSession s = site.Session()) SaveAccount(s, "pw");
            using (WebSession s = site.Session())
            {
                WebPage sent = s.Post(ChooseTemplate(s), "btnSend", "ddPhoneNumbers", "TBL_CONTACT.BUSINESS_PHONE");
                Assert.Equal(new[] { "Message sent succcessfully" }, sent.Alerts());
                Assert.Contains("window.close();", sent.Html);
            }
            Assert.Equal("Hello Chris, your order demo is ready.", site.Sent().Last().Value);
            Assert.Equal("442079460018", (string)site.Sent().Last().Attribute("recipient"));
            ActFramework framework = site.Framework();
            Contact chris = framework.Contacts.GetContactsByID(null, new Guid("00000000-0000-0000-0001-000000000001"))[0];
            History history = framework.Histories.GetHistories(null, chris).Cast<History>().Single(h => h.Regarding.Contains("442079460018"));
            Assert.Equal("Sent SMS", history.HistoryType.Name);
            Assert.Contains("Hello Chris, your order demo is ready.", history.Details);
        }

        // The rules the jobs rest on.

        [Fact]
        public void MessageEditedAfterChoosingATemplateIsSentAsEdited()
        {
            Initialise();
            using (WebSession s = site.Session()) SaveAccount(s, "pw");
            using (WebSession s = site.Session())
                s.Post(ChooseTemplate(s), "btnSend", "txtMessage", "See you at 3");
            Assert.Equal("See you at 3", site.Sent().Last().Value);
        }

        [Fact]
        public void EmptyMessageIsRefusedWithItsErrorAndWritesNoHistory()
        {
            Initialise();
            using (WebSession s = site.Session()) SaveAccount(s, "pw");
            int histories = site.Framework().Histories.GetHistories(null, (Act.Framework.IFilterCriteria[])null).Count;
            using (WebSession s = site.Session())
                Assert.Contains("emptyMessage - The message has no text.", s.Post(s.Get("Send.aspx"), "btnSend", "txtMessage", "").Alerts().Single());
            Assert.Equal(histories, site.Framework().Histories.GetHistories(null, (Act.Framework.IFilterCriteria[])null).Count);
        }

        [Fact]
        public void ConfigWithNoPasswordTypedSendsWithTheStoredOne()
        {
            Initialise();
            using (WebSession s = site.Session()) SaveAccount(s, "pw");
            using (WebSession s = site.Session()) Assert.Contains("closePopup();", SaveAccount(s, "").Html);
            Assert.Equal(2, site.Sent().Count);
        }
    }
}
