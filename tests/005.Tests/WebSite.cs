using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using Act.Framework;
using Stubs.SmsGateway;

namespace PrinoLio.Web.Tests
{
    /// <summary>A copy of the web site as the README sets it up (the pages, web.config and script of 005_PrinoLioWeb,
    /// its assemblies in bin/, the sample database in App_Data with one SMS template), served by ActWebServer.exe
    /// from a folder of its own (where the web credentials are kept), with the SMS gateway stand-in on its own port.</summary>
    internal sealed class WebSite : IDisposable
    {
        public const string Template = "Hello [<contactemailaddress>:First Name], your order [USERNAME] is ready.";

        private readonly string root;
        private readonly GatewayServer gateway = new GatewayServer();
        private readonly Process server;

        public readonly string Database;
        public readonly Uri Address;

        public WebSite()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            root = Path.Combine(Path.GetTempPath(), "005-" + Guid.NewGuid().ToString("N"));
            string site = Path.Combine(root, "site");
            foreach (string file in Directory.GetFiles(Path.Combine(output, "Site"), "*", SearchOption.AllDirectories))
                CopyTo(file, Path.Combine(site, file.Substring(Path.Combine(output, "Site").Length + 1)));
            foreach (string assembly in Closure(Path.Combine(output, "005_PrinoLioWeb.dll"), new HashSet<string>()))
                CopyTo(assembly, Path.Combine(site, "bin", Path.GetFileName(assembly)));

            // The reply-to field that the web settings fall back to has a hidden name (README).
            Database = Path.Combine(site, "App_Data", "sample.xml");
            File.WriteAllText(Database, File.ReadAllText(Path.Combine(output, "Data", "sample.xml")).Replace("display=\"E-mail\"", "display=\"S43922\""));
            string templates = Path.Combine(site, "App_Data", "sample-workgroup", "Plugins", "Templates", "sms");
            Directory.CreateDirectory(templates);
            File.WriteAllText(Path.Combine(templates, "Order ready.rtf"), Template);

            string sms = Path.Combine(root, "sms"), smsAddress = "http://127.0.0.1:" + FreePort() + "/";
            Directory.CreateDirectory(sms);
            File.WriteAllText(Path.Combine(sms, "accounts.xml"), "<accounts><account userId=\"demo\" password=\"pw\" type=\"prepaid\" creditLimit=\"100\" creditRemaining=\"100\"/></accounts>");
            gateway.Start(smsAddress, sms);
            string config = Path.Combine(site, "web.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("http://127.0.0.1:8091/", smsAddress));

            int port = FreePort();
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" --address 127.0.0.1 --port {1} --root \"{2}\"",
                Path.Combine(output, "ActWebServer.exe"), port, site))
            { WorkingDirectory = root, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            server = Process.Start(info);
            server.StandardOutput.ReadLine();
            Address = new Uri("http://127.0.0.1:" + port + "/");
        }

        public WebSession Session() { return new WebSession(Address); }

        /// <summary>The messages the gateway took: recipient and text.</summary>
        public List<XElement> Sent()
        {
            string file = Path.Combine(root, "sms", "sent.xml");
            return File.Exists(file) ? XDocument.Load(file).Root.Elements("message").ToList() : new List<XElement>();
        }

        /// <summary>The database as it is now on disk.</summary>
        public ActFramework Framework()
        {
            ActFramework framework = new ActFramework();
            framework.LogOn(Database, "chris", "");
            return framework;
        }

        public void Dispose()
        {
            server.StandardInput.Close();
            if (!server.WaitForExit(10000)) server.Kill();
            gateway.Stop();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        private static void CopyTo(string file, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }

        /// <summary>The assembly and those it references that are beside it.</summary>
        private static IEnumerable<string> Closure(string assembly, HashSet<string> found)
        {
            if (!File.Exists(assembly) || !found.Add(assembly)) return found;
            foreach (AssemblyName reference in Assembly.LoadFrom(assembly).GetReferencedAssemblies())
                Closure(Path.Combine(Path.GetDirectoryName(assembly), reference.Name + ".dll"), found);
            return found;
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>One user's browser session (its cookie), posting the pages' forms as a browser does.</summary>
    internal sealed class WebSession : IDisposable
    {
        private readonly HttpClient http;

        public WebSession(Uri address)
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = address };
        }

        public WebPage Get(string path) { return new WebPage(http.GetAsync(path).Result); }

        /// <summary>Submits the page's form with its current values, <paramref name="values"/> set, by the button
        /// <paramref name="button"/>, or, when that is null, as the auto-post-back of the control <paramref name="eventTarget"/>.</summary>
        public WebPage Post(WebPage page, string button, params string[] values)
        {
            return Post(page, button, null, values);
        }

        public WebPage Post(WebPage page, string button, string eventTarget, params string[] values)
        {
            Dictionary<string, string> form = page.Form();
            for (int i = 0; i + 1 < values.Length; i += 2) form[values[i]] = values[i + 1];
            if (button != null) form[button] = "";
            if (eventTarget != null) form["__EVENTTARGET"] = eventTarget;
            string action = HttpUtility.HtmlDecode(Regex.Match(page.Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return new WebPage(http.PostAsync(new Uri(page.Address, action), new FormUrlEncodedContent(form)).Result);
        }

        public void Dispose() { http.Dispose(); }
    }

    internal sealed class WebPage
    {
        public readonly Uri Address;
        public readonly HttpStatusCode Status;
        public readonly string Html;

        public WebPage(HttpResponseMessage response)
        {
            Address = response.RequestMessage.RequestUri;
            Status = response.StatusCode;
            Html = response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The text of the element with this id.</summary>
        public string Text(string id)
        {
            return HttpUtility.HtmlDecode(Regex.Match(Html, "id=\"" + id + "\"[^>]*>([^<]*)<").Groups[1].Value);
        }

        /// <summary>The options of a list: value and text.</summary>
        public List<Tuple<string, string>> Options(string name)
        {
            return Regex.Matches(Select(name), "<option[^>]*value=\"([^\"]*)\"[^>]*>([^<]*)</option>").Cast<Match>()
                .Select(m => Tuple.Create(HttpUtility.HtmlDecode(m.Groups[1].Value), HttpUtility.HtmlDecode(m.Groups[2].Value))).ToList();
        }

        /// <summary>The messages the page's scripts show with alert().</summary>
        public List<string> Alerts()
        {
            return Regex.Matches(Html, @"alert\('((?:[^'\\]|\\.)*)'\)").Cast<Match>()
                .Select(m => Regex.Unescape(m.Groups[1].Value)).ToList();
        }

        /// <summary>The values the page's form posts: inputs, text areas (as a browser reads them) and the selected options.</summary>
        public Dictionary<string, string> Form()
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type");
                if (name != null && type != "submit") form[name] = Attribute(input.Value, "value") ?? "";
            }
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                form[area.Groups[1].Value] = Regex.Replace(HttpUtility.HtmlDecode(area.Groups[2].Value), "^\r?\n", "");
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\""))
            {
                string options = Select(select.Groups[1].Value);
                Match chosen = Regex.Match(options, "<option[^>]*selected=\"selected\"[^>]*>");
                if (!chosen.Success) chosen = Regex.Match(options, "<option[^>]*>");
                if (chosen.Success) form[select.Groups[1].Value] = Attribute(chosen.Value, "value");
            }
            return form;
        }

        private string Select(string name)
        {
            return Regex.Match(Html, "<select[^>]*name=\"" + name + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
        }

        private static string Attribute(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}
