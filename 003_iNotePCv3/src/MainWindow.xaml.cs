/*
 * Builds and starts the main window. The constructor shows an intro window, then calls Initialize,
 * which creates the lists, prepares the app-data folders, starts the database and runs the license
 * check, and only after that creates the XAML controls and sets the menu buttons by lock state. On
 * Loaded, the window loads the editor and closes the intro window. It then either reports the
 * license error held in iErrorCode or selects the first project, starts the update step and warns
 * when expiry is near. SetMenuButton and SetMenuLocked derive every button's enabled state from
 * the shared current-project, current-note, folder, read-only and lock fields.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        // 프로그램 디렉토리 설정
        private string strAppPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Database folder under the roaming ApplicationData folder. The app-data paths below share
        /// one base folder and differ only in their last segment, so Initialize can check or create
        /// each one on its own.
        /// </summary>
        private string strDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.0" + Path.DirectorySeparatorChar + "DB";
        private string strVinePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.0" + Path.DirectorySeparatorChar + "DataFile";
        /// <summary>
        /// The backup path is the shared base folder itself, with no subfolder, so it contains the
        /// DB, DataFile and working folders.
        /// </summary>
        private string strBackupPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.0";

        private string strUpdatePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.0" + Path.DirectorySeparatorChar + "Update";
        /// <summary>
        /// Initialize empties both Temp and Documents on every start, so files left there do not
        /// survive a restart.
        /// </summary>
        private string strTempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.0" + Path.DirectorySeparatorChar + "Temp";
        private string strUploadPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.0" + Path.DirectorySeparatorChar + "Upload";
        private string strDownloadPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.0" + Path.DirectorySeparatorChar + "Download";
        private string strDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.0" + Path.DirectorySeparatorChar + "Documents";
        
        /// <summary>
        /// Install-relative paths joined with no separator after BaseDirectory, which relies on
        /// BaseDirectory ending with one.
        /// </summary>
        private string strFontPath = AppDomain.CurrentDomain.BaseDirectory + "Fonts" + Path.DirectorySeparatorChar + "malgunbd.ttf";
        private string strJarFileName = AppDomain.CurrentDomain.BaseDirectory + "SignPDF.jar";
        /// <summary>
        /// Points at the bin folder of the Java runtime under the install directory, next to the
        /// jar file above.
        /// </summary>
        private string strJavaHome = AppDomain.CurrentDomain.BaseDirectory + "OpenJDKJRE" + Path.DirectorySeparatorChar + "bin";

        /// <summary>
        /// The ActiveX viewer control is kept together with the WindowsFormsHost, because WPF can
        /// only show such a control through a Windows Forms host.
        /// </summary>
        private AxOfficeViewer.AxOfficeViewer axOffice;
        private WindowsFormsHost winHost;

        // DataBase, Encryption 객체 생성
        private DataBaseClass db;
        private HttpClass web;
        /// <summary>
        /// Created in Initialize with a fixed key string before the database is opened.
        /// </summary>
        private DesClass des;

        // 파일 Import, Export, Download 관련 변수들
        private StructUserInfo CurrentUserInfo;

        /// <summary>
        /// SetMenuButton treats an empty or whitespace NoteId here as no note open. Its Status and
        /// Status2 then choose the sign, inspect and certificate buttons.
        /// </summary>
        private StructNoteInfo CurrentNoteInfo;
        private StructNoteInfo SelectedNoteInfo;
        private StructNoteInfo OverwriteNoteInfo;

        /// <summary>
        /// Filled through db.SelectProjectInfo when Loaded picks the first list item. An empty
        /// PrjId means no project is selected, and Status2 "L" disables export.
        /// </summary>
        private StructProjectInfo CurrentProjectInfo;
        private StructProjectInfo SelectedProjectInfo;

        private StructFileInfo CurrentFileInfo;     // Note파일 다운로드
        private StructFileInfo SelectedFileInfo;    // Note파일 다운로드
        private StructFileInfo CurrentPreserveFileInfo; // PDF파일 다운로드
        private StructFileInfo SelectedPreserveFileInfo;// PDF파일 다운로드
        private StructFileInfo ExportNoteFileInfo;      // Note파일 Export
        private StructFileInfo ExportPreserveFileInfo;  // PDF파일 Export
        private StructFileInfo SignFileInfo;            // 서명
        private StructFileInfo InspectFileInfo;         // 검토
        private StructFileInfo DownloadFileInfo;        // 검토본 다운로드

        private StructSignInfo CurrentSignInfo;
        private StructInspectorInfo CurrentInspectorInfo;

        private List<StructProjectInfo> projectList;
        private List<StructNoteInfo> noteList;
        private List<StructNoteInfo> expNoteList;
        private List<StructFileInfo> fileList;
        /// <summary>
        /// Set from projectList.Count in Initialize and shown in the ContentTitle text. At zero,
        /// the list view is not built and Loaded skips selecting a first project.
        /// </summary>
        private int projectListCount = 0;
        private int noteListCount = 0;
        private int inspectorCount = 0;
        private int exportNoteCount = 0;
        private int exportFileCount = 0;

        private List<StructProjectInfo> sharedProjectList;
        private List<StructNoteInfo> sharedNoteList;
        private List<StructNoteInfo> sharedExpNoteList;
        private List<StructNoteInfo> sharedNoteInfoList;
        private List<StructFileInfo> sharedFileList;

        private string selectedProjectId;
        private string selectedNoteId;
        private int selectedProjectIndex;
        private int selectedNoteIndex;
        private int selectedNoteCount;

        /// <summary>
        /// Days left, read by MainWindow_Loaded. The values 30, 15 and 0 to 4 open the expiry
        /// window, and negative values show nothing.
        /// </summary>
        private int expireDate = 0;

        /// <summary>
        /// Both codes are passed straight to the popup when iErrorCode is 6.
        /// </summary>
        private string strStatusCode = string.Empty;
        private string strErrorCode = string.Empty;

        // 라이센스 및 RESTAPI 관련 변수들
        private bool isReadOnly = false;
        private bool isAppLocked = false;
        /// <summary>
        /// Zero means no startup error. Initialize sets 3, 4 or 5 from the license check, and
        /// MainWindow_Loaded also reacts to 6, 7 and 8.
        /// </summary>
        private int iErrorCode = 0;

        private string licenseKey;
        private string appStartDate;
        private string appEndDate;
        private string appVersion;
        private string appVersionDate;
        private string appType;
        private string appYear;
        private string appCompany;

        private string appNextVersion;
        private string appNextDate;
        private string appNextId;
        private string appRestCount;
        private string appNextDescription;
        private string appFinalVersion;
        private string appFinalRegDate;

        private int RestCount = 0;

        private bool bOverwriteAll = false;
        private int OverwriteCount = 0;

        private BitmapImage imgCheck;
        private BitmapImage imgUnCheck;
        private BitmapImage imgBackupEnable;
        private BitmapImage imgBackupDisable;
        private BitmapImage imgCloseEnable;
        private BitmapImage imgCloseDisable;
        private BitmapImage imgExportEnable;
        private BitmapImage imgExportDisable;
        private BitmapImage imgInfoEnable;
        private BitmapImage imgInfoDisable;
        private BitmapImage imgNoteEnable;
        private BitmapImage imgNoteDisable;
        private BitmapImage imgOpenEnable;
        private BitmapImage imgOpenDisable;
        private BitmapImage imgPrintEnalbe;
        private BitmapImage imgPrintDisable;
        private BitmapImage imgSettingEnable;
        private BitmapImage imgSettingDisable;
        private BitmapImage imgUpdateEnable;
        private BitmapImage imgUpdateDisable;
        private BitmapImage imgSaveEnable;
        private BitmapImage imgSaveDisable;
        private BitmapImage iconEditEnable;
        private BitmapImage iconEditDisable;
        private BitmapImage iconInfoEnable;
        private BitmapImage iconInfoDiasble;
        private BitmapImage iconModifyEnable;
        private BitmapImage iconModifyDisable;
        private BitmapImage iconDeleteEnable;
        private BitmapImage iconDeleteDisable;
        private BitmapImage iconCopyEnable;
        private BitmapImage iconCopyDisable;
        private BitmapImage iconMoveEnable;
        private BitmapImage iconMoveDisable;
        private BitmapImage iconLockEnable;
        private BitmapImage iconLockDisable;
        private BitmapImage iconDownEnable;
        private BitmapImage iconDownDisable;

        private string officeVersion;
        private string strMacAddress;

        /// <summary>
        /// pWindow and msgWindow are only created in MainWindow_Loaded, so they are null before the
        /// window has loaded.
        /// </summary>
        private ProgressWindow pWindow;
        private PopupMsgWindow msgWindow;
        /// <summary>
        /// Shown first in the constructor so it stays visible during the slow Initialize, and
        /// closed in MainWindow_Loaded.
        /// </summary>
        private IntroWindow introWindow;

        private bool bLogin = false;
        private string strServerUrl;
        private string strServerPort;
        private string strLsServerUrl;
        private string strUpServerUrl;
        private string strTsServerUrl;
        private string strUserId;
        private string strUserPw;

        private string strDownloadNoteId;

        /// <summary>
        /// Set to Person at the end of Initialize. SetMenuButton enables backup and import only
        /// while it is Person.
        /// </summary>
        private AppStatus CurFolderStatus;
        private AppStatus CurNoteStatus;

        /// <summary>
        /// Opaque dark grey and light grey brushes, one for enabled and one for disabled button
        /// states.
        /// </summary>
        private SolidColorBrush colorEnable = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 63, 63, 63));
        private SolidColorBrush colorDiable = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 168, 168, 168));

        public MainWindow()
        {
            logger.Debug("============ Main Window Constructor Started ============");

            introWindow = new IntroWindow();
            introWindow.Show();

            // Initialize runs before InitializeComponent, so the named XAML controls do not exist
            // yet while it runs. The menu calls below need the controls, so they come after it.
            Initialize();
            InitializeComponent();

            // A locked app gets every menu button disabled; otherwise the full state rules in
            // SetMenuButton apply.
            if(isAppLocked)
            {
                SetMenuLocked();
            }
            else
            {
                SetMenuButton();
            }

            // The rest of startup waits for Loaded, because it opens dialogs owned by this window
            // and needs the controls to be laid out.
            this.Loaded += MainWindow_Loaded;

            logger.Debug("============ Main Window Constructor Ended ============");
        }

        private void OnDispatcherUnhandledExceptionFilter(object sender, DispatcherUnhandledExceptionFilterEventArgs e)
        {
            // Setting RequestCatch lets the dispatcher pass the exception on to the
            // UnhandledException handler instead of letting it end the process.
            e.RequestCatch = true;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Logs the message and the stack trace as two entries, then closes the open note.
            // Setting Handled keeps the application running.
            logger.Error("Unhandled Exception msg => " + e.Exception.Message);
            logger.Error("Unhandled Exception msg => " + e.Exception.StackTrace);
            CloseOpenNote();
            e.Handled = true;
        }

        /// <summary>
        /// MainWindow Loaded Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            logger.Debug("============ MainWindow Loaded Started ============");

            // A false result from LoadEditor closes the window.
            if(!LoadEditor())	//Office 로딩 중 오류시 프로그램 종료
            {
                this.Close();
            }

            // The progress and popup windows exist only from this point on, after the editor has
            // loaded.
            pWindow = new ProgressWindow();
            msgWindow = new PopupMsgWindow();

            introWindow.Close();

            if (iErrorCode != 0)
            {
                // Code 3 comes from a license check result of 0 in Initialize. It opens the
                // certification dialog modally, and that dialog can end the process through
                // ApplicationClose.
                if (iErrorCode == 3)
                {
                    LicenseCertificationWindow window = new LicenseCertificationWindow();
                    window.Owner = this;
                    window.ShowDialog();
                }
                else if (iErrorCode == 4)
                {
                    // Codes 4 and 5 come from license check results of -1 and -2. Each shows its
                    // own fixed popup code.
                    DrawPopupMsg("004", "", 3);
                }
                else if (iErrorCode == 5)
                {
                    DrawPopupMsg("005", "", 3);
                }
                else if (iErrorCode == 6)
                {
                    // Code 6 shows the server error and status codes stored in the fields instead
                    // of a fixed code.
                    DrawPopupMsg(strErrorCode, strStatusCode, 4);
                }
                else if (iErrorCode == 7 || iErrorCode == 8)
                {
                    // Codes 7 and 8 show the same popup as code 5. Any other non-zero code shows
                    // nothing here.
                    DrawPopupMsg("005", "", 3);
                }
            }
            else
            {
                // Only an unlocked app selects a project and runs the update step. A locked app
                // skips straight to the expiry check.
                if (!isAppLocked)
                {
                    if (projectListCount > 0)
                    {
                        // The first list row is a ContentInfo whose Uid holds the project id used
                        // for the lookup below.
                        ContentInfo newItem = (ContentInfo)contentListView.Items[0];

                        // SelectProjectInfo fills CurrentProjectInfo by ref. Only on success are
                        // the project's notes loaded for the Person folder, the row marked with a
                        // color string, the list refreshed so the color shows, and the buttons
                        // reset now that PrjId is set.
                        if (db.SelectProjectInfo(ref CurrentProjectInfo, newItem.Uid))
                        {
                            GetNoteLIst(newItem.Uid, AppStatus.Person);
                            
                            newItem.color = "#FFCECECE";
                            contentListView.Items.Refresh();
                            SetMenuButton();
                        }
                        // The note detail area is cleared whether or not the project lookup
                        // succeeded.
                        ClearNoteDetailInfo();
                    }

                    StartUpdateApplication();
                }

                // Example: 30 or 15 days opens the expiry window, 20 does not, 3 does, and -1 is
                // filtered out here. With the outer check, the last condition covers 0 to 4.
                if (expireDate >= 0)
                {
                    // 만료일 30일, 15일 남겨두고 
                    // 만료일이 5일 내일 경우 팝어 창 띄운다.
                    if (expireDate == 30 || expireDate == 15 || expireDate < 5)
                    {
                        ExpiredDateWindow window = new ExpiredDateWindow();
                        window.SetData(expireDate);
                        window.Owner = this;
                        window.ShowDialog();
                    }
                }
            }

            // The titles show the counts as they stand after the first project has been selected.
            SetWindowTitle(null);
            ContentTitle.Text = " 연구과제 (" + projectListCount + ")";
            NoteTitle.Text = " 연구노트 (" + noteListCount + ")";

            logger.Debug("============ MainWindow Loaded Ended ============");
        }

        /// <summary>
        /// Initialize Config
        /// </summary>
        public void Initialize()
        {
            logger.Debug("============ Initialize Started ============");

            int iRet = 0;

            // All lists are created first, so the database and view calls below always have a list
            // to fill.
            this.projectList        = new List<StructProjectInfo>();
            this.noteList           = new List<StructNoteInfo>();
            this.expNoteList        = new List<StructNoteInfo>();
            this.fileList           = new List<StructFileInfo>();

            this.sharedProjectList  = new List<StructProjectInfo>();
            this.sharedNoteList     = new List<StructNoteInfo>();
            this.sharedNoteInfoList = new List<StructNoteInfo>();
            this.sharedExpNoteList  = new List<StructNoteInfo>();
            this.sharedFileList     = new List<StructFileInfo>();

            this.prjitems = new List<ContentInfo>();
            this.noteitems = new List<NoteInfo>();

            LoadConfig();
            LoadImage();

            // The DB and data folders go through ExistDirectory, while the working folders below
            // go through MakeDirectory.
            ExistDirectory(strDataPath);        //Database Directory                
            ExistDirectory(strVinePath);        //Data Location

            MakeDirectory(strTempPath);         //Temp Location
            MakeDirectory(strUploadPath);       //Upload Location
            MakeDirectory(strDownloadPath);     //Download Location
            MakeDirectory(strDocumentsPath);    //Document Location

            MakeDirectory(strUpdatePath);       //Update Location
            CreateUpdateXml();

            // Runs after the folders are ensured to exist, so the cleanup always has a directory
            // to work on.
            DeleteFilesInDirectory(strTempPath);
            DeleteFilesInDirectory(strDocumentsPath);

            // The encryption object exists before any user, inspector or file settings are read
            // below.
            this.des = new DesClass("DES_KEY_PLACEHOLDER");

            this.db = new DataBaseClass();
            // If the database fails to start, the window is closed and the program exits, so
            // nothing after this point runs against an unusable db.
            if (!this.db.InitDB())
            {
                System.Windows.MessageBox.Show("데이터 베이스 연동에 실패하였습니다. 관리자에게 문의 바랍니다.", "DB 오류");
                logger.Error("[Error] Database init failed!!");
                this.Close();
                Environment.Exit(0);
            }

            this.web = new HttpClass();
            
            // The MAC address is read once and kept in its formatted form.
            this.strMacAddress = GetMacFormat(GetMacAddress());

            // Returns "old", "new", or an empty string when the Excel check fails.
            this.officeVersion = CheckOfficeVersion();

            // The result maps as follows: 0 gives error 3, -1 gives 4, -2 gives 5, and any other
            // value gives 0. The first three also lock the app. Example: -1 locks the app, and
            // Loaded then shows popup "004".
            iRet = SecurityCompareDate();

            if(iRet == 0)
            {
                logger.Error("[Error] Not exist product license infomation.");
                isAppLocked = true;
                iErrorCode = 3;
            }
            else if(iRet == -1)
            {
                logger.Error("[Error] Product license expired !!");
                isAppLocked = true;
                iErrorCode = 4;
            }
            else if(iRet == -2)
            {
                logger.Error("[Error] Not matched product license infomation.");
                isAppLocked = true;
                iErrorCode = 5;
            }
            else
            {
                iErrorCode = 0;
            }

            // Registry entry "300" holds the install path. It is rewritten when empty or
            // different, so after the program runs from a new folder the entry points there.
            String strPath = RegistryClass.ReadRegistry("300");
            if (string.IsNullOrWhiteSpace(strPath))
            {
                RegistryClass.WriteRegistry("300", strAppPath);
            }
            else
            {
                if (!strPath.Equals(strAppPath))
                {
                    RegistryClass.WriteRegistry("300", strAppPath);
                }
            }

            // Skipped when locked. SetMenuLocked allows appType to be null in that state, and
            // calling Equals on null would throw.
            if (!isAppLocked)
            {
                // License type "R" makes the app read-only, which disables all editing, signing
                // and inspecting buttons in SetMenuButton.
                if (this.appType.Equals("R"))
                {
                    this.isReadOnly = true;
                }
                else
                {
                    this.isReadOnly = false;
                }
            }

            // User, inspector, sign-file and inspect-file settings are loaded before the project
            // list.
            GetUserConfig();
            GetInspectorConfig();
            GetSignFileInfo();
            GetInspectFileInfo();

            // Fills projectList in place. The count is then copied, and the list view is built
            // only when there is at least one project.
            this.db.SelectProejctList(this.projectList);        //Get 과제 리스트
            
            if(this.projectList.Count <= 0)
            {
                this.projectListCount = 0;
            }
            else
            {
                this.projectListCount = this.projectList.Count;
            }

            if(this.projectListCount > 0)
            {
                SetProjectListView(ref this.projectList);
            }

            // MainView 초기화 시 내 연구실 폴더 선택
            CurFolderStatus = AppStatus.Person;

            logger.Debug("============ Initialize Ended ============");
        }

        /// <summary>
        /// Application Close
        /// </summary>
        public void ApplicationClose(LicenseCertificationWindow window)
        {
            // Closes the given dialog first, then ends the whole process with exit code 0.
            window.Close();
            Environment.Exit(0);
        }

        /// <summary>
        /// Check MS Office Version
        /// </summary>
        /// <returns>string</returns>
        private string CheckOfficeVersion()
        {
            logger.Debug("============ CheckOfficeVersion Started ============");

            string strExcelVersion = string.Empty;
            Microsoft.Office.Interop.Excel.Application excelApplication = null;

            try
            {
                // Starts a hidden Excel instance through COM, using Excel's application class ID,
                // only to read its version string.
                excelApplication = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                excelApplication.Visible = false;
                strExcelVersion = excelApplication.Version.ToString();
                
                // Versions 7.0 to 11.0 count as "old" and any other version counts as "new". For
                // example, "11.0" gives "old" and "16.0" gives "new".
                if (strExcelVersion.Equals("11.0") || strExcelVersion.Equals("10.0") || strExcelVersion.Equals("9.0") || strExcelVersion.Equals("8.0") || strExcelVersion.Equals("7.0"))
                {
                    strExcelVersion = "old";
                }
                else
                {
                    strExcelVersion = "new";
                }
            }
            catch (Exception e)
            {
                // On failure, the user sees the message and the method returns the empty string it
                // started with.
                System.Windows.MessageBox.Show("오피스 버전 체크가 실패하였습니다. [" + e.Message + "]", "버전 체크 오류");
                logger.Error("[Error] Office version check failed !!", e);
            }
            finally
            {
                // Quit runs only when Excel was created, but the COM release runs in both cases.
                // This way the hidden Excel instance does not outlive the check.
                if (excelApplication != null)
                {
                    excelApplication.Quit();
                }
                ReleaseComObject(excelApplication);
            }

            logger.Debug("============ CheckOfficeVersion Ended ============");
            return strExcelVersion;
        }

        /// <summary>
        /// InitProjectInfo
        /// </summary>
        /// <param name="projectinfo"></param>
        private void InitProjectInfo(ref StructProjectInfo projectinfo)
        {
            // Every string is set to empty rather than left null, so callers such as SetMenuButton
            // can call Equals on Status2 or test PrjId without a null check.
            projectinfo.PrjId = string.Empty;
            projectinfo.PrjCode = string.Empty;
            projectinfo.Description = string.Empty;
            projectinfo.MajorDept = string.Empty;
            projectinfo.ManageDept = string.Empty;
            projectinfo.OrderDept = string.Empty;
            projectinfo.Partner1 = String.Empty;
            projectinfo.Partner2 = string.Empty;
            projectinfo.prjEndDate = string.Empty;
            projectinfo.prjStrtDate = string.Empty;
            projectinfo.Security = string.Empty;
            projectinfo.Share = 0;
            projectinfo.Sibling = 0;
            projectinfo.Status = string.Empty;
            projectinfo.Status2 = string.Empty;
            projectinfo.Title = string.Empty;
            projectinfo.TransferDate = string.Empty;
            projectinfo.AutoPolicy = string.Empty;
            projectinfo.BusinessName = string.Empty;
            projectinfo.ManagerName = string.Empty;
            projectinfo.StorageId = string.Empty;
            projectinfo.LockerId = string.Empty;
            projectinfo.LockerName = string.Empty;
        }

        /// <summary>
        /// InitNoteInfo
        /// </summary>
        /// <param name="noteinf"></param>
        private void InitNoteInfo(ref StructNoteInfo noteinf)
        {
            // Resets to empty strings and Version 0. An empty NoteId is what SetMenuButton reads
            // as no open note, and non-null Status fields keep its Equals calls from throwing.
            noteinf.NoteId = string.Empty;
            noteinf.NoteContent = string.Empty;
            noteinf.NoteFile = string.Empty;
            noteinf.NoteType = string.Empty;
            noteinf.Version = 0;
            noteinf.NoteTitle = string.Empty;
            noteinf.Description = string.Empty;
            noteinf.PrjId = string.Empty;
            noteinf.UserName = string.Empty;
            noteinf.ModyName = string.Empty;
            noteinf.NoteCretDate = string.Empty;
            noteinf.NoteModyDate = string.Empty;
            noteinf.Status = string.Empty;
            noteinf.Status2 = string.Empty;
            noteinf.PreserveFile = string.Empty;
            noteinf.OrgFileName = string.Empty;
            noteinf.PdfFileName = string.Empty;
            noteinf.ModifierId = string.Empty;
            noteinf.Inspector = string.Empty;
            noteinf.LockerId = string.Empty;
            noteinf.LockerName = string.Empty;
            noteinf.RegDate = string.Empty;
        }

        /// <summary>
        /// InitFileInfo
        /// </summary>
        /// <param name="fileinfo"></param>
        private void InitFileInfo(ref StructFileInfo fileinfo)
        {
            // Resets the file info to empty strings with FileSize 0.
            fileinfo.FileId = string.Empty;
            fileinfo.PrjId = string.Empty;
            fileinfo.FileRepositoryCode = string.Empty;
            fileinfo.ContentType = string.Empty;
            fileinfo.Name = string.Empty;
            fileinfo.Alias = string.Empty;
            fileinfo.FileSize = 0;
            fileinfo.Path = string.Empty;
            fileinfo.RegDate = string.Empty;
            fileinfo.Md5 = string.Empty;
        }

        /// <summary>
        /// InitSignInfo
        /// </summary>
        /// <param name="signinfo"></param>
        private void InitSignInfo(ref StructSignInfo signinfo)
        {
            // Clears the request, sign and inspect dates and names.
            signinfo.NoteId         = string.Empty;
            signinfo.ReqDate        = string.Empty;
            signinfo.SignDate       = string.Empty;
            signinfo.SignerName     = string.Empty;
            signinfo.InspectDate    = string.Empty;
            signinfo.InspectorName  = string.Empty;
        }


        /// <summary>
        /// InitInspectorInfo
        /// </summary>
        /// <param name="inspectorinfo"></param>
        private void InitInspectorInfo(ref StructInspectorInfo inspectorinfo)
        {
            // Clears the inspector's id, name, password and file id.
            inspectorinfo.Id = string.Empty;
            inspectorinfo.Name = string.Empty;
            inspectorinfo.Password = string.Empty;
            inspectorinfo.FileId = string.Empty;
        }

        /// <summary>
        /// Set Menu Button Control
        /// </summary>
        private void SetMenuButton()
        {
            // 버튼 초기화
            btnServerSetting.IsEnabled = true;

            // 폴더 & 노트에 따른 백업 버튼control
            if (CurFolderStatus == AppStatus.Person)
            {
                // Backup is enabled only while the Person folder is selected. This happens before
                // the mode branches, but the locked branch may override it.
                btnBackup.IsEnabled = true;
            }
            else
            {
                btnBackup.IsEnabled = false;
            }

            // Read-only is checked before the lock. It only allows closing and printing an open
            // note, plus viewing and exporting a selected project; creating, signing, inspecting
            // and certifying are all off.
            if (isReadOnly)
            {
                btnNewNote.IsEnabled = false;
                btnOpenNote.IsEnabled = false;
                btnSave.IsEnabled = false;
                btnSaveAs.IsEnabled = false;

                if (string.IsNullOrWhiteSpace(CurrentNoteInfo.NoteId))
                {
                    btnClose.IsEnabled = false;
                    btnPrint.IsEnabled = false;
                }
                else
                {
                    btnClose.IsEnabled = true;
                    btnPrint.IsEnabled = true;
                }

                btnNewContent.IsEnabled = false;
                btnContentImport.IsEnabled = false;

                if (string.IsNullOrWhiteSpace(CurrentProjectInfo.PrjId))
                {
                    btnContentInfo.IsEnabled = false;
                    btnContentExport.IsEnabled = false;
                }
                else
                {
                    btnContentInfo.IsEnabled = true;
                    btnContentExport.IsEnabled = true;
                }

                btnSign.IsEnabled = false;
                btnSignSetting.IsEnabled = false;

                btnInspect.IsEnabled = false;
                btnInspectSetting.IsEnabled = false;

                btnCertificate.IsEnabled = false;
                btnCertificateSetting.IsEnabled = false;
            }
            else if (isAppLocked)
            {
                // A locked app hands over entirely to SetMenuLocked, which also covers the server
                // and backup buttons.
                SetMenuLocked();
            }
            else
            {
                // With no project selected, only the inspect button stays enabled, and every note
                // and project action is off.
                if (string.IsNullOrWhiteSpace(CurrentProjectInfo.PrjId))
                {
                    btnContentInfo.IsEnabled = false;
                    btnContentExport.IsEnabled = false;

                    btnSign.IsEnabled = false;
                    btnInspect.IsEnabled = true;
                    btnCertificate.IsEnabled = false;

                    btnNewNote.IsEnabled = false;
                    btnOpenNote.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    btnSaveAs.IsEnabled = false;

                    btnPrint.IsEnabled = false;
                    btnClose.IsEnabled = false;
                }
                else
                {
                    btnContentInfo.IsEnabled = true;

                    // A project whose Status2 is "L" cannot be exported, though its info button
                    // stays on.
                    if (CurrentProjectInfo.Status2.Equals("L"))
                    {
                        btnContentExport.IsEnabled = false;
                    }
                    else
                    {
                        btnContentExport.IsEnabled = true;
                    }

                    // Note buttons start disabled here and are turned back on below depending on
                    // whether a note is open.
                    btnNewNote.IsEnabled = false;
                    btnOpenNote.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    btnSaveAs.IsEnabled = false;

                    btnPrint.IsEnabled = false;
                    btnClose.IsEnabled = false;

                    // With a project but no open note, only new, open and inspect are offered;
                    // sign and certificate stay off.
                    if (string.IsNullOrWhiteSpace(CurrentNoteInfo.NoteId))
                    {
                        btnSign.IsEnabled = false;
                        btnInspect.IsEnabled = true;
                        btnCertificate.IsEnabled = false;

                        // 새 편집 창에서는 열기 버튼 On! 2016.11.22
                        btnNewNote.IsEnabled = true;
                        btnOpenNote.IsEnabled = true;
                    }
                    else
                    {
                        btnNewNote.IsEnabled = true;
                        btnOpenNote.IsEnabled = true;
                        btnSave.IsEnabled = true;
                        btnSaveAs.IsEnabled = true;

                        btnPrint.IsEnabled = true;
                        btnClose.IsEnabled = true;
                        btnInspect.IsEnabled = true;

                        // Status2 "L" wins over Status. It turns off sign, inspect, certificate
                        // and save, but leaves Save As enabled.
                        if (CurrentNoteInfo.Status2.Equals("L"))
                        {
                            btnSign.IsEnabled = false;
                            btnInspect.IsEnabled = false;
                            btnCertificate.IsEnabled = false;

                            btnSave.IsEnabled = false;
                        }
                        else if (CurrentNoteInfo.Status.Equals("S"))
                        {
                            btnSign.IsEnabled = false;
                            btnCertificate.IsEnabled = true;
                        }
                        else if (CurrentNoteInfo.Status.Equals("I"))
                        {
                            btnSign.IsEnabled = false;
                            btnCertificate.IsEnabled = true;
                        }
                        else if (CurrentNoteInfo.Status.Equals("T"))
                        {
                            btnSign.IsEnabled = false;
                            btnCertificate.IsEnabled = false;
                        }
                        else
                        {
                            btnSign.IsEnabled = true;
                            btnCertificate.IsEnabled = false;
                        }
                    }
                }

                // In normal mode new content is always allowed, but import is allowed only in the
                // Person folder, the same rule as backup.
                btnNewContent.IsEnabled = true;

                if (CurFolderStatus == AppStatus.Person)
                {
                    btnContentImport.IsEnabled = true;
                }
                else
                {
                    btnContentImport.IsEnabled = false;
                }

                btnSignSetting.IsEnabled = true;
                btnInspectSetting.IsEnabled = true;
                btnCertificateSetting.IsEnabled = true;
            }

            // Runs after every branch, so the button colors match the states just set.
            SetMenuButtonColor();
        }

        /// <summary>
        /// Set Menu Button Lock
        /// </summary>
        private void SetMenuLocked()
        {
            // Every note, project, sign, inspect and certificate button is disabled, whatever was
            // selected before.
            btnNewNote.IsEnabled = false;
            btnOpenNote.IsEnabled = false;
            btnSave.IsEnabled = false;
            btnSaveAs.IsEnabled = false;
            btnClose.IsEnabled = false;

            btnPrint.IsEnabled = false;

            btnNewContent.IsEnabled = false;
            btnContentImport.IsEnabled = false;
            btnContentInfo.IsEnabled = false;
            btnContentExport.IsEnabled = false;

            btnSign.IsEnabled = false;
            btnSignSetting.IsEnabled = false;

            btnInspect.IsEnabled = false;
            btnInspectSetting.IsEnabled = false;

            btnCertificate.IsEnabled = false;
            btnCertificateSetting.IsEnabled = false;

            // Server setting and backup are disabled only when the license key or type is missing.
            // Otherwise they keep whatever state they had.
            if (licenseKey == null || appType == null)
            {
                btnServerSetting.IsEnabled = false;
                btnBackup.IsEnabled = false;
            }

            SetMenuButtonColor();
        }
    }
}
