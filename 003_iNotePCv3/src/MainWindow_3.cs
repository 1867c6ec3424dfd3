/*
 * These MainWindow handlers carry out the actions a user confirms in the project and note dialogs.
 * The actions are unlocking a project, deleting a note's preserve PDF, deleting, locking and
 * unlocking notes, changing the password, signing a note into a preserve PDF, verifying a
 * signature, running a certificate witness check, and launching the updater. Most handlers branch
 * on whether the folder or note status is Person, which works on the local db object and files, or
 * otherwise, which calls getRequest* methods where 1 means success and any other value goes to
 * DrawPopupMsg. The sign, inspect and certificate handlers run a Java jar on a background thread
 * while pWindow is shown, and they marshal UI work back through Dispatcher.Invoke. Exceptions are
 * caught and logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.Common;
using System.Timers;
using System.Windows.Interop;
using System.Windows.Automation;
using AxOfficeViewer;

namespace iNotePC_v3
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Clears the lock marker of the project at selectedProjectIndex in contentListView, both
        /// in storage and on screen. If that project is also the one whose notes are listed, every
        /// note row is cleared as well. selectedProjectIndex and selectedProjectId must refer to
        /// the same row, because storage is updated by id but the on-screen item is picked by
        /// index.
        /// </summary>
        public void ProcessProjectUnLock()
        {
            logger.Debug("============ ProcessProjectUnLock Started ============");
            logger.Debug("prjid =====> " + selectedProjectId);

            try
            {
                int ret = 0;
                // The Person branch writes straight to the local database and has no failure path
                // besides an exception. The other branch changes the view only after the server
                // confirms.
                if (CurFolderStatus == AppStatus.Person)
                {
                    // An empty status string clears the lock. ProcessNoteLock passes "L" through
                    // the matching note call to set it.
                    db.LockProjectInfo("", selectedProjectId);
                    // The note count is checked first, so the note-level unlock only runs when the
                    // project actually has notes.
                    ret = db.SelectNoteCount(selectedProjectId);
                    if (ret > 0)
                        db.LockNoteInfoPrjId("", selectedProjectId);

                    var content = (ContentInfo)contentListView.Items[selectedProjectIndex];
                    content.PrjStatus2 = "";
                    // SetProjectStatusIcon takes the item by ref so it can reset its icon fields
                    // from PrjStatus2. Items.Refresh then makes the list view redraw the item that
                    // was changed in place.
                    SetProjectStatusIcon(ref content);
                    contentListView.Items.Refresh();

                    // notelistView only holds notes of CurrentProjectInfo. Its rows are touched
                    // only when the unlocked project is that one, otherwise they belong to a
                    // different project.
                    if (CurrentProjectInfo.PrjId == selectedProjectId)
                    {
                        CurrentProjectInfo.Status2 = "";
                        ret = notelistView.Items.Count;
                        if (ret > 0)
                        {
                            // Every listed note is cleared, not just the locked ones, because the
                            // whole project has been unlocked.
                            for (int i = 0; i < ret; i++)
                            {
                                var note = (NoteInfo)notelistView.Items[i];
                                note.NoteStatus2 = "";
                                SetNoteStatusIcon(ref note);
                            }
                            notelistView.Items.Refresh();
                        }
                    }

                    // Menu enablement depends on the lock state just changed, so it is recomputed
                    // last.
                    SetMenuButton();
                }
                else
                {
                    // getRequestUnLockContent returns 1 on success. Any other code is passed to
                    // DrawPopupMsg along with the strErrorCode and strStatusCode fields, and the
                    // list items are left unchanged.
                    ret = getRequestUnLockContent(selectedProjectId);
                    if (ret == 1)
                    {
                        var content = (ContentInfo)contentListView.Items[selectedProjectIndex];
                        content.PrjStatus2 = "";
                        SetProjectStatusIcon(ref content);
                        contentListView.Items.Refresh();

                        if (CurrentProjectInfo.PrjId == selectedProjectId)
                        {
                            CurrentProjectInfo.Status2 = "";
                            ret = notelistView.Items.Count;
                            if (ret > 0)
                            {
                                for (int i = 0; i < ret; i++)
                                {
                                    var note = (NoteInfo)notelistView.Items[i];
                                    note.NoteStatus2 = "";
                                    SetNoteStatusIcon(ref note);
                                }
                                notelistView.Items.Refresh();
                            }
                        }

                        SetMenuButton();
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ ProcessProjectUnLock Ended ============");
        }

        /// <summary>
        /// Removes the preserve PDF of one note and resets that note to status "R". The
        /// confirmation window is closed first. The note worked on is CurrentNoteInfo when it is
        /// the selected note, and otherwise SelectedNoteInfo, so the open note and a merely
        /// selected note are updated through different objects.
        /// </summary>
        public void ProcessPdfDelete(PdfDeleteWindow window)
        {
            logger.Debug("============ ProcessPdfDelete Started ============");
            try
            {
                window.Close();

                int ret = 0;
                if (CurFolderStatus == AppStatus.Person)
                {
                    // In the Person branch the match is against selectedNoteId, while the shared
                    // branch below compares with SelectedNoteInfo.NoteId.
                    if (CurrentNoteInfo.NoteId == selectedNoteId)
                    {
                        // A note with no preserve file is skipped silently: no file is deleted, no
                        // status changes and no message is shown.
                        if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                        {
                            logger.Debug("btnPreDelete_Click Current Note Delete PreserveFile id =====> " + CurrentNoteInfo.PreserveFile);
                            // DeleteFile is given the preserve file id stored on the note, not a
                            // full path.
                            DeleteFile(CurrentNoteInfo.PreserveFile);
                            CurrentNoteInfo.Status = "R";
                            CurrentNoteInfo.PreserveFile = "";
                            // Status and preserve-file columns are written by two separate calls,
                            // and both must run for the stored note to match the object.
                            db.UpdateNoteStatus(CurrentNoteInfo);
                            db.UpdatePreserveFileNoteInfo(CurrentNoteInfo);
                            // The note is reloaded from the database into CurrentNoteInfo and
                            // CurrentPreserveFileInfo. Only if that reload succeeds are
                            // SelectedNoteInfo, the note list, the detail pane and the menu
                            // refreshed, so both in-memory copies of the same note end up
                            // identical.
                            if (GetNoteInfo(ref CurrentNoteInfo, ref CurrentPreserveFileInfo, CurrentNoteInfo.NoteId))
                            {
                                GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, CurrentNoteInfo.NoteId);
                                GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Person);
                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                SetMenuButton();
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                        {
                            logger.Debug("btnPreDelete_Click Select Note Delete PreserveFile id =====> " + CurrentNoteInfo.PreserveFile);
                            DeleteFile(SelectedNoteInfo.PreserveFile);
                            SelectedNoteInfo.Status = "R";
                            SelectedNoteInfo.PreserveFile = "";
                            db.UpdateNoteStatus(SelectedNoteInfo);
                            db.UpdatePreserveFileNoteInfo(SelectedNoteInfo);
                            // Here only SelectedNoteInfo is reloaded, because the deleted file
                            // belongs to a note other than the open one.
                            if (GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, SelectedNoteInfo.NoteId))
                            {
                                GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Person);
                                SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                                SetMenuButton();
                            }
                        }
                    }
                }
                else
                {
                    if (CurrentNoteInfo.NoteId == SelectedNoteInfo.NoteId)
                    {
                        // The shared path needs two server calls, both returning 1:
                        // getRequestPdfDelete removes the file, then getRequestModifyNote sends
                        // the note with status "R" and no preserve file. If the second call fails,
                        // the local object has already been changed even though the server copy
                        // was not updated.
                        ret = getRequestPdfDelete(CurrentNoteInfo.NoteId);
                        if (ret == 1)
                        {
                            CurrentNoteInfo.Status = "R";
                            CurrentNoteInfo.PreserveFile = "";
                            // getRequestModifyNote takes a list, so the single note is wrapped in
                            // a one-element list.
                            var list = new List<StructNoteInfo>();
                            list.Add(CurrentNoteInfo);
                            ret = getRequestModifyNote(list);
                            if (ret == 1)
                            {
                                // The list is reloaded from the shared source so the row shows the
                                // server's new state.
                                GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                SetMenuButton();
                                // Only the shared path shows a completion dialog; the Person path
                                // finishes without one.
                                DrawResultMsgWindow("보존 파일 삭제 완료", "보존 파일이 정상적으로 삭제되었습니다.");
                            }
                            else
                            {
                                logger.Error("Preserve file delete failed!! prjid =====> " + selectedProjectId);
                                DrawPopupMsg(strErrorCode, strStatusCode, ret);
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, ret);
                        }
                    }
                    else
                    {
                        ret = getRequestPdfDelete(SelectedNoteInfo.NoteId);
                        if (ret == 1)
                        {
                            SelectedNoteInfo.Status = "R";
                            SelectedNoteInfo.PreserveFile = "";
                            var list = new List<StructNoteInfo>();
                            list.Add(SelectedNoteInfo);
                            ret = getRequestModifyNote(list);
                            if (ret == 1)
                            {
                                GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                                SetMenuButton();
                                DrawResultMsgWindow("보존 파일 삭제 완료", "보존 파일이 정상적으로 삭제되었습니다.");
                            }
                            else
                            {
                                logger.Error("Preserve file delete failed!! prjid =====> " + selectedProjectId);
                                DrawPopupMsg(strErrorCode, strStatusCode, ret);
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, ret);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
            logger.Debug("============ ProcessPdfDelete Ended ============");
        }

        /// <summary>
        /// Deletes the selected notes, either several at once through notelistView.SelectedItems or
        /// one through selectedNoteId. If a note being deleted is open in axOffice, the document is
        /// saved and closed first, but only when Save returns true; otherwise it stays open.
        /// Afterwards the list is reloaded and the detail pane is cleared in every branch.
        /// </summary>
        public void ProcessNoteDelete(NoteDeleteWindow window)
        {
            logger.Debug("============ ProcessNoteDelete Started ============");
            try
            {
                window.Close();

                int ret = 0;
                if (CurFolderStatus == AppStatus.Person)
                {
                    // The multi-select path assumes selectedNoteCount matches
                    // notelistView.SelectedItems.Count; a larger count would index past the
                    // selection.
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            var note = (NoteInfo)notelistView.SelectedItems[i];
                            logger.Debug("noteid =====> " + note.Uid);
                            // Only the note currently open in the viewer needs saving and closing,
                            // and the window title is reset so it no longer names the deleted
                            // document.
                            if (CurrentNoteInfo.NoteId == note.Uid)
                            {
                                if (axOffice.IsOpened)
                                {
                                    if (axOffice.Save())
                                    {
                                        axOffice.Close();
                                        SetWindowTitle(null);
                                    }
                                }
                            }
                            // SelectNoteInfo fills SelectedNoteInfo from the database, reusing it
                            // as scratch space, so after the loop it holds the last deleted note.
                            // If the lookup fails, that note's files and rows are left untouched
                            // with no message.
                            if (db.SelectNoteInfo(ref SelectedNoteInfo, note.Uid))
                            {
                                // The note file and the preserve file are removed from disk before
                                // the database rows, and each is skipped when its id is blank.
                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                    DeleteFile(SelectedNoteInfo.NoteFile);
                                if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                    DeleteFile(SelectedNoteInfo.PreserveFile);
                                db.DeleteNoteInfoNoteId(note.Uid);
                                // Sign records are keyed by note id and are removed together with
                                // the note row.
                                db.DeleteSignInfo(note.Uid);
                            }
                        }
                    }
                    else
                    {
                        if (CurrentNoteInfo.NoteId == selectedNoteId)
                        {
                            if (axOffice.IsOpened)
                            {
                                if (axOffice.Save())
                                {
                                    axOffice.Close();
                                    SetWindowTitle(null);
                                }
                            }
                        }
                        logger.Debug("noteid =====> " + selectedNoteId);
                        if (db.SelectNoteInfo(ref SelectedNoteInfo, selectedNoteId))
                        {
                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.NoteFile))
                                DeleteFile(SelectedNoteInfo.NoteFile);
                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                DeleteFile(SelectedNoteInfo.PreserveFile);
                            db.DeleteNoteInfoNoteId(selectedNoteId);
                            db.DeleteSignInfo(selectedNoteId);
                        }
                    }
                    // The list is reloaded from the database so the deleted rows disappear.
                    GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Person);
                }
                else
                {
                    if (selectedNoteCount > 1)
                    {
                        // In the shared path all ids go out in one getRequestDeleteNote call. A
                        // failure therefore shows a single popup for the whole batch, and the
                        // server decides whether any of them were removed.
                        List<string> noteId = new List<string>();
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            var note = (NoteInfo)notelistView.SelectedItems[i];
                            logger.Debug("noteid =====> " + note.Uid);
                            noteId.Add(note.Uid);
                            if (CurrentNoteInfo.NoteId == note.Uid)
                            {
                                if (axOffice.IsOpened)
                                {
                                    if (axOffice.Save())
                                    {
                                        axOffice.Close();
                                        SetWindowTitle(null);
                                    }
                                }
                            }
                        }
                        ret = getRequestDeleteNote(noteId);
                        if (ret != 1)
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, ret);
                        }
                    }
                    else
                    {
                        List<string> noteId = new List<string>();
                        if (CurrentNoteInfo.NoteId == selectedNoteId)
                        {
                            if (axOffice.IsOpened)
                            {
                                if (axOffice.Save())
                                {
                                    axOffice.Close();
                                    SetWindowTitle(null);
                                }
                            }
                        }
                        logger.Debug("noteid =====> " + selectedNoteId);
                        noteId.Add(selectedNoteId);
                        ret = getRequestDeleteNote(noteId);
                        if (ret != 1)
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, ret);
                        }
                    }

                    // The shared list is reloaded whatever the result, so the screen shows what
                    // the server still holds.
                    GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                }
                // The detail pane is cleared even when the deleted note was not the one displayed.
                ClearNoteDetailInfo();
                SetMenuButton();
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
            logger.Debug("============ ProcessNoteDelete Ended ============");
        }

        /// <summary>
        /// Sets the lock marker "L" on the selected notes. In the Person branch it goes to the
        /// database; in the shared branch it goes through one server request per note, and only
        /// confirmed notes get the marker on screen.
        /// </summary>
        public void ProcessNoteLock(NoteLockWindow window)
        {
            try
            {
                window.Close();
                logger.Debug("============ ProcessNoteLock Started ============");

                int ret = 0;
                if (CurFolderStatus == AppStatus.Person)
                {
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            // Multi-select items come from SelectedItems, while the single path
                            // below picks the row by selectedNoteIndex from Items, so that index
                            // has to match selectedNoteId.
                            var note = (NoteInfo)notelistView.SelectedItems[i];
                            logger.Debug("noteid =====> " + note.Uid);
                            // Storage is updated by id and the on-screen object is updated in
                            // place, so both views of the note agree without reloading the list.
                            db.LockNoteInfoNoteId("L", note.Uid);
                            note.NoteStatus2 = "L";
                            SetNoteStatusIcon(ref note);
                        }
                        notelistView.Items.Refresh();
                    }
                    else
                    {
                        logger.Debug("noteid =====> " + selectedNoteId);
                        db.LockNoteInfoNoteId("L", selectedNoteId);
                        var note = (NoteInfo)notelistView.Items[selectedNoteIndex];
                        note.NoteStatus2 = "L";
                        SetNoteStatusIcon(ref note);
                        notelistView.Items.Refresh();
                    }
                }
                else
                {
                    if (selectedNoteCount > 1)
                    {
                        // Each note is sent in its own request, so failures are reported per note
                        // and do not stop the loop. For example, with three selected notes where
                        // the second fails, the first and third are locked and one popup appears.
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            var note = (NoteInfo)notelistView.SelectedItems[i];
                            logger.Debug("noteid =====> " + note.Uid);
                            List<string> noteId = new List<string>();
                            noteId.Add(note.Uid);
                            ret = getRequestLockNote(noteId);
                            if (ret == 1)
                            {
                                note.NoteStatus2 = "L";
                                SetNoteStatusIcon(ref note);
                            }
                            else
                            {
                                DrawPopupMsg(strErrorCode, strStatusCode, ret);
                            }
                        }
                        // A single Refresh after the loop redraws all changed rows at once.
                        notelistView.Items.Refresh();
                    }
                    else
                    {
                        logger.Debug("noteid =====> " + selectedNoteId);
                        List<string> noteId = new List<string>();
                        noteId.Add(selectedNoteId);
                        ret = getRequestLockNote(noteId);
                        if (ret == 1)
                        {
                            var note = (NoteInfo)notelistView.Items[selectedNoteIndex];
                            note.NoteStatus2 = "L";
                            SetNoteStatusIcon(ref note);
                            notelistView.Items.Refresh();
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, ret);
                        }
                    }
                }
                SetMenuButton();
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
            logger.Debug("============ ProcessNoteLock Ended ============");
        }

        /// <summary>
        /// Changes the account password on the server. When not logged in (bLogin false), it first
        /// logs in with the stored strUserId and strUserPw and sets bLogin, and does not attempt
        /// the change if that login fails. On success the new password replaces both the saved
        /// application setting and strUserPw.
        /// </summary>
        public void ProcessChangePassword(SharedSettingWindow window, string oldPassword, string newPassword)
        {
            try
            {
                int ret = 0;
                window.Close();
                logger.Debug("============ ProcessChangePassword Started ============");
                if (bLogin)
                {
                    ret = getRequestChangePassword(oldPassword, newPassword);
                    if (ret == 1)
                    {
                        // The setting and strUserPw are updated together so that a later automatic
                        // login uses the new password. Settings.Save persists the value beyond
                        // this session.
                        Properties.Settings.Default.Password = newPassword;
                        Properties.Settings.Default.Save();
                        strUserPw = newPassword;
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    }
                }
                else
                {
                    // A failed login ends the attempt here; its return code goes to DrawPopupMsg.
                    ret = getRequestLogin(strUserId, strUserPw);
                    if (ret == 1)
                    {
                        bLogin = true;
                        ret = getRequestChangePassword(oldPassword, newPassword);
                        if (ret == 1)
                        {
                            Properties.Settings.Default.Password = newPassword;
                            Properties.Settings.Default.Save();
                            strUserPw = newPassword;
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, ret);
                        }
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ ProcessChangePassword Ended ============");
        }

        /// <summary>
        /// Removes the lock marker from the selected notes; it mirrors ProcessNoteLock but has no
        /// dialog window to close. In multi-select only notes whose NoteStatus2 is "L" are sent,
        /// while the single-note path sends the unlock for selectedNoteId without checking its
        /// current marker.
        /// </summary>
        public void ProcessNoteUnLock()
        {
            try
            {
                int ret = 0;
                logger.Debug("============ ProcessNoteUnLock Started ============");
                if (CurFolderStatus == AppStatus.Person)
                {
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            var note = (NoteInfo)notelistView.SelectedItems[i];
                            // NoteStatus2 must not be null here, since Equals is called on it.
                            // Unlocked notes in the selection are skipped, which avoids needless
                            // writes or requests.
                            if (note.NoteStatus2.Equals("L"))
                            {
                                logger.Debug("noteid =====> " + note.Uid);
                                // An empty status string clears the lock, the inverse of the "L"
                                // written by ProcessNoteLock.
                                db.LockNoteInfoNoteId("", note.Uid);
                                note.NoteStatus2 = "";
                                SetNoteStatusIcon(ref note);
                            }
                        }
                        notelistView.Items.Refresh();
                    }
                    else
                    {
                        logger.Debug("noteid =====> " + selectedNoteId);
                        db.LockNoteInfoNoteId("", selectedNoteId);
                        var note = (NoteInfo)notelistView.Items[selectedNoteIndex];
                        note.NoteStatus2 = "";
                        SetNoteStatusIcon(ref note);
                        notelistView.Items.Refresh();
                    }
                }
                else
                {
                    if (selectedNoteCount > 1)
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            var note = (NoteInfo)notelistView.SelectedItems[i];
                            if (note.NoteStatus2.Equals("L"))
                            {
                                logger.Debug("noteid =====> " + note.Uid);
                                List<string> noteId = new List<string>();
                                noteId.Add(note.Uid);
                                // One request per locked note, as in ProcessNoteLock, so each
                                // failure gets its own popup and the loop goes on.
                                ret = getRequestUnlockNote(noteId);
                                if (ret == 1)
                                {
                                    note.NoteStatus2 = "";
                                    SetNoteStatusIcon(ref note);
                                }
                                else
                                {
                                    DrawPopupMsg(strErrorCode, strStatusCode, ret);
                                }
                            }
                        }
                        notelistView.Items.Refresh();
                    }
                    else
                    {
                        logger.Debug("noteid =====> " + selectedNoteId);
                        List<string> noteId = new List<string>();
                        noteId.Add(selectedNoteId);
                        ret = getRequestUnlockNote(noteId);
                        if (ret == 1)
                        {
                            var note = (NoteInfo)notelistView.Items[selectedNoteIndex];
                            note.NoteStatus2 = "";
                            SetNoteStatusIcon(ref note);
                            notelistView.Items.Refresh();
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, ret);
                        }
                    }
                }
                SetMenuButton();
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ ProcessNoteUnLock Ended ============");
        }

        /// <summary>
        /// Signs the open note by turning it into a preserve PDF and stamping it through the Java
        /// jar in mode "1". The document is saved first, and nothing further happens unless
        /// axOffice was open and Save returned true. The work runs on a background thread while
        /// pWindow is shown. A PDF is recorded as the note's preserve file and the status becomes
        /// "S" only when conversion succeeds, the PDF is not locked and the jar exits with 0.
        /// </summary>
        public void ProcessSign(SignWindow window)
        {
            logger.Debug("============ ProcessSign Started ============");
            try
            {
                window.Close();
                SetProgressPosition();

                bool result = false;
                bool IsSave = false;
                // IsSave stays false when no document is open, so in that case the method returns
                // after SetProgressPosition without showing any message.
                if (axOffice.IsOpened) IsSave = axOffice.Save();
                if (IsSave.Equals(true))
                {
                    // This handler branches on CurNoteStatus, not on CurFolderStatus as the lock
                    // and delete handlers do.
                    if (CurNoteStatus == AppStatus.Person)
                    {
                        Thread thread = new Thread(() =>
                        {
                            // The new GUID serves both as the preserve file id stored on the note
                            // and as the PDF's base name, giving "<guid>.pdf" in strVinePath.
                            CurrentNoteInfo.PreserveFile = Guid.NewGuid().ToString();

                            var srcPath = Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                            // Conversion reads a "_copy" of the note file rather than the note
                            // file itself; the copy is removed by DeleteOldFile once the thread
                            // finishes.
                            var destPath = Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + "_copy" + CurrentFileInfo.ContentType);
                            FileCopy(srcPath, destPath);
                            var tgtPath = Path.Combine(strVinePath, CurrentNoteInfo.PreserveFile + ".pdf");
                            result = ConvertToPdf(CurrentNoteInfo.NoteType, destPath, tgtPath);
                            if (result)
                            {
                                // IsFileLocked with 1 is checked before the jar is run on the PDF.
                                // If the file is locked, neither branch below runs: no message is
                                // shown and PreserveFile keeps the new GUID.
                                if (!IsFileLocked(tgtPath, 1))
                                {
                                    string param;
                                    string args1 = tgtPath;
                                    // The sign image path is built from SignFileInfo but is passed
                                    // only when its FileId is not blank.
                                    string args2 = strVinePath + "\\" + SignFileInfo.FileId + SignFileInfo.ContentType;
                                    // The user name is wrapped in quotes and inner quotes are
                                    // backslash-escaped, so a name like A"B becomes "A\"B" and
                                    // stays one argument. A null name becomes an empty quoted
                                    // argument.
                                    var escapeArgsName = string.Format("\"{0}\"", (CurrentUserInfo.UserName ?? "").Replace("\"", "\\\""));
                                    // Without a sign image the jar gets mode 1 followed by PDF,
                                    // name and font. With one, it gets PDF, image, name and font.
                                    // Each path is quoted so spaces do not split arguments.
                                    if (string.IsNullOrWhiteSpace(SignFileInfo.FileId))
                                    {
                                        var exe = string.Format("\"{0}\"", strJarFileName);
                                        var escapeArgs01 = string.Format("\"{0}\"", args1);
                                        var escapeArgsFont = string.Format("\"{0}\"", strFontPath);

                                        param = "-jar " + exe + " 1 " + escapeArgs01 + " " + escapeArgsName + " " + escapeArgsFont;
                                    }
                                    else
                                    {
                                        var exe = string.Format("\"{0}\"", strJarFileName);
                                        var escapeArgs01 = string.Format("\"{0}\"", args1);
                                        var escapeArgs02 = string.Format("\"{0}\"", args2);
                                        var escapeArgsFont = string.Format("\"{0}\"", strFontPath);

                                        param = "-jar " + exe + " 1 " + escapeArgs01 + " " + escapeArgs02 + " " + escapeArgsName + " " + escapeArgsFont;
                                    }

                                    var p = new ProcessStartInfo();
                                    // UseShellExecute must be false for CreateNoWindow to take
                                    // effect, so java.exe runs without a console window.
                                    var javaPath = string.Format("\"{0}\"", strJavaHome + "\\java.exe");
                                    p.FileName = javaPath;
                                    p.Arguments = param;
                                    p.CreateNoWindow = true;
                                    p.UseShellExecute = false;

                                    var process = new Process();
                                    process.StartInfo = p;
                                    process.Start();
                                    // WaitForExit blocks only this worker thread; the UI stays
                                    // responsive while pWindow is shown.
                                    process.WaitForExit();
                                    // Exit code 0 is the only value treated as success; any other
                                    // code leads to the failure message.
                                    result = process.ExitCode == 0;
                                    process.Close();

                                    if (result)
                                    {
                                    // The file record is keyed by the preserve id and project id,
                                    // named after the note title plus ".pdf", and sized from the
                                    // generated PDF.
                                    var info = new StructFileInfo(CurrentNoteInfo.PreserveFile, CurrentNoteInfo.PrjId);
                                    info.ContentType = ".pdf";
                                    info.Name = CurrentNoteInfo.NoteTitle + info.ContentType;
                                    info.Path = strVinePath;
                                    info.FileSize = GetFileSize(tgtPath);
                                    db.InsertFileInfo(info);
                                    CurrentPreserveFileInfo = info;

                                    // Status "S" makes SetSignBtnStatus disable btnSign and enable
                                    // btnInspect and btnCertificate. Status, preserve file and
                                    // sign info are written in three separate calls.
                                    CurrentNoteInfo.Status = "S";
                                    db.UpdateNoteStatus(CurrentNoteInfo);
                                    db.UpdatePreserveFileNoteInfo(CurrentNoteInfo);
                                    db.UpdateSignInfo(CurrentNoteInfo);

                                    // List and detail controls belong to the UI thread, so they
                                    // are refreshed through Dispatcher.Invoke, which also waits
                                    // until that work has run.
                                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Person);
                                        SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                    }));
                                    }
                                    else
                                    {
                                        MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
                                        CurrentNoteInfo.PreserveFile = "";
                                    }
                                }
                            }
                            else
                            {
                                // Conversion failure clears PreserveFile so the note is not left
                                // pointing at a PDF that was never made.
                                MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
                                CurrentNoteInfo.PreserveFile = "";
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                }));
                            }

                            // The temporary copy is removed on every path that reaches this point,
                            // whether or not signing succeeded.
                            DeleteOldFile(destPath);

                            // pWindow is hidden and the menu recomputed last, after all results
                            // are stored.
                            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                SetMenuButton();
                                pWindow.Hide();
                            }));
                            logger.Debug("============ ProcessSign Thread Ended ============");
                        });
                        thread.Start();
                        logger.Debug("============ ProcessSign Thread Start ============");
                        pWindow.Show();
                    }
                    else
                    {
                        // The shared variant reads the note file from strTempPath using the
                        // extension of OrgFileName and writes the PDF to strTempPath. Instead of a
                        // database insert, it uploads through SaveFileUpload and then pulls the
                        // note back from the server.
                        Thread thread = new Thread(delegate ()
                        {
                            string strExt = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                            CurrentNoteInfo.PreserveFile = Guid.NewGuid().ToString();

                            var srcPath = Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + strExt);
                            var destPath = Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + "_copy" + CurrentFileInfo.ContentType);
                            FileCopy(srcPath, destPath);
                            var tgtPath = Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
                            result = ConvertToPdf(CurrentNoteInfo.NoteType, destPath, tgtPath);
                            if (result)
                            {
                                if (!IsFileLocked(tgtPath, 1))
                                {
                                    string param;
                                    string args1 = tgtPath;
                                    string args2 = strVinePath + "\\" + SignFileInfo.FileId + SignFileInfo.ContentType;
                                    var escapeArgsName = string.Format("\"{0}\"", (CurrentUserInfo.UserName ?? "").Replace("\"", "\\\""));
                                    if (string.IsNullOrWhiteSpace(SignFileInfo.FileId))
                                    {
                                        var exe = string.Format("\"{0}\"", strJarFileName);
                                        var escapeArgs01 = string.Format("\"{0}\"", args1);
                                        var escapeArgsFont = string.Format("\"{0}\"", strFontPath);

                                        param = "-jar " + exe + " 1 " + escapeArgs01 + " " + escapeArgsName + " " + escapeArgsFont;
                                    }
                                    else
                                    {
                                        var exe = string.Format("\"{0}\"", strJarFileName);
                                        var escapeArgs01 = string.Format("\"{0}\"", args1);
                                        var escapeArgs02 = string.Format("\"{0}\"", args2);
                                        var escapeArgsFont = string.Format("\"{0}\"", strFontPath);

                                        param = "-jar " + exe + " 1 " + escapeArgs01 + " " + escapeArgs02 + " " + escapeArgsName + " " + escapeArgsFont;
                                    }

                                    var p = new ProcessStartInfo();
                                    var javaPath = string.Format("\"{0}\"", strJavaHome + "\\java.exe");
                                    p.FileName = javaPath;
                                    p.Arguments = param;
                                    p.CreateNoWindow = true;
                                    p.UseShellExecute = false;

                                    var process = new Process();
                                    process.StartInfo = p;
                                    process.Start();
                                    process.WaitForExit();
                                    result = process.ExitCode == 0;
                                    process.Close();

                                    if (result)
                                    {
                                    var info = new StructFileInfo(CurrentNoteInfo.PreserveFile, CurrentNoteInfo.PrjId);
                                    info.ContentType = ".pdf";
                                    info.Name = CurrentNoteInfo.NoteTitle + info.ContentType;
                                    info.Path = strTempPath;
                                    info.FileSize = GetFileSize(tgtPath);
                                    CurrentPreserveFileInfo = info;

                                    CurrentNoteInfo.Status = "S";
                                    // SaveFileUpload and getRequestNoteInfo run inside
                                    // Dispatcher.Invoke, so they execute on the UI thread while
                                    // this worker waits for them.
                                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        result = SaveFileUpload();
                                        if (result)
                                        {
                                            List<string> noteId = new List<string>();
                                            noteId.Add(CurrentNoteInfo.NoteId);
                                            int ret = getRequestNoteInfo(noteId, CurrentNoteInfo.PrjId, false);
                                            if (ret == 1)
                                            {
                                                // CurrentNoteInfo is replaced by the matching entry
                                                // of sharedNoteInfoList as returned by the server.
                                                // If no entry matches, the local object is kept.
                                                for (int i = 0; i < sharedNoteInfoList.Count; i++)
                                                {
                                                    if (CurrentNoteInfo.NoteId.Equals(sharedNoteInfoList[i].NoteId))
                                                    {
                                                        CurrentNoteInfo = sharedNoteInfoList[i];
                                                    }
                                                }

                                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                            }
                                        }
                                    }));
                                    }
                                    else
                                    {
                                        MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
                                        CurrentNoteInfo.PreserveFile = "";
                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
                                CurrentNoteInfo.PreserveFile = "";
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                }));
                            }

                            DeleteOldFile(destPath);

                            // The menu update and the progress hide are two separate dispatcher
                            // calls, run in this order.
                            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                SetMenuButton();
                            }));

                            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                pWindow.Hide();
                            }));
                            logger.Debug("============ ProcessSign Thread Ended ============");
                        });
                        thread.Start();
                        logger.Debug("============ ProcessSign Thread Start ============");
                        pWindow.Show();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Verifies a note's signature with the Java jar. The sign text is written to a temporary
        /// ".sig" file, then type 0 checks the note's preserve PDF in mode "5" and any other type
        /// checks the file at extFilePath in mode "6". The result is shown on the UI thread and the
        /// .sig file is deleted.
        /// </summary>
        public void ProcessInspect(InspectWindow window, int type, string extFilePath)
        {
            // result is captured by the worker lambda, and in the shared branch it is also
            // assigned from a dispatcher callback.
            bool result = false;
            logger.Debug("============ ProcessInspect Started ============");
            try
            {
                window.Close();
                SetProgressPosition();
                if (CurNoteStatus == AppStatus.Person)
                {
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            // A fresh GUID name keeps the temporary signature file from clashing
                            // with another run.
                            var tmp = Guid.NewGuid().ToString();
                            var sigPath = strVinePath + "\\" + tmp + ".sig";

                            // get sign information
                            var signText = GetNoteSign(CurrentNoteInfo.NoteId);
                            // Encoding.ASCII writes any non-ASCII character as '?', so the sign
                            // text has to be plain ASCII to pass through unchanged.
                            File.WriteAllText(sigPath, signText, Encoding.ASCII);

                            string param;
                            // The argument order differs between modes: mode 5 gets the PDF then
                            // the .sig file, and mode 6 gets the .sig file then the external file.
                            if (type == 0)
                            {
                                var filePath = strVinePath + "\\" + CurrentNoteInfo.PreserveFile + ".pdf";
                                var exe = string.Format("\"{0}\"", strJarFileName);
                                var escapeArgs01 = string.Format("\"{0}\"", filePath);
                                var escapeArgs02 = string.Format("\"{0}\"", sigPath);

                                param = "-jar " + exe + " 5 " + escapeArgs01 + " " + escapeArgs02;
                            }
                            else
                            {
                                var filePath = extFilePath;
                                var exe = string.Format("\"{0}\"", strJarFileName);
                                var escapeArgs01 = string.Format("\"{0}\"", sigPath);
                                var escapeArgs02 = string.Format("\"{0}\"", filePath);

                                param = "-jar " + exe + " 6 " + escapeArgs01 + " " + escapeArgs02;
                            }

                            // The jar only runs when the .sig file is not locked; otherwise result
                            // stays false and the failure message is shown.
                            if (!IsFileLocked(sigPath, 1))
                            {
                                var p = new ProcessStartInfo();
                                var javaPath = string.Format("\"{0}\"", strJavaHome + "\\java.exe");
                                p.FileName = javaPath;
                                p.Arguments = param;
                                p.CreateNoWindow = true;
                                p.UseShellExecute = false;

                                var process = new Process();
                                process.StartInfo = p;
                                process.Start();
                                process.WaitForExit();
                                result = process.ExitCode == 0;
                                process.Close();
                            }

                            if (result)
                            {
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                    DrawResultMsgWindow("검  증  완  료", "해당 전자문서의 서명 검증이 완료되었습니다.\n문서는 위조·변조되지 않았습니다.");
                                }));
                            }
                            else
                            {
                                // Any failure reaches this message, whether it is a locked file or
                                // a non-zero jar exit.
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                    MessageBox.Show("보존 파일(PDF) 생성을 실패하였습니다.\n다시 시도해 보시기 바랍니다.", "검  증  오  류");
                                }));
                            }

                            // If an exception is thrown earlier, the catch below only logs, so the
                            // .sig file is not deleted and pWindow is not hidden on that path.
                            File.Delete(sigPath);
                        }
                        catch (Exception ie)
                        {
                            logger.Error("Exception msg => " + ie.Message);
                            logger.Error("Exception => " + ie.StackTrace);
                        }
                        
                        logger.Debug("============ ProcessInspect Thread Ended ============");
                    });
                    thread.Start();
                    logger.Debug("============ ProcessInspect Thread Start ============");
                    pWindow.Show();
                }
                else
                {
                    // The shared variant first saves the note through SaveNoteInfo on the UI
                    // thread and takes the sign text from the server. It then sends the preserve
                    // PDF and .sig file with getRequestShareFile, and runs the jar only if that
                    // returns 1.
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            string strExt = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                            var pdf = strTempPath + "\\" + CurrentNoteInfo.PreserveFile + ".pdf";
                            var tmp = Guid.NewGuid().ToString();
                            var sigPath = strVinePath + "\\" + tmp + ".sig";

                            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                result = SaveNoteInfo(CurrentNoteInfo.NoteId);
                            }));

                            if (result)
                            {
                                var signText = GetNoteSignFromServer(CurrentNoteInfo.NoteId);
                                File.WriteAllText(sigPath, signText, Encoding.ASCII);
                                
                                string param;
                                if (type == 0)
                                {
                                    var filePath = strTempPath + "\\" + CurrentNoteInfo.PreserveFile + ".pdf";
                                    var exe = string.Format("\"{0}\"", strJarFileName);
                                    var escapeArgs01 = string.Format("\"{0}\"", filePath);
                                    var escapeArgs02 = string.Format("\"{0}\"", sigPath);

                                    param = "-jar " + exe + " 5 " + escapeArgs01 + " " + escapeArgs02;
                                }
                                else
                                {
                                    var filePath = extFilePath;
                                    var exe = string.Format("\"{0}\"", strJarFileName);
                                    var escapeArgs01 = string.Format("\"{0}\"", sigPath);
                                    var escapeArgs02 = string.Format("\"{0}\"", filePath);

                                    param = "-jar " + exe + " 6 " + escapeArgs01 + " " + escapeArgs02;
                                }
                                string errorMsg;
                                int ret = getRequestShareFile(pdf, sigPath, CurrentNoteInfo.OrgFileName, CurrentNoteInfo.NoteId, out errorMsg);
                                if (ret == 1)
                                {
                                    // result is reset so that it still carries the value from
                                    // SaveNoteInfo only if the jar actually ran; a locked .sig
                                    // file therefore counts as a failure.
                                    result = false;
                                    if (!IsFileLocked(sigPath, 1))
                                    {
                                        var p = new ProcessStartInfo();
                                        var javaPath = string.Format("\"{0}\"", strJavaHome + "\\java.exe");
                                        p.FileName = javaPath;
                                        p.Arguments = param;
                                        p.CreateNoWindow = true;
                                        p.UseShellExecute = false;

                                        var process = new Process();
                                        process.StartInfo = p;
                                        process.Start();
                                        process.WaitForExit();
                                        result = process.ExitCode == 0;
                                        process.Close();
                                    }
                                }
                                else
                                {
                                    // A failed share request shows the server's error popup and
                                    // then also falls through to the failure message below.
                                    DrawPopupMsg(strErrorCode, strStatusCode, ret);
                                    result = false;
                                }
                            }

                            if (result)
                            {
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                    DrawResultMsgWindow("검  증  완  료", "해당 전자문서의 서명 검증이 완료되었습니다.\n문서는 위조·변조되지 않았습니다.");
                                }));
                            }
                            else
                            {
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                    MessageBox.Show("보존 파일(PDF) 생성을 실패하였습니다.\n다시 시도해 보시기 바랍니다.", "검  증  오  류");
                                }));
                            }

                            File.Delete(sigPath);
                        }
                        catch (Exception ie)
                        {
                            logger.Error("Exception msg => " + ie.Message);
                            logger.Error("Exception => " + ie.StackTrace);
                        }

                        logger.Debug("============ ProcessInspect Thread Ended ============");
                    });
                    thread.Start();
                    logger.Debug("============ ProcessInspect Thread Start ============");
                    pWindow.Show();
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Runs the certificate witness check with the Java jar in mode "2", giving it eight quoted
        /// paths in strVinePath. If the jar exits with 0, the text after the last ':' in the note's
        /// "_info" file names the site. For "KOSCOM", the signCert.der and signMsg.der bytes are
        /// sent with getRequestWitness, whose result then decides success; any other site keeps the
        /// jar's result. Temporary files are removed at the end.
        /// </summary>
        public void ProcessCetificateKOSCOM(CertificateWindow window)
        {
            bool bResult = false;
            int iResult = 0;
            logger.Debug("============ ProcessCetificateKOSCOM Started ============");
            try
            {
                window.Close();
                SetProgressPosition();
                if (CurNoteStatus == AppStatus.Person)
                {
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            var pdf = strVinePath + "\\" + CurrentNoteInfo.PreserveFile + ".pdf";
                            var rdf = strVinePath + "\\" + "ServerInfo.rdf";
                            var oiv = strVinePath + "\\" + "OIV";
                            var local_cert = strVinePath + "\\" + "signCert.der";
                            var local_cms = strVinePath + "\\" + "signMsg.der";
                            var infoFilePath = strVinePath + "\\" + CurrentNoteInfo.NoteId + "_info";

                            // GUID-based names give the server certificate and the .wit file a
                            // distinct path on each run, while the other paths are fixed names
                            // reused across runs.
                            var server_cert = Guid.NewGuid().ToString() + "_cert";
                            var server_cert_path = strVinePath + "\\" + server_cert;

                            string witSignText = "";
                            var witSignPath = strVinePath + "\\" + Guid.NewGuid().ToString() + ".wit";

                            // These four files are deleted before the run so none is left from an
                            // earlier run; infoFilePath in particular is read after the jar exits.
                            if (File.Exists(rdf)) File.Delete(rdf);
                            if (File.Exists(local_cms)) File.Delete(local_cms);
                            if (File.Exists(infoFilePath)) File.Delete(infoFilePath);
                            if (File.Exists(server_cert_path)) File.Delete(server_cert_path);

                            // get sign information
                            witSignText = GetNoteSign(CurrentNoteInfo.NoteId);
                            File.WriteAllText(witSignPath, witSignText, Encoding.ASCII);
                            
                            var exe = string.Format("\"{0}\"", strJarFileName);
                            var escapeArgs01 = string.Format("\"{0}\"", pdf);
                            var escapeArgs02 = string.Format("\"{0}\"", rdf);
                            var escapeArgs03 = string.Format("\"{0}\"", oiv);
                            var escapeArgs04 = string.Format("\"{0}\"", local_cert);
                            var escapeArgs05 = string.Format("\"{0}\"", local_cms);
                            var escapeArgs06 = string.Format("\"{0}\"", witSignPath);
                            var escapeArgs07 = string.Format("\"{0}\"", CurrentNoteInfo.SignFile);
                            var escapeArgs08 = string.Format("\"{0}\"", infoFilePath);
                            // The jar receives mode 2 followed by, in order: PDF, rdf, OIV,
                            // signCert.der, signMsg.der, the .wit sign text, the note's SignFile
                            // and the info file path.
                            var param = "-jar " + exe + " 2 " + escapeArgs01 + " " + escapeArgs02 + " " + escapeArgs03 + " " + escapeArgs04 + " " + escapeArgs05 + " " + escapeArgs06 + " " + escapeArgs07 + " " + escapeArgs08;

                            if (!IsFileLocked(witSignPath, 1))
                            {
                                var p = new ProcessStartInfo();
                                var javaPath = string.Format("\"{0}\"", strJavaHome + "\\java.exe");
                                p.FileName = javaPath;
                                p.Arguments = param;
                                p.CreateNoWindow = true;
                                p.UseShellExecute = false;

                                var process = new Process();
                                process.StartInfo = p;
                                process.Start();
                                process.WaitForExit();
                                bResult = process.ExitCode == 0;
                                process.Close();

                                // When the jar fails, signFile is empty, LastIndexOf returns -1
                                // and the site check is skipped. For "abc:KOSCOM", idx is 3 and
                                // Substring(4, 6) yields "KOSCOM". idx must be above 0, so a ':'
                                // in first position is also skipped.
                                var signFile = bResult ? File.ReadAllText(infoFilePath) : "";
                                var idx = signFile.LastIndexOf(":");
                                if (idx > 0)
                                {
                                    var siteType = signFile.Substring(idx + 1, signFile.Length - (idx + 1));
                                    // The match is exact and case-sensitive. Any other site type
                                    // leaves bResult as the jar's exit result.
                                    if (siteType.Equals("KOSCOM"))
                                    {
                                        string errorMsg;
                                        var WitnessData = BinaryInfo.ToByteArray(local_cert);
                                        var WitnessSignData = BinaryInfo.ToByteArray(local_cms);
                                        // getRequestWitness receives the certificate and message
                                        // bytes along with server_cert_path, and only a return of
                                        // 1 counts as success.
                                        iResult = getRequestWitness(CurrentNoteInfo.NoteId, WitnessData, WitnessSignData, server_cert_path, out errorMsg);
                                        if (iResult == 1)
                                        {
                                            bResult = true;
                                        }
                                        else
                                        {
                                            bResult = false;
                                        }
                                    }
                                }
                            }
                            
                            if (bResult)
                            {
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                    DrawResultMsgWindow("인 증 서 확 인 완 료", "인증서 및 해당 전자문서의 인증서 서명검증이 완료되었습니다.\n인증서 및 문서는 위조·변조되지 않았습니다.");
                                }));
                            }
                            else
                            {
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                    MessageBox.Show("보존 파일(PDF) 생성을 실패하였습니다.\n다시 시도해 보시기 바랍니다.", "검  증  오  류");
                                }));
                            }

                            // File.Delete does not throw for a missing file, so these calls also
                            // hold on paths where some files were never created.
                            File.Delete(witSignPath);
                            File.Delete(rdf);
                            File.Delete(local_cms);
                            File.Delete(infoFilePath);
                            File.Delete(server_cert_path);
                        }
                        catch (Exception ie)
                        {
                            logger.Error("Exception msg => " + ie.Message);
                            logger.Error("Exception => " + ie.StackTrace);
                        }

                        logger.Debug("============ ProcessCetificate Thread Ended ============");
                    });
                    thread.Start();
                    logger.Debug("============ ProcessCetificate Thread Start ============");
                    pWindow.Show();
                }
                else
                {
                    // The shared variant saves the note through SaveNoteInfo on the UI thread
                    // first and takes the sign text from the server. It also shows the server
                    // error popup when the witness request fails.
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            string strExt = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                            var pdf = strTempPath + "\\" + CurrentNoteInfo.PreserveFile + ".pdf";
                            var rdf = strVinePath + "\\" + "ServerInfo.rdf";
                            var oiv = strVinePath + "\\" + "OIV";
                            var local_cert = strVinePath + "\\" + "signCert.der";
                            var local_cms = strVinePath + "\\" + "signMsg.der";
                            var infoFilePath = strVinePath + "\\" + CurrentNoteInfo.NoteId + "_info";
                            var server_cert = Guid.NewGuid().ToString() + "_cert";
                            var server_cert_path = strVinePath + "\\" + server_cert;

                            string witSignText = "";
                            var witSignPath = strVinePath + "\\" + Guid.NewGuid().ToString() + ".wit";

                            if (File.Exists(rdf)) File.Delete(rdf);
                            if (File.Exists(local_cms)) File.Delete(local_cms);
                            if (File.Exists(infoFilePath)) File.Delete(infoFilePath);
                            if (File.Exists(server_cert_path)) File.Delete(server_cert_path);

                            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                bResult = SaveNoteInfo(CurrentNoteInfo.NoteId);
                            }));

                            if (bResult)
                            {
                                // get sign information
                                witSignText = GetNoteSignFromServer(CurrentNoteInfo.NoteId);
                                File.WriteAllText(witSignPath, witSignText, Encoding.ASCII);
                                
                                var exe = string.Format("\"{0}\"", strJarFileName);
                                var escapeArgs01 = string.Format("\"{0}\"", pdf);
                                var escapeArgs02 = string.Format("\"{0}\"", rdf);
                                var escapeArgs03 = string.Format("\"{0}\"", oiv);
                                var escapeArgs04 = string.Format("\"{0}\"", local_cert);
                                var escapeArgs05 = string.Format("\"{0}\"", local_cms);
                                var escapeArgs06 = string.Format("\"{0}\"", witSignPath);
                                var escapeArgs07 = string.Format("\"{0}\"", CurrentNoteInfo.SignFile);
                                var escapeArgs08 = string.Format("\"{0}\"", infoFilePath);
                                var param = "-jar " + exe + " 2 " + escapeArgs01 + " " + escapeArgs02 + " " + escapeArgs03 + " " + escapeArgs04 + " " + escapeArgs05 + " " + escapeArgs06 + " " + escapeArgs07 + " " + escapeArgs08;

                                // bResult is reset after SaveNoteInfo so a locked .wit file is
                                // reported as failure instead of keeping the save result.
                                bResult = false;
                                if (!IsFileLocked(witSignPath, 1))
                                {
                                    var p = new ProcessStartInfo();
                                    var javaPath = string.Format("\"{0}\"", strJavaHome + "\\java.exe");
                                    p.FileName = javaPath;
                                    p.Arguments = param;
                                    p.CreateNoWindow = true;
                                    p.UseShellExecute = false;

                                    var process = new Process();
                                    process.StartInfo = p;
                                    process.Start();
                                    process.WaitForExit();
                                    bResult = process.ExitCode == 0;
                                    process.Close();

                                    var signFile = bResult ? File.ReadAllText(infoFilePath) : "";
                                    var idx = signFile.LastIndexOf(":");
                                    if (idx > 0)
                                    {
                                        var siteType = signFile.Substring(idx + 1, signFile.Length - (idx + 1));
                                        if (siteType.Equals("KOSCOM"))
                                        {
                                            string errorMsg;
                                            var WitnessData = BinaryInfo.ToByteArray(local_cert);
                                            var WitnessSignData = BinaryInfo.ToByteArray(local_cms);
                                            iResult = getRequestWitness(CurrentNoteInfo.NoteId, WitnessData, WitnessSignData, server_cert_path, out errorMsg);
                                            if (iResult == 1)
                                            {
                                                bResult = true;
                                            }
                                            else
                                            {
                                                DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                                bResult = false;
                                            }
                                        }
                                    }
                                }
                            }

                            if (bResult)
                            {
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                    DrawResultMsgWindow("인 증 서 확 인 완 료", "인증서 및 해당 전자문서의 인증서 서명검증이 완료되었습니다.\n인증서 및 문서는 위조·변조되지 않았습니다.");
                                }));
                            }
                            else
                            {
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    pWindow.Hide();
                                    MessageBox.Show("보존 파일(PDF) 생성을 실패하였습니다.\n다시 시도해 보시기 바랍니다.", "검  증  오  류");
                                }));
                            }
                            File.Delete(witSignPath);
                            File.Delete(rdf);
                            File.Delete(local_cms);
                            File.Delete(infoFilePath);
                            File.Delete(server_cert_path);
                        }
                        catch (Exception ie)
                        {
                            logger.Error("Exception msg => " + ie.Message);
                            logger.Error("Exception => " + ie.StackTrace);
                        }

                        logger.Debug("============ ProcessInspect Thread Ended ============");
                    });
                    thread.Start();
                    logger.Debug("============ ProcessInspect Thread Start ============");
                    pWindow.Show();
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
            logger.Debug("============ ProcessCetificateKOSCOM Ended ============");
        }

        /// <summary>
        /// No check is performed for this certificate type: the window is closed and the menu state
        /// recomputed.
        /// </summary>
        public void ProcessCetificateKISTA(CertificateWindow window)
        {
            logger.Debug("============ ProcessCetificateKISTA Started ============");
            window.Close();
            SetMenuButton();
            logger.Debug("============ ProcessCetificateKISTA Ended ============");
        }

        /// <summary>
        /// Starts the updater executable in the Update folder under the application's base
        /// directory and ends this application with Environment.Exit(0) once a process object comes
        /// back. A null result shows a retry message. A launch that throws, such as a missing file,
        /// is only logged.
        /// </summary>
        public void ProcessUpdate(UpdateWindow window)
        {
            logger.Debug("============ ProcessUpdate Started ============");
            try
            {
                window.Close();

                Process proc = null;
                // The leading @ on AppDomain is just a verbatim identifier prefix. The path is
                // built by concatenation, so it relies on BaseDirectory ending with a separator.
                proc = System.Diagnostics.Process.Start(@AppDomain.CurrentDomain.BaseDirectory + @"Update\i-Note PC v3.0 Updater.exe");

                if (proc != null)
                {
                    Environment.Exit(0);
                }
                else
                {
                    MessageBox.Show("업데이트 요청이 실패하였습니다.\n잠시 후 다시 시도하여주십시오.", "업데이트 오류");
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ ProcessUpdate Ended ============");
        }

        /// <summary>
        /// Maps a note's Status to the sign-related buttons. "S" disables signing and enables
        /// inspection and certificate checks, "I" disables signing and enables the certificate
        /// check, "T" disables both, and any other value enables signing only. btnInspect is set
        /// only for "S", so in the other cases it keeps its previous state, and Status must not be
        /// null.
        /// </summary>
        private void SetSignBtnStatus(StructNoteInfo noteinfo)
        {
            logger.Debug("============ SetSignBtnStatus Started ============");
            if (noteinfo.Status.Equals("S"))
            {
                btnSign.IsEnabled = false;
                btnInspect.IsEnabled = true;
                btnCertificate.IsEnabled = true;
            }
            else if (noteinfo.Status.Equals("I"))
            {
                btnSign.IsEnabled = false;
                btnCertificate.IsEnabled = true;
            }
            else if (noteinfo.Status.Equals("T"))
            {
                btnSign.IsEnabled = false;
                btnCertificate.IsEnabled = false;
            }
            else
            {
                btnSign.IsEnabled = true;
                btnCertificate.IsEnabled = false;
            }
            logger.Debug("============ SetSignBtnStatus Ended ============");
        }
    }
}
