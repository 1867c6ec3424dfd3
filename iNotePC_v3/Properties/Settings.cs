using System.Configuration;

namespace iNotePC_v3.Properties
{
    /// <summary>
    /// The settings the main app reads and saves (user.config). Every server defaults to 127.0.0.1, one port each.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// Changes reach user.config only when Save is called.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        // 공용 서버 (로그인, 과제, 노트, 파일)
        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string ServerIP { get { return (string)this["ServerIP"]; } set { this["ServerIP"] = value; } }
        /// <summary>
        /// Each indexer key must equal its property name, or the get or set throws at run time.
        /// Ports are stored as text, so nothing here checks that they are numeric.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("8080")]
        public string ServerPort { get { return (string)this["ServerPort"]; } set { this["ServerPort"] = value; } }

        // 라이선스 서버 (verify.do)
        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string ls_ServerIP { get { return (string)this["ls_ServerIP"]; } set { this["ls_ServerIP"] = value; } }
        [UserScopedSetting, DefaultSettingValue("8081")]
        public string ls_ServerPort { get { return (string)this["ls_ServerPort"]; } set { this["ls_ServerPort"] = value; } }

        // 업데이트 서버 (update.do)
        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string up_ServerIP { get { return (string)this["up_ServerIP"]; } set { this["up_ServerIP"] = value; } }
        [UserScopedSetting, DefaultSettingValue("8082")]
        public string up_ServerPort { get { return (string)this["up_ServerPort"]; } set { this["up_ServerPort"] = value; } }

        // 시점확인 서버 (timestamp.do, LinkType "0")
        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string ts_ServerIP { get { return (string)this["ts_ServerIP"]; } set { this["ts_ServerIP"] = value; } }
        [UserScopedSetting, DefaultSettingValue("8083")]
        public string ts_ServerPort { get { return (string)this["ts_ServerPort"]; } set { this["ts_ServerPort"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ts_provider { get { return (string)this["ts_provider"]; } set { this["ts_provider"] = value; } }

        // 시점확인 접속: "0" 직접 접속, "1" 공용서버를 통해서 접속
        [UserScopedSetting, DefaultSettingValue("0")]
        public string LinkType { get { return (string)this["LinkType"]; } set { this["LinkType"] = value; } }

        // 공용 서버 로그인 정보
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoLogin { get { return (bool)this["AutoLogin"]; } set { this["AutoLogin"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string UserID { get { return (string)this["UserID"]; } set { this["UserID"] = value; } }
        /// <summary>
        /// These are user-scoped, so each Windows user keeps a separate saved ID and password in
        /// their own user.config.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }

        // 프로그램 정보 (Version, VersionDate, Company, User 는 레지스트리에서 다시 채운다)
        [UserScopedSetting, DefaultSettingValue("전자연구노트 소프트웨어")]
        public string Title { get { return (string)this["Title"]; } set { this["Title"] = value; } }
        /// <summary>
        /// Resources.ApplicationDisplayName is a separate constant. Changing AppName or Version
        /// here leaves it as it is.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("i-Note PC")]
        public string AppName { get { return (string)this["AppName"]; } set { this["AppName"] = value; } }
        [UserScopedSetting, DefaultSettingValue("v3.1")]
        public string Version { get { return (string)this["Version"]; } set { this["Version"] = value; } }
        [UserScopedSetting, DefaultSettingValue("20260801")]
        public string VersionDate { get { return (string)this["VersionDate"]; } set { this["VersionDate"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string Copyright { get { return (string)this["Copyright"]; } set { this["Copyright"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string Company { get { return (string)this["Company"]; } set { this["Company"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string User { get { return (string)this["User"]; } set { this["User"] = value; } }

        // 서명, 점검 창에 보이는 값
        [UserScopedSetting, DefaultSettingValue("")]
        public string SignType { get { return (string)this["SignType"]; } set { this["SignType"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string SignPage { get { return (string)this["SignPage"]; } set { this["SignPage"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string InspectType { get { return (string)this["InspectType"]; } set { this["InspectType"] = value; } }

        // WindowLocationHelper 가 저장하는 창 위치 (JSON)
        [UserScopedSetting, DefaultSettingValue("")]
        public string MainWindowLocation { get { return (string)this["MainWindowLocation"]; } set { this["MainWindowLocation"] = value; } }
    }
}
