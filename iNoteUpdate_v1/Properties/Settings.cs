using System.Configuration;

namespace iNoteUpdate_v1.Properties
{
    /// <summary>
    /// The updater's own settings: the address of the update server (update.do, file.do).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one instance so that threads reading or writing these settings
        /// share it under a lock.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string ServerIP
        {
            get { return (string)this["ServerIP"]; }
            set { this["ServerIP"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8082")]
        public string ServerPort
        {
            get { return (string)this["ServerPort"]; }
            set { this["ServerPort"] = value; }
        }
    }
}
