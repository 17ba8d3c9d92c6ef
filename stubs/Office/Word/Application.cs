// Stand-in for Word (Microsoft.Office.Interop.Word): the application, its documents and windows.
// There is no Word program here: `new Application()` is the whole of it (no window is shown; Visible and
// WindowState are kept only). A document opens as the text of its file and saves as text, HTML or PDF (Render.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public partial class _Application
    {
        internal readonly List<_Document> open = new List<_Document>();
        internal _Document active;
        internal string Clipboard;

        internal _Application()
        {
            Documents = new Documents(this);
            Options = new Options();
        }

        public _Application Application { get { return this; } }
        public Documents Documents { get; private set; }
        public Options Options { get; private set; }
        public bool Visible { get; set; }
        public WdAlertLevel DisplayAlerts { get; set; }
        public WdWindowState WindowState { get; set; }

        public Window ActiveWindow { get { return Active.ActiveWindow; } }
        public Selection Selection { get { return Active.Selection; } }

        _Document Active
        {
            get
            {
                if (active == null) throw new System.Runtime.InteropServices.COMException("This command is not available because no document is open.");
                return active;
            }
        }

        /// <summary>Closes every open document (saving them when SaveChanges says so).</summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (_Document d in open.ToArray()) d.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }
    }

    public partial class Application : _Application
    {
        public Application() { }
    }

    public partial class Documents
    {
        readonly _Application app;
        internal Documents(_Application app) { this.app = app; }

        public int Count { get { return app.open.Count; } }

        /// <summary>Opens the file as a document holding its text.</summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = Path.GetFullPath((string)FileName);
            if (!File.Exists(path)) throw new System.Runtime.InteropServices.COMException("Sorry, we couldn't find your file: " + path);
            return Opened(new Document(app, path, File.ReadAllText(path)));
        }

        /// <summary>A new document: the text of Template when it names a file, else empty.</summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            string template = Template as string;
            string text = !string.IsNullOrEmpty(template) && File.Exists(template) ? File.ReadAllText(template) : "";
            return Opened(new Document(app, null, text));
        }

        Document Opened(Document d)
        {
            app.open.Add(d);
            app.active = d;
            return d;
        }
    }

    public partial class Window
    {
        internal Window(_Document document) { Selection = document.Selection; }
        public Selection Selection { get; private set; }
    }

    public partial class Options
    {
        readonly Dictionary<WdDefaultFilePath, string> paths = new Dictionary<WdDefaultFilePath, string>();

        public string this[WdDefaultFilePath Path]
        {
            get { string p; return paths.TryGetValue(Path, out p) ? p : ""; }
            set { paths[Path] = value; }
        }

        public Options DefaultFilePath { get { return this; } }
    }

    public partial class WebOptions
    {
        public bool AllowPNG { get; set; }
        public string FolderSuffix { get; set; } = "_files";
    }

    public partial class _Document
    {
        internal readonly Story Body;
        readonly Dictionary<string, Story> headersFooters = new Dictionary<string, Story>();
        string path;
        static int untitled;

        internal _Document(_Application app, string path, string text)
        {
            Application = app;
            this.path = path;
            Name = path == null ? "Document" + (++untitled) : System.IO.Path.GetFileName(path);
            Body = new Story(this, text);
            Selection = new Selection(Body);
            ActiveWindow = new Window(this);
        }

        internal _Application Application { get; private set; }
        public string Name { get; private set; }
        public Window ActiveWindow { get; private set; }
        internal Selection Selection { get; private set; }
        public Variables Variables { get; } = new Variables();
        public WebOptions WebOptions { get; } = new WebOptions();

        public Range Content { get { return new Range(Body, 0, Body.Length); } }
        public Range Range(ref object Start, ref object End)
        {
            int s = Start is int ? (int)Start : 0;
            return new Range(Body, s, End is int ? (int)End : Body.Length);
        }

        public Fields Fields { get { return new Fields(Body, 0, Body.Length); } }
        public Tables Tables { get { return new Tables(Body, 0, Body.Length); } }
        public InlineShapes InlineShapes { get { return new InlineShapes(Body, 0, Body.Length); } }
        public Shapes Shapes { get { return new Shapes(Body); } }
        public FormFields FormFields { get { return new FormFields(Body); } }
        public ContentControls ContentControls { get { return new ContentControls(Body); } }
        public Sections Sections { get { return new Sections(this); } }

        /// <summary>The header or footer story: empty here, as the text form has none.</summary>
        internal Story HeaderFooter(string key)
        {
            Story s;
            if (!headersFooters.TryGetValue(key, out s)) headersFooters[key] = s = new Story(this, "");
            return s;
        }

        /// <summary>
        /// Writes the document: FileFormat wdFormatPDF (or a .pdf name) as a PDF, wdFormatHTML (or .htm/.html)
        /// as HTML with its pictures in a "name" + WebOptions.FolderSuffix folder, anything else as its text.
        /// </summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            string file = System.IO.Path.GetFullPath((string)FileName);
            string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
            WdSaveFormat format = FileFormat is WdSaveFormat ? (WdSaveFormat)FileFormat
                : ext == ".pdf" ? WdSaveFormat.wdFormatPDF
                : ext == ".htm" || ext == ".html" ? WdSaveFormat.wdFormatHTML : WdSaveFormat.wdFormatDocumentDefault;
            if (format == WdSaveFormat.wdFormatPDF) Render.Pdf(this, file);
            else if (format == WdSaveFormat.wdFormatHTML) Render.Html(this, file);
            else
            {
                File.WriteAllText(file, Body.Text);
                path = file;
                Name = System.IO.Path.GetFileName(file);
            }
        }

        /// <summary>Closes the document; it is saved first when SaveChanges is true or wdSaveChanges.</summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            bool save = SaveChanges is bool ? (bool)SaveChanges
                : SaveChanges is WdSaveOptions && (WdSaveOptions)SaveChanges == WdSaveOptions.wdSaveChanges;
            if (save && path != null) File.WriteAllText(path, Body.Text);
            Application.open.Remove(this);
            if (Application.active == this) Application.active = Application.open.Count > 0 ? Application.open[Application.open.Count - 1] : null;
        }
    }

    public partial class Document : _Document
    {
        internal Document(_Application app, string path, string text) : base(app, path, text) { }
    }

    public partial class Sections : IEnumerable
    {
        readonly List<Section> items;
        internal Sections(_Document document) { items = new List<Section> { new Section(document) }; }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>The one section of a text document.</summary>
    public partial class Section
    {
        internal Section(_Document document)
        {
            Headers = new HeadersFooters(document, "H");
            Footers = new HeadersFooters(document, "F");
        }

        public HeadersFooters Headers { get; private set; }
        public HeadersFooters Footers { get; private set; }
    }

    public partial class HeadersFooters
    {
        readonly _Document document;
        readonly string kind;
        internal HeadersFooters(_Document document, string kind) { this.document = document; this.kind = kind; }

        public HeaderFooter this[WdHeaderFooterIndex Index] { get { return new HeaderFooter(document.HeaderFooter(kind + (int)Index)); } }
    }

    public partial class HeaderFooter
    {
        readonly Story story;
        internal HeaderFooter(Story story) { this.story = story; }
        public Range Range { get { return new Range(story, 0, story.Length); } }
    }
}
