// Stand-in for DevExpress RichEdit's document API (DevExpress.XtraRichEdit.API.Native); not the real library: a plain text document of paragraphs, tables and picture marks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Office;

namespace DevExpress.XtraRichEdit.API.Native
{
    [Flags]
    public enum SearchOptions { None = 0, CaseSensitive = 1, WholeWord = 2 }

    public enum HeaderFooterType { First, Primary, Even }

    /// <summary>
    /// Only AutoFitToWindow here. DevExpress also has AutoFitToContents and FixedColumnWidth.
    /// </summary>
    public enum AutoFitBehaviorType { AutoFitToWindow }

    /// <summary>
    /// Only Auto here. DevExpress also offers other width types, such as Fixed.
    /// </summary>
    public enum WidthType { Auto }

    /// <summary>
    /// Only Center here. DevExpress also has Top and Bottom.
    /// </summary>
    public enum TableCellVerticalAlignment { Center }

    /// <summary>
    /// Only Center and Right here. DevExpress also has Left and Justify.
    /// </summary>
    public enum ParagraphAlignment { Center, Right }

    /// <summary>
    /// Only InLineWithText here. DevExpress also has the floating wrap kinds, such as Square,
    /// Tight, Through, TopAndBottom, BehindText and InFrontOfText.
    /// </summary>
    public enum TextWrappingType { InLineWithText }

    /// <summary>A place in a document; it moves along when text is inserted or deleted before it.</summary>
    public class DocumentPosition
    {
        internal int Pos;

        internal DocumentPosition(int pos) { Pos = pos; }

        public int ToInt() => Pos;
    }

    /// <summary>A stretch of a document. Text inserted at its start or end stays outside of it.</summary>
    public class DocumentRange
    {
        internal readonly SubDocument Owner;

        internal DocumentRange(SubDocument owner, int start, int end)
        {
            Owner = owner;
            Start = new DocumentPosition(start);
            End = new DocumentPosition(end);
        }

        public DocumentPosition Start { get; }

        public DocumentPosition End { get; }
    }

    /// <summary>Character formatting; the stand-in has no layout of fonts, so it is taken without effect.</summary>
    public class CharacterProperties
    {
        public bool? Bold { get; set; }
        public float? FontSize { get; set; }
        public Color? ForeColor { get; set; }
    }

    /// <summary>Paragraph formatting; taken without effect.</summary>
    public class ParagraphProperties
    {
        public ParagraphAlignment? Alignment { get; set; }
    }

    /// <summary>
    /// Text of a document part (body, header or footer). Paragraphs end with '\n'; a table is written
    /// into the text with marks for its start, cell ends, row ends and end; a picture is one mark.
    /// </summary>
    public class SubDocument
    {
        internal const char TableStart = '\uE000', CellEnd = '\uE001', RowEnd = '\uE002', TableEnd = '\uE003', Picture = '\uFFFC';

        internal readonly StringBuilder Text = new StringBuilder();
        private readonly List<DocumentRange> ranges = new List<DocumentRange>();
        private readonly List<Table> tables = new List<Table>();
        internal readonly List<Shape> PictureList = new List<Shape>();

        internal SubDocument() { }

        internal static bool IsMark(char c) => c == TableStart || c == CellEnd || c == RowEnd || c == TableEnd || c == Picture;

        public DocumentRange Range => MakeRange(0, Text.Length);

        public TableCollection Tables => new TableCollection(this);

        public ShapeCollection Shapes => new ShapeCollection(this);

        internal DocumentRange MakeRange(int start, int end)
        {
            var range = new DocumentRange(this, start, end);
            ranges.Add(range);
            return range;
        }

        internal void Clear()
        {
            Text.Clear();
            ranges.Clear();
            tables.Clear();
            PictureList.Clear();
        }

        // Inserts raw text (marks included) and moves every live range, table and picture.
        internal DocumentRange InsertRaw(int at, string value)
        {
            int n = value.Length;
            Text.Insert(at, value);
            foreach (DocumentRange r in ranges)
            {
                if (at <= r.Start.Pos)
                {
                    r.Start.Pos += n;
                    r.End.Pos += n;
                }
                else if (at < r.End.Pos)
                {
                    r.End.Pos += n;
                }
            }
            foreach (Table t in tables)
            {
                if (at <= t.Mark.Pos) t.Mark.Pos += n;
            }
            foreach (Shape s in PictureList)
            {
                if (at <= s.Mark.Pos) s.Mark.Pos += n;
            }
            return MakeRange(at, at + n);
        }

