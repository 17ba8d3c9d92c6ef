/*
 * Shows progress in a small fixed-size, always-on-top dialog with a detail label, a progress bar
 * and an "n Of m" counter. Callers construct it with a title and initial label text, show it with
 * displaydialog, then call one stepprogresbar overload per item. Every overload funnels into the
 * boolean one, which advances the bar, rewrites the counter, repaints and can pump the message
 * loop so the dialog stays responsive during long work on the UI thread.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IxviVex
{
    public class ProgressForm : Form
    {
        public ProgressBar progressbar;
        public Label lblprogress;
        public Label lblcompany;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        public ProgressForm(string windowtitle, string labelprefix)
        {
            components = null;
            // Required for Windows Form Designer support
            this.InitializeComponent();
            this.Text = windowtitle;
            lblcompany.Text = labelprefix;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblcompany = new System.Windows.Forms.Label();
            this.progressbar = new System.Windows.Forms.ProgressBar();
            this.lblprogress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // lblcompany
            //
            this.lblcompany.Location = new System.Drawing.Point(8, 8);
            this.lblcompany.Name = "lblcompany";
            this.lblcompany.Size = new System.Drawing.Size(560, 16);
            this.lblcompany.TabIndex = 0;
            this.lblcompany.Text = "";
            //
            // progressbar
            //
            this.progressbar.Location = new System.Drawing.Point(8, 24);
            this.progressbar.Name = "progressbar";
            this.progressbar.Size = new System.Drawing.Size(560, 16);
            this.progressbar.Step = 1;
            this.progressbar.TabIndex = 1;
            //
            // lblprogress
            //
            this.lblprogress.Location = new System.Drawing.Point(8, 40);
            this.lblprogress.Name = "lblprogress";
            this.lblprogress.Size = new System.Drawing.Size(560, 16);
            this.lblprogress.TabIndex = 2;
            this.lblprogress.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // ProgressForm
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(576, 61);
            this.Controls.Add(this.lblprogress);
            this.Controls.Add(this.progressbar);
            this.Controls.Add(this.lblcompany);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Please wait";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        public void stepprogresbar()
        {
            stepprogresbar(true);
        }
        public void stepprogresbar(bool DOEVENTS)
        {
            // Skips advancing when the bar is in marquee style; the counter text is still
            // rewritten.
            if( !(progressbar.Style == ProgressBarStyle.Marquee) )
            {
                progressbar.PerformStep();
            }
            // With Step 1, Minimum 0 and Maximum 10, the third call shows "3 Of 10".
            lblprogress.Text = string.Format("{0} Of {1}", progressbar.Value, progressbar.Maximum);
            this.Refresh();
            if (DOEVENTS)
            {
                // Lets pending window messages run so the form can repaint and respond inside long
                // loops; passing false skips this.
                Application.DoEvents();
            }
        }
        public void stepprogresbar(string DETAILS)
        {
            stepprogresbar(DETAILS, true);
        }

        public void stepprogresbar(string DETAILS, bool DOEVENTS)
        {
            lblcompany.Text = DETAILS;
            stepprogresbar(DOEVENTS);
        }
        public void stepprogresbar(Act.Framework.Contacts.Contact c)
        {
            try
            {
                // Any exception while reading the contact's name or company clears the label
                // instead of stopping progress; the step is taken either way.
                lblcompany.Text = c.FullName + " : " + c.Company + " : ";
            }
            catch
            {
                lblcompany.Text = "";
            }
            stepprogresbar();
        }
        public void displaydialog()
        {
            this.Show();
            this.Refresh();
        }
    }
}
