// Shared by the local stand-in servers (SmsGateway; LicenceServer, EmailApi and PlacesServer link this file): an
// HttpListener on 127.0.0.1 that hands each request to the server's handler, one at a time; the SOAP 1.1 envelope
// helpers; the command line "--port N --data FOLDER" (stops on Ctrl+C or when standard input closes); and the
// servers' common start and stop (LocalServer).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Stubs
{
	/// <summary>A local server: its Main runs it from the command line, tests start and stop it in-process.</summary>
	public abstract class LocalServer
	{
		private HttpHost host;
		protected string data;

		/// <summary>Listens on the prefix (e.g. http://127.0.0.1:8091/) with the data folder (PlacesServer: data file).</summary>
		public void Start(string prefix, string data)
		{
			this.data = data;
			Open();
			host = new HttpHost(prefix, Handle);
		}

		public void Stop()
		{
			host?.Stop();
			host = null;
		}

		/// <summary>Makes the data folder where the server keeps its files.</summary>
		protected virtual void Open() { Directory.CreateDirectory(data); }

		protected abstract void Handle(HttpListenerContext context);
	}

	internal class HttpHost
	{
		public static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

		private readonly HttpListener listener = new HttpListener();
		private readonly Thread thread;

		public HttpHost(string prefix, Action<HttpListenerContext> handler)
		{
			listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
			listener.Start();
			thread = new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); }
					catch (Exception) { return; } // Stop() closed the listener
					try { handler(context); }
					catch (Exception e)
					{
						Console.Error.WriteLine(e);
						try { Reply(context, 500, "text/plain", e.Message); } catch (Exception) { }
					}
				}
			}) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
			thread.Join(5000);
		}

		public static void Reply(HttpListenerContext context, int status, string contentType, string body)
		{
			byte[] bytes = new UTF8Encoding(false).GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		public static string ReadBody(HttpListenerContext context)
		{
			using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
				return reader.ReadToEnd();
		}

		/// <summary>The operation element of a SOAP request (the first child of soap:Body).</summary>
		public static XElement ReadSoapOperation(string body)
		{
			return XDocument.Parse(body).Root.Element(SoapNs + "Body").Elements().First();
		}

		/// <summary>The SOAPAction header without its quotes, or null when the request has none.</summary>
		public static string SoapAction(HttpListenerContext context)
		{
			return context.Request.Headers["SOAPAction"]?.Trim('"');
		}

		public static void ReplySoap(HttpListenerContext context, XElement response)
		{
			Reply(context, 200, "text/xml; charset=utf-8", Envelope(response));
		}

		public static void ReplyFault(HttpListenerContext context, string code, string message)
		{
			var fault = new XElement(SoapNs + "Fault", new XElement("faultcode", "soap:" + code), new XElement("faultstring", message), new XElement("detail"));
			Reply(context, 500, "text/xml; charset=utf-8", Envelope(fault));
		}

		private static string Envelope(XElement content)
		{
			var envelope = new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SoapNs), new XElement(SoapNs + "Body", content));
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>Runs a server from the command line until Ctrl+C or the end of standard input.</summary>
		public static int Run(string[] args, string name, Action<string, string> start, Action stop)
		{
			int at = Array.IndexOf(args, "--port");
			int dataAt = Array.IndexOf(args, "--data");
			if (at < 0 || at + 1 >= args.Length || dataAt < 0 || dataAt + 1 >= args.Length || !int.TryParse(args[at + 1], out int port))
			{
				Console.Error.WriteLine("usage: mono " + name + ".exe --port N --data FOLDER");
				return 2;
			}
			string prefix = "http://127.0.0.1:" + port + "/";
			start(prefix, args[dataAt + 1]);
			Console.WriteLine(name + " listening on " + prefix + " (data in " + Path.GetFullPath(args[dataAt + 1]) + "); Ctrl+C or end of input stops it.");

			var done = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
			done.WaitOne();
			stop();
			return 0;
		}
	}
}
