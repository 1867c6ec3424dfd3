/*
 * Drives the main window's startup and keeps the toolbar in step with the license, project and
 * note state. The constructor hooks SourceInitialized and Loaded. SourceInitialized restores the
 * saved window location and then runs MainWindowAfterLoad, which waits briefly for the Loaded
 * signal, shows the intro window and calls Initialize. Initialize prepares directories, the
 * database, the MAC address, the Office version, the license state and the personal project list.
 * MainWindowAfterLoad then sets the menus, binds the tabs, and either reports errorCode or loads
 * the first project's notes. Many wrapper properties forward to _viewModel, and CurFolderStatus
 * decides whether the personal or the shared grids and lists are in use.
 */
using iNotePC_v3.ctl;
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns null when no tab is selected; otherwise it casts, which works because
        /// MainTab.ItemsSource is the allTabs collection of OfficeTabItem.
        /// </summary>
        private OfficeTabItem CurrentTab
        {
            get
            {
                if (MainTab.SelectedItem == null)
                {
                    return null;
                }
                return (OfficeTabItem)MainTab.SelectedItem;
            }
        }

        /// <summary>
        /// Unlike CurrentTab, this returns a new empty NoteInfoClass instead of null, so
        /// SetMenuButton can read NoteId and isLockedDocument without a null check.
        /// </summary>
        private NoteInfoClass CurrentNoteInfo
        {
            get
            {
                if (MainTab.SelectedItem == null)
                {
                    return new NoteInfoClass();
                }
                return ((OfficeTabItem)MainTab.SelectedItem).CurrentNoteInfo;
            }
        }

        /// <summary>
        /// Forwards to the view model, so assigning here replaces the list the bindings see, as
        /// Initialize does with a fresh empty list.
        /// </summary>
        public List<NoteInfo> personalNoteItems
        {
            get
            {
                return _viewModel.PersonalNoteItems;
            }
            set
            {
                _viewModel.PersonalNoteItems = value;
            }
        }

        public int PersonalNoteItemsCount
        {
            get
            {
                return _viewModel.PersonalNoteItems.Count;
            }
        }

        public List<NoteInfo> sharedNoteItems
        {
            get
            {
                return _viewModel.SharedNoteItems;
            }
            set
            {
                _viewModel.SharedNoteItems = value;
            }
        }

        private AppStatus CurFolderStatus
        {
            get
            {
                return _viewModel.CurFolderStatus;
            }
            set
            {
                _viewModel.CurFolderStatus = value;
            }
        }

        private AppStatus CurNoteStatus
        {
            get
            {
                return _viewModel.CurNoteStatus;
            }
            set
            {
                _viewModel.CurNoteStatus = value;
            }
        }

        /// <summary>
        /// Only AppStatus.Person selects the personal grid; any other folder status falls through
        /// to the shared grid, and the next three properties follow the same switch.
        /// </summary>
        private ListView NoteDataGrid
        {
            get
            {
                return _viewModel.CurFolderStatus == AppStatus.Person ? PersonalNoteDataGrid : SharedNoteDataGrid;
            }
        }

        private ListView ProjectDataGrid
        {
            get
            {
                return _viewModel.CurFolderStatus == AppStatus.Person ? PersonalProjectDataGrid : SharedProjectDataGrid;
            }
        }

        private int noteListCount
        {
            get
            {
                return _viewModel.CurFolderStatus == AppStatus.Person ? this.personalNoteItems.Count : this.sharedNoteItems.Count;
            }
        }

        /// <summary>
        /// LoadProjectDocumentList checks this count before it reads row 0 of ProjectDataGrid, so
        /// the count and the grid must come from the same folder status.
        /// </summary>
        private int projectListCount
        {
            get
            {
                return _viewModel.CurFolderStatus == AppStatus.Person ? _viewModel.PersonalProjectList.Count : _viewModel.SharedProjectList.Count;
            }
        }

        private int tabCounter = 0;
        /// <summary>
        /// Becomes MainTab.ItemsSource in MainWindowAfterLoad, so tabs added to this collection
        /// appear in the tab control.
        /// </summary>
        private ObservableCollection<OfficeTabItem> allTabs = new ObservableCollection<OfficeTabItem>();

        /// <summary>
        /// Stays null until Initialize creates it and InitDB succeeds; nothing earlier in startup
        /// may use it.
        /// </summary>
        private DataBaseClass db = null;
        private DesClass des = null;

        private ImageHolder imageHolder = new ImageHolder();
        private readonly FileManage fileManage = new FileManage();
        private readonly OfficeHelper officeHelper = new OfficeHelper();
        private readonly ServerRequest serverRequest;
        private MainWindowViewModel _viewModel = new MainWindowViewModel();

        private ManualResetEvent windowLocationFinishedSignal = new ManualResetEvent(false);
        /// <summary>
        /// Set by the Loaded handler; a ManualResetEvent stays set, so a later wait returns at
        /// once.
        /// </summary>
        private ManualResetEvent loadFinishedSignal = new ManualResetEvent(false);

        /// <summary>
        /// Maps an element name to a pair of image paths, with Item1 for the enabled look and Item2
        /// for the disabled look; the inspection and cancel-inspection entries share the same pair.
        /// </summary>
        private readonly Dictionary<string, Tuple<string, string>> contextMenuImageMap = new Dictionary<string, Tuple<string, string>>()
        {
            { "noteViewImg", new Tuple<string, string>("/image/icon_viewinfo_enable.png", "/image/icon_viewinfo_disable.png") },
            { "noteModifyImg", new Tuple<string, string>("/image/icon_editinfo_enable.png", "/image/icon_editinfo_disable.png") },
            { "noteDeleteImg", new Tuple<string, string>("/image/icon_delete_enable.png", "/image/icon_delete_disable.png") },
            { "noteMoveImg", new Tuple<string, string>("/image/icon_move_enable.png", "/image/icon_move_disable.png") },
            { "noteCopyImg", new Tuple<string, string>("/image/icon_upload_enable.png", "/image/icon_upload_disable.png") },
            { "noteInspectionImg", new Tuple<string, string>("/image/icon_approval_enable.png", "/image/icon_approval_disable.png") },
            { "noteCancelInspectionImg", new Tuple<string, string>("/image/icon_approval_enable.png", "/image/icon_approval_disable.png") },
            { "noteGetImg", new Tuple<string, string>("/image/icon_download_enable.png", "/image/icon_download_disable.png") },
            { "noteLockImg", new Tuple<string, string>("/image/icon_lock.png", "/image/icon_lock_disable.png") },
            { "noteUnlockImg", new Tuple<string, string>("/image/icon_unlock.png", "/image/icon_unlock_disable.png") },
            { "noteDownloadImg", new Tuple<string, string>("/image/icon_pcsave_enable.png", "/image/icon_pcsave_disable.png") },
            { "contentViewImg", new Tuple<string, string>("/image/icon_viewinfo_enable.png", "/image/icon_viewinfo_disable.png") },
            { "contentModifyImg", new Tuple<string, string>("/image/icon_editinfo_enable.png", "/image/icon_editinfo_disable.png") },
            { "contentDeleteImg", new Tuple<string, string>("/image/icon_delete_enable.png", "/image/icon_delete_disable.png") },
            { "contentLockImg", new Tuple<string, string>("/image/icon_lock.png", "/image/icon_lock_disable.png") },
            { "contentUnlockImg", new Tuple<string, string>("/image/icon_unlock.png", "/image/icon_unlock_disable.png") },
            { "contentExportImg", new Tuple<string, string>("/image/icon_prjdownload_enable.png", "/image/icon_prjdownload_disable.png") }
        };

        private ProjectInfoClass CurrentProjectInfo;

        private ProjectInfoClass SelectedProjectInfo;

        private NoteInfoClass SelectedNoteInfo;

        private NoteInfoClass OverwriteNoteInfo;

        private FileInfoClass CurrentFileInfo;

        private FileInfoClass SelectedFileInfo;

        private FileInfoClass CurrentPreserveFileInfo;

        private FileInfoClass SelectedPreserveFileInfo;

        private FileInfoClass ExportPreserveFileInfo;

        private FileInfoClass SignFileInfo;

        private FileInfoClass InspectFileInfo;

        private FileInfoClass DownloadFileInfo;

        private UserInfoClass CurrentUserInfo;

        private SignInfoClass CurrentSignInfo;

        private InspectorInfoClass CurrentInspectorInfo;

        private List<NoteInfoClass> exportNoteList;

        private List<FileInfoClass> fileList;

        private int inspectorCount;

        private int exportNoteCount;

        private int exportFileCount;

        private List<NoteInfoClass> sharedNoteInfoList;

        private string selectedProjectId;

        private string selectedNoteId;

        private int selectedProjectIndex;

        private int selectedNoteIndex;

        private int selectedNoteCount;

        private int inspectType;

        /// <summary>
        /// Read in MainWindowAfterLoad: a negative value skips the expiry warning, and 30, 15 or
        /// anything from 0 to 4 shows it.
        /// </summary>
        private int expireDate;

        public string strStatusCode;

        public string strErrorCode;

        private bool isAppReadOnlyMode;

        private bool isAppLocked;

        /// <summary>
        /// Zero means startup succeeded; Initialize sets 3, 4 or 5 for license failures, and
        /// MainWindowAfterLoad also handles 6, 7 and 8.
        /// </summary>
        private int errorCode;

        private int restCount;

        private bool isOverwriteAll;

        private int overWriteCount;

        private OfficeVersionEnum officeVersion;

        private string strMacAddress;

        private PopupMsgWindow msgWindow;

        private IntroWindow introWindow;

        private bool isLogin;

        private string strUserId;

        private string strUserPw;

        private string userUuid;

        private string strDownloadNoteId;

        public const string ProgramTitleWithVersion = "전자연구노트 소프트웨어 i-Note PC v3.1";

        private WindowLocationHelper windowLocationHelper;


        /// <summary>
        /// serverRequest is created before InitializeComponent. DataContext is pointed at the view
        /// model so the XAML bindings resolve against it. The intro window is only created here and
        /// shown later.
        /// </summary>
        public MainWindow()
        {
            this.serverRequest = new ServerRequest(this);

            InitializeComponent();
            this.DataContext = this._viewModel;
            this.introWindow = new IntroWindow();
            Loaded += MainWindow_Loaded;
            this.SourceInitialized += MainWindow_SourceInitialized;
        }

        /// <summary>
        /// SourceInitialized comes before Loaded; the location helper restores the saved position
        /// and is handed MainWindowAfterLoad as its completion callback.
        /// </summary>
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            windowLocationHelper = new WindowLocationHelper(this);
            windowLocationHelper.Restore(() =>
            {
                MainWindowAfterLoad();
            });
        }

        private void MainWindowAfterLoad()
        {
            // Waits at most one second and ignores the result, so startup goes on whether or not
            // Loaded has fired.
            this.loadFinishedSignal.WaitOne(TimeSpan.FromMilliseconds(1000));

            // Owning the intro window keeps it tied to the main window while Initialize runs.
            introWindow.Owner = this;
            introWindow.Show();
            this.Initialize();
            // CurrentProjectInfo is first assigned near the end of Initialize, so null here means
            // Initialize returned early after closing the window on a database or Office-version
            // failure.
            if (this.CurrentProjectInfo == null)
            {
                return;
            }
            if (this.isAppLocked)
            {
                SetMenuLocked();
            } else
            {
                SetMenuButton();
            }

            MainTab.ItemsSource = allTabs;
            msgWindow = new PopupMsgWindow();
            introWindow.Close();

            // Code 3 (no license info) opens the license dialog modally. Codes 4 and 5 show popups
            // "004" and "005". Code 6 passes the stored error and status codes with type 4. Codes
            // 7 and 8 reuse "005". Any other non-zero value shows nothing.
            if (this.errorCode != 0)
            {
                if (this.errorCode == 3)
                {
                    new LicenseCertificationWindow() { Owner = this }.ShowDialog();
                }
                else if (this.errorCode == 4)
                {
                    this.DrawPopupMsg("004", "", 3, null);
                }
                else if (this.errorCode == 5)
                {
                    this.DrawPopupMsg("005", "", 3, null);
                }
                else if (this.errorCode == 6)
                {
                    this.DrawPopupMsg(this.strErrorCode, this.strStatusCode, 4, null);
                }
                else if (this.errorCode == 7 || this.errorCode == 8)
                {
                    this.DrawPopupMsg("005", "", 3, null);
                }
            } else
            {
                // Loading the first project and starting the update run only when unlocked. The
                // expiry check still runs when locked with errorCode 0, which happens when
                // CertificateLicense does not return "success".
                if (!this.isAppLocked)
                {
                    this.LoadProjectDocumentList();
                    this.StartUpdateApplication();
                }

                if (expireDate >= 0)
                {
                    // For example, 30 shows the window, 20 does not, 4 and 0 do, and -1 is already
                    // excluded by the outer check.
                    if (expireDate == 30 || expireDate == 15 || expireDate < 5)
                    {
                        ExpiredDateWindow.ShowExpiredDateWindow(this, expireDate);
                    }
                }
            }

            // Reached on every path after the early return, including the error branches, so the
            // title is always set once startup gets this far.
            SetWindowTitle(null);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            logger.Info("MainWindow LOADED");

            this.loadFinishedSignal.Set();
        }

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Uses the first row of the active project grid. It stores a clone of that row's project
        /// data as CurrentProjectInfo, then loads notes, marks the current project, refreshes the
        /// menus and clears the note detail. GetNoteList is passed AppStatus.Person whatever the
        /// folder status is.
        /// </summary>
        private void LoadProjectDocumentList()
        {
            if (this.projectListCount > 0)
            {
                ContentInfo contentinfo = (ContentInfo)this.ProjectDataGrid.Items[0];
                this.CurrentProjectInfo = (ProjectInfoClass)contentinfo.ProjectData.Clone();
                this.GetNoteList(contentinfo.Uid, AppStatus.Person);
                this.SetCurrentProjectItem();
                this.SetMenuButton();
                this.ClearNoteDetailInfo();
            }
            else
            {
                logger.Info("과제 목록이 없음. folder = " + this._viewModel.CurFolderStatus.ToString());
            }
        }

        /// <summary>
        /// The order matters. Lists are created first so the bindings never see null. Config and
        /// images load before the directories are made. The database must initialize before any
        /// config or project reads. The license result decides isAppLocked and errorCode, which
        /// MainWindowAfterLoad reads afterwards.
        /// </summary>
        public void Initialize()
        {
            _viewModel.PersonalProjectList = new List<ProjectInfoClass>();
            this.exportNoteList = new List<NoteInfoClass>();
            this.fileList = new List<FileInfoClass>();
            _viewModel.SharedProjectList = new List<ProjectInfoClass>();
            this.sharedNoteInfoList = new List<NoteInfoClass>();
            this.personalNoteItems = new List<NoteInfo>();
            this.sharedNoteItems = new List<NoteInfo>();
            this.LoadConfig();
            this.imageHolder.LoadImage();
            this.CheckPrevisionVersionAppDirectory();
            this.ExistDirectory(CommonPathDefine.strDataPath);
            this.ExistDirectory(CommonPathDefine.strVinePath);
            this.fileManage.MakeDirectory(CommonPathDefine.strTempPath);
            this.fileManage.MakeDirectory(CommonPathDefine.strUploadPath);
            this.fileManage.MakeDirectory(CommonPathDefine.strDownloadPath);
            this.fileManage.MakeDirectory(CommonPathDefine.strDocumentsPath);
            this.fileManage.MakeDirectory(CommonPathDefine.strUserDocsPath);
            this.MakeUserDocsJson();
            this.fileManage.MakeDirectory(CommonPathDefine.strUpdatePath);
            this.CreateUpdateXml();
            // The temp and documents directories are created just above and then emptied, so each
            // run starts without leftover files there.
            this.DeleteFilesInDirectory(CommonPathDefine.strTempPath);
            this.DeleteFilesInDirectory(CommonPathDefine.strDocumentsPath);
            this.des = new DesClass("DES_KEY_PLACEHOLDER");
            this.db = new DataBaseClass();
            // On failure the window closes and Initialize returns before CurrentProjectInfo is
            // assigned, which makes MainWindowAfterLoad stop early.
            if (!this.db.InitDB())
            {
                MessageBox.Show("데이터 베이스 연동에 실패하였습니다. 관리자에게 문의 바랍니다.", "DB 오류");
                logger.Error("[Error] Database init failed!!");
                this.Close();
                return;
            }

            this.strMacAddress = Mac.GetMac();
            logger.Info("MAC = " + this.strMacAddress);
            this.officeVersion = OfficeVersionChecker.CheckOfficeVersion();
            // Without a detected Office version the window closes the same way as on a database
            // failure.
            if (this.officeVersion == OfficeVersionEnum.None)
            {
                logger.Error("오피스 버전 확인 불가");
                this.Close();
                return;
            }

            // InfoIsNone, Expired and Abnormal lock the app with codes 3, 4 and 5. Any other
            // result checks the license against the registry value; a result other than "success"
            // locks the app but leaves errorCode at 0, so no popup appears and only the menus are
            // locked.
            var tmp = this.SecurityCompareDate();
            if (tmp == SecurityCompareResultEnum.InfoIsNone)
            {
                logger.Error("[Error] Not exist product license infomation.");
                this.isAppLocked = true;
                this.errorCode = 3;
            }
            else if (tmp == SecurityCompareResultEnum.Expired)
            {
                logger.Error("[Error] Product license expired !!");
                this.isAppLocked = true;
                this.errorCode = 4;
            }
            else if (tmp == SecurityCompareResultEnum.Abnormal)
            {
                logger.Error("[Error] Not matched product license infomation.");
                this.isAppLocked = true;
                this.errorCode = 5;
            }
            else
            {
                if (this.CertificateLicense(RegistryClass.ReadRegistry("200"),
                    AppData.appCompany, "S", AppData.appLicenseKey) != "success")
                {
                    this.isAppLocked = true;
                }
                this.errorCode = 0;
            }

            // Registry value "300" is rewritten when it is blank or differs from the current
            // application path, so it follows where the program now runs from.
            string text = RegistryClass.ReadRegistry("300");
            if (string.IsNullOrWhiteSpace(text) || text != CommonPathDefine.strAppPath)
            {
                RegistryClass.WriteRegistry("300", CommonPathDefine.strAppPath);
            }

            // Read-only mode is decided only when unlocked; a null or "R" appType makes the app
            // read-only, and a locked app keeps the field's previous value.
            if (!this.isAppLocked)
            {
                if (AppData.appType == null || AppData.appType == "R")
                {
                    this.isAppReadOnlyMode = true;
                }
                else
                {
                    this.isAppReadOnlyMode = false;
                }
            }

            // Every info object is replaced with an empty instance before the config loaders fill
            // them, so later reads such as CurrentProjectInfo.PrjId do not hit null.
            this.CurrentUserInfo = new UserInfoClass();
            this.CurrentInspectorInfo = new InspectorInfoClass();
            this.CurrentProjectInfo = new ProjectInfoClass();
            this.SelectedProjectInfo = new ProjectInfoClass();
            this.SelectedNoteInfo = new NoteInfoClass();
            this.OverwriteNoteInfo = new NoteInfoClass();
            this.CurrentFileInfo = new FileInfoClass();
            this.SelectedFileInfo = new FileInfoClass();
            this.CurrentPreserveFileInfo = new FileInfoClass();
            this.SelectedPreserveFileInfo = new FileInfoClass();
            this.ExportPreserveFileInfo = new FileInfoClass();
            this.SignFileInfo = new FileInfoClass();
            this.InspectFileInfo = new FileInfoClass();
            this.DownloadFileInfo = new FileInfoClass();
            this.CurrentSignInfo = new SignInfoClass();
            this.GetUserConfig();
            this.GetInspectorConfig();
            this.GetSignFileInfo();
            this.GetInspectFileInfo();
            // The boolean result is ignored, so a failed query still shows whatever list came
            // back. The folder status is set to Person after the list view is filled.
            this.loadPersonalProjectList();
            this.SetProjectListView(_viewModel.PersonalProjectList, AppStatus.Person);
            this.CurFolderStatus = AppStatus.Person;
            logger.Debug("============ Initialize Ended ============");
        }

        /// <summary>
        /// SelectProjectList fills a local list through ref; the list is stored on the view model
        /// even when the call returns false.
        /// </summary>
        private bool loadPersonalProjectList()
        {
            var personalProjectList = new List<ProjectInfoClass>();
            var retVal = this.db.SelectProjectList(ref personalProjectList);
            _viewModel.PersonalProjectList = personalProjectList;
            return retVal;
        }

        /// <summary>
        /// Closes the license window first, then ends the whole process with exit code 0 rather
        /// than closing only this window.
        /// </summary>
        public void ApplicationClose(LicenseCertificationWindow window)
        {
            window.Close();
            Environment.Exit(0);
        }

        /// <summary>
        /// Clears every sign field to an empty string so the same SignInfoClass object can be
        /// reused for another note.
        /// </summary>
        private void InitSignInfo(ref SignInfoClass signInfo)
        {
            signInfo.NoteId = string.Empty;
            signInfo.ReqDate = string.Empty;
            signInfo.SignDate = string.Empty;
            signInfo.SignerName = string.Empty;
            signInfo.InspectDate = string.Empty;
            signInfo.InspectorName = string.Empty;
        }

        private void InitInspectorInfo(ref InspectorInfoClass inspectorInfo)
        {
            inspectorInfo.Id = string.Empty;
            inspectorInfo.Name = string.Empty;
            inspectorInfo.Password = string.Empty;
            inspectorInfo.FileId = string.Empty;
        }

        /// <summary>
        /// The checks run in order of precedence: read-only first, then locked, then no project
        /// selected, then the per-note states. Backup, new content and import start enabled only in
        /// the personal folder, and the later branches may turn them off. For example, with the app
        /// unlocked and writable, a project whose Status2 is not "L", and an unlocked note with
        /// Status "S", the result is new, open, save, save-as, print, inspect and certificate
        /// enabled and sign disabled.
        /// </summary>
        private void SetMenuButton()
        {
            logger.Info("CurFolderStatus = " + this.CurFolderStatus.ToString()
                + ", isReadonly = " + this.isAppReadOnlyMode.ToString()
                + ", isAppLocked = " + this.isAppLocked.ToString()
                + ", NoteId = " + this.CurrentNoteInfo.NoteId
                + ", isLockedDocument = " + this.CurrentNoteInfo.isLockedDocument.ToString()
            );
            this.btnServerSetting.IsEnabled = true;
            this.btnBackup.IsEnabled = this.CurFolderStatus == AppStatus.Person;
            this.btnNewContent.IsEnabled = this.CurFolderStatus == AppStatus.Person;
            this.btnContentImport.IsEnabled = this.CurFolderStatus == AppStatus.Person;
            // In read-only mode only print and export can be enabled, and only when a note id or a
            // project id, respectively, is present.
            if (this.isAppReadOnlyMode)
            {
                this.btnNewNote.IsEnabled = false;
                this.btnOpenNote.IsEnabled = false;
                this.btnSave.IsEnabled = false;
                this.btnSaveAs.IsEnabled = false;
                if (string.IsNullOrWhiteSpace(this.CurrentNoteInfo.NoteId))
                {
                    this.btnPrint.IsEnabled = false;
                }
                else
                {
                    this.btnPrint.IsEnabled = true;
                }
                this.btnNewContent.IsEnabled = false;
                this.btnContentImport.IsEnabled = false;
                if (string.IsNullOrWhiteSpace(this.CurrentProjectInfo.PrjId))
                {
                    this.btnContentExport.IsEnabled = false;
                }
                else
                {
                    this.btnContentExport.IsEnabled = true;
                }
                this.btnSign.IsEnabled = false;
                this.btnInspect.IsEnabled = false;
                this.btnCertificate.IsEnabled = false;
            }
            else if (this.isAppLocked)
            {
                SetMenuLocked();
            }
            else if (string.IsNullOrWhiteSpace(this.CurrentProjectInfo.PrjId))
            {
                this.btnContentExport.IsEnabled = false;
                this.btnSign.IsEnabled = false;
                this.btnInspect.IsEnabled = true;
                this.btnCertificate.IsEnabled = false;
                this.btnNewNote.IsEnabled = false;
                this.btnOpenNote.IsEnabled = false;
                this.btnSave.IsEnabled = false;
                this.btnSaveAs.IsEnabled = false;
                this.btnPrint.IsEnabled = false;
            }
            else
            {
                // A Status2 of "L" disables export for the whole project, whatever the note state
                // is.
                if (this.CurrentProjectInfo.Status2 == "L")
                {
                    this.btnContentExport.IsEnabled = false;
                }
                else
                {
                    this.btnContentExport.IsEnabled = true;
                }
                this.btnNewNote.IsEnabled = false;
                this.btnOpenNote.IsEnabled = false;
                this.btnSave.IsEnabled = false;
                this.btnSaveAs.IsEnabled = false;
                this.btnPrint.IsEnabled = false;
                // With a project but no note open, only new, open and inspect are offered.
                if (string.IsNullOrWhiteSpace(this.CurrentNoteInfo.NoteId))
                {
                    this.btnSign.IsEnabled = false;
                    this.btnInspect.IsEnabled = true;
                    this.btnCertificate.IsEnabled = false;
                    this.btnNewNote.IsEnabled = true;
                    this.btnOpenNote.IsEnabled = true;
                }
                else
                {
                    this.btnNewNote.IsEnabled = true;
                    this.btnOpenNote.IsEnabled = true;
                    this.btnSave.IsEnabled = true;
                    this.btnSaveAs.IsEnabled = true;
                    this.btnPrint.IsEnabled = true;
                    this.btnInspect.IsEnabled = true;
                    // A locked note turns off sign, inspect, certificate and save, but save-as and
                    // print stay enabled from the lines above.
                    if (this.CurrentNoteInfo.isLockedDocument)
                    {
                        this.btnSign.IsEnabled = false;
                        this.btnInspect.IsEnabled = false;
                        this.btnCertificate.IsEnabled = false;
                        this.btnSave.IsEnabled = false;
                    }
                    else if (this.CurrentNoteInfo.Status == "S")
                    {
                        this.btnSign.IsEnabled = false;
                        this.btnCertificate.IsEnabled = true;
                    }
                    else if (this.CurrentNoteInfo.Status == "I")
                    {
                        this.btnSign.IsEnabled = false;
                        this.btnCertificate.IsEnabled = true;
                    }
                    else if (this.CurrentNoteInfo.Status == "T")
                    {
                        this.btnSign.IsEnabled = false;
                        this.btnCertificate.IsEnabled = false;
                    }
                    else
                    {
                        this.btnSign.IsEnabled = true;
                        this.btnCertificate.IsEnabled = false;
                    }
                }
            }
            // Runs after every branch so that button colors match the IsEnabled values just set;
            // the locked branch also colors them inside SetMenuLocked.
            this.SetMenuButtonColor();
        }

        /// <summary>
        /// Swaps between the "MenuItemStyle" and "MenuItemStyleDisable" resources; FindResource
        /// throws if either key is missing from the resource lookup.
        /// </summary>
        private void SetMenuItemEnable(ref MenuItem item, bool isEnabled)
        {
            item.IsEnabled = isEnabled;
            if (isEnabled)
            {
                item.Style = (FindResource("MenuItemStyle") as Style);
                return;
            }
            item.Style = (FindResource("MenuItemStyleDisable") as Style);
        }

        /// <summary>
        /// Disables every document and project button. Server setting and backup are turned off
        /// only when the license key or app type is null; otherwise they keep their earlier state,
        /// such as the enabled server setting from SetMenuButton.
        /// </summary>
        private void SetMenuLocked()
        {
            this.btnNewNote.IsEnabled = false;
            this.btnOpenNote.IsEnabled = false;
            this.btnSave.IsEnabled = false;
            this.btnSaveAs.IsEnabled = false;
            this.btnPrint.IsEnabled = false;
            this.btnNewContent.IsEnabled = false;
            this.btnContentImport.IsEnabled = false;
            this.btnContentExport.IsEnabled = false;
            this.btnSign.IsEnabled = false;
            this.btnInspect.IsEnabled = false;
            this.btnCertificate.IsEnabled = false;
            if (AppData.appLicenseKey == null || AppData.appType == null)
            {
                this.btnServerSetting.IsEnabled = false;
                this.btnBackup.IsEnabled = false;
            }
            this.SetMenuButtonColor();
        }
    }
}
