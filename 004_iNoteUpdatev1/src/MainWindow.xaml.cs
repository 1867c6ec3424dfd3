/*
 * Checks an update server for newer releases of an installed application and applies each one by
 * downloading a zip, extracting it, copying the files its UpdateList.xml names into the install
 * folder and recording the new version in the registry. The constructor reads the install path,
 * licence key and current version from the registry, empties a temp working folder and starts a
 * first check on a worker thread. The update button then applies the offered update, and
 * FindNextUpdate keeps checking and applying the server's next ones while it reports more
 * remaining. All network and file work runs on worker threads, and every control change goes
 * through Dispatcher.Invoke. The next* fields, strFilePath, strTargetPath and filelist carry state
 * from a check to the apply step, so a check has to succeed before anything is applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using System.Windows.Threading;

namespace iNoteUpdate_v1
{
    // 파일 정보
    public class UpdateFileInfo
    {
        /// <summary>
        /// Location of the file relative to the install folder (appPath); combined with it to give
        /// the destination the new copy is written to.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Name of the file inside the extracted update folder, used as the copy source.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Size read from the list's Length element; it is only summed into TotalLength and plays
        /// no part in copying.
        /// </summary>
        public int Length { get; set; }

        public UpdateFileInfo() { }
    }

    public partial class MainWindow : Window
    {
        // 웹 사용 클래스
        HttpClass web;
        // 에러 메시지창 클래스
        PopupMsgWindow msgWindow;
        // 업데이트 서버 URL
        string strServerUrl;
        // 사용중인 앱 버전
        string appVersion;
        // 사용중인 앱 버전 일자
        string appVersionDate;
        // 라이센스 키
        string appLicensekey;
        // 사용중인 앱 경로
        string appPath;
        // Update Data가 다운로드되어 있는 경로
        string strUpdatePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.0\\Update";
        /// <summary>
        /// Working folder for downloaded zips and their extracted contents; Initialize empties and
        /// recreates it and OnClosed deletes it, so nothing in it outlives a run.
        /// </summary>
        string strTempPath = Path.GetTempPath() + "\\JALDEVIA-i\\i-Note PC v3.0\\ResearchNoteUpdate";
        // API - 업데이트 체크
        string strErrorCode;
        /// <summary>
        /// HTTP status taken from the web helper only when a request returns an empty body or
        /// throws; DrawPopupMsg shows it for result -1.
        /// </summary>
        string strStatusCode;
        /// <summary>
        /// Version element of the most recently parsed UpdateList.xml.
        /// </summary>
        string fileVersion;

        // 업데이트 정보
        string nextVersion;
        /// <summary>
        /// Identifier of the update the server offered; sent to file.do to download it, and back to
        /// update.do to ask what follows it.
        /// </summary>
        string nextId;
        /// <summary>
        /// Raw remaining-update count from the server; it is parsed into RestCount, which drives
        /// the checks and the loop.
        /// </summary>
        string restCount;
        string nextRegDate;
        string nextDescription;

        string finalVersion;
        string finalRegDate;

        // 프로세스바, 파일 갯수, 사이즈 관련
        int CurrentCount;
        /// <summary>
        /// Number of files declared by the list's Count element; it is also the progress bar's
        /// Maximum, so CurrentCount/TotalCount is the copy progress.
        /// </summary>
        int TotalCount;
        /// <summary>
        /// How many updates the server still reports past the version it was asked about; 0 means
        /// up to date and ends FindNextUpdate's loop.
        /// </summary>
        int RestCount;
        /// <summary>
        /// Sum of all listed file lengths; nothing resets it, so it keeps adding across every list
        /// read in one session.
        /// </summary>
        int TotalLength;

        // 파일 정보 리스트
        List<UpdateFileInfo> filelist;
        // 파일 다운로드 경로
        string strFilePath;
        // 압축 해제 경로
        string strTargetPath;

        // 업데이트 수행 여부
        bool bExecuteUpdate;

        /// <summary>
        /// Initialize touches no controls, so it can run before InitializeComponent, while
        /// textBlock3 can only be set once the XAML has created it.
        /// </summary>
        public MainWindow()
        {
            // 초기화
            Initialize();
            InitializeComponent();
            textBlock3.Text = appVersion + " (" + appVersionDate + ")";
            // Leftover .old files from earlier replacements are removed from the top level of the
            // install's Update folder before any new update starts.
            DeleteOldFiles(appPath + "\\Update");
            // Starts the server check on a worker thread so the window appears without waiting for
            // the network.
            btnUpdateCheck();
        }

        /// <summary>
        /// Called once the native window handle exists, which is when the icon removal runs.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // 윈도우 아이콘 제거
            IconHelper.RemoveIcon(this);
        }
        
        // 초기화
        public void Initialize()
        {
            web = new HttpClass();
            msgWindow = new PopupMsgWindow();
            filelist = new List<UpdateFileInfo>();
            // Registry values are read by key: appPath is the folder updated files are copied
            // into, and keys 201 and 204 hold the version and date that the apply steps later
            // overwrite.
            appPath = RegistryClass.ReadRegistry("300");
            appLicensekey = RegistryClass.ReadRegistry("301");
            appVersion = RegistryClass.ReadRegistry("201");
            appVersionDate = RegistryClass.ReadRegistry("204");
            // Characters 0–3, 4–5 and 6–7 of the stored eight-digit date become year-month-day
            // joined by dashes; a value shorter than eight characters makes Substring throw.
            appVersionDate = appVersionDate.Substring(0, 4) + "-" + appVersionDate.Substring(4, 2) + "-" + appVersionDate.Substring(6, 2);
            SetUpdateServerURL();
            // The temp folder is emptied first so zips or extracted files from an earlier run
            // cannot mix with this run's.
            DeleteDirectory(strTempPath);
            MakeDirectory(strTempPath);
        }

        // UI - 버전정보 변경
        void ChangeVersion()
        {
            // After an update, appVersionDate holds the undashed registry form again because it is
            // set from nextRegDate, so it is split here before display; this must only be called
            // on that undashed form.
            appVersionDate = appVersionDate.Substring(0, 4) + "-" + appVersionDate.Substring(4, 2) + "-" + appVersionDate.Substring(6, 2);
            textBlock3.Text = appVersion + " (" + appVersionDate + ")";
        }

        // File - 파일 유무 체크
        bool ExistFile(string strFileName)
        {
            // FileInfo.Exists is false for a directory and for a path that cannot be accessed, so
            // both count as absent here.
            if (!new FileInfo(strFileName).Exists) return false;
            else return true;
        }

        // FIle - 파일 사용중 여부 체크
        bool IsFileOpened(string strFileName)
        {
            try
            {
                // Opening with the default read/write access and no sharing throws IOException
                // when another process holds the file, which is read as in use; the handle is
                // released at once.
                using (File.Open(strFileName, FileMode.Open)) { }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        // Directory - 파일 디렉토리 생성
        void MakeDirectory(string strPath)
        {
            DirectoryInfo di = new DirectoryInfo(strPath);
            if (!di.Exists) di.Create();
        }

        // Directory - 폴더 삭제
        void DeleteDirectory(string srcPath)
        {
            DirectoryInfo di = new DirectoryInfo(srcPath);
            if (di.Exists == true)
            {
                // Directory를 삭제하기 전 Directory 내의 파일 속성을 모두 Normal로 변경
                foreach (FileInfo file in di.GetFiles("*.*", SearchOption.AllDirectories))
                {
                    // Read-only or hidden attributes would make the recursive delete fail, so
                    // every file in the tree is set to Normal first.
                    file.Attributes = FileAttributes.Normal;
                }

                // A failed delete is only reported in a message box; the caller carries on, and
                // Initialize then reuses whatever folder is left.
                try { Directory.Delete(srcPath, true); }
                catch (Exception e) { MessageBox.Show("Directory delete failed msg ====> " + e.ToString()); }
            }
        }

        // Directory - ~.old 파일 삭제.
        void DeleteOldFiles(string srcPath)
        {
            DirectoryInfo di = new DirectoryInfo(srcPath);
            if (di.Exists == true)
            {
                // Only the folder's top level is searched, and the pattern also matches the
                // tick-stamped .old names that the copy loops create.
                FileInfo[] files = di.GetFiles("*.old");
                foreach(FileInfo file in files)
                {
                    if(file.Exists == true)
                    {
                        file.Delete();
                    }
                }
            }
        }

        // 업데이트 서버 URL 설정
        public void SetUpdateServerURL()
        {
            strServerUrl = "http://" + Properties.Settings.Default.ServerIP + ":" + Properties.Settings.Default.ServerPort;
        }
        
        // 서버 요청 [update]
        int getRequestUpdateCheck(string key, string version, string id)
        {
            // Posts the licence key, version and update id as JSON to update.do. Returns 1 on
            // success, 2 when the server answers result F (its errorCode kept in strErrorCode),
            // and -1 when the body is empty or anything throws (status kept in strStatusCode). A
            // result other than S or F also returns 1 while leaving the next* fields as they were.
            try
            {
                JObject output = new JObject();
                output.Add("licenseKey", key);
                output.Add("version", version);
                output.Add("updateId", id);
                // Cleared before every request so a code from an earlier failure is not shown for
                // this one; this also keeps the value non-null for DrawPopupMsg.
                strErrorCode = string.Empty;

                string strResult = web.getWebRequestJSON(strServerUrl + "/app/update.do", output.ToString(), true);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jsonOutput = JObject.Parse(strResult);
                    // A body without a result member makes the indexer return null, and the
                    // ToString call then throws into the catch, giving -1.
                    string msg = jsonOutput["result"].ToString();

                    if (msg.Equals("S"))
                    {
                        // 성공
                        nextVersion = jsonOutput["nextVersion"].ToString();
                        nextId = jsonOutput["nextId"].ToString();
                        restCount = jsonOutput["restCount"].ToString();
                        nextRegDate = jsonOutput["nextRegDate"].ToString();
                        // A restCount that is not an integer throws here, which the catch turns
                        // into -1.
                        RestCount = Int32.Parse(restCount);
                        nextDescription = jsonOutput["nextDescription"].ToString();
                        finalVersion = jsonOutput["finalVersion"].ToString();
                        finalRegDate = jsonOutput["finalRegDate"].ToString();
                    }
                    else if(msg.Equals("F"))
                    {
                        // 실패
                        strErrorCode = jsonOutput["errorCode"].ToString();
                        return 2;
                    }
                }
                else
                {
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
            return 1;
        }

        // 서버 요청 [file]
        int getRequestDownload(string updateId, string filePath, ref bool bResult)
        {
            // The helper writes the download to filePath and returns the text success; any other
            // non-empty body is parsed as the server's JSON answer. bResult is set only on success
            // and otherwise stays as the caller passed it, so 1 with bResult false means a JSON
            // body whose result was not F.
            try
            {
                strErrorCode = string.Empty;

                JObject output = new JObject();
                output.Add("updateId", updateId);
                
                string strResult = web.getWebRequestDownload(strServerUrl + "/app/file.do", output.ToString(), filePath);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    if(strResult.Equals("success"))
                    {
                        bResult = true;
                    }
                    else
                    {
                        JObject jsonOutput = JObject.Parse(strResult);
                        string msg = jsonOutput["result"].ToString();
                        if (msg.Equals("F"))
                        {
                            strErrorCode = jsonOutput["errorCode"].ToString();
                            return 2;
                        }
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    return -1;
                }
            }
            catch (Exception e)
            {
                strStatusCode = web.getStatusCode();
                MessageBox.Show("Download error - " + e.Message);
                return -1;
            }
            return 1;
        }

        // 업데이트 목록 XML 파싱
        bool ReadXML()
        {
            // Reads UpdateList.xml from the root of the extracted update: its root's children are
            // Version, Count and any number of File entries, each with Path, Name and Length, and
            // other names are ignored. Because Count sets progress.Maximum, callers run this
            // through the Dispatcher.
            string xmlPath = System.IO.Path.Combine(strTargetPath, "UpdateList.xml" );
            // Cleared so files from a previously applied update are not copied again.
            this.filelist.Clear();

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the document are not
                // fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(xmlPath);

                foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes)
                {
                    string name = node.Name;
                    switch(name)
                    {
                        case "Version":
                            // Update file version
                            fileVersion = node.InnerText;
                            break;
                        case "Count":
                            TotalCount = Int32.Parse(node.InnerText);
                            progress.Maximum = TotalCount;
                            break;
                        case "File":
                            UpdateFileInfo ufi = new UpdateFileInfo();
                            ufi.Path = node["Path"].InnerText;
                            ufi.Name = node["Name"].InnerText;
                            ufi.Length = Int32.Parse(node["Length"].InnerText);
                            TotalLength += ufi.Length;
                            this.filelist.Add(ufi);
                            break;
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                // Only an IOException, such as a missing UpdateList.xml, returns false; malformed
                // XML, a missing Path, Name or Length child, or a non-numeric number throws to the
                // caller.
                MessageBox.Show(e.ToString());
                return false;
            }
            return true;
        }

        // XML 파일 기록
        void WriteXml(string strData)
        {
            // Replaces the text of each direct child of the root named list in UpdateInfo.xml, in
            // the same folder as strUpdatePath, and saves after each replacement; any failure,
            // including a missing file, is only shown in a message box.
            string xmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.0\\Update\\UpdateInfo.xml";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlPath);

                foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
                {
                    string strname = node.Name;
                    if (strname == "list")
                    {
                        node.InnerText = strData;
                        xmlDoc.Save(xmlPath);
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        // XML 파일 읽기
        string ReadXml()
        {
            // Returns the text of the last list child of the root, or an empty string when there
            // is none; unlike WriteXml, a missing or malformed file throws to the caller.
            string xmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.0\\Update\\UpdateInfo.xml";
            string data = "";
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlPath);

            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                string strname = node.Name;
                if (strname == "list")
                {
                    data = node.InnerText;
                }
            }
            return data;
        }


        // 업데이트 목록 XML 파일 갱신
        void WriteUpdateList()
        {
            // Keeps the history newest first: with stored text A and description B the saved text
            // is B, a blank line, then A, each ended by Environment.NewLine; with nothing stored
            // it is just B.
            string prevData = ReadXml();
            StringBuilder sb = new StringBuilder();
            if(!string.IsNullOrWhiteSpace(prevData))
            {
                sb.AppendLine(nextDescription);
                sb.AppendLine("");
                sb.AppendLine(prevData);
            }
            else
            {
                sb.AppendLine(nextDescription);
            }
            WriteXml(sb.ToString());
        }

        // 남은 업데이트를 차례로 확인 및 적용
        void FindNextUpdate()
        {
            // Runs after one update has been applied and keeps applying the server's next ones on
            // a worker thread. Each pass asks update.do what follows the installed
            // nextVersion/nextId, then downloads, extracts, copies and records that version the
            // same way btnUpdate_Click does. The loop stops when RestCount reaches 0, when a
            // request fails (isChecked false) or when the list cannot be read.
            int iResult = 0;
            bool isChecked = true;
            bool bResult = false;
            // Both buttons are disabled before the thread starts so neither can be pressed while
            // the chain of updates runs.
            btnCancel.IsEnabled = false;
            btnUpdate.IsEnabled = false;
            Thread th = new Thread(() => {
                // RestCount starts as the value from the check that led here, and each successful
                // check in the loop overwrites it with what the server now reports.
                while(isChecked && RestCount > 0)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        textBlock5.Text = "다음 업데이트를 확인중 입니다.";
                    }));
                    // 업데이트 조회
                    iResult = getRequestUpdateCheck(appLicensekey, nextVersion, nextId);
                    if (iResult == 1)
                    {
                        if (RestCount > 0)
                        {
                            // Paths are per version: for nextVersion X the zip is updatedata_X.zip
                            // and it is extracted into a folder named X, both inside strTempPath.
                            strFilePath = Path.Combine(strTempPath, "updatedata_" + nextVersion + ".zip");
                            strTargetPath = Path.Combine(strTempPath, nextVersion);
                            
                            if (!string.IsNullOrWhiteSpace(nextRegDate))
                            {
                                string strDate = nextRegDate;
                                strDate = strDate.Substring(0, 4) + "-" + strDate.Substring(4, 2) + "-" + strDate.Substring(6, 2);
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    textBlock4.Text = nextVersion + " (" + strDate + ")";
                                }));
                            }
                            else
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    textBlock4.Text = nextVersion;
                                }));
                            }

                            CurrentCount = 0;
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                progress.Value = CurrentCount;
                                textBlock5.Text = "업데이트 다운로드중 입니다.";
                            }));


                            // 서버 다운로드
                            iResult = getRequestDownload(nextId, strFilePath, ref bResult);
                            if (iResult == 1)
                            {
                                // 압축을 풀때 다운그레이드 시작.
                                bExecuteUpdate = true;
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    btnCancel.IsEnabled = false;
                                    btnUpdate.IsEnabled = false;
                                }));

                                // When 1 came back without a success body, nothing is applied and
                                // the loop asks the server again about the same version.
                                if (bResult)
                                {
                                    // ZIP 파일 압축 풀기
                                    ZipClass.ExtractZIPFile(strFilePath, strTargetPath);
                                    // ReadXML sets progress.Maximum, so it runs on the UI thread;
                                    // Invoke blocks until it returns, so bResult is ready on the
                                    // next line.
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                    {
                                        bResult = ReadXML();
                                    }));
                                    if (!bResult)
                                    {
                                        // Leaves the loop without touching the buttons or labels;
                                        // the registry still holds the previous version.
                                        break;
                                    }
                                    foreach (UpdateFileInfo ufi in filelist)
                                    {
                                        // ufi.Path locates the installed file relative to appPath,
                                        // and ufi.Name locates the new copy in the extracted
                                        // folder.
                                        string strSrcPath = System.IO.Path.Combine(appPath, ufi.Path);
                                        string strTargetPath1 = System.IO.Path.Combine(strTargetPath, ufi.Name);
                                        string strSrcDirName = Path.GetDirectoryName(strSrcPath);

                                        // 현재 윈도우 폴더에 업데이트 파일 복사
                                        if (ExistFile(strSrcPath))
                                        {
                                            // When the installed file is held open, it is renamed
                                            // with a .old suffix and the new copy is written under
                                            // the original name; otherwise it is simply
                                            // overwritten.
                                            if (IsFileOpened(strSrcPath))
                                            {
                                                // 파일이 존재하고 사용중인 경우...
                                                // 기존 구버전 파일을 이름바꾸기 후.... 복사..
                                                string oldFilePath = strSrcPath + ".old";
                                                // File.Move throws if the destination exists, so
                                                // when a .old copy is already there the current tick
                                                // count is inserted, turning name.dll into
                                                // name.dll.<ticks>.old.
                                                if (ExistFile(oldFilePath)) oldFilePath = strSrcPath + "." + DateTime.Now.Ticks.ToString() + ".old";
                                                File.Move(strSrcPath, oldFilePath);
                                                File.Copy(strTargetPath1, strSrcPath, true);
                                            }
                                            else
                                            {
                                                File.Copy(strTargetPath1, strSrcPath, true);
                                            }
                                        }
                                        else
                                        {
                                            // 파일이 없는 경우
                                            MakeDirectory(strSrcDirName);
                                            // New files may sit in subfolders the install does not
                                            // have yet, so the destination folder is created
                                            // first.
                                            File.Copy(strTargetPath1, strSrcPath, true);
                                        }
                                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                        {
                                            // The counter is advanced inside Invoke, so the
                                            // progress bar and the label read the same value.
                                            CurrentCount++;
                                            progress.Value = CurrentCount;
                                            textBlock5.Text = "파일 복사중 입니다." + "(" + CurrentCount + "/" + TotalCount + ")";
                                        }));
                                        // Each file adds 200 ms, so a 50-file update spends at
                                        // least 10 seconds here.
                                        System.Threading.Thread.Sleep(200); //동기화
                                    }
                                    // The registry is written only after every file is copied, so
                                    // an exception while copying leaves the previous version
                                    // recorded.
                                    RegistryClass.WriteRegistry("201", nextVersion);
                                    RegistryClass.WriteRegistry("204", nextRegDate);
                                    appVersion = nextVersion;
                                    appVersionDate = nextRegDate;

                                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                    {
                                        // ChangeVersion reformats the raw nextRegDate now held in
                                        // appVersionDate, and WriteUpdateList adds nextDescription
                                        // to the front of the stored history.
                                        ChangeVersion();
                                        WriteUpdateList();
                                        textBlock5.Text = "업데이트가 완료되었습니다.";
                                    }));
                                }
                            }
                            else
                            {
                                // A failed download ends the chain and shows the error; both
                                // buttons are enabled again, but the update button is hidden.
                                isChecked = false;
                                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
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
                            // The server reports no further updates, so progress is reset and only
                            // the close button is left usable.
                            isChecked = false;
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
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
                        // A failed check ends the chain; the error is shown and only the close
                        // button is left usable.
                        isChecked = false;
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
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
            th.Start();
        }

        // Button - 업데이트 체크
        void btnUpdateCheck()
        {
            // Runs the first check from the installed appVersion with no update id on a worker
            // thread. With RestCount 0 the window reports the application as current; otherwise it
            // shows the offered version and prepares strFilePath and strTargetPath, which
            // btnUpdate_Click later uses unchanged. Failures go to DrawPopupMsg and leave only the
            // close button usable.
            int iResult = 0;
            btnCancel.IsEnabled = false;
            Thread th = new Thread(delegate ()
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    textBlock5.Text = "업데이트 확인중 입니다.";
                }));
                // 업데이트 조회
                iResult = getRequestUpdateCheck(appLicensekey, appVersion, null);
                if (iResult == 1)
                {
                    if(RestCount == 0)
                    {
                        // 최신 버전
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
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
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // These paths are set on the UI thread before the update button is
                            // enabled, so they are in place by the time it can be clicked.
                            strFilePath = Path.Combine(strTempPath, "updatedata_" + nextVersion + ".zip");
                            strTargetPath = Path.Combine(strTempPath, nextVersion);
                            if (!string.IsNullOrWhiteSpace(nextRegDate))
                            {
                                string strDate = nextRegDate;
                                // Same eight-digit-to-dashed conversion as in Initialize; the
                                // server's date needs at least eight characters.
                                strDate = strDate.Substring(0, 4) + "-" + strDate.Substring(4, 2) + "-" + strDate.Substring(6, 2);
                                textBlock4.Text = nextVersion + " (" + strDate + ")";
                            }
                            else
                            {
                                textBlock4.Text = nextVersion; 
                            }
                            
                            btnUpdate.Visibility = Visibility.Visible;
                            textBlock5.Text = "최신 버전의 업데이트가 있습니다.";
                            btnUpdate.IsEnabled = true;
                            btnCancel.IsEnabled = true;
                        }));
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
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
            th.Start();
        }
        void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Applies the update offered by the last check: it downloads nextId to strFilePath,
            // extracts it to strTargetPath, copies every listed file into appPath and records
            // nextVersion and nextRegDate in the registry, then hands over to FindNextUpdate for
            // any later updates. It relies on fields set by btnUpdateCheck, so it can only work
            // after a check that found an update.
            int iResult = 0;
            bool bResult = false;
            btnCancel.IsEnabled = false;
            btnUpdate.IsEnabled = false;
            Thread th = new Thread(delegate ()
            {
                // The copy counter is reset so the progress bar starts from zero for this update.
                CurrentCount = 0;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    progress.Value = CurrentCount;
                    textBlock5.Text = "업데이트 다운로드중 입니다.";
                }));
                // 서버 다운로드
                iResult = getRequestDownload(nextId, strFilePath, ref bResult);
                if (iResult == 1)
                {
                    // When 1 came back without a success body, nothing is applied and both buttons
                    // stay disabled.
                    if(bResult)
                    {
                        // ZIP 파일 압축 풀기
                        ZipClass.ExtractZIPFile(strFilePath, strTargetPath);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            bResult = ReadXML();
                        }));
                        // A list that cannot be read re-enables both buttons so the user can
                        // retry; the registry still holds the old version.
                        if (!bResult)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                textBlock5.Text = "";
                                btnCancel.IsEnabled = true;
                                btnUpdate.IsEnabled = true;
                            }));
                            return;
                        }
                        foreach (UpdateFileInfo ufi in filelist)
                        {
                            string strSrcPath = Path.Combine(appPath, ufi.Path);
                            string strTargetPath1 = Path.Combine(strTargetPath, ufi.Name);
                            string strSrcDirName = Path.GetDirectoryName(strSrcPath);

                            // 현재 윈도우 폴더에 업데이트 파일 복사
                            if (ExistFile(strSrcPath))
                            {
                                if (IsFileOpened(strSrcPath))
                                {
                                    // 파일이 존재하고 사용중인 경우...
                                    // 기존 구버전 파일을 이름바꾸기 후.... 복사..
                                    string oldFilePath = strSrcPath + ".old";
                                    if (ExistFile(oldFilePath)) oldFilePath = strSrcPath + "." + DateTime.Now.Ticks.ToString() + ".old";
                                    File.Move(strSrcPath, oldFilePath);
                                    File.Copy(strTargetPath1, strSrcPath, true);
                                }
                                else
                                {
                                    File.Copy(strTargetPath1, strSrcPath, true);
                                }
                            }
                            else
                            {
                                // 파일이 없는 경우
                                MakeDirectory(strSrcDirName);
                                File.Copy(strTargetPath1, strSrcPath, true);
                            }
                            // Here the counter is advanced on the worker thread and only read
                            // inside Invoke.
                            CurrentCount++;
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                progress.Value = CurrentCount;
                                textBlock5.Text = "파일 복사중 입니다." + "(" + CurrentCount + "/" + TotalCount + ")";
                            }));
                            System.Threading.Thread.Sleep(200); //동기화
                        }
                        RegistryClass.WriteRegistry("201", nextVersion);
                        RegistryClass.WriteRegistry("204", nextRegDate);
                        appVersion = nextVersion;
                        appVersionDate = nextRegDate;
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            ChangeVersion();
                            WriteUpdateList();
                            textBlock5.Text = "업데이트가 완료되었습니다.";
                            btnCancel.IsEnabled = true;
                            btnUpdate.IsEnabled = true;
                            // FindNextUpdate is started from the UI thread and disables both
                            // buttons again at once, so the enabling just above lasts only until
                            // then.
                            FindNextUpdate();
                        }));
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // Result 2 shows the server's error code and -1 shows the HTTP status.
                        DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                        textBlock5.Text = "";
                        btnCancel.IsEnabled = true;
                        btnUpdate.IsEnabled = true;
                        btnUpdate.Visibility = Visibility.Visible;
                    }));
                }
            });
            th.Start();
        }

        // Button - Cancel
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises OnClosed, which removes the temp folder.
            this.Close();
        }

        // 윈도우 종료 이벤트
        protected override void OnClosed(EventArgs e)
        {
            // 에러메세지창이 실행중인 경우 종료
            if (this.msgWindow != null) { this.msgWindow.Close(); }
            // The downloaded zips and extracted files are deleted when the window closes.
            DeleteDirectory(strTempPath);
            base.OnClosed(e);
        }

        // 결과 메시지 창 그리기
        void DrawResultMsgWindow(string title, string message)
        {
            // Shown modally and owned by this window, so it stays above it and blocks it until
            // dismissed.
            ResultMsgWindow resultWindow = new ResultMsgWindow();
            resultWindow.Owner = this;
            resultWindow.SetData(title, message);
            resultWindow.ShowDialog();
        }

        // 팝업 오류 메시지 그리기
        void DrawPopupMsg(string code, string status, int msgType = 0)
        {
            // Picks the text from the request result and code: -1 shows the HTTP status, and
            // otherwise the server's error code selects the message, so code 002 gives the
            // update-file-not-found text while any unknown or empty code falls through to [999].
            // The single msgWindow created in Initialize is reused and shown modally each time.
            if (msgType == -1)
            {
                msgWindow.SetMessage("서버 오류가 발생하였습니다. [" + status + "]", "관리자에게 문의하세요", "", 0);
            }
            else if (code.Equals("000"))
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
            // 에러메시지창 표시
            msgWindow.ShowDialog();
        }
    }
}
