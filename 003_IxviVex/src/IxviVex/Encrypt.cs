using System;
using System.Windows.Forms;
using Decryption;
using Encryption;

namespace IxviVex
{

	#region "SRV ENC DEC"

    /// <summary>
    /// This class is used to encode and decode text
    /// </summary>
    public class Encrypt
    {

        #region "Methods"

        /// <summary>
        /// This method is to encode a string to encrypted string.
        /// </summary>
        /// <param name="text">string value to encode</param>
        /// <param name="PrivateKey">encryption key</param>
        /// <returns>encoded string</returns>
        public string Encode_String(string text, string PrivateKey)
        {
            string Encodedtemp, Encoded;
            EncryptionAlgorithm tmpAlgo = EncryptionAlgorithm.Rc2;
            try
            {
                var Encrypt = new Encryptor(tmpAlgo, PrivateKey);
                string encText = Encrypt.Encrypt(text);
                Encodedtemp = System.Convert.ToBase64String(Encrypt.Iv) + encText;
                Encoded = Encodedtemp;
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive)
                {
                    MessageBox.Show(ex.Message, "Encryption", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                Encoded = string.Empty;
            }
            return Encoded;
        }

        /// <summary>
        /// This method is used to decode a string.
        /// </summary>
        /// <param name="text">string content to be decoded</param>
        /// <param name="PrivateKey">encryption key</param>
        /// <returns>decoded string</returns>
        public string Decode_String(string text, string PrivateKey)
        {
            EncryptionAlgorithm tmpAlgo;
            bool IsShortString;
            string Decoded;
            if (text.Length < 13)
            {
                IsShortString = true;
            }
            else
            {
                IsShortString = false;
            }

            if (IsShortString == false)
            {
                try
                {
                    tmpAlgo = EncryptionAlgorithm.Rc2;
                    string ecnStr = text.Substring(0, 12);
                    string evalstr = text.Substring(12);
                    byte[] arrByte = Convert.FromBase64String(ecnStr);
                    var Decrypt = new Decryptor(tmpAlgo, arrByte);
                    Decoded = Decrypt.Decrypt(evalstr, PrivateKey);
                    if (Decoded.EndsWith(Environment.NewLine))
                        Decoded = Decoded.Substring(0, Decoded.Length - Environment.NewLine.Length);
                }
                catch (Exception ex)
                {
                    if (Environment.UserInteractive)
                    {
                        MessageBox.Show(ex.Message, "Error Encode_String", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    Decoded = string.Empty;
                }
            }
            else
            {
                Decoded = text;
            }

            return Decoded;
        }

        #endregion

    }


    #endregion

}
