/*
 * Turns a vector data stream into five sensors: X, Y and Z velocity, pressure and temperature.
 * InternalTransform first registers each channel with the import services and gives it an
 * in-memory DbWriter, then scans the input byte by byte for packets that start with 0xA5.
 * Checksummed velocity packets add one float to every channel; system packets set the divisor and
 * temperature used by later velocity samples; other packets are skipped using their size field.
 * The five float streams are stored as sensor data only when the whole input was consumed. Call
 * ReadHeader, then Transform once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Suite.Foundation;
using FmmImportServices = Suite.ServiceAgent.FmmImportServices;
using log4net;

namespace Suite.Device.FieldMultimeter.Import.EC.VectorData
{
    /// <summary>
    /// Transforms vector data binary files into sensor data.
    /// </summary>
    /// <seealso cref="Suite.Device.FieldMultimeter.Import.EC.IDataTransformer" />
    internal class Transformer : IDataTransformer
    {
        private static readonly byte PACKETID_SYSTEMDATA = 0x11;

        private static readonly byte PACKETID_VELOCITYDATA = 0x10;

        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Version MIN_VERSION = new Version(1, 0);

        private static readonly Version MAX_VERSION = new Version(2, 0);

        private readonly TransformData transformData_;

        private readonly BinaryDataDefinition definition_;

        private readonly ReaderUtil util_;

        /// <summary>
        /// Holds the packet being parsed; index 0 is the sync byte and index 1 the packet id, so
        /// the offsets used by the Extract methods count from the start of the packet.
        /// </summary>
        private readonly byte[] packetBuffer_;

        /// <summary>
        /// Keyed by channel index: 0 to 2 are velocity X, Y and Z, 3 is pressure, 4 is temperature.
        /// </summary>
        private readonly IDictionary<int, long> sensorIdByIdx_;

        private readonly IDictionary<int, DbWriter> dbWriterByIdx_;

        /// <summary>
        /// Where the parser is within a packet: waiting for the 0xA5 sync byte, for the id byte, or
        /// for the two size bytes.
        /// </summary>
        private enum ReadState
        {
            Synching,
            ExpectingId,
            ExpectingSize
        }

        public Transformer(TransformData transformData, BinaryDataDefinition definition)
        {
            transformData_ = transformData;
            definition_ = definition;
            util_ = new ReaderUtil(transformData.InputStream);
            packetBuffer_ = new byte[1024];
            sensorIdByIdx_ = new Dictionary<int, long>();
            dbWriterByIdx_ = new Dictionary<int, DbWriter>();
            // Velocities are divided by this, so it stays 1 until a valid system packet sets it.
            lastSystemDivisor_ = 1.0F;

            State = DataTransformerState.ExpectsHeader;
        }

        /// <summary>
        /// There is no header to parse; the call only moves the state from ExpectsHeader to Ready
        /// so Transform can run.
        /// </summary>
        public bool ReadHeader()
        {
            if (State != DataTransformerState.ExpectsHeader)
                throw new InvalidOperationException("Not expecting header");

            State = DataTransformerState.Ready;
            return true;
        }

        public bool Transform()
        {
            if (State != DataTransformerState.Ready)
                throw new InvalidOperationException("Not ready");

            // The sensors created below and the fixed channel indexes used when writing samples
            // both assume exactly five channels.
            if (definition_.ChannelCount != 5)
            {
                Log.Error(string.Format("Unexpected number of channels: {0}", definition_.ChannelCount));
                transformData_.ProgressReporter.ReportError("Invalid vector data definition");
                return false;
            }

            try
            {
                return InternalTransform();
            }
            finally
            {
                // Runs on success, on a false return and on exceptions alike, so the transformer
                // always ends in Done and Transform cannot run a second time.
                dbWriterByIdx_.Clear();
                Hacks.CleanupMemory();
                State = DataTransformerState.Done;
            }
        }

        public DataTransformerState State { get; private set; }

        private bool InternalTransform()
        {
            // Every channel gets its sensor record, links to the device and the logger, and an
            // empty writer before any packet is read, so the sensors exist even when no data is
            // stored later.
            for (var i = 0; i < 5; ++i)
            {
                var id = transformData_.SensorIdGenerator();
                var typeString = definition_.Channels[i].SensorType.ToString();
                var unitString = definition_.Channels[i].SensorUnit.ToString();
                var sensorName = Utils.GetSensorName(definition_.Locator, id, definition_.Label, definition_.Channels[i].Label);
                var sensorId = FmmImportServices.CommonCreaterService.CreateSensor(transformData_.ExperimentPath,
                                                                transformData_.DeviceId, i, id, sensorName, unitString,
                                                                typeString, "", "", transformData_.CurrentDaqId.ToString(),
                                                                definition_.Channels[i].RawSensorUnit.ToString(), transformData_.TypeIdProvider(definition_.Locator,definition_.Channels[i].SensorType), CalibrationType.None);
                FmmImportServices.CommonCreaterService.CreateDeviceSensor(transformData_.ExperimentPath,
                                                           transformData_.ExperimentId,
                                                           transformData_.DeviceId,
                                                           sensorId);
                FmmImportServices.LoggerCreaterService.CreateLoggerSensor(transformData_.ExperimentPath,
                                                           transformData_.LoggerId,
                                                           sensorId);
                sensorIdByIdx_.Add(i, sensorId);

                var dbWriter = new DbWriter(new MemoryStream());
                dbWriterByIdx_.Add(i, dbWriter);
            }

            var readState = ReadState.Synching;
            var bytesToRead = 2;
            var packetIndex = 0;
            byte packetId = 0;
            bool didTransform = false;
            while (!util_.IsEof)
            {
                // Breaking here leaves the loop with IsEof still false, so nothing is stored and
                // the method returns false.
                if (transformData_.CancellationToken.IsCancelling)
                    break;

                byte b;
                try
                {
                    b = packetBuffer_[packetIndex] = util_.ReadByte();
                }
                catch (EOFException)
                {
                    // A short read ends the scan; whether the data is stored then depends on the
                    // IsEof check below.
                    break;
                }
                ++packetIndex;

                switch (readState)
                {
                    case ReadState.Synching:
                        // packetIndex was 0, so slot 0 holds the byte just read; any other byte is
                        // dropped by resetting the index so the next byte overwrites it.
                        if (packetBuffer_[0] == 0xA5)
                        {
                            readState = ReadState.ExpectingId;
                            // Position already counts the sync byte, so subtracting one gives that
                            // byte's offset in the input, which gap warnings quote.
                            lastSyncOffset_ = util_.Position - 1;
                        }
                        else
                        {
                            packetIndex = 0;
                        }
                        break;

                    case ReadState.ExpectingId:
                        if (b == PACKETID_VELOCITYDATA)
                        {
                            // A velocity packet has no size field: its remaining 22 bytes follow
                            // the sync and id bytes, 24 in all. An EOFException from ReadBuffer or
                            // Skip is not caught in this loop and leaves Transform.
                            util_.ReadBuffer(packetBuffer_, 2, 22);
                            ProcessVelocityData();
                            bytesToRead = 0;
                            packetIndex = 0;
                            readState = ReadState.Synching;
                        }
                        else
                        {
                            bytesToRead = 2;
                            readState = ReadState.ExpectingSize;

                            packetId = b;
                        }
                        break;

                    case ReadState.ExpectingSize:
                        --bytesToRead;
                        if (bytesToRead == 0)
                        {
                            // The size field counts 16-bit words for the whole packet, so the 4
                            // header bytes already read are subtracted. Example: size bytes 0x0E
                            // and 0x00 give 14 words, 28 bytes, leaving 24 to skip.
                            int size = ((packetBuffer_[packetIndex - 2] | (packetBuffer_[packetIndex - 1] << 8)) * 2) - 4;

                            if (packetId == PACKETID_SYSTEMDATA)
                            {
                                // System packets are read as a fixed 24 bytes after the header, 28
                                // in all, whatever the size field says.
                                util_.ReadBuffer(packetBuffer_, 4, 24);
                                ProcessSystemData();
                            }
                            else if (size > 0)
                            {
                                util_.Skip(size);
                            }
                            packetId = 0;
                            packetIndex = 0;
                            readState = ReadState.Synching;
                        }
                        break;

                    default:
                        throw new InvalidOperationException("Invalid state");
                }


            }

            // Data is stored only when the input was read to its end; a cancelled scan stores
            // nothing.
            if (util_.IsEof)
            {
                didTransform = true;
            }

            if (didTransform)
            {
                // The vector clock picks the oscillator and the timeline; First throws if a
                // referenced id is missing from the definition.
                var clockId = transformData_.Definition.VectorClockId;
                var clock = transformData_.Definition.Clocks.First(c => c.Id == clockId);

                var osc = transformData_.Definition.Oscs.First(o => o.Id == clock.OscId);
                var timeLine = transformData_.Definition.TimeLines.First(t => t.Id == clock.TimeLineId);
                // TimeBase counts seconds after UNIX_EPOCH, so 3600 gives a start one hour after
                // it.
                var startTime = UNIX_EPOCH.AddSeconds(timeLine.TimeBase);

                for (var i = 0; i < 5; ++i)
                {
                    Hacks.CleanupMemory();

                    var dbWriter = dbWriterByIdx_[i];
                    var sensorId = sensorIdByIdx_[i];

                    // Each stream holds one 4-byte float per sample; the rate passed on is the
                    // oscillator rate divided by the clock divider.
                    var rawData = ((MemoryStream)dbWriter.Stream).ToArray();

                    FmmImportServices.CommonCreaterService.CreateSensorData(transformData_.ExperimentPath, sensorId, transformData_.LoggerId, 0, startTime,
                        osc.Rate / clock.Divider, 1, null, rawData);
                }
            }

            return didTransform;
        }

        /// <summary>
        /// Adds the little-endian 16-bit words of every byte before the last two to 0xB58C as a
        /// 16-bit sum and compares it with the word in the last two bytes. For a 24-byte velocity
        /// packet that is 11 words at offsets 0 to 20, sync and id included, checked against bytes
        /// 22 and 23.
        /// </summary>
        private bool VerifyChecksum(int payloadLength)
        {
            var a = packetBuffer_[payloadLength - 2];
            var b = packetBuffer_[payloadLength - 1];
            var expected = (ushort)((a << 0) | (b << 8));
            ushort checksum = 0xB58C;
            for (var i = 0; i < payloadLength - 2; i += 2)
            {
                var w = ReaderUtil.ToWord(packetBuffer_, i);
                checksum += w;
            }

            return expected == checksum;
        }

        /// <summary>
        /// A packet with a bad checksum is ignored, so the previous divisor and temperature stay in
        /// force. Bit 0x02 of byte 23 selects a divisor of 10, otherwise 1, and the word at offset
        /// 20 is divided by 100, so 2150 becomes 21.5.
        /// </summary>
        private bool ProcessSystemData()
        {
            var wasParsed = false;
            if (VerifyChecksum(28))
            {
                if ((packetBuffer_[23] & 0x02) != 0)
                    lastSystemDivisor_ = 10.0F;
                else
                    lastSystemDivisor_ = 1.0F;

                lastSystemTemperature_ = ReaderUtil.ToWord(packetBuffer_, 20) / 100.0F;
            }

            return wasParsed;
        }

        /// <summary>
        /// Gap check: the counter in byte 3 should rise by one modulo 256. Example: previous 254
        /// and new 2 give -252, corrected to 4, so 3 padding samples go in before this one. A
        /// repeated counter gives 0 and pads nothing. A packet with a bad checksum is dropped, with
        /// a warning only before the first valid packet.
        /// </summary>
        private bool ProcessVelocityData()
        {
            var wasParsed = false;
            if (VerifyChecksum(24))
            {
                var previousCount = currentCount_;
                var count = ExtractVelocityCounter();

                if (previousCount != null)
                {
                    if (((previousCount + 1) % 256) != count)
                    {
                        var difference = count - previousCount;
                        if (difference < 0)
                        {
                            difference += 256;
                        }

                        LogWarningAndReport(string.Format("Jumping ensemble counter at {0}. Padding with {1} sample(s)", lastSyncOffset_, difference - 1));

                        // Padding repeats the last velocity and pressure so all five channels keep
                        // the same length, one sample per counter step.
                        for (var i = 0; i < (difference - 1); ++i)
                        {
                            // Temperature is padded with the last system value, so channel 4
                            // keeps as many samples as the others after a gap.
                            WriteVelocity(lastVelocity_);
                            WritePressure(lastPressure_);
                            WriteLastSystemTemperature();
                        }
                    }
                }

                ExtractWriteVelocity();
                ExtractWritePressure();

                WriteLastSystemTemperature();
                currentCount_ = count;

                wasParsed = true;
            }
            else if (currentCount_ == null)
            {
                LogWarningAndReport("Velocity checksum mismatch before first valid packet");
            }

            return wasParsed;
        }

        private long lastSyncOffset_;

        private struct Velocity
        {
            public float X;

            public float Y;

            public float Z;
        }

        private Velocity lastVelocity_;

        private float lastPressure_;

        private float lastSystemDivisor_;

        private float lastSystemTemperature_;

        /// <summary>
        /// Counter of the last valid velocity packet; null until then, so the first packet is never
        /// checked for a gap.
        /// </summary>
        private int? currentCount_;

        /// <summary>
        /// Signed words at offsets 10, 12 and 14 are divided by 1000 and by the last system
        /// divisor: raw -1000 gives -1.0, or -0.1 with divisor 10. The result is kept for gap
        /// padding.
        /// </summary>
        private void ExtractWriteVelocity()
        {
            var velocity = new Velocity {
                X = ReaderUtil.ToSignedWord(packetBuffer_, 10) / 1000.0F / lastSystemDivisor_,
                Y = ReaderUtil.ToSignedWord(packetBuffer_, 12) / 1000.0F / lastSystemDivisor_,
                Z = ReaderUtil.ToSignedWord(packetBuffer_, 14) / 1000.0F / lastSystemDivisor_
            };

            WriteVelocity(velocity);
            lastVelocity_ = velocity;
        }

        private void WriteVelocity(Velocity value)
        {
            dbWriterByIdx_[0].WriteFloat(value.X);
            dbWriterByIdx_[1].WriteFloat(value.Y);
            dbWriterByIdx_[2].WriteFloat(value.Z);
        }

        /// <summary>
        /// Byte 4 is the high byte and the word at offset 6 the low 16 bits of a 24-bit value
        /// divided by 1000: byte 0x01 with word 0x86A0 gives 100000, so 100.0.
        /// </summary>
        private void ExtractWritePressure()
        {
            var temp1 = ReaderUtil.ToWord(packetBuffer_, 6);
            float pressure = ((packetBuffer_[4] << 16) | temp1) / 1000.0F;
            WritePressure(pressure);
            lastPressure_ = pressure;
        }

        private void WritePressure(float value)
        {
            dbWriterByIdx_[3].WriteFloat(value);
        }

        private int ExtractVelocityCounter()
        {
            return packetBuffer_[3];
        }

        /// <summary>
        /// Writes the temperature of the latest valid system packet, or 0 if none has been seen,
        /// once per velocity sample.
        /// </summary>
        private void WriteLastSystemTemperature()
        {
            dbWriterByIdx_[4].WriteFloat(lastSystemTemperature_);
        }

        /// <summary>
        /// The one-argument form sends the same text to the log and to the progress reporter.
        /// </summary>
        private void LogWarningAndReport(string userMessage)
        {
            LogWarningAndReport(userMessage, userMessage);
        }

        private void LogWarningAndReport(string internalMessage, string userMessage)
        {
            Log.Warn(internalMessage);
            transformData_.ProgressReporter.ReportWarning(userMessage);
        }

        private void LogErrorAndReport(string userMessage)
        {
            LogErrorAndReport(userMessage, userMessage);
        }

        private void LogErrorAndReport(string internalMessage, string userMessage)
        {
            Log.Error(internalMessage);
            transformData_.ProgressReporter.ReportError(userMessage);
        }
    }
}
