/*
 * Copies one or more selected notes into the project given by prjid, in both directions between
 * the local database and the server. When the current view is a folder, each note is looked up on
 * the server by its id: an existing server copy leads to an overwrite prompt, while error code
 * "005" leads to uploading the local note file, its optional preserve PDF, and then registering
 * the note. In the other view, a note already in the local database leads to the same prompt, and
 * a note missing locally is downloaded from the server, written into the local tables and copied
 * into the local vine folder. The steps share window fields (SelectedNoteInfo, SelectedFileInfo,
 * OverwriteNoteInfo, sharedNoteInfoList, strErrorCode, overWriteCount, isOverwriteAll), and each
 * step reads what the step before it left there.
 */
using iNotePC_v3.data;
using iNotePC_v3.util;


using System;
using System.IO;
using System.Windows;
using System.Data.Common;
using System.Diagnostics;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Web;
using Line = System.Windows.Shapes.Line;
using ListBox = System.Windows.Controls.ListBox;
using Path = System.IO.Path;
using System.IO.Compression;
using System.Security;
using System.Windows.Threading;
using System.Diagnostics.Tracing;

namespace iNotePC_v3
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Entry point for a note copy. window is the picker dialog, which is closed right away.
        /// noteid is used only when a single note is selected; with more than one, ids come from
        /// the grid selection. iFolderType affects nothing but the log text. Every failure is
        /// reported through DrawPopupMsg or the logger, never thrown to the caller.
        /// </summary>
        public void CopyNote(NoteCopyWindow window, string prjid, string noteid, int iFolderType)
        {
            try
            {
                // 22.08.25 OD-993 노트복사시 과제 배정 상태에 따라 데이터가 나누어 저장됨 수정
                // 22.08.25 OD-997 모든 파일이 과제에 복사가 되도록 수정
                bool result = false;
                // Server calls return 1 for success and 2 for a reported error whose detail is
                // then read from strErrorCode. The single variable is reused for every call, so
                // each test reads only the most recent request.
                int resultCode = 0;
                // 22.08.31 OD-1016 노트 덮어쓰기 플래그 초기화 - 완료후 초기화 하지 않으면 이후 덮어쓰기 미노출됨
                overWriteCount = 0;
                // Both overwrite fields are class state that outlives one call. Clearing them here
                // starts each copy with the prompt shown for the first conflicting note and with a
                // zero counter, instead of keeping the choice made during an earlier copy.
                isOverwriteAll = false;
                // Closed before any network or disk work, so any later message window opens over
                // the main window and not over the picker.
                window.Close();

                // Only 0 is logged as "Person"; every other value is logged as "Shared". The
                // method makes no other use of the value.
                logger.Info("CopyNote :: projectId = " + prjid + ", noteid= " + noteid + ", iFolderType = " + (iFolderType == 0 ? "Person" : "Shared") + ", selectedNoteCount = " + selectedNoteCount.ToString());
                // The branch depends on the window's current view and not on iFolderType. The
                // folder side pushes local notes to the server, and the else side pulls server
                // notes into the local database.
                if (CurFolderStatus == AppStatus.Folder)
                {
                    // DB 에서 노트 개별조회
                    // 서버 노트 개별조회
                    // 비교하여 서버에 없으면 업로드
                    if (selectedNoteCount > 1)
                    {
                        // Walks indexes 0 to selectedNoteCount - 1 of
                        // PersonalNoteDataGrid.SelectedItems, so selectedNoteCount must not be
                        // larger than the selection count. An out-of-range index or a null from
                        // the cast throws, and the catch at the end stops the remaining notes. For
                        // example, with 3 selected notes i runs 0, 1, 2.
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            // Resets the shared overwrite record before each lookup. Without this,
                            // a note that has no matching server entry would be compared against
                            // the previous note's server data.
                            NoteInfoClass.InitNoteInfo(ref OverwriteNoteInfo);
                            NoteInfo noteinfo = PersonalNoteDataGrid.SelectedItems[i] as NoteInfo;

                            // Only the id and title are logged; the full record is loaded further
                            // down.
                            logger.Debug("복사중인 노트 = " + noteinfo.Uid + ", " + noteinfo.NoteTitle);
                            List<string> listNoteId = new List<string>();
                            listNoteId.Add(noteinfo.Uid);
                            // Looks up exactly one id in the target project. The result list goes
                            // into the shared sharedNoteInfoList field, and any error detail goes
                            // into strErrorCode, which the 005 test below reads.
                            resultCode = serverRequest.GetRequestNoteInfo(listNoteId, prjid, false, out sharedNoteInfoList);

                            // Success means the project already holds a note with this id, so the
                            // copy becomes a conflict that the user or the overwrite-all choice
                            // must settle.
                            if (resultCode == 1)
                            {
                                // 비교 or 덮어주기
                                // list 객체에서 정보 가져와서 덮어씌우기

                                for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                {
                                    // Plain scan with no break, so if the list held the same id
                                    // twice the last entry would win. If no entry matches,
                                    // OverwriteNoteInfo keeps the values set by InitNoteInfo.
                                    if (noteinfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                    {
                                        // Holds the server-side version that the overwrite dialog
                                        // shows next to the local one.
                                        OverwriteNoteInfo = sharedNoteInfoList[j];
                                    }
                                }
                                // The local record is the other half of the comparison. If it is
                                // not in the database, this note is skipped silently and the loop
                                // moves on.
                                result = db.SelectNoteInfo(out SelectedNoteInfo, noteinfo.Uid);
                                if (result)
                                {
                                    // 팝업 or 전체선택
                                    if (!isOverwriteAll)
                                    {
                                        // isOverwriteAll is checked again for each note, so a
                                        // change made to it while an earlier note's dialog was
                                        // open decides whether later notes get a dialog or go
                                        // straight to CopyNoteOverwrite with a null window.
                                        NoteCopyOverwriteWindow win = new NoteCopyOverwriteWindow();
                                        // The dialog receives the total selection count, the
                                        // target id and project, and both versions of the note.
                                        // Any overwrite it performs happens inside the dialog, not
                                        // in this method.
                                        win.SetData(selectedNoteCount, noteinfo.Uid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                        win.Owner = this;
                                        // ShowDialog is modal, so the loop waits here. The next
                                        // note is handled only after the user closes this dialog.
                                        win.ShowDialog();
                                    }
                                    else
                                    {
                                        // 현재아이템 덮어쓰기
                                        CopyNoteOverwrite(null, prjid, noteinfo.Uid);
                                    }
                                }
                            }
                            else if (resultCode == 2)
                            {
                                // Only error code 005 leads to the upload path. Any other code
                                // under result 2 falls through to the generic "Copy note failed"
                                // message below.
                                if (strErrorCode.Equals("005"))
                                {
                                    // The local record becomes the source of every field sent to
                                    // the server.
                                    result = db.SelectNoteInfo(out SelectedNoteInfo, noteinfo.Uid);
                                    // The file row for the note's file id supplies ContentType,
                                    // which is used below as the file extension for the upload
                                    // path.
                                    db.SelectFileInfo(out SelectedFileInfo, SelectedNoteInfo.NoteFile, "CopyNote");

                                    if (result)
                                    {
                                        // Builds the record to register: it keeps the local note
                                        // id and user name but uses prjid as the project, so the
                                        // same note id appears under the target project.
                                        NoteInfoClass noteInfo = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                        noteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                                        noteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                                        noteInfo.Description = SelectedNoteInfo.Description;
                                        noteInfo.NoteType = SelectedNoteInfo.NoteType;
                                        noteInfo.Status = SelectedNoteInfo.Status;
                                        noteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                        noteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                        // PreserveFile is carried over so that the registered note
                                        // still refers to its preserve PDF, which is uploaded
                                        // separately below.
                                        noteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;
                                        //
                                        // 2022. 09. 20 OD-999. 보존필름 포함해서 노트 복사하기
                                        // DB에 저장되어 있다가 이후 보존필름이 추가되지 않는 오류 수정함.
                                        //

                                        List<NoteInfoClass> listNoteInfo = new List<NoteInfoClass>();
                                        // GetRequestNewNote takes a list, but this path always
                                        // registers exactly one note per request.
                                        listNoteInfo.Add(noteInfo);
                                        // The local file name is the file id followed by the
                                        // stored extension. For example, file id F with
                                        // ContentType ".x" gives strVinePath\F.x.
                                        string filePath = Path.Combine(iNotePC_v3.data.CommonPathDefine.strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                                        bool isUploaded = false;

                                        // First tries the upload with flag "N". If that fails, the
                                        // same file is sent again with flag "Y". isUploaded is
                                        // true when either attempt returns 1.
                                        resultCode = serverRequest.GetRequestUpload(noteInfo.NoteFile, "N", filePath);
                                        if (resultCode == 1)
                                        {
                                            isUploaded = true;
                                        }
                                        else
                                        {
                                            resultCode = serverRequest.GetRequestUpload(noteInfo.NoteFile, "Y", filePath);
                                            if (resultCode == 1)
                                            {
                                                isUploaded = true;
                                            }
                                            else
                                            {
                                                isUploaded = false;
                                            }
                                        }

                                        // The note file must be on the server before the preserve
                                        // file and the note registration are attempted. If the
                                        // upload fails, nothing is registered.
                                        if (isUploaded)
                                        {
                                            // Preserve file upload
                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                            {
                                                // Preserve files are always looked for as PDFs named
                                                // after their file id in the same vine folder.
                                                filePath = Path.Combine(iNotePC_v3.data.CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ".pdf");
                                                // If the preserve file is named but missing on disk,
                                                // the note is still registered below, with its
                                                // PreserveFile reference unchanged.
                                                if (File.Exists(filePath))
                                                {
                                                    // The preserve upload starts with flag "Y", the
                                                    // reverse of the note-file order, and uses flag "N"
                                                    // only for the 015 retry below.
                                                    resultCode = serverRequest.GetRequestUpload(SelectedNoteInfo.PreserveFile, "Y", filePath);
                                                    if (resultCode == 1)
                                                    {
                                                        // Registration is the last step, so a note is listed
                                                        // on the server only after its files have uploaded.
                                                        resultCode = serverRequest.GetRequestNewNote(listNoteInfo, prjid);
                                                        if (resultCode == 1)
                                                        {
                                                            // The success message appears only on the last pass.
                                                            // With 3 notes it appears when i is 2, and only if
                                                            // that note's registration succeeded; a failure on
                                                            // the last note hides the success of the first two.
                                                            if (i == selectedNoteCount - 1)
                                                            {
                                                                ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Logs the window's selectedProjectId, not the prjid
                                                            // passed in, so the two can differ in the log.
                                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                            // Shows the error from the last request. The loop
                                                            // then goes on to the next note, so one failed note
                                                            // does not stop the batch.
                                                            DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        /// OD-1057 업로드? 수정 낙관적 동시성 에러(015) 발생시 상태 변경하지 않고 노트 저장하기 처리
                                                        if (strErrorCode.Equals("015"))
                                                        {
                                                            // When the "Y" upload of the preserve file reports
                                                            // 015, the same file is sent once more with flag
                                                            // "N", and registration runs if that succeeds.
                                                            resultCode = serverRequest.GetRequestUpload(SelectedNoteInfo.PreserveFile, "N", filePath);
                                                            if (resultCode == 1)
                                                            {
                                                                resultCode = serverRequest.GetRequestNewNote(listNoteInfo, prjid);
                                                                if (resultCode == 1)
                                                                {
                                                                    if (i == selectedNoteCount - 1)
                                                                    {
                                                                        ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                                    DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // These error logs read CurrentNoteInfo, the note
                                                                // open in the main window, not the note being copied
                                                                // in this pass.
                                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                                logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                                DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when the preserve PDF is missing locally:
                                                    // the note is registered without sending a preserve
                                                    // file.
                                                    resultCode = serverRequest.GetRequestNewNote(listNoteInfo, prjid);
                                                    if (resultCode == 1)
                                                    {
                                                        if (i == selectedNoteCount - 1)
                                                        {
                                                            ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Notes with no preserve file go straight to
                                                // registration once the main file is uploaded.
                                                resultCode = serverRequest.GetRequestNewNote(listNoteInfo, prjid);
                                                if (resultCode == 1)
                                                {
                                                    if (i == selectedNoteCount - 1)
                                                    {
                                                        ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                    }
                                                }
                                                else
                                                {
                                                    logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Both upload attempts failed. The popup shows the
                                            // error from the second ("Y") attempt, because that
                                            // request set resultCode last.
                                            logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                        }
                                    }
                                }
                                else
                                {
                                    // Any result-2 error other than 005 ends this note with a
                                    // popup. The counter below still advances.
                                    logger.Error("Copy note failed!! noteid =====> " + noteinfo.Uid);
                                    DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                }
                            }
                            else
                            {
                                // Any result other than 1 or 2 is reported the same way.
                                logger.Error("Copy note failed!! noteid =====> " + noteinfo.Uid);
                                DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                            }
                            // Counts every note handled by the loop, whatever its outcome.
                            // Together with the reset at the start, the count runs from 0 up to
                            // the number of notes handled.
                            overWriteCount++;
                        }
                    }
                    else
                    {
                        // Single-note path: uses the noteid argument instead of the grid
                        // selection, and follows the same lookup rules as one loop pass.
                        logger.Debug("noteid =====> " + noteid);
                        NoteInfoClass.InitNoteInfo(ref OverwriteNoteInfo);
                        List<string> listNoteId = new List<string>();
                        listNoteId.Add(noteid);
                        resultCode = serverRequest.GetRequestNoteInfo(listNoteId, prjid, false, out sharedNoteInfoList);
                        // The error code is logged here because the 005 test below depends on it.
                        logger.Info("과제 정보 조회 :: iResult = " + resultCode.ToString() + ", strErrorCode = " + strErrorCode);

                        // A server hit means a conflict, as in the loop above.
                        if (resultCode == 1)
                        {
                            for (int j = 0; j < sharedNoteInfoList.Count; j++)
                            {
                                if (noteid.Equals(sharedNoteInfoList[j].NoteId))
                                {
                                    OverwriteNoteInfo = sharedNoteInfoList[j];
                                }
                            }
                            // 비교 or 덮어주기
                            // list 객체에서 정보 가져와서 덮어씌우기
                            result = db.SelectNoteInfo(out SelectedNoteInfo, noteid);
                            if (result)
                            {
                                // With one note the dialog always appears; isOverwriteAll is not
                                // consulted, and was cleared at the start anyway.
                                NoteCopyOverwriteWindow win = new NoteCopyOverwriteWindow();
                                win.SetData(selectedNoteCount, noteid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                win.Owner = this;
                                win.ShowDialog();
                            }
                        }
                        else if (resultCode == 2)
                        {
                            // The 005 code selects the upload path here as well; other codes end
                            // with the generic failure popup.
                            if (strErrorCode.Equals("005"))
                            {
                                result = db.SelectNoteInfo(out SelectedNoteInfo, noteid);
                                // The caller tag differs from the loop's tag, so log lines from
                                // the database layer can show which path asked for the file row.
                                db.SelectFileInfo(out SelectedFileInfo, SelectedNoteInfo.NoteFile, "CopyNote2");

                                if (result)
                                {
                                    // The record is built from the local row but under the target
                                    // project, keeping the original note id.
                                    NoteInfoClass noteInfo = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                    noteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                                    noteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                                    noteInfo.Description = SelectedNoteInfo.Description;
                                    noteInfo.NoteType = SelectedNoteInfo.NoteType;
                                    noteInfo.Status = SelectedNoteInfo.Status;
                                    noteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                    noteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                    noteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;

                                    //
                                    // 2022. 09. 20 OD-999. 보존필름 포함해서 노트 복사하기
                                    // DB에 저장되어 있다가 이후 보존필름이 추가되지 않는 오류 수정함.
                                    //
                                    List<NoteInfoClass> listNoteInfo = new List<NoteInfoClass>();
                                    listNoteInfo.Add(noteInfo);
                                    // The upload path is built the same way as in the loop: file
                                    // id plus stored extension in the vine folder.
                                    string filePath = Path.Combine(iNotePC_v3.data.CommonPathDefine.strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                                    bool isUploaded = false;

                                    // Same upload order as the loop: "N" first, then a single "Y"
                                    // retry.
                                    resultCode = serverRequest.GetRequestUpload(noteInfo.NoteFile, "N", filePath);
                                    if (resultCode == 1)
                                    {
                                        isUploaded = true;
                                    }
                                    else
                                    {
                                        resultCode = serverRequest.GetRequestUpload(noteInfo.NoteFile, "Y", filePath);
                                        if (resultCode == 1)
                                        {
                                            isUploaded = true;
                                        }
                                        else
                                        {
                                            isUploaded = false;
                                        }
                                    }

                                    // Nothing is registered unless the note file upload succeeded.
                                    if (isUploaded)
                                    {
                                        // Preserve file upload
                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                        {
                                            filePath = Path.Combine(iNotePC_v3.data.CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ".pdf");
                                            if (File.Exists(filePath))
                                            {
                                                // The preserve PDF starts with "Y", and 015 triggers
                                                // an "N" retry below.
                                                resultCode = serverRequest.GetRequestUpload(SelectedNoteInfo.PreserveFile, "Y", filePath);
                                                if (resultCode == 1)
                                                {
                                                    resultCode = serverRequest.GetRequestNewNote(listNoteInfo, prjid);
                                                    if (resultCode == 1)
                                                    {
                                                        // With a single note, every successful registration
                                                        // shows the completion message at once.
                                                        ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                    }
                                                }
                                                else
                                                {
                                                    /// OD-1057 업로드? 수정 낙관적 동시성 에러(015) 발생시 상태 변경하지 않고 노트 저장하기 처리
                                                    if (strErrorCode.Equals("015"))
                                                    {
                                                        // The 015 retry mirrors the loop: one "N" upload,
                                                        // then registration only if it succeeded.
                                                        resultCode = serverRequest.GetRequestUpload(SelectedNoteInfo.PreserveFile, "N", filePath);
                                                        if (resultCode == 1)
                                                        {
                                                            resultCode = serverRequest.GetRequestNewNote(listNoteInfo, prjid);
                                                            if (resultCode == 1)
                                                            {
                                                                ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                            }
                                                            else
                                                            {
                                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                                DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // As in the loop, the log reads CurrentNoteInfo, not
                                                            // the copied note.
                                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                        logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The preserve file is named but missing on disk;
                                                // the note is registered without it.
                                                resultCode = serverRequest.GetRequestNewNote(listNoteInfo, prjid);
                                                if (resultCode == 1)
                                                {
                                                    ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The no-preserve-file path registers directly. Its
                                            // success message uses the title "노트 복사 완료" instead of
                                            // "작업완료".
                                            resultCode = serverRequest.GetRequestNewNote(listNoteInfo, prjid);
                                            if (resultCode == 1)
                                            {
                                                ResultMsgWindow.DrawResultMsgWindow(this, "노트 복사 완료", "정상적으로 처리완료 되었습니다.");
                                            }
                                            else
                                            {
                                                logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Both upload attempts failed; the popup shows the second
                                        // attempt's error.
                                        logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                        logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                    }
                                }
                            }
                            else
                            {
                                // A result-2 code other than 005 ends here.
                                logger.Error("Copy note failed!! noteid =====> " + noteid);
                                
                                DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                            }

                        }
                        else
                        {
                            // Any other result code ends here with the same message.
                            logger.Error("Copy note failed!! noteid =====> " + noteid);
                            DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                        }
                    }
                }
                else // 과제함
                {
                    // Pull side: notes are taken from SharedNoteDataGrid and checked against the
                    // local database first, the reverse of the folder side's order.
                    if (selectedNoteCount > 1)
                    {
                        // Same index rule as the folder loop: selectedNoteCount must not be larger
                        // than the shared grid's selection count.
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            NoteInfo noteinfo = SharedNoteDataGrid.SelectedItems[i] as NoteInfo;
                            logger.Debug("noteinfo.Uid =====> " + noteinfo.Uid);
                            // Cleared so that a note with no server match does not reuse the
                            // previous note's server record in the dialog.
                            NoteInfoClass.InitNoteInfo(ref OverwriteNoteInfo);
                            // A local hit means the note already exists locally, so it goes to the
                            // overwrite prompt; a miss means it must be downloaded.
                            result = db.SelectNoteInfo(out SelectedNoteInfo, noteinfo.Uid);
                            if (result)
                            {   
                                logger.Debug("noteid =====> " + noteinfo.Uid);
                                List<string> listNoteId = new List<string>();
                                listNoteId.Add(noteinfo.Uid);
                                // Fetches the server copy to compare. A result other than 1 here
                                // ends this note without any message.
                                resultCode = serverRequest.GetRequestNoteInfo(listNoteId, prjid, false, out sharedNoteInfoList);

                                if (resultCode == 1)
                                {
                                    for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                    {
                                        if (noteinfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                        {
                                            OverwriteNoteInfo = sharedNoteInfoList[j];
                                        }
                                    }

                                    // Same per-note check of isOverwriteAll as the folder loop:
                                    // either a modal dialog or a direct CopyNoteOverwrite call.
                                    if (!isOverwriteAll)
                                    {
                                        NoteCopyOverwriteWindow win = new NoteCopyOverwriteWindow();
                                        win.SetData(selectedNoteCount, noteinfo.Uid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                        win.Owner = this;
                                        win.ShowDialog();
                                    }
                                    else
                                    {
                                        // 전체선택
                                        CopyNoteOverwrite(null, prjid, noteinfo.Uid);
                                    }
                                }
                            }
                            else
                            {
                                // 서버 업로드
                                logger.Debug("noteid =====> " + noteinfo.Uid);
                                // The note is not in the local database, so the server record
                                // becomes the source of the copy.
                                List<string> listNoteId = new List<string>();
                                listNoteId.Add(noteinfo.Uid);
                                resultCode = serverRequest.GetRequestNoteInfo(listNoteId, prjid, false, out sharedNoteInfoList);
                                if (resultCode == 1)
                                {
                                    for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                    {
                                        if (noteinfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                        {
                                            // Replaces the out value from the failed database
                                            // lookup with the server record. If no entry matches,
                                            // the fields below are read from whatever that lookup
                                            // left.
                                            SelectedNoteInfo = sharedNoteInfoList[j];
                                        }
                                    }
                                    // The local record is filed under prjid and keeps the server's
                                    // note id and user name.
                                    NoteInfoClass noteInfo = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                    noteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                                    noteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                                    noteInfo.Description = SelectedNoteInfo.Description;
                                    noteInfo.NoteType = SelectedNoteInfo.NoteType;
                                    noteInfo.Status = SelectedNoteInfo.Status;
                                    noteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                    noteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                    noteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;

                                    // The extension comes from the original file name on the
                                    // server record, e.g. "a.b.pdf" gives ".pdf". A name without
                                    // an extension gives an empty string, so the file is saved and
                                    // copied with no extension.
                                    string strExt = Path.GetExtension(SelectedNoteInfo.OrgFileName);
                                    // Downloads into the temporary download folder. resultCode
                                    // reports the request, and result (passed by ref) reports
                                    // whether the file arrived; both must hold before anything is
                                    // written locally.
                                    resultCode = serverRequest.GetRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, iNotePC_v3.data.CommonPathDefine.strDownloadPath, strExt, ref result);
                                    if (resultCode == 1)
                                    {
                                        if (result)
                                        {
                                            // The note row is inserted first. Its sign row, file
                                            // row and file copy follow only if the insert
                                            // succeeded.
                                            result = db.InsertNoteInfo(noteInfo);
                                            if (result)
                                            {
                                                // Each new local note gets a sign record under its
                                                // note id.
                                                SignInfoClass signInfo = new SignInfoClass(noteInfo.NoteId);
                                                db.InsertSignInfo(signInfo);

                                                // The file row points at the vine folder, where the
                                                // file is copied below, and not at the download
                                                // folder it sits in now.
                                                FileInfoClass fileInfo = new FileInfoClass(noteInfo.NoteFile, noteInfo.PrjId);
                                                fileInfo.ContentType = strExt;
                                                fileInfo.Name = noteInfo.NoteTitle + strExt;
                                                fileInfo.Path = iNotePC_v3.data.CommonPathDefine.strVinePath;
                                                // The size is measured on the downloaded file before
                                                // the copy, so it reflects what the server sent.
                                                fileInfo.FileSize = GetFileSize(Path.Combine(iNotePC_v3.data.CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + strExt));
                                                db.InsertFileInfo(fileInfo);

                                                // Source and target names are both file id plus
                                                // extension, so the vine copy keeps the server's
                                                // file id.
                                                fileManage.FileCopy(Path.Combine(iNotePC_v3.data.CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + strExt), Path.Combine(iNotePC_v3.data.CommonPathDefine.strVinePath, noteInfo.NoteFile + strExt));

                                                // The preserve PDF is optional. A failed download of
                                                // it shows a popup but does not undo the note
                                                // already stored.
                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                {
                                                    logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);
                                                    strExt = ".pdf";
                                                    // strExt is overwritten with ".pdf" here, so any
                                                    // later use of strExt in this pass refers to the
                                                    // preserve file, not the note file.
                                                    resultCode = serverRequest.GetRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, iNotePC_v3.data.CommonPathDefine.strDownloadPath, strExt, ref result);
                                                    if (resultCode == 1)
                                                    {
                                                        if (result)
                                                        {
                                                            // The preserve file gets its own file row under
                                                            // prjid, named after the note title plus ".pdf".
                                                            FileInfoClass file = new FileInfoClass(SelectedNoteInfo.PreserveFile, prjid);
                                                            file.ContentType = ".pdf";
                                                            file.Name = SelectedNoteInfo.NoteTitle + file.ContentType;
                                                            file.Path = iNotePC_v3.data.CommonPathDefine.strVinePath;
                                                            file.FileSize = GetFileSize(Path.Combine(iNotePC_v3.data.CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + strExt));
                                                            db.InsertFileInfo(file);

                                                            // Copied into the vine folder under its own file id,
                                                            // the same place the upload side looks for preserve
                                                            // PDFs.
                                                            fileManage.FileCopy(Path.Combine(iNotePC_v3.data.CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + strExt), Path.Combine(iNotePC_v3.data.CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + strExt));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                    }
                                                }

                                                // Empties the temporary download folder after both
                                                // copies, so the next note's download starts clean.
                                                // This runs only when the note insert succeeded.
                                                DeleteFilesInDirectory(iNotePC_v3.data.CommonPathDefine.strDownloadPath);

                                                // As on the folder side, the completion message
                                                // appears only on the last pass. With 3 notes that
                                                // is i = 2, and only if that note reached this
                                                // point.
                                                if (i == selectedNoteCount - 1)
                                                {
                                                    ResultMsgWindow.DrawResultMsgWindow(this, "노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Only a failed request (resultCode not 1) shows a popup.
                                        // A request that returns 1 while result is false ends this
                                        // note without a message.
                                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                    }
                                }
                                else
                                { 
                                    // The server lookup failed for a note that also has no local
                                    // record, so there is nothing to copy.
                                    DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                }
                            }
                            // Advances once per note, whatever the outcome, as in the folder loop.
                            overWriteCount++;
                        }
                    }
                    else
                    {
                        // Single-note pull path: same order as one loop pass, using the noteid
                        // argument.
                        NoteInfoClass.InitNoteInfo(ref OverwriteNoteInfo);
                        // A local hit sends the note to the overwrite dialog; a miss leads to the
                        // download below.
                        result = db.SelectNoteInfo(out SelectedNoteInfo, noteid);
                        if (result)
                        {
                            List<string> listNoteId = new List<string>();
                            listNoteId.Add(noteid);
                            resultCode = serverRequest.GetRequestNoteInfo(listNoteId, prjid, false, out sharedNoteInfoList);

                            if (resultCode == 1)
                            {
                                for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                {
                                    if (noteid.Equals(sharedNoteInfoList[j].NoteId))
                                    {
                                        OverwriteNoteInfo = sharedNoteInfoList[j];
                                    }
                                }

                                // With one note the dialog is always shown; isOverwriteAll is not
                                // checked.
                                NoteCopyOverwriteWindow win = new NoteCopyOverwriteWindow();
                                win.SetData(selectedNoteCount, noteid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                win.Owner = this;
                                win.ShowDialog();
                            }
                        }
                        else
                        {
                            logger.Debug("noteid =====> " + noteid);

                            List<string> listNoteId = new List<string>();
                            listNoteId.Add(noteid);
                            // The local row is missing, so the server record is fetched to build
                            // it.
                            resultCode = serverRequest.GetRequestNoteInfo(listNoteId, prjid, false, out sharedNoteInfoList);

                            if (resultCode == 1)
                            {
                                for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                {
                                    if (noteid.Equals(sharedNoteInfoList[j].NoteId))
                                    {
                                        // As in the loop, this replaces the out value of the
                                        // failed database lookup, and that value stays if no entry
                                        // matches.
                                        SelectedNoteInfo = sharedNoteInfoList[j];
                                    }
                                }
                                //서버에서 정보 받아와서 노트인포 저장

                                NoteInfoClass noteInfo = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                noteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                                noteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                                noteInfo.Description = SelectedNoteInfo.Description;
                                noteInfo.NoteType = SelectedNoteInfo.NoteType;
                                noteInfo.Status = SelectedNoteInfo.Status;
                                noteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                noteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                noteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;

                                // 서버에서 n_file_content 테이블 다운로드
                                string strExt = Path.GetExtension(SelectedNoteInfo.OrgFileName);
                                // The main note file goes into the download folder first. The
                                // extension comes from OrgFileName, so an empty extension carries
                                // through to the stored file name.
                                resultCode = serverRequest.GetRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, iNotePC_v3.data.CommonPathDefine.strDownloadPath, strExt, ref result);
                                if (resultCode == 1)
                                {
                                    if (result)
                                    {
                                        // Later writes depend on this insert; if it fails, nothing
                                        // else is stored and no message appears.
                                        result = db.InsertNoteInfo(noteInfo);
                                        if (result)
                                        {
                                            SignInfoClass signInfo = new SignInfoClass(noteInfo.NoteId);
                                            db.InsertSignInfo(signInfo);

                                            FileInfoClass fileInfo = new FileInfoClass(noteInfo.NoteFile, noteInfo.PrjId);
                                            fileInfo.ContentType = strExt;
                                            fileInfo.Name = noteInfo.NoteTitle + strExt;
                                            fileInfo.Path = iNotePC_v3.data.CommonPathDefine.strVinePath;
                                            fileInfo.FileSize = GetFileSize(Path.Combine(iNotePC_v3.data.CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + strExt));
                                            // The file row records the vine folder as the file's
                                            // home, ready for the copy that follows.
                                            db.InsertFileInfo(fileInfo);

                                            fileManage.FileCopy(Path.Combine(iNotePC_v3.data.CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + strExt), Path.Combine(iNotePC_v3.data.CommonPathDefine.strVinePath, noteInfo.NoteFile + strExt));

                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                            {
                                                logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);
                                                strExt = ".pdf";
                                                // The preserve PDF download reuses result, which the
                                                // check below reads as the outcome of this second
                                                // download.
                                                resultCode = serverRequest.GetRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, iNotePC_v3.data.CommonPathDefine.strDownloadPath, strExt, ref result);
                                                if (resultCode == 1)
                                                {
                                                    if (result)
                                                    {
                                                        FileInfoClass file = new FileInfoClass(SelectedNoteInfo.PreserveFile, prjid);
                                                        file.ContentType = ".pdf";
                                                        file.Name = SelectedNoteInfo.NoteTitle + file.ContentType;
                                                        file.Path = iNotePC_v3.data.CommonPathDefine.strVinePath;
                                                        file.FileSize = GetFileSize(Path.Combine(iNotePC_v3.data.CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + strExt));
                                                        db.InsertFileInfo(file);

                                                        fileManage.FileCopy(Path.Combine(iNotePC_v3.data.CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + strExt), Path.Combine(iNotePC_v3.data.CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + strExt));
                                                    }
                                                }
                                                else
                                                {
                                                    DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                                }
                                            }

                                            // Clears the download folder once both files are in
                                            // the vine folder.
                                            DeleteFilesInDirectory(iNotePC_v3.data.CommonPathDefine.strDownloadPath);

                                            // With a single note, reaching this point always shows
                                            // the completion message.
                                            ResultMsgWindow.DrawResultMsgWindow(this, "노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                        }
                                    }
                                }
                                else
                                {
                                    DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                                }
                            }
                            else
                            {
                                DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a bad selection index, a null record or an I/O failure,
                // is only logged. Notes already handled stay as they are, and the user gets no
                // popup because the picker window was closed at the start.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

        }




    }


}
