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
            try
            {
                lock (_lock)
                {
                    if (!Directory.Exists(Constant.PathLog))
                        Directory.CreateDirectory(Constant.PathLog);
                    File.AppendAllText(Path.Combine(Constant.PathLog, Constant.LogFile),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " - " + message + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
