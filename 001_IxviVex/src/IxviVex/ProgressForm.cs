/*
 * Provides two progress windows and the message type that feeds one of them. ProgressForm is
 * driven directly by the caller: each stepprogresbar call advances the bar, rewrites the "N of M"
 * counter, repaints, and can pump the message queue so the window stays responsive while work runs
 * on the UI thread. ProgressForm_Threaded owns a BackgroundWorker, starts it when the form loads,
 * and turns each ProgressChanged report into a bar change. ProgressForm_Update objects in those
 * reports choose between a new maximum, a new step size and a new label. When the worker ends, the
 * form may show an error or completion box and then closes itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Act.UI;
using Act.UI.Email;

namespace IxviVex
{
	/// <summary>
	/// To active a progress bar, simply call:
	///
	/// ProgressForm prg = new ProgressForm("Title Text", "Company name", 50);
	/// prg.displaydialog();
	/// </summary>
	public class ProgressForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Advances by Step, which the designer sets to 1, so each plain step adds one to Value.
		/// </summary>
		public System.Windows.Forms.ProgressBar	progressbar;
		/// <summary>
		/// Right-aligned counter under the bar, rewritten as "Value of Maximum" after each step.
		/// </summary>
		public System.Windows.Forms.Label		lblprogress;
		/// <summary>
		/// Top line; starts as the label prefix and is later replaced by per-item detail text.
		/// </summary>
		public System.Windows.Forms.Label		lblcompany;
		private System.ComponentModel.Container components;

		public ProgressForm(string windowtitle, string labelprefix)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Text		= windowtitle;
			lblcompany.Text	= labelprefix;
		}
	
		/// <summary>
		/// Same as the two-argument constructor but also sets Maximum; without it the bar keeps the
		/// ProgressBar default of 100.
		/// </summary>
		public ProgressForm(string windowtitle, string labelprefix, int maximum)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Text				= windowtitle;
			lblcompany.Text			= labelprefix;
			progressbar.Maximum		= maximum;

			this.Refresh();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
			this.lblcompany.Text = "lblcompany";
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
			this.Text = "ProgressForm";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Simple form to display progress
		/// </summary>
		public void stepprogresbar()
		{
			stepprogresbar(true);
		}

		/// <summary>
		/// Simple form to display progress, thread issue withi DoEvents
		/// </summary>
		public void stepprogresbar(bool DOEVENTS)
		{
			// In Marquee style Value has no meaning, so the step is skipped, but the counter text
			// is still written.
			if (progressbar.Style != ProgressBarStyle.Marquee)
			{
				progressbar.PerformStep();
			}

			// For example, with Maximum 50 the label reads "3 of 50" after the third step.
			lblprogress.Text = progressbar.Value.ToString() + " of " + progressbar.Maximum.ToString();
			this.Refresh();
			// DoEvents processes queued window messages so the form repaints while the caller
			// keeps the UI thread busy; passing false skips this.
			if (DOEVENTS)
				Application.DoEvents();
		}

		public void stepprogresbar(string DETAILS)
		{
			stepprogresbar(DETAILS, true);
		}

		/// <summary>
		/// Replaces the top label before stepping, so the new text and the new count appear in the
		/// same repaint.
		/// </summary>
		public void stepprogresbar(string DETAILS, bool DOEVENTS)
		{
			lblcompany.Text = DETAILS;
			stepprogresbar(DOEVENTS);
		}

		public void stepprogresbar(Act.Framework.Contacts.Contact c)
		{
			// Any exception while reading the contact, including one from a null contact, leaves a
			// blank label; the bar still steps.
			try
			{
				lblcompany.Text = c.FullName + " of " + c.Company;
			}
			catch
			{
				lblcompany.Text = "";
			}
			// Calls the no-argument overload, so messages are always pumped on this path.
			stepprogresbar();
		}

		/// <summary>
		/// Show returns at once, so the caller continues its own loop while the form stays open on
		/// top.
		/// </summary>
		public void displaydialog()
		{
			this.Show();
			this.Refresh();
		}
	}

	/// <summary>
	/// Binds to a BackgroundWorker: it turns on progress reporting, listens to ProgressChanged and
	/// RunWorkerCompleted, and starts the worker from its Load event.
	/// </summary>
	public class ProgressForm_Threaded : System.Windows.Forms.Form
	{
		public System.Windows.Forms.ProgressBar	progressbar;
		public System.Windows.Forms.Label		lblprogress;
		public System.Windows.Forms.Label		lblcompany;
		private System.ComponentModel.Container components;
		private BackgroundWorker worker;
		/// <summary>
		/// Shown in an information box after a successful run; null or empty suppresses the box.
		/// </summary>
		private string completionMessage	= string.Empty;
		/// <summary>
		/// Passed to RunWorkerAsync when not null, so it reaches the worker's DoWork handler as its
		/// argument.
		/// </summary>
		private object workerArguments	= null;
		public ProgressForm_Threaded(string windowtitle, string labelprefix, BackgroundWorker bgworker, string completionMessage)
		{
			InitializeComponent();
			this.Text				= windowtitle;
			lblcompany.Text			= labelprefix;
			worker					= bgworker;
			// Must be true, or ReportProgress on the worker throws.
			worker.WorkerReportsProgress = true;
			worker.ProgressChanged	+= worker_ProgressChanged2;
			worker.RunWorkerCompleted	+= worker_RunWorkerCompleted;
			this.completionMessage	= completionMessage;
		}

		public ProgressForm_Threaded(string windowtitle, string labelprefix, BackgroundWorker bgworker, string completionMessage, object workerArguments):this(windowtitle, labelprefix, bgworker, completionMessage)
		{
			this.workerArguments	= workerArguments;
		}

		/// <summary>
		/// Unlike the other constructors, this one also sets Maximum; the others leave the
		/// ProgressBar default of 100.
		/// </summary>
		public ProgressForm_Threaded(string windowtitle, string labelprefix, int maximum, BackgroundWorker bgworker, string completionMessage, object workerArguments)
		{
			InitializeComponent();
			this.Text				= windowtitle;
			lblcompany.Text			= labelprefix;
			progressbar.Maximum		= maximum;
			this.workerArguments	= workerArguments;

			worker					= bgworker;
			worker.WorkerReportsProgress = true;
			worker.ProgressChanged	+= worker_ProgressChanged2;
			this.completionMessage	= completionMessage;
			worker.RunWorkerCompleted	+= worker_RunWorkerCompleted;
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{

			// An empty or null message, or a cancelled job, closes the form silently; the boxes are
			// also skipped when there is no interactive user, such as in a service.
			if (e.Error != null)
			{
				if (Environment.UserInteractive)
					MessageBox.Show(e.Error.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if (!e.Cancelled && completionMessage != null && completionMessage != string.Empty)
			{
				if (Environment.UserInteractive)
					MessageBox.Show(completionMessage, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			// Closes even if the worker faulted or was cancelled; a fault shows its message instead
			// of the completion message, and a cancellation shows neither.
			Close();
		}

		/// <summary>
		/// BackgroundWorker raises ProgressChanged on the thread that started it, here the UI
		/// thread in Load, so controls are changed directly.
		/// </summary>
		public void worker_ProgressChanged2(object sender, ProgressChangedEventArgs e)
		{
			// The type must match exactly; a subclass of ProgressForm_Update, any other object, or
			// a null state falls through to the plain step below.
			if(e.UserState != null && e.UserState.GetType() == typeof(ProgressForm_Update))
			{
				var update				= e.UserState as ProgressForm_Update;
				switch(update.updatetype)
				{
					case UpdateType.SetMax:
						progressbar.Maximum	= update.maximum;
						lblprogress.Text	= progressbar.Value.ToString() + " of " + progressbar.Maximum.ToString();
						// With reset the bar restarts at zero; without it the current Value is
						// kept under the new maximum.
						if(update.reset)progressbar.Value	= 0;
					break;
					case UpdateType.Step:
						// Only changes the increment and does not move the bar: after a step-5
						// update, three plain reports add 15.
						progressbar.Step	= update.step;
					break;
					case UpdateType.Label:
						// Label updates also advance the bar one step through the stepprogressbar
						// overloads.
						if(update.contact != null)
						{
							stepprogressbar(update.contact);
							return;
						}
						else 
						{
							stepprogressbar(update.displaytext);
							return;
						}
					default:
					break;
				}
			}
			else 
			{
			  // Advances the bar but leaves both the counter and the top text unchanged.
			  progressbar.PerformStep();
			}
		}

		private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState != null && typeof(Act.Framework.Contacts.Contact) == e.UserState.GetType())
			{
				var Contact		= (Act.Framework.Contacts.Contact) e.UserState;
				stepprogressbar(Contact);
				return;
			}

			if (e.UserState != null && typeof(Act.Framework.Companies.Company) == e.UserState.GetType())
			{
				stepprogressbar((Act.Framework.Companies.Company) e.UserState);
				return;
			}

			if (e.UserState != null && typeof(int) == e.UserState.GetType())
			{
				int MaxValue	= (int) e.UserState;
				if (MaxValue > -1)
				{
					progressbar.Value	= 0;
					progressbar.Maximum	= MaxValue;
				}
				else 
				{
					stepprogresbar();
					lblcompany.Text		= progressbar.Value.ToString();
				}
				return;
			}

			if (e.UserState != null && typeof(string) == e.UserState.GetType())
			{
				stepprogresbar();
				lblcompany.Text		= e.UserState.ToString();
				return;
			}

			if (e.ProgressPercentage != 0)
			{
				stepprogresbar();
				lblcompany.Text		= progressbar.Value.ToString();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
			this.lblcompany.Text = "lblcompany";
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
			this.Text = "ProgressForm";
			this.Load += this_Load;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Simple form to display progress
		/// </summary>
		public void stepprogresbar()
		{
			// Unlike ProgressForm, this has no Marquee check and no DoEvents, because the work
			// runs on the worker thread.
			progressbar.PerformStep();
			lblprogress.Text	= progressbar.Value.ToString() + " of " + progressbar.Maximum.ToString();
			this.Refresh();
		}

		public void stepprogressbar(string details)
		{
			lblcompany.Text		= details;
			stepprogresbar();
		}

		public void stepprogressbar(Act.Framework.Contacts.Contact contact)
		{
			lblcompany.Text		= contact.FullName + " of " + contact.Company;
			stepprogresbar();
		}

		public void stepprogressbar(Act.Framework.Companies.Company company)
		{
			lblcompany.Text = company.Name;
			stepprogresbar();
		}

		public void displaydialog() 
		{
			this.Show();
			this.Refresh();
		}

		public enum UpdateType
		{
			SetMax	= 0,
			Step	= 1,
			Label	= 2
		}

		/// <summary>
		/// The worker starts only once the form loads, so the form must be shown before any work
		/// begins.
		/// </summary>
		private void this_Load(object sender, EventArgs e)
		{
			if (workerArguments == null)
			{
				worker.RunWorkerAsync();
			}
			else
			{
				worker.RunWorkerAsync(workerArguments);
			}
		}
	}

	/// <summary>
	/// a single update to the form
	/// </summary>
	public class ProgressForm_Update
	{
		/// <summary>
		/// Selects which fields the handler reads: maximum and reset for SetMax, step for Step, and
		/// contact or displaytext for Label.
		/// </summary>
		public ProgressForm_Threaded.UpdateType updatetype;
		public Act.Framework.Contacts.Contact contact;
		public string displaytext;
		public int maximum;
		public int step;
		public bool reset;

		/// <summary>
		/// Label update: the handler shows the text and steps the bar once.
		/// </summary>
		public ProgressForm_Update(string _DisplayText):this(ProgressForm_Threaded.UpdateType.Label, _DisplayText, 0, false, 1, null)
		{

		}
		// A Label update that names a contact: the form shows the contact in place of a text (003 SmsSender, 004 SOAP sender).
		public ProgressForm_Update(Act.Framework.Contacts.Contact _Contact):this(ProgressForm_Threaded.UpdateType.Label, "", 0, false, 1, _Contact)
		{
		}
		/// <summary>
		/// Step-size update; the handler reads only the step and ignores the text.
		/// </summary>
		public ProgressForm_Update(string _DisplayText, int _Step):this(ProgressForm_Threaded.UpdateType.Step, _DisplayText, 0, false, _Step, null)
		{

		}
		/// <summary>
		/// Maximum update; its step of 0 is ignored by the handler for this type.
		/// </summary>
		public ProgressForm_Update(int _Maximum, bool _Reset):this(ProgressForm_Threaded.UpdateType.SetMax, "", _Maximum, _Reset, 0, null)
		{

		}
		public ProgressForm_Update(ProgressForm_Threaded.UpdateType _UpdateType, string _DisplayText, int _Maximum, bool _Reset, int _Step, Act.Framework.Contacts.Contact _Contact)
		{
			contact			= _Contact;
			updatetype		= _UpdateType;
			displaytext		= _DisplayText;
			maximum			= _Maximum;
			reset			= _Reset;
			step			= _Step;
		}

	}
}
