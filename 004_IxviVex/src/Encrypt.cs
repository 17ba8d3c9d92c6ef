namespace IxviVex
{
    using Act.Framework.Encryption;
    using System;

    /// <summary>   An encrypt.  </summary>
    public class Encrypt
    {
        /// <summary>   Encode string.  </summary>
        ///
        /// <param name="text">         The text.   </param>
        /// <param name="PrivateKey">   The private key.    </param>
        ///
        /// <returns>   A string.   </returns>
        public string Encode_String(string text, string PrivateKey)
        {
            string res;
            EncryptionAlgorithm inEa = EncryptionAlgorithm.Rc2;
            try
            {
                Encryptor tmpEncryptor = new Encryptor(inEa, PrivateKey);
                string tmpText = (string)(tmpEncryptor.Encrypt(text));
                res = string.Format("ENC{0}{1}", Convert.ToBase64String(tmpEncryptor.IV), tmpText);
            }
            catch (Exception)
            {
                res = string.Empty;
            }

            return res;
        }

        /// <summary>   Decode string.  </summary>
        ///
        /// <param name="text">         The text.   </param>
        /// <param name="PrivateKey">   The private key.    </param>
        ///
        /// <returns>   A string.   </returns>
        public string Decode_String(string text, string PrivateKey)
        {
            string result;
            if(string.IsNullOrEmpty(text) || (text.Length < 13))
                result = text;
            else
            {
                EncryptionAlgorithm inEa = EncryptionAlgorithm.Rc2;
                try
                {
                    string tmpInitVector = text.Substring(0, 12);
                    string inText = text.Substring(12);
                    byte[] b64ary = Convert.FromBase64String(tmpInitVector);
                    Decryptor tmpDecryptor = new Decryptor(inEa, b64ary);
                    result = (string)(tmpDecryptor.Decrypt(inText, PrivateKey));
                }
                catch (Exception)
                {
                    result = string.Empty;
                }
            }

            return result;
        }
    }
}
