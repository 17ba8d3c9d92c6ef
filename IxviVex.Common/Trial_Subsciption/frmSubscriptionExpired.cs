// IxviVex.Trial_Subsciption.Forms.frmSubscriptionExpired: the notice that a trial or subscription is near its end or
// has ended (the form is missing; written from its callers: 002 ActClass_Subscriptions.IsValid, 001 SubscriptionChecker).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxviVex.Trial_Subsciption.Forms
{
    public class frmSubscriptionExpired : Form
    {
        private readonly CheckBox chkContinue;

        /// <summary>False once the user asks not to see this notice again.</summary>
        public bool Continue_to_display_prompt { get { return chkContinue.Checked; } }

        /// <param name="expiryDate">date the trial or subscription ends (or ended)</param>
        /// <param name="productName">window caption</param>
        /// <param name="message">main text</param>
        /// <param name="titleMessage">heading</param>
        /// <param name="detailsMessage">further text (may be empty)</param>
        /// <param name="promptNotice">text beside the "keep showing" box</param>
        /// <param name="webSite">web site (or folder) shown as a link</param>
        /// <param name="logo">product logo, or null</param>
        /// <param name="allowDisablePrompt">whether the "keep showing" box is offered</param>
        public frmSubscriptionExpired(DateTime? expiryDate, string productName, string message, string titleMessage, string detailsMessage,
            string promptNotice, string webSite, Image logo, bool allowDisablePrompt)
        {
            Text = productName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(520, 330);

            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(12), AutoScroll = true };
            if (logo != null) layout.Controls.Add(new PictureBox { Image = logo, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(96, 48) });
            layout.Controls.Add(new Label { Name = "lblTitle", Text = titleMessage, AutoSize = true, MaximumSize = new Size(490, 0), Font = new Font(Font, FontStyle.Bold) });
            layout.Controls.Add(new Label { Name = "lblMessage", Text = message, AutoSize = true, MaximumSize = new Size(490, 0) });
            if (!string.IsNullOrEmpty(detailsMessage)) layout.Controls.Add(new Label { Name = "lblDetails", Text = detailsMessage, AutoSize = true, MaximumSize = new Size(490, 0) });
            if (expiryDate.HasValue) layout.Controls.Add(new Label { Name = "lblExpiry", Text = expiryDate.Value.ToString("dd MMMM yyyy"), AutoSize = true });
            if (!string.IsNullOrEmpty(webSite))
            {
                var link = new LinkLabel { Name = "lnkWebSite", Text = webSite, AutoSize = true };
                link.LinkClicked += (s, e) => { try { System.Diagnostics.Process.Start(webSite); } catch { } };
                layout.Controls.Add(link);
            }
            chkContinue = new CheckBox { Name = "chkContinue", Text = promptNotice, Checked = true, Visible = allowDisablePrompt, AutoSize = true, MaximumSize = new Size(490, 0) };
            layout.Controls.Add(chkContinue);
            var ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK };
            ok.Click += (s, e) => Close();
            layout.Controls.Add(ok);
            AcceptButton = ok;
            Controls.Add(layout);
        }
    }
}
