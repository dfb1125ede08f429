/*
 * Hashes a stream from its current position with MD5 and returns lowercase hex without dashes; for
 * example, hash bytes AB 01 are formatted as ab01.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Hydra.Sdk.Vpn.Utility
{
    internal static class StreamHashCalculator
    {
        internal static string Calculate(Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
