using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Act.Framework;
using System.Windows.Forms;
using Act;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.Groups;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Act.UI.Core;
using IxviVex.Office;
using CommandBarControl = Act.UI.Core.CommandBarControl;
using Act.UI;
using WordMergeFields;
using MailDispatch;
using EmailSending;

namespace IxviVex
{
    public partial class Merge2Word
    {
        ActClass2 actContext;
        Act.Framework.ActFramework framework;
        Act.UI.ActApplication actApplication;

        // custom entities
        Act.Framework.MutableEntities.MutableEntityFieldDescriptor amountField;
        decimal taxRate = 10;
        string taxType = "%Quote82#%";

        Boolean documentAttachment = false;
        Boolean relatedContacts = false;

        Boolean doImageMerging = false;

        CustomEntityFieldDescriptor nameSuffixField = null;
        CustomEntityFieldDescriptor secondaryCustomField = null;
        CustomEntityFieldDescriptor subEntityFieldDescriptor = null;

        ActClass_CustomSubEntities customSubEntities = null;
        Dictionary<string, string> emailFrom = null;

        List<ListItem> listItems;
        string currentTemplate = null;
        Act.Framework.MutableEntities.MutableEntity currentEntity;

        #region -=[ LOGGING ]=-

        System.IO.StreamWriter logWriter = null;

