// The missing part of PrinoLio_RegistrationData: Save (PrinoLio_RegistrationData.cs) reads an existing file back
// before it writes it, and ACTODAY.RETURN_VALUE, the result codes of that read.
using System.IO;
using System.Xml;

namespace IxviVex
{
    partial class PrinoLio_RegistrationData
    {
        bool doesDbFileExist()
        {
            return !string.IsNullOrEmpty(filename) && File.Exists(filename);
        }

        int LoadXmlDocument(out XmlDocument xDoc, out XmlNode xE)
        {
            xDoc = new XmlDocument();
            xDoc.Load(filename);
            xE = xDoc.SelectSingleNode("PrinoLio_RegistrationData");
            return xE == null ? ACTODAY.RETURN_VALUE.ELMNT_NOT_FOUND : ACTODAY.RETURN_VALUE.OK;
        }
    }

    static class ACTODAY
    {
        internal static class RETURN_VALUE
        {
            public const int OK = 0;
            public const int ELMNT_NOT_FOUND = 1;
        }
    }
}
