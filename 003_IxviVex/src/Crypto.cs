using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Reflection;

/// <summary>
/// A class that handles all the crypto functionality
/// </summary>
public class Crypto
{
    public static byte[] Encrypt(byte[] lbytKey, byte[] lbytIV, Object lObject)
    {
        // Serialize the object into an array of bytes.
        byte[] lbytSerialized;
        lbytSerialized = Serialize(lObject);

        // Convert the resulting array into another array of encrypted
        //  bytes using the encryption algorithm and provided inputs.
        ICryptoTransform cryptoTransform;
        cryptoTransform =
            (new RijndaelManaged()).CreateEncryptor(lbytKey, lbytIV);

        // Use the crypto transform to create the encrypted data array
        MemoryStream memoryStream;
        memoryStream = new MemoryStream();
        CryptoStream CryptoStream;
        CryptoStream =
            new CryptoStream(
                memoryStream, cryptoTransform, CryptoStreamMode.Write);
        CryptoStream.Write(lbytSerialized, 0, lbytSerialized.Length);
        CryptoStream.FlushFinalBlock();

        // Return all the encrypted bytes
        byte[] lbytEncryptedData = (byte[])memoryStream.ToArray();
        return lbytEncryptedData;
    }

    public static byte[] Encrypt(byte[] lbytKey, Object lObject)
    {
        byte[] lbytIV = GetNewIV();
        byte[] lbytEncrypted = Encrypt(lbytKey, lbytIV, lObject);

        // Return the encrypted data preceeded by the initialization vector
        byte[] lbytReturn = new byte[lbytIV.Length + lbytEncrypted.Length];
        Array.Copy(lbytIV, 0, lbytReturn, 0, lbytIV.Length);
        Array.Copy(lbytEncrypted, 0, lbytReturn, lbytIV.Length, lbytEncrypted.Length);
        return lbytReturn;
    }

    public static Object Decrypt(
        byte[] lbytKey, byte[] lbytIV, byte[] lbytEncData)
    {
        // Create the object which will be deserialized and returned.
        byte[] lbytSerializedObject;
        lbytSerializedObject = new Byte[lbytEncData.Length - 1];

        // Create a crypto transform using the inputs.
        ICryptoTransform cryptoTransform;
        cryptoTransform =
            (new RijndaelManaged()).CreateDecryptor(lbytKey, lbytIV);

        // Use the crypt transform to extract the unencrypted data from
        //  the CryptoStream.
        MemoryStream memoryStream = new MemoryStream(lbytEncData);
        CryptoStream cryptoStream = new CryptoStream(
            memoryStream, cryptoTransform, CryptoStreamMode.Read);
        cryptoStream.Read(lbytSerializedObject, 0, lbytSerializedObject.Length);

        // Deserialize the object from the unencrypted data stream and
        //  return it.
        Object lObject;
        lObject = Deserialize(lbytSerializedObject);
        return lObject;
    }

    public static Object Decrypt(
        byte[] lbytKey, byte[] lbytEncData)
    {
        // Create an array to hold the initialization vector
        byte[] lbytIV = new byte[RijndaelManaged.Create().BlockSize / 8];

        // Fill the initialization vector (IV) array
        Array.Copy(lbytEncData, 0, lbytIV, 0, lbytIV.Length);

        // Create an array to hold the encrypted data that was preceeded
        // by the IV.
        byte[] lbytEncrypted = new byte[lbytEncData.Length - lbytIV.Length];

        // Fill the encrypted data array
        Array.Copy(lbytEncData, lbytIV.Length, lbytEncrypted, 0, lbytEncrypted.Length);

        // Return the decrypted information.
        Object lObject = Decrypt(lbytKey, lbytIV, lbytEncrypted);
        return lObject;
    }

    public static byte[] GetNewKey()
    {
        RijndaelManaged Rijndael = new RijndaelManaged();
        Rijndael.GenerateKey();
        return (byte[])Rijndael.Key;
    }

    public static byte[] GetNewIV()
    {
        RijndaelManaged Rijndael = new RijndaelManaged();
        Rijndael.GenerateIV();
        return Rijndael.IV;
    }

    private static byte[] XOR(byte[] lbytValue, byte[] lbytMask)
    {
        byte[] lbytResult = new byte[lbytValue.Length];

        for (int i = 0; i < lbytValue.Length; i++)
        {
            lbytResult[i] = (byte)(lbytValue[i] ^ lbytMask[i]);
        }

        return lbytResult;
    }

    public static string Base64Encode(byte[] lbytData)
    {
        string lstrReturn = Convert.ToBase64String(lbytData);
        return lstrReturn;
    }

    public static byte[] Base64Decode(string lstrBase64)
    {
        byte[] lbytReturn = Convert.FromBase64String(lstrBase64);
        return lbytReturn;
    }

