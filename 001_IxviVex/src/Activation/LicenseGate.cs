/*
 * Decides whether licensed commands may run. It first asks the host licensing component for the
 * current state and lets that component handle an invalid state. If that path throws, it falls
 * back to the file-based LicenseFile and shows any status message, with handlerText added to the
 * title.
 */
using System;
using System.Windows.Forms;
using IxviVex;
using Act.UI;
using LicenseStore;

namespace Activation
{
    class LicenseGate
    {
        public static Boolean EnforceLicense(ActClass2 mainclass, ref LicenseFile license, CommandHandler handler, string handlerText)
        {
            Boolean success = false;
            try
            {
                IxviVex.License.License.eLicenseState state = mainclass.Licensing.getLicenseState();
                success = mainclass.Licensing.isValidateLicenseState(state);

                if (!success)
                {
                    mainclass.Licensing.processLicenseState(state);
                }
            }
            catch
            {
                // The fallback instance goes back through the ref parameter, so the caller can
                // later apply commands to it.
                license = new LicenseFile(mainclass);
                success = license.CheckLicenseStatus(out String message);
                if (!String.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message, "License Expired!" + handlerText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return success;
        }
    }
}
