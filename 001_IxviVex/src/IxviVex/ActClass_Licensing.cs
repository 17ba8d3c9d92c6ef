using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Act.UI;
using Act.Framework;
using IxviVex.License;

namespace IxviVex
{
    public class ActClass_Licensing
    {


        #region MEMBERS
        private ActClass2 actClass2;
        private ActFramework actFramework;
        private ActApplication actApplication;
        #endregion

        public ActClass_Licensing(ActClass2 _ActClass2)
        {
            actClass2 = _ActClass2;
            actFramework = actClass2.Framework;
            actApplication = actClass2.actapp;
        }


        /// <summary>
        /// Returns the serial numbers for all current ACT! serials (one line per 
        /// serial number returned).
        /// </summary>
        public string[] getACTserialnumbers()
        {
            string[] serialNumbers = actFramework.LicenseManager.GetSerialNumbers();
            return serialNumbers;
        }


        /// <summary>
        /// Calls 'processLicenseState(...)' using a default plugin name (based on 
        /// the current plugin assembly name) for licenseFilename.
        /// </summary>
        public string processLicenseState(License.License.eLicenseState _LicenseState)
        {
            string sLicenseState = processLicenseState(_LicenseState, getCurrentAssemblyName() + "_License.dat", getCurrentAssemblyName() + "_Trial.dat", true);
            return sLicenseState;
        }


        /// <summary>
        /// Calls 'processLicenseState(...)' using a default plugin name (based on 
        /// the current plugin assembly name) for licenseFilename.
        /// </summary>
        public string processLicenseState(License.License.eLicenseState _LicenseState, bool _Prompt)
        {
            string sLicenseState = processLicenseState(_LicenseState, getCurrentAssemblyName() + "_License.dat", getCurrentAssemblyName() + "_Trial.dat", _Prompt);
            return sLicenseState;
        }


        /// <summary>
        /// Calls 'processLicenseState(...)' using a plugin name to specify the licenseFilename.
        /// </summary>
        public string processLicenseState(License.License.eLicenseState _LicenseState, string _ProductName, bool _Prompt)
        {
            string processLicenseState = this.processLicenseState(_LicenseState, _ProductName + "_License.dat", _ProductName + "_Trial.dat", _Prompt);
            return processLicenseState;
        }