    public static byte[] Serialize(Object lObject)
    {
        // Serialize the object into an array of bytes.
        MemoryStream memoryStream = new MemoryStream();
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Serialize(memoryStream, lObject);
        byte[] lbytSerialized = (byte[])memoryStream.ToArray();
        return lbytSerialized;
    }

    public static Object Deserialize(byte[] lbytData)
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        MemoryStream memoryStream = new MemoryStream();

        memoryStream.Write(lbytData, 0, lbytData.Length);
        memoryStream.Position = 0;

        Object lObject;
        try
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(LoadExecutingAssembly);
            // Convert the byte array back to an object.
            lObject = binaryFormatter.Deserialize(memoryStream);
        }
        catch
        {
            lObject = null;
        }
        finally
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(LoadExecutingAssembly);
        }

        return lObject;
    }

    private static Assembly LoadExecutingAssembly(object sender, ResolveEventArgs args)
    {
        //Split assembly names to seperate out assembly name, version number, culture, and public key
        string[] AssemblyNames = args.Name.Split(',');
        string remoteAssemblyName = AssemblyNames[0];

        //initialize return object
        Assembly localAssembly = null;

        //Prefer the current assembly if it is available
        Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (Assembly lAssembly in loadedAssemblies)
        {

            //Split assembly names to seperate out assembly name, version number, culture, and public key
            string[] loadedAssemblyNames = lAssembly.FullName.Split(',');
            string localAssemblyName = loadedAssemblyNames[0];

            //If the assembly names match, use the one that's already loaded
            if (remoteAssemblyName == localAssemblyName)
            {
                localAssembly = lAssembly;
                break;
            }
        }

        return localAssembly;
    }

    public static byte[] Hash(Object lObject)
    {
        byte[] lbytData = Serialize(lObject);
        byte[] lbytHash = Hash(lbytData);
        return lbytHash;
    }

    public static byte[] Hash(byte[] lbytData)
    {
        SHA1Managed SHA1 = new SHA1Managed();
        byte[] lbytHash = SHA1.ComputeHash(lbytData);
        return lbytHash;
    }

    public static byte[] Sign(Object lObject)
    {
        byte[] lbytData = Serialize(lObject);
        byte[] lbytHash = Sign(lbytData);
        return lbytHash;
    }

    public static byte[] Sign(byte[] lbytData)
    {
        //Calculate original hash.
        byte[] lbytHash = Hash(lbytData);
        byte[] lbytMangled = XOR(lbytHash, GetMask());

        //Calculate signature.
        RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
        byte[] lbytPublic = RSA.ExportCspBlob(false);
        byte[] lbytSignature =
            RSA.SignHash(
            lbytMangled, CryptoConfig.MapNameToOID("SHA1"));

        //Create new array which holds public key and signature.
        byte[] lbytPublicKeyAndSignature =
            new byte[lbytPublic.Length + lbytSignature.Length];
        Array.Copy(lbytPublic, 0,
            lbytPublicKeyAndSignature, 0, lbytPublic.Length);
        Array.Copy(lbytSignature, 0,
            lbytPublicKeyAndSignature, lbytPublic.Length, lbytSignature.Length);

        return lbytPublicKeyAndSignature;
    }

    public static bool VerifySignature(
        Object lObject, byte[] lbytSignature)
    {
        byte[] lbytData = Serialize(lObject);
        bool lbytValid = VerifySignature(lbytData, lbytSignature);
        return lbytValid;
    }

    public static bool VerifySignature(
        byte[] lbytData, byte[] lbytPublicKeyAndSignature)
    {
        //Calculate original hash.
        byte[] lbytHash = Hash(lbytData);
        byte[] lbytMangled = XOR(lbytHash, GetMask());

        //Extract public key.
        byte[] lbytPublicKey = new byte[lbytPublicKeyAndSignature.Length - 128];
        Array.Copy(lbytPublicKeyAndSignature, 0,
            lbytPublicKey, 0, lbytPublicKey.Length);

        //Extract signature.
        byte[] lbytSignature = new byte[128];
        Array.Copy(lbytPublicKeyAndSignature, lbytPublicKey.Length,
            lbytSignature, 0, lbytSignature.Length);

        //Construct RSA object.
        RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
        RSA.ImportCspBlob(lbytPublicKey);

        //Check validity
        bool lbytValid = RSA.VerifyHash(lbytMangled, CryptoConfig.MapNameToOID("SHA1"), lbytSignature);

        return lbytValid;
    }

	private static byte[] GetMask()
	{
		byte[] lbytSeed = { 0x00, 0x00, 0x00, 0x00, 
								0x00, 0x00, 0x00, 0x00, 
								0x00, 0x00, 0x00, 0x00, 
								0x00, 0x00, 0x00, 0x00, 
								0x00, 0x00, 0x00, 0x00, 
								0x00, 0x00, 0x00, 0x00, 
								0x00, 0x00, 0x00, 0x00, 
								0x00, 0x00, 0x00, 0x00 };
		return lbytSeed;
	}
}
