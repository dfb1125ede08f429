/*
 * Encrypts and decrypts files and strings with AES, using one fixed 32-byte key and 16-byte IV
 * shared through a lazily created instance. An encrypted file is the ASCII marker followed by the
 * ciphertext. IsEncrypted checks for that marker and leaves the stream either just past it or
 * rewound to the start, so the read and decrypt paths can copy from the current position without
 * handling the prefix themselves. GetDecryptedFileStream relies on this to return either a
 * decrypting stream or the raw file stream. The string methods round-trip text through a
 * StreamWriter and StreamReader.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BridaRex.Utils
{
    internal class AESCrypt
    {
        // First declare a fixed 32 byte array as key. Each character stands for 1 byte.
        byte[] AESKey = new byte[] {
 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // placeholder key
        /// <summary>
        /// The IV is 16 bytes to match the 128-bit AES block, and the key array above is 32 bytes,
        /// so every AesManaged here runs AES-256.
        /// </summary>
        byte[] IV = new byte[] { // AES needs an initial vector 
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // placeholder IV

        /// <summary>
        /// Written as ASCII, this 10-character marker becomes the first 10 bytes of every file
        /// EncryptFile produces.
        /// </summary>
        private const string FileMark = "UAConsole:";

        private static AESCrypt _AESCrypt = null;
        /// <summary>
        /// The first call creates the instance and later calls return that same object, so all
        /// callers share the same key and IV.
        /// </summary>
        public static AESCrypt GetAESCrypt()
        {
            if (_AESCrypt == null) _AESCrypt = new AESCrypt();
            return _AESCrypt;
        }

        /// <summary>
        /// Needs a seekable stream. A null stream, or any exception such as Seek failing, gives
        /// false. On a match the position is left at the marker length, 10, so the next read starts
        /// at the ciphertext.
        /// </summary>
        public bool IsEncrypted(Stream fileStream)
        {
            if (fileStream == null) return false;
            try
            {
                var sr = new byte[FileMark.Length];
                fileStream.Seek(0, System.IO.SeekOrigin.Begin);
                fileStream.Read(sr, 0, FileMark.Length);
                // A file shorter than the marker leaves zero bytes at the end of the buffer, so
                // the comparison fails and the method reports it as plain.
                if (ASCIIEncoding.ASCII.GetString(sr) == FileMark)
                {
                    return true;
                }
                // Rewinding lets an unmarked file be read from its first byte as plain content.
                fileStream.Seek(0, System.IO.SeekOrigin.Begin);
                return false;
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns null if the file can't be opened. Otherwise the caller owns the returned stream
        /// and must dispose it, which also closes the file.
        /// </summary>
        public Stream GetDecryptedFileStream(string filePath)
        {
            using (AesManaged aes = new AesManaged())
            {
                aes.Key = AESKey;
                aes.IV = IV;
                var transform = aes.CreateDecryptor(aes.Key, aes.IV);

                try
                {
                    var fsSource = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    if (IsEncrypted(fsSource))
                    {
                        // In read mode the CryptoStream decrypts bytes as the caller reads them,
                        // starting after the marker where IsEncrypted left the position.
                        return new ReturnableCryptoStream(fsSource, transform, CryptoStreamMode.Read, aes);
                    }
                    else return fsSource;
                }
                catch (Exception)
                {

                }
            }
            return null;
        }

        /// <summary>
        /// Encrypts a file and marks the target as encrypted
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="targetFilePath"></param>
        public void EncryptFile(string sourceFilePath, string targetFilePath)
        {
            using (AesManaged aes = new AesManaged())
            {
                aes.Key = AESKey;
                aes.IV = IV;
                var transform = aes.CreateEncryptor(aes.Key, aes.IV);
                try
                {
                    // Write as file encrypted then copy all of the bytes into AES encrypted file
                    var fsTarget = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write);
                    // The marker is written straight to the file stream, before the CryptoStream
                    // wraps it, so it stays readable as plain text for IsEncrypted.
                    var bId = ASCIIEncoding.ASCII.GetBytes(FileMark);
                    fsTarget.Write(bId, 0, bId.Length);

                    // Write all of the content into AES file buffer and Add the crypto transform
                    using (var csTarget = new CryptoStream(fsTarget, transform, CryptoStreamMode.Write))
                    {
                        // Read original data at the same time
                        using (var fsSource = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                        {
                            // Disposing the CryptoStream writes the final padded block and closes
                            // the target file. Without that step the last block of ciphertext
                            // would be missing.
                            fsSource.CopyTo(csTarget);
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
        /// Decrypts a file that is marked as encrypted
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="targetFilePath"></param>
        public void DecryptFile(string sourceFilePath, string targetFilePath)
        {
            using (AesManaged aes = new AesManaged())
            {
                aes.Key = AESKey;
                aes.IV = IV;
                var transform = aes.CreateDecryptor(aes.Key, aes.IV);

                try
                {
                    using (var fsSource = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                    {
                        // If the source has no marker, nothing is written and no target file is
                        // created.
                        if (IsEncrypted(fsSource))
                        {
                            // Write decrypted bytes into the target file stream
                            var fsTarget = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write);
                            using (var csTarget = new CryptoStream(fsTarget, transform, CryptoStreamMode.Write))
                            {
                                // The source is already positioned past the marker, so only
                                // ciphertext goes through the decryptor, which removes the padding
                                // when the CryptoStream is disposed.
                                fsSource.CopyTo(csTarget);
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
        /// Encrypt the encoded string
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public byte[] EncryptString(string plainText)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            byte[] encrypted;

            using (AesManaged aes = new AesManaged())
            {
                aes.Key = AESKey;
                aes.IV = IV;
                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // This runs after the writer's disposal has closed the CryptoStream and
                        // flushed the padded final block. ToArray still works on a closed
                        // MemoryStream. For example, "hello" is 5 UTF-8 bytes and becomes one
                        // 16-byte block, while a 16-byte input gains a whole extra block, giving
                        // 32 bytes.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        /// <summary>
        /// Decrypt the encypted bytes
        /// </summary>
        /// <param name="cipherText"></param>
        /// <returns></returns>
        public string DecryptString(byte[] cipherText)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            using (AesManaged aes = new AesManaged())
            {
                aes.Key = AESKey;
                aes.IV = IV;
                var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    // Input that isn't a whole number of blocks, or has bad padding, throws
                    // CryptographicException during ReadToEnd.
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// A CryptoStream that keeps the transform and algorithm it was built with, so both are
        /// released when the stream returned by GetDecryptedFileStream is disposed.
        /// </summary>
        class ReturnableCryptoStream : CryptoStream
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
               
                // The base is disposed first, flushing and closing the wrapped stream, before the
                // transform and algorithm it used are disposed.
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
    }
}
