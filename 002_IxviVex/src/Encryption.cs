/*
 * Encrypts strings to Base64 TripleDES ciphertext and back, using a key and IV derived from a
 * password and a fixed salt. The public string methods convert text to UTF-16 bytes, derive a
 * 16-byte key and then an 8-byte IV from one PasswordDeriveBytes instance, and pass them to the
 * private byte-array methods, which write through a CryptoStream into memory. Decrypt mirrors
 * Encrypt, so both must keep the same salt, derivation order and text encoding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;

namespace IxviVex
{
	internal class Encryption
	{
		/// <summary>
		/// Both directions use this salt, so changing it makes existing ciphertext undecryptable.
		/// </summary>
		private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Encrypt(string clearText, string Password)
		{
			// Null or empty input returns an empty string without deriving a key.
			if (string.IsNullOrEmpty(clearText))
			{
				return "";
			}
			byte[] bytes = Encoding.Unicode.GetBytes(clearText);
			PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(Password, Salt);
			// The key is read before the IV from the same derivation stream, so swapping these
			// calls changes both values.
			byte[] bytes2 = Encryption.Encrypt(bytes, passwordDeriveBytes.GetBytes(16), passwordDeriveBytes.GetBytes(8));
			return Convert.ToBase64String(bytes2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Decrypt(string cipherText, string Password)
		{
			if (string.IsNullOrEmpty(cipherText))
			{
				return "";
			}
			byte[] array = Convert.FromBase64String(cipherText);
			PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(Password, Salt);
			byte[] input = Encryption.Decrypt(array, passwordDeriveBytes.GetBytes(16), passwordDeriveBytes.GetBytes(8));
			return Encoding.Unicode.GetString(input);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
		{
			MemoryStream memoryStream = new MemoryStream();
			TripleDES tripleDES = TripleDES.Create();
			tripleDES.Key = Key;
			tripleDES.IV = IV;
			CryptoStream cryptoStream = new CryptoStream(memoryStream, tripleDES.CreateEncryptor(), CryptoStreamMode.Write);
			cryptoStream.Write(clearData, 0, clearData.Length);
			// Closing flushes the final padded block into the memory stream before ToArray reads
			// it.
			cryptoStream.Close();
			byte[] array = memoryStream.ToArray();
			return array;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
		{
			MemoryStream memoryStream = new MemoryStream();
			TripleDES tripleDES = TripleDES.Create();
			tripleDES.Key = Key;
			tripleDES.IV = IV;
			CryptoStream cryptoStream = new CryptoStream(memoryStream, tripleDES.CreateDecryptor(), CryptoStreamMode.Write);
			cryptoStream.Write(cipherData, 0, cipherData.Length);
			cryptoStream.Close();
			byte[] array = memoryStream.ToArray();
			return array;
		}
	}
}
