/*
 * Appends timestamped text or exception entries to a single log file per process, named on the
 * first write under a fixed folder. Both Log overloads prefix the entry with a sortable timestamp
 * and the level, then pass it to WriteToLog. WriteToLog holds an exclusive write lock and reopens
 * the file for each entry, so writes from different threads do not interleave.
 */
using System;
using System.IO;
using System.Threading;

namespace WelraDex
{
    public class Logger
    {
        public enum Type
        {
            DEBUG, INFO, WARN, ERROR, FATAL, UNKNOWN
        }

        private static ReaderWriterLockSlim _readWriteLock = new ReaderWriterLockSlim ();

        public static readonly string LOG_FILES = @"C:\ProgramData\WelraDex Revit\Logs\";
        /// <summary>
        /// Cached after the first write so all later entries from this process go to the same file.
        /// The name holds the time of that first write and the process id.
        /// </summary>
        private static string logFile = null;

        /// <summary>
        /// User log text that writes to file. Use sparingly
        /// </summary>
        /// <param name="text">User writes to log</param>
        /// <param name="type">Log type</param>
        public static void Log(string text, Type type = Type.DEBUG)
        {
            var message = "[" + DateTime.Now.ToString ("s") + "] " + type + " -- : ";
            message += text;
            WriteToLog (message);
        }

        public static void Log(Exception ex, Type type = Type.DEBUG)
        {
            var message = new StringWriter ();
            message.WriteLine ("[" + DateTime.Now.ToString ("s") + "] " + type + " -- : ");
            message.WriteLine (ex.ToString ());

            WriteToLog (message.ToString ());
        }

        static void WriteToLog(string text)
        {
            _readWriteLock.EnterWriteLock ();
            try
            {
                using (StreamWriter w = File.AppendText (CreateLogFile()))
                {
                    w.WriteLine (text);
                }
            }
            finally
            {
                _readWriteLock.ExitWriteLock ();
            }
        }

        private static string CreateLogFile()
        {
            // Runs on every write, so the folder is recreated if it was deleted between entries.
            Directory.CreateDirectory (Path.GetDirectoryName (LOG_FILES));
            if (logFile == null)
            {
                logFile = GetLogFileName ();
            }
            return logFile;
        }

        private static string GetLogFileName()
        {
            return LOG_FILES + GF.GetTempFileName ("log-") + ".log";
        }
    }
}
