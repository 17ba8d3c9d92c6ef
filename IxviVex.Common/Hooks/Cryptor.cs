// Cryptor: the decryptor of the hooks library's encrypted literals (missing; called by Hooks/AssemblyInfo.ProductDescription).
// Like the other hidden-string accessors (stubs/HiddenStrings) it decodes nothing: the text is handed back unchanged.
namespace IxviVex
{
    public static class Cryptor
    {
        public static string Decrypt(string text) { return text; }
    }
}
