// HashGenerator: the machine code of the licence store (the class is missing; written from its caller
// LicenseStore.LicenseFile, which compares it with the code in the store's token and shows it to the user to quote):
// a hash of this computer's name and the install drive, in hexadecimal.
using System;
using System.Security.Cryptography;
using System.Text;

namespace C8L6ndJyPaMRb3C3Gs
{
    class HashGenerator
    {
        public string Xh95QcTRYs(string drive)
        {
            using (var sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + (drive ?? "").ToUpperInvariant()));
                return BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
        }
    }
}
