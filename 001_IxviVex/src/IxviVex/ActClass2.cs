/*
 * Wraps one framework session and hangs per-entity helper objects off it, alongside utilities for
 * file locations, phone numbers, dates, money text, display formatting, Windows Forms controls and
 * calendar delegate permissions. Every constructor records the calling assembly in PluginAssembly,
 * then either logs on or adopts an existing framework, and then calls InitializeMembers. That
 * method builds the helpers with a reference to this instance and stores it in the static
 * StaticFramework, so the most recently constructed instance is the one reachable statically. The
 * path properties are recomputed on every read from the framework's workgroup path or from the
 * install directory in the registry, and the file-name methods append to them. Instance members
 * that read Framework need a constructor to have supplied it, while the static helpers do not read
 * Framework at all.
 */
namespace IxviVex
{
    #region using
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Management;
    using System.Runtime.CompilerServices;
    #endregion // using

    public class ActClass2
    {
        #region ActClass
        /// <summary>
        /// Set by every constructor before InitializeMembers runs. The path properties, phone
        /// methods, version methods and calendar methods dereference it with no null check;
        /// LoginCheck is the one member that tests it first.
        /// </summary>
        public Act.Framework.ActFramework Framework;
        /// <summary>
        /// Only the constructor that takes an application object assigns this; after the other
        /// three constructors it stays null.
        /// </summary>
        public Act.UI.ActApplication actapp;
        public ActClass_UI UserInterface;
        /// <summary>
        /// Both getting and setting go straight to the Framework field, so actfwk and Framework can
        /// never hold different objects.
        /// </summary>
        public Act.Framework.ActFramework actfwk { get { return Framework; } set { Framework = value; } } // the name 003/004 read
        public ActClass_UI UI { get { return UserInterface; } } // the name ActPlugin (001) and 003 read
        /// <summary>
        /// This helper and the ones below are all null until InitializeMembers runs. Each is handed
        /// this whole instance rather than the bare framework, so all of them share the same
        /// session.
        /// </summary>
        public ActClass_Activities Activities;
        public ActClass_Companies Companies;
        public ActClass_Contacts Contacts;
        public ActClass_Groups Groups;
        public ActClass_Histories Histories;
        public ActClass_MutableEntities MutableEntities;
        public ActClass_Notes Notes;
        public ActClass_Numbering Numbering;
        public ActClass_Opportunities Opportunities;
        public ActClass_PickLists PickLists;
        public ActClass_Relationships Relationships;
        public ActClass_Teams Teams;
        public ActClass_Users Users;
        public ActClass_Licensing Licensing;
        /// <summary>
        /// GetAssemblyVersion falls back to this value when it is given no assembly.
        /// </summary>
        public System.Reflection.Assembly PluginAssembly; // the plug-in that created this library object: names its licence and settings files
        /// <summary>
        /// These bounds are public, static and writable, so a change made through any instance
        /// affects every instance. Both the minimum and the maximum carry a time of 00:30 rather
        /// than midnight, so comparisons against them must allow for that.
        /// </summary>
        public static System.DateTime actMinDate = new DateTime(1754, 1, 1, 0, 30, 0);
        public static System.DateTime actMaxDate = new DateTime(3000, 1, 1, 0, 30, 0);
        public static System.DateTime actSmallDateMin = new DateTime(1900, 1, 2);
        /// <summary>
        /// InitializeMembers overwrites this on every construction, so it points at the last
        /// instance built in the process; it is null until the first constructor finishes.
        /// </summary>
        public static ActClass2 StaticFramework = null;
        public static string DB_CRD = ""; // the prefix of the custom field aliases that 004's ActClass_MutableEntities makes; no file holds its value

        //Load Win32 DLL for API calls
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern uint GetSystemDefaultLCID();

        /// <summary>
        /// When surpresschecks is false the framework's ordinary LogOn runs with username,
        /// password, host and database. When it is true, LogOn is invoked by reflection with an
        /// eleven-argument list instead. Any exception from creating the framework or logging on is
        /// replaced by a plain Exception whose message holds the original text plus the username,
        /// host and database (not the password); the original exception object is not attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public ActClass2(string databasename, string host, string username, string password, bool surpresschecks = false)
        {
            // NoInlining keeps this constructor as a real stack frame, so GetCallingAssembly names
            // the assembly whose code wrote "new ActClass2(...)" rather than some caller further
            // up the stack.
            PluginAssembly = System.Reflection.Assembly.GetCallingAssembly();
            try
            {
                Framework = new Act.Framework.ActFramework();
                // A null password becomes an empty string here, so both the direct LogOn and the
                // reflective call receive a string.
                if (password == null)
                {
                    password = string.Empty;
                }
                if (!surpresschecks)
                {
                    Framework.LogOn(username, password, host, databasename);
                }
                else
                {
                    // In this argument list the host value sits fourth, after a fixed endpoint
                    // string, whereas the direct LogOn call above passes host third.
                    ActClass_Reflection.invokeMethod(Framework, "LogOn", new object[]{username, password, "localhost:50000", host, databasename, true, true, true, true, true, Act.Framework.LogonTrack.None});
                }
            }
            catch (Exception exception)
            {
                // The new message is the original message followed by ".  ", a line break, and
                // "Attempting to connect via username: u, host: h, database: d".
                throw new Exception(exception.Message + ".  \nAttempting to connect via username: " + username + ", host: " + host + ", database: " + databasename);
            }
            // This is reached only after a successful log on, because a failure leaves the
            // constructor through the throw above and the helpers are never built.
            InitializeMembers();
        }

        /// <summary>
        /// Logs on from a file path plus credentials. Unlike the database constructor, it does not
        /// turn a null password into an empty one and does not wrap exceptions; a LogOn failure
        /// propagates as thrown, and InitializeMembers does not run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public ActClass2(string padfile, string username, string password)
        {
            PluginAssembly = System.Reflection.Assembly.GetCallingAssembly();
            Framework = new Act.Framework.ActFramework();
            Framework.LogOn(padfile, username, password);
            InitializeMembers();
        }

        /// <summary>
        /// Takes the framework from an application object that is already running and does not log
        /// on itself, so the session state is whatever that application holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public ActClass2(Act.UI.ActApplication _ActApplication)
        {
            PluginAssembly = System.Reflection.Assembly.GetCallingAssembly();
            Framework = _ActApplication.ActFramework;
            actapp = _ActApplication;
            InitializeMembers();
        }

