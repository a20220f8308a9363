/*
 * Writes a "Devices" section group with one record per sensor of every DAQ device in the current
 * experiment. Each record lists instrument, channel, type, unit, range, sensor name and comment.
 */
using System.Linq;
using Suite.Device.Firesting;
using Suite.Infrastructure;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;

namespace Suite.Module.Export.Models
{
	internal class DeviceExporter
	{
		public void Export(IAppInfrastructure appInfrastructure, IExportWriter sink)
		{
			sink.BeginSectionGroup("Devices");
			{
				// ToList takes a snapshot of the devices before any rows are written.
				var devices = appInfrastructure.DeviceManager.ExperimentDaqDevices.ToList();

				sink.DeclareField("Instrument name", ExportedFieldType.String);
				sink.DeclareField("Channel", ExportedFieldType.String);
				sink.DeclareField("Type", ExportedFieldType.String);
				sink.DeclareField("Unit", ExportedFieldType.String);
				sink.DeclareField("Range", ExportedFieldType.String);
				sink.DeclareField("Sensor name", ExportedFieldType.String);
				sink.DeclareField("Comment", ExportedFieldType.String);

				sink.BeginSection(); // <device definitions>

				foreach (AppDaqDevice device in devices)
				{
					foreach (var channel in device.Sensors)
					{
						sink.BeginRecord();

						sink.AddField(device.Device.Name);

						// This is an exact type match, so subclasses of FirestingDeviceV2 take the
						// else branch. For a matching device every sensor row gets the device's
						// DisplayChannelNumber rather than the sensor's own channel number.
						if (device.Device.GetType() == typeof(FirestingDeviceV2))
						{
							sink.AddField(((FirestingDeviceV2)device.Device).DisplayChannelNumber);
						}
						else
						{
							sink.AddField(channel.ChannelNumber);
						}

						sink.AddField(channel.Type);
						sink.AddField(SensorsHelper.GetSensorUnits(channel));

						// The Range column is filled from the sensor's Gain.
						sink.AddField(channel.Gain);
						sink.AddField(channel.Name);
						sink.AddField(channel.Comment);

						sink.EndRecord();
					}
				}
				sink.EndSection();
			}
			sink.EndSectionGroup();
		}
	}
}
