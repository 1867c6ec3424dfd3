/*
 * Checks and filters file names against Windows naming rules: reserved characters, control
 * characters and device names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace iNotePC_v3.util
{
    public class ReservedFilenameChecker
    {
        static IReadOnlyList<char> reservedCharacters = new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };
        static IReadOnlyList<string> reservedNames = new[] { "CON", "PRN", "AUX", "NUL", "COM1", "COM2", "COM3", "COM4", "LPT1", "LPT2", "LPT3" };

        public static bool HasInvalidChars(string filename)
        {
            // Characters 1 to 31 and any reserved character fail the name before the device-name
            // test.
            if (filename.Where(a => 0x01 <= a && a <= 0x1F).Any()
                || (reservedCharacters.Where(a => filename.Contains(a)).Any()))
            {
                return true;
            }

            // reserved name check
            if (reservedNames.Where(a => a == filename.ToUpper() || filename.ToUpper().StartsWith(a +".")).Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels typed input whose first character is reserved; control characters are not
        /// filtered here.
        /// </summary>
        public static void textboxInputEvent(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0 && reservedCharacters.Contains(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        public static bool IsReservedCharacters(char ch)
        {
            return reservedCharacters.Contains(ch);
        }

        /// <summary>
        /// Drops only reserved characters, so "a:b?.txt" becomes "ab.txt", while device names and
        /// control characters stay.
        /// </summary>
        public static string RemoveSpecialChars(string originalFilename)
        {
            return new string(originalFilename.ToCharArray().Where(a => !reservedCharacters.Contains(a)).ToArray());
        }
    }
}
