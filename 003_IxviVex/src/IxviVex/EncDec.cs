using System;
using System.Windows.Forms;
using Decryption;
using Encryption;

namespace IxviVex
{
	#region "SRV ENC DEC"

    /// <summary>
    /// This class is to enc/dec text
    /// </summary>
    public class EncDec
    {

        #region "Methods"

        /// <summary>
        /// This method is to decode an RC2 text
        /// </summary>
        /// <param name="inText">text to be decoded</param>
        /// <param name="PrivateKey">decryption key</param>
        /// <returns>decoded string</returns>
        public static string decodeString(string inText, string PrivateKey)
        {
            string strtemp;
            if (string.IsNullOrEmpty(inText) || inText.Length < 13)
            {
                strtemp = inText;
            }
            else
            {
                EncryptionAlgorithm tmpAlgo = EncryptionAlgorithm.Rc2;
                string ecnStr = inText.Substring(0, 12);
                string evalstr = inText.Substring(12);
                byte[] arrByte = Convert.FromBase64String(ecnStr);
                var Decrypt = new Decryptor(tmpAlgo, arrByte);
                strtemp = Decrypt.Decrypt(evalstr, PrivateKey).Trim();
            }
            return strtemp;
        }


        /// <summary>
        /// This method is to encode a string to encrypted string.
        /// </summary>
        /// <param name="inText">string value to encode</param>
        /// <param name="PrivateKey">encryption key</param>
        /// <returns>encoded string</returns>
        public static string encodeString(string inText, string PrivateKey)
        {
            string Encodedtemp, Encoded;
            EncryptionAlgorithm tmpAlgo = EncryptionAlgorithm.Rc2;
            try
            {
                var Encrypt = new Encryptor(tmpAlgo, PrivateKey);
                string encText = Encrypt.Encrypt(inText);
                Encodedtemp = System.Convert.ToBase64String(Encrypt.Iv) + encText;
                Encoded = Encodedtemp.Trim();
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


        #endregion

    }


    #endregion

}
