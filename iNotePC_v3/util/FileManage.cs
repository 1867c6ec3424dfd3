/*
 * Helpers for the note files and folders: copying, moving, deleting, zipping, restoring backups
 * and choosing note file extensions. Many methods catch their exceptions and log them through the
 * shared static logger. They then report failure as a false return, an out flag or nothing at all,
 * so callers check results rather than catch. Both import methods extract a backup zip into a temp
 * folder named by the time to the second. They copy from it through CopyFolderFiles and delete the
 * temp folder in finally. ImportDbData replaces the database and note folders, while
 * ImportContentData merges note files and hands the archive's database to DataBaseClass.
 */
using System;
using System.Linq;
using System.IO;
using iNotePC_v3.data;
using System.Xml;
using log4net;
using System.Reflection;

namespace iNotePC_v3.util
{
    class FileManage
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only by FileMove: cleared at the start of each call and filled with an IOException's
        /// message, so it stays null after a success or after any other kind of failure.
        /// </summary>
        public string lastErrorMessage;

        /// <summary>
        /// 백업, 복구, 가져오기의 결과를 MessageBox 로 보일지(true), 프로그램의 확인 창으로 보일지(false)
        /// </summary>
        public bool useMessageBox = true;

        /// <summary>
        /// Sets or clears the read-only attribute; nothing is caught here, so an error such as a
        /// missing file reaches the caller.
        /// </summary>
        public void SetFileReadOnly(string fileName, bool setReadOnly)
        {
            FileInfo fInfo = new FileInfo(fileName);
            fInfo.IsReadOnly = setReadOnly;
        }
        public bool GetFileReadOnly(string fileName)
        {
            FileInfo fInfo = new FileInfo(fileName);
            return fInfo.IsReadOnly;
        }

        /// <summary>
        /// Creates the folder, with any missing parent folders, only when it does not exist yet, so
        /// calling it on an existing folder changes nothing.
        /// </summary>
        public void MakeDirectory(string strPath)
        {
            //If directory doesn't exist, create that
            DirectoryInfo srcDir = new DirectoryInfo(strPath);
            //Is exist
            if (srcDir.Exists == false)
            { //Create Directory
                srcDir.Create();
            }
        }

