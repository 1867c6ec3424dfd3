/*
 * Exports and backs up one project, and handles the project context menu of the main window. Both
 * export methods first close the chooser dialog. A worker thread then loads the project and its
 * notes from the local database into shared fields and builds a temp folder holding an Excel
 * workbook (through COM interop) and the notes' stored files. It zips that folder to the chosen
 * path, deletes the folder and hides the progress window through the dispatcher. ExportFileList
 * copies stored files out of strVinePath, with CopyFile picking free names, and CopiedFileName
 * predicts those names for the backup workbook. The click and key handlers open the project
 * dialogs, reading either the local database or the server depending on CurFolderStatus.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using iNotePC_v3.Setting;
using System.Diagnostics;
using System.Threading;
using iNotePC_v3.UTIL;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Backs up a project into a zip on a worker thread. The workbook lists the project record
        /// and each note, the notes' note and preserve files are copied beside it under their
        /// stored names, and everything is zipped to strPath. Errors inside the worker are shown in
        /// message boxes, and the progress window is hidden at the end of the worker on every path.
        /// </summary>
        public void ProcessExportContentBackup(ExportContentWindow window, string prjid, string strPath)
        {
            logger.Debug("============ ProcessExportContentBackup Started ============");
            logger.Debug("prjid =====> " + prjid);
            logger.Debug("path =====> " + strPath);

            try
            {
                window.Close();

                SetProgressPosition();
                string tempDirectory = System.IO.Path.GetTempFileName();
                String outputPath;

                // The worker writes the shared fields SelectedProjectInfo, expNoteList,
                // ExportNoteFileInfo and ExportPreserveFileInfo, which the menu handlers and
                // ExportFileList also use. Inside this thread each is read only after the database
                // call that fills it.
                System.Threading.Thread thCopyFilter = new System.Threading.Thread(delegate ()
                {
                    // If the project record or the note list cannot be loaded, nothing is written
                    // and the worker goes straight to hiding the progress window.
                    if (db.SelectProjectInfo(ref SelectedProjectInfo, prjid))
                    {
                        bool result = db.SelectNoteList(expNoteList, prjid);

                        // strPath names the zip to create. Only its folder is kept here, and its
                        // file name is taken again when zipping.
                        outputPath = System.IO.Path.GetDirectoryName(strPath);

                        if (result)
                        {
                            // Leftover top-level files from an earlier run are deleted, so that
                            // CopyFile's existence checks and the names predicted for the workbook
                            // both start from a folder that holds only what this run writes.
                            string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), SelectedProjectInfo.Title);
                            DirectoryInfo diTemp = new DirectoryInfo(tempPath);
                            if (diTemp.Exists == true)
                            {
                                DeleteFilesInDirectory(tempPath);
                            }

                            MakeDirectory(tempPath);

                            Microsoft.Office.Interop.Excel.Application excel = null;
                            Microsoft.Office.Interop.Excel.Workbook excelWorkbook = null;
                            Microsoft.Office.Interop.Excel.Worksheet excelWorksheet = null;

                            try
                            {
                                string newFileName;

                                // officeVersion only chooses the extension. SaveAs below is given
                                // no file format argument.
                                if (officeVersion.Equals("new"))
                                {
                                    newFileName = System.IO.Path.Combine(tempPath, "backup.xlsx");
                                }
                                else
                                {
                                    newFileName = System.IO.Path.Combine(tempPath, "backup.xls");
                                }

                                excel = new Microsoft.Office.Interop.Excel.Application();
                                // Excel runs hidden, with alerts and user input turned off, so no
                                // prompt can hold up the worker thread.
                                excel.Visible = false;
                                excel.DisplayAlerts = false;
                                excel.Interactive = false;

                                excelWorkbook = excel.Workbooks.Add();
                                excelWorksheet = excelWorkbook.ActiveSheet;

                                // Every cell is set to text format before any values go in, so
                                // codes, dates and file names are kept as written instead of being
                                // turned into numbers or dates.
                                excelWorksheet.Cells.NumberFormat = "@";

                                // Row 1 holds the project record in a fixed column order, and
                                // column 13 holds the note count.
                                excelWorksheet.Cells[1, 1] = SelectedProjectInfo.Title;
                                excelWorksheet.Cells[1, 2] = SelectedProjectInfo.Description;
                                excelWorksheet.Cells[1, 3] = SelectedProjectInfo.PrjCode;
                                excelWorksheet.Cells[1, 4] = SelectedProjectInfo.MajorDept;
                                excelWorksheet.Cells[1, 5] = SelectedProjectInfo.ManagerName;
                                excelWorksheet.Cells[1, 6] = SelectedProjectInfo.prjStrtDate;
                                excelWorksheet.Cells[1, 7] = SelectedProjectInfo.prjEndDate;
                                excelWorksheet.Cells[1, 8] = SelectedProjectInfo.Status;
                                excelWorksheet.Cells[1, 9] = SelectedProjectInfo.OrderDept;
                                excelWorksheet.Cells[1, 10] = SelectedProjectInfo.BusinessName;
                                excelWorksheet.Cells[1, 11] = SelectedProjectInfo.Partner1;
                                excelWorksheet.Cells[1, 12] = SelectedProjectInfo.Partner2;
                                excelWorksheet.Cells[1, 13] = expNoteList.Count;
                                // The names ExportFileList's CopyFile will give the copied
                                // files, the workbook's own among them.
                                HashSet<string> copiedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { System.IO.Path.GetFileName(newFileName) };

                                // Note i goes to row i + 2, so the first note (i = 0) fills row 2,
                                // just under the project row.
                                for (int i = 0; i < expNoteList.Count; i++)
                                {
                                    excelWorksheet.Cells[i + 2, 1] = expNoteList[i].NoteTitle;
                                    excelWorksheet.Cells[i + 2, 2] = expNoteList[i].Description;
                                    excelWorksheet.Cells[i + 2, 3] = expNoteList[i].UserName;
                                    excelWorksheet.Cells[i + 2, 4] = expNoteList[i].NoteType;
                                    excelWorksheet.Cells[i + 2, 5] = expNoteList[i].ModyName;
                                    excelWorksheet.Cells[i + 2, 6] = expNoteList[i].NoteCretDate;
                                    excelWorksheet.Cells[i + 2, 7] = expNoteList[i].NoteModyDate;
                                    excelWorksheet.Cells[i + 2, 8] = expNoteList[i].Status;
                                    // Columns 9 and 10 hold the names of the note file and the
                                    // preserve file as ExportFileList copies them in backup mode.
                                    // They stay blank when no file record is found.
                                    if (db.SelectFileInfo(ref ExportNoteFileInfo, expNoteList[i].NoteFile))
                                    {
                                        // Example: if two notes both have a file named a.pdf, the
                                        // first row gets a.pdf and the second gets a (1).pdf.
                                        // These are the names CopyFile chooses when ExportFileList
                                        // later copies the files into this folder in the same
                                        // order, note file before preserve file for each note.
                                        excelWorksheet.Cells[i + 2, 9] = CopiedFileName(copiedNames, ExportNoteFileInfo.Name);
                                    }
                                    if (db.SelectFileInfo(ref ExportPreserveFileInfo, expNoteList[i].PreserveFile))
                                    {
                                        excelWorksheet.Cells[i + 2, 10] = CopiedFileName(copiedNames, ExportPreserveFileInfo.Name);
                                    }
                                }

                                excelWorkbook.SaveAs(newFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            }
                            catch (Exception ex)
                            {
                                // A failed workbook is only reported. The copy and zip step below
                                // still runs, and the zip then lacks the workbook.
                                MessageBox.Show("과제 백업 정보 파일 생성에 실패하였습니다. - [" + ex.Message + "]", "백업 파일 생성 실패");

                                logger.Error("[Error] Content backup file create failed!!", ex);
                            }
                            finally
                            {
                                // The workbook is closed and Excel quit before the COM references
                                // are released: the worksheet first, then the workbook, then the
                                // application. Without this a hidden Excel process can be left
                                // running.
                                if (excelWorkbook != null)
                                {
                                    excelWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
                                }

                                if (excel != null)
                                {
                                    excel.Quit();
                                }

                                ReleaseComObject(excelWorksheet);
                                ReleaseComObject(excelWorkbook);
                                ReleaseComObject(excel);
                            }

                            try
                            {
                                // With bPreserve and bBackup both true, both files of each note
                                // are copied under their stored names, which are the names written
                                // into columns 9 and 10.
                                ExportFileList(expNoteList, tempPath, true, true);

                                string id = System.IO.Path.GetFileName(strPath);
                                // GetDirectoryName(strPath) combined with GetFileName(strPath)
                                // rebuilds strPath, so the zip is written at strPath itself.
                                ZipClass.CreateZIPFile(tempPath, System.IO.Path.Combine(outputPath, id));

                                // The temp folder is removed only after the zip is written. If
                                // zipping throws, the catch below runs instead and the folder
                                // stays until DeleteFilesInDirectory clears it on a later run.
                                DeleteDirectory(tempPath);

                                // Starting a folder path through the shell opens it in Explorer
                                // for the user.
                                Process.Start(outputPath);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("과제 내보내기에 실패하였습니다. - [" + ex.Message + "]", "과제 내보내기 실패");

                                logger.Error("[Error] Content export failed!!", ex);

                                // 에러 처리됐으면 프로그래스바를 닫는다.
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                }));
                            }

                        }
                    }

                    // 프로그래스바를 닫는다.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        // This runs on every path through the worker, including a failed project
                        // or note lookup. Dispatcher.Invoke is needed because pWindow belongs to
                        // the UI thread. On an export failure the catch above has already hidden
                        // it once.
                        pWindow.Hide();
                    }));

                    logger.Debug("============ ProcessExportContentBackup Thread Ended ============");
                });

                // Start returns at once, so this method returns while the export goes on in the
                // background.
                thCopyFilter.Start();
                logger.Debug("============ ProcessExportContentBackup Thread Start ============");

                // The progress window is shown here on the UI thread, after the worker has
                // started.
                pWindow.Show();
            }
            catch (Exception e)
            {
                // Only exceptions from closing the dialog, creating the temp file or starting the
                // thread reach this catch. The worker's code runs later on its own thread, outside
                // this try.
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Exports a project in one of two ways. In Normal mode a worker builds a "(code)title"
        /// temp folder holding a text summary, a note-list workbook and each note's files renamed
        /// with the creation date and author, then zips it to path. In any other mode a server
        /// request writes the zip synchronously into a new folder under path.
        /// </summary>
        public void ProcessExportContent(ExportContentWindow window, string prjid, string path)
        {
            // bBackup is set through ref by getRequestExportContent, which only the server branch
            // calls.
            bool bBackup = false;
            int nStatus;

            logger.Debug("============ ProcessExportContent Started ============");
            logger.Debug("prjid =====> " + prjid);
            logger.Debug("path =====> " + path);

            try
            {
                // result is captured by the worker delegate and reused for both database lookups.
                bool result = false;
                window.Close();

                SetProgressPosition();
                string tempDirectory = System.IO.Path.GetTempFileName();
                String outputPath;

                // AppStatus.Normal selects the local database and the background worker. Any other
                // status goes to the server requests in the else branch, which shows no progress
                // window.
                if (CurFolderStatus == AppStatus.Normal)
                {
                    System.Threading.Thread thCopyFilter = new System.Threading.Thread(delegate ()
                    {
                        result = db.SelectProjectInfo(ref SelectedProjectInfo, prjid);

                        if (result)
                        {
                            result = db.SelectNoteList(expNoteList, prjid);

                            if (result)
                            {
                                outputPath = System.IO.Path.GetDirectoryName(path);

                                // The folder name puts the project code in parentheses before the
                                // title: code P1 and title Alpha give "(P1)Alpha". The text file
                                // and the workbook inside use the same stem.
                                string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title);
                                DirectoryInfo diTemp = new DirectoryInfo(tempPath);
                                if (diTemp.Exists == true)
                                {
                                    DeleteFilesInDirectory(tempPath);
                                }

                                MakeDirectory(tempPath);

                                string newFileName = System.IO.Path.Combine(tempPath, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title + ".txt");

                                StreamWriter wr = new StreamWriter(newFileName, true);

                                wr.WriteLine("※ 연구과제정보");
                                wr.WriteLine("연구과제명 : " + SelectedProjectInfo.Title);
                                wr.WriteLine("요약정보 : " + SelectedProjectInfo.Description);
                                wr.WriteLine("과제코드 : " + SelectedProjectInfo.PrjCode);
                                wr.WriteLine("주관기관 : " + SelectedProjectInfo.MajorDept);
                                wr.WriteLine("책임자   : " + SelectedProjectInfo.ManagerName);
                                wr.WriteLine("과제기간 : " + SelectedProjectInfo.prjStrtDate + " ~ " + SelectedProjectInfo.prjEndDate);
                                // Status codes map to labels: R ready, C in progress, P on hold, S
                                // stopped. Any other value, null included, is written as ended.
                                if (SelectedProjectInfo.Status == "R")
                                {
                                    wr.WriteLine("상    태 : 준비");
                                }
                                else if (SelectedProjectInfo.Status == "C")
                                {
                                    wr.WriteLine("상    태 : 진행");
                                }
                                else if (SelectedProjectInfo.Status == "P")
                                {
                                    wr.WriteLine("상    태 : 보류");
                                }
                                else if (SelectedProjectInfo.Status == "S")
                                {
                                    wr.WriteLine("상    태 : 중지");
                                }
                                else
                                {
                                    wr.WriteLine("상    태 : 종료");
                                }
                                wr.WriteLine("발주기관 : " + SelectedProjectInfo.OrderDept);
                                wr.WriteLine("사업명   : " + SelectedProjectInfo.BusinessName);
                                wr.WriteLine("협력기관 : " + SelectedProjectInfo.Partner1);
                                wr.WriteLine("협력기관 : " + SelectedProjectInfo.Partner2);

                                // The writer is closed before the workbook step, so the text file
                                // is complete even if Excel fails below.
                                wr.Close();

                                Microsoft.Office.Interop.Excel.Application excel = null;
                                Microsoft.Office.Interop.Excel.Workbook excelWorkbook = null;
                                Microsoft.Office.Interop.Excel.Worksheet excelWorksheet = null;

                                try
                                {
                                    // newFileName is reused for the workbook, whose name is the
                                    // same stem plus "_Notelist".
                                    if (officeVersion.Equals("new"))
                                    {
                                        newFileName = System.IO.Path.Combine(tempPath, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title + "_Notelist.xlsx");
                                    }
                                    else
                                    {
                                        newFileName = System.IO.Path.Combine(tempPath, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title + "_Notelist.xls");
                                    }

                                    excel = new Microsoft.Office.Interop.Excel.Application();
                                    excel.Visible = false;
                                    excel.DisplayAlerts = false;
                                    excel.Interactive = false;

                                    excelWorkbook = excel.Workbooks.Add();
                                    excelWorksheet = excelWorkbook.ActiveSheet;

                                    // Row 1 is a header: title, summary, author, created,
                                    // modified, status. Unlike the backup workbook, no cell format
                                    // is set here.
                                    excelWorksheet.Cells[1, 1] = "노트제목";
                                    excelWorksheet.Cells[1, 2] = "요약정보";
                                    excelWorksheet.Cells[1, 3] = "작 성 자";
                                    excelWorksheet.Cells[1, 4] = "작성일시";
                                    excelWorksheet.Cells[1, 5] = "수정일시";
                                    excelWorksheet.Cells[1, 6] = "상태";

                                    for (int i = 0; i < expNoteList.Count; i++)
                                    {
                                        excelWorksheet.Cells[i + 2, 1] = expNoteList[i].NoteTitle;
                                        excelWorksheet.Cells[i + 2, 2] = expNoteList[i].Description;
                                        excelWorksheet.Cells[i + 2, 3] = expNoteList[i].UserName;
                                        excelWorksheet.Cells[i + 2, 4] = expNoteList[i].NoteCretDate;
                                        excelWorksheet.Cells[i + 2, 5] = expNoteList[i].NoteModyDate;

                                        if (expNoteList[i].Status == "R")
                                        {
                                            excelWorksheet.Cells[i + 2, 6] = "작성중";
                                        }
                                        else if (expNoteList[i].Status == "S")
                                        {
                                            excelWorksheet.Cells[i + 2, 6] = "서명완료";
                                        }
                                        else if (expNoteList[i].Status == "I")
                                        {
                                            excelWorksheet.Cells[i + 2, 6] = "점검완료";
                                        }
                                        else if (expNoteList[i].Status == "T")
                                        {
                                            excelWorksheet.Cells[i + 2, 6] = "인증완료";
                                        }
                                        else
                                        {
                                            excelWorksheet.Cells[i + 2, 6] = "작성중";
                                        }
                                    }

                                    excelWorkbook.SaveAs(newFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                                }
                                catch (Exception ex)
                                {
                                    // After a workbook failure the progress window is hidden here,
                                    // but the copy and zip below still run and Hide runs again at
                                    // the end of the worker.
                                    MessageBox.Show("노트 리스트 파일 생성에 실패하였습니다. - [" + ex.Message + "]", "파일 생성 실패");

                                    logger.Error("[Error] Note list file create failed!!", ex);

                                    // 에러 처리됐으면 프로그래스바를 닫는다.
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        pWindow.Hide();
                                    }));
                                }
                                finally
                                {
                                    if (excelWorkbook != null)
                                    {
                                        excelWorkbook.Close(Type.Missing, Type.Missing, Type.Missing);
                                    }

                                    if (excel != null)
                                    {
                                        excel.Quit();
                                    }

                                    ReleaseComObject(excelWorksheet);
                                    ReleaseComObject(excelWorkbook);
                                    ReleaseComObject(excel);
                                }

                                try
                                {
                                    // With bBackup false, each copied file name gets a yyyyMMdd
                                    // creation-date prefix and the author name: report.pdf by user
                                    // U becomes the date, "_U_", then report.pdf. The workbook
                                    // records no file names in this mode.
                                    ExportFileList(expNoteList, tempPath, true, false);

                                    string id = System.IO.Path.GetFileName(path);
                                    // As in the backup path, the zip is written at path itself.
                                    ZipClass.CreateZIPFile(tempPath, System.IO.Path.Combine(outputPath, id));

                                    // As in the backup path, a failure in the zip or cleanup is
                                    // caught inside the worker and the progress window is still
                                    // hidden below.
                                    DeleteDirectory(tempPath);

                                    Process.Start(outputPath);
                                }
                                catch (Exception ex)
                                {
                                    // This catch does not hide the progress window. The Hide after
                                    // the if blocks does that on every path.
                                    MessageBox.Show("과제 내보내기에 실패하였습니다. - [" + ex.Message + "]", "과제 내보내기 실패");

                                    logger.Error("[Error] Content export failed!!", ex);
                                }
                            }
                        }

                        // 프로그래스바를 닫는다.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            pWindow.Hide();
                        }));

                        logger.Debug("============ ProcessExportContent Thread Ended ============");
                    });

                    thCopyFilter.Start();
                    logger.Debug("============ ProcessExportContent Thread Start ============");

                    pWindow.Show();
                }
                else
                {
                    // This branch runs on the UI thread. Project info is fetched from the server
                    // first because the folder and zip names need its code and title.
                    nStatus = getRequestContentInfo(ref SelectedProjectInfo, prjid);
                    if (nStatus == (int)ECODE.ECM_SUCCESS)
                    {
                        // Here path is treated as a folder and a "(code)title" subfolder is made
                        // inside it. In the local branch path names the zip file itself.
                        outputPath = System.IO.Path.Combine(path, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title);

                        MakeDirectory(outputPath);

                        // The server export is asked to write "(code)title.zip" into that folder,
                        // and it reports through bBackup whether the result is to be kept.
                        nStatus = getRequestExportContent(prjid, System.IO.Path.Combine(outputPath, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title + ".zip"), ref bBackup);
                        if (nStatus == (int)ECODE.ECM_SUCCESS)
                        {
                            // The folder is kept and opened only when bBackup is true. Otherwise
                            // the new folder and everything written into it are deleted.
                            if (bBackup == true)
                            {
                                Process.Start(outputPath);
                            }
                            else
                            {
                                DeleteDirectory(outputPath);
                            }
                        }
                        else
                        {
                            // The failure code is shown through DrawPopupMsg along with the fields
                            // strErrorCode and strStatusCode.
                            logger.Error("Export project failed!! prjid =====> " + selectedProjectId);
                            DrawPopupMsg(strErrorCode, strStatusCode, nStatus);
                        }
                    }
                    else
                    {
                        logger.Error("Select project info failed!! prjid =====> " + selectedProjectId);
                        DrawPopupMsg(strErrorCode, strStatusCode, nStatus);
                    }
                }
            }
            catch (Exception e)
            {
                // In the server branch, exceptions from the requests or from the folder work land
                // here and are only logged. No message is shown to the user.
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Deletes only the files directly inside filePath; subfolders and their contents stay.
        /// Each failed delete is logged and the loop goes on, so one locked file does not stop the
        /// rest. A missing folder does nothing.
        /// </summary>
        private void DeleteFilesInDirectory(String filePath)
        {
            if (Directory.Exists(filePath) == true)
            {
                string[] Files = Directory.GetFiles(filePath);

                foreach (string file in Files)
                {
                    string fileName = System.IO.Path.GetFileName(file);
                    // destFile rebuilds the same full path as file from its name and folder.
                    string destFile = System.IO.Path.Combine(filePath, fileName);

                    try
                    {
                        File.Delete(destFile);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("file delete failed msg ====> " + ex.Message);
                        logger.Error("file delete failed msg ====> " + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Removes srcPath with everything under it. GetFiles runs outside the try, so a missing
        /// srcPath throws to the caller, while a failing delete is only logged.
        /// </summary>
        private void DeleteDirectory(String srcPath)
        {
            DirectoryInfo srcDirInfo = new DirectoryInfo(srcPath);

            foreach (FileInfo fileInfo in srcDirInfo.GetFiles("*.*", SearchOption.AllDirectories))
            {
                // Attributes are reset to Normal on every file in every subfolder because
                // Directory.Delete fails on read-only files.
                fileInfo.Attributes = FileAttributes.Normal;
            }

            try
            {
                Directory.Delete(srcPath, true);
            }
            catch (Exception ex)
            {
                logger.Error("Directory delete failed msg ====> " + ex.Message);
                logger.Error("Directory delete failed msg ====> " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Makes the runtime drop its hold on a COM object so Excel can exit. Null is ignored, and
        /// any exception is thrown on to the caller after the final collection.
        /// </summary>
        private static void ReleaseComObject(object obj)
        {
            try
            {
                if (obj != null)
                {
                    // Collecting and waiting for finalizers lets the runtime release wrappers that
                    // are no longer referenced, such as the temporary Range objects made by Cells
                    // indexing.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    // FinalReleaseComObject sets the wrapper's reference count straight to zero,
                    // however many times the object was handed out.
                    Marshal.FinalReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception ex)
            {
                obj = null;
                throw ex;
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Copies each note's stored file, and with bPreserve its preserve file too, from
        /// strVinePath into path. The stored copy is found by joining FileId and ContentType with
        /// no separator. In backup mode the target name is the record's Name; otherwise it is
        /// prefixed with the note's creation date as yyyyMMdd and the author name.
        /// </summary>
        private void ExportFileList(List<StructNoteInfo> notelist, String path, Boolean bPreserve, Boolean bBackup)
        {
            logger.Debug("============ ExportFileList Started ============");
            logger.Debug("path =====> " + path);
            logger.Debug("bPreserve =====> " + bPreserve.ToString());
            logger.Debug("bBackup =====> " + bBackup.ToString());

            try
            {
                int nCnt = notelist.Count;
                if (nCnt > 0)                
                {
                    for (int i = 0; i < nCnt; i++)
                    {
                        String strServerPath;

                        // The date is parsed with the current culture in both modes, even in
                        // backup mode where the prefix is not used. A value that cannot be parsed
                        // throws, and the catch below then ends the loop, skipping the remaining
                        // notes.
                        DateTime score = Convert.ToDateTime(notelist[i].NoteCretDate);
                        String strPrefix = string.Format("{0:yyyyMMdd}", score);

                        // An empty NoteFile id is skipped without a database call. A missing
                        // record skips only this file. SelectFileInfo fills the shared
                        // ExportNoteFileInfo field.
                        if (string.IsNullOrEmpty(notelist[i].NoteFile) != true && db.SelectFileInfo(ref ExportNoteFileInfo, notelist[i].NoteFile) == true)
                        {
                            if (bBackup == true)
                            {
                                strServerPath = System.IO.Path.Combine(path, ExportNoteFileInfo.Name);
                                // CopyFile copies nothing. It only moves strServerPath to a free
                                // name through ref, and FileCopy on the next line does the copy to
                                // that name.
                                CopyFile(System.IO.Path.Combine(strVinePath, ExportNoteFileInfo.FileId + ExportNoteFileInfo.ContentType), ref strServerPath);
                                FileCopy(System.IO.Path.Combine(strVinePath, ExportNoteFileInfo.FileId + ExportNoteFileInfo.ContentType), strServerPath);
                            }
                            else
                            {
                                strServerPath = System.IO.Path.Combine(path, strPrefix + "_" + notelist[i].UserName + "_" + ExportNoteFileInfo.Name);
                                CopyFile(System.IO.Path.Combine(strVinePath, ExportNoteFileInfo.FileId + ExportNoteFileInfo.ContentType), ref strServerPath);
                                FileCopy(System.IO.Path.Combine(strVinePath, ExportNoteFileInfo.FileId + ExportNoteFileInfo.ContentType), strServerPath);
                            }
                        }

                        // A note's preserve file is handled after its note file, so the note file
                        // takes its name first. The backup workbook's name prediction relies on
                        // this order.
                        if (bPreserve == true)
                        {
                            if (string.IsNullOrEmpty(notelist[i].PreserveFile) != true && db.SelectFileInfo(ref ExportPreserveFileInfo, notelist[i].PreserveFile) == true)
                            {
                                if (bBackup == true)
                                {
                                    strServerPath = System.IO.Path.Combine(path, ExportPreserveFileInfo.Name);
                                    CopyFile(System.IO.Path.Combine(strVinePath, ExportPreserveFileInfo.FileId + ExportPreserveFileInfo.ContentType), ref strServerPath);
                                    FileCopy(System.IO.Path.Combine(strVinePath, ExportPreserveFileInfo.FileId + ExportPreserveFileInfo.ContentType), strServerPath);
                                }
                                else
                                {
                                    strServerPath = System.IO.Path.Combine(path, strPrefix + "_" + notelist[i].UserName + "_" + ExportPreserveFileInfo.Name);
                                    CopyFile(System.IO.Path.Combine(strVinePath, ExportPreserveFileInfo.FileId + ExportPreserveFileInfo.ContentType), ref strServerPath);
                                    FileCopy(System.IO.Path.Combine(strVinePath, ExportPreserveFileInfo.FileId + ExportPreserveFileInfo.ContentType), strServerPath);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ ExportFileList Ended ============");
        }

        /// <summary>
        /// Copies every file record of a project, loaded into the shared fileList field, from
        /// strVinePath into path. Each name gets today's date in parentheses as yyyy-MM-dd. A
        /// failing lookup or copy is logged and stops the remaining copies.
        /// </summary>
        private void ExportFileList(String prjid, String path)
        {
            logger.Debug("============ ExportFileList Started ============");
            logger.Debug("prjid =====> " + prjid);
            logger.Debug("path =====> " + path);

            String strServerPath;

            try
            {
                // When SelectFileList returns false, nothing is copied and nothing is logged.
                if (db.SelectFileList(fileList, prjid) == true)
                {
                    int nCnt = fileList.Count;
                    if (nCnt > 0)
                    {
                        for (int i = 0; i < nCnt; i++)
                        {
                            // Files with the same Name get the same dated name, so CopyFile gives
                            // the later ones " (1)", " (2)" and so on.
                            strServerPath = System.IO.Path.Combine(path, "(" + System.DateTime.Now.ToString("yyyy-MM-dd") + ")" + fileList[i].Name);
                            CopyFile(System.IO.Path.Combine(strVinePath, fileList[i].FileId + fileList[i].ContentType), ref strServerPath);
                            FileCopy(System.IO.Path.Combine(strVinePath, fileList[i].FileId + fileList[i].ContentType), strServerPath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

            }

            logger.Debug("============ ExportFileList Ended ============");
        }

        /// <summary>
        /// The name CopyFile picks for fileName in a folder that holds the names already taken,
        /// which it then takes too.
        /// </summary>
        private static string CopiedFileName(HashSet<string> takenNames, string fileName)
        {
            string name = fileName;
            // HashSet.Add returns false when the name is already there, so the loop tries
            // fileName, then "stem (1).ext", "stem (2).ext" until one is free, and the Add that
            // succeeds also records it. Example: with a.pdf and a (1).pdf taken, a.pdf becomes a
            // (2).pdf. The set ignores case, so A.PDF counts as taken too.
            for (int count = 1; !takenNames.Add(name); count++)
            {
                // The suffix is always built from the original fileName, never from the last try,
                // so the names run a (1).pdf, a (2).pdf rather than a (1) (1).pdf. This is the
                // same format CopyFile uses.
                name = string.Format("{0} ({1}){2}", System.IO.Path.GetFileNameWithoutExtension(fileName), count, System.IO.Path.GetExtension(fileName));
            }
            return name;
        }

        /// <summary>
        /// Copies no file. It rewrites targetFilePath to the first path that does not exist yet:
        /// the given path, or "stem (n).ext" in the same folder with n counting up from 1. If an
        /// exception occurs, targetFilePath is left unchanged.
        /// </summary>
        public void CopyFile(string sourceFilePath, ref string targetFilePath)
        {
            logger.Debug("============ CopyFile Started ============");

            string tFN = Path.GetFileNameWithoutExtension(targetFilePath);
            string tEX = Path.GetExtension(targetFilePath);
            string tPH = Path.GetDirectoryName(targetFilePath);
            string newTargetFilePath = targetFilePath;

            int i = 1;
            
            try
            {
                // Example: if report.pdf and report (1).pdf both exist, the loop stops at report
                // (2).pdf. i keeps counting across the tries.
                while (File.Exists(newTargetFilePath))
                {
                    string sNC = string.Format("{0} ({1})", tFN, i++);
                    newTargetFilePath = Path.Combine(tPH, sNC + tEX);
                }

                // The chosen path is handed back through ref only after the loop has found a free
                // one.
                targetFilePath = newTargetFilePath;
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ CopyFile Ended ============");
        }

        /// <summary>
        /// Deletes a stored file and its record. An unknown id does nothing.
        /// </summary>
        public void DeleteFile(String fileid)
        {
            logger.Debug("============ DeleteFile Started ============");

            try
            {
                if (db.SelectFileInfo(ref SelectedFileInfo, fileid))
                {
                    // The stored copy is deleted before the database record. If FileDelete throws,
                    // the record stays and the error is logged.
                    FileDelete(System.IO.Path.Combine(strVinePath, SelectedFileInfo.FileId + SelectedFileInfo.ContentType));
                    db.DeleteFileInfo(fileid);
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ DeleteFile Ended ============");
        }

        /// <summary>
        /// Runs the project action chosen by the menu item's Tag: "0" properties, "1" modify, "2"
        /// delete, "3" lock or unlock, "4" export. Nothing happens until a project is selected, and
        /// any other tag is ignored.
        /// </summary>
        private void contentMenuitem_Click(object sender, RoutedEventArgs e)
        {
            int nStatus = 0;

            if (string.IsNullOrWhiteSpace(selectedProjectId))
            {
                return;
            }

            logger.Debug("contentMenuitem_Click selectedProjectId =====> " + selectedProjectId);

            // Every menu item using this handler needs a Tag, since calling ToString on a null Tag
            // throws.
            string menuid = ((MenuItem)sender).Tag.ToString();

            switch (menuid)
            {
                // 과제 속성
                case "0":
                    // In Normal mode the project comes from the local database, and a failed
                    // lookup shows nothing. Otherwise it is fetched from the server, and a failure
                    // shows a popup.
                    if (CurFolderStatus == AppStatus.Normal)
                    {
                        if (db.SelectProjectInfo(ref SelectedProjectInfo, selectedProjectId))
                        {
                            ProjectInfoWindow window = new ProjectInfoWindow();
                            window.Owner = this;

                            window.SetProjectData(SelectedProjectInfo);
                            window.ShowDialog();
                        }
                    }
                    else
                    {
                        nStatus = getRequestContentInfo(ref SelectedProjectInfo, selectedProjectId);
                        if (nStatus == (int)ECODE.ECM_SUCCESS)
                        {
                            ProjectInfoWindow window = new ProjectInfoWindow();
                            window.Owner = this;

                            window.SetProjectData(SelectedProjectInfo);
                            window.ShowDialog();
                        }
                        else
                        {
                            logger.Error("Select project info failed!! prjid =====> " + selectedProjectId);
                            DrawPopupMsg(strErrorCode, strStatusCode, nStatus);
                        }
                    }
                    break;
                // 과제 수정
                case "1":
                    if (CurFolderStatus == AppStatus.Normal)
                    {
                        if (db.SelectProjectInfo(ref SelectedProjectInfo, selectedProjectId))
                        {
                            ProjectModifyWindow window = new ProjectModifyWindow();
                            window.Owner = this;

                            window.SetProjectData(SelectedProjectInfo, selectedProjectId);
                            window.ShowDialog();
                        }
                    }
                    else
                    {
                        nStatus = getRequestContentInfo(ref SelectedProjectInfo, selectedProjectId);
                        if (nStatus == (int)ECODE.ECM_SUCCESS)
                        {
                            ProjectModifyWindow window = new ProjectModifyWindow();
                            window.Owner = this;

                            window.SetProjectData(SelectedProjectInfo, selectedProjectId);
                            window.ShowDialog();
                        }
                        else
                        {
                            logger.Error("Select project info failed!! prjid =====> " + selectedProjectId);
                            DrawPopupMsg(strErrorCode, strStatusCode, nStatus);
                        }
                    }
                    break;
                // 과제 삭제
                case "2":
                    // The delete dialog opens in either mode without loading the project first.
                    ProjectDeleteWindow deleteWindow = new ProjectDeleteWindow();
                    deleteWindow.Owner = this;

                    deleteWindow.ShowDialog();
                    break;
                // 과제 잠금
                case "3":
                    // The lock item's header text carries the state. When it shows the unlock
                    // label, ProcessProjectUnLock runs first and the unlock dialog follows only in
                    // Normal mode. Any other header opens the lock dialog.
                    if (contentLock.Header.ToString() == "잠금해제(L)")
                    {
                        ProcessProjectUnLock();
                        if (CurFolderStatus == AppStatus.Normal)
                        {
                            ProjectUnLockWindow unlockWindow = new ProjectUnLockWindow();
                            unlockWindow.Owner = this;

                            unlockWindow.ShowDialog();
                        }
                    }
                    else
                    {
                        ProjectLockWindow lockWindow = new ProjectLockWindow();
                        lockWindow.Owner = this;

                        lockWindow.ShowDialog();
                    }
                    break;
                // 과제 내보내기
                case "4":
                    // The export dialog gets mode 0 for a local export and 1 for the server. In
                    // server mode SelectedProjectInfo is passed as it stands, holding whatever was
                    // last loaded into it.
                    if (CurFolderStatus == AppStatus.Normal)
                    {
                        if (db.SelectProjectInfo(ref SelectedProjectInfo, selectedProjectId))
                        {
                            ExportContentWindow window = new ExportContentWindow();
                            window.Owner = this;

                            window.SetData(SelectedProjectInfo, selectedProjectId, 0);
                            window.ShowDialog();
                        }
                    }
                    else
                    {
                        ExportContentWindow window = new ExportContentWindow();
                        window.Owner = this;

                        window.SetData(SelectedProjectInfo, selectedProjectId, 1);
                        window.ShowDialog();
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Keyboard version of the menu: R, M, D, L and E do what tags "0" to "4" do in the click
        /// handler, and other keys are ignored. A selected project is needed here as well.
        /// </summary>
        private void contentMenuItem_KeyDown(object sender, KeyEventArgs e)
        {
            int nStatus = 0;

            if (string.IsNullOrWhiteSpace(selectedProjectId))
            {
                return;
            }

            logger.Debug("contentMenuItem_KeyDown selectedProjectId =====> " + selectedProjectId);

            // 과제 속성
            if (e.Key == Key.R)
            {
                // The same local-or-server lookup as the click handler's properties case is used,
                // with a popup on server failure.
                if (CurFolderStatus == AppStatus.Normal)
                {
                    if (db.SelectProjectInfo(ref SelectedProjectInfo, selectedProjectId))
                    {
                        ProjectInfoWindow window = new ProjectInfoWindow();
                        window.Owner = this;

                        window.SetProjectData(SelectedProjectInfo);
                        window.ShowDialog();
                    }
                }
                else
                {
                    nStatus = getRequestContentInfo(ref SelectedProjectInfo, selectedProjectId);
                    if (nStatus == (int)ECODE.ECM_SUCCESS)
                    {
                        ProjectInfoWindow window = new ProjectInfoWindow();
                        window.Owner = this;

                        window.SetProjectData(SelectedProjectInfo);
                        window.ShowDialog();
                    }
                    else
                    {
                        logger.Error("Select project info failed!! prjid =====> " + selectedProjectId);
                        DrawPopupMsg(strErrorCode, strStatusCode, nStatus);
                    }
                }
            }
            // 과제수정
            else if (e.Key == Key.M)
            {
                if (CurFolderStatus == AppStatus.Normal)
                {
                    if (db.SelectProjectInfo(ref SelectedProjectInfo, selectedProjectId))
                    {
                        ProjectModifyWindow window = new ProjectModifyWindow();
                        window.Owner = this;

                        window.SetProjectData(SelectedProjectInfo, selectedProjectId);
                        window.ShowDialog();
                    }
                }
                else
                {
                    nStatus = getRequestContentInfo(ref SelectedProjectInfo, selectedProjectId);
                    if (nStatus == (int)ECODE.ECM_SUCCESS)
                    {
                        ProjectModifyWindow window = new ProjectModifyWindow();
                        window.Owner = this;

                        window.SetProjectData(SelectedProjectInfo, selectedProjectId);
                        window.ShowDialog();
                    }
                    else
                    {
                        logger.Error("Select project info failed!! prjid =====> " + selectedProjectId);
                        DrawPopupMsg(strErrorCode, strStatusCode, nStatus);
                    }
                }
            }
            // 과제 삭제
            else if (e.Key == Key.D)
            {
                ProjectDeleteWindow window = new ProjectDeleteWindow();
                window.Owner = this;

                window.ShowDialog();
            }
            // 과제 잠금
            else if (e.Key == Key.L)
            {
                if (contentLock.Header.ToString() == "잠금해제(L)")
                {
                    ProcessProjectUnLock();
                    if (CurFolderStatus == AppStatus.Normal)
                    {
                        ProjectUnLockWindow window = new ProjectUnLockWindow();
                        window.Owner = this;

                        window.ShowDialog();
                    }
                }
                else
                {
                    ProjectLockWindow window = new ProjectLockWindow();
                    window.Owner = this;

                    window.ShowDialog();
                }
            }
            // 과제내보내기
            else if (e.Key == Key.E)
            {
                if (CurFolderStatus == AppStatus.Normal)
                {
                    if (db.SelectProjectInfo(ref SelectedProjectInfo, selectedProjectId))
                    {
                        ExportContentWindow window = new ExportContentWindow();
                        window.Owner = this;

                        window.SetData(SelectedProjectInfo, selectedProjectId, 0);
                        window.ShowDialog();
                    }
                }
                else
                {
                    ExportContentWindow window = new ExportContentWindow();
                    window.Owner = this;

                    window.SetData(SelectedProjectInfo, selectedProjectId, 1);
                    window.ShowDialog();
                }
            }
        }
    }
}
