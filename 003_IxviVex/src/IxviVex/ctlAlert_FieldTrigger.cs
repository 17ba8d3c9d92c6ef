/*
 * A WinForms user control that edits one alert's settings: template path, lead time, users, SMS
 * credentials, timezone, send window, send-to field and trigger field. The AlertSettings getter
 * builds a new settings object from the current control values, and the text-changed handler
 * compares a stored alertSettings baseline with those same controls to set Edited. Clicking the
 * control or most of its children selects it, highlights it, and unselects any selected sibling in
 * the parent. Leaving the lead-time box checks its format, shows or clears an ErrorProvider icon,
 * and sets Valid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlertControls;
using Microsoft.Win32.TaskScheduler;

namespace IxviVex
{
    public partial class ctlAlert_FieldTrigger : UserControl, AlertControls.ISelectable
    {
        /// <summary>
        /// Read only by the browse handler, which uses its template path when the framework is
        /// logged on.
        /// </summary>
        ActClass2 actClass;
        /// <summary>
        /// Baseline for the change check; the handler reads it without a null check, so it must be
        /// set before that handler runs.
        /// </summary>
        IxviVex.SMS.Alert_Settings alertSettings;
        bool isMouseOver;
        /// <summary>
        /// The explicit ISelectable members below forward to these public fields, so both ways of
        /// access see the same state.
        /// </summary>
        public bool isSelected;
        public bool Edited = false;
        /// <summary>
        /// Set only by the lead-time leave handler.
        /// </summary>
        public bool Valid = false;

        //I created these events because I don't see a good way to test if the control is dirty otherwise
        //If anyone has a simpler way to do this hook me up.  It seems like there should be.
        void ctlAlert_FieldTrigger_TextChanged(object sender, EventArgs e)
        {
            // The chain stops at the first field that differs; only when every earlier field
            // matches does the SendTo comparison decide, which is the one path that can set Edited
            // back to false. For example, if only the template path changed, the template branch
            // sets Edited to true.
            bool hasActivityTypeChanged = (alertSettings.Activity_Types != cbActivityTypes.Text);
            if (hasActivityTypeChanged)
            {
                Edited = true;
            }
            else if (alertSettings.Get_LeadTimeString() != cbSendTime.Text)
            {
                Edited = true;
            }
            else if (alertSettings.SMS_Password != tbPassword.Text)
            {
                Edited = true;
            }
            else if ((alertSettings.SMS_Username != tbSMS_Username.Text))
            {
                Edited = true;
            }
            else if (alertSettings.Template != tbTemplate.Text)
            {
                Edited = true;
            }
            else if ((alertSettings.Users != cbUsers.Text))
            {
                Edited = true;
            }
            else if (alertSettings.User_Timezone != ((TimeZoneInfo)cbUserTimezone.SelectedItem).Id)
            {
                // Requires a TimeZoneInfo to be selected; with no selection, reading Id throws.
                Edited = true;
            }
            else if (alertSettings.Task_StartTime != dtSend_Time.Text)
            {
                Edited = true;
            }
            else if (alertSettings.Task_EndTime != dtSendEnd_Time.Text)
            {
                Edited = true;
            }
            else
            {
                Edited = (alertSettings.SendTo != cbSendTo.Text);
            }
        }

        public IxviVex.SMS.Alert_Settings AlertSettings
        {
            get
            {
                // Each read builds a fresh object, so changes to the returned settings never reach
                // the controls; the lead time is copied as raw text without validation.
                var settings = new IxviVex.SMS.Alert_Settings();
                settings.Template = tbTemplate.Text;
                settings.Lead_Time_String = cbSendTime.Text;
                // Falls back to an empty string when cbUsers was never created.
                settings.Users = cbUsers != null ? cbUsers.Text : string.Empty;
                settings.SMS_Username = tbSMS_Username.Text;
                settings.SMS_Password = tbPassword.Text;
                settings.Task_EndTime = dtSendEnd_Time.Text;
                settings.Task_StartTime = dtSend_Time.Text;
                settings.User_Timezone = ((TimeZoneInfo)cbUserTimezone.SelectedItem).Id;
                settings.SendTo = cbSendTo.Text;
                settings.Trigger_FieldNames = cbTriggerField.Text;
                return settings;
            }
        }

        bool AlertControls.ISelectable.isSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }

        bool AlertControls.ISelectable.Edited
        {
            get
            {
                return Edited;
            }
            set
            {
                Edited = value;
            }
        }

        bool AlertControls.ISelectable.Valid
        {
            get
            {
                return Valid;
            }
            set
            {
                Valid = value;
            }
        }

        void ctlAlert_FieldTrigger_MouseClick(object sender, MouseEventArgs e)
        {
            // Select_Control sets isSelected back to true, so after any click the control ends up
            // selected.
            isSelected = !isSelected;
            Select_Control();
        }

        public void Select_Control()
        {
            this.BackColor = Color.Gainsboro;
            isSelected = true;
            // Each child of the parent is cast to ISelectable, so every sibling must implement it
            // or the cast throws InvalidCastException; ReferenceEquals keeps this control from
            // unselecting itself.
            foreach (AlertControls.ISelectable c in this.Parent.Controls)
            {
                bool isOtherControl = !ReferenceEquals(c, this);
                if (isOtherControl && c.isSelected)
                {
                    c.Unselect_Control();
                }
            }
        }

        public void Unselect_Control()
        {
            // WhiteSmoke matches the initial BackColor set in InitializeComponent.
            this.BackColor = Color.WhiteSmoke;
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.isSelected = false;
        }

        void ctlAlert_FieldTrigger_MouseEnter(object sender, EventArgs e)
        {
            isMouseOver = true;
        }

        void ctlAlert_FieldTrigger_MouseLeave(object sender, EventArgs e)
        {
            isMouseOver = false;
        }

        void btnBrowse_Click(object sender, EventArgs e)
        {
            var json_file = new OpenFileDialog();
            json_file.Filter = "JSON Template files (*.json)|*.json";

            // The checks run in order, so a missing actClass or framework leaves the dialog on its
            // default directory.
            if (actClass != null && actClass.actfwk != null && actClass.actfwk.IsLoggedOn)
            {
                json_file.InitialDirectory = actClass.templatepath;
            }

            // The text changes only on OK; a cancel keeps the previous path.
            if (json_file.ShowDialog() == DialogResult.OK)
            {
                tbTemplate.Text = json_file.FileName;
            }
        }

        void cbSendTime_Leave(object sender, EventArgs e)
        {
            try
            {
                // Called only so a bad format throws; the parsed value is discarded. For example,
                // "0:15" parses, and the empty error string clears the icon.
                SMS.Alert_Settings.Get_LeadTime(cbSendTime.Text);
                erpSMS_Settings.SetError(cbSendTime, "");
                Valid = true;
            }
            catch
            {
                // Any exception from parsing, including for empty text, marks the field invalid.
                erpSMS_Settings.SetError(cbSendTime, "Invalid Lead Time format: {daysDigit}:{hoursDigit} ex: (0:15) to wait 15 minutes");
                Valid = false;
            }
        }

        string prevLeadTimeValue;

        void cbSendTime_Enter(object sender, EventArgs e)
        {
            // Records the lead-time text as it was when focus arrived.
            prevLeadTimeValue = cbSendTime.Text;
        }


        /// <summary>
        /// Owns the ErrorProvider created with it, which Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Dispose of all components held by the user control, plus the
        /// user control itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on the explicit dispose path, not during
            // finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// <remarks>Basically initialize this control to its default configuration.</remarks>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblField = new System.Windows.Forms.Label();
            this.lblWord_field_list = new System.Windows.Forms.Label();
            this.tbTemplate = new System.Windows.Forms.TextBox();
            this.lblSMS_lead_time = new System.Windows.Forms.Label();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblJsonTemplate = new System.Windows.Forms.Label();
            this.lblSMS_Usernmae = new System.Windows.Forms.Label();
            this.lblSMS_Password = new System.Windows.Forms.Label();
            this.tbSMS_Username = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.cbUserTimezone = new System.Windows.Forms.ComboBox();
            this.lblTimeZone = new System.Windows.Forms.Label();
            this.dtSendEnd_Time = new System.Windows.Forms.DateTimePicker();
            this.lblSend_Time = new System.Windows.Forms.Label();
            this.lblSend_End_time = new System.Windows.Forms.Label();
            this.dtSend_Time = new System.Windows.Forms.DateTimePicker();
            this.cbSendTime = new System.Windows.Forms.ComboBox();
            this.erpSMS_Settings = new System.Windows.Forms.ErrorProvider(this.components);
            this.cbSendTo = new System.Windows.Forms.ComboBox();
            this.lblSendTo = new System.Windows.Forms.Label();
            this.cbTriggerField = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)this.erpSMS_Settings).BeginInit();
            this.SuspendLayout();
            // 
            // lblField
            // 
            this.lblField.AutoSize = true;
            this.lblField.Location = new System.Drawing.Point(5, 8);
            this.lblField.Name = global::StringTable.StringTable.WBPbIhuf66(72488);
            this.lblField.Size = new System.Drawing.Size(69, 13);
            this.lblField.TabIndex = 1;
            this.lblField.Text = global::StringTable.StringTable.WBPbIhuf66(72504);
            this.lblField.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ctlAlert_FieldTrigger_MouseClick);
            this.lblField.MouseEnter += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseEnter);
            this.lblField.MouseLeave += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseLeave);
            // 
            // lblWord_field_list
            // 
            this.lblWord_field_list.AutoSize = true;
            this.lblWord_field_list.Location = new System.Drawing.Point(5, 127);
            this.lblWord_field_list.Name = "lblWord_field_list";
            this.lblWord_field_list.Size = new System.Drawing.Size(77, 13);
            this.lblWord_field_list.TabIndex = 2;
            this.lblWord_field_list.Text = "Word Template:";
            this.lblWord_field_list.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ctlAlert_FieldTrigger_MouseClick);
            this.lblWord_field_list.MouseEnter += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseEnter);
            this.lblWord_field_list.MouseLeave += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseLeave);
            // 
            // lblSMS_lead_time
            // 
            this.lblSMS_lead_time.AutoSize = true;
            this.lblSMS_lead_time.Location = new System.Drawing.Point(498, 8);
            this.lblSMS_lead_time.Name = "lblSMS_lead_time";
            this.lblSMS_lead_time.Size = new System.Drawing.Size(57, 13);
            this.lblSMS_lead_time.TabIndex = 5;
            this.lblSMS_lead_time.Text = "Lead Time:";
            this.lblSMS_lead_time.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ctlAlert_FieldTrigger_MouseClick);
            this.lblSMS_lead_time.MouseEnter += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseEnter);
            this.lblSMS_lead_time.MouseLeave += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseLeave);
            // 
            // tbSMS_Username
            // 
            this.tbSMS_Username.Location = new System.Drawing.Point(144, 100);
            this.tbSMS_Username.Name = "tbSMS_Username";
            this.tbSMS_Username.Size = new System.Drawing.Size(159, 20);
            this.tbSMS_Username.TabIndex = 7;
            // 
            // lblSend_Time
            // 
            this.lblSend_Time.AutoSize = true;
            this.lblSend_Time.Location = new System.Drawing.Point(566, 57);
            this.lblSend_Time.Name = "lblSend_Time";
            this.lblSend_Time.Size = new System.Drawing.Size(25, 13);
            this.lblSend_Time.TabIndex = 20;
            this.lblSend_Time.Text = "End";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Image = global::IxviVex.Properties.Resources.OpenFile;
            this.btnBrowse.Location = new System.Drawing.Point(641, 123);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(30, 21);
            this.btnBrowse.TabIndex = 9;
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            this.btnBrowse.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ctlAlert_FieldTrigger_MouseClick);
            this.btnBrowse.MouseEnter += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseEnter);
            this.btnBrowse.MouseLeave += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseLeave);
            // 
            // lblSMS_Usernmae
            // 
            this.lblSMS_Usernmae.AutoSize = true;
            this.lblSMS_Usernmae.Location = new System.Drawing.Point(5, 104);
            this.lblSMS_Usernmae.Name = "lblSMS_Usernmae";
            this.lblSMS_Usernmae.Size = new System.Drawing.Size(130, 13);
            this.lblSMS_Usernmae.TabIndex = 12;
            this.lblSMS_Usernmae.Text = "Username";
            // 
            // lblJsonTemplate
            // 
            this.lblJsonTemplate.AutoSize = true;
            this.lblJsonTemplate.Location = new System.Drawing.Point(5, 31);
            this.lblJsonTemplate.Name = "lblJsonTemplate";
            this.lblJsonTemplate.Size = new System.Drawing.Size(56, 13);
            this.lblJsonTemplate.TabIndex = 9;
            this.lblJsonTemplate.Text = "Template";
            this.lblJsonTemplate.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ctlAlert_FieldTrigger_MouseClick);
            this.lblJsonTemplate.MouseEnter += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseEnter);
            this.lblJsonTemplate.MouseLeave += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseLeave);
            // 
            // tbTemplate
            // 
            this.tbTemplate.Location = new System.Drawing.Point(98, 123);
            this.tbTemplate.Name = "tbTemplate";
            this.tbTemplate.Size = new System.Drawing.Size(534, 20);
            this.tbTemplate.TabIndex = 9;
            this.tbTemplate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ctlAlert_FieldTrigger_MouseClick);
            this.tbTemplate.MouseEnter += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseEnter);
            this.tbTemplate.MouseLeave += new System.EventHandler(this.ctlAlert_FieldTrigger_MouseLeave);
            // 
            // lblSMS_Password
            // 
            this.lblSMS_Password.AutoSize = true;
            this.lblSMS_Password.Location = new System.Drawing.Point(309, 104);
            this.lblSMS_Password.Name = "lblSMS_Password";
            this.lblSMS_Password.Size = new System.Drawing.Size(53, 13);
            this.lblSMS_Password.TabIndex = 13;
            this.lblSMS_Password.Text = "Password";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(397, 100);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(159, 20);
            this.tbPassword.TabIndex = 8;
            // 
            // cbUserTimezone
            // 
            this.cbUserTimezone.FormattingEnabled = true;
            this.cbUserTimezone.Location = new System.Drawing.Point(90, 76);
            this.cbUserTimezone.Name = "cbUserTimezone";
            this.cbUserTimezone.Size = new System.Drawing.Size(578, 21);
            this.cbUserTimezone.TabIndex = 6;
            // 
            // lblTimeZone
            // 
            this.lblTimeZone.AutoSize = true;
            this.lblTimeZone.Location = new System.Drawing.Point(5, 80);
            this.lblTimeZone.Name = "lblTimeZone";
            this.lblTimeZone.Size = new System.Drawing.Size(82, 13);
            this.lblTimeZone.TabIndex = 17;
            this.lblTimeZone.Text = "Users Timezone";
            // 
            // dtSendEnd_Time
            // 
            this.dtSendEnd_Time.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtSendEnd_Time.Location = new System.Drawing.Point(597, 53);
            this.dtSendEnd_Time.Name = "dtSendEnd_Time";
            this.dtSendEnd_Time.ShowUpDown = true;
            this.dtSendEnd_Time.Size = new System.Drawing.Size(71, 20);
            this.dtSendEnd_Time.TabIndex = 5;
            this.dtSendEnd_Time.CustomFormat = "h:mm:ss tt";
            this.dtSendEnd_Time.Value = new System.DateTime(2015, 9, 24, 17, 0, 0, 0);
            // 
            // lblSend_End_time
            // 
            this.lblSend_End_time.AutoSize = true;
            this.lblSend_End_time.Location = new System.Drawing.Point(370, 57);
            this.lblSend_End_time.Name = "lblSend_End_time";
            this.lblSend_End_time.Size = new System.Drawing.Size(104, 13);
            this.lblSend_End_time.TabIndex = 19;
            this.lblSend_End_time.Text = "Notify_daysDigit";
            // 
            // dtSend_Time
            // 
            this.dtSend_Time.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtSend_Time.Location = new System.Drawing.Point(489, 53);
            this.dtSend_Time.Name = "dtSend_Time";
            this.dtSend_Time.ShowUpDown = true;
            this.dtSend_Time.Size = new System.Drawing.Size(71, 20);
            this.dtSend_Time.TabIndex = 4;
            this.dtSend_Time.CustomFormat = "h:mm:ss tt";
            this.dtSend_Time.Value = new System.DateTime(2015, 9, 24, 8, 0, 0, 0);
            // 
            // cbSendTime
            // 
            this.cbSendTime.FormattingEnabled = true;
            this.cbSendTime.Items.AddRange(new object[] {
            "5:0",
            "3:1",
            "2:4",
            "0:15",
            "0:30",
            "1:0",
            "",
            "",
            ""});
            this.cbSendTime.Location = new System.Drawing.Point(561, 4);
            this.cbSendTime.Name = "cbSendTime";
            this.cbSendTime.Size = new System.Drawing.Size(107, 21);
            this.cbSendTime.TabIndex = 1;
            this.cbSendTime.Enter += new System.EventHandler(this.cbSendTime_Enter);
            this.cbSendTime.Leave += new System.EventHandler(this.cbSendTime_Leave);
            // 
            // erpSMS_Settings
            // 
            this.erpSMS_Settings.ContainerControl = this;
            // 
            // cbSendTo
            // 
            this.cbSendTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSendTo.FormattingEnabled = true;
            this.cbSendTo.Items.AddRange(new object[] {
            "Address",
            "AdditionalInfo",
            "UserFieldFlag"});
            this.cbSendTo.Location = new System.Drawing.Point(90, 52);
            this.cbSendTo.Name = "cbSendTo";
            this.cbSendTo.Size = new System.Drawing.Size(272, 21);
            this.cbSendTo.TabIndex = 3;
            // 
            // lblSendTo
            // 
            this.lblSendTo.AutoSize = true;
            this.lblSendTo.Location = new System.Drawing.Point(5, 55);
            this.lblSendTo.Name = "lblSendTo";
            this.lblSendTo.Size = new System.Drawing.Size(48, 13);
            this.lblSendTo.TabIndex = 22;
            this.lblSendTo.Text = "Send To";
            // 
            // cbTriggerField
            // 
            this.cbTriggerField.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTriggerField.FormattingEnabled = true;
            this.cbTriggerField.Items.AddRange(new object[] {
            "All",
            "None",
            "One Selected"});
            this.cbTriggerField.Location = new System.Drawing.Point(90, 4);
            this.cbTriggerField.Name = "cbActivity_Type";
            this.cbTriggerField.Size = new System.Drawing.Size(402, 21);
            this.cbTriggerField.TabIndex = 23;
            // 
            // ctlAlert_FieldTrigger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.cbTriggerField);
            this.Controls.Add(this.cbSendTo);
            this.Controls.Add(this.lblSendTo);
            this.Controls.Add(this.cbSendTime);
            this.Controls.Add(this.dtSendEnd_Time);
            this.Controls.Add(this.lblSend_Time);
            this.Controls.Add(this.lblSend_End_time);
            this.Controls.Add(this.dtSend_Time);
            this.Controls.Add(this.lblTimeZone);
            this.Controls.Add(this.cbUserTimezone);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.tbSMS_Username);
            this.Controls.Add(this.lblSMS_Password);
            this.Controls.Add(this.lblSMS_Usernmae);
            this.Controls.Add(this.lblJsonTemplate);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lblSMS_lead_time);
            this.Controls.Add(this.tbTemplate);
            this.Controls.Add(this.lblWord_field_list);
            this.Controls.Add(this.lblField);
            this.Name = "ctlAlert_FieldTrigger";
            this.Size = new System.Drawing.Size(692, 148);
            this.MouseDown += new MouseEventHandler(ctlAlert_FieldTrigger_MouseClick);
            this.MouseEnter += new System.EventHandler(ctlAlert_FieldTrigger_MouseEnter);
            this.MouseLeave += new System.EventHandler(ctlAlert_FieldTrigger_MouseLeave);
            ((System.ComponentModel.ISupportInitialize)this.erpSMS_Settings).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lblField;
        private System.Windows.Forms.Label lblWord_field_list;
        private System.Windows.Forms.TextBox tbTemplate;
        private System.Windows.Forms.Label lblSMS_lead_time;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblJsonTemplate;
        private System.Windows.Forms.Label lblSMS_Usernmae;
        private System.Windows.Forms.Label lblSMS_Password;
        private System.Windows.Forms.TextBox tbSMS_Username;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.ComboBox cbUserTimezone;
        private System.Windows.Forms.Label lblTimeZone;
        private System.Windows.Forms.DateTimePicker dtSendEnd_Time;
        private System.Windows.Forms.Label lblSend_Time;
        private System.Windows.Forms.Label lblSend_End_time;
        private System.Windows.Forms.DateTimePicker dtSend_Time;
        /// <summary>
        /// AlertSettings guards this field against null before reading it.
        /// </summary>
        private Act.Shared.Windows.Forms.CheckedComboBox cbUsers;
        private Act.Shared.Windows.Forms.CheckedComboBox cbActivityTypes;
        /// <summary>
        /// The box is editable, so any string can be typed, which is why the leave handler checks
        /// it.
        /// </summary>
        private System.Windows.Forms.ComboBox cbSendTime;
        private System.Windows.Forms.ErrorProvider erpSMS_Settings;
        /// <summary>
        /// DropDownList style limits Text to one of the three listed items, or empty when nothing
        /// is chosen.
        /// </summary>
        private System.Windows.Forms.ComboBox cbSendTo;
        private System.Windows.Forms.Label lblSendTo;
        /// <summary>
        /// Its Text becomes Trigger_FieldNames in AlertSettings and is limited to its three items,
        /// or empty when nothing is chosen.
        /// </summary>
        private System.Windows.Forms.ComboBox cbTriggerField;
    }
}
