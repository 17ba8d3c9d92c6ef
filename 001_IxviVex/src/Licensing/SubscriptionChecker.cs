/*
 * Decides whether the plugin may run by checking a stored subscription activation first and
 * falling back to a trial window kept in the current user's registry. CheckSubscription refreshes
 * SubscriptionStatus and ExpiryDate through GetSubscriptionStatus, which tries TryGetSubscription
 * and then TryGetTrial. It may then show a notice form and store, in per-plugin tag files, whether
 * the user wants further notices. DaysRemaining, IsTrialExpired and IsRenewalDue only read what
 * the last CheckSubscription left, so that call must come first. Activation posts customer details
 * to the subscription service and writes the returned key into the file that later checks read.
 */
using IxviVex;
using IxviVex.License;
using IxviVex.Trial_Subsciption;
using IxviVex.Trial_Subsciption.Forms;
using Microsoft.Win32;
using System;
using System.Net.Http;
using System.Runtime.InteropServices;

namespace Licensing
{
    class SubscriptionChecker
    {
        // Fields
        string serviceBaseUrl;
        /// <summary>
        /// Trial length in days, fixed at 30 by the constructor; both the first-run expiry date and
        /// the days-left count derive from it.
        /// </summary>
        int trialDaysPeriod;
        /// <summary>
        /// For subscription states this holds the subscription expiry, and for a valid trial it
        /// holds today plus the days left. For an expired trial it is first run plus the trial
        /// length, or null when the stored date cannot be parsed.
        /// </summary>
        public DateTime? ExpiryDate;
        /// <summary>
        /// Path under the current user's registry hive where the first-run date is kept as an OLE
        /// Automation date string.
        /// </summary>
        string trialRegistryKey;
        string trialRegistryValueName;
        private ActClass2 originatingClass;
        string pluginSystemName;
        string installPath;
        string subscriptionFilePath;
        string expiredPromptFilePath;
        string reminderPromptFilePath;
        /// <summary>
        /// Starts as invalid, so IsTrialExpired reports true until CheckSubscription has run.
        /// </summary>
        public subscription_status SubscriptionStatus;

        /// <summary>
        /// Gives whole days left only for a valid trial; for example, an expiry ten days from today
        /// gives 10. Every other status gives null.
        /// </summary>
        public int? DaysRemaining()
        {
            if (this.SubscriptionStatus == subscription_status.valid_trial)
            {
                return new int?(Convert.ToInt32(Math.Floor((this.ExpiryDate.Value.Date - DateTime.Today).TotalDays)));
            }
            int? nullable = null;
            return nullable;
        }

        public bool IsTrialExpired()
        {
            if (this.SubscriptionStatus == subscription_status.invalid)
            {
                return true;
            }
            return (this.SubscriptionStatus == subscription_status.expired_trial);
        }

        /// <summary>
        /// An expired subscription is always due. A valid one is due when its expiry falls within
        /// the next 30 days: expiring in 20 days gives true, and in 45 days gives false. Any trial
        /// or invalid state gives false.
        /// </summary>
        public bool IsRenewalDue()
        {
            if (this.SubscriptionStatus != subscription_status.valid_subscription)
            {
                if (this.SubscriptionStatus != subscription_status.expired_subscription)
                {
                    return false;
                }
            }
            else
            {
                DateTime? nullable = this.ExpiryDate;
                DateTime time = DateTime.Today.AddDays(30.0);

                // A valid subscription without an expiry date is treated as not due.
                if (!nullable.HasValue ? true : (nullable.GetValueOrDefault() >= time))
                {
                    return false;
                }
            }
            return true;
        }


        // Methods
        public SubscriptionChecker(ActClass2 _OriginatedFromClass, string _PluginSystemName, string _InstallPath)
        {
            // Base address of the subscription service
            this.serviceBaseUrl = IxviVex.Properties.Settings.Default.SubscriptionServiceUrl;


            // Trial period in days
            this.trialDaysPeriod = 30;

            // Set the Initial value of the Subscription Status to Invalid
            this.SubscriptionStatus = subscription_status.invalid;


            // Set defaults
            this.trialRegistryKey = @"SOFTWARE\TrialInformation";
            this.trialRegistryValueName = "FirstTimeOpen";

            this.ExpiryDate = null;
            this.originatingClass = _OriginatedFromClass;
            this.pluginSystemName = _PluginSystemName;
            this.installPath = _InstallPath;
            // The activation key file is written by activation and SaveSubscriptionFile. The two
            // tag files hold whether the user still wants the expired notice or the reminder
            // notice.
            this.subscriptionFilePath = ActClass2.getAppDataFileName(ActClass2.Get_PluginAssemblyName() + ".Subscription.Information");
            this.expiredPromptFilePath = ActClass2.getAppDataFileName(ActClass2.Get_PluginAssemblyName() + ".Reminder");
            this.reminderPromptFilePath = ActClass2.getAppDataFileName(ActClass2.Get_PluginAssemblyName() + ".Expired_Subscription_Reminder");
        }