        /// <summary>
        /// Returns a suitable message if the LicenseState is not in a valid state 
        /// for the plugin, otherwise returns an empty string. 
        /// <para>If the _Prompt flag is set, then the user will also be shown the 
        /// message when there is a problem.</para>
        /// </summary>
        public string processLicenseState(License.License.eLicenseState _LicenseState, string _PluginName, string _LicenseFilename, bool _Prompt)
        {
            string licensingMessage = string.Empty;
            if (_LicenseState == License.License.eLicenseState.LicenseExpired)
            {
                licensingMessage = string.Format("The license for the plugin '{0}' has expired. You cannot use the plugin until your license is renewed.", _PluginName);
                if (_Prompt && Environment.UserInteractive)
                {
                    MessageBox.Show(licensingMessage, "License Expired", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else if (_LicenseState == License.License.eLicenseState.TrialExpired)
            {
                licensingMessage = string.Format("The trial license '{0}' for the plugin has expired. You cannot use the plugin until your license is obtained. Please email support@vendor.example for assistance.", _LicenseFilename);
                if (_Prompt && Environment.UserInteractive)
                {
                    MessageBox.Show(licensingMessage, "Trial Expired", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else if (_LicenseState == License.License.eLicenseState.InvalidLicense)
            {
                licensingMessage = string.Format("This license '{0}' for the plugin is invalid.", _LicenseFilename);
                if (_Prompt && Environment.UserInteractive)
                {
                    string[] serNums = getACTserialnumbers();
                    StringBuilder sb = new StringBuilder();
                    foreach (string s in serNums)
                    {
                        sb.AppendLine(s);
                    }
                    if (Environment.UserInteractive)
                    {
                        MessageBox.Show(licensingMessage + Environment.NewLine + Environment.NewLine + sb.ToString(), "Invalid License", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
            else if (_LicenseState == License.License.eLicenseState.LicenseNotFound)
            {
                licensingMessage = string.Format("The license '{0}' has not been provided.", _LicenseFilename);
                if (_Prompt && Environment.UserInteractive)
                {
                    MessageBox.Show(licensingMessage, "License Not Found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            return licensingMessage;
        }


        /// <summary>
        /// Returns true if the plugin state is either licensed or a valid trial 
        /// </summary>
        public bool isValidateLicenseState(License.License.eLicenseState _LicState)
        {
            bool okay = _LicState == License.License.eLicenseState.TrialOk
                    || _LicState == License.License.eLicenseState.LicenseValid;
            return okay;
        }


        /// <summary>
        /// Returns an eLicenseState value representing the current level of licensing 
        /// this plugin has, using the default license filename of this assembly.
        /// </summary>
        public License.License.eLicenseState getLicenseState()
        {
            License.License.eLicenseState state = getLicenseState(getDefaultLicenseFileName());
            return state;
        }


        /// <summary>
        /// Given the path to a product's license or trial license certificate, returns a 
        /// description containing the certificate filename, the current ACT! serial numbers 
        /// and the plugin GUID.
        /// </summary>
        public string getSerialNumbers(string _LicenseFilename)
        {
            StringBuilder info = new StringBuilder();
            info.AppendLine($"Certificate Filename: {_LicenseFilename}");
            info.Append("Current ACT! Serial Numbers: ");
            License.License lic = new License.License(_LicenseFilename);
            string[] serNums = actFramework.LicenseManager.GetSerialNumbers();
            License.License.eLicenseState state;
            if (serNums != null && serNums.Length > 0)
            {
                foreach (string s in serNums)
                {
                    info.Append(s);
                    info.Append("; ");
                }
                info.AppendLine();
            }
            else
            {
                info.AppendLine("Unable to retrieve");
            }
            info.AppendLine($"Plugin GUID: {getCurrentAssemblyGuid()}");
            if (serNums != null && serNums.Length > 0)
            {
                state = lic.GetLicenseState(getCurrentAssemblyGuid(), serNums);
            }
            else
            {
                state = License.License.eLicenseState.TrialOk;
            }
            string infoResult = info.ToString();
            return infoResult;
        }


        /// <summary>
        /// Given the path to a product's license or trial license certificate, checks it against 
        /// the current ACT! serial numbers so we can see if we are licensed, on trial, or 
        /// unlicensed for this module. Warns the user when the expiry date is less than 
        /// five days away.
        /// </summary>
        public License.License.eLicenseState getLicenseState(string _LicenseFilename)
        {
            License.License lic = new License.License(_LicenseFilename);
            string[] serNums = actFramework.LicenseManager.GetSerialNumbers();
            License.License.eLicenseState state;
            if (serNums != null && serNums.Length > 0)
            {
                state = lic.GetLicenseState(getCurrentAssemblyGuid(), serNums);
            }
            else
            {
                state = License.License.eLicenseState.TrialOk;
            }
            if (state == License.License.eLicenseState.TrialOk)
            {
                TimeSpan ts = lic.ExpiryDate - DateTime.Today;
                if (ts.TotalDays < 5 && Environment.UserInteractive)
                {
                    MessageBox.Show(
                        "The license for the plugin '" + getCurrentAssemblyName() +
                        "' will expire in just " + Math.Floor(ts.TotalDays) + " days on " +
                        lic.ExpiryDate.ToString("d") + ".", "Plugin Expiry!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            License.License.eLicenseState licStateInfo = state;
            return licStateInfo;
        }


        /// <summary>
        /// Additional check on the license given a certificate filename. In particular the function
        /// returns the expiry date of the plugin license (and certificate) so it can be checked
        /// against the current date.
        /// </summary>
        public License.License.eLicenseState getLicenseState(string _LicenseFilename, bool _DisplayPrompt, out DateTime? _ExpiryDate)
        {
            _ExpiryDate = null;
            License.License lic = new License.License(_LicenseFilename);
            string[] serNums = actFramework.LicenseManager.GetSerialNumbers();
            License.License.eLicenseState state;
            if (serNums != null && serNums.Length > 0)
            {
                state = lic.GetLicenseState(getCurrentAssemblyGuid(), serNums);
            }
            else
            {
                state = License.License.eLicenseState.TrialOk;
            }
            if (state == License.License.eLicenseState.TrialOk)
            {
                _ExpiryDate = lic.ExpiryDate;
                TimeSpan ts = lic.ExpiryDate - DateTime.Today;
                if (_DisplayPrompt && ts.TotalDays < 5 && Environment.UserInteractive)
                {
                    MessageBox.Show(
                        "The license for the plugin '" + getCurrentAssemblyName() +
                        "' will expire in just " + Math.Floor(ts.TotalDays) + " days on " +
                        lic.ExpiryDate.ToString("d") + ".", "Plugin Expiry!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else if (state == License.License.eLicenseState.LicenseExpired)
            {
                _ExpiryDate = lic.ExpiryDate;
            }
            License.License.eLicenseState licStateInfo = state;
            return licStateInfo;
        }


        /// <summary>
        /// Special variant of GetLicenseState to return, for the Quotes module, the 
        /// status of our subscription and prepare a suitable prompt when the expiry
        /// date is near or past.
        /// </summary>
        /// <param name="licenseFilename">Path to the subscription license certificate.</param>
        /// <param name="expiryDate">Receives the expiry date of the certificate.</param>
        /// <param name="expiryPrompt">Receives the prompt when fewer than five days remain.</param>
        public License.License.eLicenseState GetSubscriptionState(string licenseFilename, out DateTime? expiryDate, out string expiryPrompt)
        {
            expiryDate = null;
            expiryPrompt = string.Empty;

            License.License lic = new License.License(licenseFilename);
            expiryDate = lic.ExpiryDate;
            var timeleft = lic.ExpiryDate - DateTime.Today;
            if (timeleft.TotalDays < 5)
            {
                expiryPrompt =
                   "Current " + getCurrentAssemblyName() +
                   " licensing only has " + Math.Floor(timeleft.TotalDays) + " days remaining before expiring on " +
                   lic.ExpiryDate.ToString("d") + "." + Environment.NewLine + Environment.NewLine +
                   "Please renew your subscription to continue using the plugin.";
            }
            var licStateInfo = (timeleft.TotalDays >= 0) ? License.License.eLicenseState.LicenseValid : License.License.eLicenseState.LicenseExpired;
            return licStateInfo;
        }


        /// <summary>
        /// Given the GUID of the vendor-validated license and the path to a license certificate, 
        /// checks it against the current ACT! serial numbers so we can see if we are licensed, 
        /// on trial, or unlicensed for this module.
        /// </summary>
        public License.License.eLicenseState getLicenseState(Guid _PluignID, string _LicenseFilename)
        {
            License.License lic = new License.License(_LicenseFilename);
            License.License.eLicenseState licStateInfo = lic.GetLicenseState(_PluignID, actFramework.LicenseManager.GetSerialNumbers());
            return licStateInfo;
        }

        public string GetNotes(string _LicenseFilename)
        {
            License.License lic = new License.License(_LicenseFilename);
            var notes = lic.Notes;
            return notes;
        }

        /// <summary>
        /// Given the plug-in assembly that created the ActClass2, extracts it's ID from it's GuidAttribute.
        /// This may not function while debugging in the ACT! environment since the executing 
        /// assembly may be Act.Exe.
        /// </summary>
        public System.Guid getCurrentAssemblyGuid()
        {
            object[] attribs = actClass2.PluginAssembly.GetCustomAttributes(
            typeof(System.Runtime.InteropServices.GuidAttribute), false);
            System.Guid result = attribs.Length > 0
                 ? new Guid(((System.Runtime.InteropServices.GuidAttribute)(attribs[0])).Value)
                 : Guid.Empty;
            return result;
        }


        /// <summary>
        /// Given the plug-in assembly that created the ActClass2, extracts its AssemblyName. 
        /// This may not function while debugging in the ACT! environment since the executing 
        /// assembly may be Act.Exe.
        /// </summary>
        public string getCurrentAssemblyName()
        {
            System.Reflection.AssemblyName thisAssembly = actClass2.PluginAssembly.GetName();
            string assyName = thisAssembly.Name;
            return assyName;
        }

        /// <summary>
        /// Returns the default filename of the plugin's vendor-validated license 
        /// in the install path.
        /// </summary>
        public string getDefaultLicenseFileName()
        {
            string licenseFilename = $"{actClass2.installpath}\\{getCurrentAssemblyName()}_License.dat";
            return licenseFilename;
        }


    }
}
