/*
 * Moves notes between the personal folder and a shared project. From the personal side, each
 * note's file and optional PDF are uploaded, the note is registered on the server, and its local
 * files and database rows are removed. From the shared side, the files are downloaded, recorded in
 * the local database and copied into strVinePath, and the server note is then deleted.
 * CurFolderStatus, not the iFolderType argument, picks the direction, and a note found on both
 * sides goes to NoteMoveOverwriteWindow or MoveNoteOverwrite instead. Shared fields such as
 * SelectedNoteInfo, OverwriteNoteInfo, sharedNoteInfoList and the error code strings carry each
 * request's result to the steps that read it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

using System.Net.Cache;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using Newtonsoft.Json;
using Microsoft.Win32;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs after the user picks a destination in the move window. prjid is the project sent
        /// with every request. noteid is used only when one note is selected; with several, the ids
        /// come from notelistView.SelectedItems. Every outcome is reported through dialogs and the
        /// log, and nothing is returned.
        /// </summary>
        public void MoveNote(NoteMoveWindow window, string prjid, string noteid, int iFolderType)
        {
            try
            {
                // result holds, in turn, each database lookup, download and insert outcome. nRet
                // keeps the latest API return code, which DrawPopupMsg receives together with
                // strErrorCode and strStatusCode on failure.
                bool result = false;
                int nRet = 0;

                // Both overwrite fields are reset for each move so that a choice left from an
                // earlier move cannot apply. bOverwriteAll is read before each conflict dialog in
                // the multi-note loops, and OverwriteCount rises by one on every loop pass.
                OverwriteCount = 0;
                bOverwriteAll = false;

                // The destination picker is closed before any work starts, so the overwrite
                // dialogs, which are owned by this window, open without it.
                window.Close();

                logger.Debug("============ MoveNote Started ============");

                logger.Debug("noteid =====> " + noteid);
                logger.Debug("prjid =====> " + prjid);

                // iFolderType is only logged here; the direction of the move is decided by
                // CurFolderStatus below.
                if (iFolderType == (int)AppStatus.Person)
                {
                    logger.Debug("FolderType =====> Person");
                }
                else
                {
                    logger.Debug("FolderType =====> Shared");
                }

                logger.Debug("selectedNoteCount =====> " + selectedNoteCount);

                #region -- Person Folder to Shared Folder --
                // Personal to shared. For each note, the id is looked up in the target project.
                // SUCCESS means the note exists there and is a conflict to resolve, NO_CONTENTS
                // with error code "005" leads to a fresh upload, and anything else is reported as
                // a failure.
                if (CurFolderStatus == MainWindow.AppStatus.Person)
                {
                    // With several notes selected, noteid is ignored and the ids come from the
                    // list view selection. selectedNoteCount must not exceed SelectedItems.Count;
                    // otherwise the index throws, and the catch below ends the whole move and
                    // skips the list refresh.
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            // Reset for each note so that, when the server list has no entry with
                            // this id, the dialog receives the reset value rather than the
                            // previous note's server record.
                            InitNoteInfo(ref OverwriteNoteInfo);

                            NoteInfo noteinfo = (NoteInfo)notelistView.SelectedItems[i];
                            logger.Debug("noteinfo.Uid =====> " + noteinfo.Uid);

                            List<string> listnoteid = new List<string>();
                            listnoteid.Add(noteinfo.Uid);

                            // A one-element id list is sent for the target project. On SUCCESS the
                            // reply is read from sharedNoteInfoList; on failure strErrorCode and
                            // strStatusCode describe it.
                            nRet = getRequestNoteInfo(listnoteid, prjid, false);
                            if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                            {

                                // The loop does not break, so if several entries carry the same
                                // id, the last one is kept.
                                for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                {
                                    if (noteinfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                    {
                                        OverwriteNoteInfo = sharedNoteInfoList[j];
                                    }
                                }

                                // The conflict is resolved only when the note still has a local
                                // row. SelectedNoteInfo then holds the local version, which is
                                // passed to the dialog next to the server version.
                                result = db.SelectNoteInfo(ref SelectedNoteInfo, noteinfo.Uid);
                                if (result)
                                {
                                    // ShowDialog is modal, so the loop waits for the user before
                                    // moving to the next note. Once bOverwriteAll is true, the
                                    // dialog is skipped and MoveNoteOverwrite runs with a null
                                    // window for each remaining conflict.
                                    if (!bOverwriteAll)
                                    {
                                        NoteMoveOverwriteWindow nmow = new NoteMoveOverwriteWindow();
                                        nmow.SetData(selectedNoteCount, noteinfo.Uid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                        nmow.Owner = this;
                                        nmow.ShowDialog();
                                    }
                                    else
                                    {
                                        MoveNoteOverwrite(null, prjid, noteinfo.Uid);
                                    }
                                }
                            }
                            else if (nRet == (int)APIDefines.APIReturn.NO_CONTENTS)
                            {
                                // Only this error code leads to a fresh upload; any other code
                                // under NO_CONTENTS falls through to the failure branch further
                                // down.
                                if (strErrorCode.Equals("005"))
                                {
                                    result = db.SelectNoteInfo(ref SelectedNoteInfo, noteinfo.Uid);
                                    // SelectedFileInfo supplies the extension used to build the
                                    // main file's local path.
                                    db.SelectFileInfo(ref SelectedFileInfo, SelectedNoteInfo.NoteFile);
                                    if (result)
                                    {
                                        // The server record copies the local note with the project
                                        // switched to prjid. Its NoteFile and PreserveFile keep
                                        // the local file ids, which are also the names the files
                                        // are uploaded under.
                                        StructNoteInfo noteinfoData = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                        noteinfoData.NoteFile = SelectedNoteInfo.NoteFile;
                                        noteinfoData.NoteTitle = SelectedNoteInfo.NoteTitle;
                                        noteinfoData.Description = SelectedNoteInfo.Description;
                                        noteinfoData.NoteType = SelectedNoteInfo.NoteType;
                                        noteinfoData.Status = SelectedNoteInfo.Status;
                                        noteinfoData.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                        noteinfoData.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                        noteinfoData.PreserveFile = SelectedNoteInfo.PreserveFile;

                                        List<StructNoteInfo> listnoteinfo = new List<StructNoteInfo>();
                                        listnoteinfo.Add(noteinfoData);

                                        // Local files sit in strVinePath as file id plus
                                        // extension. For example, NoteFile "n1" with ContentType
                                        // ".docx" gives strVinePath\n1.docx.
                                        string strFullPath = Path.Combine(strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                                        bool bresult = false;

                                        // The upload is tried with "N" and, after any failure,
                                        // once more with "Y". bresult is true if either attempt
                                        // succeeded; on double failure, the codes reported are
                                        // those from the second attempt.
                                        nRet = getRequestUpload(noteinfoData.NoteFile, "N", strFullPath);
                                        if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                        {
                                            bresult = true;
                                        }
                                        else
                                        {
                                            nRet = getRequestUpload(noteinfoData.NoteFile, "Y", strFullPath);
                                            if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                            {
                                                bresult = true;
                                            }
                                            else
                                            {
                                                bresult = false;
                                            }
                                        }

                                        if (bresult)
                                        {
                                            // The PDF step runs only when the note names a
                                            // preserve file. If that file is missing from
                                            // strVinePath, the note is registered without it and
                                            // only the main file is deleted locally.
                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                            {
                                                strFullPath = Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + ".pdf");
                                                if (File.Exists(strFullPath))
                                                {
                                                    // The PDF upload starts with "Y", the reverse of the
                                                    // main file's order, and retries with "N" only when
                                                    // the error code is "015".
                                                    nRet = getRequestUpload(SelectedNoteInfo.PreserveFile, "Y", strFullPath);
                                                    if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                    {
                                                        // The note is registered in the target project only
                                                        // after its files are uploaded, and local cleanup
                                                        // waits until registration succeeds. A failure at
                                                        // any step therefore leaves the local note, its rows
                                                        // and its files in place.
                                                        nRet = getRequestNewNote(listnoteinfo, prjid);
                                                        if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                            {
                                                                DeleteFile(SelectedNoteInfo.NoteFile);
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                            {
                                                                DeleteFile(SelectedNoteInfo.PreserveFile);
                                                            }
                                                            // The note row and its sign row are both removed by
                                                            // id; these are the same pair the shared-to-personal
                                                            // path inserts.
                                                            db.DeleteNoteInfoNoteId(noteinfo.Uid);
                                                            db.DeleteSignInfo(noteinfo.Uid);
                                                            // The success message appears once, on the last
                                                            // pass. With three notes selected it shows only when
                                                            // i is 2, and only if that last note reached this
                                                            // point.
                                                            if (i == selectedNoteCount - 1)
                                                            {
                                                                DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Failures report the codes left by the most recent
                                                            // request through DrawPopupMsg. The loop then goes
                                                            // on to the next note.
                                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (strErrorCode.Equals("015"))
                                                        {
                                                            // Second PDF attempt with "N", made only for error
                                                            // code "015". Any other code, or a second failure,
                                                            // is reported and the note stays local.
                                                            nRet = getRequestUpload(SelectedNoteInfo.PreserveFile, "N", strFullPath);
                                                            if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                            {
                                                                nRet = getRequestNewNote(listnoteinfo, prjid);
                                                                if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                                    {
                                                                        DeleteFile(SelectedNoteInfo.NoteFile);
                                                                    }
                                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                                    {
                                                                        DeleteFile(SelectedNoteInfo.PreserveFile);
                                                                    }
                                                                    db.DeleteNoteInfoNoteId(noteinfo.Uid);
                                                                    db.DeleteSignInfo(noteinfo.Uid);
                                                                    if (i == selectedNoteCount - 1)
                                                                    {
                                                                        DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                                    DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                                logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                                DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The PDF is named but not on disk, so only the main
                                                    // file's upload is relied on before registering the
                                                    // note.
                                                    nRet = getRequestNewNote(listnoteinfo, prjid);
                                                    if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                        {
                                                            DeleteFile(SelectedNoteInfo.NoteFile);
                                                        }
                                                        db.DeleteNoteInfoNoteId(noteinfo.Uid);
                                                        db.DeleteSignInfo(noteinfo.Uid);
                                                        if (i == selectedNoteCount - 1)
                                                        {
                                                            DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The note has no preserve file, so registration
                                                // follows the main upload directly and only the main
                                                // file is deleted.
                                                nRet = getRequestNewNote(listnoteinfo, prjid);
                                                if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                    {
                                                        DeleteFile(SelectedNoteInfo.NoteFile);
                                                    }
                                                    db.DeleteNoteInfoNoteId(noteinfo.Uid);
                                                    db.DeleteSignInfo(noteinfo.Uid);
                                                    if (i == selectedNoteCount - 1)
                                                    {
                                                        DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                    }
                                                }
                                                else
                                                {
                                                    logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Both main-file upload attempts failed; nothing was
                                            // registered on the server or deleted locally.
                                            logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when NO_CONTENTS comes with an error code other than
                                    // "005".
                                    logger.Error("Copy note failed!! noteid =====> " + noteinfo.Uid);
                                    DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                }
                            }
                            else
                            {
                                // Any other return code from the lookup ends up here, and this
                                // note is skipped.
                                logger.Error("Copy note failed!! noteid =====> " + noteinfo.Uid);
                                DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                            }

                            // Incremented for every note whatever the outcome, so after a loop
                            // without exceptions it equals selectedNoteCount.
                            OverwriteCount++;
                        }
                    }
                    else
                    {
                        // Single note: the caller's noteid is used, and on a conflict the dialog
                        // is always shown because bOverwriteAll is not read in this branch.
                        logger.Debug("noteid =====> " + noteid);

                        InitNoteInfo(ref OverwriteNoteInfo);

                        List<string> listnoteid = new List<string>();
                        listnoteid.Add(noteid);

                        nRet = getRequestNoteInfo(listnoteid, prjid, false);
                        if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                        {
                            for (int i = 0; i < sharedNoteInfoList.Count; i++)
                            {
                                if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                                {
                                    OverwriteNoteInfo = sharedNoteInfoList[i];
                                }
                            }

                            // The dialog is shown only when a local row exists; with no local row,
                            // nothing is done for this note.
                            result = db.SelectNoteInfo(ref SelectedNoteInfo, noteid);
                            if (result)
                            {
                                NoteMoveOverwriteWindow nmow = new NoteMoveOverwriteWindow();
                                nmow.SetData(selectedNoteCount, noteid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                nmow.Owner = this;
                                nmow.ShowDialog();
                            }
                        }
                        else if (nRet == (int)APIDefines.APIReturn.NO_CONTENTS)
                        {
                            if (strErrorCode.Equals("005"))
                            {
                                result = db.SelectNoteInfo(ref SelectedNoteInfo, noteid);
                                db.SelectFileInfo(ref SelectedFileInfo, SelectedNoteInfo.NoteFile);
                                if (result)
                                {
                                    StructNoteInfo noteinfoData = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                    noteinfoData.NoteFile = SelectedNoteInfo.NoteFile;
                                    noteinfoData.NoteTitle = SelectedNoteInfo.NoteTitle;
                                    noteinfoData.Description = SelectedNoteInfo.Description;
                                    noteinfoData.NoteType = SelectedNoteInfo.NoteType;
                                    noteinfoData.Status = SelectedNoteInfo.Status;
                                    noteinfoData.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                    noteinfoData.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                    noteinfoData.PreserveFile = SelectedNoteInfo.PreserveFile;

                                    List<StructNoteInfo> listnoteinfo = new List<StructNoteInfo>();
                                    listnoteinfo.Add(noteinfoData);

                                    string strFullPath = Path.Combine(strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                                    bool bresult = false;

                                    // Same two-step upload as the multi-note path: "N" first, then
                                    // "Y" after any failure.
                                    nRet = getRequestUpload(noteinfoData.NoteFile, "N", strFullPath);
                                    if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                    {
                                        bresult = true;
                                    }
                                    else
                                    {
                                        nRet = getRequestUpload(noteinfoData.NoteFile, "Y", strFullPath);
                                        if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                        {
                                            bresult = true;
                                        }
                                        else
                                        {
                                            bresult = false;
                                        }
                                    }

                                    if (bresult)
                                    {
                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                        {
                                            strFullPath = Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + ".pdf");
                                            if (File.Exists(strFullPath))
                                            {
                                                nRet = getRequestUpload(SelectedNoteInfo.PreserveFile, "Y", strFullPath);
                                                if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                {
                                                    nRet = getRequestNewNote(listnoteinfo, prjid);
                                                    if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                        {
                                                            DeleteFile(SelectedNoteInfo.NoteFile);
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                        {
                                                            DeleteFile(SelectedNoteInfo.PreserveFile);
                                                        }
                                                        db.DeleteNoteInfoNoteId(noteid);
                                                        db.DeleteSignInfo(noteid);
                                                        // With one note, the success message needs no index
                                                        // check.
                                                        DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                    }
                                                }
                                                else
                                                {
                                                    if (strErrorCode.Equals("015"))
                                                    {
                                                        nRet = getRequestUpload(SelectedNoteInfo.PreserveFile, "N", strFullPath);
                                                        if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                        {
                                                            nRet = getRequestNewNote(listnoteinfo, prjid);
                                                            if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                                {
                                                                    DeleteFile(SelectedNoteInfo.NoteFile);
                                                                }
                                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                                {
                                                                    DeleteFile(SelectedNoteInfo.PreserveFile);
                                                                }
                                                                db.DeleteNoteInfoNoteId(noteid);
                                                                db.DeleteSignInfo(noteid);
                                                                DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                            }
                                                            else
                                                            {
                                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                                DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                        logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                nRet = getRequestNewNote(listnoteinfo, prjid);
                                                if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                    {
                                                        DeleteFile(SelectedNoteInfo.NoteFile);
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                    {
                                                        DeleteFile(SelectedNoteInfo.PreserveFile);
                                                    }
                                                    db.DeleteNoteInfoNoteId(noteid);
                                                    db.DeleteSignInfo(noteid);
                                                    DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            nRet = getRequestNewNote(listnoteinfo, prjid);
                                            if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                            {
                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                                {
                                                    DeleteFile(SelectedNoteInfo.NoteFile);
                                                }
                                                db.DeleteNoteInfoNoteId(noteid);
                                                db.DeleteSignInfo(noteid);
                                                DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                            }
                                            else
                                            {
                                                logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                        logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                    }
                                }
                            }
                            else
                            {
                                logger.Error("Copy note failed!! noteid =====> " + noteid);
                                DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                            }
                        }
                        else
                        {
                            logger.Error("Copy note failed!! noteid =====> " + noteid);
                            DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                        }
                    }

                    // The view is emptied and the personal folder of the current project is
                    // reloaded so that moved notes disappear. This step is skipped if an exception
                    // ends the move.
                    ClearNoteListView();
                    ClearNoteDetailInfo();

                    GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Person);
                }
                #endregion
                #region -- Shared Folder to Person Folder --
                else
                {
                    // Shared to personal. The local database is checked first. A note already
                    // stored locally is a conflict and goes to the overwrite path; otherwise the
                    // server copy is downloaded and stored.
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            NoteInfo noteinfo = (NoteInfo)notelistView.SelectedItems[i];
                            logger.Debug("noteinfo.Uid =====> " + noteinfo.Uid);

                            InitNoteInfo(ref OverwriteNoteInfo);

                            // On success, SelectedNoteInfo holds the local version that the
                            // conflict dialog compares with the server entry.
                            result = db.SelectNoteInfo(ref SelectedNoteInfo, noteinfo.Uid);
                            if (result)
                            {
                                logger.Debug("noteid =====> " + noteinfo.Uid);

                                List<string> listnoteid = new List<string>();
                                listnoteid.Add(noteinfo.Uid);

                                // Here the lookup result decides nothing beyond supplying
                                // OverwriteNoteInfo; if it fails, the conflict is not resolved and
                                // the loop moves on.
                                nRet = getRequestNoteInfo(listnoteid, prjid, false);
                                if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                {
                                    for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                    {
                                        if (noteinfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                        {
                                            OverwriteNoteInfo = sharedNoteInfoList[j];
                                        }
                                    }

                                    if (!bOverwriteAll)
                                    {
                                        NoteMoveOverwriteWindow nmow = new NoteMoveOverwriteWindow();
                                        nmow.SetData(selectedNoteCount, noteinfo.Uid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                        nmow.Owner = this;
                                        nmow.ShowDialog();
                                    }
                                    else
                                    {
                                        MoveNoteOverwrite(null, prjid, noteinfo.Uid);
                                    }
                                }
                            }
                            else
                            {
                                logger.Debug("noteid =====> " + noteinfo.Uid);

                                List<string> listnoteid = new List<string>();
                                listnoteid.Add(noteinfo.Uid);

                                // No local row: the server entry is fetched so that its fields can
                                // build the local record.
                                nRet = getRequestNoteInfo(listnoteid, prjid, false);
                                if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                {
                                    for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                    {
                                        if (noteinfo.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                        {
                                            // SelectedNoteInfo is replaced by the matching server
                                            // entry, which then supplies every field of the local
                                            // record, with PrjId set to prjid.
                                            SelectedNoteInfo = sharedNoteInfoList[j];
                                        }
                                    }

                                    StructNoteInfo noteinfoData = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                    noteinfoData.NoteFile = SelectedNoteInfo.NoteFile;
                                    noteinfoData.NoteTitle = SelectedNoteInfo.NoteTitle;
                                    noteinfoData.Description = SelectedNoteInfo.Description;
                                    noteinfoData.NoteType = SelectedNoteInfo.NoteType;
                                    noteinfoData.Status = SelectedNoteInfo.Status;
                                    noteinfoData.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                    noteinfoData.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                    noteinfoData.PreserveFile = SelectedNoteInfo.PreserveFile;

                                    // The extension of the original file name becomes the local
                                    // extension; for example, "report.hwp" gives ".hwp".
                                    // Path.GetExtension returns an empty string when the name has
                                    // no extension.
                                    string contentType = System.IO.Path.GetExtension(SelectedNoteInfo.OrgFileName);

                                    // result is passed by ref and set by the download. Both nRet
                                    // SUCCESS and result true are needed before anything is
                                    // written, and result is then reused for the insert outcome.
                                    nRet = getRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, strDownloadPath ,contentType, ref result);
                                    if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                    {
                                        if (result)
                                        {
                                            // The note row is written before any file row or copy.
                                            // If the insert fails, nothing else is stored and the
                                            // server note stays.
                                            result = db.InsertNoteInfo(noteinfoData);
                                            if (result)
                                            {
                                                // A sign row is created for the new local note,
                                                // matching the pair that the personal-to-shared path
                                                // deletes.
                                                StructSignInfo signinfo = new StructSignInfo(noteinfoData.NoteId);
                                                db.InsertSignInfo(signinfo);

                                                StructFileInfo fileinfo = new StructFileInfo(noteinfoData.NoteFile, noteinfoData.PrjId);
                                                fileinfo.ContentType = contentType;
                                                fileinfo.Name = noteinfoData.NoteTitle + contentType;
                                                fileinfo.Path = strVinePath;
                                                // The size is read from the downloaded copy in
                                                // strDownloadPath before FileCopy places the same
                                                // file, under the same id and extension, into
                                                // strVinePath, the path recorded in the row.
                                                fileinfo.FileSize = GetFileSize(System.IO.Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + contentType));

                                                db.InsertFileInfo(fileinfo);

                                                FileCopy(System.IO.Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + contentType), System.IO.Path.Combine(strVinePath, noteinfoData.NoteFile + contentType));

                                                // Stays true when the note has no PDF, so only a
                                                // named PDF that fails to download blocks the server
                                                // delete below.
                                                bool bPreserveOk = true;
                                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                {
                                                    logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                                    // From here on, contentType means the PDF extension
                                                    // for the rest of this note's steps.
                                                    contentType = ".pdf";

                                                    // A failed PDF download keeps the shared note, and
                                                    // the main file and note record stay local.
                                                    nRet = getRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, strDownloadPath, contentType, ref result);
                                                    bPreserveOk = (nRet == (int)APIDefines.APIReturn.SUCCESS && result);
                                                    if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                    {
                                                        if (result)
                                                        {
                                                            // The PDF row uses prjid, and its name is the note
                                                            // title plus ".pdf"; for example, title "Minutes"
                                                            // gives "Minutes.pdf".
                                                            StructFileInfo fileinfo2 = new StructFileInfo(SelectedNoteInfo.PreserveFile, prjid);
                                                            fileinfo2.ContentType = ".pdf";
                                                            fileinfo2.Name = SelectedNoteInfo.NoteTitle + fileinfo2.ContentType;
                                                            fileinfo2.Path = strVinePath;
                                                            fileinfo2.FileSize = GetFileSize(System.IO.Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + contentType));

                                                            db.InsertFileInfo(fileinfo2);

                                                            FileCopy(System.IO.Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + contentType), System.IO.Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + contentType));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The PDF download failure is reported, and
                                                        // bPreserveOk is already false, so the server delete
                                                        // below is skipped.
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                    }
                                                }

                                                if (bPreserveOk)
                                                {
                                                    // Deleting the note from the shared project is the
                                                    // last step and happens only after local storage,
                                                    // which makes this a move rather than a copy.
                                                    nRet = getRequestDeleteNote(listnoteid);
                                                    if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                    {
                                                        if (i == selectedNoteCount - 1)
                                                        {
                                                            // The download folder is emptied once, when the last
                                                            // note succeeds, so earlier notes' downloads stay
                                                            // there until then.
                                                            DeleteFilesInDirectory(strDownloadPath);
                                                            DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The main file's download failed, so no local record was
                                        // written and the server note stays.
                                        DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                    }
                                }
                                else
                                {
                                    // The server lookup failed, so nothing was downloaded or
                                    // stored for this note.
                                    DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                }
                            }

                            OverwriteCount++;
                        }
                    }
                    else
                    {
                        // Single note: the same checks run with noteid, and an existing local note
                        // always goes to the dialog because bOverwriteAll is not read here.
                        InitNoteInfo(ref OverwriteNoteInfo);

                        result = db.SelectNoteInfo(ref SelectedNoteInfo, noteid);
                        if (result)
                        {
                            List<string> listnoteid = new List<string>();
                            listnoteid.Add(noteid);

                            nRet = getRequestNoteInfo(listnoteid, prjid, false);
                            if (nRet == (int)APIDefines.APIReturn.SUCCESS)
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
                        else
                        {
                            logger.Debug("noteid =====> " + noteid);

                            List<string> listnoteid = new List<string>();
                            listnoteid.Add(noteid);

                            nRet = getRequestNoteInfo(listnoteid, prjid, false);
                            // No local copy exists, so the server entry is fetched to build one.
                            if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                            {
                                for (int i = 0; i < sharedNoteInfoList.Count; i++)
                                {
                                    if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                                    {
                                        SelectedNoteInfo = sharedNoteInfoList[i];
                                    }
                                }

                                StructNoteInfo noteinfoData = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                noteinfoData.NoteFile = SelectedNoteInfo.NoteFile;
                                noteinfoData.NoteTitle = SelectedNoteInfo.NoteTitle;
                                noteinfoData.Description = SelectedNoteInfo.Description;
                                noteinfoData.NoteType = SelectedNoteInfo.NoteType;
                                noteinfoData.Status = SelectedNoteInfo.Status;
                                noteinfoData.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                noteinfoData.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                noteinfoData.PreserveFile = SelectedNoteInfo.PreserveFile;

                                string contentType = System.IO.Path.GetExtension(SelectedNoteInfo.OrgFileName);

                                nRet = getRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, strDownloadPath, contentType, ref result);
                                if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                {
                                    if (result)
                                    {
                                        // As in the loop, the note row comes first, then its sign
                                        // row and file row, then the copy into strVinePath.
                                        result = db.InsertNoteInfo(noteinfoData);
                                        if (result)
                                        {
                                            StructSignInfo signinfo = new StructSignInfo(noteinfoData.NoteId);
                                            db.InsertSignInfo(signinfo);

                                            StructFileInfo fileinfo = new StructFileInfo(noteinfoData.NoteFile, noteinfoData.PrjId);
                                            fileinfo.ContentType = contentType;
                                            fileinfo.Name = noteinfoData.NoteTitle + contentType;
                                            fileinfo.Path = strVinePath;
                                            fileinfo.FileSize = GetFileSize(System.IO.Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + contentType));

                                            db.InsertFileInfo(fileinfo);

                                            FileCopy(System.IO.Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + contentType), System.IO.Path.Combine(strVinePath, noteinfoData.NoteFile + contentType));

                                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                            {
                                                logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                                contentType = ".pdf";

                                                // The PDF is downloaded and recorded only when both
                                                // the return code and result report success.
                                                nRet = getRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, strDownloadPath, contentType, ref result);
                                                if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                                {
                                                    if (result)
                                                    {
                                                        StructFileInfo fileinfo2 = new StructFileInfo(SelectedNoteInfo.PreserveFile, prjid);
                                                        fileinfo2.ContentType = ".pdf";
                                                        fileinfo2.Name = SelectedNoteInfo.NoteTitle + fileinfo2.ContentType;
                                                        fileinfo2.Path = strVinePath;
                                                        fileinfo2.FileSize = GetFileSize(System.IO.Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + contentType));

                                                        db.InsertFileInfo(fileinfo2);

                                                        FileCopy(System.IO.Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + contentType), System.IO.Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + contentType));
                                                    }
                                                }
                                                else
                                                {
                                                    DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                                }
                                            }

                                            // In the single-note path, the server note is deleted
                                            // once the main file is stored, whatever the PDF
                                            // download returned; a failed PDF download is reported
                                            // but does not stop the delete.
                                            nRet = getRequestDeleteNote(listnoteid);
                                            if (nRet == (int)APIDefines.APIReturn.SUCCESS)
                                            {
                                                // With one note, the download folder is emptied
                                                // right after the server delete succeeds.
                                                DeleteFilesInDirectory(strDownloadPath);
                                                DrawResultMsgWindow("노트 이동 완료", "노트가 정상적으로 이동되었습니다.");
                                            }
                                            else
                                            {
                                                DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                                }
                            }
                            else
                            {
                                DrawPopupMsg(strErrorCode, strStatusCode, nRet);
                            }
                        }
                    }

                    // Reloads the shared folder of the current project so that the moved notes
                    // drop out of view.
                    ClearNoteListView();
                    ClearNoteDetailInfo();

                    GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception ends the move where it stands. Earlier notes stay moved, later
                // ones are not tried, and the list refresh is skipped; only the log records the
                // exception.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }
    }
}
