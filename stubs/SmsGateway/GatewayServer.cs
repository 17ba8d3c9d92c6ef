// Stand-in for the MessageMedia SMS gateway, the SOAP service (document/literal, namespace http://xml.m4u.com.au/2009)
// that 003's SmsSender and 004's ActClass_SMS_MessageMedia_SOAP reach through MessageMedia_SoapClient and the proxy
// MessageMediaService. It answers the operations the code calls: checkUser, sendMessages, checkReplies, confirmReplies.
// Every other operation, an unknown user or a wrong password gets a SOAP fault.
// Files in the data folder:
//   accounts.xml   <accounts><account userId="..." password="..." type="..." creditLimit="100" creditRemaining="100"/></accounts>
//                  written by hand; creditRemaining goes down by one for each message sent.
//   sent.xml       each message sent: <message time user recipient uid origin>text</message>
//   replies.txt    replies that a person or a test writes, one a line: from<TAB>text<TAB>uid of the sent message
//                  (the uid may be left out). The receipt id of a reply is its line number; it is received at the
//                  file's last write time, and goes to the account that sent that uid (an unknown uid: to any account).
//   confirmed.txt  receipt ids of the replies confirmed by confirmReplies, one a line: these are not answered again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace Stubs.SmsGateway
{
	public class GatewayServer : LocalServer
	{
		private static readonly XNamespace Ns = "http://xml.m4u.com.au/2009";

		public static int Main(string[] args)
		{
			var server = new GatewayServer();
			return HttpHost.Run(args, "SmsGateway", server.Start, server.Stop);
		}

		private string FileIn(string name) => Path.Combine(data, name);

		protected override void Handle(HttpListenerContext context)
		{
			XElement operation = HttpHost.ReadSoapOperation(HttpHost.ReadBody(context));
			string name = operation.Name.LocalName;
			if (operation.Name.Namespace != Ns || HttpHost.SoapAction(context) != Ns.NamespaceName + "/" + name)
			{
				HttpHost.ReplyFault(context, "Client", "Unknown operation " + operation.Name + " (SOAPAction " + HttpHost.SoapAction(context) + ")");
				return;
			}

			XDocument accounts = Load("accounts.xml", "accounts");
			XElement authentication = operation.Element(Ns + "authentication");
			string userId = (string)authentication?.Element(Ns + "userId");
			XElement account = accounts.Root.Elements("account").FirstOrDefault(a => (string)a.Attribute("userId") == userId);
			if (account == null || (string)account.Attribute("password") != (string)authentication.Element(Ns + "password"))
			{
				HttpHost.ReplyFault(context, "Client", "Authentication failed for user '" + userId + "'.");
				return;
			}

			XElement body = operation.Element(Ns + "requestBody");
			XElement result;
			switch (name)
			{
				case "checkUser": result = CheckUser(account); break;
				case "sendMessages": result = SendMessages(accounts, account, body); break;
				case "checkReplies": result = CheckReplies(userId, body); break;
				case "confirmReplies": result = ConfirmReplies(userId, body); break;
				default:
					HttpHost.ReplyFault(context, "Client", "The operation " + name + " is not offered by this gateway.");
					return;
			}
			HttpHost.ReplySoap(context, new XElement(Ns + (name + "Response"), result));
		}

		private XDocument Load(string file, string root)
		{
			return File.Exists(FileIn(file)) ? XDocument.Load(FileIn(file)) : new XDocument(new XElement(root));
		}

		private XElement CheckUser(XElement account)
		{
			return new XElement(Ns + "result",
				new XElement(Ns + "accountDetails",
					new XAttribute("type", (string)account.Attribute("type") ?? ""),
					new XAttribute("creditLimit", (uint?)account.Attribute("creditLimit") ?? 0),
					new XAttribute("creditRemaining", (uint?)account.Attribute("creditRemaining") ?? 0)));
		}

		private XElement SendMessages(XDocument accounts, XElement account, XElement body)
		{
			XDocument sent = Load("sent.xml", "sent");
			var errors = new XElement(Ns + "errors");
			uint sentCount = 0, failedCount = 0;
			foreach (XElement message in body.Element(Ns + "messages").Elements(Ns + "message"))
			{
				foreach (XElement recipient in message.Element(Ns + "recipients").Elements(Ns + "recipient"))
				{
					string number = recipient.Value.Trim();
					uint uid = (uint?)recipient.Attribute("uid") ?? 0;
					uint credit = (uint?)account.Attribute("creditRemaining") ?? 0;
					string code = null, problem = null;
					if (number.TrimStart('+').Length == 0 || !number.TrimStart('+').All(char.IsDigit))
					{
						code = "invalidRecipient";
						problem = "'" + number + "' is not a phone number.";
					}
					else if (string.IsNullOrWhiteSpace((string)message.Element(Ns + "content")))
					{
						code = "emptyMessage";
						problem = "The message has no text.";
					}
					else if (credit == 0)
					{
						code = "noCredit";
						problem = "The account has no credit left.";
					}

					if (code != null)
					{
						failedCount++;
						errors.Add(new XElement(Ns + "error",
							new XAttribute("code", code),
							new XAttribute("sequenceNumber", (uint?)message.Attribute("sequenceNumber") ?? 0),
							new XElement(Ns + "recipients", new XElement(Ns + "recipient", new XAttribute("uid", uid), number)),
							new XElement(Ns + "content", problem)));
						continue;
					}

					account.SetAttributeValue("creditRemaining", credit - 1);
					sent.Root.Add(new XElement("message",
						new XAttribute("time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
						new XAttribute("user", (string)account.Attribute("userId")),
						new XAttribute("recipient", number),
						new XAttribute("uid", uid),
						new XAttribute("origin", (string)message.Element(Ns + "origin") ?? ""),
						(string)message.Element(Ns + "content")));
					sentCount++;
				}
			}
			sent.Save(FileIn("sent.xml"));
			accounts.Save(FileIn("accounts.xml"));
			return new XElement(Ns + "result", new XAttribute("sent", sentCount), new XAttribute("failed", failedCount), errors);
		}

		private class Reply
		{
			public uint ReceiptId, Uid;
			public string From, Text;
		}

		/// <summary>The replies in replies.txt, for this user, not yet confirmed.</summary>
		private List<Reply> OpenReplies(string userId)
		{
			if (!File.Exists(FileIn("replies.txt")))
				return new List<Reply>();
			XDocument sent = Load("sent.xml", "sent");
			var confirmed = new HashSet<string>(File.Exists(FileIn("confirmed.txt")) ? File.ReadAllLines(FileIn("confirmed.txt")) : new string[0]);
			var replies = new List<Reply>();
			string[] lines = File.ReadAllLines(FileIn("replies.txt"));
			for (int i = 0; i < lines.Length; i++)
			{
				string[] parts = lines[i].Split('\t');
				if (parts.Length < 2 || confirmed.Contains((i + 1).ToString()))
					continue;
				var reply = new Reply { ReceiptId = (uint)(i + 1), From = parts[0].Trim(), Text = parts[1] };
				if (parts.Length > 2)
					uint.TryParse(parts[2].Trim(), out reply.Uid);
				string owner = (string)sent.Root.Elements("message").FirstOrDefault(m => reply.Uid != 0 && (uint)m.Attribute("uid") == reply.Uid)?.Attribute("user");
				if (owner == null || owner == userId)
					replies.Add(reply);
			}
			return replies;
		}

		private XElement CheckReplies(string userId, XElement body)
		{
			List<Reply> open = OpenReplies(userId);
			uint maximum = (uint?)body?.Element(Ns + "maximumReplies") ?? uint.MaxValue;
			List<Reply> page = open.Take((int)Math.Min(maximum, int.MaxValue)).ToList();
			DateTime received = File.Exists(FileIn("replies.txt")) ? File.GetLastWriteTimeUtc(FileIn("replies.txt")) : DateTime.UtcNow;
			return new XElement(Ns + "result",
				new XAttribute("returned", page.Count),
				new XAttribute("remaining", open.Count - page.Count),
				new XElement(Ns + "replies", page.Select(r => new XElement(Ns + "reply",
					new XAttribute("receiptId", r.ReceiptId),
					new XAttribute("uid", r.Uid),
					new XElement(Ns + "origin", r.From),
					new XElement(Ns + "received", XmlConvert.ToString(received, XmlDateTimeSerializationMode.Utc)),
					new XElement(Ns + "content", r.Text)))));
		}

		private XElement ConfirmReplies(string userId, XElement body)
		{
			var open = new HashSet<uint>(OpenReplies(userId).Select(r => r.ReceiptId));
			List<uint> confirmed = body.Element(Ns + "replies").Elements(Ns + "reply")
				.Select(r => (uint)r.Attribute("receiptId")).Where(open.Remove).ToList();
			File.AppendAllLines(FileIn("confirmed.txt"), confirmed.Select(id => id.ToString()));
			return new XElement(Ns + "result", new XAttribute("confirmed", confirmed.Count));
		}
	}
}
