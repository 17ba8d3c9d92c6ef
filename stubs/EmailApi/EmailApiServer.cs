// Stand-in for the e-mail API that 004's IxviVex.EmailApi.SendEmail_ViaApi posts to (a JSON POST
// {"_To":...,"_Subject":...,"_BodyText":...} with Basic authorisation), which can't be had here. Each mail it receives
// is kept as a file mail-<time>.txt in the data folder ("To:", "Subject:", "Authorization:" lines, a blank line, the
// text) and answered 200 "OK"; a request without Basic authorisation gets 401, one that is not such JSON gets 400.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Stubs.EmailApi
{
	public class EmailApiServer : LocalServer
	{
		public static int Main(string[] args)
		{
			var server = new EmailApiServer();
			return HttpHost.Run(args, "EmailApi", server.Start, server.Stop);
		}

		protected override void Handle(HttpListenerContext context)
		{
			string authorization = context.Request.Headers["Authorization"] ?? "";
			if (context.Request.HttpMethod != "POST" || !authorization.StartsWith("Basic "))
			{
				HttpHost.Reply(context, 401, "text/plain", "Basic authorisation required");
				return;
			}
			Dictionary<string, object> mail;
			try { mail = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(HttpHost.ReadBody(context)); }
			catch (Exception e) { mail = null; Console.Error.WriteLine(e.Message); }
			if (mail == null || !mail.ContainsKey("_To") || !mail.ContainsKey("_Subject") || !mail.ContainsKey("_BodyText"))
			{
				HttpHost.Reply(context, 400, "text/plain", "expected JSON {\"_To\",\"_Subject\",\"_BodyText\"}");
				return;
			}
			string user = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
			string file = Path.Combine(data, "mail-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
			File.WriteAllText(file, "To: " + mail["_To"] + "\nSubject: " + mail["_Subject"] + "\nAuthorization: " + user + "\n\n" + mail["_BodyText"]);
			HttpHost.Reply(context, 200, "text/plain", "OK");
		}
	}
}
