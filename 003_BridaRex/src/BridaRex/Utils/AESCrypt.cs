/*
 * Encrypts and decrypts files and strings with AES, using one fixed key and IV held by a lazily
 * created shared instance. An encrypted file starts with the plain ASCII FileMark, followed by the
 * ciphertext. EncryptFile writes that layout, and IsEncrypted reads the mark back so that
 * DecryptFile and GetDecryptedFileStream can skip it before decrypting. GetDecryptedFileStream
 * returns either a decrypting stream or the raw file stream, so callers read marked and unmarked
 * files the same way. Strings go through in-memory streams as byte arrays, and DecryptString
 * reverses EncryptString.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BridaRex.Utils
{
    /// <summary>
    /// Utils para criptografia AES no Console
    /// </summary>
    class AESCrypt
    {
        /// <summary>
        /// Written unencrypted at the start of each encrypted file; IsEncrypted compares its 10
        /// ASCII bytes, so changing it makes existing encrypted files read as unmarked.
        /// </summary>
        const string FileMark = "UAConsole:";
        /// <summary>
        /// Cached instance returned by GetAESCrypt; null until the first call.
        /// </summary>
        static AESCrypt _AESCrypt;

        #region key
        /// <summary>
        /// Shared by every method; the AesManaged Key setter throws if this array is not a valid
        /// AES key size.
        /// </summary>
        private byte[] AESKey = Encoding.ASCII.GetBytes("AES_KEY_PLACEHOLDER_32_BYTES____");

        /// <summary>
        /// Used with AESKey by every method; data only decodes when encryption and decryption use
        /// the same key and IV pair.
        /// </summary>
        private byte[] IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
        #endregion

        /// <summary>
        /// Retorna instância da Classe
        /// </summary>
        /// <returns></returns>
        public static AESCrypt GetAESCrypt()
        {
            // The first call creates the instance; later calls return that same object.
            if (_AESCrypt ==  null)
                return _AESCrypt = new AESCrypt();
            return _AESCrypt;
        }

        /// <summary>
        /// Caso o arquivo esteja criptografado retornará um Stream válido
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Stream GetDecryptedFileStream(string filePath)
        {
            using (AesManaged AESManaged = new AesManaged())
            {
                AESManaged.Key = AESKey;
                AESManaged.IV = IV;

                var transform = AESManaged.CreateDecryptor(AESManaged.Key, AESManaged.IV);
                try
                {
                    // Not in a using block because the stream is returned, directly or inside the
                    // CryptoStream, and the caller owns closing it.
                    FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    
                    // On a match IsEncrypted leaves the position just past the mark, so decryption
                    // starts at the first cipher byte; otherwise the stream is rewound to 0 and
                    // returned as is.
                    if (IsEncrypted(fs))
                    {
                        return new ReturnableCryptoStream(fs, transform, CryptoStreamMode.Read, AESManaged);
                    }
                    return fs;
                }
                catch (Exception)
                {
                }
            }
            // Reached when opening or checking the file throws, for example on a missing path, so
            // callers get null instead of an exception.
            return null;
        }
        
        /// <summary>
        /// Codificar arquivo
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="targetFilePath"></param>
        public void EncryptFile(string sourceFilePath, string targetFilePath)
        {
            using (AesManaged AESManaged = new AesManaged())
            {
                AESManaged.Key = AESKey;
                AESManaged.IV = IV;

                var transform = AESManaged.CreateEncryptor(AESManaged.Key, AESManaged.IV);
                try
                {
                    FileStream fs = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write);

                    //Escrever Marca
                    var streamWriter = Encoding.ASCII.GetBytes(FileMark);
                    // The mark goes to the file stream before the CryptoStream wraps it, so it
                    // stays plain text ahead of the ciphertext.
                    fs.Write(streamWriter, 0, streamWriter.Length);

                    // Disposing the CryptoStream writes the final padded block and also closes fs;
                    // without that the file would lack its last block.
                    using (CryptoStream cryptoStream = new CryptoStream(fs, transform, CryptoStreamMode.Write))
                    {
                        using (FileStream sourceFS = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                        {
                            sourceFS.CopyTo(cryptoStream);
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
        /// Decodificar arquivo
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="targetFilePath"></param>
        public void DecryptFile(string sourceFilePath, string targetFilePath)
        {
            using (AesManaged AESManaged = new AesManaged())
            {
                AESManaged.Key = AESKey;
                AESManaged.IV = IV;

                var transform = AESManaged.CreateDecryptor(AESManaged.Key, AESManaged.IV);
                try
                {
                    using (FileStream encryptedFS = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                    {
                        // Unmarked files are skipped and no target file is created; for marked
                        // files the source is now positioned after the mark.
                        if (IsEncrypted(encryptedFS))
                        {
                            // Decryption runs in write mode: copied cipher bytes reach the target
                            // as plain bytes, and disposal strips the padding from the last block
                            // and closes the target file.
                            using (CryptoStream cryptoStream = new CryptoStream(new FileStream(targetFilePath, FileMode.Create, FileAccess.Write),
                                                                                transform,
                                                                                CryptoStreamMode.Write))
                            {
                                encryptedFS.CopyTo(cryptoStream);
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
        /// Criptografar string formato byte[]
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public byte[] EncryptString(string plainText)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");

            byte[] encrypted;
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = AESKey;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                MemoryStream mStream = new MemoryStream();
                // StreamWriter encodes the text as UTF-8, and disposing it disposes the
                // CryptoStream, which flushes the padded final block. For example, "hello" is 5
                // bytes and becomes one 16-byte block, while a 16-byte text gains a full padding
                // block and yields 32 bytes.
                using (StreamWriter memStream = new StreamWriter(new CryptoStream(mStream, encryptor, CryptoStreamMode.Write)))
                {
                    memStream.Write(plainText);
                }

                // Taken after the writer is disposed so the last block is included; ToArray still
                // works on the closed MemoryStream.
                encrypted = mStream.ToArray();
            }

            return encrypted;
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        /// <param name="cipherText"></param>
        /// <returns></returns>
        public string DecryptString(byte[] cipherText)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");

            string plaintext = null;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = AESKey;
                aesAlg.IV = IV;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // StreamReader decodes UTF-8, matching EncryptString; input that is not whole
                // blocks produced with this key and IV typically fails the padding check and
                // throws while reading.
                using (StreamReader memStream = new StreamReader(new CryptoStream(new MemoryStream(cipherText), decryptor, CryptoStreamMode.Read)))
                {
                    plaintext = memStream.ReadToEnd();
                }
            }

            return plaintext;
        }

        /// <summary>
        /// Verificar se o arquivo está encrypt
        /// </summary>
        /// <param name="fileStream"></param>
        /// <returns></returns>
        private bool IsEncrypted(Stream fileStream)
        {
            try
            {
                // Reads FileMark.Length bytes from offset 0; a file shorter than the mark leaves
                // zeros in the buffer, so the comparison fails.
                byte[] charArr = new byte[FileMark.Length];

                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.Read(charArr, 0, FileMark.Length);

                if (Encoding.ASCII.GetString(charArr) == FileMark)
                {
                    // Returns without rewinding, which leaves the stream just after the mark where
                    // the callers start decrypting.
                    return true;
                }

                //Retornar ponto inicial
                fileStream.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception)
            {

            }
            // Also reached when seeking or reading throws, so a non-seekable or unreadable stream
            // counts as not encrypted.
            return false;
        }

        /// <summary>
        /// Classe para retornar o Disposable da Stream automaticamente
        /// </summary>
        private class ReturnableCryptoStream : CryptoStream
        {
            /// <summary>
            /// Kept so that disposing this stream also disposes the transform and the algorithm
            /// object it was built from, leaving the caller of GetDecryptedFileStream a single
            /// object to close.
            /// </summary>
            private readonly ICryptoTransform _transform;
            private readonly IDisposable _algorithom;

            public ReturnableCryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode,
                                          IDisposable algorithm)
                : base(stream, transform, mode)
            {
                _transform = transform;
                _algorithom = algorithm;
            }

            protected override void Dispose(bool disposing)
            {
                // Base disposal runs first, so the stream finishes its final block and closes the
                // file before the transform is released.
                base.Dispose(disposing);
                if (disposing)
                {
                    if (_transform != null)
                    {
                        _transform.Dispose();
                    }
                    if (_algorithom != null)
                    {
                        _algorithom.Dispose();
                    }
                }
            }
        }
    }
}
