/*
 * Moves a note into another project when the user chooses to overwrite, taking one of two paths
 * depending on CurFolderStatus. In the normal path the note and its file record come from the
 * local database. Its file and any preserve PDF are uploaded, the server note record is rewritten
 * under the target project, and then the local files, note row and sign rows are removed. In the
 * other path the note is fetched from the server into sharedNoteInfoList, and its file and PDF are
 * downloaded into strVinePath. The local row is then updated and the source note is deleted on the
 * server. MoveNoteOverwriteAll sets bOverwriteAll and runs the same move, and both paths overwrite
 * window-level state such as SelectedNoteInfo and read strErrorCode, strStatusCode and
 * OverwriteCount.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using log4net;
using log4net.Config;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        #region MOVE NOTE METHODS

        /// <summary>
        /// Performs one overwrite-move of noteid into prjid. window is closed first when given, and
        /// null is accepted. Each server step is checked by comparing its status with 1. Any other
        /// status shows DrawPopupMsg with the current strErrorCode and strStatusCode and ends the
        /// move without undoing earlier steps. Exceptions are only logged, and the caller gets no
        /// result back.
        /// </summary>
        public void MoveNoteOverwrite(NoteMoveOverwriteWindow window, string prjid, string noteid)
        {
            try
            {
                // bResult is reused for the database lookup and later for download results, and
                // iStatus always holds the status of the latest server request.
                bool bResult = false;
                int iStatus = 0;

                if (window != null) window.Close();

                logger.Debug("============ MoveNoteOverwrite Started ============");
                logger.Debug("noteid =====> " + noteid);
                logger.Debug("prjid =====> " + prjid);


                // Normal status takes the local-database and upload path. Any other value takes
                // the server-download path further below.
                if (CurFolderStatus == AppStatus.Normal)
                {
                    // SelectedNoteInfo and SelectedFileInfo are shared fields, so this replaces
                    // whatever note was selected before. The file lookup runs before bResult is
                    // checked, and when the note is not found the whole branch is skipped without
                    // any message.
                    bResult = db.SelectNoteInfo(ref SelectedNoteInfo, noteid);
                    db.SelectFileInfo(ref SelectedFileInfo, SelectedNoteInfo.NoteFile);                    

                    if (bResult)
                    {
                        // The copy keeps the same note id and user name but takes the target
                        // prjid, so only the project changes. For example, note N1 in project A
                        // moved to B is sent as N1 with project B.
                        StructNoteInfo note = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                        note.NoteFile = SelectedNoteInfo.NoteFile;
                        note.NoteTitle = SelectedNoteInfo.NoteTitle;
                        note.Description = SelectedNoteInfo.Description;
                        note.NoteType = SelectedNoteInfo.NoteType;
                        note.Status = SelectedNoteInfo.Status;
                        note.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                        note.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                        note.PreserveFile = SelectedNoteInfo.PreserveFile;

                        // getRequestModifyNote takes a list, so the single note is wrapped in one.
                        List<StructNoteInfo> tempnotelist = new List<StructNoteInfo>();
                        tempnotelist.Add(note);


                        // On disk the note file is named NoteFile plus ContentType. It is copied
                        // into strTempPath, and the upload reads that temp copy rather than the
                        // file in strVinePath.
                        string filepath = Path.Combine(strTempPath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                        FileCopy(Path.Combine(strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType), filepath);
                        // The first attempt passes "Y". Only the preserve upload below retries
                        // with "N", and only after error code 015.
                        iStatus = getRequestUpload(note.NoteFile, "Y", filepath);


                        if (iStatus == 1)
                        {
                            // Three cases follow. A preserve file whose PDF exists locally is
                            // uploaded as well, a preserve file whose PDF is missing is skipped,
                            // and with no preserve file the code goes straight to the modify
                            // request.
                            if (!string.IsNullOrWhiteSpace(note.PreserveFile))
                            {
                                // The preserve file is looked up in strVinePath as PreserveFile
                                // plus ".pdf", not with the note's ContentType.
                                filepath = Path.Combine(strVinePath, note.PreserveFile + ".pdf");
                                
                                if (File.Exists(filepath))
                                {
                                    iStatus = getRequestUpload(note.PreserveFile, "Y", filepath);

                                    if (iStatus == 1)
                                    {
                                        // The server note record is rewritten only after both the
                                        // note file and the PDF were uploaded.
                                        iStatus = getRequestModifyNote(tempnotelist);

                                        if (iStatus == 1)
                                        {
                                            // Local cleanup runs only after the server accepted
                                            // the modify request, so any earlier failure leaves
                                            // the local files and rows in place.
                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile)) DeleteFile(SelectedNoteInfo.NoteFile);
                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile)) DeleteFile(SelectedNoteInfo.PreserveFile);

                                            db.DeleteNoteInfoNoteId(noteid);
                                            db.DeleteSignInfo(noteid);                                            

                                            // With several notes selected, the completion message
                                            // appears only when OverwriteCount equals
                                            // selectedNoteCount - 1. For example, with three notes
                                            // it appears when OverwriteCount is 2. A single-note
                                            // move shows it right away.
                                            if (selectedNoteCount > 1)
                                            {
                                                if ((OverwriteCount) == (selectedNoteCount - 1))
                                                {
                                                    DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                }
                                            }
                                            else
                                            {
                                                DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);

                                            DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                                        }
                                    }
                                    else
                                    {
                                        // Error code 015 is the only preserve upload failure that
                                        // is retried. The retry sends "N" with the same PDF path.
                                        if (strErrorCode.Equals("015"))
                                        {
                                            iStatus = getRequestUpload(note.PreserveFile, "N", filepath);

                                            if (iStatus == 1)
                                            {
                                                iStatus = getRequestModifyNote(tempnotelist);

                                                if (iStatus == 1)
                                                {
                                                    // Same cleanup as the first success branch: both
                                                    // local files, then the note row and its sign rows.
                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile)) DeleteFile(SelectedNoteInfo.NoteFile);
                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile)) DeleteFile(SelectedNoteInfo.PreserveFile);

                                                    db.DeleteNoteInfoNoteId(noteid);
                                                    db.DeleteSignInfo(noteid);                                                    

                                                    if (selectedNoteCount > 1)
                                                    {
                                                        if ((OverwriteCount) == (selectedNoteCount - 1))
                                                        {
                                                            DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                    }
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);

                                                    DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);

                                                DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);

                                            DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                                        }
                                    }
                                }
                                else
                                {
                                    // The PDF is missing locally here, so only the note file is
                                    // deleted afterwards. The PreserveFile value is still sent in
                                    // the modify request.
                                    iStatus = getRequestModifyNote(tempnotelist);

                                    if (iStatus == 1)
                                    {
                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile)) DeleteFile(SelectedNoteInfo.NoteFile);

                                        db.DeleteNoteInfoNoteId(noteid);
                                        db.DeleteSignInfo(noteid);

                                        if (selectedNoteCount > 1)
                                        {
                                            if ((OverwriteCount) == (selectedNoteCount - 1))
                                            {
                                                DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                            }
                                        }
                                        else
                                        {
                                            DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                                    }
                                }
                            }
                            else
                            {
                                // No preserve file exists, so after the note file upload only the
                                // note record is rewritten.
                                iStatus = getRequestModifyNote(tempnotelist);

                                if (iStatus == 1)
                                {
                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile)) DeleteFile(SelectedNoteInfo.NoteFile);

                                    db.DeleteNoteInfoNoteId(noteid);
                                    db.DeleteSignInfo(noteid);                                    

                                    if (selectedNoteCount > 1)
                                    {
                                        if ((OverwriteCount) == (selectedNoteCount - 1))
                                        {
                                            DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                    }
                                }
                                else
                                {
                                    logger.Error("Copy note failed!! prjid =====> " + selectedProjectId);
                                    DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                                }
                            }
                        }
                        else
                        {
                            logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                            logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);

                            DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                        }
                    }

                }
                else
                {
                    logger.Debug("noteid =====> " + noteid);
                    List<string> noteids = new List<string>();
                    noteids.Add(noteid);

                    // Asks the server about this one note in prjid, and on success the code
                    // searches sharedNoteInfoList for the id.
                    iStatus = getRequestNoteInfo(noteids, prjid, false);

                    if (iStatus == 1)
                    {
                        // The loop does not break, so if the id appears more than once the last
                        // match wins. If it is not found, the move stops here.
                        bool bFound = false;
                        for (int i = 0; i < sharedNoteInfoList.Count; i++)
                        {
                            if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                            {
                                SelectedNoteInfo = sharedNoteInfoList[i];
                                bFound = true;
                            }
                        }

                        if (!bFound)
                        {
                            logger.Error("Note not found in shared list!! noteid =====> " + noteid);
                            return;
                        }

                        // Same copy as in the normal path: same id and user, target project.
                        StructNoteInfo note = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                        note.NoteFile = SelectedNoteInfo.NoteFile;
                        note.NoteTitle = SelectedNoteInfo.NoteTitle;
                        note.Description = SelectedNoteInfo.Description;
                        note.NoteType = SelectedNoteInfo.NoteType;
                        note.Status = SelectedNoteInfo.Status;
                        note.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                        note.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                        note.PreserveFile = SelectedNoteInfo.PreserveFile;


                        // The extension comes from the original file name, so plan.docx gives
                        // .docx, and a name without an extension gives an empty string. The copy
                        // below expects the download at strDownloadPath under NoteFile plus this
                        // extension.
                        string extension = Path.GetExtension(SelectedNoteInfo.OrgFileName);

                        // bResult is set by reference. Going on needs both iStatus 1 and bResult
                        // true, and a false bResult ends the move silently.
                        iStatus = getRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, strDownloadPath, extension, ref bResult);
                        if (iStatus == 1)
                        {
                            if (bResult)
                            {
                                // The local row is switched to the new project before any file is
                                // copied. If the update fails, nothing further runs and no message
                                // is shown.
                                bResult = db.UpdateNoteInfoAll(note);

                                if (bResult)
                                {
                                    string filepath = Path.Combine(strVinePath, note.NoteFile + extension);
                                    // When IsFileLocked returns true for the existing file, it is
                                    // renamed with an _over suffix before the downloaded copy is
                                    // written. For example, N1.docx becomes N1_over.docx.
                                    if (IsFileLocked(filepath, 1))
                                    {
                                        FileMove(filepath, Path.Combine(strVinePath, note.NoteFile + "_over" + extension));
                                        FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + extension), filepath);
                                    }
                                    else
                                    {
                                        FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + extension), filepath);
                                    }


                                    // A failed PDF download shows a popup and stops the move
                                    // before the server-side delete below.
                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                    {
                                        logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);
                                        // extension is reused for the PDF, so from here on the
                                        // variable means .pdf.
                                        extension = ".pdf";

                                        iStatus = getRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, strDownloadPath, extension, ref bResult);

                                        if (iStatus == 1)
                                        {
                                            // If the PDF download sets bResult false, nothing is
                                            // copied, but the move still goes on to the server
                                            // delete below.
                                            if (bResult)
                                            {
                                                // The same rename-then-copy rule as for the note
                                                // file applies, with PreserveFile as the base name.
                                                filepath = Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + extension);
                                                if (IsFileLocked(filepath, 1))
                                                {
                                                    FileMove(filepath, Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + "_over" + extension));
                                                    FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + extension), Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + extension));
                                                }
                                                else
                                                {
                                                    FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + extension), Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + extension));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                                            return;
                                        }
                                    }

                                    // noteids still holds only this note id, so the server delete
                                    // removes just the source note.
                                    iStatus = getRequestDeleteNote(noteids);

                                    if (iStatus == 1)
                                    {
                                        // The download folder is emptied only after the server
                                        // delete succeeds, and on failure the downloaded files
                                        // stay there.
                                        DeleteFilesInDirectory(strDownloadPath);

                                        // Unlike the normal path there is no selectedNoteCount
                                        // check here, so for a single note the message appears
                                        // only when OverwriteCount is 0.
                                        if (OverwriteCount == (selectedNoteCount - 1))
                                        {
                                            DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                        }
                                    }
                                    else
                                    {                                        
                                        DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                                    }
                                }
                            }
                        }
                        else
                        {                            
                            DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                        }
                    }
                    else
                    {                        
                        DrawPopupMsg(strErrorCode, strStatusCode, iStatus);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, from a request, a file copy or the database, ends the move here.
                // Steps already done are not rolled back, and no popup is shown.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

            logger.Debug("============ CopyNoteOverwrite Ended ============");
        }

        /// <summary>
        /// Closes the dialog itself and passes null, so MoveNoteOverwrite does not try to close it
        /// again.
        /// </summary>
        public void MoveNoteOverwriteAll(NoteMoveOverwriteWindow window, string prjid, string noteid)
        {
            window.Close();

            logger.Debug("============ MoveNoteOverwriteAll Started ============");
            logger.Debug("prjid =====> " + prjid);

            // bOverwriteAll is not read in this file. It is set before the move and is not cleared
            // here.
            bOverwriteAll = true;

            MoveNoteOverwrite(null, prjid, noteid);

            logger.Debug("============ MoveNoteOverwriteAll Ended ============");
        }
        #endregion
    }
}
