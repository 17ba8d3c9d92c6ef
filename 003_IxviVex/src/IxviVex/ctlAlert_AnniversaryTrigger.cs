/*
 * A Windows Forms user control that edits the settings of one anniversary-style alert: field name,
 * lead time, time zone, start and end times, SMS account, template file and users. AlertSettings
 * reads the controls' current text into a new Alert_Settings object on each get.
 * Any_Control_Changed compares the controls against a stored original to keep Edited up to date.
 * Leaving the lead-time box sets Valid. Clicks on the control or its wired children select it and
 * unselect any selected sibling through ISelectable.
 */
using System;
using System.Windows.Forms;
using AlertControls;
using IxviVex.SMS;

namespace IxviVex
{
    public partial class ctlAlert_AnniversaryTrigger: UserControl, ISelectable
	{

		public ctlAlert_AnniversaryTrigger()
		{
			InitializeComponent();
		}

        public bool isSelected = false;
        public bool Edited = false;
		public bool Valid = false;
		private ActClass2 Main_Object;
        /// <summary>
        /// Each get builds a fresh Alert_Settings from the controls' text. Changing the returned
        /// object does not change the control.
        /// </summary>
        public Alert_Settings AlertSettings
		{
			get
			{
				Alert_Settings rv = new Alert_Settings();
                rv.Template = this.txtTemplateFile.Text;
				rv.Users = this.ckbUsers.Text;
                rv.SMS_Username = this.txtUser.Text;
				rv.SMS_Password = this.txtPassword.Text;
				rv.Task_EndTime = this.dpEndTime.Text;
				rv.Task_StartTime = this.dpStartTime.Text;
				// SelectedItem is cast to TimeZoneInfo, so the combo must be filled with
				// TimeZoneInfo objects; with no item selected the local time zone is given.
				rv.User_Timezone = this.cboTimeZone.SelectedItem == null ? TimeZoneInfo.Local.Id : ((TimeZoneInfo)this.cboTimeZone.SelectedItem).Id;
				// cboModDate is a DropDownList, so this is one of its three items, or empty when
				// nothing is selected.
				rv.Trigger_FieldNames = this.cboModDate.Text;
                // The lead time is stored as raw text, such as "30 Days". It is only checked by
                // parsing in cboTrigger_Offset_Leave.
                rv.Anniversary = this.cboTrigger_Offset.Text;
				return rv;
			}
		}
		private bool HasFocus = false;
		private string Old_Lead;
        private Alert_Settings _Original_AlertSettings;

        #region ISelectable 

        /// <summary>
        /// The explicit interface members pass straight through to the public fields, so siblings
        /// reached as ISelectable share the same state.
        /// </summary>
        bool ISelectable.isSelected
        {
            get { return this.isSelected; }
            set { this.isSelected = value; }
        }
        bool ISelectable.Edited
        {
            get { return this.Edited; }
            set { this.Edited = value; }
        }
        bool ISelectable.Valid
        {
            get { return this.Valid; }
            set { this.Valid = value; }
        }
        #endregion

