/*
 * Plain data holders with public fields and no logic. They cover account credentials, proxy
 * details, email delivery choices, activation, automatic reply checks, logging, OLE database
 * access, templates and country options. PrinoLio_REST_Settings inherits all of these and adds
 * only an IsHmacAuth flag.
 */
using System;
using IxviVex;
using IxviVex.PrinoLio.OLE;
using IxviVex.Properties;

namespace IxviVex
{
    public class PrinoLio_Settings
    {
        public string Username;
        public string Password;

        public bool DefaultProxySettings;
        public string Proxy_Server;
        public int Proxy_Port;
        public string Proxy_Username;
        public string Proxy_Password;
        public string Proxy_Domain;

        public bool EmailReplies;
        public bool IncludeOriginalTextInReply;

        /* Email Options */
        public bool EmailViaOutlook;
        /// <summary>
        /// The three email route flags are separate booleans, and nothing here stops more than one
        /// from being true at once.
        /// </summary>
        public bool EmailViaIxviVex;
        public bool EmailViaSMTP;

        public string Email_Server;
        public int Email_Port;
        public string Email_Username;
        public string Email_Password;
        public bool Email_SSL;
        public bool Email_TLS;

        public string Activation_Code;
        public bool Is_Activated;

        public bool AutoCheck4Replies;
        /// <summary>
        /// No range is enforced, so zero or negative minute counts are stored as given.
        /// </summary>
        public int AutoCheck4RepliesWaitMinutes;

        public bool LogOnly;

        public bool DebugMode;
        public bool ReplyLogging;

        public string OlePassword;
        public string OleDatabase;
        public bool Supports_AutoCheck4Replies;

        public bool UseActivityTypeTemplates;
        public string DefaultActivityTemplate;

        public string DefaultTemplate;
        public string ReplyToEmailAddress;
        /// <summary>
        /// Being nullable lets an unset country stay distinct from any numeric id.
        /// DefaultCountry_Name is a separate field that is not kept in step with it.
        /// </summary>
        public Nullable<int> DefaultCountry;
        public string DefaultCountry_Name;

        public bool IncludeCountryCode;
        /// <summary>
        /// A null value differs from zero here, because it leaves the per-send maximum unset.
        /// </summary>
        public Nullable<int> MaximumMessages_PerSend;
    }

    class PrinoLio_REST_Settings : PrinoLio_Settings
    {
        public bool IsHmacAuth { get; set;}

        public PrinoLio_REST_Settings() {
        }
    }
}