        /// <summary>
        /// Reads the tag chosen by HasExpired, expecting True or False text; a missing, unreadable
        /// or unparseable tag means the notice is shown.
        /// </summary>
        bool ShouldDisplayPrompt(bool HasExpired)
        {

            string FilePath = !HasExpired ? this.reminderPromptFilePath : this.expiredPromptFilePath;

            // Contact the tag file on disk
            bool FPrompt;
            if (System.IO.File.Exists(FilePath))
                try { if (bool.TryParse(System.IO.File.ReadAllText(FilePath), out FPrompt)) return FPrompt; }
                catch { }
            return true;
        }

        /// <summary>
        /// Writes the flag as True or False so ShouldDisplayPrompt can parse it back with
        /// bool.TryParse.
        /// </summary>
        void SavePromptPreference(bool AllowFuturePrompt, bool HasExpired)
        { if (HasExpired) System.IO.File.WriteAllText(this.expiredPromptFilePath, AllowFuturePrompt.ToString()); else System.IO.File.WriteAllText(this.reminderPromptFilePath, AllowFuturePrompt.ToString()); }

        // Checks the subscription and displays a notice if necessary
        public bool CheckSubscription(bool InitialCall, int? Reminder_DaysBefore)
        {
            // Refreshes both public state fields on every call, so the query methods above reflect
            // the latest check.
            SubscriptionStatus = GetSubscriptionStatus(out ExpiryDate);

            // Only the two valid states return true; every other outcome goes to the expired
            // branch and returns false.
            if (SubscriptionStatus == subscription_status.valid_subscription || SubscriptionStatus == subscription_status.valid_trial)
            {
                // Check if we need to show a REMINDER for subscription expiry
                if (Reminder_DaysBefore.HasValue)
                {
                    DateTime Expiry = ExpiryDate.Value;
                    // Both sides are dates, so this is a whole-day count. With expiry in 5 days
                    // and Reminder_DaysBefore at 7 the reminder shows; with 10 days left it does
                    // not.
                    double DaysTilExpiry = (Expiry.Date - DateTime.Today).TotalDays;

                    if (DaysTilExpiry <= Reminder_DaysBefore)
                    {
                        // Display Reminder to Customer
                        string Message = string.Format("The {0} will expire on {1} (Remaining no of Days {2}).\r\n\r\nClick FEEDBACK button to send feedback from within the application.\r\n\r\nPlease email sales@crm-vendor.example to update {0} subscription.", (this.SubscriptionStatus == subscription_status.valid_trial ? "trial period" : "subscription"), this.pluginSystemName, DaysTilExpiry);
                        string ActionMsg = string.Format("The {0} will expire in {2} days time on {1}. Please renew.", (this.SubscriptionStatus == subscription_status.valid_trial ? "trial period" : "subscription"), this.pluginSystemName, DaysTilExpiry);
                        string AdditionalMsg = string.Format("The {0} will expire in XXX days time on {1}. Please renew.", (this.SubscriptionStatus == subscription_status.valid_trial ? "trial period" : "subscription"), this.pluginSystemName, DaysTilExpiry);
                        frmSubscriptionExpired frmInstance = new frmSubscriptionExpired(ExpiryDate, this.pluginSystemName, Message, ActionMsg, AdditionalMsg, "A notice will be displayed when ACT<sup>!</sup> opens for a period after the PURCHASE EXPIRY/TRIAL date", this.installPath, null, true);

                        frmInstance.Show();
                        // Records the user's choice in the reminder tag.
                        SavePromptPreference(frmInstance.Continue_to_display_prompt, false);
                    }
                }
                return true;
            }
            else
            { // Display the expired notice only on the initial call
                // Both expired states share the expired tag, so declining one notice also silences
                // the other.
                if (InitialCall && ShouldDisplayPrompt(true))
                {
                    if (SubscriptionStatus == subscription_status.expired_subscription)
                    {
                        // The expiry date is printed as weekday, day, month name and year.
                        string Message = string.Format("The subscription expired on {0}.\r\n\r\n\r\n\r\n\r\nClick FEEDBACK button to send feedback from within the application.\r\n\r\nPlease email sales@crm-vendor.example to renew {1} subscription.", this.ExpiryDate.Value.ToString("dddd, d MMMM yyyy"), pluginSystemName);
                        string ActionMsg = string.Format("Please email sales@crm-vendor.example to renew {0} subscription.", pluginSystemName);
                        string AdditionalMsg = "";
                        frmSubscriptionExpired frmInstance = new frmSubscriptionExpired(ExpiryDate, this.pluginSystemName, Message, ActionMsg, AdditionalMsg, "A notice will be displayed when ACT<sup>!</sup> opens for a period after the subscription expires", this.installPath, null, true);

                        frmInstance.Show();
                        SavePromptPreference(frmInstance.Continue_to_display_prompt, true);
                    }
                    else if (SubscriptionStatus == subscription_status.expired_trial)
                    {
                        string Message = string.Format("The {0} has expired.", this.pluginSystemName);
                        string ActionMsg = "";
                        string AdditionalMsg = string.Format("");
                        frmSubscriptionExpired frmInstance = new frmSubscriptionExpired(ExpiryDate, this.pluginSystemName, Message, ActionMsg, AdditionalMsg, "A notice will be displayed when ACT<sup>!</sup> opens for a period after the subscription trial expires", this.installPath, null, true);

                        frmInstance.Show();
                        SavePromptPreference(frmInstance.Continue_to_display_prompt, true);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A subscription file the licensing check accepts always wins over the trial. It is valid
        /// only when its date is today or later, and an accepted subscription with no date counts
        /// as expired. Otherwise the registry trial decides. This method never returns invalid.
        /// </summary>
        subscription_status GetSubscriptionStatus(out DateTime? Subscription_Information)
        {
            Subscription_Information = null;
            if (this.TryGetSubscription(out Subscription_Information))
                return (Subscription_Information.HasValue && Subscription_Information >= DateTime.Today) ? subscription_status.valid_subscription : subscription_status.expired_subscription;
            else
            {
                if (this.TryGetTrial(out Subscription_Information)) return subscription_status.valid_trial;
                else return subscription_status.expired_trial;
            }
        }

        /// <summary>
        /// Accepts the subscription file only when it exists, is not blank, and the licensing check
        /// reports Valid, Online or Offline; any other outcome clears the date and returns false.
        /// </summary>
        bool TryGetSubscription(out DateTime? Subscription_Information)
        {
            if (System.IO.File.Exists(this.subscriptionFilePath))
            {
                string Customer_Unique_Activation_ID = System.IO.File.ReadAllText(this.subscriptionFilePath);
                if (!string.IsNullOrWhiteSpace(Customer_Unique_Activation_ID))
                {
                    // The file path, not the text just read, is handed to the licensing check; the
                    // read text only serves the blank test.
                    IxviVex.License.License.eLicenseState State = this.originatingClass.Licensing.GetSubscriptionState(this.subscriptionFilePath, out Subscription_Information, out string ServerErrorMsg);

                    switch (State)
                    {
                        case IxviVex.License.License.eLicenseState.Valid:
                        case IxviVex.License.License.eLicenseState.Online:
                        case IxviVex.License.License.eLicenseState.Offline:
                            return true;
                    }
                }
            }

            Subscription_Information = null;
            return false;
        }

        public void SaveSubscriptionFile(string License_Key)
        { System.IO.File.WriteAllText(this.subscriptionFilePath, License_Key); }


        bool TryGetTrial(out DateTime? Trial_Information)
        {
            int daysRemaining = GetTrialDaysRemaining(out Trial_Information);
            // Zero means expired, which also covers an unreadable or future first-run date.
            if (daysRemaining > 0)
            {
                // Replaces the date from GetTrialDaysRemaining with today plus the days left.
                Trial_Information = DateTime.Today.AddDays(daysRemaining);
                return true;
            }
            return false;
        }

        int GetTrialDaysRemaining(out DateTime? Trial_Information)
        {
            RegClass.clsRegistry isreg = new RegClass.clsRegistry();
            string value = isreg.GetStringValue(Registry.CurrentUser, this.trialRegistryKey, this.trialRegistryValueName);

            // On first run, records today and grants the full 30 days.
            if (string.IsNullOrEmpty(value))
            {
                isreg.SetStringValue(Registry.CurrentUser, this.trialRegistryKey, this.trialRegistryValueName, DateTime.Today.ToOADate().ToString());
                Trial_Information = DateTime.Today.AddDays(this.trialDaysPeriod);
                return this.trialDaysPeriod;
            }
            else
            {
                try
                {
                    DateTime FirstTimeOpen = DateTime.FromOADate(double.Parse(value));
                    Trial_Information = FirstTimeOpen.AddDays(this.trialDaysPeriod);
                    // A first-run date later than today, as when the clock is set back, ends the
                    // trial at once.
                    if (DateTime.Today < FirstTimeOpen)
                        return 0;

                    // For example, a first run 10 days ago gives 30 - 10 = 20, and 30 or more days
                    // gives 0.
                    if ((DateTime.Today.Date - FirstTimeOpen.Date).TotalDays < this.trialDaysPeriod)
                        return this.trialDaysPeriod - Convert.ToInt32(((TimeSpan)(DateTime.Today.Date - FirstTimeOpen.Date)).TotalDays);
                    else
                        return 0;
                }
                catch
                {
                    // An unparseable stored value ends the trial with no date. The value is not
                    // rewritten, so later runs also find the trial expired.
                    Trial_Information = null;
                    return 0;
                }
            }
        }

        // Retrieves the volume serial number of the given drive
        string GetVolumeSerial(string drive)
        {
            // Takes a drive letter without a colon; the WMI path built next adds the colon, so C
            // becomes Win32_LogicalDisk.DeviceID="C:".
            if (drive == "" || drive == null) drive = "C"; // Default to C if it has not been set, or is not sent through
            System.Management.ManagementObject disk = new System.Management.ManagementObject(@"Win32_LogicalDisk.DeviceID=""" + drive + @":""");
            try { disk.Get(); }
            catch (NotImplementedException) { return ""; } // no WMI (Mono): the volume serial is unknown
            // The serial as WMI reports it becomes the machine identifier in activation requests.
            return disk["VolumeSerialNumber"].ToString();
        }


        public Subscription__Web_API.Models.Activation Activate(string Company, string Name, string Email, string Product_Serial_Key)
        {
            // Sends an empty product id and the plugin assembly's GUID.
            return this.SendActivationRequest(Company, Name, Email, Product_Serial_Key, Guid.Empty, ActClass2.Get_CurrentAssemblyGuid().ToString());
        }
        
        public Subscription__Web_API.Models.Activation SendActivationRequest(string Company, string Name, string Email, string Product_Serial_Key, Guid Product_ID, string Plugin_Assembly_Guid)
        {
            // machine_id ties the activation to the volume serial of the drive named by the
            // install path's first character, such as C for a path on C:.
            Subscription__Web_API.Models.Activation activation = new Subscription__Web_API.Models.Activation
            {
                company = Company,
                name = Name,
                email = Email,
                serial_number = Product_Serial_Key,
                product_id = Product_ID,
                machine_id = this.GetVolumeSerial(this.originatingClass.installpath[0].ToString()),
                plugin_guid = Plugin_Assembly_Guid
            };
            try
            {
                // The service path is appended to the configured base address, and the request,
                // whose own URI is empty, posts to that full address.
                string URL = this.serviceBaseUrl + "/Test/ACT_Plugin_PHP/Subscription.php";

                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    //Set the base address
                    client.BaseAddress = new Uri(URL);

                    // Call asynchronous network methods in a try/catch block to handle exceptions
                    using (System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, ""))
                    {
                        string json = Newtonsoft.Json.JsonConvert.SerializeObject(activation);

                        using (System.Net.Http.HttpContent content = new System.Net.Http.StringContent(json))
                        {
                            // StringContent sets a text/plain content type by default, so clearing
                            // the headers first avoids a duplicate Content-Type when JSON is
                            // declared.
                            content.Headers.Clear();
                            content.Headers.Add("Content-Type", "application/json");

                            request.Content = content;

                            // Blocks on .Result, so the calling thread waits for the whole
                            // exchange.
                            using (var response = client.SendAsync(request).Result)
                            {
                                // The body is read before the status check, but a non-success
                                // status still throws and ends in the catch below.
                                string errorResponse = response.Content.ReadAsStringAsync().Result;
                                response.EnsureSuccessStatusCode();

                                Subscription__Web_API.Models.Activation clientInstance = Newtonsoft.Json.JsonConvert.DeserializeObject<Subscription__Web_API.Models.Activation>(errorResponse);

                                // Store the activation returned by the server
                                if (clientInstance != null)
                                {
                                    // The atl value becomes the subscription file's contents,
                                    // which TryGetSubscription later passes to the licensing
                                    // check.
                                    System.IO.File.WriteAllText(this.subscriptionFilePath, clientInstance.atl);
                                    return clientInstance;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // Any failure, whether network, HTTP status or JSON, comes back as an Activation
                // carrying only the error message instead of an exception.
                Subscription__Web_API.Models.Activation clientInstance = new Subscription__Web_API.Models.Activation();
                clientInstance.error = E.Message;
                return clientInstance;
            }
            // Reached only when the response body deserializes to null.
            return null;
        }
    }
}
