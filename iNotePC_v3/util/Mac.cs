/*
 * Reads the physical address of the first network interface the system lists and writes it as
 * hyphen-separated pairs of characters.
 */
using System.Net.NetworkInformation;
using System.Text;

namespace iNotePC_v3.util
{
    class Mac
    {

        private static string GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()[0].GetPhysicalAddress().ToString();
        }

        /// <summary>
        /// A hyphen goes before every odd-numbered character except the first, so "001A2B" becomes
        /// "00-1A-2B".
        /// </summary>
        public static string GetMacFormat(string str)
        {
            var sb = new StringBuilder();

            char[] array = str.ToCharArray();
            for (int i = 0; i < array.Length; i++)
            {
                var pos = i + 1;
                if (sb.Length > 0 && pos % 2 != 0)
                {
                    sb.Append("-");
                }

                sb.Append(array[i].ToString());
            }

            return sb.ToString();
        }

        public static string GetMac()
        {
            return GetMacFormat(GetMacAddress());
        }
    }
}
