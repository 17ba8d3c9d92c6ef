/*
 * Decides whether a plugin may run by checking a stored subscription license, then a shared global
 * license, and then a trial period counted in the current user's registry. It also activates a
 * serial number against a web API and saves the returned license text. IsValid is the entry point:
 * it refreshes Sub_Status and Renewal_Expiry_Date, which the Trial_Expiry_Days, Is_Trial and
 * Renewal_Required properties then read. It may show an expiry or reminder dialog, and it stores
 * the user's "keep showing this" choice in small text files so that later expired prompts can be
 * suppressed.
 */
using System;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using IxviVex.Trial_Subsciption.Forms;
using IxviVex.License;
using Subscription__Web_API.Models;
using System.Runtime.CompilerServices;

namespace IxviVex.Trial_Subsciption
{
    internal class ActClass_Subscriptions
    {

        /// <summary>
        /// Used as a base address with "api/Activation" appended directly, so the configured value
        /// needs a trailing slash.
        /// </summary>
        private string api_url = PluginSettings.Get("Subscription_API_Url", "https://api.subscriptions.example/");
        /// <summary>
        /// Supplies the plugin name and Id, the framework object passed to Licensing, and the
        /// install path whose first character is used as the drive letter.
        /// </summary>
        private ActLibrary ac;

        private string product_name;

        /// <summary>
        /// License text written by activation; checked before the global license file.
        /// </summary>
        private string subscription_filename;

        private string globallicense_filename;

        /// <summary>
        /// Holds "True" or "False" as text, read by Can_DisplayPrompts; both expired cases share
        /// this file.
        /// </summary>
        private string disable_expiredprompt_filename;

        private string disable_expiringprompt_filename;

        //Trial
        private string trial_path = @"SOFTWARE\ElroNor\IxviVex";
        /// <summary>
        /// Name of the registry value under trial_path that stores the trial start day.
        /// </summary>
        private string trial_key = "RVSU1JWLL";
        private int trial_length = 30;

        /// <summary>
        /// Sub_Status and Renewal_Expiry_Date keep their defaults until IsValid runs, so read the
        /// properties below only after calling it.
        /// </summary>
        public subscription_status Sub_Status = subscription_status.invalid;
        public DateTime? Renewal_Expiry_Date = null;



        /// <summary>
        /// Returns whole days from today to the trial expiry date, or null for any non-trial
        /// status; for example, an expiry 12 days from today gives 12.
        /// </summary>
        public int? Trial_Expiry_Days
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {

                if (Sub_Status == subscription_status.valid_trial)
                {
                    DateTime Today = (DateTime)Renewal_Expiry_Date;
                    TimeSpan dd = Today.Date - DateTime.Today;
                    return Convert.ToInt32(Math.Floor(dd.TotalDays));
                }
                else
                    return null;
            }
        }

