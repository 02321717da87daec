/*
 * Converts text to and from Base64 of its UTF-8 bytes; decode reverses encode and throws
 * FormatException on non-Base64 input.
 */
using System;
using System.Text;

namespace RegServerControl
{
  public  class EncryptionDecryption
    {
        public static string encode(string str)
        {
            return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }

        public static string decode(string str)
        {
            return Encoding.UTF8.GetString(System.Convert.FromBase64String(str));
        }
    }
}
