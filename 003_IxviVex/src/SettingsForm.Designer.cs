namespace CTJZ0pDIEK1NSVX5QP
{
partial class SettingsForm : System.Windows.Forms.Form
{
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetControlText(object c,object e){((System.Windows.Forms.Control)c).Text=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void StartWorker(object c){((System.ComponentModel.BackgroundWorker)c).RunWorkerAsync();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool AlwaysTrue(){return true;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool AlwaysFalse(){return false;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object FormatString(object c,object e){return (object)string.Format((string)((object)c),(object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetControlText(object c){return ((System.Windows.Forms.Control)c).Text;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetCheckBoxChecked(object c,bool e){((System.Windows.Forms.CheckBox)c).Checked=e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static decimal IntToDecimal(int c){return (decimal)c;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetNumericValue(object c,decimal e){((System.Windows.Forms.NumericUpDown)c).Value=e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static int FindComboItemIndex(object c,object e){return ((System.Windows.Forms.ComboBox)c).FindString((string)((object)e));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetComboItemAt(object c,int e){return (object)((System.Windows.Forms.ComboBox.ObjectCollection)c)[e];}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static int GetCountryCode(object c){return ((IxviVex.Country)c).CountryCode;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static int GetComboItemCount(object c){return ((System.Windows.Forms.ComboBox.ObjectCollection)c).Count;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsStringEmpty(object c){return string.IsNullOrEmpty((string)((object)c));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetUserRole(object c){return ((Act.Framework.Users.User)c).Role;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetControlEnabled(object c,bool e){((System.Windows.Forms.Control)c).Enabled=e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void AddVisibleChangedHandler(object c,object e){((System.Windows.Forms.Control)c).VisibleChanged+=(System.EventHandler)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool FileExists(object c){return System.IO.File.Exists((string)((object)c));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool AreHistoryTypesEqual(object c,object e){return (Act.Framework.Histories.HistoryType)c==(Act.Framework.Histories.HistoryType)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetControlVisible(object c,bool value){((System.Windows.Forms.Control)c).Visible=value;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsDatabaseSubscriber(object c){return ((Act.Framework.ActDatabase.ActDatabaseManager)c).IsSubscriber;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetCurrentUser(object c){return ((Act.Framework.ActFramework)c).CurrentUser;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetFrameworkRoles(object c){return ((Act.Framework.ActFramework)c).Roles;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsStringNotEqual(object c, object e){return (string)c!=(string)e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool ValidateChildControls(object c){return ((System.Windows.Forms.ContainerControl)c).ValidateChildren();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetWebProxy(object c,object e){((System.Web.Services.Protocols.HttpWebClientProtocol)c).Proxy=(System.Net.IWebProxy)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static short DecimalToInt16(decimal c){return System.Convert.ToInt16(c);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetProxyCredentials(object c,object e){((System.Net.WebProxy)c).Credentials=(System.Net.ICredentials)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object ConcatStrings(object c,object e){return (object)((string)c + (string)(e));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static System.Windows.Forms.DialogResult ShowMessage(object c,object e,System.Windows.Forms.MessageBoxButtons o,System.Windows.Forms.MessageBoxIcon r){return System.Windows.Forms.MessageBox.Show((string)c,(string)e,o,r);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsRadioChecked(object c){return ((System.Windows.Forms.RadioButton)c).Checked;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsCheckBoxChecked(object c){return ((System.Windows.Forms.CheckBox)c).Checked;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SaveReplyAddress(object c,object e){((IxviVex.ActClass_SMS)c).saveReplyEmailAddress((string)((object)e));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void CloseForm(object c){((System.Windows.Forms.Form)c).Close();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void RemoveActivatedHandler(object c,object e){((System.Windows.Forms.Form)c).Activated-=(System.EventHandler)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool AreStringsEqual(object c, object e){return (string)c==(string)e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static decimal GetNumericValue(object c){return ((System.Windows.Forms.NumericUpDown)c).Value;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetErrorMessage(object c,object e,object o){((System.Windows.Forms.ErrorProvider)c).SetError((System.Windows.Forms.Control)((object)e),(string)((object)o));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void OpenWebPage(object c){IxviVex.ActClass2.open_WebPage_InDefaultBrowser((string)((object)c));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetDialogTitle(object c,object e){((System.Windows.Forms.FileDialog)c).Title=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetDefaultWebProxy(){return (object)System.Net.WebRequest.DefaultWebProxy;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetUseDefaultCredentials(object c,bool e){((System.Net.WebProxy)c).UseDefaultCredentials=e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTemplatePath(object c){return ((IxviVex.ActClass2)c).templatepath;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static System.Windows.Forms.DialogResult ShowDialogBox(object c){return ((System.Windows.Forms.CommonDialog)c).ShowDialog();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetSelectedIndex(object c,int e){((System.Windows.Forms.ListControl)c).SelectedIndex=e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetDataSource(object c,object e){((System.Windows.Forms.ComboBox)c).DataSource=(object)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool AreRolesNotEqual(object c,object e){return (Act.Framework.Roles.Role)c!=(Act.Framework.Roles.Role)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetDialogResult(object c,System.Windows.Forms.DialogResult e){((System.Windows.Forms.Form)c).DialogResult=e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetFolderPath(System.Environment.SpecialFolder c){return (object)System.Environment.GetFolderPath(c);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetSmsUsername(object c,object e){((IxviVex.SMS.Alert_Settings)c).SMS_Username=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTimeZoneId(object c){return ((System.TimeZoneInfo)c).Id;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetCurrentHost(object c){return ((Act.Framework.ActFramework)c).CurrentHost;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetControls(object c){return ((System.Windows.Forms.Control)c).Controls;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetFileFilter(object c,object e){((System.Windows.Forms.FileDialog)c).Filter=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetPluginsFolder(object c){return ((IxviVex.ActClass2)c).PluginsFolder;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool DirectoryExists(object c){return System.IO.Directory.Exists((string)((object)c));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static int GetArrangedElementCount(object c){return ((System.Windows.Forms.Layout.ArrangedElementCollection)c).Count;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetCurrentDatabase(object c){return ((Act.Framework.ActFramework)c).CurrentDatabase;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetActDatabaseHost(object c,object e){((IxviVex.SMS.SMSAlerts_Settings)c).Act_DatabaseHost=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetActDatabasePassword(object c,object e){((IxviVex.SMS.SMSAlerts_Settings)c).Act_Password=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetSmsTaskTuesday(object c,bool value){((IxviVex.SMS.SMSAlerts_Settings)c).Task_Tuesday=value;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetSmsTaskStartTime(object c,object e){((IxviVex.SMS.SMSAlerts_Settings)c).Task_StartTime=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetSmsTaskEndTime(object c,object e){((IxviVex.SMS.SMSAlerts_Settings)c).Task_EndTime=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetAlertSettings(object c){return ((AlertControls.ISelectable)c).AlertSettings;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetArrangedEnumerator(object c){return ((System.Windows.Forms.Layout.ArrangedElementCollection)c).GetEnumerator();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void DisposeObject(object c){((System.IDisposable)c).Dispose();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void RemoveControl(object c,object e){((System.Windows.Forms.Control.ControlCollection)c).Remove((System.Windows.Forms.Control)((object)e));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetScheduledTask(object c,object e){return (object)((Microsoft.Win32.TaskScheduler.TaskService)c).GetTask((string)((object)e));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTaskTriggers(object c){return ((Microsoft.Win32.TaskScheduler.TaskDefinition)c).Triggers;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTriggerStartBoundary(object c,System.DateTime e){((Microsoft.Win32.TaskScheduler.Trigger)c).StartBoundary=(System.DateTime)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static System.DateTime GetPickerValue(object c){return ((System.Windows.Forms.DateTimePicker)c).Value;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static double DecimalToDouble(decimal c){return System.Convert.ToDouble(c);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object AddTrigger(object c,object e){return ((Microsoft.Win32.TaskScheduler.TriggerCollection)c).Add((Microsoft.Win32.TaskScheduler.Trigger)((object)e));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTaskDefinition(object c){return ((Microsoft.Win32.TaskScheduler.Task)c).Definition;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static System.Windows.Forms.DialogResult ShowFormDialog(object c){return ((System.Windows.Forms.Form)c).ShowDialog();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetWindowsUsername(object c){return ((IxviVex.SMS_Alerts.frmWindowsUser)c).Username;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetWindowsPassword(object c){return ((IxviVex.SMS_Alerts.frmWindowsUser)c).Password;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object CreateNewTask(object c){return ((Microsoft.Win32.TaskScheduler.TaskService)c).NewTask();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTaskHidden(object c,bool value){((Microsoft.Win32.TaskScheduler.TaskSettings)c).Hidden=value;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static System.DateTime AddTimeSpan(System.DateTime c, System.TimeSpan e){return c + e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTriggerRepetition(object c){return ((Microsoft.Win32.TaskScheduler.Trigger)c).Repetition;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static System.TimeSpan SubtractTimeSpan(System.TimeSpan c, System.TimeSpan e){return c - e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTaskActions(object c){return ((Microsoft.Win32.TaskScheduler.TaskDefinition)c).Actions;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object ConcatThreeStrings(object h, object d, object m){return (object)((string)h + (string)(d) + (string)m);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetRootFolder(object c){return ((Microsoft.Win32.TaskScheduler.TaskService)c).RootFolder;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void StopTask(object c){((Microsoft.Win32.TaskScheduler.Task)c).Stop();}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetActUsername(object c){return ((IxviVex.SMS.SMSAlerts_Settings)c).Act_Username;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsSmsTaskTuesday(object c){return ((IxviVex.SMS.SMSAlerts_Settings)c).Task_Tuesday;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTriggerFieldNames(object c){return ((IxviVex.SMS.Alert_Settings)c).Trigger_FieldNames;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsWhiteSpaceOnly(object c){return string.IsNullOrWhiteSpace((string)((object)c));}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetProcessFileName(object s,object f){((System.Diagnostics.ProcessStartInfo)s).FileName=(string)((object)f);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetProcessFileName(object c){return ((System.Diagnostics.ProcessStartInfo)c).FileName;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetProcessArguments(object s,object a){((System.Diagnostics.ProcessStartInfo)s).Arguments=(string)((object)a);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetProcessStartInfo(object c){return ((System.Diagnostics.Process)c).StartInfo;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetEnumeratorCurrent(object c){return ((System.Collections.IEnumerator)c).Current;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetActivityTypes(object c){return ((IxviVex.SMS.Alert_Settings)c).Activity_Types;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetActivityTypes(object c,object e){((IxviVex.SMS.Alert_Settings)c).Activity_Types=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetSmsPassword(object c){return ((IxviVex.SMS.Alert_Settings)c).SMS_Password;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetSmsPassword(object c,object e){((IxviVex.SMS.Alert_Settings)c).SMS_Password=(string)((object)e);}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetAlertUsers(object c){return ((IxviVex.SMS.Alert_Settings)c).Users;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetAlertTaskStartTime(object c){return ((IxviVex.SMS.Alert_Settings)c).Task_StartTime;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetUserTimezone(object c){return ((IxviVex.SMS.Alert_Settings)c).User_Timezone;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsSmsTaskSaturday(object c){return ((IxviVex.SMS.SMSAlerts_Settings)c).Task_Saturday;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static bool IsSmsTaskThursday(object c){return ((IxviVex.SMS.SMSAlerts_Settings)c).Task_Thursday;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetSmsTaskStartTime(object c){return ((IxviVex.SMS.SMSAlerts_Settings)c).Task_StartTime;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetActPassword(object c){return ((IxviVex.SMS.SMSAlerts_Settings)c).Act_Password;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetCancelFlag(object c,bool e){((System.ComponentModel.CancelEventArgs)c).Cancel=e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static Microsoft.Win32.TaskScheduler.TaskState GetTaskState(object c){return ((Microsoft.Win32.TaskScheduler.Task)c).State;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetToolItemEnabled(object c,bool e){((System.Windows.Forms.ToolStripItem)c).Enabled=e;}
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object CreateContactField(object c,object e,Act.Framework.Database.FieldDataType ft,bool p,bool t,bool r){return ((IxviVex.ActClass_DBFields)c).newContactField((string)((object)e),ft,p,t,r);}
}
}
