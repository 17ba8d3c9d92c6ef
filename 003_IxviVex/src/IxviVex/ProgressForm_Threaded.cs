/*
 * Shows a fixed-size progress dialog that runs a supplied BackgroundWorker and displays the
 * progress it reports. The constructor hooks worker_ProgressChanged2 and worker_Completed onto the
 * worker, and the form's Load handler starts the worker. Work therefore begins only once the form
 * is shown, for example through displaydialog. The worker reports ProgressForm_Update objects:
 * SetMax changes the bar's range, Step changes how far each advance moves, and Label sets the text
 * and advances the bar. Any other report just advances the bar, and completion shows a message or
 * the error before the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Act.Framework.Contacts;
using Act.Framework.Companies;

namespace IxviVex
{
	public partial class ProgressForm_Update
	{
		/// <summary>
		/// Selects which branch of worker_ProgressChanged2 applies to this update.
		/// </summary>
		public ProgressForm_Threaded.UpdateType updatetype;
		/// <summary>
		/// When non-null, a Label update shows this contact instead of displaytext.
		/// </summary>
		public Contact contact;
		public string displaytext;
		public int maximum;
		public int step;
		public bool reset;

		/// <summary>
		/// Builds a Label update, so worker_ProgressChanged2 sets the label and advances the bar by
		/// its current Step.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ProgressForm_Update(string _DisplayText) : this(ProgressForm_Threaded.UpdateType.Label, _DisplayText, 0, false, 1, null)
		{
		}

		/// <summary>
		/// Builds a Step update; the handler only changes the increment and ignores the text.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ProgressForm_Update(string _DisplayText, int _Step) : this(ProgressForm_Threaded.UpdateType.Step, _DisplayText, 0, false, _Step, null)
		{
		}

		/// <summary>
		/// Builds a SetMax update; with _Reset true, the bar's value returns to 0 after the new
		/// maximum is applied.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ProgressForm_Update(int _Maximum, bool _Reset) : this(ProgressForm_Threaded.UpdateType.SetMax, "", _Maximum, _Reset, 0, null)
		{
		}
	}

	public partial class ProgressForm_Threaded : System.Windows.Forms.Form
	{
		public System.Windows.Forms.ProgressBar progressbar;
		public System.Windows.Forms.Label lblprogress;
		public System.Windows.Forms.Label lblcompany;
		private System.ComponentModel.Container components = null;
		private BackgroundWorker worker;
		/// <summary>
		/// A null or empty value suppresses the final message box.
		/// </summary>
		private string completionMessage = string.Empty;
		/// <summary>
		/// Passed to RunWorkerAsync when non-null.
		/// </summary>
		private object workerArgs = null;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ProgressForm_Threaded(string windowtitle, string labelprefix, int maximum, BackgroundWorker bgworker, string completionMessage, object workerArguments)
		{
			uLpXsDBkBnPExYnA7uZ(this);
			InitializeComponent();
			this.Text = windowtitle;
			lblcompany.Text = labelprefix;
			progressbar.Maximum = maximum;
			this.workerArgs = workerArguments;
			this.worker = bgworker;
			// ReportProgress throws unless this is true, so the form sets it on behalf of the
			// caller.
			this.worker.WorkerReportsProgress = true;
			this.worker.ProgressChanged+=new ProgressChangedEventHandler(this.worker_ProgressChanged2);
			this.completionMessage = completionMessage;
			this.worker.RunWorkerCompleted+=new RunWorkerCompletedEventHandler(this.worker_Completed);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void worker_Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			// The completion message box is skipped when no message is given, the job failed or was
			// cancelled, or the process is not interactive, so the form closes without waiting for
			// the user; a failed job shows its error instead when the process is interactive.
			if (e.Error != null)
			{
				if (Environment.UserInteractive)
				{
					MessageBox.Show(e.Error.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else if (!e.Cancelled && completionMessage != null && completionMessage != string.Empty && Environment.UserInteractive)
			{
				MessageBox.Show(completionMessage, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			// The form closes on success, cancellation and failure alike.
			Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void worker_ProgressChanged2(object sender, ProgressChangedEventArgs e)
		{
			// The exact type check means a subclass of ProgressForm_Update falls to the else
			// branch and only steps the bar.
			if (e.UserState != null && e.UserState.GetType() == typeof(ProgressForm_Update))
			{
				ProgressForm_Update update = e.UserState as ProgressForm_Update;
				ProgressForm_Threaded.UpdateType updateType = update.updatetype;
				switch (updateType)
				{
					case ProgressForm_Threaded.UpdateType.SetMax:
						progressbar.Maximum = update.maximum;
						// Setting a Maximum below the current Value clamps Value to it; with value
						// 40 and new maximum 10 the text reads 10 of 10, and a reset then zeroes
						// the bar.
						lblprogress.Text = string.Format(StringTable.StringTable.WBPbIhuf66(63356), progressbar.Value, progressbar.Maximum);
						if (update.reset)
						{
							progressbar.Value = 0;
						}
						break;
					case ProgressForm_Threaded.UpdateType.Step:
						// This does not move the bar; after setting 5, the next Label update goes
						// from 10 to 15.
						progressbar.Step = update.step;
						break;
					case ProgressForm_Threaded.UpdateType.Label:
						if (update.contact != null)
						{
							stepprogressbar(update.contact);
						}
						else
						{
							stepprogressbar(update.displaytext);
						}
						break;
				}
			}
			else
			{
				// A plain ReportProgress call with no state advances by the current Step, which is
				// 1 unless a Step update changed it.
				progressbar.PerformStep();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Dispatches on the exact runtime type of UserState. A non-negative int resets the bar
			// to that maximum, a negative int only steps, and with no state a zero percentage does
			// nothing.
			if (e.UserState != null && e.UserState.GetType() == typeof(Contact))
			{
				stepprogressbar((Contact)e.UserState);
			}
			else if (e.UserState != null && e.UserState.GetType() == typeof(Act.Framework.Companies.Company))
			{
				stepprogressbar((Act.Framework.Companies.Company)e.UserState);
			}
			else if (e.UserState != null && e.UserState.GetType() == typeof(int))
			{
				int newMaximum = (int)e.UserState;
				if (newMaximum > -1)
				{
					// Zeroing Value before lowering Maximum keeps the bar's value within the new
					// range.
					progressbar.Value = 0;
					progressbar.Maximum = newMaximum;
				}
				else
				{
					stepprogresbar();
					lblcompany.Text = progressbar.Value.ToString();
				}
			}
			else if (e.UserState != null && e.UserState.GetType() == typeof(string))
			{
				stepprogresbar();
				lblcompany.Text = e.UserState.ToString();
			}
			else if (e.ProgressPercentage != 0)
			{
				stepprogresbar();
				lblcompany.Text = progressbar.Value.ToString();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Stacks the three controls at heights 8, 24 and 40, each 560 wide, inside a 576 by 61
		/// dialog; it also ties worker start-up to Load.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.lblcompany = new System.Windows.Forms.Label();
			this.progressbar = new System.Windows.Forms.ProgressBar();
			this.lblprogress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.lblcompany.Location = new System.Drawing.Point(8, 8);
			this.lblcompany.Name = StringTable.StringTable.WBPbIhuf66(63378);
			this.lblcompany.Size = new System.Drawing.Size(560, 16);
			this.lblcompany.TabIndex = 0;
			this.lblcompany.Text = StringTable.StringTable.WBPbIhuf66(63402);
			this.progressbar.Location = new System.Drawing.Point(8, 24);
			this.progressbar.Name = StringTable.StringTable.WBPbIhuf66(63486);
			this.progressbar.Size = new System.Drawing.Size(560, 16);
			this.progressbar.Step = 1;
			this.progressbar.TabIndex = 1;
			this.lblprogress.Location = new System.Drawing.Point(8, 40);
			this.lblprogress.Name = StringTable.StringTable.WBPbIhuf66(63512);
			this.lblprogress.Size = new System.Drawing.Size(560, 16);
			this.lblprogress.TabIndex = 2;
			this.lblprogress.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 61);
			this.Controls.Add(this.lblprogress);
			this.Controls.Add(this.progressbar);
			this.Controls.Add(this.lblcompany);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringTable.StringTable.WBPbIhuf66(63538);
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = StringTable.StringTable.WBPbIhuf66(63582);
			Load+=new EventHandler(this.ProgressForm_Load);
			this.ResumeLayout(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void stepprogresbar()
		{
			// PerformStep adds Step to Value but stops at Maximum; with value 9, maximum 10 and
			// step 5 the bar shows 10.
			progressbar.PerformStep();
			lblprogress.Text = string.Format(StringTable.StringTable.WBPbIhuf66(63588), progressbar.Value, progressbar.Maximum);
			// Refresh repaints at once, so the new text appears before the handler returns.
			this.Refresh();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void stepprogressbar(string details)
		{
			lblcompany.Text = details;
			stepprogresbar();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void stepprogressbar(Contact contact)
		{
			// The contact must be non-null because FullName and Company are read directly.
			lblcompany.Text = contact.FullName + StringTable.StringTable.WBPbIhuf66(63610) + contact.Company + StringTable.StringTable.WBPbIhuf66(63618);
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
			// Show is modeless and returns at once; the first Show raises Load, which starts the
			// worker.
			this.Show();
			this.Refresh();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ProgressForm_Load(object sender, EventArgs e)
		{
			if (workerArgs == null)
			{
				// RunWorkerAsync throws if the worker is already busy, so it must be idle when the
				// form loads.
				worker.RunWorkerAsync();
			}
			else
			{
				worker.RunWorkerAsync(workerArgs);
			}
		}

		/// <summary>
		/// The numbers only label the cases handled in worker_ProgressChanged2.
		/// </summary>
		public enum UpdateType : int
		{
			SetMax = 0,
			Step = 1,
			Label = 2
		}
	}
}
