// Stand-in for the Act! SDK: the database's licence information. It only reports the serial numbers that the
// database file names (its "serials" attribute, separated by commas or semicolons); it never grants a licence.
using System;
using System.Linq;

namespace Act.Framework.Licensing
{
    public partial class LicenseManager
    {
        internal readonly ActFramework Framework;
        internal LicenseManager(ActFramework framework) { Framework = framework; }

        /// <summary>The serial numbers the database is registered with (none when it names none).</summary>
        public string[] GetSerialNumbers()
        {
            string serials = Framework.Store.SerialNumbers ?? "";
            return serials.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Licensing.LicenseManager licenseManager;
        public Licensing.LicenseManager LicenseManager { get { return licenseManager ?? (licenseManager = new Licensing.LicenseManager(this)); } }
    }
}
