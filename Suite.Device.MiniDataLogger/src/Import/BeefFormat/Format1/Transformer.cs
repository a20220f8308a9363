/*
 * Imports a binary logger file made of several blocks into a SQLite database as sensors and sample
 * rows. Transform first copies each block, bounded by the given offsets, into its own memory
 * stream, then reads every block's header (a channel count and a sensor type per channel) before
 * opening the database, so a bad header fails before anything is written. For each block it then
 * registers one sensor per channel through the import services and inserts one LoggerData row per
 * channel for every timestamped sample, inside one transaction per block. Sensor ids sit in a
 * single map keyed by a running channel number across blocks, and the insert step finds them again
 * through each block's channel offset.
 */
using Log4 = log4net.LogManager;
using ILog = log4net.ILog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Data.SqlClient;
using System.Data.SQLite;
using Suite.Foundation.Converters;
using Suite.Device.Enums;
using Suite.Foundation;
using System.Diagnostics;
using System.Threading;
using Suite.ServiceAgent.FmmImportServices;
using Suite.Device.MiniDataLogger.Import;


namespace Suite.Device.MiniDataLogger.Import.BeefFormat.Format1
{
    internal class Transformer
    {
        /// <summary>
        /// Parsed block header: ChannelInfoByIdx holds one entry per channel, in the order the
        /// samples store their values.
        /// </summary>
        public struct Header
        {
            public int ChannelCount;
            public Header.ChannelInfo[] ChannelInfoByIdx;

            public struct ChannelInfo
            {  // Per-sensor info
                public SensorType SensorType;
            }
        }

        /// <summary>
        /// A fresh instance is built per call because the instance holds the current block's
        /// header, reader and sensor map; the result is the retVal left by the last block
        /// processed.
        /// </summary>
        public static bool Transform(TransformData transformData, List<int> DAQIndexes)
        {
            Transformer transformer = new Transformer(transformData, DAQIndexes);

            return transformer.Transform();
        }

        /// <summary>
        /// Maps the sensor-type code stored in a header to SensorType; a code outside 0–7 makes
        /// ReadHeader fail.
        /// </summary>
        private static readonly IDictionary<ushort, SensorType> SENSORTYPE_FROM_EXTERNAL_MAP;

        static Transformer()
        {
            SENSORTYPE_FROM_EXTERNAL_MAP = new Dictionary<ushort, SensorType>();
            SENSORTYPE_FROM_EXTERNAL_MAP.Add(0, SensorType.None);
            SENSORTYPE_FROM_EXTERNAL_MAP.Add(1, SensorType.LuxLight);
            SENSORTYPE_FROM_EXTERNAL_MAP.Add(2, SensorType.ReflectedLight);
            SENSORTYPE_FROM_EXTERNAL_MAP.Add(3, SensorType.Temperature);
            SENSORTYPE_FROM_EXTERNAL_MAP.Add(4, SensorType.JunctionTemperature);
            SENSORTYPE_FROM_EXTERNAL_MAP.Add(5, SensorType.Current);
            SENSORTYPE_FROM_EXTERNAL_MAP.Add(6, SensorType.ProbeTemperature);
            SENSORTYPE_FROM_EXTERNAL_MAP.Add(7, SensorType.Light);
        }

        /// <summary>
        /// The parameter names here must match the ones WriteMySample and WriteSample add for every
        /// row.
        /// </summary>
        const string INSERT_SAMPLE_SQL = "INSERT INTO LoggerData (LoggerId, SensorId, CalibrationId, SensorSignal, CalibratedSensorSignal, Time, IsEmpty, MotorPositionZ) VALUES (@LoggerId, @SensorId, @CalibrationId, @SensorSignal, @CalibratedSensorSignal, @Time, @IsEmpty, @MotorPositionZ)";

        /// <summary>
        /// Header of the block being read; ReadHeader overwrites it, and the insert loop sets it
        /// again from the saved list.
        /// </summary>
        private Header header_;
        private TransformData transformData_;
        /// <summary>
        /// Reader over whatever stream is current; it is rebuilt each time the stream is swapped.
        /// </summary>
        private ReaderUtil util_;
        private SQLiteConnection connection_;
        private List<int> daqIndexes_;

        /// <summary>
        /// Sensor ids keyed by a channel number that keeps running across blocks: block 0 uses keys
        /// 0 to n-1, and the next block carries on from n.
        /// </summary>
        private IDictionary<int, long> sensorIdByIdx_ = new Dictionary<int, long>();

        /// <summary>
        /// Reads through to transformData_.InputStream, which Transform replaces with each block's
        /// stream, so this always points at the block being processed.
        /// </summary>
        private Stream InputStream
        {
            get { return transformData_.InputStream; }
        }

