using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Suite.Foundation
{
    public static class HardwareHelpers
    {
        /// <summary>
        ///     The suite version; without the revision when full is false.
        /// </summary>
        public static string GetVersionNumber(bool full)
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString(full ? 4 : 3);
        }

        /// <summary>
        ///     An id of this machine, the same on every start.
        /// </summary>
        public static string GetHardwareId()
        {
            var machine = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.Is64BitOperatingSystem;
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(machine))).ToString();
            }
        }

        public static string GetSystemInfo()
        {
            return "OS: " + Environment.OSVersion + ", 64 bit: " + Environment.Is64BitOperatingSystem +
                   ", CLR: " + Environment.Version + ", Processors: " + Environment.ProcessorCount +
                   ", Machine: " + Environment.MachineName;
        }

        /// <summary>
        ///     A suite that finds no old event log is taken to be a new, clean installation.
        /// </summary>
        public static bool IsSuitePristine()
        {
            return !File.Exists(ApplicationConstants.EventLogFilePath);
        }

        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            var dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            Directory.CreateDirectory(destDirName);
            foreach (var file in dir.GetFiles())
            {
                file.CopyTo(Path.Combine(destDirName, file.Name), true);
            }

            if (copySubDirs)
            {
                foreach (var subdir in dir.GetDirectories())
                {
                    DirectoryCopy(subdir.FullName, Path.Combine(destDirName, subdir.Name), true);
                }
            }
        }
    }
}
