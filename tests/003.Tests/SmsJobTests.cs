using System;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.Contacts;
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
                s.Answer("OK");
                s.On(f =>
                {
                    if (f.GetType().Name != "SmsComposeForm") return false;
                    Session.Field<RichTextBox>(f, "rtbMessageText").Text = "Hello from the test";
                    s.Answer("Yes");
                    Session.Field<Button>(f, "btnSend").PerformClick();
                    return true;
                });
                Assert.True(s.Click("SMS"));
                Console.WriteLine("errors: " + string.Join("\n", s.App.HandlerErrors.Select(e => e.ToString())));
                Console.WriteLine("messages: " + string.Join("\n", s.Messages));
                Console.WriteLine("sent: " + string.Join("\n", s.Sent()));
            }, Session.Account());
        }
    }
}
