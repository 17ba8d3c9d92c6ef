/*
 * Command-line entry point that loads alert settings from the file named by the first argument,
 * connects using their database values, runs an SMS alert pass and then logs off. The settings,
 * the connection and the sender are created in that order because the sender needs both. Each
 * failing stage writes to standard error and returns -1, while a call with no arguments and a
 * completed run return 0.
 */
using System;
using System.IO;
using IxviVex.SMS;

namespace IxviVex
{
    internal class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string filePath = null;
            bool flagEnableSendMessages = true;
            bool flagIgnoreRunTimes = false;

            if (args == null || args.Length == 0)
            {
                return 0;
            }
            else if (args != null && args.Length > 0)
            {
                filePath = args[0];
                if (!File.Exists(filePath))
                {
                    Console.Error.WriteLine("\"filePath\" is not found: " + filePath);
                    return -1;
                } // END: if (!File.Exists(filePath))

                if (args.Length > 1)
                {
                    // Flags may come in any position after the path, and unknown arguments are
                    // ignored; with only a path, sending stays on and run times are respected.
                    for (int i = 0; i < args.Length; i++)
                    {
                        string arg = args[i];
                        if (arg == "--no-send") flagEnableSendMessages = false;
                        else if (arg == "--ignore-run-times") flagIgnoreRunTimes = true;
                    } // END: for (int i = 0; i < args.Length; i++)
                } // END: if (args.Length > 1)
            } // END: else if (args != null && args.Length > 0)

            SMSAlerts_Settings settings = SMSAlerts_Settings.Load_Settings(filePath);

            // Host, database name and username are required; the password may be empty and is
            // passed through unchanged.
            if (string.IsNullOrEmpty(settings.Act_DatabaseHost) || string.IsNullOrEmpty(settings.Act_DatabaseName) || string.IsNullOrEmpty(settings.Act_Username))
            {
                Console.Error.WriteLine("Database settings are incomplete.");
                return -1;
            }

            ActClass2 g = null;
            {
                try
                {
                    g = new ActClass2(settings.Act_DatabaseName, settings.Act_DatabaseHost, settings.Act_Username, settings.Act_Password, false);

                    // A missing actfwk is handled like a thrown constructor error, so both cases
                    // leave Main with -1 before any alert is sent.
                    if (g?.actfwk == null) throw new Exception("Unable to connect ActFwk");
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Error occurred: " + ex.Message);
                    return -1;
                }
            }

            try
            {
                var sender = new ActClass_SMSAlerts(g, settings);

                sender.EnableSendMessages = flagEnableSendMessages;
                sender.IgnoreRunTimes = flagIgnoreRunTimes;
                sender.SendAlerts(filePath);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error occurred: " + ex.Message);
                Console.Error.WriteLine(ex.StackTrace);
                return -1;
            }

            // Log-off is reached only after SendAlerts returns normally; an exception there exits
            // earlier and skips it.
            try
            {
                // * Perform necessary cleanup
                g.actfwk.LogOff();
                g = null;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error occurred: " + ex.Message);
                return -1;
            }

            return 0; // Exit with success code
        } // END: Main
    }
}
