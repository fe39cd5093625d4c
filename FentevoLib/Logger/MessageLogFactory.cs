/*
 * Each logger handed out is a FileMessageLog tagged with a source name. Every call formats one
 * line and appends it to the single log file while holding one process-wide lock. The two shorter
 * overloads forward to the full one with empty details and debug level 0. No writer or file handle
 * is kept between calls, so any number of loggers can exist at once.
 */
using System;
using System.IO;

namespace Fentevo.FentevoLib.Logger
{
    /// <summary>Hands out loggers that append to one text file, logs/Fentevo.log beside the program.</summary>
    public static class MessageLogFactory
    {
        /// <summary>
        /// Static, so appends from all loggers in this process take turns. A lock does not
        /// coordinate with other processes writing the same file.
        /// </summary>
        private static readonly object fileLock = new object();

        public static string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "Fentevo.log"); }
        }

        public static IMessageLog GetMessageLogger()
        {
            return new FileMessageLog("");
        }

        public static IMessageLog GetMessageLogger(Type type, string name = null)
        {
            // A null or empty name falls back to the type's short name, e.g. ReportBase without
            // its namespace.
            return new FileMessageLog(string.IsNullOrEmpty(name) ? type.Name : name);
        }

        private class FileMessageLog : IMessageLog
        {
            private readonly string source;

            public FileMessageLog(string source)
            {
                this.source = source;
            }

            public void LogMessage(Message message, string text)
            {
                LogMessage(message, text, "", null, null, 0);
            }

            public void LogMessage(Message message, string text, Exception exception)
            {
                LogMessage(message, text, "", null, exception, 0);
            }

            public void LogMessage(Message message, string text, string details, string function = null, Exception exception = null, int debugLevel = 0)
            {
                // With source ReportBase and function Write, this gives "<time> [ERROR]
                // ReportBase.Write: text | details | IOException: message". Empty parts drop out
                // together with their separators.
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + message + "] " + source
                    + (string.IsNullOrEmpty(function) ? "" : "." + function) + ": " + text
                    + (string.IsNullOrEmpty(details) ? "" : " | " + details)
                    + (exception == null ? "" : " | " + exception.GetType().Name + ": " + exception.Message);
                lock (fileLock)
                {
                    try
                    {
                        // Creating the folder on every write lets the first call work on a fresh
                        // install. An IOException here is dropped together with the line instead
                        // of reaching the caller.
                        Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                        File.AppendAllText(LogFile, line + Environment.NewLine);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
    }
}
