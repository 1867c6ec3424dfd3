/*
 * Builds the main window's project list and note list, and routes user actions on them. Each
 * project row (ContentInfo) is derived from a StructProjectInfo: Status chooses the status label
 * and, when it is "E", the finished icon, while a Status2 of "L" or "Y" chooses the lock variant
 * of the icon. A project is selected by click, Return or the arrow keys. Its info is then loaded
 * from the local db in the Person folder or from server requests otherwise, GetNoteLIst fills the
 * note list, the row is highlighted gray and the menu buttons are reset. Note menu tags and
 * shortcut keys lead to the same modal dialogs, which are owned by this window and read shared
 * state such as selectedNoteId, selectedProjectIndex, CurrentProjectInfo and SelectedNoteInfo.
 * OnClosed logs out, closes the office control and the db, and then closes the helper windows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using log4net;
using log4net.Config;
using System.IO.Compression;
using System.Configuration.Install;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Appends one row built from projectinfo to prjitems and rebinds the list view. prjitems
        /// is not created here, so it must already be non-null before this call, as
        /// SetProjectListView ensures. The icon and status-label rules are the same as in
        /// UpdateProjectItem and SetProjectListView, so a change to them belongs in all three.
        /// </summary>
        public void AddProjectItem(ref StructProjectInfo projectinfo)
        {
            logger.Debug("============ AddProjectItem Started ============");
            // Uid carries the project id, which every selection handler later compares with
            // CurrentProjectInfo.PrjId.
            ContentInfo newItem = new ContentInfo();
            newItem.Uid = projectinfo.PrjId;
            // Icon choice: a Status of "E" selects the project_1 images and any other status the
            // project_0 images; a Status2 of "L" or "Y" adds the lock variant. Example: Status "C"
            // with Status2 "Y" gives project_0_lock.png.
            if (projectinfo.Status == "E")
            {
                if (projectinfo.Status2 == "L" || projectinfo.Status2 == "Y")
                    newItem.ImageSrc = "/Image/project_1_lock.png";       // 마무리
                else
                    newItem.ImageSrc = "/Image/project_1.png";            // 마무리
            }
            else
            {
                if (projectinfo.Status2 == "L" || projectinfo.Status2 == "Y")
                    newItem.ImageSrc = "/Image/project_0_lock.png";       // 잠금
                else
                    newItem.ImageSrc = "/Image/project_0.png";            // 기본
            }
            // The display title is the code in parentheses followed by the title, so PrjCode "A01"
            // with Title "Plan" shows "(A01) Plan".
            newItem.PrjTitle = "(" + projectinfo.PrjCode + ") " + projectinfo.Title;
            // Maps the status code to a label: R preparation, C in progress, P on hold, S stopped.
            // Every other code, including "E", empty or null, falls through to the ended label.
            if (projectinfo.Status == "R")
                newItem.PrjStatus = "준비";
            else if (projectinfo.Status == "C") 
                newItem.PrjStatus = "진행";
            else if (projectinfo.Status == "P") 
                newItem.PrjStatus = "보류";
            else if (projectinfo.Status == "S") 
                newItem.PrjStatus = "중지";
            else
                newItem.PrjStatus = "종료";
            // The raw Status2 is kept on the row because contentlistView_RightClick and the Delete
            // key read it later to decide on locking, and they have no access to the source
            // struct.
            newItem.PrjStatus2 = projectinfo.Status2;

            // If the added project is the one currently open, its row gets the gray highlight and
            // becomes selectedProjectId, so the open project stays marked after the add.
            if (newItem.Uid == CurrentProjectInfo.PrjId)
            {
                newItem.color = "#FFCECECE";
                selectedProjectId = newItem.Uid;
            }
            else
                newItem.color = "";

            prjitems.Add(newItem);

            // The note list and the detail pane are emptied after every add, even when the added
            // project is not the open one.
            ClearNoteListView();
            ClearNoteDetailInfo();

            // List<T> raises no change notifications, so the row only appears after the
            // ItemsSource is reassigned and Items.Refresh is called.
            contentListView.ItemsSource = prjitems;
            contentListView.Items.Refresh();

            logger.Debug("============ AddProjectItem Ended ============");
        }

        /// <summary>
        /// Rewrites the icon, title and status label of the row at selectedProjectIndex in place.
        /// That index must point at the row for projectinfo, which happens when a click,
        /// right-click or arrow-key handler records it; otherwise a different row is changed.
        /// PrjStatus2 and the highlight color are not written here.
        /// </summary>
        public void UpdateProjectItem(ref StructProjectInfo projectinfo)
        {
            logger.Debug("============ UpdateProjectItem Started ============");
            // Throws if selectedProjectIndex is negative or not less than Items.Count.
            ContentInfo updateItem = (ContentInfo)contentListView.Items[selectedProjectIndex];

            if (projectinfo.Status == "E")
            {
                if (projectinfo.Status2 == "L" || projectinfo.Status2 == "Y")
                    updateItem.ImageSrc = "/Image/project_1_lock.png";       // 마무리
                else
                    updateItem.ImageSrc = "/Image/project_1.png";            // 마무리
            }
            else
            {
                if (projectinfo.Status2 == "L" || projectinfo.Status2 == "Y")
                    updateItem.ImageSrc = "/Image/project_0_lock.png";       // 잠금
                else
                    updateItem.ImageSrc = "/Image/project_0.png";            // 기본
            }
            updateItem.PrjTitle = "(" + projectinfo.PrjCode + ") " + projectinfo.Title;
            if (projectinfo.Status == "R")
                updateItem.PrjStatus = "준비";
            else if (projectinfo.Status == "C")
                updateItem.PrjStatus = "진행";
            else if (projectinfo.Status == "P")
                updateItem.PrjStatus = "보류";
            else if (projectinfo.Status == "S")
                updateItem.PrjStatus = "중지";
            else
                updateItem.PrjStatus = "종료";

            // Refresh re-reads the bound rows so that the item changed in place is redrawn.
            contentListView.Items.Refresh();
            logger.Debug("============ UpdateProjectItem Ended ============");
        }

        /// <summary>
        /// Rebuilds prjitems from projectlist. An existing list instance is cleared and reused, so
        /// the binding keeps the same object. Only the first projectListCount entries are read, so
        /// that count must not exceed projectlist.Count or indexing throws. A count of 0 leaves the
        /// list empty.
        /// </summary>
        public void SetProjectListView(ref List<StructProjectInfo> projectlist)
        {
            logger.Debug("============ SetProjectListView Started ============");

            this.InitializeComponent();

            // The list is only null the first time; later calls empty it in place.
            if (prjitems == null)
                prjitems = new List<ContentInfo>();
            else
                prjitems.Clear();

            for (int i = 0; i < projectListCount; i++)
            {
                ContentInfo newItem = new ContentInfo();
                newItem.Uid = projectlist[i].PrjId;
                if (projectlist[i].Status == "E")
                {
                    if (projectlist[i].Status2 == "L" || projectlist[i].Status2 == "Y")
                        newItem.ImageSrc = "/Image/project_1_lock.png";       // 마무리
                    else
                        newItem.ImageSrc = "/Image/project_1.png";            // 마무리
                }
                else
                {
                    if (projectlist[i].Status2 == "L" || projectlist[i].Status2 == "Y")
                        newItem.ImageSrc = "/Image/project_0_lock.png";       // 잠금
                    else
                        newItem.ImageSrc = "/Image/project_0.png";            // 기본
                }
                newItem.PrjTitle = "(" + projectlist[i].PrjCode + ") " + projectlist[i].Title;

                if (projectlist[i].Status == "R")
                    newItem.PrjStatus = "준비";
                else if (projectlist[i].Status == "C")
                    newItem.PrjStatus = "진행";
                else if (projectlist[i].Status == "P")
                    newItem.PrjStatus = "보류";
                else if (projectlist[i].Status == "S")
                    newItem.PrjStatus = "중지";
                else
                    newItem.PrjStatus = "종료";
                newItem.PrjStatus2 = projectlist[i].Status2;
                // The color starts empty and turns gray only when CurrentProjectInfo.PrjId is
                // non-blank and equals this row's id, so a blank current id leaves every row
                // unhighlighted. Unlike AddProjectItem, this method does not set
                // selectedProjectId.
                newItem.color = "";

                if (!string.IsNullOrWhiteSpace(CurrentProjectInfo.PrjId) && CurrentProjectInfo.PrjId.Equals(newItem.Uid))
                    newItem.color = "#FFCECECE";

                prjitems.Add(newItem);
            }

            // Rebinding and refreshing after the loop draws all rows at once.
            contentListView.ItemsSource = prjitems;
            contentListView.Items.Refresh();

            logger.Debug("============ SetProjectListView Ended ============");
        }

        /// <summary>
        /// Loads the notes of prjId, writes the count into NoteTitle and fills or clears the note
        /// list. In the Person status the notes are read from the local db into noteList; in any
        /// other status getRequestNoteList is called and sharedNoteList is read. On a db failure
        /// the title shows 0 and the list is cleared without a message. On a server failure the
        /// error is logged, a popup is shown and the title shows 0, but the list view is left as it
        /// was.
        /// </summary>
        private void GetNoteLIst(string prjId, AppStatus status)
        {
            int ret = 0;
            // Person Folder
            if (status == AppStatus.Person)
            {
                // SelectNoteList returns true on success and fills noteList, which is then
                // counted.
                if (db.SelectNoteList(noteList, prjId))
                {
                    // This works out to noteListCount = noteList.Count; with 3 notes the title
                    // reads " 연구노트 (3)".
                    if (noteList.Count <= 0)
                        noteListCount = 0;
                    else
                        noteListCount = noteList.Count;

                    NoteTitle.Text = " 연구노트 (" + noteListCount + ")";
                    if (noteListCount > 0)
                        SetNoteListView(ref noteList);
                    else
                        ClearNoteListView();
                }
                else
                {
                    NoteTitle.Text = " 연구노트 (0)";
                    ClearNoteListView();
                }
            }
            else
            {
                // getRequestNoteList returns 1 on success. Any other value is treated as a failure
                // and passed to DrawPopupMsg together with strErrorCode and strStatusCode.
                ret = getRequestNoteList(prjId);
                if (ret == 1)
                {
                    if (sharedNoteList.Count <= 0)
                        noteListCount = 0;
                    else
                        noteListCount = sharedNoteList.Count;

                    NoteTitle.Text = " 연구노트 (" + noteListCount + ")";
                    // SetNoteListView is only called for a non-empty list; an empty result clears
                    // the view instead.
                    if (noteListCount > 0)
                        SetNoteListView(ref sharedNoteList);
                    else
                        ClearNoteListView();
                }
                else
                {
                    logger.Error("Select note list failed!! prjid =====> " + prjId);
                    DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    NoteTitle.Text = " 연구노트 (0)";
                }
            }
        }

        /// <summary>
        /// Dispatches on the menu item's Tag string, "0" through "7". noteMenuItem_KeyDown maps
        /// letter keys to the same actions, so a change here needs the same change there. Nothing
        /// happens when no note id is selected, and a Tag outside "0"–"7" does nothing.
        /// </summary>
        private void noteMenuitem_Click(object sender, RoutedEventArgs e)
        {
            int ret = 0;
            if (string.IsNullOrWhiteSpace(selectedNoteId))
                return;

            logger.Debug("noteMenuitem_Click selectedNoteId =====> " + selectedNoteId);
            // A null Tag would throw here, so every note menu item must carry a tag.
            string tag = ((MenuItem)sender).Tag.ToString();
            // Tag "0" edits the note: every note highlight is cleared, the row at
            // selectedNoteIndex is opened through EditNote and then marked gray. selectedNoteIndex
            // must match the row of selectedNoteId.
            if(tag.Equals("0")) {
                InitNoteListItemColor();

                NoteInfo selectedItem = (NoteInfo)notelistView.Items[selectedNoteIndex];
                EditNote(selectedItem.Uid, null);

                selectedItem.color = "#FFCECECE";
                notelistView.Items.Refresh();
            }
            else if (tag.Equals("1")) {
                // person folder
                if(CurFolderStatus == AppStatus.Person) {
                    // Tag "1" shows the note info. In the Person folder, GetNoteInfo fills
                    // SelectedNoteInfo and SelectedPreserveFileInfo from selectedNoteId, and the
                    // dialog opens only when it returns true; the file name shown is the preserved
                    // file's Name.
                    if (GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId)) {
                        NoteInfoWindow msgWindow = new NoteInfoWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedPreserveFileInfo.Name);
                        msgWindow.ShowDialog();
                    }
                }
                else {
                    // The shared path requests info for a one-element id list. sharedNoteInfoList
                    // is read only when the result is 1.
                    List<string> noteList = new List<string>();
                    noteList.Add(selectedNoteId);
                    ret = getRequestNoteInfo(noteList, CurrentProjectInfo.PrjId, false);
                    if (ret == 1) {
                        // The loop keeps the last entry whose NoteId matches. If no entry matches,
                        // SelectedNoteInfo keeps whatever it held before and the dialog shows
                        // that.
                        for (int i = 0; i < sharedNoteInfoList.Count; i++) {
                            if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                                SelectedNoteInfo = sharedNoteInfoList[i];
                        }
                        
                        NoteInfoWindow msgWindow = new NoteInfoWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedNoteInfo.PdfFileName);
                        msgWindow.ShowDialog();
                    }
                    else {
                        // A failed request shows the popup and opens no dialog.
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    }
                }
            }
            else if (tag.Equals("2")) {
                // person folder
                if (CurFolderStatus == AppStatus.Person) {
                    // Tag "2" modifies the note. It uses the same lookup as tag "1" but opens
                    // NoteModifyWindow.
                    if (GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId)) {
                        NoteModifyWindow msgWindow = new NoteModifyWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedPreserveFileInfo.Name);
                        msgWindow.ShowDialog();
                    }
                }
                else {
                    List<string> noteList = new List<string>();
                    noteList.Add(selectedNoteId);
                    ret = getRequestNoteInfo(noteList, CurrentProjectInfo.PrjId, false);
                    if (ret == 1) {
                        for (int i = 0; i < sharedNoteInfoList.Count; i++) {
                            if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                                SelectedNoteInfo = sharedNoteInfoList[i];
                        }

                        NoteModifyWindow msgWindow = new NoteModifyWindow();
                        msgWindow.Owner = this;
                        // This shared branch passes PdfFileName, as the shared info view does.
                        msgWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedNoteInfo.PdfFileName);
                        msgWindow.ShowDialog();
                    }
                    else {
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    }
                }
            }
            else if (tag.Equals("3")) {
                // Tag "3" opens NoteDeleteWindow with no data passed; only its Owner is set.
                NoteDeleteWindow msgWindow = new NoteDeleteWindow();
                msgWindow.Owner = this;
                msgWindow.ShowDialog();
            }
            else if (tag.Equals("4")) {
                // Tag "4" copies the note. SetComboBox receives both project lists, the note id,
                // the current project id and a last argument of 0 in the Person folder or 1
                // otherwise. Tag "5" passes the same arguments to NoteMoveWindow.
                NoteCopyWindow addWindow = new NoteCopyWindow();
                addWindow.Owner = this;
                if (CurFolderStatus == AppStatus.Person)
                    addWindow.SetComboBox(ref projectList, ref sharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, 0);
                else
                    addWindow.SetComboBox(ref projectList, ref sharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, 1);
                addWindow.ShowDialog();
            }
            else if (tag.Equals("5")) {
                NoteMoveWindow addWindow = new NoteMoveWindow();
                addWindow.Owner = this;
                if (CurFolderStatus == AppStatus.Person)
                    addWindow.SetComboBox(ref projectList, ref sharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, 0);
                else
                    addWindow.SetComboBox(ref projectList, ref sharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, 1);
                addWindow.ShowDialog();
            }
            else if (tag.Equals("6")) {
                // Tag "6" branches on the note lock item's current header text. When the header is
                // the unlock label, ProcessNoteUnLock runs first, and NoteUnlockWindow follows
                // only in the Person folder; any other header opens NoteLockWindow. The comparison
                // is exact, so changing the label text changes which branch runs.
                if (noteLock.Header.ToString() == "잠금해제(L)") {
                    ProcessNoteUnLock();
                    if (CurFolderStatus == AppStatus.Person)
                    {
                        NoteUnlockWindow msgWindow = new NoteUnlockWindow();
                        msgWindow.Owner = this;
                        msgWindow.ShowDialog();
                    }
                }
                else {
                    NoteLockWindow msgWindow = new NoteLockWindow();
                    msgWindow.Owner = this;
                    msgWindow.ShowDialog();
                }
            }
            else if (tag.Equals("7")) {
                // Tag "7" downloads. In the Person folder GetNoteInfo reloads SelectedNoteInfo
                // first and mode 0 is passed. Otherwise mode 1 is passed with the PreserveFile of
                // SelectedNoteInfo as it currently stands.
                if (CurFolderStatus == AppStatus.Person) {
                    if (GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId)) {
                        NoteDownloadWindow msgWindow = new NoteDownloadWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetData(0, SelectedNoteInfo.PreserveFile);
                        msgWindow.ShowDialog();
                    }
                }
                else {
                    NoteDownloadWindow msgWindow = new NoteDownloadWindow();
                    msgWindow.Owner = this;
                    msgWindow.SetData(1, SelectedNoteInfo.PreserveFile);
                    msgWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Keyboard twin of noteMenuitem_Click: E edit, R info, U modify, D delete, C copy, M move,
        /// L lock or unlock, N download. Any other key does nothing, and the method returns before
        /// the key is checked when no note id is selected.
        /// </summary>
        private void noteMenuItem_KeyDown(object sender, KeyEventArgs e)
        {
            int ret = 0;
            if (string.IsNullOrWhiteSpace(selectedNoteId))
                return;

            logger.Debug("noteMenuItem_KeyDown selectedNoteId =====> " + selectedNoteId);
            if (e.Key == Key.E) {
                InitNoteListItemColor();

                // Like tag "0", this relies on selectedNoteIndex pointing at the row of
                // selectedNoteId.
                NoteInfo selectedItem = (NoteInfo)notelistView.Items[selectedNoteIndex];
                EditNote(selectedItem.Uid, null);

                selectedItem.color = "#FFCECECE";
                notelistView.Items.Refresh();
            }
            else if (e.Key == Key.R) {
                // person folder
                if (CurFolderStatus == AppStatus.Person) {
                    if (GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId)) {
                        NoteInfoWindow msgWindow = new NoteInfoWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedPreserveFileInfo.Name);
                        msgWindow.ShowDialog();
                    }
                }
                else {
                    List<string> noteList = new List<string>();
                    noteList.Add(selectedNoteId);
                    // This uses the same one-id request and the same NoteId match as the menu
                    // path, with the same fallback to the previous SelectedNoteInfo when no entry
                    // matches.
                    ret = getRequestNoteInfo(noteList, CurrentProjectInfo.PrjId, false);

                    if (ret == 1) {
                        for (int i = 0; i < sharedNoteInfoList.Count; i++) {
                            if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                                SelectedNoteInfo = sharedNoteInfoList[i];
                        }

                        NoteInfoWindow msgWindow = new NoteInfoWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedNoteInfo.PdfFileName);
                        msgWindow.ShowDialog();
                    }
                    else {
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    }
                }
            }
            else if (e.Key == Key.U) {
                // person folder
                if (CurFolderStatus == AppStatus.Person) {
                    if (GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId)) {
                        NoteModifyWindow msgWindow = new NoteModifyWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedPreserveFileInfo.Name);
                        msgWindow.ShowDialog();
                    }
                }
                else {
                    List<string> noteList = new List<string>();
                    noteList.Add(selectedNoteId);
                    ret = getRequestNoteInfo(noteList, CurrentProjectInfo.PrjId, false);

                    if (ret == 1) {
                        for (int i = 0; i < sharedNoteInfoList.Count; i++) {
                            if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                                SelectedNoteInfo = sharedNoteInfoList[i];
                        }

                        NoteModifyWindow msgWindow = new NoteModifyWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedNoteInfo.PdfFileName);
                        msgWindow.ShowDialog();
                    }
                    else {
                        DrawPopupMsg(strErrorCode, strStatusCode, ret);
                    }
                }
            }
            else if (e.Key == Key.D) {
                NoteDeleteWindow msgWindow = new NoteDeleteWindow();
                msgWindow.Owner = this;
                msgWindow.ShowDialog();
            }
            else if (e.Key == Key.C) {
                NoteCopyWindow addWindow = new NoteCopyWindow();
                addWindow.Owner = this;
                if (CurFolderStatus == AppStatus.Person)
                    addWindow.SetComboBox(ref projectList, ref sharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, 0);
                else
                    addWindow.SetComboBox(ref projectList, ref sharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, 1);
                addWindow.ShowDialog();
            }
            else if (e.Key == Key.M) {
                NoteMoveWindow addWindow = new NoteMoveWindow();
                addWindow.Owner = this;
                if(CurFolderStatus == AppStatus.Person)
                    addWindow.SetComboBox(ref projectList, ref sharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, 0);
                else
                    addWindow.SetComboBox(ref projectList, ref sharedProjectList, selectedNoteId, CurrentProjectInfo.PrjId, 1);
                addWindow.ShowDialog();
            }
            else if (e.Key == Key.L) {
                // The lock toggle depends on the header text exactly as in tag "6".
                if (noteLock.Header.ToString() == "잠금해제(L)") {
                    ProcessNoteUnLock();
                    if (CurFolderStatus == AppStatus.Person) {
                        NoteUnlockWindow msgWindow = new NoteUnlockWindow();
                        msgWindow.Owner = this;
                        msgWindow.ShowDialog();
                    }
                }
                else {
                    NoteLockWindow msgWindow = new NoteLockWindow();
                    msgWindow.Owner = this;
                    msgWindow.ShowDialog();
                }
            }
            else if (e.Key == Key.N) {
                // Download mode 0 for the Person folder after a fresh GetNoteInfo; mode 1
                // otherwise, using SelectedNoteInfo as it stands.
                if (CurFolderStatus == AppStatus.Person) {
                    if (GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId)) {
                        NoteDownloadWindow msgWindow = new NoteDownloadWindow();
                        msgWindow.Owner = this;
                        msgWindow.SetData(0, SelectedNoteInfo.PreserveFile);
                        msgWindow.ShowDialog();
                    }
                }
                else {
                    NoteDownloadWindow msgWindow = new NoteDownloadWindow();
                    msgWindow.Owner = this;
                    msgWindow.SetData(1, SelectedNoteInfo.PreserveFile);
                    msgWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Records the clicked row's index and id. Clicking the project that is already open stops
        /// there, so its notes are not reloaded. Any other row clears all highlights, loads the
        /// project into CurrentProjectInfo and then loads its notes, and the note detail pane is
        /// cleared in either outcome.
        /// </summary>
        private void contentlistView_Click(object sender, MouseButtonEventArgs e)
        {
            int index = contentListView.SelectedIndex;
            // A click on empty space gives SelectedIndex -1, which is ignored.
            if (index < 0)
                return;
            logger.Debug("contentlistView_Click SelectedIndex =====> " + index);

            ContentInfo item = (ContentInfo)contentListView.Items[index];
            selectedProjectId = item.Uid;
            selectedProjectIndex = index;
            // The index and id above are recorded even when the method returns here, so later key
            // and menu handlers act on this row.
            if (item.Uid == CurrentProjectInfo.PrjId)
                return;

            // All highlights are removed before the load. If the load fails in the Person folder,
            // no row stays highlighted.
            InitContentListItemColor();
            // person folder
            // 다른 연구과제를 클릭했을 경우에만 연구노트 리스트를 클리어한다.
            if (CurFolderStatus == AppStatus.Person)
            {
                // SelectProjectInfo overwrites CurrentProjectInfo by ref. When it returns false,
                // the notes and menu buttons are left as they were.
                if (db.SelectProjectInfo(ref CurrentProjectInfo,item.Uid)) {
                    GetNoteLIst(item.Uid, AppStatus.Person);
                    item.color = "#FFCECECE";

                    contentListView.Items.Refresh();
                    SetMenuButton();
                }
                ClearNoteDetailInfo();
            }
            else {
                // getRequestContentInfo returns 1 on success and fills CurrentProjectInfo.
                int resultCode = getRequestContentInfo(ref CurrentProjectInfo, item.Uid);
                if (resultCode == 1) {
                    GetNoteLIst(item.Uid, AppStatus.Shared);
                    item.color = "#FFCECECE";

                    contentListView.Items.Refresh();
                    SetMenuButton();
                }
                else {
                    logger.Error("Select project info failed!! prjid =====> " + item.Uid);
                    // For error code "005" the note list is cleared, the row is still highlighted
                    // and the menu buttons are reset, without a popup. Other failure codes are
                    // only logged here, whereas the keyboard handlers also call DrawPopupMsg.
                    if (strErrorCode == "005") {
                        ClearNoteListView();
                        item.color = "#FFCECECE";

                        contentListView.Items.Refresh();
                        SetMenuButton();
                    }
                }
                ClearNoteDetailInfo();
            }
        }

        /// <summary>
        /// Swaps each project menu icon between its enabled and disabled image according to the
        /// item's IsEnabled. It must run after those flags change, as contentlistView_RightClick
        /// does at its end.
        /// </summary>
        private void SetContentlistIcon()
        {
            if (contentView.IsEnabled == true)
                contentViewImg.Source = iconInfoEnable;
            else
                contentViewImg.Source = iconInfoDiasble;

            if (contentModify.IsEnabled == true)
                contentModifyImg.Source = iconModifyEnable;
            else
                contentModifyImg.Source = iconModifyDisable;

            if (contentLock.IsEnabled == true)
                contentLockImg.Source = iconLockEnable;
            else
                contentLockImg.Source = iconLockDisable;

            if (contentDelete.IsEnabled == true)
                contentDeleteImg.Source = iconDeleteEnable;
            else
                contentDeleteImg.Source = iconDeleteDisable;

            if (contentExport.IsEnabled == true)
                contentExportImg.Source = iconDownEnable;
            else
                contentExportImg.Source = iconDownDisable;
        }

        /// <summary>
        /// Prepares the project context menu. When the app is read-only, the app is locked or the
        /// list is empty, all five items are disabled. Otherwise the selected row is recorded and
        /// every item is enabled, except that a row whose PrjStatus2 is "L" or "Y" disables modify,
        /// delete and export and relabels the lock item as unlock.
        /// </summary>
        private void contentlistView_RightClick(object sender, MouseButtonEventArgs e)
        {
            if (isReadOnly || isAppLocked || projectListCount == 0)
            {
                contentView.IsEnabled = false;
                contentModify.IsEnabled = false;
                contentLock.IsEnabled = false;
                contentDelete.IsEnabled = false;
                contentExport.IsEnabled = false;
            }
            else
            {
                // With no selected row the method returns before SetContentlistIcon, so the menu
                // keeps the state and icons from the last right-click.
                int index = contentListView.SelectedIndex;
                if (index < 0)
                    return;
                logger.Debug("contentlistView_RightClick SelectedIndex =====> " + index);

                ContentInfo item = (ContentInfo)contentListView.Items[index];
                selectedProjectId = item.Uid;
                selectedProjectIndex = index;

                contentView.IsEnabled = true;
                contentModify.IsEnabled = true;
                contentLock.IsEnabled = true;
                contentDelete.IsEnabled = true;
                contentExport.IsEnabled = true;
                // The header is reset to the lock label on every right-click, so an unlock label
                // from a previous locked row is not carried over.
                contentLock.Header = "잠금(L)";
                if (item.PrjStatus2 == "L" || item.PrjStatus2 == "Y")
                {
                    // 수정, 삭제, 내보내기 기능 비활성화
                    contentModify.IsEnabled = false;
                    contentDelete.IsEnabled = false;
                    contentExport.IsEnabled = false;
                    contentLock.Header = "잠금해제(L)";
                }
            }
            // Brings the icons in line with whichever branch ran.
            SetContentlistIcon();
        }

        /// <summary>
        /// Works from selectedProjectIndex rather than the ListView's SelectedIndex, so it acts on
        /// the row last recorded by a click, right-click or arrow handler. Return loads that
        /// project like a click, but with no shortcut for the project already open, and every
        /// server failure shows a popup. Delete needs a selected project id. A Status2 of "L" shows
        /// the lock warning with SetData(1) and stops; any other value, "Y" included, opens
        /// ProjectDeleteWindow.
        /// </summary>
        private void contentlistView_KeyDown(object sender, KeyEventArgs e)
        {
            int index = selectedProjectIndex;
            if (index < 0)
                return;
            logger.Debug("contentlistView_KeyDown SelectedIndex =====> " + index);

            if (e.Key == Key.Return) {
                InitContentListItemColor();

                ContentInfo item = (ContentInfo)contentListView.Items[index];
                // person folder
                if (CurFolderStatus == AppStatus.Person) {
                    if (db.SelectProjectInfo(ref CurrentProjectInfo,item.Uid)) {
                        GetNoteLIst(item.Uid, AppStatus.Person);
                        item.color = "#FFCECECE";

                        contentListView.Items.Refresh();
                        SetMenuButton();
                    }
                    ClearNoteDetailInfo();
                }
                else {
                    int resultCode = getRequestContentInfo(ref CurrentProjectInfo, item.Uid);
                    if (resultCode == 1) {
                        GetNoteLIst(item.Uid, AppStatus.Shared);
                        item.color = "#FFCECECE";

                        contentListView.Items.Refresh();
                        SetMenuButton();
                    }
                    else {
                        logger.Error("Select project info failed!! prjid =====> " + item.Uid);
                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                    }
                    ClearNoteDetailInfo();
                }
            }
            else if(e.Key == Key.Delete) {
                // A blank selectedProjectId means no row has been recorded yet, so Delete is
                // ignored.
                if (string.IsNullOrWhiteSpace(selectedProjectId))
                    return;

                ContentInfo item = (ContentInfo)contentListView.Items[index];
                if (item.PrjStatus2 == "L") {
                    ProjectLockWarningWindow msgWindow = new ProjectLockWarningWindow();
                    msgWindow.SetData(1);
                    msgWindow.Owner = this;
                    msgWindow.ShowDialog();
                    return;
                }
                else {
                    ProjectDeleteWindow msgWindow = new ProjectDeleteWindow();
                    msgWindow.Owner = this;
                    msgWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Moves selectedProjectIndex one step on Up or Down, clamps it to the list and then loads
        /// the new row like a click, stopping if that row is the project already open. Example:
        /// with 5 rows at index 0, Up gives -1, which is clamped to 0; at index 4, Down gives 5,
        /// which is clamped to 4.
        /// </summary>
        private void contentlistView_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Up) {
                selectedProjectIndex--;
                if (selectedProjectIndex < 0)
                    selectedProjectIndex = 0;

                ContentInfo item = (ContentInfo)contentListView.Items[selectedProjectIndex];
                selectedProjectId = item.Uid;
                // Returning here keeps the notes of the open project, but selectedProjectId has
                // already moved to this row.
                if (item.Uid == CurrentProjectInfo.PrjId)
                    return;

                InitContentListItemColor();
                // person folder
                if (CurFolderStatus == AppStatus.Person) {
                    if (db.SelectProjectInfo(ref CurrentProjectInfo, item.Uid))
                    {
                        GetNoteLIst(item.Uid, AppStatus.Person);
                        item.color = "#FFCECECE";

                        contentListView.Items.Refresh();
                        SetMenuButton();
                    }
                    ClearNoteDetailInfo();
                }
                else
                {
                    int resultCode = getRequestContentInfo(ref CurrentProjectInfo, item.Uid);
                    if (resultCode == 1) {
                        GetNoteLIst(item.Uid, AppStatus.Shared);
                        item.color = "#FFCECECE";

                        contentListView.Items.Refresh();
                        SetMenuButton();
                    }
                    else {
                        logger.Error("Select project info failed!! prjid =====> " + item.Uid);
                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                    }
                    ClearNoteDetailInfo();
                }
            }
            else if (e.Key == Key.Down) {
                selectedProjectIndex++;
                // The test and the ceiling both use Count-1: with 5 rows, any index of 4 or more
                // becomes 4.
                if (selectedProjectIndex >= contentListView.Items.Count-1)
                    selectedProjectIndex = (contentListView.Items.Count-1);

                ContentInfo item = (ContentInfo)contentListView.Items[selectedProjectIndex];
                selectedProjectId = item.Uid;

                if (item.Uid == CurrentProjectInfo.PrjId)
                    return;

                InitContentListItemColor();
                // person folder
                if (CurFolderStatus == AppStatus.Person) {
                    if (db.SelectProjectInfo(ref CurrentProjectInfo,item.Uid)) {
                        GetNoteLIst(item.Uid, AppStatus.Person);
                        item.color = "#FFCECECE";

                        contentListView.Items.Refresh();
                        SetMenuButton();
                    }
                    ClearNoteDetailInfo();
                }
                else {
                    int resultCode = getRequestContentInfo(ref CurrentProjectInfo, item.Uid);
                    if (resultCode == 1) {
                        GetNoteLIst(item.Uid, AppStatus.Shared);
                        item.color = "#FFCECECE";

                        contentListView.Items.Refresh();
                        SetMenuButton();
                    }
                    else {
                        logger.Error("Select project info failed!! prjid =====> " + item.Uid);
                        DrawPopupMsg(strErrorCode, strStatusCode, resultCode);
                    }
                    ClearNoteDetailInfo();
                }
            }
        }

        /// <summary>
        /// Double-clicking a project row has no effect; selection is handled by the click and key
        /// handlers.
        /// </summary>
        private void contentlistView_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            /* do nothing*/
        }

        /// <summary>
        /// The list bound to contentListView. Its rows are changed in place and shown after
        /// Items.Refresh.
        /// </summary>
        public List<ContentInfo> prjitems { get; set; }

        // 연구과제 상태 아이콘 설정
        public void SetProjectStatusIcon(ref ContentInfo info)
        {
            logger.Debug("============ SetProjectStatusIcon Started ============");
            // Applies the project icon rule in place from the row's own fields. The "E" test
            // compares PrjStatus with the status code itself, and a PrjStatus2 of "L" or "Y" picks
            // the lock image.
            if (info.PrjStatus == "E")
            {
                if (info.PrjStatus2 == "L" || info.PrjStatus2 == "Y")
                    info.ImageSrc = "/image/project_1_lock.png";       // 마무리
                else
                    info.ImageSrc = "/image/project_1.png";            // 마무리
            }
            else
            {
                if (info.PrjStatus2 == "L" || info.PrjStatus2 == "Y")
                    info.ImageSrc = "/image/project_0_lock.png";       // 잠금
                else
                    info.ImageSrc = "/image/project_0.png";            // 기본
            }
            logger.Debug("============ SetProjectStatusIcon Ended ============");
        }

        // 연구노트 상태 아이콘 설정
        public void SetNoteStatusIcon(ref NoteInfo note) 
        {
            logger.Debug("============ SetNoteStatusIcon Started ============");
            // The lock state takes priority over file presence: a locked note shows its type's
            // lock icon whether or not it has a file. Type "w" maps to document, "e" to
            // spreadsheet, and any other type, null included, to presentation.
            if (note.NoteStatus2 == "L" || note.NoteStatus2 == "Y")
            {
                if(note.NoteType == "w")
                    note.ImageSrc = "/image/doc_lock.png";       // 문서(잠금)
                else if (note.NoteType == "e")
                    note.ImageSrc = "/image/xls_lock.png";       // 스프레드시트(잠금)
                else
                    note.ImageSrc = "/image/ppt_lock.png";       // 프리젠테이션(잠금)
            }
            else
            {
                // Unlocked notes with a blank NoteFile get the nofile image. Example: NoteType
                // "e", NoteStatus2 "N" and NoteFile "" give xls_nofile.png.
                if (note.NoteType == "w")
                {
                    if (string.IsNullOrWhiteSpace(note.NoteFile))
                        note.ImageSrc = "/image/doc_nofile.png"; // 문서
                    else
                        note.ImageSrc = "/image/doc.png";        // 문서
                }
                else if (note.NoteType == "e")
                {
                    if (string.IsNullOrWhiteSpace(note.NoteFile))
                        note.ImageSrc = "/image/xls_nofile.png"; // 스프레드시트
                    else
                        note.ImageSrc = "/image/xls.png";        // 스프레드시트
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(note.NoteFile))
                        note.ImageSrc = "/image/ppt_nofile.png"; // 프리젠테이션
                    else
                        note.ImageSrc = "/image/ppt.png";        // 프리젠테이션
                }
            }
            logger.Debug("============ SetNoteStatusIcon Ended ============");
        }

        /// <summary>
        /// Tears down in order: server logout if logged in, then closing and disposing the office
        /// control, closing the db and closing the helper windows. Closing the db has its own try,
        /// so a failure there still lets the windows close. Any other exception skips the remaining
        /// steps and is logged, and base.OnClosed runs in every case.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            logger.Debug("============ OnClosed Started ============");
            try
            {
                // The logout request goes to strServerUrl plus "/app/auth/logout", and only when
                // bLogin shows a session.
                if (bLogin)
                    web.getWebLogout(strServerUrl + "/app/auth/logout");

                // When a document is open, it is closed and the window title is reset through
                // SetWindowTitle(null) before disposal.
                if (axOffice.IsOpened)
                {
                    axOffice.Close();
                    SetWindowTitle(null);
                }
                if (axOffice != null)
                    axOffice.Dispose();

                try
                {
                    db.CloseDB();
                }
                catch (Exception ex)
                {
                    logger.Error("[Error] Close failed!!" + ex.StackTrace);
                }

                if (pWindow != null)
                    pWindow.Close();

                if (introWindow != null)
                    introWindow.Close();

                if (msgWindow != null)
                    msgWindow.Close();
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ OnClosed Ended ============");
            base.OnClosed(e);
        }

        /// <summary>
        /// Blanks the color of every project row; callers then highlight a single row, so at most
        /// one row stays gray.
        /// </summary>
        private void InitContentListItemColor()
        {
            for (int i = 0; i < contentListView.Items.Count; i++)
                ((ContentInfo)contentListView.Items[i]).color = "";
        }

        /// <summary>
        /// Blanks every note row's color, whatever value it held.
        /// </summary>
        private void InitNoteListItemColor()
        {
            for (int i = 0; i < notelistView.Items.Count; i++)
                ((NoteInfo)notelistView.Items[i]).color = "";
        }

        /// <summary>
        /// Clears only the "#FFCBE8F6" color and leaves other colors, such as the gray current-note
        /// mark, in place.
        /// </summary>
        private void InitNoteBackgroundColor()
        {
            foreach (NoteInfo item in notelistView.Items)
            {
                if (item.color == "#FFCBE8F6")
                    item.color = "";
            }
        }

        public List<NoteInfo> noteitems { get; set; }

        /// <summary>
        /// Opens the double-clicked note in the editor. It does nothing when no row is selected or
        /// the app is locked. A note whose NoteStatus2 is "L" shows the lock warning with
        /// SetData(0) instead, and the note already open (CurrentNoteInfo.NoteId) is not reopened.
        /// </summary>
        private void notelistView_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = notelistView.SelectedIndex;
            logger.Debug("notelistView_DoubleClick SelectedIndex =====> " + index);

            if (index < 0)
                return;
            if (isAppLocked)
                return;

            NoteInfo info = (NoteInfo)notelistView.Items[index];
            if (info.NoteStatus2.Equals("L")) {
                // 잠김된 연구노트 열람 시도 => 경고 메시지 팝업창
                ProjectLockWarningWindow msgWindow = new ProjectLockWarningWindow();
                msgWindow.SetData(0);
                msgWindow.Owner = this;
                msgWindow.ShowDialog();
            }
            else {
                if (info.Uid == CurrentNoteInfo.NoteId)
                    return;

                // Highlights are cleared before EditNote, so only the newly opened note ends up
                // gray.
                InitNoteListItemColor();

                info.color = "#FFCECECE";
                EditNote(info.Uid, null);
            }
            // Redraws after either the warning or the open; the early return for the note already
            // open skips it.
            notelistView.Items.Refresh();
        }
    }
}
