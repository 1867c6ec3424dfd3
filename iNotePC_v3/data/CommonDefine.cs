using System;
using System.IO;
using System.Windows.Media;

namespace iNotePC_v3.data
{
    /// <summary>
    /// This has the same value as CommunicationStatus.SUCCESS and EnumTypes.SERVER_SUCCESS.
    /// </summary>
    public static class CommonResult
    {
        // ServerRequest 요청 성공
        public const int RESULT_OK = 1;
    }

    /// <summary>
    /// 프로그램 디렉토리 설정
    /// </summary>
    public static class CommonPathDefine
    {
        /// <summary>
        /// BaseDirectory ends with a separator, so the install-relative paths below append names
        /// without adding one.
        /// </summary>
        public static readonly string strAppPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// This is the per-user roaming ApplicationData folder. Every data folder below, such as
        /// DB, Temp and Upload, is a direct subfolder of it.
        /// </summary>
        public static readonly string strBackupPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "JALDEVIA-i" + Path.DirectorySeparatorChar + "i-Note PC v3.1";
        public static readonly string strDataPath = strBackupPath + Path.DirectorySeparatorChar + "DB";
        public static readonly string strVinePath = strBackupPath + Path.DirectorySeparatorChar + "DataFile";

        public static readonly string strUpdatePath = strBackupPath + Path.DirectorySeparatorChar + "Update";
        public static readonly string strTempPath = strBackupPath + Path.DirectorySeparatorChar + "Temp";
        public static readonly string strUploadPath = strBackupPath + Path.DirectorySeparatorChar + "Upload";
        public static readonly string strDownloadPath = strBackupPath + Path.DirectorySeparatorChar + "Download";
        public static readonly string strDocumentsPath = strBackupPath + Path.DirectorySeparatorChar + "Documents";
        public static readonly string strUserDocsPath = strBackupPath + Path.DirectorySeparatorChar + "UserDocs";

        /// <summary>
        /// These three paths are relative to the install folder, not to the user data folder.
        /// </summary>
        public static readonly string strFontPath = strAppPath + "Fonts" + Path.DirectorySeparatorChar + "malgunbd.ttf";
        public static readonly string strJarFileName = strAppPath + "SignPDF.jar";
        public static readonly string strJavaExe = strAppPath + "OpenJDKJRE" + Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar + "java.exe";
    }

    /// <summary>
    /// 라이센스 및 버전 정보 (레지스트리, 라이선스 서버, 업데이트 서버에서 채운다)
    /// </summary>
    public static class AppData
    {
        /// <summary>
        /// These are static, mutable fields with no locking. Each stays null until something
        /// assigns it.
        /// </summary>
        public static string appLicenseKey;
        public static string appStartDate;
        public static string appEndDate;
        public static string appVersion;
        public static string appVersionDate;
        public static string appType;
        public static string appYear;
        public static string appCompany;

        public static string appNextVersion;
        public static string appNextDate;
        public static string appNextId;
        public static string appRestCount;
        public static string appNextDescription;
        public static string appFinalVersion;
        public static string appFinalRegDate;
    }

    public static class CommonBrush
    {
        public static readonly SolidColorBrush colorEnable = Frozen(63, 63, 63);
        public static readonly SolidColorBrush colorDiable = Frozen(168, 168, 168);

        public static readonly SolidColorBrush selectedFolderBackgroundBrush = Frozen(48, 117, 181);
        public static readonly SolidColorBrush selectedFolderforegroundBrush = Frozen(255, 255, 255);
        public static readonly SolidColorBrush unselectedFolderBackgroundBrush = Frozen(166, 166, 166);
        public static readonly SolidColorBrush unselectedFolderforegroundBrush = Frozen(0, 0, 0);

        /// <summary>
        /// These alias the same frozen instances as colorEnable and colorDiable, so they need no
        /// Freeze of their own.
        /// </summary>
        public static readonly SolidColorBrush inspectExistForegroundBrush = colorEnable;
        public static readonly SolidColorBrush inspectNotExistForegroundBrush = colorDiable;

        // Frozen brushes can be used from any thread.
        private static SolidColorBrush Frozen(byte r, byte g, byte b)
        {
            // Alpha 255 makes every brush fully opaque.
            SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(255, r, g, b));
            brush.Freeze();
            return brush;
        }
    }

    public static class TempLabelDefine
    {
        public const string END_TASK_SEARCH = "과제를 불러오는 중입니다. 잠시만 기다려 주세요.";
    }
}
