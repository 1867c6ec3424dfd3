// Stand-in part shared by Word.cs, Excel.cs and PowerPoint.cs (the Office host programs): a file that an Office
// program has open, and the PDF that its ExportAsFixedFormat writes. The content is kept as it is, not read.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace OfficeStandIn
{
    internal class OfficeFile
    {
        internal readonly string Path;
        internal readonly bool ReadOnly;
        private readonly byte[] data = new byte[0];

        // path null: a new, empty document
        internal OfficeFile(string path, bool readOnly)
        {
            if (path != null && !File.Exists(path))
                throw new COMException("The file could not be found: " + path);
            if (path != null)
                data = File.ReadAllBytes(path);
            Path = path;
            ReadOnly = readOnly;
        }

        internal void Save()
        {
            if (Path == null || ReadOnly)
                throw new COMException("The document is read-only or has no file name.");
            File.WriteAllBytes(Path, data);
        }

        internal void SaveAs(string path) => File.WriteAllBytes(path, data);

        // A one-page PDF (blank page: the stand-in lays out nothing).
        internal static void WritePdf(string path)
        {
            string[] objects = { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Resources<<>>>>" };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj").Append(objects[i]).Append("endobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer<</Size ").Append(objects.Length + 1).Append("/Root 1 0 R>>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        }
    }
}
