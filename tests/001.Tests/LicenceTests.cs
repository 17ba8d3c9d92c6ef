// The licence checks the jobs rest on: the add-ons / activation dialog asks the licence server (stand-in: it
// refuses), the licence-gated extras stay off without their licence files, the licence state decides, and the
// trial runs its days.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using State = IxviVex.License.License.eLicenseState;

namespace IxviVex.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void ActivationIsSentToTheLicenceServerAndRefused()
        {
            var server = new Stubs.LicenceServer.LicenceServer();
            string data = Path.Combine(Path.GetTempPath(), "001-licence-" + System.Guid.NewGuid().ToString("N"));
            server.Start("http://127.0.0.1:8092/", data);
            // Under Mono a library's application settings come from the program's (the test host's) config file.
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(ActPlugin).Assembly.GetType("IxviVex.Properties.Settings").GetProperty("Default").GetValue(null, null);
            settings["SubscriptionServiceUrl"] = "http://127.0.0.1:8092";
            try
            {
                Session.Run(s =>
                {
                    string status = null;
                    s.On(f =>
                    {
                        if (f.GetType().Name != "ActivationForm") return false;
                        Session.Find<TextBox>(f, "txtCompany").Text = "Example Ltd";
                        Session.Find<Button>(f, "btnActivate").PerformClick();
                        status = Session.Find<Label>(f, "lblStatus").Text;
                        f.Close();
                        return true;
                    });

                    Assert.True(s.Click("Quotes4act!.urn/IxviVex"));

                    Assert.StartsWith("Activation refused", status);
                });
                Assert.Contains("Subscription.php", File.ReadAllText(Path.Combine(data, "requests.log")));
            }
            finally { server.Stop(); if (Directory.Exists(data)) Directory.Delete(data, true); }
        }

        [Fact]
        public void ExtrasStayOffWithoutTheirLicenceFiles()
        {
            Session.Run(s =>
            {
                File.WriteAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Plugins", "4739609b-6ab6-4cb5-8385-c9c90e5a4b7d.act10eLicense"),
                    "Product=4739609b-6ab6-4cb5-8385-c9c90e5a4b7d\nSerials=00000-00000-SAMPLE\nExpiry=2099-01-01\nSignature=AAAA\n");
                try
                {
                    CustomFunctionatlity.CheckForCustomLicenses(new ActClass2(s.App));

                    Assert.False(CustomFunctionatlity.FenlaVia_Enabled);
                    Assert.False(CustomFunctionatlity.TorraRio_Enabled);
                    Assert.False(CustomFunctionatlity.GuardianExerciseValidation_Enabled);
                    Assert.Empty(CustomFunctionatlity.AddCustomMergeFields());
                    Assert.False(s.Click("Quotes4act!.urn/IxviVex|CustomFunctions"));
                }
                finally { File.Delete(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Plugins", "4739609b-6ab6-4cb5-8385-c9c90e5a4b7d.act10eLicense")); }
            });
        }

        [Fact]
        public void ExtrasWorkBehindTheCheck()
        {
            // Behind the licence check: the invoice numbers are grouped into range folders, the waste fields are listed.
            Assert.Equal("INV1000-INV1999\\", CustomFunctionatlity.GetNumberRangeFolder("INV1234", 1000));
            Assert.Equal("", CustomFunctionatlity.GetNumberRangeFolder(" ", 1000));
            CustomFunctionatlity.TorraRio_Enabled = true;
            try { Assert.Contains("{!Waste_RoadAhead6Months!}", CustomFunctionatlity.AddCustomMergeFields()); }
            finally { CustomFunctionatlity.TorraRio_Enabled = false; }
        }

        [Fact]
        public void WithoutAVerifiedLicenceTheStateIsRefusedUnlessActNamesNoSerialNumbers()
        {
            Session.Run(s =>
            {
                var licensing = new ActClass2(s.App).Licensing;
                Assert.False(licensing.isValidateLicenseState(licensing.getLicenseState()));
                Assert.True(licensing.isValidateLicenseState(State.TrialOk) && licensing.isValidateLicenseState(State.LicenseValid));
                Assert.Equal("", licensing.processLicenseState(State.TrialOk, "Merge", "Merge.dat", false));
                Assert.Contains("'Merge'", licensing.processLicenseState(State.LicenseExpired, "Merge", "Merge.dat", false));
                foreach (var refused in new[] { State.TrialExpired, State.InvalidLicense, State.LicenseNotFound })
                    Assert.Contains("'Merge.dat'", licensing.processLicenseState(refused, "Merge", "Merge.dat", false));
            });
            Session.Run(s => Assert.Equal(State.TrialOk, new ActClass2(s.App).Licensing.getLicenseState()), db => db.Replace(" serials=\"00000-00000-SAMPLE\"", ""));
        }

        [Fact]
        public void TheTrialRunsThirtyDaysFromTheFirstStartAndAnUnverifiedSubscriptionFileDoesNotReplaceIt()
        {
            Session.Run(s =>
            {
                object checker = Activator.CreateInstance(typeof(ActPlugin).Assembly.GetType("Licensing.SubscriptionChecker"), new ActClass2(s.App), "Quote merge", "");
                string subscription = (string)Session.Field(checker, "subscriptionFilePath");
                Func<int?, string> check = daysAgo =>
                {
                    Session.TrialStart = daysAgo == null ? null : DateTime.Today.AddDays(-daysAgo.Value).ToOADate().ToString();
                    bool passed = (bool)Session.Call(checker, "CheckSubscription", false, null);
                    return passed + " " + checker.GetType().GetField("SubscriptionStatus").GetValue(checker) + " " + Session.Call(checker, "DaysRemaining");
                };
                try
                {
                    Assert.Equal("True valid_trial 30", check(null));
                    Assert.NotNull(Session.TrialStart); // the first start is kept
                    Assert.Equal("True valid_trial 20", check(10));
                    Assert.Equal("False expired_trial ", check(30));
                    Assert.Equal("False expired_trial ", check(-1)); // a first start in the future: the clock was turned back
                    File.WriteAllText(subscription, "activation-token");
                    Assert.Equal("False expired_trial ", check(40));
                }
                finally { File.Delete(subscription); }
            });
        }
    }
}
