/*
 * Turns a Base64 string back into text by decoding its bytes as UTF-8.
 */
using System;
using System.Text;

namespace iNotePC_v3.util
{
    class BASE64Helper
    {
        public static string Decode(string src)
        {
            byte[] decoded = Convert.FromBase64String(src);
            return System.Text.Encoding.UTF8.GetString(decoded);
        }
    }
}
