/*
 * Keeps the file-based license record. The constructor finds a per-assembly license file, decodes
 * it with a key taken from the assembly GUID, and sets the trial and verified flags from its three
 * KEY: value lines. CheckLicenseStatus turns those flags into a yes/no answer and a message,
 * falling back to the mismatch text built by ValidateLicense. ApplyCommand takes pipe-separated
 * command strings, rewrites the file through SaveLicenseInfo and updates the flags on the
 * referenced LicenseFile, passing the date commands on to ApplyDateCommand. The constructor must
 * run first, since it sets the path, key and pcHD that the other methods need.
 */
using C8L6ndJyPaMRb3C3Gs;
using IxviVex;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LicenseStore
{
    class LicenseFile
    {
        #region properties
        /// <summary>
        /// Chosen once in the constructor; SaveLicenseInfo writes back to this same file.
        /// </summary>
        string licensePath;
        string applicationid;
        /// <summary>
        /// Hash of the install drive letter, compared with the tail of the token in
        /// ValidateLicense.
        /// </summary>
        string pcHD;
        public String ClientId;
        public Boolean IsTrial;
        public DateTime? ExpiryDate;
        public String Token;
        public Boolean IsVerified;
        /// <summary>
        /// Collects mismatch text from ValidateLicense; CheckLicenseStatus returns it when neither
        /// the verified nor the trial case applies.
        /// </summary>
        string licenseInfo = string.Empty;
        #endregion


        #region constructors
        public LicenseFile(ActClass2 mainclass)
        {
            HashGenerator hashGenerator = new HashGenerator();

            // Only the first character of the install path is hashed, so "C:\Plugins\..." hashes
            // just "C", and moving the install to another drive changes pcHD.
            string installDrive = mainclass.installpath[0].ToString();
            pcHD = hashGenerator.Xh95QcTRYs(installDrive);

            // Without a Guid attribute applicationid stays null, and the Substring(0, 8) key calls
            // in reading and saving then throw.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
            if (attributes.Length > 0)
            {
                applicationid = ((GuidAttribute)attributes[0]).Value;
            }
            AssemblyName assemblies = Assembly.GetExecutingAssembly().GetName();
            // A license file in the plugins location takes precedence; otherwise a fixed folder
            // under roaming application data is used, and it is created if missing.
            string path = mainclass.getPluginsFileName(assemblies.Name + "Store.license");

            if (File.Exists(path))
            {
                licensePath = path;
            }
            else
            {
                String appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + StringResources.Strings.FJXR3KWvpK(27062);
                if (!Directory.Exists(appdata))
                {
                    Directory.CreateDirectory(appdata);
                }
                // The file name is appended directly to the folder string, and no separator is
                // added here.
                licensePath = appdata + assemblies.Name + "Store.license";
            }
            if (File.Exists(licensePath))
            {
                // If reading fails, every flag keeps its default, so the license counts as neither
                // trial nor verified.
                Boolean success = ReadLicenseINfo(licensePath, out ClientId, out ExpiryDate, out Token);
                if (success)
                {
                    // IsTrial is true only while a stored expiry date is today or later; a past or
                    // missing date gives false.
                    IsTrial = ExpiryDate == null ? false : ExpiryDate.Value.Date >= DateTime.Today;
                    // The stored token is checked against this machine's pcHD and the stored
                    // client id.
                    IsVerified = ValidateLicense(Token, applicationid, ClientId, pcHD);
                }
            }
        }
        #endregion

        #region Methodes
        /// <summary>
        /// A verified license wins over any trial date. The expired-trial branch is reached only
        /// when IsTrial was set true with a past date after construction, through the date commands
        /// or by the date passing, because the constructor never sets IsTrial for a past date.
        /// </summary>
        public Boolean CheckLicenseStatus(out String info)
        {
            info = "";
            if (IsVerified)
            {
                return true;
            }

            if (IsTrial && ExpiryDate != null && ExpiryDate.Value.Date >= DateTime.Today)
            {
                return true;
            }
            else if (IsTrial && ExpiryDate != null && ExpiryDate.Value.Date < DateTime.Today)
            {
                info = "Your Trial license exipred on " + ExpiryDate.Value.ToShortDateString();
                return false;
            }

            // This is either the mismatch text from ValidateLicense or an empty string when no
            // token was checked or reading failed.
            info = licenseInfo;
            return false;
        }

        /// <summary>
        /// Writes three lines, CLIENTID, TRIALEXPIRY (short date or blank) and MESSAGE, then
        /// encodes the whole text with the first eight characters of the assembly GUID as key and
        /// overwrites the file.
        /// </summary>
        private void SaveLicenseInfo(String filename, String cid, DateTime? TRIALEXPIRY, String message)
        {
            String temp = String.Format("CLIENTID: {0}{3}TRIALEXPIRY: {1}{3}MESSAGE: {2}{3}", cid, TRIALEXPIRY == null ? "" : TRIALEXPIRY.Value.ToShortDateString(), message, Environment.NewLine);
            System.IO.File.WriteAllText(filename, EncDec.encodeString(temp, applicationid.Substring(0, 8)));
        }

        private Boolean ReadLicenseINfo(String fileName, out String cid, out DateTime? TRIALEXPIRY, out String message)
        {
            try
            {
                String textcontent = System.IO.File.ReadAllText(fileName);
                String temp = EncDec.decodeString(textcontent, applicationid.Substring(0, 8));
                // Empty entries are dropped, so both CRLF and LF line ends give three lines; fewer
                // lines throw into the catch.
                String[] strings = temp.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                cid = ReadInfo(strings[0]);
                String strdate = ReadInfo(strings[1]);
                // An empty date field means no expiry; any other text must parse as a date in the
                // current culture, or the whole read fails.
                TRIALEXPIRY = strdate == "" ? null : (DateTime?)DateTime.Parse(strdate);
                message = ReadInfo(strings[2]);
                return true;
            }
            catch
            {
                cid = null;
                message = null;
                TRIALEXPIRY = null;
                return false;
            }
        }

        /// <summary>
        /// Returns the trimmed text between the first and second colon, so a value that contains a
        /// colon is cut short, and a line without a colon throws.
        /// </summary>
        private String ReadInfo(String info)
        {
            String[] strings = info.Split(':');
            String code = strings[1].Trim();
            return code;
        }

        /// <summary>
        /// The value needs at least 49 characters. The first 49 are reversed, and part1 is the
        /// first 13 original characters in reverse order, while characters 13 to 48 go into neither
        /// output. part2 is everything from index 49 on, so for a 60-character token it is the last
        /// 11 characters.
        /// </summary>
        public void SplitStringIntoTwoParts(string value, string z, out string part1, out string part2)
        {
            part2 = value.Substring(49);
            string x = "";
            for (int i = 48; i >= 0; i--)
                x = x + value[i];

            z = x.Substring(0, 36);
            part1 = x.Substring(36);
        }

        /// <summary>
        /// Returns false for a null or empty token. Otherwise part1 must equal the client id and
        /// part2 must equal pcHD; each mismatch appends a line to licenseInfo, so repeated calls
        /// keep adding text.
        /// </summary>
        public Boolean ValidateLicense(string message, string GUID, string CLIENTID, string pcHD)
        {
            String part1 = null;
            String part2 = null;
            if (!string.IsNullOrEmpty(message))
            {
                SplitStringIntoTwoParts(message, GUID, out part1, out part2);
                if (pcHD == part2 && CLIENTID == part1)
                    return true;
                else
                {
                    if (pcHD != part2)
                        licenseInfo += String.Format("Invalid ClientID.\nPlease enter ClientID {0} instead of {1}\r\n", pcHD, part2);
                    if (CLIENTID != part1)
                        licenseInfo += String.Format("Invalid pcHD.\nPlease enter pcHD {0} instead of {1}\r\n", CLIENTID, part1);
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Expects command|client id|date, with the date optional. The date is parsed before any
        /// branch, so a bad date throws out of this method instead of into the inner catch blocks.
        /// The first command clears the trial flag and returns false, the other two set it and
        /// return true, and an unmatched command changes nothing and returns true. Each branch
        /// saves an empty message, so a later load finds no token and does not verify.
        /// </summary>
        public Boolean ApplyDateCommand(String info, ref LicenseFile license)
        {
            Boolean validFlag = true;
            string[] strings = info.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (strings != null)
            {
                String CID = null;
                String TrialExpiryDate = null;
                String commandType = null;
                if (strings.Length > 0)
                    commandType = strings[0];
                if (strings.Length > 1)
                    CID = strings[1];
                if (strings.Length > 2)
                    TrialExpiryDate = strings[2];
                DateTime? trailexpdt = !string.IsNullOrWhiteSpace(TrialExpiryDate) ? DateTime.Parse(TrialExpiryDate) : (DateTime?)null;
                if (commandType == StringResources.Strings.FJXR3KWvpK(27482))
                {
                    try
                    {
                        SaveLicenseInfo(licensePath, CID, trailexpdt, string.Empty);

                        if (trailexpdt != null)
                            MessageBox.Show("The license is expiring on " + trailexpdt.Value.ToShortDateString());

                        validFlag = false;

                        // Updates go to the referenced LicenseFile, which need not be this
                        // instance.
                        license.ExpiryDate = trailexpdt;
                        license.IsTrial = false;
                    }
                    catch
                    {
                    }
                }
                else if (commandType == StringResources.Strings.FJXR3KWvpK(27510))
                {
                    try
                    {
                        SaveLicenseInfo(licensePath, CID, trailexpdt, string.Empty);
                        if (trailexpdt != null)
                            MessageBox.Show("The Trial license is expiring on " + trailexpdt.Value.ToShortDateString());
                        else
                            MessageBox.Show("Your Trial license has expired");

                        license.ExpiryDate = trailexpdt;
                        license.IsTrial = true;
                    }
                    catch
                    {
                    }
                }
                else if (commandType == StringResources.Strings.FJXR3KWvpK(27530))
                {
                    try
                    {
                        SaveLicenseInfo(licensePath, CID, trailexpdt, string.Empty);
                        if (trailexpdt != null)
                            MessageBox.Show("The Trial license is expiring on " + trailexpdt.Value.ToShortDateString());
                        else
                            MessageBox.Show("Your Trial license has expired");

                        license.ExpiryDate = trailexpdt;
                        license.IsTrial = true;
                    }
                    catch
                    {
                    }
                }
            }
            return validFlag;
        }

        /// <summary>
        /// Splits info on '|' and dispatches on the first part. Only the first command can set true
        /// itself; the date commands return what ApplyDateCommand returns, and unknown commands
        /// return false.
        /// </summary>
        public Boolean ApplyCommand(string info, ref LicenseFile license)
        {
            Boolean validFlag = false;
            String[] strings = info.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (strings != null)
            {
                String CID = null;
                String errorText = null;
                String commandType = null;
                String extraValue = null;
                String CT = null;
                if (strings.Length > 0)
                    commandType = strings[0];
                if (strings.Length > 1)
                    CID = strings[1];
                if (commandType == StringResources.Strings.FJXR3KWvpK(28158))
                {
                    try
                    {
                        // Needs at least four parts; with fewer, the index throws before anything
                        // is saved and validFlag stays false. The third part is stored as the
                        // token, and the fourth only has to exist.
                        CT = strings[2];
                        extraValue = strings[3];

                        // The expiry is cleared so that the saved record describes a verified,
                        // non-trial license.
                        SaveLicenseInfo(licensePath, CID, null, CT);
                        MessageBox.Show(StringResources.Strings.FJXR3KWvpK(28292), StringResources.Strings.FJXR3KWvpK(28378), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        validFlag = true;
                        license.ExpiryDate = null;
                        license.IsTrial = false;
                        license.IsVerified = true;
                    }
                    catch
                    {
                    }
                }
                else if (commandType == StringResources.Strings.FJXR3KWvpK(28190))
                {
                    try
                    {
                        // The second part is read as error text; if it is missing, the exception
                        // message is shown instead.
                        errorText = strings[1];
                        MessageBox.Show(StringResources.Strings.FJXR3KWvpK(28400) + errorText, StringResources.Strings.FJXR3KWvpK(28548), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        validFlag = false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(28570), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if (commandType == StringResources.Strings.FJXR3KWvpK(28204) || commandType == StringResources.Strings.FJXR3KWvpK(28232) || commandType == StringResources.Strings.FJXR3KWvpK(28262) || commandType == StringResources.Strings.FJXR3KWvpK(28282))
                {
                    try
                    {
                        // The whole string is passed on so ApplyDateCommand can split it again; a
                        // date that fails to parse lands in this catch, and the raw info is shown
                        // in the error box.
                        validFlag = ApplyDateCommand(info, ref license);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + StringResources.Strings.FJXR3KWvpK(28634) + info, StringResources.Strings.FJXR3KWvpK(28642), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            return validFlag;
        }

        /// <summary> Gets the GUID of the executing assembly. </summary>
        ///
        /// <returns>   The assembly GUID, or an empty GUID. </returns>

        public static Guid GetAssemblyGuid()
        {
            var appId = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
            // If the attribute is present, its value must be a valid GUID string, or the Guid
            // constructor throws.
            return appId.Length > 0 ? new Guid(((GuidAttribute)appId[0]).Value) : Guid.Empty;
        }

        /// <summary> Gets the name of the executing assembly. </summary>
        ///
        /// <returns>   The name of the assembly. </returns>

        public static string GetAssemblyName()
        {
            var assemblies = Assembly.GetExecutingAssembly().GetName();
            return assemblies.Name;
        }
        #endregion
    }
}
