// IxviVex.Google_API.Forms.frmConfiguration: the add-on's settings (missing; written from ActPlugin.mnu_ConfigureAddresses):
// the language of Google's answers, short or full names in the results, the field mappings per record type, and the
// subscription (its state and product registration). It works on a copy of the settings, saved to the settings file
// on OK; ActPlugin then takes Settings and sub.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using IxviVex.Models;
using IxviVex.Trial_Subsciption;
using Newtonsoft.Json;

namespace IxviVex.Google_API.Forms
{
    internal class frmConfiguration : Form
    {
        private readonly ActUI ac;
        public Addresses_Settings Settings;
        public ActClass_Subscriptions sub;

        internal readonly ComboBox cboLanguage = new ComboBox { Name = "cboLanguage", DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        internal readonly CheckBox chkShortNames = new CheckBox { Name = "chkShortNames", Text = "Short names in the results", AutoSize = true };
        internal readonly DataGridView grdMappings = new DataGridView { Name = "grdMappings", Dock = DockStyle.Fill, AutoGenerateColumns = true };
        internal readonly Label lblSubscription = new Label { Name = "lblSubscription", AutoSize = true };
        private BindingList<Addresses_FieldMapping> mappings;

        public frmConfiguration(ActUI ac, Addresses_Settings settings, ActClass_Subscriptions sub)
        {
            this.ac = ac;
            this.sub = sub;
            Settings = JsonConvert.DeserializeObject<Addresses_Settings>(JsonConvert.SerializeObject(settings));
            Text = Properties.Resources.Product_Name;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(900, 480);

            var languages = CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(c => c.TwoLetterISOLanguageName.Length == 2 && c.Name.Length == 2)
                .OrderBy(c => c.EnglishName).Select(c => new Language { Name = c.EnglishName, Code = c.TwoLetterISOLanguageName }).ToList();
            chkShortNames.Checked = Settings.Use_Short_Name_Results;
            Show_Mappings();

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            var refresh = new Button { Name = "btnRefreshFields", Text = "Read fields from database", AutoSize = true };
            refresh.Click += (s, e) => { Settings.InitialiseFields(ac); Show_Mappings(); };
            top.Controls.AddRange(new Control[] { new Label { Text = "Language", AutoSize = true }, cboLanguage, chkShortNames, refresh });

            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var ok = new Button { Name = "btnOK", Text = "OK" };
            ok.Click += (s, e) => Save();
            var cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            var register = new Button { Name = "btnRegister", Text = "Register...", AutoSize = true };
            register.Click += (s, e) => Register();
            bottom.Controls.AddRange(new Control[] { cancel, ok, register, lblSubscription });
            Show_Subscription();

            Controls.Add(grdMappings);
            Controls.Add(top);
            Controls.Add(bottom);
            CancelButton = cancel;
            // Bound once it stands on the form, so that the box keeps the saved language as its selection.
            cboLanguage.DataSource = languages;
            cboLanguage.SelectedItem = languages.FirstOrDefault(l => l.Code == Settings.Language_Code);
        }

        private class Language
        {
            public string Name { get; set; }
            public string Code { get; set; }
            public override string ToString() { return Name; }
        }

        private void Show_Mappings()
        {
            mappings = new BindingList<Addresses_FieldMapping>(Settings.Field_Mappings ?? new System.Collections.Generic.List<Addresses_FieldMapping>());
            grdMappings.DataSource = mappings;
        }

        private void Show_Subscription()
        {
            lblSubscription.Text = sub.Sub_Status.ToString().Replace('_', ' ') + (sub.Renewal_Expiry_Date.HasValue ? " until " + sub.Renewal_Expiry_Date.Value.ToString("d") : "");
        }

        private void Register()
        {
            using (var f = new frmProductRegistration(Properties.Resources.Product_Name, ac, sub))
                f.ShowDialog(this);
            sub.IsValid(false, null);
            Show_Subscription();
        }

        /// <summary>Takes the values shown, writes the settings file and closes with OK.</summary>
        internal void Save()
        {
            grdMappings.EndEdit();
            var language = cboLanguage.SelectedItem as Language;
            if (language != null) { Settings.Language = language.Name; Settings.Language_Code = language.Code; }
            Settings.Use_Short_Name_Results = chkShortNames.Checked;
            Settings.Field_Mappings = mappings.ToList();
            Addresses_Settings.SaveSettings(Settings.FileName, Settings);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