        #region Behavior
        /// <summary>
        /// The else-if chain stops at the first field that differs from _Original_AlertSettings.
        /// Edited becomes false only when all ten compared values match. _Original_AlertSettings
        /// must be set first, and cboTimeZone must have a TimeZoneInfo selected for the cast to
        /// work.
        /// </summary>
        void Any_Control_Changed(object sender, EventArgs e)
		{
			if (this._Original_AlertSettings.Activity_Types != this.ckbActivityTypes.Text)
			{
				Edited = true;
			}
            else if (this._Original_AlertSettings.User_Timezone != ((TimeZoneInfo)this.cboTimeZone.SelectedItem).Id)
			{
				Edited = true;
			}
			else if (this._Original_AlertSettings.Task_StartTime != this.dpStartTime.Text)
			{
				Edited = true;
			}
			else if (this._Original_AlertSettings.Task_EndTime != this.dpEndTime.Text)
			{
				Edited = true;
			}
			else if (this._Original_AlertSettings.Trigger_FieldNames != this.cboModDate.Text)
			{
				Edited = true;
			}
		    else if (this._Original_AlertSettings.SMS_Username != this.txtUser.Text)
			{
				Edited = true;
			}
			else if (this._Original_AlertSettings.SMS_Password != this.txtPassword.Text)
			{
				Edited = true;
			}
			else if (this._Original_AlertSettings.Template != this.txtTemplateFile.Text)
			{
				Edited = true;
			}
            else if (this._Original_AlertSettings.Users != this.ckbUsers.Text)
            {
                Edited = true;
            }
            else if (this._Original_AlertSettings.Anniversary != this.cboTrigger_Offset.Text)
            {
                Edited = true;
            }
			else
			{
				Edited = false;
			}
		}
		/// <summary>
		/// Every control in Parent.Controls is cast to ISelectable, so each sibling must implement
		/// it or the foreach throws InvalidCastException. Parent must not be null.
		/// </summary>
		public void Select_Control()
		{
			BackColor = System.Drawing.Color.Gainsboro;
			isSelected = true;
            foreach (ISelectable uc in this.Parent.Controls)
			{
				if (uc != this && uc.isSelected)
				{
					uc.Unselect_Control();
				}
			}
		}
		public void Unselect_Control()
		{
			BackColor = System.Drawing.Color.WhiteSmoke;
			BorderStyle = BorderStyle.None;
			isSelected = false;
		}
		private void MouseEnterControl(object sender, EventArgs e)
		{
            this.HasFocus = true;
        }
		private void MouseLeaveControl(object sender, EventArgs e)
		{
            this.HasFocus = false;
        }
        /// <summary>
        /// Select_Control sets isSelected back to true, so a click always leaves this control
        /// selected.
        /// </summary>
        private void User_Click(object sender, MouseEventArgs e)
        {
            isSelected = !isSelected;
            Select_Control();
        }
		private void btnFileSelect_Click(object sender, EventArgs e)
		{
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "SurfaceFramework HTML (*.sfhtml)|*.sfhtml|SurfaceFramework XML (*.sfxml)|*.sfxml|XML (*.xml)|*.xml|HTML (*.htm)|*.htm|All Files (*.*)|*.*";
            // The template path is used as the start folder only when Main_Object and its actfwk
            // exist and report a logged-on session. Otherwise the dialog opens in its default
            // folder.
            if (null != Main_Object && null != Main_Object.actfwk && Main_Object.actfwk.IsLoggedOn)
            {
                openFileDialog1.InitialDirectory = Main_Object.templatepath;
            }

            // The path changes only on OK. Cancelling keeps the previous text.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                txtTemplateFile.Text = openFileDialog1.FileName;
            }
        }
        private void cboTrigger_Offset_Leave(object sender, EventArgs e)
        {
            try
            {
                // The parsed value is thrown away. Only whether Get_LeadTime throws matters, and
                // any exception counts as invalid.
                Alert_Settings.Get_LeadTime(cboTrigger_Offset.Text);
                // An empty string clears the error icon shown next to the combo.
                errorProvider1.SetError(cboTrigger_Offset, "");
                Valid = true;
            }
            catch
            {
                errorProvider1.SetError(cboTrigger_Offset, "Invalid Anniversary value, please enter a valid Ad Hoc Action(s) to execute on Anniversary.");
                Valid = false;
            }
        }
        private void cboTrigger_Offset_Enter(object sender, EventArgs e)
        {
            Old_Lead = cboTrigger_Offset.Text;
        }
        #endregion
        #region Windows Forms Designer generated Code
        /// <summary>
        /// components owns errorProvider1, which was created with it, so disposing the container
        /// disposes the error provider too.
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

