// Stand-in for iText 7's kernel (iText.Kernel.Pdf: PdfReader, PdfWriter, WriterProperties, PdfDocument;
// iText.Kernel.Utils: PdfMerger), which NuGet does not serve here. Only the members that 001's
// Merge2Word.HtmlMerge.cs (EncryptPdf, MergePdfs) calls; the work is handed on to PDFsharp 6.2.4.
// A document opened with a reader and a writer is the reader's file saved to the writer's path (with the
// writer's encryption); one opened with a writer alone starts empty and takes the pages merged into it.
using System;
using System.Text;
using Sharp = PdfSharp.Pdf;
using SharpIO = PdfSharp.Pdf.IO;

namespace iText.Kernel.Pdf
{
    public partial class PdfReader
    {
        public PdfReader(string filename) { Path = filename; }
        internal string Path { get; private set; }
    }

    public partial class WriterProperties
    {
        internal string UserPassword, OwnerPassword;
        internal int Permissions;

        /// <summary>
        /// Encrypts the written file with these passwords. The permissions are the PDF standard's
        /// access bits (4 print, 8 modify, 16 copy, 32 annotate, 256 fill forms, 1024 assemble,
        /// 2048 full-quality print); PDFsharp picks the encryption method itself.
        /// </summary>
        public WriterProperties SetStandardEncryption(byte[] userPassword, byte[] ownerPassword, int permissions, int encryptionAlgorithm)
        {
            UserPassword = userPassword == null ? null : Encoding.ASCII.GetString(userPassword);
            OwnerPassword = ownerPassword == null ? null : Encoding.ASCII.GetString(ownerPassword);
            Permissions = permissions;
            return this;
        }
    }

    public partial class PdfWriter
    {
        public PdfWriter(string filename) : this(filename, new WriterProperties()) { }
        public PdfWriter(string filename, WriterProperties properties)
        {
            Path = filename;
            Properties = properties;
        }

        internal string Path { get; private set; }
        internal WriterProperties Properties { get; private set; }
    }

    public partial class PdfDocument
    {
        readonly PdfWriter writer;
        internal Sharp.PdfDocument Inner { get; private set; }

        /// <summary>Read only: its pages can be merged into another document.</summary>
        public PdfDocument(PdfReader reader)
        {
            Inner = SharpIO.PdfReader.Open(reader.Path, SharpIO.PdfDocumentOpenMode.Import);
        }

        /// <summary>The reader's document, written to the writer's file on Close.</summary>
        public PdfDocument(PdfReader reader, PdfWriter writer)
        {
            Inner = SharpIO.PdfReader.Open(reader.Path, SharpIO.PdfDocumentOpenMode.Modify);
            this.writer = writer;
        }

        /// <summary>A new, empty document, written to the writer's file on Close.</summary>
        public PdfDocument(PdfWriter writer)
        {
            Inner = new Sharp.PdfDocument();
            this.writer = writer;
        }

        public int GetNumberOfPages() { return Inner.PageCount; }

        public void Close()
        {
            if (writer != null)
            {
                WriterProperties p = writer.Properties;
                if (p.UserPassword != null || p.OwnerPassword != null)
                {
                    var security = Inner.SecuritySettings;
                    security.UserPassword = p.UserPassword;
                    security.OwnerPassword = p.OwnerPassword;
                    security.PermitPrint = (p.Permissions & 4) != 0;
                    security.PermitModifyDocument = (p.Permissions & 8) != 0;
                    security.PermitExtractContent = (p.Permissions & 16) != 0;
                    security.PermitAnnotations = (p.Permissions & 32) != 0;
                    security.PermitFormsFill = (p.Permissions & 256) != 0;
                    security.PermitAssembleDocument = (p.Permissions & 1024) != 0;
                    security.PermitFullQualityPrint = (p.Permissions & 2048) != 0;
                }
                Inner.Save(writer.Path);
            }
            Inner.Dispose();
        }
    }
}

namespace iText.Kernel.Utils
{
    public partial class PdfMerger
    {
        readonly iText.Kernel.Pdf.PdfDocument target;

        public PdfMerger(iText.Kernel.Pdf.PdfDocument pdfDocument) { target = pdfDocument; }

        /// <summary>Appends pages fromPage..toPage (1-based) of the source to the target document.</summary>
        public PdfMerger Merge(iText.Kernel.Pdf.PdfDocument from, int fromPage, int toPage)
        {
            for (int i = fromPage; i <= toPage; i++)
                target.Inner.AddPage(from.Inner.Pages[i - 1]);
            return this;
        }
    }
}
