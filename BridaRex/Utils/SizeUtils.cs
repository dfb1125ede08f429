/*
 * Turns a byte count into a value rounded to two decimals plus a unit label. It picks the largest
 * unit whose threshold the count strictly exceeds, using the thresholds exactly as written, for
 * example 1,024,000 for MB.
 */
using System;

namespace BridaRex.Utils
{
	class SizeUtils
	{
        private const ulong KB_SIZE = 1024;
        private const ulong MB_SIZE = 1024000;
        private const ulong GB_SIZE = 1024000000;
        private const ulong TB_SIZE = 1024000000000;
        private const ulong PB_SIZE = 1024000000000000;

        public const string BYTE_STRING = "B";
        public const string KB_STRING = "KB";
        public const string MB_STRING = "MB";
        public const string GB_STRING = "GB";
        public const string TB_STRING = "TB";
        public const string PB_STRING = "PB";

        public static void GetSizeFromBytes(UInt64 _dwBytes, ref double _dwSizeOut, ref string _strUnits)
        {
            // No units convertion
            double bytes = _dwBytes;
            _dwSizeOut = 0;
            _strUnits = BYTE_STRING;

            // Because the test is a strict >, a count equal to a threshold stays in the lower
            // unit. 1,024 bytes gives 1024 B, 1,536 gives 1.5 KB, and 5,000,000 gives 5,000,000 /
            // 1,024,000 ≈ 4.88 MB.
            if (_dwBytes > PB_SIZE) // PB
            {
                _dwSizeOut = Math.Round((((double)bytes) / PB_SIZE), 2);
                _strUnits = PB_STRING;
            }
            else if (_dwBytes > TB_SIZE) //TB
            {
                _dwSizeOut = Math.Round((((double)bytes) / TB_SIZE), 2);
                _strUnits = TB_STRING;
            }
            else if (_dwBytes > GB_SIZE) //GB
            {
                _dwSizeOut = Math.Round((((double)bytes) / GB_SIZE), 2);
                _strUnits = GB_STRING;
            }
            else if (_dwBytes > MB_SIZE) //MB
            {
                _dwSizeOut = Math.Round((((double)bytes) / MB_SIZE), 2);
                _strUnits = MB_STRING;
            }
            else if (_dwBytes > KB_SIZE) //KB
            {
                _dwSizeOut = Math.Round((((double)bytes) / KB_SIZE), 2);
                _strUnits = KB_STRING;
            }
            else
            {
                // Counts up to 1,024 are returned unchanged, in B.
                _dwSizeOut = _dwBytes;
            }
        }
    }
}
