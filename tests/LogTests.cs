/*
 * Checks the daily log that WriteLog fills in the background and the message box helper that logs
 * by default; each test runs in a temporary current directory and polls the log file until the
 * expected line appears.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RegServerControl.Tests
{
    public class LogTests
    {
        /// <summary>
        /// WriteLog writes on the thread pool: waits up to ten seconds for today's log to hold the text.
        /// The file is read with FileShare.ReadWrite, so that the read never makes a write fail.
        /// </summary>
        private static string[] WaitForLog(string dir, string text)
        {
            string file = Path.Combine(dir, "Log", DateTime.Now.ToString("yyyyMMdd") + ".Log");
            for (int i = 0; i < 100; i++)
            {
                // A missing log file or folder raises an IOException subtype, so a read before the
                // first write counts as one failed try.
                try
                {
                    string[] lines;
                    using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        lines = reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    // A logged message line ends with two tabs followed by the text, whatever
                    // comes before them.
                    if (lines.Any(l => l.EndsWith("\t\t" + text)))
                        return lines;
                }
                catch (IOException) { }
                Thread.Sleep(100);
            }
            throw new TimeoutException(text + " not logged in " + file);
        }

        [Fact]
        public void DailyLogHasOneHeaderThenTheMessages()
        {
            using (var dir = new TempCurrentDirectory())
            {
                WriteLog.Write("第一条");
                WaitForLog(dir.Path, "第一条");
                WriteLog.Write("second");
                string[] lines = WaitForLog(dir.Path, "second");
                // The first write to a new day's file puts a header line before it, and the second
                // message adds no header, so there are three lines.
                Assert.Equal(3, lines.Length);
                Assert.Equal("远航注册控制台", lines[0]);
                Assert.EndsWith("\t\t第一条", lines[1]);
            }
        }

        [Fact]
        public void MessageBoxShowsTitleAndLogsOnlyWhenAsked()
        {
            using (var dir = new TempCurrentDirectory())
            {
                string title = null;
                // This timer ticks only while a message loop runs, here the one of the box that
                // Show keeps open; a tick keeps the first open form's title and closes it so that
                // Show returns.
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault();
                    if (box == null) return;
                    title = box.Text;
                    box.Close();
                };
                timer.Start();
                ShowMsgbox.Show("库位不存在");
                Assert.Equal("WMS注册服务控制台提示", title);
                WaitForLog(dir.Path, "库位不存在");

                title = null;
                ShowMsgbox.Show("不记日志", false);
                timer.Stop();
                Assert.Equal("WMS注册服务控制台提示", title);
                WriteLog.Write("marker");
                // The marker is written after the box shown with false, and the log is read once
                // the marker is in it; by then no line may end with that box's text.
                Assert.DoesNotContain(WaitForLog(dir.Path, "marker"), l => l.EndsWith("不记日志"));
            }
        }
    }
}
