using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;

namespace iNotePC_v3
{
    class RegistryClass
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The values of the key as UpdateRegistry found them, for RollbackRegistry
        /// </summary>
        private static Dictionary<string, object> registryBackup = new Dictionary<string, object>();

        /// <summary>
        /// 레지스트리 저장 메소드
        /// </summary>
        public static void WriteRegistry(string key, string value)
        {
            // CreateSubKey opens the key or creates it when absent, so the first write on a new
            // machine still succeeds.
            RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"Software\\JALDEVIA-i\\i-Note PC v3.1", RegistryKeyPermissionCheck.ReadWriteSubTree);

            regkey.SetValue(key, value, RegistryValueKind.String);
            regkey.Close();
        }

        /// <summary>
        /// 레지스트리에 데이터가 있는지 없는지 확인하는 로직
        /// </summary>
        public static bool CheckRegistryExists(string key)
        {
            try
            {
                // OpenSubKey returns null for a missing key instead of throwing. Access and other
                // errors are logged and reported as false.
                using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey(@"Software\\JALDEVIA-i\\i-Note PC v3.1", true))
                {
                    if (regkey == null)
                    {
                        // 서브 키가 존재하지 않음
                        return false;
                    }

                    // Only a missing value reads as null. A value stored as an empty string still
                    // counts as existing.
                    if (regkey.GetValue(key) != null)
                    {
                        // 값이 존재하는 경우
                        return true;
                    }

                    // 값이 존재하지 않는 경우
                    return false;
                }
            }
            catch (UnauthorizedAccessException)
            {
                logger.Error("권한이 부족하여 레지스트리에 접근할 수 없습니다.");
                return false;
            }
            catch (Exception ex)
            {
                logger.Error($"오류 발생: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 레지스트리 조회 메소드
        /// </summary>
        public static string ReadRegistry(string key)
        {
            RegistryKey regkey = Registry.CurrentUser;
            regkey = regkey.OpenSubKey(@"Software\\JALDEVIA-i\\i-Note PC v3.1", true);

            if (regkey == null)
                return "";

            // A missing key and a missing value both give "", the same result as a stored empty
            // string.
            if (regkey.GetValue(key) != null)
                return Convert.ToString(regkey.GetValue(key));

            return "";
        }

        /// <summary>
        /// 레지스트리 삭제 메소드
        /// </summary>
        public static void DeleteRegistry(string value)
        {
            RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"Software\\JALDEVIA-i\\i-Note PC v3.1", RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (regkey == null)
                return;

            // With false, removing a value that is not there is ignored rather than thrown.
            regkey.DeleteValue(value, false);
            regkey.Close();
        }


        /// <summary>
        /// 업데이트 시작 전 레지스트리 정리 (v3.0 -> v3.1)
        /// Values of the v3.0 key that the v3.1 key lacks are copied over, then the values are kept for RollbackRegistry.
        /// </summary>
        public static void UpdateRegistry()
        {
            using (RegistryKey oldkey = Registry.CurrentUser.OpenSubKey(@"Software\\JALDEVIA-i\\i-Note PC v3.0"))
            using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"Software\\JALDEVIA-i\\i-Note PC v3.1", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (oldkey != null)
                {
                    foreach (string name in oldkey.GetValueNames())
                    {
                        if (regkey.GetValue(name) == null)
                            regkey.SetValue(name, oldkey.GetValue(name), oldkey.GetValueKind(name));
                    }
                }

                registryBackup = new Dictionary<string, object>();
                foreach (string name in regkey.GetValueNames())
                    registryBackup[name] = regkey.GetValue(name);
            }
        }

        /// <summary>
        /// 백업한 레지스트리 값 복원 (재설치 후)
        /// </summary>
        public static void RestoreRegistry(Dictionary<string, object> backup)
        {
            using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"Software\\JALDEVIA-i\\i-Note PC v3.1", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                foreach (KeyValuePair<string, object> pair in backup)
                    regkey.SetValue(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// 업데이트 실패 시 레지스트리를 UpdateRegistry 당시의 값으로 되돌림
        /// </summary>
        public static void RollbackRegistry()
        {
            using (RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"Software\\JALDEVIA-i\\i-Note PC v3.1", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                foreach (string name in regkey.GetValueNames())
                {
                    if (!registryBackup.ContainsKey(name))
                        regkey.DeleteValue(name, false);
                }
            }

            RestoreRegistry(registryBackup);
        }
    }
}
