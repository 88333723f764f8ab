/*
 * A static file logger shared by the update code. Init must set the file path before logging. Each
 * entry gets a UTC timestamp, is appended to the file, and is then raised through EnterLog and
 * optionally written to the console.
 */
using System;
using System.IO;

namespace XTUpdate
{
    public class XTUpdateLog
    {
        private static string logFileName;
        public static bool logToConsole;

        public static event EventHandler<string> EnterLog;

        private static void OnEnterLog(string text)
        {
            EnterLog?.Invoke(null, text);
        }

        public static void Init(string logFile)
        {
            logFileName = logFile;
        }

        public static void LogEntry(string entry)
        {
            try
            {
                DateTime now = DateTime.UtcNow;

                string message = now.ToShortDateString();
                message += " " + now.ToString("HH:mm:ss.fff");
                message += ": " + entry + Environment.NewLine;

                // The append comes first, so a failed write also skips the event and the console
                // output. Any failure, including a missing Init, is swallowed by the empty catch.
                File.AppendAllText(logFileName, message);
                OnEnterLog(message);

                if (logToConsole)
                {
                    Console.WriteLine(message);
                }
            }
            catch (Exception)
            { }
        }

        public static void LogError(string error)
        {
            LogEntry(" ERROR: " + error);
        }
    }
}
