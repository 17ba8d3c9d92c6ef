/*
 * Shows a small, fixed, always-on-top dialog with a caption label, a progress bar and a count
 * label, to report progress through a series of items. Callers show it with displaydialog and then
 * call one of the stepprogresbar overloads once per item. Every overload ends in
 * stepprogresbar(bool), which advances the bar, writes the current and maximum counts into the
 * count label, repaints, and can pump pending window messages.
 */
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;

namespace IxviVex
{
	/// <summary>
	/// Summary description for ProgressForm.
	/// </summary>
	public class ProgressForm : System.Windows.Forms.Form
	{
		public ProgressBar progressbar;
		public Label lblprogress;
		public Label lblcompany;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components!=null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			lblcompany = new System.Windows.Forms.Label();
			progressbar = new System.Windows.Forms.ProgressBar();
			lblprogress = new System.Windows.Forms.Label();
			SuspendLayout();
			lblcompany.Location = new System.Drawing.Point(8, 8);
			lblcompany.Name = StringTable.StringTable.WBPbIhuf66(63126);
			lblcompany.Size = new System.Drawing.Size(560, 16);
			lblcompany.TabIndex = 0;
			lblcompany.Text = StringTable.StringTable.WBPbIhuf66(63150);
			progressbar.Location = new System.Drawing.Point(8, 24);
			progressbar.Name = StringTable.StringTable.WBPbIhuf66(63234);
			progressbar.Size = new System.Drawing.Size(560, 16);
			progressbar.Step=1;
			progressbar.TabIndex = 1;
			lblprogress.Location = new System.Drawing.Point(8, 40);
			lblprogress.Name = StringTable.StringTable.WBPbIhuf66(63260);
			lblprogress.Size = new System.Drawing.Size(560, 16);
			lblprogress.TabIndex = 2;
			lblprogress.TextAlign = System.Drawing.ContentAlignment.TopRight;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(576, 61);
			this.Controls.Add(lblprogress);
			this.Controls.Add(progressbar);
			this.Controls.Add(lblcompany);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = StringTable.StringTable.WBPbIhuf66(63286);
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = StringTable.StringTable.WBPbIhuf66(63314);
			TopMost = true;
			ResumeLayout(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stepprogresbar()
		{
			stepprogresbar(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stepprogresbar(bool DOEVENTS)
		{
			bool P;
			// In marquee style the bar has no position to advance, so only the label update and
			// repaint take place.
			P=(progressbar.Style != ProgressBarStyle.Marquee);
			if (P)
			{
				progressbar.PerformStep();
			}

			// Shows the bar's current Value and Maximum; for example, after the third step of ten
			// the values are 3 and 10.
			lblprogress.Text=string.Format(StringTable.StringTable.WBPbIhuf66(63320), progressbar.Value, progressbar.Maximum);
			Refresh();
			if (DOEVENTS)
			{
				// Lets the form repaint and respond while the caller's loop keeps the UI thread
				// busy; pass false to avoid handling other events in the middle of a step.
				Application.DoEvents();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stepprogresbar(string DETAILS)
		{
			stepprogresbar(DETAILS, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stepprogresbar(string DETAILS, bool DOEVENTS)
		{
			lblcompany.Text = DETAILS;
			stepprogresbar(DOEVENTS);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stepprogresbar(Act.Framework.Contacts.Contact c)
		{
			// Any exception while building the caption, such as a null contact, is replaced by
			// fixed text, so the bar still advances.
			try
			{
				lblcompany.Text=c.FullName+StringTable.StringTable.WBPbIhuf66(63342) + c.Company + StringTable.StringTable.WBPbIhuf66(63350);
			}
			catch
			{
				lblcompany.Text=StringTable.StringTable.WBPbIhuf66(139);
			}

			stepprogresbar();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void displaydialog()
		{
			Show();
			this.Refresh();
		}
	}
}
