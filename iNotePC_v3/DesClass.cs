/*
 * DES encryption and decryption of text with a key supplied at construction. Encryption turns
 * UTF-8 bytes into a Base64 string, and decryption turns Base64 back into UTF-8 text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace iNotePC_v3
{
    /// <summary>
    /// DES 암호화, 복호화 클래스
    /// </summary>
    public class DesClass
    {
        private byte[] Key { get; set; }

        /// <summary>
        /// The key string becomes ASCII bytes. DES accepts only an 8-byte key, so any other length
        /// fails when result assigns it to the provider.
        /// </summary>
        public DesClass(string key)
        {
            Key = Encoding.ASCII.GetBytes(key);
        }

        public enum DesType
        {
            Encrypt,
            Decrypt
        }

        /// <summary>
        /// DES 암호화, 복호화
        /// </summary>
        /// <param name="type">암호화, 복호화 타입</param>
        /// <param name="input">입력값</param>
        /// <returns>암호화/복호화 값</returns>
        public string result(DesType type, string input)
        {
            // The same key bytes are also passed as the IV, so both sides of a round trip must be
            // built with the same key string.
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider() { Key = Key, IV = Key };
            MemoryStream memoryStream = new MemoryStream();
            // Picks the transform and its input bytes from the direction. Encrypt takes the UTF-8
            // bytes of the text, and decrypt takes the Base64-decoded bytes. A null input throws
            // here, since this method does not catch.
            var base64Bytes = new { transform = (type.Equals(DesType.Encrypt)) ? DES.CreateEncryptor() : DES.CreateDecryptor(), data = (type.Equals(DesType.Encrypt)) ? Encoding.UTF8.GetBytes(input.ToCharArray()) : System.Convert.FromBase64String(input) };
            CryptoStream cryptoStream = new CryptoStream(memoryStream, base64Bytes.transform, CryptoStreamMode.Write);
            cryptoStream.Write(base64Bytes.data, 0, base64Bytes.data.Length);
            cryptoStream.FlushFinalBlock();

            // Reverses the input conversion. Decrypt output is read as UTF-8, and encrypt output
            // is Base64-encoded. Example: a 3-byte input pads to one 8-byte block, which becomes
            // 12 Base64 characters.
            return (!type.Equals(DesType.Encrypt)) ? Encoding.UTF8.GetString(memoryStream.ToArray()) : System.Convert.ToBase64String(memoryStream.ToArray());
        }
    }
}
