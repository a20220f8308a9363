/*
 * Imports a logger experiment from a deployment record. ProcessCommonData sends records that
 * contain an "ec_def" file to the EC importer, passing along the device, the experiment and the
 * temporary path. All other records go to the base path. ProcessData first gathers group ids in
 * first-seen order across all import files. For each group it then creates a logger on the first
 * matching optode or default row, saves that group's rows through DbUtilities, and finally links
 * the sensors collected from the channel settings.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.FieldMultimeter.Import.EC;
using Suite.Device.Interfaces;
using Suite.ServiceAgent.FmmImportServices;
using TelvaLio.Services.Deployments;

namespace Suite.Device.FieldMultimeter.Import
{
    internal class LoggerExperimentImporter : AExperimentImporter
    {
        /// <summary>
        /// Passed to the base constructor as the experiment type for every import this class
        /// performs.
        /// </summary>
        private const string EXPERIMENT_TYPE = "Logger";
        /// <summary>
        /// Kept only so it can be handed to the EC importer.
        /// </summary>
        private readonly IDAQDevice _device;
        
        /// <summary>
        /// Compared against rows times channels. With 10 channels, 49 rows give 490 and trigger a
        /// save.
        /// </summary>
        private const long SAVE_AMOUNT = 490;

        public LoggerExperimentImporter(IDAQDevice device, string ipAddress, string serialNumber)
            : base(ipAddress, serialNumber, EXPERIMENT_TYPE)
        {
            _device = device;
        }

        /// <summary>
        /// A record containing an "ec_def" file is imported by the EC importer instead of the
        /// common logger path.
        /// </summary>
        protected override bool ProcessCommonData(IDeploymentRecord record, string suiteDatabasePath, IProgressReporter progressReporter, ICancellationToken cancellationToken)
        {
            var success = false;
            // One matching file name is enough to route the whole record to the EC importer.
            if (record.Files.Any(f=>f.Name.StartsWith("ec_def")))
            {
                var ecExpImporter = new EC.ExperimentImporter(_device);
                success = ecExpImporter.Process(Experiment, record, TemporaryPath, suiteDatabasePath, progressReporter, cancellationToken);
            }
            else
            {
                success= base.ProcessCommonData(record, suiteDatabasePath, progressReporter, cancellationToken);
            }
            return success;

        }
        /// <summary>
        /// Creates one logger per distinct group id, in first-seen order. Only optode and default
        /// files contribute rows.
        /// </summary>
        protected override void ProcessData(IDeploymentRecord record, List<ImportFile> importFiles, long experimentId, string suiteDatabasePath)
        {
            // Group ids from every file type are collected here, including types whose rows are
            // filtered out below.
            var uniqueGroupIds = new List<int>();
            foreach (var importFile in importFiles)
            {
                foreach (var dataRow in importFile.Data)
                {
                    if (!uniqueGroupIds.Contains(dataRow.GroupId))
                    {
                        uniqueGroupIds.Add(dataRow.GroupId);
                    }
                }
            }
           

            // These three are declared outside the group loop, so their values carry from one
            // group into the next.
            var isLoggerCreated = false;
            var loggerId = 0L;
            var loggerDataRows = new List<DataFileRow>();
            foreach (var groupId in uniqueGroupIds)
            {
                var loggerSensors = new List<long>();
                // A group whose rows appear only in other file types creates no logger and links
                // no sensors.
                foreach (var importFile in importFiles.Where(importFile => importFile.Type == ImportFileType.AanderaaOptodeDataFile || importFile.Type == ImportFileType.FieldOptodeMeterDataFile || importFile.Type == ImportFileType.DefaultDataFile ))
                {
                    var gId = groupId;
                    foreach (var dataRow in importFile.Data.Where(dataFileRow => dataFileRow.GroupId == gId))
                    {
                        if (!isLoggerCreated)
                        {
                            isLoggerCreated = true;
                            // Group 3, for example, yields a logger named "Logger 3", stamped with
                            // the record's timestamp.
                            loggerId = LoggerCreaterService.CreateLogger(suiteDatabasePath, experimentId, "Logger " + groupId.ToString(), record.Timestamp);
                        }
                        // Sensor ids are deduplicated across all files of the current group.
                        foreach (var channel in importFile.ChannelSettings.Where(channel => !loggerSensors.Contains(channel.SensorId)))
                        {
                            loggerSensors.Add(channel.SensorId);
                        }
                        loggerDataRows.Add(dataRow);
                        // Saves once rows × channels reaches 490. The list is not cleared here, so
                        // the same list is passed again when the next save happens.
                        if (loggerDataRows.Count * importFile.ChannelSettings.Count >= SAVE_AMOUNT)
                        {
                            DbUtilities.SaveLoggerData(loggerDataRows, loggerId, importFile.ChannelSettings, suiteDatabasePath);
                        }
                    }
                    // Saves after each file, using that file's channel settings.
                    if (loggerDataRows.Count > 0)
                    {
                        DbUtilities.SaveLoggerData(loggerDataRows, loggerId, importFile.ChannelSettings, suiteDatabasePath);
                    }

                }
                
                // Sensors are linked after the data rows.
                foreach (var sensorId in loggerSensors)
                {
                    LoggerCreaterService.CreateLoggerSensor(suiteDatabasePath, loggerId, sensorId);
                }
                // Only the creation flag resets; the next group's first row creates a new logger.
                isLoggerCreated = false;
            }
            
        }
    }
}
