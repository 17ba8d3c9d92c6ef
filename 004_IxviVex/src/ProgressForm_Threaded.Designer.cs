using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IxviVex
{
    public class ProgressForm_Threaded : Form
    {
        public ProgressBar progressbar;
        public Label lblprogress;
        private Container components;
        private BackgroundWorker worker;
        private string completion;
        private System.Object arguments;
        public Label lblcompany;

        public enum UpdateType { SetMax, Step, Label }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProgressForm_Threaded(string windowtitle, string labelprefix, int maximum, BackgroundWorker bgworker, string completionMessage, System.Object workerArguments)
        {
            InitializeComponent();
            this.Text = windowtitle;
            lblcompany.Text = labelprefix;
            progressbar.Maximum = maximum;
            worker = bgworker;
            completion = completionMessage;

            arguments = workerArguments;

            worker.WorkerReportsProgress = true;

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (Environment.UserInteractive)
                    MessageBox.Show(e.Error.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (!e.Cancelled && completion != String.Empty && completion != null)
            {
                if (Environment.UserInteractive)
                {
                    MessageBox.Show
                    (
                        completion,
                        "",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information
                    );
                }
            }

            this.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void worker_ProgressChanged2(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null && e.UserState.GetType() == typeof(ProgressForm_Update))
            {
                ProgressForm_Update update = e.UserState as ProgressForm_Update;
                switch (update.updatetype)
                {
                    case UpdateType.SetMax:
                        progressbar.Maximum = update.maximum;
                        lblprogress.Text = String.Format("{0} of {1}", progressbar.Value, progressbar.Maximum);
                        if (update.reset)
                            progressbar.Value = 0;
                        break;

                    case UpdateType.Label:
                        if (update.contact != null)
                        {
                            stepprogressbar(update.contact);
                        }
                        else
                        {
                            stepprogressbar(update.displaytext);
                        }
                        break;

                    case UpdateType.Step:
                        progressbar.Step = update.step;
                        break;

                }
            }
            else
            {
                progressbar.PerformStep();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // If it has a supplied maximum
            if (e.UserState != null && typeof(Int32) == e.UserState.GetType())
            {
                int maximum = (int)e.UserState;

                if (maximum > -1)
                {
                    progressbar.Value = 0;
                    progressbar.Maximum = maximum;
                }
                else
                {
                    stepprogresbar();
                    lblcompany.Text = progressbar.Value.ToString();
                }
            }
            else if (e.UserState != null && typeof(String) == e.UserState.GetType())
            {
                stepprogresbar();
                lblcompany.Text = e.UserState.ToString();
            }
            else
            {
                if (e.ProgressPercentage == 0)
                    return;
                // Else guess where we are by the progressbar.value
                stepprogresbar();
                lblcompany.Text = progressbar.Value.ToString();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.progressbar = new ProgressBar();
            this.lblprogress = new Label();
            this.SuspendLayout();
            // 
            // lblcompany
            // 
            this.lblcompany = new System.Windows.Forms.Label();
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
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = ""; // placeholder. we set this at runtime
            this.Load += ProgressForm_Load;
            this.ResumeLayout(false);

        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void stepprogresbar()
        {
            progressbar.PerformStep();
            lblprogress.Text = String.Format("{0} of {1}", progressbar.Value, progressbar.Maximum);
            this.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void stepprogressbar(string details)
        {
            lblcompany.Text = details;
            stepprogresbar();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void stepprogressbar(Act.Framework.Contacts.Contact contact)
        {
            lblcompany.Text = contact.FullName + " - " + contact.Company;
            stepprogresbar();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void stepprogressbar(Act.Framework.Companies.Company company)
        {
            lblcompany.Text = company.Name;
            stepprogresbar();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void displaydialog()
        {
            this.Show();
            this.Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProgressForm_Load(object sender, EventArgs e)
        {
            // Don't want to run synchronously. In fact it leads to delay/hang
            // And there was no need - if we didn't supply any args, then just don't pass it to RunWorkerAsync()
            if (arguments != null)
            {
                worker.RunWorkerAsync(arguments);
                return;
            }
            else
            {
                // Use RunWorkerAsync() with nothing
                worker.RunWorkerAsync();
                return;
            }
        }
    }

    public partial class ProgressForm_Update
    {
        public ProgressForm_Threaded.UpdateType updatetype;
        public Act.Framework.Contacts.Contact contact;
        public string displaytext;
        public int maximum;
        public int step;
        public bool reset;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProgressForm_Update(string _DisplayText)
            : this(ProgressForm_Threaded.UpdateType.Label, _DisplayText, 0, false, 1, null) { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProgressForm_Update(string _DisplayText, int _Step)
            : this(ProgressForm_Threaded.UpdateType.Step, _DisplayText, 0, false, _Step, null) { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProgressForm_Update(int _Maximum, bool _Reset)
            : this(ProgressForm_Threaded.UpdateType.SetMax, "", _Maximum, _Reset, 0, null) { }

    }
}
