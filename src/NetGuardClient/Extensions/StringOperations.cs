/*
 * Provides string extension helpers: password-based AES encryption and decryption of text,
 * decryption of the Password entry inside a semicolon-separated connection string, SHA-256 hex
 * hashing, and XML and JSON conversion. The Encrypt and Decrypt overloads come in pairs. One pair
 * uses the class constant pass phrase and the other takes the pass phrase from the caller, and
 * text encrypted with one pass phrase decrypts only with that same phrase. DecryptConnectionString
 * calls the constant-phrase Decrypt. All four crypto methods share the key size and iteration
 * constants, so changing either one makes every existing ciphertext unreadable.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Xml;
using System.Xml.Serialization;

namespace NetGuardClient.Extensions
{
    public static class StringOperations
    {
        /// <summary>
        /// Serves as the AES block size in bits and, divided by 8, as the 16-byte length of the
        /// derived key, the salt and the IV. The parameterless Decrypt computes its slice offsets
        /// from it, while the pass-phrase overload hard-codes 16 and 32.
        /// </summary>
        private const int Keysize = 128;
        /// <summary>
        /// PBKDF2 iteration count for Rfc2898DeriveBytes. Encryption and decryption must use the
        /// same count, or the derived key differs and decryption fails.
        /// </summary>
        private const int DerivationIterations = 100;
        /// <summary>
        /// Pass phrase used by the single-argument Encrypt and Decrypt, and so also by
        /// DecryptConnectionString.
        /// </summary>
        private const string PassPhrase = "<PASS_PHRASE>";

        /// <summary>
        /// Replaces the value of the Password entry with its decrypted text. Input without the
        /// case-sensitive substring "Password" comes back unchanged.
        /// </summary>
        public static string DecryptConnectionString(this string connectionString)
        {
            if (!connectionString.Contains("Password"))
            {
                return connectionString;
            }
            // Empty segments are dropped, so "a=1;;b=2" is rebuilt as "a=1;b=2;".
            var cs = connectionString.Split(new [] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            var first = cs.First(x => x.Contains("Password"));
            // The limit of 2 splits only at the first '=', so base64 '=' padding stays inside
            // val[1]. A Password segment with no '=' makes val[1] throw IndexOutOfRangeException.
            var val = first.Split(new[] { '=' }, 2);
            first = "Password=" + val[1].Decrypt();
            var s = "";
            // Every segment containing "Password" is replaced by the same decrypted entry, and
            // each segment gets a trailing ';'. For example, "Server=s;Password=abc" becomes
            // "Server=s;Password=<plain>;".
            foreach (var st in cs)
            {
                if (st.Contains("Password"))
                {
                    s += first + ";";
                }
                else
                {
                    s += st + ";";
                }
            }

            return s;
        }

        /// <summary>
        /// Reverses Encrypt(plainText, passPhrase). It decodes the base64, then reads 16 salt
        /// bytes, 16 IV bytes and the ciphertext that follows.
        /// </summary>
        public static string Decrypt(this string cipherText, string passPhrase)
        {
            try
            {
                // Undoes the URL-safe swap made by Encrypt; '=' padding is left as it is.
                var fullCipher = Convert.FromBase64String(cipherText.Replace('-', '+').Replace('_', '/'));
                var saltStringBytes = fullCipher.Take(16).ToArray();
                var ivStringBytes = fullCipher.Skip(16).Take(16).ToArray();
                var cipherTextBytes = fullCipher.Skip(32).Take(fullCipher.Length - 32).ToArray();
                // Re-derives the same key from the pass phrase and the stored salt, using the
                // iteration count Encrypt used.
                using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
                {
                    var keyBytes = password.GetBytes(Keysize / 8);
                    using (var symmetricKey = new RijndaelManaged())
                    {
                        symmetricKey.BlockSize = Keysize;
                        symmetricKey.Mode = CipherMode.CBC;
                        symmetricKey.Padding = PaddingMode.PKCS7;
                        using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                        {
                            using (var memoryStream = new MemoryStream(cipherTextBytes))
                            {
                                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                                {
                                    // The buffer is sized to the ciphertext length, which is never
                                    // smaller than the plaintext because PKCS7 adds 1 to 16 bytes.
                                    var plainTextBytes = new byte[cipherTextBytes.Length];
                                    // Read may return fewer bytes than asked, so the loop
                                    // continues until it returns 0. decryptedByteCount then holds
                                    // the unpadded length; for example, 16 cipher bytes from
                                    // "hello" yield 5.
                                    int decryptedByteCount = 0, read;
                                    while ((read = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0) decryptedByteCount += read;
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions such as invalid base64, or bad padding after a wrong pass phrase, are
                // turned into the literal "Try again" instead of being thrown. Callers detect
                // failure only by comparing with that string.
                return "Try again";
            }
        }

        /// <summary>
        /// Same steps as the pass-phrase overload, using the constant pass phrase. Offsets come
        /// from Keysize: bytes 0–15 are salt, 16–31 are IV, and the rest is ciphertext.
        /// </summary>
        public static string Decrypt(this string cipherText)
        {
            try
            {
                var fullCipher = Convert.FromBase64String(cipherText.Replace('-', '+').Replace('_', '/'));

                var saltStringBytes = fullCipher.Take(Keysize / 8).ToArray();
                var ivStringBytes = fullCipher.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
                // Take(Length - 32) takes every remaining byte, so the result equals the Skip
                // alone.
                var cipherTextBytes = fullCipher.Skip((Keysize / 8) * 2)
                    .Take(fullCipher.Length - ((Keysize / 8) * 2)).ToArray();
                using (var password = new Rfc2898DeriveBytes(PassPhrase, saltStringBytes, DerivationIterations))
                {
                    var keyBytes = password.GetBytes(Keysize / 8);
                    using (var symmetricKey = new RijndaelManaged())
                    {
                        symmetricKey.BlockSize = Keysize;
                        symmetricKey.Mode = CipherMode.CBC;
                        symmetricKey.Padding = PaddingMode.PKCS7;
                        using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                        {
                            using (var memoryStream = new MemoryStream(cipherTextBytes))
                            {
                                using (var cryptoStream =
                                    new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                                {
                                    var plainTextBytes = new byte[cipherTextBytes.Length];
                                    int decryptedByteCount = 0, read;
                                    while ((read = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0) decryptedByteCount += read;
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Returns the same "Try again" value on any failure.
                return "Try again";
            }
        }

        /// <summary>
        /// Draws a fresh salt and IV on every call, so equal inputs give different outputs. "hello"
        /// becomes 16 + 16 + 16 = 48 bytes, which encode to 64 characters. A null plainText throws
        /// in GetBytes.
        /// </summary>
        public static string Encrypt(this string plainText)
        {
            var saltStringBytes = Generate128BitsOfRandomEntropy();
            var ivStringBytes = Generate128BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            using (var password = new Rfc2898DeriveBytes(PassPhrase, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream =
                                new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // Writes the padded last block. Without it, memoryStream.ToArray
                                // would lack that block and decryption would fail on padding.
                                cryptoStream.FlushFinalBlock();
                                // The salt, IV, ciphertext order must match the offsets Decrypt
                                // reads.
                                var cipherTextBytes = saltStringBytes;
                                cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                                cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                                memoryStream.Close();
                                cryptoStream.Close();
                                // '+' and '/' become '-' and '_' so the text can sit in URLs and
                                // file names; Decrypt maps them back.
                                return Convert.ToBase64String(cipherTextBytes).Replace('+', '-').Replace('/', '_');
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the constant-phrase Encrypt. Its output decrypts only through
        /// Decrypt(cipherText, samePassPhrase).
        /// </summary>
        public static string Encrypt(this string plainText, string passPhrase)
        {
            var saltStringBytes = Generate128BitsOfRandomEntropy();
            var ivStringBytes = Generate128BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream =
                                new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                cryptoStream.FlushFinalBlock();
                                var cipherTextBytes = saltStringBytes;
                                cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                                cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                                memoryStream.Close();
                                cryptoStream.Close();
                                return Convert.ToBase64String(cipherTextBytes).Replace('+', '-').Replace('/', '_');
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills 16 bytes from the cryptographic random generator; used for both the salt and the
        /// IV.
        /// </summary>
        private static byte[] Generate128BitsOfRandomEntropy()
        {
            var randomBytes = new byte[16];
            using (RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(randomBytes);
            }

            return randomBytes;
        }

        /// <summary>
        /// Returns 64 lowercase hex characters. Text becomes bytes through Encoding.Default, which
        /// is the ANSI code page on .NET Framework and UTF-8 on .NET Core, so non-ASCII input can
        /// hash differently between runtimes.
        /// </summary>
        public static string Sha256Hash(this string value)
        {
            var sb = new StringBuilder();

            using (SHA256 hash = SHA256.Create())
            {
                Encoding enc = Encoding.Default;
                byte[] result = hash.ComputeHash(enc.GetBytes(value));

                foreach (byte b in result)
                {
                    sb.Append(b.ToString("x2"));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Deserializes XML into T with DTDs ignored and no external resources resolved. Malformed
        /// XML, or a root element that does not match T, throws InvalidOperationException.
        /// </summary>
        public static T GetObjectFromXml<T>(this string xmlText)
        {
            var stringReader = new StringReader(xmlText);
            var serializer = new XmlSerializer(typeof(T));
            var xmlReader = XmlReader.Create(stringReader,
                new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
            return (T)serializer.Deserialize(xmlReader);
        }

        /// <summary>
        /// Serializes by the runtime type, so a null obj throws at GetType. StringWriter reports
        /// UTF-16, so the XML declaration names utf-16; the UTF-8 encode and decode return the same
        /// text.
        /// </summary>
        public static string GetXmlStringUtf8(this object obj)
        {
            var stringWriter = new StringWriter();
            var serializer = new XmlSerializer(obj.GetType());
            serializer.Serialize(stringWriter, obj);
            byte[] arr = Encoding.UTF8.GetBytes(stringWriter.ToString());
            return Encoding.UTF8.GetString(arr);
        }

        /// <summary>
        /// Uses Newtonsoft default settings, matching AsJson for round trips.
        /// </summary>
        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Uses default settings; a null object yields the text "null".
        /// </summary>
        public static string AsJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
