/*
 * Reads one binary channel file of an EC deployment and stores each of its channels as sensor
 * data. The constructor resolves the file's clock and, through it, the time line and oscillator
 * from the deployment definition. ReadHeader then checks the signature, version, channel count and
 * flags and moves State to Ready. Transform creates one sensor per channel, splits each record
 * across per-channel memory streams through BinaryDbDataWriter, and hands each finished stream to
 * the import service with the start time and sample rate. Transform throws unless ReadHeader has
 * succeeded first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.Device.Enums;
using Suite.Foundation;
using FmmImportServices = Suite.ServiceAgent.FmmImportServices;

namespace Suite.Device.FieldMultimeter.Import.EC.BinaryData
{
    internal class Transformer : IDataTransformer
    {
        /// <summary>
        /// The four-byte file signature that must start every binary channel file.
        /// </summary>
        private static readonly byte[] FEEB = { 0x0F, 0x0E, 0x0E, 0x0B };

        /// <summary>
        /// Time line bases are seconds added to this epoch to give the start time of the stored
        /// data.
        /// </summary>
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// This value has no build part, which compares lower than any build, so a file version of
        /// 1.0.0 still passes the lower bound.
        /// </summary>
        private static readonly Version MIN_VERSION = new Version(1, 0);

        /// <summary>
        /// A file version of 1.255.255 is still below this bound and accepted, while 2.0.0 is equal
        /// to or above it and rejected.
        /// </summary>
        private static readonly Version MAX_VERSION = new Version(2, 0);

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly TransformData transformData_;

        /// <summary>
        /// Supplies the expected channel count and each channel's labels, units, types and
        /// calibration.
        /// </summary>
        private readonly BinaryDataDefinition definition_;

        private readonly ReaderUtil util_;

        /// <summary>
        /// Stays null when the clock is missing, which is how ReadHeader knows the definition is
        /// unusable.
        /// </summary>
        private readonly DefinitionData definitionData_;

        /// <summary>
        /// Assigned only after every header check passes, so Transform can rely on it once State is
        /// Ready.
        /// </summary>
        private HeaderData headerData_;

        /// <summary>
        /// Keyed by channel index and filled in Transform; it holds the ids the service returns,
        /// which later tie each channel stream to its sensor.
        /// </summary>
        private readonly IDictionary<int, long> sensorIdByIdx_;

        /// <summary>
        /// One writer per channel index, each over its own memory stream; the whole channel is held
        /// in memory until the end of the file.
        /// </summary>
        private readonly IDictionary<int, BinaryDbDataWriter> dbWriterByIdx_;

        private enum TimeType
        {
            None,
            Absolute
        }

        /// <summary>
        /// Resolved once in the constructor so the header and transform steps do not search the
        /// definition again.
        /// </summary>
        private class DefinitionData
        {
            public TimeLine TimeLine;

            public Osc Osc;

            public Clock Clock;
        }

        private class HeaderData
        {
            public int ChannelCount;

            public TimeType TimeType;
        }

        /// <summary>
        /// If the clock is missing, the transformer stays in its default state, and ReadHeader then
        /// returns false because definitionData_ is null.
        /// </summary>
        public Transformer(TransformData transformData, BinaryDataDefinition definition)
        {
            transformData_ = transformData;
            definition_ = definition;
            util_ = new ReaderUtil(transformData.InputStream);
            // FirstOrDefault lets a missing clock be reported, whereas the First calls below throw
            // if the time line or oscillator id has no match.
            var definitionData = new DefinitionData {
                Clock = transformData_.Definition.Clocks.FirstOrDefault(c => c.Id == definition.ClockId)
            };

            if (definitionData.Clock == null)
            {
                Log.Error(string.Format("Missing clock definition for binary file. Clock id: {0}", definition.ClockId));
                transformData_.ProgressReporter.ReportError("Invalid definition");
                return;
            }

            definitionData.TimeLine = transformData_.Definition.TimeLines.First(t => t.Id == definitionData.Clock.TimeLineId);
            definitionData.Osc = transformData_.Definition.Oscs.First(o => o.Id == definitionData.Clock.OscId);
            definitionData_ = definitionData;

            // These are created only on the success path, together with the ExpectsHeader state.
            sensorIdByIdx_ = new Dictionary<int, long>();
            dbWriterByIdx_ = new Dictionary<int, BinaryDbDataWriter>();

            State = DataTransformerState.ExpectsHeader;
        }

        public bool ReadHeader()
        {
            // After a successful call State is Ready, so a second call throws here.
            if (State != DataTransformerState.ExpectsHeader)
                throw new InvalidOperationException("Not expecting header");

            if (definitionData_ == null)
                return false;

            var wasParsed = false;
            try
            {
                if (!VerifySignature())
                    return false;

                // The version is three single bytes: major, minor and build.
                var major = util_.ReadByte();
                var minor = util_.ReadByte();
                var build = util_.ReadByte();
                var version = new Version(major, minor, build);

                // Only 1.x files are accepted; 2.0 and later are rejected.
                if (version < MIN_VERSION || version >= MAX_VERSION)
                    return false;
                
                // The count is a single byte, so a file can declare at most 255 channels.
                var headerData = new HeaderData { ChannelCount = util_.ReadByte() };
                if (headerData.ChannelCount != definition_.ChannelCount)
                {
                    Log.Error(string.Format("Channel count inconsistency between definition and file header. " +
                        "Definition says {0}, file header says {1}",
                        definition_.ChannelCount, headerData.ChannelCount));
                    transformData_.ProgressReporter.ReportError("Invalid DAQ data definition");
                    return false;
                }

                // For example, flags 0x0005 give an absolute time type with bits 2 and 3 equal to
                // 1 and pass, and 0x0004 give no timestamps and pass.
                var flags = util_.ReadUint16();

                // The low two bits give the time type: 0 means no timestamps, 1 means one 64-bit
                // timestamp per record, and other values are rejected.
                switch (flags & 0x0003)
                {
                    case 0x0000:
                        headerData.TimeType = TimeType.None;
                        break;

                    case 0x0001:
                        headerData.TimeType = TimeType.Absolute;
                        break;

                    default:
                        return false;
                }

                // Bits 2 and 3 must equal 1; every other value fails the header.
                if (((flags >> 2) & 0x0003) != 0x0001)
                    return false;

                headerData_ = headerData;
                State = DataTransformerState.Ready;
                wasParsed = true;
            }
            catch (EOFException)
            {
            }

            // A file that ends inside the header reaches here through the EOF catch and returns
            // false without changing State.
            return wasParsed;
        }

        public bool Transform()
        {
            if (State != DataTransformerState.Ready)
                throw new InvalidOperationException("Not ready");

            System.Diagnostics.Trace.Assert(headerData_ != null);

            bool transformOk = false;
            try
            {
                // Sensors are created before any sample is read, so they exist even if the data
                // later turns out to be incomplete.
                for (var i = 0; i < headerData_.ChannelCount; ++i)
                {
                    var id = transformData_.SensorIdGenerator();
                            var sensorName = Utils.GetSensorName(definition_.Locator, id, definition_.Label, definition_.Channels[i].Label);
                            // The channel index i is passed as the sensor's position and is also
                            // the key used for the writer and the sensor id below.
                            var sensorId = FmmImportServices.CommonCreaterService.CreateSensor(transformData_.ExperimentPath,
                                                                      transformData_.DeviceId, i, id, sensorName,
                                                                      definition_.Channels[i].SensorUnit.ToString(), 
                                                                      definition_.Channels[i].SensorType.ToString(), "", "",
                                                                        transformData_.CurrentDaqId.ToString(), 
                                                                      definition_.Channels[i].RawSensorUnit.ToString(),
                                                                      transformData_.TypeIdProvider(definition_.Locator, definition_.Channels[i].SensorType),
                                                                      definition_.Channels[i].CalibrationType);

                    FmmImportServices.CommonCreaterService.CreateDeviceSensor(transformData_.ExperimentPath,
                                                               transformData_.ExperimentId,
                                                               transformData_.DeviceId,
                                                               sensorId);
                    FmmImportServices.LoggerCreaterService.CreateLoggerSensor(transformData_.ExperimentPath,
                                                               transformData_.LoggerId,
                                                               sensorId);
                    // The id returned by the service, not the generated id, is the one used when
                    // storing the data.
                    sensorIdByIdx_.Add(i, sensorId);

                    var dbWriter = new BinaryDbDataWriter(new MemoryStream());
                    dbWriterByIdx_.Add(i, dbWriter);
                }

                // Both buffers are reused for every record, so each record overwrites the previous
                // one's values.
                var sampleArray = new float[headerData_.ChannelCount];
                var sampleBuf = new byte[4];
                // A record is the optional timestamp followed by one 4-byte float per channel, in
                // channel order.
                while (!util_.IsEof)
                {
                    // Cancelling leaves the stream unfinished, so IsEof below stays false and no
                    // channel data is stored.
                    if (transformData_.CancellationToken.IsCancelling)
                        break;

                    try
                    {
                        if (headerData_.TimeType == TimeType.Absolute)
                        {
                            // The timestamp comes before the channel values, matching the record
                            // layout.
                            ulong time = ReadSampleTimestamp();
                            for (var i = 0; i < headerData_.ChannelCount; ++i)
                            {
                                sampleArray[i] = ReadSampleValue(sampleBuf);
                            }
                            WriteSample(time, sampleArray);
                        }
                        else
                        {
                            for (var i = 0; i < headerData_.ChannelCount; ++i)
                            {
                                sampleArray[i] = ReadSampleValue(sampleBuf);
                            }
                            WriteSample(sampleArray);
                        }
                    }
                    catch (EOFException)
                    {
                        // A record cut short at the end of the file counts as a normal end, and
                        // the partial record is dropped.
                        transformOk = true;
                        break;
                    }
                }

                // Reaching the end of the stream exactly on a record boundary also counts as
                // success.
                if (util_.IsEof)
                {
                    transformOk = true;
                }

                if (transformOk)
                {
                    // The rate below divides two integers, so an oscillator of 64 with divider 4
                    // gives 16 samples per second, while 10 with divider 4 gives 2.
                    var timeBase = UNIX_EPOCH.AddSeconds(definitionData_.TimeLine.TimeBase);
                    for (var i = 0; i < headerData_.ChannelCount; ++i)
                    {
                        Hacks.CleanupMemory();

                        var dbWriter = this.dbWriterByIdx_[i];
                        var sensorId = this.sensorIdByIdx_[i];

                        // The cast holds because every writer was created over a MemoryStream when
                        // the sensors were made.
                        var memStream = (MemoryStream)dbWriter.Stream;
                        byte[] rawData = null;
                        byte[] legacyData = null;
                        // Calibrated channels are stored as raw data and uncalibrated ones as
                        // legacy data, so exactly one of the two arrays is set.
                        if (definition_.Channels[i].CalibrationType != CalibrationType.None)
                        {
                            rawData = memStream.ToArray();
                        }
                        else
                        {
                            legacyData = memStream.ToArray();
                        }
                        FmmImportServices.CommonCreaterService.CreateSensorData(transformData_.ExperimentPath, sensorId,
                                                                transformData_.LoggerId, 0, timeBase,
                                                                definitionData_.Osc.Rate / definitionData_.Clock.Divider,
                                                                1, rawData, legacyData);
                    }
                }

                // NaN samples are kept in the data and only counted for an information message.
                var nanCount = dbWriterByIdx_.Sum(writer => writer.Value.NanCount);
                if (nanCount != 0)
                {
                    transformData_.ProgressReporter.ReportInfo($"Not-a-number records found: {nanCount}");
                }
            }
            finally
            {
                // Clearing the writers lets their memory streams be released whether or not the
                // transform succeeded.
                dbWriterByIdx_.Clear();
                Hacks.CleanupMemory();
            }

            return transformOk;
        }

        public DataTransformerState State { get; private set; }

        /// <summary>
        /// Stops at the first byte that differs, and an end of stream here propagates to
        /// ReadHeader's EOF handler.
        /// </summary>
        private bool VerifySignature()
        {
            var ok = true;

            for (var i = 0; i < FEEB.Length; ++i)
            {
                if (util_.ReadByte() != FEEB[i])
                {
                    ok = false;
                    break;
                }
            }

            return ok;
        }

        private ulong ReadSampleTimestamp()
        {
            // The timestamp is passed through unchanged into each channel stream.
            return util_.ReadUint64();
        }

        private float ReadSampleValue(byte[] rawSampleBuf)
        {
            // BitConverter reads the four bytes in the machine's byte order.
            util_.ReadBuffer(rawSampleBuf, 0, 4);
            return BitConverter.ToSingle(rawSampleBuf, 0);
        }

        /// <summary>
        /// Value i goes to the writer with key i, so the array order must match the channel order
        /// of the header.
        /// </summary>
        private void WriteSample(float[] channelValues)
        {
            for (var i = 0; i < channelValues.Length; ++i)
            {
                dbWriterByIdx_[i].WriteFloat(channelValues[i]);
            }
        }

        /// <summary>
        /// Every channel stream gets its own copy of the timestamp, placed before each value.
        /// </summary>
        private void WriteSample(ulong sampleTime, float[] channelValues)
        {
            for (var i = 0; i < channelValues.Length; ++i)
            {
                var dbWriter = dbWriterByIdx_[i];
                dbWriter.WriteUint64(sampleTime);
                dbWriter.WriteFloat(channelValues[i]);
            }
        }
    }
}
