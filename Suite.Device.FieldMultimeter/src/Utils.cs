/*
 * Builds a display name. The "dev1@daq" locator uses the channel label alone, other locators join
 * the DAQ and channel labels with a space, and otherwise the name is "Sensor N".
 */
using System;

namespace Suite.Device.FieldMultimeter
{
	internal static class Utils
	{
		public static string GetSensorName(string daqLocator, long sensorNo, string daqLabel, string channelLabel)
		{
			string              sensorName = null;
			if (daqLocator == "dev1@daq")
			{
				if (channelLabel != null)
					sensorName = channelLabel;
			}
			else if (daqLabel != null && channelLabel != null)
			{
				sensorName = daqLabel + " " + channelLabel;
			}

			if (sensorName == null)
				sensorName = String.Format("Sensor {0}", sensorNo);
			return sensorName;
		}
	}
}
