/*
 * Holds a user's registration details and saves them as XML at the path in filename. Save either
 * builds a new document with a PrinoLio_RegistrationData root or loads the existing one. It then
 * adds one child element per property through ActClass_XML.addElement. Next it creates the target
 * folder when it is absent. Finally it writes the whole document text over the file. filename must
 * hold a valid path before Save is called, since FileInfo rejects null or empty paths.
 */
using IxviVex;
using Act.Framework;

using System.Xml;
using System.IO;

namespace IxviVex
{
    partial class PrinoLio_RegistrationData
    {
        public string Company { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Country { get; set; }
        public string Industry { get; set; }
        public string ConsultantEmail { get; set; }
        string filename;

        public void Save()
        {
            XmlDocument xDoc;
            XmlNode xE;
            // With no file yet, a fresh document is built with a single PrinoLio_RegistrationData
            // root.
            if (!doesDbFileExist())
            {
                xDoc = new XmlDocument();
                xE = xDoc.CreateElement("PrinoLio_RegistrationData");
                xDoc.AppendChild(xE);
            }
            else
            {
                // LoadXmlDocument reports its outcome through the return code. Only
                // ELMNT_NOT_FOUND leads to a new root being created and appended here.
                int rsp = LoadXmlDocument(out xDoc, out xE);
                if (rsp == ACTODAY.RETURN_VALUE.ELMNT_NOT_FOUND)
                {
                    xE = xDoc.CreateElement("PrinoLio_RegistrationData");
                    xDoc.AppendChild(xE);
                }
            }

            // Properties are added in this fixed sequence, from Company through ConsultantEmail.
            ActClass_XML.addElement(ref xDoc, ref xE, "Company", Company);
            ActClass_XML.addElement(ref xDoc, ref xE, "FirstName", FirstName);
            ActClass_XML.addElement(ref xDoc, ref xE, "LastName", LastName);
            ActClass_XML.addElement(ref xDoc, ref xE, "Email", Email);
            ActClass_XML.addElement(ref xDoc, ref xE, "Phone", Phone);
            ActClass_XML.addElement(ref xDoc, ref xE, "Country", Country);
            ActClass_XML.addElement(ref xDoc, ref xE, "Industry", Industry);
            ActClass_XML.addElement(ref xDoc, ref xE, "ConsultantEmail", ConsultantEmail);

            FileInfo f = new FileInfo(filename);

            // CreateDirectory also creates any missing parent folders, so a deep path works on
            // first save.
            if (!Directory.Exists(f.DirectoryName))
            {
                Directory.CreateDirectory(f.DirectoryName);
            }

            // WriteAllText replaces the whole file, and OuterXml writes the document without
            // indentation.
            File.WriteAllText(filename, xDoc.OuterXml);
        }
    }
}
