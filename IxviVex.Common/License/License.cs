// IxviVex.License.License: the plug-ins' licence file (the original licence library is missing; written from its
// callers in 001 ActClass_Licensing/SubscriptionChecker/CustomFunctionatlity and 002 Licensing/ActClass_Subscriptions).
// The file is plain text, one "Name=Value" a line:
//   Product=<plug-in GUID>   Serials=<Act! serial numbers, ';'-separated>   Expiry=<yyyy-MM-dd>   Trial=<true|false>
//   Notes=<text>   Signature=<base64 RSA/SHA-256 signature of every line before it, joined with "\n">
// A licence counts only when its signature verifies against the vendor's public key. That key is not part of
// this tree and none is made here, so no file verifies: ExpiryDate is then DateTime.MinValue and Notes empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IxviVex.License
{
    public class License
    {
        /// <summary>The states that the plug-ins read. Names that mean one state are one value.</summary>
        public enum eLicenseState
        {
            NoState = 0,
            Valid,
            Invalid,
            Expired,
            LicenseValid = Valid,
            InvalidLicense = Invalid,
            LicenseExpired = Expired,
            TrialOk,
            TrialExpired,
            LicenseNotFound,
            Online,
            Offline,
            ExceededState,
            Subscribed,
            valid_product_license,
            valid_trial_license
        }

        /// <summary>The vendor's public key (RSA key XML). Not in this tree: no licence verifies.</summary>
        private const string VendorPublicKey = "";

        private readonly string fileName;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly bool verified;

        public License(string licenseFile)
        {
            fileName = licenseFile;
            if (string.IsNullOrEmpty(licenseFile) || !File.Exists(licenseFile)) return;
            var signed = new List<string>();
            foreach (string line in File.ReadAllLines(licenseFile))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                string name = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                if (name.Equals("Signature", StringComparison.OrdinalIgnoreCase))
                {
                    verified = Verify(string.Join("\n", signed), value);
                    break;
                }
                signed.Add(line);
                values[name] = value;
            }
        }

        private static bool Verify(string text, string signature)
        {
            if (string.IsNullOrEmpty(VendorPublicKey)) return false;
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(VendorPublicKey);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(text), CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(signature));
                }
            }
            catch { return false; }
        }

        private string Value(string name) { string v; return verified && values.TryGetValue(name, out v) ? v : null; }

        public DateTime ExpiryDate
        {
            get
            {
                DateTime d;
                return DateTime.TryParseExact(Value("Expiry"), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d) ? d : DateTime.MinValue;
            }
        }

        public string Notes { get { return Value("Notes") ?? string.Empty; } }

        /// <summary>State of this licence for the plug-in <paramref name="productId"/> on an Act! with these serial numbers.</summary>
        public eLicenseState GetLicenseState(Guid productId, string[] actSerialNumbers)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return eLicenseState.LicenseNotFound;
            if (!verified) return eLicenseState.InvalidLicense;
            Guid product;
            if (!Guid.TryParse(Value("Product"), out product) || product != productId) return eLicenseState.InvalidLicense;
            string[] serials = (Value("Serials") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
            if (actSerialNumbers == null || !serials.Intersect(actSerialNumbers, StringComparer.OrdinalIgnoreCase).Any()) return eLicenseState.InvalidLicense;
            bool trial = string.Equals(Value("Trial"), "true", StringComparison.OrdinalIgnoreCase);
            if (ExpiryDate < DateTime.Today) return trial ? eLicenseState.TrialExpired : eLicenseState.LicenseExpired;
            return trial ? eLicenseState.TrialOk : eLicenseState.LicenseValid;
        }
    }
}
