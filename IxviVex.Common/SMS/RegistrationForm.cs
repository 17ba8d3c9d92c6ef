// TrialSignup.RegistrationForm: the trial sign-up dialog that 003 opens from its sign-up form (Trials/SignUpForm.cs)
// and from the settings' trial link; no file held it. It asks for the e-mail address and location (filled from the
// user's own contact), registers a trial through TrialRegistration.RegistrationClient and, when the server grants
// one, closes with OK holding the e-mail, location, trial token and the registration (Result).
using System;
using System.Globalization;
using System.Windows.Forms;
using Act.Framework.Contacts;
using IxviVex;

namespace TrialSignup
{
    public class RegistrationForm : Form
    {
        private readonly TextBox emailBox = new TextBox { Left = 90, Top = 12, Width = 240, Name = "emailBox" };
        private readonly TextBox locationBox = new TextBox { Left = 90, Top = 40, Width = 240, Name = "locationBox" };
        private readonly Button registerButton = new Button { Left = 174, Top = 72, Width = 75, Text = "Register", Name = "registerButton" };
        private readonly Button cancelButton = new Button { Left = 255, Top = 72, Width = 75, Text = "Cancel", DialogResult = DialogResult.Cancel };
        private readonly Contact contact;

        public string Email { get; private set; }
        public string TrialLocation { get; private set; }
        public string TrialToken { get; private set; }
        public Registration Result { get; private set; }

        public RegistrationForm(ActClass2 actClass, Contact myRecord)
        {
            contact = myRecord;
            Text = "SMS for Act! Trial";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(344, 106);
            Controls.Add(new Label { Left = 8, Top = 15, Width = 80, Text = "E-mail" });
            Controls.Add(new Label { Left = 8, Top = 43, Width = 80, Text = "Location" });
            Controls.AddRange(new Control[] { emailBox, locationBox, registerButton, cancelButton });
            CancelButton = cancelButton;
            emailBox.Text = myRecord == null ? "" : myRecord.EmailAddress;
            locationBox.Text = RegionInfo.CurrentRegion.DisplayName;
            registerButton.Click += Register;
        }

        /// <summary>Registers the trial; a refusal (no registration, or one that is not a trial) is shown and the
        /// dialog stays open.</summary>
        private async void Register(object sender, EventArgs e)
        {
            registerButton.Enabled = false;
            Registration request = new Registration
            {
                email = emailBox.Text,
                location = locationBox.Text,
                name = contact == null ? null : contact.FullName,
                company = contact == null ? null : contact.Company,
                isTrial = true
            };
            Registration granted = null;
            string error = null;
            try
            {
                granted = await new TrialRegistration.RegistrationClient().RegisterAsync(request);
            }
            catch (Exception ex)
            {
                error = ex.GetBaseException().Message;
            }
            registerButton.Enabled = true;
            if (granted == null || !granted.isTrial || string.IsNullOrEmpty(granted.trialToken))
            {
                MessageBox.Show(this, "The trial account could not be registered." + (error == null ? "" : Environment.NewLine + error), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            Email = emailBox.Text;
            TrialLocation = locationBox.Text;
            TrialToken = granted.trialToken;
            Result = granted;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
