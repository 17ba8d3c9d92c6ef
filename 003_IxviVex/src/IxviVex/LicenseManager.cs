/*
 * Reads a licence file into string fields, then GetLicenseState checks that file: a signature over
 * its raw text, an activation serial against a caller-supplied list, and a serial derived from a
 * plugin Guid. It returns one eLicenseState. The constructor must run first, because verification
 * reads the saved fileContent, not the parsed fields.
 */
using System;
using System.Linq;

namespace IxviVex
{
    public class LicenseManager
    {
        public string licensee { get; set; }
        public string actSerial { get; set; }
        public string pluginSerial { get; set; }
        public string mode { get; set; }
        public DateTime? expiryDate { get; set; }
        public string notes { get; set; }
        public string signature { get; set; }
        /// <summary>
        /// Raw file text kept by the constructor; GetLicenseState verifies the signature against
        /// this text, not against the signature property.
        /// </summary>
        public string fileContent { get; set; }

        /// <summary>
        /// Reads a licence file of "key: value" lines; the keys are the names of the properties above.
        /// </summary>
        public LicenseManager(string fileName)
        {
            fileContent = System.IO.File.ReadAllText(fileName);
            foreach (string line in fileContent.Split('\n'))
            {
                string key;
                string value = SplitKeyValue(line.TrimEnd('\r'), out key);
                // Keys are trimmed and lowercased, so matching ignores case; a line without a
                // colon gives a null key, which matches no case.
                switch ((key ?? "").Trim().ToLowerInvariant())
                {
                    case "licensee": licensee = value; break;
                    case "actserial": actSerial = value; break;
                    case "pluginserial": pluginSerial = value; break;
                    case "mode": mode = value; break;
                    // A date that fails to parse leaves expiryDate null, which GetLicenseState
                    // treats as a trial with no expiry.
                    case "expirydate": DateTime expiry; if (DateTime.TryParse(value, out expiry)) expiryDate = expiry; break;
                    case "notes": notes = value; break;
                    case "signature": signature = value; break;
                }
            }
        }

        /// <summary>
        /// Returns only the text between the first and second colon, trimmed, so anything after a
        /// second colon is dropped; with no colon the whole line comes back and key stays null.
        /// </summary>
        private string SplitKeyValue(string line, out string key)
        {
            string[] parts = default;
            string value = default;
            key = null;
            parts = line.Split(new char[] { ':' });
            if (parts.Length > 1)
            {
                key = parts[0];
                value = parts[1].Trim();
            }
            else
            {
                value = line;
            }
            return value;
        }

        public enum eLicenseState
        {
            NotValid = 0,
            InvalidActSerial = 1,
            InvalidPluginSerial = 2,
            Trial = 3,
            TrialExpired = 4,
            FullValid = 5
        }

        /// <summary>
        /// Checks run in order: signature, activation serial, plugin serial, then mode. Each
        /// failure returns its own state; a mode matching neither table value stays NotValid.
        /// </summary>
        public LicenseManager.eLicenseState GetLicenseState(System.Guid pluginGuid, string[] lstrActSerials)
        {
            LicenseManager.eLicenseState state = LicenseManager.eLicenseState.NotValid;
            try
            {
                string content = this.fileContent.Replace(StringTable.StringTable.WBPbIhuf66(64104), StringTable.StringTable.WBPbIhuf66(64112));
                string[] lines = content.Split(new char[] { '\n' });
                string[] signedLines = new string[lines.Length - 2];
                Array.Copy(lines, 0, signedLines, 0, signedLines.Length);
                string signedText = string.Concat(string.Join(StringTable.StringTable.WBPbIhuf66(64118), signedLines), StringTable.StringTable.WBPbIhuf66(64126));
                string signatureText = lines[lines.Length - 1].Replace(StringTable.StringTable.WBPbIhuf66(64134), "");
                byte[] signatureBytes = Crypto.Base64Decode(signatureText);
                if (Crypto.VerifySignature(signedText, signatureBytes))
                {
                    if (this.IsActSerialValid(lstrActSerials))
                    {
                        if (this.GeneratePluginSerial(pluginGuid) != this.pluginSerial)
                        {
                            state = LicenseManager.eLicenseState.InvalidPluginSerial;
                        }
                        else if (this.mode == StringTable.StringTable.WBPbIhuf66(64176))
                        {
                            // Expiry compares dates only, so the licence is still Trial on the
                            // expiry day itself and expires the next day.
                            if (this.expiryDate.HasValue && System.DateTime.Now.Date > this.expiryDate.Value)
                            {
                                state = LicenseManager.eLicenseState.TrialExpired;
                            }
                            else
                            {
                                state = LicenseManager.eLicenseState.Trial;
                            }
                        }
                        else if (this.mode == StringTable.StringTable.WBPbIhuf66(64190))
                        {
                            state = LicenseManager.eLicenseState.FullValid;
                        }
                    }
                    else
                    {
                        state = LicenseManager.eLicenseState.InvalidActSerial;
                    }
                }
                else
                {
                    state = LicenseManager.eLicenseState.NotValid;
                }
            }
            catch
            {
                state = LicenseManager.eLicenseState.NotValid;
            }
            return state;
        }

        private bool IsActSerialValid(string[] actSerials)
        {
            bool valid = false;
            string expected = this.actSerial.Replace(StringTable.StringTable.WBPbIhuf66(64204), "").ToUpper();
            // An empty or whitespace actSerial in the licence accepts any caller list.
            if (string.IsNullOrWhiteSpace(this.actSerial))
            {
                return true;
            }
            if (actSerials != null && actSerials.Length > 0)
            {
                for (int index = 0; index < actSerials.Length; index++)
                {
                    // An empty string as the first caller entry also accepts; a null or empty
                    // array rejects.
                    if (index == 0 && actSerials[0] == "")
                    {
                        valid = true;
                        break;
                    }
                    string candidate = actSerials[index].Replace(StringTable.StringTable.WBPbIhuf66(64210), "").ToUpper();
                    if (candidate == expected)
                    {
                        valid = true;
                        break;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Each character is chosen by a running sum of Guid bytes modulo the alphabet length. For
        /// bytes 10 and 20 with 16 letters, the positions are 10 and then 14. The 16 bytes wrap, so
        /// the last three characters reuse bytes 0 to 2. A separator follows counts 5, 10 and 15,
        /// giving groups of 6, 5, 5 and 3 characters.
        /// </summary>
        private string GeneratePluginSerial(System.Guid pluginGuid)
        {
            string result = null;
            string alphabet = GetSerialAlphabet();
            byte[] bytes = pluginGuid.ToByteArray();
            int byteIndex = 0;
            int position = 0;
            for (int count = 0; count < 19; count++)
            {
                position = position + bytes[byteIndex];
                position = position % alphabet.Length;
                result = result + alphabet[position].ToString();
                if (count % 5 == 0 && count != 0)
                {
                    result = result + StringTable.StringTable.WBPbIhuf66(64216);
                }
                byteIndex = byteIndex + 1;
                byteIndex = byteIndex % bytes.Length;
            }
            return result;
        }

        private string GetSerialAlphabet()
        {
            string alphabet = StringTable.StringTable.WBPbIhuf66(64222);
            return alphabet;
        }
    }
}
