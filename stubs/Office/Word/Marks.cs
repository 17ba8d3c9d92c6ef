// Stand-in for Word (Microsoft.Office.Interop.Word): the objects that are { } marks in a document's text
// (fields, form fields, pictures, OLE objects, floating shapes, content controls, hyperlinks; see Story.cs).
// Each object keeps a range over its mark, so it stays itself while other text changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>Base of the objects that are a mark: the live range over it and its parsed form.</summary>
    public abstract partial class MarkObject
    {
        internal readonly Range mark;
        internal MarkObject(Mark m) { mark = new Range(m.Story, m.Start, m.End); }
        internal Mark Parsed { get { return Mark.At(mark.story, mark.start); } }
        internal Story Story { get { return mark.story; } }
    }

    public partial class Fields : IEnumerable
    {
        readonly Story story;
        readonly List<Field> items;

        internal Fields(Story story, int s, int e)
        {
            this.story = story;
            items = story.Marks(s, e).Where(m => m.IsField).Select(m => new Field(m)).ToList();
        }

        public int Count { get { return items.Count; } }
        public Field this[int index] { get { if (index < 1 || index > items.Count) throw Story.NotThere(); return items[index - 1]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        static readonly Dictionary<WdFieldType, string> Keywords = new Dictionary<WdFieldType, string>
        {
            { WdFieldType.wdFieldEmpty, "" }, { WdFieldType.wdFieldDocVariable, "DOCVARIABLE " },
            { WdFieldType.wdFieldFormTextInput, "FORMTEXT " }, { WdFieldType.wdFieldFormCheckBox, "FORMCHECKBOX " },
        };

        /// <summary>Puts the field { KEYWORD text } in place of the range.</summary>
        public Field Add(Range Range, ref object Type, ref object Text, ref object PreserveFormatting)
        {
            string keyword = Type is WdFieldType ? Keywords[(WdFieldType)Type] : "";
            int at = Range.Start;
            story.Replace(at, Range.End, "{ " + keyword + Convert.ToString(Text, CultureInfo.InvariantCulture) + " }", null, false);
            return new Field(Mark.At(story, at));
        }
    }

    public partial class Field : MarkObject
    {
        internal Field(Mark m) : base(m) { }

        /// <summary>The field code: the text between '{' and '|' (or '}').</summary>
        public Range Code { get { Mark m = Parsed; return new Range(Story, m.Start + 1, m.CodeEnd); } }

        /// <summary>The field result: the text after '|', or the empty spot before '}' when there is none.</summary>
        public Range Result { get { Mark m = Parsed; return new Range(Story, m.Separator >= 0 ? m.Separator + 1 : m.End - 1, m.End - 1); } }

        internal WdFieldType Type
        {
            get
            {
                switch (Parsed.Keyword)
                {
                    case "DOCVARIABLE": return WdFieldType.wdFieldDocVariable;
                    case "FORMTEXT": return WdFieldType.wdFieldFormTextInput;
                    case "FORMCHECKBOX": return WdFieldType.wdFieldFormCheckBox;
                    default: return WdFieldType.wdFieldEmpty;
                }
            }
        }

        public void Select() { mark.Select(); }
        public void Delete() { Story.Replace(mark.start, mark.end, "", mark, false); }
    }

    public partial class FormFields : IEnumerable
    {
        readonly List<FormField> items;
        internal FormFields(Story story) { items = story.Marks(0, story.Length).Where(m => m.Keyword.StartsWith("FORM")).Select(m => new FormField(m)).ToList(); }

        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>A legacy form field: { FORMTEXT name | text } or { FORMCHECKBOX name \checked }.</summary>
    public partial class FormField : MarkObject
    {
        internal FormField(Mark m) : base(m) { }

        public string Name { get { return Parsed.Word(1); } }
        public WdFieldType Type { get { return new Field(Parsed).Type; } }
        public Range Range { get { return new Range(Story, mark.start, mark.end); } }
        public CheckBox CheckBox { get { return new CheckBox(this); } }

        public string Result
        {
            get { return Parsed.Result ?? ""; }
            set { Parsed.Rewrite(value ?? ""); }
        }
    }

    public partial class CheckBox
    {
        readonly MarkObject owner;
        internal CheckBox(MarkObject owner) { this.owner = owner; }

        public bool Value
        {
            get { return owner.Parsed.Switch("checked") != null; }
            set { Check(owner, value); }
        }

        internal static void Check(MarkObject owner, bool value)
        {
            Mark m = owner.Parsed;
            if (value) m.Switches["checked"] = ""; else m.Switches.Remove("checked");
            m.Rewrite(m.Result);
        }
    }

    public partial class Bookmarks : IEnumerable
    {
        readonly List<Bookmark> items;
        internal Bookmarks(List<Bookmark> items) { this.items = items; }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public partial class Bookmark
    {
        internal Bookmark(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public partial class InlineShapes : IEnumerable
    {
        readonly Story story;
        readonly List<InlineShape> items;

        internal InlineShapes(Story story, int s, int e)
        {
            this.story = story;
            items = story.Marks(s, e).Where(m => m.Keyword == "INCLUDEPICTURE" || m.Keyword == "EMBED").Select(m => new InlineShape(m)).ToList();
        }

        public int Count { get { return items.Count; } }
        public InlineShape this[int index] { get { if (index < 1 || index > items.Count) throw Story.NotThere(); return items[index - 1]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        /// <summary>Puts { INCLUDEPICTURE "file" } at the range (or at the selection when it is missing).</summary>
        public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            Range at = Range as Range ?? story.Document.Selection;
            int p = at.Start;
            story.Replace(p, at.End, "{ INCLUDEPICTURE " + Mark.Quote(FileName) + " }", null, false);
            return new InlineShape(Mark.At(story, p));
        }
    }

    /// <summary>An inline picture { INCLUDEPICTURE "file" \alt "text" \w 100 \h 50 } or OLE object { EMBED Class }.</summary>
    public partial class InlineShape : MarkObject
    {
        internal InlineShape(Mark m) : base(m) { }

        public WdInlineShapeType Type { get { return Parsed.Keyword == "EMBED" ? WdInlineShapeType.wdInlineShapeEmbeddedOLEObject : WdInlineShapeType.wdInlineShapePicture; } }
        public OLEFormat OLEFormat { get { Mark m = Parsed; return m.Keyword == "EMBED" ? new OLEFormat(m.Word(1)) : null; } }
        public Range Range { get { return new Range(Story, mark.start, mark.end); } }
        public object Parent { get { return Story.Document; } }
        public Microsoft.Office.Core.MsoTriState LockAspectRatio { get; set; }

        public string AlternativeText
        {
            get { return Parsed.Switch("alt") ?? ""; }
            set { Set("alt", value); }
        }

        public float Width
        {
            get { return Number(Parsed.Switch("w")); }
            set { Set("w", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public float Height
        {
            get { return Number(Parsed.Switch("h")); }
            set { Set("h", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public void Delete() { Story.Replace(mark.start, mark.end, "", mark, false); }

        internal static float Number(string s)
        {
            float f;
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
        }

        void Set(string name, string value)
        {
            Mark m = Parsed;
            m.Switches[name] = value ?? "";
            m.Rewrite(m.Result);
        }
    }

    /// <summary>An OLE object's class; its server object cannot be had here.</summary>
    public partial class OLEFormat
    {
        internal OLEFormat(string classType) { ClassType = classType; }
        public string ClassType { get; private set; }
        public dynamic Object { get { return null; } }
    }

    public partial class Shapes : IEnumerable
    {
        readonly Story story;
        readonly List<Shape> items;

        internal Shapes(Story story)
        {
            this.story = story;
            items = story.Marks(0, story.Length).Where(m => m.Keyword == "SHAPE").Select(m => new Shape(m)).ToList();
        }

        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        /// <summary>Puts { SHAPE "file" } at the start of the anchor range (or of the document).</summary>
        public Shape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Left, ref object Top, ref object Width, ref object Height, ref object Anchor)
        {
            int p = Anchor is Range ? ((Range)Anchor).Start : 0;
            story.Replace(p, p, "{ SHAPE " + Mark.Quote(FileName) + " }", null, false);
            return new Shape(Mark.At(story, p));
        }
    }

    /// <summary>A floating picture { SHAPE "file" \alt "text" }; its layout settings are kept on the object only.</summary>
    public partial class Shape : MarkObject
    {
        internal Shape(Mark m) : base(m) { }

        public string AlternativeText { get { return Parsed.Switch("alt") ?? ""; } }
        public Microsoft.Office.Core.MsoShapeType Type { get { return Microsoft.Office.Core.MsoShapeType.msoPicture; } }
        public Range Anchor { get { return new Range(Story, mark.start, mark.end); } }
        public void Select(ref object Replace) { mark.Select(); }

        public WdRelativeHorizontalSize RelativeHorizontalSize { get; set; }
        public WdRelativeVerticalSize RelativeVerticalSize { get; set; }
        public WdRelativeHorizontalPosition RelativeHorizontalPosition { get; set; }
        public WdRelativeVerticalPosition RelativeVerticalPosition { get; set; }
        public float HeightRelative { get; set; }
        public float WidthRelative { get; set; }
        public float TopRelative { get; set; }
        public float LeftRelative { get; set; }
        public Microsoft.Office.Core.MsoTriState LockAspectRatio { get; set; }
        public WrapFormat WrapFormat { get; } = new WrapFormat();
        public void ScaleWidth(float Factor, Microsoft.Office.Core.MsoTriState RelativeToOriginalSize, Microsoft.Office.Core.MsoScaleFrom Scale) { }
        public void ScaleHeight(float Factor, Microsoft.Office.Core.MsoTriState RelativeToOriginalSize, Microsoft.Office.Core.MsoScaleFrom Scale) { }
    }

    public partial class WrapFormat
    {
        public WdWrapType Type { get; set; }
    }

    public partial class ContentControls : IEnumerable
    {
        readonly List<ContentControl> items;
        internal ContentControls(Story story) { items = story.Marks(0, story.Length).Where(m => m.Keyword == "CONTENTCONTROL").Select(m => new ContentControl(m)).ToList(); }

        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>A content control { CONTENTCONTROL kind "Title" \tag "t" \checked | content }.</summary>
    public partial class ContentControl : MarkObject
    {
        internal ContentControl(Mark m) : base(m) { }

        static readonly Dictionary<string, WdContentControlType> Kinds = new Dictionary<string, WdContentControlType>(StringComparer.OrdinalIgnoreCase)
        {
            { "richtext", WdContentControlType.wdContentControlRichText }, { "text", WdContentControlType.wdContentControlText },
            { "combobox", WdContentControlType.wdContentControlComboBox }, { "checkbox", WdContentControlType.wdContentControlCheckBox },
        };

        public WdContentControlType Type
        {
            get { WdContentControlType t; return Kinds.TryGetValue(Parsed.Word(1), out t) ? t : WdContentControlType.wdContentControlRichText; }
        }

        public string Title { get { return Parsed.Word(2); } }
        public string Tag { get { return Parsed.Switch("tag") ?? ""; } }

        public bool Checked
        {
            get { return Parsed.Switch("checked") != null; }
            set { CheckBox.Check(this, value); }
        }

        /// <summary>The content: the text after '|' (a '|' is added when the mark has none).</summary>
        public Range Range
        {
            get
            {
                Mark m = Parsed;
                if (m.Separator < 0) { m.Rewrite(""); m = Parsed; }
                int a = m.Separator + 1, b = m.End - 1;
                while (a < b && Story.Text[a] == ' ') a++;
                while (b > a && Story.Text[b - 1] == ' ') b--;
                return new Range(Story, a, b);
            }
        }
    }

    public partial class Hyperlinks
    {
        readonly Selection selection;
        internal Hyperlinks(Selection selection) { this.selection = selection; }

        /// <summary>Makes the anchor's text the result of { HYPERLINK "address" | text }.</summary>
        public void Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target)
        {
            Range r = (Range)Anchor;
            string shown = TextToDisplay as string ?? r.Text;
            r.story.Replace(r.Start, r.End, "{ HYPERLINK " + Mark.Quote(Convert.ToString(Address)) + " | " + shown.Replace("}", ")").Replace("{", "(") + " }", null, false);
        }

        public void Add(object Anchor, ref object Address)
        {
            object none = Type.Missing;
            Add(Anchor, ref Address, ref none, ref none, ref none, ref none);
        }
    }

    /// <summary>Document variables, in memory (a DOCVARIABLE field shows its variable's value).</summary>
    public partial class Variables
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Add(string Name, ref object Value)
        {
            if (Values.ContainsKey(Name)) throw new System.Runtime.InteropServices.COMException("The variable " + Name + " already exists.");
            Values[Name] = Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }
}
