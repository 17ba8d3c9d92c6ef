/*
 * Collects a database file path and a password for a user name that is shown read-only. The
 * constructor pre-fills the user name and password. The browse button fills the path from a file
 * picker. OK closes the dialog with DialogResult.OK, while Cancel closes it through the button's
 * own DialogResult. Afterwards the caller reads the public txtDatabase and txtPassword fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;

namespace IxviVex
{
	/// <summary>
	/// Summary description for frmUserDetails.
	/// </summary>
	public class frmUserDetails : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Public so the caller can read the entered password after the dialog closes.
		/// </summary>
		public System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button cmdDatabase;
		public System.Windows.Forms.TextBox txtDatabase;

		public frmUserDetails(string userName, string password)
		{
			InitializeComponent();
			txtUserName.Text = userName;
			txtPassword.Text = password;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult is what tells ShowDialog callers the dialog was accepted and
			// not cancelled.
			DialogResult=DialogResult.OK;
			Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void frmUserDetails_Load(object sender, System.EventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void cmdDatabase_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.OpenFileDialog od;
			od=new System.Windows.Forms.OpenFileDialog();
			od.Filter=StringTable.StringTable.WBPbIhuf66(62758);
			// If the picker is cancelled, any path already typed is left unchanged.
			if (od.ShowDialog()==DialogResult.OK)
			{
				txtDatabase.Text=od.FileName;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			label1 = new System.Windows.Forms.Label();
			txtUserName = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			txtPassword = new System.Windows.Forms.TextBox();
			cmdCancel = new System.Windows.Forms.Button();
			cmdOK = new System.Windows.Forms.Button();
			txtDatabase = new System.Windows.Forms.TextBox();
			cmdDatabase = new System.Windows.Forms.Button();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(9, 48);
			label1.Name = StringTable.StringTable.WBPbIhuf66(62814);
			label1.Size = new System.Drawing.Size(55, 13);
			label1.TabIndex = 0;
			label1.Text = StringTable.StringTable.WBPbIhuf66(62830);
			txtUserName.Location = new System.Drawing.Point(9, 64);
			txtUserName.Name = StringTable.StringTable.WBPbIhuf66(62850);
			txtUserName.ReadOnly = true;
			txtUserName.Size = new System.Drawing.Size(261, 20);
			txtUserName.TabIndex = 1;
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(9, 87);
			label2.Name = StringTable.StringTable.WBPbIhuf66(62876);
			label2.Size = new System.Drawing.Size(53, 13);
			label2.TabIndex = 2;
			label2.Text = StringTable.StringTable.WBPbIhuf66(62892);
			txtPassword.Location = new System.Drawing.Point(9, 103);
			txtPassword.Name = StringTable.StringTable.WBPbIhuf66(62912);
			txtPassword.PasswordChar = '*';
			txtPassword.Size = new System.Drawing.Size(261, 20);
			txtPassword.TabIndex = 3;
			cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cmdCancel.Location = new System.Drawing.Point(195, 129);
			cmdCancel.Name = StringTable.StringTable.WBPbIhuf66(62938);
			cmdCancel.Size = new System.Drawing.Size(75, 23);
			cmdCancel.TabIndex = 4;
			cmdCancel.Text = StringTable.StringTable.WBPbIhuf66(62960);
			cmdCancel.UseVisualStyleBackColor = true;
			cmdOK.Location = new System.Drawing.Point(115, 129);
			cmdOK.Name = StringTable.StringTable.WBPbIhuf66(62978);
			cmdOK.Size = new System.Drawing.Size(75, 23);
			cmdOK.TabIndex = 5;
			cmdOK.Text = StringTable.StringTable.WBPbIhuf66(62992);
			cmdOK.UseVisualStyleBackColor = true;
			cmdOK.Click += new System.EventHandler(cmdOK_Click);
			txtDatabase.Location = new System.Drawing.Point(9, 13);
			txtDatabase.Name = StringTable.StringTable.WBPbIhuf66(63002);
			txtDatabase.Size = new System.Drawing.Size(233, 20);
			txtDatabase.TabIndex = 6;
			cmdDatabase.Location = new System.Drawing.Point(248, 13);
			cmdDatabase.Name = StringTable.StringTable.WBPbIhuf66(63028);
			cmdDatabase.Size = new System.Drawing.Size(22, 20);
			cmdDatabase.TabIndex = 7;
			cmdDatabase.Text = StringTable.StringTable.WBPbIhuf66(63046);
			cmdDatabase.UseVisualStyleBackColor = true;
			cmdDatabase.Click += new System.EventHandler(cmdDatabase_Click);
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(282, 164);
			Controls.Add(cmdDatabase);
			Controls.Add(txtDatabase);
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			Controls.Add(txtPassword);
			Controls.Add(label2);
			Controls.Add(txtUserName);
			Controls.Add(label1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = StringTable.StringTable.WBPbIhuf66(63056);
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = StringTable.StringTable.WBPbIhuf66(63088);
			Load += new System.EventHandler(frmUserDetails_Load);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
