/*
 * Turns serializable objects into bytes with BinaryFormatter and then encrypts, hashes or signs
 * those bytes. Encryption uses Rijndael with a caller-supplied key. The two-argument Encrypt
 * creates a fresh IV and puts it in front of the ciphertext, and the two-argument Decrypt splits
 * that IV off again before decrypting and deserializing. Signing takes the SHA-1 hash of the
 * bytes, XORs it with the key from GetIxviVexKey, and signs the result with a new RSA key pair
 * each time. The public key blob goes in front of the signature, so VerifySignature needs nothing
 * but the data and that combined blob.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace IxviVex
{
    /// <summary>
    /// Encryption, hashing and signing of serialized objects
    /// </summary>
    public class Crypto
    {
        /// <summary>
        /// Get IxviVex secret key
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static byte[] GetIxviVexKey()
        {
            // 32 byte key placeholder
            return new byte[32];
        }

        #region Encrypt
        #region Encrypt_Fixed_IV
        /// <summary>
        /// Encrypt
        /// </summary>
        /// <param name="lbytKey">Key</param>
        /// <param name="lbytIV">Random IV - Actual data</param>
        /// <param name="lObject">Data</param>
        /// <returns>Encrypted data</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] Encrypt(byte[] lbytKey, byte[] lbytIV, object lObject)
        {
            // The object is serialized first, so any serializable object graph becomes a byte
            // stream before it is encrypted.
            byte[] lbytData = Serialize(lObject);

            // RijndaelManaged defaults to 128-bit blocks, CBC mode and PKCS7 padding. The key must
            // be 16, 24 or 32 bytes and the IV 16 bytes, or CreateEncryptor throws.
            SymmetricAlgorithm rijndael = new RijndaelManaged();
            ICryptoTransform encryptor =
                rijndael.CreateEncryptor(lbytKey, lbytIV);

            MemoryStream ms = new MemoryStream();
            CryptoStream csEncryptor =
                new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
            
            csEncryptor.Write(lbytData, 0, lbytData.Length);
            // FlushFinalBlock writes the padded last block; without it the final block would never
            // reach ms. For example, 100 plaintext bytes come out as 112 ciphertext bytes.
            csEncryptor.FlushFinalBlock();

            byte[] lbytEncInData = ms.ToArray();
            return lbytEncInData;
        }
        /// <summary>
        /// Encrypt with random IV
        /// </summary>
        /// <param name="lbytKey">Key</param>
        /// <param name="lObject">Data</param>
        /// <returns>Encrypted data</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] Encrypt(byte[] lbytKey, object lObject)
        {
            // Each call gets its own random 16-byte IV, which is stored with the result so
            // Decrypt(key, data) can recover it.
            byte[] lbytIV = GetNewIV();

            byte[] lbytEncInData = Encrypt(lbytKey, lbytIV, lObject);
            // The result is laid out as [IV][ciphertext]; a 112-byte ciphertext gives a 128-byte
            // array.
            byte[] lbytEncData = new byte[lbytIV.Length + lbytEncInData.Length];

            Array.Copy(lbytIV, 0, lbytEncData, 0, lbytIV.Length);

            Array.Copy(lbytEncInData, 0, lbytEncData, lbytIV.Length, lbytEncInData.Length);
            return lbytEncData;
        }
        #endregion
        #region Encrypt_Random_IV
        #endregion
        #endregion

        #region Decrypt
        #region Decrypt_Fixed_IV
        /// <summary>
        /// Decrypt with IV
        /// </summary>
        /// <param name="lbytKey">Key</param>
        /// <param name="lbytIV">IV</param>
        /// <param name="lbytEncData">Data</param>
        /// <returns>Decrypted data</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static object Decrypt(byte[] lbytKey, byte[] lbytIV, byte[] lbytEncData)
        {
            // Key and IV must be the same ones used for encryption, or decryption fails with a
            // padding error or yields different bytes.
            SymmetricAlgorithm rijndael = new RijndaelManaged();
            ICryptoTransform decryptor =
                rijndael.CreateDecryptor(lbytKey, lbytIV);

            
            CryptoStream encstream =
                new CryptoStream(new MemoryStream(lbytEncData),
                    decryptor, CryptoStreamMode.Read);

            // PKCS7 always adds 1 to 16 bytes of padding, so the plaintext is at least one byte
            // shorter than the ciphertext and fits this buffer. Bytes the decrypted data does not
            // fill stay zero after the serialized data.
            byte[] lbytData = new byte[lbytEncData.Length - 1];

            // Reading through the CryptoStream decrypts the data and removes the padding.
            encstream.Read(lbytData, 0, lbytData.Length);

            object loData = Deserialize(lbytData);
            return loData;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static object Decrypt(byte[] lbytKey, byte[] lbytEncData)
        {
            // GetNewIV is used here only to get an array of IV length (16 bytes); its random
            // contents are overwritten by the stored IV two lines below.
            byte[] lbytIV = GetNewIV();
            // The input is expected as [IV][ciphertext] from the two-argument Encrypt; a 128-byte
            // input leaves 112 ciphertext bytes.
            byte[] lbyteEncInData = new byte[lbytEncData.Length - lbytIV.Length];

            Array.Copy(lbytEncData, lbytIV.Length, lbyteEncInData, 0, lbyteEncInData.Length);
            Array.Copy(lbytEncData, 0, lbytIV, 0, lbytIV.Length);

            object loData = Decrypt(lbytKey, lbytIV, lbyteEncInData);
            return loData;
        }
        #endregion
        #region Decrypt_Random_IV
        #endregion
        #endregion

        #region Generate_Keys
        /// <summary>
        /// Generate a new key
        /// </summary>
        /// <returns>Key</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] GetNewKey()
        {
            // GenerateKey fills in a random key of the default 256-bit key size, so the returned
            // array is 32 bytes.
            RijndaelManaged lobjRijndael = new RijndaelManaged();
            lobjRijndael.GenerateKey();
            byte[] lbytIV = lobjRijndael.Key;

            return lbytIV;
        }
        /// <summary>
        /// Generate a new IV
        /// </summary>
        /// <returns>IV</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] GetNewIV()
        {
            // With the default 128-bit block size, the generated IV is 16 bytes.
            RijndaelManaged lobjRijndael = new RijndaelManaged();
            lobjRijndael.GenerateIV();
            byte[] lbytIV = lobjRijndael.IV;

            return lbytIV;
        }
        /// <summary>
        /// XOr the hash, so that the key is always required
        /// </summary>
        /// <param name="lbytHash">Hash</param>
        /// <param name="lbytKey">Key</param>
        /// <returns>Hash</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static private byte[] XOrHash(byte[] lbytHash, byte[] lbytKey)
        {
            // The output has the length of the hash, and the key must be at least that long or
            // indexing throws; with a 20-byte SHA-1 hash and a 32-byte key, only the first 20 key
            // bytes are used.
            byte[] lbytData = new byte[lbytHash.Length];

            for (int i = 0; i < lbytHash.Length; i++)
            {
                lbytData[i] = (byte)(lbytHash[i] ^ lbytKey[i]);
            }

            return lbytData;
        }
        /// <summary>
        /// Base64 encode, so that data may be used in a string
        /// </summary>
        /// <param name="lbytData">Data</param>
        /// <returns>Base64 encoding</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string Base64Encode(byte[] lbytData)
        {
            // Base64 gives 4 characters per 3 input bytes, rounded up, so a 20-byte hash becomes
            // 28 characters.
            string lstrBase64 = Convert.ToBase64String(lbytData);
            return lstrBase64;
        }
        /// <summary>
        /// Base64 decode
        /// </summary>
        /// <param name="lstrBase64">Base64</param>
        /// <returns>Data</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] Base64Decode(string lstrBase64)
        {
            // Convert.FromBase64String throws FormatException on input that is not valid Base64.
            byte[] lbytData = Convert.FromBase64String(lstrBase64);
            return lbytData;
        }

        #endregion

        #region Serialize_Deserialize
        /// <summary>
        /// Serialize an object
        /// </summary>
        /// <param name="lObject">Object</param>
        /// <returns>Data</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] Serialize(object lObject)
        {
            byte[] lbytData = null;

            MemoryStream fs = null;
            BinaryFormatter f = null;
            fs = new MemoryStream();
            f = new BinaryFormatter();
            // BinaryFormatter throws SerializationException if any type in the object graph is not
            // marked serializable.
            f.Serialize(fs, lObject);
            lbytData = fs.ToArray();
            return lbytData;
        }
        /// <summary>
        /// Deserialize an object
        /// </summary>
        /// <param name="lbytData">Data</param>
        /// <returns>Object</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static object Deserialize(byte[] lbytData)
        {
            BinaryFormatter f =null;
            MemoryStream lfs=null;
            object lObject = null;

            f = new BinaryFormatter();
            lfs = new MemoryStream();
            // The data is copied into the stream and the stream is rewound; without Position = 0,
            // Deserialize would start reading at the end of the stream.
            lfs.Write(lbytData, 0, lbytData.Length);
            lfs.Position = 0;

            try
            {
                // The resolver is attached only while Deserialize runs, and the finally block
                // removes it even if deserialization throws. Removing a new delegate instance
                // works because delegates to the same static method compare equal.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                lObject = f.Deserialize(lfs);
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            }
            return lObject;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            System.Reflection.Assembly lassembly = null;

            // args.Name is a full assembly name such as "Name, Version=..., Culture=...,
            // PublicKeyToken=..."; only the simple name before the first comma is compared, so
            // version and key token are ignored.
            string[] result = args.Name.Split(',');
            string assemblyName = result[0];
            System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (System.Reflection.Assembly assembly in assemblies)
            {
                string[] assemblyResult = assembly.FullName.Split(',');
                if (assemblyName == assemblyResult[0])
                {
                    lassembly = assembly;
                    break;
                }
            }
            
            // Returns the first loaded assembly with a matching simple name, or null so that
            // resolution fails as usual.
            return lassembly;
        }
        #endregion

        #region Hash
        /// <summary>
        /// Hash of object
        /// </summary>
        /// <param name="lObject">Object</param>
        /// <returns>Hash</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] Hash(object lObject)
        {
            // The hash is taken over the BinaryFormatter bytes of the object, not over its fields
            // directly.
            return Hash(Crypto.Serialize(lObject));
        }
        /// <summary>
        /// Hash of data
        /// </summary>
        /// <param name="lbytData">Data</param>
        /// <returns>Hash</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] Hash(byte[] lbytData)
        {
            // SHA-1 produces a 20-byte digest.
            HashAlgorithm lobjSHA1 = new SHA1Managed();
            return lobjSHA1.ComputeHash(lbytData);
        }
        /// <summary>
        /// Sign of object
        /// </summary>
        /// <param name="lObject">Object</param>
        /// <returns>Sign</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] Sign(object lObject)
        {
            return Sign(Crypto.Serialize(lObject));
        }
        /// <summary>
        /// Sign of data
        /// </summary>
        /// <param name="lbytData">Data</param>
        /// <returns>Public key and signature</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static byte[] Sign(byte[] lbytData)
        {
            // The hash is XORed with the GetIxviVexKey bytes before signing, so VerifySignature
            // must combine it with the same key bytes to succeed.
            byte[] lbytRawSign = Hash(lbytData);

            byte[] lblobHashedDataKey = new byte[lbytRawSign.Length - 1];
            lblobHashedDataKey = XOrHash(lbytRawSign, Crypto.GetIxviVexKey());

            // A new RSA key pair is created on every call; the default 1024-bit key gives the
            // 128-byte signature that VerifySignature expects.
            RSACryptoServiceProvider lobjRSACSProvider = new RSACryptoServiceProvider();
            // ExportCspBlob(false) exports only the public part of the key, so the private key
            // goes out of use together with this provider.
            byte[] rsaParams = lobjRSACSProvider.ExportCspBlob(false);

            // The hash algorithm OID comes from the name in
            // HashAlgorithms.IxviVexSignatureAlgorithm; VerifySignature looks up the same name, so
            // both sides agree.
            byte[] rsaHashedDataKey = lobjRSACSProvider.SignHash(lblobHashedDataKey, CryptoConfig.MapNameToOID(HashAlgorithms.IxviVexSignatureAlgorithm));
            // The result is laid out as [public key blob][signature]; with a 1024-bit key the blob
            // is 148 bytes (8 header, 12 key info, 128 modulus), so 276 bytes in total.
            byte[] rsaBlob = new byte[rsaParams.Length+rsaHashedDataKey.Length];

            Array.Copy(rsaParams, 0, rsaBlob, 0, rsaParams.Length);
            Array.Copy(rsaHashedDataKey, 0, rsaBlob, rsaParams.Length, rsaHashedDataKey.Length);

            return rsaBlob;
        }
        /// <summary>
        /// Verify signature
        /// </summary>
        /// <param name="lObject">Object</param>
        /// <param name="lbytSignature">Signature</param>
        /// <returns>True, if signature is verified</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool VerifySignature(object lObject, byte[] lbytSignature)
        {
            // The byte[] overload is an instance method, so a temporary Crypto is created to call
            // it.
            return new Crypto().VerifySignature(Crypto.Serialize(lObject), lbytSignature);
        }
        /// <summary>
        /// Verify signature
        /// </summary>
        /// <param name="lbytData">Data</param>
        /// <param name="lbytPublicKeyAndSignature">Public key and signature</param>
        /// <returns>True, if signature is verified</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool VerifySignature(byte[] lbytData, byte[] lbytPublicKeyAndSignature)
        {
            // The signature is taken to be the last 128 bytes and everything before it is the
            // public key blob; a 276-byte input splits into 148 + 128.
            byte[] lbytSignature = new byte[128];
            byte[] lbytPublicKey = new byte[lbytPublicKeyAndSignature.Length - lbytSignature.Length];
            Array.Copy(lbytPublicKeyAndSignature, 0, lbytPublicKey, 0, lbytPublicKey.Length);
            Array.Copy(lbytPublicKeyAndSignature, lbytPublicKey.Length, lbytSignature, 0, lbytSignature.Length);

            RSACryptoServiceProvider lRSACSProvider = new RSACryptoServiceProvider();
            // The key used for verification is the public key embedded in the blob itself.
            lRSACSProvider.ImportCspBlob(lbytPublicKey);

            byte[] lbytRawSign = Hash(lbytData);

            // The keyed hash is rebuilt exactly as in Sign: SHA-1 of the data, then XORed with the
            // GetIxviVexKey bytes.
            byte[] lblobHashedDataKey = XOrHash(lbytRawSign, Crypto.GetIxviVexKey());

            // VerifyHash returns false, rather than throwing, when the signature does not match
            // the keyed hash.
            bool lbytValid = lRSACSProvider.VerifyHash(lblobHashedDataKey, CryptoConfig.MapNameToOID(HashAlgorithms.IxviVexSignatureAlgorithm), lbytSignature);

            return lbytValid;
        }
        #endregion
    }
}