        private Transformer(TransformData transformData, List<int> DAQIndexes)
        {
            transformData_ = transformData;
            daqIndexes_ = DAQIndexes;
        }

        private bool Transform()
        {
            bool retVal = false;
            List<Stream> daqStreams = new List<Stream>();

            // Each index is the offset of a block's signature, so a block runs up to the next
            // index; the last block takes the rest of the stream.
            for (int daqIndex = 0; daqIndex < daqIndexes_.Count; daqIndex++)
            {
                // Each block gets its own in-memory copy, so later passes can reread it from the
                // start.
                Stream daqStream = new MemoryStream();

                if (daqIndex < daqIndexes_.Count - 1)
                {
                    // Bytes are taken from the input's current position with no seek, so the copy
                    // expects the stream to sit at the first block; with indexes 0 and 120, the
                    // first block gets 120 bytes.
                    for (int DAQByte = 0; DAQByte < daqIndexes_[daqIndex + 1] - daqIndexes_[daqIndex]; DAQByte++)
                    {
                        int log = transformData_.InputStream.ReadByte();
                        daqStream.WriteByte(Convert.ToByte(log));
                    }

                    daqStreams.Add(daqStream);
                }

                else
                {
                    // ReadByte returns -1 at end of stream, and Convert.ToByte rejects that with
                    // an OverflowException; the catch keeps the bytes copied so far as the last
                    // block.
                    try
                    {
                        while (InputStream.Position < InputStream.Length)
                        {
                            int log = transformData_.InputStream.ReadByte();
                            daqStream.WriteByte(Convert.ToByte(log));
                        }

                        daqStreams.Add(daqStream);
                    }

                    catch (OverflowException)
                    {
                        daqStreams.Add(daqStream);
                    }

                }
            }


            // currentSensorIndex is the 1-based number within a block, currentChannelsCount runs
            // across all blocks as the map key, and sensorOffset is the first key of the current
            // block.
            int currentSensorIndex = 0;
            int currentIndex = 0;
            int currentChannelsCount = 0;
            int sensorOffset = 0;

            List<Header> fileHeaders = new List<Header>();

            foreach (var item in daqStreams)
            {
                transformData_.InputStream = item;
                // Headers are read after skipping the first 7 bytes of each block.
                transformData_.InputStream.Seek(7, SeekOrigin.Begin);
                util_ = new ReaderUtil(transformData_.InputStream);

                // One bad header rejects the whole import before the database is touched.
                if (!ReadHeader())
                {
                    transformData_.ProgressReporter.ReportError("Invalid header");
                    return false;
                }

                fileHeaders.Add(header_);
            }

            bool connectionOpened = false;
            SQLiteTransaction dbTran = null;

            try
            {
                // The database at OutputPath receives both the sensor records and the samples.
                connection_ = new SQLiteConnection("Data Source=" + transformData_.OutputPath + ";Version=3;");
                connection_.Open();
                connectionOpened = true;


                foreach (var header in fileHeaders)
                {
                    header_ = header;

                    // The block before is committed first: this block's sensors are made through
                    // connections of their own, which its open transaction would lock out.
                    if (dbTran != null)
                    {
                        dbTran.Commit();
                        dbTran = null;
                    }

                    // No seek is made here, so sample reading resumes wherever the header pass
                    // left this block's stream.
                    transformData_.InputStream = daqStreams[currentIndex];
                    util_ = new ReaderUtil(transformData_.InputStream);

                    // Sensor numbering restarts at 1 in each block, while currentChannelsCount
                    // keeps counting.
                    currentSensorIndex = 0;
                    for (int ch = 0; ch < header_.ChannelCount; ch++)
                    {
                        ++currentSensorIndex;
                        string unitID = (SensorUnit.Volt).ToString();

                        if (currentIndex > 0)
                        {
                            unitID = (ch > 3) ? (SensorUnit.A).ToString() : (SensorUnit.Volt).ToString();
                        }

                        // Light channels end up recorded in amperes with current calibration;
                        // every other type is recorded in volts with voltage calibration.
                        if (header_.ChannelInfoByIdx[ch].SensorType == SensorType.Light)
                        {
                            unitID = (SensorUnit.A).ToString();
                        }

                        else
                        {
                            unitID = (SensorUnit.Volt).ToString();
                        }

                        CalibrationType calibrationType = (header_.ChannelInfoByIdx[ch].SensorType == SensorType.Light) ? CalibrationType.Current : CalibrationType.Voltage;

                        SensorUnit sensorUnit = (header_.ChannelInfoByIdx[ch].SensorType == SensorType.Light) ? SensorUnit.A : SensorUnit.Volt;


                        //Creating sensor
                        long sensorId = CommonCreaterService.CreateSensor(transformData_.OutputPath, transformData_.DeviceId, currentChannelsCount, currentSensorIndex,
                                                                              String.Format("Sensor {0}", currentSensorIndex), sensorUnit.ToString(), header_.ChannelInfoByIdx[ch].SensorType.ToString(),
                                                                              "", "", "0", unitID, "MDL", calibrationType);


                        // The id returned by CreateSensor is then linked to the experiment's
                        // device and to the logger, all through the same database file.
                        Suite.ServiceAgent.FmmImportServices.CommonCreaterService.CreateDeviceSensor(transformData_.OutputPath, transformData_.ExperimentId, transformData_.DeviceId, sensorId);

                        LoggerCreaterService.CreateLoggerSensor(transformData_.OutputPath, transformData_.LoggerId, sensorId);

                        // The key is the running channel number, which WriteMySample rebuilds as
                        // ch plus sensorOffset.
                        sensorIdByIdx_.Add(currentChannelsCount++, sensorId);
                    }

                    // These buffers are reused for every sample in the block and hold one value
                    // per channel.
                    float[] channelValues = new float[header_.ChannelCount];
                    byte[] rawSampleBuf = new byte[4];
                    bool[] sensorCalibrationstatus = new bool[header_.ChannelCount];

                    // From here on this thread formats numbers and dates with the invariant
                    // culture, whatever the machine's locale.
                    System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                    // One command and one transaction serve the whole block; the transaction is
                    // committed when the next block starts or in the finally block.
                    SQLiteCommand command = new SQLiteCommand(INSERT_SAMPLE_SQL, connection_);
                    dbTran = connection_.BeginTransaction();
                    command.Transaction = dbTran;

                    while (InputStream.Position < InputStream.Length)
                    {
                        // Cancellation is checked once per sample, so rows already inserted in
                        // this block stay in the open transaction, which the finally block rolls
                        // back when retVal is false.
                        if (transformData_.CancellationToken.IsCancelling)
                        {
                            retVal = false;
                            break;
                        }

                        try
                        {
                            DateTime timestamp = ReadSampleTimestamp();

                            for (int ch = 0; ch < header_.ChannelCount; ch++)
                            {
                                // Values in the second block (index 1) are divided by 1000; a
                                // stored 2500 becomes 2.5.
                                channelValues[ch] = (currentIndex == 1) ? ReadSampleValue(rawSampleBuf) / 1000f : ReadSampleValue(rawSampleBuf);

                                // Only Light channels get a calibrated value, which WriteMySample
                                // sets equal to the raw value.
                                sensorCalibrationstatus[ch] = header_.ChannelInfoByIdx[ch].SensorType == SensorType.Light ? true : false;
                            }

                            WriteMySample(command, timestamp, channelValues, sensorCalibrationstatus, sensorOffset);
                        }

                        catch (EOFException)
                        {
                            // An EOFException during a sample ends this block's loop and counts as
                            // success.
                            retVal = true;
                            break;
                        }

                        catch (SQLiteException)
                        {
                            // On a database error the sample is dropped and reading goes on with
                            // the next one; rows already inserted for its earlier channels stay in
                            // the transaction.
                            continue;
                        }
                    }

                    // Success depends on reaching the end of the block; breaking out on cancel
                    // clears retVal.
                    if (InputStream.Position == InputStream.Length && !transformData_.CancellationToken.IsCancelling)
                    {
                        retVal = true;
                    }

                    // Example: a first block with 4 channels leaves sensorOffset at 4, so channel
                    // 2 of the next block uses key 6.
                    currentIndex++;
                    sensorOffset += header_.ChannelCount;
                }
            }
            finally
            {
                // retVal is reassigned for every block, so only the last block's outcome decides
                // whether its open transaction is committed or rolled back.
                if (dbTran != null)
                {
                    if (retVal)
                    {
                        dbTran.Commit();
                    }
                    else
                    {
                        dbTran.Rollback();
                    }
                }

                // Close is called only if Open succeeded; connection_ is cleared in either case.
                if (connectionOpened)
                {
                    Trace.Assert(connection_ != null);
                    connection_.Close();
                }

                connection_ = null;
            }

            return retVal;
        }

