// One test a job of the Word merge plug-in, each started from its menu item in the Act! stand-in host.
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.Histories;
using Xunit;

namespace IxviVex.Tests
{
    public class MergeJobTests
    {
        const string Menu = "Quotes4act!.urn/IxviVex";

        [Fact]
        public void MergesTheCurrentOpportunityIntoATemplateAndAttachesTheDocumentToAHistory()
        {
            Session.Run(s =>
            {
                var opportunity = s.App.ActFramework.Opportunities.GetOpportunities(null).First(o => o.GetContacts(null).Count > 0);
                s.App.ShowView(new Act.UI.ActView("Opportunities"));
                s.App.SelectRecord(opportunity);
                s.On(f =>
                {
                    if (!(f is frmMailMerge2)) return false;
                    Session.Find<CheckBox>(f, "chkEmail").Checked = false;
                    Session.Find<CheckBox>(f, "chkDocument").Checked = true;
                    Session.Find<TextBox>(f, "txtTemplate").Text = Path.Combine(s.Templates, "Quote.docx");
                    Session.Find<CheckBox>(f, "chkAttach").Checked = true;
                    Session.Find<ComboBox>(f, "cmbHistoryType").Text = "Document Attached";
                    Session.Find<Button>(f, "btnOK").PerformClick();
                    return true;
                });

                Assert.True(s.Click(Menu + "|WordMerge"), string.Join(" | ", s.Messages));

                Assert.True(s.Messages.Count == 0, string.Join(" | ", s.Messages));
                History history = s.App.ActFramework.Histories.GetHistories(null).Single(h => h.Attachment != null);
                string merged = File.ReadAllText(history.Attachment.FileName);
                Assert.Contains(opportunity.Name, merged);
                Assert.Contains(opportunity.GetContacts(null)[0].FullName, merged);
                Assert.EndsWith(".docx", history.Attachment.FileName);
            });
        }
    }
}
