/*
 * Handles the main window's toolbar buttons and provides the file and project helpers they rely
 * on. Each button is routed by its Name to a modal dialog or an action. Personal folders and notes
 * are read and written through the local db object. Shared ones go through getRequest* calls,
 * which return 1 on success and otherwise leave strErrorCode and strStatusCode for DrawPopupMsg.
 * Saving a shared note saves the open document, copies NoteFile plus extension from strTempPath to
 * strUploadPath, uploads it, deletes the copy, optionally uploads the preview PDF, then sends the
 * note record with getRequestModifyNote. All of this reads and replaces the shared
 * CurrentNoteInfo, CurrentProjectInfo, CurFolderStatus and CurNoteStatus fields.
 */
using i_Note_EX.Inspect;
using i_Note_PC;
using i_Note_PC._schedule;
using i_Note_PC.Inspect;
using i_Note_PC.Sign;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using Packet = i_Note_PC.Packet;
using RegistryKey = Microsoft.Win32.RegistryKey;
using Clipboard = System.Windows.Clipboard;
using Binding = System.Windows.Data.Binding;
using Timer = System.Windows.Forms.Timer;
using TextBox = System.Windows.Controls.TextBox;
using Excel = Microsoft.Office.Interop.Excel;
using System.Net.Security;
using i_Note_PC.Certificate;

