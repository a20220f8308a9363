/*
 * Zips a folder into a new archive file, creating the archive's folder and an empty source folder
 * when missing, and logs any failure instead of throwing it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using log4net;


namespace Suite.Foundation
{
    [ExcludeFromCodeCoverage]
    internal static class ZipHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void ZipFolder(string folderToZip, string pathToSaveZip)
        {
            Console.WriteLine(ZipArchiveMode.Read.ToString());
            // Remembered so that on failure an archive is deleted only if it did not exist before
            // this call.
            var zipExisted = File.Exists(pathToSaveZip);
            try
            {
                
                var directoryName = Path.GetDirectoryName(pathToSaveZip);
                if (directoryName != null && !Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                if (!Directory.Exists(folderToZip))
                {
                    Directory.CreateDirectory(folderToZip);
                }

                // CreateFromDirectory throws if the archive file already exists, which lands in
                // the catch below and leaves that file in place.
                ZipFile.CreateFromDirectory(folderToZip, pathToSaveZip);
            }
            catch (Exception e)
            {
                if (!zipExisted)
                {
                    File.Delete(pathToSaveZip);
                }
                Log.Error("Could not zip the folder", e);
            }
        }
    }
}
