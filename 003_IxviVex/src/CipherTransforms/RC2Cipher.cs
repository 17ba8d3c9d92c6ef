using System.IO;
using System.Security.Cryptography;
using IxviVex;
using CipherTransforms;

namespace CipherTransforms
{
	#region "Decryption transform"

    /// <summary>
    /// This class builds the decryption transform for the selected algorithm.
    /// </summary>
    internal sealed partial class TransformBuilder
    {
        #region "Variables"

        private string _strKey;
        private EncryptionAlgorithm _Algorithm;
        private byte[] _iv;
        private bool _ivSet;

        #endregion

        #region "Properties"

        public EncryptionAlgorithm GetAlgorithm()
        {
            return _Algorithm;
        }

        public void SetAlgorithm(EncryptionAlgorithm value)
        {
            _Algorithm = value;
        }

        #endregion

        #region "Methods"


        /// <summary>
        /// This method is to assign the Decryption key.
        /// </summary>
        /// <param name="strKey">passkey for decryption</param>
        public void SetPassword(string strKey)
        {
            _strKey = strKey;
        }


        /// <summary>
        /// This method is used to build the decryption transform
        /// </summary>
        /// <returns>the icrypto transform object</returns>
        public ICryptoTransform BuildTransform()
        {
            System.Security.Cryptography.DES des;
            System.Security.Cryptography.RC2 rc2;
            System.Security.Cryptography.Rijndael rijndael;
            System.Security.Cryptography.TripleDES triple;
            byte[] byteKey;
            bool assigned = false;

            if (_strKey.Length > 0)
            {
                assigned = true;
            }

            byteKey = System.Text.Encoding.ASCII.GetBytes(_strKey);

            switch (_Algorithm)
            {
                case EncryptionAlgorithm.DES:
                    des = new DESCryptoServiceProvider();

                    if (assigned)
                    {
                        des.Key = byteKey;
                    }

                    if (_ivSet)
                    {
                        des.IV = _iv;
                    }

                    return (des.CreateDecryptor());

                case EncryptionAlgorithm.Rc2:
                    rc2 = new RC2CryptoServiceProvider();

                    if (assigned)
                    {
                        rc2.Key = byteKey;
                    }

                    if (_ivSet)
                    {
                        rc2.IV = _iv;
                    }

                    return rc2.CreateDecryptor();

                case EncryptionAlgorithm.Rijndael:
                    rijndael = new RijndaelManaged();

                    if (assigned)
                    {
                        rijndael.Key = byteKey;
                    }

                    if (_ivSet)
                    {
                        rijndael.IV = _iv;
                    }

                    return rijndael.CreateDecryptor();

                case EncryptionAlgorithm.TripleDes:
                    triple = new TripleDESCryptoServiceProvider();

                    if (assigned)
                    {
                        triple.Key = byteKey;
                    }

                    if (_ivSet)
                    {
                        triple.IV = _iv;
                    }

                    return triple.CreateDecryptor();

                default:
                    throw new System.Security.Cryptography.CryptographicException("Algorithm " + _Algorithm + " not supported.");
            }
        }

        #endregion

    }


    #endregion

}

namespace Decryption
{

    #region "Decrypt RC2 Cipher"

    internal sealed class Decryptor
    {

        #region "Variables"

        private EncryptionAlgorithm _algorithm;
        private byte[] _iv;

        #endregion


        #region "Constructors"

        /// <summary>
        /// This is the Decryption class.
        /// </summary>
        public Decryptor(EncryptionAlgorithm algo, byte[] iv)
        {
            _algorithm = algo;
            _iv = iv;
        }

        #endregion


        #region "Methods"

        /// <summary>
        /// This method is to decode the string
        /// </summary>
        /// <param name="strText">text to be decoded</param>
        /// <param name="PrivateKey">private key to be used for decoding.</param>
        /// <returns>decoded string</returns>
        public string Decrypt(string strText, string PrivateKey)
        {
            var builder = new TransformBuilder(_algorithm, _iv);
            builder.SetPassword(PrivateKey);
            byte[] arrEncData = System.Convert.FromBase64String(strText.Trim());
            var ms = new MemoryStream(arrEncData);
            var cs = new CryptoStream(ms, builder.BuildTransform(), CryptoStreamMode.Read);
            var sr = new StreamReader(cs);
            string strRes = sr.ReadToEnd();
            sr.Close();
            cs.Close();
            ms.Close();
            return strRes;
        }

        #endregion

    }


	#endregion

}

namespace Encryption
{

    #region "Encrypt RC2 Cipher"

    internal sealed class Encryptor
    {

        #region "Variables"

        private SymmetricCrypto.CryptoTransformFactory _keyProvider;

        public byte[] Iv;

        #endregion

        #region "Properties"

        public SymmetricCrypto.CryptoTransformFactory GetKeyProvider()
        {
            return _keyProvider;
        }

        public void SetKeyProvider(SymmetricCrypto.CryptoTransformFactory value)
        {
            _keyProvider = value;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// This method is to encode the string
        /// </summary>
        /// <param name="strText">text to be encoded</param>
        /// <returns>base64 encoded cipher text</returns>
        public string Encrypt(string strText)
        {
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, _keyProvider.CreateTransform(), CryptoStreamMode.Write);
            var sw = new StreamWriter(cs);
            sw.WriteLine(strText);
            sw.Close();
            cs.Close();
            if (Iv == null)
            {
                Iv = _keyProvider.InitVector;
            }
            byte[] arrEncData = ms.ToArray();
            ms.Close();
            return System.Convert.ToBase64String(arrEncData);
        }

        #endregion

    }


    #endregion

}
