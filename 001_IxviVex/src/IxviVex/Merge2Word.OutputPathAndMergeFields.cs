/*
 * Builds the output file path for a merged document and resolves merge field tokens against the
 * current Act records. BuildOutputPath expands the path placeholders and curly-brace fields. When
 * a unique id is requested, it asks OutputFileExists about candidate names until it finds a free
 * sequence number. It then strips invalid characters from each path segment and returns either the
 * drive-qualified path, after creating its folder, or a relative name placed under TEMP.
 * TryResolveMergeField walks a semicolon-separated list of service-prefixed field names and
 * returns the first value that a supplied record can provide. Both methods read records through
 * the class's actContext.
 */
using Act.Framework;
using Act.Framework.Activities;
using Act.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;



namespace IxviVex
{
    public partial class Merge2Word
    {
        #region "merge"

        /// <summary>
        /// Returns the full output path including fileExtension. UsingNetFolder reports whether the
        /// path contained ':' and was used as given, and iter reports the sequence number chosen by
        /// the existence loop, or 0 when no unique id was requested.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string BuildOutputPath(Merge_Records merge, string origFileName, string fileExtension, string newFileName, out bool UsingNetFolder, out int iter, string sUniqueIDAddon)
        {
            // Both out values are set before any branch so every return path leaves them defined.
            iter = 0;
            UsingNetFolder = false;
            string tmpFilename = origFileName;

            // With no template, the name becomes origFileName followed by "Act - " and the primary
            // record's name, and then " - audit_record".
            if (string.IsNullOrEmpty(newFileName))
            {
                switch (merge.PRIMARY_TYPE)
                {
                    case RecordType.Contact:
                        // A contact without a full name falls back to its company text, so a
                        // contact-only record still yields a non-empty suffix.
                        origFileName += "Act - " + (!string.IsNullOrEmpty(merge.CONTACT.FullName) ? merge.CONTACT.FullName : merge.CONTACT.Company);
                        break;
                    case RecordType.Company:
                        origFileName += "Act - " + merge.COMPANY.Name;
                        break;
                    case RecordType.Group:
                        origFileName += "Act - " + merge.GROUP.Name;
                        break;
                    case RecordType.Opportunity:
                        origFileName += "Act - " + merge.OPPORTUNITY.Name;
                        break;
                    default:
                        break;
                }

                tmpFilename = origFileName + " - " + "audit_record";
            }
            else
            {
                // A template uses %%merge_file%% for the caller's original file name, before the
                // record-name suffix above is ever added.
                tmpFilename = newFileName.Replace("%%merge_file%%", origFileName);
            }

            // This must be tested before the token is replaced two lines below, because after that
            // the flag could no longer be detected.
            bool usingUniqueId = tmpFilename.Contains("%%unique_id%%");

            ActClass_TextMerge textMerger = new ActClass_TextMerge(this.actContext);

            // fix the special fields first
            tmpFilename = tmpFilename.Replace("%%date_time%%", System.DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss"));
            // Whatever sUniqueIDAddon holds replaces the token here. Later, the existence loop
            // adds its own number only if a name clashes.
            tmpFilename = tmpFilename.Replace("%%unique_id%%", sUniqueIDAddon);

            // The page-sequence folder is only substituted when an opportunity is present. Without
            // one, the token text stays in the name.
            if (tmpFilename.Contains("%%PageSequence%%") && merge.OPPORTUNITY != null)
            {
                string folder = CustomFunctionatlity.GetNumberRangeFolder( this.actContext.Opportunities.getField_String(merge.OPPORTUNITY, "primary_number"), 1000);
                tmpFilename = tmpFilename.Replace("%%PageSequence%%", folder);
            }

            // Curly-brace field references are filled from the merge records and the current
            // user's record after the %% tokens are expanded.
            tmpFilename = textMerger.MergeText_CurlyBackets(tmpFilename, merge.CONTACT, merge.COMPANY, merge.GROUP, merge.OPPORTUNITY, null, this.actContext.Users.get_MyRecord(), '.');


            // fix potential error where the tmp filename has started with a double '\'

            if (!string.IsNullOrWhiteSpace(tmpFilename) && tmpFilename.ToLower().StartsWith(@"\\"))
            {
                // A leading double backslash is removed, so a UNC-looking result is treated as a
                // relative name and later placed under TEMP.
                tmpFilename = tmpFilename.Substring(@"\\".Length);
            }

            if (!string.IsNullOrWhiteSpace(tmpFilename) && tmpFilename.ToLower().StartsWith(@"/"))
            {
                // A leading forward slash is removed for the same reason.
                tmpFilename = tmpFilename.Substring(@"/".Length);
            }

            // if the file already exists, append a number to it until we can use it as a new file.
            if (usingUniqueId)
            {
                // newFilename holds the name pattern, and checkFile holds the concrete path tested
                // on each pass.
                string newFilename = tmpFilename;
                string checkFile = tmpFilename;
                var fileEndings = new string[] { ".doc", ".docx", ".pdf" };
                bool FileExists = false;
                do
                {
                    FileExists = false;
                    // The first pass uses iter 1 with the name unchanged, because the token was
                    // already replaced above.
                    iter = iter + 1;
                    // From the second pass on, " %%unique_id%%" is appended so each retry tests a
                    // numbered name. For example, if "Report" is taken, the loop tries "Report 2",
                    // then "Report 3", and so on.
                    if (iter == 2 && !newFilename.Contains("%%unique_id%%"))
                        newFilename = tmpFilename + " %%unique_id%%";
                    // A name whose second character is not ':' has no drive letter, so it is
                    // resolved to a full path through the Act attachments folder before it is
                    // checked.
                    if (newFilename.Length > 1 && newFilename[1] != ':')
                    {
                        checkFile = this.actContext.getAttachmentsFileName(newFilename.Replace("%%unique_id%%", iter.ToString()));
                    }
                    else
                    {
                        // A drive-qualified name is checked as it stands.
                        checkFile = newFilename.Replace("%%unique_id%%", iter.ToString());
                    }



                    // The common document and PDF endings are checked as well as the requested
                    // extension, so a clash with any of those formats also forces a new number.
                    foreach (string fileEnding in fileEndings)
                    {
                        
                        // The assignment stores each result in FileExists and stops at the first
                        // ending that exists. If none exists, the last assignment leaves
                        // FileExists false.
                        if (FileExists = OutputFileExists(checkFile + fileEnding))
                        {                           
                            break;
                        }
                    }
                        
                    // The real output extension is checked separately because it may not be one of
                    // the three endings above.
                    if (OutputFileExists(checkFile + fileExtension))
                    {
                        FileExists = true;
                    }

                } while (FileExists);

                // iter now holds the first free number. When the first pass succeeded, no token is
                // left and the name is unchanged.
                tmpFilename = newFilename.Replace("%%unique_id%%", iter.ToString());
            }

            // Invalid file-name characters include the path separators and, on Windows, ':'. For
            // that reason the string is split on '\\' first, and each segment is cleaned on its
            // own.
            char[] invalids = new List<char>(Path.GetInvalidFileNameChars()).ToArray();
            string newTmpFilename = "";
            String[] fileArray = tmpFilename.Split('\\');
            for (int i = 0; i < fileArray.Length; i++)
            {
                    // A leading drive segment such as "C:" is kept intact, because otherwise its
                    // ':' would be stripped. This applies only when further segments follow it.
                    if (i == 0 && fileArray.Length > 1 && fileArray[0] != null && fileArray[0].Length > 1 && fileArray[0][1] == ':')
                    {
                        newTmpFilename += fileArray[i];
                    }
                    else
                    {
                        // Every other segment is rebuilt character by character, with any invalid
                        // file-name character dropped.
                        foreach (char c in fileArray[i])
                        {
                            if (!invalids.Contains(c))
                            {
                                newTmpFilename += c.ToString();
                            }
                        }
                    }

                // The backslash is put back between segments but not after the last one, so the
                // folder structure survives the cleaning.
                if (i != fileArray.Length - 1)
                {
                    newTmpFilename += '\\';
                }
            }

            // The extension is appended after cleaning, so its own characters are never filtered.
            newTmpFilename += fileExtension;

            // we need to find out fi the path specified is a net address or a local one.
            if (newTmpFilename.Contains(":"))
            {
                // if the path does not exist, create it anyway.
                UsingNetFolder = true;
                // The folder of a drive-qualified path is created when missing, so the caller can
                // write the file directly.
                string path = System.IO.Path.GetDirectoryName(newTmpFilename);
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                return newTmpFilename;
            }

            // A name without ':' is treated as relative and placed in the folder named by the TEMP
            // environment variable.
            string defaultPath = System.Environment.GetEnvironmentVariable("TEMP") + @"\" + newTmpFilename;
            return defaultPath;
        }

        /// <summary>
        /// Reports a clash either when the exact file exists, or when a file exists whose name is
        /// the same base name followed by a 36-character GUID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool OutputFileExists(string filename)
        {
            if (System.IO.File.Exists(filename))
                return true;

            // Any failure while listing, such as a missing folder, is caught, and the method
            // reports that no file exists.
            try
            {
                // dirName is the base name without its extension, not a folder name.
                var dirName = Path.GetFileNameWithoutExtension(filename);
                var dir = Path.GetDirectoryName(filename);
                // The wildcard sits between the base name and the extension. For example,
                // "Report.docx" becomes the pattern "Report*.docx".
                var fileArray = Directory.GetFiles(dir, dirName + "*" + Path.GetExtension(filename));
                foreach (var file in fileArray)
                {
                    var fileName = Path.GetFileNameWithoutExtension(file);
                    try
                    {
                        // Substring throws when the name is shorter than 36 characters. The inner
                        // catch then skips that file.
                        var uIdName = fileName.Substring(fileName.Length - 36);
                        // The Guid constructor throws for text that is not in a GUID format, so
                        // only names that truly end in a GUID get past this line.
                        var guid = new Guid(uIdName);
                        // The text before the GUID, trimmed, must equal the base name exactly. For
                        // example, "Report 3f2504e0-4f89-11d3-9a0c-0305e82c3301.docx" counts as a
                        // clash for "Report.docx".
                        if (fileName.Substring(0, fileName.Length - 36).Trim() == dirName)
                            return true;
                    }
                    catch { }

                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Returns true with the value of the first token that resolves. It returns false when no
        /// token matches a supplied record. After any exception it returns true with a null value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TryResolveMergeField(string fieldName,
                                Act.Framework.Contacts.Contact contact, Act.Framework.Contacts.Contact bizContact,
                                Act.Framework.Companies.Company company,
                                Act.Framework.Groups.Group group,
                                Act.Framework.Opportunities.Opportunity opportunity,
                                Act.Framework.Opportunities.OpportunityProduct opportunityProduct,
                                decimal ExchangeRate,
                                out object value)
        {
            value = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(fieldName))
                {
                    // Tokens are separated by ';', and empty entries are dropped. For example,
                    // "M.First Name;C.First Name" falls back to the business contact when no
                    // contact is passed.
                    String[] data = fieldName.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (data != null && data.Length != 0)
                    {
                        String[] rows = data;
                        for (int i = 0; i < rows.Length; i++)
                        {
                            string row = rows[i];
                            Boolean isNot = false;

                            String temp = row;

                            // A leading '!' asks for a boolean result to be inverted. It has no
                            // effect on values of other types.
                            if (row.StartsWith("!"))
                            {
                                isNot = true;
                                temp = row.Substring(1);
                            }

                            String service = "";
                            String column = "";

                            String[] s;
                            // Separators are tried in order ':', then '_', then '.', splitting at
                            // the first one found. So "O:Due_Date" gives service "O" and column
                            // "Due_Date", while "O.Due_Date" splits at the underscore into "O.Due"
                            // and "Date".
                            if (temp.Contains(":"))
                            {
                                s = temp.Split(new char[] { ':' }, 2);
                            }
                            else if (temp.Contains("_"))
                            {
                                s = temp.Split(new char[] { '_' }, 2);
                            }
                            else
                            {
                                s = temp.Split(new char[] { '.' }, 2);
                            }

                            // a service name wasnt passed in
                            if (s.Length == 2)
                            {
                                service = s[0]; //this is the service name
                                column = s[1]; //this is the column name
                            }
                            else
                            {
                                // A token without a separator gets service "Opp", which none of
                                // the cases below match. Such a token therefore resolves nothing,
                                // and the loop moves on to the next token.
                                service = "Opp";
                                column = s[0]; //this is the column name
                            }

                            if (column.Contains("converted"))
                                column = column.Replace(" (Converted)", "_Converted");

                            switch (service)
                            {
                                // "M" reads the contact field by display name in its string form.
                                case string s2 when s2 == "M":
                                    {
                                        if (contact != null)
                                        {
                                            var desc = this.actContext.Contacts.getFieldDescriptor_ByDisplayName(column);
                                            value = this.actContext.Contacts.getField_String(contact, desc);

                                            // Dates are rendered as a two-digit day, an
                                            // abbreviated month name and a four-digit year.
                                            if (value is bool && isNot)
                                                value = !(bool)value;
                                            else if (value is DateTime)
                                            {
                                                DateTime d = (DateTime)value;
                                                value = d.ToString("dd MMM yyyy");
                                            }
                                            // A supplied record ends the search with true even
                                            // when the field is empty, so later tokens are only
                                            // tried when the record itself is null.
                                            return true;
                                        }
                                        break;
                                    }
                                // "C" reads the same contact fields from bizContact as a raw
                                // value, so booleans and dates keep their types until they are
                                // converted below.
                                case string s2 when s2 == "C":
                                    {
                                        if (bizContact != null)
                                        {
                                            var desc = this.actContext.Contacts.getFieldDescriptor_ByDisplayName(column);
                                            value = this.actContext.Contacts.getField(bizContact, desc);

                                            if (value is bool && isNot)
                                                value = !(bool)value;
                                            else if (value is DateTime)
                                            {
                                                DateTime d = (DateTime)value;
                                                value = d.ToString("dd MMM yyyy");
                                            }
                                            return true;
                                        }
                                        break;
                                    }
                                // "Co" or "Company" reads a company field by display name.
                                case string s2 when s2 == "Co" || s2 == "Company":
                                    {
                                        if (company != null)
                                        {
                                            var desc = this.actContext.Companies.getFieldDescriptor_ByDisplayName(column);
                                            value = this.actContext.Companies.getField(company, desc);

                                            if (value is bool && isNot)
                                                value = !(bool)value;
                                            else if (value is DateTime)
                                            {
                                                DateTime d = (DateTime)value;
                                                value = d.ToString("dd MMM yyyy");
                                            }
                                            return true;
                                        }
                                        break;
                                    }
                                // "G" or "Group" reads a group field by display name.
                                case string s3 when s3 == "G" || s3 == "Group":
                                    {
                                        if (group != null)
                                        {
                                            var desc = this.actContext.Groups.getFieldDescriptor_ByDisplayName(column);
                                            value = this.actContext.Groups.getField(group, desc);

                                            if (value is bool && isNot)
                                                value = !(bool)value;
                                            else if (value is DateTime)
                                            {
                                                DateTime d = (DateTime)value;
                                                value = d.ToString("dd MMM yyyy");
                                            }
                                            return true;
                                        }
                                        break;
                                    }
                                case string s4 when s4 == "O" || s4 == "Opportunity":
                                    {
                                        if (opportunity != null)
                                        {
                                            var desc = this.actContext.Opportunities.getFieldDescriptor_ByDisplayName(column);
                                            // Unlike the cases above, an unknown opportunity field
                                            // name falls through to the next token instead of
                                            // returning.
                                            if (desc != null)
                                            {
                                                value = this.actContext.Opportunities.getField(opportunity, desc);

                                                if (value is bool && isNot)
                                                    value = !(bool)value;
                                                else if (value is DateTime)
                                                {
                                                    DateTime d = (DateTime)value;
                                                    value = d.ToString("dd MMM yyyy");
                                                }
                                                return true;
                                            }
                                        }
                                        break;
                                    }
                                case string s5 when s5 == "P":
                                    {
                                        if (opportunityProduct != null)
                                        {
                                            // Product fields are looked up by column name rather
                                            // than display name and are returned as strings, with
                                            // no date formatting.
                                            var desc = this.actContext.Opportunities.getProductFieldDescriptor_ByColumnName(column);
                                            if (desc != null)
                                            {
                                                value = this.actContext.Opportunities.getProductField_String(opportunityProduct, desc);

                                                if (value is bool && isNot)
                                                    value = !(bool)value;

                                                return true;
                                            }
                                        }
                                        break;
                                    }
                                // "S" gives values computed from the system clock. An unknown
                                // column leaves value null and moves on.
                                case string s6 when s6 == "S":
                                    {
                                        switch (column)
                                        {
                                            //This will fetch    Current sysdate.
                                            case string s13 when s13 == "Today_Date":
                                                {


                                                    value = System.DateTime.Today.ToString("dd MMM yyyy");
                                                    return true;
                                                }
                                            //This will fetch    Current sysdate.
                                            case string s16 when s16 == "Today":
                                                {

                                                    // The short date format follows the current culture,
                                                    // unlike the fixed pattern used for "Today_Date".
                                                    value = System.DateTime.Today.ToShortDateString();
                                                    return true;
                                                }
                                            case string s18 when s18 == "Tomorrow":
                                                {

                                                    value = System.DateTime.Today.AddDays(1).ToShortDateString();
                                                    return true;
                                                }
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            catch
            {
                // An exception counts as resolved with no value, so the caller stops trying
                // further tokens.
                value = null;
                return true;
            }

            // Reached only when no token matched a supplied record or a known system column.
            return false;
        }

        #endregion
    }
}
