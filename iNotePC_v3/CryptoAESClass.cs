/*
 * Static helpers that AES-encrypt UTF-8 text to a Base64 string and reverse it, in 128-bit and
 * 256-bit key variants. Each variant uses CBC mode with PKCS7 padding and a fixed key derived from
 * one constant, so text encrypted by one method is readable only by its matching decrypt method.
 * Every method logs its start and end. Every method catches all exceptions, logs them, and returns
 * null, so callers must treat null as failure rather than expect an exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using log4net;

namespace iNotePC_v3
{
    class CryptoAESClass
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly string KEY = "PLACEHOLDER_KEY_0123456789ABCDEF";
        /// <summary>
        /// AES needs a 16-byte key for 128 bits and a 32-byte key for 256 bits. These prefixes are
        /// turned into key bytes with UTF-8, so the byte count depends on the characters staying
        /// single-byte.
        /// </summary>
        private static readonly string KEY_128 = KEY.Substring(0, 16);
        private static readonly string KEY_256 = KEY.Substring(0, 32);

        public static string encryptAES128(string plain)
        {
            logger.Debug("============ encryptAES128 Started ============");
            try
            {
                // A null argument makes GetBytes throw ArgumentNullException, which the catch
                // turns into a null result.
                byte[] plainText = UTF8Encoding.UTF8.GetBytes(plain);
                RijndaelManaged crypto = new RijndaelManaged();
                crypto.Mode = CipherMode.CBC;
                crypto.Padding = PaddingMode.PKCS7;
                crypto.KeySize = 128;

                string resultData = null;

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // decryptAES128 must pass the same key and IV arguments for a round trip to
                    // succeed.
                    using (ICryptoTransform transform = crypto.CreateEncryptor(UTF8Encoding.UTF8.GetBytes(KEY_128), UTF8Encoding.UTF8.GetBytes(KEY_128)))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainText, 0, plainText.Length);
                            // FlushFinalBlock writes the last padded block. Without it the output
                            // would lack its final 16 bytes and could not be decrypted. Example: a
                            // 5-byte input pads to one 16-byte block, which encodes to 24 Base64
                            // characters, and an empty input still yields one full padding block.
                            cryptoStream.FlushFinalBlock();
                            resultData = Convert.ToBase64String(memoryStream.ToArray());
                        }
                    }
                }

                logger.Debug("============ encryptAES128 Ended ============");

                return resultData;
            }
            catch (Exception ex)
            {
                logger.Error("[Error] encryptAES128", ex);
                return null;
            }
        }

        public static string decryptAES128(string encrypt)
        {
            logger.Debug("============ decryptAES128 Started ============");
            try
            {
                // Invalid Base64 throws FormatException, and a wrong key or damaged data fails
                // PKCS7 unpadding. The catch turns both into null.
                byte[] cipherResult = Convert.FromBase64String(encrypt);
                RijndaelManaged crypto = new RijndaelManaged();
                crypto.Mode = CipherMode.CBC;
                crypto.Padding = PaddingMode.PKCS7;
                crypto.KeySize = 128;

                string resultData = null;

                using (MemoryStream memoryStream = new MemoryStream(cipherResult))
                {
                    using (ICryptoTransform transform = crypto.CreateDecryptor(UTF8Encoding.UTF8.GetBytes(KEY_128), UTF8Encoding.UTF8.GetBytes(KEY_128)))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
                        {
                            // The ciphertext length is an upper bound for the plaintext, because
                            // padding adds between 1 and 16 bytes. Only the returned count of
                            // bytes is decoded as UTF-8. Example: 16 cipher bytes from "hello"
                            // decrypt to 5 bytes.
                            byte[] decrypBytes = new byte[cipherResult.Length];
                            int decryptedCount = cryptoStream.Read(decrypBytes, 0, decrypBytes.Length);
                            resultData = UTF8Encoding.UTF8.GetString(decrypBytes, 0, decryptedCount);
                        }
                    }
                }

                logger.Debug("============ decryptAES128 Ended ============");

                return resultData;
            }
            catch (Exception ex)
            {
                logger.Error("[Error] decryptAES128", ex);
                return null;
            }
        }

        public static string encryptAES256(string plain)
        {
            logger.Debug("============ encryptAES256 Started ============");
            try
            {
                byte[] plainText = UTF8Encoding.UTF8.GetBytes(plain);
                RijndaelManaged myAlg = new RijndaelManaged();
                myAlg.Mode = CipherMode.CBC;
                myAlg.Padding = PaddingMode.PKCS7;
                myAlg.KeySize = 256;

                MemoryStream encrypt = new MemoryStream();
                // Uses a 32-byte key with a 16-byte IV taken from the shorter prefix. The IV must
                // match AES's 16-byte block, and decryptAES256 uses the same pair.
                ICryptoTransform encryptor = myAlg.CreateEncryptor(UTF8Encoding.UTF8.GetBytes(KEY_256), UTF8Encoding.UTF8.GetBytes(KEY_128));
                CryptoStream cryptoStreamEncrypt = new CryptoStream(encrypt, encryptor, CryptoStreamMode.Write);

                cryptoStreamEncrypt.Write(plainText, 0, plainText.Length);
                // The padded final block is written here. ToArray is then read before the streams
                // are closed, so the result holds the whole ciphertext.
                cryptoStreamEncrypt.FlushFinalBlock();

                string resultData = Convert.ToBase64String(encrypt.ToArray());

                cryptoStreamEncrypt.Close();
                encrypt.Close();

                logger.Debug("============ encryptAES256 Ended ============");

                return resultData;
            }
            catch (Exception ex)
            {
                logger.Error("[Error] encryptAES256", ex);
                return null;
            }
        }

        public static string decryptAES256(string encrypt)
        {
            logger.Debug("============ decryptAES256 Started ============");
            try
            {
                byte[] encrypData = Convert.FromBase64String(encrypt);
                RijndaelManaged myAlg = new RijndaelManaged();
                myAlg.Mode = CipherMode.CBC;
                myAlg.Padding = PaddingMode.PKCS7;
                myAlg.KeySize = 256;

                // Create a decryptor to perform the stream transform.
                MemoryStream decrypt = new MemoryStream(encrypData);
                // Must mirror encryptAES256's key and IV arguments, or unpadding fails and the
                // method returns null.
                ICryptoTransform decryptor = myAlg.CreateDecryptor(UTF8Encoding.UTF8.GetBytes(KEY_256), UTF8Encoding.UTF8.GetBytes(KEY_128));
                CryptoStream cryptoStreamDecrypt = new CryptoStream(decrypt, decryptor, CryptoStreamMode.Read);
                // Sized to the ciphertext length, which is never smaller than the unpadded
                // plaintext.
                byte[] decrypted = new Byte[encrypData.Length];
                int decryptedByteCount = cryptoStreamDecrypt.Read(decrypted, 0, decrypted.Length);
                string resultData = UTF8Encoding.UTF8.GetString(decrypted, 0, decryptedByteCount);
                cryptoStreamDecrypt.Close();
                decrypt.Close();

                logger.Debug("============ decryptAES256 Ended ============");

                return resultData;
            }
            catch (Exception ex)
            {
                logger.Error("[Error] decryptAES256", ex);
                return null;
            }
        }
    }
}
