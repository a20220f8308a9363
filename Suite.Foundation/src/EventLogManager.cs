using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;

namespace Suite.Foundation
{
    /// <summary>
    ///     Keeps the ids of the running suites, to find those that ended without closing, and exports the event log.
    /// </summary>
    public static class EventLogManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly string ProcessIdFilePath = Path.Combine(ApplicationConstants.SuiteDataFolder, "RunningSuites.txt");
        private static readonly object FileLock = new object();

        public static void AddCurrentProcessId()
        {
            lock (FileLock)
            {
                Directory.CreateDirectory(ApplicationConstants.SuiteDataFolder);
                File.AppendAllLines(ProcessIdFilePath, new[] { Process.GetCurrentProcess().Id.ToString() });
            }
        }

        public static void RemoveCurrentProcessId()
        {
            lock (FileLock)
            {
                var id = Process.GetCurrentProcess().Id.ToString();
                WriteProcessIds(ReadProcessIds().Where(p => p != id));
            }
        }

        /// <summary>
        ///     True when a suite that registered its id is no longer running; those ids are then forgotten.
        /// </summary>
        public static bool AnyDeadSuites()
        {
            lock (FileLock)
            {
                var ids = ReadProcessIds();
                var running = ids.Where(IsRunning).ToList();
                WriteProcessIds(running);
                return running.Count != ids.Length;
            }
        }

        /// <summary>
        ///     Writes the application event log entries written since the given time to a file (the suite's event log file when null).
        /// </summary>
        public static void CreateEventLog(string filePath, DateTime since)
        {
            filePath = filePath ?? ApplicationConstants.EventLogFilePath;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (var eventLog = new EventLog("Application"))
                using (var writer = new StreamWriter(filePath))
                {
                    foreach (EventLogEntry entry in eventLog.Entries)
                    {
                        if (entry.TimeWritten >= since)
                        {
                            writer.WriteLine(entry.TimeWritten + "\t" + entry.EntryType + "\t" + entry.Source + "\t" + entry.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Unable to create the event log", e);
            }
        }

        private static string[] ReadProcessIds()
        {
            return File.Exists(ProcessIdFilePath) ? File.ReadAllLines(ProcessIdFilePath) : new string[0];
        }

        private static void WriteProcessIds(System.Collections.Generic.IEnumerable<string> ids)
        {
            if (File.Exists(ProcessIdFilePath))
            {
                File.WriteAllLines(ProcessIdFilePath, ids);
            }
        }

        private static bool IsRunning(string id)
        {
            try
            {
                return !Process.GetProcessById(int.Parse(id)).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
