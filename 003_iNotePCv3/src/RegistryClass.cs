/*
 * Stores, reads and removes string values under one fixed settings subkey of HKEY_CURRENT_USER.
 * WriteRegistry creates that subkey when it is missing, while CheckRegistry and ReadRegistry only
 * open it and treat a missing subkey like a missing value. ReadRegistry returns an empty string in
 * both cases, so a caller that must tell an unset value from an empty one calls CheckRegistry
 * first. The parameterless DeleteRegistry clears a fixed list of value names, and the overload
 * clears a single name.
 */
using System;
using Microsoft.Win32;


namespace iNotePC_v3
{
    /// <summary>
    /// 레지스트리 처리를 담당하는 클래스
    /// </summary>
    class RegistryClass
    {
        /// <summary>
        /// 레지스트리에 key-value를 등록한다.
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        public static void WriteRegistry(string key, string value)
        {
            //프로그램 설정 위치에 키를 가져옴, 없을 경우 생성해서 가져옴
            RegistryKey regkey = Registry.CurrentUser.CreateSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.0", RegistryKeyPermissionCheck.ReadWriteSubTree);

            // The value is stored as REG_SZ, and writing a name that already exists replaces its
            // old value.
            regkey.SetValue(key, value, RegistryValueKind.String);

            regkey.Close();
        }
        
        /// <summary>
        /// 레지스트리에 key값이 있는지 확인하고 return
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool CheckRegistry(string key)
        {
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.0", true);

            // A value that holds an empty string still counts as present, because GetValue returns
            // null only when the name is absent.
            if (regKey != null && regKey.GetValue(key) != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 레지스트리에서 key에 대한 value를 반환한다.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ReadRegistry(string key)
        {
            RegistryKey regKey = Registry.CurrentUser;
            regKey = regKey.OpenSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.0", true);

            // Before anything has been written the subkey does not exist, so this returns ""
            // rather than null.
            if (regKey == null)
            {
                return "";
            }
            else
            {
                if (regKey.GetValue(key) != null)
                {
                    // Convert.ToString turns a non-string value into text; for example, a DWORD
                    // holding 1 comes back as "1".
                    return Convert.ToString(regKey.GetValue(key));
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 레지스트리를 초기화한다.
        /// (설치 프로그램 테스트시 사용)
        /// </summary>
        public static void DeleteRegistry()
        {
            RegistryKey regkey = Registry.CurrentUser.OpenSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.0", RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (regkey == null) return;

            // Passing false means a name that is not there raises no error, so this can run on a
            // partly filled key or run twice.
            regkey.DeleteValue("100", false);
            regkey.DeleteValue("101", false);
            regkey.DeleteValue("102", false);
            regkey.DeleteValue("200", false);
            regkey.DeleteValue("201", false);
            regkey.DeleteValue("202", false);
            regkey.DeleteValue("203", false);
            regkey.DeleteValue("204", false);
            regkey.DeleteValue("300", false);
            regkey.DeleteValue("301", false);


            regkey.DeleteValue("UserName", false);
            regkey.DeleteValue("Company", false);
            regkey.DeleteValue("Type", false);
         

            regkey.Close();
        }


        public static void DeleteRegistry(string value)
        {
            // CreateSubKey creates the subkey if it is missing, so a call on a fresh profile
            // leaves an empty subkey behind.
            RegistryKey regkey = Registry.CurrentUser.CreateSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.0", RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (regkey == null) return;
            regkey.DeleteValue(value, false);
            regkey.Close();
        }
     
     

    }



}
