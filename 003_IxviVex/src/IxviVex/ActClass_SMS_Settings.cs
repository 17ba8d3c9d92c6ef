/*
 * Reads an XML settings file from disk into a new PrinoLio_Settings instance for the ActClass_SMS
 * partial class. LoadSettings loads the document and finds the root element under either of two
 * names. It reads two boolean attributes from that root, then walks the root's child elements in
 * document order, dispatching on each element name and going one level deeper into grouped
 * elements such as proxy, reply-email, trial and number settings. Several password values pass
 * through DecodeActivationCode before they are stored, and the activation check may clear the
 * activation code. A default country code of 0 is then replaced by one looked up through the Act
 * framework's phone manager, and any failure is rethrown as one exception naming the file.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography;

using Microsoft.Win32;

using Act.Framework;
using Act.Shared;

using Newtonsoft.Json;

namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        #region private - form related - SMS settings xml file related - PrinoLio_Settings
        /// <summary>
        /// [private] parse PrinoLio settings file and construct a settings 
        /// instance containing those settings
        /// </summary>
        /// <param name="file_path">the settings file path</param>
        private PrinoLio_Settings LoadSettings(string file_path)
        {
            try
            {
                // Any setting the file lacks keeps whatever value a new PrinoLio_Settings starts
                // with.
                PrinoLio_Settings settings = new PrinoLio_Settings();

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver, Load does not retrieve any external resource, such as a DTD or
                // external entity, that the file refers to.
                doc.XmlResolver = null;
                // Load throws if the file is missing or is not well-formed XML, and the outer
                // catch turns that into the formatted settings-load exception.
                doc.Load(file_path);

                // A bare name used as an XPath is relative to the document node, so this matches
                // only a top-level element with exactly that name, compared case-sensitively.
                System.Xml.XmlNode root = doc.SelectSingleNode(MyGlobals.default_Settings_FileRootNodeName);

                // Falls back to the older root element name so that files using the v78 layout
                // still load. A file with neither root yields settings with only their initial
                // values, apart from the default-country lookup after this block.
                if (root == null)
                    root = doc.SelectSingleNode(MyGlobals.default_Settings_FileRootNodeName_v78);

                // A root with no child elements is treated like a missing root: the root
                // attributes are not read and the activation check is not run.
                if ((root != null) && (root.HasChildNodes == true))
                {
                    // DebugMode...
                    try
                    {
                        // If the attribute is absent, the indexer yields null and reading Value
                        // throws, which lands in the catch below.
                        var val = root.Attributes[MyGlobals.default_Settings_AttributeName_DebugMode].Value;
                        // On failure bool.TryParse writes false into the field, so text other than
                        // a case-insensitive "true" or "false" ends as false, the same as a
                        // missing attribute.
                        bool.TryParse(val, out settings.DebugMode);
                    }
                    catch
                    {
                        settings.DebugMode = false;
                    }

                    // ReplyLogging...
                    try
                    {
                        // ReplyLogging follows the same rule as DebugMode: a missing attribute and
                        // unparsable text both leave it false.
                        var val = root.Attributes[MyGlobals.default_Settings_AttributeName_ReplyLogging].Value;
                        bool.TryParse(val, out settings.ReplyLogging);
                    }
                    catch
                    {
                        settings.ReplyLogging = false;
                    }

                    // settings key/value pair entries...
                    foreach (XmlNode entry in root.ChildNodes)
                    {
                        // Each child is matched by exact, case-sensitive name, and nodes with
                        // unrecognised names are ignored. If a name appears more than once, the
                        // later element overwrites the values set by the earlier one.
                        switch (entry.Name)
                        {
                            case MyGlobals.default_Settings_NodeName_Username1:
                                settings.Username = entry.InnerText;
                                break;
                            case MyGlobals.default_Settings_NodeName_Password1:
                                // This text goes through DecodeActivationCode before it is stored,
                                // as do the OleDB, reply-email and proxy passwords below; Username
                                // and the activation code are kept as raw text.
                                settings.Password = DecodeActivationCode(entry.InnerText);
                                break;
                            case MyGlobals.default_Settings_NodeName_Activation:
                                settings.Activation_Code = entry.InnerText;
                                break;

                            case MyGlobals.default_Settings_NodeName_OleDB:
                                if (entry.HasChildNodes == true)
                                {
                                    // Only the password and database children are read from this
                                    // group, and any other child is skipped.
                                    foreach (XmlNode oleE in entry.ChildNodes)
                                    {
                                        switch (oleE.Name)
                                        {
                                            case MyGlobals.default_Settings_NodeName_OleDB_Password:
                                                settings.OlePassword = DecodeActivationCode(oleE.InnerText);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_OleDB_Database:
                                                settings.OleDatabase = oleE.InnerText;
                                                break;
                                        }
                                    }
                                }
                                break;

                            case MyGlobals.default_Settings_NodeName_LogOnly:
                                // Only the presence of the element matters: its text is ignored,
                                // so even content such as "false" sets LogOnly to true. Without
                                // the element, LogOnly keeps its initial value.
                                settings.LogOnly = true;
                                break;

                            case MyGlobals.default_Settings_NodeName_AutoCheck4Replies:
                                // If the attribute is missing or unparsable, AutoCheck4Replies is
                                // false. The wait time is read separately from the child element.
                                // The attribute is the one writeXmlConfiguration writes.
                                try
                                {
                                    var val = entry.Attributes["Check4Replies"].Value;
                                    bool.TryParse(val, out settings.AutoCheck4Replies);
                                }
                                catch (Exception)
                                {
                                    settings.AutoCheck4Replies = false;
                                }

                                // The wait time is read only when the element has children;
                                // without them it keeps its initial value.
                                if (entry.HasChildNodes == true)
                                {
                                    foreach (System.Xml.XmlNode confId in entry.ChildNodes)
                                    {
                                        switch (confId.Name)
                                        {
                                            case MyGlobals.default_Settings_NodeName_AutoCheck4Replies_WaitMinutes:
                                                // int.TryParse sets the out field to 0 on failure,
                                                // so the explicit fallback is needed. For example,
                                                // "abc" or an empty element gives 5 minutes, while
                                                // "10" gives 10.
                                                if (int.TryParse(confId.InnerText, out settings.AutoCheck4RepliesWaitMinutes) == false)
                                                    settings.AutoCheck4RepliesWaitMinutes = 5;
                                                break;
                                        }
                                    }
                                }
                                break;

                            case MyGlobals.default_Settings_NodeName_Templates:
                                if (entry.HasChildNodes == true)
                                {
                                    foreach (System.Xml.XmlNode olepass in entry.ChildNodes)
                                    {
                                        switch (olepass.Name)
                                        {
                                            // This child is matched by a literal name rather than
                                            // a MyGlobals constant, and text that is not a boolean
                                            // sets UseActivityTypeTemplates to false.
                                            case "UseActivityTypeTemplates":
                                                bool.TryParse(olepass.InnerText, out settings.UseActivityTypeTemplates);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Templates_Default:
                                                settings.DefaultActivityTemplate = olepass.InnerText;
                                                break;
                                        }
                                    }
                                }
                                break;

                            // DefaultTemplate is a top-level element, separate from
                            // DefaultActivityTemplate inside the templates group.
                            case MyGlobals.default_Settings_NodeName_DefaultTemplate:
                                settings.DefaultTemplate = entry.InnerText;
                                break;

                            case MyGlobals.default_Settings_NodeName_MaximumMessages_PerSend:
                                // Blank or non-integer text sets the limit to null rather than
                                // keeping the initial value. For example, "25" gives 25, while ""
                                // or "ten" gives null; negative text such as "-1" parses and is
                                // stored as it is.
                                if (!string.IsNullOrWhiteSpace(entry.InnerText) && (int.TryParse(entry.InnerText, out int maxMsgs) == true))
                                {
                                    settings.MaximumMessages_PerSend = maxMsgs;
                                }
                                else
                                    settings.MaximumMessages_PerSend = null;
                                break;

                            case MyGlobals.default_Settings_NodeName_Trial:
                                if (entry.HasChildNodes == true)
                                {
                                    // Token, email and server are stored as verbatim text; only
                                    // inTrial is parsed.
                                    foreach (System.Xml.XmlNode conf_Trial in entry.ChildNodes)
                                    {
                                        switch (conf_Trial.Name)
                                        {
                                            case MyGlobals.default_Settings_NodeName_Trial_inTrial:
                                                bool tryVal_inTrial = false;
                                                // Unlike the other boolean settings, inTrial changes
                                                // only when parsing succeeds, so an unparsable value
                                                // keeps whatever was there before.
                                                if (bool.TryParse(conf_Trial.InnerText, out tryVal_inTrial) == true)
                                                {
                                                    settings.inTrial = tryVal_inTrial;
                                                }
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Trial_Token:
                                                settings.trialToken = conf_Trial.InnerText;
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Trial_Email:
                                                settings.trialEmail = conf_Trial.InnerText;
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Trial_Server:
                                                settings.trialLocation = conf_Trial.InnerText;
                                                break;
                                        }
                                    }
                                }
                                break;

                            case MyGlobals.default_Settings_NodeName_ReplyEmails:
                                if (entry.HasChildNodes == true)
                                {
                                    foreach (System.Xml.XmlNode conf_ReplyEmails in entry.ChildNodes)
                                    {
                                        // A reply-email field keeps its initial value when its
                                        // element is absent, and each boolean flag in this group
                                        // becomes false when its text is not a valid boolean.
                                        switch (conf_ReplyEmails.Name)
                                        {
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_Server:
                                                settings.Email_Server = conf_ReplyEmails.InnerText;
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_Port:
                                                // Non-numeric text makes int.TryParse store 0 in
                                                // Email_Port rather than keep the earlier value.
                                                int.TryParse(conf_ReplyEmails.InnerText, out settings.Email_Port);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_Username:
                                                settings.Email_Username = conf_ReplyEmails.InnerText;
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_Password:
                                                settings.Email_Password = DecodeActivationCode(conf_ReplyEmails.InnerText);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_EmailViaOutlook:
                                                // Outlook, SMTP and the other delivery choices are
                                                // stored as independent flags, and this loop does
                                                // not enforce that only one of them is true.
                                                bool.TryParse(conf_ReplyEmails.InnerText, out settings.EmailViaOutlook);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_EmailViaSMTP:
                                                bool.TryParse(conf_ReplyEmails.InnerText, out settings.EmailViaSMTP);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_EmailReplies:
                                                bool.TryParse(conf_ReplyEmails.InnerText, out settings.EmailReplies);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_EmailViaSMTP_SSL:
                                                bool.TryParse(conf_ReplyEmails.InnerText, out settings.Email_SSL);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_EmailViaSMTP_TLS:
                                                bool.TryParse(conf_ReplyEmails.InnerText, out settings.Email_TLS);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_EmailViaIxviVex:
                                                bool.TryParse(conf_ReplyEmails.InnerText, out settings.EmailViaIxviVex);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_ReplyEmails_IncludeOriginalTextInReply:
                                                bool.TryParse(conf_ReplyEmails.InnerText, out settings.IncludeOriginalTextInReply);
                                                break;
                                        }
                                    }
                                }
                                break;

                            case MyGlobals.default_Settings_NodeName_Proxy:
                                if (entry.HasChildNodes == true)
                                {
                                    foreach (System.Xml.XmlNode confProxy in entry.ChildNodes)
                                    {
                                        // The proxy group follows the same pattern: text fields
                                        // are copied verbatim, and the password goes through
                                        // DecodeActivationCode.
                                        switch (confProxy.Name)
                                        {
                                            case MyGlobals.default_Settings_NodeName_Proxy_DefaultProxySettings:
                                                bool.TryParse(confProxy.InnerText, out settings.DefaultProxySettings);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Proxy_Server:
                                                settings.Proxy_Server = confProxy.InnerText;
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Proxy_Port:
                                                // Proxy_Port becomes 0 for non-numeric text, as
                                                // Email_Port does.
                                                int.TryParse(confProxy.InnerText, out settings.Proxy_Port);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Proxy_Username:
                                                settings.Proxy_Username = confProxy.InnerText;
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Proxy_Password:
                                                settings.Proxy_Password = DecodeActivationCode(confProxy.InnerText);
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Proxy_Domain:
                                                settings.Proxy_Domain = confProxy.InnerText;
                                                break;
                                        }
                                    }
                                }
                                break;

                            case MyGlobals.default_Settings_NodeName_Numbers:
                                if (entry.HasChildNodes == true)
                                {
                                    foreach (System.Xml.XmlNode conf in entry.ChildNodes)
                                    {
                                        switch (conf.Name)
                                        {
                                            case MyGlobals.default_Settings_NodeName_Numbers_DefaultCountry:
                                                int countryCode;
                                                // Unparsable text stores null, and the lookup after
                                                // the loop runs only when DefaultCountry equals 0. A
                                                // null is therefore not replaced, while a file value
                                                // of "0" does trigger the lookup.
                                                if (int.TryParse(conf.InnerText, out countryCode) == true)
                                                    settings.DefaultCountry = countryCode;
                                                else
                                                    settings.DefaultCountry = null;
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Numbers_CountryName:
                                                // The country name is stored as given and is not
                                                // checked against the numeric DefaultCountry read
                                                // from the sibling element.
                                                settings.DefaultCountry_Name = conf.InnerText;
                                                break;
                                            case MyGlobals.default_Settings_NodeName_Numbers_IncludeCountryCode:
                                                // An empty element means true, but any other text
                                                // goes through bool.Parse, which throws on a
                                                // non-boolean such as "yes". That exception aborts
                                                // the whole load through the outer catch.
                                                if (string.IsNullOrEmpty(conf.InnerText) == true)
                                                    settings.IncludeCountryCode = true;
                                                else
                                                    settings.IncludeCountryCode = bool.Parse(conf.InnerText);
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                    }

                    // check the activation code
                    if (CheckActivation(ref settings) == false)
                        settings.Activation_Code = null;
                }

                // Get the default country code from the
                // authenticated Act database user account
                if (settings.DefaultCountry == 0)
                {
                    // get the current Act DB country name based on the authenticated user account
                    string defaultActDbCountryName = Context.actfwk.PhoneManager.CountryNameFromMyRecord(useCache: true);
                    // convert that name into its country code
                    int smsCountryCode = Context.actfwk.PhoneManager.SMTPCountryCodeFromName(defaultActDbCountryName);
                    // store that country code so we can reference it when
                    // processing messages that don't have a full phone number (i.e., missing country codes)
                    settings.DefaultCountry = smsCountryCode;
                }

                // Before this return, a root found with children has been through CheckActivation,
                // and Activation_Code is cleared when that check returns false. A DefaultCountry
                // of exactly 0 has also been replaced by the code the Act phone manager derives
                // from the current user's record country name.
                return settings;
            }
            catch (Exception e)
            {
                // Every failure, including a bad IncludeCountryCode value or an error from the
                // phone manager lookup, is rethrown as a plain Exception whose message is built
                // from the file path and the original message. The original exception is not
                // attached as InnerException, so its type and stack trace are not carried along.
                throw new Exception(string.Format(MyGlobals.defaultFailed_XMLSettings_LoadFile_Text, 
                                                    file_path, e.Message));
            }
        }
        #endregion
    }
}
