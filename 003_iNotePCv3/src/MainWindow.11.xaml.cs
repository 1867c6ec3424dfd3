/*
 * Handles note editing, note file creation, data backup and restore for the main window. When a
 * note is switched, the open document in the embedded office control is saved or closed,
 * shared-note edits are uploaded, and the next note is opened from local storage or downloaded
 * from the server. Personal-note loading, full backup, full recovery and content import run on
 * worker threads while the progress window pWindow is shown, and UI updates go back through
 * Dispatcher.Invoke. These steps share window fields such as CurrentNoteInfo, CurNoteStatus,
 * selectedNoteId, dbImport and the path fields strVinePath, strTempPath and strDataPath. EditNote
 * and ProcessAllRecovery close the open document before they load or replace data.
 */
using iNotePC_v3.Config;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Closes whatever note is open and pushes a shared note's edits to the server, then opens
        /// the note named by the selectedNoteId field. The noteid argument is only logged. The
        /// optional warning window is closed before anything else runs.
        /// </summary>
        public void EditNote(string noteid, EditWarning1Window window = null)
        {
            try
            {
                logger.Debug("============ EditNote Started ============");
                logger.Debug("noteid =====> " + noteid);

                if (window != null)
                {
                    window.Close();
                }

                bool bSearch = false;
                int result;

                // Only an open document has anything to save or upload; otherwise flow goes
                // straight to loading the selected note.
                if (axOffice.IsOpened)
                {
                    // The branch follows the status of the note being closed. A personal note is
                    // only saved and closed in the control, while a shared note is also copied and
                    // uploaded below.
                    if (CurNoteStatus == AppStatus.Person)
                    {
                        // Notes with status "R" are saved before closing, and if Save returns
                        // false the document is left open. Notes with any other status are closed
                        // without saving.
                        if (CurrentNoteInfo.Status == "R")
                        {
                            if (axOffice.IsOpened)
                            {
                                if (axOffice.Save())
                                {
                                    axOffice.Close();
                                }
                            }
                        }
                        else
                        {
                            if (axOffice.IsOpened)
                            {
                                axOffice.Close();
                            }
                        }
                    }
                    else
                    {
                        if (CurrentNoteInfo.Status == "R")
                        {
                            if (axOffice.IsOpened)
                            {
                                if (axOffice.Save())
                                {
                                    axOffice.Close();
                                }
                            }
                        }
                        else
                        {
                            if (axOffice.IsOpened)
                            {
                                axOffice.Close();
                            }
                        }

                        string strExt, strPath, strDst;

                        // The extension comes from the original file name. When that has none, the
                        // note type picks one: type "e" gives ".xlsx", "w" gives ".docx", and any
                        // other type gives ".pptx".
                        strExt = Path.GetExtension(CurrentNoteInfo.OrgFileName);

                        if (string.IsNullOrWhiteSpace(strExt))
                        {
                            if (CurrentNoteInfo.NoteType == "e")
                            {
                                strExt = ".xlsx";
                            }
                            else if (CurrentNoteInfo.NoteType == "w")
                            {
                                strExt = ".docx";
                            }
                            else
                            {
                                strExt = ".pptx";
                            }
                        }

                        // The edited file is read from the temp folder under its file id and
                        // copied into the upload folder. The upload then reads that copy, which is
                        // deleted once the upload returns 1.
                        strPath = Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + strExt);
                        strDst = Path.Combine(strUploadPath, CurrentNoteInfo.NoteFile + strExt);

                        if (File.Exists(strPath))
                        {
                            FileCopy(strPath, strDst);
                        }
                        else
                        {
                            MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                        }

                        // The destination is checked again, so a missing source or a failed copy
                        // ends here with no server call. If the source was missing, both this
                        // message and the one above are shown.
                        if (File.Exists(strDst))
                        {
                            // A return of 1 counts as success. Any other value is passed to
                            // DrawPopupMsg together with strErrorCode and strStatusCode.
                            result = getRequestUpload(CurrentNoteInfo.NoteFile, "Y", strDst);

                            if (result == 1)
                            {
                                FileDelete(strDst);

                                // If a preserve file is set, its PDF in the temp folder is
                                // uploaded before the note metadata is modified. If none is set,
                                // only the metadata is sent.
                                if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                                {
                                    strPath = Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");

                                    if (File.Exists(strPath))
                                    {
                                        result = getRequestUpload(CurrentNoteInfo.PreserveFile, "Y", strPath);

                                        if (result == 1)
                                        {
                                            List<StructNoteInfo> list = new List<StructNoteInfo>();

                                            list.Add(CurrentNoteInfo);
                                            // getRequestModifyNote takes a list, so the single
                                            // current note is wrapped in a one-element list.
                                            result = getRequestModifyNote(list);

                                            if (result == 1)
                                            {
                                                // On success the shared note list of the current
                                                // project is reloaded, so the list shows the saved
                                                // note.
                                                GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
                                            }
                                            else
                                            {
                                                logger.Error("Preserve file upload failed!! prjid =====> " + selectedProjectId);
                                                DrawPopupMsg(strErrorCode, strStatusCode, result);
                                            }
                                        }
                                        else if (strErrorCode.Equals("015"))
                                        {
                                            // If the first PDF upload fails with error code "015",
                                            // the PDF is uploaded again with "N" in place of "Y"
                                            // as the second argument. The same modify-and-reload
                                            // steps then follow.
                                            result = getRequestUpload(CurrentNoteInfo.PreserveFile, "N", strPath);

                                            if (result == 1)
                                            {
                                                List<StructNoteInfo> list = new List<StructNoteInfo>();

                                                list.Add(CurrentNoteInfo);
                                                result = getRequestModifyNote(list);

                                                if (result == 1)
                                                {
                                                    GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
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
                                    else
                                    {
                                        // The preserve file is named but its PDF is not in the
                                        // temp folder, so the PDF upload is skipped and only the
                                        // metadata is modified.
                                        List<StructNoteInfo> list = new List<StructNoteInfo>();

                                        list.Add(CurrentNoteInfo);
                                        result = getRequestModifyNote(list);

                                        if (result == 1)
                                        {
                                            GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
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
                                    // If the note has no preserve file, only the metadata is
                                    // modified. Unlike the preserve-file branches, success here
                                    // does not reload the shared note list.
                                    List<StructNoteInfo> list = new List<StructNoteInfo>();

                                    list.Add(CurrentNoteInfo);
                                    result = getRequestModifyNote(list);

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
                            MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
                        }
                    }

                    // This runs only when a document was open. The new note's title is set later,
                    // after it loads.
                    SetWindowTitle(null);
                }

                SetProgressPosition();

                logger.Debug("selectedNoteId =====> " + selectedNoteId);

                // Loading depends on CurFolderStatus, the current folder view, not on the status
                // of the note just closed. Personal notes come from the local database and note
                // folder; shared notes come from the server.
                if (CurFolderStatus == AppStatus.Person)
                {
                    // Local lookups run on a worker thread while pWindow is shown. Every UI change
                    // inside goes through Dispatcher.Invoke, which blocks the worker until the UI
                    // thread has run the delegate.
                    Thread th = new Thread(delegate ()
                    {
                        // GetNoteInfo fills SelectedNoteInfo and SelectedPreserveFileInfo through
                        // ref. A false return skips straight to hiding pWindow.
                        bSearch = GetNoteInfo(ref SelectedNoteInfo, ref SelectedPreserveFileInfo, selectedNoteId);

                        if (bSearch)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
                            }));

                            // From here on, the selected note is the current note and is treated
                            // as a personal note.
                            CurrentNoteInfo = SelectedNoteInfo;
                            CurNoteStatus = AppStatus.Person;

                            // Sign and file rows are read by note id and file id.
                            // CurrentFileInfo.ContentType supplies the extension used to build the
                            // document path below.
                            bSearch = db.SelectSignInfo(ref CurrentSignInfo, SelectedNoteInfo.NoteId);

                            bSearch = db.SelectFileInfo(ref CurrentFileInfo, SelectedNoteInfo.NoteFile);
                            bSearch = db.SelectFileInfo(ref CurrentPreserveFileInfo, SelectedNoteInfo.PreserveFile);

                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                SetWindowTitle(CurrentNoteInfo.NoteTitle);
                                SetMenuButton();
                                // Personal note files are stored in strVinePath, named file id
                                // plus content type. For example, file "ab12" with ".docx" is
                                // stored as ab12.docx in that folder.
                                string strPath = Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + CurrentFileInfo.ContentType);
                                if (File.Exists(strPath))
                                {
                                    try
                                    {
                                        // A false return from Open and a thrown exception get
                                        // separate messages. Only the exception is logged.
                                        if (!axOffice.Open(strPath))
                                        {
                                            MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
                                        logger.Error("axOffice open failed ===> " + ex.Message);
                                        logger.Error("axOffice open failed ===> " + ex.StackTrace);
                                    }
                                }
                                else
                                {
                                    // If the file is not on disk, the progress window is hidden
                                    // and NoteCreateWindow is shown as a modal dialog. That dialog
                                    // blocks this Invoke, and therefore the worker, until it is
                                    // closed.
                                    pWindow.Hide();

                                    NoteCreateWindow ncwindow = new NoteCreateWindow
                                    {
                                        Owner = this
                                    };
                                    ncwindow.ShowDialog();
                                }

                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                pWindow.Hide();
                            }));
                        }

                        // pWindow is hidden here on every path through the worker, including the
                        // not-found path that already hid it.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            pWindow.Hide();
                        }));
                        logger.Debug("============ EditNote Thread Ended ============");
                    });

                    th.Start();
                    logger.Debug("============ EditNote Thread Start ============");

                    // Show is non-modal, so EditNote returns while the worker is still running.
                    pWindow.Show();
                }
                else
                {
                    // Shared notes are handled on the UI thread in order: note info first, then
                    // the document, then any preserve PDF.
                    List<string> ids = new List<string>();

                    ids.Add(selectedNoteId);
                    result = getRequestNoteInfo(ids, CurrentProjectInfo.PrjId, false);

                    if (result == 1)
                    {
                        // Every entry whose NoteId matches is assigned, so the last match wins. If
                        // nothing matches, SelectedNoteInfo keeps its previous value.
                        for (int i = 0; i < sharedNoteInfoList.Count; i++)
                        {
                            if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
                            {
                                SelectedNoteInfo = sharedNoteInfoList[i];
                            }
                        }

                        string strExt, strPath;

                        strExt = Path.GetExtension(SelectedNoteInfo.OrgFileName);

                        strPath = Path.Combine(strTempPath, SelectedNoteInfo.NoteId + strExt);

                        // An existing temp file named after the NoteId is moved aside. Its new
                        // name is NoteId, an underscore, the current time as yyyyMMddHHmmss, and
                        // the same extension.
                        if (File.Exists(strPath))
                        {
                            FileMove(strPath, Path.Combine(strTempPath, SelectedNoteInfo.NoteId + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + strExt));
                        }

                        result = getRequestDownload(SelectedNoteInfo.NoteFile, SelectedNoteInfo.NoteId, strTempPath, strExt, ref bSearch);

                        if (result == 1)
                        {
                            // The note becomes current, with shared status, only after its
                            // document download returns 1.
                            CurrentNoteInfo = SelectedNoteInfo;
                            CurNoteStatus = AppStatus.Shared;

                            if (!string.IsNullOrWhiteSpace(SelectedNoteInfo.PreserveFile))
                            {
                                logger.Debug("checkbox2 PreserveFile =====> " + SelectedNoteInfo.PreserveFile);

                                // A failed PDF download shows a popup but does not stop the main
                                // document from opening.
                                result = getRequestDownload(SelectedNoteInfo.PreserveFile, SelectedNoteInfo.NoteId, strTempPath, ".pdf", ref bSearch);

                                if (result != 1)
                                {
                                    DrawPopupMsg(strErrorCode, strStatusCode, result);
                                }
                            }

                            SetWindowTitle(SelectedNoteInfo.NoteTitle);
                            SetMenuButton();

                            // The document is opened from the temp folder by NoteFile plus the
                            // extension taken from OrgFileName. If that file is absent, a
                            // file-not-found message is shown instead.
                            strPath = Path.Combine(strTempPath, SelectedNoteInfo.NoteFile + strExt);

                            if (File.Exists(strPath))
                            {
                                try
                                {
                                    if (!axOffice.Open(strPath))
                                    {
                                        MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
                                    logger.Error("axOffice open failed ===> " + ex.Message);
                                    logger.Error("axOffice open failed ===> " + ex.StackTrace);
                                }
                            }
                            else
                            {
                                MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[파일이 존재하지 않습니다.]", "파일 열기 오류");
                            }
                        }
                        else
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, result);
                        }
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions in the synchronous part are only logged and shown to no one.
                // Exceptions thrown inside the worker delegate are not caught by this block.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Inserts the file row into the database, then copies filepath into strVinePath under the
        /// name FileId plus ContentType. Failures in either step are logged, not returned. fileinfo
        /// is taken by ref but is not reassigned here.
        /// </summary>
        public void CreateFile(ref StructFileInfo fileinfo, string filepath)
        {
            try
            {
                logger.Debug("============ CreateFile Started ============");

                db.InsertFileInfo(fileinfo);
                FileCopy(filepath, Path.Combine(strVinePath, fileinfo.FileId + fileinfo.ContentType));
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ CreateFile Ended ============");
        }

        /// <summary>
        /// Copies a blank template for the note type into the note folder and reports whether the
        /// destination now exists. noteNum picks the template variant; for example, type "e" with
        /// noteNum 2 copies Documents\note_type_xls_2.xlsx from strAppPath to filename.xlsx.
        /// </summary>
        public bool CreateNoteFile(string notetype, string filename, int noteNum)
        {
            logger.Debug("============ CreateNoteFile Started ============");
            logger.Debug("notetype =====> " + notetype);
            logger.Debug("filename =====> " + filename);

            string dst, src;

            // In the personal view the file goes straight into strVinePath. In the shared view it
            // goes into strTempPath, the folder EditNote uploads shared notes from.
            if (CurFolderStatus == AppStatus.Person)
            {
                dst = strVinePath;
            }
            else
            {
                dst = strTempPath;
            }

            // Any type other than "e" or "w" uses the PowerPoint template.
            if (notetype == "e")
            {
                src = Path.Combine(strAppPath, @"Documents\note_type_xls_" + noteNum + ".xlsx");
                dst = Path.Combine(dst, filename + ".xlsx");
            }
            else if (notetype == "w")
            {
                src = Path.Combine(strAppPath, @"Documents\note_type_doc_" + noteNum + ".docx");
                dst = Path.Combine(dst, filename + ".docx");
            }
            else
            {
                src = Path.Combine(strAppPath, @"Documents\note_type_ppt_" + noteNum + ".pptx");
                dst = Path.Combine(dst, filename + ".pptx");
            }

            try
            {
                FileCopy(src, dst);
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

            logger.Debug("============ CreateNoteFile Ended ============");

            // The result comes from File.Exists on the destination, not from the copy call, which
            // has its own try block.
            if (File.Exists(dst))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the folder if it is missing and marks it hidden. Refresh reloads the cached
        /// state of the DirectoryInfo, so Exists reflects the Create call.
        /// </summary>
        private void ExistDirectory(string strPath)
        {
            DirectoryInfo dir = new DirectoryInfo(strPath);
            if (!dir.Exists)
            {
                dir.Create();
            }
            dir.Refresh();
            if (dir.Exists)
            {
                // The Hidden flag is OR-ed into the existing attributes, so other flags are kept.
                dir.Attributes = dir.Attributes | FileAttributes.Hidden;
            }
        }

        /// <summary>
        /// Creates the folder if it is missing. An existing folder and its attributes are left
        /// unchanged.
        /// </summary>
        private void MakeDirectory(string strPath)
        {
            DirectoryInfo dir = new DirectoryInfo(strPath);
            if (!dir.Exists)
            {
                dir.Create();
            }
        }

        /// <summary>
        /// Writes an UpdateInfo.xml skeleton, a Root element holding one empty list element, only
        /// when the file does not exist yet. An existing file and its contents are kept.
        /// </summary>
        private void CreateUpdateXml()
        {
            try
            {
                string path = strUpdatePath + @"\\UpdateInfo.xml";
                if (!File.Exists(path))
                {
                    XmlDocument ud = new XmlDocument();
                    // The declaration is appended first, so it comes before the root element in
                    // the saved file.
                    ud.AppendChild(ud.CreateXmlDeclaration("1.0", "utf-8", "yes"));
                    XmlElement xRoot = ud.CreateElement("Root");
                    XmlElement xList = ud.CreateElement("list");

                    xRoot.AppendChild(xList);
                    ud.AppendChild(xRoot);

                    ud.Save(path);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

        }

        /// <summary>
        /// In an existing UpdateInfo.xml, sets the text of each list child under the root to
        /// strData and saves. If the file is missing nothing is written, and any exception is
        /// swallowed without logging.
        /// </summary>
        private void WriteUpdateXml(string strData)
        {
            try
            {
                string path = strUpdatePath + @"\\UpdateInfo.xml";
                XmlDocument ud = new XmlDocument();

                if (File.Exists(path))
                {
                    ud.Load(path);

                    foreach (XmlNode node in ud.DocumentElement.ChildNodes)
                    {
                        string s = node.Name;
                        if (s == "list")
                        {
                            // InnerText stores strData as text, so markup characters in it are
                            // escaped rather than parsed into elements.
                            node.InnerText = strData;
                            ud.Save(path);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Deletes the file if it exists. It first forces a garbage collection and waits for
        /// pending finalizers, so objects still awaiting finalization release any handles on the
        /// file. Errors are logged.
        /// </summary>
        private void DeleteOldFile(string srcPath)
        {
            try
            {
                FileInfo file = new FileInfo(srcPath);

                if (file.Exists)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    file.Delete();
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Makes sure a file exists at the path. If it is missing, an empty file is created.
        /// </summary>
        private void ExistFile(string strFileName)
        {
            try
            {
                FileInfo file = new FileInfo(strFileName);

                if (!file.Exists)
                {
                    // Create returns an open stream, which is closed at once so the new file is
                    // not left locked.
                    file.Create().Close();
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Removes a project's files from strVinePath and then their database rows. The fileList
        /// field serves as the buffer that SelectFileList fills.
        /// </summary>
        private void DeleteFileList(string prjid)
        {
            logger.Debug("============ DeleteFileList Started ============");
            try
            {
                db.SelectFileList(fileList, prjid);

                int count = fileList.Count;

                // With no rows nothing is deleted, and the database rows are also left alone.
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Each stored file is named FileId plus ContentType, the same name
                        // CreateFile copies to.
                        FileDelete(Path.Combine(strVinePath, fileList[i].FileId + fileList[i].ContentType));
                    }

                    // Rows are deleted only after every file delete has been attempted from the
                    // list.
                    db.DeleteFileList(prjid);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
            logger.Debug("============ DeleteFileList Ended ============");
        }

        /// <summary>
        /// Closes the backup dialog, then on a worker thread copies strBackupPath into a staging
        /// folder, zips it to fileName, deletes the staging folder and opens the output folder.
        /// pWindow stays shown until the worker hides it.
        /// </summary>
        public void ProcessAllDataBackup(BackupWindow window, string fileName)
        {
            logger.Debug("============ ProcessAllDataBackup Started ============");
            logger.Debug("output file =====> " + fileName);
            try
            {
                string tempPath;

                window.Close();

                // The output folder is taken before the thread starts, so Process.Start can later
                // open the folder that holds the zip.
                string outputPath = Path.GetDirectoryName(fileName);

                SetProgressPosition();

                tempPath = Path.GetTempFileName();

                Thread th = new Thread(delegate ()
                {
                    // The staging folder name holds only the date, Temp_backup_ followed by
                    // yyyyMMdd, so backups made on the same day use the same folder.
                    tempPath =  Path.Combine(Path.GetTempPath(), "Temp_backup_" + DateTime.Now.ToString("yyyyMMdd"));
                    MakeDirectory(tempPath);

                    // AllDialogs shows the shell copy progress and conflict prompts from this
                    // worker thread. If the user cancels, CopyDirectory throws into the catch
                    // below, which hides pWindow.
                    try
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(strBackupPath, tempPath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs);

                        // Zipping starts only after the copy completes. An exception in either
                        // step skips removal of the staging folder and goes to the catch.
                        ZipClass.CreateZIPFile(tempPath, fileName);

                        DeleteDirectory(tempPath);

                        // Passing a folder path to Process.Start opens that folder in the shell.
                        Process.Start(outputPath);
                    }
                    catch (Exception ex)
                    {
                        // This MessageBox is shown directly from the worker thread, not through
                        // the dispatcher; only the pWindow.Hide call is marshalled.
                        MessageBox.Show("전체 데이터 백업에 실패하였습니다. - [" + ex.Message + "]", "백업 오류");
                        logger.Error("[Error] All data backup failed!!", ex);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            pWindow.Hide();
                        }));
                        return;
                    }

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        pWindow.Hide();
                        DrawResultMsgWindow("백업 완료", "백업이 정상적으로 완료되었습니다.");
                    }));
                    logger.Debug("============ ProcessAllDataBackup Thread Ended ============");
                });

                th.Start();
                logger.Debug("============ ProcessAllDataBackup Thread Start ============");

                pWindow.Show();
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Replaces all local data with a full backup zip. On the UI thread the open document is
        /// closed and the note UI cleared. A worker then closes the database, extracts the zip,
        /// swaps in its files and NoteData.accdb, reopens the database and rebuilds the project and
        /// note lists.
        /// </summary>
        public void ProcessAllRecovery(BackupWindow window, string strPath)
        {
            logger.Debug("============ ProcessAllRecovery Started ============");
            logger.Debug("path =====> " + strPath);
            try
            {
                string tempPath;

                window.Close();

                // The same close rule as in EditNote applies: "R" notes are saved first and stay
                // open if Save fails.
                if (CurrentNoteInfo.Status == "R")
                {
                    if (axOffice.IsOpened)
                    {
                        if (axOffice.Save())
                        {
                            axOffice.Close();
                        }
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
                // The current note, its list highlight, the menu and the detail pane are reset
                // before any data is touched.
                InitNoteInfo(ref CurrentNoteInfo);
                InitNoteListItemColor();
                notelistView.Items.Refresh();
                SetMenuButton();
                ClearNoteDetailInfo();

                SetProgressPosition();
                tempPath = Path.GetTempFileName();
                bool bSearch = false;
                Thread th = new Thread(delegate ()
                {
                    // The database is closed before strDataPath is deleted and NoteData.accdb is
                    // overwritten below.
                    db.CloseDB();

                    tempPath = Path.Combine(Path.GetTempPath(), "Temp_backup_" + DateTime.Now.ToString("yyyyMMddhhmmss"));
                    MakeDirectory(tempPath);

                    try
                    {
                        // Extraction errors are only logged. The database file check below then
                        // decides whether the restore continues.
                        ZipClass.ExtractZIPFile(strPath, tempPath);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("[Error] Backup extract failed!!", ex);
                    }

                    // A zip without DB\NoteData.accdb is rejected. The existing database is
                    // reopened, the staging folder removed, and no local data is deleted.
                    if (!File.Exists(tempPath + @"\DB\NoteData.accdb"))
                    {
                        db.InitDB();
                        DeleteDirectory(tempPath);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            pWindow.Hide();
                            MessageBox.Show("존재하지 않거나 잘못 된 경로입니다.", "파일 오류");
                        }));
                        return;
                    }

                    string tempPath2 = tempPath + "\\DataFile";
                    string dst = strVinePath;
                    string tmp, tmps;

                    // Current data and note files are wiped once the archive is known to hold a
                    // database. If the zip has no DataFile folder, the note folder is left empty.
                    DeleteDirectory(strDataPath);
                    DeleteDirectory(strVinePath);
                    MakeDirectory(strDataPath);
                    MakeDirectory(strVinePath);

                    if (Directory.Exists(tempPath2))
                    {
                        foreach (string s in Directory.GetFiles(tempPath2))
                        {
                            tmp = Path.GetFileName(s);
                            tmps = Path.Combine(dst, tmp);
                            // Every file directly inside DataFile is copied into the note folder
                            // and overwrites any file of the same name. Subfolders are not copied.
                            File.Copy(s, tmps, true);
                        }
                    }

                    tempPath2 = tempPath + @"\DB\NoteData.accdb";
                    dst = strDataPath + "\\NoteData.accdb";
                    if (Directory.Exists(tempPath + @"\DB"))
                    {
                        if (File.Exists(dst))
                        {
                            // Attributes on an existing target are reset to Normal before the
                            // overwrite, so flags such as read-only do not block File.Copy.
                            File.SetAttributes(dst, FileAttributes.Normal);
                        }
                        File.Copy(tempPath2, dst, true);
                    }

                    // A failed reopen is reported from the worker thread, but the reload steps
                    // below still run.
                    if (!db.InitDB())
                    {
                        MessageBox.Show("데이터 베이스 연동에 실패하였습니다. 관리자에게 문의 바랍니다.", "DB 오류");
                        logger.Error("[Error] Database init failed!!");
                    }

                    // Configuration and sign and inspect file info are reread after the database
                    // has been swapped, so they come from the restored data.
                    GetUserConfig();
                    GetInspectorConfig();

                    GetSignFileInfo();
                    GetInspectFileInfo();

                    // The UI is rebuilt only when the project query succeeds. Otherwise it stays
                    // as cleared above, and the success message below is still shown.
                    bSearch = db.SelectProejctList(projectList);
                    if (bSearch)
                    {
                        // A count of zero or less is stored as 0, so projectListCount is never
                        // negative.
                        if (projectList.Count <= 0)
                        {
                            projectListCount = 0;
                        }
                        else
                        {
                            projectListCount = projectList.Count;
                        }

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            ContentTitle.Text = " 연구과제 (" + projectListCount + ")";
                            ClearNoteListView();
                            ClearNoteDetailInfo();

                            if (projectListCount > 0)
                            {
                                SetProjectListView(ref projectList);
                                CurFolderStatus = AppStatus.Person;

                                // The first project in the rebuilt list becomes current. It is
                                // highlighted with #FFCECECE once its row loads and its notes are
                                // fetched.
                                ContentInfo item = (ContentInfo)contentListView.Items[0];

                                bSearch = db.SelectProjectInfo(ref CurrentProjectInfo, item.Uid);

                                if (bSearch)
                                {
                                    GetNoteLIst(item.Uid, AppStatus.Person);

                                    item.color = "#FFCECECE";
                                    contentListView.Items.Refresh();
                                    SetMenuButton();
                                }

                                // The loaded note list is searched for CurrentNoteInfo's id. The
                                // first match is highlighted and its details are shown.
                                if (noteListCount > 0)
                                {
                                    for (int j = 0; j < noteListCount; j++)
                                    {
                                        NoteInfo item2 = (NoteInfo)notelistView.Items[j];
                                        if (CurrentNoteInfo.NoteId == item2.Uid)
                                        {
                                            item2.color = "#FFCECECE";
                                            SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                            break;
                                        }
                                    }

                                    notelistView.Items.Refresh();
                                }
                            }
                            else
                            {
                                SetMenuButton();
                            }
                        }));
                    }

                    // This line removes the staging folder on the path that reaches it; the
                    // early-return path above removes it before returning.
                    DeleteDirectory(tempPath);

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        pWindow.Hide();
                        DrawResultMsgWindow("백업 복구 완료", "백업 복구가 정상적으로 완료되었습니다.");
                    }));
                    logger.Debug("============ ProcessAllRecovery Thread Ended ============");
                });

                th.Start();
                logger.Debug("============ ProcessAllRecovery Thread Start ============");

                pWindow.Show();
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message.ToString());
                logger.Error("Exception => " + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Imports a content backup zip into the current data without replacing it. A worker
        /// extracts the zip to a timestamped temp folder, opens it as a second database in
        /// dbImport, renames some note files, copies the DataFile contents into strVinePath,
        /// inserts sign and inspect rows, and then reports completion.
        /// </summary>
        public void ProcessImportContentBackup(ImportContentWindow window, string strPath)
        {
            logger.Debug("============ ProcessImportContentBackup Started ============");
            logger.Debug("path =====> " + strPath);
            try
            {
                window.Close();

                SetProgressPosition();
                bool bSearch = false;
                Thread th = new Thread(delegate ()
                {
                    string strDataFilePath, strTempPath;

                    strTempPath = Path.Combine(Path.GetTempPath(), "Temp_backup_" + DateTime.Now.ToString("yyyyMMddhhmmss"));

                    MakeDirectory(strTempPath);

                    // Unlike in the full recovery, extraction errors here are not caught inside
                    // the thread.
                    ZipClass.ExtractZIPFile(strPath, strTempPath);

                    strDataFilePath = strTempPath + "\\DataFile";

                    dbImport = new DataBaseClass();

                    // InitDB with the staging path opens the extracted database. A false return
                    // sends flow to the error branch.
                    bSearch = dbImport.InitDB(strTempPath);

                    if (bSearch)
                    {
                        int result;

                        DataTable noteTable = dbImport.SelectNoteInfo();

                        int noteCount = noteTable.Rows.Count;

                        result = noteCount;

                        if (noteCount > 0)
                        {
                            string fileName, strExt;

                            for (int i = 0; i < noteCount; i++)
                            {
                                StructNoteInfo noteInfo = new StructNoteInfo();

                                noteInfo.NoteType = noteTable.Rows[i]["NoteType"].ToString();
                                noteInfo.NoteNum = noteTable.Rows[i]["NoteNum"].ToString();
                                noteInfo.NoteId = noteTable.Rows[i]["NoteId"].ToString();

                                int num = 0;

                                // A missing or non-numeric NoteNum parses to 0, so such notes take
                                // the first branch, like any value of zero or below.
                                int.TryParse(noteInfo.NoteNum, out num);

                                if (num <= 0)
                                {
                                    if (noteInfo.NoteType == "w")
                                    {
                                        strExt = ".docx";
                                    }
                                    else if (noteInfo.NoteType == "e")
                                    {
                                        strExt = ".xlsx";
                                    }
                                    else
                                    {
                                        strExt = ".pptx";
                                    }

                                    noteInfo.NoteFile = noteTable.Rows[i]["NoteFile"].ToString();
                                    // Both the lookup key and the built file name start from the
                                    // backup row's NoteId.
                                    int fileNum = dbImport.CheckFileInfo(noteInfo.NoteId + "_" + noteInfo.NoteFile, noteInfo.NoteId);

                                    // The new name is NoteId, an underscore, NoteFile, the count
                                    // and "_v1". For example, NoteId "N1", NoteFile "memo" and a
                                    // count of 3 give NoteFile N1_memo3_v1 and, for a "w" note,
                                    // OrgFileName memo3_v1.docx.
                                    fileName = noteInfo.NoteFile + fileNum + "_v1";
                                    noteInfo.NoteFile = noteInfo.NoteId + "_" + fileName;
                                    noteInfo.OrgFileName = fileName + strExt;

                                    // CreateNoteFile2 is given the DataFile staging folder and the
                                    // extension chosen above.
                                    CreateNoteFile2(noteInfo.NoteType, noteInfo.NoteFile, strDataFilePath, strExt);
                                }
                                else if (!notenumDic.ContainsKey(noteInfo.NoteNum))
                                {
                                    // Positive NoteNum values get the same renaming only when
                                    // notenumDic has no entry for them. Rows whose number is in
                                    // notenumDic are left unchanged.
                                    if (noteInfo.NoteType == "w")
                                    {
                                        strExt = ".docx";
                                    }
                                    else if (noteInfo.NoteType == "e")
                                    {
                                        strExt = ".xlsx";
                                    }
                                    else
                                    {
                                        strExt = ".pptx";
                                    }

                                    noteInfo.NoteFile = noteTable.Rows[i]["NoteFile"].ToString();
                                    int fileNum = dbImport.CheckFileInfo(noteInfo.NoteId + "_" + noteInfo.NoteFile, noteInfo.NoteId);

                                    fileName = noteInfo.NoteFile + fileNum + "_v1";
                                    noteInfo.NoteFile = noteInfo.NoteId + "_" + fileName;
                                    noteInfo.OrgFileName = fileName + strExt;

                                    CreateNoteFile2(noteInfo.NoteType, noteInfo.NoteFile, strDataFilePath, strExt);
                                }
                            }
                        }

                        if (result >= noteCount)
                        {
                            string srcPath;
                            string dstPath = strVinePath;

                            FileInfo[] fileArray = new DirectoryInfo(strDataFilePath).GetFiles();
                            FileInfo tempFile;

                            // A count of -1 marks the file query as failed. In that case no FileId
                            // lookup is made, and every file takes the unmatched branch below.
                            int fileCount = dbImport.SelectFileCount();
                            DataTable fileTable = new DataTable();
                            string fileId;

                            if (fileCount == -1)
                            {
                                bSearch = false;
                            }
                            else
                            {
                                fileTable = dbImport.SelectFileInfo();
                                bSearch = true;
                            }

                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                tempFile = fileArray[i];

                                srcPath = strDataFilePath + @"\" + tempFile.Name;

                                // Names with no dot, or whose only dot is the first character, are
                                // skipped.
                                if (tempFile.Name.LastIndexOf(".") <= 0)
                                {
                                    continue;
                                }

                                // The id drops the extension and the five characters before it.
                                // For example, ab12_v001.docx gives ab12, which is then looked up
                                // in the backup's file table.
                                fileId = tempFile.Name.Substring(0, tempFile.Name.LastIndexOf(".") - 5);

                                // Single quotes are doubled so the id is a valid string literal
                                // inside the DataTable filter expression.
                                if (!(bSearch && fileTable.Select("FileId = '" + fileId.Replace("'", "''") + "'").Any()))
                                {
                                    // In both branches, zip files whose names contain a hyphen are
                                    // copied under their own names.
                                    if (tempFile.Name.EndsWith(".zip") && tempFile.Name.Contains("-"))
                                    {
                                        FileCopy(srcPath, dstPath + @"\" + tempFile.Name);
                                    }
                                    else
                                    {
                                        if (tempFile.Name.LastIndexOf(".") > 0)
                                        {
                                            // For unmatched files the id is recomputed as the full
                                            // name without its extension. The file is then copied
                                            // twice: once with .pdf appended and once with no
                                            // extension.
                                            fileId = tempFile.Name.Substring(0, tempFile.Name.LastIndexOf("."));
                                        }

                                        FileCopy(srcPath, dstPath + @"\" + fileId + ".pdf");
                                        FileCopy(srcPath, dstPath + @"\" + fileId);
                                    }
                                }
                                else
                                {
                                    if (tempFile.Name.EndsWith(".zip") && tempFile.Name.Contains("-"))
                                    {
                                        FileCopy(srcPath, dstPath + @"\" + tempFile.Name);
                                    }
                                    else
                                    {
                                        // Matched files are copied under the shortened id, with no
                                        // extension.
                                        FileCopy(srcPath, dstPath + @"\" + fileId);
                                    }
                                }
                            }
                        }
                        // Both inserts run once the import database has opened, whether or not it
                        // held any notes.
                        dbImport.InsertNotBackupSignInfo();
                        dbImport.InsertNotBackupInspectInfo();
                    }
                    else
                    {
                        // On a failed open this closes the import database. The success message
                        // below is still shown afterwards.
                        dbImport.CloseDB();
                        DeleteDirectory(strDataFilePath);

                        MessageBox.Show("존재하지 않거나 잘못 된 경로입니다.", "파일 오류");
                    }

                    dbImport.CloseDB();

                    // Both the success and failure branches reach this point, so pWindow is hidden
                    // and the completion message is shown in either case.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                    {
                        pWindow.Hide();
                        DrawResultMsgWindow("복구 완료", "복구가 정상적으로 완료되었습니다.");
                    }));
                    logger.Debug("============ ProcessImportContentBackup Thread Ended ============");
                });

                th.Start();
                logger.Debug("============ ProcessImportContentBackup Thread Start ============");

                pWindow.Show();
            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }
    }
}
