/*
 * Declares two property-only data holders. One combines database and contact identity with a phone
 * number, message text and send status. The other holds only the database and contact identity
 * fields.
 */
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using IxviVex;
using Newtonsoft.Json;
using System.Dynamic;
using Microsoft.Win32.TaskScheduler;
using System.Net.Http;
using DevComponents.DotNetBar;
using System.IO.Compression;
using System.Timers;
using Microsoft.VisualBasic.ApplicationServices;

namespace IxviVex
{
    public class SmsRecord
    {
        public string trialToken { get; set; }
        public string dbName { get; set; }
        public string dbUsername { get; set; }
        public string actWebApiToken { get; set; }
        public string contactId { get; set; }
        public string contactName { get; set; }
        public string contactCompany { get; set; }
        public string historyId { get; set; }
        public string countryName { get; set; }
        /// <summary>
        /// The only int field: when unset it reads 0, and it cannot keep leading zeros.
        /// </summary>
        public int countryCode { get; set; }
        public string phoneNumber { get; set; }
        public string message { get; set; }
        public string sendStatus { get; set; }
    }

    /// <summary>
    /// Mirrors SmsRecord's identity fields, but names the user field dbUser instead of dbUsername.
    /// </summary>
    public class MetaData
    {
        public string dbName { get; set; }
        public string dbUser { get; set; }
        public string contactId { get; set; }
        public string contactName { get; set; }
        public string contactCompany { get; set; }
        public string historyId { get; set; }
    }
}