        internal void DeleteRaw(int from, int to)
        {
            int n = to - from;
            if (n <= 0) return;
            tables.RemoveAll(t => t.Mark.Pos >= from && t.Mark.Pos < to);
            PictureList.RemoveAll(s => s.Mark.Pos >= from && s.Mark.Pos < to);
            Text.Remove(from, n);
            foreach (DocumentRange r in ranges)
            {
                r.Start.Pos = Shift(r.Start.Pos, from, to);
                r.End.Pos = Shift(r.End.Pos, from, to);
            }
            foreach (Table t in tables) t.Mark.Pos = Shift(t.Mark.Pos, from, to);
            foreach (Shape s in PictureList) s.Mark.Pos = Shift(s.Mark.Pos, from, to);
        }

        private static int Shift(int x, int from, int to) => x >= to ? x - (to - from) : (x > from ? from : x);

        private static string Plain(string value) => (value ?? "").Replace("\r\n", "\n").Replace('\r', '\n');

        public DocumentRange AppendText(string text) => InsertRaw(Text.Length, Plain(text));

        public DocumentRange InsertText(DocumentPosition pos, string text) => InsertRaw(pos.Pos, Plain(text));

        public DocumentRange InsertSingleLineText(DocumentPosition pos, string text) => InsertRaw(pos.Pos, Plain(text).Replace('\n', ' '));

        /// <summary>Deletes the range; marks of tables only partly inside it stay, so the tables keep their shape.</summary>
        public void Delete(DocumentRange range)
        {
            int from = range.Start.Pos, to = range.End.Pos;
            if (IsWhole(from, to))
            {
                DeleteRaw(from, to);
                return;
            }
            for (int i = to - 1; i >= from; i--)
            {
                if (!IsMark(Text[i]) || Text[i] == Picture) DeleteRaw(i, i + 1);
            }
        }

        // True when the stretch holds only whole tables (or none).
        private bool IsWhole(int from, int to)
        {
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                char c = Text[i];
                if (c == TableStart) depth++;
                else if (c == TableEnd && --depth < 0) return false;
                else if ((c == CellEnd || c == RowEnd) && depth == 0) return false;
            }
            return depth == 0;
        }

        public string GetText(DocumentRange range)
        {
            var sb = new StringBuilder();
            for (int i = range.Start.Pos; i < range.End.Pos && i < Text.Length; i++)
            {
                char c = Text[i];
                if (c == CellEnd) sb.Append('\t');
                else if (c == RowEnd) sb.Append('\n');
                else if (!IsMark(c)) sb.Append(c);
            }
            return sb.ToString();
        }

        public DocumentRange[] FindAll(Regex regex) => FindAll(regex, null);

        public DocumentRange[] FindAll(Regex regex, DocumentRange range)
        {
            int from = range?.Start.Pos ?? 0, to = range?.End.Pos ?? Text.Length;
            return regex.Matches(Text.ToString(from, to - from)).Cast<Match>()
                .Where(m => m.Length > 0)
                .Select(m => MakeRange(from + m.Index, from + m.Index + m.Length)).ToArray();
        }

        public DocumentRange[] FindAll(string text, SearchOptions options) =>
            Matches(text, options, 0, Text.Length).Select(i => MakeRange(i, i + text.Length)).ToArray();

