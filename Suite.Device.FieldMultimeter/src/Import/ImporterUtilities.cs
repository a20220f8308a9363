/*
 * Turns Field Multimeter column metadata and tab-separated data text into channel settings and row
 * objects. Three builders scan the metadata columns, pick the daq columns that carry a channel for
 * a given file kind and record for each its column position, units, type and calibration state.
 * ConvertToObjects splits the content into lines and tab fields. For each non-empty line it reads
 * the time column, one ChannelData per setting through ConvertToChannelData, every motor column
 * through ConvertToMotor, and the group id. The code relies on positions in the metadata column
 * array matching field positions in every data line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using Suite.Device.Exceptions;
using Suite.Foundation;
using TelvaLio.Foundation;
using CalibrationTypeConverter = Suite.ServiceAgent.CalibrationTypeConverter;

namespace Suite.Device.FieldMultimeter.Import
{
    /// <summary>
    ///     DataSessionImporterUtilities contains some static methods that are used by LoggerExperimentImporter
    /// </summary>
    internal static class ImporterUtilities
    {
        #region Constants and Fields

        /// <summary>
        /// Field text for a missing reading. A raw field with this text yields no ChannelData, and
        /// a calibrated field with it leaves CalibratedValue at 0.
        /// </summary>
        private const string NO_DATA_LABEL = "n/a";

        // Constants used when converting from um => mm or mm => um.
        private const int MILLIMETER_TO_MICRO_METER = 1000;

        #endregion

        #region Public methods

        /// <summary>
        /// Returns an empty list for versions outside 1.0.0 up to but not including 2.0.0, without
        /// throwing. The thread culture it sets to invariant is not restored, so later
        /// culture-sensitive work on the same thread also runs invariant.
        /// </summary>
        public static IEnumerable<DataFileRow> ConvertToObjects(string fileContent, CsvMetaData csvMetaData, List<ChannelSettings> channelSettings,
            Version fileVersion)
        {
            // Reset culture to make sure the parsing method works correct.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

            var result = new List<DataFileRow>();

            if (fileVersion >= new Version(1, 0, 0) && fileVersion < new Version(2, 0, 0))
            {
                var lines = Regex.Split(fileContent, "\r\n|\r|\n");
                var header = lines[0].Split('\t');
                for (var i = 1; i < lines.Length; i++)
                {
                    var expMultDataFileRow = new DataFileRow();
                    var data = lines[i].Split('\t');

                    // A line whose first field is empty, such as a blank line, produces no row.
                    if (!string.IsNullOrEmpty(data[0]))
                    {
                        // Uses the first column typed "time". With no such column, IndexOf returns
                        // -1 and indexing the row throws IndexOutOfRangeException.
                        var timeStampColumn = csvMetaData.Columns.Where(x => x.Type == "time").FirstOrDefault();
                        var tsIdex = Array.IndexOf(csvMetaData.Columns, timeStampColumn);
                        // The exact format is day, month, four-digit year, a space, then hour,
                        // minute, second and milliseconds; any other layout throws
                        // FormatException.
                        expMultDataFileRow.TimeStamp = DateTime.ParseExact(data[tsIdex], "ddMMyyyy HHmmss.fff", System.Globalization.CultureInfo.InvariantCulture);
                       
                         // The row keeps the order of channelSettings, minus any channel whose raw
                         // field holds the no-data label.
                         foreach (var settings in channelSettings)
                        {
                            var channelData = ConvertToChannelData(data[settings.ReferenceIndex], data, csvMetaData, settings);
                            if (channelData != null)
                            {
                                expMultDataFileRow.Channels.Add(channelData);
                            }
                        }

                        foreach (var column in csvMetaData.Columns.Where(x => x.Type == "motor").ToList())
                        {
                            var id = Array.IndexOf(csvMetaData.Columns, column);
                            expMultDataFileRow.Motors.Add(ConvertToMotor(Convert.ToDouble(data[id]), column));
                        }
                        var groupColumn = csvMetaData.Columns.Where(x => x.Type == "groupId").FirstOrDefault();
                        var gpIndex = Array.IndexOf(csvMetaData.Columns, groupColumn);

                        // The group id is read only when a groupId column exists and its header
                        // text contains "GroupId". For example, a header "GroupId" at position 5
                        // with field "3" gives GroupId 3; otherwise the row gets 0.
                        if (gpIndex >= 0 && header.Length > gpIndex && header[gpIndex].Contains("GroupId"))
                        {
                            expMultDataFileRow.GroupId = Convert.ToInt32(data[gpIndex]);
                        }
                        else
                        {
                            expMultDataFileRow.GroupId = 0;
                        }

                        result.Add(expMultDataFileRow);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Makes one setting per daq column whose sensor type is not "None" and whose isCalibrated
        /// is "false", so each setting points at a channel's raw-value column. The channel counts
        /// as calibrated when a calibration was found for its locator and index or its calibration
        /// type is anything but "Manual". In that case Unit comes from the sibling daq column with
        /// the same index and isCalibrated "true"; with no such sibling, Unit keeps its default.
        /// Otherwise Unit comes from the raw column's own prefix and unit.
        /// </summary>
        public static List<ChannelSettings> GetChannelSettings(CsvMetaData csvMetaData, CalibrationData calibration)
        {
            var result = new List<ChannelSettings>();

            foreach (var metaCol in csvMetaData.Columns)
            {
                
                if (metaCol.Type == "daq" && metaCol.Properties["sensorType"] != "None" && metaCol.Properties["isCalibrated"] == "false")
                {
                    var channelSettings = new ChannelSettings
                    {
                        Calibration = calibration.GetCalibration(metaCol.Properties["locator"], Convert.ToInt32(metaCol.Properties["index"]))
                    };

                    if (channelSettings.Calibration != null || metaCol.Properties["calibrationType"] != "Manual")
                    {
                        channelSettings.IsCalibrated = true;

                        foreach (var calibMetaData in csvMetaData.Columns)
                        {

                            // The index properties are compared as text. If several calibrated
                            // siblings match, the last one's unit wins.
                            if (calibMetaData.Type == "daq" && metaCol.Properties["index"] == calibMetaData.Properties["index"])
                            {
                                if (calibMetaData.Properties["isCalibrated"] == "true")
                                {
                                    // Prefix and unit are joined before conversion; for example
                                    // "m" and "V" are passed as "mV".
                                    channelSettings.Unit = SensorUnitConverter.ConvertFromFmmSensorUnit(calibMetaData.Properties["valuePrefix"] + calibMetaData.Properties["valueUnit"]);
                                }
                            }
                        }
                    }
                    else
                    {
                        channelSettings.IsCalibrated = false;
                        channelSettings.Unit = SensorUnitConverter.ConvertFromFmmSensorUnit(metaCol.Properties["valuePrefix"] + metaCol.Properties["valueUnit"]);
                    }

                    channelSettings.CalibrationType = CalibrationTypeConverter.Convert(metaCol.Properties["calibrationType"]);
                    channelSettings.HasChannelBeenUsed = true;
                    channelSettings.Index = Convert.ToInt32(metaCol.Properties["index"]);
                    channelSettings.Name = metaCol.Properties["label"];
                    channelSettings.Type = SensorTypeConverter.ConvertFromFmmSensorType(metaCol.Properties["sensorType"]);
                    // Default-file channels get no raw unit, unlike the optode kinds.
                    channelSettings.RawUnit = Suite.Device.Enums.SensorUnit.NA;
                    // This position is what ConvertToObjects uses to pick the raw field from each
                    // line.
                    channelSettings.ReferenceIndex = Array.IndexOf(csvMetaData.Columns, metaCol);

                    result.Add(channelSettings);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the optode oxygen channels first, then one channel per Temperature daq column.
        /// The result therefore lists non-temperature channels before temperature ones, whatever
        /// their column order. Every channel is named from fomInfo, so all oxygen channels share
        /// one name and all temperature channels share another.
        /// </summary>
        public static List<ChannelSettings> GetFomChannelSettings(CsvMetaData csvMetaData, OptodeInfo fomInfo)
        {
            var result = new List<ChannelSettings>();

            var channelSettings = new ChannelSettings();
            foreach (var metaCol in csvMetaData.Columns)
            {
                // Temperature columns are added as temperature channels below.
                if (metaCol.Type == "daq" && metaCol.Properties["sensorType"] != "None" && metaCol.Properties["sensorType"] != "Temperature" && metaCol.Properties["isCalibrated"] == "false")
                {
                    channelSettings = new ChannelSettings();
                    // Calibration is unset on a fresh instance, so this test reduces to the
                    // calibration type not being "Manual".
                    if (channelSettings.Calibration != null || metaCol.Properties["calibrationType"] != "Manual")
                    {
                        channelSettings.IsCalibrated = true;

                        foreach (var calibMetaData in csvMetaData.Columns)
                        {
                            if (calibMetaData.Type == "daq" && metaCol.Properties["index"] == calibMetaData.Properties["index"])
                            {
                                if (calibMetaData.Properties["isCalibrated"] == "true")
                                {
                                    channelSettings.Unit = SensorUnitConverter.ConvertFromFmmSensorUnit(calibMetaData.Properties["valuePrefix"] + calibMetaData.Properties["valueUnit"]);
                                }
                            }
                        }
                    }
                    else
                    {
                        channelSettings.IsCalibrated = false;
                        channelSettings.Unit = SensorUnitConverter.ConvertFromFmmSensorUnit(metaCol.Properties["valuePrefix"] + metaCol.Properties["valueUnit"]);
                    }

                    channelSettings.CalibrationType = CalibrationTypeConverter.Convert(metaCol.Properties["calibrationType"]);
                    channelSettings.HasChannelBeenUsed = true;
                    channelSettings.Index = Convert.ToInt32(metaCol.Properties["index"]);
                    channelSettings.Name = $"FOM {fomInfo.PortId}.{fomInfo.ChannelId} Oxygen";
                    // The raw value of these channels is recorded in d_phi units.
                    channelSettings.RawUnit = Suite.Device.Enums.SensorUnit.d_phi;
                    channelSettings.Type = SensorTypeConverter.ConvertFromFmmSensorType(metaCol.Properties["sensorType"]);
                    channelSettings.TypeId = "FomOxygen";
                    channelSettings.ReferenceIndex = Array.IndexOf(csvMetaData.Columns, metaCol);
                    result.Add(channelSettings);
                }
            }
            //Temperature
            foreach (var metaCol in csvMetaData.Columns.Where(csvColumnData => csvColumnData.Type == "daq" && csvColumnData.Properties["sensorType"] == "Temperature"))
            {
                channelSettings = new ChannelSettings
                {
                    Index = Convert.ToInt32(metaCol.Properties["index"]),
                    ReferenceIndex = Array.IndexOf(csvMetaData.Columns, metaCol),
                    IsCalibrated = false,
                    Unit = Suite.Device.Enums.SensorUnit.Temperature,
                    RawUnit = Suite.Device.Enums.SensorUnit.Temperature,
                    HasChannelBeenUsed = true,
                    Name = $"FOM {fomInfo.PortId}.{fomInfo.ChannelId} Temperature",
                    Type = Suite.Device.Enums.SensorType.Temperature,
                    TypeId = "FomTemperature"
                };
                result.Add(channelSettings);
            }
            return result;
        }

        #endregion

        #region Private methods

        private static ChannelData ConvertToChannelData(string rawValue, string[] rowData, CsvMetaData csvMetaData, ChannelSettings channelSettings)
        {
            ChannelData result = null;

            // Reset culture to make sure the parsing method works correct.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

            if (rawValue != NO_DATA_LABEL)
            {
                result = new ChannelData
                {
                    Index = channelSettings.Index,
                    RawValue = Convert.ToDouble(rawValue)
                };

                // Loop through meta data and find index of the calibrated values (if its calibrated).
                if (channelSettings.IsCalibrated)
                {
                    foreach (var metaCol in csvMetaData.Columns)
                    {
                        if (metaCol.Type == "daq" && metaCol.Properties["isCalibrated"] == "true")
                        {
                            // The index is compared as text, so channel 3 matches "3" but not
                            // "03". If several columns match, the last one's value is kept.
                            if (metaCol.Properties["index"] == channelSettings.Index.ToString())
                            {
                                var calibratedIndex = Array.IndexOf(csvMetaData.Columns, metaCol);
                                if (rowData[calibratedIndex] != NO_DATA_LABEL)
                                {
                                    result.CalibratedValue = Convert.ToDouble(rowData[calibratedIndex]);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Scales the position by 1000, so 1.5 in the file becomes 1500 in Position. Enum.Parse
        /// throws ArgumentException for an axis name that is not a MotorAxis member. A column not
        /// typed "motor" gives a Motor with default name, position and axis.
        /// </summary>
        private static Motor ConvertToMotor(double motorPosition, CsvColumnData csvColumnData)
        {
            var motor = new Motor();
            if (csvColumnData.Type == "motor")
            {
                motor.Name = csvColumnData.Properties["label"];
                motor.Position = motorPosition * MILLIMETER_TO_MICRO_METER; // Convert to micro meters.
                motor.Axis = (Suite.Device.Enums.MotorAxis)Enum.Parse(typeof(Suite.Device.Enums.MotorAxis), csvColumnData.Properties["axis"]);
            }
            return motor;
        }

        /// <summary>
        /// Port and channel ids are used only to build channel names.
        /// </summary>
        public class OptodeInfo
        {
            public int PortId;
            public int ChannelId;
        }

        /// <summary>
        /// Unlike the other builders, this picks Conductivity, Oxygen and Pressure daq columns
        /// whose isCalibrated is "true". A channel counts as calibrated only when its calibration
        /// type is "Self". Temperature columns are handled in the same loop, so the result keeps
        /// the metadata column order.
        /// </summary>
        public static List<ChannelSettings> GetAaoChannelSettings(CsvMetaData csvMetaData, OptodeInfo aaoInfo)
        {
            var result = new List<ChannelSettings>();

            var channelSettings = new ChannelSettings();

            foreach (var metaCol in csvMetaData.Columns)
            {
                if (metaCol.Type == "daq" && (metaCol.Properties["sensorType"] == "Conductivity" || metaCol.Properties["sensorType"] == "Oxygen" || metaCol.Properties["sensorType"] == "Pressure") && metaCol.Properties["isCalibrated"] == "true")
                {
                    channelSettings = new ChannelSettings();
                    if (channelSettings.Calibration != null || metaCol.Properties["calibrationType"] == "Self")
                    {
                        channelSettings.IsCalibrated = true;

                        foreach (var calibMetaData in csvMetaData.Columns)
                        {
                            // The unit is built from valueUnit alone, without the prefix. The
                            // column under test matches its own filter, so at least one match is
                            // always found.
                            if (calibMetaData.Type == "daq" && metaCol.Properties["index"] == calibMetaData.Properties["index"] && calibMetaData.Properties["isCalibrated"] == "true")
                            {
                                channelSettings.Unit = SensorUnitConverter.ConvertFromFmmSensorUnit(calibMetaData.Properties["valueUnit"]);
                           }
                        }
                    }
                    else
                    {
                        channelSettings.IsCalibrated = false;
                        channelSettings.Unit = SensorUnitConverter.ConvertFromFmmSensorUnit(metaCol.Properties["valuePrefix"] + metaCol.Properties["valueUnit"]);
                    }

                    channelSettings.HasChannelBeenUsed = true;
                    channelSettings.Index = Convert.ToInt32(metaCol.Properties["index"]);
                    channelSettings.Name = $"aaOptode {aaoInfo.PortId}.{aaoInfo.ChannelId}";
                    channelSettings.Type = SensorTypeConverter.ConvertFromFmmSensorType(metaCol.Properties["sensorType"]);
                    channelSettings.ReferenceIndex = Array.IndexOf(csvMetaData.Columns, metaCol);

                    // Each of the three sensor types sets its own raw unit and TypeId.
                    if (metaCol.Properties["sensorType"] == "Conductivity")
                    {
                        channelSettings.RawUnit = Suite.Device.Enums.SensorUnit.Siemens;
                        channelSettings.TypeId = "AaOptodeConductivity";
                    }
                    if(metaCol.Properties["sensorType"] == "Oxygen")
                    {
                        channelSettings.RawUnit = Suite.Device.Enums.SensorUnit.umolL;
                        channelSettings.TypeId = "AaOptodeOxygen";
                    }
                    if(metaCol.Properties["sensorType"] == "Pressure")
                    {
                        channelSettings.RawUnit = Suite.Device.Enums.SensorUnit.Bar;
                        channelSettings.TypeId = "AaOptodePressure";
                    }
                    
                    result.Add(channelSettings);
                }

                //theAa Optode Temperature channels do not have any properties to show if they are calibrated or not
                if (metaCol.Type == "daq" && (metaCol.Properties["sensorType"] == "Temperature"))
                {
                    
                    // Temperature names use the next channel number, so ChannelId 1 gives
                    // "aaOptode 1.2 Temperature".
                    var channelNumber = aaoInfo.ChannelId + 1;

                    channelSettings = new ChannelSettings
                    {
                        Index = Convert.ToInt32(metaCol.Properties["index"]),
                        ReferenceIndex = Array.IndexOf(csvMetaData.Columns, metaCol),
                        IsCalibrated = false,
                        Unit = Suite.Device.Enums.SensorUnit.Temperature,
                        RawUnit = Suite.Device.Enums.SensorUnit.Temperature, 
                        HasChannelBeenUsed = true,
                        Name = $"aaOptode {aaoInfo.PortId}.{channelNumber} Temperature",
                        Type = Suite.Device.Enums.SensorType.Temperature,
                        TypeId = "AaOptodeTemperature"
                    };
                    // Calibration is unset here, so only a "Self" calibration type marks the
                    // temperature channel as calibrated.
                    if (channelSettings.Calibration != null || metaCol.Properties["calibrationType"] == "Self")
                    {
                        channelSettings.IsCalibrated = true;           
                    }
                    result.Add(channelSettings);
                }
            }

            return result;
        }
        #endregion
    }
}
