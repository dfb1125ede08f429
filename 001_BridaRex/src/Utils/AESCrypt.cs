/*
 * Encrypts and decrypts files and strings with AES using one fixed key and IV held by a single
 * shared instance. Encrypted files start with a plain ASCII marker followed by the ciphertext.
 * IsEncrypted checks for that marker and leaves the stream positioned just past it, so the
 * decrypting reads that follow start at the ciphertext. GetDecryptedFileStream returns either a
 * decrypting stream or the raw file, depending on that check. String encryption writes no marker
 * and yields bare ciphertext bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BridaRex.Utils
{
    class AESCrypt
    {
        /// <summary>
        /// 32 bytes, so AesManaged runs AES-256; the same key serves every method, so data
        /// encrypted here can only be read back by this class.
        /// </summary>
        private byte[] AESKey = {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// 16 bytes, one AES block, as AesManaged requires; it is reused for every file and string.
        /// </summary>
        byte[] IV = {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// Its 10 ASCII bytes are written unencrypted ahead of the ciphertext by EncryptFile and
        /// compared by IsEncrypted.
        /// </summary>
        private const string FileMark = "UAConsole:";

        private static AESCrypt _AESCrypt;
        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards.
        /// </summary>
        public static AESCrypt GetAESCrypt()
        {
            if (_AESCrypt == null)
                return _AESCrypt = new AESCrypt();

            return _AESCrypt;
        }

        /// <summary>
        /// A file shorter than the marker leaves the unread bytes zero, so it fails the comparison.
        /// Any exception, such as an unseekable stream, is swallowed and reported as false.
        /// </summary>
        private bool IsEncrypted(Stream fileStream)
        {
            try
            {
                var bytesFromFile = new byte[FileMark.Length];
                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.Read(bytesFromFile, 0, FileMark.Length);
                if (Encoding.ASCII.GetString(bytesFromFile) == FileMark)
                {
                    // The stream is not rewound here, so a caller's decryptor reads from byte 10,
                    // just after the marker.
                    return true;
                }
                else
                {
                    // Rewinding lets a caller read an unmarked file from its start as plain data.
                    fileStream.Seek(0, SeekOrigin.Begin);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns null if opening the file or building the stream throws. The caller owns the
        /// returned stream and must dispose it, which also closes the file.
        /// </summary>
        public System.IO.Stream GetDecryptedFileStream(string filePath)
        {
            using (var csp = new AesManaged())
            {
                csp.Key = AESKey;
                csp.IV = IV;

                var decryptor = csp.CreateDecryptor(csp.Key, csp.IV);
                try
                {
                    var fsInputFile = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                    if (IsEncrypted(fsInputFile))
                    {
                        // The wrapper keeps the transform and the algorithm so that disposing the
                        // returned stream releases them with the file.
                        var cryptoStream = new ReturnableCryptoStream(fsInputFile, decryptor, CryptoStreamMode.Read, csp);
                        return cryptoStream;
                    }

                    return fsInputFile;
                }
                catch (Exception)
                {

                }
            }
            return null;
        }

        /// <summary>
        /// With the default CBC mode and PKCS7 padding, a 20-byte source gives 32 bytes of
        /// ciphertext, making a 42-byte target that includes the marker.
        /// </summary>
        public void EncryptFile(string sourceFilePath, string targetFilePath)
        {
            using (var csp = new AesManaged())
            {
                csp.Key = AESKey;
                csp.IV = IV;

                var encryptor = csp.CreateEncryptor(csp.Key, csp.IV);
                try
                {
                    var fsOutputFile = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write);

                    // Insert our mark in order to be able to check in the future if it´s encrypted.
                    byte[] markBytes = Encoding.ASCII.GetBytes(FileMark);
                    // The marker is written straight to the file before the CryptoStream wraps it,
                    // so it stays readable.
                    fsOutputFile.Write(markBytes, 0, markBytes.Length);

                    // Disposing the CryptoStream writes the final padded block and closes
                    // fsOutputFile.
                    using (var cryptoStream = new CryptoStream(fsOutputFile, encryptor, CryptoStreamMode.Write))
                    {
                        using (var fsInputFile = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                        {
                            fsInputFile.CopyTo(cryptoStream);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// An unmarked source creates no target file at all, and the method does not report this.
        /// </summary>
        public void DecryptFile(string sourceFilePath, string targetFilePath)
        {
            using (var csp = new AesManaged())
            {
                csp.Key = AESKey;
                csp.IV = IV;

                var decryptor = csp.CreateDecryptor(csp.Key, csp.IV);
                try
                {
                    using (var fsInputFile = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                    {
                        if (IsEncrypted(fsInputFile))
                        {
                            var fsOutputFile = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write);

                            using (var cryptoStream = new CryptoStream(fsOutputFile, decryptor, CryptoStreamMode.Write))
                            {
                                fsInputFile.CopyTo(cryptoStream);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Empty input throws ArgumentNullException as well as null input. The result carries no
        /// marker.
        /// </summary>
        public byte[] EncryptString(string plainText)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");

            byte[] encrypted;
            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = AESKey;
                aesAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                var msEncrypt = new MemoryStream();
                var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
                // The StreamWriter encodes as UTF-8. Disposing it flushes through csEncrypt so the
                // final padded block reaches msEncrypt.
                using (var swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(plainText);
                }
                // MemoryStream.ToArray still works after the stream has been closed by the
                // writer's disposal.
                encrypted = msEncrypt.ToArray();
            }
            return encrypted;
        }

        /// <summary>
        /// Expects the bare ciphertext made by EncryptString, without the file marker. A wrong key,
        /// an altered input or a truncated input makes the padding check throw
        /// CryptographicException.
        /// </summary>
        public string DecryptString(byte[] cipherText)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");

            string plaintext = null;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = AESKey;
                aesAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                var msDecrypt = new MemoryStream(cipherText);
                var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
                using (var srDecrypt = new StreamReader(csDecrypt))
                {
                    plaintext = srDecrypt.ReadToEnd();
                }
            }

            return plaintext;
        }

        #region AESCrypt
        /// <summary>
        /// A CryptoStream that owns the transform and the algorithm it was built from, letting
        /// GetDecryptedFileStream hand out a stream with no further cleanup needed by the caller.
        /// </summary>
        private class ReturnableCryptoStream : CryptoStream
        {
            private readonly ICryptoTransform _transform;
            private readonly IDisposable _algorithom;

            public ReturnableCryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode, IDisposable algorithm)
                : base(stream, transform, mode)
            {
                _transform = transform;
                _algorithom = algorithm;
            }

            protected override void Dispose(bool disposing)
            {
                // The base stream is disposed first so it finishes with the transform and closes
                // the file before the transform is released.
                base.Dispose(disposing);

                if (disposing)
                {
                    if (_transform != null)
                        _transform.Dispose();

                    if (_algorithom != null)
                        _algorithom.Dispose();
                }
            }
        }
        #endregion
    }
}
