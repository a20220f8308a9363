/*
 * Gathers diagnostic logs into an upload folder, zips that folder and posts the archive to a log
 * server, clearing the folder once the server accepts it. CopyFilesToUploadFolder snapshots the
 * event log folder into a timestamped subfolder; UploadFilesFromUploadFolder later adds recent
 * installation and setupapi logs, zips everything into the temp directory and sends it with a
 * query string carrying hardware id, version, reason and a hashed license serial. The single
 * instance is reached through InstanceLogUploader, as the constructor is private.
 */
using System;
using System.Configuration;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using log4net;
using log4net.Config;

namespace Suite.Foundation
{
    /// <summary>
    /// Sent to the server by its member name in the Reason query parameter.
    /// </summary>
    public enum UploadReason
    {
        StartupAutoSent,
        UserSubmitted,
        UnhandledException,
        EventLogTriggered,
    }

    [ExcludeFromCodeCoverage]
    public sealed class LogUploader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private LogUploader()
        {
        }

        //Copy the files that should be send to the server to a predefined upload location folder.
        public void CopyFilesToUploadFolder()
        {
            var dateTime = DateTime.Now;

            var sourceDirectory = Path.GetDirectoryName(ApplicationConstants.EventLogFilePath);
            // Timestamping down to hundredths of a second keeps successive snapshots in separate
            // subfolders of the upload folder.
            var destinationDirectory = Path.Combine(ApplicationConstants.UploadFolderPath, "logs_" + $"{dateTime:yyyy-MM-dd_HH-mm-ss-ff}");

            HardwareHelpers.DirectoryCopy(sourceDirectory, destinationDirectory, false);
        }

        //Send log files to the server and return the result of the operation.
        public bool UploadFilesFromUploadFolder(UploadReason reason)
        {
            var success = false;
            
            if (!Directory.Exists(ApplicationConstants.UploadFolderPath))
            {
                Directory.CreateDirectory(ApplicationConstants.UploadFolderPath);
            }

            // When the folder holds neither files nor subfolders nothing is zipped or sent and the
            // result is false.
            if (Directory.GetFiles(ApplicationConstants.UploadFolderPath).Length != 0 ||
                Directory.GetDirectories(ApplicationConstants.UploadFolderPath).Length != 0)
            {
                string zipFile = null;
                
                try
                {
                    //Copy installation logs
                    CopyInstallationLogs();

                    //Zip the folder containing the files we want to send.
                    zipFile = Path.Combine(Path.GetTempPath(), "SensorTraceSuite", "uploadFiles_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
                    // The installation logs copied just before now sit inside the folder being
                    // zipped, so they go out in the same archive.
                    ZipHelper.ZipFolder(ApplicationConstants.UploadFolderPath, zipFile);


                    // The hwid value is InternalHardwareId's text, possibly empty, directly
                    // followed by the platform hardware id. A false result from UploadFile leaves
                    // the upload folder intact for a later attempt.
                    if (HttpRequester.UploadFile(UploadUrl + "?hwid=" + InternalHardwareId() + HardwareHelpers.GetHardwareId() + "&Version=" + HardwareHelpers.GetVersionNumber(true) + "&Reason=" + reason + "&License="+ LicenseSerialHash(), zipFile))
                    {
                        Log.Info("Files uploaded");
                        // Only after the server accepts the archive are the folder's files and
                        // subfolders deleted, and the live event log file is deleted as well.
                        Array.ForEach(Directory.GetFiles(ApplicationConstants.UploadFolderPath), File.Delete);
                        foreach (var subdirectory in Directory.GetDirectories(ApplicationConstants.UploadFolderPath))
                        {
                            Directory.Delete(subdirectory, true);
                        }
                        File.Delete(ApplicationConstants.EventLogFilePath);
                        success = true;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while copying, zipping or sending is logged and turned into a
                    // false result rather than thrown.
                    Log.Error("An error occurred during upload of files in the upload folder", e);
                    success = false;
                }

                //Delete the zip file
                if (zipFile != null)
                {
                    if (File.Exists(zipFile))
                        File.Delete(zipFile);
                }
            }
            return success;

        }

        public static LogUploader InstanceLogUploader { get; } = new LogUploader();

        /// <summary>
        ///     The upload address: the "LogUploadUrl" appSettings entry of the program's configuration, else the server's.
        /// </summary>
        private static string UploadUrl => ConfigurationManager.AppSettings["LogUploadUrl"] ?? "http://license.cyveto.com/upload.php";

        /// <summary>
        /// Returns the MD5 of the serial's UTF-8 bytes as 32 lowercase hex characters, so the
        /// serial itself is not placed in the query string.
        /// </summary>
        private string LicenseSerialHash()
        {
            var hash = License.GetLicenseSerial();

            byte[] textBytes = Encoding.UTF8.GetBytes(hash);
            var serialHash = MD5.Create().ComputeHash(textBytes);

            var sb = new StringBuilder();
            for (int i = 0; i < serialHash.Length; i++)
            {
                sb.Append(serialHash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the contents of a fixed text file wrapped in %23, the URL-encoded form of '#',
        /// plus a trailing space, or an empty string when the file is absent.
        /// </summary>
        private string InternalHardwareId()
        {
            var internalHwid = "";

            //Read Internal Hardware Id
            var hwidpath = @"c:\cyvetohwid.txt";
            if (File.Exists(hwidpath))
            {
                internalHwid = "%23" + File.ReadAllText(hwidpath) + "%23 ";
            }

            return internalHwid;
        }

        private static void CopyInstallationLogs()
        {
            //Delete all old installation logs that have been copied to the upload folder
            var oldInstallationLogs = Directory.GetFiles(
                ApplicationConstants.UploadFolderPath, "SensorTrace_Suite_*.log");
            // Deleting first means logs that are no longer among the newest five are not carried
            // into the next archive.
            foreach (var oldInstallationLog in oldInstallationLogs)
            {
                File.Delete(oldInstallationLog);
            }

            //Copy 5 latest installation logs
            var tempDirectory = new DirectoryInfo(Path.GetTempPath());
            // Sorted newest first by last write time before Take(5); with fewer than five matching
            // files, all of them are copied, overwriting same-named files.
            var latestLogs = tempDirectory.GetFiles("SensorTrace_Suite_*.log").OrderByDescending((FileInfo f) => f.LastWriteTime).ToList().Take(5);
            foreach (var latestLog in latestLogs)
            {
                File.Copy(latestLog.FullName, Path.Combine(ApplicationConstants.UploadFolderPath, latestLog.Name), true);
            }


            if (File.Exists(@"C:\Windows\inf\setupapi.app.log"))
                File.Copy(@"C:\Windows\inf\setupapi.app.log", Path.Combine(ApplicationConstants.UploadFolderPath, Path.GetFileName(@"C:\Windows\inf\setupapi.app.log")), true);
            if (File.Exists(@"C:\Windows\inf\setupapi.dev.log"))
                File.Copy(@"C:\Windows\inf\setupapi.dev.log", Path.Combine(ApplicationConstants.UploadFolderPath, Path.GetFileName(@"C:\Windows\inf\setupapi.dev.log")), true);
            if (File.Exists(@"C:\Windows\setupapi.log"))
                File.Copy(@"C:\Windows\setupapi.log", Path.Combine(ApplicationConstants.UploadFolderPath, Path.GetFileName(@"C:\Windows\setupapi.log")), true);
        }
    }
}
