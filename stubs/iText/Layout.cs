/*
 * Stand-in for the parts of the iText 7 layout API that PdfService calls (iText is not served
 * here). Document lays paragraphs and two-column tables out from the top of A4 pages down, with
 * word wrap, font, size, colour, centring and bottom margins, starts a new page when one fills,
 * and writes the file at Close. The drawing is handed on to PdfPig's PdfDocumentBuilder with the
 * standard fonts, so no font files are needed.
 */
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using iText.Layout.Properties;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace iText.Layout.Properties
{
    public enum TextAlignment
    {
        LEFT,
        CENTER
    }
}

namespace iText.Layout.Element
{
    /// <summary>
    /// What Document.Add accepts: a Paragraph or a Table.
    /// </summary>
    public interface IBlockElement
    {
    }

    public sealed class Paragraph : IBlockElement
    {
        internal string Text { get; }
        internal PdfFont? Font { get; private set; }
        internal float FontSize { get; private set; } = 12;
        internal TextAlignment Alignment { get; private set; }
        internal float MarginBottom { get; private set; } = 4;
        internal Color? FontColor { get; private set; }

        public Paragraph(string text) => Text = text;

        public Paragraph SetFont(PdfFont font) { Font = font; return this; }
        public Paragraph SetFontSize(float fontSize) { FontSize = fontSize; return this; }
        public Paragraph SetTextAlignment(TextAlignment alignment) { Alignment = alignment; return this; }
        public Paragraph SetMarginBottom(float value) { MarginBottom = value; return this; }
        public Paragraph SetFontColor(Color? fontColor) { FontColor = fontColor; return this; }
    }

    public sealed class Cell
    {
        internal List<Paragraph> Paragraphs { get; } = new();

        public Cell Add(Paragraph element) { Paragraphs.Add(element); return this; }
    }

    /// <summary>
    /// Cells fill the columns left to right, a new row each time a row is full.
    /// </summary>
    public sealed class Table : IBlockElement
    {
        internal int Columns { get; }
        internal List<Cell> Cells { get; } = new();

        public Table(int numColumns) => Columns = numColumns;

        /// <summary>
        /// Tables always span the width between the page margins here.
        /// </summary>
        public Table UseAllAvailableWidth() => this;

        public Table AddCell(Cell cell) { Cells.Add(cell); return this; }
    }
}

namespace iText.Layout
{
    public sealed class Document
    {
        private const double Margin = 36;
        private const double CellPadding = 4;

        private readonly PdfDocument _pdf;
        private readonly PdfDocumentBuilder _builder = new();
        private readonly Dictionary<Standard14Font, PdfDocumentBuilder.AddedFont> _fonts = new();
        private PdfPageBuilder _page = null!;
        /// <summary>
        /// Top of the free space on the current page, in PDF points from the bottom edge.
        /// </summary>
        private double _top;

        public Document(PdfDocument pdf)
        {
            _pdf = pdf;
            NewPage();
        }

        private double Width => _page.PageSize.Width - 2 * Margin;

        public Document Add(IBlockElement element)
        {
            if (element is Table table)
                AddTable(table);
            else
                AddParagraph((Paragraph)element);
            return this;
        }

        /// <summary>
        /// Writes every page laid out so far to the writer's file.
        /// </summary>
        public void Close() => File.WriteAllBytes(_pdf.Writer.Path, _builder.Build());

        private void NewPage()
        {
            _page = _builder.AddPage(PageSize.A4);
            _top = _page.PageSize.Height - Margin;
        }

        private void AddParagraph(Paragraph p)
        {
            foreach (string line in Wrap(p, Width))
            {
                if (_top - LineHeight(p) < Margin)
                    NewPage();
                _top = DrawLine(p, line, Margin, Width, _top);
            }
            _top -= p.MarginBottom;
        }

        private void AddTable(Table table)
        {
            double columnWidth = Width / table.Columns;
            foreach (Cell[] row in table.Cells.Chunk(table.Columns))
            {
                var lines = row.Select(c => c.Paragraphs
                    .SelectMany(p => Wrap(p, columnWidth - 2 * CellPadding).Select(l => (p, l))).ToList()).ToList();
                double height = lines.Max(cell => cell.Sum(x => LineHeight(x.p))) + 2 * CellPadding;
                if (_top - height < Margin)
                    NewPage();

                for (int i = 0; i < row.Length; i++)
                {
                    double left = Margin + i * columnWidth;
                    _page.DrawRectangle(new PdfPoint(left, _top - height), columnWidth, height, 0.5);
                    double top = _top - CellPadding;
                    foreach (var (p, l) in lines[i])
                        top = DrawLine(p, l, left + CellPadding, columnWidth - 2 * CellPadding, top);
                }
                _top -= height;
            }
        }

        private static double LineHeight(Paragraph p) => p.FontSize * 1.2;

        /// <summary>
        /// Draws one line below top and returns the top of the next line.
        /// </summary>
        private double DrawLine(Paragraph p, string line, double left, double width, double top)
        {
            var font = FontOf(p);
            if (p.Alignment == TextAlignment.CENTER)
                left += (width - Measure(p, line)) / 2;
            if (p.FontColor is Color c)
                _page.SetTextAndFillColor(c.R, c.G, c.B);
            _page.AddText(line, p.FontSize, new PdfPoint(left, top - p.FontSize), font);
            _page.ResetColor();
            return top - LineHeight(p);
        }

        /// <summary>
        /// Breaks the text at spaces so that each line fits the width; a single word wider than
        /// the width stands alone on its line.
        /// </summary>
        private IEnumerable<string> Wrap(Paragraph p, double width)
        {
            string line = "";
            foreach (string word in p.Text.Split(' '))
            {
                string next = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && Measure(p, next) > width)
                {
                    yield return line;
                    next = word;
                }
                line = next;
            }
            yield return line;
        }

        private double Measure(Paragraph p, string text)
        {
            var letters = _page.MeasureText(text, p.FontSize, new PdfPoint(0, 0), FontOf(p));
            return letters.Count == 0 ? 0 : letters[^1].EndBaseLine.X;
        }

        private PdfDocumentBuilder.AddedFont FontOf(Paragraph p)
        {
            var standard = p.Font?.Standard ?? Standard14Font.Helvetica;
            if (!_fonts.TryGetValue(standard, out var font))
                _fonts[standard] = font = _builder.AddStandard14Font(standard);
            return font;
        }
    }
}