        /// <summary>
        /// The labels, template box and browse button pass MouseClick or MouseDown to User_Click,
        /// so clicking them selects the whole control. The SMS fields, pickers and combos are not
        /// wired. The pickers' "hh:mm tt" format makes their Text read like "05:00 PM", which is
        /// the value AlertSettings stores.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			this.lblModDate = new System.Windows.Forms.Label();
			this.lblTemplateFile = new System.Windows.Forms.Label();
			this.txtTemplateFile = new System.Windows.Forms.TextBox();
			this.lblTrigger_Offset = new System.Windows.Forms.Label();
			this.btnFileSelect = new System.Windows.Forms.Button();
			this.lblActivityTypes = new System.Windows.Forms.Label();
			this.lblSMS_Username = new System.Windows.Forms.Label();
			this.lblSMS_Password = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
            this.cboTimeZone = new System.Windows.Forms.ComboBox();
			this.lblTimeZone = new System.Windows.Forms.Label();
			this.dpEndTime = new System.Windows.Forms.DateTimePicker();
            this.lblEndTime = new System.Windows.Forms.Label();
			this.lblStartTime = new System.Windows.Forms.Label();
			this.dpStartTime = new System.Windows.Forms.DateTimePicker();
			this.cboTrigger_Offset = new System.Windows.Forms.ComboBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.cboModDate = new System.Windows.Forms.ComboBox();
            this.ckbUsers = new Act.Shared.Windows.Forms.CheckedComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblModDate
            // 
            this.lblModDate.AutoSize = true;
            this.lblModDate.Location = new System.Drawing.Point(5, 8);
            this.lblModDate.Name = "lblModDate";
            this.lblModDate.Size = new System.Drawing.Size(69, 13);
            this.lblModDate.TabIndex = 1;
            this.lblModDate.Text = "Field Name(s)";
            this.lblModDate.MouseClick += new System.Windows.Forms.MouseEventHandler(this.User_Click);
            this.lblModDate.MouseEnter += new System.EventHandler(this.MouseEnterControl);
            this.lblModDate.MouseLeave += new System.EventHandler(this.MouseLeaveControl);
            // 
            // lblTemplateFile
            // 
            this.lblTemplateFile.AutoSize = true;
            this.lblTemplateFile.Location = new System.Drawing.Point(5, 105);
            this.lblTemplateFile.Name = "lblTemplateFile";
            this.lblTemplateFile.Size = new System.Drawing.Size(77, 13);
            this.lblTemplateFile.TabIndex = 2;
            this.lblTemplateFile.Text = "Template File";
            this.lblTemplateFile.MouseClick += new System.Windows.Forms.MouseEventHandler(this.User_Click);
            this.lblTemplateFile.MouseEnter += new System.EventHandler(this.MouseEnterControl);
            this.lblTemplateFile.MouseLeave += new System.EventHandler(this.MouseLeaveControl);
            // 
            // txtTemplateFile
            // 
            this.txtTemplateFile.Location = new System.Drawing.Point(98, 101);
            this.txtTemplateFile.Name = "txtTemplateFile";
            this.txtTemplateFile.Size = new System.Drawing.Size(534, 20);
            this.txtTemplateFile.TabIndex = 9;
            this.txtTemplateFile.MouseDown += new System.Windows.Forms.MouseEventHandler(this.User_Click);
            this.txtTemplateFile.MouseEnter += new System.EventHandler(this.MouseEnterControl);
            this.txtTemplateFile.MouseLeave += new System.EventHandler(this.MouseLeaveControl);
            // 
            // lblTrigger_Offset
            // 
            this.lblTrigger_Offset.AutoSize = true;
            this.lblTrigger_Offset.Location = new System.Drawing.Point(611, 8);
            this.lblTrigger_Offset.Name = "lblTrigger_Offset";
            this.lblTrigger_Offset.Size = new System.Drawing.Size(62, 13);
            this.lblTrigger_Offset.TabIndex = 5;
            this.lblTrigger_Offset.Text = "Lead Time";
            this.lblTrigger_Offset.MouseClick += new System.Windows.Forms.MouseEventHandler(this.User_Click);
            this.lblTrigger_Offset.MouseEnter += new System.EventHandler(this.MouseEnterControl);
            this.lblTrigger_Offset.MouseLeave += new System.EventHandler(this.MouseLeaveControl);
            // 
            // btnFileSelect
            // 
            this.btnFileSelect.Image = global::IxviVex.Properties.Resources.OpenFile;
            this.btnFileSelect.Location = new System.Drawing.Point(641, 101);
            this.btnFileSelect.Name = "btnFileSelect";
            this.btnFileSelect.Size = new System.Drawing.Size(30, 21);
            this.btnFileSelect.TabIndex = 9;
            this.btnFileSelect.UseVisualStyleBackColor = true;
            this.btnFileSelect.Click += new System.EventHandler(this.btnFileSelect_Click);
            this.btnFileSelect.MouseDown += new System.Windows.Forms.MouseEventHandler(this.User_Click);
            this.btnFileSelect.MouseEnter += new System.EventHandler(this.MouseEnterControl);
            this.btnFileSelect.MouseLeave += new System.EventHandler(this.MouseLeaveControl);
            // 
            // lblActivityTypes
            // 
            this.lblActivityTypes.AutoSize = true;
            this.lblActivityTypes.Location = new System.Drawing.Point(5, 31);
            this.lblActivityTypes.Name = "lblActivityTypes";
            this.lblActivityTypes.Size = new System.Drawing.Size(56, 13);
            this.lblActivityTypes.TabIndex = 9;
            this.lblActivityTypes.Text = "Activities";
            this.lblActivityTypes.MouseClick += new System.Windows.Forms.MouseEventHandler(this.User_Click);
            this.lblActivityTypes.MouseEnter += new System.EventHandler(this.MouseEnterControl);
            this.lblActivityTypes.MouseLeave += new System.EventHandler(this.MouseLeaveControl);
            // 
            // lblSMS_Username
            // 
            this.lblSMS_Username.AutoSize = true;
            this.lblSMS_Username.Location = new System.Drawing.Point(5, 82);
            this.lblSMS_Username.Name = "lblSMS_Username";
            this.lblSMS_Username.Size = new System.Drawing.Size(130, 13);
            this.lblSMS_Username.TabIndex = 12;
            this.lblSMS_Username.Text = "SMS Account Username";
            // 
            // lblSMS_Password
            // 
            this.lblSMS_Password.AutoSize = true;
            this.lblSMS_Password.Location = new System.Drawing.Point(309, 82);
            this.lblSMS_Password.Name = "lblSMS_Password";
            this.lblSMS_Password.Size = new System.Drawing.Size(53, 13);
            this.lblSMS_Password.TabIndex = 13;
            this.lblSMS_Password.Text = "Password";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(144, 78);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(159, 20);
            this.txtUser.TabIndex = 7;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(397, 78);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(159, 20);
            this.txtPassword.TabIndex = 8;
            // 
            // cboTimeZone
            // 
            this.cboTimeZone.FormattingEnabled = true;
            this.cboTimeZone.Location = new System.Drawing.Point(90, 53);
            this.cboTimeZone.Name = "cboTimeZone";
            this.cboTimeZone.Size = new System.Drawing.Size(272, 21);
            this.cboTimeZone.TabIndex = 6;
            // 
            // lblTimeZone
            // 
            this.lblTimeZone.AutoSize = true;
            this.lblTimeZone.Location = new System.Drawing.Point(5, 57);
            this.lblTimeZone.Name = "lblTimeZone";
            this.lblTimeZone.Size = new System.Drawing.Size(82, 13);
            this.lblTimeZone.TabIndex = 17;
            this.lblTimeZone.Text = "Time Zone";
            // 
            // dpEndTime
            // 
            this.dpEndTime.CustomFormat = "hh:mm tt";
            this.dpEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dpEndTime.Location = new System.Drawing.Point(597, 53);
            this.dpEndTime.Name = "dpEndTime";
            this.dpEndTime.ShowUpDown = true;
            this.dpEndTime.Size = new System.Drawing.Size(71, 20);
            this.dpEndTime.TabIndex = 5;
            this.dpEndTime.Value = new System.DateTime(2015, 9, 24, 17, 0, 0, 0);
            // 
            // lblEndTime
            // 
            this.lblEndTime.AutoSize = true;
            this.lblEndTime.Location = new System.Drawing.Point(566, 57);
            this.lblEndTime.Name = "lblEndTime";
            this.lblEndTime.Size = new System.Drawing.Size(25, 13);
            this.lblEndTime.TabIndex = 20;
            this.lblEndTime.Text = "End";
            // 
            // lblStartTime
            // 
            this.lblStartTime.AutoSize = true;
            this.lblStartTime.Location = new System.Drawing.Point(370, 57);
            this.lblStartTime.Name = "lblStartTime";
            this.lblStartTime.Size = new System.Drawing.Size(104, 13);
            this.lblStartTime.TabIndex = 19;
            this.lblStartTime.Text = "Start Time";
            // 
            // dpStartTime
            // 
            this.dpStartTime.CustomFormat = "hh:mm tt";
            this.dpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dpStartTime.Location = new System.Drawing.Point(489, 53);
            this.dpStartTime.Name = "dpStartTime";
            this.dpStartTime.ShowUpDown = true;
            this.dpStartTime.Size = new System.Drawing.Size(71, 20);
            this.dpStartTime.TabIndex = 4;
            this.dpStartTime.Value = new System.DateTime(2015, 9, 24, 8, 0, 0, 0);
            // 
            // cboTrigger_Offset
            // 
            this.cboTrigger_Offset.FormattingEnabled = true;
            this.cboTrigger_Offset.Items.AddRange(new object[] {
            "0 Days",
            "7 Days",
            "30 Days",
            "45 Days",
            "60 Days"});
            this.cboTrigger_Offset.Location = new System.Drawing.Point(498, 4);
            this.cboTrigger_Offset.Name = "cboTrigger_Offset";
            this.cboTrigger_Offset.Size = new System.Drawing.Size(107, 21);
            this.cboTrigger_Offset.TabIndex = 1;
            this.cboTrigger_Offset.Enter += new System.EventHandler(this.cboTrigger_Offset_Enter);
            this.cboTrigger_Offset.Leave += new System.EventHandler(this.cboTrigger_Offset_Leave);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // cboModDate
            //
            this.cboModDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboModDate.FormattingEnabled = true;
            this.cboModDate.Items.AddRange(new object[] {
            "Birth Date",
            "Anniversary",
            "Create Date"});
            this.cboModDate.Location = new System.Drawing.Point(90, 4);
            this.cboModDate.Name = "cboModDate";
            this.cboModDate.Size = new System.Drawing.Size(402, 21);
            this.cboModDate.TabIndex = 23;
            // 
            // ctlAlert_AnniversaryTrigger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.cboModDate);
            this.Controls.Add(this.cboTrigger_Offset);
            this.Controls.Add(this.dpEndTime);
            this.Controls.Add(this.lblEndTime);
            this.Controls.Add(this.lblStartTime);
            this.Controls.Add(this.dpStartTime);
            this.Controls.Add(this.lblTimeZone);
            this.Controls.Add(this.cboTimeZone);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblSMS_Password);
            this.Controls.Add(this.lblSMS_Username);
            this.Controls.Add(this.lblActivityTypes);
            this.Controls.Add(this.btnFileSelect);
            this.Controls.Add(this.lblTrigger_Offset);
            this.Controls.Add(this.txtTemplateFile);
            this.Controls.Add(this.lblTemplateFile);
            this.Controls.Add(this.lblModDate);
            this.Name = "ctlAlert_AnniversaryTrigger";
            this.Size = new System.Drawing.Size(692, 128);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.User_Click);
            this.MouseEnter += new System.EventHandler(this.MouseEnterControl);
            this.MouseLeave += new System.EventHandler(this.MouseLeaveControl);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblModDate;
        private System.Windows.Forms.Label lblTemplateFile;
        private System.Windows.Forms.TextBox txtTemplateFile;
        private System.Windows.Forms.Label lblTrigger_Offset;
        private System.Windows.Forms.Button btnFileSelect;
        private System.Windows.Forms.Label lblActivityTypes;
        private System.Windows.Forms.Label lblSMS_Username;
        private System.Windows.Forms.Label lblSMS_Password;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.ComboBox cboTimeZone;
        private System.Windows.Forms.Label lblTimeZone;
        private System.Windows.Forms.DateTimePicker dpEndTime;
        private System.Windows.Forms.Label lblEndTime;
        private System.Windows.Forms.Label lblStartTime;
        private System.Windows.Forms.DateTimePicker dpStartTime;
        private Act.Shared.Windows.Forms.CheckedComboBox ckbUsers;
        private Act.Shared.Windows.Forms.CheckedComboBox ckbActivityTypes;
        private System.Windows.Forms.ComboBox cboTrigger_Offset;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ComboBox cboModDate;
		#endregion
    }
}