        /// <summary>
        /// Wraps a framework the caller already owns. No log on happens here and no logged-on check
        /// is made; call LoginCheck if a live session is required.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public ActClass2(Act.Framework.ActFramework fwk)
        {
            PluginAssembly = System.Reflection.Assembly.GetCallingAssembly();
            Framework = fwk;
            InitializeMembers();
        }

        
        /// <summary>
        /// The helpers are created in the order listed, and each receives this instance while later
        /// fields are still null. A helper constructor that reads a sibling field would therefore
        /// see null for any helper built after it (Users, for example, is built after Activities).
        /// Publishing to StaticFramework is the last step, so that static field never exposes an
        /// instance whose helpers are missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void InitializeMembers()
        {
            Activities = new ActClass_Activities(this);
            Companies = new ActClass_Companies(this);
            Contacts = new ActClass_Contacts(this);
            Groups = new ActClass_Groups(this);
            Histories = new ActClass_Histories(this);
            Licensing = new ActClass_Licensing(this);
            MutableEntities = new ActClass_MutableEntities(this);
            Notes = new ActClass_Notes(this);
            Numbering = new ActClass_Numbering(this);
            Opportunities = new ActClass_Opportunities(this);
            PickLists = new ActClass_PickLists(this);
            Relationships = new ActClass_Relationships(this);
            Teams = new ActClass_Teams(this);
            UserInterface = new ActClass_UI(this);
            Users = new ActClass_Users(this);
            StaticFramework = this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]string GetAssemblyVersion(System.Reflection.Assembly asm = null)
        {
            System.Reflection.Assembly thisAsm = asm ?? PluginAssembly;
            return thisAsm != null ? thisAsm.GetName().Version.ToString(4) : string.Empty;
        }
        //This method returns the plugin's name based on the calling (plug-in) assembly
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Get_PluginAssemblyName()
        {
            // GetCallingAssembly reports the direct caller of this method. A call from code inside
            // this same library therefore yields this library's name, not the plug-in's.
            System.Reflection.Assembly plugin = System.Reflection.Assembly.GetCallingAssembly();
            System.Reflection.AssemblyName plugin_assemblyname = plugin.GetName();
            return plugin_assemblyname.Name;
        }
        //This method returns the plugin's guid based on the calling (plug-in) assembly
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Guid Get_CurrentAssemblyGuid()
        {
            // Only attributes declared directly on the calling assembly are read (inherit is
            // false). The first GuidAttribute found is parsed; when there is none, Guid.Empty is
            // returned, so callers can compare against Guid.Empty to detect the absence.
            object[] attributes = System.Reflection.Assembly.GetCallingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
            if (attributes.Length > 0)
                return new Guid(((System.Runtime.InteropServices.GuidAttribute)attributes[0]).Value);
            return Guid.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoginCheck()
        {
            // Never returns false: it either returns true or throws NotLoggedOnException. The
            // throw covers both a null Framework and one that exists but is logged off.
            if (Framework == null || !Framework.IsLoggedOn) throw new Act.Framework.NotLoggedOnException();
            return true;
        }

        //This method returns the executing path name
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string getExecutingPath()
        {
            // Uses the process's current working directory, which can differ from the folder the
            // executable lives in. A backslash is appended when missing, so "C:\Work" becomes
            // "C:\Work\".
            string path = System.IO.Directory.GetCurrentDirectory();
            if ((!string.IsNullOrEmpty(path)) && (!path.EndsWith(@"\")))
            {
                path = path + @"\";
            }
            return path;
        }
        //install variables 
        public string installpath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The 64-bit registry view is tried first. Any exception there falls through to
                // the 32-bit view; that includes a missing value, because EndsWith on null throws.
                // If the 32-bit read also fails, its exception propagates to the caller. The
                // result always ends in a backslash.
                try
                {
                    string value = WOW64.RegGetValue(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, @"SOFTWARE\ACT!\pro", "INSTALLDIR") as string;
                    return value.EndsWith(@"\") ? value : value + @"\";
                }
                catch
                {
                    string value = WOW64.RegGetValue(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_32KEY, @"SOFTWARE\ACT!\pro", "INSTALLDIR") as string;
                    return value.EndsWith(@"\") ? value : value + @"\";
                }
            }
        }
        public string layoutpath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Recomputed on every read from the framework's current workgroup path, with no
                // trailing separator. reportpath is a subfolder of this one.
                string layoutpath = Framework.SupplementalFileManager.Workgroup.Path + @"\Plugins\Layouts";
                return layoutpath;
            }
        }
        public string reportpath 
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string reportpath = Framework.SupplementalFileManager.Workgroup.Path + @"\Plugins\Layouts\Reports";
                return reportpath;
            }
        }
        public string templatepath 
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string templatepath = Framework.SupplementalFileManager.Workgroup.Path + @"\Plugins\Templates";
                return templatepath;
            }
        }
        public string dashboardpath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string dashboardpath = Framework.SupplementalFileManager.Workgroup.Path + @"\Plugins\Dashboard";
                return dashboardpath;
            }
        }
        public string attachmentpath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Points into the address book area of the workgroup rather than under Plugins
                // like the neighbouring properties.
                string dashboardpath = Framework.SupplementalFileManager.Workgroup.Path + @"\Address_Book\Email_Attachments";
                return dashboardpath;
            }
        }
        public string databasepath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The other workgroup-based properties, plus GetDatabaseFilesFolder and
                // getDBFilesFileName, all build on this root. Reading it requires a non-null
                // Framework.
                return Framework.SupplementalFileManager.Workgroup.Path;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetDatabaseFilesFolder(string SUBFOLDER)
        {
            // Joins with a backslash and does not check or create the folder; SUBFOLDER is used as
            // given, so "Docs" yields "<workgroup>\Docs".
            string folder = string.Format(@"{0}\{1}", databasepath, SUBFOLDER);
            return folder;
        }
        //filename variables 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string getAppDataFileName(string filename)
        {
            //create app data folder if doesn't exist
            string folder = string.Format(@"{0}\ACT!", System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
            // Creates the per-user application data subfolder when it is absent, so a caller can
            // write to the returned name straight away. The file itself is not created.
            if (!System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }
            //get filename
            string correctfilename = string.Format(@"{0}\ACT!\{1}", System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), filename);
            return correctfilename;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getDBFilesFileName(string filename)
        {
            // Places the name under a fixed "database_files" subfolder of databasepath, with no
            // existence check and no cleaning of the name.
            string correctfilename = string.Format(@"{0}\database_files\{1}", databasepath, filename);
            return correctfilename;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getTemplateFileName(string filename)
        {
            // Unlike getTempFileName and getDesktopFileName, this method and the two after it keep
            // filename exactly as given. Separators or invalid characters therefore pass into the
            // result.
            string correctfilename = string.Format(@"{0}\{1}", templatepath, filename);
            return correctfilename;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getReportFileName(string filename)
        {
            string correctfilename = string.Format(@"{0}\{1}", reportpath, filename);
            return correctfilename;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getAttachmentsFileName(string filename)
        {
            string correctfilename = string.Format(@"{0}\{1}", attachmentpath, filename);
            return correctfilename;
        }
        /// <summary>
        /// Invalid file-name characters are removed by splitting on them and joining the pieces
        /// with nothing, so "a:b?.txt" becomes "ab.txt". GetTempPath already ends in a separator,
        /// so none is added before the name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getTempFileName(string filename)
        {
            //strip out invalid chars
            string cleanfilename = string.Join("", filename.Split(System.IO.Path.GetInvalidFileNameChars()));

            //get filename
            string correctfilename = string.Format(@"{0}{1}", System.IO.Path.GetTempPath(), cleanfilename);
            return correctfilename;
        }
        /// <summary>
        /// Path separators also count as invalid file-name characters, so "sub\file.txt" becomes
        /// "subfile.txt". The file therefore lands directly on the desktop and never in a subfolder
        /// of it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getDesktopFileName(string filename)
        {
            //strip out invalid chars
            string cleanfilename = string.Join("", filename.Split(System.IO.Path.GetInvalidFileNameChars()));

            //get filename
            string correctfilename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + @"\" + cleanfilename;
            return correctfilename;
        }
        
        //startswith function

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getTemplateFileName(string filename, bool checkstartswith)
        {
            // An exact match on disk is returned as is.
            string correctfilename = string.Format(@"{0}\{1}", templatepath, filename);
            // An exact match is tried first. When that file is absent, a wildcard search of the
            // top level of templatepath looks for names that share the stem and the extension. The
            // matches are sorted with FileLastWriteComparer and the last element of the sorted
            // list is returned.
            if (!System.IO.File.Exists(correctfilename))
            {
                int dotindex = filename.LastIndexOf('.');
                // The "*" goes before the last dot, e.g. "Quote.docx" becomes "Quote*.docx"; a
                // name with no dot becomes "Quote*".
                string likefilename = ((dotindex <= -1) || (dotindex >= filename.Length)) ? (filename + "*") : (filename.Insert(dotindex, "*"));
                System.IO.DirectoryInfo dirinfo = new System.IO.DirectoryInfo(templatepath);
                // GetFiles throws DirectoryNotFoundException when templatepath does not exist, so
                // the exact-match test is the only check that runs without the folder.
                System.IO.FileInfo[] likefilenameresults = dirinfo.GetFiles(likefilename, System.IO.SearchOption.TopDirectoryOnly);
                if (likefilenameresults.Length > 0)
                {
                    List<System.IO.FileInfo> lresults = new List<System.IO.FileInfo>(likefilenameresults);
                    lresults.Sort(new FileOrdering.FileLastWriteComparer());
                    return lresults[lresults.Count - 1].FullName;
                }
            }
            else
            {
                return correctfilename;
            }
            // Reached when neither the exact name nor any wildcard match exists; callers must be
            // ready for null here.
            return null;
        }

        //Plug-In operations
        public string PluginsFolder
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get
            {
                // installpath reads the registry each time it is used, so this property,
                // getPluginsFileName and getToolsFileName repeat that read on every call.
                return string.Format(@"{0}\Plugins", installpath);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getPluginsFileName(string filename)
        {
            return string.Format(@"{0}\Plugins\{1}", installpath, filename);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getToolsFileName(string filename)
        {
            string correctfilename = string.Format(@"{0}\Tools\{1}", installpath, filename);
            return correctfilename;
        }

        //This method takes a phone number and formats it according to all the options
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Phones.PhoneNumber formatPhone(string rawNumber, string countryName, bool removeCountryCode)
        {
            // A null or empty country name defaults to "Australia". Both the numeric country code
            // and the default mask are then looked up from that name through the framework's
            // PhoneManager.
            Act.Framework.Phones.PhoneManager phnMan = Framework.PhoneManager;
            if ((countryName == null) || (countryName == ""))
            {
                countryName = "Australia";
            }
            int countryCode = phnMan.GetCountryCodeFromCountry(countryName);
            Act.Framework.Phones.Mask maskToUse = new Act.Framework.Phones.Mask();
            maskToUse = Framework.PhoneManager.GetDefaultMask(countryName, true);
            string rawNumberTrimLeadingSpace = rawNumber.TrimStart(new char[] { ' ' });
            // The prefix is cut only when removeCountryCode is set and the trimmed text begins
            // with the code's decimal digits. With code 61, "61412345678" becomes "412345678".
            if (removeCountryCode && (rawNumberTrimLeadingSpace.StartsWith(countryCode.ToString())))
            {
                rawNumberTrimLeadingSpace = rawNumberTrimLeadingSpace.Substring(countryCode.ToString().Length);
            }
            // A single zero is prefixed, not padding up to ten characters: the nine characters
            // "412345678" become "0412345678", but a seven-character number grows only to eight.
            // formatPhoneNumber pads to ten instead.
            if (rawNumberTrimLeadingSpace.Length < 10)
            {
                rawNumberTrimLeadingSpace = "0" + rawNumberTrimLeadingSpace;
            }
            // The adjusted digits and the untouched original text are passed in side by side, so
            // the original spacing survives in the resulting number.
            Act.Framework.Phones.PhoneNumber Phone = new Act.Framework.Phones.PhoneNumber(rawNumberTrimLeadingSpace, rawNumber, maskToUse, countryCode);
            return Phone;
        }
        //This method takes a phone number and formats it according to all the options
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Phones.PhoneNumber formatPhone(string rawNumber, string CountryCode)
        {
            Act.Framework.Phones.PhoneNumber Phone;
            Act.Framework.Phones.PhoneManager phnMan = Framework.PhoneManager;
            int countryCode;

            // Convert.ToInt32 throws FormatException for text such as "AU"; a null, empty or
            // whitespace value falls back to 61. This overload derives the country name from the
            // code for the mask, which is the reverse of the name-based overload.
            if (!string.IsNullOrWhiteSpace(CountryCode))
            {
                countryCode = Convert.ToInt32(CountryCode);
            }
            else
            {
                countryCode = 61;   // Set default for Australia
            }

            string countryName = phnMan.GetCountryFromCountryCode(countryCode);
            Act.Framework.Phones.Mask maskToUse = new Act.Framework.Phones.Mask();
            maskToUse = Framework.PhoneManager.GetDefaultMask(countryName, true);
            string rawNumberTrimLeadingSpace = rawNumber.TrimStart(new char[] { ' ' });
            // There is no flag in this overload: the code prefix is removed whenever the trimmed
            // number starts with it.
            if (rawNumberTrimLeadingSpace.StartsWith(countryCode.ToString()))
            {
                rawNumberTrimLeadingSpace = rawNumberTrimLeadingSpace.Substring(countryCode.ToString().Length);
            }
            if (rawNumberTrimLeadingSpace.Length < 10)
            {
                rawNumberTrimLeadingSpace = "0" + rawNumberTrimLeadingSpace;
            }
            Phone = new Act.Framework.Phones.PhoneNumber(rawNumberTrimLeadingSpace, rawNumber, maskToUse, countryCode);
            return Phone;
        }

        //This method takes a phone number and formats it according to all the options
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Phones.PhoneNumber formatPhoneNumber(string rawNumber, string countryCodeString, string countryName, bool removeCountryCode)
        {
            Act.Framework.Phones.PhoneManager phnMan = Framework.PhoneManager;

            int countryCode;

            if (!string.IsNullOrWhiteSpace(countryCodeString))
            {
                // Convert.ToInt16 throws OverflowException for codes above 32767 and
                // FormatException for non-numeric text; blank input falls back to 61.
                countryCode = Convert.ToInt16(countryCodeString);
            }
            else
            {
                countryCode = 61;   // Set default for Australia
            }

            // A supplied country name wins over the code for choosing the mask; the code is turned
            // into a name only when no name is given.
            if (string.IsNullOrWhiteSpace(countryName))
            {
                countryName = phnMan.GetCountryFromCountryCode(countryCode);
            }

            Act.Framework.Phones.Mask maskToUse = new Act.Framework.Phones.Mask();
            maskToUse = Framework.PhoneManager.GetDefaultMask(countryName, true);
            string rawNumberTrimLeadingSpace = rawNumber.TrimStart(new char[] { ' ' });
            if (removeCountryCode && (rawNumberTrimLeadingSpace.StartsWith(countryCode.ToString())))
            {
                rawNumberTrimLeadingSpace = rawNumberTrimLeadingSpace.Substring(countryCode.ToString().Length);
            }
            if (rawNumberTrimLeadingSpace.Length < 10)
            {
                // Pads with as many zeros as needed to reach ten characters, so "412345" becomes
                // "0000412345". Numbers of ten or more characters are left unchanged.
                rawNumberTrimLeadingSpace = rawNumberTrimLeadingSpace.PadLeft(10, '0');
            }
            Act.Framework.Phones.PhoneNumber Phone = new Act.Framework.Phones.PhoneNumber(rawNumberTrimLeadingSpace, rawNumber, maskToUse, countryCode);
            return Phone;
        }
        //TimeDate functions
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime parseDate(string dateStr)
        {
            try
            {
                // Parsing uses day-first Australian formats with slashes, dashes or a spelled-out
                // month, so "3/7/…" reads as the 3rd of the 7th month. Any failure, including null
                // input, returns DateTime.MinValue instead of throwing, so callers should test for
                // MinValue.
                IFormatProvider provider = new CultureInfo("en-AU", true);
                string[] formats = { "d/M/yyyy", "dd/M/yyyy", "d/MM/yyyy", "dd/MM/yyyy", "d-M-yyyy", "dd-M-yyyy", "d-MM-yyyy", "dd-MM-yyyy", "d MMMM yyyy" };
                System.DateTime parsedDate = DateTime.ParseExact(dateStr, formats, provider, DateTimeStyles.AllowWhiteSpaces);
                return parsedDate;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime parseTime(string dateStr)
        {
            try
            {
                IFormatProvider provider = new System.Globalization.CultureInfo("en-AU", true);
                // No date part is parsed, so ParseExact fills in the current date. "hh" is the
                // 12-hour field with no AM/PM marker, so a 24-hour value such as "13:05" is
                // accepted only through "H:mm". Failure returns DateTime.MinValue.
                string[] formats = { "HH:m:s", "hh:m", "hh:mm", "H:mm" };
                DateTime parsedTime = DateTime.ParseExact(dateStr, formats, provider, DateTimeStyles.AllowWhiteSpaces);
                return parsedTime;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Counts whole calendar months first, then expresses the remaining days as a fraction of
        /// the length of the end date's month. For example, from the 10th of one month to the 25th
        /// of the next month, where that month has 30 days: one whole month reaches the 10th, 15
        /// days remain, and the result is 1 + 15/30 = 1.5. When the end is not after the start, the
        /// result is 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double ReturnDiffereceBetweenTwoDatesInMonths(DateTime startDateTime, DateTime endDateTime)
        {
            double monthsDifference = 0;
            double daysDifference = 0;

            DateTime workingFromDateTimeRemaining = startDateTime;

            // Whole months are counted by stepping the start forward one calendar month at a time
            // while the end is on or after it.
            while (endDateTime >= (workingFromDateTimeRemaining.AddMonths(1)))
            {
                // Each step adds a month to the already-stepped value, so a start on the 31st
                // clamps to the 30th after a 30-day month and stays on the 30th for later steps.
                monthsDifference += 1;
                workingFromDateTimeRemaining = workingFromDateTimeRemaining.AddMonths(1);
            }

            if (endDateTime > workingFromDateTimeRemaining)
            {
                daysDifference = (endDateTime.Subtract(workingFromDateTimeRemaining)).TotalDays;
            }

            // The divisor comes from the end date's month, not from the month in which the
            // remaining days fall.
            return monthsDifference + daysDifference / (DateTime.DaysInMonth(endDateTime.Year, endDateTime.Month));
        }

        //open browser
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void open_WebPage_InDefaultBrowser(string _Url)
        {
            // Exceptions from Process.Start are not caught here, unlike in
            // open_File_WithDefaultApplication.
            Process.Start(_Url);
        }

        //open file
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void open_File_WithDefaultApplication(string _Filename)
        {
            try
            {
                if (_Filename.ToLower().StartsWith(@"file://"))
                {
                    _Filename = _Filename.Substring(7);
                }
                Process.Start(_Filename);
            }
            catch
            {
                // Any failure, including a null name, ends here. The message box appears only in
                // an interactive session, so an unattended process is not left blocked waiting for
                // a click; otherwise the failure is silently dropped.
                if (Environment.UserInteractive)
                {
                    System.Windows.Forms.MessageBox.Show("Unable to open file" + _Filename, "File not found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        //Convert String to Int
        //converts a string/display value back to an int, if it can.  Else it returns the default value
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int convert_StringToInt(string _StringValue, int _DefaultValue)
        {
            int value;
            // Uses the current culture. Null, empty, non-numeric or out-of-range text all return
            // the given default.
            if (!int.TryParse(_StringValue, out value))
            {
                return _DefaultValue;
            }
            return value;
        }

        //converts a string/display value back to an decimal, if it can.  Returns null if unable.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal? convert_CurrencyStringToDecimal(string _CurrencyString)
        {
            try
            {
                // The current culture's currency symbol is stripped first, and then
                // NumberStyles.Currency allows thousands separators and parentheses as a negative
                // sign. In an Australian culture, "$1,234.50" gives 1234.50 and "(5.00)" gives
                // -5.00. Null input or unparseable text returns null.
                _CurrencyString = _CurrencyString.Replace(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol, "");
                return decimal.Parse(_CurrencyString, NumberStyles.Currency, NumberFormatInfo.CurrentInfo);
            }
            catch
            {
                return null;
            }
        }

        //finds the first "$" and returns all numbers after it.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal? ExtractDollarValue(string STR)
        {
            // Characters before the first "$" are ignored. After it, digits and the first decimal
            // point are collected, and any other character ends the scan. So "Total $1,200" gives
            // 1, because the comma stops it. Text with no "$", or with no digits after it, returns
            // null; a null string throws from the foreach.
            string numberstring = string.Empty;
            bool foundDollarSign = false;
            bool foundDecimalPoint = false;
            foreach (char ch in STR)
            {
                if (ch == '$')
                {
                    foundDollarSign = true;
                    continue;
                }

                if (foundDollarSign)
                {
                    if (char.IsDigit(ch))
                    {
                        numberstring += ch;
                        continue;
                    }

                    if (ch == '.' && !foundDecimalPoint)
                    {
                        numberstring += ch;
                        foundDecimalPoint = true;
                        continue;
                    }
                    // The scan stops at the first character after the number that is neither a
                    // digit nor the first decimal point.
                    break;
                }
            }

            decimal dValue;
            // A trailing point is trimmed before parsing, so "$12." gives 12, and "$.5" parses as
            // 0.5.
            if (!string.IsNullOrEmpty(numberstring) && decimal.TryParse(numberstring.TrimEnd('.'), out dValue))
            {
                return dValue;
            }
            return null;
        }

        //finds the first "$" and returns all numbers after it.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double? ExtractDollarValue_AsDouble(string STR)
        {
            // Same scan as the decimal overload; only the parse target differs, so the result
            // carries binary floating-point rounding.
            string numberstring = string.Empty;
            bool foundDollarSign = false;
            bool foundDecimalPoint = false;
            double dValue;

            foreach (char ch in STR)
            {
                if (ch == '$')
                {
                    foundDollarSign = true;
                    continue;
                }

                if (foundDollarSign)
                {
                    if (char.IsDigit(ch))
                    {
                        numberstring += ch;
                        continue;
                    }

                    if (ch == '.' && !foundDecimalPoint)
                    {
                        numberstring += ch;
                        foundDecimalPoint = true;
                        continue;
                    }
                    break;
                }
            }

            if (!string.IsNullOrEmpty(numberstring) && double.TryParse(numberstring.TrimEnd('.'), out dValue))
            {
                return dValue;
            }
            return null;
        }

        //finds the first "$" and returns all numbers after it and the whole string less the "$" and numbers.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal? ExtractDollarValue(string STR, out string STR_WITHOUTDOLLAR)
        {
            string numberstring = string.Empty;
            bool foundDollarSign;
            string titleString = string.Empty; ;
            STR_WITHOUTDOLLAR = titleString;
            foundDollarSign = false;
            bool foundDecimalPoint = false;
            foreach (char ch in STR)
            {
                // Every "$" restarts the number and clears the point flag, so with several signs
                // only the digits after the last one are returned. "$5 and $7" gives 7, with "and"
                // as the output text.
                if (ch == '$')
                {
                    foundDollarSign = true;
                    numberstring = "";
                    foundDecimalPoint = false;
                    continue;
                }

                // Characters after a "$" that are neither digits nor the first point go into the
                // output string, and do not end the scan in this overload.
                if (foundDollarSign)
                {
                    if (char.IsDigit(ch))
                    {
                        numberstring += ch;
                        continue;
                    }

                    if (ch == '.' && !foundDecimalPoint)
                    {
                        numberstring += ch;
                        foundDecimalPoint = true;
                        continue;
                    }
                }

                // All text but the "$" signs and the number goes into the output string, e.g.
                // "Widget $45.00 each" gives "Widget  each" and 45.00.
                STR_WITHOUTDOLLAR += ch;
            }
            // Leading and trailing spaces left behind where the number was removed are trimmed; an
            // empty result stays empty.
            if (!string.IsNullOrEmpty(STR_WITHOUTDOLLAR))
            {
                STR_WITHOUTDOLLAR = STR_WITHOUTDOLLAR.Trim();
            }

            decimal dValue;
            // Returns null when no "$" was found or no digits followed the last one; the output
            // text is filled in either way.
            if (!string.IsNullOrEmpty(numberstring) && decimal.TryParse(numberstring.TrimEnd('.'), out dValue))
            {
                return dValue;
            }
            return null;
        }


        //converts a string/display value back to an decimal, if it can.  Else it returns the default value
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal convert_StringToDecimal(string _StringValue, decimal _DefaultValue)
        {
            decimal value;
            // Strips the current culture's currency symbol, then uses the default number style,
            // which allows thousands separators but not parentheses. So "$1,234.50" gives 1234.50,
            // while "(5)" returns the default. A null string throws from Replace before TryParse
            // runs.
            if (!decimal.TryParse(_StringValue.Replace(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol, ""), out value))
                return _DefaultValue;
            return value;
        }
        //Takes a number and returns a blank string if its a 0.00, otherwise returns the number.
        //Useful for integer columns where you really don't want the user to see a 0.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object formatDecimalValue(decimal _Value)
        {
            // 0.00m equals decimal.Zero, so any zero scale blanks. The return type is object, so
            // callers receive either a string or a boxed decimal.
            if (_Value == decimal.Zero)
            {
                return "";
            }
            return _Value;
        }

        //Takes a date and returns a blank string if its a MinDate, otherwise returns the number.
        //Useful for date columns where you really don't want the user to see a 1/1/1900.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object formatDateValue(DateTime _Value)
        {
            // Only the two extreme DateTime values are blanked. The class's own actMinDate and
            // actMaxDate are formatted like any other date. The "dd/MM/yyyy" pattern is fixed and
            // ignores the current culture.
            if (_Value == DateTime.MinValue || _Value == DateTime.MaxValue)
            {
                return string.Empty;
            }
            return _Value.ToString("dd/MM/yyyy");
        }

        //Takes a date and returns a blank string if its a MinDate, otherwise returns the number.
        //Useful for date columns where you really don't want the user to see a 1/1/1900.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object formatDateTimeValue(DateTime _Value)
        {
            if (_Value == DateTime.MinValue || _Value == DateTime.MaxValue)
            {
                return string.Empty;
            }
            // Same blanking as formatDateValue, with a fixed 24-hour time appended.
            return _Value.ToString("dd/MM/yyyy HH:mm");
        }

        //Takes a date and returns a blank string if its a MinDate, otherwise returns the number.
        //Useful for date columns where you really don't want the user to see a 1/1/1900.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object formatTimeValue(DateTime _Value)
        {
            if (_Value == DateTime.MinValue || _Value == DateTime.MaxValue)
            {
                return string.Empty;
            }
            // The time text follows the current culture's short time pattern, unlike the fixed
            // patterns in the two methods above.
            return _Value.ToShortTimeString();
        }


        //Takes a time and returns a nice checked value.
        //Useful for mandatory system fields calls (Contact Last Updated etc).
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string formatTimeValue(TimeSpan _Value)
        {
            // Only the Hours and Minutes components are read, so days and seconds are dropped. 26
            // hours gives "2 hours" (Days is 1, Hours is 2), and 45 seconds or a zero span gives
            // an empty string.
            bool somethingFound = false;
            string time = string.Empty;
            if (_Value.Hours != 0)
            {
                time = string.Format("{0} {1}", _Value.Hours, _Value.Hours > 1 ? "hours" : "hour");
                somethingFound = true;
            }
            if (_Value.Minutes != 0)
            {
                time += string.Format("{0} {1}", _Value.Minutes, _Value.Minutes > 1 ? "mins" : "min");
                somethingFound = true;
            }
            return time;
        }

        //checks email address against simple rules.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool validate_EmailAddress(object _EmailAddress)
        {
            if (_EmailAddress != null && _EmailAddress.ToString() != string.Empty)
            {
                string Pattern = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" + @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))" + @"([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
                System.Text.RegularExpressions.Regex emailRegex = new System.Text.RegularExpressions.Regex(Pattern);

                if (!emailRegex.IsMatch(_EmailAddress.ToString()))
                { return false; }
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string clean_Details(string _Details)
        {
            // RTF is recognised by a leading "{\rtf". HTML is recognised by "<body" anywhere,
            // ignoring case, or by a leading "<p", which also catches tags such as "<pre".
            // Anything else, including null or whitespace, is returned unchanged.
            if (!string.IsNullOrWhiteSpace(_Details))
            {
                if ((!string.IsNullOrEmpty(_Details)))
                {
                    if (_Details.StartsWith(@"{\rtf"))
                    {
                        return remove_RichTextFormating(_Details);
                    }

                    if ((_Details.IndexOf("<body", StringComparison.OrdinalIgnoreCase) > -1) || _Details.StartsWith("<p", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return remove_HTMLFormating(_Details);
                    }
                }
            }
            return _Details;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string remove_RichTextFormating(string _RichText)
        {
            if ((!string.IsNullOrEmpty(_RichText)) && _RichText.StartsWith(@"{\rtf"))
            {
                try
                {
                    // A Windows Forms RichTextBox parses the RTF and its Text property supplies
                    // the plain text. If assigning Rtf throws, the original text is returned.
                    System.Windows.Forms.RichTextBox RTBox = new System.Windows.Forms.RichTextBox();
                    RTBox.Rtf = _RichText;

                    string plainText = RTBox.Text;
                    RTBox.Dispose();
                    RTBox = null;
                    return plainText;
                }
                catch
                {
                }
            }

            return _RichText;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string remove_HTMLFormating(string _HTML)
        {
            // Null or empty input returns an empty string, not null, which differs from
            // clean_Details, which hands null back.
            return !string.IsNullOrEmpty(_HTML) ? ActClass_HTML.ToPlainText(_HTML) : "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToProperCase(string s)
        {
            // Lowercases everything, splits on single spaces and uppercases each word's first
            // character, adding a space after every piece. "HELLO  world" gives "Hello  World "
            // with the double space kept and a trailing space added. Null input throws.
            s = s.ToLower();    //just in case if the text is in CAPS..
            string cText = "";
            char[] cDelimiter = { ' ' };
            string[] sArray = s.Split(cDelimiter);

            for (int i = 0; i < sArray.Length; i++)
            {
                string sWord = sArray[i];
                if (sWord.Length == 0)
                {
                    cText += " ";
                    continue;
                }
                cText += char.ToUpper(sWord[0]);
                cText = cText + sWord.Substring(1, sWord.Length - 1) + " ";
            }

            return cText;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ToInitialCaps(string strText)
        {
            // ToTitleCase leaves words that are entirely uppercase as they are, so lowercasing
            // first is what makes "HELLO WORLD" become "Hello World".
            return new CultureInfo("en-US").TextInfo.ToTitleCase(strText.ToLower());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.ComponentModel.ListSortDirection SortOrder_to_ListSortDirection(System.Windows.Forms.SortOrder _SortOrder)
        {
            // Both None and Ascending map to Ascending, so this conversion cannot be reversed
            // without losing information.
            switch (_SortOrder)
            {
                case System.Windows.Forms.SortOrder.Descending:
                    return System.ComponentModel.ListSortDirection.Descending;
                case System.Windows.Forms.SortOrder.None:
                case System.Windows.Forms.SortOrder.Ascending:
                default:
                    return System.ComponentModel.ListSortDirection.Ascending;
            }
        }

        //disables all controls that are not defined DataGridView,Label,TabControl,TabPage,GroupBox,Panel
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setControlsEnabled(System.Windows.Forms.Control _Parent, bool _Enabled)
        {
            // The type checks are exact, so a subclass of one of the listed containers, such as
            // FlowLayoutPanel derived from Panel, still has Enabled set. Any Form, including
            // subclasses, is skipped through "is". The listed containers keep their own state
            // while their children are changed.
            if (_Parent.GetType() != typeof(System.Windows.Forms.DataGridView) && _Parent.GetType() != typeof(System.Windows.Forms.Label) && _Parent.GetType() != typeof(System.Windows.Forms.TabControl) && _Parent.GetType() != typeof(System.Windows.Forms.TabPage) && _Parent.GetType() != typeof(System.Windows.Forms.GroupBox) && _Parent.GetType() != typeof(System.Windows.Forms.Panel) && !(_Parent is System.Windows.Forms.Form))
            {
                _Parent.Enabled = _Enabled;
            }

            // Recursion reaches every descendant, whether or not the parent itself was changed.
            if (_Parent.HasChildren)
            {
                foreach (System.Windows.Forms.Control childControl in _Parent.Controls)
                {
                    setControlsEnabled(childControl, _Enabled);
                }
            }
        }
        // determine version for version checks
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getVersion_Major()
        {
            // SchemaVersion is re-read and split on "." on each call, with empty pieces dropped.
            // For "5.1" this gives major 5, minor 1 and release 0. int.Parse throws if the chosen
            // piece is not numeric.
            string DBVERSION = Framework.ActDatabase.SchemaVersion;
            string[] SplitDBVersion = DBVERSION.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if ((SplitDBVersion != null) && (SplitDBVersion.Length != 0))
            {
                return int.Parse(SplitDBVersion[0]);
            }
            else
            {
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getVersion_Minor()
        {
            string DBVERSION = Framework.ActDatabase.SchemaVersion;
            string[] SplitDBVersion = DBVERSION.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if ((SplitDBVersion != null) && (SplitDBVersion.Length > 1))
            {
                return int.Parse(SplitDBVersion[1]);
            }
            else
            {
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getVersion_Release()
        {
            string DBVERSION = Framework.ActDatabase.SchemaVersion;
            string[] SplitDBVersion = DBVERSION.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if ((SplitDBVersion != null) && (SplitDBVersion.Length > 2))
            {
                return int.Parse(SplitDBVersion[2]);
            }
            else
            {
                return 0;
            }
        }

        // determine plugin version (from the clicked item)
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getFileVersion_Act()
        {
            // GetEntryAssembly is the process's startup executable, so this reports the host
            // program's version rather than the version of the assembly that calls it.
            Version PluginVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            string PluginVersionString = PluginVersion.ToString(4);
            return (PluginVersionString);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getFileVersion()
        {
            // With NoInlining, GetCallingAssembly names the caller's assembly, which gives the
            // calling plug-in's own version.
            Version PluginVersion = System.Reflection.Assembly.GetCallingAssembly().GetName().Version;
            string PluginVersionString = PluginVersion.ToString(4);
            return (PluginVersionString);
        }

        //removes invalid path chars
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string CleanFilename(string FILENAME)
        {
            // Removes the runtime's invalid path characters plus "/". The backslash is not
            // removed, so "a/b\c.txt" becomes "ab\c.txt". A null name throws from the foreach.
            string CLEANFILENAME = "";
            List<char> InvalidChars = new List<char>(System.IO.Path.GetInvalidPathChars());
            InvalidChars.Add('/');

            foreach (char c in FILENAME)
            {
                if (!InvalidChars.Contains(c))
                {
                    CLEANFILENAME = CLEANFILENAME + c;
                }
            }

            return CLEANFILENAME;
        }

        // removes invalid path chars, and replaces or replaces with a custom char
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string CleanFilename(string FILENAME, string REPLACE_CHAR)
        {
            // Each removed character is replaced by the whole REPLACE_CHAR string, which may be
            // longer than one character; a null or empty replacement simply removes it. With "_",
            // "a/b" becomes "a_b".
            string CLEANFILENAME = "";
            List<char> InvalidChars = new List<char>(System.IO.Path.GetInvalidPathChars());
            InvalidChars.Add('/');

            foreach (char c in FILENAME)
            {
                if (!InvalidChars.Contains(c))
                {
                    CLEANFILENAME = CLEANFILENAME + c;
                }
                else // replace
                {
                    if (!string.IsNullOrEmpty(REPLACE_CHAR))
                    {
                        CLEANFILENAME = CLEANFILENAME + REPLACE_CHAR;
                    }
                }
            }

            return CLEANFILENAME;
        }

        //Calendar Functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setCalendarPermissions(Act.Framework.Users.User USER, Act.Framework.CalendarDelegates.CalendarAccessLevel ACCESSLEVEL)
        {
            Act.Framework.CalendarDelegates.UserCalendarDelegate[] delegates = Framework.CalendarDelegates.UserDelegateList();
            // Only entries whose RoleID equals the standard role's ID get the new level; the
            // others keep their current levels. The whole array, changed and unchanged entries
            // alike, is then written for USER.ID.
            foreach (Act.Framework.CalendarDelegates.UserCalendarDelegate calDel in delegates)
            {
                // check if group -> this is the group
                if (calDel.RoleID == Framework.Roles.Role_Standard.RoleID)
                {
                    calDel.CalendarAccessLevel = ACCESSLEVEL;
                }
            }
            Framework.CalendarDelegates.UpdateDelegateAccess(USER.ID, delegates);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setCalendarPermissions(Act.Framework.Users.User USER, Act.Framework.CalendarDelegates.CalendarAccessLevel ACCESSLEVEL, Act.Framework.CalendarDelegates.UserCalendarDelegate[] DELEGATEARRAY)
        {
            // The caller's array is changed in place, so after this call its standard-role entries
            // hold ACCESSLEVEL.
            foreach (Act.Framework.CalendarDelegates.UserCalendarDelegate calDel in DELEGATEARRAY)
            {
                // check if group -> this is the group
                if (calDel.RoleID == Framework.Roles.Role_Standard.RoleID)
                {
                    calDel.CalendarAccessLevel = ACCESSLEVEL;
                }
            }
            Framework.CalendarDelegates.UpdateDelegateAccess(USER.ID, DELEGATEARRAY);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void grantCalendarPermissions(Act.Framework.Users.User[] USERS)
        {
            // The delegate list is read once and the same array is passed for every user in the
            // loop, so every user is written the same set of entries.
            Act.Framework.CalendarDelegates.UserCalendarDelegate[] delegates = Framework.CalendarDelegates.UserDelegateList();
            // The progress form expects one step per user and is stepped with each display name
            // before that user's update.
            ProgressForm setdelprogress = new ProgressForm("Updating Permissions", "", USERS.Length);
            setdelprogress.Show();
            setdelprogress.Refresh();
            foreach (Act.Framework.Users.User SINGLEUSER in USERS)
            {
                setdelprogress.stepprogresbar(SINGLEUSER.DisplayName);
                setCalendarPermissions(SINGLEUSER, Act.Framework.CalendarDelegates.CalendarAccessLevel.User, delegates);
            }
            setdelprogress.Close();
        }

        /// <summary>
        /// Convert the plain-text state names, such as "New South Wales", into its acronym "NSW" as selected in the pick list
        /// If an acronym is passed in, that acronym will be returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Get_AbbrieviatedState(string STATE)
        {
            // Input of three characters or fewer is returned unchanged, for example "nsw". Longer
            // text is compared exactly and case-sensitively with each item's Description in the
            // "State" pick list, and the matching item's Value is returned. When there is no
            // match, no pick list, or the input is null or empty, the input itself comes back.
            if (!string.IsNullOrEmpty(STATE) && STATE.Length <= 3)
            {
                return STATE;
            }
            Act.Framework.PickLists.PickList statepicklist = PickLists.getPickList("State", false);
            if (statepicklist != null)
            {
                foreach (Act.Framework.PickLists.PickListItem state in statepicklist.Items)
                {
                    if (state.Description == STATE)
                    {
                        return state.Value.ToString();
                    }
                }
            }
            return STATE;
        }
        //returns true if the date supplied is a sat or sunday
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isWeekend(DateTime _date)
        {
            // Only Saturday and Sunday count; isWorkDay is simply the negation, so public holidays
            // are treated as work days.
            return _date.DayOfWeek == DayOfWeek.Saturday || _date.DayOfWeek == DayOfWeek.Sunday ? true : false;
        }

        //returns true if the date supplied is a weekedday
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isWorkDay(DateTime _date)
        {
            return !isWeekend(_date);
        }

        //convert a unit of work act! item to an enum
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TimeUnits getTimeUnit(string _tu)
        {
            // Matching happens after ToUpper, so "days" and "Days" both work. A null string
            // throws.
            switch (_tu.ToUpper())
            {
                case "SECONDS": return TimeUnits.SECONDS;
                case "MINUTES": return TimeUnits.MINUTES;
                case "HOURS": return TimeUnits.HOURS;
                case "DAYS": return TimeUnits.DAYS;
                case "WEEKS": return TimeUnits.WEEKS;
                case "MONTHS": return TimeUnits.MONTHS;
                case "YEARS": return TimeUnits.YEARS;
                // Any other text, including singular forms such as "DAY" or an empty string, maps
                // to DAYS.
                default: return TimeUnits.DAYS;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Country> getCountryPhoneCodes_All(bool DISPLAY_LOAD_PROGRESS)
        {
            string path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Country List";
            if (System.Environment.OSVersion.Version.Major >= 6 && System.Environment.OSVersion.Version.Minor >= 2) //win8 or 8.1
            {
                path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Country List";
            }
            List<Country> result = new List<Country>();

            // Only the 64-bit registry view is read. When the key cannot be opened, or has no
            // subkeys, the result is an empty list and no progress form appears.
            if (WOW64.RegCanOpenKey(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, path, false))
            {
                string[] names = WOW64.RegGetSubKeyNames(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, path);
                if (names != null && names.Length > 0)
                {
                    ProgressForm loaddel = null;
                    if (DISPLAY_LOAD_PROGRESS)
                    {
                        loaddel = new ProgressForm("Loading Country Codes/Names", "", names.Length);
                        loaddel.Show();
                        loaddel.Refresh();
                    }

                    foreach (string name in names)
                    {
                        // Subkeys that have no "Name" value are skipped; they add no list entry
                        // and no progress step.
                        string scKey = path + "\\" + name;
                        object scName = WOW64.RegGetValue(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, scKey, "Name");
                        if (scName != null)
                        {
                            if (loaddel != null)
                            {
                                loaddel.stepprogresbar((string)scName);
                            }
                            // The display name is looked up in the localized resources by subkey
                            // name, falling back to the registry Name value.
                            string facName = LocalizedResources.ResourceStrings.GetStringOrDefault(name, (string)scName);
                            scName = WOW64.RegGetValue(WOW64.RegHive.HKEY_LOCAL_MACHINE, WOW64.RegView.KEY_WOW64_64KEY, scKey, "Country Code");
                            // The stored value is unboxed straight to int, so "Country Code" must
                            // be a DWORD; a missing value or one of another type throws.
                            int iCode = (int)scName;
                            result.Add(new Country(iCode, facName));
                        }
                    }

                    if (loaddel != null)
                    {
                        loaddel.Close();
                    }
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static CultureInfo getSystemRegionalSettings()
        {
            //Get the Current Culture's LCID, and create culture object (kernel32 exists only on Windows; elsewhere the system's culture)
            UInt32 lcid = Environment.OSVersion.Platform == PlatformID.Unix ? (uint)CultureInfo.InstalledUICulture.LCID : GetSystemDefaultLCID();
            // This is the machine's default locale, not the current thread's culture. The
            // CultureInfo constructor throws CultureNotFoundException for an identifier the
            // runtime does not know.
            return new System.Globalization.CultureInfo((int)lcid);
        }

        //Converts act duration string to timespan
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static TimeSpan ParseDuration(string DURATION_STRING)
        {
            TimeSpan result = Act.Framework.Activities.ActivityDateTimeUtilities.ParseDurationString(DURATION_STRING);
            return result;
        }

        //Converts timespan to a friendly time string
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Time_ToString(TimeSpan DURATION)
        {
            string result = Act.Framework.Activities.ActivityDateTimeUtilities.DurationString(DURATION, false);
            return result;
        }

        // converts a string of 11 numbers into a formatted abn 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Format_ABN(string RAW_ABN)
        {
            // Only text of exactly eleven characters is regrouped 2-3-3-3, for example
            // "12345678901" becomes "12 345 678 901". The characters are not checked to be digits,
            // and text that already contains spaces has another length, so it is returned
            // unchanged.
            if (!string.IsNullOrEmpty(RAW_ABN) && RAW_ABN.Length == 11)
            {
                string result = RAW_ABN.Substring(0, 2) + " " + RAW_ABN.Substring(2, 3) + " " + RAW_ABN.Substring(5, 3) + " " + RAW_ABN.Substring(8);
                return result;
            }
            else
            {
                return RAW_ABN;
            }
        }

        // Converts a phone number to formatted phone number
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Format_Phone(string PHONE)
        {
            // Non-digits are dropped first, and the grouping depends on how many digits remain:
            // eleven digits give 2-3-3-3 and ten give 4-3-3, so "(01) 2345-6789" becomes "0123 456
            // 789".
            System.Text.StringBuilder result = new System.Text.StringBuilder();

            if (!string.IsNullOrEmpty(PHONE))
            {
                foreach (char ch in PHONE)
                {
                    if (char.IsDigit(ch))
                    {
                        result.Append(ch);
                    }
                }

                string result2 = result.ToString();

                if (!string.IsNullOrEmpty(result2) && result2.Length == 11)
                {
                    string result3 = result2.Substring(0, 2) + " " + result2.Substring(2, 3) + " " + result2.Substring(5, 3) + " " + result2.Substring(8);
                    return result3;
                }
                else if (!string.IsNullOrEmpty(result2) && result2.Length == 10)
                {
                    string result3 = result2.Substring(0, 4) + " " + result2.Substring(4, 3) + " " + result2.Substring(7, 3);
                    return result3;
                }
                else
                {
                    // Any other digit count returns the original text with its punctuation intact,
                    // not the digits-only form.
                    return PHONE;
                }
            }
            else
            {
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Format_Address_SingleLine(string ADDRESS1, string ADDRESS2, string ADDRESS3, string SUBURB, string STATE, string POSTCODE, string COUNTRY)
        {
            // Parts are joined with ", ", except that state and postcode follow the suburb or
            // state with two spaces. With one-letter parts A, S, T, P, C this gives "A, S  T  P,
            // C". Empty or null parts are skipped together with their separator.
            System.Text.StringBuilder result = new System.Text.StringBuilder();

            if (!string.IsNullOrEmpty(ADDRESS1))
            {
                result.Append(ADDRESS1);
            }

            if (!string.IsNullOrEmpty(ADDRESS2))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(ADDRESS2);
            }

            if (!string.IsNullOrEmpty(ADDRESS3))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(ADDRESS3);
            }

            if (!string.IsNullOrEmpty(SUBURB))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(SUBURB);
            }

            if (!string.IsNullOrEmpty(STATE))
            {
                // Without a suburb, the state is joined with ", " when something comes before it,
                // or starts the line when nothing does.
                if (!string.IsNullOrEmpty(SUBURB))
                {
                    result.Append("  ");
                }
                else if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(STATE);
            }

            if (!string.IsNullOrEmpty(POSTCODE))
            {
                // A postcode gets two spaces when a suburb or a state is present, even if the
                // state was empty and the suburb supplied the text just before it.
                if (!string.IsNullOrEmpty(SUBURB) || !string.IsNullOrEmpty(STATE))
                {
                    result.Append("  ");
                }
                else if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(POSTCODE);
            }

            if (!string.IsNullOrEmpty(COUNTRY))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(COUNTRY);
            }

            return result.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Format_Address_CommaSeparated(string ADDRESS1, string ADDRESS2, string ADDRESS3, string SUBURB, string STATE, string POSTCODE, string COUNTRY)
        {
            // Every non-empty part is joined with ", ", so A, S, T, P, C gives "A, S, T, P, C";
            // when all parts are empty the result is an empty string.
            System.Text.StringBuilder result = new System.Text.StringBuilder();

            if (!string.IsNullOrEmpty(ADDRESS1))
            {
                result.Append(ADDRESS1);
            }

            if (!string.IsNullOrEmpty(ADDRESS2))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(ADDRESS2);
            }

            if (!string.IsNullOrEmpty(ADDRESS3))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(ADDRESS3);
            }

            if (!string.IsNullOrEmpty(SUBURB))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(SUBURB);
            }

            if (!string.IsNullOrEmpty(STATE))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(STATE);
            }

            if (!string.IsNullOrEmpty(POSTCODE))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(POSTCODE);
            }

            if (!string.IsNullOrEmpty(COUNTRY))
            {
                if (result.Length > 0)
                {
                    result.Append(", ");
                }
                result.Append(COUNTRY);
            }

            return result.ToString();
        }

        //adds work-days to date ( skips sat/sun);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime AddBusinessDays(DateTime STARTDATE, int ADD_DAYS)
        {
            // Zero returns the start unchanged, even when it falls on a weekend, and the time of
            // day is carried through.
            DateTime dtResult = STARTDATE;

            if (ADD_DAYS < 0)
            {
                // Each backward step that lands on a weekend jumps back to Friday, so Monday minus
                // one business day gives Friday (Sunday, then two more days back).
                for (int i = 0; i > ADD_DAYS; i--)
                {
                    dtResult = dtResult.AddDays(-1);
                    if (dtResult.DayOfWeek == DayOfWeek.Saturday)
                        dtResult = dtResult.AddDays(-1);
                    else if (dtResult.DayOfWeek == DayOfWeek.Sunday)
                        dtResult = dtResult.AddDays(-2);
                }
            }
            else
            {
                // Each forward step that lands on a weekend jumps on to Monday, so Friday plus one
                // gives Monday. Starting on a Saturday, plus one also gives Monday (Sunday, then
                // one more day).
                for (int i = 0; i < ADD_DAYS; i++)
                {
                    dtResult = dtResult.AddDays(1);
                    if (dtResult.DayOfWeek == DayOfWeek.Saturday)
                        dtResult = dtResult.AddDays(2);
                    else if (dtResult.DayOfWeek == DayOfWeek.Sunday)
                        dtResult = dtResult.AddDays(1);
                }
            }
            return dtResult;
        }

        //converts a list of strings to a string
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ListToString(List<string> OBJECTS)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Each item is written with a ";" after it, and then trailing ";" and space characters
            // are trimmed from the whole string. ["a", null, "b"] gives "a;;b", because a null
            // item formats as empty, while empty items at the end disappear entirely: ["a", ""]
            // gives "a".
            foreach (string obj in OBJECTS)
            {
                try
                {
                    result.AppendFormat("{0};", obj);
                }
                catch { }
            }

            //trim the ending string, just in case.
            return result.ToString().TrimEnd(new char[] { ';', ' ' });
        }

        //converts a string to a list of strings (strings are delimited by ";")
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<string> StringToList(string STRING)
        {
            List<string> result = new List<string>();

            // RemoveEmptyEntries drops only zero-length pieces, so "a; ;b" yields "a", "" and "b"
            // once the whitespace-only piece is trimmed. A null string throws.
            string[] words = STRING.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string word in words)
            {
                try
                {
                    result.Add(word.Trim());
                }
                catch { }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string TrimToLength(string TEXT, int LENGTH)
        {
            // Null or empty text, or text already within the limit, is returned as is; ("abcdef",
            // 3) gives "abc". A negative LENGTH applied to longer text makes Substring throw.
            return (!string.IsNullOrEmpty(TEXT) && TEXT.Length > LENGTH) ? TEXT.Substring(0, LENGTH) : TEXT;
        }
        //rounds to nearest multiple
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static decimal MRound(decimal _Value, decimal _Multiple)
        {
            // Math.Round on a decimal rounds halves to the even neighbour, so MRound(7.5, 5) is
            // Round(1.5) × 5 = 10, and MRound(12.5, 5) is Round(2.5) × 5, which is also 10. A zero
            // multiple throws DivideByZeroException.
            return Math.Round(_Value / _Multiple) * _Multiple;
        }
        #endregion
    }

}
