/*
 * Holds mail server settings read from the current user's registry and sends mail with them.
 * Server, user name and the encoded password come from regKey, and the password is decoded with
 * EncDec and the private key. Port and SSL come from a fixed Preferences key and fall back to 25
 * and false when missing or unparseable. Both sendEmail overloads reload the settings first, so
 * registry changes made after construction apply to each send.
 */
using RegClass;
using Microsoft.Win32;
using System.Security.Cryptography;
using Act.UI.Email;

namespace IxviVex
{
	public class EmailSettings
	{
		private string regKey;

		private string privateKey;

		public string server;

		public string username;

		public string password;

		public int port;

		public bool ssl;

		public EmailSettings(string _regKey, string _privateKey)
		{
			this.regKey = _regKey;
			this.privateKey = _privateKey;
			this.LoadSettings();
		}

		private void LoadSettings()
		{
			clsRegistry clsRegistry = new clsRegistry();
			this.server = clsRegistry.GetStringValue(Registry.CurrentUser, this.regKey, "mailserver");
			bool flag = !int.TryParse(clsRegistry.GetStringValue(Registry.CurrentUser, @"Software\dorvinia\IxviVex.Quotes4Act\Preferences", ""), out this.port);
			if (flag)
			{
				this.port = 25;
			}

			this.username = clsRegistry.GetStringValue(Registry.CurrentUser, this.regKey, "mailusername");
			// decodeString returns values under 13 characters unchanged, so a short stored value
			// is used as the password exactly as read.
			this.password = EncDec.decodeString(clsRegistry.GetStringValue(Registry.CurrentUser, this.regKey, "mailpassword"), this.privateKey);
			bool flag2 = !bool.TryParse(clsRegistry.GetStringValue(Registry.CurrentUser, @"Software\dorvinia\IxviVex.Quotes4Act\Preferences", "Email Connection"), out this.ssl);
			if (flag2)
			{
				this.ssl = false;
			}
		}

		public void sendEmail(string _subject, string _body, string _from, string _fromName, string[] _to, string[] _toNames, string[] _cc, string[] _ccNames, string[] attachments)
		{
			this.LoadSettings();
			// This overload passes no BCC lists; the one below adds them and is otherwise
			// identical.
			Email.sendEmail(_subject, _body, false, _from, _fromName, _to, _toNames, _cc, _ccNames, attachments, this.server, this.username, this.password, this.port, this.ssl);
		}

		public void sendEmail(string _subject, string _body, string _from, string _fromName, string[] _to, string[] _toNames, string[] _cc, string[] _ccNames, string[] _bcc, string[] _bccNames, string[] attachments)
		{
			this.LoadSettings();
			Email.sendEmail(_subject, _body, false, _from, _fromName, _to, _toNames, _cc, _ccNames, _bcc, _bccNames, attachments, this.server, this.username, this.password, this.port, this.ssl);
		}
	}
}
