/*
 * Parses duration text, lists a contact's business-team relationships, resolves the user for email
 * settings and builds file paths for merged documents. MergeToFile strips the extension from a
 * template name and chooses a version suffix pattern. It then hands off to BuildOutputPath, which
 * fills bracket tokens, merges curly-bracket fields against the record's payer and the current
 * user's record, and raises a version number until no matching file exists. The finished path also
 * loses invalid characters and gets its folder created. Paths that do not start with a drive
 * letter end up under USERPROFILE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Act.Framework;
using Act.Framework.Associations;
using Act.Framework.Contacts;
using IxviVex;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using System.Windows.Forms;
using Act.UI;
using Newtonsoft.Json;
using Act.Framework.Users;

namespace IxviVex
{
    public partial class Merge2Word
    {
				/// <summary>
				/// Sums day, hour and minute amounts from space-separated words, so "2 days 3h"
				/// gives 51 hours. A number waits until a unit word follows it. Each amount is
				/// rounded to a whole number with Convert.ToInt32, which rounds ties to even, so
				/// "1.5 hours" adds 2 hours. An empty string returns a zero TimeSpan.
				/// </summary>
				private TimeSpan ParseDuration(string s)
		{
			TimeSpan duration = new TimeSpan();
			if (s != "")
			{
			string[] parts = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			decimal? decPart = 0m;
			string strPart = null;
			foreach (string part in parts)
			{
                // A token starting with a digit is a bare number such as "2" or a number glued to
                // its unit such as "3h".
                if (Char.IsNumber(part[0]))
                {
                    if (decimal.TryParse(part, out var d))
                    {
                        decPart = d;
                    }
                    else
                    {
                        var structNum = "";
                        strPart = "";
                        foreach (var c in part)
                        {
                            // Digits and dots are gathered only until the first unit character,
                            // after which every character goes to the unit. For example, "1h30"
                            // gives 1 and the unit "h30", which matches no case.
                            if (string.IsNullOrWhiteSpace(strPart) && (Char.IsNumber(c) || c == '.'))
                            {
                                structNum += c.ToString();
                            }
                            else
                                strPart += c.ToString();
                        }
                        if (!String.IsNullOrWhiteSpace(structNum))
                            if (decimal.TryParse(structNum, out d))
                                decPart = d;
                    }
                }
                else
				    strPart = part;
				// decPart starts at 0m, so a leading unit word with no number adds nothing. After
				// a unit is used, decPart is null, so a second unit word without a new number is
				// ignored.
				if (!string.IsNullOrWhiteSpace(strPart) && decPart.HasValue)
				{
					switch (strPart.ToLower())
					{

						case "day":
						case "days":
						case "d":
							duration = duration.Add(new TimeSpan((24 * Convert.ToInt32(decPart)), 0, 0));
							break;
						case "hour":
						case "hours":
						case "h":
							duration = duration.Add(new TimeSpan(Convert.ToInt32(decPart), 0, 0));
							break;
						case "minute":
						case "minutes":
						case "min":
						case "m":
							duration = duration.Add(new TimeSpan(0, Convert.ToInt32(decPart), 0));
							break;
					}
					// Both parts are cleared even for an unknown unit, so its number is not
					// carried to the next unit word.
					decPart = null;
					strPart = null;
				}
            }
			}
			return duration;
        }
		
		


        /// <summary>
        /// Builds lines of the form "BT: name (company)" under a "Business Team:" heading, one for
        /// each related contact that passes the filters. It returns an empty string when the
        /// contact is null, nothing qualifies or the relationship lookup throws.
        /// </summary>
        public string GetCopyTo(Contact c, Quotes4Act_Settings settings)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (c != null)
                {
                    Association[] relationships = actContext.Relationships.getRelatedContacts(c);
                    if (relationships != null && relationships.Length > 0)
                    {
                        foreach (var r in relationships)
                        {
                            try
                            {
                                Contact co;
                                string type = null;
                                // The label is taken from the other contact's side of the
                                // relationship, so it describes what that contact is to c.
                                if (r.EntityOne.ID == c.ID)
                                {
                                    co = r.EntityTwo as Contact;
                                    type = r.Fields[StandardField.RelationshipTwo].ToString();
                                }
                                else
                                {
                                    co = r.EntityOne as Contact;
                                    type = r.Fields[StandardField.RelationshipOne].ToString();
                                }
                                // Labels containing "no longer" are skipped. "Subscriber"
                                // relationships count only when a Subscriber relationship field is
                                // listed in the To or CC email descriptors.
                                if (!string.IsNullOrWhiteSpace(type) && !type.Contains("no longer"))
                                {
                                    if (type == "Subscriber" && !HasRelationship(settings.ToEmailFieldDescriptors, "Subscriber") && !HasRelationship(settings.CCEmailFieldDescriptors, "Subscriber"))
                                        continue;

                                    var s = ActClass2.remove_RichTextFormating(r.Fields[StandardField.Memo].ToString());

                                    // The relationship memo is compared after rich-text formatting
                                    // is removed, ignoring case. A memo of exactly "do not quote"
                                    // leaves that contact out.
                                    if (!s.Equals("do not quote", StringComparison.CurrentCultureIgnoreCase))
                                        sb.AppendLine(string.Format("BT: {0} ({1})", co.FullName, co.Company));
                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }

                    return sb.Length <= 0 ? "" : "Business Team:" + Environment.NewLine + sb.ToString();
                }
            }
            catch
            {

            }
            return "";
        }


        /// <summary>
        /// Only Quotes4Act_RelatedContactField entries are checked, and the relationship name must
        /// match exactly, including case.
        /// </summary>
        private bool HasRelationship(List<object> IncludedRelationships, string rel)
        {
            foreach (var r in IncludedRelationships)
                if (r is Quotes4Act_RelatedContactField && ((Quotes4Act_RelatedContactField)r).Relationship == rel)
                    return true;

            return false;
        }


        /// <summary>
        /// Any email_method other than the three fixed options is looked up as a user name. It
        /// falls back to the current user when no such user is found.
        /// </summary>
        private User ResolveUser(string email_method, Guid email_userId, string emailUser)
		{
            if (email_method == "Current User")
                return actContext.Framework.CurrentUser;
            else if (email_method == "Specific User")
                return actContext.Users.getUser(email_userId);
            else if (email_method == "Specific Email Address")
                return actContext.Users.getUser(emailUser, false);
            else
            {
                var tmpUser = actContext.Users.getUser(email_method, false);
                return tmpUser != null ? tmpUser : actContext.Framework.CurrentUser;
            }
        }
        /// <summary>
        /// Bracket tokens are replaced first, with [%DATE%] becoming eight digits in year, month,
        /// day order. Curly-bracket fields are then merged against the payer and the current user's
        /// record.
        /// </summary>
        private string ExpandTemplatePath(string FileName, FenlaVia_MergeRecord record)
        {
            string fileNameOnly = Path.GetFileNameWithoutExtension(FileName);
            FileName = FileName.Replace("[%TEMPLATEPATH%]", actContext.templatepath)
                .Replace("[%USERPROFILE%]", Environment.GetEnvironmentVariable("USERPROFILE"))
                .Replace("[%HOMESHARE%]", Environment.GetEnvironmentVariable("HOMESHARE"))
                .Replace("[%USER_HOME%]", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile))
                .Replace("[%DATE%]", DateTime.Now.ToString("yyyyMMdd"))
                .Replace("[%QUOTENO%]", record.invoiceNumber);
            ActClass_TextMerge txt = new ActClass_TextMerge(actContext);
            var newValue = txt.MergeText_CurlyBackets(FileName, null, record.Payer, null, null, null, actContext.Users.get_MyRecord(), '.');
            return newValue;
        }

        private string MergeToFile(FenlaVia_MergeRecord record, string FileName, bool nameVersionUsingCO, string defaultName, out int versionNumber, string email_noname = "Quote")
		{
            versionNumber = 0;
            string Filename = string.Empty;
			try
			{
				if (!string.IsNullOrWhiteSpace(FileName))
				{
                    // Get file name only to process
                    bool hasPdf = FileName.EndsWith(".pdf");
					FileInfo fi = new FileInfo(FileName);
					// Only the bare name is kept, so any folder in FileName is dropped and the
					// folder must come from defaultName.
					FileName = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);
					bool canUseExisitingVersion = false;
					Filename = BuildOutputPath(record, FileName, nameVersionUsingCO ? "_{%VER%}_{%CO_NAME%}" : (hasPdf ? "{%VER%}.pdf" : "{%VER%}"), defaultName, out canUseExisitingVersion, out versionNumber, email_noname);
				}
			}
			catch (Exception ex)
			{
				// On failure the error is shown to the user and an empty path is returned.
				MessageBox.Show(ex.Message, "Quotes4Act Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
            return Filename;
        }
		
		private string BuildOutputPath(FenlaVia_MergeRecord record, string FileName, string strBackupVerAppend, string wholeFileName, out bool canUseExisitingVersion, out int versionNumber, string email_noname)
		{
			versionNumber = 0;
			canUseExisitingVersion = false;
			string full_fileName = FileName;
			// With no name template and a known payer, the name becomes FileName_PayerName_
			// followed by email_noname. For example, "Offer" and payer "Acme" give
			// "Offer_Acme_Quote".
			if (string.IsNullOrEmpty(wholeFileName) && record.Payer != null)
			{
				FileName += "_" + record.Payer.Name;			    
				full_fileName = FileName + "_[%NONAME%]";
			}
			else
			{
				full_fileName = wholeFileName.Replace("[%FILENAME%]", FileName);
			}
			bool ver = full_fileName.Contains("{%VER%}");
			ActClass_TextMerge txt = new ActClass_TextMerge(actContext);
			full_fileName = full_fileName.Replace("[%DATE%]", DateTime.Now.ToString("yyyyMMdd"))
						.Replace("[%NONAME%]", email_noname)
						.Replace("[%QUOTENO%]", record.invoiceNumber);
			full_fileName = txt.MergeText_CurlyBackets(full_fileName, null, record.Payer, null, null, null, actContext.Users.get_MyRecord(), '.');
			// A leading double backslash and then a single one are removed, so "\\server\x"
			// becomes "server\x" and is treated as relative.
			if (!string.IsNullOrWhiteSpace(full_fileName) && full_fileName.ToLower().StartsWith("\\\\"))
				full_fileName = full_fileName.Substring(2);
			if (!string.IsNullOrWhiteSpace(full_fileName) && full_fileName.ToLower().StartsWith("\\"))
				full_fileName = full_fileName.Substring(1);
			if (ver)
			{
				string complete_fileName = full_fileName, fnToWorkAt = full_fileName;
				string[] suffixes = new string[]{
					" - OLD",
					" - NEW",
					" (NEW)",
				};
				
				bool found;
				// Versions are tried from 1 upward. Relative names are resolved through the
				// attachments folder before the check. A version counts as taken if the file
				// exists with " - OLD", " - NEW", " (NEW)" or the suffix pattern appended. For
				// example, if only version 1 has " - OLD", the result is 2.
				do
				{
					found = false;
					versionNumber++;
					if (complete_fileName.Length > 1 && complete_fileName[1] != ':')
						fnToWorkAt = actContext.getAttachmentsFileName(complete_fileName.Replace("{%VER%}", versionNumber.ToString()));
					else
						fnToWorkAt = complete_fileName.Replace("{%VER%}", versionNumber.ToString());
					foreach (string sfx in suffixes)
					{
						if (OutputFileExists(fnToWorkAt + sfx))
						{
							found = true;
							break;
						}
					}
					if (OutputFileExists(fnToWorkAt + strBackupVerAppend))
						found = true;
				} while (found);						
				full_fileName = complete_fileName.Replace("{%VER%}", versionNumber.ToString());
			}			

			// Invalid file-name characters, which include the backslash, are stripped from each
			// segment after splitting on backslashes, so folder separators survive. A first
			// segment such as "C:" is kept whole, so "C:\Q\A:B" becomes "C:\Q\AB".
			List<char> newWholePath = new List<char>(Path.GetInvalidFileNameChars());
			string result = "";
			var parts = full_fileName.Split('\\');
					
			for (int i = 0; i < parts.Length; i++)
			{
				if (i == 0 && parts.Length > 1 && parts[0] != null && parts[0].Length > 1 && parts[0][1] == ':')
					result += parts[i];
				else
					foreach (var ch in parts[i])
						if (!newWholePath.Contains(ch))
							result += ch;
				if (i != parts.Length - 1)
					result += '\\';	
			}
			result += strBackupVerAppend;
			try
			{
				// A drive-letter path is returned as is, with its folder created first. Any
				// exception here, such as a result shorter than two characters, falls through to
				// the USERPROFILE path below.
				if (result[1] == ':')
				{
					canUseExisitingVersion = true;
					var dirName = Path.GetDirectoryName(result);
					if (!Directory.Exists(dirName))
						Directory.CreateDirectory(dirName);
					return result;
				}
			}
			catch
			{
				
			}
			return Environment.GetEnvironmentVariable("USERPROFILE") + "\\" + result;
		}
    }
}
