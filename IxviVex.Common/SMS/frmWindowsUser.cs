// IxviVex.SMS_Alerts.frmWindowsUser: the dialog in which 003's alert set-up asks for the account that the scheduled
// alert task runs as (SettingsForm.form.cs CreateWeeklyTask / RegisterWeeklyTask); no file held it.
using System;
using System.Windows.Forms;

namespace IxviVex.SMS_Alerts
{
    public class frmWindowsUser : Form
    {
        private readonly TextBox usernameBox = new TextBox { Left = 90, Top = 12, Width = 200, Name = "usernameBox" };
        private readonly TextBox passwordBox = new TextBox { Left = 90, Top = 40, Width = 200, Name = "passwordBox", UseSystemPasswordChar = true };

        public frmWindowsUser()
        {
            Text = "Run the SMS alerts as";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 104);
            Button ok = new Button { Left = 134, Top = 72, Width = 75, Text = "OK", DialogResult = DialogResult.OK, Name = "okButton" };
            Button cancel = new Button { Left = 215, Top = 72, Width = 75, Text = "Cancel", DialogResult = DialogResult.Cancel };
            Controls.Add(new Label { Left = 8, Top = 15, Width = 80, Text = "User name" });
            Controls.Add(new Label { Left = 8, Top = 43, Width = 80, Text = "Password" });
            Controls.AddRange(new Control[] { usernameBox, passwordBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            usernameBox.Text = Environment.UserDomainName + "\\" + Environment.UserName;
        }

        public string Username { get { return usernameBox.Text; } }
        public string Password { get { return passwordBox.Text; } }
    }
}
