using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;

namespace IxviVex.Tests
{
    public class ScratchH15
    {
        readonly ITestOutputHelper o;
        public ScratchH15(ITestOutputHelper o) { this.o = o; }

        [Fact] public void TableButtons()
        {
            Session.Run(s =>
            {
                foreach (var b in new[] { "cmd07", "cmd03", "cmdTestButton" })
                {
                    Assert.True(s.Click("Quotes4act!.urn/IxviVex|WordMerge|NewTemplate"));
                    Form picker = Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == "MergeFieldForm");
                    try { ((Button)Session.Field(picker, b)).PerformClick(); } catch (Exception e) { o.WriteLine(b + " EX " + e); }
                    o.WriteLine(b + " msgs=" + string.Join(" | ", s.Messages));
                    s.Messages.Clear();
                    o.WriteLine(((WordClass)Session.Field(picker, "page")).doc.Content.Text);
                    picker.Close();
                }
            });
        }
    }
}
