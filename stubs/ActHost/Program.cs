// Stand-in for the Act! desktop program: "mono ActHost.exe <database.xml> <plug-in.dll>..." opens the database with
// the plug-ins and shows the main window; closing it logs off.
using System;
using System.Linq;
using System.Windows.Forms;
using Act.UI;

namespace ActHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ActHost.exe <database.xml> [<plug-in.dll>...]");
                return 2;
            }
            Application.EnableVisualStyles();
            ActApplication app;
            try
            {
                app = Host.Start(args[0], args.Skip(1).Cast<object>().ToArray());
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Act! host: " + ex.Message);
                return 1;
            }
            MainWindow window = new MainWindow(app);
            window.FormClosed += (s, e) => Host.Close(app);
            Application.Run(window);
            return 0;
        }
    }
}
