/*
 * Shows a message box with a fixed caption and, when asked, also appends the message to the daily
 * log through WriteLog.
 */
using System.Windows.Forms;

namespace RegServerControl
{
    public class ShowMsgbox
    {
        /// <summary>
        /// The one-argument form uses the Hand icon and always logs.
        /// </summary>
        public static void Show(string msg)
        {
            ShowMsgbox.Show(msg, "WMS注册服务控制台提示", MessageBoxButtons.OK, MessageBoxIcon.Hand, true);
        }
        public static void Show(string msg, MessageBoxIcon icon)
        {
            ShowMsgbox.Show(msg, "WMS注册服务控制台提示", MessageBoxButtons.OK, icon, true);
        }
        /// <summary>
        /// Uses the default OK button and no icon.
        /// </summary>
        public static void Show(string msg, bool logfile)
        {
            MessageBox.Show(msg, "WMS注册服务控制台提示");
            if (logfile)
                WriteLog.Write(msg);
        }
        public static void Show(string msg, string captoin, MessageBoxButtons but, MessageBoxIcon icon, bool logfile)
        {
            MessageBox.Show(msg, captoin, but, icon);
            if (logfile)
                WriteLog.Write(msg);
        }
    }
}
