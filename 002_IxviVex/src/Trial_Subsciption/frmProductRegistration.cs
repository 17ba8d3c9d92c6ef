// IxviVex.Trial_Subsciption.frmProductRegistration: activation of a subscription with a serial number (missing; written
// from ActPlugin.mnu_Subscribe and frmConfiguration, over ActClass_Subscriptions.Activate_Subscription).
using System.Windows.Forms;

namespace IxviVex.Trial_Subsciption
{
    internal class frmProductRegistration : Form
    {
        private readonly ActClass_Subscriptions sub;
        internal readonly TextBox txtCompany = new TextBox { Name = "txtCompany", Width = 260 };
        internal readonly TextBox txtName = new TextBox { Name = "txtName", Width = 260 };
        internal readonly TextBox txtEmail = new TextBox { Name = "txtEmail", Width = 260 };
        internal readonly TextBox txtSerial = new TextBox { Name = "txtSerial", Width = 260 };
        internal readonly Label lblResult = new Label { Name = "lblResult", AutoSize = true, MaximumSize = new System.Drawing.Size(380, 0) };

        public frmProductRegistration(string productName, ActUI ac, ActClass_Subscriptions sub)
        {
            this.sub = sub;
            Text = productName;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(400, 250);
            var me = ac.Users.GetMyRecord();
            if (me != null) { txtCompany.Text = me.Company; txtName.Text = me.FullName; }
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8), AutoSize = true };
            foreach (var row in new[] { new { L = "Company", T = txtCompany }, new { L = "Name", T = txtName }, new { L = "E-mail", T = txtEmail }, new { L = "Serial number", T = txtSerial } })
            {
                table.Controls.Add(new Label { Text = row.L, AutoSize = true });
                table.Controls.Add(row.T);
            }
            var activate = new Button { Name = "btnActivate", Text = "Activate" };
            activate.Click += (s, e) => Activate();
            var close = new Button { Name = "btnClose", Text = "Close", DialogResult = DialogResult.Cancel };
            table.Controls.Add(activate);
            table.Controls.Add(close);
            table.Controls.Add(lblResult);
            table.SetColumnSpan(lblResult, 2);
            Controls.Add(table);
            CancelButton = close;
        }

        /// <summary>Sends the activation request; the form closes with OK only when the subscription is then valid.</summary>
        internal void Activate()
        {
            var reply = sub.Activate_Subscription(txtCompany.Text, txtName.Text, txtEmail.Text, txtSerial.Text);
            if (reply != null && string.IsNullOrEmpty(reply.error) && sub.IsValid(false, null) && sub.Sub_Status == subscription_status.valid_subscription)
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            lblResult.Text = "Activation refused" + (reply == null || string.IsNullOrEmpty(reply.error) ? "." : ": " + reply.error);
        }
    }
}
