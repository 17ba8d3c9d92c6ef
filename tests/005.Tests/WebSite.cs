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

            string templates = Path.Combine(site, "App_Data", "sample-workgroup", "Plugins", "Templates", "sms");
            Directory.CreateDirectory(templates);
            File.WriteAllText(Path.Combine(templates, "Order ready.rtf"), Template);
            // The reply-to field that the web settings fall back to has a hidden name (README).
            Database = Path.Combine(site, "App_Data", "sample.xml");
            File.WriteAllText(Database, File.ReadAllText(Path.Combine(output, "Data", "sample.xml")).Replace("display=\"E-mail\"", "display=\"S43922\""));

            string sms = Path.Combine(root, "sms"), smsAddress = "http://127.0.0.1:" + FreePort() + "/";
            Directory.CreateDirectory(sms);
            SetCredit(100);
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

        /// <summary>The gateway's one account, demo/pw, with this credit left.</summary>
        public void SetCredit(int credit)
        {
            File.WriteAllText(Path.Combine(root, "sms", "accounts.xml"), "<accounts><account userId=\"demo\" password=\"pw\" type=\"prepaid\" creditLimit=\"100\" creditRemaining=\"" + credit + "\"/></accounts>");
        }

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

        /// <summary>Submits the page's form with its current values and <paramref name="values"/> (name, value, ...) set,
        /// by the button <paramref name="button"/>.</summary>
        public WebPage Post(WebPage page, string button, params string[] values)
        {
            return Submit(page, button, values);
        }

        /// <summary>The auto-post-back of the list <paramref name="list"/> set to <paramref name="value"/>, inside the update
        /// panel <paramref name="panel"/>: an asynchronous post-back (as the page's ASP.NET AJAX script sends it), whose
        /// answer updates the panel and the hidden fields of the page.</summary>
        public WebPage PostBack(WebPage page, string scriptManager, string panel, string list, string value)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, page.Address);
            request.Headers.Add("X-MicrosoftAjax", "Delta=true");
            request.Content = new FormUrlEncodedContent(Fields(page, null, scriptManager, panel + "|" + list, "__ASYNCPOST", "true", "__EVENTTARGET", list, list, value));
            HttpResponseMessage response = http.SendAsync(request).Result;
            string delta = response.Content.ReadAsStringAsync().Result, html = page.Html;
            for (int at = 0; at < delta.Length;)
            {
                string[] head = delta.Substring(at).Split(new[] { '|' }, 4);
                string content = head[3].Substring(0, int.Parse(head[0]));
                at += head[0].Length + head[1].Length + head[2].Length + 3 + content.Length + 1;
                if (head[1] == "updatePanel")
                    html = Regex.Replace(html, "(<div id=\"" + head[2] + "\">).*?(</div>)", m => m.Groups[1].Value + content + m.Groups[2].Value, RegexOptions.Singleline);
                else if (head[1] == "hiddenField")
                    html = Regex.Replace(html, "(id=\"" + head[2] + "\" value=\")[^\"]*", m => m.Groups[1].Value + HttpUtility.HtmlAttributeEncode(content));
            }
            return new WebPage(page.Address, response.StatusCode, html);
        }

        private WebPage Submit(WebPage page, string button, params string[] values)
        {
            string action = HttpUtility.HtmlDecode(Regex.Match(page.Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return new WebPage(http.PostAsync(new Uri(page.Address, action), new FormUrlEncodedContent(Fields(page, button, values))).Result);
        }

        private static Dictionary<string, string> Fields(WebPage page, string button, params string[] values)
        {
            Dictionary<string, string> form = page.Form();
            if (button != null) form[button] = "";
            for (int i = 0; i + 1 < values.Length; i += 2) form[values[i]] = values[i + 1];
            return form;
        }

        public void Dispose() { http.Dispose(); }
    }

    internal sealed class WebPage
    {
        public readonly Uri Address;
        public readonly HttpStatusCode Status;
        public readonly string Html;

        public WebPage(HttpResponseMessage response)
            : this(response.RequestMessage.RequestUri, response.StatusCode, response.Content.ReadAsStringAsync().Result) { }

        public WebPage(Uri address, HttpStatusCode status, string html)
        {
            Address = address;
            Status = status;
            Html = html;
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
