/*
 * Handles the main window's toolbar. One click handler picks an action by the clicked button's
 * Name, either opening a modal dialog or running the save, close, sign or inspect flows. For
 * shared notes, save and close follow the same chain. The edited file is copied from the temp
 * folder to the upload folder and uploaded. The preserve PDF is uploaded if one is set, with a
 * second attempt using "N" when strErrorCode is "015". Then a modify-note request is sent and the
 * shared note list is refreshed. These flows share the window's current note, project and tab
 * state, and report server failures through DrawPopupMsg with the strErrorCode and strStatusCode
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Diagnostics;


using log4net;
using EDOfficeLib;
using System.Windows.Automation;
using System.Security.Cryptography;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Contexts;
using System.Security.Permissions;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        #region "노트 정보"

        /// <summary>
        /// Opens the note information window for one note. Any null argument falls back to the
        /// matching current value, so a call with no arguments describes the open note. Personal
        /// folders read the note from the local database; every other folder status asks the
        /// server.
        /// </summary>
        private void ShowNoteInfo(string noteId = null, string projectTitle = null, string preserveFileName = null)
        {
            // Each fallback is checked on its own. A call that passes only noteId still uses the
            // current project title and the current preserve file name.
            if (noteId == null)
            {
                noteId = CurrentNoteInfo.NoteId;
            }
            if (projectTitle == null)
            {
                projectTitle = CurrentProjectInfo.Title;
            }
            if (preserveFileName == null)
            {
                preserveFileName = CurrentPreserveFileInfo.Name;
            }

            data.NoteInfoClass noteInfoClass = null;
            // The branch is chosen by the folder status, not the note status, so the same note can
            // take either path depending on which folder is selected.
            if (CurFolderStatus == data.AppStatus.Personal)
            {
                data.FileInfoClass preserveFileInfoClass = null;
                // When GetNoteInfoFromDB returns false, no window opens and this method shows no
                // message of its own.
                if (GetNoteInfoFromDB(noteId, out noteInfoClass, out preserveFileInfoClass))
                {
                    NoteInfoWindow.ShowNoteInfoWindow(this, noteInfoClass, projectTitle, preserveFileName);
                }
            }
            else
            {
                // The server request takes a list of note ids, so the single id is wrapped in a
                // one-element list.
                List<string> noteList = new List<string>();
                noteList.Add(noteId);
                // The reply is written into the sharedNoteInfoList field, not a local, so whatever
                // list that field held before is replaced by this one-note query.
                int retResult = serverRequest.GetRequestNoteInfo(noteList, CurrentProjectInfo.PrjId, false, out sharedNoteInfoList);
                if (retResult == data.CommonResult.RESULT_OK)
                {
                    // The reply is filtered by id again. If the note is not in it, FirstOrDefault
                    // gives null and the method ends without showing anything.
                    noteInfoClass = sharedNoteInfoList.Where(a => a.NoteId == noteId).FirstOrDefault();
                    if (noteInfoClass != null)
                    {
                        // In this branch the preserveFileName argument is not used. The shown name
                        // is the note title plus ".pdf" when the server record has a preserve
                        // file, and stays empty otherwise.
                        string filename = "";
                        if (noteInfoClass.PreserveFile != null)
                        {
                            filename = noteInfoClass.NoteTitle + ".pdf";
                        }
                        NoteInfoWindow.ShowNoteInfoWindow(this, noteInfoClass, projectTitle, filename);
                    }
                }
                else
                {
                    // A failed request shows a popup built from the last error and status code
                    // fields together with the result value.
                    DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                }
            }
        }

        #endregion

        #region "버튼 동작"

        /// <summary>
        /// Shared Click handler for every toolbar button. It compares btn.Name against literal
        /// strings, so a button renamed in XAML must be renamed here too. A name with no match does
        /// nothing. It expects sender to be a WPF Button.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Only the shared-note close path assigns this result.
            int retResult = 0;
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;

            // Null when no tab is selected or when the selected item is not an OfficeTabItem. Only
            // print and close check for that.
            ctl.OfficeTabItem currentTab = (MainTab.SelectedItem != null) ? MainTab.SelectedItem as ctl.OfficeTabItem : null;
            // The null-conditional operators let this log line run even when no note, file or
            // project is current; missing parts print as empty text.
            logger.Info("currentNote = " + CurrentNoteInfo?.NoteId + "/" + CurrentNoteInfo?.NoteTitle +
                ", currentFile = " + CurrentFileInfo?.FileId + "/" + CurrentFileInfo?.Name +
                ", currentProject = " + CurrentProjectInfo?.PrjId + "/" + CurrentProjectInfo?.Title);

            // 내용 추가
            if (btn.Name == "btnNewContent")
            {
                // Every dialog in this handler is shown with ShowDialog, so the handler blocks
                // until it closes. Setting Owner keeps the dialog tied to the main window.
                NewProjectWindow ncw = new NewProjectWindow();
                ncw.Owner = this;
                ncw.ShowDialog();
            }
            // 내용 정보
            else if (btn.Name == "btnContentInfo")
            {
                ProjectInfoWindow piw = new ProjectInfoWindow();
                piw.Owner = this;
                // The dialog receives the current project object as it stands when the button is
                // pressed.
                piw.SetProjectData(CurrentProjectInfo);
                piw.ShowDialog();
            }
            // 노트 추가
            else if (btn.Name == "btnNewNote")
            {
                NewDocumentWindow ndw = new NewDocumentWindow();
                ndw.Owner = this;
                // Reads CurrentProjectInfo and CurrentUserInfo directly, so both must be set
                // before this button can be used.
                ndw.SetNoteData(CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.Name);
                ndw.ShowDialog();
            }
            // 노트 정보
            else if (btn.Name == "btnNoteInfo")
            {
                // Called with no arguments, so the current note, project title and preserve file
                // name are used.
                ShowNoteInfo();
            }
            // 저장
            else if (btn.Name == "btnSave")
            {
                PerformSaveButtonClicked();
            }
            // 노트 열기
            else if (btn.Name == "btnOpenNote")
            {
                // This is the Windows Forms dialog from System.Windows.Forms, which is why its
                // result is compared with System.Windows.Forms.DialogResult.OK below.
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Multiselect = false;
                // The file filter text is chosen by the detected Office version, using the
                // resource strings for new or old formats.
                if (officeVersion == data.OfficeVersionEnum.NEW)
                {
                    dlg.Filter = Properties.Resources.NewOfficeFileFilter;
                }
                else
                {
                    dlg.Filter = Properties.Resources.OldOfficeFileFilter;
                }

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string sfilename = dlg.FileName;
                    // GetExtension keeps the leading dot, and the comparisons below are
                    // case-sensitive. For example, "plan.DOCX" gives ".DOCX", which matches none
                    // of the pairs and is passed as "f".
                    string sextname = System.IO.Path.GetExtension(sfilename);

                    NewNoteWindow nnw = new NewNoteWindow();
                    nnw.Owner = this;
                    // Opening a file always offers the personal project list, with save type 1;
                    // Save As uses type 2.
                    nnw.SetSaveType(1, _viewModel.PersonalProjectList);

                    // Each pair of extensions maps to a one-letter code passed to SetOpenNoteData.
                    // Any other extension gets "f".
                    if (sextname == ".xlsx" || sextname == ".xls")
                    {
                        nnw.SetOpenNoteData("e", CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.Name, sfilename);
                    }
                    else if (sextname == ".docx" || sextname == ".doc")
                    {
                        nnw.SetOpenNoteData("w", CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.Name, sfilename);
                    }
                    else if (sextname == ".pptx" || sextname == ".ppt")
                    {
                        nnw.SetOpenNoteData("p", CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.Name, sfilename);
                    }
                    else
                    {
                        nnw.SetOpenNoteData("f", CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.Name, sfilename);
                    }

                    nnw.ShowDialog();
                }
            }
            // 다른 이름으로 저장
            else if (btn.Name == "btnSaveAs")
            {
                NewNoteWindow snw = new NewNoteWindow();
                snw.Owner = this;
                // The note is pre-filled from the current note and project before the save type is
                // set.
                snw.SetSaveAsNoteData(CurrentNoteInfo, CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.Name);
                // The projects offered as a Save As target depend on the current note's status:
                // personal projects for a personal note, shared projects otherwise.
                if (CurNoteStatus == data.AppStatus.Personal)
                {
                    snw.SetSaveType(2, _viewModel.PersonalProjectList);
                }
                else
                {
                    snw.SetSaveType(2, _viewModel.SharedProjectList);
                }

                snw.ShowDialog();
            }
            // 인쇄
            else if (btn.Name == "btnPrint")
            {
                // Printing needs a selected tab with an open document. Otherwise the click does
                // nothing.
                if (currentTab != null)
                {
                    logger.Info("인쇄. IsOpened = " + currentTab.IsOpened());

                    if (currentTab.IsOpened())
                    {
                        if (System.Windows.MessageBox.Show("인쇄 하시겠습니까?", "인쇄 확인", MessageBoxButton.YesNo) == MessageBoxResult.No)
                        {
                            // Answering No returns from the whole handler, so nothing else runs.
                            return;
                        }

                        // The print dialog's result is only logged and does not change later
                        // behavior.
                        bool print = currentTab.PrintDialog();
                        logger.Info("print = " + print);
                    }
                }
            }
            // 닫기
            else if (btn.Name == "btnClose")
            {
                // With no selected tab, closing does nothing.
                if (currentTab != null)
                {
                    // Personal notes close straight away, with no upload.
                    if (CurNoteStatus == data.AppStatus.Personal)
                    {
                        CloseCurrentTab();
                    }
                    else
                    {
                        // 노트 뷰어면 닫기
                        if (currentTab.IsOpened())
                        {
                            // Saves before the upload only when the note status is "R" and the
                            // document has unsaved changes. The copy and upload below run either
                            // way, so the file last written to the temp folder is what gets sent.
                            if (CurrentNoteInfo.Status == "R" && currentTab.IsDirty())
                            {
                                currentTab.Save();
                            }

                            // Both paths use the same file name, the note's NoteFile id plus the
                            // safe extension. For example, NoteFile "n1" with ".docx" gives
                            // temp\n1.docx copied to upload\n1.docx.
                            string noteFileExt = fileManage.GetSafeNoteFileExtension(CurrentNoteInfo);
                            string srcFilePath = System.IO.Path.Combine(data.CommonPathDefine.strTempPath, CurrentNoteInfo.NoteFile + noteFileExt);
                            string destFilePath = System.IO.Path.Combine(data.CommonPathDefine.strUploadPath, CurrentNoteInfo.NoteFile + noteFileExt);
                            // The upload sends the copy in the upload folder, not the working file
                            // in temp. The copy is deleted only after a successful upload.
                            fileManage.FileCopy(srcFilePath, destFilePath);

                            // First upload attempt for the note file, sent with flag "Y".
                            retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.NoteFile, "Y", destFilePath);
                            if (retResult == data.CommonResult.RESULT_OK)
                            {
                                fileManage.FileDelete(destFilePath);

                                // 보존용 pdf가 있다면 서버에 업로드
                                if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                                {
                                    srcFilePath = System.IO.Path.Combine(data.CommonPathDefine.strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
                                    // If the id is set but the PDF is missing, the upload is
                                    // skipped and only the note record is sent (see the else
                                    // branch below).
                                    if (File.Exists(srcFilePath))
                                    {
                                        retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.PreserveFile, "Y", srcFilePath);
                                        if (retResult == data.CommonResult.RESULT_OK)
                                        {
                                            // The note record is sent only after its files are
                                            // uploaded. A successful modify is followed by
                                            // reloading the shared note list for the current
                                            // project.
                                            List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                            noteList.Add(CurrentNoteInfo);

                                            retResult = serverRequest.GetRequestModifyNote(noteList);
                                            if (retResult == data.CommonResult.RESULT_OK)
                                            {
                                                GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                            }
                                        }
                                        else if (strErrorCode.Equals("015"))
                                        {
                                            retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.PreserveFile, "N", srcFilePath);
                                            if (retResult == data.CommonResult.RESULT_OK)
                                            {
                                                List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                                noteList.Add(CurrentNoteInfo);

                                                retResult = serverRequest.GetRequestModifyNote(noteList);
                                                if (retResult == data.CommonResult.RESULT_OK)
                                                {
                                                    GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId + ", fileid =====> " + CurrentNoteInfo.NoteFile);
                                                DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                        }
                                    }
                                    else
                                    {
                                        // Preserve id set but no PDF in temp: the note record is
                                        // still modified and the list refreshed.
                                        List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                        noteList.Add(CurrentNoteInfo);

                                        retResult = serverRequest.GetRequestModifyNote(noteList);
                                        if (retResult == data.CommonResult.RESULT_OK)
                                        {
                                            GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                        }
                                    }
                                }
                                // 보존용 pdf가 없다면 노트 정보만 업로드
                                else
                                {
                                    // With no preserve file, only the note record is sent, and a
                                    // success here does not reload the note list.
                                    List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                    noteList.Add(CurrentNoteInfo);

                                    retResult = serverRequest.GetRequestModifyNote(noteList);
                                    if (retResult != data.CommonResult.RESULT_OK)
                                    {
                                        logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                    }
                                }
                            }
                            else
                            {
                                // If the note file upload fails, no modify request is sent, but
                                // the tab below is still closed.
                                logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                            }

                            // 탭 닫기
                            CloseCurrentTab();
                        }
                    }
                }
            }
            // 내용 가져오기
            else if (btn.Name == "btnContentImport")
            {
                // The import dialog is opened without passing it any current state.
                ImportContentWindow icw = new ImportContentWindow();
                icw.Owner = this;
                icw.ShowDialog();
            }
            // 내보내기
            else if (btn.Name == "btnContentExport")
            {
                // Export, sign and inspect each run in their own method.
                RequestExport();
            }
            // 서명하기
            else if (btn.Name == "btnSign")
            {
                RequestSign();
            }
            // 점검하기
            else if (btn.Name == "btnInspect")
            {
                RequestInspect();
            }
            // 점검 설정
            else if (btn.Name == "btnInspectSetting")
            {
                // The window is built with the current inspector info and given it again through
                // SetInspectInfo once the inspect file info has been reloaded.
                InspectSettingWindow isw = new InspectSettingWindow(this, CurrentInspectorInfo);
                isw.Owner = this;
                // Reloads InspectFileInfo from the database before its Name is read on the next
                // line, but only when the inspector has a file id. Otherwise the earlier value is
                // used.
                GetInspectFileInfo();
                isw.SetInspectInfo(CurrentInspectorInfo, InspectFileInfo.Name);
                isw.ShowDialog();
            }
            // 인증서 정보
            else if (btn.Name == "btnCertificate")
            {
                // When the app type is "E", a not-supported window is shown instead of the
                // certificate window.
                if (data.AppData.appType.Equals("E"))
                {
                    NotSupportWindow nsw = new NotSupportWindow();
                    nsw.Owner = this;
                    nsw.ShowDialog();
                }
                else
                {
                    // The certificate windows receive the window's serverRequest object, so they
                    // use the same server connection state.
                    CertificateWindow cw = new CertificateWindow(serverRequest);
                    cw.Owner = this;
                    cw.ShowDialog();
                }
            }
            // 인증서 설정
            else if (btn.Name == "btnCertificateSetting")
            {
                CertificateSettingWindow csw = new CertificateSettingWindow(serverRequest);
                csw.Owner = this;
                csw.ShowDialog();
            }
            // 제품 정보
            else if (btn.Name == "btnProductInfo")
            {
                ProductInfoWindow piw = new ProductInfoWindow();
                piw.Owner = this;
                // Product info shows the start date, end date, license key and type held in
                // AppData.
                piw.SetData(data.AppData.appStartDate, data.AppData.appEndDate, data.AppData.appLicenseKey, data.AppData.appType);
                piw.ShowDialog();
            }
            // 소프트웨어 업데이트
            else if (btn.Name == "btnUpdate")
            {
                // The update check runs in its own method.
                CheckUpdateApplication();
            }
            // 백업 도구
            else if (btn.Name == "btnBackup")
            {
                BackupWindow backup = new BackupWindow();
                backup.Owner = this;
                // The backup window is told whether the app is currently locked.
                backup.SetData(isAppLocked);
                backup.ShowDialog();
            }
            // 서버설정
            else if (btn.Name == "btnServerSetting")
            {
                SharedSettingWindow ussw = new SharedSettingWindow();
                ussw.Owner = this;
                ussw.SetData();
                ussw.ShowDialog();
            }
            // 사용자 가이드
            else if (btn.Name == "btnHelpInfo")
            {
                // The manual is looked up in a Manual folder under the application's base
                // directory.
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"Manual\i-Note PC v3.1 user guide.pdf";
                try
                {
                    // Process.Start opens the PDF with whatever program the system associates with
                    // it.
                    System.Diagnostics.Process.Start(fileName);
                }
                catch (Exception)
                {
                    // Any failure to start, whether a missing file or no associated program, shows
                    // the same missing-manual message.
                    System.Windows.MessageBox.Show("매뉴얼 파일이 존재하지 않습니다.", "매뉴얼 오류");
                }
            }
        }

        /// <summary>
        /// Save button logic. It expects a selected OfficeTabItem. For personal notes it saves
        /// locally and records the modify date. For shared notes it saves the document, then runs
        /// the upload and modify chain also used by the close button.
        /// </summary>
        private void PerformSaveButtonClicked()
        {
            ctl.OfficeTabItem currentTab = (MainTab.SelectedItem != null) ? MainTab.SelectedItem as ctl.OfficeTabItem : null;
            int retResult = 0;
            if (CurNoteStatus == data.AppStatus.Personal)
            {
                // Only notes with status "R" are saved in personal mode, and only when the
                // document has unsaved changes. Other statuses with an open document show a
                // warning window instead.
                if (CurrentNoteInfo.Status == "R")
                {
                    if (currentTab.IsDirty())
                    {
                        // The modify date is stamped and written to the database and to the
                        // on-screen text before the document is saved, so all three show the same
                        // timestamp.
                        CurrentNoteInfo.NoteModyDate = DateTime.Now.ToString(util.Const.FULL_DATETIME_FORMAT);
                        db.UpdateSaveNoteInfo(CurrentNoteInfo);
                        txtModifyDate.Text = CurrentNoteInfo.NoteModyDate;

                        currentTab.Save();
                    }
                }
                else if (currentTab.IsOpened())
                {
                    EditWarning2Window ew = new EditWarning2Window();
                    ew.Owner = this;
                    ew.ShowDialog();
                }
            }
            else if (currentTab.IsOpened())
            {
                // Unlike close, a shared save writes the document every time, whatever its status
                // or dirty flag.
                currentTab.Save();

                string noteFileExt = fileManage.GetSafeNoteFileExtension(CurrentNoteInfo);
                string srcFilePath = System.IO.Path.Combine(data.CommonPathDefine.strTempPath, CurrentNoteInfo.NoteFile + noteFileExt);
                string destFilePath = System.IO.Path.Combine(data.CommonPathDefine.strUploadPath, CurrentNoteInfo.NoteFile + noteFileExt);
                fileManage.FileCopy(srcFilePath, destFilePath);
                // Uploads only if the copy actually produced a file in the upload folder.
                // Otherwise a file-missing message is shown and nothing is sent.
                if (File.Exists(destFilePath))
                {
                    retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.NoteFile, "Y", destFilePath);
                    if (retResult == data.CommonResult.RESULT_OK)
                    {
                        fileManage.FileDelete(destFilePath);

                        // 보존용 pdf가 있다면 서버에 업로드
                        if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                        {
                            srcFilePath = System.IO.Path.Combine(data.CommonPathDefine.strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
                            if (File.Exists(srcFilePath))
                            {
                                // Same preserve-PDF sequence as in close: try "Y", retry with "N"
                                // on error code "015", then modify the note and refresh the list.
                                retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.PreserveFile, "Y", srcFilePath);
                                if (retResult == data.CommonResult.RESULT_OK)
                                {
                                    List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                    noteList.Add(CurrentNoteInfo);

                                    retResult = serverRequest.GetRequestModifyNote(noteList);
                                    if (retResult == data.CommonResult.RESULT_OK)
                                    {
                                        GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                    }
                                }
                                else if (strErrorCode.Equals("015"))
                                {
                                    retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.PreserveFile, "N", srcFilePath);
                                    if (retResult == data.CommonResult.RESULT_OK)
                                    {
                                        List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                        noteList.Add(CurrentNoteInfo);

                                        retResult = serverRequest.GetRequestModifyNote(noteList);
                                        if (retResult == data.CommonResult.RESULT_OK)
                                        {
                                            GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId + ", fileid =====> " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                    }
                                }
                                else
                                {
                                    logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId + ", fileid =====> " + CurrentNoteInfo.NoteFile);
                                    DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                }
                            }
                            else
                            {
                                List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                noteList.Add(CurrentNoteInfo);

                                retResult = serverRequest.GetRequestModifyNote(noteList);
                                if (retResult == data.CommonResult.RESULT_OK)
                                {
                                    GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                }
                                else
                                {
                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                    DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                }
                            }
                        }
                        // 보존용 pdf가 없다면 노트 정보만 업로드
                        else
                        {
                            // With no preserve file, only the note record is modified, and success
                            // is silent with no list refresh.
                            List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                            noteList.Add(CurrentNoteInfo);

                            retResult = serverRequest.GetRequestModifyNote(noteList);
                            if (retResult != data.CommonResult.RESULT_OK)
                            {
                                logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                            }
                        }
                    }
                    else
                    {
                        // On a failed note upload, the copy stays in the upload folder and no note
                        // record is sent.
                        logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                        logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                        DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                }
            }
        }

        #endregion

        #region "서명 요청"

        /// <summary>
        /// Opens the signing window. For shared notes it first asks the server for the note and the
        /// connected user id, and lets only the note's registrant continue. Personal notes skip the
        /// check.
        /// </summary>
        private void RequestSign()
        {
            if (CurNoteStatus == data.AppStatus.Shared)
            {
                List<string> noteList = new List<string>();
                // The id comes from the selected tab's own note info (the CurrentTab property),
                // not from the local tab variable used in the click handler.
                noteList.Add(CurrentTab.CurrentNoteInfo.NoteId);

                List<data.NoteInfoClass> noteInfotList = new List<data.NoteInfoClass>();
                string userId;
                // This overload also returns the user id the server associates with the request,
                // which is what the registrant is compared with.
                int retResult = serverRequest.GetRequestNoteInfo(noteList, CurrentProjectInfo.PrjId, false, out noteInfotList, out userId);
                bool authorized = false;
                if (retResult == data.CommonResult.RESULT_OK)
                {
                    // Exactly one record is required. Zero or several records show a not-found
                    // message and stop.
                    if (noteInfotList.Count == 1)
                    {
                        // Plain string equality, so the registrant and user ids must match
                        // exactly, including case.
                        authorized = (noteInfotList[0].registrantId == userId);
                        logger.Info("노트 작성자 = " + noteInfotList[0].registrantId + ", userId = " + userId + " ==> authorized = " + authorized);

                        if (!authorized)
                        {
                            System.Windows.MessageBox.Show("해당 노트를 서명 할 수 있는 권한이 없습니다\n(본인만 서명을 할 수 있습니다)", "서명",
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("노트 정보를 찾을 수 없습니다", "노트 조회",
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                else
                {
                    // A failed request shows the error popup. authorized stays false, so the check
                    // below stops the method.
                    DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                }

                // This single stop covers both a wrong registrant and a failed request.
                if (!authorized)
                {
                    logger.Info("사용할 수 있는 권한이 없어 처리 중지");
                    return;
                }
            }


            SignWindow sw = new SignWindow(this);
            sw.Owner = this;
            // Refreshes SignFileInfo from the database only when the user has a sign file id.
            // Otherwise the Name passed on the next line comes from the earlier value.
            GetSignFileInfo();
            sw.SetSignInfo(CurrentUserInfo, SignFileInfo.Name);
            sw.ShowDialog();
        }

        #endregion

        #region "점검하기"

        /// <summary>
        /// Opens the inspection window. For shared notes only the note's manager may continue, and
        /// only while the note's status description is "점검요청". Personal notes skip both checks.
        /// </summary>
        private void RequestInspect()
        {
            if (CurNoteStatus == data.AppStatus.Shared)
            {
                List<string> noteList = new List<string>();
                noteList.Add(CurrentTab.CurrentNoteInfo.NoteId);

                List<data.NoteInfoClass> noteInfotList = new List<data.NoteInfoClass>();
                string userId;
                int retResult = serverRequest.GetRequestNoteInfo(noteList, CurrentProjectInfo.PrjId, false, out noteInfotList, out userId);
                bool authorized = false;
                if (retResult == data.CommonResult.RESULT_OK)
                {
                    if (noteInfotList.Count == 1)
                    {
                        // A null or empty managerId never authorizes, even if the returned user id
                        // is empty too.
                        authorized = (!string.IsNullOrEmpty(noteInfotList[0].managerId) && noteInfotList[0].managerId == userId);
                        logger.Info("책임자 = " + noteInfotList[0].managerId + ", 접속자 = " + userId + ", authorized = " + authorized);

                        if (!authorized)
                        {
                            System.Windows.MessageBox.Show("해당 노트를 점검할 수 있는 권한이 없습니다\n(책임자만 점검을 할 수 있습니다)", "점검하기",
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (CurrentTab.CurrentNoteInfo.StatusDesc != "점검요청")
                        {
                            System.Windows.MessageBox.Show("해당 노트는 점검할 수 있는 상태가 아닙니다\n(점검요청 상태에서만 점검을 할 수 있습니다)", "점검하기",
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                            // Returning here skips the authorized check below. It is needed
                            // because authorized is true in this branch.
                            return;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("노트 정보를 찾을 수 없습니다", "노트 조회",
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                else
                {
                    // A request failure shows the popup and leaves authorized false, so the method
                    // stops below.
                    DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                }

                if (!authorized)
                {
                    logger.Info("사용할 수 있는 권한이 없어 처리 중지");
                    return;
                }
            }

            InspectWindow iw = new InspectWindow(this);
            iw.Owner = this;
            GetInspectFileInfo();
            // The window receives the main window's CurrentNoteInfo and CurrentPreserveFileInfo,
            // not the tab's note info used for the checks above.
            iw.SetInspectInfo(CurrentInspectorInfo, InspectFileInfo.Name, CurrentNoteInfo, CurrentPreserveFileInfo);
            iw.ShowDialog();
        }

        #endregion

        #region "기타"

        /// <summary>
        /// Closes the Office document first, then the note, then refreshes the toolbar buttons so
        /// they reflect that nothing is open.
        /// </summary>
        private void CloseCurrentTab()
        {
            CloseOfficeDocument();
            CloseNote();
            SetMenuButton();
        }

        /// <summary>
        /// Callback for when a tab's Office program exits. The work is queued on the window's
        /// Dispatcher with BeginInvoke, so it runs asynchronously on the UI thread and the caller
        /// does not wait.
        /// </summary>
        public void OnOfficeProgramExited(ctl.OfficeTabItem tab)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                try
                {
                    // The document is closed before the tab is dropped from allTabs. Any exception
                    // is logged and swallowed so it does not reach the dispatcher.
                    tab.CloseDoc();
                    allTabs.Remove(tab);
                }
                catch (Exception ex)
                {
                    logger.Error("error while closing current tab", ex);
                }
            }));
        }

        /// <summary>
        /// Saves the current tab and pushes the note and its preserve PDF to the server. It returns
        /// false only when there is no current tab, a server step fails or an exception is thrown,
        /// so callers can tell those cases apart from a finished upload.
        /// </summary>
        private bool SaveFileUpload()
        {
            if (CurrentTab == null)
            {
                return false;
            }

            try
            {
                int retResult = 0;
                // If the tab exists but its document is not open, nothing is saved or uploaded and
                // the method still returns true.
                if (CurrentTab.IsOpened())
                {
                    CurrentTab.Save();

                    string noteFileExt = fileManage.GetSafeNoteFileExtension(CurrentNoteInfo);
                    string srcFilePath = System.IO.Path.Combine(data.CommonPathDefine.strTempPath, CurrentNoteInfo.NoteFile + noteFileExt);
                    string destFilePath = System.IO.Path.Combine(data.CommonPathDefine.strUploadPath, CurrentNoteInfo.NoteFile + noteFileExt);
                    // A missing source file shows a message, but execution goes on to the
                    // destination check, which may find a copy left in the upload folder by an
                    // earlier failed upload.
                    if (File.Exists(srcFilePath))
                    {
                        fileManage.FileCopy(srcFilePath, destFilePath);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                    }

                    if (File.Exists(destFilePath))
                    {
                        // Same upload chain as the save and close buttons. Here every failure
                        // branch returns false right after showing its popup.
                        retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.NoteFile, "Y", destFilePath);
                        if (retResult == data.CommonResult.RESULT_OK)
                        {
                            fileManage.FileDelete(destFilePath);

                            // 보존용 pdf가 있다면 서버에 업로드
                            if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                            {
                                srcFilePath = System.IO.Path.Combine(data.CommonPathDefine.strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
                                if (File.Exists(srcFilePath))
                                {
                                    retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.PreserveFile, "Y", srcFilePath);
                                    if (retResult == data.CommonResult.RESULT_OK)
                                    {
                                        List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                        noteList.Add(CurrentNoteInfo);

                                        retResult = serverRequest.GetRequestModifyNote(noteList);
                                        if (retResult == data.CommonResult.RESULT_OK)
                                        {
                                            GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                            return false;
                                        }
                                    }
                                    else if (strErrorCode.Equals("015"))
                                    {
                                        retResult = serverRequest.GetRequestUpload(CurrentNoteInfo.PreserveFile, "N", srcFilePath);
                                        if (retResult == data.CommonResult.RESULT_OK)
                                        {
                                            List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                            noteList.Add(CurrentNoteInfo);

                                            retResult = serverRequest.GetRequestModifyNote(noteList);
                                            if (retResult == data.CommonResult.RESULT_OK)
                                            {
                                                GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                        logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                        DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                        return false;
                                    }
                                }
                                else
                                {
                                    List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                    noteList.Add(CurrentNoteInfo);

                                    retResult = serverRequest.GetRequestModifyNote(noteList);
                                    if (retResult == data.CommonResult.RESULT_OK)
                                    {
                                        GetNoteList(CurrentProjectInfo.PrjId, data.AppStatus.Shared);
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                        return false;
                                    }
                                }
                            }
                            // 보존용 pdf가 없다면 노트 정보만 업로드
                            else
                            {
                                List<data.NoteInfoClass> noteList = new List<data.NoteInfoClass>();
                                noteList.Add(CurrentNoteInfo);

                                retResult = serverRequest.GetRequestModifyNote(noteList);
                                if (retResult != data.CommonResult.RESULT_OK)
                                {
                                    logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                    DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                                    return false;
                                }
                            }


                        }
                        else
                        {
                            logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                            logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                            DrawPopupMsg(strErrorCode, strStatusCode, retResult);
                            return false;
                        }
                    }
                    else
                    {
                        // If no copy exists in the upload folder, a message is shown and the
                        // method continues to return true.
                        System.Windows.MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and the stack trace are logged as two separate lines.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Resets SignFileInfo in place through the by-ref InitFileInfo helper.
        /// </summary>
        public void InitSignFileInfo()
        {
            data.FileInfoClass.InitFileInfo(ref SignFileInfo);
        }

        /// <summary>
        /// Loads SignFileInfo from the database by the user's SignFid. A blank id leaves the field
        /// unchanged.
        /// </summary>
        public void GetSignFileInfo()
        {
            if (!string.IsNullOrWhiteSpace(CurrentUserInfo.SignFid))
            {
                db.SelectFileInfo(out SignFileInfo, CurrentUserInfo.SignFid, "GetSignFileInfo");
            }
        }

        /// <summary>
        /// Resets InspectFileInfo in place through the by-ref InitFileInfo helper.
        /// </summary>
        public void InitInspectFileInfo()
        {
            data.FileInfoClass.InitFileInfo(ref InspectFileInfo);
        }

        /// <summary>
        /// Loads InspectFileInfo from the database by the inspector's FileId. A blank id leaves the
        /// field unchanged.
        /// </summary>
        public void GetInspectFileInfo()
        {
            if (!string.IsNullOrWhiteSpace(CurrentInspectorInfo.FileId))
            {
                db.SelectFileInfo(out InspectFileInfo, CurrentInspectorInfo.FileId, "GetInspectFileInfo");
            }
        }

        /// <summary>
        /// Returns the stored inspectorCount field as it is.
        /// </summary>
        public int GetInspectorCount()
        {
            return inspectorCount;
        }

        /// <summary>
        /// Returns the file's length in bytes. A missing or unreadable path is logged and returns
        /// 0, so callers cannot tell it from an empty file.
        /// </summary>
        public long GetFileSize(string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                return fileInfo.Length;
            }
            catch(Exception ex)
            {
                logger.Error("파일 크기 확인 중 오류. file = " + filePath, ex);
            }

            return 0;
        }


        /// <summary>
        /// Maps the folder status to a number: 1 for Personal, 2 for any other value.
        /// </summary>
        public int GetCurFolderStatus()
        {
            if (CurFolderStatus == data.AppStatus.Personal)
            {
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// Maps the current note status to a number: 1 for Personal, 2 for any other value.
        /// </summary>
        public int GetCurNoteStatus()
        {
            if (CurNoteStatus == data.AppStatus.Personal)
            {
                return 1;
            }

            return 2;
        }

        #endregion
    }
}
