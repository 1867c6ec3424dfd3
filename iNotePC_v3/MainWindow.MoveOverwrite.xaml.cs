/*
 * Moves notes between the local personal store and server-side shared projects, and between
 * projects inside one store. MoveNoteOverwrite branches on CurFolderStatus. For a personal note it
 * uploads the local files, has the server rewrite the note record under the target project, and
 * then deletes the local copy. For a shared note it downloads the files, rewrites the local record
 * and then deletes the note on the server. MoveNoteOverwriteAll sets isOverwriteAll and runs the
 * same move. The two MoveToInter methods move the grid's selected notes to another project in the
 * current store and reload the list.
 */
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace iNotePC_v3
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Overwrites the note noteid into project prjid. Work runs in a fixed order: upload or
        /// download the files, update the record on the receiving side, then remove the note from
        /// the sending side, so a failure partway leaves the source note in place. It shares state
        /// with the window through the SelectedNoteInfo, SelectedFileInfo and sharedNoteInfoList
        /// fields and the overWriteCount and selectedNoteCount counters.
        /// </summary>
        public void MoveNoteOverwrite(NoteMoveOverwriteWindow window, string prjid, string noteid)
        {
            try
            {
                // Reused for several checks: first the local lookup result, then the download flag
                // set by reference, then the local update result.
                bool selectResult = false;
                int resultCode = 0;

                // MoveNoteOverwriteAll passes null here after closing its own window.
                if (window != null)
                {
                    window.Close();
                }

                // 개인 노트 이동
                if (this.CurFolderStatus == AppStatus.Person)
                {
                    // Fills the SelectedNoteInfo field. The file lookup on the next line reads
                    // SelectedNoteInfo.NoteFile from it, so the order of these two calls matters.
                    selectResult = this.db.SelectNoteInfo(out this.SelectedNoteInfo, noteid);
                    // The ContentType from this lookup is appended to NoteFile to build the local
                    // file name. For example, NoteFile "abc" and ContentType ".pdf" give
                    // "abc.pdf".
                    this.db.SelectFileInfo(out this.SelectedFileInfo, this.SelectedNoteInfo.NoteFile, "MoveNoteOverwrite");
                    
                    if (selectResult)
                    {
                        // Keeps the same note id and user but sets prjid as the project, so the
                        // server record is rewritten under the destination project.
                        NoteInfoClass newNote = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                        newNote.NoteFile = SelectedNoteInfo.NoteFile;
                        newNote.NoteTitle = SelectedNoteInfo.NoteTitle;
                        newNote.Description = SelectedNoteInfo.Description;
                        newNote.NoteType = SelectedNoteInfo.NoteType;
                        newNote.Status = SelectedNoteInfo.Status;
                        newNote.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                        newNote.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                        newNote.PreserveFile = SelectedNoteInfo.PreserveFile;

                        // GetRequestModifyNote takes a list, so the single note is wrapped in one.
                        List<NoteInfoClass> noteList = new List<NoteInfoClass>();
                        noteList.Add(newNote);

                        // The note file is copied from the Vine folder into the temp folder, and
                        // the upload reads that temp copy, not the original.
                        string sourceFilePath = System.IO.Path.Combine(CommonPathDefine.strTempPath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                        fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType), sourceFilePath);
                        // A result of 1 means success throughout this method. Any other value
                        // leads to a popup built from strErrorCode and strStatusCode.
                        resultCode = this.serverRequest.GetRequestUpload(newNote.NoteFile, "Y", sourceFilePath);

                        if (resultCode == 1)
                        {
                            // A blank PreserveFile means the note has no companion PDF, and the
                            // method goes straight to GetRequestModifyNote.
                            if (!string.IsNullOrWhiteSpace(newNote.PreserveFile))
                            {
                                sourceFilePath = System.IO.Path.Combine(CommonPathDefine.strVinePath, newNote.PreserveFile + ".pdf");

                                // If the PDF named in PreserveFile is not on disk, the upload is
                                // skipped and only the record is modified.
                                if (System.IO.File.Exists(sourceFilePath))
                                {
                                    resultCode = this.serverRequest.GetRequestUpload(newNote.PreserveFile, "Y", sourceFilePath);

                                    if (resultCode == 1)
                                    {
                                        // The record is changed only after every file it refers to
                                        // has been uploaded.
                                        resultCode = this.serverRequest.GetRequestModifyNote(noteList);

                                        if (resultCode == 1)
                                        {
                                            // Local files are removed only after the server
                                            // accepted the modified record. Each blank name is
                                            // skipped.
                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                            {
                                                this.DeleteFile(SelectedNoteInfo.NoteFile);
                                            }
                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                            {
                                                this.DeleteFile(SelectedNoteInfo.PreserveFile);
                                            }
                                            // Removes the local note row and its sign rows. After
                                            // this the note exists only on the server.
                                            db.DeleteNoteInfoNoteId(noteid);
                                            db.DeleteSignInfo(noteid);

                                            // In a batch, only the note whose overWriteCount
                                            // equals selectedNoteCount - 1 shows the completion
                                            // message. With 3 notes selected, that is when
                                            // overWriteCount is 2. A single move always shows it.
                                            // This method does not change overWriteCount.
                                            if (selectedNoteCount > 1)
                                            {
                                                if (overWriteCount == selectedNoteCount - 1)
                                                {
                                                    ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                }
                                            }
                                            else
                                            {
                                                ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                            }
                                        }
                                        else
                                        {
                                            logger.Error($"Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                                        }
                                    }
                                    else if (this.strErrorCode.Equals("015"))
                                    {
                                        // Runs only when the first PDF upload failed and
                                        // strErrorCode is "015". It repeats the upload with "N" in
                                        // place of "Y", then continues the same way as the success
                                        // path.
                                        resultCode = this.serverRequest.GetRequestUpload(newNote.PreserveFile, "N", sourceFilePath);

                                        if (resultCode == 1)
                                        {
                                            resultCode = this.serverRequest.GetRequestModifyNote(noteList);

                                            if (resultCode == 1)
                                            {
                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                {
                                                    this.DeleteFile(SelectedNoteInfo.NoteFile);
                                                }
                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                {
                                                    this.DeleteFile(SelectedNoteInfo.PreserveFile);
                                                }
                                                db.DeleteNoteInfoNoteId(noteid);
                                                db.DeleteSignInfo(noteid);
                                                if (selectedNoteCount > 1)
                                                {
                                                    if (overWriteCount == selectedNoteCount - 1)
                                                    {
                                                        ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                    }
                                                }
                                                else
                                                {
                                                    ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                }
                                            }
                                            else
                                            {
                                                logger.Error($"Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                                            }
                                        }
                                        else
                                        {
                                            logger.Error($"Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error($"Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                                        }
                                    }
                                    else
                                    {
                                        logger.Error($"Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                        logger.Error($"Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                                    }
                                }
                                else
                                {
                                    // The PDF is absent locally, so only the note file is deleted
                                    // after the record is modified.
                                    resultCode = this.serverRequest.GetRequestModifyNote(noteList);

                                    if (resultCode == 1)
                                    {
                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                        {
                                            this.DeleteFile(SelectedNoteInfo.NoteFile);
                                        }
                                        db.DeleteNoteInfoNoteId(noteid);
                                        db.DeleteSignInfo(noteid);
                                        if (selectedNoteCount > 1)
                                        {
                                            if (overWriteCount == selectedNoteCount - 1)
                                            {
                                                ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                            }
                                        }
                                        else
                                        {
                                            ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        logger.Error($"Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                                    }
                                }
                            }
                            else
                            {
                                // The note has no PreserveFile, so only the main note file exists
                                // to be cleaned up.
                                resultCode = this.serverRequest.GetRequestModifyNote(noteList);

                                if (resultCode == 1)
                                {
                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                    {
                                        this.DeleteFile(SelectedNoteInfo.NoteFile);
                                    }
                                    db.DeleteNoteInfoNoteId(noteid);
                                    db.DeleteSignInfo(noteid);
                                    if (selectedNoteCount > 1)
                                    {
                                        if (overWriteCount == selectedNoteCount - 1)
                                        {
                                            ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                    }
                                }
                                else
                                {
                                    logger.Error($"Copy note failed!! prjid =====> " + selectedProjectId);
                                    DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                                }
                            }
                        }
                        else
                        {
                            // An upload failure stops the move before any server record or local
                            // data changes.
                            logger.Error($"File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                            logger.Error($"File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                            DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                        }

                    }
                }
                // 공유 노트 이동
                else
                {
                    // In the shared branch, notes come from the server, so the local database is
                    // not read here.
                    logger.Debug($"noteid =====> " + noteid);

                    // The same single-id list is later passed to GetRequestDeleteNote, so the note
                    // deleted on the server is the one fetched here.
                    List<string> noteIds = new List<string>();
                    noteIds.Add(noteid);
                    // Replaces sharedNoteInfoList with the server's info for noteid in project
                    // prjid.
                    resultCode = this.serverRequest.GetRequestNoteInfo(noteIds, prjid, false, out this.sharedNoteInfoList);
                    if (resultCode == 1)
                    {
                        // Picks the entry whose NoteId matches noteid. If more than one entry
                        // matches, the last one wins. If none does, the move stops here.
                        bool isFound = false;
                        for (int i = 0; i < sharedNoteInfoList.Count; i++)
                        {
                            if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                            {
                                SelectedNoteInfo = sharedNoteInfoList[i];
                                isFound = true;
                            }
                        }
                        if (!isFound)
                        {
                            logger.Error($"Note not found in shared list!! noteid =====> " + noteid);
                            return;
                        }

                        // Carries the server note's fields with prjid as the project.
                        // UpdateNoteInfoAll writes this object into the local database.
                        NoteInfoClass newNote = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                        newNote.NoteFile = SelectedNoteInfo.NoteFile;
                        newNote.NoteTitle = SelectedNoteInfo.NoteTitle;
                        newNote.Description = SelectedNoteInfo.Description;
                        newNote.NoteType = SelectedNoteInfo.NoteType;
                        newNote.Status = SelectedNoteInfo.Status;
                        newNote.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                        newNote.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                        newNote.PreserveFile = SelectedNoteInfo.PreserveFile;

                        // The file extension comes from the original file name. For example,
                        // "report.hwp" gives ".hwp", and a name with no extension gives an empty
                        // string. This extension is used for both the download name and the Vine
                        // file name.
                        string extension = System.IO.Path.GetExtension(SelectedNoteInfo.OrgFileName);

                        // Saves the note file into the download folder. selectResult is set by
                        // reference to report whether the file was obtained.
                        resultCode = this.serverRequest.GetRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, CommonPathDefine.strDownloadPath, extension, ref selectResult);

                        if (resultCode == 1)
                        {
                            // If the server answered 1 but selectResult is false, the method ends
                            // with no popup and no changes.
                            if (selectResult)
                            {
                                // The local row is updated before any file lands in the Vine
                                // folder. If this update fails, nothing further happens and the
                                // server copy is kept.
                                selectResult = db.UpdateNoteInfoAll(newNote);
                                if (selectResult)
                                {
                                    // The note file's final path in the Vine folder, named
                                    // NoteFile plus the extension.
                                    string tempFileDest = System.IO.Path.Combine(CommonPathDefine.strVinePath, newNote.NoteFile + extension);

                                    // When IsFileLocked reports the existing file, it is first
                                    // renamed with "_over" before the download is copied in. For
                                    // example, "abc.hwp" becomes "abc_over.hwp".
                                    if (IsFileLocked(tempFileDest, 1))
                                    {
                                        this.fileManage.FileMove(tempFileDest, System.IO.Path.Combine(CommonPathDefine.strVinePath, newNote.NoteFile + "_over" + extension));
                                        this.fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + extension), tempFileDest);
                                    }
                                    else
                                    {
                                        this.fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + extension), tempFileDest);
                                    }

                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                    {
                                        logger.Debug($"PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                        // The preserved file is always handled as a PDF, whatever
                                        // the note file's extension was.
                                        extension = ".pdf";
                                        resultCode = this.serverRequest.GetRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, CommonPathDefine.strDownloadPath, extension, ref selectResult);
                                        if (resultCode == 1)
                                        {
                                            if (selectResult)
                                            {
                                                // The destination is named after PreserveFile, not
                                                // NoteFile.
                                                tempFileDest = System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + extension);

                                                if (IsFileLocked(tempFileDest, 1))
                                                {
                                                    this.fileManage.FileMove(tempFileDest, System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + "_over" + extension));
                                                    this.fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + extension), System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + extension));
                                                }
                                                else
                                                {
                                                    this.fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + extension), System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + extension));
                                                }
                                            }
                                            else
                                            {
                                                // A download that answers 1 but does not set
                                                // selectResult ends the move without a popup. The
                                                // local row and note file are already updated, and
                                                // the server note is not deleted.
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            // A failed PDF download shows a popup and stops the
                                            // move, so the note stays on the server.
                                            DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                                            return;
                                        }
                                    }
                                    // The server note is deleted only after both files are in the
                                    // Vine folder. returnCode from this call is passed on to the
                                    // error popup.
                                    string returnCode;
                                    resultCode = this.serverRequest.GetRequestDeleteNote(noteIds, out returnCode);
                                    if (resultCode == 1)
                                    {
                                        // Empties the download folder, which held only staging
                                        // copies by this point.
                                        DeleteFilesInDirectory(CommonPathDefine.strDownloadPath);
                                        // Unlike the personal branch, there is no
                                        // selectedNoteCount > 1 check here. A single move shows
                                        // the message only when overWriteCount is 0.
                                        if (overWriteCount == selectedNoteCount - 1)
                                        {
                                            ResultMsgWindow.DrawResultMsgWindow(this, "노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        // This is the only popup in the method that receives a
                                        // returnCode.
                                        DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, returnCode);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Covers a failed note-file download. The local row is not touched in
                            // this case.
                            DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                        }
                    }
                    else
                    {
                        // Covers a failed info request for the shared note, so nothing has changed
                        // yet.
                        DrawPopupMsg(this.strErrorCode, this.strStatusCode, resultCode, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged and no popup is shown. Steps that finished before the
                // throw, such as an upload or a local update, stay in effect.
                logger.Error($"Exception msg => " + ex.Message);
                logger.Error($"Exception => " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles the overwrite-all choice. It closes the prompt, sets isOverwriteAll, then runs
        /// the normal move with a null window. The window must be non-null here, because it is
        /// closed without a check.
        /// </summary>
        public void MoveNoteOverwriteAll(NoteMoveOverwriteWindow window, string prjid, string noteid)
        {
            window.Close();
            // This method does not reset the flag after the move.
            this.isOverwriteAll = true;
            MoveNoteOverwrite(null, prjid, noteid);
        }

        /// <summary>
        /// Moves the selected shared notes to destinationProjectId with a single server request,
        /// then reloads the current shared project.
        /// </summary>
        public void MoveToInterSharedFolder(string destinationProjectId)
        {
            // Does nothing unless the shared folder is showing, since the ids come from
            // SharedNoteDataGrid.
            if (this.CurFolderStatus != AppStatus.Shared)
            {
                return;
            }

            List<string> noteIds = new List<string>();

            // Each selected grid row supplies its Uid as the note id.
            foreach (NoteInfo ni in this.SharedNoteDataGrid.SelectedItems)
            {
                noteIds.Add(ni.Uid);
            }

            // One request moves every id together. A result of 1 means success, as with the other
            // server calls.
            int request = serverRequest.RequestMoveNote(noteIds, destinationProjectId);
            if (request == 1)
            {
                // The list is reloaded for the current project, so the moved notes drop out of the
                // view.
                GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Shared);
                MessageBox.Show("이동 되었습니다", "이동 완료", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                DrawPopupMsg(this.strErrorCode, this.strStatusCode, request, null);
            }
        }

        /// <summary>
        /// Moves the selected personal notes to another project in the local database, but only if
        /// every selected note is found there first.
        /// </summary>
        public void MoveToInterPersonFolder(string destinationProjectId)
        {
            if (this.CurFolderStatus != AppStatus.Person)
            {
                return;
            }

            List<string> noteIds = new List<string>();
            int selectResult = 0;
            // Reads the first selectedNoteCount entries of SelectedItems, so selectedNoteCount
            // must not exceed the grid's selection count.
            for (int i = 0; i < selectedNoteCount; i++)
            {
                NoteInfo selectedItem = PersonalNoteDataGrid.SelectedItems[i] as NoteInfo;

                // Each lookup overwrites the SelectedNoteInfo field. After the loop it holds the
                // last note found.
                bool result = this.db.SelectNoteInfo(out this.SelectedNoteInfo, selectedItem.Uid);
                if (result)
                {
                    selectResult++;
                    noteIds.Add(selectedItem.Uid);
                }
            }

            // All or nothing. With 3 selected and 2 found, the method shows a message and moves
            // none of them.
            if (selectResult != selectedNoteCount)
            {
                MessageBox.Show("이동할 노트를 찾을 수 없습니다");
                return;
            }

            // All ids are passed to one database call. On false, the warning popup follows and the
            // list is not reloaded.
            bool ret = this.db.MoveNoteToAnotherProject(noteIds, destinationProjectId);
            if (ret)
            {
                // Reloads the current personal project so the moved notes leave the grid.
                GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Person);
                MessageBox.Show("이동 되었습니다", "이동 완료", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("내부 오류로 이동 할 수 없습니다", "이동 실패", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
