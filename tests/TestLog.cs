/*
 * Lets tests wait for lines that other processes append to the shared log file. Mark records the
 * file's current length, and WaitFor rereads everything after that offset until the text appears.
 */
using System.IO;
using System.Threading;
using UFIDA.U8.ECE.UTU.Common;
using Xunit;

namespace UFIDA.U8.ECE.UTU.Tests
{
    /// <summary>
    /// 读 API 和替身共用的日志
    /// </summary>
    static class TestLog
    {
        public static long Mark()
        {
            // The mark is 0 when there is no file yet, so the whole file written later counts.
            return File.Exists(Utlis.LogFilePath) ? new FileInfo(Utlis.LogFilePath).Length : 0;
        }

        /// <summary>
        /// 等待 mark 之后的日志出现 text（最多 30 秒）
        /// </summary>
        public static void WaitFor(long mark, string text)
        {
            string log = string.Empty;
            // The loop makes up to 300 tries 100 ms apart, about 30 s. Assert.Contains then fails
            // and shows the text that was read.
            for (int i = 0; i < 300 && !log.Contains(text); i++)
            {
                Thread.Sleep(100);
                // OpenOrCreate lets polling start before any process has written the file, and
                // FileShare.ReadWrite lets reading go on while writers append.
                using (var stream = new FileStream(Utlis.LogFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    stream.Seek(mark, SeekOrigin.Begin);
                    log = reader.ReadToEnd();
                }
            }
            Assert.Contains(text, log);
        }
    }
}
