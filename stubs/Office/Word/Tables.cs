// Stand-in for Word (Microsoft.Office.Interop.Word): tables. A table is a block of lines starting with '|'
// (see Story.cs): a row is a line, its cells the text between the '|'s. Rows, cells and columns are read from
// that text on each call; borders, widths and auto-fit have no place in it and are kept on the object only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public partial class Tables : IEnumerable
    {
        readonly Story story;
        readonly List<Table> items;

        internal Tables(Story story, int s, int e)
        {
            this.story = story;
            items = story.TableBlocks(s, e).Select(b => new Table(story, b[0], b[1])).ToList();
        }

        public int Count { get { return items.Count; } }
        public Table this[int index] { get { if (index < 1 || index > items.Count) throw Story.NotThere(); return items[index - 1]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        /// <summary>Puts an empty table of rows x columns in place of the range, on lines of its own.</summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            var sb = new StringBuilder();
            int s = Range.Start, e = Range.End;
            if (s > 0 && story.Text[s - 1] != '\n') sb.Append('\n');
            int first = sb.Length;
            for (int r = 0; r < NumRows; r++)
                sb.Append('|').Append(string.Concat(Enumerable.Repeat("  |", NumColumns))).Append('\n');
            int last = sb.Length;
            if (e < story.Length && story.Text[e] == '\n') sb.Length--;
            story.Replace(s, e, sb.ToString(), null, false);
            return new Table(story, s + first, Math.Min(s + last, story.Length));
        }
    }

    public partial class Table
    {
        internal readonly Story story;
        internal readonly Range block;

        internal Table(Story story, int start, int end)
        {
            this.story = story;
            block = new Range(story, start, end);
        }

        internal List<int> RowStarts()
        {
            var list = new List<int>();
            for (int p = block.start; p < block.end; p = story.LineEnd(p) + 1) list.Add(p);
            return list;
        }

        internal int RowStart(int row)
        {
            var rows = RowStarts();
            if (row < 1 || row > rows.Count) throw Story.NotThere();
            return rows[row - 1];
        }

        /// <summary>The span between the '|'s of cell (row, column).</summary>
        internal int[] Span(int row, int column)
        {
            var spans = story.CellSpans(RowStart(row));
            if (column < 1 || column > spans.Count) throw Story.NotThere();
            return spans[column - 1];
        }

        public Range Range { get { return new Range(story, block.start, block.end); } }
        public Rows Rows { get { return new Rows(this); } }
        public Columns Columns { get { return new Columns(RowStarts().Select(p => story.CellSpans(p).Count).DefaultIfEmpty(0).Max()); } }
        public Borders Borders { get; } = new Borders();
        public bool AllowAutoFit { get; set; }
        public float PreferredWidth { get; set; }
        public WdPreferredWidthType PreferredWidthType { get; set; }
        public void AutoFitBehavior(WdAutoFitBehavior Behavior) { }

        public Cell Cell(int Row, int Column)
        {
            Span(Row, Column);
            return new Cell(this, Row, Column);
        }

        public void Delete() { story.Replace(block.start, block.end, "", block, false); }

        /// <summary>Splits before the given row (a Row or its number) with an empty line; returns the lower table.</summary>
        public Table Split(ref object BeforeRow)
        {
            int row = BeforeRow is Row ? ((Row)BeforeRow).Index : Convert.ToInt32(BeforeRow);
            int p = RowStart(row), oldEnd = block.end;
            story.Replace(p, p, "\n", null, false);
            block.end = p;
            return new Table(story, p + 1, oldEnd + 1);
        }

        /// <summary>Inserts an empty row of cells before row index (or after the last row when index is past it).</summary>
        internal Row InsertRow(int index)
        {
            var rows = RowStarts();
            int cells = Math.Max(1, story.CellSpans(rows[Math.Min(index, rows.Count) - 1]).Count);
            string line = "|" + string.Concat(Enumerable.Repeat("  |", cells)) + "\n";
            if (index <= rows.Count)
            {
                story.Replace(rows[index - 1], rows[index - 1], line, null, false);
                return new Row(this, index);
            }
            int at = block.end;
            if (at == story.Length && (at == 0 || story.Text[at - 1] != '\n')) line = "\n" + line.TrimEnd('\n');
            story.Replace(at, at, line, null, false);
            block.end = at + line.Length;
            return new Row(this, rows.Count + 1);
        }

        internal void DeleteRow(int index)
        {
            int p = RowStart(index);
            story.Replace(p, Math.Min(story.LineEnd(p) + 1, story.Length), "", null, false);
        }
    }

    public partial class Rows
    {
        readonly Table table;
        internal Rows(Table table) { this.table = table; }

        public int Count { get { return table.RowStarts().Count; } }
        public Row this[int index] { get { table.RowStart(index); return new Row(table, index); } }

        /// <summary>Adds an empty row before BeforeRow, or at the end when it is missing.</summary>
        public Row Add(ref object BeforeRow)
        {
            return BeforeRow is Row ? table.InsertRow(((Row)BeforeRow).Index) : table.InsertRow(Count + 1);
        }

        public Row Add() { return table.InsertRow(Count + 1); }
    }

    public partial class Row
    {
        readonly Table table;
        internal Row(Table table, int index) { this.table = table; Index = index; }

        internal int Index { get; private set; }
        public Cells Cells { get { return new Cells(Enumerable.Range(1, table.story.CellSpans(table.RowStart(Index)).Count).Select(c => new Cell(table, Index, c)).ToList()); } }
        public Borders Borders { get; } = new Borders();
    }

    public partial class Cells
    {
        readonly List<Cell> items;
        internal Cells(List<Cell> items) { this.items = items; }

        internal int Count { get { return items.Count; } }
        public Cell this[int index] { get { if (index < 1 || index > items.Count) throw Story.NotThere(); return items[index - 1]; } }
    }

    public partial class Cell
    {
        internal readonly Table Table;
        internal readonly int RowIndex, ColumnIndex;

        internal Cell(Table table, int row, int column)
        {
            Table = table;
            RowIndex = row;
            ColumnIndex = column;
        }

        /// <summary>The cell's text without its padding spaces.</summary>
        public Range Range { get { int[] c = Table.story.CellContent(Table.Span(RowIndex, ColumnIndex)); return new Range(Table.story, c[0], c[1]); } }
        public Borders Borders { get; } = new Borders();

        /// <summary>Merges this cell with the cells up to MergeTo in the same row; their texts join with a space.</summary>
        public void Merge(Cell MergeTo)
        {
            if (MergeTo.Table.block.start != Table.block.start || MergeTo.RowIndex != RowIndex) throw new NotSupportedException("Only cells of one row can be merged here.");
            int a = Math.Min(ColumnIndex, MergeTo.ColumnIndex), b = Math.Max(ColumnIndex, MergeTo.ColumnIndex);
            if (a == b) return;
            Story story = Table.story;
            var texts = new List<string>();
            for (int c = a; c <= b; c++) texts.Add(story.Slice(Table.Span(RowIndex, c)[0], Table.Span(RowIndex, c)[1]).Trim());
            string joined = string.Join(" ", texts.Where(t => t.Length > 0));
            story.Replace(Table.Span(RowIndex, a)[0], Table.Span(RowIndex, b)[1], " " + joined + " ", null, false);
        }

        /// <summary>Splits the cell into NumColumns cells of its row; its text stays in the first.</summary>
        public void Split(object NumRows, object NumColumns)
        {
            int columns = Convert.ToInt32(NumColumns);
            int at = Table.Span(RowIndex, ColumnIndex)[1];
            Table.story.Replace(at, at, string.Concat(Enumerable.Repeat("|  ", Math.Max(0, columns - 1))), null, false);
        }

        public void Delete(object ShiftCells = null)
        {
            if (ShiftCells is WdDeleteCells && (WdDeleteCells)ShiftCells == WdDeleteCells.wdDeleteCellsEntireRow)
            {
                Table.DeleteRow(RowIndex);
                return;
            }
            int[] span = Table.Span(RowIndex, ColumnIndex);
            Table.story.Replace(span[0], Math.Min(span[1] + 1, Table.story.Length), "", null, false);
        }
    }

    public partial class Columns
    {
        readonly List<Column> items;
        internal Columns(int count) { items = Enumerable.Range(1, count).Select(i => new Column()).ToList(); }

        public int Count { get { return items.Count; } }
        public Column this[int index] { get { if (index < 1 || index > items.Count) throw Story.NotThere(); return items[index - 1]; } }
    }

    public partial class Column
    {
        public float PreferredWidth { get; set; }
        public WdPreferredWidthType PreferredWidthType { get; set; }
    }

    public partial class Borders
    {
        readonly Dictionary<WdBorderType, Border> items = new Dictionary<WdBorderType, Border>();

        public Border this[WdBorderType index]
        {
            get
            {
                Border b;
                if (!items.TryGetValue(index, out b)) items[index] = b = new Border();
                return b;
            }
        }
    }

    public partial class Border
    {
        public WdLineStyle LineStyle { get; set; }
    }
}
