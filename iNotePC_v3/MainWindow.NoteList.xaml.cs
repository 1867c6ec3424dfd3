/*
 * Drives the note list pane of the main window: it fills the personal and shared note lists from
 * note records, reacts to double-clicks, keys and right-clicks on a row, and opens the copy, move,
 * edit, delete and file-download flows for the selected note. Much of the state passes through
 * window fields. The right-click and arrow-key handlers set selectedNoteId, selectedNoteIndex and
 * selectedNoteCount, which the Return and Delete keys and UpdateNoteItem read later.
 * SelectedNoteInfo comes from the local database for the personal folder or from a server request
 * for the shared folder, and feeds SetNoteDetailInfo. Server calls report success as 1, and other
 * results go to DrawPopupMsg.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using iNotePC_v3.ctl;
using iNotePC_v3.data;
using iNotePC_v3.util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mime;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using EDOfficeLib;
using System.Windows.Media.Effects;

namespace iNotePC_v3
{
    public partial class MainWindow : Window
    {
        private void ShowNext(NextGo destination, NoteCopyDirection noteCopyDirection)
        {
            // The whole body runs through Dispatcher.Invoke, so this can be called from a worker
            // thread and still create and show windows on the UI thread. Every direction except
            // InterPersonFolder first refreshes the shared project list from the server, because
            // both dialogs receive SharedProjectList. If that refresh does not return 1, an error
            // box is shown and no dialog opens.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // 폴더 간 과제이동에는 공용폴더 접근이 꼭 필요함
                if(noteCopyDirection != NoteCopyDirection.InterPersonFolder)
                { 
                    // 서버에 바로 접속하여 공용폴더의 과제 목록을 받아오기
                    int reqRes = requestServerContentList();

                    // ... 만약, 연구소 서버에 직접 접속하는 데 문제가 있다면, 여기서 멈추기.
                    if (reqRes != 1)
                    { 
                        MessageBox.Show("공유 폴더의 과제 목록을 불러 올 수 없습니다", "공유폴더 접근 오류", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // A destination other than Copy or Move does nothing beyond the shared list
                // refresh above.
                if (destination == NextGo.Copy)
                { 
                    NoteCopyWindow nextWindow = new NoteCopyWindow();
                    nextWindow.Owner = this;

                    // Compares the enum's name as text. Only PersonalToShared and SharedToPersonal
                    // retitle the dialog; any other direction keeps the window's own title, prompt
                    // and button labels.
                    if (noteCopyDirection.ToString() == "PersonalToShared")
                    {
                        nextWindow.Title = "공용폴더에 올리기";
                        nextWindow.textBlock1.Text = "선택한 연구노트를 공용폴더로 올립니다. 과제를 선택하세요.";
                        nextWindow.btnCopy.Content = "올리기";
                    }
                    else if (noteCopyDirection.ToString() == "SharedToPersonal")
                    {
                        nextWindow.Title = "개인폴더에 내려받기";
                        nextWindow.textBlock1.Text = "선택한 연구노트를 개인폴더로 내려받습니다. 과제를 선택하세요.";
                        nextWindow.btnCopy.Content = "내려받기";
                    }

                    // The dialog gets both project lists plus the selected note id and current
                    // project id. It reads selectedNoteId as it stands, so the list selection must
                    // already have set it.
                    nextWindow.SetComboBox(_viewModel.PersonalProjectList, _viewModel.SharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, noteCopyDirection);
                    nextWindow.ShowDialog();
                }
                else if (destination == NextGo.Move)
                {
                    // Unlike the copy dialog, the move dialog takes the direction, note id and
                    // project id in its constructor, and receives only the project lists
                    // afterwards.
                    NoteMoveWindow nextWindow = new NoteMoveWindow(noteCopyDirection, selectedNoteId, CurrentProjectInfo.PrjId);
                    nextWindow.Owner = this;
                    nextWindow.SetComboBox(_viewModel.PersonalProjectList, _viewModel.SharedProjectList);
                    nextWindow.ShowDialog();
                }
            }));
        }

        private void PerformLogin(string loginId, string loginPassword, Action afterLogin)
        {
            // Logs in on a new background thread so the UI thread stays free; the progress window
            // is shown on the calling thread right after the thread starts. GetRequestLogin fills
            // userUuid through its out parameter and returns 1 on success. afterLogin is called on
            // the worker thread, not through the Dispatcher, so any UI work it does must marshal
            // itself.
            Thread t = new Thread(
                delegate ()
                {
                    int iResult = serverRequest.GetRequestLogin(loginId, loginPassword, out userUuid);

                    // The progress window is hidden through the Dispatcher before the result is
                    // checked, so it closes on success and on failure alike.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ProgressWindow.HideProgressWindow();
                    }));

                    if (iResult == 1)
                    {
                        isLogin = true;

                        afterLogin();
                    }
                    else
                    {
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // On failure only the popup is shown, with the window's stored error
                            // and status codes and the numeric result; isLogin is left as it was.
                            DrawPopupMsg(strErrorCode, strStatusCode, iResult, null);
                        }));
                    }
                });
            t.Start();
            ProgressWindow.ShowProgressWindow(this);
        }

        private bool CheckSharedFolderInformationAvailable()
        {
            // 공용폴더 접근 정보(시설, 계정 등) 유무 확인
            // 그냥 서버 URL 있는 지만 확인.
            return !string.IsNullOrWhiteSpace(serverRequest.strServerUrl);
        }
        // 노트 리스트 더블클릭
        private void NoteDataGrid_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The handler expects sender to be a ListView. The selected index is checked against
            // -1 before any item is read.
            ListView notelistView = sender as ListView;
            var index = notelistView.SelectedIndex;
            logger.Debug($"notelistView_DoubleClick SelectedIndex =====> {index}, isAppLocked = {isAppLocked}");

            if (index < 0)
            {
                return;
            }

            // Case : 다른 노트를 OfficeSlave Application이 열고 있었음(잠금 상태)
            if(isAppLocked)
            {
                // A locked app means another note is held open by the office application, so
                // double-clicks open nothing until it is released.
                return;
            }

            // ... 선택된 노드 타입
            var noteInfo = notelistView.Items[index] as NoteInfo;

            // .. OfficeTabItem element 가 이미 존재하는 지 데이터에서 찾는 기능 추가
            try
            {
                // Looks for an open tab already showing this note by comparing note ids. If one
                // exists it is selected instead of opening the note a second time. An exception
                // during the search is only logged, and the code falls through to open the note.
                var tabItem = allTabs
                                .Where(a => (a.CurrentNoteInfo.NoteId == noteInfo.Uid))
                                .FirstOrDefault();

                // 이미 있는 경우
                if (tabItem != null)
                {
                    MainTab.SelectedItem = tabItem; // 작동함. 단순화 하면 현재 선택된 Tab 을 바꿀 수 있음
                    return;
                }
            }
            catch(Exception ex)
            {
                logger.Info($"error while changing tab", ex);
            }

            // InitializeEditNote checks the lock again and skips the note that is already current
            // before calling EditNote.
            InitializeEditNote(noteInfo);
        }

        private void SetNotelistIcon()
        {
        }
        // 노트 리스트(개인, 공유) 오른쪽 마우스 누를을 때
        private void NoteDataGrid_MouseRightUp(object sender, MouseButtonEventArgs e)
        {
            // The menu items are taken by position, so the order of items in the noteContextMenu
            // resource must match these eleven indices. Reordering the resource would wire
            // handlers' states to the wrong items.
            ContextMenu cm = this.FindResource("noteContextMenu") as ContextMenu;

            MenuItem cmRenameItem = (MenuItem)cm.Items[0];
            MenuItem cmLockItem = (MenuItem)cm.Items[1];
            MenuItem cmUnLockItem = (MenuItem)cm.Items[2];
            MenuItem cmDeleteItem = (MenuItem)cm.Items[3];
            MenuItem cmPdfViewItem = (MenuItem)cm.Items[4];
            MenuItem cmCopyResetItem = (MenuItem)cm.Items[5];
            MenuItem cmRevertItem = (MenuItem)cm.Items[6];
            MenuItem cmMoveItem = (MenuItem)cm.Items[7];
            MenuItem cmMoveShareItem = (MenuItem)cm.Items[8];
            MenuItem cmCopyShareItem = (MenuItem)cm.Items[9];
            MenuItem cmCopyParticipantItem = (MenuItem)cm.Items[10];

            try
            {
                // Ownership compares the current project's manager id with the user id from login.
                // It is used only at the end, to restrict share move and copy in the shared
                // folder.
                bool bIsOwner = (CurrentProjectInfo.ManagerId == userUuid);
                // Stored in a field because the Return and Delete key handlers rely on the count
                // from the last right-click.
                selectedNoteCount = NoteDataGrid.SelectedItems.Count;

                // PDF view shows only in the personal folder. Move, copy-reset, revert and the
                // share move and copy items show only in the shared folder, and later steps may
                // hide some of them again.
                cmPdfViewItem.Visibility = CurFolderStatus == AppStatus.Person ? Visibility.Visible : Visibility.Collapsed;
            

                cmMoveItem.Visibility = cmCopyResetItem.Visibility = cmRevertItem.Visibility = cmMoveShareItem.Visibility = cmCopyShareItem.Visibility =
                    (CurFolderStatus == AppStatus.Shared) ? Visibility.Visible : Visibility.Collapsed;

                // Case : 연구소 폴더에서 복수개의 과제가 선택된 경우
                if (selectedNoteCount > 1)
                {
                    SetMenuItemEnable(ref cmRenameItem, false);
                    SetMenuItemEnable(ref cmLockItem, false);
                    SetMenuItemEnable(ref cmUnLockItem, true);
                    SetMenuItemEnable(ref cmDeleteItem, true);
                    SetMenuItemEnable(ref cmPdfViewItem, true);
                    SetMenuItemEnable(ref cmMoveItem, true);
                    SetMenuItemEnable(ref cmMoveShareItem, true);
                    SetMenuItemEnable(ref cmCopyShareItem, true);
                    SetMenuItemEnable(ref cmCopyParticipantItem, false);

                    // The loop counts three things across the selection: locked notes, the user's
                    // own notes in status S or C, and the user's own notes in status A. Example:
                    // three shared notes, one locked and one the user's in status A, give
                    // nLockCount 1 and nAuthCompleted 1. Share move and share copy are then both
                    // shown and enabled, while revert is shown but disabled because a lock is
                    // present.
                    int nLockCount = 0;
                    int nMyWriteCompleted = 0;
                    int nAuthCompleted = 0;

                    for (int i = 0; i < selectedNoteCount; i++)
                    {
                        var noteInfo = NoteDataGrid.SelectedItems[i] as NoteInfo;

                        // When NoteData is null the right side is null, so the note counts as the
                        // user's only if userUuid is also null.
                        bool bIsRegistrant = (userUuid == noteInfo.NoteData?.registrantId);

                        if (noteInfo.locked)
                        {
                            nLockCount++;
                        }

                        if (bIsRegistrant && noteInfo.NoteStatusCode == "A")
                        {
                            nAuthCompleted++;
                        }

                        if (bIsRegistrant)
                        {
                            if (noteInfo.NoteStatusCode == "S" || noteInfo.NoteStatusCode == "C")
                            {
                                nMyWriteCompleted++;
                            }
                        }
                    }

                    // Share move is offered while at least one selected note is unlocked, and
                    // share copy once any is locked, so a mixed selection shows both.
                    cmMoveShareItem.Visibility = (CurFolderStatus == AppStatus.Shared) && (nLockCount < selectedNoteCount) ? Visibility.Visible : Visibility.Collapsed;
                    cmCopyShareItem.Visibility = (CurFolderStatus == AppStatus.Shared) && (nLockCount > 0) ? Visibility.Visible : Visibility.Collapsed;
                    cmRevertItem.Visibility = (CurFolderStatus == AppStatus.Shared) && (nAuthCompleted > 0) ? Visibility.Visible : Visibility.Collapsed;

                    SetMenuItemEnable(ref cmMoveShareItem, nLockCount < selectedNoteCount);
                    SetMenuItemEnable(ref cmCopyShareItem, nLockCount > 0);

                    // Any locked note disables unlock, delete, PDF view, copy-reset and revert for
                    // the whole selection. Otherwise copy-reset and revert follow the counts.
                    if (nLockCount > 0)
                    {
                        SetMenuItemEnable(ref cmUnLockItem, false);
                        SetMenuItemEnable(ref cmDeleteItem, false);
                        SetMenuItemEnable(ref cmPdfViewItem, false);
                        SetMenuItemEnable(ref cmCopyResetItem, false);
                        SetMenuItemEnable(ref cmRevertItem, false);
                    }
                    else
                    {
                        SetMenuItemEnable(ref cmCopyResetItem, nMyWriteCompleted > 0);
                        SetMenuItemEnable(ref cmRevertItem, nAuthCompleted > 0);
                    }
                }
                else // 연구소 폴더에서 1개의 과제만 선택된 경우
                {
                    // With no row under the selection the event is marked handled and the method
                    // returns without opening the menu. The finally block still refreshes the
                    // icons.
                    var index = NoteDataGrid.SelectedIndex;

                    if (index < 0)
                    {
                        e.Handled = true;                        
                        return;
                    }

                    // ... 선택된 노드 타입
                    var noteInfo = NoteDataGrid.Items[index] as NoteInfo;

                    bool bIsRegistrant = (userUuid == noteInfo.NoteData?.registrantId);
                    // Saved for UpdateNoteItem and for the Return and Delete keys.
                    selectedNoteIndex = index;

                    // 수정요청은 서명완료 or 재작성 요청 상태에서 가능
                    bool bMyRewrite = bIsRegistrant && ((noteInfo.NoteStatusCode == "S") || (noteInfo.NoteStatusCode == ("C")));
                    bool bMyAuthCompleted = bIsRegistrant && (noteInfo.NoteStatusCode == "A");

                    // Copy-reset is allowed for the user's own notes in status S or C, and revert
                    // for the user's own notes in status A. In the shared folder exactly one of
                    // the two is visible, chosen by whether the status is A.
                    SetMenuItemEnable(ref cmCopyResetItem, bMyRewrite);
                    SetMenuItemEnable(ref cmRevertItem, bMyAuthCompleted);

                    if (CurFolderStatus == AppStatus.Shared)
                    {
                        cmCopyResetItem.Visibility = (noteInfo.NoteStatusCode == "A") ? Visibility.Collapsed : Visibility.Visible;
                        cmRevertItem.Visibility = (noteInfo.NoteStatusCode == "A") ? Visibility.Visible : Visibility.Collapsed;
                    }

                    /// 선택된 과제의 정보
                    // 선택된 과제 
                    bool bValid = false;

                    // Personal notes already carry their record in NoteData, so only the
                    // preserve-file info is read from the local database. That read happens only
                    // when the selection moved to another note; clicking the same note again
                    // reuses the stored fields.
                    if (CurFolderStatus == AppStatus.Person)
                    {
                        // .. 어차피 기존 방식 local database 에서 읽기. sqlite 라서 읽기 짧다
                        if (selectedNoteId != noteInfo.Uid)
                        {
                            selectedNoteId = noteInfo.Uid;
                            SelectedNoteInfo = noteInfo.NoteData;
                            db.SelectFileInfo(out SelectedPreserveFileInfo, SelectedNoteInfo.PreserveFile, "10153");
                            bValid = true;
                        }
                        else
                        {
                            bValid = true;
                        }
                    }
                    else
                    {
                        // Shared note details are fetched from the server, again only when the
                        // selected note changed. For the same note, reqRes is set to 1 and the
                        // previous sharedNoteInfoList is searched again.
                        int reqRes = 0;

                        var sharedNoteList = new List<string>();

                        // 과제의 상세정보
                        if (selectedNoteId != noteInfo.Uid)
                        {
                            selectedNoteId = noteInfo.Uid;
                            sharedNoteList.Add(selectedNoteId);
                            reqRes = serverRequest.GetRequestNoteInfo(sharedNoteList, CurrentProjectInfo.PrjId, false, out sharedNoteInfoList);
                        }
                        else
                        {
                            reqRes = 1;
                        }

                        bValid = (reqRes == 1);

                        if (bValid)
                        {
                            // Picks the record whose NoteId matches the selection. If none
                            // matches, SelectedNoteInfo keeps its previous value.
                            for (int i = 0; i < sharedNoteInfoList.Count; i++)
                            {
                                if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                                {
                                    SelectedNoteInfo = sharedNoteInfoList[i];
                                }
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, reqRes, null);
                        }
                    }

                    /// 및 계속
                    if (bValid)
                    {
                        // note 객체 내부에 있는 memeber variable 값을 전부 배정
                        SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);

                        // With valid details loaded, every item starts enabled. A locked note then
                        // loses lock, unlock, delete, copy-reset and revert, while rename, PDF
                        // view and move stay on.
                        SetMenuItemEnable(ref cmRenameItem, true);
                        SetMenuItemEnable(ref cmLockItem, true);
                        SetMenuItemEnable(ref cmUnLockItem, true);
                        SetMenuItemEnable(ref cmDeleteItem, true);
                        SetMenuItemEnable(ref cmPdfViewItem, true);
                        SetMenuItemEnable(ref cmMoveItem, true);
                        SetMenuItemEnable(ref cmMoveShareItem, true);
                        SetMenuItemEnable(ref cmCopyShareItem, true);
                        SetMenuItemEnable(ref cmCopyParticipantItem, true);

                        if (noteInfo.locked)
                        {
                            SetMenuItemEnable(ref cmLockItem, false);
                            SetMenuItemEnable(ref cmUnLockItem, false);
                            SetMenuItemEnable(ref cmDeleteItem, false);
                            SetMenuItemEnable(ref cmCopyResetItem, false);
                            SetMenuItemEnable(ref cmRevertItem, false);
                        }

                        // In the shared folder exactly one of share move and share copy is
                        // visible: move for unlocked notes, copy for locked ones.
                        cmMoveShareItem.Visibility = (CurFolderStatus == AppStatus.Shared && !noteInfo.locked) ? Visibility.Visible : Visibility.Collapsed;
                        cmCopyShareItem.Visibility = (CurFolderStatus == AppStatus.Shared && noteInfo.locked) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }

                // Runs after both selection branches, so it overrides whatever they enabled.
                if (isAppReadOnlyMode || isAppLocked || noteListCount == 0)
                {
                    // 목록에 과제가 하나도 없으면
                    // 또는 다른 과제를 열어 잠겨 있으면
                    // 또는 읽기 전용이면 
                    // 모든 메뉴 비활성

                    SetMenuItemEnable(ref cmRenameItem, false);
                    SetMenuItemEnable(ref cmLockItem, false);
                    SetMenuItemEnable(ref cmUnLockItem, false);
                    SetMenuItemEnable(ref cmDeleteItem, false);
                    SetMenuItemEnable(ref cmPdfViewItem, false);
                    SetMenuItemEnable(ref cmCopyResetItem, false);
                    SetMenuItemEnable(ref cmRevertItem, false);
                    SetMenuItemEnable(ref cmMoveItem, false);
                    SetMenuItemEnable(ref cmMoveShareItem, false);
                    SetMenuItemEnable(ref cmCopyShareItem, false);
                    SetMenuItemEnable(ref cmCopyParticipantItem, false);
                }


                // Applied last, so share move and copy are turned off for anyone other than the
                // project manager even if enabled above; their visibility is left unchanged.
                if (CurFolderStatus == AppStatus.Shared)
                // 2021.03.24 연구소 폴더, 과제 생성자에게만, 다른 폴더로 이동 허락하기 (BtnMove Shared -> Person 이동 시)
                {          
                    if (!bIsOwner)
                    {
                        SetMenuItemEnable(ref cmMoveShareItem, false);
                        SetMenuItemEnable(ref cmCopyShareItem, false);
                    }
                }

                // The menu is opened by hand against the list that raised the event, after every
                // item state is final.
                cm.PlacementTarget = (sender as ListView);
                cm.IsOpen = true;

                return;
            }
            catch (Exception eShowContextMenu)
            {
                logger.Error($"ContextMenu 처리 중 오류", eShowContextMenu);
            }
            finally
            { 
                // Runs on every exit, including the early return and exceptions. It swaps each
                // item's icon to the enabled or disabled file listed in contextMenuImageMap under
                // the image's Name. An image whose name is not in the map keeps its source.
                foreach(MenuItem mi in new List<MenuItem>() { cmRenameItem,cmLockItem,cmUnLockItem,cmDeleteItem,cmPdfViewItem,cmCopyResetItem,cmRevertItem,cmMoveItem,cmMoveShareItem,cmCopyShareItem,cmCopyParticipantItem})
                {
                    if(mi != null)
                    { 
                        if(mi.Icon is Image)
                        { 
                            Image image = mi.Icon as Image;
                            string imageName = image.Name;

                            if(contextMenuImageMap.ContainsKey(imageName))
                            { 
                                string fileName = mi.IsEnabled ? contextMenuImageMap[imageName].Item1
                                                               : contextMenuImageMap[imageName].Item2;
                                image.Source = new BitmapImage(new Uri(fileName, UriKind.Relative));
                            }
                        }
                    }
                }
            }
        }

        private void InitializeEditNote(NoteInfo noteInfo)
        {
            // Guards EditNote so that double-click and Return share the same rules. Nothing
            // happens while the app is locked or when the chosen note is already the current note.
            if (isAppLocked)
            {
                return ;
            }

            if (noteInfo.Uid == CurrentNoteInfo.NoteId)
            {
                return ;
            }


            EditNote(noteInfo.Uid, null);
        }
        private void NoteDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Key down and key up share one handler, and the flag tells them apart. Arrows are
            // acted on only at release, after the list has moved its selection.
            NoteDataGrid_KeyPressed(e, isPressed: true);
        }

        private void NoteDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            NoteDataGrid_KeyPressed(e, isPressed: false);
        }

        // 노트 리스트 키 누를 때
        private void NoteDataGrid_KeyPressed(KeyEventArgs e, bool isPressed)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (!isPressed)
                {
                    // The new index is stored for later Return, Delete and UpdateNoteItem use; -1
                    // means no row and stops here.
                    selectedNoteIndex = NoteDataGrid.SelectedIndex;

                    if (selectedNoteIndex < 0)
                    {
                        return;
                    }

                    // Both arrow directions load the newly selected note the same way: the record
                    // from the row's NoteData, the preserve-file info from the local database,
                    // then the detail panel. This happens for either folder.
                    if (e.Key == Key.Up)
                    {
                        // ... 선택된 노드 타입
                        var noteInfo = NoteDataGrid.Items[selectedNoteIndex] as NoteInfo;

                        // 이전 화면 표시
                        // ... 누를 당시 박스에 선택된 노드를 멤버변수로 저장
                        selectedNoteId = noteInfo.Uid;
                        SelectedNoteInfo = noteInfo.NoteData;
                        db.SelectFileInfo(out SelectedPreserveFileInfo, SelectedNoteInfo.PreserveFile, "NoteDataGrid_KeyPressed_10236");
                        SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                    }
                    else if (e.Key == Key.Down)
                    {
                        // ... 선택된 노드 타입
                        var noteInfo = NoteDataGrid.Items[selectedNoteIndex] as NoteInfo;

                        // 이전 화면 표시
                        // ... 누를 당시 박스에 선택된 노드를 멤버변수로 저장
                        selectedNoteId = noteInfo.Uid;
                        SelectedNoteInfo = noteInfo.NoteData;
                        db.SelectFileInfo(out SelectedPreserveFileInfo, SelectedNoteInfo.PreserveFile, "NoteDataGrid_KeyPressed_10244");
                        SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                    }
                }
            }
            else if (e.Key == Key.Return)
            {
                // 보통 단일 파일 선택이다.
                if(selectedNoteCount == 1)
                { 
                    // Return uses selectedNoteIndex, the index saved by the last right-click or
                    // arrow release. It acts only when the last right-click counted exactly one
                    // selected note.
                    var index = selectedNoteIndex;
                    logger.Debug($"notelistView_KeyDown SelectedIndex =====> {index}");

                    if (index < 0)
                    {
                        return;
                    }

                    // ... 선택된 노드 타입
                    var noteInfo = NoteDataGrid.Items[index] as NoteInfo;
                    InitializeEditNote(noteInfo);
                }
            }
            else if (e.Key == Key.Delete && selectedNoteCount > 0)
            {
                // 링크차단 상태의 과제를 삭제할 때, 경고 팝업 후 삭제하지 못하게 처리했음
                if(selectedNoteCount == 1)
                {
                    // For a single note the row at selectedNoteIndex is checked. A NoteStatus2 of
                    // L or Y shows the link-lock warning and deletes nothing.
                    var index = selectedNoteIndex;
                    var noteInfo = NoteDataGrid.Items[index] as NoteInfo;

                    if (noteInfo.NoteStatus2 == "L" || noteInfo.NoteStatus2 == "Y")
                    {
                        var cmLinkLockCancelWindow = new ProjectLockWarningWindow();
                        cmLinkLockCancelWindow.SetData((int)LockWarningType.NoteDeleteLinkLocked);
                        cmLinkLockCancelWindow.Owner = this;
                        cmLinkLockCancelWindow.ShowDialog();
                        return;
                    }
                }
                else
                {
                    // With several notes selected, the first link-locked note found stops the
                    // whole delete, so no part of the selection is removed.
                    for (int i = 0; i < selectedNoteCount; i++)
                    {
                        var noteInfo = NoteDataGrid.SelectedItems[i] as NoteInfo;

                        if (noteInfo.NoteStatus2 == "L" || noteInfo.NoteStatus2 == "Y")
                        {
                            var cmLinkLockCancelWindow = new ProjectLockWarningWindow();
                            cmLinkLockCancelWindow.SetData((int)LockWarningType.NoteDeleteLinkLocked);
                            cmLinkLockCancelWindow.Owner = this;
                            cmLinkLockCancelWindow.ShowDialog();
                            return;
                        }
                    }
                }
                // Reached only when no checked note has NoteStatus2 L or Y.
                RequestNoteDelete();
            }
        }

        #region private
        private void DataGridScrollUp(DataGrid grid)
        {
            //맨윗줄로 스크롤뷰가 이동하여 가장 최근 데이터가 화면의 제일 최상에 보이게 됨
            if (grid.Items.Count > 0)
            {
                grid.ScrollIntoView(grid.Items[0]);
            }
        }
        #endregion

        /// <summary>
        /// 개인폴더에 과제 생성시의 프로세스..
        /// </summary>
        /// <param name="noteInfoClassData"></param>
        public void AddToNoteList(ref NoteInfoClass noteInfoClassData)
        {
            // Builds a row from a new note record and appends it to the view-model list of the
            // folder being shown. NoteDate keeps the first ten characters of NoteCretDate, so a
            // value shaped yyyy-MM-dd HH:mm:ss becomes yyyy-MM-dd. A blank date is kept as is, and
            // a non-blank one shorter than ten characters makes Substring throw.
            logger.Debug("============ AddNoteItem Started ============");

            // notelist 할당
            NoteInfo noteInfo = new NoteInfo
            {
                Uid = noteInfoClassData.NoteId,
                ImageSrc = SelectImageSource(noteInfoClassData),
                NoteTitle = noteInfoClassData.NoteTitle,
                NoteCreator = noteInfoClassData.UserName,
                NoteDate = string.IsNullOrWhiteSpace(noteInfoClassData.NoteCretDate) ? noteInfoClassData.NoteCretDate : noteInfoClassData.NoteCretDate.Substring(0, 10),
                NoteData = noteInfoClassData
            };

            if (noteInfoClassData.Status == "R")
            {
                noteInfo.NoteStatus = "작성중";
            }
            else if (noteInfoClassData.Status == "S")
            {
                noteInfo.NoteStatus = "서명완료";
            }
            else if (noteInfoClassData.Status == "I")
            {
                noteInfo.NoteStatus = "점검완료";
            }
            else
            {
                noteInfo.NoteStatus = "인증완료";
            }
            // Unlike SetNoteListView, this leaves NoteStatusCode unset. The context-menu checks
            // on status therefore see this row as having no status.
            noteInfo.NoteStatus2 = noteInfoClassData.Status2;

            noteInfo.NoteFile = noteInfoClassData.NoteFile;
            noteInfo.NoteType = noteInfoClassData.NoteType;
            
            // If the added note is the one open in the editor, it also becomes the selected note.
            if(noteInfo.Uid == CurrentNoteInfo.NoteId)
            {
                selectedNoteId = noteInfo.Uid;
            }

            // 주의: Observable Collection 클래스 이외에는, 리스트 데이터를 View 로 바인딩 한 상황에서 수정하면 바로 반영이 안되는 문제가 발생한다
            if (CurFolderStatus == AppStatus.Person)
            {
                // The view-model list is appended to and then assigned back both to the view model
                // and to the grid. Refreshing the grid's items makes the new row appear.
                var pendingPersonalNoteItems = _viewModel.PersonalNoteItems;
                pendingPersonalNoteItems.Add(noteInfo);
                _viewModel.PersonalNoteItems = pendingPersonalNoteItems;
                PersonalNoteDataGrid.ItemsSource = pendingPersonalNoteItems;
                PersonalNoteDataGrid.Items.Refresh();
            }
            else
            {
                var pendingSharedNoteItems = _viewModel.SharedNoteItems;
                pendingSharedNoteItems.Add(noteInfo);
                _viewModel.SharedNoteItems = pendingSharedNoteItems;
                SharedNoteDataGrid.ItemsSource = pendingSharedNoteItems;
                SharedNoteDataGrid.Items.Refresh();
            }
            logger.Debug("============ AddNoteItem Ended ============");
        }
        public void UpdateNoteItem(ref NoteInfoClass noteinfo)
        {
            logger.Debug("============ UpdateNoteItem Started ============");

            // Only the title and date of the row at selectedNoteIndex change, so that index must
            // still point at the edited note. The date is cut to ten characters as in
            // AddToNoteList.
            var noteInfo = NoteDataGrid.Items[selectedNoteIndex] as NoteInfo;
            noteInfo.NoteTitle = noteinfo.NoteTitle;
            noteInfo.NoteDate = string.IsNullOrWhiteSpace(noteinfo.NoteCretDate) ? noteinfo.NoteCretDate : noteinfo.NoteCretDate.Substring(0, 10);
            NoteDataGrid.Items.Refresh();

            logger.Debug("============ UpdateNoteItem Ended ============");
        }

        // 프로젝트 리스트 삭제
        public void ClearContentListView(AppStatus folder)
        {
            logger.Info($"리스트 과제 목록 삭제. 현재 = {CurFolderStatus}, 대상 = {folder}");

            var nullContentList = new List<ContentInfo>();

            // Person picks the personal project grid and Shared the shared one. The grid gets a
            // fresh empty list instead of having its existing list cleared.
            var projectListView = folder == AppStatus.Shared ? SharedProjectDataGrid : (folder == AppStatus.Person) ? PersonalProjectDataGrid : null;
            projectListView.ItemsSource = nullContentList;
            projectListView.Items.Refresh();
        }
        #region public

        // 노트 리스트 삭제
        public void ClearNoteListView()
        {
            // Clears the note list of whichever folder is currently shown.
            ClearNoteListView(CurFolderStatus);
        }

        public void ClearNoteListView(AppStatus what)
        {
            if (what == AppStatus.Person)
            {
                // The field collection is cleared in place and bound again, so the field, the view
                // model and the grid share the same emptied list.
                personalNoteItems.Clear();
                _viewModel.PersonalNoteItems = personalNoteItems;
                PersonalNoteDataGrid.ItemsSource = personalNoteItems;
                PersonalNoteDataGrid.Items.Refresh();
            }
            else
            {
                sharedNoteItems.Clear();
                _viewModel.SharedNoteItems = sharedNoteItems;
                SharedNoteDataGrid.ItemsSource = sharedNoteItems;
                SharedNoteDataGrid.Items.Refresh();
            }
        }

        public void CloseNote()
        {
            // The window title is reset only when no editor tab remains. Menu buttons and the
            // detail panel are reset in every case.
            if(allTabs.Count == 0)
            { 
              SetWindowTitle(null);
            }

            SetMenuButton();
            ClearNoteDetailInfo();
        }
        #endregion

        #region server request processing

        /// <summary>
        /// 노트 리스트뷰 출력
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="notelist"></param>
        public void SetNoteListView(AppStatus folder, ref List<NoteInfoClass> notelist)
        {
            // Builds a new row list on every call instead of changing the existing one, so rows
            // bound before are dropped. The elapsed time is logged in milliseconds.
            DateTime now = DateTime.Now;

            var noteItems = new List<NoteInfo>();

            for (int i = 0; i < notelist.Count; i++)
            {
                // Unlike AddToNoteList, the label comes from the record's StatusDesc, and the raw
                // code is kept in NoteStatusCode for the context-menu checks. NoteDate is cut to
                // ten characters the same way.
                NoteInfo noteInfo = new NoteInfo
                {
                    Uid = notelist[i].NoteId,
                    ImageSrc = SelectImageSource(notelist[i]),
                    NoteTitle = notelist[i].NoteTitle,
                    NoteCreator = notelist[i].UserName,
                    NoteDate = string.IsNullOrWhiteSpace(notelist[i].NoteCretDate) ? notelist[i].NoteCretDate : notelist[i].NoteCretDate.Substring(0, 10),
                    NoteStatus = notelist[i].StatusDesc,
                    NoteStatusCode = notelist[i].Status,
                    NoteStatus2 = notelist[i].Status2,
                    NoteFile = notelist[i].NoteFile,
                    NoteType = notelist[i].NoteType,
                    NoteData = notelist[i]
                };

                noteItems.Add(noteInfo);
            }

            if (folder == AppStatus.Person)
            {
                _viewModel.PersonalNoteItems = noteItems;
            }
            else
            {
                _viewModel.SharedNoteItems = noteItems;
            }

            // Person goes to the personal grid and view-model property; any other folder value
            // goes to the shared ones.
            ListView noteListView = folder == AppStatus.Person ? PersonalNoteDataGrid : SharedNoteDataGrid;
            noteListView.ItemsSource = noteItems;
            noteListView.Items.Refresh();

            logger.Info($"updating list. diff = {(DateTime.Now - now).TotalMilliseconds} ms");
        }
        #endregion

        #region proccess project delete
        public void ProcessProjectDelete()
        {
            // Deletes the project in selectedProjectId, which must be set before the call; an open
            // note of that project is closed first. Personal projects are removed from the local
            // database and disk, shared ones through the server. Exceptions are logged and not
            // rethrown.
            logger.Info($"prjid =====> {selectedProjectId}");

            try
            {
                if (CurrentProjectInfo.PrjId == selectedProjectId)
                {
                    CloseSpecificProjectNote(selectedProjectId);
                }

                // Sign records are deleted before note records, then the project's files, and the
                // project row last. The first three steps are skipped when the project has no
                // notes.
                if (CurFolderStatus == AppStatus.Person)
                {
                    // 해당 과제에 속한 노트 갯수만 알아본다
                    if (db.SelectNoteCount(selectedProjectId) > 0)
                    {
                        // 해당 과제 속에 속한 서명정보 모두 제거
                        db.DeleteSignInfoPrjid(selectedProjectId);

                        // 해당 과제 속에 속한 노트 정보 모두 제거
                        db.DeleteNoteInfoPrjId(selectedProjectId);

                        // 해당 폴더 삭제
                        DeleteFileList(selectedProjectId);
                    }

                    // 과제를 지운다
                    db.DeleteProjectInfo(selectedProjectId);

                    // The personal project list is reloaded and redrawn; if it becomes empty the
                    // project grid is also cleared.
                    loadPersonalProjectList();
                    SetProjectListView(_viewModel.PersonalProjectList, AppStatus.Person);

                    // 과제목록 리스트를 지운다
                    if(_viewModel.PersonalProjectList.Count <= 0)
                    {
                        ClearContentListView(AppStatus.Person);
                    }

                        // 지운 과제 상태가 현재 선택된 과제 인 경우 노트 목록 및 상태 초기화
                        if (CurrentProjectInfo.PrjId == selectedProjectId)
                    {
                        // 노트 목록 은 기그룹비워
                        ClearNoteListView();
                        // 노트 상태 는 기존 정보를 지워
                        ClearNoteDetailInfo();
                    }

                    SetMenuButton();

                }
                else
                {
                    var prjIdsForDelete = new List<string>();
                    prjIdsForDelete.Add(selectedProjectId);
                    // The server delete takes a list of project ids, here holding one; success is
                    // 1.
                    int reqResDeleteContent = serverRequest.GetRequestDeleteContent(prjIdsForDelete);
                    if (reqResDeleteContent == 1)
                    {
                        // The success message is shown before the shared list is fetched again.
                        // The grids and note state are updated only if that fetch also returns 1;
                        // otherwise its result goes to the popup.
                        ResultMsgWindow.DrawResultMsgWindow(this, "과제 삭제 완료", "과제가 정상적으로 삭제되었습니다.");

                        // 서버 목록 갱신
                        int reqRes = requestServerContentList();

                        if (reqRes == 1)
                        {
                            SetProjectListView(_viewModel.SharedProjectList, AppStatus.Shared);

                            if(_viewModel.SharedProjectList.Count <= 0)
                            {
                                ClearContentListView(AppStatus.Shared);
                            }

                            // 지운 과제 상태가 현재 선택된 과제 인 경우 노트 목록 및 상태 초기화
                            if (CurrentProjectInfo.PrjId == selectedProjectId)
                            {
                                // 노트 목록 은 기그룹비워
                                ClearNoteListView();
                                // 노트 상태 는 기존 정보를 지워
                                ClearNoteDetailInfo();
                            }

                            SetMenuButton();
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, reqRes, null);
                        }
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, reqResDeleteContent, null);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error($"Exception msg => {e.Message}");
                logger.Error($"Exception => {e.StackTrace}");
            }
            logger.Debug("============ ProcessProjectDelete Ended ============");
        }
        #endregion

        #region btnReqPreviewPDF_Click

        private void btnPreDelete_Click(Object sender, RoutedEventArgs e)
        {
            // Opens the PDF delete window modally over the main window.
            PdfDeleteWindow nextWindow = new PdfDeleteWindow();
            nextWindow.Owner = this;

            nextWindow.ShowDialog();
        }

        #endregion

        private void linkFileName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the attachment named in txtFileName. With no strDownloadNoteId, it copies
                // the file already in the strVinePath folder, named FileId plus ContentType;
                // otherwise it first downloads the file to the temp folder. In both paths CopyFile
                // may change destinationFileName through ref before fileManage.FileCopy writes it
                // to Documents. The copy is opened with its default program only when IsFileLocked
                // reports it free.
                if(string.IsNullOrWhiteSpace(txtFileName.Text) == false)
                {
                    if (string.IsNullOrWhiteSpace(DownloadFileInfo.FileId) == false)
                    {
                        if (string.IsNullOrWhiteSpace(strDownloadNoteId))
                        {
                            string destinationFileName = Path.Combine(CommonPathDefine.strDocumentsPath, Path.GetFileName(DownloadFileInfo.Name));
                            CopyFile(Path.Combine(CommonPathDefine.strVinePath, DownloadFileInfo.FileId + DownloadFileInfo.ContentType), ref destinationFileName); // 내 문서에 저장될 파일명 보정처리
                            fileManage.FileCopy(Path.Combine(CommonPathDefine.strVinePath, DownloadFileInfo.FileId + DownloadFileInfo.ContentType), destinationFileName);

                            if(!IsFileLocked(destinationFileName, 1))
                            { 
                                Process.Start(destinationFileName);
                            }
                        }
                        else
                        {
                            bool downloaded = false;

                            int reqRes = 0;
                            // The extension comes from the display name, so a name ending in .docx
                            // gives a temp file of FileId followed by .docx. The local branch
                            // appends DownloadFileInfo.ContentType instead.
                            string contentType = Path.GetExtension(DownloadFileInfo.Name);

                            reqRes = serverRequest.GetRequestDownload(DownloadFileInfo.FileId, strDownloadNoteId, CommonPathDefine.strTempPath, contentType, ref downloaded);  // 실제 파일이 저장되는 곳 Temp
                            
                            if (reqRes == 1)
                            {

                                // The file is copied to Documents and opened only when downloaded
                                // comes back true. Otherwise a successful download stays in the
                                // temp folder.
                                if (downloaded)
                                {
                                    string destinationFileName = Path.Combine(CommonPathDefine.strDocumentsPath, Path.GetFileName(DownloadFileInfo.Name));
                                    CopyFile(Path.Combine(CommonPathDefine.strTempPath, DownloadFileInfo.FileId + contentType), ref destinationFileName); // 내 문서에 저장될 파일명 보정처리
                                    fileManage.FileCopy(Path.Combine(CommonPathDefine.strTempPath, DownloadFileInfo.FileId + contentType), destinationFileName);

                                    if (!IsFileLocked(destinationFileName, 1))
                                    {
                                        Process.Start(destinationFileName);
                                    }
                                }
                            }
                            else
                            {
                                // Only a failed request shows a popup; exceptions anywhere in the
                                // method are only logged.
                                DrawPopupMsg(strErrorCode, strStatusCode, reqRes, null);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                logger.Error($"Exception msg => {err.Message}");
                logger.Error($"Exception => {err.StackTrace}");
            }
        }
    }
}