        private bool ReadHeader()
        {
            bool retVal = true;
            // The header is a one-byte channel count (0–255), then a 16-bit type code per channel.
            header_ = new Header();

            header_.ChannelCount = util_.ReadByte();


            Header.ChannelInfo[] channelInfoByIdx = new Header.ChannelInfo[header_.ChannelCount];

            for (int ch = 0; ch < header_.ChannelCount; ch++)
            {
                ushort type = util_.ReadUint16();

                SensorType sensorType;

                // Parsing stops at the first unknown code, and the entries after it keep their
                // default value.
                if (!SENSORTYPE_FROM_EXTERNAL_MAP.TryGetValue(type, out sensorType))
                {
                    retVal = false;
                    break;
                }

                channelInfoByIdx[ch] = new Header.ChannelInfo
                {
                    SensorType = sensorType,
                };
            }

            // The array is stored even on failure, but Transform stops as soon as false is
            // returned.
            header_.ChannelInfoByIdx = channelInfoByIdx;

            return retVal;
        }

        private DateTime ReadSampleTimestamp()
        {
            // A timestamp is 8 bytes: the high 32 bits hold seconds since 1970-01-01 and the low
            // 32 bits hold nanoseconds.
            util_.EnsureRemaining(8);
            ulong rawTimestamp = util_.ReadUint64();

            // Example: a raw value of 0x0000000A1DCD6500 gives 10 seconds and 500,000,000
            // nanoseconds, so the result is 10.5 seconds past midnight on 1970-01-01.
            uint sec = (uint)(rawTimestamp >> 32);
            uint nanosec = (uint)(rawTimestamp & 0xFFFFFFFF);


            // The kind is left Unspecified, so no time-zone conversion is applied here.
            DateTime timestamp = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified);
            timestamp = timestamp.AddSeconds(sec).AddMilliseconds(nanosec / 1000000.0);
            return timestamp;
        }

