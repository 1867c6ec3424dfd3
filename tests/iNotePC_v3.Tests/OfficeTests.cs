/*
 * Calls OfficeHelper's Word, Excel and PowerPoint exports to PDF in a fresh temp folder per test.
 * Each export gets a small note file written by Note and must return true, write a file that
 * starts with the PDF header, and leave the note under its own name. No file may remain under the
 * extension with its trailing x dropped. A missing note must make the export return false and
 * write nothing.
 */
using System;
using System.IO;
using iNotePC_v3.util;
using Xunit;

namespace iNotePC_v3.Tests
{
    /// <summary>
    /// Converting a note to PDF (OfficeHelper), on the Office stand-ins of stubs/Office.
    /// </summary>
    public class OfficeTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "inote-office-" + Guid.NewGuid().ToString("N"));

        public OfficeTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        // An Office 2007+ note: a zip package, which the export opens under the old extension.
        string Note(string name)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, new byte[] { 0x50, 0x4b, 0x03, 0x04, 0x14, 0x00 });
            return path;
        }

        [Fact]
        public void ExportToPDF_WritesThePdf_AndTheNoteKeepsItsName()
        {
            var helper = new OfficeHelper();
            var exports = new (Func<string, string, bool> export, string note)[]
            {
                (helper.ExportWordToPDF, "word.docx"), (helper.ExportExcelToPDF, "excel.xlsx"), (helper.ExportPowerpointToPDF, "ppt.pptx")
            };

            foreach (var (export, name) in exports)
            {
                string note = Note(name), pdf = Path.Combine(dir, name + ".pdf");

                Assert.True(export(note, pdf));

                Assert.StartsWith("%PDF-", File.ReadAllText(pdf));
                Assert.True(File.Exists(note));
                // For word.docx this checks that word.doc does not exist, so the copy under the
                // old extension is gone after the export.
                Assert.False(File.Exists(note.TrimEnd('x')));
            }
        }

        [Fact]
        public void ExportToPDF_FailsForAMissingNote_AndWritesNoPdf()
        {
            string pdf = Path.Combine(dir, "note.pdf");

            // The note was never written, so the export returns false and the check on the next
            // line requires that no PDF was created.
            Assert.False(new OfficeHelper().ExportWordToPDF(Path.Combine(dir, "missing.docx"), pdf));

            Assert.False(File.Exists(pdf));
        }
    }
}
