/*
 * Fixed paths and resource addresses that the suite shares. Data files live under the machine-wide
 * application data folder, new-experiment templates sit beside the executable, there is a folder
 * in the user's documents, and the icons are packed into the application. All of them are computed
 * once, when the class is first used.
 */
using System;
using System.IO;

namespace Suite.Foundation
{
    public static class ApplicationConstants
    {
        /// <summary>
        /// CommonApplicationData is shared by all users of the machine, so every path built from
        /// this folder is shared too.
        /// </summary>
        internal static readonly string SuiteDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cyveto", "SensorTrace Suite");

        public static readonly string OldDatabasePath = Path.Combine(SuiteDataFolder, "Suite.s3db");
        public static readonly string BackupFilePath = Path.Combine(SuiteDataFolder, "Suite_backup.s3db");
        public static readonly string UploadFolderPath = Path.Combine(SuiteDataFolder, "Upload");
        public static readonly string EventLogFilePath = Path.Combine(SuiteDataFolder, "Logs", "EventLog.txt");

        // Templates of a new experiment file, installed beside the program.
        public static readonly string DefaultDb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultDb.s3db");
        public static readonly string DefaultDbV4 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultDbV4.s3db");

        /// <summary>
        /// MyDocuments is per user, unlike the data folder above.
        /// </summary>
        public static readonly string DocumentsDatabaseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SensorTrace Suite");

        /// <summary>
        /// Pack URIs resolve to resources compiled into the application assembly, not to files on
        /// disk.
        /// </summary>
        public const string LoggerIconPath = "pack://application:,,,/Images/Logger.ico";
        public const string ProfilingIconPath = "pack://application:,,,/Images/Profiling.ico";
        public const string RateIconPath = "pack://application:,,,/Images/Rate.ico";
        public const string PhotoIconPath = "pack://application:,,,/Images/Photo.ico";
    }
}
