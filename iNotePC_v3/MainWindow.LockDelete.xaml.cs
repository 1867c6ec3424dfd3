/*
 * Runs the actions that the lock, delete, password and signing dialogs confirm on the main window:
 * locking and unlocking projects and notes, deleting notes and their preserved PDF files, changing
 * the password, and building a signed PDF. Almost every action branches on CurFolderStatus. In
 * Person mode it writes to the local db and deletes files directly; in any other mode it calls
 * serverRequest, where 1 is the only result treated as success, and any other code goes to
 * DrawPopupMsg. The methods share the window's selection state (selectedProjectId/Index,
 * selectedNoteId/Index/Count, CurrentNoteInfo, SelectedNoteInfo, allTabs). They refresh the grids
 * and end with SetMenuButton. Exceptions are caught and logged inside each method, so callers
 * never see them.
 */
using iNotePC_v3.ctl;
using iNotePC_v3.data;
using iNotePC_v3.util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 액션 처리부. MDL화면, 실제 처리.


        /// <summary>
        /// 과제 잠금 처리
        /// </summary>
        public void ProcessProjectLock()
        {
            // Locks the project identified by selectedProjectId. The grid row is located
            // separately through selectedProjectIndex, so the two must refer to the same project.
            // The store is updated first, then the project row, and then the note rows when the
            // note grid belongs to that project.
            logger.Debug("============ ProcessProjectLock Started ============");
            logger.Debug("prjid =====> " + this.selectedProjectId);
            try
            {
                // Person mode writes the lock to the local db; every other folder status asks the
                // server instead.
                if(CurFolderStatus == AppStatus.Person)
                {
                    db.LockProjectInfo("L", selectedProjectId);
                    // The project's notes are locked by project id only when the db reports at
                    // least one note, so an empty project only gets its project row changed.
                    var noteCount = db.SelectNoteCount(selectedProjectId);
                    if (noteCount > 0)
                    {
                        db.LockNoteInfoPrjId("L", selectedProjectId);
                    }
                    (this.ProjectDataGrid.Items[this.selectedProjectIndex] as ContentInfo).PrjStatus2 = "L";
                    // Refresh makes the grid re-read its items so the changed status is shown.
                    ProjectDataGrid.Items.Refresh();
                    // The note grid only holds this project's notes when CurrentProjectInfo is the
                    // same project; otherwise it shows another project's notes, which must keep
                    // their status.
                    if (CurrentProjectInfo.PrjId == selectedProjectId)
                    {
                        CurrentProjectInfo.Status2 = "L";
                        if (NoteDataGrid.Items.Count > 0)
                        {
                            // Each note row gets "L", and SetNoteStatusIcon recomputes its icon
                            // from that status; the variable is passed by ref because the method's
                            // signature requires it.
                            for (int i = 0; i < NoteDataGrid.Items.Count; i++)
                            {
                                NoteInfo info = NoteDataGrid.Items[i] as NoteInfo;
                                info.NoteStatus2 = "L";
                                SetNoteStatusIcon(ref info);
                            }
                            NoteDataGrid.Items.Refresh();
                        }
                    }
                    // Called last so the menu buttons are enabled or disabled according to the new
                    // lock status.
                    SetMenuButton();
                }
                else
                {
                    string outMsg, errText;
                    // Server branch: the local grid rows change only after the server reports 1.
                    int iRes = this.serverRequest.GetRequestLockContent(selectedProjectId, out outMsg, out errText);
                    if (iRes == 1)
                    {
                        // The completion message is shown before the grid rows are updated.
                        ResultMsgWindow.DrawResultMsgWindow(this, "과제 잠금 완료", "과제가 정상적으로 잠금 처리되었습니다.");
                        (this.ProjectDataGrid.Items[this.selectedProjectIndex] as ContentInfo).PrjStatus2 = "L";
                        ProjectDataGrid.Items.Refresh();
                        if (CurrentProjectInfo.PrjId == selectedProjectId)
                        {
                            CurrentProjectInfo.Status2 = "L";
                            int noteCount = NoteDataGrid.Items.Count;
                            if (noteCount > 0)
                            {
                                for (int i = 0; i < noteCount; i++)
                                {
                                    NoteInfo info = NoteDataGrid.Items[i] as NoteInfo;
                                    info.NoteStatus2 = "L";
                                    SetNoteStatusIcon(ref info);
                                }
                                NoteDataGrid.Items.Refresh();
                            }
                        }
                        SetMenuButton();
                    }
                    else
                    {
                        // Any result other than 1 leaves the grids untouched and reports the code,
                        // the shared strErrorCode/strStatusCode fields and the server's error
                        // text.
                        DrawPopupMsg(strErrorCode, strStatusCode, iRes, errText);
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ ProcessProjectLock Ended ============");
        }

        /// <summary>
        /// 과제 잠금 해제
        /// </summary>
        public void ProcessProjectUnLock()
        {
            // Reverse of ProcessProjectLock. Clearing the status to an empty string unlocks the
            // project, the same steps run in the same order, and the server call returns one text
            // output.
            logger.Debug("============ ProcessProjectUnLock Started ============");
            logger.Debug("prjid =====> " + this.selectedProjectId);
            try
            {
                if(CurFolderStatus == AppStatus.Person)
                {
                    // An empty string clears the project's lock in the local db; the project's
                    // notes are cleared only when the db reports that it has any.
                    db.LockProjectInfo("", selectedProjectId);
                    var noteCount = db.SelectNoteCount(selectedProjectId);
                    if (noteCount > 0)
                    {
                        db.LockNoteInfoPrjId("", selectedProjectId);
                    }
                    (ProjectDataGrid.Items[selectedProjectIndex] as ContentInfo).PrjStatus2 = "";
                    ProjectDataGrid.Items.Refresh();
                    
                    // Note rows are cleared only when the note grid shows the project being
                    // unlocked.
                    if (CurrentProjectInfo.PrjId == selectedProjectId)
                    {
                        CurrentProjectInfo.Status2 = ""; 
                        var cnt = NoteDataGrid.Items.Count;
                        if (cnt > 0)
                        {
                            // Each note row gets an empty status and a recomputed icon.
                            for (int i = 0; i < cnt; i++)
                            {
                                NoteInfo info = NoteDataGrid.Items[i] as NoteInfo;
                                info.NoteStatus2 = "";
                                SetNoteStatusIcon(ref info); 
                            }
                            NoteDataGrid.Items.Refresh();
                        }
                    }
                    SetMenuButton();
                }
                else
                {
                    string outErr;
                    // Server branch: grid rows change only when the unlock request returns 1.
                    int iRes = this.serverRequest.GetRequestUnLockContent(selectedProjectId, out outErr);
                    if (iRes == 1)
                    {
                        ResultMsgWindow.DrawResultMsgWindow(this, "과제 잠금 해제 완료", "과제가 정상적으로 잠금 해제되었습니다.");
                        (this.ProjectDataGrid.Items[this.selectedProjectIndex] as ContentInfo).PrjStatus2 = "";
                        ProjectDataGrid.Items.Refresh();
                        if (CurrentProjectInfo.PrjId == selectedProjectId)
                        {
                            CurrentProjectInfo.Status2 = "";
                            int noteCount = NoteDataGrid.Items.Count;
                            if (noteCount > 0)
                            {
                                for (int i = 0; i < noteCount; i++)
                                {
                                    NoteInfo info = NoteDataGrid.Items[i] as NoteInfo;
                                    info.NoteStatus2 = "";
                                    SetNoteStatusIcon(ref info);
                                }
                                NoteDataGrid.Items.Refresh();
                            }
                        }
                        SetMenuButton();
                    }
                    else
                    {
                        // A failed unlock reports the code with the server's error text and leaves
                        // every row as it was.
                        DrawPopupMsg(strErrorCode, strStatusCode, iRes, outErr);
                    }
                }
                
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ ProcessProjectUnLock Ended ============");
        }
        /// <summary>
        /// 보존파일(PDF) 삭제 처리
        /// </summary>
        public void ProcessPdfDelete(PdfDeleteWindow window)
        {
            // Deletes the preserved PDF of one note. The note to change is CurrentNoteInfo (the
            // note open in the active tab) when it matches the selection; otherwise it is
            // SelectedNoteInfo. Afterward the status is set to "R", the PreserveFile is blanked,
            // the list is reloaded and the row is re-selected.
            logger.Debug("============ ProcessPdfDelete Started ============");
            try
            {
                // The dialog is closed before any work so it disappears even if an exception
                // follows.
                window.Close();
                int iRes = 0;
                logger.Info("PDF삭제. CurFolderStatus = " + CurFolderStatus.ToString() + ", noteId = " + CurrentNoteInfo.NoteId + "/" + CurrentNoteInfo.NoteTitle + ", preserveFile = " + CurrentNoteInfo.PreserveFile);
                if (CurFolderStatus == AppStatus.Person)
                {
                    // Person mode compares CurrentNoteInfo with selectedNoteId, while the shared
                    // branch compares it with SelectedNoteInfo.NoteId.
                    if (CurrentNoteInfo.NoteId == selectedNoteId)
                    {
                        // When no preserve file is recorded, nothing is deleted, the db is not
                        // touched and nothing is refreshed.
                        if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                        {
                            // The file is removed first. The db is then updated through the
                            // id-based overloads, setting status "R" and an empty preserve-file
                            // name.
                            DeleteFile(CurrentNoteInfo.PreserveFile);
                            db.UpdateNoteStatus(CurrentNoteInfo.NoteId, "R");
                            db.UpdatePreserveFileNoteInfo(CurrentNoteInfo.NoteId, "");
                            NoteInfoClass newDbNote = null;
                            // The note is re-read from the db, and the CurrentPreserveFileInfo
                            // field is overwritten through the out parameter. If the read fails,
                            // the grid and detail panel are not refreshed.
                            if (GetNoteInfoFromDB(CurrentNoteInfo.NoteId, out newDbNote, out CurrentPreserveFileInfo))
                            {
                                SelectedNoteInfo = newDbNote;
                                SelectedPreserveFileInfo = CurrentPreserveFileInfo;

                                ((OfficeTabItem)MainTab.SelectedItem).CurrentNoteInfo = newDbNote;

                                // The personal list is reloaded, and selectedNoteIndex is then
                                // reused. This assumes the reloaded list keeps the same order; an
                                // index past the end throws and is logged by the catch below.
                                GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Person);
                                SetNoteDetailInfo(newDbNote, ref CurrentPreserveFileInfo);
                                SetMenuButton();
                                PersonalNoteDataGrid.SelectedItem = PersonalNoteDataGrid.Items[selectedNoteIndex];
                            }
                        }
                    }
                    else
                    {
                        // Here the note differs from the active tab's note, so the
                        // SelectedNoteInfo object is edited in memory first and then written
                        // through the object-based db overloads.
                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                        {
                            logger.Debug("btnPreDelete_Click Select Note Delete PreserveFile id =====> " + CurrentNoteInfo.PreserveFile);
                            DeleteFile(SelectedNoteInfo.PreserveFile);

                            SelectedNoteInfo.Status = "R";
                            SelectedNoteInfo.PreserveFile = "";
                            db.UpdateNoteStatus(SelectedNoteInfo);
                            db.UpdatePreserveFileNoteInfo(SelectedNoteInfo);
                            // The out parameter replaces SelectedNoteInfo and
                            // SelectedPreserveFileInfo with the values read back from the db.
                            if (GetNoteInfoFromDB(SelectedNoteInfo.NoteId, out SelectedNoteInfo, out SelectedPreserveFileInfo))
                            {
                                // FirstOrDefault returns null when no tab has this note open, and
                                // only an open tab gets its note object swapped.
                                var tab = allTabs.Where(a => a.CurrentNoteInfo.NoteId == SelectedNoteInfo.NoteId).FirstOrDefault();
                                if(tab != null)
                                {
                                    tab.CurrentNoteInfo = SelectedNoteInfo;
                                }
                                GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Person);
                                SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                                SetMenuButton();
                                PersonalNoteDataGrid.SelectedItem = PersonalNoteDataGrid.Items[selectedNoteIndex];
                            }
                        }
                    }
                }
                else
                {
                    string outMsg;
                    // Shared branch: two server calls are needed, first the PDF delete and then a
                    // note modification carrying status "R" and an empty preserve file.
                    if (CurrentNoteInfo.NoteId == SelectedNoteInfo.NoteId)
                    {
                        //보존 파일 삭제
                        iRes = this.serverRequest.GetRequestPdfDelete(CurrentNoteInfo.NoteId, out outMsg);
                        // The in-memory note changes only after the delete request returns 1.
                        if (iRes == 1)
                        {
                            CurrentNoteInfo.Status = "R";
                            CurrentNoteInfo.PreserveFile = "";

                            // The modify request takes a list, so the single changed note is
                            // wrapped in a one-element list.
                            List<NoteInfoClass> noteInfoClasses = new List<NoteInfoClass>()
                            {
                                CurrentNoteInfo
                            };

                            // iRes is reused, so the failure branches below report the result of
                            // this second call.
                            iRes = this.serverRequest.GetRequestModifyNote(noteInfoClasses);

                            // The list is reloaded, the row re-selected and success shown only
                            // when both calls returned 1.
                            if (iRes == 1)
                            {
                                GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                SetMenuButton();
                                SharedNoteDataGrid.SelectedItem = SharedNoteDataGrid.Items[selectedNoteIndex];
                                ResultMsgWindow.DrawResultMsgWindow(this, "보존 파일 삭제 완료", "보존 파일이 정상적으로 삭제되었습니다.");
                            }
                            else
                            {
                                // A failed modification after a successful delete is logged with
                                // the project id before the popup.
                                logger.Error("Preserve file delete failed!! prjid =====> " + this.selectedProjectId);
                                DrawPopupMsg(strErrorCode, strStatusCode, iRes, outMsg);
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, iRes, outMsg);
                        }
                    }
                    else
                    {
                        // Same two-call sequence for SelectedNoteInfo when it is not the note in
                        // CurrentNoteInfo.
                        iRes = this.serverRequest.GetRequestPdfDelete(SelectedNoteInfo.NoteId, out outMsg);
                        if (iRes == 1)
                        {
                            SelectedNoteInfo.Status = "R";
                            SelectedNoteInfo.PreserveFile = "";

                            List<NoteInfoClass> noteInfoClasses = new List<NoteInfoClass>()
                            {
                                SelectedNoteInfo
                            };

                            iRes = this.serverRequest.GetRequestModifyNote(noteInfoClasses);

                            if (iRes == 1)
                            {
                                // After both calls succeed, any open tab for this note receives
                                // the updated object, as in the Person branch.
                                var tab = allTabs.Where(a => a.CurrentNoteInfo.NoteId == SelectedNoteInfo.NoteId).FirstOrDefault();
                                if (tab != null)
                                {
                                    tab.CurrentNoteInfo = SelectedNoteInfo;
                                }

                                // The shared list is reloaded and the row at selectedNoteIndex
                                // re-selected, under the same ordering assumption as the personal
                                // list.
                                GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                                SetMenuButton();
                                SharedNoteDataGrid.SelectedItem = SharedNoteDataGrid.Items[selectedNoteIndex];
                                ResultMsgWindow.DrawResultMsgWindow(this, "보존 파일 삭제 완료", "보존 파일이 정상적으로 삭제되었습니다.");
                            }
                            else
                            {
                                logger.Error("Preserve file delete failed!! prjid =====> " + this.selectedProjectId);
                                DrawPopupMsg(strErrorCode, strStatusCode, iRes, outMsg);

                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, iRes, outMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ ProcessPdfDelete Ended ============");
        }
        /// <summary>
        /// Closes the first open tab whose note id matches. A dirty tab is saved before CloseDoc,
        /// so callers that delete the note's files afterward do so only once the tab is closed. A
        /// note with no open tab is logged and skipped. Failures are logged, never thrown.
        /// </summary>
        private void CloseSpecificNote(string noteId)
        {
            try
            {
                var tab = allTabs.Where(a => a.CurrentNoteInfo.NoteId == noteId).FirstOrDefault();
                if(tab == null)
                {
                    logger.Info("지정된 노트[" + noteId + "]는 열려있지 않음");
                    return;
                }
                // Saving must come before CloseDoc, because the tab is removed from allTabs right
                // after closing.
                if (tab.IsDirty())
                    tab.Save();

                tab.CloseDoc();
                allTabs.Remove(tab);
            }
            catch(Exception ex)
            {
                logger.Error("error while closing tab. noteId = " + selectedNoteId, ex);
            }
            
        }
        /// <summary>
        /// Closes every open tab whose note belongs to the given project, saving dirty tabs first.
        /// </summary>
        private void CloseSpecificProjectNote(string projectId)
        {
            try
            {
                // ToArray takes a snapshot, so removing tabs from allTabs inside the loop does not
                // alter the sequence being enumerated. An exception stops the loop, and later tabs
                // stay open.
                foreach (var tab in allTabs.Where(a => a.CurrentNoteInfo.PrjId == projectId).ToArray())
                {
                    if (tab.IsDirty())
                        tab.Save();

                    tab.CloseDoc();
                    allTabs.Remove(tab);
                }
            }
            catch (Exception ex)
            {
                logger.Error("error while closing tab. noteId = " + selectedNoteId, ex);
            }
        }
        /// <summary>
        /// 노트 삭제 처리
        /// </summary>
        /// <param name="window"></param>
        public void ProcessNoteDelete(NoteDeleteWindow window)
        {
            // Deletes the selected notes. Each note's open tab is closed (saved if dirty) first.
            // Person mode deletes each note's files and db rows; other modes send all ids to the
            // server. Afterward the list is reloaded, the detail panel cleared and the menu
            // buttons reset, whatever the server returned.
            try
            {
                window.Close();
                int iRes = 0;
                logger.Info("노트삭제. CurFolderStatus = " + CurFolderStatus.ToString() + ", selectedNoteCount = " + selectedNoteCount.ToString() + ", selectedNoteId = " + selectedNoteId);
                if (CurFolderStatus == AppStatus.Person)
                {
                    // The multi-note path indexes NoteDataGrid.SelectedItems from 0 to
                    // selectedNoteCount, so that count must not exceed the grid's actual
                    // selection.
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            NoteInfo info = NoteDataGrid.SelectedItems[i] as NoteInfo;
                            logger.Debug("noteid =====> " + info.Uid);
                            // The tab is closed before the files go, so the open document is saved
                            // and released first.
                            CloseSpecificNote(info.Uid);
                            NoteInfoClass noteInfo = new NoteInfoClass();
                            // Only notes still found in the db have their files and rows removed;
                            // a missing record skips that note without a message.
                            if (db.SelectNoteInfo(out noteInfo, info.Uid))
                            {
                                if (!string.IsNullOrWhiteSpace(noteInfo.NoteFile))
                                {
                                    DeleteFile(noteInfo.NoteFile);
                                }
                                
                                if (!string.IsNullOrWhiteSpace(noteInfo.PreserveFile))
                                {
                                    DeleteFile(noteInfo.PreserveFile);
                                }

                                // The note row and its sign info are deleted by the same id.
                                db.DeleteNoteInfoNoteId(info.Uid);
                                db.DeleteSignInfo(info.Uid);
                            }
                        }
                    }
                    else
                    {
                        // Single-note path, driven by selectedNoteId instead of the grid
                        // selection.
                        CloseSpecificNote(selectedNoteId);
                        NoteInfoClass note = null;
                        if (db.SelectNoteInfo(out note, selectedNoteId))
                        {
                            if (!string.IsNullOrWhiteSpace(note.NoteFile))
                            {
                                DeleteFile(SelectedNoteInfo.NoteFile);
                            }

                            if (!string.IsNullOrWhiteSpace(note.PreserveFile))
                            {
                                DeleteFile(SelectedNoteInfo.PreserveFile);
                            }
                            
                            db.DeleteNoteInfoNoteId(selectedNoteId);
                            db.DeleteSignInfo(selectedNoteId);
                        }
                    }
                    // The personal list is reloaded so deleted notes disappear from the grid.
                    GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Person);
                }
                else
                {
                    // Shared multi-note path: every tab is closed and every id gathered before one
                    // delete request for the whole list.
                    if (selectedNoteCount > 1)
                    {
                        List<string> noteList = new List<string>();
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            NoteInfo info = NoteDataGrid.SelectedItems[i] as NoteInfo;
                            logger.Debug("noteid =====> " + info.Uid);
                            noteList.Add(info.Uid);
                            CloseSpecificNote(info.Uid);
                        }
                        string outMsg;
                        iRes = this.serverRequest.GetRequestDeleteNote(noteList, out outMsg);
                        if (iRes != 1)
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, iRes, outMsg);
                        }
                    }
                    else
                    {
                        List<string> noteList = new List<string>();
                        CloseSpecificNote(selectedNoteId);
                        noteList.Add(selectedNoteId);
                        string outMsg;
                        // A single note still goes through the list-based request as a one-element
                        // list.
                        iRes = this.serverRequest.GetRequestDeleteNote(noteList, out outMsg);
                        if (iRes != 1)
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, iRes, outMsg);
                        }
                    }
                    // The shared list is reloaded even after a failed request, so the grid shows
                    // what the server holds.
                    GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Shared);
                }
                // The detail panel is cleared because it may still describe a deleted note.
                ClearNoteDetailInfo();
                SetMenuButton();
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ ProcessNoteDelete Ended ============");
        }
        /// <summary>
        /// 노트 잠금 처리
        /// </summary>
        /// <param name="window"></param>
        public void ProcessNoteLock(NoteLockWindow window)
        {
            // Locks notes. Person mode locks every selected item in the db. Shared mode sends only
            // the ids of notes that are not already locked, and marks only those notes once the
            // server accepts. A single selection is sent by selectedNoteId.
            try
            {
                window.Close();
                int iRes = 0;
                if (CurFolderStatus == AppStatus.Person)
                {
                    // Person mode walks SelectedItems directly, not selectedNoteCount. Each note
                    // gets "L" both on the row and on its NoteData before its icon is recomputed.
                    foreach(object n in NoteDataGrid.SelectedItems)
                    {
                        NoteInfo note = n as NoteInfo;
                        logger.Info("trying to locking -- " + note.NoteTitle);
                        this.db.LockNoteInfoNoteId("L", note.Uid);
                        note.NoteStatus2 = "L";
                        note.NoteData.Status2 = "L";
                        SetNoteStatusIcon(ref note);
                    }
                    NoteDataGrid.Items.Refresh();
                }
                else
                {
                    if (selectedNoteCount > 1)
                    {
                        List<string> noteList = new List<string>();
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            NoteInfo info = NoteDataGrid.SelectedItems[i] as NoteInfo;
                            logger.Debug("noteid =====> " + info.NoteTitle);
                            // Notes already flagged as locked are left out of the request.
                            if (!info.locked)
                            {
                                noteList.Add(info.Uid);
                            }
                        }
                        string outMsg;
                        iRes = this.serverRequest.GetRequestLockNote(noteList,out outMsg);
                        if (iRes == 1)
                        {
                            // Cast<NoteInfo> throws if any selected item is not a NoteInfo; the
                            // outer catch logs that.
                            var notes = NoteDataGrid.SelectedItems.Cast<NoteInfo>().ToList();
                            if (notes.Any())
                            {
                                // Only notes whose ids were sent are marked. For example, with A
                                // unlocked and B locked selected, noteList is [A], so only A gets
                                // "L" and B keeps its status.
                                var temp = notes.Where(n => noteList.Contains(n.Uid)).ToList();
                                if (temp.Any())
                                {
                                    foreach (NoteInfo item in temp)
                                    {
                                        NoteInfo info = item;
                                        info.NoteStatus2 = "L";
                                        info.NoteData.Status2 = "L";
                                        SetNoteStatusIcon(ref info);
                                    }
                                }
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, iRes, outMsg);
                        }
                        // The grid is refreshed on both success and failure.
                        NoteDataGrid.Items.Refresh();
                    }
                    else
                    {
                        List<string> noteList = new List<string>
                        {
                            selectedNoteId
                        };
                        string outMsg;
                        iRes = this.serverRequest.GetRequestLockNote(noteList, out outMsg);
                        if (iRes == 1)
                        {
                            // Single-note success updates the row at selectedNoteIndex, which must
                            // be the row for selectedNoteId.
                            NoteInfo note = NoteDataGrid.Items[selectedNoteIndex] as NoteInfo;
                            note.NoteStatus2 = "L";
                            SetNoteStatusIcon(ref note);
                            NoteDataGrid.Items.Refresh();
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, iRes, outMsg);
                        }
                    }
                }
                SetMenuButton();
            }
            catch(Exception ex)
            {
                // Failures go only to the log; the user sees no message from this catch.
                logger.Error("error while locking note...", ex);
            }
            
        }

        /// <summary>
        /// 비밀번호 변경 처리
        /// </summary>
        /// <param name="window"></param>
        public void ProcessChangePassword(SharedSettingWindow window, string oldPassword, string newPassword)
        {
            // Changes the password on the server. When the session is not logged in, it first logs
            // in with the stored strUserId/strUserPw (filling userUuid) and sets isLogin. On
            // success the new password replaces the one in the application settings and in
            // strUserPw, so later logins use it.
            try
            {
                int iRes = 0;
                // The dialog is closed before any server request is made.
                window.Close();
                logger.Debug("============ ProcessChangePassword Started ============");

                if (this.isLogin)
                {
                    iRes = this.serverRequest.GetRequestChangePassword(oldPassword, newPassword);
                    if (iRes == 1)
                    {
                        ResultMsgWindow.DrawResultMsgWindow(this, "비밀 번호 변경 완료", "비밀번호가 정상적으로 변경되었습니다.");
                        // The settings value is saved immediately, so the new password survives a
                        // restart; strUserPw keeps the in-memory copy in step.
                        Properties.Settings.Default.Password = newPassword;
                        Properties.Settings.Default.Save();
                        strUserPw = newPassword;
                    }
                    else
                    {
                        // Password failures pass null as the message text, so only the codes are
                        // reported.
                        DrawPopupMsg(strErrorCode, strStatusCode, iRes, null);
                    }
                }
                else
                {
                    //로그인 시도
                    iRes = this.serverRequest.GetRequestLogin(strUserId, strUserPw, out this.userUuid);
                    // If login fails, no password change is attempted.
                    if (iRes == 1)
                    {
                        // isLogin stays true even if the following change request fails.
                        isLogin = true;
                        iRes = this.serverRequest.GetRequestChangePassword(oldPassword, newPassword);
                        if (iRes == 1)
                        {
                            ResultMsgWindow.DrawResultMsgWindow(this, "비밀 번호 변경 완료", "비밀번호가 정상적으로 변경되었습니다.");
                            Properties.Settings.Default.Password = newPassword;
                            Properties.Settings.Default.Save();
                            strUserPw = newPassword;
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, iRes, null);
                        }
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, iRes, null);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ ProcessChangePassword Ended ============");
        }
        /// <summary>
        /// 노트 잠금 해제 처리
        /// </summary>
        public void ProcessNoteUnLock()
        {
            // Unlocks notes, taking no dialog. With several notes selected, only rows whose status
            // is "L" or "Y" are cleared; a single selection is cleared without checking its
            // status.
            try
            {
                int iRes = 0;
                logger.Debug("============ ProcessNoteUnLock Started ============");
                if (CurFolderStatus == AppStatus.Person)
                {
                    if (selectedNoteCount > 1)
                    {
                        // Person mode clears the db lock per note and resets both the row status
                        // and its NoteData status before recomputing the icon.
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            NoteInfo info = NoteDataGrid.SelectedItems[i] as NoteInfo;
                            if (info.NoteStatus2 == "L" || info.NoteStatus2 == "Y")
                            {
                                logger.Debug("noteid =====> " + info.Uid);
                                db.LockNoteInfoNoteId("", info.Uid);
                                info.NoteStatus2 = "";
                                info.NoteData.Status2 = "";
                                SetNoteStatusIcon(ref info);
                            }
                        }
                        NoteDataGrid.Items.Refresh();
                    }
                    else
                    {
                        // Single-note path: the db is updated by selectedNoteId, and the row at
                        // selectedNoteIndex must be that note.
                        logger.Debug("noteid =====> " + selectedNoteId);
                        db.LockNoteInfoNoteId("", selectedNoteId);
                        NoteInfo note = NoteDataGrid.Items[selectedNoteIndex] as NoteInfo;
                        note.NoteStatus2 = "";
                        note.NoteData.Status2 = "";
                        SetNoteStatusIcon(ref note);
                        NoteDataGrid.Items.Refresh();
                    }
                }
                else
                {
                    if (selectedNoteCount > 1)
                    {
                        // Shared multi-note path sends one request per note. A failure shows a
                        // popup and the loop continues. For example, with 3 selected notes, 2 of
                        // them locked and one request failing, 2 requests are sent, one popup
                        // appears and one row is cleared.
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            NoteInfo info = NoteDataGrid.SelectedItems[i] as NoteInfo;
                            if (info.NoteStatus2 == "L" || info.NoteStatus2 == "Y")
                            {
                                logger.Debug("noteid =====> " + info.Uid);
                                List<string> noteList = new List<string>
                                {
                                    info.Uid
                                };
                                iRes = this.serverRequest.GetRequestUnlockNote(noteList);
                                if (iRes == 1)
                                {
                                    info.NoteStatus2 = "";
                                    info.NoteData.Status2 = "";
                                    SetNoteStatusIcon(ref info);
                                }
                                else
                                {
                                    DrawPopupMsg(strErrorCode, strStatusCode, iRes, null);
                                }
                            }
                        }
                        NoteDataGrid.Items.Refresh();
                    }
                    else
                    {
                        logger.Debug("noteid =====> " + selectedNoteId);
                        List<string> noteList = new List<string>
                        {
                            selectedNoteId
                        };
                        // A single note is also sent as a one-element list, and its row is cleared
                        // only on success.
                        iRes = this.serverRequest.GetRequestUnlockNote(noteList);
                        if (iRes == 1)
                        {
                            NoteInfo note = NoteDataGrid.Items[selectedNoteIndex] as NoteInfo;
                            note.NoteStatus2 = "";
                            note.NoteData.Status2 = "";
                            SetNoteStatusIcon(ref note);
                            NoteDataGrid.Items.Refresh();
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, iRes, null);
                        }
                    }
                }
                // The menu buttons are recomputed after every branch, whether or not the server
                // accepted.
                SetMenuButton();
            }
            catch (Exception ex)
            {
                logger.Error("error while unlock", ex);
            }
        }
        /// <summary>
        /// 서명된 보존 파일(PDF) 생성 처리
        /// </summary>
        private void SignFileThreadProc(NoteInfoClass note, string signDate)
        {
            // Builds the note's preserve PDF and signs it. A working copy of the note file is
            // converted to PreserveFile + ".pdf", and then an external java signer is launched
            // without waiting for it. On every failure, a message is shown, note.PreserveFile is
            // blanked, the menu and progress window are reset through the Dispatcher, and the
            // working copy is deleted.
            string inFile, outFile;
            
            // ContentType is the file extension appended to NoteFile. xFile drops one trailing "x"
            // (case-insensitive), so ".docx" gives ".doc", while ".doc" stays ".doc".
            var ext = CurrentFileInfo.ContentType;
            var xFile = ext.Substring(0, ext.Length - (ext.EndsWith("x", StringComparison.CurrentCultureIgnoreCase) ? 1 : 0));

            inFile = Path.Combine(CommonPathDefine.strVinePath, note.NoteFile + ext);
            var xRepFile = Path.Combine(CommonPathDefine.strVinePath, note.NoteFile + xFile);

            // If NoteFile plus ext is missing but NoteFile plus xFile exists, that file is used
            // instead. For NoteFile "n1" and ".docx", n1.docx is tried first and n1.doc second.
            var isXRepFile = !File.Exists(inFile) && File.Exists(xRepFile);
            if (isXRepFile) inFile = xRepFile;

            // The working copy keeps the extension of the file actually found, so the converter
            // sees the right format. Conversion then runs on the copy and leaves the original
            // untouched.
            var wkFile = Path.Combine(CommonPathDefine.strVinePath, note.NoteFile + "_copy" + (isXRepFile ? xFile : ext));
            fileManage.FileCopy(inFile, wkFile);

            // The PDF is written next to the note files, named after note.PreserveFile.
            outFile = Path.Combine(CommonPathDefine.strVinePath, note.PreserveFile + ".pdf");


            // Converts according to NoteType; false sends control to the failure branch at the
            // end.
            var bResult = ConvertToPdf(note.NoteType, wkFile, outFile);

            if (bResult)
            {
                //보존파일 생성예정이므로, 보존파일 생성 후 파일 유효성 검사
                if (!IsFileLocked(outFile, 1))
                {
                    //파일 유효성 검사 끝나면, 서명처리
                    string arg1 = string.Format("\"{0}\"", CommonPathDefine.strJarFileName);
                    // Every argument is wrapped in double quotes so paths and the label stay
                    // single arguments even with spaces. The label has the form "(<signDate>)
                    // <user name>", and arg4 is the sign image path built from FileId and
                    // ContentType.
                    string arg2 = string.Format("\"{0}\"", outFile);
                    string arg3 = string.Format("\"{0}\"", "(" + signDate + ") " + CurrentUserInfo.Name);
                    string arg4 = string.Format("\"{0}\"", CommonPathDefine.strVinePath + "\\" + SignFileInfo.FileId + SignFileInfo.ContentType);
                    string parameter = string.Empty;

                    // With no sign file id, the image argument is left out; both forms pass the
                    // literal 1 before the PDF path.
                    if (string.IsNullOrWhiteSpace(SignFileInfo.FileId))
                    {
                        parameter = string.Format("-jar {0} 1 {1} {2}", arg1, arg2, arg3);
                    }
                    else
                    {
                        parameter = string.Format("-jar {0} 1 {1} {2} {3}", arg1, arg2, arg3, arg4);
                    }

                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    // The executable path is quoted as well. UseShellExecute false with
                    // CreateNoWindow runs the signer without a console window.
                    startInfo.FileName = string.Format("\"{0}\"", CommonPathDefine.strJavaExe);
                    startInfo.Arguments = parameter;
                    startInfo.CreateNoWindow = true;
                    startInfo.UseShellExecute = false;
                    logger.Info("launch sign process[" + startInfo.FileName + "] parameter = " + parameter);
                    try
                    {
                        var pc = new Process();
                        // The handler is attached before Start so an early exit is not missed.
                        // Exited only fires because EnableRaisingEvents is set below, and it runs
                        // off the UI thread, which is why UI resets go through Dispatcher.Invoke.
                        pc.Exited += (arg, e) =>
                        {
                            // A signer that exits with an error leaves the note unsigned.
                            if (((Process)arg).ExitCode != 0)
                            {
                                System.Windows.MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
                                note.PreserveFile = "";
                                DeleteOldFile(wkFile);
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    this.SetMenuButton();
                                    ProgressWindow.HideProgressWindow();
                                }));
                                return;
                            }
                            // Exit code 0 hands the job to SignExitedEventHandler. The object
                            // initializer runs at exit time, so CurrentFileInfo and
                            // CurrentProjectInfo are read when the signer finishes, not when it
                            // starts.
                            SignExitedEventHandler(new CurrentJobEntry
                            {
                                fileInfo = CurrentFileInfo,
                                noteInfo = note,
                                projectInfo = CurrentProjectInfo
                            }, null);
                            
                        };
                        pc.StartInfo = startInfo;
                        pc.EnableRaisingEvents = true;
                        // Start returns at once, so the method does not wait for the signer; a
                        // failed start is only logged.
                        pc.Start();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("SIGN 프로세스 호출 중 오류", ex);
                    }
                }
                else
                {
                    // An output PDF that is still locked counts as a failure and takes the same
                    // cleanup steps as a failed conversion.
                    logger.Info("보존파일 잠금 상태이므로 대기");
                    System.Windows.MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
                    note.PreserveFile = "";
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        this.SetMenuButton();
                        ProgressWindow.HideProgressWindow();
                    }));
                    DeleteOldFile(wkFile);
                }
                
            }
            else
            {
                // Conversion failed: the message is shown, the preserve-file name is blanked, the
                // UI is reset and the working copy is removed.
                System.Windows.MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
                note.PreserveFile = "";
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    this.SetMenuButton();
                    ProgressWindow.HideProgressWindow();
                }));
                DeleteOldFile(wkFile);
            }
        }
        #endregion
    }
}
