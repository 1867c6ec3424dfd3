/*
 * Creates and edits projects and notes, fills the note detail pane, saves the open note under a
 * new identity, opens notes in Office tabs and overwrites notes between the personal store and the
 * shared store. Most methods branch on CurFolderStatus or CurNoteStatus: the personal side works
 * through the local db object and files under CommonPathDefine.strVinePath, and the shared side
 * works through serverRequest, where a return code of 1 counts as success and any other code goes
 * to DrawPopupMsg. They share window-level state such as CurrentProjectInfo, CurrentFileInfo,
 * CurrentSignInfo, SelectedNoteInfo, DownloadFileInfo and allTabs. Opening a note takes two steps:
 * OpenOfficeFile builds and prepares the tab, and Tab_OnOfficeControlReady opens the document once
 * the tab's control reports ready.
 */
using EDOfficeLib;
using iNotePC_v3.ctl;
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Data;
using System.Windows.Automation.Peers;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using System.ComponentModel;
using System.Security.Cryptography;

namespace iNotePC_v3
{
    public partial class MainWindow : Window, IComponentConnector, IStyleConnector
    {
        // 중구난방으로 뿌려진 코드를 모았다...
        #region 프로젝트 생성 및 변경

        public void CreateProject(ProjectInfoClass projectinfo)
        {
            // Any exception is only logged and then swallowed, so the UI can be left part-way
            // through the refresh steps below.
            try
            {
                // Before the branch, a dirty current tab is saved, so edits to the open note are
                // not lost when the selection moves to the new project.
                logger.Info("creating project :: prjid = " + projectinfo.PrjId);
                // 편집중인 창이 있으면 저장하도록 한다...
                if (CurrentTab != null && CurrentTab.IsDirty()) CurrentTab.Save();
                // Personal projects are written to the local database. In the other mode the new
                // project is requested from the server, because there the shared store itself is
                // the project.
                if (CurFolderStatus == AppStatus.Person) // 외부자 EXE 에서는 개인과제가 따로 없음
                {
                    // When InsertProjectInfo returns false, none of the current-project state or
                    // list views is touched.
                    if (db.InsertProjectInfo(projectinfo))
                    {
                        // currentprojectinfo 변경
                        CurrentProjectInfo = projectinfo.Clone() as ProjectInfoClass;
                        // CurrentProjectInfo is replaced by a clone of the argument before the
                        // menu is refreshed, so the caller's object and the window's current
                        // project are separate objects.
                        SetMenuButton();
                        selectedProjectId = CurrentProjectInfo.PrjId;
                        // Refresh order: reload the personal project list, rebind the list view,
                        // load the new project's notes, mark the current project item, then clear
                        // the detail pane, because no note is selected yet.
                        loadPersonalProjectList();
                        SetProjectListView(_viewModel.PersonalProjectList, AppStatus.Person);
                        GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Person);
                        SetCurrentProjectItem();
                        ClearNoteDetailInfo();
                        // An empty project list after the reload also clears the content list
                        // view, so no stale notes remain on screen.
                        if (_viewModel.PersonalProjectList.Count <= 0)
                        {
                            ClearContentListView(AppStatus.Person);
                        }
                    }
                    else // DB 갱신에 실패한 경우 는 거의 나올 일이 없겠으나 대비할 필요는 있다 2022.07.18
                    {
                        // On failure only a message is shown and the error logged, and
                        // CurrentProjectInfo keeps the previously selected project.
                        MessageBox.Show("과제 생성에 실패하였습니다. 과제 생성 정보를 확인하여 주십시오.", "과제 생성 오류");
                        logger.Error("Create project failed!! prjid =====> " + projectinfo.PrjId);
                    }
                }
                else // 외부연동 공유함,,, 외부연동 공유함의 경우는 공유함이 곧 프로젝트임
                {
                    // The shared path registers the project on the server. The result window and
                    // the state changes come only after the call returns 1.
                    int rtnCode = serverRequest.GetRequestNewContent(projectinfo);
                    if (rtnCode == 1)
                    {
                        ResultMsgWindow.DrawResultMsgWindow(this, "과제 등록 완료", "과제가 정상적으로 등록되었습니다.");
                        CurrentProjectInfo = projectinfo.Clone() as ProjectInfoClass;
                        SetMenuButton();
                        selectedProjectId = CurrentProjectInfo.PrjId;
                        List<ProjectInfoClass> list = null;
                        // The full shared project list is fetched again after creation. The
                        // returned list is stored in the view model whatever the code, but the
                        // views are refreshed only on 1.
                        rtnCode = serverRequest.GetRequestContentList(out list);
                        _viewModel.SharedProjectList = list;

                        if (rtnCode == 1)
                        {
                            SetProjectListView(_viewModel.SharedProjectList, AppStatus.Shared);
                            GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Shared);
                            SetCurrentProjectItem();
                            ClearNoteDetailInfo();
                            if (_viewModel.SharedProjectList.Count <= 0)
                            {
                                ClearContentListView(AppStatus.Shared);
                            }
                        }
                    }
                    else
                    {
                        logger.Error("Create project failed!! prjid =====> " + projectinfo.PrjId);
                        // Any code other than 1 is passed to DrawPopupMsg together with the
                        // strErrorCode and strStatusCode fields.
                        DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, this catch passes the exception object to the
                // logger instead of its message and stack trace.
                logger.Error("error while creating project", ex);
            }
        }

