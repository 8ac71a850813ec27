/*
 * Shared helpers: an append-only log file in the temp directory that every process writes,
 * file-path and XML-attribute helpers, the userID@systemID form of user IDs, and lookup of a named
 * process in the current session. The log is also how tests watch other processes. TestLog
 * remembers the file length and then polls for text that WriteLog appends later.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UFIDA.U8.ECE.UTU.Common
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevelEnum
    {
        Log,
        Error
    }

    /// <summary>
    /// 公共方法
    /// </summary>
    public static class Utlis
    {
        /// <summary>
        /// The lock orders writes within one process only. Other processes depend on append mode
        /// and FileShare.ReadWrite instead.
        /// </summary>
        static readonly object _logLock = new object();

        /// <summary>
        /// 日志文件：系统临时目录下的 UTU.log，API 和 UTU 客户端共用
        /// </summary>
        public static readonly string LogFilePath = Path.Combine(Path.GetTempPath(), "UTU.log");

        #region 日志

        public static void WriteLog(string message, LogLevelEnum level)
        {
            try
            {
                // Each line is a timestamp to the millisecond, the process ID in brackets, the
                // level name and the message, for example "... [812] Log started".
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}{4}",
                    DateTime.Now, Process.GetCurrentProcess().Id, level, message, Environment.NewLine);
                lock (_logLock)
                {
                    // The file is opened and closed for every line, so no handle is held between
                    // writes. Append mode creates the file if it is absent.
                    using (var stream = new FileStream(LogFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(line);
                    }
                }
            }
            catch
            {
                //写日志失败不影响调用方
            }
        }

        public static void WriteLog(string message, Exception ex)
        {
            // Exception.ToString adds the type, message and stack trace, and the line is written
            // at Error level.
            WriteLog(message + "：" + ex, LogLevelEnum.Error);
        }

        #endregion

        /// <summary>
        /// 本程序集所在目录下的文件（UTU 客户端安装在同一目录）
        /// </summary>
        public static string GetFilePath(string fileName)
        {
            // This is the directory of the assembly's own file. The tests use it to find
            // UTUServer.exe next to the test assembly.
            return Path.Combine(Path.GetDirectoryName(typeof(Utlis).Assembly.Location), fileName);
        }

        /// <summary>
        /// 读取属性值并转换成默认值的类型；节点或属性不存在、转换失败时返回默认值
        /// </summary>
        public static T GetXAttributeValue<T>(XElement element, string name, T defaultValue)
        {
            // A null element is accepted and simply gives the default.
            XAttribute attribute = element == null ? null : element.Attribute(name);
            if (attribute == null)
            {
                return defaultValue;
            }

            try
            {
                // With a bool default, "true" gives true. With an int default, "abc" throws
                // FormatException, and the default comes back instead.
                return (T)Convert.ChangeType(attribute.Value, typeof(T));
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        #region 用户ID

        /// <summary>
        /// UTU 用户ID：userID@systemID，已带 @systemID 的原样返回
        /// </summary>
        public static string CreateUserID(string userID, string systemID)
        {
            // A null or empty userID gives an empty string whatever systemID is.
            if (string.IsNullOrEmpty(userID))
            {
                return string.Empty;
            }

            string suffix = "@" + systemID;
            // For example, ("u2", "999") gives "u2@999", while "U2@999" comes back unchanged. The
            // suffix check ignores case.
            return userID.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) ? userID : userID + suffix;
        }

        /// <summary>
        /// 拆分 UTU 用户ID：Item1 为用户ID，Item2 为系统ID
        /// </summary>
        public static Tuple<string, string> GetUserIDInfo(string userID)
        {
            // The split is at the last '@', so "a@b@999" gives ("a@b", "999"). An ID with no '@'
            // gives the ID and an empty system ID, and a null userID throws.
            int index = userID.LastIndexOf('@');
            if (index < 0)
            {
                return Tuple.Create(userID, string.Empty);
            }
            return Tuple.Create(userID.Substring(0, index), userID.Substring(index + 1));
        }

        #endregion

        /// <summary>
        /// 当前会话中指定名称进程的ID，没有时返回默认值
        /// </summary>
        public static int GetCurrentSessionProcessID(string processName, int defaultValue)
        {
            // The session filter keeps out processes of other logged-on users. The name is given
            // without ".exe", and if several processes match, the first one is taken.
            int sessionID = Process.GetCurrentProcess().SessionId;
            Process process = Process.GetProcessesByName(processName).FirstOrDefault(p => p.SessionId == sessionID);
            return process == null ? defaultValue : process.Id;
        }
    }
}