        void WriteLog(string s)
        {
            // The log file is opened lazily on the first write and truncated, because append is
            // false, so each session overwrites the previous log. AutoFlush keeps the entries on
            // disk even if CloseLog is never called.
            if (logWriter == null)
            {
                string assemblyFolder = string.Format(@"{0}\IxviVex", System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
                if (!System.IO.Directory.Exists(assemblyFolder)) System.IO.Directory.CreateDirectory(assemblyFolder);
                string assemblyLogFile = string.Format(@"{0}\QUOTES4ACTLOG.TXT", assemblyFolder);
                logWriter = new System.IO.StreamWriter(assemblyLogFile, false);
                logWriter.AutoFlush = true;
            }
            // Write failures are ignored so that logging can never break a merge. Exceptions while
            // creating the folder or opening the file are not caught, however.
            if (logWriter != null)
                try
                {
                    logWriter.WriteLine(s);
                }
                catch (Exception)
                {
                }
        }

        /// <summary>
        /// instance method CLOSE LOG FILE
        /// </summary>
        public void CloseLog()
        {
            try
            {
                if (logWriter != null)
                {
                    logWriter.Close();
                    logWriter.Dispose();
                    logWriter = null;
                }
            }
            catch
            {
            }
        }

        #endregion

        


        /// <summary>
        /// CTOR
        /// </summary>
        public Merge2Word(ActClass2 ac, Boolean DOCUMENT_ATTACHMENT = false, Boolean RELATED_CONTACTS = false, Dictionary<string, string> EMAIL_FROM = null, Boolean IMAGE_MERGING = false)
        {
            actContext = ac;
            framework = ac.Framework;
            actApplication = ac.actapp;

            documentAttachment = DOCUMENT_ATTACHMENT;
            relatedContacts = RELATED_CONTACTS;
            doImageMerging = IMAGE_MERGING;

            // A null sender map is replaced with an empty one so the mail calls always receive a
            // dictionary.
            if ((EMAIL_FROM == null))
                EMAIL_FROM = new Dictionary<string, string>();

            emailFrom = EMAIL_FROM;
        }

        #region -=[ SETTINGS MENUS ]=-

        /// <summary>
        /// instance method GET SETTINGS TEMPLATES FOLDER
        /// </summary>
        public string GetSettingsTemplatesFolder()
        {
            string assemblyFolder = ($@"{actContext.templatepath}\Quote4Act! Settings");
            if (!Directory.Exists(assemblyFolder)) Directory.CreateDirectory(assemblyFolder);

            string path = assemblyFolder;
            return path;
        }   //method close

        static List<string> templateMenuUrns;
        static List<string> writeMenuUrns;

        /// <summary>
        /// ADDS: settings templates folder to QUOTES4ACT! ADMIN menu
        /// </summary>
        public void AddSettingsTemplateMenus()
        {
            // Both lists are static and are reset on every build, so after a rebuild
            // RemoveSettingsTemplateMenus only removes the items of the latest build, whichever
            // instance made them.
            templateMenuUrns = new List<string>();
            writeMenuUrns = new List<string>();

            string path = GetSettingsTemplatesFolder();

            if (Directory.Exists(path))
                AddTemplateMenuItems(path, ActClass_UI.URN_Menu + "/", true);
        }   //method close

        /// <summary>
        /// instance method RECURSIVELY ADD FILES
        /// </summary>
        /// <param name="currentpath">
        /// full path of path being enumerated
        /// </param>
        /// <param name="URNBUILD">
        /// the calling level's concatenated Menu URNs
        /// </param>
        void AddTemplateMenuItems(String currentpath, String URNBUILD, bool ISPARENT)
        {
            DirectoryInfo _DIRECTORY_;
            // SCAN FOLDER
            _DIRECTORY_ = new DirectoryInfo((currentpath));
            // Both the plain and the "x"-suffixed extension are enumerated. Union removes
            // duplicate entries, and the two patterns overlap because a three-letter wildcard
            // extension also matches longer extensions on Windows.
            IEnumerable<FileInfo> _FILE_ = _DIRECTORY_.EnumerateFiles("*." + _fileExtension, SearchOption.TopDirectoryOnly).Union(_DIRECTORY_.EnumerateFiles("*." + _fileExtension + "x", SearchOption.TopDirectoryOnly)).GroupBy(f => f.FullName, StringComparer.OrdinalIgnoreCase).Select(g => g.First());

            DirectoryInfo[] _SUBDIRECTORY_ = _DIRECTORY_.GetDirectories("*", SearchOption.TopDirectoryOnly);

            DirectoryInfo[] DIRECTORIES = _SUBDIRECTORY_;
            for (int DIRECTORIESit = 0; DIRECTORIESit < DIRECTORIES.Length; DIRECTORIESit++)
            {
                DirectoryInfo DIRECTORY = DIRECTORIES[DIRECTORIESit];
                {
                    string mTag = DIRECTORY.Name;
                    // The URN is the parent URN plus the folder name with spaces turned into
                    // underscores and hyphens removed. Example: "Quotes4act!.urn/" with "Price
                    // Lists-2" gives "Quotes4act!.urn/Price_Lists2". Two sibling folders that differ
                    // only by these characters would get the same URN.
                    string mName = URNBUILD + DIRECTORY.Name.Replace(@" ", "_").Replace(@"-", "");
                    actContext.UserInterface.new_MenuItem(mName, mTag, mTag, null, false);

                    // call recursive method
                    string mURNBUILD = mName;
                    // Children get the parent's URN plus "_", so nested items stay unique per path
                    // and can be removed later by URN.
                    AddTemplateMenuItems(DIRECTORY.FullName, mURNBUILD + @"_", false);


                    // Folder URNs are added only after their subtree is built, so deeper folders
                    // appear in the list before their parents.
                    writeMenuUrns.Add(mName);
                }
            }   //for each it close

            IEnumerator<FileInfo> tFILE = _FILE_.GetEnumerator();
            while (tFILE.MoveNext())
            {
                FileInfo FILE = tFILE.Current;

                string tag = FILE.Name;
                string name = URNBUILD + tag.Replace(@" ", "_").Replace(@"-", "");
                // The menu caption drops the last four characters of the file name, which only
                // removes the extension fully for three-letter extensions plus the dot. For the
                // "x" variants enumerated above, one character of extension stays in the caption.
                // The full path travels in the tooltip slot, and menu_MergeSettingsTemplate reads
                // it back from there.
                actContext.UserInterface.new_MenuItem(name, tag.Substring(0, tag.Length - 4), FILE.FullName, new CommandHandler(menu_MergeSettingsTemplate), ISPARENT);
                // reset
                ISPARENT = false;

                templateMenuUrns.Add(name);
            }   //while tFile.MoveNext() close
        }   //method close

        /// <summary>
        /// instance method REMOVES QUOTES4ACT! ADMIN menu FOR SETTINGS TEMPLATES
        /// </summary>
        public void RemoveSettingsTemplateMenus()
        {
            if ((templateMenuUrns != null) && (templateMenuUrns.Count > 0))
            {
                foreach (string URN in templateMenuUrns)
                {
                    actContext.UserInterface.remove_MenuItem(URN);
                }   //foreach close
            }   //if close

            if ((writeMenuUrns != null) && (writeMenuUrns.Count > 0))
            {
                foreach (string URN in writeMenuUrns)
                {
                    var entry = actContext.UserInterface.GetMenuItem(URN, actApplication.Explorer.CommandBarCollection["ShortcutBar"].ControlCollection[ActClass_UI.URN_WriteMenu].SubItems);
                    if (entry != null)
                    {
                        try
                        {
                            // The folder item is first removed from the main-menu parent found
                            // through its command's parent URN. If that lookup throws, the code
                            // falls back to removing it from the shortcut bar's write menu. All
                            // failures are swallowed so that one missing item does not stop the
                            // rest.
                            var couldBeInSubmenu = actContext.UserInterface.GetMenuItem(URN, actApplication.Explorer.CommandBarCollection["MainMenu"].ControlCollection[actContext.UserInterface.get_ParentURN(entry.Command)].SubItems);
                            couldBeInSubmenu.RemoveSubItem(entry);
                        }
                        catch
                        {
                            try
                            {
                                var parentMenu = actApplication.Explorer.CommandBarCollection["ShortcutBar"].ControlCollection[ActClass_UI.URN_WriteMenu];
                                parentMenu.RemoveSubItem(entry);
                            }
                            catch { }
                        }
                    }
                }   //foreach close
            }   //if close

        }   //method close

        /// <summary>
        /// event handlers MERGE SETTINGS TEMPLATE
        /// </summary>
        /// <param name="urn">
        /// </param>
        public void menu_MergeSettingsTemplate(string urn)
        {

            CommandBarControl c = actContext.UserInterface.get_MenuItem(urn);
            // The tooltip holds the full settings file path set when the menu was built, not
            // display text.
            string filepath = c.ToolTip;
            if (!File.Exists(filepath))
            {
                MessageBox.Show($"Unable to locate settings template:\r\n\r\n\"{filepath}\".\r\n\r\nPlease reinstall product.", "Quotes4Act!", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }   //if close. else

            Quotes4Act_Settings SETTINGS = Quotes4Act_Settings.readXmlConfiguration(actContext, filepath);
            MergeDocuments(SETTINGS);
        }

        #endregion

        /// <summary>
        /// if this is NULL, we operate in No-Context Mode, performing a Merge against the selected entities in SETTINGS
        /// </summary>
        public void MergeDocuments(Quotes4Act_Settings SETTINGS, CustomSubEntity primarySubEntityRecord = null)
        {
            // The merge runs inside a modal wait dialog. With no sub-entity record, the record
            // comes from the current view. Views other than the four listed do nothing and show no
            // message.
            WaitUI.DisplayModalDialog(() =>
            {
                if ((primarySubEntityRecord == null))
                {
                    switch (actApplication.CurrentView.InterfaceDisplayName())
                    {
                        case "Contacts":
                            {
                                Merge(actApplication.ApplicationState.CurrentContact, SETTINGS);
                                break;
                            }

                        case "Opportunities":
                            {
                                Merge(actApplication.ApplicationState.CurrentOpportunity, SETTINGS);
                                break;
                            }

                        case "Companies":
                            {
                                Merge(actApplication.ApplicationState.CurrentCompany, SETTINGS);
                                break;
                            }

                        case "Groups":
                            {
                                Merge(actApplication.ApplicationState.CurrentGroup, SETTINGS);
                                break;
                            }
                    }   //switch close
                }   //if close
                else
                    Merge(primarySubEntityRecord, SETTINGS);
            });
        }   //method close

        public void NewTemplate()
        {
            WordClass oWord = null;

            oWord = new WordClass(string.Empty, true, true, false);
            if ((oWord != null))
            {
                oWord.setVisible(true);
                // New templates default to being saved in the CRM's template path, so
                // EditTemplate's file dialog opens where they were saved.
                oWord.wordApp.Options.DefaultFilePath[Microsoft.Office.Interop.Word.WdDefaultFilePath.wdUserTemplatesPath] = actContext.templatepath;

                // The CRM window is minimised so the Word window and the merge field form stay in
                // front.
                actApplication.WindowState = FormWindowState.Minimized;

                MergeFieldForm newTemplateSettings = new MergeFieldForm(actContext, oWord, true, true, true, true, true, doImageMerging);
                newTemplateSettings.Show();
                newTemplateSettings.Focus();

                // put Word into a bigger window
                oWord.wordApp.WindowState = Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateMaximize;
                try
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWord.wordApp.WindowState);
                }
                catch { }
                try
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oWord.wordApp.Options);
                }
                catch { }
            }   //if close
        }   //method close

        /// <summary>
        /// instance method EDIT MERGE TEMPLATE 
        /// </summary>
        public void EditTemplate()
        {
            WordClass oWord = null;

            OpenFileDialog o = new OpenFileDialog();
            {
                o.InitialDirectory = actContext.templatepath;
                o.Filter = "Word File (*.dot; *.dotx; *.doc, *.docx)|*.dot; *.dotx; *.doc; *.docx";
                var v = o.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                if (v)
                {
                    oWord = new WordClass(o.FileName, true, true, false);
                    oWord.setVisible(true);
                }   //if close
            }

            if ((oWord != null))
            {
                actApplication.WindowState = FormWindowState.Minimized;

                MergeFieldForm oFormMerge = new MergeFieldForm(actContext, oWord, true, true, true, true, true, doImageMerging);
                oFormMerge.Show();

                // put Word into a bigger window
                oWord.wordApp.WindowState = Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateMaximize;
            }   //if close
        }   //method close

        /// <summary>
        /// instance method MERGE AND SEND EMAIL
        /// </summary>
        /// <param name="stringEmailDocs1">
        /// text merged against the template in stringEmailDocs2
        /// </param>
        /// <param name="stringEmailDocs2">
        /// </param>
        /// <param name="stringEmailDocs3">
        /// </param>
        /// <param name="contact">
        /// </param>
        /// <param name="company">
        /// </param>
        /// <param name="group">
        /// </param>
        /// <param name="opportunity">
        /// </param>
        void MergeAndSendEmail( string stringEmailDocs1, string stringEmailDocs2, string stringEmailDocs3, List<string> ATTACHMENTS, Act.Framework.Contacts.Contact contact, Act.Framework.Companies.Company company, Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity, ref WordClass oWordCurrent, string SELECTED_TEMPLATE, string SELECTED_TEMPLATE_FILEONLY, object[] arrayQuoteResults, object[] arrayQuoteResultNames, string SendSubject, Boolean IGNORE_DATE_SYNCADD, List<ActClass_Outlook_EmbeddedItem> IMAGES, string CURRENT_ATTACHMENT)
        {
            EmailDraftComposer cEmailDraftComposer = new EmailDraftComposer(actContext);
            ActClass_TextMerge cActClass_TextMerge = new ActClass_TextMerge(actContext);

            // Empty text skips merging and yields "". Otherwise the text is merged with
            // stringEmailDocs2 as the template whose name fills <#DOCUMENT_TEMPLATE_NAME>.
            string stringEmailDocs1Filter = string.IsNullOrEmpty(stringEmailDocs1) ? "" : MergeTemplateText(stringEmailDocs1, stringEmailDocs2, contact, company, group, opportunity, null, CURRENT_ATTACHMENT);

            WriteLog(string.Format("Sending e-mail to {0}", (contact == null) ? "(no contact)" : contact.FullName));

            MailComposer cMailComposer = new MailComposer(actContext);
            // ATTACHMENTS must not be null here, because ToArray is called on it.
            cMailComposer.SendContactMail(emailFrom, contact, company, group, opportunity, arrayQuoteResults, arrayQuoteResultNames, SendSubject, stringEmailDocs1Filter, stringEmailDocs3, IMAGES, IGNORE_DATE_SYNCADD, ATTACHMENTS.ToArray(), null);
        }   //method close

        /// <summary>
        /// instance method MERGE AND SEND WITH DOCUMENT AS HTML BODY
        /// </summary>
        void MergeAndSendWithDocument(string stringEmailDocs1, string stringEmailDocs2, List<string> ATTACHMENTS, Act.Framework.Contacts.Contact contact, Act.Framework.Companies.Company company, Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity, ref WordClass oWordCurrent, string SELECTED_TEMPLATE, string SELECTED_TEMPLATE_FILEONLY, object[] arrayQuoteResults, object[] arrayQuoteResultNames, string SendSubject, Boolean IGNORE_DATE_SYNCADD, string CURRENT_ATTACHMENT, Act.Framework.Contacts.Contact fromContact)
        {
            string htmlFolder = "";
            // HTML is built from the open Word document only when a template is given; otherwise
            // the mail body is null.
            string htmlBody = !string.IsNullOrEmpty(stringEmailDocs2) ? GetHtml(oWordCurrent.doc, SELECTED_TEMPLATE, SELECTED_TEMPLATE_FILEONLY, false, out htmlFolder) : null;

            ActClass_TextMerge cActClass_TextMerge = new ActClass_TextMerge(actContext);

            string stringEmailDocs1Filter = string.IsNullOrEmpty(stringEmailDocs1) ? "" : MergeTemplateText(stringEmailDocs1, stringEmailDocs2, contact, company, group, opportunity, null, CURRENT_ATTACHMENT);

            MailComposer cMailComposer = new MailComposer(actContext);
            cMailComposer.SendContactMail(emailFrom, contact, company, group, opportunity, arrayQuoteResults, arrayQuoteResultNames, SendSubject, stringEmailDocs1Filter, htmlBody, null, IGNORE_DATE_SYNCADD, ATTACHMENTS.ToArray(), fromContact);
        }   //method close

        #region HELPER METHODS

        /// <summary>
        /// instance method BUILD ATTACHMENT NAMES
        /// file names without extension, cut at the first '-'
        /// </summary>
        string BuildAttachmentNames(List<string> ATTACHED_FILES)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string attachedFile in ATTACHED_FILES)
            {
                try
                {
                    string name = Path.GetFileNameWithoutExtension(attachedFile);
                    // The name is cut at the first '-'. Example: "Quote1001-ACME.docx" becomes
                    // "Quote1001". Names are joined with ", ", and entries that throw are skipped.
                    int idx = name.IndexOf('-');
                    if (idx > -1)
                        name = name.Substring(0, idx);
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(name);
                }
                catch
                {
                }
            }   //foreach close
            return sb.ToString();
        }   //method close

        /// <summary>
        /// instance method GET POTENTIAL WORD SAVING PATH RENAME NAME
        /// </summary>
        /// <param name="sOutput">
        /// the output path and filename
        /// </param>
        /// <param name="SELECTED_TEMPLATE">
        /// the template path and filename
        /// </param>
        /// <param name="contact">
        /// </param>
        /// <param name="company">
        /// </param>
        /// <param name="group">
        /// </param>
        /// <param name="opportunity">
        /// </param>
        string MergeTemplateText(string sOutput, string SELECTED_TEMPLATE, Act.Framework.Contacts.Contact contact, Act.Framework.Companies.Company company, Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity, Act.Framework.Activities.Activity activity, string CURRENT_ATTACHMENT)
        {
            // SET ATTACHMENT NAME
            // BASE OFF OF THE SENDING TEMPLATE NAME

            string templateFileNameOnlyWITHOUTEXTENSION = Path.GetFileNameWithoutExtension(SELECTED_TEMPLATE);

            string s0;
            // Placeholders are replaced in a fixed order, ending with the curly-bracket field
            // merge, so record values inserted by that merge are not scanned again for "<#...>"
            // tokens.
            s0 = sOutput.Replace("<#DOCUMENT_TEMPLATE_NAME>", templateFileNameOnlyWITHOUTEXTENSION);

            // REPLACE STIRNGS
            string s1;
            // The date uses quoted hyphens so the separator is always "-" whatever the culture.
            // Example: 5 March 2024 gives "2024-03-05".
            s1 = s0.Replace("<#DATE_YYYY-MM-DD>", System.DateTime.Now.ToString("yyyy'-'MM'-'dd"));

            // FILTER
            ActClass_TextMerge cActClass_TextMerge = new ActClass_TextMerge(actContext);
            string sFileSaveAs = cActClass_TextMerge.MergeText_CurlyBackets(s1.Replace("<#DOCUMENT_QUOTE_ID>", CURRENT_ATTACHMENT), contact, company, group, opportunity, null, actContext.Users.get_MyRecord(), '.');
            return sFileSaveAs;
        }   //method close

        /// <summary>
        /// instance method REPLACE SOME STRINGS ON RENAME
        /// </summary>
        /// <param name="sFileSaveAs">
        /// </param>
        /// <param name="contact">
        /// </param>
        /// <param name="company">
        /// </param>
        /// <param name="group">
        /// </param>
        /// <param name="opportunity">
        /// </param>
        string MergeFilePathText(string sFileSaveAs, Act.Framework.Contacts.Contact contact, Act.Framework.Companies.Company company, Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity, Act.Framework.Activities.Activity activity)
        {
            // OVERLAY THE <#USER_APPLICATIONPATH> VARIABLE FIRST
            string sFileSaveAsFilename = Path.GetFileNameWithoutExtension(sFileSaveAs);
            // The folder tokens are replaced before record fields are merged, so a field value
            // containing a token is left untouched. <#USER_LOCALLOW_FOLDER> maps to USERPROFILE,
            // the same folder as <#USER_HOME_FOLDER> normally.
            sFileSaveAs = sFileSaveAs.Replace("<#USER_APPLICATION_FOLDER>", actContext.templatepath);
            sFileSaveAs = sFileSaveAs.Replace("<#USER_LOCALAPPDATA_FOLDER>", Environment.GetEnvironmentVariable("LOCALAPPDATA"));
            sFileSaveAs = sFileSaveAs.Replace("<#USER_LOCALLOW_FOLDER>", Environment.GetEnvironmentVariable("USERPROFILE"));
            sFileSaveAs = sFileSaveAs.Replace("<#USER_HOME_FOLDER>", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            sFileSaveAs = sFileSaveAs.Replace("<#DATE_YYYY-MM-DD>", System.DateTime.Now.ToString("yyyy'-'MM'-'dd"));

            // FILTER
            ActClass_TextMerge cActClass_TextMerge = new ActClass_TextMerge(actContext);
            string sFileSaveAsFilter = cActClass_TextMerge.MergeText_CurlyBackets(sFileSaveAs, contact, company, group, opportunity, null, actContext.Users.get_MyRecord(), '.');

            return sFileSaveAsFilter;
        }   //method close

        /// <summary>
        /// INTERNAL ROUTINE FOR FIELDS
        /// MERGE KEY (EQUALS THE INPUTTED STRING)
        /// MERGE VALUE
        /// </summary>
        /// <param name="INPUT">
        /// </param>
        /// <param name="OUTPUT">
        /// </param>
        /// <param name="OUTPUT_options">
        /// </param>
        /// <returns>
        /// </returns>
        internal bool ParseMergeField(Microsoft.Office.Interop.Word.Field INPUT, out string OUTPUT, out string OUTPUT_additional, out string OUTPUT_options)
        {
            OUTPUT_options = "";

            var f0 = INPUT.Code;
            var f1 = INPUT.Result;

            // GET
            var field = f0.Text;
            // Drops a fixed 23-character prefix from the field code text before tokenising; a code
            // shorter than 23 characters throws ArgumentOutOfRangeException, so only field codes
            // with that prefix length may reach this method.
            var fieldwhitespaceremoved = field.Substring(23);
            var tok = fieldwhitespaceremoved.Split(' ');
            if (tok.Length > 0)
            {
                // The first space-separated token must hold at least "KEY:ADDITIONAL"; a third
                // colon part becomes the options, and any parts after the third are ignored.
                // Example: "Quote:Amount:N2" gives OUTPUT "Quote", OUTPUT_additional "Amount" and
                // OUTPUT_options "N2".
                var toksplit = tok[0].Split(':');
                if (toksplit.Length >= 2)
                {
                    // MERGE KEY
                    OUTPUT = toksplit[0];
                    OUTPUT_additional = toksplit[1];
                    if (toksplit.Length > 2)
                        OUTPUT_options = toksplit[2];
                    return true;
                }
            }   //if close

            // Both out values are set to null on failure so the caller can test either one, while
            // OUTPUT_options keeps the empty string set at the top.
            OUTPUT_additional = OUTPUT = null;
            return false;
        }   //method close

        /// <summary>
        /// instance method PARSE MERGE FROM STRING
        /// </summary>
        /// <param name="INPUT">
        /// </param>
        /// <param name="OUTPUTDATABASE">
        /// </param>
        /// <param name="OUTPUTDATABASE_additional">
        /// </param>
        /// <param name="OUTPUT_options">
        /// </param>
        /// <returns>
        /// </returns>
        internal bool ParseBracketField(string INPUT, out string OUTPUTDATABASE, out string OUTPUTDATABASE_additional, out string OUTPUT_options)
        {
            OUTPUTDATABASE = OUTPUTDATABASE_additional = OUTPUT_options = null;

            if (!string.IsNullOrWhiteSpace(INPUT))
            {
                INPUT = INPUT.Trim();
                if (INPUT.StartsWith("("))
                {
                    // FIND OUT WHERE THE RIGHT PARENTHESIS IS
                    // LEFT PORTION IS THE REGULAR F0 INPUT
                    // RIGHT PORTION IS THE OUTPUT_options
                    var idx = INPUT.IndexOf(")");
                    if (idx > -1)
                    {
                        // The text between the opening "(" and the first ")" is the field spec,
                        // and the rest of the input is the options. Example: "(Contact:Name)upper"
                        // gives the spec "Contact:Name".
                        var fieldTok1 = INPUT.Substring(1, idx - 1);
                        var fieldTok2 = INPUT.Substring(idx + 1);
                        if (!(string.IsNullOrWhiteSpace(fieldTok1)))
                        {
                            // The options are taken as the whole input with the first "(spec)"
                            // occurrence removed, not just fieldTok2, so any text before the
                            // parenthesis would also be kept.
                            OUTPUT_options = INPUT.Replace($"({fieldTok1})", "");
                            fieldTok1 = fieldTok1.Replace("(", "");

                            // The split is limited to two parts so colons inside the second part
                            // survive. A spec with no colon gives a one-element array, and the
                            // parse then returns false.
                            var fieldSplit = fieldTok1.Split(new char[] { ':' }, 2);
                            if (fieldSplit.Length < 2)
                                return false;

                            OUTPUTDATABASE = fieldSplit[0];
                            OUTPUTDATABASE_additional = fieldSplit[1];

                            return true;
                        }   //if close
                    }   //if close
                }   // if close
            }   //if close

            return false;
        }   //method close

        #endregion
    }
}
