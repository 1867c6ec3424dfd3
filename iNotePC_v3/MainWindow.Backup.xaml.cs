/*
 * Backs up, restores and imports note data for the main window, always doing the file and database
 * work on a background thread while a progress window is shown. Each public method hides any
 * current progress window, draws a new one, then starts a background thread. That thread works
 * inside a folder under the system temp path, unpacks or builds a zip archive there, and sends
 * every UI change back through Dispatcher.Invoke. Restore closes the database before it overwrites
 * the data folders and reopens it afterwards. Import keeps the database open and inserts the
 * archived project through a separate backup connection. Both then reload the personal project
 * list into _viewModel and the grids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using iNotePC_v3.data;
using iNotePC_v3.util;

using log4net;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {


        /// <summary>
        /// Maps the three-digit result codes "000" to "009" to user messages, and each message
        /// repeats its own code in brackets.
        /// </summary>
        private static readonly Dictionary<string, string> _resultMessages = new Dictionary<string, string>
        {
            {"000", "[000] 알수 없는 오류가 발생하였습니다.\n관리자를 통한 확인이 필요합니다."},
            {"001", "[001] 허용되지 않은 접속입니다.\n관리자에게 문의하세요."},
            {"002", "[002] 라이선스키가 맞지 않습니다.\n확인 후 다시 입력하세요"},
            {"003", "[003] 라이선스키가 사용중이 아닙니다.\n유효한 라이선스 키를 입력하세요"},
            {"004", "[004] 라이선스 기간이 만료되었습니다.\n유효한 라이선스 키를 입력하세요"},
            {"005", "[005] 라이선스 유효기간 시작일이 도래하지 않음.\n유효기간 시작 후 사용하여 주세요."},
            {"006", "[006] 사용자정보가 맞지 않거나, 이미 사용중인 라이선스키입니다.\n확인 후 다시 입력하세요"},
            {"007", "[007] 제품이 설치되지 않았습니다.\n관리자에게 문의하세요."},
            {"008", "[008] 라이선스 사용자가 일치하지 않습니다.\n라이선스 사용자를 확인하여 주세요."},
            {"009", "[009] MAC Address가 일치하지 않습니다.\n관리자에게 문의하세요."}
        };

        /// <summary>
        /// 백업 실행 함수 (DB, 저장소폴더 전체 Zip 파일)
        /// </summary>
        public void PerformAllDataBackup(string filePath)
        {
            // This catch only covers drawing the progress window and starting the thread;
            // exceptions thrown inside the thread are handled by the thread's own catch.
            try
            {
                ProgressWindow.HideProgressWindow();
                ProgressWindow.DrawProgressWindow(this, "전체 데이터 백업 중입니다. 잠시만 기다려 주세요.", true);

                Thread tAllDataBackup = new Thread(() =>
                {
                    // The "yyyyMMdd" stamp has no time part, so every backup started on the same
                    // day uses the same temp folder name.
                    string tempPath = Path.Combine(Path.GetTempPath(), "Temp_backup_" + DateTime.Now.ToString("yyyyMMdd"));
                    fileManage.MakeDirectory(tempPath);
                    try
                    {
                        // Copies the whole backup source tree into the temp folder. With
                        // UIOption.AllDialogs the shell shows progress and error dialogs, and a
                        // user cancel throws OperationCanceledException, which the catch below
                        // handles.
                        FileSystem.CopyDirectory(CommonPathDefine.strBackupPath, tempPath, UIOption.AllDialogs);
                        // The archive is built from the temp copy rather than from the live
                        // folder, and it is written to filePath.
                        ZipClass.CreateZIPFile(tempPath, filePath);
                        fileManage.DeleteDirectory(tempPath);
                        // Opens the finished archive with whatever program the shell associates
                        // with the file type.
                        Process.Start(filePath);
                        // Invoke blocks the worker until the UI thread has hidden the progress
                        // window and shown the result.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            ProgressWindow.HideProgressWindow();
                            ResultMsgWindow.DrawResultMsgWindow(this, "백업 완료", "백업이 정상적으로 완료되었습니다.");
                        }));
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("전체 데이터 백업에 실패하였습니다. - [" + ex.Message + "]", "백업 오류");
                        logger.Error("[Error] All data backup failed!!", ex);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { ProgressWindow.HideProgressWindow(); }));
                    }
                    logger.Debug("============ ProcessAllDataBackup Thread Ended ============");
                });

                // IsBackground lets the process exit while the thread is still running, so a
                // backup in progress is cut off when the application closes.
                tAllDataBackup.Priority = ThreadPriority.Normal;
                tAllDataBackup.IsBackground = true;
                tAllDataBackup.Start();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("전체 데이터 백업에 실패하였습니다. - [" + ex.Message + "]", "백업 오류");
                logger.Error("[Error] All data backup failed!!", ex);
                return;
            }
        }

        /// <summary>
        /// 백업 복구 실행 함수
        /// </summary>
        public void PerformRestoreBackup(string strPath)
        {
            try
            {
                ProgressWindow.HideProgressWindow();
                ProgressWindow.DrawProgressWindow(this, "백업 복구가 진행 중입니다. 잠시만 기다려 주세요.", true);

                Thread tPerformRestoreBackup = new Thread(() =>
                {
                    try
                    {
                        // The database is closed first so its NoteData.accdb file can be deleted
                        // and overwritten further down.
                        db.CloseDB();
                        string tempPath = Path.Combine(Path.GetTempPath(), "Temp_backup_" + DateTime.Now.ToString("yyyyMMddhhmmss"));

                        fileManage.MakeDirectory(tempPath);
                        // The archive is expected to hold a DataFile folder and a DB folder
                        // containing NoteData.accdb. Both are optional here.
                        ZipClass.ExtractZIPFile(strPath, tempPath);

                        //Data file
                        string sourcePath = tempPath + "\\DataFile";
                        string destinationPath = CommonPathDefine.strVinePath;
                        // Both target folders are deleted and recreated empty, so a restore
                        // replaces the existing data instead of merging with it. If the archive
                        // has no DataFile folder, the vine folder stays empty.
                        fileManage.DeleteDirectory(CommonPathDefine.strDataPath);
                        fileManage.DeleteDirectory(CommonPathDefine.strVinePath);
                        fileManage.MakeDirectory(CommonPathDefine.strDataPath);
                        fileManage.MakeDirectory(CommonPathDefine.strVinePath);

                        if (Directory.Exists(sourcePath))
                        {
                            // Top-level files and subfolders of DataFile are copied.
                            foreach (string srcDir in Directory.GetDirectories(sourcePath))
                            {
                                // The third argument true allows overwriting. Each subfolder of
                                // DataFile keeps its name under the vine path.
                                FileSystem.CopyDirectory(srcDir, Path.Combine(destinationPath, Path.GetFileName(srcDir)), true);
                            }
                            // GetDirectories does not return files, so the top-level files of
                            // DataFile are copied in this separate loop.
                            foreach (var fileName in Directory.GetFiles(sourcePath))
                            {
                                var dest = Path.GetFileName(fileName);
                                var destFile = Path.Combine(destinationPath, dest);

                                File.Copy(fileName, destFile, true);
                            }
                        }

                        string sourceFile = tempPath + "\\DB\\NoteData.accdb";
                        string destinationFile = CommonPathDefine.strDataPath + "\\NoteData.accdb";
                        string tempDBPath = tempPath + "\\DB";

                        // The database file is replaced only when the archive has a DB folder. If
                        // the folder exists without NoteData.accdb, File.Copy throws and the catch
                        // below reports the failure.
                        if (Directory.Exists(tempDBPath))
                        {
                            logger.Info("임시DB 경로[" + tempDBPath + "]가 존재");

                            if (File.Exists(destinationFile))
                            {
                                // File.Copy refuses to overwrite a read-only destination, so the
                                // attributes are reset to Normal first.
                                File.SetAttributes(destinationFile, FileAttributes.Normal);
                            }
                            File.Copy(sourceFile, destinationFile, true);
                        }

                        // InitDB reopens the database. When it fails, a message is shown but the
                        // steps below still run, and the final dialog is skipped.
                        bool isDbReady = db.InitDB();
                        if(!isDbReady)
                        {
                            logger.Error("[Error] Database init failed!!");
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                System.Windows.MessageBox.Show("데이터 베이스 연동에 실패하였습니다. 관리자에게 문의 바랍니다.", "DB 오류");
                            }));
                        }

                        // Configuration and file info are reloaded from the restored data before
                        // the project list is rebuilt.
                        GetUserConfig();
                        GetInspectorConfig();
                        GetSignFileInfo();
                        GetInspectFileInfo();

                        // This result decides both whether the views are rebuilt and which final
                        // message is shown.
                        bool isResult = loadPersonalProjectList();

                        if(isResult)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                ClearNoteListView(AppStatus.Person);
                                ClearNoteDetailInfo();

                                // The grid is filled from PersonalProjectList, so row 0 read below
                                // is the first project in that list.
                                SetProjectListView(_viewModel.PersonalProjectList, AppStatus.Person);
                                CurFolderStatus = AppStatus.Person;

                                if (_viewModel.PersonalProjectList.Count > 0)
                                {
                                    ContentInfo projectFirst = this.ProjectDataGrid.Items[0] as ContentInfo;
                                    // The selected project is cloned so that later edits to
                                    // CurrentProjectInfo do not change the list item.
                                    CurrentProjectInfo = projectFirst.ProjectData.Clone() as ProjectInfoClass;

                                    GetNoteList(projectFirst.Uid, AppStatus.Person);
                                    SetMenuButton();

                                    if (this.personalNoteItems.Count > 0)
                                    {
                                        // Scans the note rows for the one whose Uid equals
                                        // CurrentNoteInfo.NoteId. It stops at the first match, and
                                        // only that note is made current and shown in the detail
                                        // panel.
                                        for (int i = 0; i < this.personalNoteItems.Count; i++)
                                        {
                                            NoteInfo selectedNote = this.NoteDataGrid.Items[i] as NoteInfo;
                                            if (this.CurrentNoteInfo.NoteId == selectedNote.Uid)
                                            {
                                                SetCurrentNoteItem(AppStatus.Person);
                                                SetNoteDetailInfo(this.CurrentNoteInfo, ref this.CurrentPreserveFileInfo);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    SetMenuButton();
                                }
                            }));
                        }

                        // The temp folder is deleted only on this path. When an exception is
                        // thrown, control jumps to the catch and the folder stays.
                        fileManage.DeleteDirectory(tempPath);
                    
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            ProgressWindow.HideProgressWindow();
                            // If both the database and the list load succeed, the success dialog
                            // is shown. If the database is ready but the list load failed, a
                            // failure box is shown. If the database failed, nothing more is shown,
                            // because the DB error box has already appeared.
                            if (isDbReady && isResult)
                            {
                                ResultMsgWindow.DrawResultMsgWindow(this, "백업 복구 완료", "백업 복구가 정상적으로 완료되었습니다.");
                            }
                            else if (isDbReady)
                            {
                                System.Windows.MessageBox.Show("백업 복구에 실패하였습니다.", "백업 복구 오류");
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        logger.Error("백업 복구 실행 오류", ex);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            ProgressWindow.HideProgressWindow();
                            System.Windows.MessageBox.Show("백업 복구에 실패하였습니다. - [" + ex.Message + "]", "백업 복구 오류");
                        }));
                    }
                });

                tPerformRestoreBackup.Priority = ThreadPriority.Normal;
                tPerformRestoreBackup.IsBackground = true;
                tPerformRestoreBackup.Start();
            }
            catch (Exception ex)
            {
                // This catch handles failures that happen before the thread starts. It shows the
                // message first and then hides the progress window.
                System.Windows.MessageBox.Show("백업 복구에 실패하였습니다. - [" + ex.Message + "]", "백업 복구 오류");
                ProgressWindow.HideProgressWindow();
                logger.Error("백업 복구 실행 오류", ex);
                return;
            }
        }

        /// <summary>
        /// 풀어 놓은 백업(tempPath\DB\NoteData.accdb)의 과제, 노트, 파일, 결재 정보를 현재 DB 에 넣는다.
        /// DataRecovery 는 INSERT 만 하므로 이미 있는 과제(isNoneProject == false)는 불러오지 않는다.
        /// </summary>
        private bool loadBackupTaskInfo(string tempPath, bool isNoneProject)
        {
            // The || short-circuits, so when isNoneProject is false ConnectionBkDB is never
            // called. Only when isNoneProject is true and the backup connection opens does the
            // result of DataRecovery decide the outcome.
            if (!isNoneProject || !db.ConnectionBkDB(tempPath))
            {
                return false;
            }
            return db.DataRecovery(tempPath);
        }

        /// <summary>
        /// 과제 불러오기 실행 함수
        /// </summary>
        public void PerformLoadTask(string strPath)
        {
            try
            {
                ProgressWindow.HideProgressWindow();
                // Unlike the restore, the import does not close the database. The archived data
                // goes in through the backup connection opened in loadBackupTaskInfo.
                ProgressWindow.DrawProgressWindow(this, TempLabelDefine.END_TASK_SEARCH, true);

                Thread tPerformLoadTask = new Thread(() =>
                {
                    try
                    {
                        string tempPath = Path.Combine(Path.GetTempPath(), "Temp_backup_" + DateTime.Now.ToString("yyyyMMddhhmmss"));
                        fileManage.MakeDirectory(tempPath);
                        ZipClass.ExtractZIPFile(strPath, tempPath);

                        //Data file
                        string sourcePath = tempPath + "\\DataFile";
                        string destinationPath = CommonPathDefine.strVinePath;

                        // Merges rather than replaces: each folder in the archive's DataFile
                        // replaces the folder of the same name under the vine path, other folders
                        // are left alone, and top-level files overwrite same-named files.
                        if (Directory.Exists(sourcePath))
                        {
                            foreach (string srcPath in Directory.GetDirectories(sourcePath))
                            {
                                string dirName = System.IO.Path.GetFileName(srcPath);
                                string destPath = Path.Combine(destinationPath, dirName);
                                fileManage.DeleteDirectory(destPath);
                                FileSystem.CopyDirectory(srcPath, destPath, true);
                            }

                        
                            foreach (var fileName in Directory.GetFiles(sourcePath))
                            {
                                var dest = Path.GetFileName(fileName);
                                var destFile = Path.Combine(destinationPath, dest);

                                File.Copy(fileName, destFile, true);
                            }
                        }

                        bool isResult = false;

                        //DB에 있는 비교본 등록번호의 0000 처리 문제로 에러 Exception처리하였음
                        try
                        {
                            // The return value is ignored and any exception is only logged, so the
                            // import goes on even when the current list fails to load.
                            loadPersonalProjectList();
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex);
                        }

                        bool IsNoneProject = false;

                        // The view model and CurrentProjectInfo are read on the UI thread. Because
                        // Invoke is synchronous, IsNoneProject is already set when it is passed on
                        // below.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // A project counts as present when its prjEndDate equals
                            // CurrentProjectInfo.prjEndDate. With no match, IsNoneProject becomes
                            // true and the insert runs. With a match, nothing is inserted, the
                            // result is false, and the failure box is shown.
                            var list = _viewModel.PersonalProjectList.ToList().FindAll(f => f.ProjectData.prjEndDate == CurrentProjectInfo.prjEndDate);
                            if (list.Count == 0)
                            {
                                IsNoneProject = true;
                            }
                        }));

                        isResult = loadBackupTaskInfo(tempPath, IsNoneProject);

                    
                        if (isResult)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                // selectedProjectId is set to the imported key before the list is
                                // reloaded and the view is rebuilt.
                                selectedProjectId = CurrentProjectInfo.prjEndDate;
                                loadPersonalProjectList();

                                SetProjectListView(_viewModel.PersonalProjectList, AppStatus.Person);

                                // When the reloaded list is empty, the content list is cleared so
                                // that no stale rows from earlier remain.
                                if (_viewModel.PersonalProjectList.Count <= 0)
                                {
                                    ClearContentListView(AppStatus.Person);
                                }

                                ProgressWindow.HideProgressWindow();
                                ResultMsgWindow.DrawResultMsgWindow(this, "과제불러오기 완료", "과제불러오기가 정상적으로 처리되었습니다.");
                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                ProgressWindow.HideProgressWindow();
                                System.Windows.MessageBox.Show("과제 불러오기에 실패하였습니다.", "과제 불러오기 오류");
                            }));
                        }

                        // The temp folder is removed after both the success and the failure
                        // dialog, but not when an exception jumps to the catch below.
                        fileManage.DeleteDirectory(tempPath);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            ProgressWindow.HideProgressWindow();
                            System.Windows.MessageBox.Show("과제 불러오기에 실패하였습니다. - [" + ex.Message + "]", "과제 불러오기 오류");
                        }));
                    }
                });

                // As with the other operations, this is a background thread, so application exit
                // does not wait for an import that is still running.
                tPerformLoadTask.Priority = ThreadPriority.Normal;
                tPerformLoadTask.IsBackground = true;
                tPerformLoadTask.Start();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("과제 불러오기에 실패하였습니다. - [" + ex.Message + "]", "과제 불러오기 오류");
                ProgressWindow.HideProgressWindow();
                logger.Error(ex);
                return;
            }
        }
    }
}
