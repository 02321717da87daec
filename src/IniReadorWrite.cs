/*
 * Reads and writes keys of one INI file through the Windows private-profile functions in kernel32.
 * The file path is fixed at construction and shared by every call. Both methods turn an exception
 * into a status or fallback value instead of throwing.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace RegServerControl
{
    /// <summary>
    /// 写ini类
    /// </summary>
    public class IniReadorWrite
    {
        public IniReadorWrite(string path)
        {
            sPath = path;
        }
        private string sPath;

        #region dll引入
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        #endregion

        /// <summary>
        /// 写内容
        /// </summary>
        /// <param name="section">节点</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public int WriteValue(string section, string key, string value)
        {
            try
            {
                WritePrivateProfileString(section, key, value, sPath);
                // 1 only means the call returned without an exception; the native result is not
                // read.
                return 1;
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// 读内容
        /// </summary>
        /// <param name="section">节点</param>
        /// <param name="key">键</param>
        /// <param name="defaultValue">无数据默认值</param>
        /// <returns></returns>
        public string ReadValue(string section, string key, string defaultValue)
        {
            try
            {
                // The buffer holds 500 characters, so a longer value comes back truncated. When
                // the key or section is absent, the API copies defaultValue into the buffer.
                StringBuilder temp = new StringBuilder(500);
                GetPrivateProfileString(section, key, defaultValue, temp, 500, sPath);
                return temp.ToString();
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
