// The missing constructors of the alert panels of 003's settings form (IxviVex/ctlAlert.cs, ctlAlert_FieldTrigger.cs,
// ctlAlert_AnniversaryTrigger.cs), which the form calls with the framework class and the alert to show: each lays
// out its controls, fills the user, activity type and time zone lists from the database, shows the alert, and
// watches its controls for edits. The field-trigger panel's user box and the anniversary panel's user and activity
// type boxes are declared but created nowhere; they are made here beside the other controls, as ctlAlert makes its own.
using System;
using System.Linq;
using System.Windows.Forms;
using Act.Shared.Windows.Forms;
using IxviVex.SMS;

namespace IxviVex
{
    internal static class AlertPanel
    {
        /// <summary>The Act! users (by logon), the activity types and the time zones (the local one among them), in the given boxes.</summary>
        public static void Fill(ActClass2 actClass, CheckedComboBox users, CheckedComboBox activityTypes, ComboBox timeZones)
        {
            foreach (var user in actClass.actfwk.Users.Users) users.Items.Add(user.UserLogOn, false);
            if (activityTypes != null)
                foreach (var type in actClass.actfwk.Activities.GetActivityTypes()) activityTypes.Items.Add(type.Name, false);
            // The local zone is listed too where the system's list lacks it (a machine set to Etc/UTC).
            var zones = TimeZoneInfo.GetSystemTimeZones().ToList();
            if (!zones.Any(z => z.Id == TimeZoneInfo.Local.Id)) zones.Insert(0, TimeZoneInfo.Local);
            timeZones.Items.AddRange(zones.Cast<object>().ToArray());
        }

        /// <summary>Shows the alert's time zone (else the local one), users and activity types (checked).</summary>
        public static void Show(Alert_Settings alert, CheckedComboBox users, CheckedComboBox activityTypes, ComboBox timeZones)
        {
            Check(users, alert.Users);
            if (activityTypes != null) Check(activityTypes, alert.Activity_Types);
            string zone = string.IsNullOrEmpty(alert.User_Timezone) ? TimeZoneInfo.Local.Id : alert.User_Timezone;
            var zones = timeZones.Items.Cast<TimeZoneInfo>().ToList();
            int index = zones.FindIndex(z => z.Id == zone);
            if (index < 0) index = zones.FindIndex(z => z.Id == TimeZoneInfo.Local.Id);
            timeZones.SelectedIndex = index;
        }

        private static void Check(CheckedComboBox box, string text)
        {
            string[] names = (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();
            object[] items = box.Items.Cast<object>().ToArray();
            box.Items.Clear();
            foreach (object item in items) box.Items.Add(item, names.Contains(Convert.ToString(item)));
            box.Text = text ?? "";
        }

        /// <summary>A time given as text ("8:00 AM"); a text that is no time leaves the picker as it is.</summary>
        public static void SetTime(DateTimePicker picker, string text)
        {
            DateTime time;
            if (DateTime.TryParse(text, out time)) picker.Value = DateTime.Today + time.TimeOfDay;
        }

        /// <summary>Runs <paramref name="changed"/> when any text, choice or check of the panel changes.</summary>
        public static void Watch(Control panel, EventHandler changed)
        {
            foreach (Control c in panel.Controls)
            {
                c.TextChanged += changed;
                if (c is ComboBox) ((ComboBox)c).SelectedIndexChanged += changed;
                if (c is CheckBox) ((CheckBox)c).CheckedChanged += changed;
                if (c is DateTimePicker) ((DateTimePicker)c).ValueChanged += changed;
                if (c is CheckedComboBox) ((CheckedComboBox)c).ComboBoxClosed += changed;
            }
        }

        public static CheckedComboBox NewCheckedCombo(Control panel, string name, int x, int y, int width, int tabIndex)
        {
            CheckedComboBox box = new CheckedComboBox { Name = name, Location = new System.Drawing.Point(x, y), Size = new System.Drawing.Size(width, 21), TabIndex = tabIndex, BorderStyle = BorderStyle.None };
            panel.Controls.Add(box);
            return box;
        }
    }

