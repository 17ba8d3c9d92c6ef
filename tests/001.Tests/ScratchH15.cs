using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.Histories;
using Xunit;
using Xunit.Abstractions;

namespace IxviVex.Tests
{
    public class ScratchH15
    {
        readonly ITestOutputHelper o;
        public ScratchH15(ITestOutputHelper o) { this.o = o; }

        void MergeView(string view, Func<Session, Act.Framework.MutableEntities.MutableEntity> pick)
        {
            Session.Run(s =>
            {
                var rec = pick(s);
                s.App.ShowView(new Act.UI.ActView(view));
                s.App.SelectRecord(rec);
                s.On(f =>
                {
                    if (!(f is frmMailMerge2)) return false;
                    Session.Find<CheckBox>(f, "chkEmail").Checked = false;
                    Session.Find<CheckBox>(f, "chkDocument").Checked = true;
                    Session.Find<TextBox>(f, "txtTemplate").Text = Path.Combine(s.Templates, "Quote.docx");
                    Session.Find<RadioButton>(f, "rbWord").Checked = true;
                    Session.Find<CheckBox>(f, "chkAttach").Checked = true;
                    Session.Find<CheckBox>(f, "chkOpen").Checked = true;
                    Session.Find<ComboBox>(f, "cmbHistoryType").Text = "Document Attached";
                    Session.Find<Button>(f, "btnOK").PerformClick();
                    return true;
                });
                bool c = s.Click("Quotes4act!.urn/IxviVex|WordMerge");
                o.WriteLine(view + " click=" + c + " msgs=" + string.Join(" | ", s.Messages) + " errs=" + string.Join(" | ", s.App.HandlerErrors));
                foreach (History h in s.App.ActFramework.Histories.GetHistories(null, (Act.Framework.IFilterCriteria[])null).Where(h => h.Attachment != null))
                {
                    o.WriteLine(h.Attachment.FileName);
                    o.WriteLine(File.ReadAllText(h.Attachment.FileName));
                }
            });
        }

        [Fact] public void NewTemplate()
        {
            Session.Run(s =>
            {
                bool c = s.Click("Quotes4act!.urn/IxviVex|WordMerge|NewTemplate");
                o.WriteLine("click=" + c + " msgs=" + string.Join(" | ", s.Messages) + " errs=" + string.Join(" | ", s.App.HandlerErrors));
                foreach (Form f in Application.OpenForms) o.WriteLine("form " + f.GetType().FullName + " " + f.Visible);
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MergeFieldForm");
                if (form == null) return;
                var ent = (ComboBox)form.GetType().GetField("EntityCmbBx", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
                var fld = (ComboBox)form.GetType().GetField("FieldCmbBx", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
                foreach (var i in ent.Items) o.WriteLine("entity " + i);
                ent.SelectedIndex = 0;
                o.WriteLine("fields " + fld.Items.Count);
                foreach (Control b in Session.All(form)) o.WriteLine("ctl " + b.GetType().Name + " " + b.Name + " " + b.Text + " " + b.Visible);
            });
        }

        [Fact] public void SettingsTwice()
        {
            Session.Run(s =>
            {
                var contact = s.App.ActFramework.Contacts.GetContacts(null).First(c => !string.IsNullOrEmpty(c.EmailAddress));
                s.App.ShowView(new Act.UI.ActView("Contacts"));
                s.App.SelectRecord(contact);
                for (int i = 0; i < 2; i++)
                {
                    var t = System.Diagnostics.Stopwatch.StartNew();
                    var th = new System.Threading.Thread(() => { System.Threading.Thread.Sleep(15000); if (t.ElapsedMilliseconds > 14000) { Console.Error.WriteLine("HANG"); Environment.Exit(3); } });
                    th.IsBackground = true; th.Start();
                    bool c = s.Click("Quotes4act!.urn/Quote_as_PDF.xml");
                    t.Stop();
                    o.WriteLine("att=" + new ActClass2(s.App).attachmentpath + " temp=" + Environment.GetEnvironmentVariable("TEMP") + " iomap=" + Environment.GetEnvironmentVariable("MONO_IOMAP"));
                    o.WriteLine(i + " click=" + c + " ms=" + t.ElapsedMilliseconds + " msgs=" + string.Join(" | ", s.Messages));
                }
                foreach (History h in s.App.ActFramework.Histories.GetHistories(null, (Act.Framework.IFilterCriteria[])null).Where(h => h.Attachment != null))
                    o.WriteLine(h.Attachment.FileName);
            });
        }

        [Fact] public void EditTemplate()
        {
            Session.Run(s =>
            {
                s.On(f =>
                {
                    File.AppendAllText("/tmp/h15x/dlg.log", "dialog " + f.GetType().FullName + " '" + f.Text + "'\n");
                    if (f.GetType().Name != "DialogForm") return false;
                    foreach (Control b in Session.All(f)) File.AppendAllText("/tmp/h15x/dlg.log", "ctl " + b.GetType().Name + " '" + b.Name + "' '" + b.Text + "'\n");
                    var combo = Session.All(f).OfType<ComboBox>().First(c => c.GetType().Name == "ComboBox" && c.DropDownStyle == ComboBoxStyle.DropDown);
                    combo.Text = Path.Combine(s.Templates, "Letter.docx");
                    Session.All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                    return true;
                });
                bool c = s.Click("Quotes4act!.urn/IxviVex|WordMerge|EditTemplate");
                o.WriteLine("click=" + c + " msgs=" + string.Join(" | ", s.Messages) + " errs=" + string.Join(" | ", s.App.HandlerErrors));
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MergeFieldForm");
                o.WriteLine("form " + (form != null));
                if (form != null) o.WriteLine(((WordClass)Session.Field(form, "page")).doc.Content.Text);
            });
        }

        [Fact] public void Contact() { MergeView("Contacts", s => s.App.ActFramework.Contacts.GetContacts(null).First()); }
        [Fact] public void Company() { MergeView("Companies", s => s.App.ActFramework.Companies.GetCompanies(null).First()); }
        [Fact] public void Group() { MergeView("Groups", s => s.App.ActFramework.Groups.GetGroups(null).First()); }
    }
}
