/*
 * Copies or downloads a selected note's files to a user folder, opens a note for editing, and
 * creates new Office documents from templates. It also prepares app-data folders and seed files,
 * deletes a project's stored files, and runs backup, restore and import of all data.
 * Personal-folder notes are stored locally under CommonPathDefine.strVinePath and described by
 * rows read through db, while other notes are fetched with serverRequest into strTempPath before
 * use. Long work on the personal path, and backup, restore and import, runs on a new Thread while
 * the UI thread shows ProgressWindow, and results come back through the Dispatcher, which also
 * hides that window. Window-wide fields such as SelectedNoteInfo, SelectedFileInfo,
 * CurrentFileInfo and CurNoteStatus are written here and read by other window members such as
 * SetNoteDetailInfo, OpenOfficeFile and SetMenuButton.
 */
using iNotePC_v3.data;
using iNotePC_v3.ctl;
using iNotePC_v3.util;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace iNotePC_v3
{
    /// <summary>
    /// PC version WPF UI
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 문서 파일 복사/다운로드
        /// <summary>
        /// Turns a display name into a usable file name by replacing each character listed by
        /// Path.GetInvalidFileNameChars with an underscore; for example "a/b:c" becomes "a_b_c".
        /// </summary>
        private static string ToFileName(string name)
        {
            // A null name is returned as null rather than converted.
            if (name == null)
            {
                return name;
            }
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Closes the download dialog and writes the chosen parts of SelectedNoteInfo into
        /// filePath: checkbox1 is the note document, checkbox2 the preserve file, and checkbox3 a
        /// text summary. Personal notes are copied from the local store on a worker thread behind
        /// the progress window. Other notes are downloaded from the server into strTempPath on the
        /// calling thread and copied from there. Both branches open the target folder in the shell
        /// afterwards, and an exception that reaches the outer catch is only logged.
        /// </summary>
        public void DownloadNote(NoteDownloadWindow window, bool checkbox1, bool checkbox2, bool checkbox3, string filePath)
        {
            try
            {
                int iRet = 0;
                bool isDownload = false;
                string ext_org = string.Empty;

                logger.Debug("============ DownloadNote Started ============");
                logger.Debug("checkbox1 =====> " + checkbox1);
                logger.Debug("checkbox2 =====> " + checkbox2);
                logger.Debug("checkbox3 =====> " + checkbox3);
                logger.Debug("filePath =====> " + filePath);

                // The dialog is closed before any work starts, so it is gone even if a later step
                // throws.
                window.Close();

                // Personal notes already exist locally; their file rows give the stored extension
                // (ContentType) and the display Name that becomes the target file name.
                if (CurFolderStatus == AppStatus.Person)
                {
                    Thread thr = new Thread(() =>
                    {
                        try
                        {
                            if (checkbox1 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                            {
                                logger.Debug("checkbox1 NoteFile =====> " + SelectedNoteInfo.NoteFile);

                                // Fills the window-wide SelectedFileInfo. The stored file is
                                // NoteFile plus ContentType, so id "N1" with ".docx" is read as
                                // N1.docx under strVinePath and saved under the sanitised Name.
                                db.SelectFileInfo(out SelectedFileInfo, SelectedNoteInfo.NoteFile, "DownloadNote");
                                this.fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType), System.IO.Path.Combine(filePath, ToFileName(SelectedFileInfo.Name)));
                            }

                            if (checkbox2 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                            {
                                logger.Debug("checkbox2 PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                // Fills SelectedPreserveFileInfo, whose Name the text summary
                                // below also writes on its preserve-file line.
                                db.SelectFileInfo(out SelectedPreserveFileInfo, SelectedNoteInfo.PreserveFile, "DownloadNote6526");
                                this.fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + SelectedPreserveFileInfo.ContentType), System.IO.Path.Combine(filePath, ToFileName(SelectedPreserveFileInfo.Name)));
                            }

                            if (checkbox3 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                            {
                                logger.Debug("checkbox3 NoteFile =====> " + SelectedNoteInfo.NoteFile);

                                // The writer opens in append mode, so downloading the same note
                                // twice adds a second summary block to an existing .txt with the
                                // same title.
                                var textFile = new StreamWriter(System.IO.Path.Combine(filePath, ToFileName(SelectedNoteInfo.NoteTitle + ".txt")), true);
                                textFile.WriteLine("노트제목 : " + SelectedNoteInfo.NoteTitle);
                                textFile.WriteLine("요약정보 : " + SelectedNoteInfo.Description);
                                textFile.WriteLine("작 성 자 : " + SelectedNoteInfo.UserName);
                                textFile.WriteLine("작성일시 : " + SelectedNoteInfo.NoteCretDate);
                                textFile.WriteLine("수정일시 : " + SelectedNoteInfo.NoteModyDate);

                                if (SelectedNoteInfo.Status == "R")
                                {
                                    textFile.WriteLine("상    태 : 작성중");
                                }
                                else if (SelectedNoteInfo.Status == "S")
                                {
                                    textFile.WriteLine("상    태 : 서명");
                                }
                                else if (SelectedNoteInfo.Status == "I")
                                {
                                    textFile.WriteLine("상    태 : 점검");
                                }
                                else if (SelectedNoteInfo.Status == "T")
                                {
                                    textFile.WriteLine("상    태 : 인증");
                                }
                                else
                                {
                                    textFile.WriteLine("상    태 : 작성중");
                                }

                                logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);
                                // An empty or whitespace PreserveFile gives a preserve-file line
                                // with nothing after the colon.
                                if (string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                {
                                    textFile.WriteLine("보존파일 : ");
                                }
                                else
                                {
                                    logger.Debug("File Name =====> " + SelectedPreserveFileInfo.Name);
                                    textFile.WriteLine("보존파일 : " + SelectedPreserveFileInfo.Name);
                                }

                                textFile.Close();
                            }

                            // 다운로드 폴더 열기
                            Process.Start(filePath);

                            // Invoke makes this worker wait until the UI thread has hidden the
                            // progress window, so the end-of-thread log line comes after that.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                ProgressWindow.HideProgressWindow();
                            }));
                        }
                        catch (Exception ex)
                        {
                            logger.Error("노트 다운로드 오류", ex);
                            // The progress window is hidden on failure too; the error is only
                            // logged and no message reaches the user.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                ProgressWindow.HideProgressWindow();
                            }));
                        }

                        logger.Debug("============ DownloadNote Thread Ended ============");
                    });
                    // The worker is started before the progress window is shown; its hide request
                    // goes through the Dispatcher and so runs on the UI thread.
                    thr.Start();

                    logger.Debug("============ DownloadNote Thread Start ============");
                    ProgressWindow.ShowProgressWindow(this);
                }
                else
                {
                    // 편집 파일로 다운로드 처리

                    if (checkbox1)
                    {
                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                        {
                            logger.Debug("checkbox1 NoteFile =====> " + SelectedNoteInfo.NoteFile);

                            // For a shared note the extension comes from the uploaded OrgFileName,
                            // for example "plan.xlsx" gives ".xlsx", and the download lands in
                            // strTempPath as NoteFile plus that extension.
                            ext_org = System.IO.Path.GetExtension(this.SelectedNoteInfo.OrgFileName);
                            // A return of 1 means the request succeeded, and the temp copy is
                            // saved to the target as the sanitised title plus extension only when
                            // the ref flag isDownload is true. Any other code shows a popup built
                            // from strErrorCode and strStatusCode.
                            iRet = this.serverRequest.GetRequestDownload(SelectedNoteInfo.NoteFile, this.SelectedNoteInfo.NoteId, CommonPathDefine.strTempPath, ext_org, ref isDownload);
                            if (iRet == 1)
                            {
                                if (isDownload)
                                {
                                    this.fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strTempPath, SelectedNoteInfo.NoteFile + ext_org), System.IO.Path.Combine(filePath, ToFileName(SelectedNoteInfo.NoteTitle + ext_org)));
                                }
                            }
                            else
                            {
                                DrawPopupMsg(this.strErrorCode, this.strStatusCode, iRet, null);
                            }
                        }
                    }

                    if (checkbox2)
                    {
                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                        {
                            logger.Debug("checkbox2 PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                            // Preserve files are always requested with a .pdf extension, so the
                            // saved copy is named after the note title with .pdf.
                            ext_org = ".pdf"; 
                            iRet = this.serverRequest.GetRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, CommonPathDefine.strTempPath, ext_org, ref isDownload);
                            if (iRet == 1)
                            {
                                if (isDownload)
                                {
                                    this.fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strTempPath, SelectedNoteInfo.PreserveFile + ext_org), System.IO.Path.Combine(filePath, ToFileName(SelectedNoteInfo.NoteTitle + ext_org)));
                                }
                            }
                            else
                            {
                                DrawPopupMsg(this.strErrorCode, this.strStatusCode, iRet, null);
                            }
                        }
                    }

                    // The summary is written like the personal one, except that the preserve-file
                    // line is derived from the title instead of a database file row.
                    if (checkbox3)
                    {
                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                        {
                            logger.Debug("checkbox3 NoteFile =====> " + SelectedNoteInfo.NoteFile);

                            var textFile = new StreamWriter(System.IO.Path.Combine(filePath, ToFileName(SelectedNoteInfo.NoteTitle + ".txt")), true);
                            textFile.WriteLine("노트제목 : " + SelectedNoteInfo.NoteTitle);
                            textFile.WriteLine("요약정보 : " + SelectedNoteInfo.Description);
                            textFile.WriteLine("작 성 자 : " + SelectedNoteInfo.UserName);
                            textFile.WriteLine("작성일시 : " + SelectedNoteInfo.NoteCretDate);
                            textFile.WriteLine("수정일시 : " + SelectedNoteInfo.NoteModyDate);

                            if (SelectedNoteInfo.Status == "R")
                            {
                                textFile.WriteLine("상    태 : 작성중");
                            }
                            else if (SelectedNoteInfo.Status == "S")
                            {
                                textFile.WriteLine("상    태 : 서명");
                            }
                            else if (SelectedNoteInfo.Status == "I")
                            {
                                textFile.WriteLine("상    태 : 점검");
                            }
                            else if (SelectedNoteInfo.Status == "T")
                            {
                                textFile.WriteLine("상    태 : 인증");
                            }
                            else
                            {
                                textFile.WriteLine("상    태 : 작성중");
                            }

                            logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);
                            if (string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                            {
                                textFile.WriteLine("보존파일 : ");
                            }
                            else
                            {
                                logger.Debug("File Name =====> " + SelectedNoteInfo.PdfFileName);
                                // The line names the title plus .pdf, the same name under which
                                // checkbox2 saves the preserve file; PdfFileName is only logged.
                                textFile.WriteLine("보존파일 : " + SelectedNoteInfo.NoteTitle + ".pdf");
                            }

                            textFile.Close();
                        }
                    }

                    // This runs on the calling thread once every request above has returned, since
                    // this branch shows no progress window.
                    Process.Start(filePath);
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }
        #endregion 문서 파일 복사/다운로드

        #region 편집, 생성, 삭제 등등...
        /// <summary>
        /// Loads the note with id noteid and opens its document for editing. Personal notes are
        /// read from the local database on a worker thread and opened on the UI thread. Shared
        /// notes are fetched from the server on the calling thread into strTempPath. Both paths end
        /// by setting the window title, the current-note item and the menu buttons, and exceptions
        /// are logged together with the folder and note status.
        /// </summary>
        public void EditNote(string noteid, EditWarning1Window window = null)
        {
            try
            {
                logger.Debug("Editing note :: " + noteid);

                // The warning window is optional; when it is null, ?. skips the Close.
                window?.Close();

                bool isDownload = false;
                int iRet = 0;

                logger.Debug("파일 편집 시작 :: selectedNoteId =====> " + this.selectedNoteId + ", CurFolderStatus = " + this.CurFolderStatus.ToString());

                if (this.CurFolderStatus == AppStatus.Person)
                {
                    Thread thr = new Thread(() =>
                    {
                        // The note is taken from the grid by selectedNoteIndex, not looked up by
                        // noteid, so that index has to point at the intended row; NoteData is the
                        // record behind the grid item.
                        NoteInfo selNote = this.PersonalNoteDataGrid.Items[this.selectedNoteIndex] as NoteInfo;
                        this.SelectedNoteInfo = selNote.NoteData;
                        // The UI callback below shows and opens this clone rather than reading
                        // SelectedNoteInfo again.
                        data.NoteInfoClass currentNoteInfo = this.SelectedNoteInfo.Clone();

                        this.CurNoteStatus = AppStatus.Person;

                        // These calls fill the window-wide sign, file and preserve-file records
                        // that the UI callback then reads through SetNoteDetailInfo and the path
                        // built from CurrentFileInfo.ContentType.
                        this.db.SelectSignInfo(ref this.CurrentSignInfo, this.SelectedNoteInfo.NoteId);
                        this.db.SelectFileInfo(out this.CurrentFileInfo, this.SelectedNoteInfo.NoteFile, "EditNote-org");
                        this.db.SelectFileInfo(out this.CurrentPreserveFileInfo, this.SelectedNoteInfo.PreserveFile, "EditNote-preserve");

                        // BeginInvoke queues the UI work without waiting, so the worker ends right
                        // after the queries; the progress window is hidden as the last step of
                        // that queued work.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            this.SetNoteDetailInfo(currentNoteInfo, ref this.CurrentPreserveFileInfo);
                            this.SetWindowTitle(currentNoteInfo.NoteTitle);

                            // The local path is NoteFile plus the stored ContentType, the same
                            // naming that DownloadNote reads from.
                            string path = System.IO.Path.Combine(CommonPathDefine.strVinePath, currentNoteInfo.NoteFile + this.CurrentFileInfo.ContentType);
                            this.OpenOfficeFile(path, currentNoteInfo);
                           
                            this.SetCurrentNoteItem(AppStatus.Person);
                            this.SetMenuButton();

                            ProgressWindow.HideProgressWindow();
                        }));
                    });
                    thr.Start();

                    ProgressWindow.ShowProgressWindow(this);
                }
                else
                {
                    // 공유자료실 노트 : 서버에 접속해서 다운로드를 해야한다.

                    List<string> noteIdList = new List<string>();
                    noteIdList.Add(this.selectedNoteId);
                    // Asks the server for this one note id in the current project; the out
                    // argument writes the result into sharedNoteInfoList.
                    iRet = this.serverRequest.GetRequestNoteInfo(noteIdList, CurrentProjectInfo.PrjId, false, out this.sharedNoteInfoList);

                    if (iRet == 1)
                    {
                        // Picks the entry whose NoteId matches the selected id. If none matches,
                        // SelectedNoteInfo keeps its earlier value.
                        for (int i=0; i<this.sharedNoteInfoList.Count; i++)
                        {
                            if (this.selectedNoteId.Equals(this.sharedNoteInfoList[i].NoteId))
                            {
                                this.SelectedNoteInfo = this.sharedNoteInfoList[i];
                            }
                        }

                        string ext_org = System.IO.Path.GetExtension(this.SelectedNoteInfo.OrgFileName);

                        // 편집 대상 파일이 이미 존재하면 백업 파일명으로 이동 
                        string file_org = System.IO.Path.Combine(CommonPathDefine.strTempPath, this.SelectedNoteInfo.NoteFile + ext_org);
                        // An existing temp copy is renamed to NoteFile_yyyyMMddHHmmss plus the
                        // extension before the download, so the earlier copy is kept instead of
                        // being overwritten.
                        if (File.Exists(file_org))
                        {
                            string file_backup = System.IO.Path.Combine(CommonPathDefine.strTempPath, this.SelectedNoteInfo.NoteFile + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ext_org);
                            bool bResult = this.fileManage.FileMove(file_org, file_backup);
                            logger.Info("moving file " + file_org + " to " + file_backup + " ==> " + (bResult ? "OK" : "FAIL"));

                            // If the rename fails, editing stops here with a warning that appends
                            // fileManage.lastErrorMessage when it is not empty.
                            if (!bResult)
                            {
                                MessageBox.Show("기존 편집용 파일을 이동 처리 할 수 없습니다" + (string.IsNullOrEmpty(this.fileManage.lastErrorMessage)? "" : "\n(" + this.fileManage.lastErrorMessage + ")"), "파일 내부 처리 오류", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                        }

                        iRet = this.serverRequest.GetRequestDownload(this.SelectedNoteInfo.NoteFile, this.SelectedNoteInfo.NoteId, CommonPathDefine.strTempPath, ext_org, ref isDownload);
                        if (iRet == 1)
                        {
                            data.NoteInfoClass currentNoteInfo = this.SelectedNoteInfo.Clone();
                            // CurNoteStatus is set to Shared before the document is opened, so the
                            // members called below see a shared note.
                            this.CurNoteStatus = AppStatus.Shared;


                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                            {
                                logger.Debug("checkbox2 PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                // A failed preserve-file download only shows a popup; editing
                                // still goes on with the main document.
                                iRet = this.serverRequest.GetRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, CommonPathDefine.strTempPath, ".pdf", ref isDownload);

                                if (iRet != 1)
                                {
                                    DrawPopupMsg(this.strErrorCode, this.strStatusCode, iRet, null);
                                }
                            }

                            // For a shared note the file record is built from the note itself
                            // rather than read from the database: FileId and ContentType rebuild
                            // the temp file name, and Path points at strTempPath.
                            FileInfoClass info = new FileInfoClass();
                            info.FileId = this.SelectedNoteInfo.NoteFile;
                            info.PrjId = this.SelectedNoteInfo.PrjId;
                            info.ContentType = ext_org;
                            info.Name = this.SelectedNoteInfo.NoteTitle + ext_org;
                            info.RegDate = this.SelectedNoteInfo.NoteCretDate;
                            info.Path = CommonPathDefine.strTempPath;
                            this.CurrentFileInfo = info;

                            this.SetWindowTitle(this.SelectedNoteInfo.NoteTitle);

                            string path = System.IO.Path.Combine(CommonPathDefine.strTempPath, this.SelectedNoteInfo.NoteFile + ext_org);
                            this.OpenOfficeFile(path, currentNoteInfo);

                            this.SetCurrentNoteItem(AppStatus.Shared);

                            this.SetMenuButton();
                        }
                        else
                        {
                            DrawPopupMsg(this.strErrorCode, this.strStatusCode, iRet, null);
                        }
                    }
                    else
                    {
                        DrawPopupMsg(this.strErrorCode, this.strStatusCode, iRet, null);
                    }

                }
            } catch (Exception ex)
            {
                logger.Error("노트 편집 시작 중 오류. curFolderStatus = " + this.CurFolderStatus.ToString() + ", curNoteStatus = " + this.CurNoteStatus.ToString(), ex);
            }
            
        }

        /// <summary>
        /// Inserts fileinfo into the database and then copies filepath into the local store as
        /// FileId plus ContentType. The insert happens before the copy, and an exception from
        /// either step is only logged, not rethrown.
        /// </summary>
        public void CreateFile(ref data.FileInfoClass fileinfo, string filepath)
        {
            try
            {
                this.db.InsertFileInfo(fileinfo);
                this.fileManage.FileCopy(filepath, System.IO.Path.Combine(CommonPathDefine.strVinePath, fileinfo.FileId + fileinfo.ContentType));
            }
            catch (Exception e)
            {
                logger.Error("파일 생성 처리 중 오류", e);
            }
        }

        /// <summary>
        /// Creates a new Office document named filename by copying a template. notetype "e" gives
        /// .xlsx, "w" gives .docx, and any other value gives .pptx. A noteNum of 3 or less picks
        /// the bundled Documents file for that type numbered by noteNum; a higher one uses userFile
        /// from strUserDocsPath. Personal notes are written to strVinePath and others to
        /// strTempPath. For example ("w", "N1", 2, null) copies note_type_doc_2.docx to N1.docx.
        /// </summary>
        public bool CreateNoteFile(string notetype, string filename, int noteNum, string userFile)
        {
            logger.Debug("createNoteFile noteType = " + notetype + " , filename = " + filename + ", noteNum = " + noteNum.ToString() + ", userFile = " + userFile);

            string src, null_file, vinePath;

            if (this.CurFolderStatus == data.AppStatus.Person)
            {
                vinePath = CommonPathDefine.strVinePath;
            } else
            {
                vinePath = CommonPathDefine.strTempPath;
            }

            if (notetype == "e") // 엑셀 파일 생성
            {
                // A user template that cannot be found falls back to the blank template numbered
                // 0.
                if (noteNum > 3) // 사용자 파일 복사
                {
                    src = Path.Combine(CommonPathDefine.strUserDocsPath, userFile);

                    if (!File.Exists(src))
                    {
                        // The message box offers only OK, so the blank template is always chosen
                        // when the user file is missing.
                        if (MessageBox.Show("양식 파일이 존재하지 않습니다.\n빈문서로 노트를 생성합니다.", "노트 생성 오류", MessageBoxButton.OK) == MessageBoxResult.OK)
                        {
                            src = Path.Combine(CommonPathDefine.strAppPath, "Documents\\note_type_xls_0.xlsx");
                        }
                    }
                    
                } else // 기본
                {
                    src = Path.Combine(CommonPathDefine.strAppPath, "Documents\\note_type_xls_" + noteNum.ToString() + ".xlsx");
                }

                null_file = Path.Combine(vinePath, filename + ".xlsx");

            }
            else if (notetype == "w") // 워드
            {

                if (noteNum > 3) // 사용자 파일 복사
                {
                    src = Path.Combine(CommonPathDefine.strUserDocsPath, userFile);

                    if (!File.Exists(src))
                    {
                        if (MessageBox.Show("양식 파일이 존재하지 않습니다.\n빈문서로 노트를 생성합니다.", "노트 생성 오류", MessageBoxButton.OK) == MessageBoxResult.OK)
                        {
                            src = Path.Combine(CommonPathDefine.strAppPath, "Documents\\note_type_doc_0.docx");
                        }
                    }
                    
                }
                else // 기본
                {
                    src = Path.Combine(CommonPathDefine.strAppPath, "Documents\\note_type_doc_" + noteNum.ToString() + ".docx");
                }

                null_file = Path.Combine(vinePath, filename + ".docx");
            }
            else // PPT
            {
                if (noteNum > 3) // 사용자 파일 복사
                {
                    src = Path.Combine(CommonPathDefine.strUserDocsPath, userFile);

                    if (!File.Exists(src))
                    {
                        if (MessageBox.Show("양식 파일이 존재하지 않습니다.\n빈문서로 노트를 생성합니다.", "노트 생성 오류", MessageBoxButton.OK) == MessageBoxResult.OK)
                        {
                            src = Path.Combine(CommonPathDefine.strAppPath, "Documents\\note_type_ppt_0.pptx");
                        }
                    }
                    
                }
                else // 기본 파일 복사
                {
                    src = Path.Combine(CommonPathDefine.strAppPath, "Documents\\note_type_ppt_" + noteNum.ToString() + ".pptx");
                }

                null_file = Path.Combine(vinePath, filename + ".pptx");

                logger.Info("New PPT File Path is " + null_file);
            }

            try
            {
                // A false result from FileCopy shows a message, and an exception is only logged.
                // Either way the result is decided by the final existence check.
                if (!fileManage.FileCopy(src, null_file))
                {
                    MessageBox.Show("파일 생성(복사) 중 오류가 발생했습니다");
                }
            } catch (Exception ex)
            {
                logger.Error("error while copy file from " + src + " to " + null_file, ex);
            }

            // Success means the target exists afterwards, so a file of that name left from an
            // earlier run also counts as created.
            return File.Exists(null_file);
        }
        #endregion 편집, 생성, 삭제 등등...

        #region 앱 데이터 경로 초기화 과정
        /// <summary>
        /// When only the v3.0 application-data folder exists under ApplicationData, it is renamed
        /// to the v3.1 name so existing data carries over; if the v3.1 folder already exists,
        /// nothing is moved.
        /// </summary>
        private void CheckPrevisionVersionAppDirectory()
        {
            DirectoryInfo orgAppDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\JALDEVIA-i\i-Note PC v3.0");
            DirectoryInfo newAppDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\JALDEVIA-i\i-Note PC v3.1");

            if (!newAppDir.Exists && orgAppDir.Exists)
            {
                orgAppDir.MoveTo(newAppDir.FullName);
                // moving previous version to new for transition
            }
        }

        /// <summary>
        /// Makes sure strPath exists and marks it hidden.
        /// </summary>
        private void ExistDirectory(string strPath)
        {
            DirectoryInfo appDir = new DirectoryInfo(strPath);
            if (!appDir.Exists)
            {
                appDir.Create();
            }
            // Refresh reloads the DirectoryInfo state after Create, so the Exists check below sees
            // the folder that was just made.
            appDir.Refresh();
            if (appDir.Exists)
            {
                appDir.Attributes = appDir.Attributes | FileAttributes.Hidden;
            }
        }

        /// <summary>
        /// Seeds doc.json, xls.json and ppt.json in strUserDocsPath, each holding "default" set to
        /// "0" and an empty "list" array. Only missing files are written, so existing user template
        /// lists are kept.
        /// </summary>
        private void MakeUserDocsJson()
        {
            string docspath = CommonPathDefine.strUserDocsPath + "\\doc.json";
            string xlspath = CommonPathDefine.strUserDocsPath + "\\xls.json";
            string pptpath = CommonPathDefine.strUserDocsPath + "\\ppt.json";

            JObject jo = new JObject();
            JArray ja = new JArray();

            jo.Add("default", "0");
            jo.Add("list", ja);

            if (!File.Exists(docspath))
            {
                string buf = jo.ToString();
                File.WriteAllText(docspath, buf);
            }

            if (!File.Exists(xlspath))
            {
                string buf = jo.ToString();
                File.WriteAllText(xlspath, buf);
            }

            if (!File.Exists(pptpath))
            {
                string buf = jo.ToString();
                File.WriteAllText(pptpath, buf);
            }
        }

        /// <summary>
        /// Creates UpdateInfo.xml under strUpdatePath when it is missing, holding an XML
        /// declaration and a Root element with one empty list child; errors are logged.
        /// </summary>
        private void CreateUpdateXml()
        {
            try
            {
                string srcPath = CommonPathDefine.strUpdatePath + "\\" + "\\UpdateInfo.xml";

                logger.Info("creating file [" + srcPath + "]");

                if (!File.Exists(srcPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));

                    XmlElement parent = doc.CreateElement("Root");
                    XmlElement child = doc.CreateElement("list");

                    parent.AppendChild(child);
                    doc.AppendChild(parent);
                    doc.Save(srcPath);
                }
            } catch (Exception e)
            {
                logger.Error("error while creating xml document", e);
            }
        }

        /// <summary>
        /// Deletes srcPath if it exists; a missing file is a no-op and errors are logged.
        /// </summary>
        private void DeleteOldFile(string srcPath)
        {
            try
            {
                FileInfo file = new FileInfo(srcPath);
                if (file.Exists)
                {
                    // A full collection and a wait for pending finalizers run first, so objects
                    // that are only waiting to be finalised release their file handles before the
                    // delete.
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    file.Delete();
                    logger.Info("파일[" + srcPath + "] 삭제");
                }
            }
            catch (Exception e)
            {
                logger.Error("error while deleting file [" + srcPath + "]", e);
            }
        }

        /// <summary>
        /// Creates an empty file when strFileName is missing and leaves an existing file untouched.
        /// </summary>
        private void ExistFile(string strFileName)
        {
            try
            {
                FileInfo file = new FileInfo(strFileName);
                if (!file.Exists)
                {
                    // Dispose closes the stream that Create returns, so the new file is not left
                    // open by this method.
                    file.Create().Dispose();
                }
            }
            catch (Exception e)
            {
                logger.Error("error while checking file exists [" + strFileName + "]", e);
            }
        }
        #endregion 앱 데이터 경로 초기화 과정

        #region DELETE

        /// <summary>
        /// Removes the stored files of project prjid. It lists the file rows into the window-wide
        /// fileList, deletes each FileId plus ContentType file under strVinePath, and then deletes
        /// the rows. Rows are deleted only when the list has entries, and errors are logged.
        /// </summary>
        private void DeleteFileList(string prjid)
        {
            logger.Debug("============ DeleteFileList Started ============");

            try
            {
                this.db.SelectFileList(this.fileList, prjid);
                int listCount = this.fileList.Count;
                if (listCount > 0)
                {
                    for (int i = 0; i < listCount; i++)
                    {
                        this.fileManage.FileDelete(System.IO.Path.Combine(CommonPathDefine.strVinePath, this.fileList[i].FileId + this.fileList[i].ContentType));
                    }

                    this.db.DeleteFileList(prjid);
                }
            } catch (Exception e)
            {
                logger.Error("error while deleting file-list. prjId=" + prjid, e);
            }

            logger.Debug("============ DeleteFileList Ended ============");
        }

        #endregion DELETE

        #region 데이타 복구 및 백업
        /// <summary>
        /// Zips strBackupPath into fileName on a worker thread. If any tabs are open the user is
        /// asked first: No cancels the backup, and Yes closes all tabs before zipping. The result
        /// is shown on the UI thread as message boxes or as dialog windows, depending on
        /// fileManage.useMessageBox.
        /// </summary>
        public void ProcessAllDataBackup(BackupWindow window, string fileName)
        {
            logger.Info("output file =====> " + fileName + ", tabs = " + this.allTabs.Count.ToString());

            try
            {
                window.Close();

                if (this.allTabs.Count > 0)
                {
                    if (MessageBox.Show("열린 문서가 있습니다. 문서를 닫고 백업을 진행할까요?", "백업", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        // 취소
                        return;
                    }
                    else
                    {
                        this.CloseAllTab();
                    }
                }

                // zip_directory takes the output folder and the bare file name separately; for
                // example C:\out\b.zip splits into C:\out and b.zip.
                string outputPath = Path.GetDirectoryName(fileName);

                Path.GetTempFileName();

                Thread thr = new Thread(() =>
                {
                    bool procResult = false;

                    // zip 파일 생성
                    procResult = this.fileManage.zip_directory(outputPath, CommonPathDefine.strBackupPath, Path.GetFileName(fileName));

                    if (procResult)
                    {
                        logger.Debug("============ File compress Ended ============");
                        logger.Debug("source path => " + CommonPathDefine.strBackupPath);
                        logger.Debug("target file => " + fileName);
                    }

                    // Invoke runs the result handling on the UI thread; the worker waits for it,
                    // including any dialog the user has to close.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ProgressWindow.HideProgressWindow();

                        if (this.fileManage.useMessageBox)
                        {
                            if (procResult)
                            {
                                if (MessageBox.Show(this, "노트 데이터 파일 생성이 완료되었습니다. 탐색기에서 폴더를 열어볼까요?", "백업", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    // On Yes, the folder that holds the new zip is opened in the
                                    // shell.
                                    Process.Start(outputPath);
                                }
                            }
                            else
                            {
                                MessageBox.Show(this, "노트 데이터 파일 생성 중 문제가 발생하였습니다.", "백업", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            if (procResult)
                            {
                                ConfirmBackupWindow ConfirmBackupWindowservice = new ConfirmBackupWindow(this, outputPath);
                                ConfirmBackupWindowservice.ShowDialog();
                            } else
                            {
                                CheckMetroDialogWindow waitingResultCheck = new CheckMetroDialogWindow(this, "데이터 백업", "백업이 완료되지 않습니다.\n다시 시도해 주세요", "닫기", null);
                                waitingResultCheck.ShowDialog();
                            }
                        }

                    }));

                    logger.Debug("============ ProcessAllDataBackup Thread End ============");
                });
                thr.Start();

                logger.Debug("============ ProcessAllDataBackup Thread Start ============");
                ProgressWindow.ShowProgressWindow(this);
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// 모든 자료를 zip파일로부터 복구 처리
        /// </summary>
        public void ProcessAllRecovery(BackupWindow window, string strPath)
        {
            // Every tab is closed and the title, current note, menu and detail pane are cleared
            // before the import starts.
            logger.Info("path =====> " + strPath);

            try
            {
                window.Close();

                // 모든 탭을 닫는 부분
                this.CloseAllTab();
                this.SetWindowTitle(null);
                this.CurrentNoteInfo.InitInfo();
                this.SetMenuButton();
                this.ClearNoteDetailInfo();

                // isResult is captured by the worker lambda: ImportDbData sets it through its out
                // parameter, and the UI callback reads it afterwards.
                bool isResult = false;

                Thread thr = new Thread(() =>
                {

                    // The import runs on the worker thread, which then waits in Invoke until the
                    // UI follow-up, including any dialog, has finished.
                    this.fileManage.ImportDbData(strPath, out isResult);

                    

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ProgressWindow.HideProgressWindow();

                        // These run on the UI thread whether or not the import succeeded. The
                        // current project's file list gets a row for each restored note file that
                        // has none, and the personal tree is redrawn from the restored data.
                        this.db.RecoverFileList(CurrentProjectInfo.PrjId);
                        this.db.RecoverShareFileList(CurrentProjectInfo.PrjId);
                        this.LantaliaPersonalNoteTreeTreeviewReDrawOld();

                        // useMessageBox chooses between plain message boxes and the custom confirm
                        // windows. After a successful restore the message-box path offers to
                        // delete the backup file through DeleteOldFile.
                        if (this.fileManage.useMessageBox)
                        {
                            if (isResult)
                            {
                                if (System.Windows.MessageBox.Show(this, "노트 데이터 파일로부터 노트 데이터의 복구가 완료되었습니다. 복구 파일을 삭제하시겠습니까?", "복구", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    this.DeleteOldFile(strPath);
                                }
                            }
                            else
                            {
                                MessageBox.Show(this, "노트 데이터를 복구시키는 도중 문제가 발생하였습니다.(백업 파일을 확인하여 주시기 바랍니다.)", "복구", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            if (isResult)
                            {
                                ConfirmRestoreWindow ConfirmRestoreWindowservice = new ConfirmRestoreWindow(this, strPath);
                                ConfirmRestoreWindowservice.ShowDialog();
                            } else
                            {
                                CheckMetroDialogWindow waitingResultCheck = new CheckMetroDialogWindow(this, "복원 오류", "복원 도중 오류가 발생했습니다.", "닫기", null);
                                waitingResultCheck.ShowDialog();
                            }
                        }
                    }));
                });
                thr.Start();

                ProgressWindow.ShowProgressWindow(this);
            }
            catch (Exception e)
            {
                logger.Error("복구 처리 중 오류", e);
            }
        }

        #endregion 데이터 복구 및 백업

        /// <summary>
        /// 가져오기 뒤 개인폴더 과제 목록을 DB 에서 다시 읽어 그린다
        /// </summary>
        private void LantaliaPersonalNoteTreeTreeviewReDrawOld()
        {
            // Called after a restore and after a content import, so the personal project view
            // shows the projects that were brought in.
            loadPersonalProjectList();
            SetProjectListView(_viewModel.PersonalProjectList, AppStatus.Person);
        }

        #region 문서 가져오기
        /// <summary>
        /// 문서 가져오기 백업자료 처리
        /// </summary>
        public void ProcessImportContentBackup(ImportContentWindow window, string strPath)
        {
            logger.Debug("============ ProcessImportContentBackup Started ============");
            logger.Debug("path =====> " + strPath);

            try
            {
                window.Close();

                // Uses the same worker and Dispatcher pattern as ProcessAllRecovery, with
                // ImportContentData setting isResult through its out parameter. Unlike a restore,
                // no file lists are recovered here.
                bool isResult = false;

                Thread thr = new Thread(() =>
                {
                    this.fileManage.ImportContentData(strPath, out isResult);

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ProgressWindow.HideProgressWindow();

                        // The personal tree is redrawn whether or not the import succeeded.
                        this.LantaliaPersonalNoteTreeTreeviewReDrawOld();

                        if (this.fileManage.useMessageBox)
                        {
                            if (isResult)
                            {
                                if (MessageBox.Show("문서 데이터 파일로부터 노트의 가져오기가 완료되었습니다. 가져오기 파일을 삭제하시겠습니까?", "가져오기", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    this.DeleteOldFile(strPath);
                                }
                            }
                            else
                            {
                                MessageBox.Show("노트 데이터를 복구시키는 도중 문제가 발생하였습니다.(백업 파일을 확인하여 주시기 바랍니다.)", "복구", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            // With the custom windows, only a successful import shows a confirm
                            // dialog; a failed one shows nothing.
                            if (isResult)
                            {
                                ConfirmImportWindow ConfirmImportServiceInstance = new ConfirmImportWindow(this, strPath);
                                ConfirmImportServiceInstance.ShowDialog();
                            }
                        }
                    }));
                });
                thr.Start();

                logger.Debug("============ ProcessImportContentBackup Thread Start ============");
                ProgressWindow.ShowProgressWindow(this);
            }
            catch (Exception e)
            {
                logger.Error("error while import backup", e);
            }
        }

        #endregion 문서 가져오기
    }
}
