/*
 * Writes messages to the Windows event log under the ReportBuilder source in a custom RenlaTra
 * log. When the event log cannot be used, it falls back to a text file in a Log folder under the
 * application folder. WriteInformation, WriteWarning and WriteError differ only in the entry type
 * they pass. WriteTrace and IsTraceEnabled are gated on the EnableTrace app setting. Log2File
 * writes a multi-line block to the same file and never throws.
 */
using System;
using System.IO;
using System.Web.Configuration;
using System.Diagnostics;

namespace RenlaTra.ReportBuilder.Library
{
    /// <summary>
    /// Static methods only; the class holds no instance state.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// The source is registered under the custom "RenlaTra" log the first time it is used.
        /// </summary>
        private static string logSource = "ReportBuilder";

        /// <summary>
        /// WriteInformation
        /// </summary>
        /// <param name="message"></param>
        public static void WriteInformation(string message)
        {
            Logger.LogMessage(message, logSource, System.Diagnostics.EventLogEntryType.Information);
        }

        /// <summary>
        /// WriteWarning
        /// </summary>
        /// <param name="message"></param>
        public static void WriteWarning(string message)
        {
            Logger.LogMessage(message, logSource, System.Diagnostics.EventLogEntryType.Warning);
        }

        /// <summary>
        /// WriteError
        /// </summary>
        /// <param name="message"></param>
        public static void WriteError(string message)
        {
            Logger.LogMessage(message, logSource, System.Diagnostics.EventLogEntryType.Error);
        }

        /// <summary>
        /// WriteTrace
        /// </summary>
        /// <param name="message"></param>
        public static void WriteTrace(string message)
        {
            // Trace output is written only when EnableTrace is "true" (any case) or "1". A missing
            // setting disables it.
            string traceValue = WebConfigurationManager.AppSettings["EnableTrace"];
            if (traceValue != null)
            {
                if (traceValue.Equals("true", StringComparison.InvariantCultureIgnoreCase) ||
                     traceValue.Equals("1", StringComparison.InvariantCultureIgnoreCase))
                {
                    Logger.LogMessage(message, logSource, System.Diagnostics.EventLogEntryType.Information);
                }
            }
        }

        /// <summary>
        /// IsTraceEnabled
        /// </summary>
        /// <returns></returns>
        public static bool IsTraceEnabled()
        {
            string traceValue = WebConfigurationManager.AppSettings["EnableTrace"];
            return traceValue != null &&
                   (traceValue.Equals("true", StringComparison.InvariantCultureIgnoreCase) ||
                     traceValue.Equals("1", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// LogMessage
        /// </summary>
        /// <param name="message"></param>
        /// <param name="source"></param>
        /// <param name="msgType"></param>
        public static void LogMessage(string message, string source, EventLogEntryType msgType)
        {
            try
            {
                // Checking and creating the source can require rights the process lacks. Any
                // exception in this block, including one from WriteEntry, sends the message to the
                // file instead.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, "RenlaTra");
                }
                using (EventLog evtLog = new EventLog())
                {
                    evtLog.Source = source;
                    evtLog.Log = "RenlaTra";
                    evtLog.WriteEntry(message, msgType);
                }
            }
            catch
            {
                //could not write to the event log, write to a file instead
                string baseFolder = Utils.GetInstalledFolder + "Log";
                // The path is built by plain concatenation, so it relies on GetInstalledFolder
                // ending with a directory separator. The resulting file is <folder>Log\Logger.log.
                if (!Directory.Exists(baseFolder))
                {
                    Directory.CreateDirectory(baseFolder);
                }
                baseFolder += @"\Logger.log";

                // The fallback appends one tab-separated line with the timestamp, source, message
                // and entry type. Errors here are not caught and reach the caller.
                StreamWriter sw = File.AppendText(baseFolder);
                sw.WriteLine("{0}\t{1}\t{2}\t{3}", DateTime.Now, source, message, msgType);
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Log2File
        /// </summary>
        /// <param name="message"></param>
        /// <param name="source"></param>
        /// <param name="msgType"></param>
        public static void Log2File(string message, string source, EventLogEntryType msgType)
        {
            // Unlike the fallback in LogMessage, any failure here, such as an unwritable folder,
            // is swallowed.
            try
            {
                string baseFolder = Utils.GetInstalledFolder + "Log";
                if (!Directory.Exists(baseFolder))
                {
                    Directory.CreateDirectory(baseFolder);
                }
                baseFolder += @"\Logger.log";

                StreamWriter sw = File.AppendText(baseFolder);
                // Each entry is a block framed by dashed lines, with one field per line. It is
                // appended to the same file the LogMessage fallback uses.
                sw.WriteLine("----------------------------------------");

                sw.WriteLine("TimeStamp: {0}", DateTime.Now);
                sw.WriteLine("Source: {0}", source);
                sw.WriteLine("Type: {0}", msgType);
                sw.WriteLine("Message: {0}", message);
                sw.WriteLine("----------------------------------------");

                sw.Flush();
                sw.Close();
            }
            catch
            {
            }
        }
    }
}
