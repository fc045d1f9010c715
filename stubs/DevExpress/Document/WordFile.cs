// Stand-in for DevExpress RichEdit's Word import and export; not the real library: reads and writes the text of .docx/.dotx files through DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OX = global::DocumentFormat.OpenXml;
using Pkg = global::DocumentFormat.OpenXml.Packaging;
using W = global::DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraRichEdit.API.Native
{
    internal static class WordFile
    {
        /// <summary>Reads body, tables, headers and footers; each section of the file gives a section.</summary>
        internal static void Load(Document doc, string fileName, List<Section> sections)
        {
            // Only text, tables, headers and footers are read. Character and paragraph formatting,
            // styles and numbering are dropped, while DevExpress loads them with the document.
            using (FileStream stream = File.OpenRead(fileName))
            using (Pkg.WordprocessingDocument word = Pkg.WordprocessingDocument.Open(stream, false))
            {
                Pkg.MainDocumentPart main = word.MainDocumentPart;
                W.Body body = main?.Document?.Body;
                if (body == null) return;
                var sb = new StringBuilder();
                ReadBlocks(body, sb);
                doc.InsertRaw(0, sb.ToString());
                // Each section's headers and footers go into a section of their own, but the body
                // text is inserted once as a whole. In DevExpress each section covers its own
                // range of the text.
                foreach (W.SectionProperties properties in body.Descendants<W.SectionProperties>())
                {
                    var section = new Section();
                    foreach (W.HeaderReference reference in properties.Elements<W.HeaderReference>())
                    {
                        if (main.GetPartById(reference.Id) is Pkg.HeaderPart part) Fill(Section.Get(section.Headers, Kind(reference.Type)), part.Header);
                    }
                    foreach (W.FooterReference reference in properties.Elements<W.FooterReference>())
                    {
                        if (main.GetPartById(reference.Id) is Pkg.FooterPart part) Fill(Section.Get(section.Footers, Kind(reference.Type)), part.Footer);
                    }
                    sections.Add(section);
                }
            }
        }

        private static HeaderFooterType Kind(OX.EnumValue<W.HeaderFooterValues> type)
        {
            string name = type?.InnerText;
            return name == "first" ? HeaderFooterType.First : name == "even" ? HeaderFooterType.Even : HeaderFooterType.Primary;
        }

        private static void Fill(SubDocument part, OX.OpenXmlElement root)
        {
            if (root == null) return;
            var sb = new StringBuilder();
            ReadBlocks(root, sb);
            part.InsertRaw(part.Text.Length, sb.ToString());
        }

        private static void ReadBlocks(OX.OpenXmlElement parent, StringBuilder sb)
        {
            foreach (OX.OpenXmlElement element in parent.Elements())
            {
                if (element is W.Paragraph)
                {
                    ReadInline(element, sb);
                    sb.Append('\n');
                }
                else if (element is W.Table)
                {
                    sb.Append(SubDocument.TableStart);
                    foreach (W.TableRow row in element.Descendants<W.TableRow>().Where(r => r.Ancestors<W.Table>().First() == element))
                    {
                        foreach (W.TableCell cell in row.Descendants<W.TableCell>().Where(c => c.Ancestors<W.TableRow>().First() == row))
                        {
                            var text = new StringBuilder();
                            ReadBlocks(cell, text);
                            // The last paragraph of a cell ends with the cell, not with a paragraph mark.
                            if (text.Length > 0 && text[text.Length - 1] == '\n') text.Length--;
                            sb.Append(text).Append(SubDocument.CellEnd);
                        }
                        sb.Append(SubDocument.RowEnd);
                    }
                    sb.Append(SubDocument.TableEnd);
                }
                else if (!(element is W.SectionProperties) && !(element is W.TableCellProperties))
                {
                    // Content controls and custom XML hold paragraphs and tables of their own.
                    ReadBlocks(element, sb);
                }
            }
        }

        private static void ReadInline(OX.OpenXmlElement parent, StringBuilder sb)
        {
            foreach (OX.OpenXmlElement element in parent.Elements())
            {
                switch (element)
                {
                    case W.Text text:
                        sb.Append(text.Text);
                        break;
                    case W.TabChar _:
                        sb.Append('\t');
                        break;
                    case W.Break _:
                    case W.CarriageReturn _:
                        sb.Append('\n');
                        break;
                    case W.NoBreakHyphen _:
                        sb.Append('-');
                        break;
                    // Field codes, deleted text, drawings and text boxes are not part of the text.
                    case W.FieldCode _:
                    case W.DeletedRun _:
                    case W.DeletedText _:
                    // Drawings and pictures in a loaded file are dropped here, while DevExpress
                    // loads them into the document as inline pictures.
                    case W.Drawing _:
                    case W.Picture _:
                    case W.EmbeddedObject _:
                    case OX.AlternateContent _:
                    case W.ParagraphProperties _:
                    case W.RunProperties _:
                        break;
                    default:
                        ReadInline(element, sb);
                        break;
                }
            }
        }

        /// <summary>Writes the text as a Word file: paragraphs, tables, and the first section's headers and footers.</summary>
        internal static void Save(Document doc, string fileName)
        {
            // Only plain text and bordered tables are written. Formatting and pictures are lost,
            // while DevExpress keeps them when it saves a document.
            using (Pkg.WordprocessingDocument word = Pkg.WordprocessingDocument.Create(fileName, OX.WordprocessingDocumentType.Document))
            {
                Pkg.MainDocumentPart main = word.AddMainDocumentPart();
                var body = new W.Body();
                WriteBlocks(body, doc.Blocks(0, doc.Text.Length));
                var properties = new W.SectionProperties();
                Section section = doc.Sections[0];
                foreach (KeyValuePair<HeaderFooterType, SubDocument> header in section.Headers.Where(h => h.Value.Text.Length > 0))
                {
                    Pkg.HeaderPart part = main.AddNewPart<Pkg.HeaderPart>();
                    part.Header = new W.Header();
                    WriteBlocks(part.Header, header.Value.Blocks(0, header.Value.Text.Length));
                    properties.Append(new W.HeaderReference { Type = Value(header.Key), Id = main.GetIdOfPart(part) });
                }
                foreach (KeyValuePair<HeaderFooterType, SubDocument> footer in section.Footers.Where(h => h.Value.Text.Length > 0))
                {
                    Pkg.FooterPart part = main.AddNewPart<Pkg.FooterPart>();
                    part.Footer = new W.Footer();
                    WriteBlocks(part.Footer, footer.Value.Blocks(0, footer.Value.Text.Length));
                    properties.Append(new W.FooterReference { Type = Value(footer.Key), Id = main.GetIdOfPart(part) });
                }
                body.Append(properties);
                main.Document = new W.Document(body);
            }
        }

        private static W.HeaderFooterValues Value(HeaderFooterType type) =>
            type == HeaderFooterType.First ? W.HeaderFooterValues.First : type == HeaderFooterType.Even ? W.HeaderFooterValues.Even : W.HeaderFooterValues.Default;

        private static void WriteBlocks(OX.OpenXmlElement parent, List<Block> blocks)
        {
            foreach (Block block in blocks)
            {
                if (block.Rows == null)
                {
                    // Pictures are not written; their place stays an empty paragraph.
                    parent.Append(new W.Paragraph(new W.Run(new W.Text(block.Text ?? "") { Space = OX.SpaceProcessingModeValues.Preserve })));
                    continue;
                }
                if (block.Rows.Count == 0) continue;
                int columns = block.Rows.Max(r => r.Count);
                var border = new W.TableBorders(
                    new W.TopBorder { Val = W.BorderValues.Single, Size = 4 }, new W.LeftBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.BottomBorder { Val = W.BorderValues.Single, Size = 4 }, new W.RightBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4 }, new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4 });
                var table = new W.Table(new W.TableProperties(new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct }, border),
                    new W.TableGrid(Enumerable.Range(0, columns).Select(i => new W.GridColumn { Width = (9000 / columns).ToString() })));
                foreach (List<List<Block>> row in block.Rows)
                {
                    var tableRow = new W.TableRow();
                    foreach (List<Block> cell in row)
                    {
                        var tableCell = new W.TableCell();
                        WriteBlocks(tableCell, cell);
                        // A cell must end with a paragraph.
                        if (!(tableCell.LastChild is W.Paragraph)) tableCell.Append(new W.Paragraph());
                        tableRow.Append(tableCell);
                    }
                    table.Append(tableRow);
                }
                parent.Append(table);
            }
        }
    }
}
