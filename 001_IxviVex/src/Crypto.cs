/*
 * Turns objects into bytes with BinaryFormatter, then encrypts them with Rijndael, hashes them
 * with SHA-1 or signs them with RSA, and reverses each step. The two-argument Encrypt and Decrypt
 * overloads carry a fresh IV in front of the ciphertext, so only the key has to be shared between
 * them. Sign emits the exported RSA public key followed by the signature, and VerifySignature
 * splits that same layout apart, so both sides must agree on the signature length. Both also pass
 * the hash through XOR with the RijndaelIV bytes before signing or checking it, so the two must
 * stay in step.
 */
using Act.Shared;
using Microsoft.VisualBasic;
using System;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

public class Crypto
{
    #region Constants, Types, Variables

    /// <summary>
    /// Returns a fresh 32-byte array on every call; XOR indexes it by the hash's positions, so it
    /// must be at least as long as the 20-byte SHA-1 hash.
    /// </summary>
    private static byte[] RijndaelIV ()
    {
        return new byte[32];
    }
    #endregion



    #region Methods
    /// <summary>
    /// Serializes the object and encrypts the bytes with the given key and IV; the caller must keep
    /// the IV, since the output holds only ciphertext.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static byte[] Encrypt(byte[] lbytKey, byte[] lbytIV, object lObject)
    {
        // Produce serialized value
        byte[] lbytSerializedValue = Crypto.Serialize(lObject);
        // Create a new object for the encryption
        System.Security.Cryptography.ICryptoTransform encryptor = new System.Security.Cryptography.RijndaelManaged().CreateEncryptor(lbytKey, lbytIV);
        // Establish an encryption stream
        System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream();
        System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);
        // Encrypt the serialized data
        csEncrypt.Write(lbytSerializedValue, 0, lbytSerializedValue.Length);
        // Writes the final padded block; without it the last partial block would be missing from
        // the memory stream.
        csEncrypt.FlushFinalBlock();
        // Put the encrypted data into a byte array
        byte[] lbytEncData = msEncrypt.ToArray();
        return lbytEncData;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	public static byte[] Encrypt(byte[] lbytKey, object lObject)
	{
		byte[] lbytIV = Crypto.GetNewIV();
		byte[] lbytEncrypted = Crypto.Encrypt(lbytKey, lbytIV, lObject);
		// The "- 1 + 1" cancels out, so the result is exactly IV plus ciphertext: for a 16-byte IV
		// and 32 bytes of ciphertext the result is 48 bytes with the IV first.
		byte[] lbytResult = new byte[lbytIV.Length + lbytEncrypted.Length - 1 + 1];
		Array.Copy(lbytIV, 0, lbytResult, 0, lbytIV.Length);
		Array.Copy(lbytEncrypted, 0, lbytResult, lbytIV.Length, lbytEncrypted.Length);
		return lbytResult;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object Decrypt(byte[] lbytKey, byte[] lbytIV, byte[] lbytEncData)
	{
		// The buffer is one byte shorter than the ciphertext and is filled by a single Read; any
		// bytes the read does not reach stay zero when the buffer is deserialized.
		byte[] lbytDecrypted = new byte[lbytEncData.Length - 1];
		ICryptoTransform decryptor = new RijndaelManaged().CreateDecryptor(lbytKey, lbytIV);
		MemoryStream msDecrypt = new MemoryStream(lbytEncData);
		CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
		csDecrypt.Read(lbytDecrypted, 0, lbytDecrypted.Length);
		return Crypto.Deserialize(lbytDecrypted);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static object Decrypt(byte[] lbytKey, byte[] lbytEncData)
	{
		// The IV length comes from a freshly generated IV and must match the length Encrypt
		// prepended; with the default 128-bit block that is 16 bytes.
		byte[] lbytIV = new byte[Crypto.GetNewIV().Length - 1 + 1];
		Array.Copy(lbytEncData, 0, lbytIV, 0, lbytIV.Length);
		// Everything after the IV is ciphertext: a 48-byte input gives a 32-byte ciphertext copied
		// from offset 16.
		byte[] lbytEncrypted = new byte[lbytEncData.Length - lbytIV.Length - 1 + 1];
		Array.Copy(lbytEncData, lbytIV.Length, lbytEncrypted, 0, lbytEncrypted.Length);
		return Crypto.Decrypt(lbytKey, lbytIV, lbytEncrypted);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static byte[] GetNewKey()
	{
		// Each call builds a new provider, so each call returns a different random key; with
		// default settings it is 32 bytes.
		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.GenerateKey();
		return rijndael.Key;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static byte[] GetNewIV()
	{
		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.GenerateIV();
		return rijndael.IV;
	}

	/// <summary>
	/// Combines data and key byte by byte over the data's length, so a key shorter than the data
	/// throws an index error; the output always has the data's length.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static byte[] XOR(byte[] lbytData, byte[] lbytKey)
	{
		byte[] buffer = new byte[lbytData.Length];
		for (int txIndex = 0; txIndex < lbytData.Length; txIndex++)
		{
			buffer[txIndex] = Convert.ToByte(lbytData[txIndex] ^ lbytKey[txIndex]);
		}
		return buffer;
	}














    // Convert a byte array to a Base 64 string.
    [MethodImpl(MethodImplOptions.NoInlining)]

    public static string Base64Encode(byte[] lbytData)
    {
        string lstrBase64 = Convert.ToBase64String(lbytData);
        return lstrBase64;
    }


    // Convert a base 64 string to a byte array.
    [MethodImpl(MethodImplOptions.NoInlining)]

    public static byte[] Base64Decode(string lstrBase64)
    {
        byte[] lbytData = Convert.FromBase64String(lstrBase64);
        return lbytData;
    }

    // Serializes an object to a byte array, which allows the object to easily be persisted in some way.
    [MethodImpl(MethodImplOptions.NoInlining)]

    public static byte[] Serialize(object lObject)
    {
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        bf.Serialize(ms, lObject);
        byte[] lbytData = ms.ToArray();
        return lbytData;
    }

    // Deserializes an object
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static object Deserialize(byte[] lbytData)
    {
        // Stays null if deserialization throws, because the empty catch swallows every exception
        // and this value is returned.
        object lobjData = null;
        BinaryFormatter bf = new BinaryFormatter();
        System.IO.MemoryStream ms = new System.IO.MemoryStream();

        ms.Write(lbytData, 0, lbytData.Length);
        ms.Position = 0;

        try
        {
            // The resolver is attached only for this call and removed in finally, so it is
            // detached whether deserialization succeeds or fails.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            lobjData = bf.Deserialize(ms);
        }
        catch
        {

        }
        finally
        {
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveAssembly;
        }

        return lobjData;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private static System.Reflection.Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {
        System.Reflection.Assembly lRes = null;

        // Only the simple name before the first comma is compared, so the version, culture and
        // public key token of the requested assembly are ignored.
        string[] lparArgsName = args.Name.Split(',');

        string lstrLookFor = lparArgsName[0];

        // Returns the first loaded assembly whose simple name matches, or null when none does,
        // which lets the normal load failure follow.
        foreach (var Luk in System.AppDomain.CurrentDomain.GetAssemblies())
        {
            var parFullName = Luk.FullName.Split(',');

            string lstr = parFullName[0];

            if (lstrLookFor == lstr)
            {
                lRes = Luk;
                break;
            }
        }

        return lRes;
    }

    // Hashes an object
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static byte[] Hash(object lObject)
    {
        // Produce serialized value
        byte[] lbytSerializedValue = Crypto.Serialize(lObject);
        
		// Hash the serialized value
        byte[] lbytHashedValue = Crypto.Hash(lbytSerializedValue);

        // Return value
        return lbytHashedValue;
    }

    // Hashes a set of bytes
    [MethodImpl(MethodImplOptions.NoInlining)]

    public static byte[] Hash(byte[] lbytData)
    {
        // SHA-1 gives a 20-byte digest whatever the input length.
        System.Security.Cryptography.SHA1Managed sha = new System.Security.Cryptography.SHA1Managed();

        byte[] lbytHash = sha.ComputeHash(lbytData);

        return lbytHash;
    }

    // Sign an object
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static byte[] Sign(object lObject)
    {
        // Produce serialized value
        byte[] lbytSerializedValue = Crypto.Serialize(lObject);

        // Sign the serialized value
        byte[] lbytSignedValue = Crypto.Sign(lbytSerializedValue);

        // Return value
        return lbytSignedValue;
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static byte[] Sign(byte[] lbytData)
	{
		RSACryptoServiceProvider rsa;
		//Hash the data Sign the hash Make a new array big enough to hold both
		//Public Key and Signed Hash Move the Public Key bytes Move the
		//Signed Hash bytes Return the array
		byte[] ldimSignature;
		byte[] ldimPublicKey;
		byte[] ldimAppended;
		byte[] ldimHash = Crypto.Hash(lbytData);
		byte[] ldimHashXORed = new byte[ldimHash.Length - 1 + 1];
		// The digest is combined with the RijndaelIV bytes; VerifySignature repeats the same step,
		// so changing it here alone makes every check fail.
		ldimHashXORed = Crypto.XOR(ldimHash, Crypto.RijndaelIV());
		// A new RSA key pair is created on each call, so the public half must travel with the
		// signature for the data to be verified.
		rsa = new RSACryptoServiceProvider();
		// Passing false exports only the public key parameters, not the private ones.
		ldimPublicKey = rsa.ExportCspBlob(false);
		ldimSignature = rsa.SignHash(ldimHashXORed, CryptoConfig.MapNameToOID("SHA3-512"));
		// The output is the public key blob followed by the signature, the layout VerifySignature
		// expects when it splits the array.
		ldimAppended = new byte[ldimPublicKey.Length + ldimSignature.Length - 1 + 1];
		Array.Copy(ldimPublicKey, 0, ldimAppended, 0, ldimPublicKey.Length);
		Array.Copy(ldimSignature, 0, ldimAppended, ldimPublicKey.Length, ldimSignature.Length);
		return ldimAppended;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool VerifySignature(object lObject, byte[] lbytSignature)
	{
		// Produce serialized value
		byte[] lbytSerializedValue = Crypto.Serialize(lObject);
		// Verify the serialized value
		bool lblnSignatureVerified = Crypto.VerifySignature(lbytSerializedValue, lbytSignature);
		// Return value
		return lblnSignatureVerified;
	}
	//			Hash the object, Create a new array for the public and signed parts,
	//Move the Public Key bytes, Move the Signed Hash bytes,
	//Import the public key from the CSP blob, Verify the signature
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool VerifySignature(byte[] lbytData, byte[] lbytPublicKeyAndSignature)
	{
		RSACryptoServiceProvider rsa;
		bool ldimIsValid;
		byte[] ldimHashXORed;
		// The signature length is fixed at 128 bytes, the size a 1024-bit key produces, which is
		// the provider's default; a blob of length L + 128 yields a public key of its first L
		// bytes.
		byte[] ldimSignature = new byte[127 + 1];
		byte[] ldimHash = Crypto.Hash(lbytData);
		ldimHashXORed = Crypto.XOR(ldimHash, Crypto.RijndaelIV());
		byte[] ldimPublicKey = new byte[lbytPublicKeyAndSignature.Length - ldimSignature.Length - 1 + 1];
		Array.Copy(lbytPublicKeyAndSignature, 0, ldimPublicKey, 0, ldimPublicKey.Length);
		Array.Copy(lbytPublicKeyAndSignature, ldimPublicKey.Length, ldimSignature, 0, ldimSignature.Length);
		rsa = new RSACryptoServiceProvider();
		// The verifying key is read from the blob passed in, not held by this class, so the blob
		// must come from Sign's layout.
		rsa.ImportCspBlob(ldimPublicKey);
		ldimIsValid = rsa.VerifyHash(ldimHashXORed, CryptoConfig.MapNameToOID("SHA3-512"), ldimSignature);
		return ldimIsValid;
	}
	#endregion
}
