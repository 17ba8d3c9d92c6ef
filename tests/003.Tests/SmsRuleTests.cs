// The rules the SMS jobs rest on, through the plug-in's own SMS sender (made at logon in the host): phone numbers with
// country codes, the opt-out count of a lookup, the free-typing team rule and the settings file round trip.
using System.IO;
using System.Linq;
using Act.Framework.Phones;
using Xunit;

namespace IxviVex.Tests
{
    public class SmsRuleTests
    {
        [Fact]
        public void PhoneNumbersGetOrLoseTheCountryCode()
        {
            Session.Run(s =>
            {
                var sms = s.Sender;
                var gb = new PhoneNumber("7700 900018", "+44 7700 900018", null, 44);
                Assert.Equal("447700900018", sms.formatPhoneNumber(gb, 61, true));
                Assert.Equal("07700900018", sms.formatPhoneNumber(gb, 61, false));
                var local = new PhoneNumber("0412 345 678", "0412 345 678", null, 0); // no code: the default country's
                Assert.Equal("61412345678", sms.formatPhoneNumber(local, 61, true));
                Assert.Throws<System.Exception>(() => sms.formatPhoneNumber(new PhoneNumber("", "", null, 0), 61, true));
            }, Session.Account());
        }

        [Fact]
        public void OptedOutContactsAreCounted()
        {
            Session.Run(s =>
            {
                Assert.True(s.Sender.HasOptedOut(s.Contact("Hannah Lund")));
                Assert.False(s.Sender.HasOptedOut(s.Contact("Dana Whitlock")));
                s.Sender.HasOptedOut(s.App.ApplicationState.CurrentContactList, out int optedOut, out int optedIn);
                Assert.Equal(1, optedOut);
                Assert.Equal(s.App.ApplicationState.CurrentContactList.Count - 1, optedIn);
            }, Session.Account());
        }

        [Fact]
        public void RepliesMatchTheirSentSmsAndOnlyAWholeStopOptsOut()
        {
            Session.Run(s =>
            {
                var sms = s.Sender;
                s.SendSms("Dana Whitlock", "Lunch?", "", out uint id);
                System.Func<string, string, string> reply = (from, text) =>
                {
                    var r = new PrinoLio_Reply(System.DateTime.Now, from, text, id, false);
                    sms.recordReplyHistory(RecordHistory.FullHistoryDetails, ref r, out _, out Act.Framework.Contacts.Contact c, out _, out _);
                    return c == null ? null : c.FullName;
                };
                Assert.Null(reply("447700900099", "Who is this?")); // another number: no match
                Assert.Equal("Dana Whitlock", reply("447700900022", "stop please"));
                Assert.False(sms.HasOptedOut(s.Contact("Dana Whitlock")));
                Assert.Equal("Dana Whitlock", reply("447700900022", "STOP"));
                Assert.True(sms.HasOptedOut(s.Contact("Dana Whitlock")));
            }, Session.Account());
        }

        [Fact]
        public void ARegardingWithoutAMessageIdEndsAsOneWithIt()
        {
            Session.Run(s =>
            {
                System.Func<uint?, string> regarding = id => s.Sender.Format_HistoryRegarding("dana@ardent.example", "447700900022", id, false, null);
                Assert.EndsWith(regarding(null).Substring(regarding(null).IndexOf("to ")), regarding(12345u));
            }, Session.Account());
        }

        [Fact]
        public void OnlyTheTeamMayTypeFreelyWhenTheTeamExists()
        {
            Session.Run(s => Assert.True(s.Sender.CanIFreeTypeMesssages()), Session.Account()); // no team "15x175"
            Session.Run(s => Assert.False(s.Sender.CanIFreeTypeMesssages()), Session.Account(), null, db => db
                .Replace("<value column=\"NAME\">Sales</value>", "<value column=\"NAME\">15x175</value>")
                .Replace("<link kind=\"TeamUser\" from=\"00000000-0000-0000-000a-000000000001\" to=\"00000000-0000-0000-0009-000000000001\"/>", ""));
        }

        [Fact]
        public void SettingsSurviveAWriteAndRead()
        {
            Session.Run(s =>
            {
                var sms = s.Sender;
                var set = sms.Settings;
                set.Proxy_Server = "proxy.example";
                set.Proxy_Port = 3128;
                set.EmailViaSMTP = true;
                set.Email_Port = 2525;
                set.DefaultCountry = 61;
                set.IncludeCountryCode = false;
                set.trialToken = "t-1";
                set.AutoCheck4Replies = true;
                set.AutoCheck4RepliesWaitMinutes = 7;
                string file = Path.Combine(s.Folder, "round.xml");
                sms.writeXmlConfiguration(file);
                sms.Settings = new PrinoLio_Settings();
                sms.readXmlConfiguration(file);
                set = sms.Settings;
                Assert.Equal("demo pw proxy.example 3128 True 2525 61 False t-1 True 7", string.Join(" ", set.Username, set.Password, set.Proxy_Server,
                    set.Proxy_Port, set.EmailViaSMTP, set.Email_Port, set.DefaultCountry, set.IncludeCountryCode, set.trialToken, set.AutoCheck4Replies, set.AutoCheck4RepliesWaitMinutes));
            }, Session.Account());
        }
    }
}
