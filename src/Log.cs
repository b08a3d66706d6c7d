/*
 * Writes a trace of method entries, parameters, return values and errors to a log file on the
 * user's desktop, but only while logLevel is not LogLevel.None. All three entry points funnel
 * through logIt, which opens the file lazily on first use and flushes after every line.
 */
using System;
using System.IO;


namespace SeldaNex
{
    static class Log
    {
        static LogLevel logLevel;
        /// <summary>
        /// Stays null until the first write; if opening the file fails it stays null, and every
        /// later write tries to open it again.
        /// </summary>
        static TextWriter streamWriter;

        internal static void EnterMethod(string methodName, params object[] parameters)
        {
            if (logLevel != LogLevel.None)
            {
                logIt("Method:" + methodName);
                if (parameters != null)
                {
                    logIt("\tParameters:");
                    foreach (var item in parameters)
                    {
                        logIt("\t" + GetDisplayValue(item));
                    }
                }
            }
        }

        internal static void LeaveMethod(string returnValue)
        {
            if (logLevel != LogLevel.None)
            {
                logIt("\tReturns: ");
                logIt(GetDisplayValue(returnValue));
            }
        }

        internal static void LogError(string error)
        {
            if (logLevel != LogLevel.None)
                logIt("ERROR: " + GetDisplayValue(error));
        }

        /// <summary>
        /// Null parameters and return values are printed as "(null)" rather than as an empty line.
        /// </summary>
        private static object GetDisplayValue(object param)
        {
            if (null == param)
                return "(null)";
            return param;
        }

        private static void logIt(object str)
        {
            if (null == streamWriter)
                createStream();
            if (null != streamWriter)
            {
                streamWriter.WriteLine(str);
                // Flushing per line keeps the file complete up to the last entry even though the
                // writer is never closed.
                streamWriter.Flush();
            }
        }

        private static void createStream()
        {
            try
            {
                string path = Environment.GetEnvironmentVariable("HOMEDRIVE") +
                                Environment.GetEnvironmentVariable("HOMEPATH") +
                                "\\Desktop\\seldanex.log";
                // FileMode.Create truncates an existing log, so each newly created writer starts
                // an empty file.
                Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write);
                streamWriter = new StreamWriter(stream);
            }
            catch (Exception e)
            {
                // A failure is only printed to the console; the caller's log call then writes
                // nothing.
                Console.WriteLine(e);
            }
        }
    }
}
