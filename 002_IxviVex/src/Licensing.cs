/*
 * Decides whether this plugin may run under Act! by loading .mlf license files through
 * IxviVex.License.License and combining them with data from the Act! framework: the host's serial
 * numbers, its active user count and its current database. The license path is derived from the
 * executing assembly's location, with a per-database variant that GetLicenseState() prefers when
 * it exists on disk. The GetLicenseState overloads and GetSubscriptionState turn a file into an
 * eLicenseState and, when expiry is near, a user-facing prompt. processLicenseState then maps a
 * state to an error message, empty when there is nothing to report, and GetSerialNumbers builds a
 * diagnostic text from the same inputs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Reflection;

using System.Runtime.InteropServices;

using IxviVex.License;

using Act.Framework;



namespace IxviVex
{
    public class Licensing
    {

        /// <summary>
        /// Source of the Act! serial numbers, the active user count and the current database name
        /// for the instance methods; the static methods read only a license file.
        /// </summary>
        private ActFramework actfwk;
        public Licensing(ActFramework actfwk) { this.actfwk = actfwk; }

        #region ** Static Methods **
        /// <summary>
        /// A license whose ExpiryDate is DateTime.MaxValue is treated as never expiring and
        /// reported as null; any other date is returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime? GetExpiryDate(string atlFilename)
        {
            IxviVex.License.License license = new IxviVex.License.License(atlFilename);
            return (license.ExpiryDate == DateTime.MaxValue) ? null : (DateTime?)license.ExpiryDate;
        }

        /// <summary>
        /// Returns the raw notes text; GetPerUserLicenseState reads this same field as the
        /// permitted user count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNotes(string atlFilename)
        {
            IxviVex.License.License license = new IxviVex.License.License(atlFilename);
            return license.Notes;
        }

        /// <summary>
        /// Returns whatever the Act! license manager reports, which may be null or empty; callers
        /// in this class check for null before using it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] getACTserialnumbers()
        {
            return actfwk.LicenseManager.GetSerialNumbers();
        }


        /// <summary>
        /// Checks the default license file in two stages: first the active user count against a
        /// limit parsed from the license notes, then the serial-number match against a fixed plugin
        /// Guid rather than the assembly's GuidAttribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IxviVex.License.License.eLicenseState GetPerUserLicenseState(out int licenseUserCount)
        {
            // Work out the default license filename.
            string defaultLicenseFnm = GetDefaultLicenseFileName();

            // Load the license.
            IxviVex.License.License license = new IxviVex.License.License(defaultLicenseFnm);

            // How many users are there?
            int numberOfUsers = actfwk.Users.ActiveUserCount;

            // The permitted user count is held in the license notes.
            int.TryParse(license.Notes, out licenseUserCount);

            // Specify if concurrent users license has been exceeded.  True if current number is over allowed amount.
            bool exceededLicense = numberOfUsers > licenseUserCount;

            // If the notes are "10" and Act! reports 12 active users, 12 > 10 gives Invalid. Notes
            // that do not parse as an integer leave the limit at 0, so any active user gives
            // Invalid, and 0 is also what the caller receives as the user count.
            if (exceededLicense)
            {
                return IxviVex.License.License.eLicenseState.Invalid;
            }

            // We need an Act! SN...
            string[] actSerialNumbers = getACTserialnumbers();

            // With no serial numbers to match, the license is not checked further and the
            // user-count test alone decides the result.
            if (actSerialNumbers == null || actSerialNumbers.Length == 0)
            {
                return IxviVex.License.License.eLicenseState.Valid;
            }

            // What is the license state for this combination?
            return license.GetLicenseState(new Guid("fcfcfb82-2d2d-40ab-a61b-f1de8db7b1ab"), actSerialNumbers);
        }
        #endregion

        /// <summary>
        /// Prefers the per-database license file when it exists and otherwise uses the default file
        /// next to the assembly; the expiry prompt from the inner call is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IxviVex.License.License.eLicenseState GetLicenseState()
        {
            // Check the nature of the license.
            string licenseFilename = GetDatabaseLicenseFileName();
            bool useDbLic = File.Exists(licenseFilename);

            // Return either state.
            string expiryPrompt;
            return useDbLic ? GetLicenseState(licenseFilename, out expiryPrompt) : GetLicenseState(GetDefaultLicenseFileName(), out expiryPrompt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IxviVex.License.License.eLicenseState GetLicenseState(out string expiryPrompt)
        {
            // Work out the default license filename.
            string defaultLicenseFilename = GetDefaultLicenseFileName();
            return GetLicenseState(defaultLicenseFilename, out expiryPrompt);
        }

        /// <summary>
        /// A missing file gives Invalid before anything is loaded. When Act! reports no serial
        /// numbers, the license is not matched and counts as Valid, but its expiry date is still
        /// used for the prompt. Only a Valid state reaches the expiry check; every other state
        /// returns with an empty prompt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IxviVex.License.License.eLicenseState GetLicenseState(string licenseFilename, out string expiryPrompt)
        {
            expiryPrompt = string.Empty;

            // Check the license file exists.
            bool found = File.Exists(licenseFilename);

            if (!found)
            {
                // Something wrong with license, activated but the MLF file is MIA.
                return IxviVex.License.License.eLicenseState.Invalid;
            }

            // Load the MLF.
            IxviVex.License.License license = new IxviVex.License.License(licenseFilename);

            // Get the Act! serial numbers.
            string[] actSerialNumbers = actfwk.LicenseManager.GetSerialNumbers();

            // Return either state.
            IxviVex.License.License.eLicenseState ifExpr;
            if (actSerialNumbers != null && actSerialNumbers.Length > 0)
            {
                ifExpr = license.GetLicenseState(GetCurrentAssemblyGuid(), actSerialNumbers);
            }
            else
            {
                ifExpr = IxviVex.License.License.eLicenseState.Valid;
            }
            IxviVex.License.License.eLicenseState licenseState = ifExpr;
            bool result = licenseState == IxviVex.License.License.eLicenseState.Valid;

            if (!result)
            {
                return licenseState;
            }

            // Check how long is left.
            TimeSpan expiresIn = license.ExpiryDate - DateTime.Today;

            // The prompt is only shown if the license expires within the next 5 days.
            bool showPrompt = expiresIn.TotalDays < 5;

            // Example: an expiry at noon three days from today gives TotalDays 3.5, which is under
            // 5, so the prompt says 3 days. An expiry two days in the past gives -2 and still
            // shows the prompt.
            if (showPrompt)
            {
                expiryPrompt = string.Concat(new string[]
                {
                    "Your licence for ", GetCurrentAssemblyName(), " will expire soon.", Environment.NewLine,
                    "It expires in ", Math.Floor(expiresIn.TotalDays).ToString(),
                    " days, on ", license.ExpiryDate.ToString("dd/MM/yyyy"), ".",
                    Environment.NewLine, Environment.NewLine,
                    "Failing to renew will prevent your software from working."
                });
            }

            // Return state.
            return licenseState;
        }

        /// <summary>
        /// Works like the two-output overload but skips the File.Exists check and also reports the
        /// expiry date. That date stays null unless the state is Valid or ExceededState.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IxviVex.License.License.eLicenseState GetLicenseState(string licenseFilename, out DateTime? expiryDate, out string expiryPrompt)
        {
            expiryDate = null;
            expiryPrompt = string.Empty;

            IxviVex.License.License license = new IxviVex.License.License(licenseFilename);

            // Get the Act! serial numbers.
            string[] actSerialNumbers = actfwk.LicenseManager.GetSerialNumbers();

            // Return either state.
            IxviVex.License.License.eLicenseState licenseState;
            if (actSerialNumbers != null && actSerialNumbers.Length > 0)
            {
                licenseState = license.GetLicenseState(GetCurrentAssemblyGuid(), actSerialNumbers);
            }
            else
            {
                licenseState = IxviVex.License.License.eLicenseState.Valid;
            }

            if (licenseState == IxviVex.License.License.eLicenseState.Valid)
            {
                expiryDate = license.ExpiryDate;

                TimeSpan expiresIn = license.ExpiryDate - DateTime.Today;

                if (expiresIn.TotalDays < 5)
                {
                    expiryPrompt = string.Concat(new string[]
                    {
                        "Your licence for ", GetCurrentAssemblyName(), " will expire soon.", Environment.NewLine,
                        "It expires in ", Math.Floor(expiresIn.TotalDays).ToString(),
                        " days, on ", license.ExpiryDate.ToString("dd/MM/yyyy"), ".",
                        Environment.NewLine, Environment.NewLine,
                        "Failing to renew will prevent your software from working."
                    });
                }
            }
            else if (licenseState == IxviVex.License.License.eLicenseState.ExceededState)
            {
                expiryDate = license.ExpiryDate;
            }

            return licenseState;
        }

        /// <summary>
        /// The state here comes from the expiry date alone, not from serial numbers. An expiry
        /// today gives 0 days, Subscribed, and a prompt saying 0 days; an expiry yesterday gives -1
        /// and ExceededState. The expiry date is returned for both outcomes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IxviVex.License.License.eLicenseState GetSubscriptionState(string licenseFilename, out DateTime? expiryDate, out string expiryPrompt)
        {
            expiryPrompt = string.Empty;

            IxviVex.License.License license = new IxviVex.License.License(licenseFilename);
            expiryDate = license.ExpiryDate;

            // Check if expired.
            TimeSpan expiresIn = license.ExpiryDate - DateTime.Today;

            // The prompt is only shown if the license has expired or if it expires within the next 5 days.
            bool showPrompt = expiresIn.TotalDays < 5;

            // Set the prompt text.
            if (showPrompt)
            {
                expiryPrompt = "Your licence for " + GetCurrentAssemblyName() + " expires in " + Math.Floor(expiresIn.TotalDays) + " days, on " + license.ExpiryDate.ToString("dd/MM/yyyy") + "." + Environment.NewLine + Environment.NewLine + "Failing to renew your subscription will prevent you from using the plugin in the future.";
            }

            // Return state.
            return expiresIn.TotalDays >= 0 ? IxviVex.License.License.eLicenseState.Subscribed : IxviVex.License.License.eLicenseState.ExceededState;
        }

        /// <summary>
        /// Lets the caller choose the plugin Guid and the file. Unlike the other overloads, it
        /// passes the Act! serial numbers on with no null or empty check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IxviVex.License.License.eLicenseState GetLicenseState(Guid _PluignID, string _LicenseFilename)
        {
            IxviVex.License.License license = new IxviVex.License.License(_LicenseFilename);
            IxviVex.License.License.eLicenseState licenseState = license.GetLicenseState(_PluignID, actfwk.LicenseManager.GetSerialNumbers());
            return licenseState;
        }


        /// <summary>
        /// Only Subscribed and Valid count as usable; every other state, including ExceededState
        /// and NoState, does not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isValidLicenseState(IxviVex.License.License.eLicenseState licenseState)
        {
            return licenseState == IxviVex.License.License.eLicenseState.Subscribed || licenseState == IxviVex.License.License.eLicenseState.Valid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string processLicenseState()
        {
            return processLicenseState(GetLicenseState());
        }

        /// <summary>
        /// The file name in the message is the assembly name plus .mlf. It is a label for the text,
        /// not the path that was checked, which may have been the per-database file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string processLicenseState(IxviVex.License.License.eLicenseState licenseState)
        {
            return processLicenseState(licenseState, GetCurrentAssemblyName() + ".mlf", GetCurrentAssemblyName() + " plugin");

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string processLicenseState(IxviVex.License.License.eLicenseState _LicenseState, bool _Prompt)
        {

            return processLicenseState(_LicenseState, GetCurrentAssemblyName() + ".mlf", GetCurrentAssemblyName() + " plugin");
        }

        /// <summary>
        /// Builds both labels from a caller-supplied product name; for example, "Foo" gives
        /// "Foo.mlf" and "Foo plugin".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string processLicenseState(IxviVex.License.License.eLicenseState _LicenseState, string _ProductName)
        {

            return processLicenseState(_LicenseState, _ProductName + ".mlf", _ProductName + " plugin");
        }




        /// <summary>
        /// Tests ExceededState, Expired, NoState and Invalid in that order and returns on the first
        /// match. Any other state, such as Valid or Subscribed, yields an empty string, which
        /// callers can take to mean there is no error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string processLicenseState(IxviVex.License.License.eLicenseState _LicenseState, string _LicenseFilename, string _PluginName)
        {
            // Error message.  Used on load failure (!).
            string message = string.Empty;

            // What state is the license?
            bool exceeded = _LicenseState == IxviVex.License.License.eLicenseState.ExceededState;

            if (exceeded)
            {
                message = string.Concat(new string[]
                {
                    "Sorry, but you have exceeded the allowable concurrent users for ", _PluginName,
                    ".\r\nPlease contact ACT! Today on 0121 250 8930 to amend your plugin license to use more concurrent users.",
                    Environment.NewLine,
                    "Exit Act! and start again."
                });
                return message;
            }

            bool expired = _LicenseState == IxviVex.License.License.eLicenseState.Expired;

            if (expired)
            {
                message = "ERROR: License has expired:\r\n  " + _LicenseFilename + "\r\n";
                return message;
            }

            // For NoState, lists the serial numbers Act! reports, one per line, so they can be
            // compared against the license. A null array leaves the list empty.
            if (_LicenseState == IxviVex.License.License.eLicenseState.NoState)
            {
                // What are the licensed Act! serial numbers?
                string[] licensedSerialNumbers = getACTserialnumbers();
                System.Text.StringBuilder sbSerials = new System.Text.StringBuilder();

                if (licensedSerialNumbers != null)
                {
                    for (int actSNLoop = 0; actSNLoop < licensedSerialNumbers.Length; actSNLoop++)
                    {
                        string serNo = licensedSerialNumbers[actSNLoop];
                        sbSerials.AppendLine(serNo);
                    }
                }

                message = "ERROR: License load failure in " + _LicenseFilename + ". Detected Act! Serial Number(s):" + Environment.NewLine + Environment.NewLine + sbSerials.ToString();
                return message;
            }

            // Invalid falls through to the shared return instead of returning early; the result is
            // the same.
            if (_LicenseState == IxviVex.License.License.eLicenseState.Invalid)
            {
                message = "ERROR: License load failure in " + _LicenseFilename + "\r\n";
            }

            // Return the message.
            return message;
        }


        /// <summary>
        /// Builds a multi-line diagnostic listing the file, each serial number followed by ", ",
        /// the assembly Guid, and, for a Valid state, the unrounded number of days to expiry, such
        /// as 3.5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSerialNumbers(string licenseFilename)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("License file: " + licenseFilename);
            sb.Append("Serial numbers used to check licensing: ");

            IxviVex.License.License license = new IxviVex.License.License(licenseFilename);

            // Get the Act! serial numbers.
            string[] actSerialNumbers = actfwk.LicenseManager.GetSerialNumbers();

            bool result = actSerialNumbers != null && actSerialNumbers.Length > 0;

            if (result)
            {
                foreach (string snumber in actSerialNumbers)
                {
                    sb.Append(snumber);
                    sb.Append(", ");
                }
                sb.AppendLine();
            }
            else
            {
                // Without serial numbers the state below is taken as Valid, so the expiry line is
                // still written.
                sb.AppendLine("none");
            }

            // {0:B} writes the Guid inside braces; it is the same id passed to the license check
            // below.
            sb.AppendLine(string.Format("  ACT/{0:B}", GetCurrentAssemblyGuid()));

            // Return either state.
            IxviVex.License.License.eLicenseState licenseState = result ? license.GetLicenseState(GetCurrentAssemblyGuid(), actSerialNumbers) : IxviVex.License.License.eLicenseState.Valid;

            if (licenseState == IxviVex.License.License.eLicenseState.Valid)
            {
                TimeSpan expiresIn = license.ExpiryDate - DateTime.Today;
                sb.AppendLine(string.Format("  License expires in {0} days", expiresIn.TotalDays));
            }

            // Return result.
            return sb.ToString();
        }

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so GetExecutingAssembly resolves to
        /// the assembly that holds this class. The first GuidAttribute supplies the plugin id used
        /// in license checks; if there is none, Guid.Empty is returned and passed on as the id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Guid GetCurrentAssemblyGuid()
        {
            object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);

            if (attributes.Length > 0)
            {
                return new Guid(((GuidAttribute)attributes[0]).Value);
            }

            // No attribute of this type found.  Return empty Guid.
            return System.Guid.Empty;
        }

        /// <summary>
        /// Returns the simple assembly name, without version or extension; it names the plugin in
        /// prompts and in the default message labels.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentAssemblyName()
        {
            System.Reflection.AssemblyName nameObj = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            return nameObj.Name;
        }

        /// <summary>
        /// Swaps the extension on the assembly's on-disk location; for example, C:\Plugins\Foo.dll
        /// becomes C:\Plugins\Foo.mlf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDefaultLicenseFileName()
        {
            string assemblyFilename = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string licenseFilename = System.IO.Path.ChangeExtension(assemblyFilename, ".mlf");
            return licenseFilename;
        }

        /// <summary>
        /// ChangeExtension replaces everything from the last dot. With a current database whose
        /// string form is Sales, Foo.mlf becomes Foo.lic.Sales.mlf in the same folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDatabaseLicenseFileName()
        {
            string fileName = GetDefaultLicenseFileName();
            return System.IO.Path.ChangeExtension(fileName, ".lic." + actfwk.CurrentDatabase + ".mlf");
        }

    }

}
