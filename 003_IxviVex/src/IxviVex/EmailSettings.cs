/*
 * Reads SMTP settings from string values under a current-user registry key and sends mail through
 * Email.sendEmail with them. The constructor stores the key path and private key, then loads once.
 * Each sendEmail overload reloads first, so registry changes apply on the next send without a new
 * instance, and bodies always go out as plain text.
 */
using RegClass;
using static HiddenStrings.ObfuscatorRuntime;
namespace IxviVex
{
    public partial class EmailSettings
    {
        private string regKey;
        private string privateKey;
        public string server;
        public string username;
        public string password;
        public int port;
        public bool ssl;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EmailSettings(string _regKey, string _privateKey)
        {
            InitializeBase(this);
            regKey = _regKey;
            privateKey = _privateKey;
            LoadSettings();
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadSettings()
        {
            clsRegistry registry = new clsRegistry();
            server = registry.GetStringValue(Microsoft.Win32.Registry.CurrentUser, regKey, "Server");
            // A missing or non-numeric Port gives 25, so "587" yields 587 and "" yields 25.
            if (!int.TryParse((string)GetRegistryString(registry, Microsoft.Win32.Registry.CurrentUser, regKey, "Port"), out port))
            {
                port = 25;
            }
            username = registry.GetStringValue(Microsoft.Win32.Registry.CurrentUser, regKey, "username");
            // The stored Password value is passed with privateKey through EncDec.decodeString on
            // every load.
            password = EncDec.decodeString((string)GetRegistryString(registry, Microsoft.Win32.Registry.CurrentUser, regKey, "Password"), privateKey);
            // Only text that bool.TryParse accepts, such as "True" or "false", sets SSL, and
            // anything else means no SSL.
            if (!bool.TryParse(registry.GetStringValue(Microsoft.Win32.Registry.CurrentUser, regKey, "SSL"), out ssl))
            {
                ssl = false;
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void sendEmail(string _subject, string _body, string _from, string _fromName, string[] _to, string[] _toNames, string[] _cc, string[] _ccNames, string[] attachments)
        {
            LoadSettings();
            // This overload reaches the Email variant that falls back to username when _from is
            // blank.
            Email.sendEmail(_subject, _body, false, _from, _fromName, _to, _toNames, _cc, _ccNames, attachments, server, username, password, port, ssl);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void sendEmail(string _subject, string _body, string _from, string _fromName, string[] _to, string[] _toNames, string[] _cc, string[] _ccNames, string[] _bcc, string[] _bccNames, string[] attachments)
        {
            LoadSettings();
            // This overload reaches the BCC variant, which has no sender fallback and shows errors
            // in a message box when interactive.
            Email.sendEmail(_subject, _body, false, _from, _fromName, _to, _toNames, _cc, _ccNames, _bcc, _bccNames, attachments, server, username, password, port, ssl);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRegistryString(object c, object e, object o, object r)
        {
            return ((clsRegistry)c).GetStringValue((Microsoft.Win32.RegistryKey)e, (string)o, (string)r);
        }
    }
}
