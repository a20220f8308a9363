/*
 * Turns buffered data rows into one multi-row INSERT into LoggerData, passes it to
 * LoggerCreaterService.CreateLoggerData with the database path and logger id, and then empties the
 * row list. A channel contributes a tuple only when a ChannelSettings with the same Index exists
 * and reports HasChannelBeenUsed. CalibrationId and IsEmpty are always written as 0.
 */
namespace Suite.Device.FieldMultimeter.Import
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Suite.ServiceAgent;
  using Suite.ServiceAgent.FmmImportServices;

  using Suite.Foundation.Converters;

  internal static class DbUtilities
  {
    const string LOGGER_DATA_SQL_PREFIX = "INSERT INTO LoggerData (LoggerId, SensorId, CalibrationId, SensorSignal, CalibratedSensorSignal, Time, IsEmpty, MotorPositionZ) VALUES ";

    public static void SaveLoggerData(List<DataFileRow> dataRows, long loggerId, List<ChannelSettings> channelSettingsList, string suiteDatabasePath)
    {
      string insertStatement = LOGGER_DATA_SQL_PREFIX;

      foreach (var dataRow in dataRows)
      {
        foreach (var channel in dataRow.Channels)
        {
          var channelSettings = channelSettingsList.FirstOrDefault(x => x.Index == channel.Index);
          if (channelSettings != null && channelSettings.HasChannelBeenUsed)
          {
            // MotorPositionZ is the first motor's position truncated to int, or 0 when the row has
            // no motors.
            if (dataRow.Motors.Count > 0)
            {
              insertStatement += "('" + loggerId.ToString() + "', '" + channelSettings.SensorId.ToString() + "', '" + 0.ToString() + "', '" + channel.RawValue.ToString() + "', '" + channel.CalibratedValue.ToString() + "', '" + UnixTimeConverter.ToDBTime(dataRow.TimeStamp).ToString() + "', '" + 0.ToString() + "', '" + ((int)dataRow.Motors[0].Position).ToString() + "'), ";
            }
            else
            {
              insertStatement += "('" + loggerId.ToString() + "', '" + channelSettings.SensorId.ToString() + "', '" + 0.ToString() + "', '" + channel.RawValue.ToString() + "', '" + channel.CalibratedValue.ToString() + "', '" + UnixTimeConverter.ToDBTime(dataRow.TimeStamp).ToString() + "', '" + 0.ToString() + "', '" + 0.ToString() + "'), ";

            }
          } 
        }
      }

      // An unchanged prefix means no tuple was added, so no statement is sent.
      if (insertStatement != LOGGER_DATA_SQL_PREFIX)
      {
        // Each tuple ends with ", ". Removing the last two characters and appending ";" closes the
        // list, so "...('1', ..., '0'), " becomes "...('1', ..., '0');".
        insertStatement = insertStatement.Remove(insertStatement.Length - 2, 2) + ";";
          LoggerCreaterService.CreateLoggerData(suiteDatabasePath, loggerId, insertStatement);
      }
      // The caller's list is cleared even when nothing was written.
      dataRows.Clear();
    }
  }
}
