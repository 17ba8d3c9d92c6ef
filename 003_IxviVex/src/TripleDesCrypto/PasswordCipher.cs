/*
 * Encrypts and decrypts strings with TripleDES under a password-derived key and carries the
 * ciphertext as Base64. Both public methods derive the key and IV the same way, then pass UTF-16
 * bytes through matching byte-level routines.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
namespace TripleDesCrypto {
	internal class PasswordCipher {
		public static string Encrypt(string plainText, string password) {
			bool isEmpty = string.IsNullOrEmpty(plainText);
			string result = "";
			// Null or empty input returns an empty string without deriving any key.
			if (!isEmpty) {
				byte[] plainBytes = Encoding.Unicode.GetBytes(plainText);
				PasswordDeriveBytes derived = new PasswordDeriveBytes(password, new byte[]{0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00});
				// Key and IV come from consecutive GetBytes calls, so Decrypt must request 16
				// bytes then 8 in this same order; for example, "ab" is 4 UTF-16 bytes, padded to
				// 8, giving 12 Base64 characters.
				byte[] cipherBytes = EncryptBytes(plainBytes, derived.GetBytes(16), derived.GetBytes(8));
				result = Convert.ToBase64String(cipherBytes);
			}
			return result;
		}
		public static string Decrypt(string cipherText, string password) {
			bool isEmpty = string.IsNullOrEmpty(cipherText);
			string result = "";
			if (!isEmpty) {
				byte[] cipherBytes = Convert.FromBase64String(cipherText);
				PasswordDeriveBytes derived = new PasswordDeriveBytes(password, new byte[]{0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00});
				byte[] plainBytes = DecryptBytes(cipherBytes, derived.GetBytes(16), derived.GetBytes(8));
				result = Encoding.Unicode.GetString(plainBytes);
			}
			return result;
		}
		private static byte[] EncryptBytes(byte[] data, byte[] key, byte[] iv) {
			MemoryStream output = new MemoryStream();
			TripleDES algorithm = TripleDES.Create();
			algorithm.Key = key;
			algorithm.IV = iv;
			CryptoStream crypto = new CryptoStream(output, algorithm.CreateEncryptor(), CryptoStreamMode.Write);
			crypto.Write(data, 0, data.Length);
			// Closing flushes the final padded block; calling ToArray before this would miss it.
			crypto.Close();
			return output.ToArray();
		}
		private static byte[] DecryptBytes(byte[] data, byte[] key, byte[] iv) {
			MemoryStream output = new MemoryStream();
			TripleDES algorithm = TripleDES.Create();
			algorithm.Key = key;
			algorithm.IV = iv;
			CryptoStream crypto = new CryptoStream(output, algorithm.CreateDecryptor(), CryptoStreamMode.Write);
			crypto.Write(data, 0, data.Length);
			// Here Close removes the padding; a wrong password usually fails that step and throws
			// CryptographicException.
			crypto.Close();
			return output.ToArray();
		}
	}
}
