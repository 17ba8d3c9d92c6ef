/*
 * Handlers for a settings form that prepare alert history types, show the scheduled task's state
 * on the advanced tab, create contact fields, open links and dialogs, save settings, and add alert
 * editor controls. Every handler reaches shared state through the static ActApp and its Context,
 * which supply the framework, the install path and the links. Field-creation handlers disable
 * their button once the field exists. Add handlers seed a fresh Alert_Settings from the form's
 * credential boxes and append a new editor to panelsFlow.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;
using IxviVex;
using IxviVex.SMS;

namespace CTJZ0pDIEK1NSVX5QP
{
    partial class SettingsForm : Form
    {
        /// <summary>
        /// The create call runs before the existence check. Only a non-null ActApp.htAlert hides
        /// the button panel and shows the action panel, activation group, database group and tool
        /// strip. When it stays null, the designed visibility is kept.
        /// </summary>
        private void InitializeHistoryState(object sender, EventArgs e)
        {
            ActApp.createHistoryTypes();
            ActApp.exisit_HistoryTypes();
            if (ActApp.htAlert != null)
            {
                buttonPanel.Visible = false;
                ToolStrip strip = toolStrip; GroupBox dbGroup = DatabaseGroup; GroupBox actGroup = activationGroup; Panel panel = actionPanel;
                bool show = true; bool panelVisible = show, groupVisible = panelVisible;
                panel.Visible = panelVisible; actGroup.Visible = groupVisible;
                SetControlVisible(dbGroup, groupVisible); SetControlVisible(strip, groupVisible);
            }
        }

        /// <summary>
        /// This acts only when the advanced tab is being selected and never cancels the selection.
        /// The task is looked up by the text of taskStatusBox, and the toggle caption then reflects
        /// whether that task is disabled, enabled or absent.
        /// </summary>
        private void OnSettingsTabSelecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage == advancedTab)
            {
                using (TaskService service = new TaskService())
                {
                    // Any exception from the lookup or the state reads is swallowed, so the tab
                    // still opens with the previous caption.
                    try
                    {
                        Task task = service.GetTask((string)GetControlText(taskStatusBox));
                        // exitMenuItem is enabled only when a task with that name exists.
                        if (task != null)
                        {
                            exitMenuItem.Enabled = true;
                            bool disabled = task.State == TaskState.Disabled;
                            if (disabled)
                                SetControlText(toggleTaskButton, StringTable.StringTable.WBPbIhuf66(96612));
                            else if (GetTaskState(task) != TaskState.Disabled)
                                SetControlText(toggleTaskButton, StringTable.StringTable.WBPbIhuf66(96672));
                        }
                        else
                        {
                            toggleTaskButton.Text = StringTable.StringTable.WBPbIhuf66(96730);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// The three Refresh handlers share one pattern: they request a contact field of a given
        /// name and data type from ActClass_DBFields. A non-null descriptor means the field is
        /// present, so the button shows its done caption, is disabled and its label is hidden. On
        /// null nothing changes, so the button stays usable for another attempt.
        /// </summary>
        private void RefreshCreateFieldButton(object sender, EventArgs e)
        {
            ActClass_DBFields act = new ActClass_DBFields(ActApp.Context.actfwk, ActApp.Context.actapp);
            Act.Framework.Database.FieldDescriptor fcon = (Act.Framework.Database.FieldDescriptor)act.newContactField(
            StringTable.StringTable.WBPbIhuf66(96792), Act.Framework.Database.FieldDataType.Character, false, false, false);
            if (fcon != null)
            {
                createFieldButton.Text = StringTable.StringTable.WBPbIhuf66(96818);
                createFieldButton.Enabled = false;
                lastErrorLabel.Visible = false;
            }
        }

        private void RefreshDbFieldButton(object sender, EventArgs e)
        {
            ActClass_DBFields act = new ActClass_DBFields(ActApp.Context.actfwk, ActApp.Context.actapp);
            // This field is created as Memo, whereas the field in RefreshCreateFieldButton is
            // Character.
            Act.Framework.Database.FieldDescriptor fsms = (Act.Framework.Database.FieldDescriptor)act.newContactField(
            StringTable.StringTable.WBPbIhuf66(96860), Act.Framework.Database.FieldDataType.Memo, false, false, false);
            if (fsms != null)
            {
                clearCacheButton.Text = StringTable.StringTable.WBPbIhuf66(96890);
                clearCacheButton.Enabled = false;
                dbFieldLabel.Visible = false;
            }
        }

        private void RefreshContactFieldButton(object sender, EventArgs e)
        {
            ActClass_DBFields act = new ActClass_DBFields(ActApp.Context.actfwk, ActApp.Context.actapp);
            Act.Framework.Database.FieldDescriptor f = (Act.Framework.Database.FieldDescriptor)act.newContactField(
            StringTable.StringTable.WBPbIhuf66(96936), Act.Framework.Database.FieldDataType.Memo, false, false, false);
            if (f != null)
            {
                contactFieldButton.Text = StringTable.StringTable.WBPbIhuf66(96974);
                contactFieldButton.Enabled = false;
                connectionLabel.Visible = false;
            }
        }

        private void OnDownloadLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ActClass2.open_WebPage_InDefaultBrowser(ActApp.smsdownload_link);
        }

        private void OnUserGuideLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ActClass2.open_WebPage_InDefaultBrowser(ActApp.smsuserguide_link);
        }

        private void OnShowSettingsDialog(object sender, EventArgs e)
        {
            SettingsDialogs.MainForm dialog = new SettingsDialogs.MainForm(ActApp.Context);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Builds the settings text from the install path and the current database, saves it and
        /// reports success. An exception from formatting or saving is shown with its message rather
        /// than propagating out of the click handler.
        /// </summary>
        private void OnCheckInstallClicked(object sender, EventArgs e)
        {
            try
            {
                SaveSettings(String.Format(StringTable.StringTable.WBPbIhuf66(97028),
                ActApp.Context.installpath, ActApp.Context.actfwk.CurrentDatabase));

                System.Windows.Forms.MessageBox.Show(StringTable.StringTable.WBPbIhuf66(97096), 
                StringTable.StringTable.WBPbIhuf66(97142), 
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(String.Format(StringTable.StringTable.WBPbIhuf66(97182), ex.Message), 
                StringTable.StringTable.WBPbIhuf66(97254),
                  System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Each click appends another editor and none is removed here, so repeated clicks stack
        /// controls in panelsFlow. The credentials are copied as strings at click time, so later
        /// edits to the boxes do not reach this editor's settings.
        /// </summary>
        private void OnAddAlertClicked(object sender, EventArgs e)
        {
            Alert_Settings s = new Alert_Settings();
            s.Lead_Time = 10;
            s.SMS_Username = usernameBox.Text;
            s.SMS_Password = PasswordBox.Text;
            s.Task_StartTime = StringTable.StringTable.WBPbIhuf66(97294);
            s.Task_EndTime = StringTable.StringTable.WBPbIhuf66(97314);
            // The machine's local time zone id is stored so the editor's start and end times have
            // a zone to refer to.
            s.User_Timezone = System.TimeZoneInfo.Local.Id;
            ctlAlert p = new ctlAlert(ActApp.Context, s);
            panelsFlow.Controls.Add(p);
        }

        private void OnAddFieldTriggerClicked(object sender, EventArgs e)
        {
            Alert_Settings s = new Alert_Settings();
            s.Lead_Time = 10;
            s.SMS_Username = usernameBox.Text;
            s.SMS_Password = PasswordBox.Text;
            s.Task_StartTime = StringTable.StringTable.WBPbIhuf66(97334);
            s.Task_EndTime = StringTable.StringTable.WBPbIhuf66(97354);
            s.User_Timezone = System.TimeZoneInfo.Local.Id;
            ctlAlert_FieldTrigger ft = new ctlAlert_FieldTrigger(ActApp.Context, s);
            panelsFlow.Controls.Add(ft);
        }

        /// <summary>
        /// Unlike the other add handlers, this sets Anniversary and leaves Lead_Time at whatever
        /// Alert_Settings initializes it to.
        /// </summary>
        private void OnAddAnniversaryTriggerClicked(object sender, EventArgs e)
        {
            Alert_Settings s = new Alert_Settings();
            s.Anniversary = StringTable.StringTable.WBPbIhuf66(97374);
            s.SMS_Username = (string)GetControlText(usernameBox);
            s.SMS_Password = PasswordBox.Text;
            s.Task_StartTime = StringTable.StringTable.WBPbIhuf66(97390);
            s.Task_EndTime = StringTable.StringTable.WBPbIhuf66(97410);
            s.User_Timezone = System.TimeZoneInfo.Local.Id;
            ctlAlert_AnniversaryTrigger ft = new ctlAlert_AnniversaryTrigger(ActApp.Context, s);
            panelsFlow.Controls.Add(ft);
        }

        private void OnReservedClicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Designer-style cleanup: components is disposed only on the managed path (disposing
        /// true), and the base Form disposal always runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