        private float ReadSampleValue(byte[] rawSampleBuf)
        {
            util_.EnsureRemaining(4);
            // The four bytes go into a caller-owned buffer so no array is allocated per value.
            rawSampleBuf[0] = util_.ReadByte();
            rawSampleBuf[1] = util_.ReadByte();
            rawSampleBuf[2] = util_.ReadByte();
            rawSampleBuf[3] = util_.ReadByte();

            // BitConverter reads the float in the host machine's byte order.
            float voltage = BitConverter.ToSingle(rawSampleBuf, 0);
            return voltage;
        }

        /// <summary>
        /// Inserts one row per channel, each through a new command with no transaction set and with
        /// the calibrated signal fixed at 0.
        /// </summary>
        private void WriteSample(DateTime timestamp, float[] channelValues, int offset = 0)
        {
            for (int ch = 0; ch < header_.ChannelCount; ch++)
            {
                long sensorId = sensorIdByIdx_[ch + offset];

                SQLiteCommand command = new SQLiteCommand(INSERT_SAMPLE_SQL, connection_);

                command.Parameters.AddWithValue("@LoggerId", transformData_.LoggerId);
                command.Parameters.AddWithValue("@SensorId", sensorId);
                command.Parameters.AddWithValue("@CalibrationId", 0);
                command.Parameters.AddWithValue("@SensorSignal", channelValues[ch]);
                command.Parameters.AddWithValue("@CalibratedSensorSignal", 0);
                command.Parameters.AddWithValue("@Time", UnixTimeConverter.ToDBTime(timestamp));
                command.Parameters.AddWithValue("@IsEmpty", false);
                command.Parameters.AddWithValue("@MotorPositionZ", 0);

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts one row per channel for a single timestamp through the shared command, which
        /// carries the block's transaction.
        /// </summary>
        private void WriteMySample(SQLiteCommand command, DateTime timestamp, float[] channelValues, bool[] channelCalibrated, int offset = 0)
        {
            for (int ch = 0; ch < header_.ChannelCount; ch++)
            {
                // A channel not flagged as calibrated stores 0 as its calibrated signal.
                float calibratedPhotocurrent = channelCalibrated[ch] == true ? channelValues[ch] : 0;
                long sensorId = sensorIdByIdx_[ch + offset];

                // Parameters are cleared before each row so the reused command never collects
                // duplicate names.
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@LoggerId", transformData_.LoggerId);
                command.Parameters.AddWithValue("@SensorId", sensorId);
                command.Parameters.AddWithValue("@CalibrationId", 0);
                command.Parameters.AddWithValue("@SensorSignal", channelValues[ch]);
                command.Parameters.AddWithValue("@CalibratedSensorSignal", calibratedPhotocurrent);
                command.Parameters.AddWithValue("@Time", UnixTimeConverter.ToDBTime(timestamp));
                command.Parameters.AddWithValue("@IsEmpty", false);
                command.Parameters.AddWithValue("@MotorPositionZ", 0);

                command.ExecuteNonQuery();
            }
        }
    }
}
