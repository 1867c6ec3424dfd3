/*
 * Moves notes into the folder whose ID is prjid, either from the personal folder or, for any other
 * folder status, from a shared folder, handling one note or every row selected in the active grid.
 * For a personal note, a SUCCESS lookup in the target folder leads to the overwrite decision. That
 * decision is a modal NoteMoveOverwriteWindow, or a direct MoveNoteOverwrite call once
 * isOverwriteAll is true. A FAIL with error code "005" instead uploads the note's files, creates
 * the note on the server, and then removes the local files and rows. For a shared note, the local
 * database lookup decides the case: a note already stored locally goes to the overwrite decision,
 * while any other note is downloaded into the local store and then deleted from the server. Window
 * fields such as SelectedNoteInfo, OverwriteNoteInfo, sharedNoteInfoList, overWriteCount and the
 * error-code strings carry state between these steps and the dialogs, and the source list is
 * cleared and reloaded at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using System.Windows.Forms;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        #region # Method

        #region - 파일
        /// <summary>
        /// 노트 이동
        /// </summary>
        /// <param name="window">NoteMoveWindow</param>
        /// <param name="prjid">이동하려는 폴더 ID</param>
        /// <param name="noteid">이동하려는 노트 ID</param>
        public void MoveNote(NoteMoveWindow window, string prjid, string noteid)
        {
            // The whole move runs inside one try block. An exception on any note, such as a grid
            // row that is not a NoteInfo, ends the remaining loop and also skips the list refresh
            // at the end of each branch, leaving only the log entry from the catch block. The
            // window argument is closed here and prjid is the target folder for every note. noteid
            // is read only when selectedNoteCount is 1 or less, because the multi-select paths
            // take their IDs from the grid.
            try
            {
                // b is reused for several unrelated results in turn: the local lookup, the
                // download completion flag passed by ref, and the local insert. Each branch tests
                // it right after the call that set it, so moving or reordering those calls changes
                // what a later test of b means.
                bool b = false;
                // status holds the last server call's result as an int and is compared with
                // CommunicationStatus values. Each request overwrites it, so the value handed to
                // DrawPopupMsg is the one from the step that just failed, not from an earlier
                // step.
                int status = 0;

                //정보 초기화
                overWriteCount = 0;
                // Both values are reset before any note is handled, so one move's overwrite-all
                // choice and count never carry into the next call. This method never sets
                // isOverwriteAll to true itself. Only work done while a modal dialog is open, or
                // inside a MoveNoteOverwrite call in the loop, can change it between iterations.
                isOverwriteAll = false;

                // The move picker is closed before any work starts. Every overwrite dialog and
                // result message below is then opened with this main window as its owner.
                window.Close();

                // Logged once for the whole batch. In multi-select the noteid shown here is not
                // the ID used for each note.
                logger.Debug("노트 이동 :: noteid = " + noteid + ", prjid =====> " + prjid +
                    ", selectedNoteCount =====> " + selectedNoteCount);

                #region # 개인노트 이동인 경우
                //개인노트 이동인 경우
                if (CurFolderStatus == AppStatus.Person)
                {
                    #region + 개인노트 이동인 경우 :: 노트를 여러개 선택한 경우
                    // selectedNoteCount chooses between the grid loop and the single-ID path. With
                    // a count of 0 or 1 the single path runs and uses the noteid argument.
                    if (selectedNoteCount > 1)
                    {
                        // Each pass handles one selected row from start to finish, including any
                        // modal dialog, before the next row begins, so notes are processed in grid
                        // selection order. overWriteCount is incremented at the end of every pass,
                        // whatever the outcome, so during pass i it equals i. Example: with three
                        // rows selected, i runs 0, 1, 2, overWriteCount is 0, 1, 2 while each note
                        // is handled, and it ends at 3.
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            // OverwriteNoteInfo is reset for each note. When the target folder
                            // returns no entry for this ID, the dialog then receives a blank
                            // record instead of the previous note's match.
                            NoteInfoClass.InitNoteInfo(ref OverwriteNoteInfo);

                            // Rows are read by index from the grid's current selection, so the
                            // selection must still hold selectedNoteCount NoteInfo items while the
                            // loop runs. A row of another type becomes null here and the next line
                            // throws into the catch block.
                            NoteInfo noteInfo = NoteDataGrid.SelectedItems[i] as NoteInfo;

                            logger.Debug("moving noteinfo = " + noteInfo.Uid + "/" + noteInfo.NoteTitle);

                            // GetRequestNoteInfo takes a list, so a one-element list is built for
                            // each note, and each result set covers only that note.
                            List<String> noteList = new List<string>();
                            noteList.Add(noteInfo.Uid);

                            // Asks the server about this note ID within the target folder prjid,
                            // and the returned list replaces the field sharedNoteInfoList.
                            // SUCCESS, FAIL and any other status take three different branches
                            // below.
                            status = serverRequest.GetRequestNoteInfo(noteList, prjid, false, out sharedNoteInfoList);

                            if (status == (int)CommunicationStatus.SUCCESS)
                            {
                                //공유폴더로 노트 이동시, 공유자가 이미 존재하면 저장(삭제/수정/추가는 덮어쓰기시에)
                                for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                {
                                    // Every returned entry is scanned and the last one whose
                                    // NoteId equals the moving note's Uid is kept. With no match,
                                    // OverwriteNoteInfo stays as reset at the top of the pass.
                                    if (noteInfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                    {
                                        OverwriteNoteInfo = sharedNoteInfoList[j];
                                    }
                                }

                                //이동하고자 하는 로컬 노트 정보 저장
                                b = db.SelectNoteInfo(out SelectedNoteInfo, noteInfo.Uid);

                                // The overwrite step happens only when the note is also found in
                                // the local database. If the lookup fails, this note gets no
                                // message and the loop just counts it and moves on.
                                if (b)
                                {
                                    // With isOverwriteAll false the user is asked about each note.
                                    // SetData passes the total count, the note ID, the target
                                    // folder, the server record and the local record. ShowDialog
                                    // blocks until the dialog closes, so the next note waits for
                                    // it.
                                    if (isOverwriteAll == false)
                                    {
                                        NoteMoveOverwriteWindow nmow = new NoteMoveOverwriteWindow();
                                        nmow.SetData(selectedNoteCount, noteInfo.Uid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                        nmow.Owner = this;
                                        nmow.ShowDialog();
                                    }
                                    else
                                    {
                                        // Once isOverwriteAll is true, the dialog is skipped and
                                        // MoveNoteOverwrite is called with a null window for this
                                        // note and target folder.
                                        MoveNoteOverwrite(null, prjid, noteInfo.Uid);
                                    }
                                }
                            }
                            else if (status == (int)CommunicationStatus.FAIL)
                            {
                                // Only error code "005" leads to copying the note into the target
                                // folder, and any other FAIL code shows the error popup below.
                                // strErrorCode is not assigned in this method, so this test reads
                                // whatever value the window holds after GetRequestNoteInfo
                                // returns.
                                if (strErrorCode.Equals("005")) //공유폴더내 신규 참여자(노트신규 생성은 ev.updateinfo에서 정상 생성됨.)
                                {
                                    //이동하고자 하는 로컬 노트 정보 저장
                                    b = db.SelectNoteInfo(out SelectedNoteInfo, noteInfo.Uid);
                                    // The file record is looked up by the note's NoteFile. Its
                                    // ContentType supplies the extension used to build the upload
                                    // path below.
                                    db.SelectFileInfo(out SelectedFileInfo, SelectedNoteInfo.NoteFile, "MoveNote4940");

                                    if (b)
                                    {
                                        // copyNote is a new record under the target folder prjid
                                        // that keeps the source note's ID and user name. The lines
                                        // that follow copy the remaining fields one by one, so any
                                        // field not listed here does not travel with the note.
                                        NoteInfoClass copyNote = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                        copyNote.NoteFile = SelectedNoteInfo.NoteFile;
                                        copyNote.NoteTitle = SelectedNoteInfo.NoteTitle;
                                        copyNote.Description = SelectedNoteInfo.Description;
                                        copyNote.NoteType = SelectedNoteInfo.NoteType;
                                        copyNote.Status = SelectedNoteInfo.Status;
                                        copyNote.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                        copyNote.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                        copyNote.PreserveFile = SelectedNoteInfo.PreserveFile;

                                        // GetRequestNewNote takes a list, so the single copy is
                                        // wrapped in one.
                                        List<NoteInfoClass> noteinfolist = new List<NoteInfoClass>();
                                        noteinfolist.Add(copyNote);

                                        // The source path is the vine folder joined with the file
                                        // ID and its stored ContentType. Example: NoteFile "abc"
                                        // with ContentType ".hwp" gives strVinePath\abc.hwp.
                                        string uploadfilepath = Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                                        // isUploadFile records whether either upload attempt
                                        // succeeded, and it alone decides whether the move goes
                                        // on.
                                        bool isUploadFile = false;

                                        //노트 파일 서버로 업로드 (vcp)
                                        status = serverRequest.GetRequestUpload(copyNote.NoteFile, "N", uploadfilepath);

                                        // The upload is tried first with flag "N" and is retried
                                        // with "Y" only if that attempt does not return SUCCESS.
                                        // The second status replaces the first, so after two
                                        // failures the popup reports the "Y" attempt.
                                        if (status == (int)CommunicationStatus.SUCCESS)
                                            isUploadFile = true;
                                        else
                                        {
                                            //노트 파일 서버로 업로드 (vnp)
                                            status = serverRequest.GetRequestUpload(copyNote.NoteFile, "Y", uploadfilepath);

                                            if (status == (int)CommunicationStatus.SUCCESS)
                                                isUploadFile = true;
                                            else
                                                isUploadFile = false;
                                        }

                                        // From here the main file is on the server. Three cases
                                        // follow: a preserve PDF named and present locally, named
                                        // but missing locally, or no preserve file at all. In each
                                        // case the note is then created in the target folder and,
                                        // only if that succeeds, removed locally.
                                        if (isUploadFile)
                                        {
                                            //대상폴더에 노트 이동(저장, 미리보기 파일 업로드 후)
                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))//세이브파일
                                            {
                                                // The preserve file path is always the vine folder
                                                // plus the preserve ID and ".pdf", whatever the main
                                                // file's ContentType.
                                                uploadfilepath = Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ".pdf");

                                                // The PDF is uploaded only if it exists on disk.
                                                // When it is missing, the else branch below creates
                                                // the note without it.
                                                if (File.Exists(uploadfilepath))
                                                {
                                                    //먼저 공개용 미리보기 파일 올림
                                                    status = serverRequest.GetRequestUpload(SelectedNoteInfo.PreserveFile, "Y", uploadfilepath);

                                                    // On SUCCESS of the "Y" upload the note is created
                                                    // at once. Any failure falls through to the check
                                                    // for error code "015" before it is reported.
                                                    if (status == (int)CommunicationStatus.SUCCESS)
                                                    {
                                                        //이동 대상폴더에 임시저장폴더로 노트 생성
                                                        status = serverRequest.GetRequestNewNote(noteinfolist, prjid);

                                                        // Local cleanup runs only after the server confirms
                                                        // creation, so a failed creation leaves the local
                                                        // note, its files and its sign info in place. Files
                                                        // are removed first, then the note row and the sign
                                                        // info row for the moving ID.
                                                        if (status == (int)CommunicationStatus.SUCCESS)
                                                        {
                                                            //서버에서 cou 확인해서, noteinfo(note_cou) 신규 생성
                                                            //파일 삭제
                                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                                DeleteFile(SelectedNoteInfo.NoteFile);

                                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                                DeleteFile(SelectedNoteInfo.PreserveFile);

                                                            //노트 및 서명정보 데이터 삭제
                                                            db.DeleteNoteInfoNoteId(noteInfo.Uid);
                                                            db.DeleteSignInfo(noteInfo.Uid);

                                                            // In a batch, the completion message is shown once,
                                                            // when the last index succeeds. Example: with 4
                                                            // notes selected, success at i == 3 shows it. If
                                                            // note 3 fails, no completion message appears even
                                                            // when notes 0 to 2 moved.
                                                            if (i == selectedNoteCount - 1)
                                                                ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                        }
                                                        else
                                                        {
                                                            // Reached when creation fails after the PDF upload,
                                                            // and the popup reports the status returned by
                                                            // GetRequestNewNote.
                                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                        }
                                                    }
                                                    else if (strErrorCode.Equals("015")) //공유폴더내 신규참여자 - 미리보기 파일 이미 존재.
                                                    {
                                                        //비공개 미리보기 파일 작성(존재)
                                                        status = serverRequest.GetRequestUpload(SelectedNoteInfo.PreserveFile, "N", uploadfilepath);

                                                        // After code "015" the PDF upload is repeated with
                                                        // flag "N". On SUCCESS the note is created and
                                                        // cleaned up exactly as in the branch above, and on
                                                        // failure the popup reports this second upload's
                                                        // status.
                                                        if (status == (int)CommunicationStatus.SUCCESS)
                                                        {
                                                            //이동 대상폴더에 임시저장폴더로 노트 생성
                                                            status = serverRequest.GetRequestNewNote(noteinfolist, prjid);

                                                            if (status == (int)CommunicationStatus.SUCCESS)
                                                            {
                                                                //서버에서 cou 확인해서, noteinfo(note_cou) 신규 생성
                                                                //파일 삭제
                                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                                    DeleteFile(SelectedNoteInfo.NoteFile);

                                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                                    DeleteFile(SelectedNoteInfo.PreserveFile);

                                                                //노트 및 서명정보 데이터 삭제
                                                                db.DeleteNoteInfoNoteId(noteInfo.Uid);
                                                                db.DeleteSignInfo(noteInfo.Uid);

                                                                // The same last-index rule for the completion
                                                                // message as in the first PDF branch.
                                                                if (i == selectedNoteCount - 1)
                                                                    ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                            }
                                                            else
                                                            {
                                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                                DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId + ",fileid = " + CurrentNoteInfo.NoteFile);
                                                            // The popup reports the failed "N" retry, and
                                                            // nothing local is removed.
                                                            DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Any other failure of the "Y" PDF upload ends this
                                                        // note with an error popup. The main file already
                                                        // uploaded is not removed from the server, and the
                                                        // local note is kept.
                                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                        logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                    }
                                                }
                                                else
                                                {
                                                    //이동 대상폴더에 임시저장폴더로 노트 생성
                                                    status = serverRequest.GetRequestNewNote(noteinfolist, prjid);

                                                    // The PDF is named but not on disk, so the note is
                                                    // created without it. On success only NoteFile is
                                                    // passed to DeleteFile, and the note and sign info
                                                    // rows are then removed.
                                                    if (status == (int)CommunicationStatus.SUCCESS)
                                                    {
                                                        //서버에서 cou 확인해서, noteinfo(note_cou) 신규 생성
                                                        //파일 삭제
                                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                            DeleteFile(SelectedNoteInfo.NoteFile);

                                                        //노트 및 서명정보 데이터 삭제
                                                        db.DeleteNoteInfoNoteId(noteInfo.Uid);
                                                        db.DeleteSignInfo(noteInfo.Uid);

                                                        if (i == selectedNoteCount - 1)
                                                            ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                    }
                                                    else
                                                    {
                                                        // Creation failed on the missing-PDF path, and the
                                                        // popup reports the GetRequestNewNote status.
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //이동 대상폴더에 임시저장폴더로 노트 생성
                                                status = serverRequest.GetRequestNewNote(noteinfolist, prjid);

                                                // With no preserve file, the note is created and
                                                // then only the main file and the note's rows are
                                                // removed locally.
                                                if (status == (int)CommunicationStatus.SUCCESS)
                                                {
                                                    //서버에서 cou 확인해서, noteinfo(note_cou) 신규 생성
                                                    //파일 삭제
                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                        DeleteFile(SelectedNoteInfo.NoteFile);

                                                    //노트 및 서명정보 데이터 삭제
                                                    db.DeleteNoteInfoNoteId(noteInfo.Uid);
                                                    db.DeleteSignInfo(noteInfo.Uid);

                                                    if (i == selectedNoteCount - 1)
                                                        ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                }
                                                else
                                                {
                                                    // A failed creation here leaves the uploaded main
                                                    // file on the server and everything local in place.
                                                    logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Both upload attempts failed, so nothing was created
                                            // on the server and nothing local is removed. The
                                            // popup reports the "Y" attempt's status.
                                            logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                        }
                                    }
                                }
                                else
                                {
                                    // A FAIL with any code other than "005" reports this note, and
                                    // the loop continues with the next one.
                                    logger.Error("Copy note failed!! noteid =====> " + noteInfo.Uid);
                                    DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                }
                            }
                            else
                            {
                                // Statuses other than SUCCESS and FAIL also report and continue.
                                logger.Error("Copy note failed!! noteid =====> " + noteInfo.Uid);
                                DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                            }

                            //덮어쓰기
                            overWriteCount++;
                        }
                    }
                    #endregion

                    #region + 개인노트 이동인 경우 :: 노트를 한 개만 선택한 경우
                    else
                    {
                        // The single path follows one loop pass but uses the noteid argument. It
                        // always opens the overwrite dialog without checking isOverwriteAll, and
                        // it shows the completion message on each success without any index check.
                        logger.Debug("noteid =====> " + noteid);

                        // Reset so a stale match from an earlier move cannot reach the dialog when
                        // the target folder has no entry for this ID.
                        NoteInfoClass.InitNoteInfo(ref OverwriteNoteInfo);

                        List<String> noteList = new List<string>();
                        noteList.Add(noteid);

                        // The same target-folder lookup as in the loop, and the result list
                        // replaces sharedNoteInfoList.
                        status = serverRequest.GetRequestNoteInfo(noteList, prjid, false, out sharedNoteInfoList);

                        if (status == (int)CommunicationStatus.SUCCESS)
                        {
                            //공유폴더로 노트 이동시, 공유자가 이미 존재하면 저장(삭제/수정/추가는 덮어쓰기시에)
                            for (int i = 0; i < sharedNoteInfoList.Count; i++)
                            {
                                // The last entry with a matching ID wins, and with no match the
                                // blank record from the reset is kept.
                                if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                                {
                                    OverwriteNoteInfo = sharedNoteInfoList[i];
                                }
                            }

                            //이동하고자 하는 로컬 노트 정보 저장
                            b = db.SelectNoteInfo(out SelectedNoteInfo, noteid);

                            // The dialog opens only when the note is also in the local database.
                            // Otherwise nothing is shown and the list is still refreshed below.
                            if (b)
                            {
                                NoteMoveOverwriteWindow nmow = new NoteMoveOverwriteWindow();
                                nmow.SetData(selectedNoteCount, noteid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                nmow.Owner = this;
                                nmow.ShowDialog();
                            }
                        }
                        else if (status == (int)CommunicationStatus.FAIL)
                        {
                            // The same error code "005" copy path as in the batch case. Other FAIL
                            // codes fall to the popup at the end of this block.
                            if (strErrorCode.Equals("005")) //공유폴더내 신규 참여자(노트신규 생성은 ev.updateinfo에서 정상 생성됨.)
                            {
                                //이동하고자 하는 로컬 노트 정보 저장
                                b = db.SelectNoteInfo(out SelectedNoteInfo, noteid);
                                // The ContentType from this file record becomes the extension of
                                // the upload path.
                                db.SelectFileInfo(out SelectedFileInfo, SelectedNoteInfo.NoteFile, "MoveNote5166");

                                if (b)
                                {
                                    // A new record under prjid that keeps the source ID and user
                                    // name, with the other fields copied field by field.
                                    NoteInfoClass copyNote = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                    copyNote.NoteFile = SelectedNoteInfo.NoteFile;
                                    copyNote.NoteTitle = SelectedNoteInfo.NoteTitle;
                                    copyNote.Description = SelectedNoteInfo.Description;
                                    copyNote.NoteType = SelectedNoteInfo.NoteType;
                                    copyNote.Status = SelectedNoteInfo.Status;
                                    copyNote.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                    copyNote.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                    copyNote.PreserveFile = SelectedNoteInfo.PreserveFile;

                                    List<NoteInfoClass> noteinfolist = new List<NoteInfoClass>();
                                    noteinfolist.Add(copyNote);

                                    // The main file's local path, built the same way as in the
                                    // batch path.
                                    string uploadfilepath = Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                                    bool isUploadFile = false;

                                    //노트 파일 서버로 업로드 (vcp)
                                    status = serverRequest.GetRequestUpload(copyNote.NoteFile, "N", uploadfilepath);

                                    // The "N" upload is tried first and "Y" only after it fails.
                                    // Either SUCCESS lets the move continue.
                                    if (status == (int)CommunicationStatus.SUCCESS)
                                        isUploadFile = true;
                                    else
                                    {
                                        //노트 파일 서버로 업로드 (vnp)
                                        status = serverRequest.GetRequestUpload(copyNote.NoteFile, "Y", uploadfilepath);

                                        if (status == (int)CommunicationStatus.SUCCESS)
                                            isUploadFile = true;
                                        else
                                            isUploadFile = false;
                                    }

                                    if (isUploadFile)
                                    {
                                        //대상폴더에 노트 이동(저장, 미리보기 파일 업로드 후)
                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))   //세이브파일
                                        {
                                            // The preserve PDF is always looked for as the
                                            // preserve ID plus ".pdf" in the vine folder.
                                            uploadfilepath = Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ".pdf");

                                            // The PDF is uploaded only if it exists, and otherwise
                                            // the note is created without it in the else branch.
                                            if (File.Exists(uploadfilepath))
                                            {
                                                //먼저 pub 미리보기 파일 올림
                                                status = serverRequest.GetRequestUpload(SelectedNoteInfo.PreserveFile, "Y", uploadfilepath);

                                                // Only SUCCESS of the "Y" upload goes straight to
                                                // creation. Failures are checked for code "015"
                                                // next.
                                                if (status == (int)CommunicationStatus.SUCCESS)
                                                {
                                                    //이동 대상폴더에 임시저장폴더로 노트 생성
                                                    status = serverRequest.GetRequestNewNote(noteinfolist, prjid);

                                                    // Cleanup follows creation, so a failed creation
                                                    // keeps all local data. Here both the main and the
                                                    // preserve files are deleted.
                                                    if (status == (int)CommunicationStatus.SUCCESS)
                                                    {
                                                        //서버에서 cou 확인해서, noteinfo(note_cou) 신규 생성
                                                        //파일 삭제
                                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                            DeleteFile(SelectedNoteInfo.NoteFile);

                                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                            DeleteFile(SelectedNoteInfo.PreserveFile);

                                                        //노트 및 서명정보 데이터 삭제
                                                        db.DeleteNoteInfoNoteId(noteid);
                                                        db.DeleteSignInfo(noteid);

                                                        // A single note shows the completion message on
                                                        // every success.
                                                        ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                    }
                                                }
                                                else if (strErrorCode.Equals("015")) //공유폴더내 신규참여자 - 미리보기 파일 이미 존재.
                                                {
                                                    //비공개 미리보기 파일 작성(존재)
                                                    status = serverRequest.GetRequestUpload(SelectedNoteInfo.PreserveFile, "N", uploadfilepath);
                                                    // After code "015" the PDF upload is repeated with
                                                    // "N", and success leads to the same
                                                    // create-then-clean-up sequence.
                                                    if (status == (int)CommunicationStatus.SUCCESS)
                                                    {
                                                        //이동 대상폴더에 임시저장폴더로 노트 생성
                                                        status = serverRequest.GetRequestNewNote(noteinfolist, prjid);
                                                        if (status == (int)CommunicationStatus.SUCCESS)
                                                        {
                                                            //서버에서 cou 확인해서, noteinfo(note_cou) 신규 생성
                                                            //파일 삭제
                                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                                DeleteFile(SelectedNoteInfo.NoteFile);

                                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                                DeleteFile(SelectedNoteInfo.PreserveFile);

                                                            //노트 및 서명정보 데이터 삭제
                                                            db.DeleteNoteInfoNoteId(noteid);
                                                            db.DeleteSignInfo(noteid);

                                                            ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                        }
                                                        else
                                                        {
                                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The "N" retry failed, so the popup reports it and
                                                        // the local note stays.
                                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                        logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other failure of the "Y" PDF upload ends the
                                                    // move with a popup, leaving the main file already
                                                    // uploaded on the server.
                                                    logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                    logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                }
                                            }
                                            else
                                            {
                                                //이동 대상폴더에 임시저장폴더로 노트 생성
                                                status = serverRequest.GetRequestNewNote(noteinfolist, prjid);

                                                // The PDF is named but missing on disk. The note is
                                                // created without it, and on success this
                                                // single-note path passes both the main and the
                                                // preserve IDs to DeleteFile.
                                                if (status == (int)CommunicationStatus.SUCCESS)
                                                {
                                                    //서버에서 cou 확인해서, noteinfo(note_cou) 신규 생성
                                                    //파일 삭제
                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                        DeleteFile(SelectedNoteInfo.NoteFile);

                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                        DeleteFile(SelectedNoteInfo.PreserveFile);

                                                    //노트 및 서명정보 데이터 삭제
                                                    db.DeleteNoteInfoNoteId(noteid);
                                                    db.DeleteSignInfo(noteid);

                                                    ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //이동 대상폴더에 임시저장폴더로 노트 생성
                                            status = serverRequest.GetRequestNewNote(noteinfolist, prjid);

                                            // With no preserve file, the note is created and only
                                            // the main file and its rows are removed.
                                            if (status == (int)CommunicationStatus.SUCCESS)
                                            {
                                                //서버에서 cou 확인해서, noteinfo(note_cou) 신규 생성
                                                //파일 삭제
                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                    DeleteFile(SelectedNoteInfo.NoteFile);

                                                //노트 및 서명정보 데이터 삭제
                                                db.DeleteNoteInfoNoteId(noteid);
                                                db.DeleteSignInfo(noteid);

                                                ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                            }
                                            else
                                            {
                                                // A failed creation keeps the local note, its files
                                                // and its sign info.
                                                logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Both upload attempts failed, so nothing changes on the
                                        // server or locally.
                                        logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                        logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                    }
                                }
                            }
                            else
                            {
                                // A FAIL with a code other than "005" is reported.
                                logger.Error("Copy note failed!! noteid =====> " + noteid);
                                DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                            }
                        }
                        else
                        {
                            // Any status other than SUCCESS or FAIL is reported.
                            logger.Error("Copy note failed!! noteid =====> " + noteid);
                            DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                        }
                    }
                    #endregion

                    // The refresh runs after the personal move whatever each note's outcome, as
                    // long as no exception was thrown. The personal list and detail pane are
                    // cleared, then reloaded for the folder in CurrentProjectInfo, not for the
                    // target prjid.
                    ClearNoteListView(AppStatus.Person);

                    ClearNoteDetailInfo();

                    GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Person);
                }
                #endregion
                #region # 공유노트 이동인 경우
                //공유노트 이동인 경우
                else
                {
                    #region + 공유노트 이동인 경우 :: 노트를 여러개 선택한 경우
                    // The shared branch covers every folder status other than Person. Batch rows
                    // come from SharedNoteDataGrid, and the counter is incremented at the end of
                    // each pass as in the personal loop.
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            // Rows are read by index from the shared grid's selection, which must
                            // still hold selectedNoteCount NoteInfo items.
                            NoteInfo noteInfo = SharedNoteDataGrid.SelectedItems[i] as NoteInfo;
                            logger.Debug("noteinfo.Uid =====> " + noteInfo.Uid);

                            // Reset for each note so a previous match never reaches this note's
                            // dialog.
                            NoteInfoClass.InitNoteInfo(ref OverwriteNoteInfo);

                            // The local lookup decides the case. A note already in the local
                            // database goes to the overwrite decision, and one that is not gets
                            // downloaded and stored locally.
                            b = db.SelectNoteInfo(out SelectedNoteInfo, noteInfo.Uid);

                            if (b) //개인노트에 존재하는 경우
                            {
                                logger.Debug("noteid =====> " + noteInfo.Uid);

                                List<String> noteList = new List<string>();
                                noteList.Add(noteInfo.Uid);

                                //공유노트 이동시 덮어쓰기 하는 정보를 가져와서 최종 실행한다.
                                status = serverRequest.GetRequestNoteInfo(noteList, prjid, false, out sharedNoteInfoList);

                                // On SUCCESS the matching server entry becomes OverwriteNoteInfo,
                                // and the dialog or a direct MoveNoteOverwrite follows as in the
                                // personal loop. Other statuses end this note with no message
                                // apart from the counter.
                                if (status == (int)CommunicationStatus.SUCCESS)
                                {
                                    for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                    {
                                        if (noteInfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                        {
                                            OverwriteNoteInfo = sharedNoteInfoList[j];
                                        }
                                    }

                                    if (isOverwriteAll == false)
                                    {
                                        NoteMoveOverwriteWindow nmow = new NoteMoveOverwriteWindow();
                                        nmow.SetData(selectedNoteCount, noteInfo.Uid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                        nmow.Owner = this;
                                        nmow.ShowDialog();
                                    }
                                    else
                                    {
                                        MoveNoteOverwrite(null, prjid, noteInfo.Uid);
                                    }
                                }
                            }
                            else //존재하지 않는 경우
                            {
                                logger.Debug("noteid =====> " + noteInfo.Uid);

                                List<String> noteList = new List<string>();
                                noteList.Add(noteInfo.Uid);

                                // The note is not stored locally, so its server record for this ID
                                // is fetched and becomes the source below.
                                status = serverRequest.GetRequestNoteInfo(noteList, prjid, false, out sharedNoteInfoList);

                                if (status == (int)CommunicationStatus.SUCCESS)
                                {
                                    for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                    {
                                        if (noteInfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                        {
                                            // SelectedNoteInfo is replaced by the last server
                                            // entry with the same ID. With no match it keeps
                                            // whatever the failed local lookup wrote to it.
                                            SelectedNoteInfo = sharedNoteInfoList[j];
                                        }
                                    }

                                    // copyNote takes the server record's fields under the target
                                    // folder prjid, and it is what gets inserted into the local
                                    // database.
                                    NoteInfoClass copyNote = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                    copyNote.NoteFile = SelectedNoteInfo.NoteFile;
                                    copyNote.NoteTitle = SelectedNoteInfo.NoteTitle;
                                    copyNote.Description = SelectedNoteInfo.Description;
                                    copyNote.NoteType = SelectedNoteInfo.NoteType;
                                    copyNote.Status = SelectedNoteInfo.Status;
                                    copyNote.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                    copyNote.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                    copyNote.PreserveFile = SelectedNoteInfo.PreserveFile;

                                    // The extension comes from the original file name: "plan.hwp"
                                    // gives ".hwp", and a name without an extension gives an empty
                                    // string. The same ext is used for the download, the stored
                                    // ContentType, the size lookup and both copy paths.
                                    string ext = Path.GetExtension(SelectedNoteInfo.OrgFileName);

                                    //파일 다운로드
                                    status = serverRequest.GetRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, CommonPathDefine.strDownloadPath, ext, ref b);

                                    // Both SUCCESS and b set to true by the download are required
                                    // before anything is written locally. The later steps read the
                                    // downloaded file at strDownloadPath with NoteFile plus ext as
                                    // its name.
                                    if (status == (int)CommunicationStatus.SUCCESS)
                                    {
                                        if (b == true) //ev 처리 완료시, 이하 실행.
                                        {
                                            //노트정보 로컬 저장
                                            b = db.InsertNoteInfo(copyNote);

                                            // Rows are written only after the note row insert
                                            // succeeds. A default sign info row for the ID comes
                                            // first, then a file row under the target folder whose
                                            // size is read from the downloaded copy.
                                            if (b)
                                            {
                                                //서명정보 기본 생성
                                                SignInfoClass signInfo = new SignInfoClass(copyNote.NoteId);
                                                db.InsertSignInfo(signInfo);

                                                FileInfoClass fileInfo = new FileInfoClass(copyNote.NoteFile, copyNote.PrjId);
                                                fileInfo.ContentType = ext;
                                                fileInfo.Name = copyNote.NoteTitle + ext;
                                                fileInfo.Path = CommonPathDefine.strVinePath;
                                                // The size is taken from the file in the download
                                                // folder, before it is copied into the vine folder
                                                // under copyNote.NoteFile plus ext.
                                                fileInfo.FileSize = GetFileSize(Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + ext));

                                                //파일정보 로컬 저장
                                                db.InsertFileInfo(fileInfo);

                                                //다운로드 파일 복사
                                                fileManage.FileCopy(Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + ext),
                                                    Path.Combine(CommonPathDefine.strVinePath, copyNote.NoteFile + ext));

                                                // A preserve PDF, when named, is downloaded and
                                                // stored after the main file. This download must
                                                // also succeed before the server copy is deleted.
                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                {
                                                    logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                                    // ext switches to ".pdf" here, so from this point
                                                    // every path built with ext refers to the preview
                                                    // file, not the main file.
                                                    ext = ".pdf";

                                                    //파일 다운로드
                                                    status = serverRequest.GetRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, CommonPathDefine.strDownloadPath, ext, ref b);

                                                    // A failed preview download shows a message, and the
                                                    // shared note is then kept on the server.
                                                    if (status == (int)CommunicationStatus.SUCCESS)
                                                    {
                                                        // b now reflects the PDF download. When it is false,
                                                        // no file row or copy is made for the PDF and the
                                                        // server delete below is skipped.
                                                        if (b) //ev 처리 완료시, 이하 실행.
                                                        {
                                                            // The PDF's file row uses prjid and the note title
                                                            // plus ".pdf" as its name. The copy in the vine
                                                            // folder keeps the preserve ID as its file name.
                                                            FileInfoClass fileInfo2 = new FileInfoClass(SelectedNoteInfo.PreserveFile, prjid);
                                                            fileInfo2.ContentType = ".pdf";
                                                            fileInfo2.Name = SelectedNoteInfo.NoteTitle + fileInfo2.ContentType;
                                                            fileInfo2.Path = CommonPathDefine.strVinePath;
                                                            fileInfo2.FileSize = GetFileSize(Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + ext));

                                                            //파일정보 로컬 저장(preserv용)
                                                            db.InsertFileInfo(fileInfo2);

                                                            //다운로드 파일 복사
                                                            fileManage.FileCopy(
                                                                Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + ext),
                                                                Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ext));
                                                        }
                                                    }
                                                    else
                                                        DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                                }

                                                // The server delete requires status SUCCESS and b
                                                // true. Without a preserve file these still hold the
                                                // main download's SUCCESS and the insert's true, so
                                                // the delete runs. With one, they hold the PDF
                                                // download results. Example: if the PDF download
                                                // returns SUCCESS but b is false, the server note
                                                // stays and no message appears.
                                                if (status == (int)CommunicationStatus.SUCCESS && b)
                                                {
                                                    //공유노트 삭제
                                                    status = serverRequest.GetRequestDeleteNote(noteList, out String errorCode);

                                                    // The delete uses the same one-ID noteList. On
                                                    // failure its own errorCode output is passed to the
                                                    // popup, while the other popups here pass null.
                                                    if (status == (int)CommunicationStatus.SUCCESS)
                                                    {
                                                        // The download folder is emptied only after the last
                                                        // index succeeds, so earlier notes' downloads stay
                                                        // there until then, and they remain if the last note
                                                        // fails.
                                                        if (i == selectedNoteCount - 1)
                                                        {
                                                            //다운된 모든 파일 삭제
                                                            DeleteFilesInDirectory(CommonPathDefine.strDownloadPath);

                                                            ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                        }
                                                    }
                                                    else
                                                        DrawPopupMsg(strErrorCode, strStatusCode, status, errorCode);
                                                }
                                            }
                                        }
                                    }
                                    else
                                        DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                }
                                else
                                    DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                            }

                            //덮어쓰기
                            overWriteCount++;
                        }
                    }
                    #endregion

                    #region + 공유노트 이동인 경우 :: 노트를 한 개만 선택한 경우
                    else
                    {
                        NoteInfoClass.InitNoteInfo(ref OverwriteNoteInfo);

                        // The local lookup again decides between the overwrite dialog and the
                        // download path for the single shared note.
                        b = db.SelectNoteInfo(out SelectedNoteInfo, noteid);

                        if (b) //개인노트에 존재하는 경우
                        {
                            List<String> noteList = new List<string>();
                            noteList.Add(noteid);

                            //공유노트 이동시 덮어쓰기 하는 정보를 가져와서 최종 실행한다.
                            status = serverRequest.GetRequestNoteInfo(noteList, prjid, false, out sharedNoteInfoList);

                            // A single shared note found locally always opens the dialog on
                            // SUCCESS, without checking isOverwriteAll. Other statuses show
                            // nothing.
                            if (status == (int)CommunicationStatus.SUCCESS)
                            {
                                for (int i = 0; i < sharedNoteInfoList.Count; i++)
                                {
                                    if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                                    {
                                        OverwriteNoteInfo = sharedNoteInfoList[i];
                                    }
                                }

                                NoteMoveOverwriteWindow nmow = new NoteMoveOverwriteWindow();
                                nmow.SetData(selectedNoteCount, noteid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                nmow.Owner = this;
                                nmow.ShowDialog();
                            }
                        }
                        else //존재하지 않는 경우
                        {
                            logger.Debug("noteid =====> " + noteid);

                            List<String> noteList = new List<string>();
                            noteList.Add(noteid);

                            // The note is not stored locally, so its server record is fetched for
                            // the target folder.
                            status = serverRequest.GetRequestNoteInfo(noteList, prjid, false, out sharedNoteInfoList);

                            if (status == (int)CommunicationStatus.SUCCESS)
                            {
                                for (int i = 0; i < sharedNoteInfoList.Count; i++)
                                {
                                    if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                                    {
                                        // The last matching server entry replaces SelectedNoteInfo
                                        // and becomes the source of the copy.
                                        SelectedNoteInfo = sharedNoteInfoList[i];
                                    }
                                }

                                NoteInfoClass copyNote = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                copyNote.NoteFile = SelectedNoteInfo.NoteFile;
                                copyNote.NoteTitle = SelectedNoteInfo.NoteTitle;
                                copyNote.Description = SelectedNoteInfo.Description;
                                copyNote.NoteType = SelectedNoteInfo.NoteType;
                                copyNote.Status = SelectedNoteInfo.Status;
                                copyNote.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                copyNote.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                copyNote.PreserveFile = SelectedNoteInfo.PreserveFile;

                                // The extension from the original file name, used for the
                                // download, the file row and both paths until it is switched to
                                // ".pdf" below.
                                string ext = Path.GetExtension(SelectedNoteInfo.OrgFileName);

                                //파일 다운로드
                                status = serverRequest.GetRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, CommonPathDefine.strDownloadPath, ext, ref b);

                                if (status == (int)CommunicationStatus.SUCCESS)
                                {
                                    // Local writes start only when the download reports SUCCESS
                                    // and sets b.
                                    if (b == true) //ev 처리 완료시, 이하 실행.
                                    {
                                        //노트정보 로컬 저장
                                        b = db.InsertNoteInfo(copyNote);

                                        // After the note row is inserted, a default sign info row
                                        // and the main file row are added, and the downloaded file
                                        // is copied into the vine folder.
                                        if (b)
                                        {
                                            //서명정보 기본 생성
                                            SignInfoClass signInfo = new SignInfoClass(copyNote.NoteId);
                                            db.InsertSignInfo(signInfo);

                                            FileInfoClass fileInfo = new FileInfoClass(copyNote.NoteFile, copyNote.PrjId);
                                            fileInfo.ContentType = ext;
                                            fileInfo.Name = copyNote.NoteTitle + ext;
                                            fileInfo.Path = CommonPathDefine.strVinePath;
                                            fileInfo.FileSize = GetFileSize(Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + ext));

                                            //파일정보 로컬 저장
                                            db.InsertFileInfo(fileInfo);

                                            //생성된 파일 복사
                                            fileManage.FileCopy(Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + ext),
                                                Path.Combine(CommonPathDefine.strVinePath, copyNote.NoteFile + ext));

                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                            {
                                                logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                                // From here ext names the preview PDF, not the main
                                                // file.
                                                ext = ".pdf";

                                                //파일 다운로드
                                                status = serverRequest.GetRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, CommonPathDefine.strDownloadPath, ext, ref b);

                                                if (status == (int)CommunicationStatus.SUCCESS)
                                                {
                                                    // The PDF's file row and copy are made only when
                                                    // this download sets b.
                                                    if (b) //ev 처리 완료시, 이하 실행.
                                                    {
                                                        FileInfoClass fileInfo2 = new FileInfoClass(SelectedNoteInfo.PreserveFile, prjid);
                                                        fileInfo2.ContentType = ".pdf";
                                                        fileInfo2.Name = SelectedNoteInfo.NoteTitle + fileInfo2.ContentType;
                                                        fileInfo2.Path = CommonPathDefine.strVinePath;
                                                        fileInfo2.FileSize = GetFileSize(Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + ext));

                                                        //파일정보 로컬 저장(preserv용)
                                                        db.InsertFileInfo(fileInfo2);

                                                        //생성된 파일 복사
                                                        fileManage.FileCopy(Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + ext),
                                                            Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ext));
                                                    }
                                                }
                                                else
                                                    DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                                            }

                                            // The same gate as in the batch: the server copy is
                                            // deleted only if the last download step succeeded and
                                            // set b.
                                            if (status == (int)CommunicationStatus.SUCCESS && b)
                                            {
                                                //공유노트 삭제
                                                status = serverRequest.GetRequestDeleteNote(noteList, out String errorCode);

                                                // A single note clears the whole download folder
                                                // after its server delete succeeds, then shows the
                                                // completion message.
                                                if (status == (int)CommunicationStatus.SUCCESS)
                                                {
                                                    //다운된 모든 파일 삭제
                                                    DeleteFilesInDirectory(CommonPathDefine.strDownloadPath);

                                                    ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                }
                                                else
                                                    DrawPopupMsg(strErrorCode, strStatusCode, status, errorCode);
                                            }
                                        }
                                    }
                                }
                                else
                                    DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                            }
                            else
                                DrawPopupMsg(strErrorCode, strStatusCode, status, null);
                        }
                    }
                    #endregion

                    // The refresh runs after the shared move whenever no exception was thrown. The
                    // shared list and detail pane are cleared, then reloaded for the folder in
                    // CurrentProjectInfo.
                    ClearNoteListView(AppStatus.Shared);

                    ClearNoteDetailInfo();

                    GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Shared);
                }
                #endregion
            }
            catch (Exception e)
            {
                // Exceptions are only logged and no popup is shown. Notes already moved before the
                // exception stay moved, and the list is not refreshed.
                logger.Error("노트 이동 중 오류", e);
            }
        }
        #endregion

        #endregion
    }
}