        private List<int> Matches(string text, SearchOptions options, int from, int to)
        {
            var found = new List<int>();
            if (string.IsNullOrEmpty(text)) return found;
            string all = Text.ToString(from, to - from);
            var comparison = options.HasFlag(SearchOptions.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int i = all.IndexOf(text, comparison);
            while (i >= 0)
            {
                bool whole = (i == 0 || !char.IsLetterOrDigit(all[i - 1])) && (i + text.Length == all.Length || !char.IsLetterOrDigit(all[i + text.Length]));
                if (whole || !options.HasFlag(SearchOptions.WholeWord))
                {
                    found.Add(from + i);
                    i = all.IndexOf(text, i + text.Length, comparison);
                }
                else
                {
                    i = all.IndexOf(text, i + 1, comparison);
                }
            }
            return found;
        }

        public int ReplaceAll(string text, string replaceWith, SearchOptions options) => ReplaceAll(text, replaceWith, options, null);

        public int ReplaceAll(string text, string replaceWith, SearchOptions options, DocumentRange range)
        {
            int from = range?.Start.Pos ?? 0, to = range?.End.Pos ?? Text.Length;
            List<int> found = Matches(text, options, from, to);
            string value = Plain(replaceWith);
            // From the last to the first, so the earlier places stay valid.
            for (int k = found.Count - 1; k >= 0; k--)
            {
                DeleteRaw(found[k], found[k] + text.Length);
                InsertRaw(found[k], value);
            }
            return found.Count;
        }

        /// <summary>
        /// Each call returns a fresh object that is not tied to the range, and EndUpdateCharacters
        /// does nothing. Bold, size and colour therefore never reach the text, whereas DevExpress
        /// applies them to the range when the update ends. The paragraph pair below behaves the
        /// same way for alignment.
        /// </summary>
        public CharacterProperties BeginUpdateCharacters(DocumentRange range) => new CharacterProperties();

        public void EndUpdateCharacters(CharacterProperties properties) { }

        public ParagraphProperties BeginUpdateParagraphs(DocumentRange range) => new ParagraphProperties();

        public void EndUpdateParagraphs(ParagraphProperties properties) { }

        public void EndUpdate() { }

        /// <summary>Copies a range of this or another document, tables and pictures included.</summary>
        public DocumentRange InsertDocumentContent(DocumentPosition pos, DocumentRange source)
        {
            SubDocument from = source.Owner;
            int s = source.Start.Pos, e = source.End.Pos, at = pos.Pos;
            var pictures = from.PictureList.Where(p => p.Mark.Pos >= s && p.Mark.Pos < e)
                .Select(p => new { Offset = p.Mark.Pos - s, p.Image, p.WidthPt, p.HeightPt }).ToList();
            DocumentRange inserted = InsertRaw(at, from.Text.ToString(s, e - s));
            foreach (var p in pictures)
            {
                PictureList.Add(new Shape(this, at + p.Offset, p.Image) { WidthPt = p.WidthPt, HeightPt = p.HeightPt });
            }
            return inserted;
        }

        /// <summary>
        /// The range goes through GetText, so cells become tabs, rows become line breaks, and
        /// pictures and all formatting are lost. DevExpress writes RTF that keeps tables, pictures
        /// and character formatting.
        /// </summary>
        public string GetRtfText(DocumentRange range) => Rtf.FromText(GetText(range));

        public DocumentRange InsertRtfText(DocumentPosition pos, string rtfText) => InsertText(pos, Rtf.ToText(rtfText));

        internal Table TableAt(int mark)
        {
            Table table = tables.FirstOrDefault(t => t.Mark.Pos == mark);
            if (table == null)
            {
                table = new Table(this, mark);
                tables.Add(table);
            }
            return table;
        }

        // Tables of the outer level, in the order of the text.
        internal List<Table> OuterTables()
        {
            var list = new List<Table>();
            int depth = 0;
            for (int i = 0; i < Text.Length; i++)
            {
                if (Text[i] == TableStart && depth++ == 0) list.Add(TableAt(i));
                else if (Text[i] == TableEnd) depth--;
            }
            return list;
        }

        /// <summary>Cells of the table starting at mark: per row the (start, end) of each cell's content.</summary>
        internal List<List<int[]>> Cells(int mark, out int tableEnd)
        {
            var rows = new List<List<int[]>>();
            var row = new List<int[]>();
            int depth = 0, start = mark + 1;
            for (int i = mark + 1; i < Text.Length; i++)
            {
                char c = Text[i];
                if (c == TableStart) depth++;
                else if (c == TableEnd && depth-- == 0)
                {
                    tableEnd = i;
                    return rows;
                }
                else if (c == CellEnd && depth == 0)
                {
                    row.Add(new[] { start, i });
                    start = i + 1;
                }
                else if (c == RowEnd && depth == 0)
                {
                    rows.Add(row);
                    row = new List<int[]>();
                    start = i + 1;
                }
            }
            tableEnd = Text.Length;
            return rows;
        }

        internal static string NewRow(int cells) => new string(CellEnd, Math.Max(cells, 1)) + RowEnd;

        /// <summary>Splits a stretch of the text into paragraphs, pictures and tables (for PDF and Word output).</summary>
        internal List<Block> Blocks(int from, int to)
        {
            var list = new List<Block>();
            var sb = new StringBuilder();
            for (int i = from; i < to; i++)
            {
                char c = Text[i];
                if (c == '\n' || c == TableStart || c == Picture)
                {
                    if (c == '\n' || sb.Length > 0) list.Add(new Block { Text = sb.ToString() });
                    sb.Clear();
                }
                if (c == TableStart)
                {
                    var table = new Block { Rows = new List<List<List<Block>>>() };
                    List<List<int[]>> rows = Cells(i, out int end);
                    foreach (List<int[]> row in rows)
                    {
                        table.Rows.Add(row.Select(cell => Blocks(cell[0], cell[1])).ToList());
                    }
                    list.Add(table);
                    i = end;
                }
                else if (c == Picture)
                {
                    Shape shape = PictureList.FirstOrDefault(p => p.Mark.Pos == i);
                    if (shape != null) list.Add(new Block { Picture = shape });
                }
                else if (c != '\n' && !IsMark(c))
                {
                    sb.Append(c == '\t' ? "    " : c.ToString());
                }
            }
            if (sb.Length > 0) list.Add(new Block { Text = sb.ToString() });
            return list;
        }
    }

