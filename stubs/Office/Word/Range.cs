// Stand-in for Word (Microsoft.Office.Interop.Word): Range and Selection, spans of a document's text
// (see Story.cs for the plain form of the document). Formatting (Font, ParagraphFormat) is kept on the object only:
// the text form has no place for it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public partial class Range
    {
        internal Story story;
        internal int start, end;

        internal Range(Story story, int start, int end)
        {
            this.story = story;
            this.start = Math.Max(0, Math.Min(start, story.Length));
            this.end = Math.Max(this.start, Math.Min(end, story.Length));
            story.Track(this);
        }

        public int Start
        {
            get { return start; }
            set { start = Math.Max(0, Math.Min(value, story.Length)); if (end < start) end = start; }
        }

        public int End
        {
            get { return end; }
            set { end = Math.Max(0, Math.Min(value, story.Length)); if (start > end) start = end; }
        }

        /// <summary>The text of the span, marks as they stand; setting it replaces the span.</summary>
        public string Text
        {
            get { return story.Slice(start, end); }
            set { story.Replace(start, end, value, this, true); }
        }

        public Font Font { get; } = new Font();
        public int Bold { get { return Font.Bold; } set { Font.Bold = value; } }
        public WdUnderline Underline { get { return Font.Underline; } set { Font.Underline = value; } }
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        public Fields Fields { get { return new Fields(story, start, end); } }
        public InlineShapes InlineShapes { get { return new InlineShapes(story, start, end); } }
        public Tables Tables { get { return new Tables(story, start, end); } }

        /// <summary>The bookmarks of the span: Word bookmarks each legacy form field by its name.</summary>
        public Bookmarks Bookmarks
        {
            get { return new Bookmarks(story.Marks(start, end).Where(m => m.Keyword.StartsWith("FORM")).Select(m => new Bookmark(m.Word(1))).ToList()); }
        }

        /// <summary>The cells that the span lies in.</summary>
        public Cells Cells
        {
            get
            {
                var cells = new List<Cell>();
                foreach (Table t in Tables)
                    for (int r = 1; r <= t.Rows.Count; r++)
                        for (int c = 1; c <= t.Rows[r].Cells.Count; c++)
                        {
                            int[] span = t.Span(r, c);
                            if (span[1] >= start && span[0] <= end) cells.Add(new Cell(t, r, c));
                        }
                return new Cells(cells);
            }
        }

        public void Select() { story.Document.Selection.SetSpan(story, start, end); }

        public void Collapse(object Direction = null)
        {
            if (Direction is WdCollapseDirection && (WdCollapseDirection)Direction == WdCollapseDirection.wdCollapseEnd) start = end;
            else end = start;
        }

        /// <summary>The next cell after the one this span starts in (the only unit called).</summary>
        public Range Next(object Unit, object Count)
        {
            int count = Count is int ? (int)Count : 1;
            List<Cell> all = new List<Cell>();
            foreach (Table t in story.Document.Tables)
                for (int r = 1; r <= t.Rows.Count; r++)
                    for (int c = 1; c <= t.Rows[r].Cells.Count; c++) all.Add(new Cell(t, r, c));
            int here = all.FindIndex(cl => { int[] sp = cl.Table.Span(cl.RowIndex, cl.ColumnIndex); return sp[0] <= start && start <= sp[1]; });
            int next = here + count;
            return here < 0 || next < 0 || next >= all.Count ? null : all[next].Range;
        }

        public void Copy() { story.Document.Application.Clipboard = Text; }

        public void Cut()
        {
            Copy();
            story.Replace(start, end, "", this, false);
        }

        public void Paste() { story.Replace(start, end, story.Document.Application.Clipboard ?? "", this, false); }

        internal void Delete(object Unit = null, object Count = null)
        {
            if (start == end && end < story.Length) end++;
            story.Replace(start, end, "", this, false);
        }
    }

    /// <summary>The document's selection: a range that typing, moving and cutting act on.</summary>
    public partial class Selection : Range
    {
        internal Selection(Story story) : base(story, 0, 0) { }

        internal void SetSpan(Story s, int from, int to)
        {
            if (s != story) { story = s; s.Track(this); }
            Start = from;
            End = to;
        }

        public Range Range { get { return new Range(story, start, end); } }

        public Hyperlinks Hyperlinks { get { return new Hyperlinks(this); } }

        /// <summary>Types over the selection and leaves it collapsed after the typed text.</summary>
        public void TypeText(string Text)
        {
            story.Replace(start, end, Text, this, true);
            start = end;
        }

        public void TypeParagraph() { TypeText("\n"); }

        public void InsertBreak(ref object Type)
        {
            TypeText(Type is WdBreakType && (WdBreakType)Type == WdBreakType.wdPageBreak ? "\f" : "\n");
        }

        public void WholeStory() { start = 0; end = story.Length; }

        public void Delete(ref object Unit, ref object Count) { base.Delete(Unit, Count); }

        static WdUnits UnitOf(object unit) { return unit is WdUnits ? (WdUnits)unit : unit is int ? (WdUnits)(int)unit : WdUnits.wdCharacter; }
        static int CountOf(object count) { return count is int ? (int)count : 1; }

        /// <summary>Moves p by count units: characters, or lines (to the next/previous line start).</summary>
        int Move(int p, WdUnits unit, int count)
        {
            if (unit != WdUnits.wdLine) return Math.Max(0, Math.Min(story.Length, p + count));
            for (; count > 0; count--) p = p >= story.Length ? p : Math.Min(story.LineEnd(p) + 1, story.Length);
            for (; count < 0; count++) p = p == 0 ? 0 : story.LineStart(story.LineStart(p) == p ? p - 1 : p);
            return p;
        }

        public int MoveStart(ref object Unit, ref object Count)
        {
            int old = start;
            Start = Move(start, UnitOf(Unit), CountOf(Count));
            return start - old;
        }

        public int MoveEnd(ref object Unit, ref object Count)
        {
            int old = end;
            int p = Move(end, UnitOf(Unit), CountOf(Count));
            if (p < start) start = p;
            end = p;
            return end - old;
        }

        /// <summary>Start/end of the current line; with wdExtend the other end stays, else the selection collapses there.</summary>
        public int StartOf(ref object Unit, ref object Extend)
        {
            int old = start;
            start = story.LineStart(start);
            if (!(Extend is WdMovementType && (WdMovementType)Extend == WdMovementType.wdExtend)) end = start;
            return start - old;
        }

        public int EndOf(ref object Unit, ref object Extend)
        {
            int old = end;
            end = story.LineEnd(end);
            if (!(Extend is WdMovementType && (WdMovementType)Extend == WdMovementType.wdExtend)) start = end;
            return end - old;
        }
    }

    public partial class Font
    {
        public int Bold { get; set; }
        public int Italic { get; set; }
        public WdUnderline Underline { get; set; }
    }

    public partial class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
        public WdLineSpacing LineSpacingRule { get; set; }
        public float SpaceAfter { get; set; }
    }
}
