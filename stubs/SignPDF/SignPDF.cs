// Stand-in for the bundled Java runtime (OpenJDKJRE\bin\java.exe) running the product's signer SignPDF.jar, which
// cannot be had: the main app's build puts this program at OpenJDKJRE\bin\java.exe. Sign and inspect start it as
//   java.exe -jar "<app>\SignPDF.jar" <mode> "<pdf>" "(<date>) <name>" ["<image>"] ["<font ttf>"]
// (mode 1 sign, 2 inspect). It writes the text, and the image when given, onto every page of the PDF in place (the
// signer bottom left, the inspector bottom right), with the font file given last, else a machine font with Hangul.
// A missing or unreadable PDF leaves the file as it was and exits 1.
using System;
using System.IO;
using System.Linq;

static class SignPDF
{
    static int Main(string[] args)
    {
        if (args.Length < 5 || args[0] != "-jar" || args[2] != "1" && args[2] != "2")
        {
            Console.Error.WriteLine("usage: java -jar SignPDF.jar <1|2> <pdf> <text> [<image>] [<font ttf>]");
            return 2;
        }
        string font = args.Length > 5 && args.Last().EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) ? args.Last() : null;
        string image = args.Skip(5).FirstOrDefault(a => a != font);
        try
        {
            File.WriteAllBytes(args[3], PdfStamp.Stamp(File.ReadAllBytes(args[3]), args[4], image, font, int.Parse(args[2])));
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
    }
}
