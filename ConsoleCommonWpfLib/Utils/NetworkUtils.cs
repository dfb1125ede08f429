using System;
using System.Linq;
using System.Net;

namespace ConsoleCommonWpfLib.Utils
{
    /// <summary>
    /// Utils methods for network operations
    /// </summary>
    public static class NetworkUtils
    {
        /// <summary>
        /// Converts a string IP Bytes representation into a formatted IP representation.
        /// </summary>
        /// <param name="ipBytes">IP bytes to convert</param>
        /// <param name="useCompressedIPv6">Indicates if IPv6 decompression format must be used.</param>
        /// <returns>Formatted IP bytes.</returns>
        public static string ConvertIpBytesToString(byte[] ipBytes, bool useCompressedIPv6 = true)
        {
            if (ipBytes == null)
                throw new ArgumentNullException(nameof(ipBytes));

            //  Check if ipBytes is an IPv4 address
            if (ipBytes.Length == 4)
            {
                return new IPAddress(ipBytes).ToString();
            }
            else if (ipBytes.Length == 16) //  Check if ipBytes is an IPv6 address (16 bytes)
            {
                if (useCompressedIPv6)
                {
                    // IPAddress formats 16 bytes in the compressed form, where runs of zero groups
                    // collapse to "::".
                    return new IPAddress(ipBytes).ToString();
                }
                else
                {
                    // Expanded form writes every group as four hex digits and never uses "::". For
                    // example, bytes 0x20,0x01 give "2001" and 0x00,0x0a give "000a", so the
                    // result is always 8 groups and 7 colons, 39 characters.
                    string[] ipv6Parts = new string[8];
                    for (int i = 0; i < 8; i++)
                    {
                        // Combine pairs of bytes into a 16-bit hexadecimal string
                        ushort part = (ushort)((ipBytes[i * 2] << 8) | ipBytes[i * 2 + 1]);
                        ipv6Parts[i] = part.ToString("x4"); // Ensures 4 hex digits with leading zeros
                    }
                    return string.Join(":", ipv6Parts);
                }
            }
            else
            {
                // Any other length, including an empty array, is rejected.
                throw new ArgumentException("The IP address must be 4 bytes (IPv4) or 16 bytes (IPv6).");
            }
        }
    }
}
