using System;
using System.IO;
using CALVADOR.Plugin.Common.Helper;

namespace CALVADOR.Plugin.Common.Log
{
    /// <summary>
    /// 错误日志，写在插件目录的 Log 文件夹
    /// </summary>
    public static class ErrorLog
    {
        /// <summary>
        /// The full exception text goes to the console and to Log/Error.log.
        /// </summary>
        public static void WritingErrorLog(Exception ex)
        {
            ConsoleUtil.WriteLine(ex.ToString(), WriteType.Error);
            Append("Error.log", ex.ToString());
        }

        /// <summary>
        /// Each call appends one line prefixed with the local time and creates the Log folder if it
        /// is missing. Only IO and access errors are swallowed.
        /// </summary>
        internal static void Append(string file, string text)
        {
            try
            {
                var dir = Path.Combine(FileHelper.GetAssemblyDirectory(), "Log");
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, file), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {text}{Environment.NewLine}");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // a log that cannot be written must not stop the command
            }
        }
    }

    /// <summary>
    /// 插件使用量，记在本地日志
    /// </summary>
    public static class UserUseLog
    {
        /// <summary>
        /// Records the full type name in Log/Usage.log, one line per call.
        /// </summary>
        public static void SubmitData(Type type) => ErrorLog.Append("Usage.log", type.FullName);
    }
}
