// The missing constructor of the decryption transform builder (RC2Cipher.cs), which Decryptor.Decrypt calls
// with the algorithm and the initialisation vector.
namespace CipherTransforms
{
    internal sealed partial class TransformBuilder
    {
        public TransformBuilder(IxviVex.EncryptionAlgorithm algorithm, byte[] iv)
        {
            _Algorithm = algorithm;
            _iv = iv;
            _ivSet = iv != null;
        }
    }
}
