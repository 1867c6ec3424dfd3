// Part of the stand-ins stubs/SignPDF (the signer) and stubs/iNoteServer (the timestamp service), linked into both:
// writes a line of text, and an image when one is given, onto every page of a PDF with PDFsharp.
using System;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

static class PdfStamp
{
    // PDFsharp takes its fonts from a resolver: every face is the one TTF file named here
    class FileFontResolver : IFontResolver
    {
        public string FontFile;
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new FontResolverInfo("stamp");
        public byte[] GetFont(string faceName) => File.ReadAllBytes(FontFile);
    }

    static readonly FileFontResolver resolver = new FileFontResolver();

    // A font of the machine with Hangul: Windows' Malgun Gothic; elsewhere a Nanum font if there is one, else any TTF
    static string MachineFont()
    {
        string malgun = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "malgun.ttf");
        if (File.Exists(malgun))
            return malgun;
        string[] ttf = Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories);
        return ttf.FirstOrDefault(f => Path.GetFileName(f).StartsWith("Nanum")) ?? ttf.FirstOrDefault(f => Path.GetFileName(f) == "DejaVuSans.ttf") ?? ttf[0];
    }

    // The stamped PDF; throws when pdf is no readable PDF. The font is chosen at the first call (fontFile where it
    // exists, else the machine's). place: 1 bottom left, 2 bottom right, 3 top right
    public static byte[] Stamp(byte[] pdf, string text, string image, string fontFile, int place)
    {
        if (GlobalFontSettings.FontResolver == null)
        {
            resolver.FontFile = fontFile != null && File.Exists(fontFile) ? fontFile : MachineFont();
            GlobalFontSettings.FontResolver = resolver;
        }
        using (PdfDocument doc = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Modify))
        using (MemoryStream stamped = new MemoryStream())
        {
            XFont font = new XFont("stamp", 10);
            foreach (PdfPage page in doc.Pages)
            {
                using (XGraphics g = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
                {
                    double width = g.MeasureString(text, font).Width, x = place == 1 ? 20 : page.Width.Point - 20 - width;
                    double y = place == 3 ? 30 : page.Height.Point - 20;
                    g.DrawString(text, font, XBrushes.Black, x, y);
                    if (image != null)
                        using (XImage img = XImage.FromFile(image))
                            g.DrawImage(img, x, y - 14 - 40, 40.0 * img.PixelWidth / img.PixelHeight, 40);
                }
            }
            doc.Save(stamped);
            return stamped.ToArray();
        }
    }
}
