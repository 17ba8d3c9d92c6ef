// One test a job of the address look-up plug-in, begun at the handler behind its menu (the menus can't be made in
// the host: Session), on a copy of the sample database with the Places stand-in.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.MutableEntities;
using Act.UI;
using IxviVex.Google.Forms;
using IxviVex.Google_API.Forms;
using IxviVex.Models;
using IxviVex.Trial_Subsciption;
using IxviVex.Trial_Subsciption.Forms;
using Xunit;
using static eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL;

namespace IxviVex.Tests
{
    public class AddressJobTests
    {
        private static readonly Guid Chris = new Guid("00000000-0000-0000-0001-000000000001"), Dana = new Guid("00000000-0000-0000-0001-000000000002"),
            Evan = new Guid("00000000-0000-0000-0001-000000000003"), Fiona = new Guid("00000000-0000-0000-0001-000000000004"),
            Gordon = new Guid("00000000-0000-0000-0001-000000000005");

        private static Act.Framework.Contacts.Contact Contact(Session s, Guid id) { return s.App.ActFramework.Contacts.GetContactsByID(null, id).Cast<Act.Framework.Contacts.Contact>().Single(); }

        private static string Field(Session s, MutableEntity e, string name) { return s.Ui.MutableEntities.getField_String(e, name); }

        [Fact]
        public void BothPluginsLoadAndAfterLogonStopsAtItsFirstMenu()
        {
            Session.Run(() => new Session(), s =>
            {
                Assert.Contains(ActHost.Host.Plugins(s.App), p => p is IxviVex.Hooks.Events);
                Assert.Contains(s.Messages, m => m.Contains("GetParentURN"));
                Assert.Null(s.Get<Addresses4act>("adr4act"));
                ActHost.Host.Close(s.App);
                Assert.Empty(s.App.HandlerErrors);
            });
        }

        [Fact]
        public void ConfigureSavesLanguageAndMappingsThatAreReadBack()
        {
            Session.Run(() => new Session().AsAfterLogon(), s =>
            {
                s.On<frmConfiguration>(f =>
                {
                    f.cboLanguage.SelectedItem = f.cboLanguage.Items.Cast<object>().First(l => l.ToString() == "German");
                    ((BindingList<Addresses_FieldMapping>)f.grdMappings.DataSource)[0].TriggerOn_Postcode = true;
                    f.Save();
                });
                s.Run("mnu_ConfigureAddresses", "");
                // Reopened, the dialog shows the saved language, and OK untouched keeps it.
                string shown = null;
                s.On<frmConfiguration>(f => { shown = Convert.ToString(f.cboLanguage.SelectedItem); f.Save(); });
                s.Run("mnu_ConfigureAddresses", "");

                Assert.Equal("German", shown);
                Assert.Equal("de", s.Adr.google.language);
                var again = new Addresses4act(s.Ui, s.Sub);
                Assert.Equal("de", again.settings.Language_Code);
                Assert.True(again.settings.Field_Mappings[0].TriggerOn_Postcode);
            });
        }

        [Fact]
        public void LookupListsTheCompanysPlacesAndFetchesTheChosenOnesDetails()
        {
            Session.Run(() => new Session().AsAfterLogon(), s =>
            {
                string[] listed = null;
                s.On<frmAutocompleteResults>(f => { listed = f.lstResults.Items.Cast<object>().Select(i => i.ToString()).ToArray(); f.DialogResult = DialogResult.OK; });
                s.Run("mnu_LookupAddress", "");

                Assert.Equal(new[] { "Ardent Tools Ltd, 10 Fenwick Street, London EC2A 4NE, United Kingdom" }, listed);
                Assert.Contains(Session.Places.Requests, r => r.Contains("/place/details/json?place_id=pl-011"));
            });
        }

        [Fact]
        public void GeocodingSetsLatitudeAndLongitudeOfMyRecordTheCurrentContactAndTheUsersRecords()
        {
            Session.Run(() => new Session().AsAfterLogon(), s =>
            {
                // At logon, when the user's record is not there yet, the geocode waits for this view.
                s.Run("Actapp_ViewLoaded_AutoGeocodeMe", s.App, new ViewEventArgs(new ActView(e6ehhpDAp(21378))));
                Assert.Equal("51.5226", Field(s, Contact(s, Chris), "Latitude"));
                Assert.Equal("-0.0826", Field(s, Contact(s, Chris), "Longitude"));

                s.App.SelectRecord(Contact(s, Gordon));
                s.Run("mnu_GeocodeCurrentContact", "");
                Assert.Equal("39.8017", Field(s, Contact(s, Gordon), "Latitude"));

                s.Run("mnu_GeocodeUsers", "");
                Assert.Equal("-33.8606", Field(s, Contact(s, Fiona), "Latitude"));
                Assert.Equal("", Field(s, Contact(s, Evan), "Latitude"));
                Assert.Empty(s.Messages.Skip(1));
            });
        }

