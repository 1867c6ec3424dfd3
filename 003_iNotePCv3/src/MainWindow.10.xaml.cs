/*
 * Creates a new office note and exports an existing one. The mode comes from CurFolderStatus. In
 * Person mode the work runs on a worker thread against files under strVinePath and the local db.
 * In the other mode it runs on the calling thread and uses server requests, with strTempPath as
 * the staging folder. CreateNote first closes the document open in axOffice (in shared mode it
 * also uploads it), then builds, registers and opens the new note. DownloadNote writes the
 * selected note's file, its preserve file and a text summary into a folder. Both methods read and
 * overwrite the shared Current* and Selected* fields.
 */
using AxOfficeViewer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds a new note of type notetype ("e" or "w"; any other value is treated as a
        /// presentation) and opens it in axOffice. noteNum is only passed on to CreateNoteFile.
        /// Exceptions raised on the calling thread are caught at the end and only logged.
        /// </summary>
        public void CreateNote(NewDocumentWindow window, string notetitle, string description, string prjid, string notetype, int noteNum)
        {
            try
            {
                // The dialog is closed before any work starts, so it is gone even when a later
                // step fails.
                window.Close();

                this.logger.Debug("============ CreateNote Started ============");
                this.logger.Debug("notetitle =====> " + notetitle);
                this.logger.Debug("description =====> " + description);
                this.logger.Debug("prjid =====> " + prjid);
                this.logger.Debug("notetype =====> " + notetype);

                // The three records are declared here so the worker delegate below can capture
                // them. The Person branch assigns all three. The shared branch assigns only
                // createNoteInfo.
                StructNoteInfo createNoteInfo;
                StructSignInfo createSignInfo;
                StructFileInfo createFileInfo;
                bool result = false;
                int statCode = 0;

                // The progress window is positioned before the Person branch shows it.
                SetProgressPosition();

                // Whatever document is open is closed before the new note replaces it. In shared
                // mode it is also pushed to the server first.
                if (axOffice.IsOpened)
                {
                    // In Person mode the open note is only saved or closed. Nothing is uploaded.
                    if (CurFolderStatus == AppStatus.Person)
                    {
                        /* ReadOnly 인 경우 저장할 수 없음 */
                        if (CurrentNoteInfo.Status == "R")
                        {
                            /* 원본 저장 */
                            if (axOffice.IsOpened == true && axOffice.Save())
                            {
                                // Close runs only when Save returns true. If the save fails, the
                                // document stays open.
                                axOffice.Close();
                            }
                        }
                        else
                        {
                            // For any status other than "R", the document is closed without
                            // saving.
                            if (axOffice.IsOpened)
                            {
                                axOffice.Close();
                            }
                        }
                    }
                    else
                    {
                        // Shared mode uses the same save-then-close rule. Afterwards the working
                        // copy in strTempPath is uploaded.
                        if (CurrentNoteInfo.Status == "R")
                        {
                            /* 원본 저장 */
                            if (axOffice.IsOpened == true && axOffice.Save())
                            {
                                axOffice.Close();
                            }
                        }
                        else
                        {
                            if (axOffice.IsOpened)
                            {
                                axOffice.Close();
                            }
                        }

                        // The extension comes from the original file name, with a fallback by note
                        // type. For example, OrgFileName "plan.docx" gives ".docx". An empty
                        // extension with NoteType "e" gives ".xlsx". Any type other than "e" or
                        // "w" gives ".pptx". This fallback always picks the newer extensions,
                        // whatever officeVersion is.
                        string ext = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                        if (string.IsNullOrWhiteSpace(ext))
                        {
                            if (CurrentNoteInfo.NoteType == "e")
                            {
                                ext = ".xlsx";
                            }
                            else if (CurrentNoteInfo.NoteType == "w")
                            {
                                ext = ".docx";
                            }
                            else
                            {
                                ext = ".pptx";
                            }
                        }
                        // The working file is strTempPath\NoteFile+ext. A copy with the same name
                        // in strUploadPath is what gets sent. For example, NoteFile "abc" with
                        // ".xlsx" gives strUploadPath\abc.xlsx.
                        string filepath = Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + ext);
                        string copypath = Path.Combine(strUploadPath, CurrentNoteInfo.NoteFile + ext);

                        // The result of FileCopy is not used. The existence check below decides
                        // whether the upload happens.
                        FileCopy(filepath, copypath);

                        if (File.Exists(copypath))
                        {
                            // A statCode of 1 means success for every request in this file. Any
                            // other value goes to DrawPopupMsg along with strErrorCode and
                            // strStatusCode.
                            statCode = getRequestUpload(CurrentNoteInfo.NoteFile, "Y", copypath);

                            if (statCode == 1)
                            {
                                // The staging copy is deleted only after a successful upload. On
                                // failure it stays in strUploadPath.
                                FileDelete(copypath);
                                
                                /* Preserve File 파일이 있으면... */
                                if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                                {
                                    // The preserve file is always looked up as a PDF named
                                    // PreserveFile + ".pdf" in strTempPath.
                                    filepath = Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");

                                    if (File.Exists(filepath))
                                    {
                                        statCode = getRequestUpload(CurrentNoteInfo.PreserveFile, "Y", filepath);

                                        if (statCode == 1)
                                        {
                                            // Only after both uploads succeed are the note's
                                            // metadata sent, as a one-element list, through
                                            // getRequestModifyNote. On success the shared note
                                            // list is reloaded.
                                            List<StructNoteInfo> noteinfo = new List<StructNoteInfo>();
                                            noteinfo.Add(CurrentNoteInfo);

                                            statCode = getRequestModifyNote(noteinfo);
                                            if (statCode == 1)
                                            {
                                                // 노트 정보 가져오기
                                                GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                                            }
                                        }
                                        else
                                        {
                                            // Only error code "015" retries the same PDF upload,
                                            // with the flag "N" instead of "Y". Any other code
                                            // goes straight to the error popup.
                                            if (strErrorCode.Equals("015"))
                                            {
                                                statCode = getRequestUpload(CurrentNoteInfo.PreserveFile, "N", filepath);

                                                if (statCode == 1)
                                                {
                                                    List<StructNoteInfo> noteinfo = new List<StructNoteInfo>();
                                                    noteinfo.Add(CurrentNoteInfo);

                                                    statCode = getRequestModifyNote(noteinfo);

                                                    if (statCode == 1)
                                                    {
                                                        // 노트 정보 가져오기
                                                        GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                                                    }
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                    logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A preserve id is set but no local PDF exists. The note
                                        // metadata are still sent, without a preserve upload.
                                        List<StructNoteInfo> noteinfo = new List<StructNoteInfo>();
                                        noteinfo.Add(CurrentNoteInfo);
                                        statCode = getRequestModifyNote(noteinfo);
                                        if (statCode == 1)
                                        {
                                            // 노트 정보 가져오기
                                            GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                                        }
                                    }
                                }
                                else
                                {
                                    // With no preserve file, only the metadata are sent. Unlike
                                    // the other success paths, the note list is not reloaded here.
                                    List<StructNoteInfo> noteinfo = new List<StructNoteInfo>();
                                    noteinfo.Add(CurrentNoteInfo);
                                    statCode = getRequestModifyNote(noteinfo);
                                    if (statCode != 1)
                                    {
                                        logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                                    }
                                }
                            }
                            else
                            {
                                logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                            }
                        }
                        else
                        {
                            // A missing staging copy skips both the upload and the metadata
                            // update.
                            MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                        }
                    }

                    // The title is cleared whenever a document was open, whatever the upload
                    // outcome. Note creation below goes ahead even after an upload failure.
                    SetWindowTitle(null);
                }
                // Person-mode creation runs on a worker thread so the progress window can stay
                // responsive. The other mode runs inline on the calling thread.
                if (CurFolderStatus == AppStatus.Person)
                {
                    // Each UI change goes through Dispatcher.Invoke, which blocks the worker until
                    // the UI thread has run the delegate. If CreateNote runs on the UI thread,
                    // those delegates can only run after this method returns.
                    Thread subThread = new Thread(delegate ()
                    {
                        // Two separate GUIDs are generated: one for the note id and one for the
                        // file id. The file on disk is named from NoteFile, not from the title.
                        createNoteInfo = new StructNoteInfo(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.UserName);
                        createNoteInfo.NoteFile = Guid.NewGuid().ToString();
                        createNoteInfo.NoteTitle = notetitle;
                        createNoteInfo.Description = description;
                        createNoteInfo.NoteType = notetype;
                        // A new note starts in status "R", the status the save logic above saves
                        // before closing. The creation time is written as zero-padded, 24-hour
                        // text.
                        createNoteInfo.Status = "R";
                        createNoteInfo.NoteCretDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        createNoteInfo.NoteModyDate = "";

                        // The sign record is keyed by the note id. The file record is keyed by the
                        // file id and the project id.
                        createSignInfo = new StructSignInfo(createNoteInfo.NoteId);
                        createFileInfo = new StructFileInfo(createNoteInfo.NoteFile, createNoteInfo.PrjId);

                        // officeVersion "new" selects the newer extensions, and any other value
                        // selects the legacy ones. For example, notetype "w" gives ".docx" under
                        // "new" and ".doc" otherwise.
                        if (officeVersion.Equals("new"))
                        {
                            if (notetype == "e") /* 엑셀 */
                            {
                                createFileInfo.ContentType = ".xlsx";
                            }
                            else if (notetype == "w") /* 워드 */
                            {
                                createFileInfo.ContentType = ".docx";
                            }
                            else /* 파워포인트 */
                            {
                                createFileInfo.ContentType = ".pptx";
                            }
                        }
                        else
                        {
                            if (notetype == "e") /* 엑셀 */
                            {
                                createFileInfo.ContentType = ".xls";
                            }
                            else if (notetype == "w") /* 워드 */
                            {
                                createFileInfo.ContentType = ".doc";
                            }
                            else /* 파워포인트 */
                            {
                                createFileInfo.ContentType = ".ppt";
                            }
                        }

                        // The display name is the title plus the extension, for example "Minutes"
                        // + ".xlsx" = "Minutes.xlsx". DownloadNote copies the file out under this
                        // name. On disk the file stays NoteFile + ContentType in strVinePath.
                        createFileInfo.Name = createNoteInfo.NoteTitle + createFileInfo.ContentType;
                        createFileInfo.Path = strVinePath;

                        /* Create Note File */
                        if (CreateNoteFile(notetype, createNoteInfo.NoteFile, noteNum))
                        {
                            // The size is read from strVinePath\NoteFile+ContentType, so
                            // CreateNoteFile's output must sit there with the same extension that
                            // was chosen above.
                            createFileInfo.FileSize = GetFileSize(Path.Combine(strVinePath, createNoteInfo.NoteFile + createFileInfo.ContentType));

                            // The note row is inserted first. The sign and file rows are inserted
                            // only if it succeeds, and their own results are not checked.
                            result = db.InsertNoteInfo(createNoteInfo);
                            if (result)
                            {
                                db.InsertSignInfo(createSignInfo);
                                db.InsertFileInfo(createFileInfo);

                                // The Current* fields change only after the note row is stored. A
                                // failed insert leaves the previous note as current.
                                CurrentNoteInfo = createNoteInfo;
                                CurrentFileInfo = createFileInfo;
                                CurrentSignInfo = createSignInfo;

                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                delegate ()
                                {
                                    // SetNoteDetailInfo receives CurrentPreserveFileInfo by ref
                                    // and may replace it with details for the new note.
                                    SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);

                                    SetWindowTitle(CurrentNoteInfo.NoteTitle);
                                    SetMenuButton();
                                    InitNoteListItemColor();
                                    // The new item is added and the list reloaded before the file
                                    // is opened, so the list is current even if opening fails.
                                    AddNoteItem(ref CurrentNoteInfo);

                                    CurNoteStatus = AppStatus.Person;
                                    GetNoteLIst(CurrentNoteInfo.PrjId, AppStatus.Person);

                                    // The same path that the size was read from is opened here.
                                    string orgfilepath = Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                                    if (File.Exists(orgfilepath))
                                    {
                                        try
                                        {
                                            // A false return and a thrown exception are reported
                                            // separately. Only a successful open scrolls the note
                                            // list back up.
                                            if (axOffice.Open(orgfilepath) != true)
                                            {
                                                MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
                                            }
                                            else
                                            {
                                                LIstViewScrollUp(notelistView);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // The exception's message and stack trace are logged,
                                            // but the note stays registered in the db.
                                            MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
                                            logger.Error("axOffice open failed ===> " + e.Message);
                                            logger.Error("axOffice open failed ===> " + e.StackTrace);
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[파일이 존재하지 않습니다.]", "파일 열기 오류");
                                    }
                                }));
                            }
                            else
                            {
                                // When the db insert fails, the progress window is hidden and a
                                // message shown. With no return here, execution continues to the
                                // final Hide below as well.
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                delegate ()
                                {
                                    pWindow.Hide();
                                }));
                                MessageBox.Show("노트 생성에 실패하였습니다. 노트 정보를 확인하여 주십시오.", "노트 생성 오류");
                                logger.Error("Create note failed!! noteid =====> " + createNoteInfo.NoteId);
                            }
                        }
                        else
                        {
                            // When file creation fails, the progress window is hidden and the
                            // worker returns early. This skips the final Hide and the
                            // end-of-thread log.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                pWindow.Hide();
                            }));
                            MessageBox.Show("신규 노트 파일 생성에 실패하였습니다.", "노트 생성 오류");
                            return;
                        }

                        // On the normal path the worker ends by hiding the progress window.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            pWindow.Hide();
                        }));

                        this.logger.Debug("============ CreateNote Thread Ended ============");
                    });

                    // The worker is started before the progress window is shown. Its hide requests
                    // go through the dispatcher, so they wait for the UI thread.
                    subThread.Start();
                    this.logger.Debug("============ CreateNote Thread Start ============");
                    pWindow.Show();
                }
                else
                {
                    // The shared branch runs synchronously and shows no progress window. Unlike
                    // the Person branch, it leaves NoteModyDate unset.
                    createNoteInfo = new StructNoteInfo(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.UserName);
                    createNoteInfo.NoteFile = Guid.NewGuid().ToString();
                    createNoteInfo.NoteTitle = notetitle;
                    createNoteInfo.Description = description;
                    createNoteInfo.NoteType = notetype;
                    createNoteInfo.Status = "R";
                    createNoteInfo.NoteCretDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    // getRequestNewNote takes a list, so the single new note is wrapped in one.
                    List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
                    noteinfos.Add(createNoteInfo);

                    // CurrentFileInfo is overwritten here, before any request. It keeps the new
                    // values even if the upload or the registration fails.
                    CurrentFileInfo = new StructFileInfo(createNoteInfo.NoteFile, createNoteInfo.PrjId);
                    if (officeVersion.Equals("new"))
                    {
                        if (notetype == "e") /* 엑셀 */
                        {
                            CurrentFileInfo.ContentType = ".xlsx";
                        }
                        else if (notetype == "w") /* 워드 */
                        {
                            CurrentFileInfo.ContentType = ".docx";
                        }
                        else /* 파워포인트 */
                        {
                            CurrentFileInfo.ContentType = ".pptx";
                        }
                    }
                    else
                    {
                        if (notetype == "e") /* 엑셀 */
                        {
                            CurrentFileInfo.ContentType = ".xls";
                        }
                        else if (notetype == "w") /* 워드 */
                        {
                            CurrentFileInfo.ContentType = ".doc";
                        }
                        else /* 파워포인트 */
                        {
                            CurrentFileInfo.ContentType = ".ppt";
                        }
                    }

                    CurrentFileInfo.Name = createNoteInfo.NoteTitle + CurrentFileInfo.ContentType;
                    // Shared notes are created and opened from strTempPath rather than
                    // strVinePath.
                    CurrentFileInfo.Path = strTempPath;

                    /* Create Note File */
                    if (CreateNoteFile(notetype, createNoteInfo.NoteFile, noteNum))
                    {
                        string filepath = Path.Combine(strTempPath, createNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                        CurrentFileInfo.FileSize = GetFileSize(filepath);

                        // The file is uploaded with the flag "N" before the note is registered. If
                        // the upload fails, getRequestNewNote is never called.
                        statCode = getRequestUpload(createNoteInfo.NoteFile, "N", filepath);
                        if (statCode == 1)
                        {
                            statCode = getRequestNewNote(noteinfos, CurrentProjectInfo.PrjId);
                            if (statCode == 1)
                            {
                                // CurrentNoteInfo is switched only after both requests succeed.
                                // The sign record is created fresh and is not sent in this method.
                                CurrentNoteInfo = createNoteInfo;
                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                CurrentSignInfo = new StructSignInfo(CurrentNoteInfo.NoteId);

                                InitNoteListItemColor();
                                AddNoteItem(ref CurrentNoteInfo);
                                // The shared list is reloaded and CurNoteStatus set to Shared, so
                                // later saves take the upload path above.
                                GetNoteLIst(CurrentNoteInfo.PrjId, AppStatus.Shared);

                                CurNoteStatus = AppStatus.Shared;
                                SetWindowTitle(CurrentNoteInfo.NoteTitle);
                                SetMenuButton();

                                if (File.Exists(filepath))
                                {
                                    try
                                    {
                                        if (axOffice.Open(filepath) != true)
                                        {
                                            MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
                                        }
                                        else
                                        {
                                            LIstViewScrollUp(notelistView);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
                                        logger.Error("axOffice open failed ===> " + e.Message);
                                        logger.Error("axOffice open failed ===> " + e.StackTrace);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[파일이 존재하지 않습니다.]", "파일 열기 오류");
                                }
                            }
                            else
                            {
                                logger.Error("Create note failed!! prjid =====> " + CurrentProjectInfo.PrjId);
                                DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                            }
                        }
                        else
                        {
                            logger.Error("File upload failed!! noteid =====> " + createNoteInfo.NoteId);
                            logger.Error("File upload failed!! fileid =====> " + createNoteInfo.NoteFile);
                            DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                        }
                    }
                    else
                    {
                        // If the file cannot be created, no server request is made.
                        MessageBox.Show("신규 노트 파일 생성에 실패하였습니다.", "노트 생성 오류");
                    }
                }
            }
            catch (Exception e)
            {
                // Only exceptions on the calling thread reach this handler. Code inside the
                // Person-mode worker delegate runs outside it.
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Exports the selected note into the folder filePath. checkbox1 exports the note file,
        /// checkbox2 the preserve file, and checkbox3 a text summary. The boxes are independent, so
        /// any combination may be checked. The folder is opened at the end.
        /// </summary>
        public void DownloadNote(NoteDownloadWindow window, bool checkbox1, bool checkbox2, bool checkbox3, string filePath)
        {
            try
            {
                int statCode = 0;
                bool result = false;
                string ext = string.Empty;

                this.logger.Debug("============ DownloadNote Started ============");
                this.logger.Debug("checkbox1 =====> " + checkbox1);
                this.logger.Debug("checkbox2 =====> " + checkbox2);
                this.logger.Debug("checkbox3 =====> " + checkbox3);
                this.logger.Debug("filePath =====> " + filePath);

                // The dialog is closed after its choices are logged. Only the parameter values are
                // used from here on.
                window.Close();

                SetProgressPosition();

                // Person mode copies local files on a worker thread while pWindow shows progress.
                if (CurFolderStatus == AppStatus.Person)
                {
                    Thread subThread = new Thread(delegate ()
                    {
                        // This try sits inside the worker because the outer try does not cover it.
                        // Its catch hides the progress window so the window does not stay on
                        // screen after a failure.
                        try
                        {
                        // Each step is skipped when its id is blank, even if the box is checked.
                        if (checkbox1 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                        {
                            logger.Debug("checkbox1 NoteFile =====> " + SelectedNoteInfo.NoteFile);

                            // SelectedFileInfo is reloaded from the db to get the ContentType and
                            // display Name. For example, NoteFile "abc" with ".docx" and Name
                            // "Minutes.docx" copies strVinePath\abc.docx to filePath\Minutes.docx.
                            this.db.SelectFileInfo(ref SelectedFileInfo, SelectedNoteInfo.NoteFile);
                            FileCopy(Path.Combine(this.strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType), Path.Combine(filePath, SelectedFileInfo.Name));
                        }

                        if (checkbox2 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                        {
                            logger.Debug("checkbox2 PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                            // The same lookup is done for the preserve file. Its extension comes
                            // from the db record, not a fixed ".pdf".
                            this.db.SelectFileInfo(ref SelectedPreserveFileInfo, SelectedNoteInfo.PreserveFile);
                            FileCopy(Path.Combine(this.strVinePath, SelectedNoteInfo.PreserveFile + SelectedPreserveFileInfo.ContentType), Path.Combine(filePath, SelectedPreserveFileInfo.Name));
                        }

                        // The summary is named NoteTitle + ".txt". It is opened in append mode, so
                        // exporting again to the same folder adds another block to the existing
                        // file.
                        if (checkbox3 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                        {
                            logger.Debug("checkbox3 NoteFile =====> " + SelectedNoteInfo.NoteFile);

                            // textfile 생성
                            StreamWriter writer = new StreamWriter(Path.Combine(filePath, SelectedNoteInfo.NoteTitle + ".txt"), true);
                            writer.WriteLine("노트제목 : " + SelectedNoteInfo.NoteTitle);
                            writer.WriteLine("요약정보 : " + SelectedNoteInfo.Description);
                            writer.WriteLine("작 성 자 : " + SelectedNoteInfo.UserName);
                            writer.WriteLine("작성일시 : " + SelectedNoteInfo.NoteCretDate);
                            writer.WriteLine("수정일시 : " + SelectedNoteInfo.NoteModyDate);

                            if (SelectedNoteInfo.Status == "R")
                            {
                                writer.WriteLine("상    태 : 작성중");
                            }
                            else if (SelectedNoteInfo.Status == "S")
                            {
                                writer.WriteLine("상    태 : 서명");
                            }
                            else if (SelectedNoteInfo.Status == "I")
                            {
                                writer.WriteLine("상    태 : 점검");
                            }
                            else if (SelectedNoteInfo.Status == "T")
                            {
                                writer.WriteLine("상    태 : 인증");
                            }
                            else
                            {
                                writer.WriteLine("상    태 : 작성중");
                            }

                            logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                            // The preserve name comes from SelectedPreserveFileInfo. The checkbox2
                            // step reloads it in this run only when that box is checked.
                            if (string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                            {
                                writer.WriteLine("보존파일 : ");
                            }
                            else
                            {
                                logger.Debug("File Name =====> " + SelectedPreserveFileInfo.Name);
                                writer.WriteLine("보존파일 : " + SelectedPreserveFileInfo.Name);
                            }
                            // Close flushes the buffered lines to disk.
                            writer.Close();
                        }

                        // Process.Start on the folder path opens it through the shell. This
                        // happens even when no box was checked.
                        Process.Start(filePath);

                        // On the normal path, the progress window is hidden once the folder has
                        // been opened.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            pWindow.Hide();
                        }));

                        this.logger.Debug("============ DownloadNote Thread Ended ============");
                        }
                        catch (Exception ex)
                        {
                            // On failure the error is logged and the progress window hidden. Files
                            // written before the failure stay in the folder.
                            logger.Error("Exception msg => " + ex.Message);
                            logger.Error("Exception => " + ex.StackTrace);
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                pWindow.Hide();
                            }));
                        }
                    });

                    // The worker starts first, and then the progress window is shown from this
                    // thread.
                    subThread.Start();

                    this.logger.Debug("============ DownloadNote Thread Start ============");
                    pWindow.Show();
                }
                else
                {
                    // In shared mode each file is downloaded into strTempPath and then copied out,
                    // all on the calling thread without a progress window.
                    if (checkbox1 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                    {
                        logger.Debug("checkbox1 NoteFile =====> " + SelectedNoteInfo.NoteFile);

                        // There is no type-based fallback here. An OrgFileName without an
                        // extension gives an empty ext.
                        ext = Path.GetExtension(SelectedNoteInfo.OrgFileName);
                        // result is passed by ref. The copy runs only when statCode is 1 and
                        // result is true. A false result with statCode 1 is silent. Any other
                        // statCode shows the error popup.
                        statCode = getRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, strTempPath, ext, ref result);

                        if (statCode == 1)
                        {
                            if (result)
                            {
                                // The copy is named from the title rather than a stored name. For
                                // example, title "Minutes" with ".xlsx" gives
                                // filePath\Minutes.xlsx from strTempPath\NoteFile.xlsx.
                                FileCopy(Path.Combine(strTempPath, SelectedNoteInfo.NoteFile + ext), Path.Combine(filePath, SelectedNoteInfo.NoteTitle + ext));
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                        }
                    }

                    // The preserve file is always fetched as a PDF. It gets the same base name as
                    // the note file, so only the extension tells them apart.
                    if (checkbox2 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                    {
                        logger.Debug("checkbox2 PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                        ext = ".pdf";
                        // result is reused from the checkbox1 call and is tested again after this
                        // one.
                        statCode = getRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, strTempPath, ext, ref result);

                        if (statCode == 1)
                        {
                            if (result)
                            {
                                FileCopy(Path.Combine(strTempPath, SelectedNoteInfo.PreserveFile + ext), Path.Combine(filePath, SelectedNoteInfo.NoteTitle + ext));
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, statCode);
                        }
                    }

                    // This summary has the same layout as in Person mode. It is also opened in
                    // append mode, so an existing NoteTitle.txt gets another block.
                    if (checkbox3 && !string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                    {
                        logger.Debug("checkbox3 NoteFile =====> " + SelectedNoteInfo.NoteFile);

                        // textfile 생성
                        StreamWriter writer = new StreamWriter(Path.Combine(filePath, SelectedNoteInfo.NoteTitle + ".txt"), true);
                        writer.WriteLine("노트제목 : " + SelectedNoteInfo.NoteTitle);
                        writer.WriteLine("요약정보 : " + SelectedNoteInfo.Description);
                        writer.WriteLine("작 성 자 : " + SelectedNoteInfo.UserName);
                        writer.WriteLine("작성일시 : " + SelectedNoteInfo.NoteCretDate);
                        writer.WriteLine("수정일시 : " + SelectedNoteInfo.NoteModyDate);

                        // The same status-to-label mapping applies here. Unknown codes fall back
                        // to the "R" label.
                        if (SelectedNoteInfo.Status == "R")
                        {
                            writer.WriteLine("상    태 : 작성중");
                        }
                        else if (SelectedNoteInfo.Status == "S")
                        {
                            writer.WriteLine("상    태 : 서명");
                        }
                        else if (SelectedNoteInfo.Status == "I")
                        {
                            writer.WriteLine("상    태 : 점검");
                        }
                        else if (SelectedNoteInfo.Status == "T")
                        {
                            writer.WriteLine("상    태 : 인증");
                        }
                        else
                        {
                            writer.WriteLine("상    태 : 작성중");
                        }

                        logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                        // The preserve line names NoteTitle + ".pdf", the name the checkbox2 step
                        // copies to. The logged PdfFileName is not written.
                        if (string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                        {
                            writer.WriteLine("보존파일 : ");
                        }
                        else
                        {
                            logger.Debug("File Name =====> " + SelectedNoteInfo.PdfFileName);
                            writer.WriteLine("보존파일 : " + SelectedNoteInfo.NoteTitle + ".pdf");
                        }
                        writer.Close();
                    }

                    // The folder is opened even if a download failed and only its popup was shown.
                    Process.Start(filePath);
                }
            }
            catch (Exception e)
            {
                // Failures in the shared branch end up here and are only logged. Any files already
                // copied stay in the folder.
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }
    }
}
