/*
 * Creates notes and opens them in Office, either by copying an existing file, by generating a file
 * for the note already held in CurrentNoteInfo, or by generating a file for a brand-new note, and
 * it also closes the selected Office tab. CurFolderStatus picks the path. For the personal folder,
 * a worker thread writes the file and the local db rows, then uses Dispatcher.Invoke to refresh
 * the note list, select the new row and open the file. For any other folder status, the caller's
 * thread stages the file in the temp path, uploads it, and only then registers the note with the
 * server. The methods share and overwrite the window-level state CurrentFileInfo, CurrentSignInfo,
 * CurrentPreserveFileInfo and CurNoteStatus.
 */
using iNotePC_v3.ctl;
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using log4net.Config;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Turns an existing file (fileName) into a new note: the file is copied into app storage
        /// under a fresh GUID name, the note is recorded locally or on the server, and the copy is
        /// opened in Office; exceptions on the calling thread are logged, not rethrown.
        /// </summary>
        public void InitializeOpenNote(NewNoteWindow window, string notetitle, string description, string prjid, string notetype, string fileName)
        {
            // These locals are declared outside the worker lambda so the lambda captures and
            // assigns them.
            NoteInfoClass newNoteInfo;
            SignInfoClass newSignInfo;
            FileInfoClass newFileInfo;
            bool result = false;

            try
            {
                result = false;
                int nResult = 0;

                // The dialog is closed before any work starts, so it is gone whichever way the
                // creation ends.
                window.Close();

                logger.Info("notetitle =====> " + notetitle + ", description =====> " + description + ", vinePath = " + CommonPathDefine.strVinePath);
                logger.Info("prjid =====> " + prjid + ", notetype =====> " + notetype + ", fileName =====> " + fileName);

                // Person means local storage under strVinePath with db rows; any other status
                // means server storage, with the file staged under strTempPath first.
                if (CurFolderStatus == AppStatus.Person)
                {
                    // The copy and db writes run off the UI thread; every touch of window state or
                    // controls afterwards goes through Dispatcher.Invoke, which blocks this thread
                    // until the UI work is done.
                    Thread worker = new Thread(() =>
                    {
                        // Two separate GUIDs are made: NoteId identifies the note and NoteFile
                        // names the stored file, so the file name on disk never depends on the
                        // title.
                        newNoteInfo = new NoteInfoClass(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.Name);     // 노트정보
                        newNoteInfo.NoteFile = Guid.NewGuid().ToString();
                        newNoteInfo.NoteTitle = notetitle;      // 노트제목
                        newNoteInfo.Description = description;  // 노트설명
                        newNoteInfo.NoteType = notetype;        // 노트 타입
                        // Every note created in this class starts with status "R".
                        newNoteInfo.Status = "R";               // 노트 상태
                        newNoteInfo.NoteCretDate = DateTime.Now.ToString(Const.FULL_DATETIME_FORMAT);
                        // An empty modify date marks a note that has not been edited since
                        // creation.
                        newNoteInfo.NoteModyDate = "";

                        newSignInfo = new SignInfoClass(newNoteInfo.NoteId);   // 서명정보

                        newFileInfo = new FileInfoClass(newNoteInfo.NoteFile, newNoteInfo.PrjId);          // 노트파일정보

                        // Type code mapping: "e" spreadsheet, "w" word document, "f" PDF, and any
                        // other value, including null, falls through to a presentation; for
                        // example "w" gives ".docx" with the NEW Office version and ".doc"
                        // otherwise, while "f" gives ".pdf" in both.
                        if (officeVersion == OfficeVersionEnum.NEW)
                        {
                            if (notetype == "e")
                                newFileInfo.ContentType = ".xlsx";
                            else if (notetype == "w")
                                newFileInfo.ContentType = ".docx";
                            else if (notetype == "f")
                                newFileInfo.ContentType = ".pdf";
                            else
                                newFileInfo.ContentType = ".pptx";
                        }
                        else
                        {
                            if (notetype == "e")
                                newFileInfo.ContentType = ".xls";
                            else if (notetype == "w")
                                newFileInfo.ContentType = ".doc";
                            else if (notetype == "f")
                                newFileInfo.ContentType = ".pdf";
                            else
                                newFileInfo.ContentType = ".ppt";
                        }
                        // Name is only the display name, e.g. title "Plan" plus ".xlsx" gives
                        // "Plan.xlsx"; the stored copy is named <NoteFile><ContentType>, not by
                        // title.
                        newFileInfo.Name = newNoteInfo.NoteTitle + newFileInfo.ContentType;
                        newFileInfo.Path = CommonPathDefine.strVinePath;

                        // The size is read from the copied file, so it reflects the stored copy at
                        // the path built here.
                        fileManage.FileCopy(fileName, Path.Combine(CommonPathDefine.strVinePath, newNoteInfo.NoteFile + newFileInfo.ContentType));
                        newFileInfo.FileSize = GetFileSize(Path.Combine(CommonPathDefine.strVinePath, newNoteInfo.NoteFile + newFileInfo.ContentType));

                        // The note row goes in first; the sign and file rows are written only when
                        // it succeeds, and their own results are not checked.
                        result = db.InsertNoteInfo(newNoteInfo);

                        if (result)
                        {
                            db.InsertSignInfo(newSignInfo);
                            db.InsertFileInfo(newFileInfo);

                            // Clones are taken here so the UI delegate works with its own copy of
                            // the note; CurrentFileInfo and CurrentSignInfo are set on this worker
                            // thread before the delegate runs.
                            NoteInfoClass currentNoteInfo = newNoteInfo.Clone();
                            this.CurrentFileInfo = newFileInfo.Clone() as FileInfoClass;
                            this.CurrentSignInfo = newSignInfo.Clone() as SignInfoClass;

                            // UI steps run in this order: detail view, title, menu, list insert,
                            // list reload, status, current item, row selection, then opening the
                            // file.
                            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                            {
                                SetNoteDetailInfo(currentNoteInfo, ref this.CurrentPreserveFileInfo);
                                SetWindowTitle(currentNoteInfo.NoteTitle);

                                SetMenuButton();

                                AddToNoteList(ref currentNoteInfo);
                                
                                GetNoteList(currentNoteInfo.PrjId, AppStatus.Person);
                                CurNoteStatus = AppStatus.Person;
                                SetCurrentNoteItem(AppStatus.Person);

                                // The lookup runs after GetNoteList has reloaded
                                // personalNoteItems; if no row matches the NoteId, FirstOrDefault
                                // gives null, IndexOf returns -1, and the grid is left with no
                                // selection.
                                NoteInfo selectItem = personalNoteItems.Where(a => a.Uid == currentNoteInfo.NoteId).FirstOrDefault();
                                int itemIndex = PersonalNoteDataGrid.Items.IndexOf(selectItem);

                                PersonalNoteDataGrid.SelectedIndex = itemIndex;

                                string file = Path.Combine(CommonPathDefine.strVinePath, currentNoteInfo.NoteFile + this.CurrentFileInfo.ContentType);
                                OpenOfficeFile(file, currentNoteInfo);
                            });

                        }
                        else
                        {
                            // On a failed insert nothing is opened; the progress window is hidden
                            // before the message box so the box is not left behind it.
                            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                            {
                                ProgressWindow.HideProgressWindow();
                                MessageBox.Show("노트 열기에 실패하였습니다. 노트 정보를 확인하여 주십시오.", "노트 열기 오류");
                            });

                            // No file row is written in this case, but the copied file stays under
                            // strVinePath.
                            logger.Error("Open note failed!! noteid =====> " + newNoteInfo.NoteId);
                        }
                        // This hide runs after both outcomes; on failure the progress window was
                        // already hidden once above.
                        Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                        {
                            ProgressWindow.HideProgressWindow();
                        });
                    });

                    // The thread is started before the progress window is shown, so the worker may
                    // already be running while the window appears.
                    worker.Start();
                    ProgressWindow.ShowProgressWindow(this);
                }
                else
                {
                    // The shared branch runs entirely on the calling thread with no progress
                    // window, so the server calls below block the caller until they return.
                    newNoteInfo = new NoteInfoClass(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.Name);     // 노트정보
                    newNoteInfo.NoteFile = Guid.NewGuid().ToString();
                    newNoteInfo.NoteTitle = notetitle;      // 노트제목
                    newNoteInfo.Description = description;  // 노트설명
                    newNoteInfo.NoteType = notetype;        // 노트 타입
                    newNoteInfo.Status = "R";               // 노트 상태
                    newNoteInfo.NoteCretDate = DateTime.Now.ToString(Const.FULL_DATETIME_FORMAT);
                    // GetRequestNewNote takes a list, so the single new note is wrapped in one.
                    List<NoteInfoClass> notelist = new List<NoteInfoClass>();       // 노트 리스트에 추가
                    notelist.Add(newNoteInfo);

                    // CurrentFileInfo is overwritten here, before the upload, so after a failed
                    // upload it still describes the new note's file.
                    CurrentFileInfo = new FileInfoClass(newNoteInfo.NoteFile, newNoteInfo.PrjId);          // 노트파일정보

                    if (officeVersion == OfficeVersionEnum.NEW)
                    {
                        if (notetype == "e")
                            CurrentFileInfo.ContentType = ".xlsx";
                        else if (notetype == "w")
                            CurrentFileInfo.ContentType = ".docx";
                        else if (notetype == "f")
                            CurrentFileInfo.ContentType = ".pdf";
                        else
                            CurrentFileInfo.ContentType = ".pptx";
                    }
                    else
                    {
                        if (notetype == "e")
                            CurrentFileInfo.ContentType = ".xls";
                        else if (notetype == "w")
                            CurrentFileInfo.ContentType = ".doc";
                        else if (notetype == "f")
                            CurrentFileInfo.ContentType = ".pdf";
                        else
                            CurrentFileInfo.ContentType = ".ppt";
                    }
                    CurrentFileInfo.Name = newNoteInfo.NoteTitle + CurrentFileInfo.ContentType;
                    // The temp path only stages the file for upload; nothing is written to the
                    // local db in this branch.
                    CurrentFileInfo.Path = CommonPathDefine.strTempPath;

                    string file = Path.Combine(CommonPathDefine.strTempPath, newNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                    fileManage.FileCopy(fileName, file);

                    CurrentFileInfo.FileSize = GetFileSize(file);
                    // A result code of 1 means success; any other code is shown through
                    // DrawPopupMsg with strErrorCode and strStatusCode.
                    nResult = serverRequest.GetRequestUpload(newNoteInfo.NoteFile, "N", file);
                    if (nResult == 1)
                    {
                        // The note is registered only after the upload returned 1, and it is
                        // registered under CurrentProjectInfo.PrjId rather than the prjid
                        // argument.
                        nResult = serverRequest.GetRequestNewNote(notelist, CurrentProjectInfo.PrjId);

                        if (nResult == 1)
                        {
                            NoteInfoClass currentNoteInfo = newNoteInfo.Clone();

                            SetNoteDetailInfo(currentNoteInfo, ref CurrentPreserveFileInfo);
                            // The sign info exists only in memory here; no sign row is stored for
                            // shared notes in this method.
                            this.CurrentSignInfo = new SignInfoClass(currentNoteInfo.NoteId);

                            AddToNoteList(ref currentNoteInfo);

                            // The shared list is reloaded before CurNoteStatus is set and before
                            // the new row is looked up, so the lookup sees the refreshed
                            // sharedNoteItems.
                            GetNoteList(currentNoteInfo.PrjId, AppStatus.Shared);
                            CurNoteStatus = AppStatus.Shared;

                            SetWindowTitle(CurrentNoteInfo.NoteTitle);

                            SetMenuButton();

                            SetCurrentNoteItem(AppStatus.Shared);

                            // Matching works as in the personal branch: no match leaves
                            // SelectedIndex at -1.
                            NoteInfo selectItem = sharedNoteItems.Where(a => a.Uid == currentNoteInfo.NoteId).FirstOrDefault();
                            int itemIndex = SharedNoteDataGrid.Items.IndexOf(selectItem);

                            SharedNoteDataGrid.SelectedIndex = itemIndex;

                            // 생성한 노트 파일을 오피스에서 Open 한다.
                            OpenOfficeFile(file, currentNoteInfo);
                        }
                        else
                        {
                            // Registration failed after the upload had already succeeded; the
                            // uploaded file is not removed here.
                            logger.Error("Create open note failed!! prjid =====> " + CurrentProjectInfo.PrjId);
                            DrawPopupMsg(strErrorCode, strStatusCode, nResult, null);
                        }
                    }
                    else
                    {
                        logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                        logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                        DrawPopupMsg(strErrorCode, strStatusCode, nResult, null);
                    }
                }
            }
            catch (Exception e)
            {
                // This handler only covers code on the calling thread; the worker lambda runs on
                // its own thread after Start returns, so its exceptions never reach here.
                logger.Error("error while opening", e);
            }
        }

        /// <summary>
        /// Generates the note file for the note already held in CurrentNoteInfo and adds its sign
        /// and file rows only if they are missing; only the personal folder is handled, and for any
        /// other status the method just closes the window.
        /// </summary>
        public void CreateNote(NoteCreateWindow window)
        {
            try
            {
                SignInfoClass newSignInfo;
                FileInfoClass newFileInfo;

                bool result = false;

                // A null window is allowed, so callers without a dialog can still use this method.
                if (window != null)
                {
                    window.Close();
                }

                if (CurFolderStatus == AppStatus.Person)
                {
                    Thread worker = new Thread(() =>
                    {
                        // No new GUIDs are made here; the ids come from the current note, so the
                        // new rows attach to that note.
                        newSignInfo = new SignInfoClass(CurrentNoteInfo.NoteId);   // 서명정보
                        newFileInfo = new FileInfoClass(CurrentNoteInfo.NoteFile, CurrentNoteInfo.PrjId);

                        if (officeVersion == OfficeVersionEnum.NEW)
                        {
                            if (CurrentNoteInfo.NoteType == "e")
                                newFileInfo.ContentType = ".xlsx";
                            else if (CurrentNoteInfo.NoteType == "w")
                                newFileInfo.ContentType = ".docx";
                            else if (CurrentNoteInfo.NoteType == "f")
                                newFileInfo.ContentType = ".pdf";
                            else
                                newFileInfo.ContentType = ".pptx";
                        }
                        else
                        {
                            if (CurrentNoteInfo.NoteType == "e")
                                newFileInfo.ContentType = ".xls";
                            else if (CurrentNoteInfo.NoteType == "w")
                                newFileInfo.ContentType = ".doc";
                            else if (CurrentNoteInfo.NoteType == "f")
                                newFileInfo.ContentType = ".pdf";
                            else
                                newFileInfo.ContentType = ".ppt";
                        }

                        newFileInfo.Name = CurrentNoteInfo.NoteTitle + newFileInfo.ContentType;
                        newFileInfo.Path = CommonPathDefine.strVinePath;

                        // 노트 파일 생성
                        if (CreateNoteFile(CurrentNoteInfo.NoteType, CurrentNoteInfo.NoteFile, 0, String.Empty))
                        {
                            newFileInfo.FileSize = GetFileSize(Path.Combine(CommonPathDefine.strVinePath, CurrentNoteInfo.NoteFile + newFileInfo.ContentType));

                            // 서명 정보 추가 
                            result = db.SelectSignInfo(ref CurrentSignInfo, CurrentNoteInfo.NoteId);

                            if (result == false)
                            {
                                db.InsertSignInfo(newSignInfo);
                                this.CurrentSignInfo = newSignInfo.Clone() as SignInfoClass;
                            }

                            // 노트 파일 정보 추가
                            result = db.SelectFileInfo(out CurrentFileInfo, CurrentNoteInfo.NoteFile, "CreateNote");

                            if (result == false)
                            {
                                db.InsertFileInfo(newFileInfo);
                                this.CurrentFileInfo = newFileInfo.Clone() as FileInfoClass;
                            }
                            
                            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                            {
                                // The extension comes from CurrentFileInfo, so when a stored file
                                // record already existed, its ContentType is used rather than the
                                // one computed above.
                                string openfile = Path.Combine(CommonPathDefine.strVinePath, CurrentNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                                OpenOfficeFile(openfile, CurrentNoteInfo);
                            });
                        }
                        else
                        {
                            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                            {
                                ProgressWindow.HideProgressWindow();
                                MessageBox.Show("신규 노트 파일 생성에 실패하였습니다.", "노트 생성 오류");
                            });

                            // Returning here skips the final hide, which already ran in the
                            // delegate above.
                            return;
                        }

                        Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                        {
                            ProgressWindow.HideProgressWindow();
                        });

                        // This is logged only on the success path.
                        logger.Debug("============ CreateNote Thread Ended ============");
                    });

                    worker.Start();
                    logger.Debug("============ CreateNote Thread Start ============");
                    ProgressWindow.ShowProgressWindow(this);
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Closes the document in the selected tab and drops it from allTabs; it does nothing when
        /// there are no tabs or nothing is selected.
        /// </summary>
        private void CloseOfficeDocument()
        {
            if (allTabs.Count == 0 || MainTab.SelectedItem == null)
            {
                return;
            }

            try
            {
                // If the selected item is not an OfficeTabItem, the cast gives null, and the
                // exception from CloseDoc is caught and logged below.
                var doc = MainTab.SelectedItem as OfficeTabItem;
                doc.CloseDoc();
                // Removal comes after CloseDoc, so a tab whose close throws stays in allTabs.
                allTabs.Remove(doc);
            }
            catch (Exception ex)
            {
                logger.Error("error while closing tab", ex);
            }
        }

        /// <summary>
        /// Creates a brand-new note whose file is generated by CreateNoteFile from notetype,
        /// noteNum and userFile rather than copied; the note metadata is built once, before
        /// branching, and shared by both storage paths.
        /// </summary>
        public void CreateNote(NewDocumentWindow window, string notetitle, string description, string prjid, string notetype, int noteNum, string userFile)
        {
            SignInfoClass newSignInfo;
            NoteInfoClass newNoteInfo;
            FileInfoClass newFileInfo;

            bool result = false;

            int nResult = 0;

            try
            {
                result = false;
                window.Close();

                logger.Debug("============ CreateNote Started ============");
                logger.Debug("notetitle =====> " + notetitle);
                logger.Debug("description =====> " + description);
                logger.Debug("prjid =====> " + prjid);
                logger.Debug("notetype =====> " + notetype);

                // A new NoteId and a new NoteFile GUID are made, as in InitializeOpenNote, so
                // titles never collide on disk.
                newNoteInfo = new NoteInfoClass(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.Name);        // 노트 정보
                newNoteInfo.NoteFile = Guid.NewGuid().ToString();
                newNoteInfo.NoteTitle = notetitle;      // 노트 제목
                newNoteInfo.Description = description;  // 노트 설명
                newNoteInfo.NoteType = notetype;        // 노트 타입
                newNoteInfo.Status = "R";               // 노트 상태
                newNoteInfo.NoteCretDate = DateTime.Now.ToString(Const.FULL_DATETIME_FORMAT);
                newNoteInfo.NoteModyDate = "";

                // Person uses a worker thread and the local db; any other status uploads and
                // registers with the server on the calling thread.
                if (CurFolderStatus == AppStatus.Person)
                {
                    // 개인
                    Thread worker = new Thread(() =>
                    {
                        newSignInfo = new SignInfoClass(newNoteInfo.NoteId);   // 서명 정보
                        newFileInfo = new FileInfoClass(newNoteInfo.NoteFile, newNoteInfo.PrjId);          // 노트 파일 정보

                        // The extension comes from GetSafeNoteFileExtension for the Office version
                        // and note type, instead of the inline mapping the other methods use.
                        newFileInfo.ContentType = fileManage.GetSafeNoteFileExtension(officeVersion, notetype);
                        newFileInfo.Name = newNoteInfo.NoteTitle + newFileInfo.ContentType;
                        newFileInfo.Path = CommonPathDefine.strVinePath;

                        // 노트 파일 생성
                        if (CreateNoteFile(notetype, newNoteInfo.NoteFile, noteNum, userFile))
                        {
                            newFileInfo.FileSize = GetFileSize(Path.Combine(CommonPathDefine.strVinePath, newNoteInfo.NoteFile + newFileInfo.ContentType));

                            // DB에 노트 정보 추가
                            result = db.InsertNoteInfo(newNoteInfo);

                            if (result)
                            {
                                db.InsertSignInfo(newSignInfo);
                                db.InsertFileInfo(newFileInfo);

                                NoteInfoClass currentNoteInfo = newNoteInfo.Clone();
                                CurrentFileInfo = newFileInfo.Clone() as FileInfoClass;
                                this.CurrentSignInfo = newSignInfo.Clone() as SignInfoClass;

                                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                                {
                                    SetNoteDetailInfo(currentNoteInfo, ref CurrentPreserveFileInfo);
                                    SetWindowTitle(currentNoteInfo.NoteTitle);

                                    SetMenuButton();

                                    AddToNoteList(ref currentNoteInfo);

                                    // Here CurNoteStatus is set before the list reload, and
                                    // SetCurrentNoteItem is called without a status argument.
                                    CurNoteStatus = AppStatus.Person;
                                    GetNoteList(currentNoteInfo.PrjId, AppStatus.Person);
                                    SetCurrentNoteItem();

                                    // After the reload, the new note's row is found by NoteId; if
                                    // none matches, the index is -1 and nothing is selected.
                                    NoteInfo selectItem = personalNoteItems.Where(a => a.Uid == currentNoteInfo.NoteId).FirstOrDefault();
                                    int itemIndex = PersonalNoteDataGrid.Items.IndexOf(selectItem);

                                    PersonalNoteDataGrid.SelectedIndex = itemIndex;

                                    string file = Path.Combine(CommonPathDefine.strVinePath, currentNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                                    OpenOfficeFile(file, currentNoteInfo);
                                });
                            }
                            else
                            {
                                // On a failed db insert, the generated file is left in place, and
                                // the progress window is hidden before the message.
                                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                                {
                                    ProgressWindow.HideProgressWindow();
                                });

                                // This message box is shown directly from the worker thread, after
                                // the progress window has been hidden.
                                MessageBox.Show("노트 생성에 실패하였습니다. 노트 정보를 확인하여 주십시오.", "노트 생성 오류");
                                logger.Error("Create note failed!! noteid =====> " + newNoteInfo.NoteId);
                            }
                        }
                        else
                        {
                            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                            {
                                ProgressWindow.HideProgressWindow();
                            });

                            MessageBox.Show("신규 노트 파일 생성에 실패하였습니다.", "노트 생성 오류");
                            // Returning skips the final hide, which already ran in the failure
                            // branch.
                            return;
                        }
                        // Reached after the success path and after a failed note insert; in the
                        // latter case this is the second hide.
                        Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                        {
                            ProgressWindow.HideProgressWindow();
                        });
                    });

                    worker.Start();
                    ProgressWindow.ShowProgressWindow(this);
                }
                else
                {
                    // 공유
                    List<NoteInfoClass> notelist = new List<NoteInfoClass>();       // 노트 리스트에 추가
                    // The server request takes a list, so the single note is wrapped in one.
                    notelist.Add(newNoteInfo);

                    // CurrentFileInfo is replaced before the file exists, so it holds the new
                    // note's record even if creation or upload fails below.
                    CurrentFileInfo = new FileInfoClass(newNoteInfo.NoteFile, newNoteInfo.PrjId);          // 노트파일정보
                    CurrentFileInfo.ContentType = fileManage.GetSafeNoteFileExtension(officeVersion, notetype);
                    CurrentFileInfo.Name = newNoteInfo.NoteTitle + CurrentFileInfo.ContentType;
                    CurrentFileInfo.Path = CommonPathDefine.strTempPath;

                    // 노트 파일 생성
                    if (CreateNoteFile(notetype, newNoteInfo.NoteFile, noteNum, userFile))
                    {
                        // The generated file is expected under strTempPath here, not strVinePath
                        // as in the personal branch.
                        string file = Path.Combine(CommonPathDefine.strTempPath, newNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                        CurrentFileInfo.FileSize = GetFileSize(file);
                        // Upload code 1 is success; other codes go to DrawPopupMsg.
                        nResult = serverRequest.GetRequestUpload(newNoteInfo.NoteFile, "N", file);
                        if (nResult == 1)
                        {
                            // Registration happens only after a successful upload and uses
                            // CurrentProjectInfo.PrjId rather than the prjid argument.
                            nResult = serverRequest.GetRequestNewNote(notelist, CurrentProjectInfo.PrjId);

                            if (nResult == 1)
                            {
                                NoteInfoClass currentNoteInfo = newNoteInfo.Clone();
                                SetNoteDetailInfo(currentNoteInfo, ref CurrentPreserveFileInfo);

                                // The sign info is created in memory only; no local sign row is
                                // written for shared notes.
                                this.CurrentSignInfo = new SignInfoClass(currentNoteInfo.NoteId);

                                AddToNoteList(ref currentNoteInfo);

                                GetNoteList(currentNoteInfo.PrjId, AppStatus.Shared);
                                CurNoteStatus = AppStatus.Shared;

                                SetWindowTitle(currentNoteInfo.NoteTitle);

                                SetMenuButton();

                                SetCurrentNoteItem();

                                // Runs after the shared list reload; a missing match gives index
                                // -1 and no selection.
                                NoteInfo selectItem = sharedNoteItems.Where(a => a.Uid == currentNoteInfo.NoteId).FirstOrDefault();
                                int itemIndex = SharedNoteDataGrid.Items.IndexOf(selectItem);

                                SharedNoteDataGrid.SelectedIndex = itemIndex;

                                // 생성한 노트 파일을 오피스에서 Open 한다. 
                                OpenOfficeFile(file, currentNoteInfo);
                            }
                            else
                            {
                                logger.Error("Create note failed!! prjid =====> " + CurrentProjectInfo.PrjId);
                                DrawPopupMsg(strErrorCode, strStatusCode, nResult, null);
                            }
                        }
                        else
                        {
                            logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                            logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                            DrawPopupMsg(strErrorCode, strStatusCode, nResult, null);
                        }
                    }
                    else
                    {
                        // File generation failed; nothing was uploaded, and unlike the server
                        // failures this path writes no log entry.
                        MessageBox.Show("신규 노트 파일 생성에 실패하였습니다.", "노트 생성 오류");                        
                    }
                }
            }
            catch (Exception e)
            {
                // The message and stack trace are logged on separate lines; exceptions from the
                // personal worker thread are not caught here.
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }
    }
}