        public bool Is_Trial
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Sub_Status == subscription_status.expired_trial || Sub_Status == subscription_status.valid_trial; }
        }


        /// <summary>
        /// True for a valid subscription that ends within 30 days, or for any expired subscription;
        /// a null expiry date makes the lifted comparison false.
        /// </summary>
        public bool Renewal_Required
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                DateTime? Overide_Date = Renewal_Expiry_Date;
                DateTime Today2 = DateTime.Today;
                return (Sub_Status == subscription_status.valid_subscription && Overide_Date < Today2.AddDays(30.0)) || Sub_Status == subscription_status.expired_subscription;
            }
        }



        /// <summary>
        /// Builds all four file paths from the plugin name; the subscription and prompt files use
        /// the app-data location, and the global license uses the plugins folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActClass_Subscriptions(ActLibrary actLibrary, string Product_Name)
        {
            ac = actLibrary;
            product_name = Product_Name;
            subscription_filename = ActLibrary.getAppDataFileName(ac.Plugin.Name + "_Subscription.atl");
            globallicense_filename = actLibrary.getPluginsFileName(ac.Plugin.Name + "_License.atl");
            disable_expiredprompt_filename = ActLibrary.getAppDataFileName(ac.Plugin.Name + "_DisablePrompt_IfExpired.act");
            disable_expiringprompt_filename = ActLibrary.getAppDataFileName(ac.Plugin.Name + "_DisablePrompt_IfExpiring.act");
        }

        /// <summary>
        /// Returns the saved choice for the expired or expiring prompt, and defaults to true when
        /// the file is missing, unreadable or not a valid boolean.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Can_DisplayPrompts(bool Expired)
        {
            string Prompt_Filename = Expired ? disable_expiredprompt_filename : disable_expiringprompt_filename;
            if (File.Exists(Prompt_Filename))
            {
                try
                {
                    string PD_String = File.ReadAllText(Prompt_Filename);
                    bool PD_result;
                    if (bool.TryParse(PD_String, out PD_result))
                        return PD_result;
                }
                catch
                {
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Save_DisplayPrompts(bool Display, bool Expired)
        {
            // Writes bool.ToString() text, which bool.TryParse in Can_DisplayPrompts reads back.
            if (Expired)
                File.WriteAllText(disable_expiredprompt_filename, Display.ToString());
            else
                File.WriteAllText(disable_expiringprompt_filename, Display.ToString());
        }

        /// <summary>
        /// Returns true for a valid subscription or a valid trial and false otherwise;
        /// Display_Prompt and the saved expired choice only decide whether a dialog appears, never
        /// the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid(bool Display_Prompt, int? Reminder_DaysBefore)
        {
            Sub_Status = Get_SubscriptionStatus(out Renewal_Expiry_Date);
            if ((Sub_Status == subscription_status.valid_subscription) || (Sub_Status == subscription_status.valid_trial))
            {
                // Reminder_DaysBefore alone decides whether the reminder runs; the user's answer
                // is then saved to the expiring-prompt file.
                if (Reminder_DaysBefore != null)
                {
                    TimeSpan dd;
                    // Expiry 10 days ahead with a reminder of 14 gives 10 <= 14, so the dialog
                    // shows; an expiry of today gives 0.
                    dd = Renewal_Expiry_Date.Value.Date - DateTime.Today;
                    double Days_Before;
                    Days_Before = dd.TotalDays;
                    if (Days_Before <= (Reminder_DaysBefore ?? default(double)))
                    {
                        // Placeholder {0} is "only" for trials and empty for subscriptions, {1} is
                        // the product name, and {2} is the day count.
                        string __Message__ = string.Format("This plugin has a Trial Subscription. You currently have {0} {2} days of {1} remaining.", (Sub_Status == subscription_status.valid_subscription ? "" : "only"), Properties.Resources.Product_Name, Days_Before);
                        string __Title_Message__ = string.Format("Your trial subscription for {1} has {0} {2} days left", (Sub_Status == subscription_status.valid_subscription ? "" : "only"), Properties.Resources.Product_Name, Days_Before);
                        string __Details_Message__ = string.Format("You currently have {0} {2} days of your {1} subscription remaining. Please renew your subscription before it expires, otherwise the trial will be disabled. This will prevent use of the software to enter transactions in Act! Should your subscription expire, all licensing features of this software will be disabled, preventing transactions from being entered.", (Sub_Status == subscription_status.valid_subscription ? "" : "only"), Properties.Resources.Product_Name, Days_Before);
                        frmSubscriptionExpired dialog;
                        dialog = new frmSubscriptionExpired(Renewal_Expiry_Date, Properties.Resources.Product_Name, __Message__, __Title_Message__, __Details_Message__, "PLACEHOLDER", Properties.Resources.Web_Site, Properties.Resources.Product_Logo, true);
                        dialog.ShowDialog();
                        Save_DisplayPrompts(dialog.Continue_to_display_prompt, false);
                    }
                }
                return true;
            }
            // Both expired dialogs are skipped unless the caller asks for prompts and the saved
            // expired choice allows them.
            if (!(Display_Prompt && Can_DisplayPrompts(true)))
            {
                return false;
            }
            if (Sub_Status == subscription_status.expired_subscription)
            {
                // Shows the expiry date as a two-digit day, the full month name and a four-digit
                // year.
                string __Message__ = string.Format("Your {1} license has expired as of {0}", Renewal_Expiry_Date.Value.ToString("dd MMMM yyyy"), Properties.Resources.Product_Name);
                string __Title_Message__ = string.Format("Your subscription for {0} has expired", Properties.Resources.Product_Name);

                string __Details_Message__ = "";
                frmSubscriptionExpired dialog = new frmSubscriptionExpired(Renewal_Expiry_Date, Properties.Resources.Product_Name, __Message__, __Title_Message__, __Details_Message__, "PLACEHOLDER", Properties.Resources.Web_Site, Properties.Resources.Product_Logo, true);

                dialog.ShowDialog();

                Save_DisplayPrompts(dialog.Continue_to_display_prompt, true);
            }
            else
            {
                if (Sub_Status == subscription_status.expired_trial)
                {
                    string __Message__ = string.Format("Your Pay-Per-Transaction trial limit for {0} has been exceeded", Properties.Resources.Product_Name);
                    string __Title_Message__ = string.Format("30 day transaction trial for {0} has expired", Properties.Resources.Product_Name);
                    string __Details_Message__ = string.Format("This plugin has a Pay-Per-Transaction Trial which has expired.\r\n\r\nAll features are now disabled preventing any transaction entry.\r\n\r\nPlease Enter a Serial Number to activate the plugin or use Subscription Option for peace of mind unlimited transactions while you can.");

                    frmSubscriptionExpired dialog = new frmSubscriptionExpired(Renewal_Expiry_Date, Properties.Resources.Product_Name, __Message__, __Title_Message__, __Details_Message__, "PLACEHOLDER", Properties.Resources.Web_Site, Properties.Resources.Product_Logo, true);

                    dialog.ShowDialog();

                    Save_DisplayPrompts(dialog.Continue_to_display_prompt, true);
                }

            }
            // Reached for both expired statuses, whether or not a dialog was shown.
            return false;
        }

        /// <summary>
        /// This function determines the status of the subscription.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private subscription_status Get_SubscriptionStatus(out DateTime? Expiry_Renewal_Date)
        {
            // Subscription checks run before the trial, so an expired subscription is reported as
            // expired_subscription even if trial days remain.
            Expiry_Renewal_Date = null;
            if (Has_Subscription(out Expiry_Renewal_Date))
            {
                DateTime Today = DateTime.Today;
                // An expiry date equal to today still counts as valid.
                if (Expiry_Renewal_Date.HasValue && Expiry_Renewal_Date.Value >= Today)
                {
                    return subscription_status.valid_subscription;
                }
                return subscription_status.expired_subscription;
            }
            // When this check fails the trial is reported as expired, and Expiry_Renewal_Date
            // keeps whatever the trial check assigned, possibly null.
            if (Is_ValidTrial(out Expiry_Renewal_Date))
            {
                return subscription_status.valid_trial;
            }
            return subscription_status.expired_trial;
        }

        /// <summary>
        /// This subroutine is used to Get the status of the subscription
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Has_Subscription(out DateTime? Renewal_Date)
        {
            // The subscription file takes precedence; if it exists but is blank or not in an
            // accepted state, the global license is not consulted.
            if (File.Exists(subscription_filename))
            {
                string ATL = File.ReadAllText(subscription_filename);
                if (!string.IsNullOrWhiteSpace(ATL))
                {
                    Licensing actlicense;
                    actlicense = new Licensing(ac.actfwk);
                    string errormessages;
                    IxviVex.License.License.eLicenseState status;
                    // Any of the Subscribed, valid product license or valid trial license states
                    // counts as having a subscription, with the renewal date taken from the
                    // license.
                    status = actlicense.GetSubscriptionState(subscription_filename, out Renewal_Date, out errormessages);
                    if (status == License.License.eLicenseState.Subscribed || status == License.License.eLicenseState.valid_product_license || status == License.License.eLicenseState.valid_trial_license)
                    {
                        return true;
                    }
                }
            }
            else if (File.Exists(globallicense_filename))
            {
                Licensing actlicense2;
                actlicense2 = new Licensing(ac.actfwk);
                IxviVex.License.License.eLicenseState Globalstatus;
                string errormessages2;

                Globalstatus = actlicense2.GetSubscriptionState(globallicense_filename, out Renewal_Date, out errormessages2);
                if (Globalstatus == License.License.eLicenseState.Subscribed || Globalstatus == License.License.eLicenseState.valid_product_license || Globalstatus == License.License.eLicenseState.valid_trial_license)
                {
                    return true;
                }
            }
            // Clears the date on every failing path, including when GetSubscriptionState set a
            // date for a rejected state.
            Renewal_Date = null;
            return false;
        }

        /// <summary>
        /// Overwrites the subscription license file, which the next IsValid call reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Write_ATL(string ATL_TEXT)
        {
            File.WriteAllText(subscription_filename, ATL_TEXT);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Is_ValidTrial(out DateTime? Expiry_Date)
        {
            // Replaces the computed expiry with today plus the remaining days; a start 10 days ago
            // with a 30-day length gives 20 days and an expiry 20 days from today.
            int RemainingDays = Days_Remaining_Of_Trial(out Expiry_Date);
            if (RemainingDays > 0)
            {
                DateTime Today;
                Today = DateTime.Today;

                Expiry_Date = Today.AddDays((double)RemainingDays);
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int Days_Remaining_Of_Trial(out DateTime? Expiry_Date)
        {
            // The trial start day is stored as OLE Automation date text; the first read finds no
            // value, records today and grants the full trial length.
            RegClass.clsRegistry registry = new RegClass.clsRegistry();
            string sValue;
            sValue = registry.GetStringValue(Registry.CurrentUser, trial_path, trial_key);
            if (string.IsNullOrEmpty(sValue))
            {
                RegistryKey key = Registry.CurrentUser;
                string subKey = trial_path;
                string EncBase64 = trial_key;
                registry.SetStringValue(key, subKey, EncBase64, DateTime.Today.ToOADate().ToString());
                Expiry_Date = DateTime.Today.AddDays(trial_length);
                return trial_length;
            }
            try
            {
                DateTime TrialOriginalDate = DateTime.FromOADate(double.Parse(sValue));
                Expiry_Date = TrialOriginalDate.AddDays(trial_length);

                // A start day later than today yields zero days, so the trial reads as expired.
                if (DateTime.Today < TrialOriginalDate)
                {
                    return 0;
                }
                // Counts whole days since the start: 29 days gives 30 - 29 = 1 remaining, and 30
                // or more gives 0.
                TimeSpan diffdays = DateTime.Today.Date - TrialOriginalDate.Date;
                if (diffdays.TotalDays < trial_length)
                {
                    return trial_length - Convert.ToInt32(diffdays.TotalDays);
                }
                return 0;
            }
            catch
            {
                // A value that cannot be parsed yields no expiry date and zero days.
                Expiry_Date = null;

                return 0;
            }
        }

        /// <summary>
        /// Returns a disk identifier read through WMI for the given drive letter, using "C" when
        /// none is given, as the machine id sent on activation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPCID(string strDriveLetter)
        {
            if (strDriveLetter == "" || strDriveLetter == null)
            {
                strDriveLetter = "C";
            }
            ManagementObject colObjects;
            // The object path selects the logical disk by DeviceID together with an NTFS
            // file-system filter.
            colObjects = new ManagementObject("Win32_LogicalDisk.DeviceID=\"" + strDriveLetter + "\",FileSystem=\"NTFS\"");
            try { colObjects.Get(); } catch (NotImplementedException) { return Environment.MachineName; } // no WMI under Mono
            string pcId;
            pcId = colObjects["UniqueId"].ToString();
            return pcId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Activation Activate_Subscription(string Company_Name, string Contact_Name, string Email, string Serial_Number)
        {
            // Sends an empty product Id and the plugin's own Id as the plugin GUID.
            return Activate_Subscription(Company_Name, Contact_Name, Email, Serial_Number, Guid.Empty, ac.Plugin.Id.ToString());

        }


        /// <summary>
        /// Posts the activation details as JSON and, on success, saves the returned license text so
        /// the next status check finds a subscription; failures come back as an Activation whose
        /// error field holds the message instead of being thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Activation Activate_Subscription(string Company_Name, string Contact_Name, string Email, string Serial_Number, Guid Product_Id, string Plugin_Guid)
        {
            Activation model;
            model = new Activation();
            model.company = Company_Name;
            model.name = Contact_Name;
            model.email = Email;
            model.serial_number = Serial_Number;
            model.product_id = Product_Id;
            // Takes only the first character of the install path as the drive letter.
            model.machine_id = GetPCID(ac.installpath[0].ToString());
            model.plugin_guid = Plugin_Guid;
            try
            {
                HttpClient client;
                client = new HttpClient();
                client.BaseAddress = new Uri(api_url + "api/Activation");
                HttpRequestMessage request;
                request = new HttpRequestMessage(HttpMethod.Post, "");
                string json = JsonConvert.SerializeObject(model);
                HttpContent content = new StringContent(json);
                // Clearing the headers removes the default content type, so the body goes out with
                // only the APIKey header.
                content.Headers.Clear();
                content.Headers.Add("APIKey", "YOUR_API_KEY");
                request.Content = content;
                // Blocks on the asynchronous send and read until the response arrives.
                HttpResponseMessage response = client.SendAsync(request).Result;
                string responseString;
                responseString = response.Content.ReadAsStringAsync().Result;
                // Throws on a non-success status, which the catch below turns into an error
                // result.
                response.EnsureSuccessStatusCode();
                Activation y;
                y = JsonConvert.DeserializeObject<Activation>(responseString);
                if (y != null)
                {
                    // Writes the returned license text to the subscription file before returning.
                    File.WriteAllText(subscription_filename, y.atl);
                    return y;
                }
            }
            catch (Exception ex)
            {
                // Joins the outer and inner exception messages with a line break.
                return new Activation { error = ex.Message + (ex.InnerException == null ? "" : Environment.NewLine + ex.InnerException.Message) };
            }
            // Reached only when the response body deserializes to null.
            return null;
        }

    }

}
