// The rules that the alert jobs rest on: when a date field has its anniversary, when the next run of the alert task
// falls (the end of the span that an activity alert covers), and how a stored phone number is written for the gateway.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Act.Framework.Phones;
using IxviVex.SMS;
using Xunit;

namespace IxviVex.Tests
{
    public class AlertRuleTests
    {
        private static readonly Type Alerts = Type.GetType("IxviVex.SMS.ActClass_SMSAlerts, Plugin", true);

        private static object NewAlerts(SMSAlerts_Settings settings = null)
        {
            object alerts = FormatterServices.GetUninitializedObject(Alerts);
            Alerts.GetField("log", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(alerts, StreamWriter.Null);
            Alerts.GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(alerts, settings);
            return alerts;
        }

        private static bool IsAnniversary(string anniversary, string fieldDate, string runDate)
        {
            return (bool)Alerts.GetMethod("Is_Anniversary", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(NewAlerts(), new object[] { new Alert_Settings { Anniversary = anniversary }, DateTime.Parse(runDate), null, DateTime.Parse(fieldDate) });
        }

        [Theory]
        [InlineData("7 days", "2024-03-01", "2024-03-22", true)]
        [InlineData("7 days", "2024-03-01", "2024-03-23", false)]
        [InlineData("7 days", "2024-03-01", "2024-03-01", false)]
        [InlineData("6 months", "2023-09-15", "2024-03-15", true)]
        [InlineData("6 months", "2023-09-15", "2024-02-15", false)]
        [InlineData("1 month", "2024-01-31", "2024-02-29", true)]
        [InlineData("1 year", "2020-06-14", "2024-06-14", true)]
        [InlineData("2 years", "2021-06-14", "2024-06-14", false)]
        [InlineData("1 year", "2020-02-29", "2023-02-28", true)]
        [InlineData("0", "2020-06-14", "2024-06-14", false)]
        public void Anniversary(string anniversary, string fieldDate, string runDate, bool expected)
        {
            Assert.Equal(expected, IsAnniversary(anniversary, fieldDate, runDate));
        }

        private static DateTime NextRun(string now, int everyMinutes, string start, string end, bool weekdaysOnly, SMSAlerts_Settings settings = null)
        {
            settings = settings ?? new SMSAlerts_Settings { Task_Monday = true, Task_Tuesday = true, Task_Wednesday = true, Task_Thursday = true, Task_Friday = true, Task_Saturday = !weekdaysOnly, Task_Sunday = !weekdaysOnly };
            return (DateTime)Alerts.GetMethod("DetermineNextRun", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(NewAlerts(settings), new object[] { DateTime.Parse(now), everyMinutes, 0, DateTime.Parse(start), DateTime.Parse(end) });
        }

        [Fact]
        public void NextRun_IsOneIntervalOn_InsideTheWindow_ElseTheStartOfTheNextRunDay()
        {
            Assert.Equal(DateTime.Parse("2024-03-01 10:59"), NextRun("2024-03-01 10:00", 60, "2024-03-01 08:00", "2024-03-01 17:00", true));
            // Friday evening: the next run day of a weekday task is Monday.
            Assert.Equal(DateTime.Parse("2024-03-04 08:00"), NextRun("2024-03-01 16:30", 60, "2024-03-01 08:00", "2024-03-01 17:00", true));
            Assert.Equal(DateTime.Parse("2024-03-02 08:00"), NextRun("2024-03-01 16:30", 60, "2024-03-01 08:00", "2024-03-01 17:00", false));
            // No run day at all: the next day.
            Assert.Equal(DateTime.Parse("2024-03-02 08:00"), NextRun("2024-03-01 16:30", 60, "2024-03-01 08:00", "2024-03-01 17:00", false, new SMSAlerts_Settings()));
        }

        /// <summary>A number stored with its country code, as the alert database keeps them, keeps or loses it (numbers
        /// without a code, and a default country, are 003's SmsRuleTests: the same method).</summary>
        [Theory]
        [InlineData(true, "447700900001")]
        [InlineData(false, "07700900001")]
        public void PhoneNumberForTheGateway(bool includeCountryCode, string expected)
        {
            var sender = (ActClass_SMS)FormatterServices.GetUninitializedObject(Type.GetType("IxviVex.ActClass_SMS_MessageMedia_SOAP, Plugin", true));
            Assert.Equal(expected, sender.formatPhoneNumber(new PhoneNumber("+44 7700 900001", "+44 7700 900001", null, 44), null, includeCountryCode));
        }
    }
}
