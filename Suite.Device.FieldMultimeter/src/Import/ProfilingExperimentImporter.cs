/*
 * Profiling importer. After the shared import steps, it turns the parsed rows into one profile
 * experiment holding one profile per run of equal group ids. Each used channel in a row becomes
 * one measurement, positioned by the row's motor positions.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.ServiceAgent.FmmImportServices;
using TelvaLio.Services.Deployments;

namespace Suite.Device.FieldMultimeter.Import {
    internal class ProfilingExperimentImporter : AExperimentImporter {
        private const string EXPERIMENT_TYPE = "Profiling";

        public ProfilingExperimentImporter(string ipAddress,
                                           string serialNumber) : base(ipAddress,
            serialNumber, EXPERIMENT_TYPE) {}

        /// <summary>
        /// Does nothing when no file has rows. The profile experiment takes the first row's
        /// timestamp from the first non-empty file.
        /// </summary>
        protected override void ProcessData(IDeploymentRecord record,
                                            List<ImportFile> importFiles, long experimentId,
                                            string suiteDatabasePath) {
            var nonEmptyFilesIndex =
                importFiles.FindIndex(d => d.Data.Count != 0);
            if (importFiles.Count <= 0 ||
                nonEmptyFilesIndex < 0 ||
                importFiles[nonEmptyFilesIndex].Data.Count <= 0)
                // Nothing to do. We need to guard against empty files just as well
                return;

            long profileId = 0;
            var profileExperimentId =
                ProfilingCreaterService.CreateProfileExperiment(suiteDatabasePath, experimentId,
                    importFiles[nonEmptyFilesIndex].Data[0].TimeStamp,
                    "Profile experiment 1");
            foreach (var importFile in importFiles) {
                // Reset for each file, so a new profile starts at each file's first row and
                // whenever GroupId changes. Example: group ids 1,1,2,1 give "Profile 1", "Profile
                // 2", then a separate second "Profile 1".
                int? lastGroupId = null;
                foreach (var row in importFile.Data) {
                    if (!lastGroupId.HasValue || lastGroupId.Value != row.GroupId) {
                        lastGroupId = row.GroupId;
                        profileId =
                            ProfilingCreaterService.CreateProfile(suiteDatabasePath,
                                profileExperimentId, "Profile " + lastGroupId);
                    }

                    foreach (var channel in row.Channels) {
                        var settings = importFile.ChannelSettings.FirstOrDefault(x => x.Index == channel.Index);
                        // Channels without settings, or never used, are skipped. SensorId was set
                        // by the shared sensor step.
                        if (settings == null || !settings.HasChannelBeenUsed)
                            continue;

                        // With two or more motors, the positions of motors 0 and 1, truncated to
                        // int, are stored as the two coordinates. With one motor the second
                        // coordinate is 0, and a row with no motors stores nothing.
                        if (row.Motors.Count > 1)
                            ProfilingCreaterService.CreateProfileMeasurementData(
                                suiteDatabasePath, profileId,
                                channel.CalibratedValue, channel.RawValue,
                                (int)row.Motors[0].Position, 0,
                                1,
                                settings.SensorId,
                                (int)row.Motors[1].Position, 0, row.TimeStamp);
                        else if (row.Motors.Count > 0)
                            ProfilingCreaterService.CreateProfileMeasurementData(
                                suiteDatabasePath, profileId,
                                channel.CalibratedValue, channel.RawValue,
                                (int)row.Motors[0].Position, 0,
                                1, settings.SensorId, 0, 0,
                                row.TimeStamp);
                    }
                }
            }
        }
    }
}
