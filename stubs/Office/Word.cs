// Stand-in for Microsoft Word, driven through Microsoft.Office.Interop.Word: only the members i-Note PC calls.
// Documents open and save the given file as it is; ExportAsFixedFormat writes a PDF; PrintOut hands the document to
// the printer stand-in (a PDF in %TEMP%\iNote printer). Made visible with a document open, Word shows its window (the
// process WINWORD, showing the document's name) until Quit.
using System.Collections.Generic;
using OfficeStandIn;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat
    {
        wdExportFormatPDF = 17
    }

    public interface _Application
    {
        void Quit();
    }

    public interface _Document
    {
        void Close();
    }

    public class Application : _Application
    {
        private readonly OfficeWindow window = new OfficeWindow("WINWORD");
        private bool visible;

        // WordControl opens the document, then makes Word visible.
        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (visible && Documents.Count > 0)
                    window.Show(Documents.open[0].file.Path);
            }
        }

        public Documents Documents { get; } = new Documents();

        public void Quit()
        {
            Documents.open.Clear();
            window.Close();
        }
    }

    public class Documents
    {
        internal readonly List<Document> open = new List<Document>();

        public int Count => open.Count;

        public Document Add() => Track(new Document(this, new OfficeFile(null, false)));

        public Document Open(object FileName, object ReadOnly = null) => Track(new Document(this, new OfficeFile((string)FileName, ReadOnly is true)));

        private Document Track(Document document)
        {
            open.Add(document);
            return document;
        }
    }

    public class Document : _Document
    {
        private readonly Documents documents;
        internal readonly OfficeFile file;

        internal Document(Documents documents, OfficeFile file)
        {
            this.documents = documents;
            this.file = file;
        }

        public bool Saved { get; set; } = true;

        public void Save()
        {
            file.Save();
            Saved = true;
        }

        public void PrintOut() => file.Print();

        public void Close() => documents.open.Remove(this);

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat) => OfficeFile.WritePdf(OutputFileName);
    }
}
