/*
 * Shows a fixed dialog of three buttons, and each handler hides the form, works through the host
 * plugin, then closes the form. One handler sends the host the menu command that opens the account
 * manager. Another opens the plugin's configured new-account link in the default browser before
 * opening the account manager. The third runs a registration dialog for the current Act! user and,
 * on OK, saves trial settings.
 */
using System;
using System.Windows.Forms;
using Act.Framework.Contacts;
using DevComponents.DotNetBar;
using SMSActPlugin;

namespace IxviVex.Trials
{
    public partial class SignUpForm : Form
    {
        /// <summary>
        /// Host plugin through which the handlers reach settings, the Act! connection and the menu
        /// command dispatcher.
        /// </summary>
        private PluginMain hostWindow;

        private System.ComponentModel.IContainer components = null;
        private Button openAccountButton;
        private Button Existing_Account;
        private Button New_Account;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.openAccountButton = new System.Windows.Forms.Button();
            this.Existing_Account = new System.Windows.Forms.Button();
            this.New_Account = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // openAccountButton
            // 
            this.openAccountButton.Location = new System.Drawing.Point(13, 13);
            this.openAccountButton.Name = "openAccountButton";
            this.openAccountButton.Size = new System.Drawing.Size(308, 23);
            this.openAccountButton.TabIndex = 0;
            this.openAccountButton.Text = "I want a 1 week trial account.";
            this.openAccountButton.UseVisualStyleBackColor = true;
            this.openAccountButton.Click += new System.EventHandler(this.openAccount);
            // 
            // Existing_Account
            // 
            this.Existing_Account.Location = new System.Drawing.Point(13, 42);
            this.Existing_Account.Name = "Existing_Account";
            this.Existing_Account.Size = new System.Drawing.Size(308, 23);
            this.Existing_Account.TabIndex = 1;
            this.Existing_Account.Text = "Use an existing trial account.";
            this.Existing_Account.UseVisualStyleBackColor = true;
            this.Existing_Account.Click += new System.EventHandler(this.getAccount);
            // 
            // New_Account
            // 
            this.New_Account.Location = new System.Drawing.Point(13, 71);
            this.New_Account.Name = "New_Account";
            this.New_Account.Size = new System.Drawing.Size(308, 23);
            this.New_Account.TabIndex = 2;
            this.New_Account.Text = "I don\'t have an account. Send me to the sign-up web page";
            this.New_Account.UseVisualStyleBackColor = true;
            this.New_Account.Click += new System.EventHandler(this.New_Account_Click);
            // 
            // SignUpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(334, 111);
            this.Controls.Add(this.New_Account);
            this.Controls.Add(this.Existing_Account);
            this.Controls.Add(this.openAccountButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SignUpForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SMS for Act! Trial";
            this.ResumeLayout(false);

        }
        #endregion

        private void New_Account_Click(object sender, EventArgs e)
        {
            this.Hide();
            this.hostWindow.SMSConfigMenuFunction("Open Account Manager.");
            this.Close();
        }

        private void getAccount(object sender, EventArgs e)
        {
            this.Hide();
            // A blank or whitespace link skips both the browser launch and the account manager,
            // but the form still closes.
            if (!string.IsNullOrWhiteSpace(this.hostWindow.pluginCore.newaccount_link))
            {
                ActClass2.open_WebPage_InDefaultBrowser(this.hostWindow.pluginCore.newaccount_link);
                this.hostWindow.SMSConfigMenuFunction("Open Account Manager.");
            }
            this.Close();
        }

        private void openAccount(object sender, EventArgs e)
        {
            Act.Framework.Contacts.Contact promptedContact;
            TrialSignup.RegistrationForm registrationForm = null;

            this.Hide();

            // The logged-in Act! user's own contact record is handed to the registration dialog.
            promptedContact = (Act.Framework.Contacts.Contact)this.hostWindow.pluginCore.ac.Users.get_MyRecord();
            bool r = false;
            registrationForm = new TrialSignup.RegistrationForm(this.hostWindow.pluginCore.ac, promptedContact);
            // Any result other than OK, such as cancelling or closing the dialog, leaves settings
            // unchanged.
            r = registrationForm.ShowDialog() == System.Windows.Forms.DialogResult.OK;

            if (r)
            {
                this.hostWindow.pluginCore.Settings.inTrial = true;
                this.hostWindow.pluginCore.Settings.trialEmail = registrationForm.Email;
                this.hostWindow.pluginCore.Settings.trialLocation = registrationForm.TrialLocation;
                this.hostWindow.pluginCore.Settings.trialToken = registrationForm.TrialToken;

                // reset all the saved username and password values as we are using a trial account.
                this.hostWindow.pluginCore.Settings.Username = string.Empty;
                this.hostWindow.pluginCore.Settings.Password = string.Empty;
                // Writes the trial fields and cleared credentials out through the plugin's XML
                // configuration writer.
                this.hostWindow.pluginCore.writeXmlConfiguration();
            }
            this.Close();
        }
    }
}
