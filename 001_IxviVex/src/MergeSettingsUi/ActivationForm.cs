// MergeSettingsUi.ActivationForm: the add-ons / activation dialog (the form is missing; written from its caller
// ActPlugin.MenuIDClicked and the back ends it hands in: LicenseStore.LicenseFile and Licensing.SubscriptionChecker).
// It shows the state of the licence store and of the trial or subscription, and sends an activation request to the
// subscription service (SubscriptionChecker.Activate). Only a reply that the service accepted closes it with OK,
// with the licence store read again as LicenseManager.
using System;
using System.Drawing;
using System.Windows.Forms;
using IxviVex;
using IxviVex.Trial_Subsciption;
using LicenseStore;
using Licensing;

namespace MergeSettingsUi
{
    class ActivationForm : Form
    {
        private readonly ActClass2 actContext;
        private readonly SubscriptionChecker subscription;
        private readonly Label lblStatus = new Label { Name = "lblStatus", Location = new Point(12, 12), Size = new Size(436, 70) };
        private readonly TextBox txtCompany = new TextBox { Name = "txtCompany", Width = 300 };
        private readonly TextBox txtName = new TextBox { Name = "txtName", Width = 300 };
        private readonly TextBox txtEmail = new TextBox { Name = "txtEmail", Width = 300 };
        private readonly TextBox txtSerial = new TextBox { Name = "txtSerial", Width = 300 };

        /// <summary>The licence store, read again after an accepted activation.</summary>
        public LicenseFile LicenseManager { get; private set; }

        public ActivationForm(string title, ActClass2 ac, LicenseFile license, SubscriptionChecker subscriptionChecker)
        {
            actContext = ac;
            LicenseManager = license;
            subscription = subscriptionChecker;
            Text = title;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(460, 250);

            var fields = new TableLayoutPanel { Location = new Point(12, 88), Size = new Size(436, 120), ColumnCount = 2 };
            foreach (var f in new[] { Tuple.Create("Company", txtCompany), Tuple.Create("Name", txtName), Tuple.Create("E-mail", txtEmail), Tuple.Create("Serial number", txtSerial) })
            {
                fields.Controls.Add(new Label { Text = f.Item1, AutoSize = true, Anchor = AnchorStyles.Left });
                fields.Controls.Add(f.Item2);
            }
            try { txtSerial.Text = string.Join(";", ac.Framework.LicenseManager.GetSerialNumbers()); } catch { }

            var activate = new Button { Name = "btnActivate", Text = "Activate", Location = new Point(292, 216), Enabled = subscription != null };
            var close = new Button { Name = "btnClose", Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(374, 216) };
            activate.Click += (s, e) => Activate_Click();
            CancelButton = close;
            Controls.AddRange(new Control[] { lblStatus, fields, activate, close });
            lblStatus.Text = Status();
        }

        /// <summary>The licence store's state and, when there is one, the trial's or subscription's.</summary>
        private string Status()
        {
            string info = "No licence store.";
            if (LicenseManager != null && !LicenseManager.CheckLicenseStatus(out info) && string.IsNullOrEmpty(info))
                info = "Not activated.";
            else if (LicenseManager != null && string.IsNullOrEmpty(info))
                info = LicenseManager.IsVerified ? "Activated." : "Trial.";
            if (subscription != null)
            {
                string state = subscription.SubscriptionStatus == subscription_status.valid_trial
                    ? string.Format("Trial: {0} day(s) left.", subscription.DaysRemaining())
                    : subscription.SubscriptionStatus.ToString().Replace('_', ' ');
                info += Environment.NewLine + state;
            }
            return info;
        }

        private void Activate_Click()
        {
            Cursor = Cursors.WaitCursor;
            Subscription__Web_API.Models.Activation reply;
            try { reply = subscription.Activate(txtCompany.Text, txtName.Text, txtEmail.Text, txtSerial.Text); }
            catch (Exception ex) { reply = new Subscription__Web_API.Models.Activation { error = ex.Message }; }
            finally { Cursor = Cursors.Default; }

            if (reply == null || !string.IsNullOrEmpty(reply.error) || string.IsNullOrEmpty(reply.atl))
            {
                lblStatus.Text = "Activation refused: " + (reply == null || string.IsNullOrEmpty(reply.error) ? "no licence was returned." : reply.error);
                return;
            }
            subscription.CheckSubscription(false, null);
            LicenseManager = new LicenseFile(actContext);
            DialogResult = DialogResult.OK;
        }
    }
}
