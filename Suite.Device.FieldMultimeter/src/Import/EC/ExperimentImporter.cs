/*
 * Imports one downloaded Eddy-Correlation deployment into the suite database. Process reads the
 * clock definition and creates the experiment, device and logger rows. It then takes each .dat
 * file in record order: it reads that file's binary definition, creates a DAQ row and hands the
 * opened stream to a transformer, the vector file to the vector transformer and every other file
 * to the generic one. Optode files follow and are loaded through ImportFileUtilities as logger
 * rows. All files share one DAQ counter and one sensor id counter, so these ids run on across the
 * whole deployment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.ServiceAgent;
using Suite.ServiceAgent.FmmImportServices;
using TelvaLio.Services.Deployments;

namespace Suite.Device.FieldMultimeter.Import.EC
{
    /// <summary>
    /// Imports an Eddy-Correlation deployment into one logger: the clocks of its ec_def.xml, every
    /// binary data file (name.dat, described by name_binary_def.xml; vector.dat holds the Nortek
    /// vector packets) as sensor data of one DAQ each, and the Aanderaa optode files as logger rows.
    /// </summary>
    internal class ExperimentImporter
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string EXPERIMENT_TYPE = "Logger";
        private const string DEFINITION_FILE = "ec_def.xml";
        private const string VECTOR_DATA_FILE = "vector.dat";
        private const string BINARY_DATA_FILE_EXTENSION = ".dat";
        private const string BINARY_DEFINITION_FILE_SUFFIX = "_binary_def.xml";
        private const string AANDERAA_OPTODE_DATA_FILE_IDENTIFIER = "aaOptode_";

        private readonly string deviceName_;
        private readonly string serialNumber_;

        public ExperimentImporter(IDAQDevice device)
            : this(device.Name, device.SerialNumber)
        {
        }

        public ExperimentImporter(string deviceName, string serialNumber)
        {
            deviceName_ = deviceName;
            serialNumber_ = serialNumber;
        }

        /// <summary>
        /// Reads the deployment's files from temporaryPath (the record's folder of downloaded
        /// files) into the experiment file. Returns false when a definition is invalid, a transformer
        /// rejects its file, or the import is cancelled.
        /// </summary>
        public bool Process(FieldMultimeterImportExperiment experiment, IDeploymentRecord record, string temporaryPath,
                            string suiteDatabasePath, IProgressReporter progressReporter, ICancellationToken cancellationToken)
        {
            // Files are stored under the record's prefix: prefix P_ and name dep1 give the folder
            // P_dep1 and the definition P_dep1\P_ec_def.xml under temporaryPath.
            var folder = Path.Combine(temporaryPath, record.FilePrefix + record.Name);
            Definition definition;
            // A definition that fails to load or parse stops the import before any database row is
            // written.
            try
            {
                definition = ReadDefinition(Path.Combine(folder, record.FilePrefix + DEFINITION_FILE));
            }
            catch (Exception ex)
            {
                Log.Error("Unable to read the EC definition of " + record.Name, ex);
                progressReporter.ReportError("Invalid definition");
                return false;
            }

            // From here on rows are written at once, so a later false return leaves the rows
            // already created in the database.
            var experimentId = CommonCreaterService.CreateExperiment(suiteDatabasePath, EXPERIMENT_TYPE, experiment.Name, DateTime.Now);
            var deviceId = CommonCreaterService.CreateDevice(suiteDatabasePath, deviceName_, DeviceType.FieldMultimeter.ToString(), serialNumber_);
            CommonCreaterService.CreateExperimentDevice(suiteDatabasePath, experimentId, deviceId);
            var loggerId = LoggerCreaterService.CreateLogger(suiteDatabasePath, experimentId, record.Name, record.Timestamp);

            var sensorNo = 0;
            // One counter serves the whole deployment: the first call returns 1, and if the only
            // .dat file has three channels, the optode channels start at 4.
            SensorIdGenerator sensorIdGenerator = () => ++sensorNo;
            // DAQ ids start at 0 and advance by one per processed file, binary files first and
            // then optode files.
            var daqId = 0;
            // Matches the stored name without the prefix and is case sensitive, so FILE.DAT is not
            // imported.
            foreach (var file in record.Files.Where(f => f.Name.EndsWith(BINARY_DATA_FILE_EXTENSION)))
            {
                BinaryDataDefinition binaryDefinition;
                try
                {
                    // For prefix P_, the definition of vector.dat is P_vector_binary_def.xml,
                    // because the extension is dropped before the suffix is added.
                    binaryDefinition = ReadBinaryDefinition(Path.Combine(folder,
                        record.FilePrefix + Path.GetFileNameWithoutExtension(file.Name) + BINARY_DEFINITION_FILE_SUFFIX));
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to read the binary data definition of " + file.Name, ex);
                    progressReporter.ReportError("Invalid DAQ data definition");
                    return false;
                }

                // The DAQ row is created before the data file is opened, so it exists even when
                // the transformer later rejects the file.
                CommonCreaterService.CreateDaq(suiteDatabasePath, daqId.ToString(), deviceId.ToString(), binaryDefinition.Locator);
                using (var stream = File.OpenRead(Path.Combine(folder, record.FilePrefix + file.Name)))
                {
                    var transformData = new TransformData
                    {
                        InputStream = stream,
                        Definition = definition,
                        ExperimentPath = suiteDatabasePath,
                        ExperimentId = experimentId,
                        DeviceId = deviceId,
                        LoggerId = loggerId,
                        CurrentDaqId = daqId,
                        SensorIdGenerator = sensorIdGenerator,
                        TypeIdProvider = GetTypeId,
                        ProgressReporter = progressReporter,
                        CancellationToken = cancellationToken
                    };
                    // Only the exact name vector.dat gets the vector transformer; every other .dat
                    // file is read by the generic binary transformer with its own definition.
                    IDataTransformer transformer = file.Name == VECTOR_DATA_FILE
                        ? (IDataTransformer)new VectorData.Transformer(transformData, binaryDefinition)
                        : new BinaryData.Transformer(transformData, binaryDefinition);
                    // Transform runs only after the header has been accepted, and either step
                    // failing ends the whole import.
                    if (!transformer.ReadHeader() || !transformer.Transform())
                    {
                        progressReporter.ReportError("Unable to import " + file.Name);
                        return false;
                    }
                }
                daqId++;
            }

            // Optode files are read after all binary files, so their DAQ ids follow the binary
            // ones.
            foreach (var file in record.Files.Where(f => f.Name.StartsWith(AANDERAA_OPTODE_DATA_FILE_IDENTIFIER)))
            {
                var dataFile = Path.Combine(folder, record.FilePrefix + file.Name);
                // dataFile already carries the prefix, so the definition name keeps it:
                // P_aaOptode_1.txt is described by P_aaOptode_1_def.xml.
                var importFile = ImportFileUtilities.AanderaaOptodeDataFile(dataFile,
                    Path.Combine(folder, Path.GetFileNameWithoutExtension(dataFile) + "_def.xml"), file.Version);
                // Optode DAQ rows have no locator.
                CommonCreaterService.CreateDaq(suiteDatabasePath, daqId.ToString(), deviceId.ToString(), null);
                foreach (var settings in importFile.ChannelSettings)
                {
                    // Each channel gets the next generated id. The id the database returns is
                    // stored back on the settings so that SaveLoggerData can link the data rows to
                    // it.
                    settings.SensorId = CommonCreaterService.CreateSensor(suiteDatabasePath, deviceId, settings.Index,
                        sensorIdGenerator(), settings.Name, settings.Unit.ToString(), settings.Type.ToString(), "", "",
                        daqId.ToString(), settings.RawUnit.ToString(), settings.TypeId, settings.CalibrationType);
                    CommonCreaterService.CreateDeviceSensor(suiteDatabasePath, experimentId, deviceId, settings.SensorId);
                    LoggerCreaterService.CreateLoggerSensor(suiteDatabasePath, loggerId, settings.SensorId);
                }
                // Runs only after all channels of the file have sensor ids.
                DbUtilities.SaveLoggerData(importFile.Data, loggerId, importFile.ChannelSettings, suiteDatabasePath);
                daqId++;
            }

            // Cancellation is checked only here for the optode files; the binary transformers
            // receive the token themselves.
            return !cancellationToken.IsCancelling;
        }

        /// <summary>
        /// Optode channels get the type ids the optode data files give them, so that their sensors
        /// load as optode sensors.
        /// </summary>
        private static string GetTypeId(string locator, SensorType type)
        {
            // Only DAQs whose locator ends with the field optode suffix get a type id, and any
            // non-O2 channel on them counts as temperature.
            if (locator == null || !locator.EndsWith(FieldMultimeterContants.FieldOptodeLocatorSuffix))
                return string.Empty;

            return type == SensorType.O2 ? "FomOxygen" : "FomTemperature";
        }

        /// <summary>
        /// Example: &lt;timeLine id="0" timeBase="1714564800"/&gt;, &lt;osc id="0" rate="64"/&gt;,
        /// &lt;clock id="0" timeLine="0" osc="0" divider="1"/&gt; and &lt;vector clock="0"/&gt; in the section.
        /// </summary>
        private static Definition ReadDefinition(string path)
        {
            // Only direct child elements of the section are read. A missing or non-numeric number
            // makes Parse throw, which Process reports as an invalid definition, and without a
            // vector element VectorClockId is 0.
            var section = ReadSection(path);
            return new Definition
            {
                TimeLines = Elements(section, "timeLine").Select(e => new TimeLine
                {
                    Id = Int(e, "id"),
                    TimeBase = long.Parse(e.GetAttribute("timeBase"), CultureInfo.InvariantCulture)
                }).ToList(),
                Oscs = Elements(section, "osc").Select(e => new Osc { Id = Int(e, "id"), Rate = Int(e, "rate") }).ToList(),
                Clocks = Elements(section, "clock").Select(e => new Clock
                {
                    Id = Int(e, "id"),
                    TimeLineId = Int(e, "timeLine"),
                    OscId = Int(e, "osc"),
                    Divider = Int(e, "divider")
                }).ToList(),
                VectorClockId = Elements(section, "vector").Select(e => Int(e, "clock")).FirstOrDefault()
            };
        }

        /// <summary>
        /// Example: &lt;binaryData locator="dev1@daq" label="EC" sampleFrequency="64" clock="0"&gt; with one
        /// &lt;channel index="0" label="Ch 1" sensorType="Oxygen" calibrationType="Manual" rawUnit="mV"
        /// unit="µmol/L"/&gt; per channel, units and types as the DAQ service names them.
        /// </summary>
        private static BinaryDataDefinition ReadBinaryDefinition(string path)
        {
            // Only the first binaryData element is used; a file without one is rejected.
            var data = Elements(ReadSection(path), "binaryData").FirstOrDefault();
            if (data == null)
                throw new InvalidBinaryDefinition();

            // Channels keep their order in the file, and ChannelCount is their number.
            var channels = Elements(data, "channel").Select(e => new BinaryDataChannelDefinition
            {
                Index = Int(e, "index"),
                Label = e.GetAttribute("label"),
                SensorType = SensorTypeConverter.ConvertFromFmmSensorType(e.GetAttribute("sensorType")),
                CalibrationType = CalibrationTypeConverter.Convert(e.GetAttribute("calibrationType")),
                RawSensorUnit = SensorUnitConverter.ConvertFromFmmSensorUnit(e.GetAttribute("rawUnit")),
                SensorUnit = SensorUnitConverter.ConvertFromFmmSensorUnit(e.GetAttribute("unit"))
            }).ToList();

            return new BinaryDataDefinition
            {
                Locator = data.GetAttribute("locator"),
                Label = data.GetAttribute("label"),
                SampleFrequency = Int(data, "sampleFrequency"),
                ClockId = Int(data, "clock"),
                ChannelCount = channels.Count,
                Channels = channels
            };
        }

        /// <summary>
        /// The definitions are sections of serializer version and version 1.0.0, as the other
        /// deployment files.
        /// </summary>
        private static XmlElement ReadSection(string path)
        {
            // A null XmlResolver keeps external DTDs and entities from being fetched during
            // loading.
            var document = new XmlDocument { XmlResolver = null };
            document.Load(path);
            var section = document.DocumentElement;
            // Any other root name or version string, compared exactly, rejects the file; this
            // applies to ec_def.xml as well as to binary definitions.
            if (section.Name != "section" || section.GetAttribute("serializerVersion") != "1.0.0" || section.GetAttribute("version") != "1.0.0")
                throw new InvalidBinaryDefinition();

            return section;
        }

        private static IEnumerable<XmlElement> Elements(XmlElement parent, string name)
        {
            // Names are compared case sensitively, and only direct children count, not deeper
            // descendants.
            return parent.ChildNodes.OfType<XmlElement>().Where(e => e.Name == name);
        }

        private static int Int(XmlElement element, string attribute)
        {
            // Invariant culture keeps parsing independent of the machine's regional settings.
            return int.Parse(element.GetAttribute(attribute), CultureInfo.InvariantCulture);
        }
    }
}