        [Theory]
        [InlineData(21840, "2000", "3000", "Contact", "Evan Ostrowski|Fiona Reyes")]
        [InlineData(21900, "2000", "3000", "Company", "Blue Harbour Travel")]
        [InlineData(21960, "2000", "3000", "Group", "Key Accounts")]
        [InlineData(22012, "60000", "70000", "Opportunity Name", "Corvale support renewal")]
        public void PostcodeRangeLooksUpTheRecordsOfTheView(int view, string from, string to, string nameField, string expected)
        {
            Session.Run(() => new Session().AsAfterLogon(), s =>
            {
                s.App.ShowView(new ActView(e6ehhpDAp(view)));
                s.On<frmPostcodeRange>(f => { f.txtFrom.Text = from; f.txtTo.Text = to; f.DialogResult = DialogResult.OK; });
                s.Run("menuFunction_LookupRange", "");

                var state = s.App.ApplicationState;
                IEnumerable list = view == 21840 ? state.CurrentContactList : view == 21900 ? (IEnumerable)state.CurrentCompanyList
                    : view == 21960 ? (IEnumerable)state.CurrentGroupList : state.CurrentOpportunityList;
                Assert.Equal(expected, string.Join("|", list.Cast<MutableEntity>().Select(e => Field(s, e, nameField)).OrderBy(n => n)));
            });
        }

        [Fact]
        public void EditingTheCompanyOfTheRecordThatTheTimerFollowsCompletesItsAddress()
        {
            Session.Run(() => new Session().AsAfterLogon(), s =>
            {
                var dana = Contact(s, Dana);
                s.App.SelectRecord(dana);
                s.App.ShowView(new ActView(e6ehhpDAp(21410)));
                DateTime ticked = DateTime.Now.AddMilliseconds(1500);
                Session.Pump(() => DateTime.Now > ticked);

                string[] listed = null;
                s.On<frmAutocompleteResults>(f => { listed = f.lstResults.Items.Cast<object>().Select(i => i.ToString()).ToArray(); f.DialogResult = DialogResult.OK; });
                s.Ui.MutableEntities.setField(dana, "Company", "Blue Harbour Travel");

                Assert.Equal(new[] { "Blue Harbour Travel, 22 Quay Road, Sydney NSW 2000, Australia" }, listed);
                dana = Contact(s, Dana);
                Assert.Equal("22 Quay Road", Field(s, dana, "Mailing Address 1"));
                Assert.Equal("Sydney", Field(s, dana, "Mailing City"));
                Assert.Equal("2000", Field(s, dana, "Mailing ZIP Code"));
                Assert.Equal("-33.8606", Field(s, dana, "Latitude"));
            });
        }

        [Fact]
        public void GeocodeCurrentLookupGeocodesEveryContactOfTheLookup()
        {
            Session.Run(() => new Session().AsAfterLogon(), s =>
            {
                s.App.ShowView(new ActView(e6ehhpDAp(21688)));
                s.Run("mnu_GeocodeCurrentLookup", "");

                Assert.Equal("39.8017", Field(s, Contact(s, Gordon), "Latitude"));
                Assert.Equal("-33.8606", Field(s, Contact(s, Evan), "Latitude"));
            });
        }

        [Fact]
        public void ProductRegistrationSendsTheActivationThatTheLicenceServerRefuses()
        {
            var server = new Stubs.LicenceServer.LicenceServer();
            string data = Path.Combine(Path.GetTempPath(), "002-licence-" + Guid.NewGuid().ToString("N"));
            server.Start(Session.Prefix("Subscription_API_Url"), data);
            try
            {
                Session.Run(() => new Session().AsAfterLogon(), s =>
                {
                    string result = null;
                    s.On<frmProductRegistration>(f => { f.txtSerial.Text = "12345-67890"; f.Activate(); result = f.lblResult.Text; f.Close(); });
                    s.Run("mnu_Subscribe", "");

                    Assert.StartsWith("Activation refused: Refused", result);
                    Assert.Contains("/api/Activation", File.ReadAllText(Path.Combine(data, "requests.log")));
                    Assert.Equal(subscription_status.valid_trial, s.Sub.Sub_Status);
                });
            }
            finally { server.Stop(); if (Directory.Exists(data)) Directory.Delete(data, true); }
        }

        [Theory]
        [InlineData(null, true, null)]
        [InlineData(25, true, "Your trial subscription for Addresses4Act has only 5 days left")]
        [InlineData(31, false, "30 day transaction trial for Addresses4Act has expired")]
        public void TrialIsValidAtFirstRunWarnsNearItsEndAndStopsTheJobsWhenExpired(int? startedDaysAgo, bool valid, string notice)
        {
            DateTime? start = startedDaysAgo.HasValue ? DateTime.Today.AddDays(-startedDaysAgo.Value) : (DateTime?)null;
            Session.Run(() => new Session(start), s =>
            {
                string shown = null;
                s.On<frmSubscriptionExpired>(f => { shown = Session.Find<Label>(f, "lblTitle").Text; f.Close(); });
                s.App.SelectRecord(Contact(s, Dana));
                s.AsAfterLogon();

                Assert.Equal(valid, s.Valid);
                Assert.Equal(notice, shown);
                Assert.Equal(start ?? DateTime.Today, DateTime.FromOADate(double.Parse(Session.TrialStart)));
                // Expired: no menus past Configure, no field listeners: an edit completes nothing.
                s.On<frmAutocompleteResults>(f => f.DialogResult = DialogResult.OK);
                s.Ui.MutableEntities.setField(s.App.ApplicationState.CurrentContact, "Company", "Blue Harbour Travel");
                Assert.Equal(valid ? "Sydney" : "", Field(s, s.App.ApplicationState.CurrentContact, "Mailing City"));
            });
        }
    }
}
