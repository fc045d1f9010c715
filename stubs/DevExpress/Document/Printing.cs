// Stand-in for DevExpress Printing's PDF export (DevExpress.XtraPrinting); not the real library: writes a document's text as simple A4 pages through PDFsharp.
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DevExpress.Pdf;
using DevExpress.XtraRichEdit.API.Native;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.XtraPrinting
{
    /// <summary>
    /// Only two levels exist here; the DevExpress enum also lists other PDF/A levels, such as
    /// PdfA1b and PdfA2b.
    /// </summary>
    public enum PdfACompatibility { None, PdfA3a }

    /// <summary>
    /// Only the highest level exists here; the DevExpress enum also has lower JPEG quality levels.
    /// </summary>
    public enum PdfJpegImageQuality { Highest }

    /// <summary>PDF export options. The PDF/A level marks the file as PDF/A; image options are taken without effect.</summary>
    public class PdfExportOptions
    {
        public PdfACompatibility PdfACompatibility { get; set; }

        public PdfJpegImageQuality ImageQuality { get; set; }

        public bool ConvertImagesToJpeg { get; set; }

        public bool RasterizeImages { get; set; }

        public List<PdfAttachment> Attachments { get; } = new List<PdfAttachment>();
    }

    /// <summary>A file embedded into the exported PDF.</summary>
    public class PdfAttachment
    {
        /// <summary>
        /// This path is the only source of the attachment's bytes here, and the file is read when
        /// the export runs; the DevExpress class can also take the content through a Data property
        /// and has relationship and date properties, which this stub lacks.
        /// </summary>
        public string FilePath { get; set; }

        public string Type { get; set; }

        public string Description { get; set; }

        public string FileName { get; set; }
    }

    /// <summary>Lays out paragraphs, pictures and table rows top to bottom on A4 pages; fonts and alignment are not laid out.</summary>
    internal static class PdfWriter
    {
        private const double PageWidth = 595, PageHeight = 842, Margin = 50, Edge = 25, Pad = 2, Width = PageWidth - 2 * Margin;
        private const string AnsiHigh = "€‚ƒ„…†‡ˆ‰Š‹ŒŽ‘’“”•–—˜™š›œžŸ";

        private sealed class Line
        {
            public double Height;
            public readonly List<KeyValuePair<XPoint, string>> Texts = new List<KeyValuePair<XPoint, string>>();
            public readonly List<XRect> Boxes = new List<XRect>();
            public Shape Picture;
            public XSize PictureSize;
        }

        internal static void Write(Document doc, Stream stream, PdfExportOptions options)
        {
            PdfFonts.Use();
            // One 10 pt regular face draws all body, header and footer text, always in black. The
            // DevExpress export keeps the document's own fonts, sizes and colors.
            var font = new XFont("Segoe WP", 10, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            XGraphics measure = XGraphics.CreateMeasureContext(new XSize(PageWidth, PageHeight), XGraphicsUnit.Point, XPageDirection.Downwards);
            List<Line> body = Lines(doc.Blocks(0, doc.Text.Length), font, measure);
            Section section = doc.Sections[0];
            var pdf = new PdfSharp.Pdf.PdfDocument();
            XGraphics g = null;
            double y = 0, top = 0, bottom = 0;
            foreach (Line line in body.Count > 0 ? body : new List<Line> { new Line() })
            {
                if (g == null || y + line.Height > bottom && y > top)
                {
                    g?.Dispose();
                    g = XGraphics.FromPdfPage(pdf.AddPage());
                    int number = pdf.PageCount;
                    List<Line> header = Lines(Part(section.Headers, number), font, measure);
                    List<Line> footer = Lines(Part(section.Footers, number), font, measure);
                    y = Draw(g, header, Edge, font) + 12;
                    if (y < Margin) y = Margin;
                    top = y;
                    bottom = PageHeight - Edge - footer.Sum(l => l.Height);
                    Draw(g, footer, bottom, font);
                    bottom -= 12;
                }
                y = Draw(g, new List<Line> { line }, y, font);
            }
            g.Dispose();
            if (options.PdfACompatibility != PdfACompatibility.None) pdf.SetPdfA();
            EmbeddedFiles.Write(pdf, options.Attachments.Select(a => new PdfFileAttachment
            {
                FileName = a.FileName ?? Path.GetFileName(a.FilePath),
                Description = a.Description,
                Data = File.ReadAllBytes(a.FilePath),
                MimeType = a.Type
            }).ToList());
            pdf.Save(stream, false);
        }

        // The header or footer for a page: the first page's or even pages' own one when it has text.
        private static List<Block> Part(Dictionary<HeaderFooterType, SubDocument> parts, int page)
        {
            // Here page 1 takes the First part and even pages take the Even part whenever that
            // part has text. In DevExpress these apply only when different first page or different
            // odd and even pages is turned on.
            HeaderFooterType type = page == 1 ? HeaderFooterType.First : page % 2 == 0 ? HeaderFooterType.Even : HeaderFooterType.Primary;
            if (!parts.TryGetValue(type, out SubDocument part) || part.Text.Length == 0) parts.TryGetValue(HeaderFooterType.Primary, out part);
            return part?.Blocks(0, part.Text.Length) ?? new List<Block>();
        }

        private static double Draw(XGraphics g, List<Line> lines, double y, XFont font)
        {
            foreach (Line line in lines)
            {
                foreach (KeyValuePair<XPoint, string> text in line.Texts)
                {
                    g.DrawString(text.Value, font, XBrushes.Black, new XPoint(Margin + text.Key.X, y + text.Key.Y), XStringFormats.TopLeft);
                }
                foreach (XRect box in line.Boxes)
                {
                    g.DrawRectangle(new XPen(XColors.Gray, 0.5), Margin + box.X, y + box.Y, box.Width, box.Height);
                }
                if (line.Picture != null)
                {
                    using (var png = new MemoryStream())
                    {
                        line.Picture.Image.Save(png, ImageFormat.Png);
                        png.Position = 0;
                        g.DrawImage(XImage.FromStream(png), Margin, y, line.PictureSize.Width, line.PictureSize.Height);
                    }
                }
                y += line.Height;
            }
            return y;
        }

        private static List<Line> Lines(List<Block> blocks, XFont font, XGraphics measure)
        {
            double height = font.GetHeight();
            var lines = new List<Line>();
            foreach (Block block in blocks)
            {
                if (block.Picture != null)
                {
                    double w = block.Picture.WidthPt, h = block.Picture.HeightPt;
                    double scale = new[] { 1, Width / w, 600 / h }.Min();
                    lines.Add(new Line { Height = h * scale + Pad, Picture = block.Picture, PictureSize = new XSize(w * scale, h * scale) });
                }
                else if (block.Rows == null)
                {
                    foreach (string text in Wrap(block.Text, Width, font, measure))
                    {
                        var line = new Line { Height = height };
                        line.Texts.Add(new KeyValuePair<XPoint, string>(new XPoint(0, 0), text));
                        lines.Add(line);
                    }
                }
                else
                {
                    List<List<string>> cells = block.Rows.Select(r => r.Select(c => string.Join("\n", CellText(c))).ToList()).ToList();
                    double[] widths = Columns(cells, font, measure);
                    foreach (List<string> row in cells)
                    {
                        var line = new Line();
                        var wrapped = row.Select((c, i) => Wrap(c, widths[i] - 2 * Pad, font, measure)).ToList();
                        line.Height = wrapped.Select(w => w.Count).DefaultIfEmpty(1).Max() * height + 2 * Pad;
                        double x = 0;
                        for (int i = 0; i < wrapped.Count; i++)
                        {
                            for (int k = 0; k < wrapped[i].Count; k++)
                            {
                                line.Texts.Add(new KeyValuePair<XPoint, string>(new XPoint(x + Pad, Pad + k * height), wrapped[i][k]));
                            }
                            line.Boxes.Add(new XRect(x, 0, widths[i], line.Height));
                            x += widths[i];
                        }
                        lines.Add(line);
                    }
                }
            }
            return lines;
        }

        // A table inside a cell becomes lines of its rows.
        private static IEnumerable<string> CellText(List<Block> blocks) =>
            blocks.SelectMany(b => b.Rows == null
                ? (b.Picture == null ? new[] { b.Text } : new string[0])
                : b.Rows.Select(r => string.Join("  ", r.Select(c => string.Join(" ", CellText(c))))));

        // Every column gets what its longest line needs, as far as an equal share allows; the rest goes to the wider ones.
        private static double[] Columns(List<List<string>> rows, XFont font, XGraphics measure)
        {
            int count = rows.Select(r => r.Count).DefaultIfEmpty(1).Max();
            double[] need = new double[count];
            foreach (List<string> row in rows)
            {
                for (int i = 0; i < row.Count; i++)
                {
                    foreach (string part in row[i].Split('\n'))
                    {
                        need[i] = System.Math.Max(need[i], measure.MeasureString(Ansi(part), font).Width + 2 * Pad + 1);
                    }
                }
            }
            double share = Width / count;
            double[] widths = need.Select(n => System.Math.Min(n, share)).ToArray();
            double rest = Width - widths.Sum(), more = need.Select((n, i) => n - widths[i]).Sum();
            for (int i = 0; i < count; i++)
            {
                widths[i] += more > 0 ? rest * (need[i] - widths[i]) / more : rest / count;
            }
            return widths;
        }

        private static List<string> Wrap(string text, double width, XFont font, XGraphics measure)
        {
            var lines = new List<string>();
            foreach (string paragraph in Ansi(text).Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string next = line.Length == 0 ? word : line + " " + word;
                    if (measure.MeasureString(next, font).Width <= width || line.Length == 0 && word.Length <= 1)
                    {
                        line = next;
                        continue;
                    }
                    if (line.Length > 0) lines.Add(line);
                    line = word;
                    // A word wider than the column is broken where it no longer fits.
                    while (line.Length > 1 && measure.MeasureString(line, font).Width > width)
                    {
                        int n = line.Length - 1;
                        while (n > 1 && measure.MeasureString(line.Substring(0, n), font).Width > width) n--;
                        lines.Add(line.Substring(0, n));
                        line = line.Substring(n);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        // The font is WinAnsi encoded: other characters print as '?'.
        private static string Ansi(string text) =>
            new string((text ?? "").Select(c => c == '\n' || c >= ' ' && c < 127 || c >= 160 && c <= 255 || AnsiHigh.IndexOf(c) >= 0 ? c : c < ' ' ? ' ' : '?').ToArray());
    }

    /// <summary>PDFsharp needs font files: the Segoe WP font that ships with PDFsharp serves every font name.</summary>
    internal sealed class PdfFonts : IFontResolver
    {
        internal static void Use()
        {
            if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new PdfFonts();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo("SegoeWP");

        public byte[] GetFont(string faceName) => PdfSharp.WPFonts.FontDataHelper.SegoeWP;
    }
}
