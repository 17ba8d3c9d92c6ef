// The rules that the address jobs rest on: the field mappings read from the database's address blocks, the
// subscription state, and the days of the trial.
using System;
using System.IO;
using System.Linq;
using IxviVex.Models;
using IxviVex.Trial_Subsciption;
using Xunit;
using static eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL;

namespace IxviVex.Tests
{
    public class RuleTests
    {
        private static void WithSubscription(DateTime? trialStart, Action<Session> body)
        {
            Session.Run(() => new Session(trialStart), s =>
            {
                s.Ui = new ActUI(s.App);
                s.Sub = new ActClass_Subscriptions(s.Ui, e6ehhpDAp(20538));
                body(s);
            });
        }

        [Fact]
        public void MappingsComeFromTheAddressBlocksOfTheFourRecordKinds()
        {
            WithSubscription(null, s =>
            {
                var settings = new Addresses_Settings();
                settings.InitialiseFields(s.Ui);

                Assert.Equal(new[] { "Contact", "Company", "Optional1", "Optional2" }, settings.Field_Mappings.Select(m => m.RecordType));
                var contact = settings.Field_Mappings[0];
                Assert.Equal(new[] { "Company", "Phone", "Web Site", "TBL_CONTACT.addr_streetaddr1", "TBL_CONTACT.addr_streetpostalcode", "TBL_CONTACT.addr_lattitude", "TBL_CONTACT.addr_longitude" },
                    new[] { contact.Company_Fieldname, contact.Phone_Fieldname, contact.Website_Fieldname, contact.Address_Line1_Fieldname, contact.Postcode_Fieldname, contact.Latitude_Fieldname, contact.Longitude_Fieldname });
                var company = settings.Field_Mappings[1];
                Assert.Equal(new[] { "Company", "Phone", "Web Site", "TBL_COMPANY.cmp_lattitude" },
                    new[] { company.Company_Fieldname, company.Phone_Fieldname, company.Website_Fieldname, company.Latitude_Fieldname });
                Assert.Equal("TBL_GROUP.grp_streetpostalcode", settings.Field_Mappings[2].Postcode_Fieldname);
                Assert.Empty(settings.Get_GeoCodingMappings("Optional1"));
            });
        }

        [Fact]
        public void AnEditTriggersTheMappingOfItsCompanyFieldOrFirstAddressLineOnly()
        {
            WithSubscription(null, s =>
            {
                var settings = new Addresses_Settings();
                settings.InitialiseFields(s.Ui);
                bool company;

                Assert.Same(settings.Field_Mappings[0], settings.Get_Mapping("Contact", "Company", out company));
                Assert.True(company);
                Assert.Same(settings.Field_Mappings[1], settings.Get_Mapping("Company", "TBL_COMPANY.cmp_streetaddr1", out company));
                Assert.False(company);
                Assert.Null(settings.Get_Mapping("Contact", "TBL_CONTACT.addr_streetpostalcode", out company));
                Assert.Null(settings.Get_Mapping("Company", "TBL_CONTACT.addr_streetaddr1", out company));
            });
        }

        [Fact]
        public void CompanyLookupsTakeTheGivenOperator()
        {
            WithSubscription(null, s =>
            {
                Func<Act.Framework.Companies.CompanyList, string[]> names = l => l.Cast<Act.Framework.Companies.Company>().Select(c => c.Name).ToArray();

                Assert.Equal(new[] { "Blue Harbour Travel" }, names(s.Ui.Companies.lookupCompanies("Company", "Harbour", Act.Framework.Lookups.OperatorEnum.Contains, "Company")));
                Assert.Equal(new[] { "Blue Harbour Travel" }, names(s.Ui.Companies.getCompanies("Company", new[] { "Harbour" }, Act.Framework.Lookups.OperatorEnum.Contains, "Company")));
            });
        }

        [Fact]
        public void AnActivitysIsTimelessFieldIsItsTimelessFlag()
        {
            WithSubscription(null, s =>
            {
                var activity = s.App.ActFramework.Activities.GetActivityList(null, null, DateTime.MinValue, DateTime.MaxValue).ToArray().First();
                activity.IsTimeless = true;

                Assert.Equal("True", new Activities().GetField_String(activity, "Is Timeless"));
            });
        }

        [Fact]
        public void FieldsAreAddedAsAskedAndProductTextIsNoNumber()
        {
            WithSubscription(null, s =>
            {
                new MutableEntities(s.Ui, Act.Framework.RecordType.Contact).addField_Currency("Deposit", false, true, true);
                var deposit = s.App.ActFramework.Fields.GetFields(Act.Framework.RecordType.Contact).Cast<Act.Framework.Database.FieldDescriptor>().Single(f => f.DisplayName == "Deposit");
                Assert.Equal(new[] { false, true, true }, new[] { deposit.AllowEmpty, deposit.IsPrimary, deposit.IsTracked });

                var product = s.App.ActFramework.Opportunities.GetOpportunities(null).SelectMany(o => o.GetProducts(null).Cast<Act.Framework.Opportunities.OpportunityProduct>()).First();
                Assert.Equal(7, new Opportunities(s.Ui).getProductField_Int(product, "Name", 7));
            });
        }

        [Fact]
        public void AnUnverifiedSubscriptionFileLeavesTheTrialInForce()
        {
            WithSubscription(null, s =>
            {
                File.WriteAllText(ActLibrary.getAppDataFileName(s.Ui.Plugin.Name + "_Subscription.atl"),
                    "Product=" + s.Ui.Plugin.Id + "\nExpiry=" + DateTime.Today.AddYears(1).ToString("yyyy-MM-dd") + "\nSignature=AAAA\n");

                Assert.True(s.Sub.IsValid(false, null));
                Assert.Equal(subscription_status.valid_trial, s.Sub.Sub_Status);
                Assert.True(s.Sub.Is_Trial);
                Assert.False(s.Sub.Renewal_Required);
            });
        }

        [Fact]
        public void AnExpiredTrialWhoseNoticeWasTurnedOffShowsNone()
        {
            WithSubscription(DateTime.Today.AddDays(-40), s =>
            {
                File.WriteAllText(ActLibrary.getAppDataFileName(s.Ui.Plugin.Name + "_DisablePrompt_IfExpired.act"), false.ToString());
                s.On<Trial_Subsciption.Forms.frmSubscriptionExpired>(f => { s.Messages.Add("notice"); f.Close(); });

                Assert.False(s.Sub.IsValid(true, 7));
                Assert.Equal(subscription_status.expired_trial, s.Sub.Sub_Status);
                Assert.DoesNotContain("notice", s.Messages);
            });
        }

        [Theory]
        [InlineData(29, subscription_status.valid_trial, 1)]
        [InlineData(30, subscription_status.expired_trial, null)]
        [InlineData(-2, subscription_status.expired_trial, null)]
        public void TheTrialLastsThirtyDaysFromItsFirstDay(int startedDaysAgo, subscription_status status, int? daysLeft)
        {
            WithSubscription(DateTime.Today.AddDays(-startedDaysAgo), s =>
            {
                Assert.Equal(status == subscription_status.valid_trial, s.Sub.IsValid(false, null));
                Assert.Equal(status, s.Sub.Sub_Status);
                Assert.Equal(daysLeft, s.Sub.Trial_Expiry_Days);
            });
        }
    }
}