    /// <summary>One piece of a document's layout: a paragraph (Text), a picture or a table (Rows of cells).</summary>
    internal sealed class Block
    {
        public string Text;
        public Shape Picture;
        public List<List<List<Block>>> Rows;
    }

    public class Document : SubDocument
    {
        private readonly List<Section> sections = new List<Section>();

        internal Document()
        {
            sections.Add(new Section());
        }

        public IReadOnlyList<Section> Sections => sections;

        public DocumentUnit Unit { get; set; }

        /// <summary>Loads the text of a .docx or .dotx file: body, tables, headers and footers.</summary>
        public void LoadDocument(string fileName)
        {
            Clear();
            sections.Clear();
            WordFile.Load(this, fileName, sections);
            if (sections.Count == 0) sections.Add(new Section());
        }

        /// <summary>
        /// The format argument is not passed on; WordFile.Save always gets only the file name.
        /// DevExpress writes the document in the requested DocumentFormat.
        /// </summary>
        public void SaveDocument(string fileName, DocumentFormat format) => WordFile.Save(this, fileName);
    }

    public class Section
    {
        internal readonly Dictionary<HeaderFooterType, SubDocument> Headers = new Dictionary<HeaderFooterType, SubDocument>();
        internal readonly Dictionary<HeaderFooterType, SubDocument> Footers = new Dictionary<HeaderFooterType, SubDocument>();

        internal Section() { }

        internal static SubDocument Get(Dictionary<HeaderFooterType, SubDocument> parts, HeaderFooterType type)
        {
            if (!parts.TryGetValue(type, out SubDocument part))
            {
                part = new SubDocument();
                parts[type] = part;
            }
            return part;
        }

        public SubDocument BeginUpdateHeader(HeaderFooterType type) => Get(Headers, type);

        public void EndUpdateHeader(SubDocument header) { }

        public SubDocument BeginUpdateFooter(HeaderFooterType type) => Get(Footers, type);

        public void EndUpdateFooter(SubDocument footer) { }
    }

    public class TableCollection : IEnumerable<Table>
    {
        private readonly SubDocument doc;

        internal TableCollection(SubDocument doc) { this.doc = doc; }

        public int Count => doc.OuterTables().Count;

        public Table this[int index] => doc.OuterTables()[index];

        /// <summary>
        /// autoFitBehavior is ignored; the table is only a start mark, rowCount rows of columnCount
        /// cell marks, and an end mark. For example, 2 rows by 3 columns inserts 1 + 2 × 4 + 1 = 10
        /// characters at pos. In DevExpress the fit behaviour sets how the table's columns size.
        /// </summary>
        public Table Create(DocumentPosition pos, int rowCount, int columnCount, AutoFitBehaviorType autoFitBehavior)
        {
            var sb = new StringBuilder().Append(SubDocument.TableStart);
            for (int r = 0; r < rowCount; r++) sb.Append(SubDocument.NewRow(columnCount));
            int at = pos.Pos;
            doc.InsertRaw(at, sb.Append(SubDocument.TableEnd).ToString());
            return doc.TableAt(at);
        }

