using log4net;
using System;
using System.Reflection;
using Microsoft.Win32;

namespace iNotePC_v3
{
    class RegistryClass
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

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

    }
}
