/*
 * Copies one or several selected notes into the project prjid, by one of two routes chosen by
 * CurFolderStatus. From the account view, each note is first looked up on the server in prjid. If
 * that lookup succeeds and the note is also in the local database, an overwrite dialog or
 * CopyNoteOverwrite handles it. If the lookup fails with error code "005", the local note file and
 * any preserve PDF are uploaded and the note is registered with getRequestNewNote. From any other
 * view, a note already in the local database goes to the same overwrite step, while a missing one
 * is downloaded into strDownloadPath, inserted into the local database with its sign and file
 * rows, and copied into strVinePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        //노트 복사 -> 프로젝트 선택 시 복사될 수 있도록 설정(노트를 선택하였을 때 프로젝트 트리가 선택되지 않은 상태가 되며 이때 바로 복사하려고 하면 복사되지 않는 문제 수정)
        public void CopyNote(NoteCopyWindow window, String prjid, String noteid, int iFolderType)
        {
            // Everything runs inside one try block. An exception while handling any note, such as
            // an index past the end of notelistView.SelectedItems or a failed cast, is only logged
            // at the bottom and ends the whole call. Notes after it in a multi-selection are then
            // not processed, and no completion message is shown.
            try
            {
                // blnResult holds the latest local database or download result, and nResult the
                // latest request result as an int. Both are overwritten by each call, so every
                // check must come straight after the call it belongs to.
                bool blnResult = false;
                int nResult = 0;

                // Per-call state. OverwriteCount goes up once for each note a multi-selection loop
                // visits, and bOverwriteAll starts false. The first note that needs overwriting in
                // a loop therefore always opens the dialog, and later notes skip it only if
                // bOverwriteAll becomes true during the loop.
                OverwriteCount = 0;
                bOverwriteAll = false;

                // The selection window is closed before any request is made and is not used again
                // in this method. The overwrite dialogs opened below use this main window as their
                // owner.
                window.Close();

                logger.Debug("============ CopyNote Started ============");
                logger.Debug("noteid =====> " + noteid);
                logger.Debug("prjid =====> " + prjid);
                // iFolderType is used only for this log line, and any value other than
                // NoteFolderType.Person is logged as Shared.
                if (iFolderType == (int)NoteFolderType.Person)
                {
                    logger.Debug("FolderType =====> Person");
                }
                else
                {
                    logger.Debug("FolderType =====> Shared");
                }
                logger.Debug("selectedNoteCount =====> " + selectedNoteCount);

                // AppStatus.Account selects the upload route. Every other CurFolderStatus value
                // falls to the download route in the final else.
                if (CurFolderStatus == AppStatus.Account)
                {
                    // More than one selected note walks notelistView.SelectedItems by index. A
                    // count of one, zero or less uses the noteid argument instead.
                    // selectedNoteCount must not exceed the number of selected items, or the
                    // indexer throws and the catch below ends the call.
                    if (selectedNoteCount > 1) // 다중 선택
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            // Runs before this note's lookup, which may replace the value. If no
                            // server entry matches, the dialog receives what InitNoteInfo left
                            // rather than the previous note's match.
                            InitNoteInfo(ref OverwriteNoteInfo);

                            // Each selected item is cast to NoteInfo, and its Uid, not the noteid
                            // argument, drives every lookup for this iteration.
                            NoteInfo note = (NoteInfo)notelistView.SelectedItems[i];
                            logger.Debug("noteinfo.Uid =====> " + note.Uid);

                            String strNoteId = note.Uid;
                            List<String> listNoteId = new List<String>();
                            listNoteId.Add(strNoteId);

                            // The server is asked about one note at a time with a one-element id
                            // list. Success leads to the overwrite step, a Fail carrying error
                            // code "005" to a fresh upload, and any other result to the error
                            // popup at the end of this if chain.
                            nResult = getRequestNoteInfo(listNoteId, prjid, false);

                            if (nResult == (int)ApiResult.Success)
                            {
                                // The whole list is scanned without breaking, so if several
                                // entries share this note's id, the last one wins.
                                for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                {
                                    if (note.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                    {
                                        OverwriteNoteInfo = sharedNoteInfoList[j];
                                    }
                                }

                                // The overwrite step needs both the server entry and the local
                                // row. If the local database has no row for this note, nothing
                                // further happens for it and no message is shown.
                                blnResult = db.SelectNoteInfo(ref SelectedNoteInfo, note.Uid);
                                if (blnResult)
                                {
                                    // ShowDialog blocks until the overwrite window closes, so
                                    // notes are handled strictly one after another. Anything the
                                    // window changes in MainWindow's shared fields, such as
                                    // bOverwriteAll, is seen by the next iteration.
                                    if (!bOverwriteAll)
                                    {
                                        NoteCopyOverwriteWindow overwritewindow = new NoteCopyOverwriteWindow();
                                        overwritewindow.SetData(selectedNoteCount, note.Uid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                        overwritewindow.Owner = this;
                                        overwritewindow.ShowDialog();
                                    }
                                    else
                                    {
                                        // With bOverwriteAll set, the overwrite runs directly with
                                        // a null first argument and no dialog.
                                        CopyNoteOverwrite(null, prjid, note.Uid);
                                    }
                                }
                            }
                            else if (nResult == (int)ApiResult.Fail)
                            {
                                // Only error code "005" starts the upload route. A Fail with any
                                // other code has no else here, so that note is skipped without a
                                // message.
                                if (strErrorCode.Equals("005"))
                                {
                                    blnResult = db.SelectNoteInfo(ref SelectedNoteInfo, note.Uid);
                                    // SelectedFileInfo supplies ContentType, which is appended to
                                    // NoteFile below to locate the note's file in strVinePath.
                                    db.SelectFileInfo(ref SelectedFileInfo, SelectedNoteInfo.NoteFile);

                                    if (blnResult)
                                    {
                                        // Builds the server record from the local note but with
                                        // prjid as its project, so the copy belongs to the target
                                        // project. Any field added to StructNoteInfo must also be
                                        // copied here and in the three other places this method
                                        // builds a record.
                                        StructNoteInfo SelectedNoteInfoweb = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                        SelectedNoteInfoweb.NoteFile = SelectedNoteInfo.NoteFile;
                                        SelectedNoteInfoweb.NoteTitle = SelectedNoteInfo.NoteTitle;
                                        SelectedNoteInfoweb.Description = SelectedNoteInfo.Description;
                                        SelectedNoteInfoweb.NoteType = SelectedNoteInfo.NoteType;
                                        SelectedNoteInfoweb.Status = SelectedNoteInfo.Status;
                                        SelectedNoteInfoweb.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                        SelectedNoteInfoweb.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                        SelectedNoteInfoweb.PreserveFile = SelectedNoteInfo.PreserveFile;

                                        List<StructNoteInfo> Notelist = new List<StructNoteInfo>(); //서버에 업로드 할 노트 리스트
                                        Notelist.Add(SelectedNoteInfoweb);

                                        // Example: with NoteFile "A1" and ContentType ".docx", the
                                        // file read is strVinePath\A1.docx. ContentType must
                                        // therefore hold the extension with its leading dot, as
                                        // the download route below stores it.
                                        String localfile = Path.Combine(strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);

                                        bool bresult = false;

                                        // The main file is tried first with flag "N" and, after
                                        // any failure, once more with "Y". bresult records whether
                                        // either attempt succeeded, and nResult keeps the code of
                                        // the last attempt.
                                        nResult = getRequestUpload(SelectedNoteInfoweb.NoteFile, "N", localfile);
                                        if (nResult == (int)ApiResult.Success)
                                        {
                                            bresult = true;
                                        }
                                        else
                                        {
                                            nResult = getRequestUpload(SelectedNoteInfoweb.NoteFile, "Y", localfile);
                                            if (nResult == (int)ApiResult.Success)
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
                                            // A null or blank PreserveFile means no preserve PDF
                                            // belongs to this note, so the else branch only
                                            // registers the note.
                                            if (!String.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                            {
                                                // Example: PreserveFile "P9" reads
                                                // strVinePath\P9.pdf. If that file is not on disk,
                                                // the note is still registered, without the PDF.
                                                localfile = Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + ".pdf");
                                                if (File.Exists(localfile))
                                                {
                                                    // The PDF is tried in the opposite order to the main
                                                    // file: "Y" first, then "N" only when the failure
                                                    // carries error code "015". Any other failure shows
                                                    // a popup, and the note is not registered.
                                                    nResult = getRequestUpload(SelectedNoteInfo.PreserveFile, "Y", localfile);
                                                    if (nResult == (int)ApiResult.Success)
                                                    {
                                                        // getRequestNewNote is reached only after every
                                                        // needed file upload has succeeded. A failed upload
                                                        // means it is never called for this note.
                                                        nResult = getRequestNewNote(Notelist, prjid);

                                                        if (nResult == (int)ApiResult.Success)
                                                        {
                                                            // In a batch, the completion message appears only
                                                            // when the last selected note is registered. Earlier
                                                            // failures have already shown their own popups, and
                                                            // a failure on the last note means no completion
                                                            // message at all.
                                                            if (i == selectedNoteCount - 1)
                                                            {
                                                                DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                            // DrawPopupMsg receives the error and status codes
                                                            // left by the most recent request, together with its
                                                            // nResult.
                                                            DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                        }
                                                    }
                                                    else if (strErrorCode.Equals("015"))
                                                    {
                                                        // Error "015" on the "Y" upload: retry the PDF with
                                                        // "N", then register the note exactly as in the
                                                        // first attempt.
                                                        nResult = getRequestUpload(SelectedNoteInfo.PreserveFile, "N", localfile);
                                                        if (nResult == (int)ApiResult.Success)
                                                        {
                                                            nResult = getRequestNewNote(Notelist, prjid);

                                                            if (nResult == (int)ApiResult.Success)
                                                            {
                                                                if (i == selectedNoteCount - 1)
                                                                {
                                                                    DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                                DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                        logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                    }
                                                }
                                                else
                                                {
                                                    // The preserve file is named but missing locally, so
                                                    // only the note record is registered.
                                                    nResult = getRequestNewNote(Notelist, prjid);

                                                    if (nResult == (int)ApiResult.Success)
                                                    {
                                                        if (i == selectedNoteCount - 1)
                                                        {
                                                            DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // No preserve file: register the note right after
                                                // the main file upload.
                                                nResult = getRequestNewNote(Notelist, prjid);

                                                if (nResult == (int)ApiResult.Success)
                                                {
                                                    if (i == selectedNoteCount - 1)
                                                    {
                                                        DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                    }
                                                }
                                                else
                                                {
                                                    logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Both upload attempts failed. The popup shows the
                                            // codes from the second, "Y", attempt.
                                            logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                        }
                                    }
                                }
                                else
                                {
                                    // The server reported "005", but the local database has no row
                                    // to upload from. The popup reuses the codes from the failed
                                    // server lookup.
                                    logger.Error("Copy note failed!! noteid =====> " + note.Uid);
                                    DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                }
                            }
                            else
                            {
                                // Reached for any server result that is neither Success nor Fail.
                                logger.Error("Copy note failed!! noteid =====> " + note.Uid);
                                DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                            }

                            // Counted for every visited note, whether it was overwritten,
                            // uploaded, skipped or failed.
                            OverwriteCount++;
                        }
                    }
                    else // 단일 선택
                    {
                        logger.Debug("noteid =====> " + noteid);

                        // Single selection: same flow as the loop, keyed by the noteid argument
                        // and without a completion check on a loop index.
                        InitNoteInfo(ref OverwriteNoteInfo);

                        List<String> listNoteId = new List<String>();
                        listNoteId.Add(noteid);

                        // One-element id list built from noteid. The results are read the same way
                        // as in the loop above.
                        nResult = getRequestNoteInfo(listNoteId, prjid, false);

                        if (nResult == (int)ApiResult.Success)
                        {
                            // As in the loop, the last matching entry wins. With no match,
                            // OverwriteNoteInfo keeps the value from InitNoteInfo.
                            for (int j = 0; j < sharedNoteInfoList.Count; j++)
                            {
                                if (noteid.Equals(sharedNoteInfoList[j].NoteId))
                                {
                                    OverwriteNoteInfo = sharedNoteInfoList[j];
                                }
                            }

                            // No local row means nothing is done and no message is shown, just as
                            // in the loop.
                            blnResult = db.SelectNoteInfo(ref SelectedNoteInfo, noteid);
                            if (blnResult)
                            {
                                // bOverwriteAll is not checked here, so a single note found both
                                // on the server and locally always opens the overwrite dialog.
                                NoteCopyOverwriteWindow overwritewindow = new NoteCopyOverwriteWindow();
                                overwritewindow.SetData(selectedNoteCount, noteid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                overwritewindow.Owner = this;
                                overwritewindow.ShowDialog();
                            }
                        }
                        else if (nResult == (int)ApiResult.Fail)
                        {
                            // Only "005" starts the upload. Other Fail codes have no else branch
                            // and are not reported.
                            if (strErrorCode.Equals("005"))
                            {
                                blnResult = db.SelectNoteInfo(ref SelectedNoteInfo, noteid);
                                db.SelectFileInfo(ref SelectedFileInfo, SelectedNoteInfo.NoteFile);

                                if (blnResult)
                                {
                                    // Same server record as in the loop: the local note's fields
                                    // with prjid as the project.
                                    StructNoteInfo SelectedNoteInfoweb = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                                    SelectedNoteInfoweb.NoteFile = SelectedNoteInfo.NoteFile;
                                    SelectedNoteInfoweb.NoteTitle = SelectedNoteInfo.NoteTitle;
                                    SelectedNoteInfoweb.Description = SelectedNoteInfo.Description;
                                    SelectedNoteInfoweb.NoteType = SelectedNoteInfo.NoteType;
                                    SelectedNoteInfoweb.Status = SelectedNoteInfo.Status;
                                    SelectedNoteInfoweb.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                    SelectedNoteInfoweb.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                    SelectedNoteInfoweb.PreserveFile = SelectedNoteInfo.PreserveFile;

                                    List<StructNoteInfo> Notelist = new List<StructNoteInfo>(); //서버에 업로드 할 노트 리스트
                                    Notelist.Add(SelectedNoteInfoweb);

                                    // Located from NoteFile plus the ContentType extension stored
                                    // in the file row.
                                    String localfile = Path.Combine(strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);

                                    bool bresult = false;

                                    // "N" first, then "Y" on any failure. The second attempt's
                                    // nResult is what a popup would show.
                                    nResult = getRequestUpload(SelectedNoteInfoweb.NoteFile, "N", localfile);
                                    if (nResult == (int)ApiResult.Success)
                                    {
                                        bresult = true;
                                    }
                                    else
                                    {
                                        nResult = getRequestUpload(SelectedNoteInfoweb.NoteFile, "Y", localfile);
                                        if (nResult == (int)ApiResult.Success)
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
                                        // The PDF path is built before the blank check, and it is
                                        // only used when PreserveFile is not blank.
                                        localfile = Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + ".pdf");
                                        if (!String.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                        {
                                            if (File.Exists(localfile))
                                            {
                                                // "Y" first. Only error "015" earns a retry with
                                                // "N", and every other failure ends with a popup and
                                                // no registration.
                                                nResult = getRequestUpload(SelectedNoteInfo.PreserveFile, "Y", localfile);
                                                if (nResult == (int)ApiResult.Success)
                                                {
                                                    nResult = getRequestNewNote(Notelist, prjid);

                                                    if (nResult == (int)ApiResult.Success)
                                                    {
                                                        // A single note shows the completion message as soon
                                                        // as registration succeeds.
                                                        DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                    }
                                                }
                                                else if (strErrorCode.Equals("015"))
                                                {
                                                    nResult = getRequestUpload(SelectedNoteInfo.PreserveFile, "N", localfile);
                                                    if (nResult == (int)ApiResult.Success)
                                                    {
                                                        nResult = getRequestNewNote(Notelist, prjid);

                                                        if (nResult == (int)ApiResult.Success)
                                                        {
                                                            DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                        }
                                                        else
                                                        {
                                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                            DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                        logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                    }
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                    logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                }
                                            }
                                            else
                                            {
                                                // The preserve file is named but absent from
                                                // strVinePath, so only the record is registered.
                                                nResult = getRequestNewNote(Notelist, prjid);

                                                if (nResult == (int)ApiResult.Success)
                                                {
                                                    DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No preserve file: register right after the main
                                            // upload.
                                            nResult = getRequestNewNote(Notelist, prjid);

                                            if (nResult == (int)ApiResult.Success)
                                            {
                                                DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                            }
                                            else
                                            {
                                                logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Both attempts on the main file failed, and the popup
                                        // carries the second attempt's codes.
                                        logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                        logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                    }
                                }
                            }
                            else
                            {
                                // "005" from the server, but no local row to upload.
                                logger.Error("Copy note failed!! noteid =====> " + noteid);
                                DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                            }
                        }
                        else
                        {
                            // Any server result other than Success or Fail.
                            logger.Error("Copy note failed!! noteid =====> " + noteid);
                            DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                        }
                    }
                }
                else // 공유된 프로젝트
                {
                    // 다중 선택
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            // Shared view, multi-selection: each selected item is cast to NoteInfo
                            // and handled by its Uid.
                            NoteInfo note = (NoteInfo)notelistView.SelectedItems[i];
                            logger.Debug("noteinfo.Uid =====> " + note.Uid);

                            // Reset before this note's lookup, so an unmatched lookup does not
                            // reuse the previous note's server entry.
                            InitNoteInfo(ref OverwriteNoteInfo);

                            // This route checks the local database first. A note already there
                            // goes to the overwrite step, and one that is not is downloaded and
                            // inserted.
                            blnResult = db.SelectNoteInfo(ref SelectedNoteInfo, note.Uid);
                            if (blnResult)
                            {
                                logger.Debug("noteid =====> " + note.Uid);

                                // Webhard를 통해 노트 Information 복사
                                List<String> listNoteId = new List<String>();
                                listNoteId.Add(note.Uid);

                                // If this lookup fails for a note that exists locally, there is no
                                // else, so the loop moves on without a message.
                                nResult = getRequestNoteInfo(listNoteId, prjid, false);

                                if (nResult == (int)ApiResult.Success)
                                {
                                    for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                    {
                                        if (note.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                        {
                                            OverwriteNoteInfo = sharedNoteInfoList[j];
                                        }
                                    }

                                    // Same dialog-or-direct choice as in the account loop, driven
                                    // by bOverwriteAll.
                                    if (!bOverwriteAll)
                                    {
                                        NoteCopyOverwriteWindow overwritewindow = new NoteCopyOverwriteWindow();
                                        overwritewindow.SetData(selectedNoteCount, note.Uid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                        overwritewindow.Owner = this;
                                        overwritewindow.ShowDialog();
                                    }
                                    else
                                    {
                                        CopyNoteOverwrite(null, prjid, note.Uid);
                                    }
                                }
                            }
                            else
                            {
                                logger.Debug("noteid =====> " + note.Uid);

                                // Webhard를 통해 노트 Information 복사
                                List<String> listNoteId = new List<String>();
                                listNoteId.Add(note.Uid);

                                // The note is missing locally, so its server entry is fetched to
                                // build the local copy.
                                nResult = getRequestNoteInfo(listNoteId, prjid, false);

                                if (nResult == (int)ApiResult.Success)
                                {
                                    // The matching server entry replaces SelectedNoteInfo itself,
                                    // so every field below comes from the server. If nothing
                                    // matches, SelectedNoteInfo keeps whatever the failed local
                                    // lookup left in it.
                                    for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                    {
                                        if (note.Uid.Equals(sharedNoteInfoList[j].NoteId))
                                        {
                                            SelectedNoteInfo = sharedNoteInfoList[j];
                                        }
                                    }

                                    // The new local record keeps the server note id but takes
                                    // prjid as its project.
                                    StructNoteInfo NoteInfo = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);

                                    NoteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                                    NoteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                                    NoteInfo.Description = SelectedNoteInfo.Description;
                                    NoteInfo.NoteType = SelectedNoteInfo.NoteType;
                                    NoteInfo.Status = SelectedNoteInfo.Status;
                                    NoteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                    NoteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                    NoteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;

                                    // Example: OrgFileName "plan.docx" gives ".docx". GetFileSize
                                    // and FileCopy below then expect the download at
                                    // strDownloadPath\<NoteFile>.docx, and the file row stores
                                    // ".docx" as ContentType.
                                    String fileext = Path.GetExtension(SelectedNoteInfo.OrgFileName);
                                    // The request outcome comes back in nResult, and a second flag
                                    // comes back through blnResult. Both must succeed before
                                    // anything is written locally.
                                    nResult = getRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, strDownloadPath, fileext, ref blnResult);

                                    if (nResult == (int)ApiResult.Success)
                                    {
                                        // A download reported as Success but with blnResult false
                                        // leaves the note uncopied, with no message.
                                        if (blnResult)
                                        {
                                            // The note row is inserted first. The sign row, file
                                            // row and file copy follow only if that insert
                                            // succeeded, and their own results are not checked.
                                            blnResult = db.InsertNoteInfo(NoteInfo);

                                            if (blnResult)
                                            {
                                                // A sign row keyed by the note id is created
                                                // alongside every inserted note.
                                                StructSignInfo SignInfo = new StructSignInfo(NoteInfo.NoteId);
                                                db.InsertSignInfo(SignInfo);

                                                // The file row uses NoteFile as its id under prjid.
                                                // It records strVinePath as the location and the
                                                // size of the downloaded copy, so it must be built
                                                // before the download folder is cleared.
                                                StructFileInfo Fi = new StructFileInfo(NoteInfo.NoteFile, NoteInfo.PrjId);
                                                Fi.ContentType = fileext;
                                                Fi.Name = NoteInfo.NoteTitle + fileext;
                                                Fi.Path = strVinePath;
                                                Fi.FileSize = GetFileSize(Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + fileext));
                                                db.InsertFileInfo(Fi);

                                                // Copied, not moved, into strVinePath under the same
                                                // name. The download folder is emptied a few lines
                                                // later.
                                                FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + fileext), Path.Combine(strVinePath, NoteInfo.NoteFile + fileext));

                                                if (!String.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                                {
                                                    logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                                    // fileext is reused for the preserve PDF, so the
                                                    // main file's extension is no longer available after
                                                    // this line.
                                                    fileext = ".pdf";

                                                    // The PDF is downloaded into the same
                                                    // strDownloadPath, with the same result checks as
                                                    // the main file.
                                                    nResult = getRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, strDownloadPath, fileext, ref blnResult);

                                                    if (nResult == (int)ApiResult.Success)
                                                    {
                                                        if (blnResult)
                                                        {
                                                            // The PDF gets its own file row, with PreserveFile
                                                            // as id. The note row inserted above already names
                                                            // it.
                                                            StructFileInfo SelectedFileInfoweb = new StructFileInfo(SelectedNoteInfo.PreserveFile, prjid);
                                                            SelectedFileInfoweb.ContentType = ".pdf";
                                                            SelectedFileInfoweb.Name = SelectedNoteInfo.NoteTitle + SelectedFileInfoweb.ContentType;
                                                            SelectedFileInfoweb.Path = strVinePath;
                                                            SelectedFileInfoweb.FileSize = GetFileSize(Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + fileext));
                                                            db.InsertFileInfo(SelectedFileInfoweb);

                                                            FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + fileext), Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + fileext));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A failed PDF download shows a popup but leaves the
                                                        // note, its rows and the copied main file in place.
                                                        // The completion message can still follow for the
                                                        // last note.
                                                        DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                    }
                                                }

                                                // Runs on strDownloadPath after both copies into
                                                // strVinePath, so any copy must happen before this
                                                // call.
                                                DeleteFilesInDirectory(strDownloadPath);

                                                // Only the last selected note triggers the
                                                // completion message, as in the account loop.
                                                if (i == selectedNoteCount - 1)
                                                {
                                                    DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The main file download returned a result other than
                                        // Success. No local rows were written for this note.
                                        DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                    }
                                }
                                else
                                {
                                    // The server lookup failed for a note that is not in the local
                                    // database. Unlike the case of an existing note, this failure
                                    // is shown.
                                    DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                }
                            }

                            // Counted for every visited note, whatever happened to it.
                            OverwriteCount++;
                        }
                    }
                    else // 단일 선택
                    {
                        // Single note in a shared view: the same two cases as the loop, keyed by
                        // the noteid argument.
                        InitNoteInfo(ref OverwriteNoteInfo);

                        // A local row sends the note to the overwrite dialog. Its absence sends it
                        // to the download below.
                        blnResult = db.SelectNoteInfo(ref SelectedNoteInfo, noteid);
                        if (blnResult)
                        {
                            List<String> listNoteId = new List<String>();
                            listNoteId.Add(noteid);

                            // If this lookup fails, no message is shown, because there is no else.
                            nResult = getRequestNoteInfo(listNoteId, prjid, false);

                            if (nResult == (int)ApiResult.Success)
                            {
                                for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                {
                                    if (noteid.Equals(sharedNoteInfoList[j].NoteId))
                                    {
                                        OverwriteNoteInfo = sharedNoteInfoList[j];
                                    }
                                }

                                // bOverwriteAll is not consulted, so a single existing note always
                                // opens the dialog.
                                NoteCopyOverwriteWindow overwritewindow = new NoteCopyOverwriteWindow();
                                overwritewindow.SetData(selectedNoteCount, noteid, prjid, OverwriteNoteInfo, SelectedNoteInfo);
                                overwritewindow.Owner = this;
                                overwritewindow.ShowDialog();
                            }
                        }
                        else
                        {
                            logger.Debug("noteid =====> " + noteid);

                            // Webhard를 통해 노트 Information 복사
                            List<String> listNoteId = new List<String>();
                            listNoteId.Add(noteid);

                            // The note is missing locally, so its server entry is fetched to build
                            // the local copy.
                            nResult = getRequestNoteInfo(listNoteId, prjid, false);

                            if (nResult == (int)ApiResult.Success)
                            {
                                for (int j = 0; j < sharedNoteInfoList.Count; j++)
                                {
                                    if (noteid.Equals(sharedNoteInfoList[j].NoteId))
                                    {
                                        // As in the loop, the matching server entry replaces
                                        // SelectedNoteInfo, and with no match the old value stays.
                                        SelectedNoteInfo = sharedNoteInfoList[j];
                                    }
                                }

                                StructNoteInfo NoteInfo = new StructNoteInfo(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);

                                NoteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                                NoteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                                NoteInfo.Description = SelectedNoteInfo.Description;
                                NoteInfo.NoteType = SelectedNoteInfo.NoteType;
                                NoteInfo.Status = SelectedNoteInfo.Status;
                                NoteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                                NoteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                                NoteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;

                                // The extension of the original file name decides both the
                                // download name and the ContentType stored in the file row.
                                String fileext = Path.GetExtension(SelectedNoteInfo.OrgFileName);
                                nResult = getRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, strDownloadPath, fileext, ref blnResult);

                                if (nResult == (int)ApiResult.Success)
                                {
                                    if (blnResult)
                                    {
                                        // The sign row, file row and copy below depend only on
                                        // this insert. A failed insert ends the note silently.
                                        blnResult = db.InsertNoteInfo(NoteInfo);

                                        if (blnResult)
                                        {
                                            StructSignInfo SignInfo = new StructSignInfo(NoteInfo.NoteId);
                                            db.InsertSignInfo(SignInfo);

                                            StructFileInfo Fi = new StructFileInfo(NoteInfo.NoteFile, NoteInfo.PrjId);
                                            Fi.ContentType = fileext;
                                            Fi.Name = NoteInfo.NoteTitle + fileext;
                                            Fi.Path = strVinePath;
                                            // Measured on the downloaded copy before
                                            // DeleteFilesInDirectory clears the folder.
                                            Fi.FileSize = GetFileSize(Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + fileext));
                                            db.InsertFileInfo(Fi);

                                            FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.NoteFile + fileext), Path.Combine(strVinePath, NoteInfo.NoteFile + fileext));

                                            if (!String.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                            {
                                                logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                                // From here on, fileext refers to the preserve PDF.
                                                fileext = ".pdf";

                                                nResult = getRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, strDownloadPath, fileext, ref blnResult);

                                                if (nResult == (int)ApiResult.Success)
                                                {
                                                    if (blnResult)
                                                    {
                                                        StructFileInfo SelectedFileInfoweb = new StructFileInfo(SelectedNoteInfo.PreserveFile, prjid);
                                                        SelectedFileInfoweb.ContentType = ".pdf";
                                                        SelectedFileInfoweb.Name = SelectedNoteInfo.NoteTitle + SelectedFileInfoweb.ContentType;
                                                        SelectedFileInfoweb.Path = strVinePath;
                                                        SelectedFileInfoweb.FileSize = GetFileSize(Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + fileext));
                                                        // A separate file row for the PDF, stored in
                                                        // strVinePath beside the main file.
                                                        db.InsertFileInfo(SelectedFileInfoweb);

                                                        FileCopy(Path.Combine(strDownloadPath, SelectedNoteInfo.PreserveFile + fileext), Path.Combine(strVinePath, SelectedNoteInfo.PreserveFile + fileext));
                                                    }
                                                }
                                                else
                                                {
                                                    DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                                }
                                            }

                                            // The download folder is cleared only after both
                                            // copies are done.
                                            DeleteFilesInDirectory(strDownloadPath);

                                            // Shown once the note row is inserted, even if the PDF
                                            // download failed and already showed a popup.
                                            DrawResultMsgWindow("노트 복사 완료", "노트가 정상적으로 복사되었습니다.");
                                        }
                                    }
                                }
                                else
                                {
                                    // The main file download failed, and nothing was written
                                    // locally.
                                    DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                                }
                            }
                            else
                            {
                                // The server lookup for a note missing locally failed.
                                DrawPopupMsg(strErrorCode, strStatusCode, nResult);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are logged, and the user gets no popup for an
                // exception.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }
    }
}
