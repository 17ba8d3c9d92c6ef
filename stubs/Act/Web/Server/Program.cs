// Stand-in for xsp4 (Debian 12's does not start under Mono 6.8): `mono ActWebServer.exe --address 127.0.0.1
// --port 8090 --root <site>` serves the ASP.NET site in <site> (its bin/ and web.config) until Ctrl+C or the end of
// standard input. The serving is done by Act.Web.Framework.Core.WebServer in the site's application domain.
using System;
using System.IO;
using System.Threading;
using System.Web.Hosting;
using Act.Web.Framework.Core;

namespace Act.Web.Server
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string address = "127.0.0.1", port = "8090", root = ".";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--address") address = args[i + 1];
                else if (args[i] == "--port") port = args[i + 1];
                else if (args[i] == "--root") root = args[i + 1];
                else { Console.Error.WriteLine("Usage: ActWebServer.exe [--address A] [--port N] [--root FOLDER]"); return 1; }
            }
            string prefix = "http://" + address + ":" + port + "/";
            // As Act!'s installer does, the program's folder is recorded (HKLM\SOFTWARE\ACT!\pro INSTALLDIR) unless an
            // install (the desktop host) recorded it already; the plug-in finds its Plugins folder there.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT!\pro"))
                if (key.GetValue("INSTALLDIR") == null) key.SetValue("INSTALLDIR", AppDomain.CurrentDomain.BaseDirectory);
            WebServer server = Start(root, prefix);
            Console.WriteLine("Serving {0} on {1}; Ctrl+C or end of input stops it.", Path.GetFullPath(root), prefix);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
            while (!stop.WaitOne(1000))
            {
                // ASP.NET unloads the site's domain when its web.config or bin/ changes: serve it anew.
                try { server.Stop(false); }
                catch (AppDomainUnloadedException) { server = Start(root, prefix); }
            }
            server.Stop(true);
            return 0;
        }

        private static WebServer Start(string root, string prefix)
        {
            WebServer server = (WebServer)ApplicationHost.CreateApplicationHost(typeof(WebServer), "/", Path.GetFullPath(root));
            server.Start(prefix);
            return server;
        }
    }
}
