/*
 * Encrypts and decrypts text with RSA using PKCS#1 v1.5 padding; every call passes false for OAEP
 * except the internal pair, which takes it as a parameter. Keys are given as RSAParameters, Base64
 * CSP blobs, XML strings or certificate files. Text is taken as UTF-8, and the block methods split
 * plaintext into pieces that each fit one RSA operation, encrypt each piece, and concatenate the
 * ciphertext blocks into Base64, or into hexadecimal in GetEncryptedMsg. Decrypt reverses this by
 * cutting the input into key-sized blocks and joining the plaintext before decoding it.
 * GetKeyPair1 produces the Base64 blobs that Encrypt(string, string) and Decrypt(string, ...)
 * import.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;


namespace RegServerControl
{
    /// <summary>
    /// 加密处理
    /// </summary>
    public class RSASample
    {
        /// <summary>
        /// Encrypts in one block without splitting, so the UTF-8 bytes must fit a single RSA
        /// operation. A CryptographicException, for instance from input that is too long, is
        /// printed to the console and gives null.
        /// </summary>
        internal static string RSAEncrypt(string encryptString, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(encryptString);
                byte[] encryptedData;
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    RSA.ImportParameters(RSAKeyInfo);
                    encryptedData = RSA.Encrypt(bytes, DoOAEPPadding);
                }
                return Convert.ToBase64String(encryptedData);
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Counterpart of RSAEncrypt for one block of raw bytes; on a CryptographicException it
        /// prints the full exception and returns null instead of throwing.
        /// </summary>
        internal static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                byte[] decryptedData;
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    RSA.ImportParameters(RSAKeyInfo);
                    decryptedData = RSA.Decrypt(DataToDecrypt, DoOAEPPadding);
                }
                return decryptedData;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// 随机生成 RSA秘钥对
        /// </summary>
        /// <returns></returns>
        public KeyValuePair<string, string> GetKeyPair1()
        {
            // Each call creates a new random key. Key of the pair is the public blob, and Value is
            // the private blob, which also holds the public parameters.
            RSACryptoServiceProvider p = new RSACryptoServiceProvider();
            string publickey = Convert.ToBase64String(p.ExportCspBlob(false));
            string privatekey = Convert.ToBase64String(p.ExportCspBlob(true));
            return new KeyValuePair<string, string>(publickey, privatekey);
        }

        public static string Encrypt(string plaintext, RSAParameters publicKey)
        {
            // Only converts the text to UTF-8 and hands it to the block encryptor below.
            return Encrypt(publicKey, Encoding.UTF8.GetBytes(plaintext));
        }

        public static string Encrypt(RSAParameters RSAKeyInfo, byte[] plainbytes)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(RSAKeyInfo);
                // PKCS#1 v1.5 padding adds 11 bytes to each block, so a 1024-bit key takes 128 -
                // 11 = 117 plaintext bytes per block. For example, 300 bytes are sent as 117, 117
                // and 66, giving 3 × 128 = 384 ciphertext bytes.
                int bufferSize = (rsa.KeySize / 8) - 11;
                byte[] buffer = new byte[bufferSize];
                using (MemoryStream msInput = new MemoryStream(plainbytes))
                using (MemoryStream msOutput = new MemoryStream())
                {
                    int readLen;
                    while ((readLen = msInput.Read(buffer, 0, bufferSize)) > 0)
                    {
                        byte[] temp = new byte[readLen];
                        // The last read can be shorter than the buffer, so only readLen bytes are
                        // copied out before encrypting.
                        Array.Copy(buffer, 0, temp, 0, readLen);
                        byte[] encrypted = rsa.Encrypt(temp, false);
                        msOutput.Write(encrypted, 0, encrypted.Length);
                    }

                    byte[] result = msOutput.ToArray();
                    rsa.Clear();
                    return Convert.ToBase64String(result);
                }
            }
        }

        public static string Decrypt(string privateKey, string ciphertext)
        {
            return Decrypt(privateKey, Convert.FromBase64String(ciphertext));
        }

        public static string Decrypt(string privateKey, byte[] cipherbytes)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportCspBlob(Convert.FromBase64String(privateKey));
                // Each PKCS#1 ciphertext block is exactly the key size in bytes, so the input is
                // cut into 128-byte blocks for a 1024-bit key, matching what the block encryptors
                // produce.
                int bufferSize = rsa.KeySize / 8;
                byte[] buffer = new byte[bufferSize];
                using (MemoryStream msInput = new MemoryStream(cipherbytes))
                using (MemoryStream msOutput = new MemoryStream())
                {
                    int readLen;
                    while ((readLen = msInput.Read(buffer, 0, bufferSize)) > 0)
                    {
                        byte[] temp = new byte[readLen];
                        Array.Copy(buffer, 0, temp, 0, readLen);
                        byte[] rawBytes = rsa.Decrypt(temp, false);
                        msOutput.Write(rawBytes, 0, rawBytes.Length);
                    }

                    byte[] result = msOutput.ToArray();
                    rsa.Clear();
                    // Decoding happens only after all blocks are joined, so a multi-byte UTF-8
                    // character split across two plaintext blocks comes back whole.
                    return Encoding.UTF8.GetString(result);
                }
            }
        }

        /// <summary>  
        /// RSA加密  
        /// </summary>  
        /// <param name="xmlPublicKey">公钥</param>  
        /// <param name="m_strEncryptString">原文</param>  
        /// <returns></returns>  
        public static string RSAEncrypt(string xmlPublicKey, string m_strEncryptString)
        {
            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
            {
                // Uses the same block scheme as Encrypt(RSAParameters, byte[]), with the public
                // key read from the XML form that ToXmlString produces.
                RSA.FromXmlString(xmlPublicKey);
                int keySize = RSA.KeySize / 8 - 11;
                byte[] buffer = new byte[keySize];
                using (MemoryStream msInput = new MemoryStream(Encoding.UTF8.GetBytes(m_strEncryptString)))
                using (MemoryStream msOutput = new MemoryStream())
                {
                    int readLen;
                    while ((readLen = msInput.Read(buffer, 0, keySize)) > 0)
                    {
                        byte[] temp = new byte[readLen];
                        Array.Copy(buffer, 0, temp, 0, readLen);
                        byte[] encrypted = RSA.Encrypt(temp, false);
                        msOutput.Write(encrypted, 0, encrypted.Length);
                    }

                    byte[] result = msOutput.ToArray();
                    RSA.Clear();
                    return Convert.ToBase64String(result);
                }
            }
        }

        internal static string GetEncryptedMsg(string xml, string xmlPublicKey)
        {
            byte[] result;
            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
            {
                RSA.FromXmlString(xmlPublicKey);
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                using (MemoryStream msInput = new MemoryStream(bytes))
                using (MemoryStream msOutput = new MemoryStream())
                {
                    int position = 0;
                    int inputLen = bytes.Length;
                    int offSet = 0;
                    // Works in fixed 244-byte pieces regardless of key size. For example, 500
                    // input bytes go out as 244, 244 and 12, since position steps to offSet × 244
                    // after each piece.
                    while (inputLen - position > 0)
                    {
                        if (inputLen - position > 244)
                        {
                            byte[] buffer = new byte[244];
                            msInput.Read(buffer, 0, 244);
                            byte[] temp = RSA.Encrypt(buffer, false);
                            msOutput.Write(temp, 0, temp.Length);
                        }
                        else
                        {
                            byte[] buffer = new byte[inputLen - position];
                            msInput.Read(buffer, 0, inputLen - position);
                            byte[] temp = RSA.Encrypt(buffer, false);
                            msOutput.Write(temp, 0, temp.Length);
                        }

                        offSet++;
                        position = offSet * 244;

                    }

                    msOutput.Position = 0;
                    result = msOutput.ToArray();
                }
            }
            // The ciphertext is returned as uppercase hexadecimal, two characters per byte with
            // BitConverter's dashes removed, not as Base64.
            return BitConverter.ToString(result).Replace("-", string.Empty);
        }

        /// <summary>  
        /// RSA加密  
        /// </summary>  
        /// <param name="strText">要加密的文本</param>  
        /// <param name="strPublicKey">公钥</param>  
        /// <returns>加密错误：返回空字符串</returns>  
        public static string Encrypt(string strText, string strPublicKey)
        {
            // Null or empty text or key gives an empty string rather than an exception.
            if (string.IsNullOrEmpty(strText) || string.IsNullOrEmpty(strPublicKey))
            {
                return string.Empty;
            }

            using RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            // Expects a Base64 CSP blob, such as the public key from GetKeyPair1.
            rsa.ImportCspBlob(Convert.FromBase64String(strPublicKey));
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(strText);
            if (toEncryptArray == null || toEncryptArray.Length == 0)
            {
                throw new NotSupportedException();
            }
            if (rsa == null)
            {
                throw new ArgumentNullException();
            }
            // A 1024-bit key gives 128 - 37 = 91 plaintext bytes per block. Each block still
            // encrypts to 128 bytes, so Decrypt(string, string) with the matching private blob can
            // reverse it.
            int bufferSize = (rsa.KeySize / 8) - 37;
            byte[] buffer = new byte[bufferSize];
            using (MemoryStream msInput = new MemoryStream(toEncryptArray))
            using (MemoryStream msOutput = new MemoryStream())
            {
                while (true)
                {
                    int readLen = msInput.Read(buffer, 0, bufferSize);
                    if (readLen <= 0)
                        break;
                    byte[] temp = new byte[readLen];
                    Array.Copy(buffer, 0, temp, 0, readLen);
                    byte[] encrypted = rsa.Encrypt(temp, false);
                    msOutput.Write(encrypted, 0, encrypted.Length);
                }
                return Convert.ToBase64String(msOutput.ToArray());
            }
        }

        public static string RSAEncrypts(string content)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            // Reads the public key from a certificate file at a fixed path and encrypts in one
            // block, with no splitting.
            X509Certificate2 cer = new X509Certificate2(@"D:\Config\dsptest.cer");
            string publicKey = cer.PublicKey.Key.ToXmlString(false);
            rsa.FromXmlString(publicKey);
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(content), false));
        }

        public static string RSADecrypt(string content)
        {
            byte[] cipherbytes = Convert.FromBase64String(content);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            // Exportable is required because ToXmlString(true) exports the private parameters of
            // the loaded PFX key. Decryption is one block, matching RSAEncrypts.
            X509Certificate2 pfxsender = new X509Certificate2(@"D:\Config\test.pfx", "PFX_PASSWORD_PLACEHOLDER", X509KeyStorageFlags.Exportable);
            rsa.FromXmlString(pfxsender.PrivateKey.ToXmlString(true));
            byte[] t = rsa.Decrypt(cipherbytes, false);
            return Encoding.UTF8.GetString(t);
        }
    }


}
