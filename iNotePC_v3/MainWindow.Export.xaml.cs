/*
 * Exports a project's contents into a zip: it stages a folder under the system temp path, writes
 * the project and note data there, copies in the notes' stored files, zips the folder to the
 * chosen location, deletes the staging folder and opens the output folder.
 * ProcessExportContentBackup builds a full backup with a data workbook. ProcessExportContent
 * either builds a readable export with a text summary and a note-list workbook, or, for shared
 * projects, has the server produce the zip. The local paths do their work on a new thread while
 * the UI thread shows a progress window, and the worker hides it through the Dispatcher.
 * ExportFileList, CopyFile and CopiedFileName settle the names of the copied files. The remaining
 * handlers dispatch the project context menu and highlight the current project row.
 */
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Threading;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Excel = Microsoft.Office.Interop.Excel;
using Window = System.Windows.Window;

namespace iNotePC_v3
{
    public partial class MainWindow : Window
    {
    


        /// <summary>
        /// Makes a backup zip of project prjid at strPath. The export dialog is closed first and
        /// the work runs on a new thread, while this thread shows the progress window. The worker
        /// fills the SelectedProjectInfo and exportNoteList fields, writes a workbook holding the
        /// project and note data, copies every note file and preservation file under its stored
        /// name, and zips the staging folder to strPath's folder under strPath's file name.
        /// </summary>
        public void ProcessExportContentBackup(ExportContentWindow window, string prjid, string strPath)
        {
            logger.Debug("============ ProcessExportContentBackup Started ============");
            logger.Debug("prjid =====> " + prjid);
            logger.Debug("path =====> " + strPath);

            try
            {
                // GetTempFileName creates an empty file in the temp folder and returns its path.
                // Here that path is only logged.
                window.Close();
                string tempFilePath = Path.GetTempFileName();
                logger.Info("tempFile is " + tempFilePath);

                // Export를 별도의 thread에서 실행
                Thread thread = new Thread(() =>
                {

                    // Nothing is exported when the project lookup or the note-list lookup fails.
                    // The worker still reaches the Dispatcher call at its end, so the progress
                    // window is hidden either way.
                    if (db.SelectProjectInfo(ref SelectedProjectInfo, prjid))
                    {
                        bool isResult = db.SelectNoteList(exportNoteList, prjid);

                        // strPath is a full file path. Its folder receives the zip, and its file
                        // name becomes the zip's name.
                        string outputPath = Path.GetDirectoryName(strPath);
                        if (isResult)
                        {
                            // The staging folder is named after the project Title alone. Top-level
                            // files left in it from an earlier run are deleted before
                            // MakeDirectory, so they do not end up in this zip.
                            string tempPath = Path.Combine(Path.GetTempPath(), SelectedProjectInfo.Title);
                            DirectoryInfo di = new DirectoryInfo(tempPath);
                            if (di.Exists)
                            {
                                DeleteFilesInDirectory(tempPath);
                            }
                            fileManage.MakeDirectory(tempPath);

                            string newFileName = string.Empty;

                            Excel.Application xls = null;
                            Excel.Workbook workBook = null;
                            Excel.Worksheet workSheet = null;

                            try
                            {
                                // 백업 파일 생성
                                if (officeVersion == OfficeVersionEnum.NEW)
                                {
                                    // The backup workbook's extension follows officeVersion: .xlsx
                                    // for NEW and .xls otherwise. Its name is also seeded into
                                    // copiedNames, so a note file with the same name is renamed.
                                    newFileName = Path.Combine(tempPath, "backup.xlsx");
                                }
                                else
                                {
                                    newFileName = Path.Combine(tempPath, "backup.xls");
                                }

                                // Excel runs hidden, with alerts off and no user input, so no
                                // window or prompt appears while the worker thread drives it.
                                xls = new Excel.Application();
                                xls.Visible = false;
                                xls.DisplayAlerts = false;
                                xls.Interactive = false;

                                workBook = xls.Workbooks.Add(Type.Missing);

                                workSheet = workBook.ActiveSheet;
                                // Setting every cell to the text format "@" keeps codes, dates and
                                // counts as they were written, so Excel does not turn them into
                                // numbers or dates.
                                workSheet.Cells.NumberFormat = "@";     // 문자열로 표시
                                // Row 1 holds the project fields in columns 1 to 12, and column 13
                                // holds the note count. Each note then takes one row below,
                                // starting at row 2.
                                workSheet.Cells[1, 1] = SelectedProjectInfo.Title;
                                workSheet.Cells[1, 2] = SelectedProjectInfo.Description;
                                workSheet.Cells[1, 3] = SelectedProjectInfo.PrjCode;
                                workSheet.Cells[1, 4] = SelectedProjectInfo.MajorDept;
                                workSheet.Cells[1, 5] = SelectedProjectInfo.ManagerName;
                                workSheet.Cells[1, 6] = SelectedProjectInfo.prjStrtDate;
                                workSheet.Cells[1, 7] = SelectedProjectInfo.prjEndDate;
                                workSheet.Cells[1, 8] = SelectedProjectInfo.Status;
                                workSheet.Cells[1, 9] = SelectedProjectInfo.OrderDept;
                                workSheet.Cells[1, 10] = SelectedProjectInfo.BusinessName;
                                workSheet.Cells[1, 11] = SelectedProjectInfo.Partner1;
                                workSheet.Cells[1, 12] = SelectedProjectInfo.Partner2;
                                workSheet.Cells[1, 13] = exportNoteList.Count;
                                // The names ExportFileList's CopyFile will give the copied
                                // files, the workbook's own among them.
                                HashSet<string> copiedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { Path.GetFileName(newFileName) };

                                // 배정된 노트목록
                                for (int idx = 0; idx < exportNoteList.Count; idx++)
                                {
                                    // Note idx goes on row idx + 2. With three notes, for example,
                                    // rows 2, 3 and 4 are filled.
                                    workSheet.Cells[(idx + 2), 1] = exportNoteList[idx].NoteTitle;
                                    workSheet.Cells[(idx + 2), 2] = exportNoteList[idx].Description;
                                    workSheet.Cells[(idx + 2), 3] = exportNoteList[idx].UserName;
                                    workSheet.Cells[(idx + 2), 4] = exportNoteList[idx].NoteType;
                                    workSheet.Cells[(idx + 2), 5] = exportNoteList[idx].ModyName;
                                    workSheet.Cells[(idx + 2), 6] = exportNoteList[idx].NoteCretDate;
                                    workSheet.Cells[(idx + 2), 7] = exportNoteList[idx].NoteModyDate;
                                    workSheet.Cells[(idx + 2), 8] = exportNoteList[idx].Status;
                                    FileInfoClass noteFinfo = null;
                                    // Column 9 gets the note file's name and column 10 the
                                    // preservation file's name, as the copy in the zip is named.
                                    // Each stays empty when its lookup fails.
                                    if (db.SelectFileInfo(out noteFinfo, exportNoteList[idx].NoteFile, "ProcessExportContentBackup_7884"))
                                    {
                                        workSheet.Cells[(idx + 2), 9] = CopiedFileName(copiedNames, noteFinfo.Name);
                                    }

                                    // ExportPreserveFileInfo is a MainWindow field, not a local.
                                    // Each row overwrites it, and ExportFileList reuses the same
                                    // field.
                                    if (db.SelectFileInfo(out ExportPreserveFileInfo, exportNoteList[idx].PreserveFile, "ProcessExportContentBackup_7890"))
                                    {
                                        workSheet.Cells[(idx + 2), 10] = CopiedFileName(copiedNames, ExportPreserveFileInfo.Name);
                                    }
                                }

                                // SaveAs writes the workbook into the staging folder under
                                // newFileName, so it is zipped with the copied files.
                                workBook.SaveAs(newFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            }
                            catch (Exception ex)
                            {
                                // A failure here is shown and logged, but the copy-and-zip stage
                                // below still runs on whatever the staging folder holds.
                                System.Windows.MessageBox.Show("과제 백업 정보 파일 생성에 실패하였습니다. - ["+ex.Message.ToString()+ "]", "백업 파일 생성 실패");
                                logger.Error("[Error] Content backup file create failed!!", ex);
                            }
                            finally
                            {
                                // The workbook is closed and Excel is quit before the COM
                                // references are released. They are released in order: sheet, then
                                // workbook, then application.
                                if (workBook != null)
                                    workBook.Close(Type.Missing, Type.Missing, Type.Missing);

                                if (xls != null)
                                    xls.Quit();

                                ReleaseComObject(workSheet);
                                ReleaseComObject(workBook);
                                ReleaseComObject(xls);
                            }

                            try
                            {
                                // Backup mode copies both the note files and the preservation
                                // files, keeping their stored names. Only on-disk collisions get a
                                // " (n)" suffix, and those are the names copiedNames predicted for
                                // the sheet.
                                ExportFileList(exportNoteList, tempPath, true, true, true);
                                string fileName = Path.GetFileName(strPath);
                                // The whole staging folder is zipped to the output folder. Only
                                // after that is the staging folder deleted.
                                ZipClass.CreateZIPFile(tempPath, Path.Combine(outputPath, fileName));
                                fileManage.DeleteDirectory(tempPath);
                                // Starting a process on a folder path opens that folder in the
                                // shell, so the user sees the new zip.
                                Process.Start(outputPath);
                            }
                            catch (Exception ex)
                            {
                                System.Windows.MessageBox.Show("과제 내보내기에 실패하였습니다. - [" + ex.Message.ToString() + "]", "과제 내보내기 실패");
                                logger.Error("[Error] Content export failed!!", ex);

                                // A failed copy or zip hides the progress window here, and the
                                // call at the end of the worker runs as well.
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                {
                                    ProgressWindow.HideProgressWindow();
                                }));
                            }
                        }
                    }

                    // This runs on the UI thread through Dispatcher.Invoke, because the progress
                    // window belongs to that thread.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        ProgressWindow.HideProgressWindow();
                    }));
                });

                // The worker starts before the progress window is shown, and the worker's
                // Dispatcher call hides it.
                thread.Start();

                // progress를 보여줌
                ProgressWindow.ShowProgressWindow(this);
            }
            catch (Exception ex)
            {
                // Only errors on the calling thread reach this catch. Exceptions thrown inside the
                // worker lambda are not caught here.
                logger.Error("error while backup", ex);
            }
        }

        /// <summary>
        /// Exports project projectId to path. Personal projects are staged and zipped locally on a
        /// worker thread, with a text summary, a note-list workbook and the optional note and
        /// preservation files. Shared projects are exported by a server request made on the calling
        /// thread.
        /// </summary>
        public void ProcessExportContent(ExportContentWindow window, string projectId, string path, bool includeNoteFile, bool includePreserveFile)
        {
            bool isResult = false;
            // returnCode holds the server result code in the shared branch. A value of 1 means the
            // request succeeded.
            int returnCode = 0;
            logger.Info("과제내보내기 :: projectId = "+projectId+", path = "+path+ ", includeNoteFIile = " + includeNoteFile.ToString() + ",includePreserveFile = "+includePreserveFile.ToString());
            try
            {
                window.Close();
                string tempfilepath = Path.GetTempFileName();
                // The personal branch builds the zip locally. The else branch asks the server for
                // it.
                if (CurFolderStatus == AppStatus.PERSONAL)
                {
                    // Export를 별도의 thread에서 실행
                    Thread thread = new Thread(() =>
                    {
                        // isResult is a captured local, so the worker thread writes it directly.
                        isResult = db.SelectProjectInfo(ref SelectedProjectInfo, projectId);
                        if (isResult)
                        {
                            isResult = db.SelectNoteList(exportNoteList, projectId);
                            if (isResult)
                            {

                                string outputPath = Path.GetDirectoryName(path);
                                // The staging folder and the files in it use the name "(" +
                                // PrjCode + ")" + Title. For example, code "P01" with title
                                // "Alpha" gives "(P01)Alpha".
                                string tempPath = Path.Combine(Path.GetTempPath(), "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title);
                                DirectoryInfo di = new DirectoryInfo(tempPath);
                                if (di.Exists)
                                {
                                    DeleteFilesInDirectory(tempPath);
                                }
                                fileManage.MakeDirectory(tempPath);

                                string newFileName = Path.Combine(tempPath, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title + ".txt");

                                // The writer is opened in append mode, but the folder's files were
                                // just deleted, so the text file starts out empty.
                                StreamWriter streamWrite = new StreamWriter(newFileName, true);
                                streamWrite.WriteLine("※ 연구과제정보");
                                streamWrite.WriteLine("연구과제명 : " + SelectedProjectInfo.Title);
                                streamWrite.WriteLine("요약정보 : " + SelectedProjectInfo.Description);
                                streamWrite.WriteLine("과제코드 : " + SelectedProjectInfo.PrjCode);
                                streamWrite.WriteLine("주관기관 : " + SelectedProjectInfo.MajorDept);
                                streamWrite.WriteLine("책임자   : " + SelectedProjectInfo.ManagerName);
                                // Start and end dates share one line, written as "start ~ end".
                                streamWrite.WriteLine("과제기간 : " + SelectedProjectInfo.prjStrtDate + " ~ " + SelectedProjectInfo.prjEndDate);
                                streamWrite.WriteLine("상    태 : " + SelectedProjectInfo.StatusDesc);
                                streamWrite.WriteLine("발주기관 : " + SelectedProjectInfo.OrderDept);
                                streamWrite.WriteLine("사업명   : " + SelectedProjectInfo.BusinessName);
                                streamWrite.WriteLine("협력기관 : " + SelectedProjectInfo.Partner1);
                                streamWrite.WriteLine("협력기관 : " + SelectedProjectInfo.Partner2);

                                // The summary file is closed before the Excel stage, so its
                                // content is flushed to disk.
                                streamWrite.Close();

                                Excel.Application xls = null;
                                Excel.Workbook workBook = null;
                                Excel.Worksheet workSheet = null;

                                try
                                {

                                    // 노트목록 파일 생성
                                    if (officeVersion == OfficeVersionEnum.NEW)
                                    {
                                        // The note-list workbook shares the text file's base name
                                        // plus "_Notelist". Its extension follows officeVersion,
                                        // as in the backup.
                                        newFileName = Path.Combine(tempPath, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title + "_Notelist.xlsx");
                                    }
                                    else
                                    {
                                        newFileName = Path.Combine(tempPath, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title + "_Notelist.xls");
                                    }


                                    xls = new Excel.Application();
                                    xls.Visible = false;
                                    xls.DisplayAlerts = false;
                                    xls.Interactive = false;

                                    workBook = xls.Workbooks.Add(Type.Missing);


                                    workSheet = workBook.ActiveSheet;
                                    // Row 1 is a header of six Korean column labels. Note rows
                                    // start at row 2.
                                    workSheet.Cells[1, 1] = "노트제목";
                                    workSheet.Cells[1, 2] = "요약정보";
                                    workSheet.Cells[1, 3] = "작 성 자";
                                    workSheet.Cells[1, 4] = "작성일시";
                                    workSheet.Cells[1, 5] = "수정일시";
                                    workSheet.Cells[1, 6] = "상태";

                                    for (int idx = 0; idx < exportNoteList.Count; idx++)
                                    {
                                        workSheet.Cells[(idx + 2), 1] = exportNoteList[idx].NoteTitle;
                                        workSheet.Cells[(idx + 2), 2] = exportNoteList[idx].Description;
                                        workSheet.Cells[(idx + 2), 3] = exportNoteList[idx].UserName;
                                        workSheet.Cells[(idx + 2), 4] = exportNoteList[idx].NoteCretDate;
                                        workSheet.Cells[(idx + 2), 5] = exportNoteList[idx].NoteModyDate;
                                        // This column uses StatusDesc, the status text, where the
                                        // backup sheet stores Status.
                                        workSheet.Cells[(idx + 2), 6] = exportNoteList[idx].StatusDesc;
                                    }

                                    workBook.SaveAs(newFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.MessageBox.Show("노트 리스트 파일 생성에 실패하였습니다. - [" + ex.Message.ToString() + "]", "파일 생성 실패");
                                    logger.Error("[Error] Note list file create failed!!", ex);
                                    // On a workbook failure the progress window is hidden here,
                                    // yet the file copy and zip below still run.
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                    {
                                        ProgressWindow.HideProgressWindow();
                                    }));
                                }
                                finally
                                {
                                    if (workBook != null)
                                        workBook.Close(Type.Missing, Type.Missing, Type.Missing);

                                    if (xls != null)
                                        xls.Quit();

                                    ReleaseComObject(workSheet);
                                    ReleaseComObject(workBook);
                                    ReleaseComObject(xls);
                                }

                                try
                                {
                                    // Arguments map as bPreserve = includePreserveFile, bBackup =
                                    // false and includeNoteFile as given. Copied files are
                                    // therefore named with the creation date and user prefix.
                                    ExportFileList(exportNoteList, tempPath, includePreserveFile, false, includeNoteFile);
                                    string fileName = Path.GetFileName(path);
                                    ZipClass.CreateZIPFile(tempPath, Path.Combine(outputPath, fileName));
                                    // The staging folder is deleted only after the zip succeeds. A
                                    // failure leaves it in the temp path until the next export
                                    // clears its files.
                                    fileManage.DeleteDirectory(tempPath);
                                    Process.Start(outputPath);
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.MessageBox.Show("과제 내보내기에 실패하였습니다. - [" + ex.Message.ToString() + "]", "과제 내보내기 실패");
                                    logger.Error("[Error] Content export failed!!", ex);
                                }
                            }
                        }

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                        {
                            ProgressWindow.HideProgressWindow();
                        }));
                        logger.Debug("============ ProcessExportContent Thread Ended ============");
                    });

                    thread.Start();
                    logger.Debug("============ ProcessExportContent Thread Start ============");

                    // progress를 보여줌
                    ProgressWindow.ShowProgressWindow(this);
                }
                else
                {
                    // The shared branch runs on the calling thread with no progress window. It
                    // first refreshes SelectedProjectInfo from the server.
                    returnCode = serverRequest.GetRequestProjectInfo(ref SelectedProjectInfo, projectId);
                    if (returnCode == 1)
                    {
                        // In this branch path is used as a folder. A "(code)Title" subfolder is
                        // made in it, and the server writes "(code)Title.zip" inside that
                        // subfolder.
                        string outputPath = Path.Combine(path, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title);
                        fileManage.MakeDirectory(outputPath);
                        // The export range is chosen from the two flags: both set gives Entire,
                        // only note files gives NoteOnly, only preservation files gives
                        // PreserveFileOnly, and neither gives None.
                        returnCode = serverRequest.GetRequestExportContent(projectId, Path.Combine(outputPath, "(" + SelectedProjectInfo.PrjCode + ")" + SelectedProjectInfo.Title + ".zip"), ref isResult, out string errorMsg, includeNoteFile ? (includePreserveFile ? ServerRequest.ExportRangeEnum.Entire : ServerRequest.ExportRangeEnum.NoteOnly) : (includePreserveFile ? ServerRequest.ExportRangeEnum.PreserveFileOnly : ServerRequest.ExportRangeEnum.None));
                        if (returnCode == 1)
                        {
                            // With return code 1, isResult decides the outcome. When true, the
                            // folder is opened. When false, the folder made for the export is
                            // removed.
                            if (isResult)
                            {
                                Process.Start(outputPath);
                            }
                            else
                            {
                                fileManage.DeleteDirectory(outputPath);
                            }
                        }
                        else
                        {
                            logger.Error("Export project failed!! prjid =====> " + selectedProjectId);
                            // The server's errorMsg goes to the popup with the return code. The
                            // failed project-info request at 370 passes null in its place.
                            DrawPopupMsg(strErrorCode, strStatusCode, returnCode, errorMsg);
                        }
                    }
                    else
                    {
                        logger.Error("Select project info failed!! prjid =====> " + selectedProjectId);
                        DrawPopupMsg(strErrorCode, strStatusCode, returnCode, null);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("내보내기 오류. projectId="+projectId+", path = "+path, ex);
            }
        }

        /// <summary>
        /// Deletes each top-level file in filePath and leaves subfolders alone. A file that fails
        /// to delete is logged and the loop moves on, so one locked file does not stop the rest.
        /// </summary>
        private void DeleteFilesInDirectory(string filePath)
        {

            if (Directory.Exists(filePath))
            {
                foreach (string fileNa in Directory.GetFiles(filePath))
                {
                    string fileName = Path.GetFileName(fileNa);
                    string exportFilePath = Path.Combine(filePath, fileName);
                    try
                    {
                        File.Delete(exportFilePath);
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
        /// Releases an Office COM reference. Null and non-COM objects are passed over, apart from
        /// the collection in finally.
        /// </summary>
        private static void ReleaseComObject(object obj)
        {
            try
            {
                // The Office stand-in (stubs/Office) is no COM object: only a COM object is released.
                if (obj != null && Marshal.IsComObject(obj))
                {
                    // Collecting and waiting for finalizers first clears unreachable wrappers.
                    // FinalReleaseComObject then drops this wrapper's reference count to zero, so
                    // Excel can exit after Quit.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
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
                // This collection runs on every call, whether the object was released, skipped or
                // threw.
                GC.Collect();

            }
        }

        /// <summary>
        /// Copies each note's note file and preservation file into path. With bBackup the stored
        /// file names are kept. Otherwise each name is prefixed with the note's creation date as
        /// yyyyMMdd and its UserName, as in "yyyyMMdd_UserName_Name". A NoteCretDate that
        /// Convert.ToDateTime cannot parse, or a file that fails to copy, throws; the catch logs it
        /// and rethrows it to the caller, which makes no zip. An empty NoteFile or PreserveFile id
        /// skips just that file, and an empty list does nothing.
        /// </summary>
        private void ExportFileList(List<NoteInfoClass> notelist, string path, bool bPreserve, bool bBackup, bool includeNoteFile)
        {
            logger.Info("ExportFileList = "+notelist+", bPreserve = "+bPreserve.ToString()+", bBackup = "+bBackup.ToString()+", includeNoteFile = "+includeNoteFile.ToString());
            try
            {
                if (notelist.Count > 0)
                {
                    string outputFile;
                    DateTime dt;
                    string strDt;

                    for (int idx = 0; idx < notelist.Count; idx++)
                    {
                        // strDt is computed for every note but used only in the non-backup names.
                        // The parse still runs, and can throw, in backup mode.
                        dt = Convert.ToDateTime(notelist[idx].NoteCretDate);
                        strDt = string.Format("{0:yyyyMMdd}", dt);

                        FileInfoClass finfo;
                        // A note file is copied only when the caller asked for note files and the
                        // note has a file id. The id is looked up to get the stored name and
                        // location.
                        if(includeNoteFile && !string.IsNullOrEmpty(notelist[idx].NoteFile))
                        {
                            if (db.SelectFileInfo(out finfo, notelist[idx].NoteFile, "ExportFileList8226"))
                            {
                                if (bBackup)
                                {
                                    outputFile = Path.Combine(path, finfo.Name);
                                    // The stored file lives in strVinePath under FileId followed
                                    // by ContentType. CopyFile first moves outputFile to a free
                                    // name, so nothing already in the folder is overwritten, and
                                    // then FileCopy copies to that name.
                                    CopyFile(Path.Combine(CommonPathDefine.strVinePath, finfo.FileId + finfo.ContentType), ref outputFile);
                                    if (!fileManage.FileCopy(Path.Combine(CommonPathDefine.strVinePath, finfo.FileId + finfo.ContentType), outputFile))
                                        throw new IOException("파일 복사에 실패하였습니다. [" + outputFile + "]");
                                }
                                else
                                {

                                    // In export mode the name is strDt, "_", the note's UserName,
                                    // "_" and the stored name. For example, user "Writer" and file
                                    // "a.hwp" give strDt + "_Writer_a.hwp".
                                    outputFile = Path.Combine(path, strDt + "_" + notelist[idx].UserName + "_" + finfo.Name);
                                    CopyFile(Path.Combine(CommonPathDefine.strVinePath, finfo.FileId + finfo.ContentType), ref outputFile);
                                    if (!fileManage.FileCopy(Path.Combine(CommonPathDefine.strVinePath, finfo.FileId + finfo.ContentType), outputFile))
                                        throw new IOException("파일 복사에 실패하였습니다. [" + outputFile + "]");
                                }
                            }
                        }

                        if (bPreserve && !string.IsNullOrEmpty(notelist[idx].PreserveFile))
                        {
                            // Preservation files are looked up into the shared
                            // ExportPreserveFileInfo field, the same field the backup sheet loop
                            // fills.
                            if (db.SelectFileInfo(out ExportPreserveFileInfo, notelist[idx].PreserveFile, "ExportFileList8251"))
                            {
                                if (bBackup)
                                {
                                    outputFile = Path.Combine(path, ExportPreserveFileInfo.Name);
                                    CopyFile(Path.Combine(CommonPathDefine.strVinePath, ExportPreserveFileInfo.FileId + ExportPreserveFileInfo.ContentType), ref outputFile);
                                    if (!fileManage.FileCopy(Path.Combine(CommonPathDefine.strVinePath, ExportPreserveFileInfo.FileId + ExportPreserveFileInfo.ContentType), outputFile))
                                        throw new IOException("파일 복사에 실패하였습니다. [" + outputFile + "]");
                                }
                                else
                                {

                                    outputFile = Path.Combine(path, strDt + "_" + notelist[idx].UserName + "_" + ExportPreserveFileInfo.Name);
                                    CopyFile(Path.Combine(CommonPathDefine.strVinePath, ExportPreserveFileInfo.FileId + ExportPreserveFileInfo.ContentType), ref outputFile);
                                    if (!fileManage.FileCopy(Path.Combine(CommonPathDefine.strVinePath, ExportPreserveFileInfo.FileId + ExportPreserveFileInfo.ContentType), outputFile))
                                        throw new IOException("파일 복사에 실패하였습니다. [" + outputFile + "]");

                                }
                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                logger.Error("error while exporting files", ex);
                throw;
            }
        }

        /// <summary>
        /// Copies every file of project prjid into path. It loads the file list into the fileList
        /// field and prefixes each name with the current day as "(yyyy-MM-dd)".
        /// </summary>
        private void ExportFileList(string prjid, string path)
        {
            logger.Debug("============ ExportFileList Started ============");
            logger.Debug("prjid =====> " + prjid);
            logger.Debug("path =====> " + path);

            try
            {
                bool isResult = db.SelectFileList(fileList, prjid);
                if (isResult)
                {
                    int nCount = fileList.Count;
                    if (nCount > 0)
                    {

                        string outputFile;
                        for (int idx = 0; idx < nCount; idx++)
                        {
                            // The date in the prefix is the day of the export, not the file's own
                            // date. CopyFile then adds " (n)" if that name is already taken.
                            outputFile = Path.Combine(path, "(" + DateTime.Now.ToString("yyyy-MM-dd") + ")" + fileList[idx].Name);
                            CopyFile(Path.Combine(CommonPathDefine.strVinePath, fileList[idx].FileId + fileList[idx].ContentType), ref outputFile);
                            // The copy result is not checked here. Any exception is logged and not
                            // rethrown, so the caller sees no failure.
                            fileManage.FileCopy(Path.Combine(CommonPathDefine.strVinePath, fileList[idx].FileId + fileList[idx].ContentType), outputFile);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

            logger.Debug("============ ExportFileList Ended ============");
        }

        /// <summary>
        /// The name CopyFile picks for fileName in a folder that holds the names already taken,
        /// which it then takes too.
        /// </summary>
        private static string CopiedFileName(HashSet<string> takenNames, string fileName)
        {
            // Mirrors CopyFile's naming without touching the disk. HashSet.Add fails on a taken
            // name, so the count rises until a free one is found, and that name is then recorded
            // as taken. The suffix is always built from the original fileName: with "a.txt" and "a
            // (1).txt" both taken, "a.txt" becomes "a (2).txt", not "a (1) (1).txt".
            string name = fileName;
            for (int count = 1; !takenNames.Add(name); count++)
            {
                name = string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(fileName), count, Path.GetExtension(fileName));
            }
            return name;
        }

        /// <summary>
        /// Rewrites targetFilePath to the first name not present on disk. If the name exists, it
        /// tries "name (1).ext", "name (2).ext" and so on. It copies nothing; callers copy to the
        /// returned path. If an exception occurs, it is logged and targetFilePath is left
        /// unchanged.
        /// </summary>
        public void CopyFile(string sourceFilePath, ref string targetFilePath)
        {
            logger.Debug("============ CopyFile Started ============");

            string fileNameOnly = System.IO.Path.GetFileNameWithoutExtension(targetFilePath);
            string extension = System.IO.Path.GetExtension(targetFilePath);
            string dirPath = System.IO.Path.GetDirectoryName(targetFilePath);
            string newFullPath = targetFilePath;
            int count = 1;

            try
            {

                // Each pass rebuilds the name from the original base. For example, if "a.txt" and
                // "a (1).txt" exist, the result is "a (2).txt".
                while (File.Exists(newFullPath))
                {                    
                    string tempFileName = string.Format("{0} ({1})", fileNameOnly, count++);
                    newFullPath = System.IO.Path.Combine(dirPath, tempFileName + extension);
                }
                targetFilePath = newFullPath;
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ CopyFile Ended ============");
        }

        /// <summary>
        /// Removes a stored file. It looks up fileid into the SelectedFileInfo field, deletes the
        /// file under strVinePath, and then deletes its database row. Nothing happens when the
        /// lookup fails, and exceptions are logged.
        /// </summary>
        public void DeleteFile(string fileid)
        {
            try
            {
                // The lookup writes into the SelectedFileInfo field, which other code in
                // MainWindow can also read.
                bool ret = db.SelectFileInfo(out SelectedFileInfo, fileid, "DeleteFile");
                if (ret == true)
                {
                    fileManage.FileDelete(Path.Combine(CommonPathDefine.strVinePath, SelectedFileInfo.FileId + SelectedFileInfo.ContentType));
                    db.DeleteFileInfo(fileid);
                }
            }
            catch (Exception ex)
            {
                logger.Error("error while deleting file["+fileid+"]", ex);
            }
        }


        /// <summary>
        /// MenuItem Click
        /// </summary>
        private void contentMenuitem_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches the project context menu by the MenuItem's Tag string: "0" shows project
            // info, "1" edits it, "2" deletes, "3" locks, "3-1" unlocks and "4" exports. Any other
            // tag does nothing.
            int retCode = 0;
            // With no selected project, every menu action is ignored.
            if (string.IsNullOrWhiteSpace(selectedProjectId))
            {
                return;
            }
            System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
            logger.Debug("contentMenuitem_Click selectedProjectId =====> " + selectedProjectId);
            string tag = menuItem.Tag.ToString();
            if (tag.Equals("0"))
            {
                if (CurFolderStatus == AppStatus.PERSONAL)
                {
                    // Personal project data is read from the local database into a new object, so
                    // that later fills of SelectedProjectInfo leave the list rows alone. Shared
                    // project data is fetched from the server, and a return code other than 1
                    // shows an error and opens no window.
                    this.SelectedProjectInfo = new ProjectInfoClass();
                    db.SelectProjectInfo(ref SelectedProjectInfo, selectedProjectId);
                }
                else
                {
                    retCode = serverRequest.GetRequestProjectInfo(ref SelectedProjectInfo, selectedProjectId);
                    if (retCode != 1)
                    {
                        logger.Error("Select project info failed!! prjid =====> " + selectedProjectId);
                        DrawPopupMsg(strErrorCode, strStatusCode, retCode, null);
                        return;
                    }
                }
                ProjectInfoWindow oInfo = new ProjectInfoWindow()
                {
                    Owner = this
                };
                oInfo.SetProjectData(this.SelectedProjectInfo);
                oInfo.ShowDialog();

                return;
            }
            else if (tag.Equals("1"))
            {
                // This loads the project the same way as tag "0". The modify window also receives
                // selectedProjectId.
                if (CurFolderStatus == AppStatus.PERSONAL)
                {
                    this.SelectedProjectInfo = new ProjectInfoClass();
                    db.SelectProjectInfo(ref SelectedProjectInfo, selectedProjectId);
                }
                else
                {
                    retCode = serverRequest.GetRequestProjectInfo(ref SelectedProjectInfo, selectedProjectId);
                    if (retCode != 1)
                    {
                        logger.Error("Select project info failed!! prjid =====> " + selectedProjectId);
                        DrawPopupMsg(strErrorCode, strStatusCode, retCode, null);
                        return;
                    }
                }
                ProjectModifyWindow oModify = new ProjectModifyWindow()
                {
                    Owner = this
                };

                oModify.SetProjectData(SelectedProjectInfo, selectedProjectId);
                oModify.ShowDialog();
                return;
            }
            else if (tag.Equals("2"))
            {
                // Deletion is left to ProjectDeleteWindow. This method only opens it as a dialog.
                RequestProjectDeleteUI();
            }
            else if (tag.Equals("3"))
            {
                ProjectLockWindow oLock = new ProjectLockWindow()
                {
                    Owner = this
                };
                oLock.ShowDialog();
            }
            else if (tag == "3-1")
            {
                // The unlock is processed first in both modes. Only personal projects then show
                // the unlock dialog.
                ProcessProjectUnLock();
                if (CurFolderStatus == AppStatus.PERSONAL)
                {
                    ProjectUnLockWindow oWin = new ProjectUnLockWindow()
                    {
                        Owner = this
                    };
                    oWin.ShowDialog();
                }
            }
            else if (tag.Equals("4"))
            {
                // Export options are gathered in ExportContentWindow, whose choices reach
                // ProcessExportContent or ProcessExportContentBackup.
                RequestExport();
            }

        }

        /// <summary>
        /// Opens the project delete dialog, owned by this window.
        /// </summary>
        private void RequestProjectDeleteUI()
        {
            ProjectDeleteWindow oWin = new ProjectDeleteWindow()
            {
                Owner = this
            };
            
            oWin.ShowDialog();
        }

        /// <summary>
        /// Opens the export dialog for CurrentProjectInfo. Personal mode stores the project's file
        /// and note counts in exportFileCount and exportNoteCount before showing it and passes 0 to
        /// SetData. Shared mode skips the counts and passes 1.
        /// </summary>
        private void RequestExport()
        {
            if (CurFolderStatus == AppStatus.PERSONAL)
            {
                ExportContentWindow exportContentWindow = new ExportContentWindow()
                {
                    Owner = this
                };

                exportFileCount = db.SelectFileCount(CurrentProjectInfo.PrjId);
                exportNoteCount = db.SelectNoteCount(CurrentProjectInfo.PrjId);
                exportContentWindow.SetData(CurrentProjectInfo, CurrentProjectInfo.PrjId, 0);
                exportContentWindow.ShowDialog();
            }
            else
            {
                ExportContentWindow exportContentWindow = new ExportContentWindow()
                {
                    Owner = this
                };
                exportContentWindow.SetData(CurrentProjectInfo,CurrentProjectInfo.PrjId, 1);
                exportContentWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Highlights CurrentProjectInfo's row in ProjectDataGrid. It searches the personal or
        /// shared project list, whichever matches the folder status, for the same PrjId, and gives
        /// the found row a coloured background, white text and the open icon.
        /// </summary>
        private void SetCurrentProjectItem()
        {
            int selecetedIndex = -1;
            if (CurrentProjectInfo != null)
            {
                // 리스트내에서 해당 Row의 Color Highlight 설정                
                for (int idx = 0; idx < projectListCount; idx++)
                {
                    // Each row checked before the match gets the closed icon. The loop stops at
                    // the match, so rows after it keep whatever icon they had.
                    if (CurFolderStatus == AppStatus.PERSONAL)
                    {
                        if (CurrentProjectInfo.PrjId == _viewModel.PersonalProjectList[idx].PrjId)
                        {
                            selecetedIndex = idx;
                            break;
                        }
                    }
                    else
                    {
                        if (this.CurrentProjectInfo.PrjId == this._viewModel.SharedProjectList[idx].PrjId)
                        {
                            selecetedIndex = idx;
                            break;
                        }
                    }
                    (this.ProjectDataGrid.Items[idx] as ContentInfo).ImageSrc = @"/Image/icon_project_close.png";
                }
                // An index of -1 means no row matched. No row is highlighted then, but the list is
                // still refreshed.
                if (selecetedIndex != -1)
                {
                    // 해당 Container Generator
                    var item = ProjectDataGrid.ItemContainerGenerator.ContainerFromIndex(selecetedIndex) as ListViewItem;
                    // A virtualized ListView has no container for a row that has not been
                    // generated, so the code updates the layout and scrolls to the row before
                    // asking for the container again.
                    if (item == null)
                    {
                        ProjectDataGrid.UpdateLayout();
                        ProjectDataGrid.ScrollIntoView(ProjectDataGrid.Items[selecetedIndex]);
                        item = ProjectDataGrid.ItemContainerGenerator.ContainerFromIndex(selecetedIndex) as ListViewItem;
                    }
                    if (item != null)
                    {
                        // The highlight is an opaque ARGB brush set directly on the container, not
                        // a selection style.
                        item.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x78, 0xD7));
                        item.Foreground = new SolidColorBrush(Colors.White);
                        (item.Content as ContentInfo).ImageSrc = @"/Image/icon_project_open.png";
                        ProjectDataGrid.UpdateLayout();
                        ProjectDataGrid.ScrollIntoView(ProjectDataGrid.Items[selecetedIndex]);
                    }
                    // SelectedIndex is set even when no container could be obtained.
                    ProjectDataGrid.SelectedIndex = selecetedIndex;
                }
                // Items.Refresh redraws the rows, so the ImageSrc changes made above are shown.
                ProjectDataGrid.Items.Refresh();
            }
        }

        /// <summary>
        /// Forwards to the overload with the current folder status, so callers need not pass it.
        /// </summary>
        private void SetCurrentNoteItem()
        {
            SetCurrentNoteItem(CurFolderStatus);
        }
    }
}
