/*
 * Wraps one logged-on Act! framework session and gathers many helpers around it: workgroup and
 * install paths, phone number masking, date and money parsing, text cleanup, address and number
 * formatting, and calendar permission updates. The constructor calls registerInstance, logs on,
 * then builds every collection wrapper with a reference back to this instance and finally stores
 * the instance in StaticFramework, so other code can reach the session without passing it around.
 * The instance path helpers derive from the framework's workgroup path or from the install
 * directory read from the registry, so they need a live framework object or a readable registry
 * key. The static helpers keep no state; many of them map bad input to a fallback value, though
 * several throw on null.
 */
namespace IxviVex
{
    using Act.Framework;
    using Act.Shared;
    using Act.Shared.Collections;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.Reflection;

    /// <summary>
    /// ACT Class details- public methods
    /// </summary>
    public partial class ActClass2
    {
        /// <summary>
        /// Static reference to Current ACT Framework
        /// </summary>
        public static ActClass2 StaticFramework;

        #region Acts Globals
        #region Date and Time
        /// <summary>Act's minimum valid date (1 Jan 1754)</summary>
        public static DateTime actMinDate;

        /// <summary>Act's maximum valid date (1 Jan 3000)</summary>
        public static DateTime actMaxDate;

        /// <summary>Act's true minimum date (2 Jan 1900)</summary>
        public static DateTime actSmallDateMin;
        #endregion
        #endregion

        /// <summary>
        /// The current ACT! Framework
        /// </summary>
        public ActFramework actfwk;

        #region Call Managed class members

        #region Public members
        /// <summary>
        /// Managed references of Acts Objects / Collections.
        /// </summary>
        public ActClass_Contacts Contacts;
        /// <summary>
        /// Like Contacts, each wrapper field from here to Teams is assigned once, by
        /// initialiseMembers, to an object built with this instance as its argument; they are only
        /// set after LogOn has returned.
        /// </summary>
        public ActClass_Groups Groups;
        public ActClass_Activities Activities;

        public ActClass_Companies Companies;
        public ActClass_Opportunities Opportunities;

        public ActClass_Notes Notes;
        public ActClass_Histories Histories;
        public ActClass_MutableEntities MutableEntities;

        public ActClass_Relationships Relationships;

        public ActClass_Users Users;


        public ActClass_Teams Teams;
        #region From previous classes
        #endregion
        #endregion

        /// <summary>
        /// Numbering and PickLists are built in initialiseMembers like the others; PickLists is
        /// also used inside this class by Get_AbbrieviatedState to fetch the state pick list.
        /// </summary>
        public ActClass_Numbering Numbering;
        public ActClass_PickLists PickLists;

        #endregion

        /// <summary>
        /// Windows API that returns the system default locale identifier; getSystemRegionalSettings
        /// turns it into a CultureInfo.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint GetSystemDefaultLCID();

        #region Class Constructor
        /// <summary>
        /// Order is fixed: registerInstance runs first, then a new ActFramework is logged on with
        /// the given pad file, user name and password, and only after LogOn returns are the
        /// wrappers built. If LogOn throws, the exception leaves the constructor, initialiseMembers
        /// never runs and StaticFramework is not pointed at this instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ActClass2(string padfile, string username, string password)
        {
            registerInstance(this);
            actfwk = new ActFramework();
            actfwk.LogOn(padfile, username, password);
            initialiseMembers();
        }

        /// <summary>
        /// Builds all thirteen wrapper objects, each given this instance, and sets StaticFramework
        /// only after the last one exists. While the wrappers are being constructed,
        /// StaticFramework still holds whatever instance was stored before, or null on the first
        /// session.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void initialiseMembers()
        {
            Activities = new ActClass_Activities(this);
            Companies = new ActClass_Companies(this);

            Contacts = new ActClass_Contacts(this);
            Groups = new ActClass_Groups(this);
            Histories = new ActClass_Histories(this);

            MutableEntities = new ActClass_MutableEntities(this);

            Notes = new ActClass_Notes(this);
            Numbering = new ActClass_Numbering(this);
            Opportunities = new ActClass_Opportunities(this);
            PickLists = new ActClass_PickLists(this);

            Relationships = new ActClass_Relationships(this);
            Teams = new ActClass_Teams(this);
            Users = new ActClass_Users(this);
            StaticFramework = this;
        }
        #endregion

