/*
 * Encrypts and decrypts strings with a symmetric cipher; both public helpers fix the cipher to
 * RC2. On encode, StringEncryptor gets a CBC transform from SymmetricEncryptor, using the key's
 * ASCII bytes. It writes the text plus a newline through a CryptoStream and base64-encodes the
 * result. The IV generated during that call is read back and prepended in base64. On decode, the
 * first 12 characters become the IV again, and StringDecryptor reads the plain text through a
 * decrypting CryptoStream built from that IV and the key.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using IxviVex;
using StringDecryption;
using StringEncryption;
using SymmetricDecryption;
using SymmetricEncryption;

namespace IxviVex
{
    public enum EncryptionAlgorithm {
        /// <summary>
        /// Data Encryption Standard
        /// </summary>
        DES = 0,

        /// <summary>
        /// Rivest Cipher 2
        /// </summary>
        Rc2 = 1,

        /// <summary>
        /// Rijndael
        /// </summary>
        Rijndael = 2,

        /// <summary>
        /// Triple Data Encryption Standard
        /// </summary>
        TripleDes = 3
    }

	/// <summary>
	/// Instance counterpart of EncDec that reads and writes the same IV-prefix format.
	/// </summary>
	public class Encrypt
	{
		public string Encode_String(string text, string PrivateKey)
		{
			EncryptionAlgorithm _algorithm = EncryptionAlgorithm.Rc2;

			try
			{
				StringEncryptor encryptor = new StringEncryptor(_algorithm, PrivateKey);
				string _btmp = encryptor.Encrypt(text);

				// An 8-byte RC2 IV gives 12 base64 characters, which is exactly where
				// Decode_String splits.
				string _text = string.Format("{0}{1}", System.Convert.ToBase64String(encryptor.iv), _btmp);
				return _text;
			} catch(System.Exception _ex) {
				if(Environment.UserInteractive) System.Windows.Forms.MessageBox.Show(_ex.Message,
					"Encode Failed",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);

				return string.Empty;
			}
		}

		public string Decode_String(string text, string PrivateKey)
		{
			EncryptionAlgorithm _algorithm;

			// A value under 13 characters cannot hold both the IV and ciphertext, so it is
			// returned unchanged.
			if(text.Length < 13)
				return text;

			_algorithm = EncryptionAlgorithm.Rc2;

			try {
				string rightText = text.Substring(0, 12);
				string leftText = text.Substring(12);
				byte[] btmp;

				btmp = System.Convert.FromBase64String(rightText);

				StringDecryptor decrypt = new StringDecryptor(_algorithm, btmp);

				string decoded = decrypt.Decrypt(leftText, PrivateKey);
				// Removes only the one trailing newline that Encrypt's WriteLine adds and keeps
				// all other whitespace, unlike EncDec.decodeString.
				if(decoded.EndsWith(Environment.NewLine))
					decoded = decoded.Substring(0, decoded.Length - Environment.NewLine.Length);
				return decoded;

			} catch (System.Exception _ex)
			{

				// Bad base64, a rejected key or bad padding all end here: the method shows a
				// dialog when interactive and returns an empty string.
				if (Environment.UserInteractive) System.Windows.Forms.MessageBox.Show(_ex.Message,
					"Decode Failed",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);

				return string.Empty;
			}
		}
	}
}

namespace SymmetricDecryption
{
	/// <summary>
	/// Builds the decrypting transform for the chosen algorithm from a text key and an optional IV.
	/// </summary>
	internal sealed class SymmetricDecryptor {
		private ICryptoTransform CreateDecryptor()
		{
			// The key is applied only when it is nonempty; otherwise the provider keeps a key it
			// generated itself.
			bool _block = false;

			if(key.Length != 0)
				_block = true;

			// ASCII gives one byte per character, so a 16-character key is 128 bits; a provider
			// throws when given a length its algorithm rejects.
			byte[] keyBytes = System.Text.Encoding.ASCII.GetBytes(key);

			// Mode is not set here, so the framework default of CBC applies, which matches the
			// encryptor.
			switch(alg) {
				case EncryptionAlgorithm.DES:
					DES des = new DESCryptoServiceProvider();

					if(_block) des.Key = keyBytes;
					if(blocking) des.IV = base64;

					return des.CreateDecryptor();
				case EncryptionAlgorithm.Rc2:
					RC2 rc2 = new RC2CryptoServiceProvider();

					if(_block) rc2.Key = keyBytes;
					if(blocking) rc2.IV = base64;

					return rc2.CreateDecryptor();
				case EncryptionAlgorithm.Rijndael:
					Rijndael rijndael = new RijndaelManaged();

					if(_block) rijndael.Key = keyBytes;
					if(blocking) rijndael.IV = base64;

					return rijndael.CreateDecryptor();
				case EncryptionAlgorithm.TripleDes:
					TripleDES tripledes = new TripleDESCryptoServiceProvider();

					if(_block) tripledes.Key = keyBytes;
					if(blocking) tripledes.IV = base64;

					return tripledes.CreateDecryptor();
				default:
					throw new CryptographicException("Invalid Hash Algorithm : " + alg.ToString() + " was specified.");
			}
		}
		private string key;
		private EncryptionAlgorithm alg;
		/// <summary>
		/// Holds the IV, which is applied only when blocking is true.
		/// </summary>
		private byte[] base64;
		private bool blocking;

		public SymmetricDecryptor(EncryptionAlgorithm _algorithm)
		{
			key = "";
			blocking = false;
			alg = _algorithm;
		}
		/// <summary>
		/// This constructor is the only path that sets blocking, which makes CreateDecryptor apply
		/// the given IV.
		/// </summary>
		public SymmetricDecryptor(EncryptionAlgorithm _algorithm, byte[] iv)
		{
			key = "";
			blocking = false;
			alg = _algorithm;
			base64 = iv;
			blocking = true;
		}

		#region Properties

		public EncryptionAlgorithm Algorithm
		{
			get { return(this.alg);	}
			set { alg = value; }
		}

		public void SetKey(string value)
		{
			key = value;
		}
		#endregion Properties

		internal ICryptoTransform GetTransform()
		{
			return CreateDecryptor();
		}
	}
}

namespace StringDecryption
{
	internal sealed class StringDecryptor {
		private EncryptionAlgorithm alg;
		private byte[] iv;

		public StringDecryptor(EncryptionAlgorithm _algorithm)
		{
			alg = _algorithm;
		}
		public StringDecryptor(EncryptionAlgorithm _algorithm, byte[] _iv)
		{
			alg = _algorithm;
			iv = _iv;
		}

		public string Decrypt(string Value, string key)
		{
			SymmetricDecryptor decryptor;
			MemoryStream memstore;
			CryptoStream cryptostream;
			StreamReader streamR;
			string returntext;
			byte[] outBuf;

			// Each call builds a fresh SymmetricDecryptor from this instance's IV and the key
			// passed in.
			decryptor = new SymmetricDecryptor(alg, iv);
			decryptor.SetKey(key);

			// The value is trimmed first, then base64-decoded into the ciphertext bytes.
			outBuf = System.Convert.FromBase64String(Value.Trim());

			memstore = new MemoryStream(outBuf);

			cryptostream = new CryptoStream(memstore, decryptor.GetTransform(), CryptoStreamMode.Read);
			streamR = new StreamReader(cryptostream);

			// ReadToEnd pulls every byte through the transform, which strips the padding, and
			// decodes the result as text.
			returntext = streamR.ReadToEnd();

			streamR.Close();
			cryptostream.Close();
			memstore.Close();

			return(returntext);
		}
	}
}

namespace StringEncryption
{
	internal sealed class StringEncryptor {
		private SymmetricEncryptor encryptor;

		public byte[] iv;

		public StringEncryptor(EncryptionAlgorithm vencryptor, string vkey)
		{
			encryptor = new SymmetricEncryptor(vencryptor, vkey);
		}

		public SymmetricEncryptor Encryptor
		{
			get { return(this.encryptor); }
			set { encryptor = value; }
		}

		public string Encrypt(string text)
		{
			MemoryStream memstore = new MemoryStream();
			// CreateEncryptor fills encryptor.iv, so it must run before that value is copied
			// below.
			CryptoStream cryptostream = new CryptoStream(memstore, encryptor.CreateEncryptor(), CryptoStreamMode.Write);
			StreamWriter streamW = new StreamWriter(cryptostream);

			streamW.WriteLine(text);
			// Closing the writer flushes and closes the CryptoStream, which writes the final
			// padded block; ToArray still works on the closed MemoryStream.
			streamW.Close();
			cryptostream.Close();

			// Only the first Encrypt copies the IV; later calls keep the value already held.
			if(iv == null)
				iv = encryptor.iv;

			byte[] outBuf = memstore.ToArray();
			memstore.Close();

			string outText = System.Convert.ToBase64String(outBuf);

			return outText;
		}
	}
}

namespace SymmetricEncryption
{
	internal sealed class SymmetricEncryptor {
		private bool Secured;
		private EncryptionAlgorithm RemoteAlgorithm;
		private string key;

		public byte[] iv;

		public SymmetricEncryptor(EncryptionAlgorithm vencryptor, string vkey)
		{
			Secured = false;
			key = "";

			// Secured records whether a key was given; with an empty key, the provider's generated
			// key is used.
			if(vkey.Length == 0) {
				Secured = false;
			} else {
				Secured = true;
			}

			key = vkey;
			RemoteAlgorithm = vencryptor;
		}

		public EncryptionAlgorithm Algorithm
		{
			get { return(this.RemoteAlgorithm); }
			set { RemoteAlgorithm = value; }
		}

		public ICryptoTransform CreateEncryptor()
		{
			byte[] myPassword = System.Text.Encoding.ASCII.GetBytes(key);

			switch(RemoteAlgorithm) {
				case EncryptionAlgorithm.DES:
					DES des = new DESCryptoServiceProvider();
					// CBC is set explicitly here; it is also the default that SymmetricDecryptor
					// falls back on.
					des.Mode = CipherMode.CBC;
					if(Secured) des.Key = myPassword;

					// Reading IV makes the provider generate a random one, which is kept in iv so
					// the caller can prepend it.
					iv = des.IV;
					return des.CreateEncryptor();
				case EncryptionAlgorithm.Rc2:
					RC2 rc2 = new RC2CryptoServiceProvider();
					rc2.Mode = CipherMode.CBC;
					if(Secured) rc2.Key = myPassword;

					iv = rc2.IV;
					return rc2.CreateEncryptor();
				case EncryptionAlgorithm.Rijndael:
					Rijndael rijndael = new RijndaelManaged();
					rijndael.Mode = CipherMode.CBC;
					if(Secured) rijndael.Key = myPassword;

					iv = rijndael.IV;
					return rijndael.CreateEncryptor();
				case EncryptionAlgorithm.TripleDes:
					TripleDES tripledes = new TripleDESCryptoServiceProvider();
					tripledes.Mode = CipherMode.CBC;
					if (Secured) tripledes.Key = myPassword;

					iv = tripledes.IV;
					return tripledes.CreateEncryptor();
				default:
					throw new CryptographicException("Invalid Hash Algorithm : " + RemoteAlgorithm.ToString() + " was specified.");
			}
		}

		/// <summary>
		/// keySize is in bits, and a throwaway provider of the chosen algorithm gives the answer.
		/// </summary>
		public static bool IsValidKeySize(EncryptionAlgorithm vencryptor, int keySize)
		{
			switch(vencryptor) {
				case EncryptionAlgorithm.DES:
					DES des = new DESCryptoServiceProvider();
					return des.ValidKeySize(keySize);
				case EncryptionAlgorithm.Rc2:
					RC2 rc2 = new RC2CryptoServiceProvider();
					return rc2.ValidKeySize(keySize);
				case EncryptionAlgorithm.Rijndael:
					Rijndael rijndael = new RijndaelManaged();
					return rijndael.ValidKeySize(keySize);
				case EncryptionAlgorithm.TripleDes:
					TripleDES tripledes = new TripleDESCryptoServiceProvider();
					return tripledes.ValidKeySize(keySize);
				default:
					throw new CryptographicException("Invalid Hash Algorithm : " + vencryptor.ToString() + " was specified.");
			}
		}
	}
}
