/*
 * Overwrites an existing note in a target project with the currently selected note, in one of two
 * directions set by CurFolderStatus. In the BASE state the note's file, and its preserve PDF when
 * present, are uploaded from the local vine folder and the server record is then modified.
 * Otherwise the note's metadata is fetched from the server, its files are downloaded and copied
 * into the vine folder, and the local database row is replaced. Both paths share the
 * SelectedNoteInfo, selectedNoteCount and OverwriteCount fields with the rest of the window, and
 * show the completion message only once per multi-note selection. CopyNoteOverwriteAll sets the
 * overwrite-all flag and then runs the same routine.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.IO;
using System.Windows.Interop;

using System.Diagnostics;
using System.Web;
using System.Windows.Forms;
using System.ComponentModel;
using Newtonsoft.Json;
using System.IO.Compression;
using log4net;
using log4net.Config;
using log4net.Core;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Overwrites the note noteid in project prjid, closing the prompt window first when one is
        /// given. Reply codes of 1 are treated as success; any other code stops that branch and
        /// shows DrawPopupMsg with the last strErrorCode and strStatusCode. No value is returned,
        /// and exceptions are only logged.
        /// </summary>
        public void CopyNoteOverwrite(NoteCopyOverwriteWindow window, string prjid, string noteid)
        {
            try
            {
                bool result = false;
                int reply_code = 0;

                StructNoteInfo copyNoteInfo;

                // window is null when called from CopyNoteOverwriteAll, which has already closed
                // the prompt itself.
                if (window != null)
                {
                    window.Close();
                }

                logger.Debug("============ CopyNoteOverwrite Started ============");
                logger.Debug("noteid =====> " + noteid);
                logger.Debug("prjid =====> " + prjid);

                // The BASE state pushes the local copy to the server; every other state pulls the
                // server copy down to the local store.
                if(CurFolderStatus == AppStatus.BASE)
                {
                    // Both lookups write into shared fields, replacing whatever note and file were
                    // selected before this call.
                    result = db.SelectNoteInfo(out SelectedNoteInfo, noteid);
                    db.SelectFileInfo(out SelectedFileInfo, SelectedNoteInfo.NoteFile);

                    if (result)
                    {
                        // The copy keeps the source note id and user but takes the target project
                        // id, so the server modify request addresses the same note under prjid.
                        copyNoteInfo = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                        copyNoteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                        copyNoteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                        copyNoteInfo.Description = SelectedNoteInfo.Description;
                        copyNoteInfo.NoteType = SelectedNoteInfo.NoteType;
                        copyNoteInfo.Status = SelectedNoteInfo.Status;
                        copyNoteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                        copyNoteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                        copyNoteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;

                        List<StructNoteInfo> NoteInfoList = new List<StructNoteInfo>();
                        NoteInfoList.Add(copyNoteInfo);

                        // The file is staged in the temp folder before upload; ContentType is
                        // appended directly to the stored file name as its suffix.
                        string NoteFilePath = Path.Combine(strTempPath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                        FileCopy(Path.Combine(strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType), NoteFilePath);
                        // The main note file must upload successfully before the preserve file or
                        // the note record is touched.
                        reply_code = getRequestUpload(copyNoteInfo.NoteFile, "Y", NoteFilePath);

                        if (reply_code == 1)
                        {
                            // A blank PreserveFile skips straight to the note-record modify at the
                            // else branch.
                            if (!string.IsNullOrWhiteSpace(copyNoteInfo.PreserveFile))
                            {
                                string PFPath = Path.Combine(strVinePath, copyNoteInfo.PreserveFile + ".pdf");
                                // Preserve files are stored as NoteFile-style ids plus ".pdf"; if
                                // the PDF is absent locally the modify request is still sent
                                // without uploading it.
                                if (File.Exists(PFPath))
                                {
                                    reply_code = getRequestUpload(copyNoteInfo.PreserveFile, "Y", PFPath);

                                    if (reply_code == 1)
                                    {
                                        // The record is modified only after all file uploads
                                        // succeed, so a failed upload leaves the server record
                                        // unchanged.
                                        reply_code = getRequestModifyNote(NoteInfoList);
                                        if (reply_code == 1)
                                        {
                                            // With several notes selected the message appears only
                                            // on the last one, where OverwriteCount equals
                                            // selectedNoteCount - 1; for example 3 selected notes
                                            // show it when OverwriteCount is 2. A single note
                                            // always shows it.
                                            if (selectedNoteCount > 1)
                                            {
                                                if (OverwriteCount == (selectedNoteCount - 1))
                                                {
                                                    DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                }
                                            }
                                            else
                                            {
                                                DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                                        }
                                    }
                                    else if (strErrorCode.Equals("015"))
                                    {
                                        // When the first preserve upload fails and strErrorCode
                                        // equals "015", the upload is retried once with flag "N"
                                        // instead of "Y"; any other error code goes to the popup
                                        // below.
                                        reply_code = getRequestUpload(copyNoteInfo.PreserveFile, "N", PFPath);

                                        if (reply_code == 1)
                                        {
                                            reply_code = getRequestModifyNote(NoteInfoList);
                                            if (reply_code == 1)
                                            {
                                                if (selectedNoteCount > 1)
                                                {
                                                    if (OverwriteCount == (selectedNoteCount - 1))
                                                    {
                                                        DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                    }
                                                }
                                                else
                                                {
                                                    DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                        logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                                    }
                                }
                                else
                                {
                                    // Reached when a preserve file name is set but no matching PDF
                                    // exists in the vine folder.
                                    reply_code = getRequestModifyNote(NoteInfoList);
                                    if (reply_code == 1)
                                    {
                                        if (selectedNoteCount > 1)
                                        {
                                            if (OverwriteCount == (selectedNoteCount - 1))
                                            {
                                                DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                            }
                                        }
                                        else
                                        {
                                            DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                                    }
                                }
                            }
                            else
                            {
                                // No preserve file is recorded, so only the note record needs
                                // modifying.
                                reply_code = getRequestModifyNote(NoteInfoList);
                                if (reply_code == 1)
                                {
                                    if (selectedNoteCount > 1)
                                    {
                                        if (OverwriteCount == (selectedNoteCount - 1))
                                        {
                                            DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                    }
                                }
                                else
                                {
                                    logger.Error("Copy note failed!! prjid =====> " + selectedProjectId);
                                    DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                                }
                            }
                        }
                        else
                        {
                            // The main upload failed; nothing further is sent to the server.
                            logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                            logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                            DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                        }
                    }
                }
                else
                {
                    logger.Debug("noteid =====> " + noteid);

                    List<string> IdList = new List<string>();
                    IdList.Add(noteid);

                    // The server lookup fills sharedNoteInfoList; the note to copy is then picked
                    // from that list by id.
                    reply_code = getRequestNoteInfo(IdList, prjid, false);

                    if (reply_code == 1)
                    {
                        // The whole list is scanned, so if the id appears more than once the last
                        // match becomes SelectedNoteInfo.
                        for (int i = 0; i < sharedNoteInfoList.Count; i++)
                        {
                            if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                            {
                                SelectedNoteInfo = sharedNoteInfoList[i];
                            }
                        }

                        // Same field-by-field copy as the BASE branch, retargeted to prjid.
                        copyNoteInfo = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                        copyNoteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                        copyNoteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                        copyNoteInfo.Description = SelectedNoteInfo.Description;
                        copyNoteInfo.NoteType = SelectedNoteInfo.NoteType;
                        copyNoteInfo.Status = SelectedNoteInfo.Status;
                        copyNoteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                        copyNoteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                        copyNoteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;


                        // The extension comes from the original upload file name, so the
                        // downloaded file and its local copy keep that extension, e.g. an
                        // OrgFileName ending ".docx" yields NoteFile + ".docx".
                        string ext = Path.GetExtension(SelectedNoteInfo.OrgFileName);
                        // Download reports two outcomes: reply_code for the request and result for
                        // whether the file arrived; both must hold before the local database is
                        // changed.
                        reply_code = getRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, strDownloadPath, ext, out result);

                        if (reply_code == 1)
                        {
                            if (result)
                            {
                                // The local row is replaced with the retargeted note before the
                                // files are placed; if this fails no files are moved and the
                                // download folder is not cleared.
                                result = db.UpdateNoteInfoAll(copyNoteInfo);

                                if (result)
                                {
                                    //파일 이동 및 복사
                                    string SelNoteFileName = Path.Combine(strVinePath, copyNoteInfo.NoteFile + ext);

                                    // A locked destination is moved aside to the same name with
                                    // "_over" before the extension, e.g. "n1.docx" becomes
                                    // "n1_over.docx", and the download is then copied to the
                                    // original name.
                                    if (IsFileLocked(SelNoteFileName))
                                    {
                                        FileMove(SelNoteFileName, Path.Combine(strVinePath, copyNoteInfo.NoteFile + "_over" + ext));
                                        FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + ext), SelNoteFileName);
                                    }
                                    else
                                    {
                                        FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + ext), SelNoteFileName);
                                    }

                                    // The preserve PDF is optional; a blank PreserveFile skips
                                    // straight to cleanup.
                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                    {
                                        logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                        // Preserve files are always handled as PDFs, matching the
                                        // ".pdf" lookup in the BASE branch.
                                        ext = ".pdf";
                                        // A failed preserve download shows a popup but does not
                                        // stop the remaining steps: the download folder is still
                                        // cleared and the completion check still runs.
                                        reply_code = getRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, strDownloadPath, ext, out result);
                                        if (reply_code == 1)
                                        {
                                            if (result)
                                            {
                                                SelNoteFileName = Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + ext);
                                                if (IsFileLocked(SelNoteFileName))
                                                {
                                                    FileMove(SelNoteFileName, Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + "_over" + ext));
                                                    FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + ext), Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + ext));
                                                }
                                                else
                                                {
                                                    FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + ext), Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + ext));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                                        }
                                    }

                                    // Downloads are cleared only after their contents have been
                                    // copied into the vine folder.
                                    DeleteFilesInDirectory(strDownloadPath);

                                    // Unlike the BASE branch there is no separate single-note
                                    // case; with one note selected and OverwriteCount 0 the test
                                    // is 0 == 0 and the message still appears.
                                    if (OverwriteCount == (selectedNoteCount - 1))
                                    {
                                        DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                    }
                                }
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                        }
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, reply_code);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the copy with only a log entry; no popup is shown and no
                // partial step is undone.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            // Runs after both normal completion and a caught exception, so every start log has a
            // matching end log.
            logger.Debug("============ CopyNoteOverwrite Ended ============");

        }

        /// <summary>
        /// Handles the overwrite-all choice: closes the prompt, sets the shared overwrite-all flag,
        /// then copies this note through CopyNoteOverwrite. window must not be null here, unlike in
        /// CopyNoteOverwrite.
        /// </summary>
        public void CopyNoteOverwriteAll(NoteCopyOverwriteWindow window, string prjid, string noteid)
        {
            window.Close();

            logger.Debug("============ CopyNoteOverwriteAll Started ============");
            logger.Debug("prjid =====> " + prjid);
            
            // The flag is left set after the call returns, so later notes in the same batch can
            // see that overwrite-all was chosen.
            bOverwriteAll = true;

            // Passing null stops CopyNoteOverwrite from closing the already-closed window a second
            // time.
            CopyNoteOverwrite(null, prjid, noteid);

            logger.Debug("============ CopyNoteOverwriteAll Ended ============");

        }
    }
}
