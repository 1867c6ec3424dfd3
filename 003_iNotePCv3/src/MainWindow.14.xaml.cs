/*
 * Drives the note list pane of the main window and the project delete and lock actions that
 * refresh it. Mouse and key handlers on notelistView keep the shared selection fields
 * (selectedNoteIndex, selectedNoteId, selectedNoteCount, SelectedNoteInfo) in step with the list.
 * They load the chosen note either from the local database through GetNoteInfo or from the server
 * through getRequestNoteInfo and sharedNoteInfoList, depending on CurFolderStatus. They also
 * enable or disable the eight note menu entries, and SetNotelistIcon must then run to match the
 * menu images. AddNoteItem and SetNoteListView build NoteInfo rows from StructNoteInfo data, and
 * the process methods update the database or server before redrawing both lists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Data.SQLite;
using SQLServer_Util;
using Subeditor_Wrapper;
using log4net;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Web;

using iNotePC_v3.Model;
using iNotePC_v3.Util;

namespace iNotePC_v3
{
    public partial class MainWindow : Window
    {
        //노트 목록 아이콘 set
        private void SetNotelistIcon()
        {
            // Each of the eight blocks below pairs one note menu item with its image and picks the
            // enabled or disabled icon from IsEnabled. The method reads state and never changes
            // it, so callers must set every IsEnabled first and call it afterwards, or icons and
            // menus disagree.
            if (noteEdit.IsEnabled == true)
            {
                noteEditImg.Source = iconEditEnable;
            }
            else
            {
                noteEditImg.Source = iconEditDisable;
            }

            if (noteView.IsEnabled == true)
            {
                noteViewImg.Source = iconInfoEnable;
            }
            else
            {
                noteViewImg.Source = iconInfoDiasble;
            }

            if (noteModify.IsEnabled == true)
            {
                noteModifyImg.Source = iconModifyEnable;
            }
            else
            {
                noteModifyImg.Source = iconModifyDisable;
            }

            if (noteDelete.IsEnabled == true)
            {
                noteDeleteImg.Source = iconDeleteEnable;
            }
            else
            {
                noteDeleteImg.Source = iconDeleteDisable;
            }

            if (noteCopy.IsEnabled == true)
            {
                noteCopyImg.Source = iconCopyEnable;
            }
            else
            {
                noteCopyImg.Source = iconCopyDisable;
            }

            if (noteMove.IsEnabled == true)
            {
                noteMoveImg.Source = iconMoveEnable;
            }
            else
            {
                noteMoveImg.Source = iconMoveDisable;
            }

            if (noteLock.IsEnabled == true)
            {
                noteLockImg.Source = iconLockEnable;
            }
            else
            {
                noteLockImg.Source = iconLockDisable;
            }

            if (noteDownload.IsEnabled == true)
            {
                noteDownloadImg.Source = iconDownEnable;
            }
            else
            {
                noteDownloadImg.Source = iconDownDisable;
            }

        }
        /// <summary>
        /// Left-click handler. It sets the menu state and row highlight for the current selection
        /// and loads the clicked note's details. App-lock and read-only checks run last, so they
        /// override whatever the selection logic enabled.
        /// </summary>
        private void notelistView_Click(object sender, MouseButtonEventArgs e)
        {
            int ret = 0;

            // selectedNoteCount is a shared field; the Enter and Delete key handlers read it
            // later, so it must be refreshed on every click.
            selectedNoteCount = notelistView.SelectedItems.Count;
            logger.Debug("notelistView_Click selectedNoteCount =====> " + selectedNoteCount);

            //노트 더블클릭 처리
            if (e.ClickCount > 1)
            {
                // A second click of a double-click returns here, before any menu or highlight
                // change, so the state set by the first click stays as it was.
                return;
            }

            // Multi-selection: only delete, copy, move and lock make sense for several notes, so
            // edit, view, modify and download are turned off. The lock item starts labelled
            // "Lock(L)".
            if (selectedNoteCount > 1)
            {
                /* 연구노트 다중 선택시 멀티 메뉴 적용  */

                noteEdit.IsEnabled = false;
                noteView.IsEnabled = false;
                noteModify.IsEnabled = false;
                noteDelete.IsEnabled = true;
                noteCopy.IsEnabled = true;
                noteMove.IsEnabled = true;
                noteLock.IsEnabled = true;
                noteDownload.IsEnabled = false;
                noteLock.Header = "잠금(L)";

                /* 잠금된 연구노트가 있을 경우 연구노트 메뉴 조작 제한 */
                for (int i = 0; i < selectedNoteCount; i++)
                {
                    NoteInfo note = (NoteInfo)notelistView.SelectedItems[i];
                    // Status2 "L" or "Y" both count as locked. If even one selected note is
                    // locked, every action except the lock item is disabled and its label flips to
                    // "Unlock(L)". The break stops at the first locked note because the result
                    // cannot change after that.
                    if (note.NoteStatus2 == "L" || note.NoteStatus2 == "Y")
                    {
                        noteEdit.IsEnabled = false;
                        noteView.IsEnabled = false;
                        noteModify.IsEnabled = false;
                        noteDelete.IsEnabled = false;
                        noteCopy.IsEnabled = false;
                        noteMove.IsEnabled = false;
                        noteDownload.IsEnabled = false;
                        noteLock.Header = "잠금해제(L)";

                        break;
                    }
                }

                SetNotelistIcon();

                // Clears the selection highlight from every row except the open note, whose own
                // color is left alone. Rows from an earlier selection therefore lose their
                // highlight before the new set is painted.
                foreach (NoteInfo noteitem1 in notelistView.Items)
                {
                    if (noteitem1.Uid != CurrentNoteInfo.NoteId)
                    {
                        if (noteitem1.color == "#FFCBE8F6")
                        {
                            noteitem1.color = "";
                        }
                    }
                }

                // Paints each selected row with the selection color, skipping the open note so its
                // distinct color stays visible.
                for (int i = 0; i < selectedNoteCount; i++)
                {
                    NoteInfo note = (NoteInfo)notelistView.SelectedItems[i];
                    if (note.Uid != CurrentNoteInfo.NoteId)
                    {
                        note.color = "#FFCBE8F6";
                    }
                }
                // The color changes are plain property writes on the items, so the list is
                // refreshed to redraw them.
                notelistView.Items.Refresh();
            }
            else
            {
                int nIdx = notelistView.SelectedIndex;
                logger.Debug("notelistView_Click SelectedIndex =====> " + nIdx);

                // A negative index means nothing is selected, for example a click on empty space.
                // The method returns before the lock and read-only checks in that case.
                if (nIdx < 0)
                {
                    return;
                }

                foreach (NoteInfo noteitem1 in notelistView.Items)
                {
                    if (noteitem1.Uid != CurrentNoteInfo.NoteId)
                    {
                        if (noteitem1.color == "#FFCBE8F6")
                        {
                            noteitem1.color = "";
                        }
                    }
                }

                NoteInfo noteitem;
                noteitem = (NoteInfo)notelistView.Items[nIdx];
                // The open note (CurrentNoteInfo) keeps its own color; any other clicked row gets
                // the selection color.
                if (noteitem.Uid != CurrentNoteInfo.NoteId)
                {
                    noteitem.color = "#FFCBE8F6";
                }

                // Local folders read the note from the local database. The local branch reloads on
                // every click, even when the same note is clicked twice.
                if (CurFolderStatus == FolderStatus.Local)
                {
                    selectedNoteIndex = nIdx;
                    selectedNoteId = noteitem.Uid;

                    // If GetNoteInfo fails, the details and menu states are left as they were;
                    // only the list is refreshed.
                    if (GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId))
                    {
                        SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);

                        noteEdit.IsEnabled = true;
                        noteView.IsEnabled = true;
                        noteModify.IsEnabled = true;
                        noteDelete.IsEnabled = true;
                        noteCopy.IsEnabled = true;
                        noteMove.IsEnabled = true;
                        noteLock.IsEnabled = true;
                        noteDownload.IsEnabled = true;
                        noteLock.Header = "잠금(L)";

                        // For a single locked note, view and the lock item stay enabled, so the
                        // user can still open it read-only or unlock it. The other actions are
                        // disabled.
                        if (noteitem.NoteStatus2 == "L" || noteitem.NoteStatus2 == "Y")
                        {
                            noteEdit.IsEnabled = false;
                            noteModify.IsEnabled = false;
                            noteDelete.IsEnabled = false;
                            noteCopy.IsEnabled = false;
                            noteMove.IsEnabled = false;
                            noteDownload.IsEnabled = false;
                            noteLock.Header = "잠금해제(L)";
                        }

                        //노트 메뉴 set
                        SetNotelistIcon();
                    }

                    notelistView.Items.Refresh();
                }
                else
                {
                    // The shared (server) branch caches by id. A request is sent only when the
                    // clicked note differs from selectedNoteId; a repeat click on the same note
                    // counts as success and reuses SelectedNoteInfo.
                    List<string> noteIds = new List<string>();

                    selectedNoteIndex = nIdx;
                    if (selectedNoteId != noteitem.Uid)
                    {
                        selectedNoteId = noteitem.Uid;
                        noteIds.Add(selectedNoteId);

                        ret = getRequestNoteInfo(noteIds, CurrentProjectInfo.PrjId, false);
                    }
                    else
                    {
                        ret = (int)ConstantsInfo.ResultStatus.Success;
                    }

                    if (ret == (int)ConstantsInfo.ResultStatus.Success)
                    {
                        // Searches the server result list for the selected id. The last match
                        // wins; with no match, SelectedNoteInfo keeps its previous value.
                        for (int i = 0; i < sharedNoteInfoList.Count; i++)
                        {
                            if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                            {
                                SelectedNoteInfo = sharedNoteInfoList[i];
                            }
                        }

                        SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);

                        noteEdit.IsEnabled = true;
                        noteView.IsEnabled = true;
                        noteModify.IsEnabled = true;
                        noteDelete.IsEnabled = true;
                        noteCopy.IsEnabled = true;
                        noteMove.IsEnabled = true;
                        noteLock.IsEnabled = true;
                        noteDownload.IsEnabled = true;
                        noteLock.Header = "잠금(L)";

                        if (noteitem.NoteStatus2 == "L" || noteitem.NoteStatus2 == "Y")
                        {
                            noteEdit.IsEnabled = false;
                            noteModify.IsEnabled = false;
                            noteDelete.IsEnabled = false;
                            noteCopy.IsEnabled = false;
                            noteMove.IsEnabled = false;
                            noteDownload.IsEnabled = false;
                            noteLock.Header = "잠금해제(L)";
                        }

                        //노트 메뉴 set
                        SetNotelistIcon();
                    }
                    else
                    {
                        // On a failed request, the menus keep their previous state and the error
                        // and status codes stored by the request are shown in a popup.
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    }

                    notelistView.Items.Refresh();
                }
            }

            //잠금 상태일때 /////////////////////////////////////
            if (isAppLocked == true)
            {
                noteEdit.IsEnabled = false;
                noteView.IsEnabled = false;
                noteModify.IsEnabled = false;
                noteDelete.IsEnabled = false;
                noteCopy.IsEnabled = false;
                noteMove.IsEnabled = false;
                noteLock.IsEnabled = false;
                noteDownload.IsEnabled = false;

                SetNotelistIcon();
            }
            //isAppLocked ////////////////////////////////////////

            //읽기 전용일때 /////////////////////////////////////
            if (isReadOnly == true)
            {
                noteEdit.IsEnabled = false;
                noteView.IsEnabled = false;
                noteModify.IsEnabled = false;
                noteDelete.IsEnabled = false;
                noteCopy.IsEnabled = false;
                noteMove.IsEnabled = false;
                noteLock.IsEnabled = false;
                noteDownload.IsEnabled = false;

                SetNotelistIcon();
            }
            //isReadOnly ////////////////////////////////////////
        }
        /// <summary>
        /// Right-click handler that prepares the context menu. It mirrors the left-click logic but
        /// has no double-click check and handles the read-only case up front.
        /// </summary>
        private void notelistView_RightClick(object sender, MouseButtonEventArgs e)
        {
            bool ret = false;
            int ret1 = 0;

            selectedNoteCount = notelistView.SelectedItems.Count;
            logger.Debug("notelistView_Click selectedNoteCount =====> " + selectedNoteCount);

            //읽기 전용일때 /////////////////////////////////////
            if ((isReadOnly == true) || (noteListCount == 0))
            {
                noteEdit.IsEnabled = false;
                noteView.IsEnabled = false;
                noteModify.IsEnabled = false;
                noteDelete.IsEnabled = false;
                noteCopy.IsEnabled = false;
                noteMove.IsEnabled = false;
                noteLock.IsEnabled = false;
                noteDownload.IsEnabled = false;

                SetNotelistIcon();
                return;
            }
            //isReadOnly ////////////////////////////////////////

            if (selectedNoteCount > 1)
            {
                /* 연구노트 다중 선택시 멀티 메뉴 적용 */
                noteEdit.IsEnabled = false;
                noteView.IsEnabled = false;
                noteModify.IsEnabled = false;
                noteDelete.IsEnabled = true;
                noteCopy.IsEnabled = true;
                noteMove.IsEnabled = true;
                noteLock.IsEnabled = true;
                noteDownload.IsEnabled = false;
                noteLock.Header = "잠금(L)";

                /* 잠금된 연구노트가 있을 경우 연구노트 메뉴 조작 제한 */
                for (int i = 0; i < selectedNoteCount; i++)
                {
                    NoteInfo note = (NoteInfo)notelistView.SelectedItems[i];
                    if (note.NoteStatus2 == "L" || note.NoteStatus2 == "Y")
                    {
                        noteEdit.IsEnabled = false;
                        noteView.IsEnabled = false;
                        noteModify.IsEnabled = false;
                        noteDelete.IsEnabled = false;
                        noteCopy.IsEnabled = false;
                        noteMove.IsEnabled = false;
                        noteDownload.IsEnabled = false;
                        noteLock.Header = "잠금해제(L)";

                        break;
                    }
                }

                SetNotelistIcon();
            }
            else
            {
                int nIdx = notelistView.SelectedIndex;
                logger.Debug("notelistView_Click SelectedIndex =====> " + nIdx);

                if (nIdx < 0)
                {
                    return;
                }

                NoteInfo noteitem;
                noteitem = (NoteInfo)notelistView.Items[nIdx];

                // Right-clicking the note that is currently open shows its details from
                // CurrentNoteInfo and disables only the lock item. The handler then returns,
                // skipping the menu reset and the app-lock block below, so other items keep their
                // earlier state.
                if (noteitem.Uid == CurrentNoteInfo.NoteId)
                {
                    selectedNoteId = noteitem.Uid;

                    SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);

                    noteLock.IsEnabled = false;

                    return;
                }

                // Unlike the left-click handler, the local branch also caches by id: GetNoteInfo
                // runs only when the right-clicked note differs from selectedNoteId.
                if (CurFolderStatus == FolderStatus.Local)
                {
                    selectedNoteIndex = nIdx;
                    if (selectedNoteId != noteitem.Uid)
                    {
                        selectedNoteId = noteitem.Uid;

                        ret = GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId);
                    }
                    else
                    {
                        ret = true;
                    }

                    // When GetNoteInfo returns false, nothing is updated, and no popup is shown
                    // for local failures.
                    if (ret == true)
                    {
                        SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);

                        noteEdit.IsEnabled = true;
                        noteView.IsEnabled = true;
                        noteModify.IsEnabled = true;
                        noteDelete.IsEnabled = true;
                        noteCopy.IsEnabled = true;
                        noteMove.IsEnabled = true;
                        noteLock.IsEnabled = true;
                        noteDownload.IsEnabled = true;
                        noteLock.Header = "잠금(L)";

                        if (noteitem.NoteStatus2 == "L" || noteitem.NoteStatus2 == "Y")
                        {
                            noteEdit.IsEnabled = false;
                            noteModify.IsEnabled = false;
                            noteDelete.IsEnabled = false;
                            noteCopy.IsEnabled = false;
                            noteMove.IsEnabled = false;
                            noteDownload.IsEnabled = false;
                            noteLock.Header = "잠금해제(L)";
                        }

                        //노트 메뉴 set
                        SetNotelistIcon();
                    }
                }
                else
                {
                    // The server branch follows the same rules as the left-click path: request
                    // only on a changed id, then look the note up in sharedNoteInfoList.
                    List<string> noteIds = new List<string>();

                    selectedNoteIndex = nIdx;
                    if (selectedNoteId != noteitem.Uid)
                    {
                        selectedNoteId = noteitem.Uid;
                        noteIds.Add(selectedNoteId);

                        ret1 = getRequestNoteInfo(noteIds, CurrentProjectInfo.PrjId, false);
                    }
                    else
                    {
                        ret1 = (int)ConstantsInfo.ResultStatus.Success;
                    }

                    if (ret1 == (int)ConstantsInfo.ResultStatus.Success)
                    {
                        for (int i = 0; i < sharedNoteInfoList.Count; i++)
                        {
                            if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                            {
                                SelectedNoteInfo = sharedNoteInfoList[i];
                            }
                        }

                        SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);

                        noteEdit.IsEnabled = true;
                        noteView.IsEnabled = true;
                        noteModify.IsEnabled = true;
                        noteDelete.IsEnabled = true;
                        noteCopy.IsEnabled = true;
                        noteMove.IsEnabled = true;
                        noteLock.IsEnabled = true;
                        noteDownload.IsEnabled = true;
                        noteLock.Header = "잠금(L)";

                        if (noteitem.NoteStatus2 == "L" || noteitem.NoteStatus2 == "Y")
                        {
                            noteEdit.IsEnabled = false;
                            noteModify.IsEnabled = false;
                            noteDelete.IsEnabled = false;
                            noteCopy.IsEnabled = false;
                            noteMove.IsEnabled = false;
                            noteDownload.IsEnabled = false;
                            noteLock.Header = "잠금해제(L)";
                        }

                        //노트 메뉴 set
                        SetNotelistIcon();
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, ret1);
                    }
                }
            }

            //잠금 상태일때 /////////////////////////////////////
            if (isAppLocked == true)
            {
                noteEdit.IsEnabled = false;
                noteView.IsEnabled = false;
                noteModify.IsEnabled = false;
                noteDelete.IsEnabled = false;
                noteCopy.IsEnabled = false;
                noteMove.IsEnabled = false;
                noteLock.IsEnabled = false;
                noteDownload.IsEnabled = false;

                SetNotelistIcon();
            }
            //isAppLocked ////////////////////////////////////////
        }
        /// <summary>
        /// Arrow-key navigation. It moves selectedNoteIndex itself instead of reading the ListView
        /// selection, then re-highlights and reloads the note. Menu enable states are not updated
        /// here.
        /// </summary>
        private void notelistView_KeyUp(object sender, KeyEventArgs e)
        {
            NoteInfo noteitem;

            // An empty list returns before the index is moved, so Items[selectedNoteIndex] below
            // never runs on an empty collection.
            if (notelistView.Items.Count == 0)
            {
                return;
            }

            if (e.Key == Key.Up)
            {
                // Up decrements and clamps at 0, so pressing Up on the first row keeps it
                // selected.
                selectedNoteIndex--;
                if (selectedNoteIndex < 0)
                {
                    selectedNoteIndex = 0;
                }

                // Highlights are reset first so that only the newly reached row carries the
                // selection color.
                InitNoteBackgroundColor();
                noteitem = (NoteInfo)notelistView.Items[selectedNoteIndex];
                selectedNoteId = noteitem.Uid;
                noteitem.color = "#FFCBE8F6";
                // The list is redrawn only when loading succeeds. On failure the new color is
                // already set on the item but not yet rendered.
                if (LoadSelectedNoteInfo())
                {
                    SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                    notelistView.Items.Refresh();
                }
            }
            else if (e.Key == Key.Down)
            {
                // Down increments and clamps to the last index. Example: with 5 items and index 3,
                // the index becomes 4, which meets the bound of 4 and is set to 4.
                selectedNoteIndex++;
                if (selectedNoteIndex >= notelistView.Items.Count - 1)
                {
                    selectedNoteIndex = notelistView.Items.Count - 1;
                }

                InitNoteBackgroundColor();
                noteitem = (NoteInfo)notelistView.Items[selectedNoteIndex];
                selectedNoteId = noteitem.Uid;
                noteitem.color = "#FFCBE8F6";
                if (LoadSelectedNoteInfo())
                {
                    SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                    notelistView.Items.Refresh();
                }
            }
        }
        /// <summary>
        /// Loads the note named by selectedNoteId into SelectedNoteInfo and returns whether it
        /// worked. Local mode delegates to GetNoteInfo, which also fills SelectedPreserveFileInfo.
        /// Server mode always sends a request; there is no cache by id, unlike the click handlers.
        /// </summary>
        private bool LoadSelectedNoteInfo()
        {
            if (CurFolderStatus == FolderStatus.Local)
            {
                return GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId);
            }

            List<string> noteIds = new List<string>();
            noteIds.Add(selectedNoteId);
            int ret = getRequestNoteInfo(noteIds, CurrentProjectInfo.PrjId, false);
            if (ret != (int)ConstantsInfo.ResultStatus.Success)
            {
                // A failed server request shows the error popup here, so callers only need to
                // check the return value.
                DrawPopupMsg(strErrorCode, strStatusCode, ret);
                return false;
            }

            // Returns true even if no entry in sharedNoteInfoList matches. SelectedNoteInfo then
            // keeps whatever it held before.
            for (int i = 0; i < sharedNoteInfoList.Count; i++)
            {
                if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                {
                    SelectedNoteInfo = sharedNoteInfoList[i];
                }
            }
            return true;
        }
        /// <summary>
        /// Enter opens the selected note for editing, and Delete opens the delete dialog. Both rely
        /// on selectedNoteCount and selectedNoteIndex set by the click and arrow handlers, not on
        /// the live ListView selection.
        /// </summary>
        private void notelistView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // check selected note list
                if (selectedNoteCount == 1)
                {
                    // Enter acts only when exactly one note is selected; with several notes
                    // selected it does nothing.
                    int nIdx = selectedNoteIndex;
                    logger.Debug("notelistView_KeyDown SelectedIndex =====> " + nIdx);

                    if (nIdx < 0)
                    {
                        return;
                    }

                    //잠금 상태일때 /////////////////////////////////////
                    if (isAppLocked == true)
                    {
                        // While the application is locked, Enter is ignored entirely.
                        return;
                    }
                    //isAppLocked ////////////////////////////////////////

                    NoteInfo noteitem;
                    noteitem = (NoteInfo)notelistView.Items[nIdx];

                    // Only status "L" triggers the lock warning here, whereas the click handlers
                    // also treat "Y" as locked. NoteStatus2 must not be null, since Equals is
                    // called on it.
                    if (noteitem.NoteStatus2.Equals("L"))
                    {
                        ProjectLockWarningWindow warningWindow = new ProjectLockWarningWindow();
                        warningWindow.SetData((int)ConstantsInfo.WarningType.NOTELISTVIEW);
                        warningWindow.Owner = this;
                        warningWindow.ShowDialog();
                    }
                    else
                    {
                        // Pressing Enter on the note that is already open does nothing and skips
                        // the list refresh.
                        if (noteitem.Uid == CurrentNoteInfo.NoteId)
                        {
                            return;
                        }

                        // Item colors are reset before EditNote, and the new open note is then
                        // marked with the open-note color after editing starts.
                        InitNoteListItemColor();
                        EditNote(noteitem.Uid, null);
                        noteitem.color = "#FFCECECE";
                    }

                    notelistView.Items.Refresh();
                }
            }
            else if (e.Key == Key.Delete)
            {
                // check selected note list
                if (selectedNoteCount > 0)
                {
                    // check locked note
                    if (selectedNoteCount == 1)
                    {
                        int nIdx = selectedNoteIndex;
                        NoteInfo selected = (NoteInfo)notelistView.Items[nIdx];
                        if (selected.NoteStatus2.Equals("L"))
                        {
                            ProjectLockWarningWindow warningWindow = new ProjectLockWarningWindow();
                            warningWindow.SetData((int)ConstantsInfo.WarningType.NOTELISTVIEW);
                            warningWindow.Owner = this;
                            warningWindow.ShowDialog();
                            return;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < selectedNoteCount; i++)
                        {
                            NoteInfo selected = (NoteInfo)notelistView.SelectedItems[i];
                            if (selected.NoteStatus2.Equals("L"))
                            {
                                ProjectLockWarningWindow warningWindow = new ProjectLockWarningWindow();
                                warningWindow.SetData((int)ConstantsInfo.WarningType.NOTELISTVIEW);
                                warningWindow.Owner = this;
                                warningWindow.ShowDialog();
                                return;
                            }
                        }
                    }

                    // The dialog is created without any note data; what gets deleted depends on
                    // state the dialog itself reads.
                    NoteDeleteWindow noteDelete = new NoteDeleteWindow();
                    noteDelete.Owner = this;
                    noteDelete.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Scrolls the given list back to its first item; an empty list is left untouched.
        /// </summary>
        private void LIstViewScrollUp(ListView listView)
        {
            if (listView.Items.Count > 0)
            {
                var item = listView.Items[0];
                listView.ScrollIntoView(item);
            }
        }
        /// <summary>
        /// Appends one row for a newly created note and rebinds the list. The icon, date and status
        /// label rules match those in SetNoteListView.
        /// </summary>
        public void AddNoteItem(ref StructNoteInfo noteinfo)
        {
            logger.Debug("============ AddNoteItem Started ============");
            NoteInfo noteitem = new NoteInfo();
            noteitem.Uid = noteinfo.NoteId;

            //잠금일때 이미지
            if (noteinfo.Status2 == "L" || noteinfo.Status2 == "Y")
            {
                if (noteinfo.NoteType == "w")
                {
                    noteitem.ImageSrc = "/image/doc_lock.png";
                }
                else if (noteinfo.NoteType == "e")
                {
                    noteitem.ImageSrc = "/image/xls_lock.png";
                }
                else
                {
                    noteitem.ImageSrc = "/image/ppt_lock.png";
                }
            }
            else
            {
                if (noteinfo.NoteType == "w")
                {
                    if (String.IsNullOrWhiteSpace(noteinfo.NoteFile))
                    {
                        noteitem.ImageSrc = "/image/doc_nofile.png";
                    }
                    else
                    {
                        noteitem.ImageSrc = "/image/doc.png";
                    }
                }
                else if (noteinfo.NoteType == "e")
                {
                    if (String.IsNullOrWhiteSpace(noteinfo.NoteFile))
                    {
                        noteitem.ImageSrc = "/image/xls_nofile.png";
                    }
                    else
                    {
                        noteitem.ImageSrc = "/image/xls.png";
                    }
                }
                else
                {
                    if (String.IsNullOrWhiteSpace(noteinfo.NoteFile))
                    {
                        noteitem.ImageSrc = "/image/ppt_nofile.png";
                    }
                    else
                    {
                        noteitem.ImageSrc = "/image/ppt.png";
                    }
                }
            }

            noteitem.NoteTitle = noteinfo.NoteTitle;
            noteitem.NoteCreator = noteinfo.UserName;

            // Keeps only the first ten characters of a non-blank creation date, so a non-blank
            // value must have at least ten characters. A null or blank value is copied as it is.
            if (!String.IsNullOrWhiteSpace(noteinfo.NoteCretDate))
            {
                noteitem.NoteDate = noteinfo.NoteCretDate.Substring(0, 10);
            }
            else
            {
                noteitem.NoteDate = noteinfo.NoteCretDate;
            }

            // Status codes map to labels: "R" means writing, "S" means signed, "I" means
            // inspected. Any other code, including null, falls through to certified.
            if (noteinfo.Status == "R")
            {
                noteitem.NoteStatus = "작성중";
            }
            else if (noteinfo.Status == "S")
            {
                noteitem.NoteStatus = "서명완료";
            }
            else if (noteinfo.Status == "I")
            {
                noteitem.NoteStatus = "점검완료";
            }
            else
            {
                noteitem.NoteStatus = "인증완료";
            }

            noteitem.NoteStatus2 = noteinfo.Status2;
            noteitem.NoteFile = noteinfo.NoteFile;
            noteitem.NoteType = noteinfo.NoteType;

            // If the added note is the open one, it gets the open-note color and becomes
            // selectedNoteId. Otherwise it starts with no highlight.
            if (noteitem.Uid == CurrentNoteInfo.NoteId)
            {
                noteitem.color = "#FFCECECE";
                selectedNoteId = noteitem.Uid;
            }
            else
            {
                noteitem.color = "";
            }
            noteitems.Add(noteitem);

            // ItemsSource is reassigned to the same list and refreshed, so the new row appears
            // even though the list itself raises no change notice.
            notelistView.ItemsSource = noteitems;
            notelistView.Items.Refresh();
            logger.Debug("============ AddNoteItem Ended ============");
        }
        /// <summary>
        /// Rewrites the title and date of the row at selectedNoteIndex only. That index must
        /// therefore still point at the edited note when this is called; creator, status and icon
        /// are not updated.
        /// </summary>
        public void UpdateNoteItem(ref StructNoteInfo noteinfo)
        {
            logger.Debug("============ UpdateNoteItem Started ============");
            NoteInfo noteitem;

            noteitem = (NoteInfo)notelistView.Items[selectedNoteIndex];
            noteitem.NoteTitle = noteinfo.NoteTitle;

            if (!String.IsNullOrWhiteSpace(noteinfo.NoteCretDate))
            {
                noteitem.NoteDate = noteinfo.NoteCretDate.Substring(0, 10);
            }
            else
            {
                noteitem.NoteDate = noteinfo.NoteCretDate;
            }

            notelistView.Items.Refresh();
            logger.Debug("============ UpdateNoteItem Ended ============");
        }
        /// <summary>
        /// Empties the shared project item list in place and rebinds it, so any other holders of
        /// prjitems also see it cleared.
        /// </summary>
        public void ClearContentListView()
        {
            prjitems.Clear();
            contentListView.ItemsSource = prjitems;
            contentListView.Items.Refresh();
        }
        /// <summary>
        /// Clears noteitems in place and rebinds the note list. The selection fields such as
        /// selectedNoteIndex are not reset.
        /// </summary>
        public void ClearNoteListView()
        {
            noteitems.Clear();
            notelistView.ItemsSource = noteitems;
            notelistView.Items.Refresh();
        }
        /// <summary>
        /// Closes the open note in the view: the title is reset, CurrentNoteInfo is cleared before
        /// colors are reset so no row keeps the open-note color, then the menus are recomputed and
        /// the detail pane is emptied.
        /// </summary>
        public void CloseNote()
        {
            SetWindowTitle(null);
            InitNoteInfo(ref CurrentNoteInfo);
            InitNoteListItemColor();
            notelistView.Items.Refresh();
            SetMenuButton();

            ClearNoteDetailInfo();
        }
        /// <summary>
        /// Rebuilds every note row from notelist, reusing the noteitems list when it already
        /// exists. Each row also keeps the source struct in NoteData.
        /// </summary>
        public void SetNoteListView(ref List<StructNoteInfo> notelist)
        {
            logger.Debug("============ SetNoteListView Started ============");

            InitializeComponent();

            if (noteitems == null)
            {
                noteitems = new List<NoteInfo>();
            }
            else
            {
                noteitems.Clear();
            }

            // The loop bound is the field noteListCount, not notelist.Count, so callers must set
            // that field to a value no larger than the list before calling.
            for (int idx = 0; idx < noteListCount; idx++)
            {
                NoteInfo item = new NoteInfo();

                item.Uid = notelist[idx].NoteId;

                if (notelist[idx].Status2 == "L" || notelist[idx].Status2 == "Y")
                {
                    if (notelist[idx].NoteType == "w")
                    {
                        item.ImageSrc = "/image/doc_lock.png";
                    }
                    else if (notelist[idx].NoteType == "e")
                    {
                        item.ImageSrc = "/image/xls_lock.png";
                    }
                    else
                    {
                        item.ImageSrc = "/image/ppt_lock.png";
                    }
                }
                else
                {
                    if (notelist[idx].NoteType == "w")
                    {
                        if (String.IsNullOrWhiteSpace(notelist[idx].NoteFile))
                        {
                            item.ImageSrc = "/image/doc_nofile.png";
                        }
                        else
                        {
                            item.ImageSrc = "/image/doc.png";
                        }
                    }
                    else if (notelist[idx].NoteType == "e")
                    {
                        if (String.IsNullOrWhiteSpace(notelist[idx].NoteFile))
                        {
                            item.ImageSrc = "/image/xls_nofile.png";
                        }
                        else
                        {
                            item.ImageSrc = "/image/xls.png";
                        }
                    }
                    else
                    {
                        if (String.IsNullOrWhiteSpace(notelist[idx].NoteFile))
                        {
                            item.ImageSrc = "/image/ppt_nofile.png";
                        }
                        else
                        {
                            item.ImageSrc = "/image/ppt.png";
                        }
                    }
                }

                item.NoteTitle = notelist[idx].NoteTitle;
                item.NoteCreator = notelist[idx].UserName;

                if (!String.IsNullOrWhiteSpace(notelist[idx].NoteCretDate))
                {
                    item.NoteDate = notelist[idx].NoteCretDate.Substring(0, 10);
                }
                else
                {
                    item.NoteDate = notelist[idx].NoteCretDate;
                }

                if (notelist[idx].Status == "R")
                {
                    item.NoteStatus = "작성중";
                }
                else if (notelist[idx].Status == "S")
                {
                    item.NoteStatus = "서명완료";
                }
                else if (notelist[idx].Status == "I")
                {
                    item.NoteStatus = "점검완료";
                }
                else
                {
                    item.NoteStatus = "인증완료";
                }

                item.NoteStatus2 = notelist[idx].Status2;
                item.NoteFile = notelist[idx].NoteFile;
                item.NoteType = notelist[idx].NoteType;

                item.color = "";
                // The open-note color is applied only when a note is open. A blank
                // CurrentNoteInfo.NoteId leaves every row uncolored.
                if (!String.IsNullOrWhiteSpace(CurrentNoteInfo.NoteId))
                {
                    if (CurrentNoteInfo.NoteId.Equals(item.Uid))
                    {
                        item.color = "#FFCECECE";
                    }
                }

                item.NoteData = notelist[idx];

                noteitems.Add(item);
            }

            notelistView.ItemsSource = noteitems;
            notelistView.Items.Refresh();
            logger.Debug("============ SetNoteListView Ended ============");
        }

        //이벤트에서 수행하는 프로젝트 삭제
        public void ProcessProjectDelete()
        {
            logger.Debug("============ ProcessProjectDelete Started ============");
            logger.Debug("prjid =====> " + selectedProjectId);

            try
            {
                // If the project being deleted holds the document currently open in the office
                // control, the document is saved first. It is closed only when saving succeeds;
                // otherwise it stays open and deletion still goes ahead.
                if ((CurrentProjectInfo.PrjId == selectedProjectId) && (axOffice.IsOpened == true))
                {
                    if (axOffice.Save() == true)
                    {
                        axOffice.Close();
                        SetWindowTitle(null);
                    }
                }

                if (CurFolderStatus == FolderStatus.Local)
                {
                    // Locally, sign records, note records and stored files are removed before the
                    // project row, and only when the project has notes. The project row itself is
                    // always deleted.
                    int noteCount = db.SelectNoteCount(selectedProjectId);
                    if (noteCount > 0)
                    {
                        db.DeleteSignInfoPrjid(selectedProjectId);
                        db.DeleteNoteInfoPrjId(selectedProjectId);
                        DeleteFileList(selectedProjectId);
                    }

                    db.DeleteProjectInfo(selectedProjectId);

                    // Reloads projectList from the database into the existing list object, then
                    // derives the count. An empty result gives 0 and the project list view is
                    // cleared instead of rebuilt.
                    db.SelectProejctList(projectList);
                    if (projectList.Count <= 0)
                    {
                        projectListCount = 0;
                    }
                    else
                    {
                        projectListCount = projectList.Count;
                    }

                    ContentTitle.Text = " 연구과제 (" + projectListCount + ")";

                    if (projectListCount > 0)
                    {
                        SetProjectListView(ref projectList);
                    }
                    else
                    {
                        ClearContentListView();
                    }

                    //선택되어진 과제내에 노트리스트 지우기
                    if (CurrentProjectInfo.PrjId == selectedProjectId)
                    {
                        ClearNoteListView();
                        //선택되어진 과제 정보 지우기
                        ClearNoteDetailInfo();
                    }

                    //과제 메뉴 set
                    SetMenuButton();
                }
                else
                {
                    // In server mode the delete request is sent first and the project list is
                    // fetched again only on success. Each failing step shows its own error popup
                    // and skips the rest.
                    List<string> prjIds = new List<string>();
                    prjIds.Add(selectedProjectId);
                    int ret = getRequestDeleteContent(prjIds);

                    if (ret == (int)ConstantsInfo.ResultStatus.Success)
                    {
                        ret = getRequestContentList();

                        if (ret == (int)ConstantsInfo.ResultStatus.Success)
                        {
                            if (sharedProjectList.Count <= 0)
                            {
                                projectListCount = 0;
                            }
                            else
                            {
                                projectListCount = sharedProjectList.Count;
                            }

                            ContentTitle.Text = " 연구과제 (" + projectListCount + ")";

                            if (projectListCount > 0)
                            {
                                SetProjectListView(ref sharedProjectList);
                            }
                            else
                            {
                                ClearContentListView();
                            }

                            //선택되어진 과제내에 노트리스트 지우기
                            if (CurrentProjectInfo.PrjId == selectedProjectId)
                            {
                                ClearNoteListView();
                                //선택되어진 과제 정보 지우기
                                ClearNoteDetailInfo();
                            }

                            //과제 메뉴 set
                            SetMenuButton();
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
            catch(Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ ProcessProjectDelete Ended ============");
        }
        /// <summary>
        /// Opens the PDF delete dialog modally with this window as owner; all further work happens
        /// inside that dialog.
        /// </summary>
        private void btnPreDelete_Click(object sender, RoutedEventArgs e)
        {
            PdfDeleteWindow pdfDelete = new PdfDeleteWindow();
            pdfDelete.Owner = this;
            pdfDelete.ShowDialog();
        }
        /// <summary>
        /// Opens the attached file named in the detail pane. It copies the stored file into the
        /// documents folder under its display name and launches it with the shell. Both the file
        /// name text and DownloadFileInfo.FileId must be non-blank, or the click does nothing.
        /// </summary>
        private void linkFileName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((!String.IsNullOrWhiteSpace(txtFileName.Text)) && (!String.IsNullOrWhiteSpace(DownloadFileInfo.FileId)))
                {
                    logger.Debug("linkFileName_Click Download Note File id =====> " + DownloadFileInfo.FileId);

                    if (CurFolderStatus == FolderStatus.Local)
                    {
                        // Local files are stored under strVinePath as FileId followed by
                        // ContentType. copyPath is passed by ref, so FileCopy and Process.Start
                        // use whatever path CopyFile leaves in it.
                        string copyPath = System.IO.Path.Combine(strDocumentsPath, DownloadFileInfo.Name);
                        CopyFile(System.IO.Path.Combine(strVinePath, DownloadFileInfo.FileId + DownloadFileInfo.ContentType), ref copyPath);

                        FileCopy(System.IO.Path.Combine(strVinePath, DownloadFileInfo.FileId + DownloadFileInfo.ContentType), copyPath);

                        // The file is launched only if IsFileLocked reports it free, so a file
                        // still held by another process is copied but not opened.
                        if (!IsFileLocked(copyPath, 1))
                        {
                            Process.Start(copyPath);
                        }
                    }
                    else
                    {
                        bool isDownload = false;
                        int ret = 0;
                        // In server mode the extension comes from the display name. The download
                        // is saved in strTempPath as FileId plus that extension, the same name
                        // used for the copy source below.
                        string fileExt = System.IO.Path.GetExtension(DownloadFileInfo.Name);
                        ret = getRequestDownload(DownloadFileInfo.FileId, strDownloadNoteId, strTempPath, fileExt, ref isDownload);

                        if (ret == (int)ConstantsInfo.ResultStatus.Success)
                        {
                            // A successful request that reports no download (isDownload false)
                            // ends silently without copying or opening anything.
                            if (isDownload == true)
                            {
                                string copyPath = System.IO.Path.Combine(strDocumentsPath, DownloadFileInfo.Name);
                                CopyFile(System.IO.Path.Combine(strTempPath, DownloadFileInfo.FileId + fileExt), ref copyPath);

                                FileCopy(System.IO.Path.Combine(strTempPath, DownloadFileInfo.FileId + fileExt), copyPath);

                                if (!IsFileLocked(copyPath, 1))
                                {
                                    Process.Start(copyPath);
                                }
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, ret);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }
        //이벤트에서 수행하는 프로젝트 잠금
        public void ProcessProjectLock()
        {
            logger.Debug("============ ProcessProjectLock Started ============");
            logger.Debug("prjid =====> " + selectedProjectId);

            try
            {
                if (CurFolderStatus == FolderStatus.Local)
                {
                    // The project row is locked first; its notes are locked in bulk only when the
                    // project has any.
                    db.LockProjectInfo("L", selectedProjectId);

                    int noteCount = db.SelectNoteCount(selectedProjectId);
                    if (noteCount > 0)
                    {
                        db.LockNoteInfoPrjId("L", selectedProjectId);
                    }

                    // The project row is found by selectedProjectIndex, so that index must still
                    // match selectedProjectId in contentListView.
                    ContentInfo item = (ContentInfo)contentListView.Items[selectedProjectIndex];
                    item.PrjStatus2 = "L";
                    SetProjectStatusIcon(ref item);
                    contentListView.Items.Refresh();

                    // Note rows are relabelled only when the locked project is the one shown.
                    // Every row gets "L", which the click handlers treat as locked, and its icon
                    // is recomputed.
                    if (CurrentProjectInfo.PrjId == selectedProjectId)
                    {
                        CurrentProjectInfo.Status2 = "L";
                        noteCount = notelistView.Items.Count;
                        if (noteCount > 0)
                        {
                            for (int i = 0; i < noteCount; i++)
                            {
                                NoteInfo noteitem = (NoteInfo)notelistView.Items[i];
                                noteitem.NoteStatus2 = "L";
                                SetNoteStatusIcon(ref noteitem);
                            }
                            notelistView.Items.Refresh();
                        }
                    }

                    //과제 메뉴 set
                    SetMenuButton();
                }
                else
                {
                    // In server mode nothing in the view changes unless the lock request succeeds;
                    // a failure shows the error popup and leaves the icons as they were.
                    int ret = getRequestLockContent(selectedProjectId);

                    if (ret == (int)ConstantsInfo.ResultStatus.Success)
                    {
                        ContentInfo item = (ContentInfo)contentListView.Items[selectedProjectIndex];
                        item.PrjStatus2 = "L";
                        SetProjectStatusIcon(ref item);
                        contentListView.Items.Refresh();

                        if (CurrentProjectInfo.PrjId == selectedProjectId)
                        {
                            CurrentProjectInfo.Status2 = "L";
                            int noteCount = notelistView.Items.Count;
                            if (noteCount > 0)
                            {
                                for (int i = 0; i < noteCount; i++)
                                {
                                    NoteInfo noteitem = (NoteInfo)notelistView.Items[i];
                                    noteitem.NoteStatus2 = "L";
                                    SetNoteStatusIcon(ref noteitem);
                                }
                                notelistView.Items.Refresh();
                            }
                        }

                        //과제 메뉴 set
                        SetMenuButton();
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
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
    }
}