        /// <summary>
        /// Get ACT! Plugin's Assemab;y Name
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Get_PluginAssemblyName()
        {
            //get Object's Calling Assembly Name
            AssemblyName assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            // GetExecutingAssembly is the assembly that contains this class, so the result is this
            // library's simple name, without version, culture or key, no matter which assembly
            // calls the method.
            return assemblyName.Name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string getFileVersion(Assembly assembly)
        {
            // A null argument falls back to the assembly that contains this class.
            // Version.ToString(4) prints all four parts, so a version with major 1, minor 2 and
            // zero build and revision comes out as 1.2.0.0.
            Assembly target = assembly ?? System.Reflection.Assembly.GetExecutingAssembly();
            if (target != null)
            {
                Version Ver = target.GetName().Version;
                return Ver.ToString(4);
            }
            return string.Empty;
        }

        #region Assembly Attribute Accessors
        /// <summary>
        /// Get the Current Assembly's GUID
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Guid Get_CurrentAssemblyGuid()
        {
            Guid retVal;
            // Reads the GuidAttribute declared on this class's own assembly; when none is declared
            // the result is Guid.Empty. A declared value that is not in a GUID format makes the
            // Guid constructor throw, and nothing here catches it.
            object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
            if (attributes.Length > 0)
            {
                retVal = new Guid(((System.Runtime.InteropServices.GuidAttribute)attributes[0]).Value);
            }
            else
            {
                retVal = Guid.Empty;
            }

            return retVal;
        }
        #endregion

        #region LogOn Check
        /// <summary>
        /// Passes only when the framework object exists and reports IsLoggedOn; a null framework
        /// and a logged-off session both throw NotLoggedOnException, so the method never returns
        /// false and callers can use it as a guard before touching actfwk.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoginCheck()
        {
            if ((!((actfwk != null) && (this.actfwk.IsLoggedOn))))
            {
                throw (new NotLoggedOnException());
            }

            return true;
        }
        #endregion

        #region Paths
        /// <summary>
        /// Get the current working directory.
        /// 
        /// If the string doesn't end in a backslash then one is added
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string getExecutingPath()
        {
            //Uses Current Directory
            string retVal = System.IO.Directory.GetCurrentDirectory();
            // The process current directory can be changed by any code at run time, so the value
            // reflects the moment of the call. A result such as C:\Work becomes C:\Work\, while a
            // root such as C:\ already ends in a backslash and is left alone.
            if (!string.IsNullOrEmpty(retVal) && !retVal.EndsWith(@"\"))
            {
                retVal += @"\";
            }
            return retVal;
        }

        /// <summary>
        /// Get the path of the current execution
        /// (Where ACT was launched from)
        /// 
        /// If the string doen't end in a backslash then one is added
        /// </summary>
        /// <returns></returns>
        public string installpath
        {
            // Reads Install_Dir through the 64-bit registry view first. Any exception in that
            // attempt, including the NullReferenceException raised by EndsWith when the value is
            // missing or not a string, sends control to the catch block. Either way a backslash is
            // appended when the value lacks one, and every access reads the registry again because
            // nothing is cached.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    string regkey = WOW64.RegGetValue(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, @"SOFTWARE\Act\ACT!\Latest", "Install_Dir") as string;

                    if (regkey.EndsWith(@"\"))
                    {
                        return regkey;
                    }
                    else
                    {
                        return (regkey + @"\");
                    }

                }
                catch
                {
                    // The second attempt uses the 32-bit view and the Wow6432Node key; an
                    // exception here, such as a missing value, is not caught and leaves the
                    // property.
                    string regkey = WOW64.RegGetValue(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_32KEY, @"SOFTWARE\Wow6432Node\Act\ACT!\Latest", "Install_Dir") as string;
                    return (regkey.EndsWith(@"\") ? regkey : regkey + @"\");
                }
            }
        }

        #region Common Folders
        /// <summary>
        /// Get the current path to the common Layouts Files
        /// </summary>
        /// <returns></returns>
        public string layoutpath
        {
            // Builds the layouts folder under the workgroup path of the framework's
            // SupplementalFileManager, ending in a backslash. It reads actfwk on every access, so
            // a null framework throws NullReferenceException and a changed workgroup path shows up
            // at once.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string retVal;
                retVal = string.Concat(actfwk.SupplementalFileManager.Workgroup.Path, @"\layouts\");

                return retVal;
            }
        }


        /// <summary>
        /// Get the current path to the share Report Files
        /// </summary>
        /// <returns></returns>
        public string reportpath
        {
            // Same pattern as layoutpath for the reports subfolder, also ending in a backslash;
            // plain concatenation and string.Concat give the same string here.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string retVal;
                retVal = actfwk.SupplementalFileManager.Workgroup.Path + @"\reports\";

                return retVal;
            }
        }

        /// <summary>
        /// Get the current path to the Templast files
        /// </summary>
        /// <returns></returns>
        public string templatepath
        {
            // Templates folder under the workgroup path, ending in a backslash; both
            // getTemplateFileName overloads build on it.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string retVal;
                retVal = string.Concat(actfwk.SupplementalFileManager.Workgroup.Path, @"\templates\");

                return retVal;
            }
        }

        public string dashboardpath
        {
            // Dashboards folder under the workgroup path, ending in a backslash.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string retVal;
                retVal = actfwk.SupplementalFileManager.Workgroup.Path + @"\dashboards\";
                return retVal;
            }
        }

        public string attachmentpath
        {
            // Attachments folder under the workgroup path, ending in a backslash;
            // getAttachmentsFileName appends a name to it.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string retVal;
                retVal = actfwk.SupplementalFileManager.Workgroup.Path + @"\Attachments\";
                return retVal;
            }
        }

        public string databasepath
        {
            // Returns the workgroup path as the framework reports it, with no backslash added,
            // unlike the subfolder properties above; GetDatabaseFilesFolder and getDBFilesFileName
            // add the separator themselves.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string retVal;
                retVal = actfwk.SupplementalFileManager.Workgroup.Path;

                return retVal;
            }
        }

        /// <summary>
        /// Creates the Common Folder string.
        /// 
        /// To allow for both pad generated databses as well as SQL based ones
        /// </summary>
        /// <param name="SUBFOLDER"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetDatabaseFilesFolder(string SUBFOLDER)
        {
            // Joins databasepath and SUBFOLDER with one backslash and adds none at the end, so a
            // workgroup path W and subfolder Files give W\Files. The folder is neither checked nor
            // created.
            string retVal;
            retVal = String.Format(@"{0}\{1}", databasepath, SUBFOLDER);
            return retVal;
        }


        /// <summary>
        /// Get the location to save the file in the all Users Application Data Directory
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string getAppDataFileName(string filename)
        {
            // SpecialFolder.ApplicationData is the current user's roaming application data folder.
            // Directory.CreateDirectory also creates any missing parent folders, and the Exists
            // check leaves an existing folder alone. The filename is appended as given, with no
            // removal of invalid characters.
            string path;
            bool instanceondirectory;
            string retVal;

            // The PrinoLio! subfolder is created, and the returned path points into it.
            path = string.Format(@"{0}\Act\PrinoLio!", System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
            instanceondirectory = !System.IO.Directory.Exists(path);

            if (instanceondirectory)
            {
                System.IO.Directory.CreateDirectory(path);
            }

            retVal = string.Format(@"{0}\{1}", path, filename);
            return retVal;
        }

        /// <summary>
        /// Get the databases Files folder Filename from the workgroup path
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getDBFilesFileName(string filename)
        {
            // Same join as GetDatabaseFilesFolder: databasepath, one backslash, then the name as
            // passed, with no check that the file exists.
            return string.Format(@"{0}\{1}", databasepath, filename);
        }

        /// <summary>
        /// Get the template folder FIlename from the workgroup path
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getTemplateFileName(string filename)
        {
            // Joins templatepath and the name with no check that the file exists; the two-argument
            // overload below instead falls back to a wildcard search.
            return string.Format(@"{0}\{1}", templatepath, filename);
        }

        /// <summary>
        /// Get the reports folder Filename from the workgroup path
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getReportFileName(string filename)
        {
            // Joins reportpath and the name; nothing on disk is checked.
            return string.Format(@"{0}\{1}", reportpath, filename);
        }

        /// <summary>
        /// Get teh attachements foler Filename from the workdgroup
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getAttachmentsFileName(string filename)
        {
            // Joins attachmentpath and the name; nothing on disk is checked.
            return string.Format(@"{0}\{1}", attachmentpath, filename);
        }

        /// <summary>
        /// Get the user's temp folder Filename
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getTempFileName(string filename)
        {
            // Splitting on every character from GetInvalidFileNameChars and joining the pieces
            // with nothing removes those characters, so a:b/c?.txt becomes abc.txt. A null
            // filename throws, and the file is not created.
            string tempfile = string.Join("", filename.Split(System.IO.Path.GetInvalidFileNameChars()));
            return string.Format(@"{0}\{1}", System.IO.Path.GetTempPath(), tempfile);
        }

        /// <summary>
        /// Get Windows User Desktop folder Filename
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getDesktopFileName(string filename)
        {
            // Removes invalid file name characters the same way as getTempFileName, then places
            // the result in the current user's desktop folder.
            string deskfile = string.Join("", filename.Split(System.IO.Path.GetInvalidFileNameChars()));
            return string.Concat(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), @"\", deskfile);
        }

        /// <summary>
        /// Get the ACT! Installed templates folder Filename
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getTemplateFileName(string filename, bool checkstartswith)
        {
            string actualfilename;
            string actualcheckname;
            bool foundstartswith;
            DirectoryInfo di;
            FileInfo[] Files;
            List<FileInfo> Lfiles;
            string newest = null;

            // The exact name under templatepath is tried first; if that file exists its path is
            // returned as is. The boolean flag below is true when it does not exist and a wildcard
            // search is needed.
            actualcheckname = string.Format(@"{0}\{1}", templatepath, filename);

            foundstartswith = !System.IO.File.Exists(actualcheckname);
            if ((foundstartswith))
            {
                //If the filename contains a file extension then the wildcard goes
                //in front of that extension.
                int filetypeindex;
                // Example: Quote.dotx gives the pattern Quote*.dotx, which matches Quote.dotx and
                // Quote v2.dotx alike; a name with no dot, such as Quote, takes the else branch
                // and becomes Quote*.
                filetypeindex = filename.LastIndexOf('.');
                if ((filetypeindex > -1) && (filetypeindex < filename.Length))
                {
                    actualfilename = filename.Insert(filetypeindex, "*");
                }
                else
                {
                    actualfilename = string.Concat(filename, "*");
                }

                di = new DirectoryInfo(templatepath);

                // Searches only the top level of the templates folder; a missing templates folder
                // makes GetFiles throw DirectoryNotFoundException, which is not caught. With no
                // match, newest stays null and the method returns null.
                Files = di.GetFiles(actualfilename, System.IO.SearchOption.TopDirectoryOnly);
                if ((Files.Length > 0))
                {
                    Lfiles = new List<FileInfo>(Files);

                    // After sorting with SortFileInfo_ByModifiedDate, the last element is taken,
                    // so the result is whichever match that comparer places at the end of the
                    // list.
                    Lfiles.Sort(new SortFileInfo_ByModifiedDate());

                    newest = Lfiles[Lfiles.Count - 1].FullName;
                }
            }
            else
            {
                newest = actualcheckname;
            }

            return newest;
        }
        #endregion

        /// <summary>
        /// Get the Act! application plugins folder path
        /// </summary>
        public string PluginsFolder
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Reads the registry through installpath on each access; the returned folder has
                // no trailing backslash.
                return string.Format(@"{0}\Plugins", this.installpath);
            }
        }

        /// <summary>
        /// Get teh plugins folder Filename
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getPluginsFileName(string filename)
        {
            // Each call reads the install directory from the registry again through installpath;
            // no file check is made.
            return string.Format(@"{0}\Plugins\{1}", installpath, filename);
        }

        /// <summary>
        /// Get teh Act! Tools folder Filename
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getToolsFileName(string filename)
        {
            // Same as getPluginsFileName but for the Tools folder under the install directory; no
            // file check is made.
            return string.Format(@"{0}\Tools\{1}", installpath, filename);
        }
        #endregion

        #region Formatting Lookups
        /// <summary>
        /// Format phone number for current locale or country iso code passed.
        /// </summary>
        /// <param name="rawNumber"></param>
        /// <param name="countryName"></param>        <param name="removeCountryCode"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Phones.PhoneNumber formatPhone(string rawNumber, string countryName, bool removeCountryCode)
        {
            int countryCode;
            Act.Framework.Phones.Mask defaultCountryMask;
            string actualNumber;
            Act.Framework.Phones.PhoneNumber retVal;

            Act.Framework.Phones.PhoneManager phoneMgr = actfwk.PhoneManager;
            // A null or empty country name defaults to AUS. The dial code and the default mask
            // both come from the framework's PhoneManager for that name.
            if ((countryName == null) || (countryName == ""))
            {
                countryName = "AUS";
            }

            countryCode = phoneMgr.GetCountryCodeFromCountry(countryName);
            defaultCountryMask = new Act.Framework.Phones.Mask();

            defaultCountryMask = actfwk.PhoneManager.GetDefaultMask(countryName, true);

            // Only leading spaces are trimmed, not tabs; a null rawNumber throws here.
            actualNumber = rawNumber.TrimStart(' ');

            // Stripping compares the text prefix only. With dial code 61, an input of 61212345678
            // loses its first two digits and becomes 212345678, while +61212345678 keeps its plus
            // and is left whole. The PhoneNumber receives the stripped text, the untouched raw
            // text, the mask and the dial code.
            if ((removeCountryCode) && (actualNumber.StartsWith(countryCode.ToString())))
            {
                actualNumber = actualNumber.Substring(countryCode.ToString().Length);
            }

            Act.Framework.Phones.PhoneNumber retVal1 = new Act.Framework.Phones.PhoneNumber(actualNumber, rawNumber, defaultCountryMask, countryCode);
            retVal = retVal1;
            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Phones.PhoneNumber formatPhone(string rawNumber, string CountryCode)
        {
            int countryCode;
            string countryIsoCode;
            Act.Framework.Phones.Mask defaultCountryMask;
            string actualNumber;
            Act.Framework.Phones.PhoneNumber retVal;

            Act.Framework.Phones.PhoneManager phoneMgr = actfwk.PhoneManager;
            // A blank code defaults to 61; any other text goes through Convert.ToInt32, so
            // non-numeric text throws FormatException. The ISO country name used for the mask is
            // then looked up from that number.
            countryCode = (string.IsNullOrWhiteSpace(CountryCode) ? 61 : System.Convert.ToInt32(CountryCode));
            countryIsoCode = phoneMgr.GetCountryFromCountryCode(countryCode);

            defaultCountryMask = new Act.Framework.Phones.Mask();
            defaultCountryMask = actfwk.PhoneManager.GetDefaultMask(countryIsoCode, true);

            actualNumber = rawNumber.TrimStart(' ');

            // Unlike the three-argument overload, the dial code prefix is always stripped when
            // present, with no flag to turn it off.
            if (actualNumber.StartsWith(countryCode.ToString()))
            {
                actualNumber = actualNumber.Substring(countryCode.ToString().Length);
            }

            Act.Framework.Phones.PhoneNumber retVal1 = new Act.Framework.Phones.PhoneNumber(actualNumber, rawNumber, defaultCountryMask, countryCode);
            retVal = retVal1;
            return retVal;
        }


        /// <summary>
        /// Format a phone number by applying the current country mask after stripping off 
        /// the passed country code to the phone number.
        ///  
        /// </summary>
        /// <param name="rawNumber">the raw textual representation of the phone number.</param>
        /// <param name="countryCodeString">The country code as a text string.</param>        <param name="removeCountryCode">True to remove country code before applying mask to phone number.</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Phones.PhoneNumber formatPhoneNumber(string rawNumber, string countryCodeString, bool removeCountryCode)
        {
            int countryCode;
            string countryIsoCode;
            Act.Framework.Phones.Mask defaultCountryMask;
            string actualNumber;
            Act.Framework.Phones.PhoneNumber retVal;
            Act.Framework.Phones.PhoneManager phoneMgr = actfwk.PhoneManager;

            // Same parsing as formatPhone(string, string) except that Convert.ToInt16 is used, so
            // text outside the Int16 range throws OverflowException before the value is widened to
            // int.
            countryCode = (string.IsNullOrWhiteSpace(countryCodeString) ? 61 : System.Convert.ToInt16(countryCodeString));

            countryIsoCode = phoneMgr.GetCountryFromCountryCode(countryCode);
            defaultCountryMask = new Act.Framework.Phones.Mask();

            defaultCountryMask = actfwk.PhoneManager.GetDefaultMask(countryIsoCode, true);
            actualNumber = rawNumber.TrimStart(' ');
            // Strips the dial code prefix only when removeCountryCode is true, like the
            // three-argument formatPhone, but starts from a numeric code instead of a country
            // name.
            if (removeCountryCode)
            {
                actualNumber = (actualNumber.StartsWith(countryCode.ToString()) ? actualNumber.Substring(countryCode.ToString().Length) : actualNumber);
            }

            Act.Framework.Phones.PhoneNumber retVal1 = new Act.Framework.Phones.PhoneNumber(actualNumber, rawNumber, defaultCountryMask, countryCode);
            retVal = retVal1;
            return retVal;
        }

        /// <summary>
        /// Extract a vaild date time object from display formatted string
        /// </summary>
        /// <param name="dateStr"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime parseDate(string dateStr)
        {
            string[] dateFormats;
            DateTime retVal;

            try
            {
                System.IFormatProvider culture = new CultureInfo(@"en-AU", true);
                // Formats are tried with the en-AU culture, so the slash forms are day first:
                // 03/04 style input is read as day 3 of month 4. Only the last two formats carry a
                // time, on a 12-hour clock with an AM or PM marker, and two-digit years are
                // expanded by that culture's calendar.
                dateFormats = new string[]{
                    "dd/MM/yyyy",
                    "d/M/yyyy",
                    "dd/MM/yy",
                    "d/M/yy",
                    "yyyy/M/d",
                    "yyyy/M/dd",
                    "yyyy/MM/d",
                    "yyyy-M-d hh:mm tt",
                    "yyyy-M-d h:mm tt"
                };
                // AllowWhiteSpaces lets extra leading, trailing and inner white space through, but
                // the input must still match one of the formats in full.
                retVal = DateTime.ParseExact(dateStr, dateFormats, culture, DateTimeStyles.AllowWhiteSpaces);
            }
            catch
            {
                // Any failure, including null or an unmatched string, returns DateTime.MinValue
                // instead of throwing; formatDateValue and formatDateTimeValue render that value
                // as an empty string.
                retVal = DateTime.MinValue;
            }
            return retVal;

        }

        /// <summary>
        /// Extract a time object from display formatted string
        /// </summary>
        /// <param name="dateStr"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime parseTime(string dateStr)
        {
            string[] timeFormats;
            DateTime retVal;

            try
            {
                System.IFormatProvider culture = new CultureInfo(@"en-AU", true);

                // hh:mm reads a 12-hour hour, so 13:00 fails it and is matched by H:mm instead.
                // Because these formats have no date part, ParseExact fills in the current date,
                // so only the time of day of the result carries meaning.
                timeFormats = new string[]{
                    "hh:mm tt",
                    "H:mm",
                    "hh:mm",
                    "H:mm:ss"
                };

                retVal = DateTime.ParseExact(dateStr, timeFormats, culture, DateTimeStyles.AllowWhiteSpaces);
            }
            catch
            {
                // Null or unmatched input returns DateTime.MinValue, which
                // formatTimeValue(DateTime) turns into an empty string.
                retVal = DateTime.MinValue;
            }
            return retVal;
        }
        #endregion

        #region Date Logic
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double ReturnDiffereceBetweenTwoDatesInMonths(DateTime startDateTime, DateTime endDateTime)
        {
            // Counts whole months by stepping a stamp forward one month at a time from
            // startDateTime, then adds the leftover days as a fraction of the length of
            // endDateTime's month. Example: 10 Jan to 25 Mar in a non-leap year steps to 10 Feb
            // and 10 Mar for 2, then adds 15 days over 31, about 2.48. An end at or before the
            // start returns 0.
            double fullMonths = 0.0d;
            double remainder = 0.0d;
            DateTime fullMonthStmp = startDateTime;

            // An exact one-month gap is counted as a full month, so 1 Jan to 1 Feb gives 1.
            while (endDateTime >= fullMonthStmp.AddMonths(1))
            {
                fullMonths += 1;
                // Each step adds a month to the previous stamp rather than to the start, so a
                // stamp clamped by AddMonths at a short month's end stays on that earlier day:
                // from 31 Jan the stamps run 28 Feb, then 28 Mar in a non-leap year.
                fullMonthStmp = fullMonthStmp.AddMonths(1);
            }

            if (endDateTime > fullMonthStmp)
            {
                // TotalDays keeps the time of day, so a partial day adds its fraction of a day to
                // the remainder.
                remainder = endDateTime.Subtract(fullMonthStmp).TotalDays;
            }

            return fullMonths + (remainder / DateTime.DaysInMonth(endDateTime.Year, endDateTime.Month));
        }
        #endregion

        #region Display
        /// <summary>
        /// Opens a Webb page given its URL
        /// </summary>
        /// <param name="_Url">URL To Open</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void open_WebPage_InDefaultBrowser(string _Url)
        {
            // The string is passed straight to Process.Start; exceptions are not caught here,
            // unlike open_File_WithDefaultApplication.
            System.Diagnostics.Process.Start(_Url);
        }

        /// <summary>
        /// Opens a file with its default program.
        /// </summary>
        /// <param name="_Filename">File name to open</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void open_File_WithDefaultApplication(string _Filename)
        {
            try
            {
                if (_Filename.ToLower().StartsWith(@"file://"))
                {
                    _Filename = _Filename.Substring(7);
                }
                // Every exception, including a null name or a missing file, is swallowed, so a
                // failure to open gives the caller no signal.
                System.Diagnostics.Process.Start(_Filename);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Convert string to int.
        /// </summary>
        /// <param name="_StringValue">String</param>
        /// <param name="_DefaultValue">Default Value</param>
        /// <returns>Integer</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int convert_StringToInt(string _StringValue, int _DefaultValue)
        {
            int RetValue;
            // TryParse uses the current culture and integer style, so null, empty, decimal text,
            // thousands separators and values beyond the Int32 range all yield _DefaultValue.
            if (!int.TryParse(_StringValue, out RetValue))
            {
                RetValue = _DefaultValue;
            }
            return RetValue;
        }

        /// <summary>
        /// Converts a currency string to a decimal.
        /// </summary>
        /// <param name="_CurrencyString">The string to convert</param>
        /// <returns>Decimal</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal? convert_CurrencyStringToDecimal(string _CurrencyString)
        {
            try
            {
                /* Removes "AUD" from the string, as AUD is written into all transactions.
                 */
                _CurrencyString = _CurrencyString.Replace(@"AUD", "");
                // The replace is case-sensitive, so aud stays and makes the parse fail.
                // NumberStyles.Currency accepts the current culture's currency symbol, group
                // separators, a decimal point and parentheses for negatives; where the symbol is $
                // and the separators are , and ., AUD $1,234.50 parses to 1234.50. A null string
                // throws inside the try and also returns null.
                return decimal.Parse(_CurrencyString, System.Globalization.NumberStyles.Currency, System.Globalization.NumberFormatInfo.CurrentInfo);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// This one checks if a dollar sign is present
        /// but doesn't need or want a cents amount to follow
        /// the dollar value.
        /// </summary>
        /// <param name="STR"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal? ExtractDollarValue(string STR)
        {
            string tString = string.Empty;
            bool dollarflag = false;
            bool dotflag = false;
            string tSTR = STR;
            decimal dollar;

            // Nothing is collected before the first $. After it, digits and the first dot are
            // gathered, and the first other character, such as a space, a comma or a second dot,
            // ends the scan. Example: Total $12.50 due gives 12.50. Input with no $ gives null,
            // and a null STR throws at the length check.
            for (int i = 0; i < tSTR.Length; i++)
            {
                var c = tSTR[i];
                if (c == '$')
                {
                    dollarflag = true;
                }
                else
                {
                    if (dollarflag)
                    {
                        if (char.IsDigit(c))
                            tString += c.ToString();
                        else if (c == '.' && !dotflag)
                        {
                            tString += c.ToString();
                            dotflag = true;
                        }
                        else
                            break;
                    }
                }
            }

            // A trailing dot is trimmed before parsing, so $12. gives 12, while a lone $. leaves
            // an empty string, fails TryParse and returns null. TryParse uses the current culture.
            if (!string.IsNullOrEmpty(tString) && decimal.TryParse(tString.TrimEnd('.'), out dollar))
                return dollar;

            return null;
        }

        /// <summary>
        /// This one checks if a dollar sign is present
        /// but doesn't need or want a cents amount to follow
        /// the dollar value.
        /// </summary>
        /// <param name="STR"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double? ExtractDollarValue_AsDouble (string STR)
        {
            string tString = string.Empty;
            bool dollarflag = false;
            bool dotflag = false;
            string tSTR = STR;
            double dollar;

            // Same scan as ExtractDollarValue(string); only the parse target differs, so the
            // result is a double and can carry binary rounding, as with 0.1 not being stored
            // exactly.
            for (int i = 0; i < tSTR.Length; i++)
            {
                var c = tSTR[i];
                if (c == '$')
                {
                    dollarflag = true;
                }
                else
                {
                    if (dollarflag)
                    {
                        if (char.IsDigit(c))
                            tString += c.ToString();
                        else if (c == '.' && !dotflag)
                        {
                            tString += c.ToString();
                            dotflag = true;
                        }
                        else
                            break;
                    }
                }
            }
            // Trailing-dot trimming and the null result for an empty or unparsable value match the
            // decimal version.
            if (!string.IsNullOrEmpty(tString) && double.TryParse(tString.TrimEnd('.'), out dollar))
                return dollar;

            return null;
        }

        /// <summary>
        /// This one checks if a dollar sign is present and
        /// removes all NON Decimal characters from the value.
        /// </summary>
        /// <param name="STR"></param>
        /// <param name="STR_WITHOUTDOLLAR">The input string minus any numeric information</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal? ExtractDollarValue(string STR, out string STR_WITHOUTDOLLAR)
        {
            STR_WITHOUTDOLLAR = string.Empty;
            string tString = string.Empty;
            bool dollarflag = false;
            bool dotflag = false;
            string tSTR = STR;
            decimal dollar;
            for (int i = 0; i < tSTR.Length; i++)
            {
                var c = tSTR[i];
                if (c == '$')
                {
                    // Every new '$' discards the digits gathered so far, so the last dollar amount
                    // wins. Example: "$5 fee $12.50" gives 12.50 with "fee" as the leftover text.
                    // Text that follows a dollar amount is added back into STR_WITHOUTDOLLAR.
                    tString = "";
                    dollarflag = true;
                    dotflag = false;
                }
                else
                {
                    if (dollarflag)
                    {
                        if (char.IsDigit(c))
                            tString += c.ToString();
                        else if (c == '.' && !dotflag)
                        {
                            tString += c.ToString();
                            dotflag = true;
                        }
                        else
                        {
                            // Unlike ExtractDollarValue(string), a non-numeric character after a $
                            // does not end the scan; it goes to the leftover text and the loop
                            // carries on.
                            STR_WITHOUTDOLLAR += c.ToString();
                        }
                    }
                    else
                    {
                        // Everything before the first $ goes to the leftover text unchanged; the $
                        // signs themselves are never copied to it.
                        STR_WITHOUTDOLLAR += c.ToString();
                    }
                }
            }

            // Only the ends are trimmed, so a double space left where an amount was removed from
            // the middle stays. A string with no $ returns null, with the whole input, trimmed, as
            // the leftover.
            if (!string.IsNullOrEmpty(STR_WITHOUTDOLLAR)) STR_WITHOUTDOLLAR = STR_WITHOUTDOLLAR.Trim();
            if (!string.IsNullOrEmpty(tString) && decimal.TryParse(tString.TrimEnd('.'), out dollar))
                return dollar;

            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal convert_StringToDecimal(string _StringValue, decimal _DefaultValue)
        {
            decimal RetValue;
            // Strips a case-sensitive AUD, then parses with decimal.TryParse's default number
            // style in the current culture, which accepts group separators but not a currency
            // symbol, so $5 falls back to _DefaultValue where convert_CurrencyStringToDecimal
            // would succeed. A null string throws at Replace instead of returning the default.
            if (!decimal.TryParse(_StringValue.Replace(@"AUD", ""), out RetValue))
            {
                RetValue = _DefaultValue;
            }
            return RetValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object formatDecimalValue(decimal _Value)
        {
            object retVal;

            bool isZero;
            // Decimal equality ignores scale, so 0, 0.0 and 0.00 all count as zero and give an
            // empty string; any other value is returned boxed, so callers get either a string or a
            // decimal.
            isZero = (_Value == default(decimal));
            if (isZero)
            {
                retVal = string.Empty;
            }
            else
            {
                retVal = _Value;
            }
            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object formatDateValue(DateTime _Value)
        {
            object retVal;
            // DateTime.MinValue, the failure result of parseDate and parseTime, and
            // DateTime.MaxValue are both treated as no date and give an empty string.
            if (((_Value == DateTime.MinValue) || (_Value == DateTime.MaxValue)))
            {
                retVal = string.Empty;
            }
            else
            {
                // The pattern is a fixed dd-MM-yyyy with dashes and two-digit day and month,
                // whatever date order the current culture prefers.
                retVal = _Value.ToString("dd-MM-yyyy");
            }
            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object formatDateTimeValue(DateTime _Value)
        {
            object retVal;
            if (((_Value == DateTime.MinValue) || (_Value == DateTime.MaxValue)))
            {
                retVal = string.Empty;
            }
            else
            {
                // HH gives a 24-hour clock, so half past three in the afternoon prints as
                // 15:30:00.
                retVal = _Value.ToString("dd-MM-yyyy HH:mm:ss");
            }
            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object formatTimeValue(DateTime _Value)
        {
            object retVal;
            if (((_Value == DateTime.MinValue) || (_Value == DateTime.MaxValue)))
            {
                retVal = string.Empty;
            }
            else
            {
                // ToShortTimeString follows the current culture's short time pattern, so the same
                // value can print as 3:30 PM or 15:30 depending on the machine.
                retVal = _Value.ToShortTimeString();
            }
            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string formatTimeValue(TimeSpan _Value)
        {
            bool showMinutes;
            string retVal;

            retVal = string.Empty;
            // Only the Hours and Minutes components are read, so days and seconds are dropped: a
            // span of one day and two hours gives 2 hours. The plural s is added only above one,
            // so 1 gives 1 hour and 2 gives 2 hours.
            if (_Value.Hours != 0)
            {
                retVal = string.Format("{0} hour{1}", _Value.Hours, (_Value.Hours > 1 ? "s" : ""));
            }

            // Minutes are appended after the hours text, so 90 minutes gives 1 hour and 30
            // minutes, and a zero span gives an empty string.
            showMinutes = (_Value.Minutes != 0);
            if (showMinutes)
            {
                retVal += string.Format(" and {0} minute{1}", _Value.Minutes, (_Value.Minutes > 1 ? "s" : ""));
            }

            return retVal;
        }

        #endregion

        #region Validation

        /// <summary>Validate wether or not the passed argument is a valid email address.
        /// RegEx from http://www.regular-expressions.info/email.html
        /// </summary>
        /// <param name="_EmailAddress">The email address to validate.</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool validate_EmailAddress(object _EmailAddress)
        {
            Regex regex;

            bool RetValue;

            // Null and the empty string count as valid, so an empty optional field passes; any
            // other object is checked through its ToString text.
            if (((_EmailAddress == default(object)) || (_EmailAddress.ToString() == string.Empty)))
            {
                RetValue = true;
            }
            else
            {
                string regExString = "^[a-zA-Z][\\w\\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]\\.[a-zA-Z][a-zA-Z\\.]*[a-zA-Z]$";
                regex = new Regex(regExString);
                RetValue = regex.IsMatch(_EmailAddress.ToString());
            }

            return RetValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string clean_Details(string _Details)
        {
            string retVal;

            // Null, empty or whitespace-only input is returned unchanged rather than as an empty
            // string; remove_HTMLFormating, by contrast, turns null into an empty string.
            if (string.IsNullOrWhiteSpace(_Details))
            {
                return _Details;
            }

            // The RTF test is a case-sensitive prefix check; the HTML branch fires when <html
            // appears anywhere, in any case, and converts through ActClass_HTML.ToPlainText. Text
            // that is neither comes back as is.
            if (_Details.StartsWith(@"{\rtf1"))
            {
                retVal = remove_RichTextFormating(_Details);
            }
            else if ((_Details.IndexOf(@"<html", StringComparison.OrdinalIgnoreCase) > -1) || (_Details.StartsWith(@"<html", StringComparison.InvariantCultureIgnoreCase)))
            {
                retVal = ActClass_HTML.ToPlainText(_Details);
            }
            else
            {
                retVal = _Details;
            }

            return retVal;
        }

        /// <summary>Cleans the specified rich text to remove formatting</summary>
        /// <summary>
        /// Removes Rich Text from a given string.
        /// </summary>
        /// <param name="_RichText"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string remove_RichTextFormating(string _RichText)
        {
            string retVal;
            // Only text starting with the RTF header is converted; anything else, including null,
            // comes back unchanged.
            if ((!(string.IsNullOrEmpty(_RichText))) && (_RichText.StartsWith(@"{\rtf1")))
            {
                try
                {
                    // A WinForms RichTextBox parses the RTF and its Text property yields the plain
                    // text; the control is disposed straight afterwards. If the control rejects
                    // the RTF, the original string is returned with its markup.
                    RichTextBox Me = new RichTextBox();
                    Me.Rtf = _RichText;
                    string plainText = Me.Text;
                    Me.Dispose();
                    Me = null;
                    retVal = plainText;
                }
                catch
                {
                    retVal = _RichText;
                }
            }
            else
            {
                retVal = _RichText;
            }

            return retVal;
        }

        /// <summary>
        /// Removes HTML Formatting from a given string
        /// </summary>
        /// <param name="_HTML"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string remove_HTMLFormating(string _HTML)
        {
            bool hasVal;
            string retVal;

            // Null or empty becomes an empty string; anything else goes to
            // ActClass_HTML.ToPlainText with no check that it contains HTML.
            hasVal = !string.IsNullOrEmpty(_HTML);
            if (hasVal)
            {
                retVal = ActClass_HTML.ToPlainText(_HTML);
            }
            else
            {
                retVal = "";
            }
            return retVal;
        }
        #endregion

        #region Formating Logic
        /// <summary>
        /// Will allow you to convert an enum's value to its proper 'Title Case'
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToProperCase(string s)
        {
            string textToConvert;
            string[] words;
            int x;

            // The whole string is lower-cased with the current culture first, so only the first
            // letter of each word ends up upper case: mY TEXT gives My Text followed by a space.
            // Only the space character splits words, and a null input throws.
            s = s.ToLower();
            textToConvert = "";

            words = s.Split(' ');

            for (x = 0; x < words.Length; x++)
            {
                // An empty word, from a double space or an empty string, is kept as a single
                // space. Each word is followed by a space, so the result
                // has a trailing space.
                if (words[x].Length == 0)
                {
                    textToConvert += @" ";
                    continue;
                }
                textToConvert += (char.ToUpper(words[x][0]).ToString());
                textToConvert += (words[x].Substring(1, words[x].Length - 1) + @" ");
            }

            return textToConvert;
        }

        /// <summary>
        /// Will convert the string argument to title-case sentence format.
        /// 
        /// i.e.  This String
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToInitialCaps(string strText)
        {
            // TextInfo.ToTitleCase leaves words written wholly in capitals untouched, so the text
            // is lower-cased first: NORTH ROAD becomes North Road. Unlike ToProperCase, no
            // trailing space is added.
            return (new System.Globalization.CultureInfo(@"en-AU")).TextInfo.ToTitleCase(strText.ToLower());
        }

        #endregion

        #region Misc
        #region Version
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getVersion_Major()
        {
            string version;
            // The number comes from the database SchemaVersion string, not from an assembly. A
            // schema version of 5.6.7 gives 5 here, 6 from getVersion_Minor and 7 from
            // getVersion_Release; a string with no parts gives 0, and a part that is not an
            // integer makes int.Parse throw FormatException.
            version = actfwk.ActDatabase.SchemaVersion;
            string[] components;
            components = version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            int retVal;

            if ((components != null) && (components.Length != 0))
            {
                retVal = int.Parse(components[0]);
            }
            else
            {
                retVal = 0;
            }

            return retVal;
        }


        /// <summary>
        /// Get the assembly's minor version (int value)
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getVersion_Minor()
        {
            string version;
            version = actfwk.ActDatabase.SchemaVersion;

            string[] components1;
            components1 = version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            int retVal;
            // A schema version with fewer than two parts gives 0.
            if ((components1 != null) && (components1.Length > 1))
            {
                retVal = int.Parse(components1[1]);
            }
            else
            {
                retVal = 0;
            }

            return retVal;
        }


        /// <summary>
        /// Get the assembly's release version (int value)
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getVersion_Release()
        {
            string version;
            version = actfwk.ActDatabase.SchemaVersion;

            string[] components;
            components = version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            int retVal;
            // A schema version with fewer than three parts gives 0; parts beyond the third are
            // read by none of the three methods.
            if ((components != null) && (components.Length > 2))
            {
                retVal = int.Parse(components[2]);
            }
            else
            {
                retVal = 0;
            }

            return retVal;
        }

        #region Alternative version getter methods.
        /// <summary>
        /// Gets the Act! Version from whatever Act! we are currently logged into
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getFileVersion_Act()
        {
            // The entry assembly is the executable that started the process, so this reports the
            // host application's four-part assembly version, not the database schema version read
            // by getVersion_Major.
            Version ver = Assembly.GetEntryAssembly().GetName().Version;
            return ver.ToString(4);
        }

        /// <summary>
        /// Gets the current .NET assemblies version
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getFileVersion()
        {
            // GetCallingAssembly returns the assembly of the method that called getFileVersion;
            // the NoInlining attribute keeps this method out of its callers' bodies, so that
            // assembly is taken from a real call frame.
            Version ver = System.Reflection.Assembly.GetCallingAssembly().GetName().Version;
            return ver.ToString(4);
        }

        #endregion

        #region Filenames and Paths
        /// <summary>
        /// Proper clean path names.
        /// </summary>
        /// <param name="FILENAME"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string CleanFilename(string FILENAME)
        {
            string newfilename;
            List<char> ilegals;
            string stringtoclean;
            int counter;
            char currentChar;

            newfilename = "";
            // The removal set is GetInvalidPathChars plus the forward slash. That set is smaller
            // than the file name set used by getTempFileName, so backslashes, colons, asterisks
            // and question marks pass through. A null FILENAME throws.
            ilegals = new List<char>(System.IO.Path.GetInvalidPathChars());
            ilegals.Add('/');
            stringtoclean = FILENAME;

            for (counter = 0; counter < stringtoclean.Length; counter++)
            {
                currentChar = stringtoclean[counter];
                if ((!ilegals.Contains(currentChar)))
                    newfilename += (currentChar.ToString());
            }

            return newfilename;
        }

        /// <summary>
        /// Proper clean a file name.
        /// </summary>
        /// <param name="FILENAME"></param>
        /// <param name="REPLACE_CHAR"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string CleanFilename(string FILENAME, string REPLACE_CHAR)
        {
            string newfilename;
            List<char> ilegals;
            string stringtoclean;
            int counter;
            char currentChar;

            newfilename = "";
            ilegals = new List<char>(System.IO.Path.GetInvalidPathChars());
            ilegals.Add('/');
            stringtoclean = FILENAME;

            for (counter = 0; counter < stringtoclean.Length; counter++)
            {
                currentChar = stringtoclean[counter];

                // Each illegal character is replaced by the whole REPLACE_CHAR string, which may
                // be longer than one character: a/b with _ gives a_b, and with -- gives a--b. A
                // null or empty REPLACE_CHAR drops the characters, matching the one-argument
                // overload.
                if (ilegals.Contains(currentChar))
                {
                    if ((!(string.IsNullOrEmpty(REPLACE_CHAR))))
                    {
                        newfilename += REPLACE_CHAR;
                    }
                }
                else
                {
                    newfilename += (currentChar.ToString());
                }
            }

            return newfilename;
        }
        #endregion

        /// <summary>
        /// Set calendar permissions for a given user.
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="ACCESSLEVEL"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setCalendarPermissions(Act.Framework.Users.User USER, Act.Framework.CalendarDelegates.CalendarAccessLevel ACCESSLEVEL)
        {
            Act.Framework.CalendarDelegates.UserCalendarDelegate[] calendarDelegates;
            Act.Framework.CalendarDelegates.UserCalendarDelegate calDel;
            bool flag;

            // Fetches the delegate list from the framework, sets every entry whose RoleID equals
            // the standard role's ID to ACCESSLEVEL, leaves the rest as they were, and then writes
            // the whole array back for USER.ID in one UpdateDelegateAccess call.
            calendarDelegates = actfwk.CalendarDelegates.UserDelegateList();

            for (int i = 0; i < calendarDelegates.Length; i++)
            {
                calDel = calendarDelegates[i];
                flag = (calDel.RoleID == actfwk.Roles.Role_Standard.RoleID);

                if ((flag)) calDel.CalendarAccessLevel = ACCESSLEVEL;
            }

            actfwk.CalendarDelegates.UpdateDelegateAccess(USER.ID, calendarDelegates);

        }

        /// <summary>
        /// Set the calendar permissions for a given user's delegation object
        /// </summary>
        /// <param name="USER"></param>
        /// <param name="ACCESSLEVEL"></param>
        /// <param name="DELEGATEARRAY"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setCalendarPermissions(Act.Framework.Users.User USER, Act.Framework.CalendarDelegates.CalendarAccessLevel ACCESSLEVEL, Act.Framework.CalendarDelegates.UserCalendarDelegate[] DELEGATEARRAY)
        {
            Act.Framework.CalendarDelegates.UserCalendarDelegate[] calendarDelegates;
            calendarDelegates = DELEGATEARRAY;
            // The caller's array is changed in place before being written back, so the caller sees
            // the new access levels on its own objects afterwards. A null USER or array throws.
            for (int i = 0; i < calendarDelegates.Length; i++)
            {
                Act.Framework.CalendarDelegates.UserCalendarDelegate calDel;
                calDel = calendarDelegates[i];
                if ((calDel.RoleID == actfwk.Roles.Role_Standard.RoleID))
                {
                    calDel.CalendarAccessLevel = ACCESSLEVEL;
                }
            }

            actfwk.CalendarDelegates.UpdateDelegateAccess(USER.ID, DELEGATEARRAY);
        }

        /// <summary>
        /// Get the Pick List Item with a given value, for a pick list of a given name
        /// </summary>
        /// <param name="STATE"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Get_AbbrieviatedState(string STATE)
        {
            Act.Framework.PickLists.PickList stateList;

            // Any non-empty value of three characters or fewer is taken to be an abbreviation
            // already and returned without a lookup, whether or not it appears in the pick list.
            if ((!string.IsNullOrEmpty(STATE)) && (STATE.Length <= 3))
            {
                return STATE;
            }

            // Longer values, and null or empty ones, are looked up in the named pick list.
            stateList = (Act.Framework.PickLists.PickList)PickLists.getPickList("Act! Premium Address Pack : State", false);
            if (stateList != null)
            {
                foreach (Act.Framework.PickLists.PickListItem Itm in (System.Collections.CollectionBase)stateList.Items)
                {
                    // Descriptions are compared with ==, which is exact and case-sensitive, so
                    // different spacing or case finds nothing. The first match returns its Value
                    // as text; when nothing matches or the list is missing, the input comes back
                    // unchanged.
                    if (Itm.Description == STATE)
                    {
                        return ((object)Itm.Value).ToString();
                    }
                }
            }

            return STATE;
        }
        #endregion

        #region Date / Time Calculation
        /// <summary>
        /// Check if the passed date is a Weekend
        /// </summary>
        /// <param name="_date">Date to Check</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isWeekend(DateTime _date)
        {
            bool retVal;
            // Only Saturday and Sunday count as the weekend; public holidays are not considered
            // and the time of day plays no part.
            if (((_date.DayOfWeek == DayOfWeek.Saturday) || (_date.DayOfWeek == DayOfWeek.Sunday)))
            {
                retVal = true;
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Check if the passed date is a working day
        /// </summary>
        /// <param name="_date">Date to check</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isWorkDay(DateTime _date)
        {
            // Defined as the exact opposite of isWeekend, so every weekday counts as a working
            // day.
            return !isWeekend(_date);
        }

        /// <summary>
        /// Converts a string value into an enum value.
        /// </summary>
        /// <param name="_tu"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TimeUnits getTimeUnit(string _tu)
        {

            string _tu_local;
            // Upper-casing makes the match case-insensitive, so minutes and Minutes both map to
            // MINUTES. A null string throws here.
            _tu_local = _tu.ToUpper();
            switch (_tu_local)
            {
                case "SECONDS":
                    return TimeUnits.SECONDS;
                case "MINUTES":
                    return TimeUnits.MINUTES;
                case "HOURS":
                    return TimeUnits.HOURS;
                case "DAYS":
                    return TimeUnits.DAYS;
                case "WEEKS":
                    return TimeUnits.WEEKS;
                case "MONTHS":
                    return TimeUnits.MONTHS;
                case "YEARS":
                    return TimeUnits.YEARS;
                // Any unrecognised text, including singular forms such as DAY, falls back to DAYS
                // instead of failing.
                default:
                    return TimeUnits.DAYS;
            }
        }
        #endregion

        #region From prev Classes
        /// <summary>
        /// Gets a list of all country codes from the registry
        /// </summary>
        /// <param name="DISPLAY_LOAD_PROGRESS"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Country> getCountryPhoneCodes_All(bool DISPLAY_LOAD_PROGRESS)
        {
            string resourceName;
            List<Country> retVal;
            int i;
            string strcountryName;

            resourceName = (@"SOFTWARE\Act\Act!\Latest\PhoneCountryList");

            // When Environment.OSVersion reports a major version of at least 6 and a minor version
            // of at least 2, the key switches to one built from a fixed CLSID path under Classes;
            // otherwise the PhoneCountryList key is used. Both are read through the 64-bit
            // registry view.
            if (((Environment.OSVersion.Version.Major >= 6) && (Environment.OSVersion.Version.Minor >= 2)))
            {
                resourceName = string.Concat(@"SOFTWARE", @"\Classes\", @"Wow6432Node\", @"CLSID\", @"{463F1D25-3C5D-47C5-9AF9-D9B9A4FB42EE}", @"\Implemented Categories");
            }

            retVal = new List<Country>();

            // A key that cannot be opened, or one with no subkeys, gives an empty list rather than
            // an error.
            if ((!(WOW64.RegCanOpenKey(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, resourceName, false))))
            {
                return retVal;
            }

            string[] subKeys;
            subKeys = WOW64.RegGetSubKeyNames(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, resourceName);
            if (!(((subKeys != null) && (subKeys.Length != 0))))
            {
                return retVal;
            }

            for (i = 0; i < subKeys.Length; i++)
            {
                strcountryName = subKeys[i];
                string path;
                path = resourceName + @"\" + strcountryName;
                object regkey;
                regkey = (WOW64.RegGetValue(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, path, "CountryName"));
                // Each subkey name is passed with its CountryName value to
                // RegistryCountries.GetResourcedName for the display name; subkeys without a
                // CountryName value are skipped.
                if (regkey != null)
                {
                    string countryName;
                    countryName = RegistryCountries.GetResourcedName(strcountryName, (string)regkey);
                    regkey = (WOW64.RegGetValue(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, path, "DialCode"));
                    int val;
                    // DialCode must be stored as an integer value; unboxing a missing or
                    // non-integer value throws, nothing here catches it, and so one such subkey
                    // ends the whole call.
                    val = (int)regkey;
                    retVal.Add(new Country(val, countryName));
                }
            }

            return retVal;
        }

        /// <summary>
        /// return the system regional settings
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Globalization.CultureInfo getSystemRegionalSettings()
        {
            uint lcId;
            // GetSystemDefaultLCID returns the system locale, which can differ from the current
            // user's culture and from the en-AU culture fixed in parseDate and parseTime.
            lcId = GetSystemDefaultLCID();
            return new CultureInfo((int)lcId);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.TimeSpan ParseDuration(string DURATION_STRING)
        {
            // Duration parsing is left entirely to the framework's ActivityDateTimeUtilities; no
            // fallback is applied here, so its failures reach the caller.
            return (System.TimeSpan)Act.Framework.Activities.ActivityDateTimeUtilities.ParseDurationString(DURATION_STRING);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Time_ToString(System.TimeSpan DURATION)
        {
            // Formats through the same framework utility class that ParseDuration uses for
            // parsing.
            return Act.Framework.Activities.ActivityDateTimeUtilities.DurationString(DURATION, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Format_ABN(string RAW_ABN)
        {
            string retVal;
            // Only a non-empty string of exactly 11 characters is grouped 2-3-3-3, so 12345678901
            // becomes 12 345 678 901. Anything else, including text that already has spaces, is
            // returned unchanged, and the characters are not checked to be digits.
            if (!(!(string.IsNullOrEmpty(RAW_ABN)) && RAW_ABN.Length == 11))
            {
                retVal = RAW_ABN;
            }
            else
            {
                retVal = RAW_ABN.Substring(0, 2) + " " + RAW_ABN.Substring(2, 3) + " " + RAW_ABN.Substring(5, 3) + " " + RAW_ABN.Substring(8);
            }

            return retVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Format_Phone(string PHONE)
        {
            StringBuilder builder;
            string PHONE_DIGITS;
            char c;
            string formatted;

            builder = new System.Text.StringBuilder();

            if (string.IsNullOrEmpty(PHONE))
            {
                return "";
            }

            PHONE_DIGITS = PHONE;
            // Every non-digit is dropped first, so spaces, brackets, dashes and a leading plus all
            // vanish before the length test.
            for (int curPos = 0; curPos < PHONE_DIGITS.Length; curPos++)
            {
                c = PHONE_DIGITS[curPos];
                if (char.IsDigit(c))
                    builder.Append(c);
            }

            formatted = builder.ToString();

            // Eleven digits are grouped 2-3-3-3, as in Format_ABN: 12345678901 gives 12 345 678
            // 901.
            if (!(string.IsNullOrEmpty(formatted)) && (formatted.Length == 11))
            {
                return string.Concat(new string[]{
                    formatted.Substring(0, 2),
                    " ",
                    formatted.Substring(2, 3),
                    " ",
                    formatted.Substring(5, 3),
                    " ",
                    formatted.Substring(8)
                });
            }

            // Ten digits are grouped 4-3-3: 0123456789 gives 0123 456 789.
            if (!(string.IsNullOrEmpty(formatted)) && (formatted.Length == 10))
            {
                return string.Concat(new string[]{
                    formatted.Substring(0, 4),
                    " ",
                    formatted.Substring(4, 3),
                    " ",
                    formatted.Substring(7, 3)
                });
            }

            // Any other digit count returns the original input with its punctuation, not the
            // digits-only string.
            return PHONE;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Format_Address_SingleLine(string ADDRESS1, string ADDRESS2, string ADDRESS3, string SUBURB, string STATE, string POSTCODE, string COUNTRY)
        {
            System.Text.StringBuilder formattedAddress;

            formattedAddress = new StringBuilder();

            // Parts are joined in a fixed order; a part is skipped when null or empty, and a
            // separator is written only when something precedes it, so the result never starts
            // with one. Whitespace-only parts are kept. Example: ADDRESS1 A1, ADDRESS3 A3, SUBURB
            // S and POSTCODE P give A1; A3, S, P.
            if (!string.IsNullOrEmpty(ADDRESS1))
            {
                formattedAddress.Append(ADDRESS1);
            }

            if (!string.IsNullOrEmpty(ADDRESS2))
            {
                // Add a seperator if there is already an address.
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(ADDRESS2);
            }

            // Append the 3rd address line if it was specified.
            if (!string.IsNullOrEmpty(ADDRESS3))
            {
                // Add a seperator if there is already an address.
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@"; ");
                formattedAddress.Append(ADDRESS3);
            }

            // Append the suburb with the a comma if the suburb was set.
            if (!string.IsNullOrEmpty(SUBURB))
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(SUBURB);
            }

            // Append the state if it was specified (will also follow the suburb)
            if (!string.IsNullOrEmpty(STATE))
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(STATE);
            }

            if (!string.IsNullOrEmpty(POSTCODE))
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(POSTCODE);
            }

            if (!string.IsNullOrEmpty(COUNTRY))
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(COUNTRY);
            }

            return formattedAddress.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Format_Address_CommaSeparated(string ADDRESS1, string ADDRESS2, string ADDRESS3, string SUBURB, string STATE, string POSTCODE, string COUNTRY)
        {
            System.Text.StringBuilder formattedAddress;
            bool HasPostCode;
            bool HasAddress1;
            bool HasAddress2;
            bool HasSuburb;

            formattedAddress = new System.Text.StringBuilder();

            // Produces exactly the same output as Format_Address_SingleLine for the same
            // arguments, with the same separators and the semicolon before ADDRESS3; the Has flags
            // only hold the emptiness tests.
            HasAddress1 = !string.IsNullOrEmpty(ADDRESS1);
            if (HasAddress1)
            {
                formattedAddress.Append(ADDRESS1);
            }

            HasAddress2 = !string.IsNullOrEmpty(ADDRESS2);
            if (HasAddress2)
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(ADDRESS2);
            }

            if (!string.IsNullOrEmpty(ADDRESS3))
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@"; ");
                formattedAddress.Append(ADDRESS3);
            }

            HasSuburb = !string.IsNullOrEmpty(SUBURB);
            if (HasSuburb)
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(SUBURB);
            }

            if (!string.IsNullOrEmpty(STATE))
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(STATE);
            }

            HasPostCode = !string.IsNullOrEmpty(POSTCODE);
            if (HasPostCode)
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(POSTCODE);
            }

            if (!string.IsNullOrEmpty(COUNTRY))
            {
                if ((formattedAddress.Length > 0)) formattedAddress.Append(@", ");
                formattedAddress.Append(COUNTRY);
            }

            return formattedAddress.ToString();
        }

        /// <summary>
        /// Adds the given number of business days to the given date
        /// </summary>
        /// <param name="STARTDATE"></param>
        /// <param name="ADD_DAYS"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime AddBusinessDays(DateTime STARTDATE, int ADD_DAYS)
        {
            DateTime dt;
            int i;

            dt = STARTDATE;
            // Negative counts walk backwards, and zero returns STARTDATE unchanged even when it
            // falls on a weekend. The time of day is kept throughout.
            if (ADD_DAYS < 0)
            {
                for (i = 0; i > ADD_DAYS; i--)
                {
                    dt = dt.AddDays(-1);
                    // Backward steps mirror the forward ones: Monday minus 1 lands on Sunday and
                    // jumps 2 more to Friday, and a landing on Saturday moves back 1 to Friday.
                    if (dt.DayOfWeek == System.DayOfWeek.Saturday)
                    {
                        dt = dt.AddDays(-1);
                    }
                    else if (dt.DayOfWeek == System.DayOfWeek.Sunday)
                    {
                        dt = dt.AddDays(-2);
                    }
                }
            }
            else
            {
                for (i = 0; i < ADD_DAYS; i++)
                {
                    dt = dt.AddDays(1);
                    // Each step moves one day forward and jumps over a weekend it lands on: Friday
                    // plus 1 reaches Saturday and jumps 2 to Monday, and a Saturday start plus 1
                    // reaches Sunday and jumps 1 to Monday. Friday plus 3 therefore gives
                    // Wednesday.
                    if (dt.DayOfWeek == System.DayOfWeek.Saturday)
                    {
                        dt = dt.AddDays(2);
                    }
                    else if (dt.DayOfWeek == System.DayOfWeek.Sunday)
                    {
                        dt = dt.AddDays(1);
                    }
                }
            }

            return dt;
        }
        #endregion

        #region Lists
        /// <summary>
        /// Convert a generic string list into a semicolon separated string
        /// </summary>
        /// <param name="OBJECTS"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ListToString(List<string> OBJECTS)
        {
            //Converts a list to a semmicolon seperated list in a string
            StringBuilder listbuilder = new StringBuilder();
            // Each item is written followed by a semicolon and a space, and TrimEnd then strips
            // every trailing semicolon and space, so a and b give a; b. A null item writes an
            // empty value, and empty items at the end vanish in the trim: a and null give a. A
            // null list throws.
            foreach (string o in OBJECTS)
            {
                try
                {
                    listbuilder.AppendFormat("{0}; ", o);
                }
                catch { }
            }
            return listbuilder.ToString().TrimEnd(';', ' ');
        }

        /// <summary>
        /// Convert a semicolon separted string into a generic list
        /// </summary>
        /// <param name="STRING"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<string> StringToList(string STRING)
        {
            //Converts a semmicolon separated list to an array list
            List<string> mylist = new List<string>();
            // Empty entries are removed before trimming, so an entry made only of spaces survives
            // as an empty string: a; ;b gives a, an empty string and b. A null STRING throws.
            // Output of ListToString splits back into the same items unless an item contained a
            // semicolon.
            string[] splitString = STRING.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in splitString)
            {
                try
                {
                    mylist.Add(s.Trim());
                }
                catch { }
            }
            return mylist;
        }
        #endregion

        /// <summary>
        /// Trim a string and return a string of the specified length
        /// </summary>
        /// <param name="TEXT"></param>
        /// <param name="LENGTH"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string TrimToLength(string TEXT, int LENGTH)
        {
            string retVal;
            // Null and strings no longer than LENGTH come back unchanged; longer ones keep their
            // first LENGTH characters, so abcdef with 3 gives abc. A negative LENGTH with
            // non-empty text makes Substring throw.
            if ((!string.IsNullOrEmpty(TEXT)) && (TEXT.Length > LENGTH))
            {
                retVal = TEXT.Substring(0, LENGTH);
            }
            else
            {
                retVal = TEXT;
            }

            return retVal;
        }

        #region Numeric
        /// <summary>
        /// Perform a Mathematical Round to a given parameter
        /// </summary>
        /// <param name="_Value"></param>
        /// <param name="_Multiple"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal MRound(decimal _Value, decimal _Multiple)
        {
            // Math.Round on a decimal with no mode rounds halves to even, so MRound(7.5, 5)
            // divides to 1.5, rounds to 2 and gives 10, while MRound(12.5, 5) divides to 2.5, also
            // rounds to 2 and gives 10. A zero multiple throws DivideByZeroException.
            return System.Math.Round(_Value / _Multiple, 0) * _Multiple;
        }
        #endregion
        #endregion

        #region Static Constructors
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ActClass2()
        {
            // Runs once, before the first use of the class, so the three bounds are in place
            // before any instance is built or any static member is read.
            actMinDate = new DateTime(1754, 1, 1, 0, 30, 0);
            actMaxDate = new DateTime(3000, 1, 1, 0, 30, 0);
            actSmallDateMin = new DateTime(1900, 1, 2);
        }
        #endregion
    }
}
