/*
 * Converts a byte count into a value rounded to two decimals plus a unit label, choosing the
 * largest unit the count exceeds. Both results come back through the ref parameters.
 */
using System;

namespace BridaRex.Utils
{
    class SizeUtils
    {
        const ulong KB_SIZE = 1024;
        /// <summary>
        /// Only KB is a power of two; MB and above are 1,024 times a power of 1,000. The divisions
        /// use these exact factors.
        /// </summary>
        const ulong MB_SIZE = 1024000;
        const ulong GB_SIZE = 1024000000;
        const ulong TB_SIZE = 1024000000000;
        const ulong PB_SIZE = 1024000000000000;

      
        public const string BYTE_STRING = "B";
        public const string KB_STRING = "KB";
        public const string MB_STRING = "MB";
        public const string GB_STRING = "GB";
        public const string TB_STRING = "TB";
        public const string PB_STRING = "PB";

        public static void GetSizeFromBytes(ulong _dwBytes, ref double _dwSizeOut, ref string _strUnits)
        {
            double tmpBytes = _dwBytes;

            _dwSizeOut = 0;
            _strUnits = "B";

            // The comparisons are strict. Exactly 1,024 bytes stays as 1024 B, while 2,048,000
            // bytes is above MB_SIZE and gives 2 MB.
            if (_dwBytes > PB_SIZE)
            {
                _dwSizeOut = Math.Round(tmpBytes / (PB_SIZE), 2);
                _strUnits = PB_STRING;
            }
            else if (_dwBytes > TB_SIZE)
            {
                _dwSizeOut = Math.Round(tmpBytes / (TB_SIZE), 2);
                _strUnits = TB_STRING;
            }
            else if (_dwBytes > GB_SIZE)
            {
                _dwSizeOut = Math.Round(tmpBytes / (GB_SIZE), 2);
                _strUnits = GB_STRING;
            }
            else if (_dwBytes > MB_SIZE)
            {
                _dwSizeOut = Math.Round(tmpBytes / (MB_SIZE), 2);
                _strUnits = MB_STRING;
            }
            else if (_dwBytes > KB_SIZE)
            {
                _dwSizeOut = Math.Round((tmpBytes / KB_SIZE), 2);
                _strUnits = KB_STRING;
            }
            else
            {
                // Counts up to 1,024 are returned unchanged, with the B unit set above.
                _dwSizeOut = _dwBytes;
            }
        }

    }
}
