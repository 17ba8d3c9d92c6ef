/*
 * Saves SMS alert settings and manages a Windows Task Scheduler task that runs the plugin
 * executable on a weekly schedule. SaveSettings copies login, schedule and per-alert values from
 * the form's controls into SMSAlerts_Settings and stores them under the name from
 * BuildConnectionName. CreateWeeklyTask and RegisterWeeklyTask build the same WeeklyTrigger from
 * the day check boxes, time pickers and interval. They first call GetSelectedDays and then
 * ApplyDayFlags, and register the task under the name in taskStatusBox, which every task method
 * uses as its lookup key. OnToggleTaskClick uses the toggle button's caption as its state, moving
 * it from create to disable and then between disable and enable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;
using IxviVex.SMS;
using AlertControls;


namespace CTJZ0pDIEK1NSVX5QP
{
internal partial class SettingsForm : System.Windows.Forms.Form
{
    bool SaveSettings()
    {
        bool ret = false;
        string schedName = "";
        SMSAlerts_Settings parms;

        // An empty panelsFlow blocks saving, so a stored settings object always holds at least one
        // alert.
        if (panelsFlow.Controls.Count == 0)
        {
            System.Windows.Forms.MessageBox.Show("Please create at least one alert before saving.", "Unable to proceed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        else
        {
            schedName = BuildConnectionName();
            parms = new SMSAlerts_Settings();

            parms.Task_Name = taskStatusBox.Text;
            parms.Act_DatabaseName = ActApp.Context.actfwk.CurrentDatabase;
            parms.Act_DatabaseHost = ActApp.Context.actfwk.CurrentHost;
            parms.Act_Password = ActPasswordBox.Text;
            parms.Act_Username = ActUsernameBox.Text;
            parms.Task_Monday = mondayCheckBox.Checked;
            parms.Task_Tuesday = tuesdayCheckBox.Checked;
            parms.Task_Wednesday = wednesdayCheckBox.Checked;
            parms.Task_Thursday = thursdayCheckBox.Checked;
            parms.Task_Friday = fridayCheckBox.Checked;
            parms.Task_Saturday = saturdayCheckBox.Checked;
            parms.Task_Sunday = sundayCheckBox.Checked;
            // Start and end times are stored as the pickers' display text, while the scheduling
            // methods read Value.TimeOfDay instead.
            parms.Task_StartTime = startTimePicker.Text;
            parms.Task_EndTime = endTimePicker.Text;
            parms.Task_Frequency = (int)intervalUpDown.Value;


            //Save Alerts 
            parms.Alerts = new List<Alert_Settings>();
            // Alerts are saved in panelsFlow order, and the foreach cast requires every control in
            // the panel to implement ISelectable.
            foreach (ISelectable c in this.panelsFlow.Controls)
            {
                parms.Alerts.Add(c.AlertSettings);
            }

            SMSAlerts_Settings.save_Settings( parms, schedName);
            // currentSettings changes only after save_Settings returns, so if the save throws, the
            // previous settings stay in place.
            currentSettings = parms;
            ret = true;
        }

        return ret;
    }
    /// <summary>
    /// Finds the first alert panel whose isSelected is true, asks for confirmation and removes that
    /// panel from panelsFlow. If no panel is selected, or the user cancels, nothing is removed.
    /// </summary>
    private void ValidateSelection(object sender, EventArgs e)
    {
        UserControl selAlert = null;

        foreach (UserControl c in panelsFlow.Controls)
        {
            bool IsSel = ((ISelectable)c).isSelected;
            if (IsSel)
            {
                selAlert = c;
                break;
            }
        }

        if (selAlert == null)
        {
            System.Windows.Forms.MessageBox.Show("Please create a new alert first.", "Hint", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        if (!System.Windows.Forms.MessageBox.Show("Fields are shown specific to the currently selected alert.\n\nContinue ?", "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question).Equals(System.Windows.Forms.DialogResult.OK))
        {
            return;
        }

        panelsFlow.Controls.Remove(selAlert);
    }
    private void OpenSettingsDialog(object sender, EventArgs e)
    {
        SettingsDialogs.MainForm alertDesign = new SettingsDialogs.MainForm(this.ActApp.Context);
        alertDesign.ShowDialog();
    }

    /// <summary>
    /// The button caption drives the action. "Create…" registers a new task only if the lookup
    /// found none, "Disable…" disables and stops the task, and "Enable…" re-enables it. The caption
    /// changes only after the step succeeds.
    /// </summary>
    private void OnToggleTaskClick(object sender, EventArgs e)
    {
        TaskService ts = new TaskService();
        try
        {
            Task t = null;

            // A failed lookup is ignored and leaves t null, which the create branch reads as "no
            // task yet".
            try
            {
                t = ts.GetTask(taskStatusBox.Text);
            }

            catch { }

            if (toggleTaskButton.Text.StartsWith("Create"))
            {
                if (t == null)
                {
                    // CreateWeeklyTask returns null when the user cancels the credentials dialog,
                    // so the caption then stays on "Create".
                    t = CreateWeeklyTask();
                    if (t != null)
                    {
                        toggleTaskButton.Text = "Disable Service";
                    }
                }


                return;
            }

            if(toggleTaskButton.Text.StartsWith("Disable"))
            {
                t.Enabled = false;

                // Stop can throw, for example when the task is not running, so the error is
                // ignored here and the task still ends up disabled.
                try
                {
                    t.Stop();
                }
                catch { }

                  
                toggleTaskButton.Text = "Enable Service";

                return;
            }


            if (toggleTaskButton.Text.StartsWith("Enable"))
            {
                t.Enabled = true;

                toggleTaskButton.Text = "Disable Service";

                return;
            }     
        }
        catch(Exception ex) { System.Windows.Forms.MessageBox.Show("Could not update the schedule because of the following error(s)\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop); }
    }


    /// <summary>
    /// Returns only the first checked day, taken in Monday-to-Sunday order, or null if none is
    /// checked. Callers read .Value and then pass the result to ApplyDayFlags to add the other
    /// checked days.
    /// </summary>
    DaysOfTheWeek? GetSelectedDays()
    {
        DaysOfTheWeek? weekDays = null;

        if (mondayCheckBox.Checked)
            weekDays = DaysOfTheWeek.Monday;
        else if (tuesdayCheckBox.Checked)
            weekDays = DaysOfTheWeek.Tuesday;
        else if (wednesdayCheckBox.Checked)
            weekDays = DaysOfTheWeek.Wednesday;
        else if (thursdayCheckBox.Checked)
            weekDays = DaysOfTheWeek.Thursday;
        else if (fridayCheckBox.Checked)
            weekDays = DaysOfTheWeek.Friday;
        else if (saturdayCheckBox.Checked)
            weekDays = DaysOfTheWeek.Saturday;
        else if (sundayCheckBox.Checked)
            weekDays = DaysOfTheWeek.Sunday;

        return weekDays;
    }


    /// <summary>
    /// ORs each checked day into weekDays. With Tuesday and Thursday checked, GetSelectedDays
    /// yields Tuesday and this method makes it Tuesday|Thursday. ORing the first day in again
    /// leaves the value unchanged.
    /// </summary>
    void ApplyDayFlags(ref DaysOfTheWeek weekDays)
    {
        if (mondayCheckBox.Checked)
            weekDays = weekDays | DaysOfTheWeek.Monday;
        if (tuesdayCheckBox.Checked)
            weekDays = weekDays | DaysOfTheWeek.Tuesday;
        if (wednesdayCheckBox.Checked)
            weekDays = weekDays | DaysOfTheWeek.Wednesday;
        if (thursdayCheckBox.Checked)
            weekDays = weekDays | DaysOfTheWeek.Thursday;
        if (fridayCheckBox.Checked)
            weekDays = weekDays | DaysOfTheWeek.Friday;
        if (saturdayCheckBox.Checked)
            weekDays = weekDays | DaysOfTheWeek.Saturday;
        if (sundayCheckBox.Checked)
            weekDays = weekDays | DaysOfTheWeek.Sunday;
    }


    /// <summary>
    /// Replaces the triggers of the existing task named in taskStatusBox with one weekly trigger
    /// built from the current form values, then re-registers the task.
    /// </summary>
    void RegisterWeeklyTask()
    {
        bool createNewTask = false;
        using (TaskService taskService = new TaskService())
        {
            Task task = taskService.GetTask(this.taskStatusBox.Text);
            // Clearing first ensures the task keeps only the new schedule instead of adding to the
            // old triggers.
            task.Definition.Triggers.Clear();

            DaysOfTheWeek weekDays = GetSelectedDays().Value;
            ApplyDayFlags(ref weekDays);
            WeeklyTrigger trigger = new WeeklyTrigger(weekDays, 1);

            // With start 08:00, end 17:30 and interval 15, the task starts at 08:00 on each
            // selected day and repeats every 15 minutes for 9h30m. The weekly interval of 1 means
            // the trigger fires every week.
            trigger.StartBoundary = System.DateTime.Today + this.startTimePicker.Value.TimeOfDay;
            trigger.Repetition.Duration = this.endTimePicker.Value.TimeOfDay - this.startTimePicker.Value.TimeOfDay;
            trigger.Repetition.Interval = TimeSpan.FromMinutes(Convert.ToDouble(this.intervalUpDown.Value));

            task.Definition.Triggers.Add(trigger);


            if (createNewTask)
            {
                taskService.RootFolder.RegisterTaskDefinition(this.taskStatusBox.Text, task.Definition);
            }
            else
            {
                // Prompts for Windows credentials until registration succeeds or the user cancels.
                // After a failure, the error is shown and the dialog opens again.
                while (true)
                {

                    IxviVex.SMS_Alerts.frmWindowsUser dlg = new IxviVex.SMS_Alerts.frmWindowsUser();
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            taskService.RootFolder.RegisterTaskDefinition(this.taskStatusBox.Text, task.Definition, TaskCreation.CreateOrUpdate, dlg.Username, dlg.Password, TaskLogonType.Password, "");
                            break;
                        }
                        catch (Exception e)
                        {
                            System.Windows.Forms.MessageBox.Show("Could not update the schedule because of the following error(s)\n\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                    }
                    else break;
                }
            }

        }
    }

    /// <summary>
    /// Builds a new task definition and registers it. Registration returns the registered task, and
    /// the method returns null if the user cancels the credentials dialog.
    /// </summary>
    Task CreateWeeklyTask()
    {
        bool createNewRec = false;

        using (TaskService taskService = new TaskService())
        {
            TaskDefinition task = taskService.NewTask();
            task.RegistrationInfo.Author = "Act!";
            task.RegistrationInfo.Description = "SMS Alert Service";
            task.Settings.Enabled = true;
            task.Settings.Hidden = false;
            task.Settings.Priority = System.Diagnostics.ProcessPriorityClass.Normal;

            DaysOfTheWeek weekDays = GetSelectedDays().Value;
            ApplyDayFlags(ref weekDays);
            WeeklyTrigger trigger = new WeeklyTrigger(weekDays, 1);

            trigger.StartBoundary = System.DateTime.Today + this.startTimePicker.Value.TimeOfDay;
            trigger.Repetition.Duration = this.endTimePicker.Value.TimeOfDay - this.startTimePicker.Value.TimeOfDay;
            trigger.Repetition.Interval = TimeSpan.FromMinutes(Convert.ToDouble(this.intervalUpDown.Value));

            task.Triggers.Add(trigger);


            // The executable path and its argument are each wrapped in quotes so that spaces
            // survive. The argument is the BuildConnectionName value, which SaveSettings also uses
            // as the settings name. The working directory is PluginsFolder.
            task.Actions.Add(new ExecAction("\"" + ActApp.Context.getPluginsFileName("Plugin.exe") + "\"", "\"" + BuildConnectionName() + "\"", ActApp.Context.PluginsFolder));

            if (createNewRec)
            {
                return taskService.RootFolder.RegisterTaskDefinition(this.taskStatusBox.Text, task);
            }

            // The task is registered with TaskLogonType.Password and the entered account, so each
            // failed attempt shows the error and asks again. Cancelling leaves the loop and falls
            // through to return null.
            while (true)
            {

                IxviVex.SMS_Alerts.frmWindowsUser dlg = new IxviVex.SMS_Alerts.frmWindowsUser();
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                         return  taskService.RootFolder.RegisterTaskDefinition(this.taskStatusBox.Text, task, TaskCreation.CreateOrUpdate, dlg.Username, dlg.Password, TaskLogonType.Password, "");
                    }
                    catch (Exception e)
                    {
                        System.Windows.Forms.MessageBox.Show("Could not update the schedule because of the following error(s)\n\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
                else break;
            }


        }
        return null;

    }


    /// <summary>
    /// Returns false when no task with that name exists, and otherwise reports whether its state is
    /// Running.
    /// </summary>
    bool IsTaskRunning(string taskName)
    {
        using (TaskService ts = new TaskService())
        {
            Task task = ts.GetTask(taskName);
            if (task != null) return task.State == TaskState.Running;
        }

        return false;
    }

    /// <summary>
    /// Stops the named task unless it is already disabled, then sets Enabled. A missing task is
    /// skipped, and the method returns false in every case.
    /// </summary>
    bool SetTaskEnabled(string taskName, bool boolEnable)
    {
        using (TaskService ts = new TaskService())
        {
            Task task = ts.GetTask(taskName);
            if (task != null)
            {
                if (task.State != TaskState.Disabled)
                {
                    task.Stop();
                }
                task.Enabled = boolEnable;
            }
        }

        return false;
    }


}
}
