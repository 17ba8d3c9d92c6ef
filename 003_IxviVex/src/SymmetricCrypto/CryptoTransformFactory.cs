/*
 * Builds CBC-mode encryptors for one of four symmetric algorithms chosen by an enum, using an
 * ASCII string as the key. The constructor records whether a key was given. CreateTransform then
 * creates the cipher, applies that key only when one exists, and stores the cipher's IV in
 * InitVector, so InitVector is meaningful only after that call. IsValidKeySize asks a new instance
 * of the chosen algorithm whether a size in bits is allowed.
 */
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace SymmetricCrypto
{
	#region EncryptDecryptHelper
	sealed class CryptoTransformFactory
	{
		#region Data

		private bool hasKey = false;
		private IxviVex.EncryptionAlgorithm algorithm;
		private string key = "";
		public byte[] InitVector;

		#endregion Data

		// Constructors used

		#region Constructors
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CryptoTransformFactory(IxviVex.EncryptionAlgorithm algId, string key)
		{
			// An empty key sets hasKey false, so CreateTransform keeps the provider's own randomly
			// generated key instead of assigning one.
			var noKey = key.Length == 0;
			if (noKey)
			{
				hasKey = false;
			}
			else
			{
				hasKey = true;
			}
			this.key = key;
			algorithm = algId;
		}
		#endregion Constructors

		// Properties used

		#region Properties
		public IxviVex.EncryptionAlgorithm Algorithm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var tmp = algorithm;
				return tmp;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				algorithm = value;
			}
		}
		#endregion Properties

		// Methods used

		#region Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICryptoTransform CreateTransform()
		{
			// Each ASCII character becomes one byte, so an 8-character key gives 8 bytes (64
			// bits), a size DES accepts; a length the algorithm rejects makes the Key setter
			// throw.
			byte[] bin = System.Text.Encoding.ASCII.GetBytes(key);
			switch (algorithm)
			{
				case IxviVex.EncryptionAlgorithm.DES:
					DES objDES = new DESCryptoServiceProvider();
					objDES.Mode = CipherMode.CBC;
					if (hasKey)
					{
						objDES.Key = bin;
					}
					// The IV is read from the same instance that creates the encryptor, so
					// InitVector matches the IV the encryptor uses and is needed for decryption.
					InitVector = objDES.IV;
					return objDES.CreateEncryptor();
				case IxviVex.EncryptionAlgorithm.Rc2:
					RC2 objRc2 = new RC2CryptoServiceProvider();
					objRc2.Mode = CipherMode.CBC;
					if (hasKey)
					{
						objRc2.Key = bin;
					}
					InitVector = objRc2.IV;
					return objRc2.CreateEncryptor();
				case IxviVex.EncryptionAlgorithm.Rijndael:
					Rijndael r = new RijndaelManaged();
					r.Mode = CipherMode.CBC;
					if (hasKey)
					{
						r.Key = bin;
					}
					InitVector = r.IV;
					return r.CreateEncryptor();
				case IxviVex.EncryptionAlgorithm.TripleDes:
					TripleDES s1 = new TripleDESCryptoServiceProvider();
					s1.Mode = CipherMode.CBC;
					if (hasKey)
					{
						s1.Key = bin;
					}
					InitVector = s1.IV;
					return s1.CreateEncryptor();
				default:
					// Any enum value outside the four handled cases ends here.
					throw new CryptographicException("Unknown algorithm: " + algorithm.ToString() + ".");
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsValidKeySize(IxviVex.EncryptionAlgorithm ea, int s)
		{
			switch (ea)
			{
				case IxviVex.EncryptionAlgorithm.DES:
					DES cipherDes = new DESCryptoServiceProvider();
					// The size is in bits, so a 16-character key is checked here as 128.
					return cipherDes.ValidKeySize(s);
				case IxviVex.EncryptionAlgorithm.Rc2:
					RC2 cipherRc2 = new RC2CryptoServiceProvider();
					return cipherRc2.ValidKeySize(s);
				case IxviVex.EncryptionAlgorithm.Rijndael:
					Rijndael cipherRijndael = new RijndaelManaged();
					return cipherRijndael.ValidKeySize(s);
				case IxviVex.EncryptionAlgorithm.TripleDes:
					TripleDES cipherTripleDes = new TripleDESCryptoServiceProvider();
					return cipherTripleDes.ValidKeySize(s);
				default:
					throw new CryptographicException("Unknown algorithm: " + ea.ToString() + ".");
			}
		}
		#endregion Methods
	}
	#endregion EncryptDecryptHelper
}