    public partial class ctlAlert
    {
        public ctlAlert(ActClass2 _ActClass2, Alert_Settings _Settings)
        {
            ribbon = _ActClass2;
            Old_Settings = _Settings;
            Initialize_Components();
            Initialize_Checked_Combos();
            AlertPanel.Fill(ribbon, Users, Activity_Types, UserTimeZone);
            AlertPanel.Show(_Settings, Users, Activity_Types, UserTimeZone);
            Template.Text = _Settings.Template;
            Lead_Time.Text = _Settings.Get_LeadTimeString();
            SMS_Username.Text = _Settings.SMS_Username;
            SMS_Password.Text = _Settings.SMS_Password;
            AlertPanel.SetTime(Task_StartTime, _Settings.Task_StartTime);
            AlertPanel.SetTime(Task_EndTime, _Settings.Task_EndTime);
            if (SendTo.Items.Contains(_Settings.SendTo ?? "")) SendTo.Text = _Settings.SendTo;
            IncludeTimeless.Checked = _Settings.IncludeTimeless;
            IncludeRecurring.Checked = _Settings.IncludeRecurring;
            Validate_LeadTime(Lead_Time, EventArgs.Empty);
            AlertPanel.Watch(this, Check_Edited);
        }
    }

    public partial class ctlAlert_FieldTrigger
    {
        public ctlAlert_FieldTrigger(ActClass2 _ActClass2, Alert_Settings _Settings)
        {
            actClass = _ActClass2;
            alertSettings = _Settings;
            InitializeComponent();
            cbUsers = AlertPanel.NewCheckedCombo(this, "cbUsers", 90, 28, 402, 1);
            AlertPanel.Fill(actClass, cbUsers, null, cbUserTimezone);
            AlertPanel.Show(_Settings, cbUsers, null, cbUserTimezone);
            tbTemplate.Text = _Settings.Template;
            cbSendTime.Text = _Settings.Get_LeadTimeString();
            tbSMS_Username.Text = _Settings.SMS_Username;
            tbPassword.Text = _Settings.SMS_Password;
            AlertPanel.SetTime(dtSend_Time, _Settings.Task_StartTime);
            AlertPanel.SetTime(dtSendEnd_Time, _Settings.Task_EndTime);
            if (cbSendTo.Items.Contains(_Settings.SendTo ?? "")) cbSendTo.Text = _Settings.SendTo;
            if (!string.IsNullOrEmpty(_Settings.Trigger_FieldNames)) cbTriggerField.Text = _Settings.Trigger_FieldNames;
            else if (cbTriggerField.Items.Count > 0) cbTriggerField.SelectedIndex = 0;
            cbSendTime_Leave(cbSendTime, EventArgs.Empty);
            AlertPanel.Watch(this, ctlAlert_FieldTrigger_TextChanged);
        }
    }

    public partial class ctlAlert_AnniversaryTrigger
    {
        public ctlAlert_AnniversaryTrigger(ActClass2 _ActClass2, Alert_Settings _Settings) : this()
        {
            Main_Object = _ActClass2;
            _Original_AlertSettings = _Settings;
            ckbUsers = AlertPanel.NewCheckedCombo(this, "ckbUsers", 90, 28, 402, 2);
            ckbActivityTypes = AlertPanel.NewCheckedCombo(this, "ckbActivityTypes", 500, 4, 180, 3);
            ckbActivityTypes.Visible = false;
            AlertPanel.Fill(Main_Object, ckbUsers, ckbActivityTypes, cboTimeZone);
            AlertPanel.Show(_Settings, ckbUsers, ckbActivityTypes, cboTimeZone);
            txtTemplateFile.Text = _Settings.Template;
            txtUser.Text = _Settings.SMS_Username;
            txtPassword.Text = _Settings.SMS_Password;
            AlertPanel.SetTime(dpStartTime, _Settings.Task_StartTime);
            AlertPanel.SetTime(dpEndTime, _Settings.Task_EndTime);
            if (!string.IsNullOrEmpty(_Settings.Trigger_FieldNames)) cboModDate.Text = _Settings.Trigger_FieldNames;
            else if (cboModDate.Items.Count > 0) cboModDate.SelectedIndex = 0;
            cboTrigger_Offset.Text = _Settings.Anniversary;
            cboTrigger_Offset_Leave(cboTrigger_Offset, EventArgs.Empty);
            AlertPanel.Watch(this, Any_Control_Changed);
        }
    }
}
