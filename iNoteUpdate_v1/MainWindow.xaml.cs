/*
 * Checks an update server for newer application versions and applies them one after another from a
 * WPF window. The constructor reads the install folder, license key and current version from the
 * registry, clears a temp folder, and starts a background check. When the server reports pending
 * updates, btnUpdate_Click downloads the first archive, extracts it, reads its UpdateList.xml
 * manifest and applies it: it runs an installer, extracts an inner zip, or copies each listed file
 * into the app folder. FindNextUpdate then repeats the check, download and apply for the rest,
 * chaining each request on the version and id that the previous response returned. Fields such as
 * nextId, strFilePath, strTargetPath, filelist and RestCount carry results from one step to the
 * next, so the check must run before the download and the manifest read before the apply. The work
 * runs on plain threads, and control changes go through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Xml;
using System.Linq;
using System.IO.Compression;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;
using System.Text;
using iNotePC_v3;
using iNotePC_v3.util;

namespace iNoteUpdate_v1
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region Field
        /// <summary>
        /// Common http Class instance
        /// </summary>
        HttpClass web;

        /// <summary>
        /// Popup message window
        /// </summary>
        PopupMsgWindow msgWindow;

        /// <summary>
        /// Web server URL
        /// </summary>
        string strServerUrl;

        /// <summary>
        /// App version
        /// </summary>
        string appVersion;

        /// <summary>
        /// App version date
        /// </summary>
        string appVersionDate;

        /// <summary>
        /// App license key
        /// </summary>
        string appLicensekey;

        /// <summary>
        /// Temporary path
        /// </summary>
        readonly string strTempPath = System.IO.Path.GetTempPath() + "\\JALDEVIA-i\\i-Note PC v3.1\\ResearchNoteUpdate";

        /// <summary>
        /// Local app path
        /// </summary>
        string appPath;

        /// <summary>
        /// Error code string
        /// </summary>
        string strErrorCode;

        /// <summary>
        /// Error status code
        /// </summary>
        string strStatusCode;

        /// <summary>
        /// Update file version
        /// </summary>
        string fileVersion;

        /// <summary>
        /// Update next version
        /// </summary>
        string nextVersion;

        /// <summary>
        /// Update next id
        /// </summary>
        string nextId;

        /// <summary>
        /// Update rest count
        /// </summary>
        string restCount;

        /// <summary>
        /// Update next regdate
        /// </summary>
        string nextRegDate;

        /// <summary>
        /// Update next description
        /// </summary>
        string nextDescription;

        /// <summary>
        /// Update final version
        /// </summary>
        string finalVersion;

        /// <summary>
        /// Update final regdate
        /// </summary>
        string finalRegDate;

        /// <summary>
        /// Update current count
        /// </summary>
        int CurrentCount;

        /// <summary>
        /// Update total count
        /// </summary>
        int TotalCount;

        /// <summary>
        /// Update rest count
        /// </summary>
        int RestCount;

        /// <summary>
        /// Update type
        /// </summary>
        string updateType;

        /// <summary>
        /// file list
        /// </summary>
        List<UpdateFileInfo> filelist;

        /// <summary>
        /// Update file zip save path
        /// </summary>
        string strFilePath;

        /// <summary>
        /// Update file target path
        /// </summary>
        string strTargetPath;
        /// <summary>
        /// Set to true once FindNextUpdate has downloaded a further update; it is read only when
        /// that loop ends, to pick the completion text.
        /// </summary>
        bool bExecuteUpdate;
        #endregion

        #region Initial Routine
        /// <summary>
        /// Initialize prepares only non-UI state and registry values, so it can run before
        /// InitializeComponent. The label, the old-file cleanup and the check need the created
        /// controls or the appPath that Initialize reads, which fixes this order.
        /// </summary>
        public MainWindow()
        {
            Initialize();
            InitializeComponent();
            // Shows the installed version next to its date; Initialize has already reformatted
            // appVersionDate if it was eight characters long.
            this.textBlock3.Text = this.appVersion + " (" + this.appVersionDate + ")";
            // Removes *.old files left in the Update folder under the app path. These are the
            // names given to locked files that an earlier update renamed before copying over them.
            // Only that folder's top level is searched.
            this.DeleteOldFiles(this.appPath + "\\Update");
            // Starts the first server check on a worker thread. It comes last because it disables
            // btnCancel and may go on to call btnUpdate_Click, and both need the controls created
            // above.
            this.btnUpdateCheck();
        }

        /// <summary>
        /// Event when window source initialized
        /// </summary>
        /// <param name="e">Undefined parameter</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the native window handle exists, the earliest point at which handle-based
            // window changes can be made.
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Initail function
        /// </summary>
        public void Initialize()
        {
            // These objects are created once and reused by every request, popup and manifest read
            // for the life of the window; each ReadXML call clears and refills filelist.
            web = new HttpClass();
            msgWindow = new PopupMsgWindow();
            filelist = new List<UpdateFileInfo>();

            RegistryClass.UpdateRegistry();
            // The app path is the folder every update copies into and the license key is sent with
            // each check. The version and date are shown to the user, and the version is sent as
            // the starting point of the first check.
            appPath = RegistryClass.ReadRegistry("300");
            appLicensekey = RegistryClass.ReadRegistry("301");
            appVersion = RegistryClass.ReadRegistry("201");
            appVersionDate = RegistryClass.ReadRegistry("204");

            // A date stored as eight digits in yyyyMMdd form becomes yyyy-MM-dd for display; any
            // other length is shown as stored.
            if (appVersionDate.Length == 8)
            {
                appVersionDate = appVersionDate.Substring(0, 4) + "-" + appVersionDate.Substring(4, 2) + "-" + appVersionDate.Substring(6, 2);
            }

            // The base URL must be set before btnUpdateCheck sends its first request.
            SetUpdateServerURL();
            // Deleting and recreating the temp folder at start keeps downloads and extracted
            // folders from an earlier run apart from this run's files; OnClosed deletes the folder
            // again.
            DeleteDirectory(strTempPath);
            MakeDirectory(strTempPath);
        }

        /// <summary>
        /// Called on the UI thread after an update has stored the raw nextRegDate into
        /// appVersionDate. It applies the same eight-digit reformatting as Initialize and then
        /// refreshes the version label.
        /// </summary>
        private void ChangeVersion()
        {
            if (appVersionDate.Length == 8)
            {
                appVersionDate = appVersionDate.Substring(0, 4) + "-" + appVersionDate.Substring(4, 2) + "-" + appVersionDate.Substring(6, 2);
            }

            this.textBlock3.Text = this.appVersion + " (" + this.appVersionDate + ")";
        }
        #endregion

        #region File & Directory
        /// <summary>
        /// Check file exist
        /// </summary>
        /// <param name="strFileName">File path</param>
        /// <returns>True - exist / False - none</returns>
        bool ExistFile(string strFileName)
        {
            // FileInfo.Exists is false for a missing file and also for a path that names a
            // directory, so the copy logic treats a directory at the target path as not existing.
            FileInfo fileinfo = new FileInfo(strFileName);
            if (fileinfo.Exists == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check file is opened by other program
        /// </summary>
        /// <param name="strFileName">File path</param>
        /// <returns>True - opened / False - none</returns>
        bool IsFileOpened(string strFileName)
        {
            // Opens the file for read and write with no sharing. If another process holds it open,
            // the open fails with an IOException, which is read as "in use". The stream is closed
            // at once because only the attempt matters.
            try
            {
                using (FileStream stream = File.Open(strFileName, FileMode.Open))
                { }

                return false;
            }
            catch (IOException e)
            {
                // Any IOException is reported as opened, including one raised because the file
                // vanished after ExistFile checked it. Other exceptions, such as an access denial,
                // are not caught here and propagate to the caller.
                return true;
            }
        }

        /// <summary>
        /// Make directory
        /// </summary>
        /// <param name="strPath">directory path</param>
        void MakeDirectory(string strPath)
        {
            // Create also builds any missing parent folders, so a deep target path needs only this
            // one call.
            DirectoryInfo di = new DirectoryInfo(strPath);
            if (di.Exists != true)
                di.Create();
        }

        /// <summary>
        /// 대상 폴더 및 하위 폴더까지 모두 삭제
        /// </summary>
        /// <param name="srcPath">원본 경로</param>
        void DeleteDirectory(string srcPath)
        {
            //대상 폴더 정보 가져오기
            DirectoryInfo di = new DirectoryInfo(srcPath);

            //대상 폴더가 존재하는지 체크
            if (di.Exists)
            {
                // Every file in the tree has its attributes reset first because a recursive
                // Directory.Delete fails on read-only files.
                foreach (FileInfo file in di.GetFiles("*.*", SearchOption.AllDirectories))
                {
                    file.Attributes = FileAttributes.Normal;
                }

                //대상 폴더 및 하위 폴더, 파일까지 삭제하는 기능(파라매터 err 로 확인)
                // false - 대상 폴더 하위에 파일, 폴더가 있으면 익셉션(에러)를 발생
                // true - 대상 폴더 하위에 폴더, 파일들이 있으면 모두 삭제
                try
                {
                    // A failure is reported in a message box and not rethrown, so callers carry on
                    // even when the folder is left behind.
                    Directory.Delete(srcPath, true);
                }
                catch (Exception err)
                {
                    MessageBox.Show("Directory delete failed msg ====> " + err.ToString());
                }
            }
        }

        /// <summary>
        /// 해당 디렉토리의 이전*.old 파일 모두 삭제
        /// </summary>
        /// <param name="srcPath">원본 경로</param>
        void DeleteOldFiles(string srcPath)
        {
            //대상 폴더 정보 가져오기
            DirectoryInfo di = new DirectoryInfo(srcPath);

            //대상 폴더가 존재하는지 체크
            if (di.Exists)
            {
                // Searches only the top level of the folder and matches both name.old and
                // name.ticks.old as produced by the copy logic.
                FileInfo[] fileInfos = di.GetFiles("*.old");

                foreach (FileInfo file in fileInfos)
                {
                    // Skips a file that disappeared between the listing and the delete.
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Combine a relative path with a base folder, keeping the result inside that folder
        /// </summary>
        /// <param name="basePath">Base folder</param>
        /// <param name="relativePath">Path relative to the base folder</param>
        /// <returns>Full path inside the base folder</returns>
        private static string CombineWithin(string basePath, string relativePath)
        {
            // Resolves both paths to absolute form so any . or .. segments collapse before the
            // comparison. An empty base stands for the current directory, and a null relative path
            // resolves to the base itself.
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, relativePath ?? string.Empty));
            // The prefix gets a trailing separator so a sibling folder with the same start is not
            // accepted: with root C:\App, the path C:\AppOld\x.dll does not start with C:\App\ and
            // is rejected.
            string prefix = root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? root : root + System.IO.Path.DirectorySeparatorChar;

            // Example: root C:\App with bin\a.dll gives C:\App\bin\a.dll and passes, while
            // ..\a.dll gives C:\a.dll, which neither starts with C:\App\ nor equals the root, so
            // an IOException is thrown. An absolute relative path replaces the root in
            // Path.Combine and is checked the same way. The comparison ignores case, as Windows
            // paths do.
            if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && !string.Equals(full, root, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Path is outside the target folder: " + relativePath);
            }

            return full;
        }

        #endregion

        #region Url & Request
        /// <summary>
        /// Set update server url
        /// </summary>
        public void SetUpdateServerURL()
        {
            strServerUrl = "http://" + iNoteUpdate_v1.Properties.Settings.Default.ServerIP + ":" + iNoteUpdate_v1.Properties.Settings.Default.ServerPort;
        }

        /// <summary>
        /// Get Request from update server about Update Check
        /// </summary>
        /// <param name="key">License key</param>
        /// <param name="version">Current version</param>
        /// <param name="id">Curretn id</param>
        /// <returns>1 - Success / -1 - Network Error / 2 - Server Error</returns>
        int getRequestUpdateCheck(string key, string version, string id)
        {
            // Returns 1 when the server answered, 2 when it answered with result F, and -1 when
            // nothing came back or anything threw, including a missing JSON field or a restCount
            // that is not a number.
            try
            {
                JObject requestJSON = new JObject();
                requestJSON.Add("licenseKey", key);
                requestJSON.Add("version", version);
                requestJSON.Add("updateId", id);

                // Cleared before each call so that DrawPopupMsg sees only an error code from this
                // response.
                strErrorCode = string.Empty;
                // The body carries the license key, the version to start from and the update id;
                // the first check passes a null id with the installed version.
                string result = web.getWebRequestJSON(strServerUrl + "/app/update.do", requestJSON.ToString(), true);

                if (string.IsNullOrWhiteSpace(result) == false)
                {
                    JObject jObject = JObject.Parse(result);

                    var jsoncmd = jObject["result"];
                    string strResult = jsoncmd.ToString();
                    // On S the response describes the update after the sent version: its version,
                    // id, date and description, the remaining count and the final version. Each of
                    // these fields must be present, because the indexer returns null for a missing
                    // one and ToString then throws into the catch.
                    if (strResult.Equals("S"))
                    {
                        nextVersion = jObject["nextVersion"].ToString();
                        nextId = jObject["nextId"].ToString();
                        restCount = jObject["restCount"].ToString();
                        nextRegDate = jObject["nextRegDate"].ToString();
                        // RestCount drives the flow: zero means no update is pending, and
                        // FindNextUpdate keeps looping while it stays above zero.
                        RestCount = int.Parse(restCount);
                        nextDescription = jObject["nextDescription"].ToString();
                        finalVersion = jObject["finalVersion"].ToString();
                        finalRegDate = jObject["finalRegDate"].ToString();
                    }
                    else if (strResult.Equals("F"))
                    {
                        // The server's error code is kept for DrawPopupMsg, which maps known codes
                        // to messages.
                        strErrorCode = jObject["errorCode"].ToString();
                        return 2;
                    }
                }
                else
                {
                    // An empty reply is treated as a network failure, and the HTTP status is
                    // stored so the popup can show it.
                    strStatusCode = web.getStatusCode();
                    return -1;
                }
            }
            catch (Exception e)
            {
                strStatusCode = web.getStatusCode();
                MessageBox.Show("Update Check error - " + e.Message);
                return -1;
            }

            // A result that is neither S nor F also reaches here and returns 1, leaving the
            // next-update fields as they were.
            return 1;
        }

        /// <summary>
        /// Get Request from update server about download
        /// </summary>
        /// <param name="updateId">Update id</param>
        /// <param name="filePath">Update file save path</param>
        /// <param name="bResult">Check from response(Success: true or false)</param>
        /// <returns>1 - Success / -1 - Network Error / 2 - Server Error</returns>
        int getRequestDownload(string updateId, string filePath, ref bool bResult)
        {
            // This method only ever sets bResult to true and never resets it, so callers must
            // start it at false. A result of 1 with bResult still false means the reply was JSON
            // without an F result.
            try
            {
                strErrorCode = string.Empty;
                JObject requestJSON = new JObject();
                requestJSON.Add("updateId", updateId);
                // A reply of exactly success is taken to mean the archive was saved at filePath;
                // any other non-empty reply is parsed as JSON.
                string result = web.getWebRequestDownload(strServerUrl + "/app/file.do", requestJSON.ToString(), filePath);

                if (string.IsNullOrWhiteSpace(result) == false)
                {
                    if (result.Equals("success"))
                    {
                        bResult = true;
                    }
                    else
                    {
                        // A non-success reply must be JSON with a result field; a result other
                        // than F leaves bResult unchanged and returns 1.
                        JObject jObject = JObject.Parse(result);

                        var jsoncmd = jObject["result"];
                        string strResult = jsoncmd.ToString();
                        if (strResult.Equals("F"))
                        {
                            strErrorCode = jObject["errorCode"].ToString();
                            return 2;
                        }
                    }
                }
                else
                {
                    // As in the check request, an empty reply means a network failure, and the
                    // stored status code is shown in the popup.
                    strStatusCode = web.getStatusCode();
                    return -1;
                }
            }
            catch (Exception e)
            {
                // Any exception, including a reply that is not valid JSON, is shown in a message
                // box and reported as a network failure.
                strStatusCode = web.getStatusCode();
                MessageBox.Show("Download error - " + e.Message);
                return -1;
            }

            return 1;
        }
        #endregion

        #region XML
        /// <summary>
        /// UpdateList.xml 파일 읽기
        /// </summary>
        /// <returns>읽기 결과</returns>
        bool ReadXML()
        {
            // The manifest sits at the top of the folder the archive was extracted into, so
            // strTargetPath must already point at that folder.
            string xmlFilePath = System.IO.Path.Combine(strTargetPath, "UpdateList.xml");

            // Cleared first so a failed read never leaves entries from the previous update in the
            // list.
            filelist.Clear();

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities that the
                // manifest references.
                xmldoc.XmlResolver = null;
                xmldoc.Load(xmlFilePath);

                // Only direct children of the root are read. Elements with other names are
                // ignored, and a later Version, Type or Count element overwrites an earlier one.
                foreach (XmlNode node in xmldoc.DocumentElement.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "Version":
                            fileVersion = node.InnerText;
                            break;
                        case "Type":
                            this.updateType = node.InnerText;
                            break;
                        // Sets the range of the progress bar, a UI control, which is why callers
                        // run ReadXML through Dispatcher.Invoke; a non-numeric count throws and
                        // the read fails.
                        case "Count":
                            TotalCount = int.Parse(node.InnerText);
                            progress.Maximum = TotalCount;
                            break;
                        case "File":
                            // Each File element needs Path, Name and Length children. A missing
                            // Path or Name throws a NullReferenceException, and a missing Length
                            // passes null to int.Parse, which throws, so the whole read returns
                            // false in each case.
                            var file = new UpdateFileInfo
                            {
                                Path = node["Path"].InnerText,
                                Name = node["Name"].InnerText,
                                Length = int.Parse(node["Length"]?.InnerText)
                            };

                            filelist.Add(file);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing manifest, is shown with its full exception text
                // and reported as false.
                MessageBox.Show(e.ToString());
                return false;
            }

            return true;
        }
        #endregion

        #region Web Request & XML
        /// <summary>
        /// Write UpdateInfo.xml file
        /// </summary>
        /// <param name="strData">Description data</param>
        private void WriteXml(string strData)
        {
            // This file holds the accumulated update descriptions. It must already exist with a
            // list element, since the method only edits it and never creates it.
            string strPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.1\\Update\\UpdateInfo.xml";

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(strPath);

                foreach (XmlNode node in xmldoc.DocumentElement.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "list":
                            // The document is saved after each list element is changed; with one
                            // list element this is a single save.
                            node.InnerText = strData;
                            xmldoc.Save(strPath);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Invoke is used because WriteXml can run on the worker thread in btnUpdate_Click;
                // on the UI thread the message box simply runs directly.
                this.Dispatcher.Invoke(delegate
                {
                    MessageBox.Show(e.Message);
                });
            }
        }

        /// <summary>
        /// Read xml file
        /// </summary>
        /// <returns>xml contents</returns>
        string ReadXml()
        {
            // Returns the text of the last list element under the root, or an empty string when
            // there is none. There is no catch here, so a missing or malformed file throws to the
            // caller.
            string sResult = "";

            string strPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.1\\Update\\UpdateInfo.xml";

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(strPath);

            foreach (XmlNode node in xmldoc.DocumentElement.ChildNodes)
            {
                switch (node.Name)
                {
                    case "list":
                        sResult = node.InnerText;
                        break;
                }
            }

            return sResult;
        }

        /// <summary>
        /// Keeps the newest description on top: with stored text A and new description B, the saved
        /// text becomes B, an empty line, then A. When nothing was stored yet, only B is written.
        /// </summary>
        void WriteUpdateList()
        {
            string sPrevText = ReadXml();
            StringBuilder updateList = new StringBuilder();

            if (string.IsNullOrWhiteSpace(sPrevText) == false)
            {
                updateList.AppendLine(nextDescription);
                updateList.AppendLine("");
                updateList.AppendLine(sPrevText);
            }
            else
            {
                updateList.AppendLine(nextDescription);
            }

            WriteXml(updateList.ToString());
        }
        #endregion

        #region Progress
        /// <summary>
        /// Update download
        /// </summary>
        void FindNextUpdate()
        {
            // The worker delegate captures iResult and bResult and reuses them across loop
            // iterations, so bResult may still be true from an earlier download or manifest read.
            int iResult = 0;
            bool isChecked = true;
            bool bResult = false;

            // Both buttons stay disabled while the loop runs; the three branches that clear
            // isChecked re-enable btnCancel.
            btnCancel.IsEnabled = false;
            btnUpdate.IsEnabled = false;

            var threadFunc = new ThreadStart(delegate ()
            {
                // Each pass handles one update. The loop ends when a branch clears isChecked, when
                // a manifest cannot be read, or when RestCount is no longer above zero.
                while (isChecked && RestCount > 0)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        textBlock5.Text = "다음 업데이트를 확인중 입니다.";
                    }));

                    // Asks for the update after the nextVersion and nextId from the previous
                    // response, so each pass moves one step along the chain; the response
                    // overwrites those fields for the download below.
                    iResult = getRequestUpdateCheck(appLicensekey, nextVersion, nextId);
                    if (iResult == 1)
                    {
                        if (RestCount > 0)
                        {
                            // Each version gets its own archive name and extraction folder under
                            // the temp folder: version X gives updatedata_X.zip and a folder named
                            // X.
                            strFilePath = System.IO.Path.Combine(strTempPath, "updatedata_" + nextVersion + ".zip");
                            strTargetPath = System.IO.Path.Combine(strTempPath, nextVersion);

                            if (string.IsNullOrWhiteSpace(nextRegDate) == false)
                            {
                                var strDate = nextRegDate;
                                // nextRegDate must be at least eight characters here, or Substring
                                // throws; its yyyyMMdd form is shown as yyyy-MM-dd.
                                strDate = strDate.Substring(0, 4) + "-" + strDate.Substring(4, 2) + "-" + strDate.Substring(6, 2);
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                {
                                    textBlock4.Text = nextVersion + " (" + strDate + ")";
                                }));
                            }
                            else
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                {
                                    textBlock4.Text = nextVersion;
                                }));
                            }

                            // Progress restarts at zero for each update; ReadXML later sets the
                            // maximum from the new manifest's count.
                            CurrentCount = 0;

                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                progress.Value = CurrentCount;
                                textBlock5.Text = "업데이트 다운로드중 입니다."; 
                            }));

                            iResult = getRequestDownload(nextId, strFilePath, ref bResult);
                            if (iResult == 1)
                            {
                                bExecuteUpdate = true;
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                {
                                    btnCancel.IsEnabled = false;
                                    btnUpdate.IsEnabled = false;
                                }));

                                // Without the success marker, nothing is extracted or applied in
                                // this pass and the loop goes on to check again.
                                if (bResult == true)
                                {
                                    ZipClass.ExtractZIPFile(strFilePath, strTargetPath);

                                    // ReadXML runs on the UI thread because it sets the progress
                                    // bar maximum; Invoke waits, so bResult holds its result on
                                    // the next line.
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                    {
                                        bResult = ReadXML();
                                    }));
                                    if (bResult == false)
                                    {
                                        break;
                                    }

                                    // The manifest's Type element selects the method: IMPROVE
                                    // reinstalls through the installer, ZIP extracts one inner
                                    // archive, and any other value copies each listed file.
                                    if (this.updateType == "IMPROVE")
                                    {
                                        // Every value under the application's registry key is
                                        // copied before the uninstall and reinstall, so
                                        // RestoreRegistry can write them back afterwards.
                                        Dictionary<string, object> registryBackup = new Dictionary<string, object>();
                                        string installerPath;

                                        using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.1"))
                                        {
                                            foreach (string valueName in key.GetValueNames())
                                            {
                                                registryBackup[valueName] = key.GetValue(valueName);
                                            }
                                        }

                                        // The installer and MSI package are looked up in the
                                        // folder above appPath and deleted after the install
                                        // finishes.
                                        string appParentPath = new DirectoryInfo(appPath).Parent.FullName;
                                        installerPath = System.IO.Path.Combine(appParentPath, "setup.exe");
                                        UpdateApplication(installerPath);
                                        RegistryClass.RestoreRegistry(registryBackup);
                                        System.IO.File.Delete(installerPath);
                                        System.IO.File.Delete(System.IO.Path.Combine(appParentPath, "i-Note PC v3.1.msi"));
                                    }
                                    else if(this.updateType == "ZIP") //zip으로 업데이트
                                    {
                                        UpdateFileInfo file = null;

                                        // If several entries contain .zip in their name, the last
                                        // one wins. Its Path names the folder under appPath to
                                        // extract into, and its Name the archive inside the
                                        // extraction folder.
                                        foreach (var f in this.filelist)
                                        {
                                            if (f.Name.Contains(".zip"))
                                            {
                                                file = f;
                                            }
                                        }

                                        if (file != null)
                                        {
                                            var appParent = CombineWithin(this.appPath, file.Path);
                                            var zipPath = CombineWithin(this.strTargetPath, file.Name);

                                            // The target is a folder under appPath, so the inner
                                            // archive's entries land among the installed files.
                                            ZipClass.ExtractZIPFile(zipPath, appParent);
                                        }
                                    }
                                    else
                                    {
                                        foreach (var file in this.filelist)
                                        {
                                            // Path is the destination relative to the app folder
                                            // and Name is the source relative to the extraction
                                            // folder; CombineWithin resolves both and throws if
                                            // either leads outside its folder.
                                            var targetPath = CombineWithin(this.appPath, file.Path);
                                            var sourcePath = CombineWithin(this.strTargetPath, file.Name);
                                            var parentPath = System.IO.Path.GetDirectoryName(targetPath);

                                            // There are three cases. A missing target has its
                                            // folder created first, an existing free target is
                                            // overwritten, and a target that fails the exclusive
                                            // open is moved aside to .old before the copy.
                                            if (this.ExistFile(targetPath) == true)
                                            {
                                                if (this.IsFileOpened(targetPath) == true)
                                                {
                                                    // Example: a locked a.dll becomes a.dll.old, or
                                                    // a.dll.<ticks>.old if a.dll.old already exists, so
                                                    // the Move does not run into the existing file.
                                                    // DeleteOldFiles clears these on a later start only
                                                    // when they sit in the Update folder.
                                                    var oldPath = targetPath + ".old";
                                                    if (System.IO.File.Exists(oldPath))
                                                    {
                                                        oldPath = targetPath + "." + DateTime.Now.Ticks.ToString() + ".old";
                                                    }
                                                    System.IO.File.Move(targetPath, oldPath);
                                                    System.IO.File.Copy(sourcePath, targetPath, true);
                                                }
                                                else
                                                {
                                                    System.IO.File.Copy(sourcePath, targetPath, true);
                                                }
                                            }
                                            else
                                            {
                                                MakeDirectory(parentPath);
                                                System.IO.File.Copy(sourcePath, targetPath, true);
                                            }

                                            // Counter and label change together on the UI thread;
                                            // the label shows a count such as 3/10 against the
                                            // manifest's Count.
                                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                            {
                                                CurrentCount++;
                                                progress.Value = CurrentCount;
                                                textBlock5.Text = "파일 복사중 입니다.(" + CurrentCount.ToString() + "/" + TotalCount.ToString() + ")";
                                            }));
                                            // Pauses 200 ms after each file, so a manifest of 10
                                            // files adds about two seconds.
                                            Thread.Sleep(200);
                                        }
                                    }

                                    // The registry version and date are written only after every
                                    // file has been applied, so a failure before this point leaves
                                    // the old version recorded.
                                    RegistryClass.WriteRegistry("201", nextVersion);
                                    RegistryClass.WriteRegistry("204", nextRegDate);

                                    // The next pass's check uses nextVersion, not appVersion;
                                    // these copies feed the label through ChangeVersion.
                                    appVersion = nextVersion;
                                    appVersionDate = nextRegDate;

                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                    {
                                        // ChangeVersion reformats the raw date just copied into
                                        // appVersionDate, and WriteUpdateList adds this update's
                                        // description to the top of the stored history.
                                        ChangeVersion();
                                        this.WriteUpdateList();
                                        textBlock5.Text = "업데이트가 완료되었습니다.";
                                    }));
                                }
                            }
                            else
                            {
                                // On a download failure the loop stops, the popup shows the error,
                                // and both buttons are re-enabled while btnUpdate stays hidden.
                                isChecked = false;
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                {
                                    CurrentCount = 0;
                                    progress.Value = CurrentCount;
                                    textBlock5.Text = "";
                                    DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                    btnCancel.IsEnabled = true;
                                    btnUpdate.IsEnabled = true;
                                    btnUpdate.Visibility = Visibility.Hidden;
                                }));
                            }
                        }
                        else
                        {
                            // The check succeeded but reported nothing left, so the loop stops and
                            // only btnCancel is offered.
                            isChecked = false;
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                CurrentCount = 0;
                                progress.Value = CurrentCount;
                                if (bExecuteUpdate == true)
                                {
                                    textBlock5.Text = "업데이트가 완료되었습니다.";
                                }
                                else
                                {
                                    textBlock5.Text = "업데이트가 완료되었습니다.";    
                                }
                                btnCancel.IsEnabled = true;
                                btnUpdate.IsEnabled = false;
                                btnUpdate.Visibility = Visibility.Hidden;
                                btnCancel.Visibility = Visibility.Visible;
                            }));
                        }
                    }
                    else
                    {
                        // The check itself failed with code -1 or 2, and the popup shows the
                        // matching message.
                        isChecked = false;
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            CurrentCount = 0;
                            progress.Value = CurrentCount;
                            textBlock5.Text = "";
                            DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                            btnCancel.IsEnabled = true;
                            btnUpdate.IsEnabled = false;
                            btnUpdate.Visibility = Visibility.Hidden;
                            btnCancel.Visibility = Visibility.Visible;
                        }));
                    }
                }
            });

            // A new Thread is a foreground thread by default, so the process stays alive until the
            // loop ends even if the window closes.
            var thread = new Thread(threadFunc);
            thread.Start();
        }

        /// <summary>
        /// Update check
        /// </summary>
        void btnUpdateCheck()
        {
            // The worker writes iResult, and the Dispatcher callbacks it starts read it; Invoke
            // waits, so the value is current when read.
            int iResult = 0;
            btnCancel.IsEnabled = false;

            var threadFunc = new ThreadStart(delegate ()
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    textBlock5.Text = "업데이트 확인중 입니다.";
                }));
                // The first check sends the installed version with a null id, asking for the first
                // update after what is installed.
                iResult = getRequestUpdateCheck(appLicensekey, appVersion, null);
                
                if (iResult == 1)
                {
                    // A RestCount of zero means no update is pending, so only btnCancel is
                    // offered.
                    if (RestCount == 0)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            textBlock5.Text = "업데이트가 완료되었습니다.";
                            btnCancel.IsEnabled = true;
                            btnUpdate.IsEnabled = false;
                            btnUpdate.Visibility = Visibility.Hidden;
                            btnCancel.Visibility = Visibility.Visible;
                        }));
                    }
                    else
                    {
                        // On the UI thread the paths and label are set, the buttons collapsed, and
                        // btnUpdate_Click called directly with null arguments, which starts the
                        // download without a click.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            strFilePath = System.IO.Path.Combine(strTempPath, "updatedata_" + nextVersion + ".zip");
                            strTargetPath = System.IO.Path.Combine(strTempPath, nextVersion);

                            if (string.IsNullOrWhiteSpace(nextRegDate) == false)
                            {
                                var strDate = nextRegDate;
                                strDate = strDate.Substring(0, 4) + "-" + strDate.Substring(4, 2) + "-" + strDate.Substring(6, 2);
                                textBlock4.Text = nextVersion + " (" + strDate + ")";
                            }
                            else
                            {
                                textBlock4.Text = nextVersion;
                            }

                            textBlock5.Text = "최신 버전의 업데이트가 있습니다.";
                            btnUpdate.Visibility = Visibility.Collapsed;
                            btnCancel.Visibility = Visibility.Collapsed;
                            btnUpdate.IsEnabled = false;
                            btnCancel.IsEnabled = false;
                            btnUpdate_Click(null, null);
                        }));
                    }
                }
                else
                {
                    // On any check failure, network or server, the popup is shown and only
                    // btnCancel is left.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        textBlock5.Text = "";
                        DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                        btnCancel.IsEnabled = true;
                        btnUpdate.IsEnabled = false;
                        btnUpdate.Visibility = Visibility.Hidden;
                        btnCancel.Visibility = Visibility.Visible;
                    }));
                }
            });

            var thread = new Thread(threadFunc);
            thread.Start();
        }

        /// <summary>
        /// Update start
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">
        /// Undefined parameter
        /// </param>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Relies on btnUpdateCheck having set nextId, strFilePath and strTargetPath before
            // this runs.
            int iResult = 0;
            bool bResult = false;

            btnCancel.IsEnabled = false;
            btnUpdate.IsEnabled = false;

            var threadFunc = new ThreadStart(delegate ()
            {
                CurrentCount = 0;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    progress.Value = CurrentCount;
                    textBlock5.Text = "업데이트 다운로드중 입니다.";
                }));
                // bResult starts false here, so only a success reply from the download sets it.
                iResult = getRequestDownload(nextId, strFilePath, ref bResult);
                if (iResult == 1)
                {
                    if (bResult == true)
                    {
                        #region Create Folder
                        // Extracts the downloaded archive into the per-version folder, where
                        // ReadXML reads UpdateList.xml next.
                        ZipClass.ExtractZIPFile(strFilePath, strTargetPath);
                        #endregion

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                        {
                            bResult = ReadXML();
                        }));

                        try
                        {
                            // A failed manifest read becomes an exception so it takes the same
                            // catch path as an error while applying.
                            if (bResult == false)
                            {
                                throw new IOException("UpdateList.xml could not be read.");
                            }

                            if (this.updateType == "IMPROVE")
                            {
                                Dictionary<string, object> registryBackup = new Dictionary<string, object>();
                                string installerPath;

                                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.1"))
                                {
                                    foreach (string valueName in key.GetValueNames())
                                    {
                                        registryBackup[valueName] = key.GetValue(valueName);
                                    }
                                }

                                string appParentPath = new DirectoryInfo(appPath).Parent.FullName;
                                installerPath = System.IO.Path.Combine(appParentPath, "setup.exe");
                                UpdateApplication(installerPath);
                                RegistryClass.RestoreRegistry(registryBackup);
                                System.IO.File.Delete(installerPath);
                                System.IO.File.Delete(System.IO.Path.Combine(appParentPath, "i-Note PC v3.1.msi"));
                            }
                            else if (this.updateType == "ZIP") //zip으로 업데이트
                            {
                                UpdateFileInfo file = null;

                                foreach (var f in this.filelist)
                                {
                                    if (f.Name.Contains(".zip"))
                                    {
                                        file = f;
                                    }
                                }

                                if (file != null)
                                {
                                    var appParent = CombineWithin(this.appPath, file.Path);
                                    var zipPath = CombineWithin(this.strTargetPath, file.Name);

                                    ZipClass.ExtractZIPFile(zipPath, appParent);
                                }
                            }
                            else
                            {
                                foreach (var file in this.filelist)
                                {
                                    var targetPath = CombineWithin(this.appPath, file.Path);
                                    var sourcePath = CombineWithin(this.strTargetPath, file.Name);
                                    var parentPath = System.IO.Path.GetDirectoryName(targetPath);

                                    if (this.ExistFile(targetPath) == true)
                                    {
                                        if (this.IsFileOpened(targetPath) == true)
                                        {
                                            var oldPath = targetPath + ".old";
                                            if (System.IO.File.Exists(oldPath))
                                            {
                                                oldPath = targetPath + "." + DateTime.Now.Ticks.ToString() + ".old";
                                            }
                                            System.IO.File.Move(targetPath, oldPath);
                                            System.IO.File.Copy(sourcePath, targetPath, true);
                                        }
                                        else
                                        {
                                            System.IO.File.Copy(sourcePath, targetPath, true);
                                        }
                                    }
                                    else
                                    {
                                        MakeDirectory(parentPath);
                                        System.IO.File.Copy(sourcePath, targetPath, true);
                                    }

                                    // Advanced on the worker thread; the Invoke below waits, so
                                    // the bar and label show this count.
                                    CurrentCount++;
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                    {
                                        progress.Value = CurrentCount;
                                        textBlock5.Text = "파일 복사중 입니다.(" + CurrentCount.ToString() + "/" + TotalCount.ToString() + ")";
                                    }));
                                    Thread.Sleep(200);
                                }
                            }
                            // After the apply, an application-data folder under the older
                            // version's name is moved to the current version's name if it exists.
                            // If the destination already exists, Directory.Move throws and the
                            // catch below handles it.
                            string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                            string aSourcePath = localAppDataPath + "\\JALDEVIA-i\\i-Note PC v3.0";
                            string bTargetPath = localAppDataPath + "\\JALDEVIA-i\\i-Note PC v3.1";

                            // 폴더가 존재하는지 확인
                            if (Directory.Exists(aSourcePath))
                            {
                                Directory.Move(aSourcePath, bTargetPath);
                            }


                            // Replaces every occurrence of the older version segment in appPath
                            // and stores the new path, so later copies and the next start use the
                            // renamed folder.
                            if (appPath.Contains("v3.0"))
                            {
                                appPath = appPath.Replace("v3.0", "v3.1");
                                RegistryClass.WriteRegistry("300", appPath);
                            }


                            // The new version and raw date are recorded only after the apply and
                            // folder steps succeed.
                            RegistryClass.WriteRegistry("201", nextVersion);
                            RegistryClass.WriteRegistry("204", nextRegDate);

                            appVersion = nextVersion;
                            appVersionDate = nextRegDate;
                            // Runs on the worker thread, which is why WriteXml reports its errors
                            // through the Dispatcher.
                            WriteUpdateList();

                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                // ChangeVersion refreshes the label with the reformatted date.
                                // FindNextUpdate then starts its own worker for any further
                                // updates, looping while RestCount stays above zero.
                                ChangeVersion();
                                textBlock5.Text = "업데이트가 완료되었습니다.";
                                btnCancel.IsEnabled = true;
                                btnUpdate.IsEnabled = true;
                                FindNextUpdate();

                            }));
                        }
                        catch (Exception ex)
                        {
                            // The registry is rolled back only for ZIP and IMPROVE updates; a
                            // file-copy update only shows the message.
                            if (this.updateType == "ZIP" || this.updateType == "IMPROVE")
                            {
                                RegistryClass.RollbackRegistry();
                            }

                            MessageBox.Show("압축해제 중 오류 : " + ex.Message);
                        }
                    }
                }
                else
                {
                    // On a download failure the popup shows the error, and btnUpdate is shown
                    // again so the user can retry with the same nextId.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                        textBlock5.Text = "";
                        btnCancel.IsEnabled = true;
                        btnUpdate.IsEnabled = true;
                        btnUpdate.Visibility = Visibility.Visible;
                    }));
                }
            });

            // Every control change inside the delegate goes through the Dispatcher, as in the
            // check.
            var thread = new Thread(threadFunc);
            thread.Start();
        }

        /// <summary>
        /// Update cancel
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Undefined parameter</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises OnClosed, which closes the popup and deletes the temp folder.
            this.Close();
        }

        /// <summary>
        /// Event when window closed
        /// </summary>
        /// <param name="e">Undefined parameter</param>
        protected override void OnClosed(EventArgs e)
        {
            if (msgWindow != null)
                msgWindow.Close();

            // Removes downloaded archives and extracted folders; a delete failure only shows a
            // message box, so closing still completes.
            DeleteDirectory(strTempPath);

            base.OnClosed(e);
        }
        #endregion

        #region Message
        /// <summary>
        /// Draw popup message correspon to error code
        /// </summary>
        /// <param name="code">Error code</param>
        /// <param name="status">Error status</param>
        /// <param name="msgType">Message type(-1: network, 0: server)</param>
        private void DrawPopupMsg(string code, string status, int msgType = 0)
        {
            // -1 is the network case and shows the HTTP status. Any other value is looked up by
            // server error code, and unknown codes are shown as 999.
            if (msgType == -1)
            {
                msgWindow.SetMessage("서버 오류가 발생하였습니다. [" + status + "]", "관리자에게 문의하세요", "", 0);
            }
            else
            {
                if (code.Equals("000"))
                {
                    msgWindow.SetMessage("[000] 알수 없는 오류가 발생하였습니다.", "관리자를 통한 서버 로그 확인이 필요합니다.", "", 0);
                }
                else if (code.Equals("001"))
                {
                    msgWindow.SetMessage("[001] 현재 버전을 찾을 수 없습니다.", "버전 확인 후 관리자에게 문의하세요.", "", 0);
                }
                else if (code.Equals("002"))
                {
                    msgWindow.SetMessage("[002] 업데이트 파일을 찾을 수 없습니다.", "버전 확인 후 관리자에게 문의하세요.", "", 0);
                }
                else if (code.Equals("003"))
                {
                    msgWindow.SetMessage("[003] 해당 업데이트를 찾을 수 없습니다.", "버전 확인 후 관리자에게 문의하세요.", "", 0);
                }
                else
                {
                    msgWindow.SetMessage("[999] 일반 에러.", "관리자를 통한 서버 로그 확인이 필요합니다.", "", 0);
                }
            }

            // The popup is modal, so the calling Dispatcher callback, and any worker waiting on it
            // through Invoke, pause until it is dismissed.
            msgWindow.ShowDialog();
        }
        #endregion
        
        /// <summary>
        /// 기존 것을 모두 삭제 후 MSI 업데이트 진행 - 덮어쓰기로 설치
        /// </summary>
        /// <param name="newInstallerPath">Installer path</param>
        public void UpdateApplication(string newInstallerPath)
        {
            // Uninstalls first and installs second. A failure in either step is rethrown as a
            // plain Exception that carries only the message text.
            try
            {
                // 기존의 MSI 제거 명령어
                string uninstallCommand = "msiexec /x {DBE61B7A-D53E-48D5-AA53-5068E83C1DD5} /passive";

                // 기존 응용 프로그램 제거
                RunCommand(uninstallCommand);
                // 새로운 응용 프로그램 설치
                RunInstaller(newInstallerPath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Runs a command line through cmd /c with no window and waits for it. A non-zero exit code
        /// from the command becomes an exception with that code.
        /// </summary>
        private void RunCommand(string command) // SelfUpdate 시 활용
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = "/c " + command,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            process.Start();
            process.WaitForExit();

            if (process.ExitCode != 0)
            {
                throw new Exception($"Command failed with exit code {process.ExitCode}");
            }
        }

        /// <summary>
        /// The installer runs through the shell because the runas verb, which asks for
        /// administrator rights, takes effect only when UseShellExecute is true. If the user
        /// declines the elevation prompt, Start throws and the error reaches the caller; the
        /// installer's exit code is not checked.
        /// </summary>
        private void RunInstaller(string installerPath) // SelfUpdate 시 활용
        {
            if (!File.Exists(installerPath))
            {
                throw new FileNotFoundException("Installer file not found at the specified path.");
            }

            var installerProcess = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = installerPath,
                    Arguments = "/passive",
                    UseShellExecute = true,
                    Verb = "runas" // 관리자 권한으로 실행
                }
            };

            installerProcess.Start();
            installerProcess.WaitForExit();
        }

    }

    /// <summary>
    /// Holds one File entry from UpdateList.xml: Path is the destination relative to the app
    /// folder, Name the file or inner archive relative to the extraction folder, and Length the
    /// parsed Length value.
    /// </summary>
    public class UpdateFileInfo
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public int Length { get; set; }

    }
}
