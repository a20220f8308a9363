/*
 * Builds an ImportFile from a Field Multimeter data file and its definition file, for three file
 * kinds. Each method reads the whole data file as text, checks the file version, reads column
 * metadata with CsvMetaFileReader and builds the channel settings for that kind. It then hands
 * content, metadata and settings to ImporterUtilities.ConvertToObjects to make the rows. The
 * settings must exist first because row conversion reads each setting's ReferenceIndex and
 * calibration flag. A version outside the accepted range is logged as a warning and raised as
 * WrongImportFileVersionException.
 */
using System;
using System.Linq;
using System.Reflection;
using Suite.Device.Exceptions;
using TelvaLio.Foundation;

namespace Suite.Device.FieldMultimeter.Import
{
    internal static class ImportFileUtilities
    {
        #region Static Fields

        // Just using to log.
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Static methods

        /// <summary>
        /// Accepts versions from 1.0.0 up to but not including 2.0.0. The data file is read before
        /// the version check, so a missing file fails even for an unsupported version.
        /// </summary>
        public static ImportFile AanderaaOptodeDataFile(string dataFilePath, string definiftionFilePath, Version fileVersion)
        {
            var dataFileContent = System.IO.File.ReadAllText(dataFilePath);
            var importFile = new ImportFile(ImportFileType.AanderaaOptodeDataFile);

            if (fileVersion >= new Version(1, 0, 0) && fileVersion < new Version(2, 0, 0))
            {
                var csvMetaData = CsvMetaFileReader.Read(definiftionFilePath);

                // Port 1 is kept when the file name gives no port.
                var aanderaaOptodeInfo = new ImporterUtilities.OptodeInfo { PortId = 1, ChannelId = 1 };

                // The port is the text between "_aaoptode_" and the first ".txt" in the
                // lower-cased path. For example, "run_aaoptode_3.txt" gives a start just past the
                // marker and a length up to ".txt", so the substring is "3" and PortId becomes 3.
                // Text there that is not an integer makes int.Parse throw FormatException.
                if (dataFilePath.ToLower().Contains("aaoptode"))
                {
                    var s = "_aaoptode_";
                    var e = ".txt";
                    var indexS = dataFilePath.ToLower().IndexOf(s);
                    var indexE = dataFilePath.ToLower().IndexOf(e) - (indexS + s.Length);

                    var portId = int.Parse(dataFilePath.ToLower().Substring(indexS + s.Length, indexE));

                    aanderaaOptodeInfo.PortId = portId;
                }

                // The settings are built before ConvertToObjects, because row conversion indexes
                // each line by the settings' ReferenceIndex values.
                importFile.ChannelSettings = ImporterUtilities.GetAaoChannelSettings(csvMetaData, aanderaaOptodeInfo);

                // ToList materializes the rows so Data holds a concrete list.
                importFile.Data = ImporterUtilities.ConvertToObjects(dataFileContent, csvMetaData, importFile.ChannelSettings, fileVersion).ToList();
            }
            else
            {
                Log.Warn($"The field optode meter datafile for Field Multimeter does not have an importer (file version is {fileVersion})");
                throw new WrongImportFileVersionException($"The default datafile for Field Multimeter\n does not have an importer (file version is {fileVersion})");
            }

            return importFile;
        }

        /// <summary>
        /// Unlike the optode importer above, this accepts versions from 1.1.0 up to but not
        /// including 2.0.0, and it never takes a port from the file name.
        /// </summary>
        public static ImportFile FieldOptodeMeterDataFile(string dataFilePath, string definiftionFilePath, Version fileVersion)
        {
            var dataFileContent = System.IO.File.ReadAllText(dataFilePath);
            var importFile = new ImportFile(ImportFileType.FieldOptodeMeterDataFile);

            if (fileVersion >= new Version(1, 1, 0) && fileVersion < new Version(2, 0, 0))
            {
                var csvMetaData = CsvMetaFileReader.Read(definiftionFilePath);

                //there can only be one FOM optode, so the id is not used -> no id can be determined
                var fomOptodeInfo = new ImporterUtilities.OptodeInfo { PortId = 1, ChannelId = 1 };

                importFile.ChannelSettings = ImporterUtilities.GetFomChannelSettings(csvMetaData, fomOptodeInfo);
                importFile.Data = ImporterUtilities.ConvertToObjects(dataFileContent, csvMetaData, importFile.ChannelSettings, fileVersion).ToList();
            }
            else
            {
                Log.Warn($"The field optode meter datafile for Field Multimeter does not have an importer (file version is {fileVersion})");
                throw new WrongImportFileVersionException($"The default datafile for Field Multimeter\n does not have an importer (file version is {fileVersion})");
            }

            return importFile;
        }

        /// <summary>
        /// Only the default file kind uses a separate calibration file, so this is the only path
        /// that parses one; it accepts versions from 1.1.0 up to but not including 2.0.0.
        /// </summary>
        public static ImportFile DefaultDataFile(string dataFilePath, string definiftionFilePath, string calibrationFilePath, Version fileVersion)
        {
            var dataFileContent = System.IO.File.ReadAllText(dataFilePath);
            var importFile = new ImportFile(ImportFileType.DefaultDataFile);

            if (fileVersion >= new Version(1, 1, 0) && fileVersion < new Version(2, 0, 0))
            {
                var csvMetaData = CsvMetaFileReader.Read(definiftionFilePath);
                // GetChannelSettings looks up each raw channel's calibration in this data by the
                // column's locator and index.
                var calibration = CalibrationFileParser.Parse(calibrationFilePath);

                importFile.ChannelSettings = ImporterUtilities.GetChannelSettings(csvMetaData, calibration);
                importFile.Data = ImporterUtilities.ConvertToObjects(dataFileContent, csvMetaData, importFile.ChannelSettings, fileVersion).ToList();
            }
            else
            {
                Log.Warn($"The default datafile for Field Multimeter does not have an importer (file version is {fileVersion})");
                throw new WrongImportFileVersionException($"The default datafile for Field Multimeter\n does not have an importer (file version is {fileVersion})");
            }

            return importFile;
        }
        #endregion
    }
}
