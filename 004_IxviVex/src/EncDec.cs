namespace IxviVex
{
    using Act.Framework.Encryption;
    using System;

    /// <summary>   An enc dec.  </summary>
    public class EncDec
    {
        /// <summary>   Decode string.  </summary>
        ///
        /// <exception cref="Exception">    Thrown when an encrypt error condition
        ///                                 occurs.                                 </exception>
        ///
        /// <param name="inText">       The in text.    </param>
        /// <param name="PrivateKey">   The private key.    </param>
        ///
        /// <returns>   A string.   </returns>
        public static string decodeString(string inText, string PrivateKey)
        {
            string result;
            if(String.IsNullOrEmpty(inText) || (inText.Length < 13))
            {
                result = inText;
            }
            else
            {
                EncryptionAlgorithm inEa = EncryptionAlgorithm.Rc2;
                String iTmpIV = inText.Substring(0, 12);
                byte[] b64ary;
                String iText = inText.Substring(12);
                b64ary = Convert.FromBase64String(iTmpIV);
                Decryptor tmpDecryptor = new Decryptor(inEa, b64ary);
                result = ((String)(tmpDecryptor.Decrypt(iText, PrivateKey))).Trim();
            }
            return result;
        }

        /// <summary>   Encode string.  </summary>
        ///
        /// <param name="inText">       The in text.    </param>
        /// <param name="PrivateKey">   The private key.    </param>
        ///
        /// <returns>   A string.   </returns>
        public static string encodeString(string inText, string PrivateKey)
        {
            string res;
            EncryptionAlgorithm inEa = EncryptionAlgorithm.Rc2;

            try
            {
                Encryptor tmpEncryptor = new Encryptor(inEa, PrivateKey);
                string tmpinText = (string)(tmpEncryptor.Encrypt(inText));
                res = string.Format("ENC{0}{1}", Convert.ToBase64String(tmpEncryptor.IV), tmpinText);
                res = res.Trim();
            }
            catch (Exception)
            {

                res = string.Empty;
            }

            return res;
        }
    }
}
