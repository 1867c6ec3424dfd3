// Stand-in part shared by Word.cs, Excel.cs, PowerPoint.cs and EDOffice.cs (the Office host programs): a file that an
// Office program has open, the PDF that its ExportAsFixedFormat writes, the printer (PrintOut writes the document as a
// PDF into %TEMP%\iNote printer), and the window of Word and PowerPoint (stubs/OfficeWindow, beside Office.dll as
// WINWORD.exe and POWERPNT.exe). The content is kept as it is, not read.
using System.Collections.Generic;
using System.Diagnostics;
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

        // The printer stand-in: the document printed is a PDF of its name in %TEMP%\iNote printer.
        internal void Print()
        {
            string printer = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "iNote printer");
            Directory.CreateDirectory(printer);
            WritePdf(System.IO.Path.Combine(printer, System.IO.Path.GetFileNameWithoutExtension(Path) + ".pdf"));
        }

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

    // The main window of Word or PowerPoint: the program (WINWORD or POWERPNT) beside Office.dll, showing the name of
    // the open document. Show returns once the window is up.
    internal class OfficeWindow
    {
        private readonly string program;
        private Process process;

        internal OfficeWindow(string program) => this.program = program;

        internal void Show(string document)
        {
            string folder = Path.GetDirectoryName(typeof(OfficeWindow).Assembly.Location);
            process = Process.Start(Path.Combine(folder, program + ".exe"), "\"" + Path.GetFileName(document) + "\"");
            process.WaitForInputIdle();
        }

        internal int Handle => process == null ? 0 : process.MainWindowHandle.ToInt32();

        internal void Close()
        {
            process?.Kill();
            process?.WaitForExit();
            process = null;
        }
    }
}
