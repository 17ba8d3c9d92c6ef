/*
 * Saves the shared Settings object to an XML file and loads it back through LoadSettings.
 * writeXmlConfiguration builds a Settings root element that carries DebugMode and ReplyLogging
 * attributes. It then nests grouped child elements (Site, Activity, Sender, Proxy, Ole,
 * Activation, Trial) under that root with XmlBuilder.AppendTextElement, whose returned node
 * becomes the parent for each group's fields. readXmlConfiguration replaces Settings with whatever
 * LoadSettings returns.
 */
using System.Xml;
using System.IO;
using XmlHelpers;

namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        /// <summary>
        /// Builds the whole document in memory and writes it in one call at the end, replacing any
        /// existing file; if an earlier step throws, the file is not touched.
        /// </summary>
        public void writeXmlConfiguration(string _FileName)
        {
            XmlDocument ixml = default(XmlDocument);
            XmlNode iRoots = default(XmlNode);
            XmlAttribute iRootDebug = default(XmlAttribute);
            XmlNode siteRoot = default(XmlNode);
            XmlNode senderRoot = default(XmlNode);
            XmlNode activityRoot = default(XmlNode);
            XmlNode activationRoot = default(XmlNode);

            ixml = new XmlDocument();
            iRoots = ixml.CreateElement("Settings");
            // Values are written with ToString, so their text follows each type's default
            // formatting, for example a bool becomes True or False.
            iRootDebug = (XmlAttribute)ixml.CreateAttribute("DebugMode");
            iRootDebug.Value = Settings.DebugMode.ToString();
            iRoots.Attributes.Append(iRootDebug);

            XmlAttribute ReplyLogging = ixml.CreateAttribute("ReplyLogging");
            ReplyLogging.Value = Settings.ReplyLogging.ToString();
            iRoots.Attributes.Append(ReplyLogging);
            // The root is attached to the document before any children are added, and XmlDocument
            // allows only one document element, so every later group is appended under iRoots
            // rather than ixml.
            ixml.AppendChild(iRoots);

            XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "Username", Settings.Username);
            // A non-empty stored password passes through DecryptUsername before it is written; a
            // null or empty one is written as an empty element and is never passed to it.
            XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "Password", !string.IsNullOrEmpty(Settings.Password) ? DecryptUsername(Settings.Password) : "");
            XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "DefaultTemplate", Settings.DefaultTemplate);
            siteRoot = ixml.CreateElement("Site");

            XmlAttribute AutoCheckAtt = (XmlAttribute)ixml.CreateAttribute("Check4Replies");
            AutoCheckAtt.Value = Settings.AutoCheck4Replies.ToString();
            siteRoot.Attributes.Append(AutoCheckAtt);
            // Site is attached to the root before its child is added, while Activity below is
            // filled first and attached afterwards; both orders give the same tree, and the order
            // of elements in the file follows the order of the calls that append them to the root.
            iRoots.AppendChild(siteRoot);
            XmlBuilder.AppendTextElement(ref ixml, ref siteRoot, "Check4RepliesWaitMinutes", Settings.AutoCheck4RepliesWaitMinutes.ToString());

            activityRoot = ixml.CreateElement("Activity");
            XmlBuilder.AppendTextElement(ref ixml, ref activityRoot, "UseActivityTypeTemplate", Settings.UseActivityTypeTemplates.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref activityRoot, "DefaultActivityTemplate", Settings.DefaultActivityTemplate);
            iRoots.AppendChild(activityRoot);

            // An empty text value makes a container element, and the returned node is kept as the
            // parent for the sender fields.
            senderRoot = XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "Sender", "");
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "EmailViaOutlook", Settings.EmailViaOutlook.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "EmailViaIxviVex", Settings.EmailViaIxviVex.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "EmailViaSMTP", Settings.EmailViaSMTP.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "EmailReplies", Settings.EmailReplies.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "Email_Server", Settings.Email_Server);
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "Email_Port", Settings.Email_Port.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "Email_Username", Settings.Email_Username);
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "Email_Password", !string.IsNullOrEmpty(Settings.Email_Password) ? DecryptUsername(Settings.Email_Password) : "");
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "IncludeOriginalTextInReply", Settings.IncludeOriginalTextInReply.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "Email_SSL", Settings.Email_SSL.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref senderRoot, "Email_TLS", Settings.Email_TLS.ToString());

            XmlNode proxyRoot = XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "Proxy", "");
            XmlBuilder.AppendTextElement(ref ixml, ref proxyRoot, "DefaultProxySettings", Settings.DefaultProxySettings.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref proxyRoot, "Proxy_Server", Settings.Proxy_Server);
            XmlBuilder.AppendTextElement(ref ixml, ref proxyRoot, "Proxy_Port", Settings.Proxy_Port.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref proxyRoot, "Proxy_Username", Settings.Proxy_Username);
            XmlBuilder.AppendTextElement(ref ixml, ref proxyRoot, "Proxy_Password", !string.IsNullOrEmpty(Settings.Proxy_Password) ? DecryptUsername(Settings.Proxy_Password) : ""); // Just to make it harder to crack
            XmlBuilder.AppendTextElement(ref ixml, ref proxyRoot, "Proxy_Domain", Settings.Proxy_Domain);

            XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "Activation_Code", Settings.Activation_Code);

            XmlNode oleRoot = XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "Ole", "");
            XmlBuilder.AppendTextElement(ref ixml, ref oleRoot, "Ole_Password", !string.IsNullOrEmpty(Settings.OlePassword) ? DecryptUsername(Settings.OlePassword) : "");
            XmlBuilder.AppendTextElement(ref ixml, ref oleRoot, "Ole_Database", Settings.OleDatabase);

            activationRoot = XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "Activation", "");
            // DefaultCountry is nullable, so a missing value is written as an empty string and
            // otherwise as its value's ToString.
            XmlBuilder.AppendTextElement(ref ixml, ref activationRoot, "DefaultCountry", !Settings.DefaultCountry.HasValue ? "" : Settings.DefaultCountry.ToString());
            XmlBuilder.AppendTextElement(ref ixml, ref activationRoot, "DefaultCountry_Name", Settings.DefaultCountry_Name);
            XmlBuilder.AppendTextElement(ref ixml, ref activationRoot, "IncludeCountryCode", Settings.IncludeCountryCode.ToString());

            var trial_Root = XmlBuilder.AppendTextElement(ref ixml, ref iRoots, "Trial", "");
            XmlBuilder.AppendTextElement(ref ixml, ref trial_Root, "Token", Settings.trialToken);
            XmlBuilder.AppendTextElement(ref ixml, ref trial_Root, "Email", Settings.trialEmail);
            XmlBuilder.AppendTextElement(ref ixml, ref trial_Root, "Location", Settings.trialLocation);
            XmlBuilder.AppendTextElement(ref ixml, ref trial_Root, "InTrial", Settings.inTrial.ToString());

            FileInfo Fi = new FileInfo(_FileName);
            // Fi.DirectoryName is the full folder path of _FileName, and CreateDirectory creates
            // every missing level, so a path under several new folders still works.
            bool exists = System.IO.Directory.Exists(Fi.DirectoryName);  // Test to see if the folder exists
            if (!exists)
                Directory.CreateDirectory(Fi.DirectoryName);

            // OuterXml has no XML declaration or indentation because none was added, so the file
            // holds compact, unindented markup.
            File.WriteAllText(_FileName, ixml.OuterXml);  // Saves XML document
        }
		
		public void readXmlConfiguration(string _FileName)
		{
			// Assigns the result of LoadSettings directly, so the values in the previous Settings
			// object are replaced rather than merged.
			Settings = LoadSettings(_FileName);
		}
    }
}
