/*
 * Converts Excel, Word and PowerPoint files to PDF by driving the Office applications through COM
 * interop. The three export methods follow one sequence: check that the source exists, maybe
 * rename it, open it in a new application instance and export. In finally they close the document,
 * quit the application only when it has no open documents left, and move the file back to its
 * name. The static helpers decide the rename: a newer-format extension with zip-signature content
 * is opened under its name minus the last character. Failures inside the try are logged and
 * returned as false.
 */
using log4net;
using System;
using IOPath = System.IO.Path;
using System.IO;

namespace iNotePC_v3.util
{
    class OfficeHelper
    {
        public const string LegacyPowerPointExt    = ".ppt";
        public const string ExtendedPowerPointExt  = ".pptx";
        public const string LegacyWordExt          = ".doc";
        public const string ExtendedWordExt        = ".docx";
        public const string LegacyExcelExt         = ".xls";
        public const string ExtendedExcelExt       = ".xlsx";

        /// <summary>
        /// Case-insensitive test for the .pptx, .docx and .xlsx endings; a null filename throws.
        /// </summary>
        public static bool IsExtendedExtension(string filename)
        {
            return filename.EndsWith(ExtendedPowerPointExt, StringComparison.CurrentCultureIgnoreCase)
                || filename.EndsWith(ExtendedWordExt, StringComparison.CurrentCultureIgnoreCase)
                || filename.EndsWith(ExtendedExcelExt, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Compares the first four bytes with the zip local file header signature, the letters PK
        /// followed by bytes 3 and 4. A file shorter than four bytes, or one that cannot be opened,
        /// gives false, and open errors are logged.
        /// </summary>
        public static bool CheckFileIsZip(string filename)
        {
            try
            {
                using (var fo = File.OpenRead(filename))
                {
                    byte[] tempBytes = new byte[4];
                    if (fo.Read(tempBytes, 0, 4) == 4)
                    {
                        return tempBytes[0] == 0x50 && tempBytes[1] == 0x4b && tempBytes[2] == 0x03 && tempBytes[3] == 0x04;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(typeof(OfficeHelper)).Error("error while testing file [" + filename + "]", ex);
            }
            return false;
        }

        /// <summary>
        /// Instance logger for the export methods; the static CheckFileIsZip fetches its own logger
        /// instead.
        /// </summary>
        private log4net.ILog log = LogManager.GetLogger(typeof(OfficeHelper));

        public bool ExportExcelToPDF(string sourcePath, string targetPath) {
            Microsoft.Office.Interop.Excel.Application excelApp = null;
            Microsoft.Office.Interop.Excel.Workbook excelWorkBook = null;
            String tempName = null;
            try {
                if (!File.Exists(sourcePath))
                {
                    throw new Exception("처리할 엑셀 파일을 찾을 수 없습니다");
                }

                // patched is true only for a newer-format extension with zip content; the name
                // then loses its last character, so a.xlsx becomes a.xls. Otherwise tempName
                // equals sourcePath and no rename happens.
                bool patched = IsExtendedExtension(sourcePath) && CheckFileIsZip(sourcePath);
                tempName = sourcePath.Substring(0, sourcePath.Length - (patched ? 1 : 0));
                // The file is moved, not copied, so the finally block moves it back under its
                // original name.
                if (tempName != sourcePath && File.Exists(sourcePath))
                {
                    log.Info("temp-renaming to " + tempName);
                    File.Move(sourcePath, tempName);
                }

                excelApp = new Microsoft.Office.Interop.Excel.Application();
                // The workbook is opened under the temporary name, and the PDF is written to
                // targetPath.
                excelWorkBook = excelApp.Workbooks.Open(tempName);
                excelWorkBook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF, targetPath);
            } 
            catch (Exception ex)
            {
                log.Error("Excel convert to PDF failed!!", ex);
                return false;
            }
            finally
            {
                if (excelWorkBook != null) {
                    excelWorkBook.Close();
                }

                // Quit runs only when no workbook is left open in this instance after the close
                // above.
                if (excelApp != null && excelApp.Workbooks.Count == 0)
                {
                    excelApp.Quit();
                }
                // The name is restored also after a failed export, because this runs in finally.
                if (tempName != null && tempName != sourcePath) {
                    log.Info("restoring to original file [" + sourcePath + "]");
                    File.Move(tempName, sourcePath);
                }
            }
            return true;
        }

        public bool ExportWordToPDF(string sourcePath, string targetPath)
        {
            Microsoft.Office.Interop.Word.Application wordApp = null;
            Microsoft.Office.Interop.Word.Document wordDoc = null;
            string tempName = null;
            try
            {
                if (!File.Exists(sourcePath))
                {
                    throw new Exception("처리할 워드 파일을 찾을 수 없습니다");
                }

                // Same rename rule as the Excel export, so a.docx is opened as a.doc.
                bool patched = IsExtendedExtension(sourcePath) && CheckFileIsZip(sourcePath);
                tempName = sourcePath.Substring(0, sourcePath.Length - (patched ? 1 : 0));
                if (tempName != sourcePath && File.Exists(sourcePath))
                {
                    log.Info("temp-renaming to " + tempName);
                    File.Move(sourcePath, tempName);
                }


                wordApp = new Microsoft.Office.Interop.Word.Application();
                wordDoc = wordApp.Documents.Add();
                wordDoc = wordApp.Documents.Open(tempName);
                wordDoc.ExportAsFixedFormat(targetPath, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF);
            }
            catch (Exception ex)
            {
                log.Error("Excel convert to PDF failed!!", ex);
                return false;
            }
            finally
            {
                if (wordDoc != null)
                {
                    wordDoc.Close();
                }
                // Quit runs only when no document is left open in this instance after the close
                // above.
                if (wordApp != null && wordApp.Documents.Count == 0)
                {
                    wordApp.Quit();
                }
                if (tempName != null && tempName != sourcePath)
                {
                    log.Info("restoring to original file [" + sourcePath + "]");
                    File.Move(tempName, sourcePath);
                }
            }

            return true;
        }

        public bool ExportPowerpointToPDF(string sourcePath, string targetPath)
        {
            Microsoft.Office.Interop.PowerPoint.Application pptApp = null;
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;
            string tempName = null;
            try
            {
                if (!File.Exists(sourcePath))
                {
                    throw new Exception("처리할 파워포인트 파일을 찾을 수 없습니다");
                }

                // Same rename rule again, so a.pptx is opened as a.ppt.
                bool patched = IsExtendedExtension(sourcePath) && CheckFileIsZip(sourcePath);
                tempName = sourcePath.Substring(0, sourcePath.Length - (patched ? 1 : 0));

                if (tempName != sourcePath && File.Exists(sourcePath))
                {
                    log.Info("temp-renaming to " + tempName);
                    File.Move(sourcePath, tempName);
                }

                pptApp = new Microsoft.Office.Interop.PowerPoint.Application();
                
                // The three MsoTriState arguments follow the Presentations.Open order: read-only
                // true, untitled false, no window.
                pptPresentation = pptApp.Presentations.Open(tempName, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
                pptPresentation.ExportAsFixedFormat(targetPath, Microsoft.Office.Interop.PowerPoint.PpFixedFormatType.ppFixedFormatTypePDF);
            }
            catch (Exception ex)
            {
                log.Error("Powerpoint convert to PDF failed!!", ex);
                return false;
            }
            finally
            {
                if (pptPresentation != null)
                {
                    pptPresentation.Close();
                }
                // Quit runs only when no presentation is left open after the close above.
                if (pptApp != null && pptApp.Presentations.Count == 0)
                {
                    pptApp.Quit();
                }
                if (tempName != null && tempName != sourcePath)
                {
                    log.Info("restoring to original file [" + sourcePath + "]");
                    File.Move(tempName, sourcePath);
                }
            }
            return true;
        }
    }
}
