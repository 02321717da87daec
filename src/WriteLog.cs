/*
 * Appends timestamped lines to a daily log file in a Log folder under the current directory, doing
 * the file work on a thread-pool thread so the caller does not wait. Writes are serialized by a
 * lock, but the order in which queued writes run is not guaranteed, and every I/O error is
 * dropped.
 */
using System;
using System.IO;

namespace RegServerControl
{
    /// <summary>
    /// 日志处理
    /// </summary>
   public class WriteLog
    {
        private static readonly object locker = new object();
        public static void Write(string msg)
        {
            // The default file name is the current date as yyyyMMdd, giving one file per day.
            string logFile = DateTime.Now.ToString("yyyyMMdd");
            Write(msg, logFile);
        }
        public static void Write(string msg, string logFile)
        {
            Action act = delegate
            {
                // One write at a time, so two pool threads never create or append to the file together.
                lock (locker)
                try
                {
                    string dir = $@"{Environment.CurrentDirectory}\Log\";
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    logFile = dir + logFile + ".Log";
                    if (!File.Exists(logFile))
                    {
                        // A new file gets a header line before its first entry.
                        FileStream fs1 = new FileStream(logFile, FileMode.CreateNew);
                        fs1.Close();
                        using (StreamWriter sw = File.AppendText(logFile))
                        {
                            sw.WriteLine("远航注册控制台");
                        }
                    }
                    using (StreamWriter sw = File.AppendText(logFile))
                    {
                        sw.WriteLine(DateTime.Now.ToString() + "\t\t" + msg);
                    }
                }
                catch { }
            };
            act.BeginInvoke(null, null);
        }
    }
}
