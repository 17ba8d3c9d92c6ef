// Stand-in for the servers that grant licences, activations, subscriptions and trials, which can't be had here. It
// answers every request with a refusal and never grants anything:
//   - the JSON activation POSTs of 001 (Licensing/SubscriptionChecker.SendActivationRequest, .../Subscription.php) and
//     002 (Trial_Subsciption/ActClass_Subscriptions.Activate_Subscription, .../api/Activation): 200 with an
//     Activation {"atl":null,"error":"..."};
//   - the SOAP activation service of 003 (IxviVex.ActivationServer.SMSforACT_Activation, namespace http://tempuri.org/):
//     activateSMSforACT gives an empty code (not activated), registerM4UUsername gives false with an error,
//     getAllRegistedAccounts gives an empty DataSet;
//   - every other request, e.g. the trial REST API of 003 (TrialRegistration.RegistrationClient: register, trial
//     look-up, trial SMS send): 403 with {"error":"..."}.
// Each request is logged to requests.log in the data folder (time, method, path, SOAPAction).
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Stubs.LicenceServer
{
	public class LicenceServer : LocalServer
	{
		private static readonly XNamespace Ns = "http://tempuri.org/";
		private const string Refusal = "Refused: this licence server grants no activation, registration, subscription or trial.";

		public static int Main(string[] args)
		{
			var server = new LicenceServer();
			return HttpHost.Run(args, "LicenceServer", server.Start, server.Stop);
		}

		protected override void Handle(HttpListenerContext context)
		{
			string body = HttpHost.ReadBody(context);
			string action = HttpHost.SoapAction(context);
			string path = context.Request.Url.AbsolutePath;
			File.AppendAllText(Path.Combine(data, "requests.log"),
				DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + context.Request.HttpMethod + "\t" + context.Request.Url.PathAndQuery + "\t" + action + Environment.NewLine);

			string json = "{\"error\":\"" + Refusal + "\"}";
			if (action != null)
				Soap(context, HttpHost.ReadSoapOperation(body), action);
			else if (context.Request.HttpMethod == "POST" && (path.EndsWith("/Subscription.php") || path.EndsWith("/api/Activation")))
				HttpHost.Reply(context, 200, "application/json", "{\"atl\":null,\"error\":\"" + Refusal + "\"}");
			else
				HttpHost.Reply(context, 403, "application/json", json);
		}

		private void Soap(HttpListenerContext context, XElement operation, string action)
		{
			string name = operation.Name.LocalName;
			if (operation.Name.Namespace != Ns || action != Ns.NamespaceName + name)
			{
				HttpHost.ReplyFault(context, "Client", "Unknown operation " + operation.Name + " (SOAPAction " + action + ")");
				return;
			}
			var response = new XElement(Ns + (name + "Response"));
			switch (name)
			{
				case "activateSMSforACT":
					response.Add(new XElement(Ns + "activateSMSforACTResult", ""));
					break;
				case "registerM4UUsername":
					response.Add(new XElement(Ns + "registerM4UUsernameResult", false), new XElement(Ns + "error", Refusal));
					break;
				case "getAllRegistedAccounts":
					var result = new XDocument();
					using (var writer = result.CreateWriter())
						new XmlSerializer(typeof(DataSet), new XmlRootAttribute("getAllRegistedAccountsResult") { Namespace = Ns.NamespaceName }).Serialize(writer, new DataSet());
					response.Add(result.Root);
					break;
				default:
					HttpHost.ReplyFault(context, "Client", "Unknown operation " + name);
					return;
			}
			HttpHost.ReplySoap(context, response);
		}
	}
}
