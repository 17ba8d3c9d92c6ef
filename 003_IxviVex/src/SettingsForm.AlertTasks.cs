/*
 * Loads alert settings from a file into the form's account, schedule and alert-panel controls. It
 * tracks whether the form differs from the saved settings, and checks this before the form closes.
 * It also finds, creates, deletes or reports on a Windows Task Scheduler task named by the text in
 * taskStatusBox, and starts an external process. The task handlers and RefreshTaskMenus all look
 * the task up by that box's current text, so UpdateTaskName changes which task they act on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AlertControls;

namespace CTJZ0pDIEK1NSVX5QP
{
internal partial class SettingsForm : Form
{
    /// <summary>
    /// AlertSettings is replaced before the try block, so a failure inside Load_Settings is not
    /// caught by the message box below. A failure while filling the controls shows the error and
    /// leaves the form partly filled, and the groups stay in their previous visibility.
    /// </summary>
    private void LoadSettings(string file)
    {
        AlertSettings = IxviVex.SMS.SMSAlerts_Settings.Load_Settings(file);

        try
        {
            ActUsernameBox.Text = AlertSettings.Act_Username;
            ActPasswordBox.Text = AlertSettings.Act_Password;

            taskStatusBox.Text = AlertSettings.Task_Name;
            mondayCheckBox.Checked = AlertSettings.Task_Monday;
            tuesdayCheckBox.Checked = AlertSettings.Task_Tuesday;
            wednesdayCheckBox.Checked = AlertSettings.Task_Wednesday;
            thursdayCheckBox.Checked = AlertSettings.Task_Thursday;
            fridayCheckBox.Checked = AlertSettings.Task_Friday;
            saturdayCheckBox.Checked = AlertSettings.Task_Saturday;
            sundayCheckBox.Checked = AlertSettings.Task_Sunday;
            startTimePicker.Text = AlertSettings.Task_StartTime;
            endTimePicker.Text = AlertSettings.Task_EndTime;
            // NumericUpDown.Value throws ArgumentOutOfRangeException when the stored frequency
            // lies outside the control's Minimum/Maximum, which sends control to the catch block.
            intervalUpDown.Value = (decimal)AlertSettings.Task_Frequency;

            // Clearing first keeps a second load from adding every alert panel again next to the
            // old ones.
            panelsFlow.Controls.Clear();

            foreach (IxviVex.SMS.Alert_Settings alert in AlertSettings.Alerts)
            {
                Control new_Alert;

                // Anniversary is checked first, so an alert that has both an anniversary and
                // trigger field names gets the anniversary control. An alert with neither gets the
                // plain ctlAlert.
                if (!string.IsNullOrWhiteSpace(alert.Anniversary))
                    new_Alert = new IxviVex.ctlAlert_AnniversaryTrigger(ActApp.Context, alert);
                else if (!string.IsNullOrWhiteSpace((string)GetTriggerFieldNames(alert)))
                    new_Alert = new IxviVex.ctlAlert_FieldTrigger(ActApp.Context, alert);
                else
                    new_Alert = new IxviVex.ctlAlert(ActApp.Context, alert);

                panelsFlow.Controls.Add(new_Alert);
            }

            // Reached only after every alert panel was built, so these groups become visible only
            // when loading succeeded.
            DatabaseGroup.Visible = activationGroup.Visible = actionPanel.Visible = true;

            DatabaseGroup.Text = string.Format(StringTable.StringTable.WBPbIhuf66(95540), AlertSettings.Act_DatabaseHost, AlertSettings.Act_DatabaseName);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, StringTable.StringTable.WBPbIhuf66(95590), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void UpdateTaskName()
    {
        // The task name is derived from the database name, so renaming or selecting a database
        // also changes which scheduled task the task handlers look up.
        taskStatusBox.Text = string.Format(StringTable.StringTable.WBPbIhuf66(95662), AlertSettings.Act_DatabaseName);
    }

    private void OnDatabaseNameChanged(object sender, EventArgs e)
    {
        UpdateTaskName();
    }

    private void OnDatabaseSelected(object sender, EventArgs e)
    {
        UpdateTaskName();
    }

    private void OnOpenFileClick(object sender, EventArgs e)
    {
        IxviVex.ActClass2.open_File_WithDefaultApplication(GetSmsDataDirectory());
    }

    private void OnCreateTaskClick(object sender, EventArgs e)
    {
        // Both create handlers pass the current task name; the only difference between them is the
        // boolean given to SetTaskEnabled.
        SetTaskEnabled(taskStatusBox.Text, false);
    }

    private void OnCreateAndRunTaskClick(object sender, EventArgs e)
    {
        SetTaskEnabled(taskStatusBox.Text, true);
    }

    private void OnLaunchAppClick(object sender, EventArgs e)
    {
        Process process = new Process();

        // The first candidate is an environment-variable path plus a fixed suffix. The fallback
        // below is used only if that file does not exist, and only the fallback sets a working
        // directory.
        process.StartInfo.FileName = Environment.GetEnvironmentVariable(StringTable.StringTable.WBPbIhuf66(95704)) + StringTable.StringTable.WBPbIhuf66(95720);

        if (!File.Exists(process.StartInfo.FileName))
        {
            process.StartInfo.FileName = Environment.GetEnvironmentVariable(StringTable.StringTable.WBPbIhuf66(95768)) + StringTable.StringTable.WBPbIhuf66(95784);
            process.StartInfo.Arguments = StringTable.StringTable.WBPbIhuf66(95814);
            process.StartInfo.WorkingDirectory = Environment.GetEnvironmentVariable(StringTable.StringTable.WBPbIhuf66(96062)) + Environment.GetEnvironmentVariable(StringTable.StringTable.WBPbIhuf66(96084));
        }
        else
            process.StartInfo.Arguments = StringTable.StringTable.WBPbIhuf66(96104);

        process.Start();
    }

    /// <summary>
    /// Returns the first selected panel, or null if none is selected. Every control in panelsFlow
    /// must implement ISelectable, because the foreach cast throws InvalidCastException otherwise.
    /// </summary>
    private ISelectable GetSelectedAlert()
    {
        ISelectable current_ctl = null;
        foreach (ISelectable tmp in panelsFlow.Controls)
        {
            if (tmp.isSelected)
            {
                current_ctl = tmp;
                break;
            }
        }

        return current_ctl;
    }

    /// <summary>
    /// Does nothing when no panel is selected. Otherwise it copies the listed fields from the
    /// selected alert into a new plain ctlAlert. Anniversary and trigger settings are not copied,
    /// so a copy of a trigger alert becomes a plain alert.
    /// </summary>
    private void OnAddAlertClick(object sender, EventArgs e)
    {
        ISelectable ctl = GetSelectedAlert();
        if (ctl == null)
            return;

        IxviVex.SMS.Alert_Settings focused_Settings = (IxviVex.SMS.Alert_Settings)GetAlertSettings(ctl);

        IxviVex.SMS.Alert_Settings settings = new IxviVex.SMS.Alert_Settings();
        SetActivityTypes(settings, GetActivityTypes(focused_Settings));
        settings.Lead_Time = focused_Settings.Lead_Time;
        settings.SMS_Password = focused_Settings.SMS_Password;
        settings.SMS_Username = focused_Settings.SMS_Username;
        settings.Template = focused_Settings.Template;
        settings.Users = focused_Settings.Users;
        settings.Task_EndTime = focused_Settings.Task_EndTime;
        settings.Task_StartTime = focused_Settings.Task_StartTime;
        settings.User_Timezone = focused_Settings.User_Timezone;

        IxviVex.ctlAlert new_Alert = new IxviVex.ctlAlert(ActApp.Context, settings);

        panelsFlow.Controls.Add(new_Alert);
    }

    /// <summary>
    /// Compares the schedule controls with currentSettings only while the hasPendingChanges flag is
    /// set. For example, an interval of 15 against a stored Task_Frequency of 15 counts as
    /// unchanged.
    /// </summary>
    bool HasScheduleChanges => hasPendingChanges && (endTimePicker.Text != currentSettings.Task_EndTime || startTimePicker.Text != currentSettings.Task_StartTime || wednesdayCheckBox.Checked != currentSettings.Task_Wednesday || (int)intervalUpDown.Value != currentSettings.Task_Frequency || fridayCheckBox.Checked != currentSettings.Task_Friday || mondayCheckBox.Checked != currentSettings.Task_Monday || tuesdayCheckBox.Checked != currentSettings.Task_Tuesday || saturdayCheckBox.Checked != currentSettings.Task_Saturday || sundayCheckBox.Checked != currentSettings.Task_Sunday || thursdayCheckBox.Checked != currentSettings.Task_Thursday);

    /// <summary>
    /// Checks in increasing cost: first the flag, then the schedule and account fields, then a walk
    /// over the panels for any alert marked Edited.
    /// </summary>
    bool HasPendingChanges
    {
        get
        {
            if (!hasPendingChanges)
                return false;

            if (HasScheduleChanges || ActUsernameBox.Text != currentSettings.Act_Username || ActPasswordBox.Text != currentSettings.Act_Password)
                return true;

            foreach (ISelectable alert in panelsFlow.Controls)
                if (alert.Edited)
                    return true;

            return false;
        }
    }

    private void OnFormClosingConfirm(object sender, FormClosingEventArgs e)
    {
        // The field check short-circuits before the property walks the panels.
        if (hasPendingChanges && HasPendingChanges)
        {
            // An invalid alert blocks closing outright, before the save prompt, so invalid
            // settings can't reach SaveSettings from here.
            foreach (ISelectable alert in panelsFlow.Controls)
                if (!alert.Valid)
                {
                    MessageBox.Show(StringTable.StringTable.WBPbIhuf66(96112), StringTable.StringTable.WBPbIhuf66(96200), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                    return;
                }

            var response = MessageBox.Show(StringTable.StringTable.WBPbIhuf66(96236), StringTable.StringTable.WBPbIhuf66(96386), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            switch (response)
            {
                // Yes closes only if the save succeeds. No closes without saving. Cancel keeps the
                // form open.
                case DialogResult.Yes:
                    if (!SaveSettings())
                        e.Cancel = true;
                    break;
                case DialogResult.No:
                    return;
                case DialogResult.Cancel:
                    e.Cancel = true;
                    return;
            }
        }
    }

    /// <summary>
    /// Looks the task up by the current name box text and disposes the service in finally. Unlike
    /// RefreshTaskMenus, it lets lookup exceptions propagate.
    /// </summary>
    bool TaskExists
    {
        get
        {
            Microsoft.Win32.TaskScheduler.TaskService ts = new Microsoft.Win32.TaskScheduler.TaskService();
            try
            {
                Microsoft.Win32.TaskScheduler.Task task = ts.GetTask(taskStatusBox.Text);
                return task != null;
            }
            finally
            {
                if (ts != null)
                    ts.Dispose();
            }
        }
    }

    /// <summary>
    /// A missing task, or a lookup that throws, disables all three items. A disabled task enables
    /// only helpMenuItem and exitMenuItem. Any other state enables fileMenuItem and exitMenuItem.
    /// </summary>
    private void RefreshTaskMenus(object sender, EventArgs e)
    {
        Microsoft.Win32.TaskScheduler.TaskService ts = new Microsoft.Win32.TaskScheduler.TaskService();
        try
        {
            Microsoft.Win32.TaskScheduler.Task task = null;
            // Lookup errors are swallowed so they are handled the same as a task that does not
            // exist.
            try { task = ts.GetTask(taskStatusBox.Text); }
            catch { }
            if (task != null)
            {
                exitMenuItem.Enabled = true;
                if (task.State == Microsoft.Win32.TaskScheduler.TaskState.Disabled)
                {
                    fileMenuItem.Enabled = false;
                    helpMenuItem.Enabled = true;
                }
                else if (task.State != Microsoft.Win32.TaskScheduler.TaskState.Disabled)
                {
                    fileMenuItem.Enabled = true;
                    helpMenuItem.Enabled = false;
                }
            }
            else
            {
                fileMenuItem.Enabled = false;
                helpMenuItem.Enabled = false;
                exitMenuItem.Enabled = false;
            }
        }
        finally
        {
            if (ts != null)
                ts.Dispose();
        }
    }

    /// <summary>
    /// Deletes only when the task exists and the user confirms with OK. Any exception is swallowed
    /// silently, so the button text changes only after a delete that succeeds.
    /// </summary>
    private void OnDeleteTaskClick(object sender, EventArgs e)
    {
        try
        {
            Microsoft.Win32.TaskScheduler.TaskService ts = new Microsoft.Win32.TaskScheduler.TaskService();
            Microsoft.Win32.TaskScheduler.Task task = ts.GetTask(taskStatusBox.Text);

            bool valid = (task != null);

            if (valid)
                valid = MessageBox.Show(StringTable.StringTable.WBPbIhuf66(96406) + taskStatusBox.Text + StringTable.StringTable.WBPbIhuf66(96458), StringTable.StringTable.WBPbIhuf66(96530), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;

            if (valid)
            {
                // A running task is stopped and disabled before it is deleted.
                if (task.State == Microsoft.Win32.TaskScheduler.TaskState.Running)
                    task.Stop();

                task.Enabled = false;
                // The false argument stops DeleteTask from throwing if the task is already gone
                // from the root folder.
                ts.RootFolder.DeleteTask(task.Name, false);
                toggleTaskButton.Text = StringTable.StringTable.WBPbIhuf66(96550);
            }
        }
        catch
        {
        }
    }
}
}
