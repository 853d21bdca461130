/*
 * Stand-in for the parts of the iText 7 kernel that PdfService calls (iText is not served here):
 * the writer that names the output file, the PDF document, colours and the standard fonts. The
 * drawing itself is handed on to PdfPig's PdfDocumentBuilder in Layout.cs.
 */
using UglyToad.PdfPig.Fonts.Standard14Fonts;

namespace iText.IO.Font.Constants
{
    /// <summary>
    /// The PDF names of the standard fonts used by the app; no font file is needed for them.
    /// </summary>
    public static class StandardFonts
    {
        public const string HELVETICA = "Helvetica";
        public const string HELVETICA_BOLD = "Helvetica-Bold";
        public const string HELVETICA_OBLIQUE = "Helvetica-Oblique";
    }
}

namespace iText.Kernel.Font
{
    public sealed class PdfFont
    {
        internal Standard14Font Standard { get; }

        internal PdfFont(Standard14Font standard) => Standard = standard;
    }

    public static class PdfFontFactory
    {
        /// <summary>
        /// "Helvetica-Bold" becomes PdfPig's HelveticaBold; an unknown name throws.
        /// </summary>
        public static PdfFont CreateFont(string fontProgram)
            => new PdfFont(Enum.Parse<Standard14Font>(fontProgram.Replace("-", "")));
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        internal byte R { get; }
        internal byte G { get; }
        internal byte B { get; }

        internal Color(byte r, byte g, byte b) => (R, G, B) = (r, g, b);
    }

    public static class ColorConstants
    {
        public static readonly Color BLUE = new(0, 0, 255);
        public static readonly Color GRAY = new(128, 128, 128);
        public static readonly Color GREEN = new(0, 255, 0);
        public static readonly Color RED = new(255, 0, 0);
    }
}

namespace iText.Kernel.Pdf
{
    /// <summary>
    /// Names the file the finished document is written to.
    /// </summary>
    public sealed class PdfWriter : IDisposable
    {
        internal string Path { get; }

        public PdfWriter(string filename) => Path = filename;

        public void Dispose()
        {
        }
    }

    public sealed class PdfDocument : IDisposable
    {
        internal PdfWriter Writer { get; }

        public PdfDocument(PdfWriter writer) => Writer = writer;

        public void Dispose()
        {
        }
    }
}