        /// <summary>The cell of the innermost table that holds the position, or null.</summary>
        public TableCell GetTableCell(DocumentPosition pos)
        {
            var open = new Stack<int>();
            for (int i = 0; i < pos.Pos && i < doc.Text.Length; i++)
            {
                if (doc.Text[i] == SubDocument.TableStart) open.Push(i);
                else if (doc.Text[i] == SubDocument.TableEnd) open.Pop();
            }
            if (open.Count == 0) return null;
            Table table = doc.TableAt(open.Peek());
            List<List<int[]>> rows = doc.Cells(table.Mark.Pos, out _);
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < rows[r].Count; c++)
                {
                    if (rows[r][c][0] <= pos.Pos && pos.Pos <= rows[r][c][1]) return new TableCell(new TableRow(table, r), c);
                }
            }
            return null;
        }

        public IEnumerator<Table> GetEnumerator() => doc.OuterTables().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Table
    {
        internal readonly SubDocument Doc;
        internal readonly DocumentPosition Mark;

        internal Table(SubDocument doc, int mark)
        {
            Doc = doc;
            Mark = new DocumentPosition(mark);
        }

        internal List<List<int[]>> Cells(out int end) => Doc.Cells(Mark.Pos, out end);

        public DocumentRange Range
        {
            get
            {
                Cells(out int end);
                return Doc.MakeRange(Mark.Pos, Math.Min(end + 1, Doc.Text.Length));
            }
        }

        public TableRowCollection Rows => new TableRowCollection(this);

        public TableRow FirstRow => Rows[0];

        public void BeginUpdate() { }

        public void EndUpdate() { }
    }

    public class TableRowCollection : IEnumerable<TableRow>
    {
        private readonly Table table;

        internal TableRowCollection(Table table) { this.table = table; }

        public TableRow this[int index] => new TableRow(table, index);

        /// <summary>Adds an empty row at the end, with as many cells as the last row.</summary>
        public TableRow Append()
        {
            List<List<int[]>> rows = table.Cells(out int end);
            table.Doc.InsertRaw(end, SubDocument.NewRow(rows.Count > 0 ? rows[rows.Count - 1].Count : 1));
            return new TableRow(table, rows.Count);
        }

        /// <summary>Adds an empty row after the given one, with as many cells.</summary>
        public TableRow InsertAfter(int index)
        {
            List<List<int[]>> rows = table.Cells(out _);
            List<int[]> row = rows[index];
            table.Doc.InsertRaw(row[row.Count - 1][1] + 2, SubDocument.NewRow(row.Count));
            return new TableRow(table, index + 1);
        }

        public IEnumerator<TableRow> GetEnumerator()
        {
            int count = table.Cells(out _).Count;
            for (int i = 0; i < count; i++) yield return new TableRow(table, i);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TableRow
    {
        internal TableRow(Table table, int index)
        {
            Table = table;
            Index = index;
        }

        public Table Table { get; }

        public int Index { get; }

        internal List<int[]> Bounds() => Table.Cells(out _)[Index];

        public TableCellCollection Cells => new TableCellCollection(this);

        public TableCell FirstCell => Cells[0];

        public void Delete()
        {
            List<int[]> cells = Bounds();
            Table.Doc.DeleteRaw(cells[0][0], cells[cells.Count - 1][1] + 2);
        }
    }

    public class TableCellCollection : IEnumerable<TableCell>
    {
        private readonly TableRow row;

        internal TableCellCollection(TableRow row) { this.row = row; }

        public int Count => row.Bounds().Count;

        public TableCell this[int index] => new TableCell(row, index);

        public IEnumerator<TableCell> GetEnumerator()
        {
            int count = Count;
            for (int i = 0; i < count; i++) yield return new TableCell(row, i);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A table cell; colours, widths and alignment are taken without effect.</summary>
    public class TableCell
    {
        private readonly int index;

        internal TableCell(TableRow row, int index)
        {
            Row = row;
            this.index = index;
        }

        public TableRow Row { get; }

        /// <summary>The cell's content with its end mark.</summary>
        public DocumentRange Range
        {
            get
            {
                int[] cell = Row.Bounds()[index];
                return Row.Table.Doc.MakeRange(cell[0], cell[1] + 1);
            }
        }

        public DocumentRange ContentRange
        {
            get
            {
                int[] cell = Row.Bounds()[index];
                return Row.Table.Doc.MakeRange(cell[0], cell[1]);
            }
        }

        public Color BackgroundColor { get; set; }

        public float PreferredWidth { get; set; }

        public WidthType PreferredWidthType { get; set; }

        public TableCellVerticalAlignment VerticalAlignment { get; set; }
    }

    public class ShapeCollection
    {
        private readonly SubDocument doc;

        internal ShapeCollection(SubDocument doc) { this.doc = doc; }

        /// <summary>Puts a picture mark into the text; the PDF export draws the picture there.</summary>
        public Shape InsertPicture(DocumentPosition pos, Image image)
        {
            int at = pos.Pos;
            doc.InsertRaw(at, SubDocument.Picture.ToString());
            var shape = new Shape(doc, at, image);
            doc.PictureList.Add(shape);
            return shape;
        }
    }

    public class DrawingObject
    {
        internal readonly SubDocument Doc;
        internal float WidthPt, HeightPt;

        internal DrawingObject(SubDocument doc) { Doc = doc; }

        private DocumentUnit Unit => (Doc as Document)?.Unit ?? DocumentUnit.Document;

        private float FromPoints(float points) => points / DevExpress.Office.Utils.Units.ToPoints(1f, Unit);

        /// <summary>Height in the document's unit.</summary>
        public float Height
        {
            get => FromPoints(HeightPt);
            set => HeightPt = DevExpress.Office.Utils.Units.ToPoints(value, Unit);
        }

        public float Width
        {
            get => FromPoints(WidthPt);
            set => WidthPt = DevExpress.Office.Utils.Units.ToPoints(value, Unit);
        }

        public SizeF Size
        {
            get => new SizeF(Width, Height);
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }
    }

    public class Shape : DrawingObject
    {
        internal readonly DocumentPosition Mark;
        internal readonly Image Image;

        internal Shape(SubDocument doc, int mark, Image image) : base(doc)
        {
            Mark = new DocumentPosition(mark);
            Image = image;
            // A picture keeps its own size (pixels at 96 dpi) until a size is set.
            WidthPt = image.Width * 0.75f;
            HeightPt = image.Height * 0.75f;
        }

        /// <summary>
        /// Stored only: Blocks places every picture where its mark stands in the text, whatever
        /// wrapping is set. In DevExpress the value changes how text flows around the shape.
        /// </summary>
        public TextWrappingType TextWrapping { get; set; }
    }

    /// <summary>The little RTF that GetRtfText writes and InsertRtfText reads: plain paragraphs.</summary>
    internal static class Rtf
    {
        internal static string FromText(string text)
        {
            var sb = new StringBuilder("{\\rtf1\\ansi ");
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\par ");
                else if (c == '\t') sb.Append("\\tab ");
                else if (c > 127) sb.Append("\\u").Append((int)(short)c).Append('?');
                else sb.Append(c);
            }
            return sb.Append('}').ToString();
        }

        internal static string ToText(string rtf)
        {
            var sb = new StringBuilder();
            var reader = new StringReader(rtf ?? "");
            int skip = 0;
            while (reader.Peek() >= 0)
            {
                char c = (char)reader.Read();
                if (c == '{' || c == '}' || c == '\r' || c == '\n') continue;
                if (c != '\\')
                {
                    if (skip > 0) skip--;
                    else sb.Append(c);
                    continue;
                }
                if (reader.Peek() < 0) break;
                char next = (char)reader.Peek();
                if (!char.IsLetter(next))
                {
                    reader.Read();
                    if (next == '\'')
                    {
                        string hex = ((char)reader.Read()).ToString() + (char)reader.Read();
                        sb.Append((char)Convert.ToByte(hex, 16));
                    }
                    else sb.Append(next);
                    continue;
                }
                var word = new StringBuilder();
                while (reader.Peek() >= 0 && char.IsLetter((char)reader.Peek())) word.Append((char)reader.Read());
                var number = new StringBuilder();
                while (reader.Peek() >= 0 && (char.IsDigit((char)reader.Peek()) || (char)reader.Peek() == '-')) number.Append((char)reader.Read());
                if (reader.Peek() == ' ') reader.Read();
                switch (word.ToString())
                {
                    case "par": case "line": sb.Append('\n'); break;
                    case "tab": sb.Append('\t'); break;
                    case "u":
                        sb.Append((char)(short)int.Parse(number.ToString()));
                        skip = 1;
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
