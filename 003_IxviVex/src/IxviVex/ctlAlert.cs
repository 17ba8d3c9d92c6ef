/*
 * Builds one alert-settings panel. Initialize_Components lays out the fixed controls and must run
 * before Initialize_Checked_Combos, which adds the two checked combo boxes and picks the first
 * SendTo entry. The AlertSettings getter reads every input back into a new
 * IxviVex.SMS.Alert_Settings. Check_Edited compares those same inputs against Old_Settings to set
 * Edited, and Validate_LeadTime sets Valid when Lead_Time loses focus. Clicking the panel
 * background, most labels, the template box or the browse button selects this panel and deselects
 * any selected sibling, and every sibling must implement ISelectable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlertControls;
namespace IxviVex
{
    public partial class ctlAlert : UserControl, ISelectable
    {
        /// <summary>
        /// Selection flag. Select_Control, Unselect_Control and Advance_Selected write it, and
        /// sibling panels read it through ISelectable in their own Select_Control.
        /// </summary>
        public bool isSelected = false;
        /// <summary>
        /// Written only by Check_Edited. It is true once any input differs from Old_Settings.
        /// </summary>
        public bool Edited = false;
        /// <summary>
        /// Written only by Validate_LeadTime, so it reflects the lead time text alone. It stays
        /// false until Lead_Time first loses focus.
        /// </summary>
        public bool Valid = false;
        /// <summary>
        /// Created in Initialize_Checked_Combos, not Initialize_Components. Their Text is what
        /// AlertSettings stores and what Check_Edited compares.
        /// </summary>
        Act.Shared.Windows.Forms.CheckedComboBox Users;
        Act.Shared.Windows.Forms.CheckedComboBox Activity_Types;

        /// <summary>
        /// Used only by the template browse dialog to choose its starting folder. When it is null,
        /// the dialog opens at its default folder.
        /// </summary>
        ActClass2 ribbon;
        /// <summary>
        /// Settings as loaded. They are the baseline for Check_Edited and the source of
        /// Lead_Time_Cutoff, and Check_Edited reads them without a null check.
        /// </summary>
        IxviVex.SMS.Alert_Settings Old_Settings;

        /// <summary>
        /// Set to true by Unlock_Select and to false by Lock_Select, from the MouseEnter and
        /// MouseLeave of the panel and its hooked children.
        /// </summary>
        bool Mouse_Inside;
        /// <summary>
        /// Lead_Time text as it stood when the box gained focus, captured by Lead_Time_Enter.
        /// </summary>
        string Lead_Time_Raw_String;

        System.ComponentModel.IContainer components;
        Label Old_Title_Label;
        Label Tmeplate_Label;
        TextBox Template;
        Label Lead_Time_Label;
        Button Browse_Template;
        Label Old_Logon_Timezone_Label;
        Label SMS_Username_Label;
        Label SMS_Password_Label;
        TextBox SMS_Username;
        TextBox SMS_Password;
        ComboBox UserTimeZone;
        Label UserTimeZone_Label;
        DateTimePicker Task_EndTime;
        Label Lead_Time_Text;
        Label Task_EndTime_Label;
        DateTimePicker Task_StartTime;
        ComboBox Lead_Time;
        /// <summary>
        /// Created with components as its container, so Dispose releases it. It shows the lead time
        /// error icon beside Lead_Time.
        /// </summary>
        ErrorProvider blErrorProvider;
        ComboBox SendTo;
        Label SendTo_Title_Label;
        CheckBox IncludeTimeless;
        Label Task_StartTime_Label;
        CheckBox IncludeRecurring;

        /// <summary>
        /// The explicit ISelectable members forward to the public fields of the same names, so
        /// callers through the interface and direct callers share one state.
        /// </summary>
        bool ISelectable.isSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }
        bool ISelectable.Edited
        {
            get { return Edited; }
            set { Edited = value; }
        }
        bool ISelectable.Valid
        {
            get { return Valid; }
            set { Valid = value; }
        }
        /// <summary>
        /// Builds a fresh settings object on each read, so changes made to the returned object
        /// never flow back into the controls.
        /// </summary>
        public IxviVex.SMS.Alert_Settings AlertSettings
        {
            get
            {
                //Create an alert
                IxviVex.SMS.Alert_Settings VS = new IxviVex.SMS.Alert_Settings();

                VS.Activity_Types = Activity_Types.Text;

                VS.Template = Template.Text;
                // Get_LeadTime runs without a guard, so if it throws for the text, as
                // Validate_LeadTime expects it may, the exception leaves this getter. The raw text
                // is stored beside the parsed number.
                VS.Lead_Time = IxviVex.SMS.Alert_Settings.Get_LeadTime((string)Lead_Time.Text);
                VS.Lead_Time_String = Lead_Time.Text;

                VS.Users = Users.Text;
                VS.SMS_Username = SMS_Username.Text;
                // PasswordChar only masks the box on screen; Text holds the typed value, and that
                // value is what gets stored.
                VS.SMS_Password = (string)SMS_Password.Text;

                // Both pickers use the h:mm tt custom format, so Text is a time of day such as
                // 5:00 PM.
                VS.Task_EndTime = Task_EndTime.Text;
                VS.Task_StartTime = Task_StartTime.Text;

                // A TimeZoneInfo must be selected. With no selection the cast gives null, and
                // reading Id then throws.
                VS.User_Timezone = ((TimeZoneInfo)UserTimeZone.SelectedItem).Id;
                VS.SendTo = SendTo.Text;

                // IncludeRecurring is hidden but still copied, so it stores whatever Checked state
                // the code has given it.
                VS.IncludeTimeless = IncludeTimeless.Checked;
                VS.IncludeRecurring = IncludeRecurring.Checked;

                // The panel has no input for the cutoff. The value is carried over from
                // Old_Settings, or is null when no settings were loaded.
                VS.Lead_Time_Cutoff = Old_Settings?.Lead_Time_Cutoff;

                return VS;
            }
        }

        /// <summary>
        /// Must run after Initialize_Components, because SendTo has to exist and hold its three
        /// items before index 0, "Contacts ~", can be chosen.
        /// </summary>
        void Initialize_Checked_Combos()
        {
            SendTo.SelectedIndex = 0;

            Users = new Act.Shared.Windows.Forms.CheckedComboBox();
            Activity_Types = new Act.Shared.Windows.Forms.CheckedComboBox();

            //
            // Users
            //
            #region Users
            Users.Anchor = ((AnchorStyles.Top | AnchorStyles.Left
            | AnchorStyles.Right));
            Users.BorderStyle = BorderStyle.None;
            // Users sits on the second row beside the Msg Destination label, and Activity_Types
            // sits on the first row beside Activity Type. TabIndex 0 and 2 put Users before
            // Lead_Time (1) and Activity_Types after it.
            Users.Location = new System.Drawing.Point(124, 28);
            Users.Name = "Users";
            Users.Size = new System.Drawing.Size(335, 21);
            Users.TabIndex = 0;
            #endregion

            //
            // Activity_Types
            //
            #region Activity_Types
            Activity_Types.Anchor = ((AnchorStyles.Top | AnchorStyles.Left
            | AnchorStyles.Right));
            Activity_Types.BorderStyle = BorderStyle.None;
            Activity_Types.Location = new System.Drawing.Point(124, 4);
            Activity_Types.Name = "Activity_Types";
            Activity_Types.Size = new System.Drawing.Size(335, 21);
            Activity_Types.TabIndex = 2;
            #endregion

            // Neither combo gets mouse handlers, so clicking them does not select the panel.
            this.Controls.Add(Activity_Types);
            this.Controls.Add(Users);
        }

        /// <summary>
        /// Checks the twelve inputs in a fixed order and stops at the first that differs from
        /// Old_Settings, setting Edited. Edited is reset to false only when all twelve match. Lead
        /// time is compared as text through Get_LeadTimeString, so the result depends on that
        /// method producing the same spelling as the combo text. Old_Settings must be set.
        /// </summary>
        void Check_Edited(object sender, EventArgs e)
        {
            if (Old_Settings.Activity_Types != Activity_Types.Text)
                Edited = true;
            else if (Old_Settings.Get_LeadTimeString() != Lead_Time.Text)
                Edited = true;
            else if (Old_Settings.SMS_Password != SMS_Password.Text)
                Edited = true;
            else if (Old_Settings.SMS_Username != SMS_Username.Text)
                Edited = true;
            else if (Old_Settings.Template != Template.Text)
                Edited = true;
            else if (Old_Settings.Users != Users.Text)
                Edited = true;
            else if (Old_Settings.User_Timezone != ((TimeZoneInfo)UserTimeZone.SelectedItem).Id)
                Edited = true;
            else if (Old_Settings.Task_StartTime != Task_StartTime.Text)
                Edited = true;
            else if (Old_Settings.Task_EndTime != Task_EndTime.Text)
                Edited = true;
            else if (Old_Settings.SendTo != SendTo.Text)
                Edited = true;
            else if (Old_Settings.IncludeTimeless != IncludeTimeless.Checked)
                Edited = true;
            else if (Old_Settings.IncludeRecurring != IncludeRecurring.Checked)
                Edited = true;
            else
                Edited = false;
        }

        /// <summary>
        /// Highlights this panel and clears the selection of every other selected sibling. The
        /// foreach casts each control in Parent.Controls to ISelectable, so Parent must be set, and
        /// a sibling that does not implement the interface throws InvalidCastException.
        /// </summary>
        public void Select_Control()
        {
            this.BackColor = Color.Gainsboro;
            isSelected = true;

            // Only siblings already flagged are cleared; the others keep their current look.
            foreach (ISelectable Config in this.Parent.Controls)
                if (Config != this && Config.isSelected)
                    Config.Unselect_Control();
        }

        /// <summary>
        /// Restores the unselected colour and border on this panel only and leaves the other panels
        /// untouched.
        /// </summary>
        public void Unselect_Control()
        {
            this.BackColor = Color.WhiteSmoke;
            this.BorderStyle = BorderStyle.None;
            isSelected = false;
        }

        /// <summary>
        /// Lets the user pick an XML file and writes its full path into Template. Cancelling the
        /// dialog leaves Template unchanged.
        /// </summary>
        private void Verify_Query_File_Location(object sender, EventArgs e)
        {
            OpenFileDialog FD = new OpenFileDialog();

            FD.Filter = "W2W_Queries (*.xml)|*.xml";

            // The template folder is used only when the ribbon, its actfwk and a logged-on session
            // are all present. Otherwise the dialog chooses its own start folder.
            if ((ribbon != null) && (ribbon.actfwk != null) && (ribbon.actfwk.IsLoggedOn))
                FD.InitialDirectory = ribbon.templatepath;

            bool Is_OK = FD.ShowDialog() == DialogResult.OK;

            if (Is_OK)
                Template.Text = FD.FileName;
        }

        /// <summary>
        /// Runs on the Leave event of Lead_Time and parses only to see whether Get_LeadTime throws.
        /// Success clears the error icon and sets Valid, while any exception shows the message and
        /// clears Valid. Valid therefore tracks only the most recent lead time check.
        /// </summary>
        private void Validate_LeadTime(object sender, EventArgs e)
        {
            try
            {
                int Value = IxviVex.SMS.Alert_Settings.Get_LeadTime(Lead_Time.Text);

                // Setting a blank message removes the icon from Lead_Time.
                blErrorProvider.SetError(Lead_Time, "");

                Valid = true;
            }
            catch
            {

                blErrorProvider.SetError(Lead_Time, "Lead time is not an expected W2W format.");
                Valid = false;
            }
        }

        /// <summary>
        /// Runs on the Enter event of Lead_Time and keeps the text as it stood before editing
        /// began.
        /// </summary>
        void Lead_Time_Enter(object sender, EventArgs e)
        {
            Lead_Time_Raw_String = (string)Lead_Time.Text;
        }

        /// <summary>
        /// components holds blErrorProvider, so disposing the container releases the error provider
        /// together with the panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every fixed child control, places it, wires its events and adds it to the panel.
        /// BeginInit and SuspendLayout are opened first and closed at the end, so layout runs once
        /// after all controls are configured.
        /// </summary>
        void Initialize_Components()
        {
            components = new System.ComponentModel.Container();
            Old_Title_Label = new Label();
            Tmeplate_Label = new Label();
            Template = new TextBox();
            Lead_Time_Label = new Label();
            Browse_Template = new Button();
            Old_Logon_Timezone_Label = new Label();
            SMS_Username_Label = new Label();
            SMS_Password_Label = new Label();
            SMS_Username = new TextBox();
            SMS_Password = new TextBox();
            UserTimeZone = new ComboBox();
            UserTimeZone_Label = new Label();
            Task_EndTime = new DateTimePicker();
            Lead_Time_Text = new Label();
            Task_EndTime_Label = new Label();
            Task_StartTime = new DateTimePicker();
            Lead_Time = new ComboBox();
            blErrorProvider = new ErrorProvider(components);
            SendTo = new ComboBox();
            SendTo_Title_Label = new Label();
            IncludeTimeless = new CheckBox();
            IncludeRecurring = new CheckBox();
            Task_StartTime_Label = new Label();
            ((System.ComponentModel.ISupportInitialize)(blErrorProvider)).BeginInit();
            this.SuspendLayout();

            //
            // Old_Title_Label
            //
            #region Old_Title_Label
            Old_Title_Label.AutoSize = true;
            Old_Title_Label.Location = new System.Drawing.Point(5, 8);
            Old_Title_Label.Name = "Old_Title_Label";
            Old_Title_Label.Size = new System.Drawing.Size(73, 13);
            Old_Title_Label.TabIndex = 1;
            Old_Title_Label.Text = "Activity Type";
            // The labels, Template, Browse_Template and the panel itself share the same three
            // handlers. A click selects the panel, and entering or leaving updates Mouse_Inside.
            Old_Title_Label.MouseClick += new System.Windows.Forms.MouseEventHandler(Advance_Selected);
            Old_Title_Label.MouseEnter += new System.EventHandler(Unlock_Select);
            Old_Title_Label.MouseLeave += new System.EventHandler(Lock_Select);
            #endregion
            //
            // Tmeplate_Label
            //
            #region Tmeplate_Label
            Tmeplate_Label.AutoSize = true;
            Tmeplate_Label.Location = new System.Drawing.Point(5, 127);
            Tmeplate_Label.Name = "Tmeplate_Label";
            Tmeplate_Label.Size = new System.Drawing.Size(77, 13);
            Tmeplate_Label.TabIndex = 2;
            Tmeplate_Label.Text = "Default Template";
            Tmeplate_Label.MouseClick += new System.Windows.Forms.MouseEventHandler(Advance_Selected);
            Tmeplate_Label.MouseEnter += new System.EventHandler(Unlock_Select);
            Tmeplate_Label.MouseLeave += new System.EventHandler(Lock_Select);
            #endregion
            //
            // Template
            //
            #region Template
            Template.Location = new System.Drawing.Point(98, 123);
            Template.Name = "Template";
            Template.Size = new System.Drawing.Size(534, 20);
            Template.TabIndex = 9;
            // Template selects on MouseDown rather than MouseClick, so the panel is selected as
            // soon as the mouse button goes down.
            Template.MouseDown += new System.Windows.Forms.MouseEventHandler(Advance_Selected);
            Template.MouseEnter += new System.EventHandler(Unlock_Select);
            Template.MouseLeave += new System.EventHandler(Lock_Select);
            #endregion
            //
            // Lead_Time_Label
            //
            #region Lead_Time_Label
            Lead_Time_Label.AutoSize = true;
            Lead_Time_Label.Location = new System.Drawing.Point(477, 8);
            Lead_Time_Label.Name = "Lead_Time_Label";
            Lead_Time_Label.Size = new System.Drawing.Size(57, 13);
            Lead_Time_Label.TabIndex = 5;
            Lead_Time_Label.Text = "Lead Time";
            Lead_Time_Label.MouseClick += new System.Windows.Forms.MouseEventHandler(Advance_Selected);
            Lead_Time_Label.MouseEnter += new System.EventHandler(Unlock_Select);
            Lead_Time_Label.MouseLeave += new System.EventHandler(Lock_Select);
            #endregion
            //
            // Browse_Template
            //
            #region Browse_Template
            Browse_Template.Image = Properties.Resources.OpenFile;
            Browse_Template.Location = new System.Drawing.Point(641, 123);
            Browse_Template.Name = "Browse_Template";
            Browse_Template.Size = new System.Drawing.Size(30, 21);
            Browse_Template.TabIndex = 9;
            Browse_Template.UseVisualStyleBackColor = true;
            // Click opens the file dialog, and MouseDown on the same button also selects the
            // panel, so a single click does both.
            Browse_Template.Click += new System.EventHandler(Verify_Query_File_Location);
            Browse_Template.MouseDown += new System.Windows.Forms.MouseEventHandler(Advance_Selected);
            Browse_Template.MouseEnter += new System.EventHandler(Unlock_Select);
            Browse_Template.MouseLeave += new System.EventHandler(Lock_Select);
            #endregion
            //
            // Old_Logon_Timezone_Label
            //
            #region Old_Logon_Timezone_Label
            Old_Logon_Timezone_Label.AutoSize = true;
            Old_Logon_Timezone_Label.Location = new System.Drawing.Point(5, 31);
            Old_Logon_Timezone_Label.Name = "Old_Logon_Timezone_Label";
            Old_Logon_Timezone_Label.Size = new System.Drawing.Size(56, 13);
            Old_Logon_Timezone_Label.TabIndex = 9;
            Old_Logon_Timezone_Label.Text = "Msg Destination";
            Old_Logon_Timezone_Label.MouseClick += new System.Windows.Forms.MouseEventHandler(Advance_Selected);
            Old_Logon_Timezone_Label.MouseEnter += new System.EventHandler(Unlock_Select);
            Old_Logon_Timezone_Label.MouseLeave += new System.EventHandler(Lock_Select);
            #endregion
            //
            // SMS_Username_Label
            //
            #region SMS_Username_Label
            SMS_Username_Label.AutoSize = true;
            // The SMS labels and boxes, the time zone box, the pickers, Lead_Time, SendTo and the
            // check boxes have no mouse handlers, so clicking them does not select the panel.
            SMS_Username_Label.Location = new System.Drawing.Point(5, 104);
            SMS_Username_Label.Name = "SMS_Username_Label";
            SMS_Username_Label.Size = new System.Drawing.Size(130, 13);
            SMS_Username_Label.TabIndex = 12;
            SMS_Username_Label.Text = "SMS Username";
            #endregion
            //
            // SMS_Password_Label
            //
            #region SMS_Password_Label
            SMS_Password_Label.AutoSize = true;
            SMS_Password_Label.Location = new System.Drawing.Point(309, 104);
            SMS_Password_Label.Name = "SMS_Password_Label";
            SMS_Password_Label.Size = new System.Drawing.Size(53, 13);
            SMS_Password_Label.TabIndex = 13;
            SMS_Password_Label.Text = "SMS Password";
            #endregion
            //
            // SMS_Username
            //
            #region SMS_Username
            SMS_Username.Location = new System.Drawing.Point(144, 100);
            SMS_Username.Name = "SMS_Username";
            SMS_Username.Size = new System.Drawing.Size(159, 20);
            SMS_Username.TabIndex = 7;
            #endregion
            //
            // Password
            //
            #region Password
            SMS_Password.Location = new System.Drawing.Point(397, 100);
            SMS_Password.Name = "Password";
            SMS_Password.PasswordChar = '*';
            SMS_Password.Size = new System.Drawing.Size(159, 20);
            SMS_Password.TabIndex = 8;
            #endregion
            //
            // UserTimeZone
            //
            #region UserTimeZone
            UserTimeZone.FormattingEnabled = true;
            UserTimeZone.Location = new System.Drawing.Point(90, 76);
            UserTimeZone.Name = "UserTimeZone";
            UserTimeZone.Size = new System.Drawing.Size(578, 21);
            UserTimeZone.TabIndex = 6;
            #endregion
            //
            // UserTimeZone_Label
            //
            #region UserTimeZone_Label
            UserTimeZone_Label.AutoSize = true;
            UserTimeZone_Label.Location = new System.Drawing.Point(5, 80);
            UserTimeZone_Label.Name = "UserTimeZone_Label";
            UserTimeZone_Label.Size = new System.Drawing.Size(82, 13);
            UserTimeZone_Label.TabIndex = 17;
            UserTimeZone_Label.Text = "Timezone";
            #endregion
            //
            // Task_EndTime
            //
            #region Task_EndTime
            Task_EndTime.CustomFormat = "h:mm tt";
            Task_EndTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            Task_EndTime.Location = new System.Drawing.Point(597, 53);
            Task_EndTime.Name = "Task_EndTime";
            Task_EndTime.ShowUpDown = true;
            Task_EndTime.Size = new System.Drawing.Size(71, 20);
            Task_EndTime.TabIndex = 5;
            Task_EndTime.Value = new System.DateTime(2015, 9, 24, 17, 0, 0, 0);
            #endregion
            //
            // Lead_Time_Text
            //
            #region Lead_Time_Text
            Lead_Time_Text.AutoSize = true;
            Lead_Time_Text.Location = new System.Drawing.Point(566, 57);
            Lead_Time_Text.Name = "Lead_Time_Text";
            Lead_Time_Text.Size = new System.Drawing.Size(25, 13);
            Lead_Time_Text.TabIndex = 20;
            Lead_Time_Text.Text = "Lead";
            #endregion
            //
            // Task_EndTime_Label
            //
            #region Task_EndTime_Label
            Task_EndTime_Label.AutoSize = true;
            Task_EndTime_Label.Location = new System.Drawing.Point(370, 57);
            Task_EndTime_Label.Name = "Task_EndTime_Label";
            Task_EndTime_Label.Size = new System.Drawing.Size(104, 13);
            Task_EndTime_Label.TabIndex = 19;
            Task_EndTime_Label.Text = "task due at or before ";
            #endregion
            //
            // Task_StartTime
            //
            #region Task_StartTime
            Task_StartTime.CustomFormat = "h:mm tt";
            Task_StartTime.Format = DateTimePickerFormat.Custom;
            Task_StartTime.Location = new System.Drawing.Point(489, 53);
            Task_StartTime.Name = "Task_StartTime";
            Task_StartTime.ShowUpDown = true;
            Task_StartTime.Size = new System.Drawing.Size(71, 20);
            Task_StartTime.TabIndex = 4;
            Task_StartTime.Value = new DateTime(2015, 9, 24, 8, 0, 0, 0);
            #endregion
            //
            // Lead_Time
            //
            #region Lead_Time
            Lead_Time.FormattingEnabled = true;
            // The list offers common choices but the box stays editable, so any typed text reaches
            // Validate_LeadTime and Get_LeadTime.
            String[] Lead_Items = new string[] { "1 Hours", "2 Hours", "12 Hours", "24 Hours", "2 Days", "3 Days", "4 Days", "5 Days", "6 Days", "7 Days", "30 Days", "30 Minutes", "15 Minutes", "5 Minutes", "", "", "" };
            Lead_Time.Items.AddRange(Lead_Items);
            Lead_Time.Location = new System.Drawing.Point(540, 4);
            Lead_Time.Name = "Lead_Time";
            Lead_Time.Size = new System.Drawing.Size(128, 21);
            Lead_Time.TabIndex = 1;
            // Enter saves the text before editing begins, and Leave validates the result.
            Lead_Time.Enter += new System.EventHandler(Lead_Time_Enter);
            Lead_Time.Leave += new System.EventHandler(Validate_LeadTime);
            #endregion
            //
            // blErrorProvider
            //
            blErrorProvider.ContainerControl = this;
            //
            // SendTo
            //
            #region SendTo
            SendTo.DropDownStyle = ComboBoxStyle.DropDownList;
            SendTo.FormattingEnabled = true;
            // The alert program sends to the activity's contacts when SendTo holds "~" (and
            // "Contact"), and to the organising user when it holds "User".
            SendTo.Items.AddRange(new object[] {
            "Contacts ~",
            "User",
            "User and Contacts ~"});
            SendTo.Location = new System.Drawing.Point(90, 52);
            SendTo.Name = "SendTo";
            SendTo.Size = new System.Drawing.Size(272, 21);
            SendTo.TabIndex = 3;
            #endregion
            //
            // SendTo_Title_Label
            //
            #region SendTo_Title_Label
            SendTo_Title_Label.AutoSize = true;
            SendTo_Title_Label.Location = new System.Drawing.Point(5, 55);
            SendTo_Title_Label.Name = "SendTo_Title_Label";
            SendTo_Title_Label.Size = new System.Drawing.Size(48, 13);
            SendTo_Title_Label.TabIndex = 22;
            SendTo_Title_Label.Text = "Send To";
            #endregion
            //
            // IncludeTimeless
            //
            #region IncludeTimeless
            IncludeTimeless.Location = new System.Drawing.Point(600, 29);
            IncludeTimeless.Name = "IncludeTimeless";
            IncludeTimeless.Size = new System.Drawing.Size(68, 17);
            IncludeTimeless.TabIndex = 23;
            IncludeTimeless.Text = "Include ToDos";
            IncludeTimeless.UseVisualStyleBackColor = true;
            #endregion
            //
            // IncludeRecurring
            //
            #region IncludeRecurring_Label
            IncludeRecurring.Location = new System.Drawing.Point(524, 29);
            IncludeRecurring.Name = "IncludeRecurring_Label";
            IncludeRecurring.Size = new System.Drawing.Size(72, 17);
            IncludeRecurring.TabIndex = 24;
            IncludeRecurring.Text = "Include Recurring";
            IncludeRecurring.UseVisualStyleBackColor = true;
            // Hidden from the user, yet AlertSettings and Check_Edited still read it.
            IncludeRecurring.Visible = false;
            #endregion
            //
            // Task_StartTime_Label
            //
            #region Task_StartTime_Label
            Task_StartTime_Label.AutoSize = true;
            Task_StartTime_Label.Location = new System.Drawing.Point(477, 31);
            Task_StartTime_Label.Name = "Task_StartTime_Label";
            Task_StartTime_Label.Size = new System.Drawing.Size(42, 13);
            Task_StartTime_Label.TabIndex = 25;
            Task_StartTime_Label.Text = "Start @ ";
            #endregion
            //
            // ctlAlert
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // AutoSize lets the panel grow beyond the Size set below when its children need more
            // room.
            this.AutoSize = true;
            this.BackColor = Color.WhiteSmoke;
            this.Controls.Add(Task_StartTime_Label);
            this.Controls.Add(IncludeRecurring);
            this.Controls.Add(IncludeTimeless);
            this.Controls.Add(SendTo);
            this.Controls.Add(SendTo_Title_Label);
            this.Controls.Add(Lead_Time);
            this.Controls.Add(Task_EndTime);
            this.Controls.Add(Lead_Time_Text);
            this.Controls.Add(Task_EndTime_Label);
            this.Controls.Add(Task_StartTime);
            this.Controls.Add(UserTimeZone_Label);
            this.Controls.Add(UserTimeZone);
            this.Controls.Add(SMS_Password);
            this.Controls.Add(SMS_Username);
            this.Controls.Add(SMS_Password_Label);
            this.Controls.Add(SMS_Username_Label);
            this.Controls.Add(Old_Logon_Timezone_Label);
            this.Controls.Add(Browse_Template);
            this.Controls.Add(Lead_Time_Label);
            this.Controls.Add(Template);
            this.Controls.Add(Tmeplate_Label);
            this.Controls.Add(Old_Title_Label);
            this.Name = "Alert";
            this.Size = new System.Drawing.Size(692, 148);
            // The panel background selects on MouseDown, just like Template and the browse button.
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(Advance_Selected);
            this.MouseEnter += new System.EventHandler(Unlock_Select);
            this.MouseLeave += new System.EventHandler(Lock_Select);

            ((System.ComponentModel.ISupportInitialize)(blErrorProvider)).EndInit();
            // ResumeLayout(false) skips an immediate layout pass, leaving it to the PerformLayout
            // call that follows.
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Keeps Mouse_Inside true while the pointer is over the panel or one of its hooked
        /// children.
        /// </summary>
        void Unlock_Select(object sender, EventArgs e)
        {
            Mouse_Inside = true;
        }
        void Lock_Select(object sender, EventArgs e)
        {
            Mouse_Inside = false;
        }
        /// <summary>
        /// Flips isSelected, but Select_Control then sets it to true, so every click leaves this
        /// panel selected and deselects any selected sibling; a second click does not unselect it.
        /// </summary>
        void Advance_Selected(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            isSelected = !isSelected;
            Select_Control();
        }
    }
}