        /// <summary>
        /// Puts strData as the text of each child element named list under the root of
        /// UpdateInfo.xml and saves after each match. A missing file is not created, and load or
        /// save errors are only logged.
        /// </summary>
        public void WriteUpdateXml(string strData)
        {
            try
            {
                String updateFile = CommonPathDefine.strUpdatePath + @"\\UpdateInfo.xml";
                logger.Info("trying to update xml file [" + updateFile + "]");
                XmlDocument xDoc = new XmlDocument();

                if (File.Exists(updateFile))
                {
                    xDoc.Load(updateFile);

                    foreach (XmlNode node in xDoc.DocumentElement.ChildNodes)
                    {
                        if (node.Name == "list")
                        {
                            node.InnerText = strData;
                            xDoc.Save(updateFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("error while updating file", ex);
            }
        }

        public void DeleteDirectory(string srcPath)
        {
            DirectoryInfo di = new DirectoryInfo(srcPath);

            // Clearing the attributes of every file in all subfolders first lets the recursive
            // delete remove read-only files. This enumeration sits outside the try, so a missing
            // folder throws to the caller.
            foreach (FileInfo file in di.GetFiles("*.*", SearchOption.AllDirectories))
                file.Attributes = FileAttributes.Normal;

            try
            {
                Directory.Delete(srcPath, true);   //첫번째인자 : 경로, 두번째인자 : SubDirectory 까지 지우기 여부
            }
            catch (Exception ex)
            {
                logger.Error("Directory[" + srcPath + "] delete failed", ex);
            }
        }

        /// <summary>
        /// Copies vinePath\fileId+ext to destPath\fileName+ext, overwriting an existing target. For
        /// example, fileId "a1", fileName "Report" and ".docx" copy a1.docx to Report.docx. Errors
        /// are logged and returned as false.
        /// </summary>
        public bool FileCopy(string vinePath, string fileId, string destPath, string fileName, string strExtension)
        {
            String srcFilePath = Path.Combine(vinePath, fileId + strExtension);
            String destFilePath = Path.Combine(destPath, fileName + strExtension);

            try
            {
                File.Copy(srcFilePath, destFilePath, true);
                logger.Info("파일 복사 완료. Src = [" + srcFilePath + "], dest = [" + destFilePath + "]");
                return true;
            }

            catch (Exception ex)
            {
                logger.Error("error while copying file from [" + srcFilePath + "] to [" + destPath + "]", ex);
            }

            return false;
        }

        /// <summary>
        /// Same overwrite-and-log behaviour as the overload above, with both full paths given
        /// directly.
        /// </summary>
        public bool FileCopy(string srcPath, string destPath)
        {
            try
            {
                File.Copy(srcPath, destPath, true);
                logger.Info("파일 복사 완료. Src = [" + srcPath + "], dest = [" + destPath + "]");
                return true;
            }

            catch (Exception ex)
            {
                logger.Error("error while copying file from [" + srcPath + "] to [" + destPath + "]", ex);
            }

            return false;
        }

        /// <summary>
        /// Unlike the copy methods this does not overwrite: an existing target makes File.Move
        /// throw an IOException. That message is kept in lastErrorMessage for the caller instead of
        /// being logged.
        /// </summary>
        public bool FileMove(string srcPath, string destPath)
        {
            try
            {
                lastErrorMessage = null;
                File.Move(srcPath, destPath);
                return true;
            }
            catch (IOException e)
            {
                lastErrorMessage = e.Message;
            }
            catch (Exception ex)
            {
                logger.Error("error while moving file [" + srcPath + "] to [" + destPath + "]", ex);
            }

            return false;
        }

        public void FileDelete(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    // A full collection and waiting for finalizers gives unreachable objects that
                    // still hold the file a chance to close it before the delete.
                    GC.Collect(); //가비지수집
                    GC.WaitForPendingFinalizers(); //대기중인 쓰레드를 모두 수행시킴
                    FileInfo fi = new FileInfo(path);
                    fi.Delete();
                }
                catch(Exception ex)
                {
                    logger.Error("FileDelete failed", ex);
                    // A repeated failure is logged and not passed on to the caller.
                    try
                    {
                        GC.Collect(); //가비지수집
                        GC.WaitForPendingFinalizers(); //대기중인 쓰레드를 모두 수행시킴
                        FileInfo fi = new FileInfo(path);
                        fi.Delete();
                    }
                    catch (Exception retryEx)
                    {
                        logger.Error("FileDelete retry failed", retryEx);
                    }
                }
            }
        }
        /// <summary>
        /// Maps a note type letter to an extension: e is Excel, w is Word, f is PDF, and any other
        /// value, null included, is PowerPoint. Any version other than NEW, such as UNKNOWN, gets
        /// the legacy Office extension.
        /// </summary>
        public string GetSafeNoteFileExtension(OfficeVersionEnum officeVersion, string notetype)
        {
            if (officeVersion == OfficeVersionEnum.NEW)
            {
                if (notetype == "e")
                {
                    return ".xlsx";
                }
                else if (notetype == "w")
                {
                    return ".docx";
                }
                else if (notetype == "f")
                {
                    return ".pdf";
                }
                else
                {
                    return ".pptx";
                }
            }
            else
            {
                if (notetype == "e")
                {
                    return ".xls";
                }
                else if (notetype == "w")
                {
                    return ".doc";
                }
                else if (notetype == "f")
                {
                    return ".pdf";
                }
                else
                {
                    return ".ppt";
                }
            }
        }
        /// <summary>
        /// The original file name's extension wins, so "plan.xls" keeps .xls even for type w. Only
        /// an empty extension falls back to the note type; here p means PowerPoint and any other
        /// type, unlike the overload above, gives .pdf.
        /// </summary>
        public string GetSafeNoteFileExtension(NoteInfoClass CurrentNoteInfo)
        {
            string extension = Path.GetExtension(CurrentNoteInfo.OrgFileName);
            if (string.IsNullOrWhiteSpace(extension))
            {
                if (CurrentNoteInfo.NoteType == "e")
                {
                    extension = ".xlsx";
                }
                else if (CurrentNoteInfo.NoteType == "w")
                {
                    extension = ".docx";
                }
                else if (CurrentNoteInfo.NoteType == "p")
                {
                    extension = ".pptx";
                }
                else {
                    extension = ".pdf";
                }
            }
            return extension;
        }

        /// <summary>
        /// 폴더를 zip 파일로 백업 (outputPath\fileName). The archive holds the folder's contents
        /// (DB\NoteData.accdb, DataFile\...), the layout ImportDbData and ImportContentData read.
        /// </summary>
        public bool zip_directory(string outputPath, string sourcePath, string fileName)
        {
            try
            {
                // The archive is written to outputPath\fileName; any failure is logged and
                // returned as false.
                ZipClass.CreateZIPFile(sourcePath, Path.Combine(outputPath, fileName));
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("zip 파일 생성 실패. source = [" + sourcePath + "]", ex);
            }

            return false;
        }

        /// <summary>
        /// 백업 zip 파일로 모든 자료를 복구: the local database and note files are replaced by the
        /// archive's DB and DataFile folders. Current data is cleared before the copy.
        /// </summary>
        public void ImportDbData(string zipPath, out bool isResult)
        {
            isResult = false;
            // The temp folder is removed in finally on every path, including the early return
            // below.
            string tempPath = Path.Combine(Path.GetTempPath(), "Temp_backup_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            try
            {
                MakeDirectory(tempPath);
                ZipClass.ExtractZIPFile(zipPath, tempPath);
                // An archive without the database is no backup: current data stays.
                if (!File.Exists(Path.Combine(tempPath, "DB", "NoteData.accdb")))
                {
                    return;
                }


                // The old folders are deleted only after the archive has proved to hold the
                // database, then recreated empty so the copies have a target. A failure after this
                // point leaves isResult false.
                DeleteDirectoryIfExists(CommonPathDefine.strDataPath);
                DeleteDirectoryIfExists(CommonPathDefine.strVinePath);
                MakeDirectory(CommonPathDefine.strDataPath);
                MakeDirectory(CommonPathDefine.strVinePath);

                // DataFile holds the note files and DB holds the database; CopyFolderFiles skips a
                // missing source folder without error.
                CopyFolderFiles(Path.Combine(tempPath, "DataFile"), CommonPathDefine.strVinePath);
                CopyFolderFiles(Path.Combine(tempPath, "DB"), CommonPathDefine.strDataPath);
                isResult = true;
            }
            catch (Exception ex)
            {
                logger.Error("백업 복구 실패. file = [" + zipPath + "]", ex);
            }
            finally
            {
                DeleteDirectoryIfExists(tempPath);
            }
        }

        /// <summary>
        /// 백업 zip 파일에서 노트 가져오기: the archive's note files are added to the note folder
        /// (same names are overwritten) and its database rows are added to the local database.
        /// </summary>
        public void ImportContentData(string zipPath, out bool isResult)
        {
            isResult = false;
            string tempPath = Path.Combine(Path.GetTempPath(), "Temp_backup_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            try
            {
                MakeDirectory(tempPath);
                ZipClass.ExtractZIPFile(zipPath, tempPath);

                // Note files are merged before the database step, so they stay added even when
                // that step fails. The result is true only when the backup database connects and
                // DataRecovery succeeds; && skips DataRecovery if the connection fails.
                MakeDirectory(CommonPathDefine.strVinePath);
                CopyFolderFiles(Path.Combine(tempPath, "DataFile"), CommonPathDefine.strVinePath);

                DataBaseClass db = new DataBaseClass();
                db.ConnectionDB();
                isResult = db.ConnectionBkDB(tempPath) && db.DataRecovery(tempPath);
            }
            catch (Exception ex)
            {
                logger.Error("노트 가져오기 실패. file = [" + zipPath + "]", ex);
            }
            finally
            {
                DeleteDirectoryIfExists(tempPath);
            }
        }

        // Files are copied with their subfolders, overwriting files of the same name.
        private void CopyFolderFiles(string srcPath, string destPath)
        {
            if (Directory.Exists(srcPath))
            {
                foreach (string file in Directory.GetFiles(srcPath))
                {
                    string dest = Path.Combine(destPath, Path.GetFileName(file));
                    if (File.Exists(dest))
                    {
                        // Clearing the attributes of an existing target lets the overwrite succeed
                        // when that file is read-only.
                        File.SetAttributes(dest, FileAttributes.Normal);
                    }
                    File.Copy(file, dest, true);
                }
                // Each subfolder is created under destPath and then filled by recursion. A missing
                // srcPath copies nothing and raises no error.
                foreach (string folder in Directory.GetDirectories(srcPath))
                {
                    string destFolder = Path.Combine(destPath, Path.GetFileName(folder));
                    MakeDirectory(destFolder);
                    CopyFolderFiles(folder, destFolder);
                }
            }
        }

        /// <summary>
        /// Guards DeleteDirectory, whose file enumeration would throw on a missing folder.
        /// </summary>
        private void DeleteDirectoryIfExists(string path)
        {
            if (Directory.Exists(path))
            {
                DeleteDirectory(path);
            }
        }

        /// <summary>
        /// Returns the length in bytes, or 0 when the file cannot be read, for example when it is
        /// missing. So 0 does not tell an empty file from an error.
        /// </summary>
        public long GetFileSize(string filePath)
        {
            try
            {
                FileInfo file = new FileInfo(filePath);
                return file.Length;
            }
            catch (Exception ex)
            {
                logger.Error("파일 크기 확인 중 오류. file = " + filePath, ex);
            }

            return 0;
        }
    }
}
