/*
 * Updates, displays and saves notes in the main window, branching throughout on whether the work
 * is personal, kept in the local db, or shared, sent to the server through getRequest* calls that
 * return 1 on success. UpdateNote stores an edited note, then refreshes its list item and the
 * right-hand detail panel through SetNoteDetailInfo. The two SetNoteDetailInfo overloads fill that
 * panel and set DownloadFileInfo and the preserve-file controls. SaveEditNote saves the document
 * open in axOffice, and SaveAsNote wraps up the open note before creating a copy with new Guid
 * ids, making it current and opening it. Shared state includes CurrentNoteInfo, CurrentFileInfo,
 * CurrentProjectInfo, DownloadFileInfo and the strErrorCode/strStatusCode pair handed to
 * DrawPopupMsg on failures.
 */
using AxOfficeViewer;
using iNotePC_v3.Controls;
using iNotePCService.Helper;
using log4net;
using Quavedor2.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Diagnostics;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리 - 뷰어에 표시되는 화면을 정의하는 Class
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stores the edited note and refreshes the screen. It takes the personal path when
        /// CurFolderStatus is Person, and otherwise sends a server modify request. On success,
        /// UpdateNoteItem runs before SetNoteDetailInfo. Both take the note by ref, so the panel
        /// shows the note as it stands after the list item is updated. Exceptions are only logged,
        /// and the user sees no message for them.
        /// </summary>
        public void UpdateNote(NoteModifyWindow window, StructNoteInfo noteinfo)
        {
            try
            {
                int nRes = 0;
                // The modify window is closed before any storage work, so it is gone whatever the
                // outcome. A failed update leaves the user with only the error box.
                window.Close();

                logger.Debug("============ UpdateNote Started ============");
                logger.Debug("noteid =====> " + noteinfo.NoteId);

                // The choice here follows CurFolderStatus, the folder being viewed, while
                // SaveAsNote branches on CurNoteStatus.
                if (CurFolderStatus == AppStatus.Person)
                {
                    if (db.UpdateNoteInfo(noteinfo))
                    {
                        // File rows are updated only for non-blank file names: the note file with
                        // 1 and the preserve file with 2. Only the return of UpdateNoteInfo
                        // decides which branch runs, and the results of these two calls are not
                        // read.
                        if (!string.IsNullOrWhiteSpace(noteinfo.NoteFile))
                        {
                            db.UpdateFileInfo(noteinfo, noteinfo.NoteFile, 1);
                        }
                        if (!string.IsNullOrWhiteSpace(noteinfo.PreserveFile))
                        {
                            db.UpdateFileInfo(noteinfo, noteinfo.PreserveFile, 2);
                        }

                        // SelectedPreserveFileInfo is passed by ref so that, in personal mode,
                        // SetNoteDetailInfo fills it with the preserve-file row loaded from the
                        // db.
                        UpdateNoteItem(ref noteinfo);
                        SetNoteDetailInfo(noteinfo, ref SelectedPreserveFileInfo);
                    }
                    else
                    {
                        MessageBox.Show("노트 정보 갱신에 실패하였습니다. 노트 갱신 정보를 확인하여 주십시오.", "노트 갱신 오류");
                        logger.Error("Update note info failed!! noteid =====> " + noteinfo.NoteId);
                    }
                }
                else
                {
                    // The server modify request takes a list, so the single note is wrapped in a
                    // one-element list.
                    List<StructNoteInfo> noteinfolist = new List<StructNoteInfo>();
                    noteinfolist.Add(noteinfo);

                    // Any return other than 1 counts as failure, and that value is shown through
                    // DrawPopupMsg together with the error and status code fields.
                    nRes = getRequestModifyNote(noteinfolist);
                    if (nRes == 1)
                    {
                        UpdateNoteItem(ref noteinfo);
                        SetNoteDetailInfo(noteinfo, ref SelectedPreserveFileInfo);
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            // This log line sits outside the try, so it is written both after success and after a
            // caught exception.
            logger.Debug("============ UpdateNote Ended ============");
        }

        /// <summary>
        /// Puts the detail panel back to the state of a note with no preserve file and empties
        /// every text field. Only FileId of DownloadFileInfo is cleared, so its other fields keep
        /// their last values. Visibility.Hidden keeps the button's layout space, unlike Collapsed.
        /// </summary>
        public void ClearNoteDetailInfo()
        {
            // 오른쪽 노트정보 초기화
            txtTitle.Text = "";
            txtDescript.Text = "";
            txtUserName.Text = "";
            txtCreateDate.Text = "";
            txtModifyDate.Text = "";
            txtStatus.Text = "";
            txtFileName.Text = "";
            linkFileName.IsEnabled = false;
            DownloadFileInfo.FileId = "";
            btnPreDelete.IsEnabled = false;
            btnPreDelete.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Fills the panel from a NoteInfo wrapper. The title comes from NoteInfo.NoteTitle, and
        /// every other field comes from NoteInfo.NoteData. The steps match the StructNoteInfo
        /// overload one for one, so a change to either overload needs the same change in the other.
        /// </summary>
        private void SetNoteDetailInfo(NoteInfo noteinfo, ref StructFileInfo preservefileinfo)
        {
            logger.Debug("============ SetNoteDetailInfo Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteData.NoteId);

            // 오른쪽 노트정보
            txtTitle.Text = noteinfo.NoteTitle;
            txtDescript.Text = noteinfo.NoteData.Description;
            txtUserName.Text = noteinfo.NoteData.UserName;
            txtCreateDate.Text = noteinfo.NoteData.NoteCretDate;
            txtModifyDate.Text = noteinfo.NoteData.NoteModyDate;
            // Maps the status code to a label: "R", "S", "I" and "T" each get their own text. Any
            // other value, including null or an empty string, falls back to the label used for
            // "R". For example, "X" shows the same text as "R".
            if (noteinfo.NoteData.Status == "R")
            {
                txtStatus.Text = "작성중";
            }
            else if (noteinfo.NoteData.Status == "S")
            {
                txtStatus.Text = "서명완료";
            }
            else if (noteinfo.NoteData.Status == "I")
            {
                txtStatus.Text = "점검완료";
            }
            else if (noteinfo.NoteData.Status == "T")
            {
                txtStatus.Text = "인증완료";
            }
            else
            {
                txtStatus.Text = "작성중";
            }

            logger.Debug("noteinfo.NoteData.PreserveFile =====> " + noteinfo.NoteData.PreserveFile);
            // A blank or whitespace-only PreserveFile means there is nothing to download. The link
            // is disabled, FileId is cleared and the delete button is hidden.
            if (string.IsNullOrWhiteSpace(noteinfo.NoteData.PreserveFile))
            {
                txtFileName.Text = "";
                linkFileName.IsEnabled = false;
                btnPreDelete.IsEnabled = false;
                DownloadFileInfo.FileId = "";
                btnPreDelete.Visibility = Visibility.Hidden;
            }
            else
            {
                if (CurFolderStatus == AppStatus.Person)
                {
                    // In personal mode the whole file row is read from the db by the preserve-file
                    // id and copied into DownloadFileInfo, and its stored Name is displayed.
                    db.SelectFileInfo(ref preservefileinfo, noteinfo.NoteData.PreserveFile);
                    DownloadFileInfo = preservefileinfo;
                    txtFileName.Text = preservefileinfo.Name;
                }
                else
                {
                    // In shared mode only FileId and Name are set on the existing
                    // DownloadFileInfo, so its other fields keep earlier values. The name is the
                    // note title plus ".pdf", so "Report" becomes "Report.pdf". strDownloadNoteId
                    // is recorded only in this branch.
                    DownloadFileInfo.FileId = noteinfo.NoteData.PreserveFile;
                    DownloadFileInfo.Name = noteinfo.NoteData.NoteTitle + ".pdf";

                    strDownloadNoteId = noteinfo.NoteData.NoteId;
                    txtFileName.Text = noteinfo.NoteData.NoteTitle + ".pdf";
                }

                // With a preserve file present, the delete button is always made visible. When
                // read-only or locked it stays disabled, so the file name shows but neither the
                // link nor the button reacts.
                if (isReadOnly || isAppLocked)
                {
                    linkFileName.IsEnabled = false;
                    btnPreDelete.IsEnabled = false;
                }
                else
                {
                    linkFileName.IsEnabled = true;
                    btnPreDelete.IsEnabled = true;
                }

                btnPreDelete.Visibility = Visibility.Visible;
            }

            // Scrolling to the top makes a newly selected note's details start at their first line
            // rather than at the previous note's scroll offset.
            scrollViewer.ScrollToTop();
            logger.Debug("============ SetNoteDetailInfo Ended ============");
        }

        /// <summary>
        /// 전송된 노트에 대한 화면상의 정보 업데이트
        /// </summary>
        public void SetNoteDetailInfo(StructNoteInfo noteinfo, ref StructFileInfo preservefileinfo)
        {
            // Fills the panel from a StructNoteInfo, reading every field straight from the struct.
            // UpdateNote and both SaveAsNote paths call this overload.
            logger.Debug("============ SetNoteDetailInfo Started ============");
            logger.Debug("noteid =====> " + noteinfo.NoteId);

            // 오른쪽 노트정보
            txtTitle.Text = noteinfo.NoteTitle;
            txtDescript.Text = noteinfo.Description;
            txtUserName.Text = noteinfo.UserName;
            txtCreateDate.Text = noteinfo.NoteCretDate;
            txtModifyDate.Text = noteinfo.NoteModyDate;
            if (noteinfo.Status == "R")
            {
                txtStatus.Text = "작성중";
            }
            else if (noteinfo.Status == "S")
            {
                txtStatus.Text = "서명완료";
            }
            else if (noteinfo.Status == "I")
            {
                txtStatus.Text = "점검완료";
            }
            else if (noteinfo.Status == "T")
            {
                txtStatus.Text = "인증완료";
            }
            else
            {
                txtStatus.Text = "작성중";
            }

            logger.Debug("noteinfo.PreserveFile =====> " + noteinfo.PreserveFile);
            // Same rule as the other overload: a blank preserve id disables the link, clears
            // FileId and hides the delete button.
            if (string.IsNullOrWhiteSpace(noteinfo.PreserveFile))
            {
                txtFileName.Text = "";
                linkFileName.IsEnabled = false;
                btnPreDelete.IsEnabled = false;
                DownloadFileInfo.FileId = "";
                btnPreDelete.Visibility = Visibility.Hidden;
            }
            else
            {
                if (CurFolderStatus == AppStatus.Person)
                {
                    db.SelectFileInfo(ref preservefileinfo, noteinfo.PreserveFile);
                    DownloadFileInfo = preservefileinfo;
                    txtFileName.Text = preservefileinfo.Name;
                }
                else
                {
                    // Shared notes have no local file row, so the download name is built as title
                    // plus ".pdf", and strDownloadNoteId remembers which note the PDF belongs to.
                    DownloadFileInfo.FileId = noteinfo.PreserveFile;
                    DownloadFileInfo.Name = noteinfo.NoteTitle + ".pdf";

                    strDownloadNoteId = noteinfo.NoteId;
                    txtFileName.Text = noteinfo.NoteTitle + ".pdf";
                }

                if (isReadOnly || isAppLocked)
                {
                    linkFileName.IsEnabled = false;
                    btnPreDelete.IsEnabled = false;
                }
                else
                {
                    linkFileName.IsEnabled = true;
                    btnPreDelete.IsEnabled = true;
                }

                btnPreDelete.Visibility = Visibility.Visible;
            }

            scrollViewer.ScrollToTop();
            logger.Debug("============ SetNoteDetailInfo Ended ============");
        }

        /// <summary>
        /// 노트편집 후 파일저장
        /// </summary>
        public void SaveEditNote()
        {
            // Saves the document open in axOffice and does nothing when none is open. NoteId and
            // PreserveFile are only logged. Nothing is uploaded or written to the db here, and the
            // return value of Save is not read.
            logger.Debug("============ SaveEditNote Started ============");
            logger.Debug("CurrentNoteInfo.NoteId =====> " + CurrentNoteInfo.NoteId);
            logger.Debug("CurrentNoteInfo.PreserveFile =====> " + CurrentNoteInfo.PreserveFile);

            try
            {
                if (axOffice.IsOpened)
                {
                    axOffice.Save();
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ SaveEditNote Ended ============");
        }

        /// <summary>
        /// 현재 노트를 새 노트로 다른 이름으로 저장
        /// </summary>
        public void SaveAsNote(NewNoteWindow window, string notetitle, string description, string prjid)
        {
            // Works in two phases. If a document is open, the current note is first saved or
            // closed, and in shared mode its files are uploaded and the note is modified on the
            // server. Then a new note with fresh Guid ids is created from the current one, made
            // current and opened. The personal path does the second phase on a worker thread
            // behind the progress window pWindow.
            try
            {
                bool result = false;
                int nRes = 0;
                // The name dialog is closed before either phase starts.
                window.Close();

                if (axOffice.IsOpened)
                {
                    // 1. Editting mod, 공유 mod sequence
                    if (CurNoteStatus == AppStatus.Person)
                    {
                        // A note with status "R" is saved and then closed only when Save returns
                        // true. If Save fails, the document stays open. Notes with any other
                        // status are closed without saving.
                        if (CurrentNoteInfo.Status == "R")
                        {
                            if (axOffice.IsOpened)
                            {
                                if (axOffice.Save())
                                    axOffice.Close();
                            }
                        }
                        else
                        {
                            if (axOffice.IsOpened)
                                axOffice.Close();
                        }
                    }
                    else
                    {
                        // Same save-or-close rule as the personal branch. The shared branch then
                        // also pushes the note file and preserve PDF to the server.
                        if (CurrentNoteInfo.Status == "R")
                        {
                            if (axOffice.IsOpened)
                            {
                                if (axOffice.Save())
                                    axOffice.Close();
                            }
                        }
                        else
                        {
                            if (axOffice.IsOpened)
                                axOffice.Close();
                        }

                        // 1.1 창닫기
                        // 1.2 하위 note파일 업로드
                        string extension = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                        // When OrgFileName has no extension, one is chosen from NoteType: "e"
                        // gives ".xlsx", "w" gives ".docx", and anything else gives ".pptx". For
                        // example, OrgFileName "plan" with NoteType "w" yields ".docx".
                        if (string.IsNullOrWhiteSpace(extension))
                        {
                            if (CurrentNoteInfo.NoteType == "e")
                            {
                                extension = ".xlsx";
                            }
                            else if (CurrentNoteInfo.NoteType == "w")
                            {
                                extension = ".docx";
                            }
                            else
                            {
                                extension = ".pptx";
                            }
                        }

                        // 1.3 note task 수정
                        string strFilePath = System.IO.Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + extension);
                        // The working copy lives in strTempPath and is copied under the same name
                        // into strUploadPath for sending. For example, NoteFile "abc" with ".docx"
                        // goes from temp\abc.docx to upload\abc.docx.
                        string strUploadFilePath = System.IO.Path.Combine(strUploadPath, CurrentNoteInfo.NoteFile + extension);
                        if (System.IO.File.Exists(strFilePath))
                        {
                            FileCopy(strFilePath, strUploadFilePath);
                        }
                        else
                        {
                            // A missing temp file only shows a message. The flow goes on, and the
                            // next check on the upload path decides whether anything is sent.
                            MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                        }

                        if (System.IO.File.Exists(strUploadFilePath))
                        {
                            // The note file is sent with flag "Y". On success only the
                            // upload-folder copy is deleted, and the temp copy is kept.
                            nRes = getRequestUpload(CurrentNoteInfo.NoteFile, "Y", strUploadFilePath);
                            if (nRes == 1)
                            {
                                FileDelete(strUploadFilePath);

                                // With a preserve id, the preserve PDF is uploaded if it exists in
                                // temp as PreserveFile plus ".pdf", followed by the modify request
                                // and a reload of the shared note list. If the PDF is not in temp,
                                // the upload is skipped but the note is still modified and the
                                // list reloaded.
                                if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                                {
                                    // 1.4 preserve nofe업로드, expired=Y
                                    strFilePath = System.IO.Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
                                    if (System.IO.File.Exists(strFilePath))
                                    {
                                        nRes = getRequestUpload(CurrentNoteInfo.PreserveFile, "Y", strFilePath);
                                        if (nRes == 1)
                                        {
                                            List<StructNoteInfo> noteinfolist = new List<StructNoteInfo>();
                                            noteinfolist.Add(CurrentNoteInfo);

                                            nRes = getRequestModifyNote(noteinfolist);
                                            if (nRes == 1)
                                            {
                                                GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                                            }
                                        }
                                        else
                                        {
                                            // When the "Y" upload of the preserve PDF fails and
                                            // strErrorCode is "015", the upload is retried once
                                            // with "N". Any other code is reported without a
                                            // retry.
                                            if (strErrorCode.Equals("015"))
                                            {
                                                nRes = getRequestUpload(CurrentNoteInfo.PreserveFile, "N", strFilePath);
                                                if (nRes == 1)
                                                {
                                                    List<StructNoteInfo> noteinfolist = new List<StructNoteInfo>();
                                                    noteinfolist.Add(CurrentNoteInfo);

                                                    nRes = getRequestModifyNote(noteinfolist);
                                                    if (nRes == 1)
                                                    {
                                                        GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                                                    }
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                    logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        List<StructNoteInfo> noteinfolist = new List<StructNoteInfo>();
                                        noteinfolist.Add(CurrentNoteInfo);

                                        nRes = getRequestModifyNote(noteinfolist);
                                        if (nRes == 1)
                                        {
                                            GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a preserve file the note is only modified on the
                                    // server. Unlike the branches above, success here does not
                                    // reload the note list.
                                    List<StructNoteInfo> noteinfolist = new List<StructNoteInfo>();
                                    noteinfolist.Add(CurrentNoteInfo);

                                    nRes = getRequestModifyNote(noteinfolist);
                                    if (nRes != 1)
                                    {
                                        logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                                    }
                                }
                            }
                            else
                            {
                                logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                            }
                        }
                        else
                        {
                            MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                        }
                    }

                    // The title is cleared once the old note has been wrapped up, before the new
                    // note exists.
                    SetWindowTitle(null);
                }

                // The progress window is positioned here. The personal path shows it after
                // starting the worker thread, and the thread hides it at the end.
                SetProgressPosition();

                // This "Started" log is written only after the first phase has finished.
                logger.Debug("============ SaveasNote Started ============");
                logger.Debug("notetitle =====> " + notetitle);
                logger.Debug("description =====> " + description);
                logger.Debug("prjid =====> " + prjid);

                // The second phase branches on CurNoteStatus, the state of the note being copied,
                // not on the folder view.
                if (CurNoteStatus == AppStatus.Person)
                {
                    // separate thread
                    Thread thread = new Thread(() =>
                    {
                        // The note id and the file id are two separate new Guids. Status is reset
                        // to "R" and the modify date left empty, and the creation time uses
                        // 24-hour "yyyy-MM-dd HH:mm:ss" format.
                        StructNoteInfo SaveasNoteInfo = new StructNoteInfo(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.UserName);
                        SaveasNoteInfo.NoteFile = Guid.NewGuid().ToString();
                        SaveasNoteInfo.NoteTitle = notetitle;
                        SaveasNoteInfo.Description = description;
                        SaveasNoteInfo.NoteType = CurrentNoteInfo.NoteType;
                        SaveasNoteInfo.Status = "R";
                        SaveasNoteInfo.NoteCretDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        SaveasNoteInfo.NoteModyDate = "";

                        // If inserting the note row fails, no sign or file rows are written. The
                        // thread only hides the progress window, and the user gets no message.
                        result = db.InsertNoteInfo(SaveasNoteInfo);
                        if (result)
                        {
                            StructSignInfo SaveasSignInfo = new StructSignInfo(SaveasNoteInfo.NoteId);
                            db.InsertSignInfo(SaveasSignInfo);

                            // The file row is keyed by the new NoteFile and project and copies
                            // ContentType, Path and FileSize from the current file. Its Name is
                            // the title plus ContentType, so "Plan" with ".xlsx" gives
                            // "Plan.xlsx". ContentType is used as an extension here and in the
                            // open path below.
                            StructFileInfo SaveasFileInfo = new StructFileInfo(SaveasNoteInfo.NoteFile, SaveasNoteInfo.PrjId);
                            SaveasFileInfo.ContentType = CurrentFileInfo.ContentType;
                            SaveasFileInfo.Name = SaveasNoteInfo.NoteTitle + CurrentFileInfo.ContentType;
                            SaveasFileInfo.Path = CurrentFileInfo.Path;
                            SaveasFileInfo.FileSize = CurrentFileInfo.FileSize;

                            db.InsertFileInfo(SaveasFileInfo);

                            //copy file
                            FileCopy(CurrentNoteInfo.NoteFile, CurrentFileInfo.Path, SaveasNoteInfo.NoteFile, CurrentFileInfo.ContentType);

                            // FileCopy above reads CurrentNoteInfo.NoteFile and CurrentFileInfo,
                            // so it has to run before these three fields are switched to the new
                            // note.
                            CurrentNoteInfo = SaveasNoteInfo;
                            CurrentFileInfo = SaveasFileInfo;
                            CurrentSignInfo = SaveasSignInfo;

                            // All UI work is sent to the dispatcher with Invoke, because WPF
                            // controls may only be touched on their own thread, and Invoke waits
                            // until the work is done. If the project row cannot be loaded, the
                            // screen is not refreshed, yet the Current* fields already point at
                            // the new note.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                result = db.SelectProjectInfo(ref CurrentProjectInfo, CurrentNoteInfo.PrjId);
                                if (result)
                                {
                                    SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                    SetWindowTitle(CurrentNoteInfo.NoteTitle);
                                    SetMenuButton();

                                    // Highlights the project row whose Uid equals prjid with
                                    // "#FFCECECE" and clears the color of every other row.
                                    // Items.Refresh redraws the list so the changed colors show.
                                    for (int i = 0; i < contentListView.Items.Count; i++)
                                    {
                                        ContentInfo info = (ContentInfo)contentListView.Items[i];
                                        if (info.Uid == prjid)
                                        {
                                            info.color = "#FFCECECE";
                                        }
                                        else
                                        {
                                            info.color = "";
                                        }
                                    }
                                    contentListView.Items.Refresh();

                                    InitNoteListItemColor();

                                    // The new item is added and CurNoteStatus is set to Person
                                    // before the personal note list is reloaded for the new note's
                                    // project.
                                    AddNoteItem(ref SaveasNoteInfo);
                                    CurNoteStatus = AppStatus.Person;
                                    GetNoteLIst(CurrentNoteInfo.PrjId, AppStatus.Person);

                                    // The file is opened from strVinePath, so the new note opens
                                    // only if the copy above put NoteFile plus ContentType in that
                                    // folder. Otherwise the "file does not exist" message appears.
                                    string filepath = System.IO.Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                                    if (File.Exists(filepath))
                                    {
                                        try
                                        {
                                            if (!axOffice.Open(filepath))
                                            {
                                                MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
                                            }
                                            else
                                            {
                                                // The note list scrolls up only after the file has
                                                // opened.
                                                LIstViewScrollUp(notelistView);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
                                            logger.Error("axOffice open failed ===> " + ex.Message);
                                            logger.Error("axOffice open failed ===> " + ex.StackTrace);
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[파일이 존재하지 않습니다.]", "파일 열기 오류");
                                    }
                                }
                            }));
                        }

                        // Hides the progress window whether or not the insert succeeded. Because
                        // the earlier Invoke is synchronous, this always runs after the UI
                        // refresh.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            pWindow.Hide();
                        }));

                        logger.Debug("============ SaveasNote Thread Ended ============");
                    });

                    // The thread is started before pWindow.Show, so the window appears while the
                    // copy work runs. A thread created this way is a foreground thread by default.
                    thread.Start();
                    logger.Debug("============ SaveasNote Thread Start ============");
                    pWindow.Show();
                }
                else
                {
                    // Saves again before copying. If the first phase already closed the document,
                    // IsOpened is false and this is skipped.
                    if (axOffice.IsOpened)
                    {
                        axOffice.Save();
                    }

                    StructNoteInfo SaveasNoteInfo = new StructNoteInfo(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.UserName);
                    SaveasNoteInfo.NoteFile = Guid.NewGuid().ToString();
                    SaveasNoteInfo.NoteTitle = notetitle;
                    SaveasNoteInfo.Description = description;
                    SaveasNoteInfo.NoteType = CurrentNoteInfo.NoteType;
                    // Unlike the personal path, the shared copy keeps the current note's Status
                    // and does not set NoteModyDate.
                    SaveasNoteInfo.Status = CurrentNoteInfo.Status;
                    SaveasNoteInfo.NoteCretDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    List<StructNoteInfo> noteinfolist = new List<StructNoteInfo>();
                    noteinfolist.Add(SaveasNoteInfo);

                    // The extension comes only from OrgFileName, with no NoteType fallback here.
                    // The temp file is copied under the new NoteFile name, for example
                    // temp\old.docx to temp\new.docx, and that copy is uploaded and later opened.
                    string strExtension = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                    string strOrgFilePath = System.IO.Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + strExtension);
                    string strNewFilePath = System.IO.Path.Combine(strTempPath, SaveasNoteInfo.NoteFile + strExtension);
                    FileCopy(strOrgFilePath, strNewFilePath);

                    // Upload with "N", then create the note, then load the project's content info;
                    // each step must return 1. The first failure logs, shows a popup and skips the
                    // rest. CurrentNoteInfo is already switched once the note is created, even if
                    // the content-info request then fails.
                    nRes = getRequestUpload(SaveasNoteInfo.NoteFile, "N", strNewFilePath);
                    if (nRes == 1)
                    {
                        nRes = getRequestNewNote(noteinfolist, prjid);
                        if (nRes == 1)
                        {
                            CurrentNoteInfo = SaveasNoteInfo;

                            nRes = getRequestContentInfo(ref CurrentProjectInfo, prjid);
                            if (nRes == 1)
                            {
                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                // The sign info is built in memory only. On this path no sign row
                                // goes to the db or the server.
                                CurrentSignInfo = new StructSignInfo(CurrentNoteInfo.NoteId);                                

                                for (int i = 0; i < contentListView.Items.Count; i++)
                                {
                                    ContentInfo info = (ContentInfo)contentListView.Items[i];
                                    if (info.Uid == prjid)
                                    {
                                        info.color = "#FFCECECE";
                                    }
                                    else
                                    {
                                        info.color = "";
                                    }
                                }
                                contentListView.Items.Refresh();

                                InitNoteListItemColor();

                                // The new item is added and the shared list reloaded before
                                // CurNoteStatus becomes Shared, and only then are the title and
                                // menu buttons set.
                                AddNoteItem(ref CurrentNoteInfo);
                                GetNoteLIst(CurrentNoteInfo.PrjId, AppStatus.Shared);

                                CurNoteStatus = AppStatus.Shared;
                                SetWindowTitle(CurrentNoteInfo.NoteTitle);
                                SetMenuButton();

                                // The temp copy made above is opened directly.
                                if (File.Exists(strNewFilePath))
                                {
                                    try
                                    {
                                        if (!axOffice.Open(strNewFilePath))
                                        {
                                            MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
                                        }
                                        else
                                        {
                                            LIstViewScrollUp(notelistView);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
                                        logger.Error("axOffice open failed ===> " + ex.Message);
                                        logger.Error("axOffice open failed ===> " + ex.StackTrace);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[파일이 존재하지 않습니다.]", "파일 열기 오류");
                                }
                            }
                            else
                            {
                                logger.Error("Save as note failed!! prjid =====> " + prjid);
                                DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                            }
                        }
                        else
                        {
                            logger.Error("Save as note failed!! prjid =====> " + prjid);
                            DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                        }
                    }
                    else
                    {
                        // These ids still belong to the old note, because the new one was never
                        // created on the server.
                        logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                        logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                        DrawPopupMsg(strErrorCode, strStatusCode, nRes);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }
    }
}