        // 프로젝트 속성변경
        public void UpdateProject(ProjectInfoClass projectinfo)
        {
            // Updates a project's properties in whichever store the current folder belongs to,
            // then updates the project's list item.
            try
            {
                logger.Debug("============ UpdateProject Started ============");
                logger.Debug("prjid =====> " + projectinfo.PrjId);

                if (CurFolderStatus == AppStatus.Person)
                {
                    // Only when the edited project is the selected one does CurrentProjectInfo get
                    // a clone of the new values. The list item is updated in every successful
                    // case.
                    if (db.UpdateProjectInfo(projectinfo))
                    {
                        // 선택된 프로젝트 정보가 변경되었을 경우
                        if (CurrentProjectInfo.PrjId == projectinfo.PrjId)
                        {
                            CurrentProjectInfo = projectinfo.Clone() as ProjectInfoClass;
                        }
                        // Passed by ref, so UpdateProjectItem can replace the caller's projectinfo
                        // variable.
                        UpdateProjectItem(ref projectinfo);
                    }
                    else
                    {
                        MessageBox.Show("과제 정보 갱신에 실패하였습니다. 과제 갱신 정보를 확인하여 주십시오.", "과제 갱신 오류");
                        logger.Error("Update project info failed!! prjid =====> " + projectinfo.PrjId);
                    }
                }
                else
                {
                    // On the shared side the server confirms the change first. The success popup
                    // is drawn before the current project and the list item are updated.
                    int rtnCode = serverRequest.GetRequestModifyContent(projectinfo);
                    if (rtnCode == 1)
                    {
                        ResultMsgWindow.DrawResultMsgWindow(this, "과제 수정 완료", "과제가 정상적으로 수정되었습니다.");
                        if (CurrentProjectInfo.PrjId == projectinfo.PrjId)
                        {
                            CurrentProjectInfo = projectinfo.Clone() as ProjectInfoClass;
                        }
                        UpdateProjectItem(ref projectinfo);
                    }
                    else
                    {
                        logger.Error("Update project info failed!! prjid =====> " + projectinfo.PrjId);
                        DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and the stack trace are logged as separate entries. Nothing is
                // rethrown.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }
        #endregion


        #region 노트속성 변경
        /// <summary>
        /// Saves the changed note properties from the note modify dialog and refreshes the note's
        /// list item and the detail pane.
        /// </summary>
        public void UpdateNote(NoteModifyWindow window, NoteInfoClass noteinfo)
        {
            try
            {
                int rtnCode = 0;
                // The dialog is closed before any work, so it is closed even when the update fails
                // or throws.
                window.Close();

                logger.Debug("UpdateNote Started :: NoteID = " + noteinfo.NoteId);

                if (CurFolderStatus == AppStatus.Person)
                {
                    // After the note row is updated, each non-blank file id is written to the file
                    // table: the main note file with 1 and the preserve file with 2. The results
                    // of these file updates are not checked.
                    if (db.UpdateNoteInfo(noteinfo))
                    {
                        if (!string.IsNullOrWhiteSpace(noteinfo.NoteFile))
                        {
                            db.UpdateFileInfo(noteinfo, noteinfo.NoteFile, 1);
                        }
                        if (!string.IsNullOrWhiteSpace(noteinfo.PreserveFile))
                        {
                            db.UpdateFileInfo(noteinfo, noteinfo.PreserveFile, 2);
                        }
                        UpdateNoteItem(ref noteinfo);
                        // SelectedPreserveFileInfo is passed by ref because SetNoteDetailInfo may
                        // load the preserve file record into it.
                        SetNoteDetailInfo(noteinfo, ref SelectedPreserveFileInfo);
                    }
                    else
                    {
                        MessageBox.Show("노트 정보 갱신에 실패하였습니다. 노트 갱신 정보를 확인하여 주십시오.", "노트 갱신 오류");
                        logger.Error("Update note info failed!! noteid =====> " + noteinfo.NoteId);
                    }
                }
                else
                {
                    // The server call takes a list, so the single note is wrapped in a one-element
                    // list.
                    List<NoteInfoClass> noteList = new List<NoteInfoClass>();
                    noteList.Add(noteinfo);

                    rtnCode = serverRequest.GetRequestModifyNote(noteList);
                    if (rtnCode == 1)
                    {
                        UpdateNoteItem(ref noteinfo);
                        SetNoteDetailInfo(noteinfo, ref SelectedPreserveFileInfo);
                    }
                    else
                    {
                        // On a failed server update the list item and the detail pane keep their
                        // old values.
                        DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }
        #endregion


        #region 노트 정보 UI 처리
        /// <summary>
        /// Resets every field of the note detail pane. It also empties DownloadFileInfo.FileId, so
        /// no file stays selected for download.
        /// </summary>
        public void ClearNoteDetailInfo()
        {
            txtTitle.Text = "";
            txtDescript.Text = "";
            txtUserName.Text = "";
            txtCreateDate.Text = "";
            txtModifyDate.Text = "";
            txtStatus.Text = "";
            txtFileName.Text = "";
            linkFileName.IsEnabled = false;
            // This writes into the existing DownloadFileInfo object, so that field must not be
            // null here.
            DownloadFileInfo.FileId = "";

            btnPreDelete.IsEnabled = false;
            // The preserve-file delete button is disabled and also hidden. SetNoteDetailInfo shows
            // it again when a note has a preserve file.
            btnPreDelete.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Fills the detail pane from noteinfo and sets up the preserve-file download link and
        /// delete button.
        /// </summary>
        public void SetNoteDetailInfo(NoteInfoClass noteinfo, ref FileInfoClass preservefileinfo)
        {

            // The log line tolerates a null note through the ?. operators, but the assignments
            // below dereference noteinfo directly.
            logger.Debug("노트 상세 정보 설정 :: noteId = " + noteinfo?.NoteId + "/" + noteinfo?.NoteTitle + ", preserveFile = " + noteinfo?.PreserveFile);

            txtTitle.Text = noteinfo.NoteTitle;
            txtDescript.Text = noteinfo.Description;
            txtUserName.Text = noteinfo.UserName;
            txtCreateDate.Text = noteinfo.NoteCretDate;
            txtModifyDate.Text = noteinfo.NoteModyDate;
            txtStatus.Text = noteinfo.StatusDesc;

            // A note without a preserve file gets an empty file name, a disabled link, a hidden
            // delete button and no download file id.
            if (string.IsNullOrWhiteSpace(noteinfo.PreserveFile))
            {
                txtFileName.Text = "";
                linkFileName.IsEnabled = false;
                btnPreDelete.IsEnabled = false;
                DownloadFileInfo.FileId = "";
                btnPreDelete.Visibility = Visibility.Hidden;
            }
            else
            {
                // An empty RegDate selects the local path: the preserve file record is read from
                // the database into the ref argument, and DownloadFileInfo is pointed at that same
                // object.
                if (string.IsNullOrWhiteSpace(noteinfo.RegDate))
                {
                    db.SelectFileInfo(out preservefileinfo, noteinfo.PreserveFile, "SetNoteDetailInfo");
                    // From here DownloadFileInfo and the ref argument refer to one object, so the
                    // in-place edits in the other branch on a later call change that object as
                    // well.
                    DownloadFileInfo = preservefileinfo;
                    // An empty strDownloadNoteId goes with a file taken from the local record. The
                    // other branch stores the note id instead.
                    strDownloadNoteId = "";
                    txtFileName.Text = preservefileinfo.Name;
                }
                else
                {
                    // With a RegDate the file id and display name come from the note itself. For a
                    // title "Report" the name becomes "Report.pdf".
                    DownloadFileInfo.FileId = noteinfo.PreserveFile;
                    DownloadFileInfo.Name = noteinfo.NoteTitle + ".pdf";
                    strDownloadNoteId = noteinfo.NoteId;
                    txtFileName.Text = noteinfo.NoteTitle + ".pdf";
                }


                // 외부자 읽기전용 모드에서는 파일을 열어볼 수 없음
                if (isAppReadOnlyMode || isAppLocked)
                {
                    // In read-only or locked mode the link and the delete button are disabled but
                    // still shown, because visibility is set below in every case.
                    linkFileName.IsEnabled = false;
                    btnPreDelete.IsEnabled = false;
                }
                else
                {
                    linkFileName.IsEnabled = true;
                    btnPreDelete.IsEnabled = true;
                }

                btnPreDelete.Visibility = Visibility.Visible;
            }
            // The pane is scrolled to the top so each newly shown note starts at its title.
            scrollViewer.ScrollToTop();
        }
        #endregion


        #region 노트 편집 UI

        /// <summary>
        /// Saves the current tab only when it has unsaved changes. Any exception, including one
        /// from a missing current tab, is logged and not rethrown.
        /// </summary>
        public void SaveEditNote()
        {
            try
            {
                if (CurrentTab.IsDirty())
                    CurrentTab.Save();
            }
            catch (System.Exception ex1)
            {
                logger.Error("error on saveEditNote", ex1);
            }
        }

        /// <summary>
        /// Saves the open note as a new note with the given title, description and project, then
        /// opens the copy in a tab.
        /// </summary>
        public void SaveAsNote(NewNoteWindow window, string notetitle, string description, string prjid)
        {
            // isResult is captured by the worker thread's lambda, so the worker and its Invoke
            // callbacks read and write this one variable.
            bool isResult = false;

            try
            {
                int rtnCode = 0;
                // The dialog closes first, so it is gone even if the save fails.
                window.Close();

                // Pending edits are saved first, so the copy taken below holds the latest contents
                // of the source file.
                if (CurrentTab.IsDirty())
                {
                    CurrentTab.Save();
                };

                logger.Debug("SaveAsNote notetitle = " + notetitle + ", description = " + description + ", prjid =====> " + prjid);

                // The branch follows CurNoteStatus, the store of the open note, not
                // CurFolderStatus, the folder being browsed.
                if (CurNoteStatus == AppStatus.Person)
                {
                    // The tab's note and file info are read on the UI thread before the worker
                    // starts, and the worker uses these captured references.
                    var currentNoteInfo = CurrentTab.CurrentNoteInfo;
                    var currentFileInfo = CurrentTab.CurrentFileInfo;

                    // The database inserts and the file copy run on a worker thread. Every UI
                    // update is marshalled back with Dispatcher.Invoke, which blocks the worker
                    // until the UI thread has run it.
                    Thread thread = new Thread(() =>
                    {
                        NoteInfoClass noteInfo = null;

                        // The copy gets a fresh GUID as NoteId and another as NoteFile, so it
                        // never shares an id with the source note. Its status is fixed to "R" and
                        // its modify date is left empty.
                        NoteInfoClass SaveasNoteInfo = new NoteInfoClass(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.Name);
                        SaveasNoteInfo.NoteFile = Guid.NewGuid().ToString();
                        SaveasNoteInfo.NoteTitle = notetitle;
                        SaveasNoteInfo.Description = description;
                        SaveasNoteInfo.NoteType = currentNoteInfo.NoteType;
                        SaveasNoteInfo.Status = "R";
                        SaveasNoteInfo.NoteCretDate = DateTime.Now.ToString(Const.FULL_DATETIME_FORMAT);
                        SaveasNoteInfo.NoteModyDate = "";


                        // If the note row cannot be inserted, no sign, file or UI work happens,
                        // and the worker only hides the progress window.
                        isResult = db.InsertNoteInfo(SaveasNoteInfo);
                        if (isResult)
                        {
                            // Each new note gets its own sign record, keyed by the new NoteId.
                            SignInfoClass newSignInfo = new SignInfoClass(SaveasNoteInfo.NoteId);
                            db.InsertSignInfo(newSignInfo);


                            // ContentType and Name come from the window's CurrentFileInfo field,
                            // while Path and FileSize come from the tab's captured file info. With
                            // title "Plan" and ContentType ".docx" the name is "Plan.docx".
                            FileInfoClass newFileInfo = new FileInfoClass(SaveasNoteInfo.NoteFile, SaveasNoteInfo.PrjId);
                            newFileInfo.ContentType = CurrentFileInfo.ContentType;
                            newFileInfo.Name = SaveasNoteInfo.NoteTitle + CurrentFileInfo.ContentType;
                            newFileInfo.Path = currentFileInfo.Path;
                            newFileInfo.FileSize = currentFileInfo.FileSize;

                            db.InsertFileInfo(newFileInfo);
                            // Copies the stored file of the source note in the vine folder to the
                            // new NoteFile id, so later edits to the copy leave the source file
                            // alone.
                            fileManage.FileCopy(CommonPathDefine.strVinePath, currentNoteInfo.NoteFile, currentFileInfo.Path, SaveasNoteInfo.NoteFile, currentFileInfo.ContentType);

                            // 넘기기
                            noteInfo = SaveasNoteInfo.Clone();

                            // 나머지 정보 셋
                            CurrentFileInfo = newFileInfo.Clone() as FileInfoClass;
                            // CurrentFileInfo and CurrentSignInfo are assigned on the worker
                            // thread, before the synchronous Invoke below reads them on the UI
                            // thread.
                            CurrentSignInfo = newSignInfo.Clone() as SignInfoClass;

                            // The UI thread reloads CurrentProjectInfo by ref for the target
                            // project. Only if that succeeds does it refresh the pane, the title,
                            // the menu and the lists, and then open the copy.
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                delegate ()
                                {
                                    isResult = db.SelectProjectInfo(ref CurrentProjectInfo, noteInfo.PrjId);
                                    if (isResult == true)
                                    {
                                        SetNoteDetailInfo(noteInfo, ref CurrentPreserveFileInfo);
                                        SetWindowTitle(noteInfo.NoteTitle);
                                        SetMenuButton();
                                        // The new note is added to the list before the list is
                                        // reloaded and the current note item is marked, so the
                                        // marking can find it.
                                        AddToNoteList(ref SaveasNoteInfo);
                                        CurNoteStatus = AppStatus.Person;
                                        GetNoteList(noteInfo.PrjId, AppStatus.Person);
                                        SetCurrentNoteItem(AppStatus.Person);

                                        // The copy lives in the vine folder as NoteFile plus
                                        // ContentType, for example "<new NoteFile>.docx", which
                                        // matches the target of the copy above.
                                        String newFile = Path.Combine(CommonPathDefine.strVinePath, noteInfo.NoteFile + CurrentFileInfo.ContentType);
                                        OpenOfficeFile(newFile, SaveasNoteInfo);
                                    }
                                }
                            ));
                        }

                        // The progress window is hidden whether or not the insert succeeded. The
                        // UI thread is still inside this method until ShowProgressWindow below is
                        // called, so this queued hide cannot run before the show.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                ProgressWindow.HideProgressWindow();
                            }
                        ));

                        logger.Debug("============ SaveasNote Thread Ended ============");
                    });

                    thread.Start();
                    logger.Debug("============ SaveasNote Thread Start ============");

                    // Shown after the thread starts. In the personal case this method returns
                    // while the worker is still running.
                    ProgressWindow.ShowProgressWindow(this);
                }
                else // AppStatus.Shared
                {
                    // On the shared side an opened tab is saved again even when it is not dirty,
                    // so the temp file copied below holds the tab's contents.
                    if (CurrentTab.IsOpened())
                    {
                        CurrentTab.Save();
                    }

                    // Unlike the personal branch, the copy keeps the source note's Status and gets
                    // no NoteModyDate.
                    NoteInfoClass SaveasNoteInfo = new NoteInfoClass(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.Name);

                    SaveasNoteInfo.NoteFile = Guid.NewGuid().ToString();
                    SaveasNoteInfo.NoteTitle = notetitle;
                    SaveasNoteInfo.Description = description;
                    SaveasNoteInfo.NoteType = CurrentNoteInfo.NoteType;
                    SaveasNoteInfo.Status = CurrentNoteInfo.Status;
                    SaveasNoteInfo.NoteCretDate = DateTime.Now.ToString(Const.FULL_DATETIME_FORMAT);

                    List<NoteInfoClass> list = new List<NoteInfoClass>();
                    list.Add(SaveasNoteInfo);

                    // The shared-store working file sits in the temp folder as NoteFile plus the
                    // extension of OrgFileName, or of the note type when it has none. For example,
                    // "plan.xlsx" gives ".xlsx", and "<old NoteFile>.xlsx" is copied to "<new NoteFile>.xlsx".
                    String fileExt = fileManage.GetSafeNoteFileExtension(CurrentNoteInfo);
                    String strfilename = Path.Combine(CommonPathDefine.strTempPath, CurrentNoteInfo.NoteFile + fileExt);
                    String strSaveAsFile = Path.Combine(CommonPathDefine.strTempPath, SaveasNoteInfo.NoteFile + fileExt);

                    // The source temp file is duplicated under the new NoteFile name before
                    // upload, so the server receives a file with the new id.
                    fileManage.FileCopy(strfilename, strSaveAsFile);

                    // Order matters: upload the file, then register the note, then reload the
                    // project info. Each step runs only when the previous one returned 1, so a
                    // failed upload creates no note record.
                    rtnCode = serverRequest.GetRequestUpload(SaveasNoteInfo.NoteFile, "N", strSaveAsFile);

                    if (rtnCode == 1)
                    {
                        rtnCode = serverRequest.GetRequestNewNote(list, prjid);
                        if (rtnCode == 1)
                        {
                            NoteInfoClass noteInfo = SaveasNoteInfo.Clone();

                            // CurrentProjectInfo is refreshed from the server by ref before the UI
                            // is updated for the new note.
                            rtnCode = serverRequest.GetRequestProjectInfo(ref CurrentProjectInfo, prjid);
                            if (rtnCode == 1)
                            {
                                SetNoteDetailInfo(noteInfo, ref CurrentPreserveFileInfo);
                                // The shared copy gets a new sign object in memory only. No sign
                                // record is inserted on this path.
                                CurrentSignInfo = new SignInfoClass(noteInfo.NoteId);
                                AddToNoteList(ref noteInfo);
                                GetNoteList(noteInfo.PrjId, AppStatus.Shared);
                                // The open note is now the shared copy, so later saves follow the
                                // shared path.
                                CurNoteStatus = AppStatus.Shared;

                                SetWindowTitle(noteInfo.NoteTitle);
                                SetMenuButton();
                                SetCurrentNoteItem();

                                // This is the same temp path the upload used, so the tab opens the
                                // file that was uploaded.
                                String newFile = Path.Combine(CommonPathDefine.strTempPath, SaveasNoteInfo.NoteFile + fileExt);
                                OpenOfficeFile(newFile, noteInfo);
                            }
                            else
                            {
                                logger.Error("Save as note failed!! prjid =====> " + prjid);
                                DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                            }

                        }
                        else
                        {
                            logger.Error("Save as note failed!! prjid =====> " + prjid);
                            DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                        }
                    }
                    else
                    {
                        // The failure log names the source note and its file, because the new note
                        // was never registered.
                        logger.Error("File upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                        logger.Error("File upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                        DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Selects the tab that already shows the note, or else builds, prepares and selects a new
        /// OfficeTabItem. The document itself is opened later, when the tab raises
        /// OnOfficeControlReady. As an async void method, an exception after the await cannot reach
        /// the caller.
        /// </summary>
        private async void OpenOfficeFile(String newFileName, NoteInfoClass noteInfo)
        {
            // The log line reads CurrentFileInfo.FileId, so CurrentFileInfo must be set before
            // this is called.
            logger.Info("trying to open file [" + newFileName + "]. note = " + noteInfo.NoteId + "/" + noteInfo.NoteTitle + ", filename = " + noteInfo.OrgFileName + ", currentfileId = " + CurrentFileInfo.FileId + ", tabs = " + allTabs.Count());

            // Tabs are matched by NoteId only. After a save-as the NoteId is a new GUID, so a new
            // tab is always built.
            var sameTab = allTabs.Where(a => a.CurrentNoteInfo.NoteId == noteInfo.NoteId).FirstOrDefault();
            if (sameTab != null)
            {
                logger.Info("이미 열려있는 파일 발견 - tabId = " + sameTab.tabIndex);
                MainTab.SelectedItem = sameTab;
                return;
            }

            // tabCounter is incremented before use, so each new tab gets a number one higher than
            // the last one created.
            OfficeTabItem newTab = new OfficeTabItem(newFileName, ++tabCounter, noteInfo.isLockedDocument, this);
            // The tab receives references to the window's current state objects, but it takes its
            // note from the argument rather than from CurrentNoteInfo.
            newTab.CurrentFileInfo = CurrentFileInfo;
            newTab.CurrentInspectorInfo = CurrentInspectorInfo;
            newTab.CurrentNoteInfo = noteInfo;
            newTab.CurrentProjectInfo = CurrentProjectInfo;
            newTab.CurrentSignInfo = CurrentSignInfo;
            newTab.CurrentUserInfo = CurrentUserInfo;

            newTab.Header = newTab.BuildHeaderData();
            newTab.HeaderTemplate = MainTab.FindResource("TabHeader") as DataTemplate;
            // The ready handler is attached before Prepare, so it is in place whenever preparing
            // the tab leads to the event.
            newTab.OnOfficeControlReady += Tab_OnOfficeControlReady;

            // The tab records the folder mode that was active when it was created.
            newTab.appStatus = CurFolderStatus;
            newTab.Prepare();

            allTabs.Add(newTab);

            // The 10 ms delay yields before the new tab is selected. The index assumes the new tab
            // is also the last item in MainTab.
            await Task.Delay(10);
            MainTab.SelectedIndex = allTabs.Count - 1;
        }

        private void ScrollUpListView(ListView lv)
        {
        }


        /// <summary>
        /// Runs when a tab's Office control is ready. It opens that tab's document, then marks the
        /// note in the list on success or closes the current tab on failure.
        /// </summary>
        private void Tab_OnOfficeControlReady(object sender, EventArgs e)
        {
            // The sender is expected to be the OfficeTabItem that raised the event. A different
            // sender makes currentTab null.
            var currentTab = sender as OfficeTabItem;

            // OpenDocument runs outside the try, so an exception it throws is not caught here.
            var ret = currentTab.OpenDocument();

            try
            {
                if (ret)
                {
                    SetCurrentNoteItem(CurFolderStatus);
                }
                else
                {
                    CloseCurrentTab();
                }
            }
            catch (Exception ex1)
            {
                logger.Error("error while after-control-ready", ex1);
            }
        }

        #endregion

        #region Overwrite Note
        /// <summary>
        /// Overwrites a note in the other store with the selected note's contents. From the
        /// personal folder it uploads the local files and updates the note on the server. From the
        /// shared folder it downloads the server files over the local ones and rewrites the local
        /// note row. The completion message appears only once per batch, when overWriteCount equals
        /// selectedNoteCount - 1. overWriteCount is not changed in this method.
        /// </summary>
        public void CopyNoteOverwrite(NoteCopyOverwriteWindow window, string prjid, string noteid)
        {
            try
            {
                bool isResult = false;
                int rtnCode = 0;

                // A null window is allowed, and CopyNoteOverwriteAll passes one.
                if (window != null)
                {
                    window.Close();
                }

                logger.Debug("노트 덮어쓰기 noteid = " + noteid + ", prjId = " + prjid);

                // In the personal folder the source note and its file record are read from the
                // local database into SelectedNoteInfo and SelectedFileInfo.
                if (CurFolderStatus == AppStatus.Person)
                {
                    // 리스트에서 선택된 노트 정보
                    isResult = db.SelectNoteInfo(out SelectedNoteInfo, noteid);
                    db.SelectFileInfo(out SelectedFileInfo, SelectedNoteInfo.NoteFile, "CopyNoteOverwrite");


                    if (isResult == true)
                    {
                        // 현재 노트 정보
                        NoteInfoClass OverwriteNoteInfo = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                        OverwriteNoteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                        OverwriteNoteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                        OverwriteNoteInfo.Description = SelectedNoteInfo.Description;
                        OverwriteNoteInfo.NoteType = SelectedNoteInfo.NoteType;
                        OverwriteNoteInfo.Status = SelectedNoteInfo.Status;
                        OverwriteNoteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                        OverwriteNoteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                        OverwriteNoteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;

                        List<NoteInfoClass> noteList = new List<NoteInfoClass>();
                        noteList.Add(OverwriteNoteInfo);

                        // 본파일


                        String newFile = Path.Combine(CommonPathDefine.strTempPath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType);
                        // The local file is copied to the temp folder first, and the temp copy is
                        // uploaded. For NoteFile "abc" and ContentType ".docx", vine/abc.docx
                        // becomes temp/abc.docx.
                        fileManage.FileCopy(Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.NoteFile + SelectedFileInfo.ContentType), newFile);


                        // The main file is uploaded with flag "Y" under the existing NoteFile id.
                        rtnCode = serverRequest.GetRequestUpload(OverwriteNoteInfo.NoteFile, "Y", newFile);
                        if (rtnCode == 1)
                        {
                            // 보존용
                            if (!string.IsNullOrWhiteSpace(OverwriteNoteInfo.PreserveFile))
                            {
                                // The preserve file is looked up as vine/<PreserveFile>.pdf. If it
                                // is not on disk, the upload is skipped and only the note record
                                // is modified.
                                newFile = Path.Combine(CommonPathDefine.strVinePath, OverwriteNoteInfo.PreserveFile + ".pdf");
                                if (System.IO.File.Exists(newFile))
                                {
                                    rtnCode = serverRequest.GetRequestUpload(OverwriteNoteInfo.PreserveFile, "Y", newFile);

                                    if (rtnCode == 1)
                                    {
                                        rtnCode = serverRequest.GetRequestModifyNote(noteList);
                                        if (rtnCode == 1)
                                        {
                                            // With several notes selected, the message appears
                                            // only on the last one. For selectedNoteCount 3 it
                                            // shows when overWriteCount is 2, and a single note
                                            // always shows it.
                                            if (selectedNoteCount > 1)
                                            {
                                                if (overWriteCount == selectedNoteCount - 1)
                                                {
                                                    ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                }
                                            }
                                            else
                                            {
                                                ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid = " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                                        }

                                    }
                                    else if (strErrorCode.Equals("015"))
                                    {
                                        // If the "Y" upload of the preserve file fails with error
                                        // code "015", the upload is tried once more with flag "N".
                                        rtnCode = serverRequest.GetRequestUpload(OverwriteNoteInfo.PreserveFile, "N", newFile);
                                        if (rtnCode == 1)
                                        {
                                            rtnCode = serverRequest.GetRequestModifyNote(noteList);
                                            if (rtnCode == 1)
                                            {
                                                if (selectedNoteCount > 1)
                                                {
                                                    if (overWriteCount == selectedNoteCount - 1)
                                                    {
                                                        ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                    }
                                                }
                                                else
                                                {
                                                    ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! prjid = " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! noteid = " + CurrentNoteInfo.NoteId + ", fileid = " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! noteid = " + CurrentNoteInfo.NoteId + ", fileid = " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                                    }
                                }
                                else
                                {
                                    // The preserve file is missing locally, so the server note is
                                    // updated without uploading it.
                                    rtnCode = serverRequest.GetRequestModifyNote(noteList);
                                    if (rtnCode == 1)
                                    {
                                        if (selectedNoteCount > 1)
                                        {
                                            if (overWriteCount == selectedNoteCount - 1)
                                            {
                                                ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                            }
                                        }
                                        else
                                        {
                                            ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                                    }
                                }
                            }
                            else
                            {
                                // A note without a preserve file needs only the note record update
                                // after the main file upload.
                                rtnCode = serverRequest.GetRequestModifyNote(noteList);
                                if (rtnCode == 1)
                                {
                                    if (selectedNoteCount > 1)
                                    {
                                        if (overWriteCount == selectedNoteCount - 1)
                                        {
                                            ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                        }
                                    }
                                    else
                                    {
                                        ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                    }
                                }
                                else
                                {
                                    logger.Error("Copy note failed!! prjid = " + selectedProjectId);
                                    DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                                }
                            }
                        }
                        else
                        {
                            logger.Error("File upload failed!! noteid = " + CurrentNoteInfo.NoteId + ", fileid  =" + CurrentNoteInfo.NoteFile);
                            DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                        }


                    }

                }
                else
                {
                    // In the shared folder the note is fetched from the server, and the local copy
                    // is overwritten with its files and fields.
                    logger.Debug("noteid =====> " + noteid);


                    List<string> list = new List<string>();
                    list.Add(noteid);

                    // The server result goes into the sharedNoteInfoList field. The loop then
                    // picks the entry whose NoteId matches. If none matches, SelectedNoteInfo
                    // keeps its earlier value.
                    rtnCode = serverRequest.GetRequestNoteInfo(list, prjid, false, out sharedNoteInfoList);

                    if (rtnCode == 1)
                    {
                        for (int i = 0; i < sharedNoteInfoList.Count; i++)
                        {
                            if (noteid.Equals(sharedNoteInfoList[i].NoteId))
                            {
                                SelectedNoteInfo = sharedNoteInfoList[i];
                            }
                        }

                        // 현재 노트 정보
                        NoteInfoClass OverwriteNoteInfo = new NoteInfoClass(SelectedNoteInfo.NoteId, prjid, SelectedNoteInfo.UserName);
                        OverwriteNoteInfo.NoteFile = SelectedNoteInfo.NoteFile;
                        OverwriteNoteInfo.NoteTitle = SelectedNoteInfo.NoteTitle;
                        OverwriteNoteInfo.Description = SelectedNoteInfo.Description;
                        OverwriteNoteInfo.NoteType = SelectedNoteInfo.NoteType;
                        OverwriteNoteInfo.Status = SelectedNoteInfo.Status;
                        OverwriteNoteInfo.NoteCretDate = SelectedNoteInfo.NoteCretDate;
                        OverwriteNoteInfo.NoteModyDate = SelectedNoteInfo.NoteModyDate;
                        OverwriteNoteInfo.PreserveFile = SelectedNoteInfo.PreserveFile;

                        // The main file's extension comes from OrgFileName, for example
                        // "plan.xlsx" gives ".xlsx".
                        String ext = System.IO.Path.GetExtension(SelectedNoteInfo.OrgFileName);

                        // 본파일
                        rtnCode = serverRequest.GetRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, CommonPathDefine.strDownloadPath, ext, ref isResult);

                        // The download counts as done only when the code is 1 and isResult is
                        // true. Otherwise nothing local changes.
                        if (rtnCode == 1)
                        {
                            if (isResult == true)
                            {
                                // The whole local note row is replaced. If that fails, no files
                                // are copied and no message is shown.
                                isResult = db.UpdateNoteInfoAll(OverwriteNoteInfo);
                                if (isResult == true)
                                {
                                    String vinefile = System.IO.Path.Combine(CommonPathDefine.strVinePath, OverwriteNoteInfo.NoteFile + ext);

                                    // A file that IsFileLocked reports as locked is first moved
                                    // aside as "<NoteFile>_over<ext>", for example "abc.xlsx" to
                                    // "abc_over.xlsx", before the download is copied to the
                                    // original name.
                                    if (IsFileLocked(vinefile, 1))
                                    {
                                        fileManage.FileMove(vinefile, System.IO.Path.Combine(CommonPathDefine.strVinePath, OverwriteNoteInfo.NoteFile + "_over" + ext));
                                        fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + ext), vinefile);
                                    }
                                    else
                                    {
                                        fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.NoteFile + ext), vinefile);
                                    }

                                    // 보존용
                                    if (!String.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                                    {
                                        logger.Debug("PreserveFile =====> " + SelectedNoteInfo.PreserveFile);
                                        // The preserve file is always handled as a PDF, so the
                                        // extension is switched before its download and the local
                                        // paths are built.
                                        ext = ".pdf";
                                        rtnCode = serverRequest.GetRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, CommonPathDefine.strDownloadPath, ext, ref isResult);
                                        if (rtnCode == 1)
                                        {
                                            if (isResult == true)
                                            {
                                                vinefile = System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ext);

                                                if (IsFileLocked(vinefile, 1))
                                                {
                                                    fileManage.FileMove(vinefile, System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + "_over" + ext));
                                                    fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + ext), System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ext));
                                                }
                                                else
                                                {
                                                    fileManage.FileCopy(System.IO.Path.Combine(CommonPathDefine.strDownloadPath, SelectedNoteInfo.PreserveFile + ext), System.IO.Path.Combine(CommonPathDefine.strVinePath, SelectedNoteInfo.PreserveFile + ext));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A failed preserve download shows a popup, but the
                                            // cleanup and the completion check below still run.
                                            DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                                        }
                                    }

                                    // The download folder is emptied after each note, so files
                                    // from one note are not left behind for the next.
                                    DeleteFilesInDirectory(CommonPathDefine.strDownloadPath);

                                    // This branch checks only overWriteCount. With one selected
                                    // note and a count of 0 the condition holds, and the message
                                    // shows.
                                    if (overWriteCount == selectedNoteCount - 1)
                                    {
                                        ResultMsgWindow.DrawResultMsgWindow(this, "작업완료", "정상적으로 처리완료 되었습니다.");
                                    }
                                }
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                        }
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, rtnCode, null);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Closes the dialog, sets isOverwriteAll, and runs the overwrite with a null window, so
        /// CopyNoteOverwrite does not try to close the dialog again.
        /// </summary>
        public void CopyNoteOverwriteAll(NoteCopyOverwriteWindow window, string prjid, string noteid)
        {
            window.Close();
            isOverwriteAll = true;
            CopyNoteOverwrite(null, prjid, noteid);
        }

        #endregion



    }

}
