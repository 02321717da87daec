/*
 * Round-trips text through the Base64 and RSA helpers: with the GetKeyPair1 pair it encrypts by
 * each public-key form (CSP blob, XML, RSAParameters) and decrypts with the private key, then
 * round-trips through RSAEncrypts and RSADecrypt with two certificate files in place.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace RegServerControl.Tests
{
    public class EncryptionTests
    {
        private const string LongText = "远航注册控制台：仓储管理主系统模块、PAD多单拣选模块、移动终端、复核台电子标签控制模块、拣货电子标签控制模块。"
            + "WMS registration console, module list and machine ID.";

        [Fact]
        public void Base64RoundTripsChineseAndRejectsOtherText()
        {
            string encoded = EncryptionDecryption.encode("远航注册控制台 WMS");
            Assert.Equal("远航注册控制台 WMS", EncryptionDecryption.decode(encoded));
            // Text that is not Base64 makes decode throw FormatException instead of returning a
            // value.
            Assert.Throws<FormatException>(() => EncryptionDecryption.decode("不是Base64!"));
        }

        [Fact]
        public void EveryPublicKeyFormDecryptsWithThePrivateKey()
        {
            // 117 bytes is the most that PKCS#1 v1.5 padding lets a 1024-bit RSA key encrypt at
            // once, so this text makes the round trips below cover input that does not fit in one
            // block.
            Assert.True(System.Text.Encoding.UTF8.GetByteCount(LongText) > 117);
            var pair = new RSASample().GetKeyPair1();
            RSAParameters parameters;
            string xml;
            using (var rsa = new RSACryptoServiceProvider())
            {
                // pair.Key is a Base64 CSP blob; importing it gives the same public key as XML and
                // as parameters for the other two encrypt forms.
                rsa.ImportCspBlob(Convert.FromBase64String(pair.Key));
                parameters = rsa.ExportParameters(false);
                xml = rsa.ToXmlString(false);
            }

            Assert.Equal(LongText, RSASample.Decrypt(pair.Value, RSASample.Encrypt(LongText, pair.Key)));
            Assert.Equal(LongText, RSASample.Decrypt(pair.Value, RSASample.RSAEncrypt(xml, LongText)));
            Assert.Equal(LongText, RSASample.Decrypt(pair.Value, RSASample.Encrypt(LongText, parameters)));
            // An empty text or an empty key gives an empty string, not an exception.
            Assert.Equal(string.Empty, RSASample.Encrypt("", pair.Key));
            Assert.Equal(string.Empty, RSASample.Encrypt(LongText, ""));
        }

        [Fact]
        public void CertificatePairRoundTrips()
        {
            using (var dir = new TempCurrentDirectory())
            {
                string config = Path.Combine(dir.Path, "D:", "Config");
                Directory.CreateDirectory(config);
                foreach (string name in new[] { "dsptest.cer", "test.pfx" })
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", name), Path.Combine(config, name));

                Assert.Equal("注册码 WMS-2026", RSASample.RSADecrypt(RSASample.RSAEncrypts("注册码 WMS-2026")));
            }
        }
    }
}