using Microsoft.Win32;
using Alitools.Ccic_PKI.File_certificate;
using Alitools.Ccic_PKI;
using Alitools.Ccic_PKI.My_certificate_store;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using XDoc.PDF.Printers;
using XDoc.PDF;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region CRUD

        /// <summary>
        /// Single Click handler for the toolbar. It compares the sender's Name with each known
        /// button name in turn, and a name that matches none of them does nothing. The cast throws
        /// if the sender is not a WPF Button. The result variable holds the status of the most
        /// recent server request, where 1 means success.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            int result = 0;
            Button btn = (Button)sender;

            if (btn.Name == "btnNewContent")
            {
                // Every dialog opened here gets Owner set to this window and is shown with
                // ShowDialog, so the handler waits until the dialog closes.
                NewProjectWindow resWindow = new NewProjectWindow();
                resWindow.Owner = this;
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnContentInfo")
            {
                ProjectInfoWindow resWindow = new ProjectInfoWindow();
                resWindow.Owner = this;
                // The project data must be set before ShowDialog, because ShowDialog does not
                // return until the window is closed.
                resWindow.SetProjectData(CurrentProjectInfo);
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnNewNote")
            {
                NewDocumentWindow resWindow = new NewDocumentWindow();
                resWindow.Owner = this;
                // The new document dialog is given the current project's id and title and the
                // signed-in user's name.
                resWindow.SetNoteData(CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.UserName);
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnNoteInfo")
            {
                // A personal folder reads the note from the local db. GetNoteInfo refreshes
                // CurrentNoteInfo and CurrentPreserveFileInfo by ref, and the dialog opens only
                // when it returns true. Any other folder status asks the server instead.
                if (CurFolderStatus == FolderStatus.Personal)
                {
                    NoteInfoWindow resWindow = new NoteInfoWindow();
                    resWindow.Owner = this;
                    if (GetNoteInfo(ref CurrentNoteInfo, ref CurrentPreserveFileInfo, CurrentNoteInfo.NoteId))
                    {
                        resWindow.SetNoteData(CurrentNoteInfo, CurrentProjectInfo.Title, CurrentPreserveFileInfo.Name);
                        resWindow.ShowDialog();
                    }
                }
                else
                {
                    NoteInfoWindow resWindow = new NoteInfoWindow();
                    resWindow.Owner = this;

                    // getRequestNoteInfo takes a list of ids, so the single current id is wrapped
                    // in a one-element list.
                    var noteIds = new List<string>();
                    noteIds.Add(CurrentNoteInfo.NoteId);

                    result = getRequestNoteInfo(noteIds, CurrentProjectInfo.PrjId, false);
                    if (result == 1)
                    {
                        // Swaps CurrentNoteInfo for the server's copy with the same NoteId. There
                        // is no break, so if the id appears twice the last match wins. If no entry
                        // matches, CurrentNoteInfo stays as it was and the dialog still opens with
                        // it.
                        for (int i = 0; i < sharedNoteInfoList.Count; i++)
                        {
                            if (CurrentNoteInfo.NoteId.Equals(sharedNoteInfoList[i].NoteId))
                            {
                                CurrentNoteInfo = sharedNoteInfoList[i];
                            }
                        }

                        // The shared branch passes the note's PdfFileName as the third argument,
                        // where the personal branch passes the preserve file's Name.
                        resWindow.SetNoteData(CurrentNoteInfo, CurrentProjectInfo.Title, CurrentNoteInfo.PdfFileName);
                        resWindow.ShowDialog();
                    }
                    else
                    {
                        // A failed info request shows the codes left by getRequestNoteInfo and
                        // does not open the dialog.
                        DrawPopupMsg(strErrorCode, strStatusCode, result);
                    }
                }
            }
            else if (btn.Name == "btnSave")
            {
                // For a personal note, the document is saved only when Status is "R". Any other
                // status shows EditWarning2Window instead, and then only if a document is open.
                if (CurNoteStatus == NoteStatus.Personal)
                {
                    if (CurrentNoteInfo.Status.Equals("R"))
                    {
                        if (axOffice.IsOpened)
                        {
                            axOffice.Save();
                            // The modification time is stamped as yyyy-MM-dd HH:mm:ss on a 24-hour
                            // clock. It is written to the local db and then shown in
                            // txtModifyDate, so the screen and the database carry the same string.
                            CurrentNoteInfo.NoteModyDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            db.UpdateSaveNoteInfo(CurrentNoteInfo);
                            txtModifyDate.Text = CurrentNoteInfo.NoteModyDate;
                        }
                    }
                    else
                    {
                        if (axOffice.IsOpened)
                        {
                            EditWarning2Window resWindow = new EditWarning2Window();
                            resWindow.Owner = this;
                            resWindow.ShowDialog();
                        }
                    }
                }
                else
                {
                    // Shared note save. Nothing happens unless a document is open in axOffice.
                    if (axOffice.IsOpened)
                    {
                        axOffice.Save();

                        // The file extension comes from OrgFileName when it has one. Otherwise
                        // NoteType picks it: "e" gives .xlsx, "w" gives .docx, and anything else
                        // gives .pptx. For example, OrgFileName "plan" with NoteType "w" yields
                        // ".docx", and NoteFile "abc" then gives strTempPath\abc.docx.
                        string ext = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                        if (string.IsNullOrWhiteSpace(ext))
                        {
                            if (CurrentNoteInfo.NoteType == "e")
                            {
                                ext = ".xlsx";
                            }
                            else if (CurrentNoteInfo.NoteType == "w")
                            {
                                ext = ".docx";
                            }
                            else
                            {
                                ext = ".pptx";
                            }
                        }

                        // The temp file and the upload copy share the name NoteFile plus extension
                        // and differ only by folder.
                        var tempFile = Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + ext);
                        var destFile = Path.Combine(strUploadPath, CurrentNoteInfo.NoteFile + ext);

                        // FileCopy overwrites the target and logs errors instead of throwing, so
                        // the File.Exists check below is how a failed copy is noticed.
                        FileCopy(tempFile, destFile);

                        if (File.Exists(destFile))
                        {
                            // 노트 파일 업로드
                            result = getRequestUpload(CurrentNoteInfo.NoteFile, "Y", destFile);

                            if (result == 1)
                            {
                                // The upload copy is deleted only after a successful upload. On
                                // failure it stays in strUploadPath.
                                FileDelete(destFile);

                                // 노트 미리보기 파일 업로드
                                if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                                {
                                    tempFile = Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
                                    if (File.Exists(tempFile))
                                    {
                                        // The preview upload is tried with "Y" first. Success
                                        // leads to getRequestModifyNote and then a reload of the
                                        // shared note list for the current project.
                                        result = getRequestUpload(CurrentNoteInfo.PreserveFile, "Y", tempFile);

                                        if (result == 1)
                                        {
                                            var noteInfoList = new List<StructNoteInfo>();
                                            noteInfoList.Add(CurrentNoteInfo);

                                            result = getRequestModifyNote(noteInfoList);

                                            if (result == 1)
                                            {
                                                GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, result);
                                            }
                                        }
                                        else
                                        {
                                            // Only error code "015" triggers a second upload of
                                            // the same PDF with "N" in place of "Y". Any other
                                            // error code logs the ids, shows the popup, and the
                                            // note record is not sent.
                                            if (strErrorCode.Equals("015"))
                                            {
                                                result = getRequestUpload(CurrentNoteInfo.PreserveFile, "N", tempFile);

                                                if (result == 1)
                                                {
                                                    var noteInfoList = new List<StructNoteInfo>();
                                                    noteInfoList.Add(CurrentNoteInfo);

                                                    result = getRequestModifyNote(noteInfoList);

                                                    if (result == 1)
                                                    {
                                                        GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                                    }
                                                    else
                                                    {
                                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                        DrawPopupMsg(strErrorCode, strStatusCode, result);
                                                    }
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                    logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, result);
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                DrawPopupMsg(strErrorCode, strStatusCode, result);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var noteInfoList = new List<StructNoteInfo>();
                                        noteInfoList.Add(CurrentNoteInfo);

                                        result = getRequestModifyNote(noteInfoList);

                                        if (result == 1)
                                        {
                                            GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, result);
                                        }
                                    }
                                }
                                else
                                {
                                    // With no PreserveFile, only the note record is sent. In this
                                    // branch the shared note list is not reloaded on success, and
                                    // the popup appears only on failure.
                                    var noteInfoList = new List<StructNoteInfo>();
                                    noteInfoList.Add(CurrentNoteInfo);

                                    result = getRequestModifyNote(noteInfoList);

                                    if (result != 1)
                                    {
                                        logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, result);
                                    }
                                }
                            }
                            else
                            {
                                logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                DrawPopupMsg(strErrorCode, strStatusCode, result);
                            }
                        }
                        else
                        {
                            // Reached when the upload copy is missing after FileCopy, which can
                            // happen because FileCopy logs errors instead of throwing.
                            MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                        }
                    }
                }
                
            }
            else if (btn.Name == "btnOpenNote")
            {
                // WinForms file dialog limited to a single file. When officeVersion is "new", the
                // filter also offers the OOXML formats (.pptx, .xlsx, .docx). Otherwise it lists
                // only the binary .ppt, .xls and .doc types.
                System.Windows.Forms.OpenFileDialog Dlg = new System.Windows.Forms.OpenFileDialog();
                Dlg.Multiselect = false;

                if (officeVersion.Equals("new"))
                {
                    Dlg.Filter = "Microsoft Office Files (*.pptx; *.ppt; *.xlsx; *.xls; *.docx; *.doc)"
                        + "|*.pptx;*.ppt;*.xlsx;*.xls;*.docx;*.doc";
                }
                else
                {
                    Dlg.Filter = "Microsoft Office Files (*.ppt; *.xls; *.doc)"
                        + "|*.ppt;*.xls;*.doc";
                }

                if (Dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string file = Dlg.FileName;
                    // The extension is matched by exact string comparison against the Excel and
                    // Word forms. Any extension that matches neither, including differently cased
                    // forms, is opened as note type "p".
                    string ext = Path.GetExtension(file);

                    NewNoteWindow resWindow = new NewNoteWindow();
                    resWindow.Owner = this;
                    // Save type 1 is set with the personal projectList before the note data is
                    // passed. The note type is "e", "w" or "p", chosen from the extension.
                    resWindow.SetSaveType(1, ref projectList);

                    if (ext == ".xlsx" || ext == ".xls")
                    {
                        resWindow.SetOpenNoteData("e", CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.UserName, file);
                    }
                    else if (ext == ".docx" || ext == ".doc")
                    {
                        resWindow.SetOpenNoteData("w", CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.UserName, file);
                    }
                    else
                    {
                        resWindow.SetOpenNoteData("p", CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.UserName, file);
                    }

                    resWindow.ShowDialog();
                }
            }
            else if (btn.Name == "btnSaveAs")
            {
                // Save As always uses save type 2. The project list given to the dialog is the
                // personal or the shared one, chosen by CurNoteStatus.
                NewNoteWindow resWindow = new NewNoteWindow();
                resWindow.Owner = this;
                resWindow.SetSaveAsNoteData(CurrentNoteInfo, CurrentProjectInfo.PrjId, CurrentProjectInfo.Title, CurrentUserInfo.UserName);
                if (CurNoteStatus == NoteStatus.Personal)
                {
                    resWindow.SetSaveType(2, ref projectList);
                }
                else
                {
                    resWindow.SetSaveType(2, ref sharedProjectList);
                }
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnPrint")
            {
                // Printing is attempted only when a document is open.
                if (axOffice.IsOpened)
                {
                    axOffice.PrintOut();
                }
            }
            else if (btn.Name == "btnClose")
            {
                // Personal close. A note with Status "R" is closed only if Save returns true, so a
                // failed save leaves it open. Notes with other statuses are closed without saving.
                // The window title, note state, list colours, menu and detail panel are reset
                // afterwards in every case.
                if (CurNoteStatus == NoteStatus.Personal)
                {
                    if (CurrentNoteInfo.Status == "R")
                    {
                        if (axOffice.IsOpened && axOffice.Save())
                        {
                            axOffice.Close();
                        }
                    }
                    else
                    {
                        if (axOffice.IsOpened)
                        {
                            axOffice.Close();
                        }
                    }

                    SetWindowTitle(null);
                    InitNoteInfo(ref CurrentNoteInfo);
                    InitNoteListItemColor();
                    notelistView.Items.Refresh();

                    SetMenuButton();
                    ClearNoteDetailInfo();
                }
                else
                {
                    // Shared close does nothing at all unless a document is open. Only a note with
                    // Status "R" is saved before the upload. The upload sequence that follows has
                    // the same order and fallbacks as the shared save above.
                    if (axOffice.IsOpened)
                    {
                        if (CurrentNoteInfo.Status == "R" && axOffice.IsOpened)
                        {
                            axOffice.Save();
                        }
                        string ext = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                        if (string.IsNullOrWhiteSpace(ext))
                        {
                            if (CurrentNoteInfo.NoteType == "e")
                            {
                                ext = ".xlsx";
                            }
                            else if (CurrentNoteInfo.NoteType == "w")
                            {
                                ext = ".docx";
                            }
                            else
                            {
                                ext = ".pptx";
                            }
                        }

                        var tempFile = Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + ext);
                        var destFile = Path.Combine(strUploadPath, CurrentNoteInfo.NoteFile + ext);

                        FileCopy(tempFile, destFile);

                        // 노트 파일 업로드
                        result = getRequestUpload(CurrentNoteInfo.NoteFile, "Y", destFile);

                        if (result == 1)
                        {
                            FileDelete(destFile);

                            // 노트 미리보기 파일 업로드
                            if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                            {
                                tempFile = Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
                                if (File.Exists(tempFile))
                                {
                                    result = getRequestUpload(CurrentNoteInfo.PreserveFile, "Y", tempFile);

                                    if (result == 1)
                                    {
                                        var noteInfoList = new List<StructNoteInfo>();
                                        noteInfoList.Add(CurrentNoteInfo);

                                        result = getRequestModifyNote(noteInfoList);

                                        if (result == 1)
                                        {
                                            GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, result);
                                        }
                                    }
                                    else
                                    {
                                        if (strErrorCode.Equals("015"))
                                        {
                                            result = getRequestUpload(CurrentNoteInfo.PreserveFile, "N", tempFile);

                                            if (result == 1)
                                            {
                                                var noteInfoList = new List<StructNoteInfo>();
                                                noteInfoList.Add(CurrentNoteInfo);

                                                result = getRequestModifyNote(noteInfoList);

                                                if (result == 1)
                                                {
                                                    GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, result);
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                DrawPopupMsg(strErrorCode, strStatusCode, result);
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, result);
                                        }
                                    }
                                }
                                else
                                {
                                    var noteInfoList = new List<StructNoteInfo>();
                                    noteInfoList.Add(CurrentNoteInfo);

                                    result = getRequestModifyNote(noteInfoList);

                                    if (result == 1)
                                    {
                                        GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, result);
                                    }
                                }
                            }
                            else
                            {
                                var noteInfoList = new List<StructNoteInfo>();
                                noteInfoList.Add(CurrentNoteInfo);

                                result = getRequestModifyNote(noteInfoList);

                                if (result != 1)
                                {
                                    logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                    DrawPopupMsg(strErrorCode, strStatusCode, result);
                                }
                            }
                        }
                        else
                        {
                            logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                            logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                            DrawPopupMsg(strErrorCode, strStatusCode, result);
                        }

                        // The document is closed and the UI reset whatever the upload outcome, so
                        // a failed upload still ends with the note closed.
                        if (axOffice.IsOpened)
                        {
                            axOffice.Close();
                        }
                        SetWindowTitle(null);
                        InitNoteInfo(ref CurrentNoteInfo);
                        InitNoteListItemColor();
                        notelistView.Items.Refresh();

                        SetMenuButton();
                        ClearNoteDetailInfo();
                    }
                }
            }
            else if (btn.Name == "btnContentImport")
            {
                ImportContentWindow resWindow = new ImportContentWindow();
                resWindow.Owner = this;
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnContentExport")
            {
                // For a personal folder, the file and note counts for the current project are read
                // from the db into exportFileCount and exportNoteCount before the dialog opens.
                // The last argument to SetData is 0 for personal and 1 for shared.
                if (CurFolderStatus == FolderStatus.Personal)
                {
                    ExportContentWindow resWindow = new ExportContentWindow();
                    resWindow.Owner = this;

                    exportFileCount = db.SelectFileCount(CurrentProjectInfo.PrjId);
                    exportNoteCount = db.SelectNoteCount(CurrentProjectInfo.PrjId);
                    resWindow.SetData(CurrentProjectInfo, CurrentProjectInfo.PrjId, 0);
                    resWindow.ShowDialog();
                }
                else
                {
                    ExportContentWindow resWindow = new ExportContentWindow();
                    resWindow.Owner = this;
                    resWindow.SetData(CurrentProjectInfo, CurrentProjectInfo.PrjId, 1);
                    resWindow.ShowDialog();
                }
            }
            else if (btn.Name == "btnSign")
            {
                SignWindow resWindow = new SignWindow();
                resWindow.Owner = this;
                // SignFileInfo is refreshed from the db before its Name is handed to the dialog.
                // When the user has no SignFid, the previous SignFileInfo value is passed.
                GetSignFileInfo();
                resWindow.SetSignInfo(CurrentUserInfo, SignFileInfo.Name);
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnInspect")
            {
                InspectWindow resWindow = new InspectWindow();
                resWindow.Owner = this;
                // InspectFileInfo is refreshed the same way, and the dialog also receives the
                // current note and preserve file for the inspection.
                GetInspectFileInfo();
                resWindow.SetInspectInfo(CurrentInspectorInfo, InspectFileInfo.Name, CurrentNoteInfo, CurrentPreserveFileInfo);
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnSignSetting")
            {
                SignSettingWindow resWindow = new SignSettingWindow();
                resWindow.Owner = this;
                GetSignFileInfo();
                resWindow.SetSignInfo(CurrentUserInfo, SignFileInfo.Name);
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnInspectSetting")
            {
                InspectSettingWindow resWindow = new InspectSettingWindow();
                resWindow.Owner = this;
                GetInspectFileInfo();
                resWindow.SetInspectInfo(CurrentInspectorInfo, InspectFileInfo.Name);
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnCertificate")
            {
                // When appType is "E", NotSupportWindow is shown in place of the certificate
                // window.
                if (appType.Equals("E"))
                {
                    NotSupportWindow resWindow = new NotSupportWindow();
                    resWindow.Owner = this;
                    resWindow.ShowDialog();
                }
                else
                {
                    CertificateWindow resWindow = new CertificateWindow();
                    resWindow.Owner = this;
                    resWindow.ShowDialog();
                }
            }
            else if (btn.Name == "btnCertificateSetting")
            {
                CertificateSettingWindow resWindow = new CertificateSettingWindow();
                resWindow.Owner = this;
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnProductInfo")
            {
                ProductInfoWindow resWindow = new ProductInfoWindow();
                resWindow.Owner = this;
                // The product dialog receives the licence period, licence key and app type held by
                // this window.
                resWindow.SetData(appStartDate, appEndDate, licenseKey, appType);
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnUpdate")
            {
                CheckUpdateApplication();
            }
            else if (btn.Name == "btnBackup")
            {
                BackupWindow resWindow = new BackupWindow();
                resWindow.Owner = this;
                // The backup dialog is told whether the app is locked.
                resWindow.SetData(isAppLocked);
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnServerSetting")
            {
                SharedSettingWindow resWindow = new SharedSettingWindow();
                resWindow.Owner = this;
                resWindow.SetData();
                resWindow.ShowDialog();
            }
            else if (btn.Name == "btnHelp")
            {
                // The manual path is built by string concatenation onto AppDomain.BaseDirectory,
                // which normally ends with a separator. If the file is missing, a message box is
                // shown instead.
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "Manual\\i-Note PC v3.0 user guide.pdf";

                FileInfo fi = new FileInfo(filePath);
                if (fi.Exists)
                {
                    Process.Start(filePath);
                }
                else
                {
                    MessageBox.Show("매뉴얼 파일이 존재하지 않습니다.", "매뉴얼 오류");
                }
            }
        }

        /// <summary>
        /// Runs the same shared-note upload sequence as btnSave and reports the result. It returns
        /// false only on the failed-request paths below, each after its popup. Every other path
        /// reaches the final return true: no open document, a missing file after its message, or a
        /// logged exception.
        /// </summary>
        private bool SaveFileUpload()
        {
            try
            {
                int result = 0;
                string ext;

                if (axOffice.IsOpened)
                {
                    axOffice.Save();

                    ext = Path.GetExtension(CurrentNoteInfo.OrgFileName);
                    if (string.IsNullOrWhiteSpace(ext))
                    {
                        if (CurrentNoteInfo.NoteType == "e")
                        {
                            ext = ".xlsx";
                        }
                        else if (CurrentNoteInfo.NoteType == "w")
                        {
                            ext = ".docx";
                        }
                        else
                        {
                            ext = ".pptx";
                        }
                    }

                    var tempFile = Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + ext);
                    var destFile = Path.Combine(strUploadPath, CurrentNoteInfo.NoteFile + ext);

                    // Unlike btnSave, it checks the temp file before copying. When that file is
                    // missing, the message appears here and again below unless an older upload
                    // copy is still in strUploadPath.
                    if (File.Exists(tempFile))
                    {
                        FileCopy(tempFile, destFile);
                    }
                    else
                    {
                        MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                    }

                    if (File.Exists(destFile))
                    {
                        // 노트 파일 업로드
                        result = getRequestUpload(CurrentNoteInfo.NoteFile, "Y", destFile);

                        if (result == 1)
                        {
                            // The upload copy is removed only after the note file upload succeeds.
                            FileDelete(destFile);

                            // 노트 미리보기 파일 업로드
                            if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                            {
                                tempFile = Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
                                if (File.Exists(tempFile))
                                {
                                    result = getRequestUpload(CurrentNoteInfo.PreserveFile, "Y", tempFile);

                                    if (result == 1)
                                    {
                                        var noteInfoList = new List<StructNoteInfo>();
                                        noteInfoList.Add(CurrentNoteInfo);

                                        result = getRequestModifyNote(noteInfoList);

                                        if (result == 1)
                                        {
                                            GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                            DrawPopupMsg(strErrorCode, strStatusCode, result);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        // As in btnSave, only error "015" leads to a retry of the
                                        // preview upload with "N".
                                        if (strErrorCode.Equals("015"))
                                        {
                                            result = getRequestUpload(CurrentNoteInfo.PreserveFile, "N", tempFile);

                                            if (result == 1)
                                            {
                                                var noteInfoList = new List<StructNoteInfo>();
                                                noteInfoList.Add(CurrentNoteInfo);

                                                result = getRequestModifyNote(noteInfoList);

                                                if (result == 1)
                                                {
                                                    GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                                }
                                                else
                                                {
                                                    logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                    DrawPopupMsg(strErrorCode, strStatusCode, result);
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                                logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                                DrawPopupMsg(strErrorCode, strStatusCode, result);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                                            logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                                            DrawPopupMsg(strErrorCode, strStatusCode, result);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    var noteInfoList = new List<StructNoteInfo>();
                                    noteInfoList.Add(CurrentNoteInfo);

                                    result = getRequestModifyNote(noteInfoList);

                                    if (result == 1)
                                    {
                                        GetNoteLIst(CurrentProjectInfo.PrjId, MainWindow.AppStatus.Shared);
                                    }
                                    else
                                    {
                                        logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                        DrawPopupMsg(strErrorCode, strStatusCode, result);
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // With no PreserveFile, success sends the note record without
                                // reloading the shared note list.
                                var noteInfoList = new List<StructNoteInfo>();
                                noteInfoList.Add(CurrentNoteInfo);

                                result = getRequestModifyNote(noteInfoList);

                                if (result != 1)
                                {
                                    logger.Error("Save note failed!! prjid =====> " + selectedProjectId);
                                    DrawPopupMsg(strErrorCode, strStatusCode, result);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
                            logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
                            DrawPopupMsg(strErrorCode, strStatusCode, result);
                            return false;
                        }
                    }
                    else
                    {
                        MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            return true;
        }
        #endregion

        #region Method
        /// <summary>
        /// Sets or clears the read-only attribute through FileInfo. Exceptions, such as a missing
        /// file, are not caught here and reach the caller.
        /// </summary>
        public void SetFileReadOnly(string fileName, bool setReadOnly)
        {
            FileInfo info = new FileInfo(fileName);
            info.IsReadOnly = setReadOnly;
        }

        public bool GetFileReadOnly(string fileName)
        {
            FileInfo info = new FileInfo(fileName);
            return info.IsReadOnly;
        }
        
        /// <summary>
        /// Copies a stored file from strVinePath into destPath under a new name with the same
        /// extension, overwriting any existing target. For example, fileId "f1", fileName "report"
        /// and ".docx" copy strVinePath\f1.docx to destPath\report.docx. Errors are logged only, so
        /// callers check the result with File.Exists.
        /// </summary>
        public void FileCopy(string fileId, string destPath, string fileName, string strExtension)
        {
            try
            {
                File.Copy(Path.Combine(strVinePath, fileId + strExtension), Path.Combine(destPath, fileName + strExtension), true);
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Overwriting copy between two full paths. Failures are logged, not thrown.
        /// </summary>
        public void FileCopy(string srcPath, string destPath)
        {
            try
            {
                File.Copy(srcPath, destPath, true);
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }

        /// <summary>
        /// File.Move does not overwrite, so an existing target raises an exception. It is logged
        /// and the source stays where it was.
        /// </summary>
        public void FileMove(string srcPath, string destPath)
        {
            try
            {
                File.Move(srcPath, destPath);
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing when the file is absent. Before deleting, it forces a collection and waits
        /// for pending finalizers, so objects awaiting finalization that still hold the file are
        /// finalized first.
        /// </summary>
        public void FileDelete(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    FileInfo info = new FileInfo(path);
                    info.Delete();
                }
                catch (Exception ex)
                {
                    // A single retry after another collection. If this second delete throws, the
                    // exception is logged and not passed on to the caller.
                    try
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        FileInfo info = new FileInfo(path);
                        info.Delete();
                    }
                    catch (Exception retryEx)
                    {
                        logger.Error("FileDelete retry failed!! Message => " + retryEx.Message);
                    }

                    // The first failure's message, stack trace and path are logged whether or not
                    // the retry succeeded.
                    logger.Error("FileDelete failed!! Message => " + ex.Message);
                    logger.Error("FileDelete failed!! Message => " + ex.StackTrace);
                    logger.Error("FileDelete failed!! file path =====> " + path);
                }
            }
        }

        public void InitSignFileInfo()
        {
            // Resets SignFileInfo through the shared InitFileInfo helper.
            InitFileInfo(ref SignFileInfo);
        }
        public void GetSignFileInfo()
        {
            // Loads the signature file record only when the user has a SignFid. Otherwise
            // SignFileInfo keeps its current value.
            if (!string.IsNullOrWhiteSpace(CurrentUserInfo.SignFid))
            {
                db.SelectFileInfo(ref SignFileInfo, CurrentUserInfo.SignFid);
            }
        }


        public void InitInspectFileInfo()
        {
            InitFileInfo(ref InspectFileInfo);
        }
        public void GetInspectFileInfo()
        {
            // Loads the inspector's file record only when FileId is set, leaving InspectFileInfo
            // unchanged otherwise.
            if (!string.IsNullOrWhiteSpace(CurrentInspectorInfo.FileId))
            {
                db.SelectFileInfo(ref InspectFileInfo, CurrentInspectorInfo.FileId);
            }
        }
        public int GetInspectorCount()
        {
            // Returns the stored inspectorCount field as is.
            return inspectorCount;
        }

        public long GetFileSize(string filePath)
        {
            // FileInfo.Length throws when the file does not exist, and nothing here catches it.
            FileInfo info = new FileInfo(filePath);
            return info.Length;
        }


        /// <summary>
        /// Maps the folder status to 1 for personal and 2 for any other value.
        /// </summary>
        public int GetCurFolderStatus()
        {
            if (CurFolderStatus == FolderStatus.Personal)
            {
                return 1;
            }
            return 2;
        }

        public int GetCurNoteStatus()
        {
            // Maps the note status to 1 for personal and 2 for any other value.
            if (CurNoteStatus == NoteStatus.Personal)
            {
                return 1;
            }
            return 2;
        }

        /// <summary>
        /// Creates a project in the local db or on the server, depending on CurFolderStatus. An
        /// open document is saved first. On success the new project becomes current, is added to
        /// the list, and the header count is refreshed. Exceptions are logged and not passed on.
        /// </summary>
        public void CreateProject(StructProjectInfo projectinfo)
        {
            try
            {
                logger.Debug("============ CreateProject Started ============");
                logger.Debug("prjid =====> " + projectinfo.PrjId);

                if (axOffice.IsOpened)
                {
                    axOffice.Save();
                }


                if (CurFolderStatus == FolderStatus.Personal)
                {
                    // On a successful insert, projectList is reloaded from the db so the header
                    // counts what is stored. A failed insert shows a message box and leaves
                    // CurrentProjectInfo unchanged.
                    if (db.InsertProjectInfo(projectinfo))
                    {
                        CurrentProjectInfo = projectinfo;
                        SetMenuButton();
                        //Init content list selected
                        InitContentListItemColor();
                        AddProjectItem(ref CurrentProjectInfo);

                        db.SelectProejctList(projectList);

                        // Count cannot be negative, so projectListCount ends up equal to
                        // projectList.Count. For example, three projects give " 연구과제 (3)".
                        if (projectList.Count <= 0)
                        {
                            projectListCount = 0;
                        }
                        else
                        {
                            projectListCount = projectList.Count;
                        }

                        ContentTitle.Text = " 연구과제 (" + projectListCount + ")";
                    }
                    else
                    {
                        MessageBox.Show("과제 생성에 실패하였습니다. 과제 생성 정보를 확인하여 주십시오.", "과제 생성 오류");
                        logger.Error("Create project failed!! prjid =====> " + projectinfo.PrjId);
                    }
                }
                else
                {
                    // Shared creation. If getRequestNewContent does not return 1, the popup shows
                    // the server codes and no local state changes.
                    int result = getRequestNewContent(projectinfo);

                    if (result == 1)
                    {
                        CurrentProjectInfo = projectinfo;
                        SetMenuButton();
                        //Init content list selected
                        InitContentListItemColor();

                        AddProjectItem(ref CurrentProjectInfo);

                        // The shared project list is fetched again to update the header. If that
                        // request fails, no popup appears and the header keeps its old count.
                        result = getRequestContentList();

                        if (result == 1)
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
                        }
                    }
                    else
                    {
                        logger.Error("Create project failed!! prjid =====> " + projectinfo.PrjId);
                        DrawPopupMsg(strErrorCode, strStatusCode, result);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

            logger.Debug("============ CreateProject Ended ============");
        }

        /// <summary>
        /// Updates a project in the local db or on the server, depending on CurFolderStatus.
        /// CurrentProjectInfo is replaced only when it has the same PrjId, while the list item is
        /// updated either way. Unlike CreateProject, this method does not save an open document
        /// first.
        /// </summary>
        public void UpdateProject(StructProjectInfo projectinfo)
        {
            try
            {
                logger.Debug("============ UpdateProject Started ============");
                logger.Debug("prjid =====> " + projectinfo.PrjId);

                if (CurFolderStatus == FolderStatus.Personal)
                {
                    // A failed local update shows a message box and leaves both CurrentProjectInfo
                    // and the list item unchanged.
                    if (db.UpdateProjectInfo(projectinfo))
                    {
                        if (CurrentProjectInfo.PrjId == projectinfo.PrjId)
                        {
                            CurrentProjectInfo = projectinfo;
                        }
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
                    // A failed server update shows the popup with the codes set by
                    // getRequestModifyContent, and no local state changes.
                    int result = getRequestModifyContent(projectinfo);

                    if (result == 1)
                    {
                        if (CurrentProjectInfo.PrjId == projectinfo.PrjId)
                        {
                            CurrentProjectInfo = projectinfo;
                        }
                        UpdateProjectItem(ref projectinfo);
                    }
                    else
                    {
                        logger.Error("Update project info failed!! prjid =====> " + projectinfo.PrjId);
                        DrawPopupMsg(strErrorCode, strStatusCode, result);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

            logger.Debug("============ UpdateProject Ended ============");
        }
        #endregion
    }
}
