using System;
using System.IO;
using System.Text;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Appends timestamped entries to Constant.LogFile under Constant.PathLog. Writing never throws:
    /// a log that cannot be written must not break the operation being logged.
    /// </summary>
    public static class Log
    {
        private static readonly object _lock = new object();

        public static void Write(Exception ex)
        {
            if (ex == null)
                return;
            Write(ex.ToString());
        }

        public static void Write(string message)
        {
            WriteTo(Path.Combine(Constant.PathLog, Constant.LogFile), message);
        }

        /// <summary>
        /// Callers pass three kinds of second value: a log file of their own (a rooted path with
        /// an extension, e.g. Constant.PathLog + "CloudSync.log"), which gets the entry; an argument
        /// of a format message ("ScaleReadError:{0}"); or a detail, which follows the message.
        /// </summary>
        public static void Write(string message, string fileOrDetail)
        {
            if (IsLogFile(fileOrDetail))
            {
                WriteTo(fileOrDetail, message);
            }
            else if (message != null && message.Contains("{0}"))
            {
                Write(string.Format(message, fileOrDetail));
            }
            else
            {
                Write(message + " " + fileOrDetail);
            }
        }

        /// <summary>
        /// The message and the exception, to the given log file.
        /// </summary>
        public static void Write(string message, Exception ex, string logFile)
        {
            string text = ex == null ? message : message + Environment.NewLine + ex;
            if (IsLogFile(logFile))
            {
                WriteTo(logFile, text);
            }
            else
            {
                Write(text);
            }
        }

        private static bool IsLogFile(string value)
        {
            return !string.IsNullOrWhiteSpace(value)
                && value.IndexOfAny(Path.GetInvalidPathChars()) < 0
                && value.IndexOf('\n') < 0
                && Path.IsPathRooted(value)
                && Path.HasExtension(value);
        }

        private static void WriteTo(string file, string message)
        {
            try
            {
                lock (_lock)
                {
                    string folder = Path.GetDirectoryName(file);
                    if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                        Directory.CreateDirectory(folder);
                    File.AppendAllText(file,
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " - " + message + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
