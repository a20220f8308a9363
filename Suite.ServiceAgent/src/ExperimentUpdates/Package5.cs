/*
 * Runs script 5, then fills in sensor DAQ ids, raw units and type ids from existing names and
 * device types, and creates the Daq rows they point to. Sensors whose names start like FOM are
 * grouped by name prefix into numbered DAQs. Sensors on FireSting devices get LabOptode type ids,
 * and every device also gets a DAQ with Id 0. Each change is a separate UPDATE or INSERT through
 * ExecuteNonQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class Package5 : FilePackage
	{
		private const string RAW_VAL_DPHI = "Degrees";
		private const string RAW_VAL_TEMPERATURE = "Temperature";
		private const string RAW_VAL_MILLIVOLT = "MilliVolt";
		public Package5() : base(5)
		{
				
		}

		protected override void DoUpdate()
		{
			base.DoUpdate();
				
			var deviceEntities = ExecuteQuery<Device>("SELECT * FROM Device");
			var sensorEntities = ExecuteQuery<Sensor>("SELECT * FROM Sensor");

			// Maps a matched name prefix to the DeviceId of the first sensor seen with it and to
			// the DAQ id given to that prefix.
			Dictionary<string, Tuple<long, int>> DaqSensorsDictionary = new Dictionary<string, Tuple<long, int>>();
			Regex FomRegex = new Regex("^FOM \\d+.\\d+");
			// Prefix DAQ ids run 1, 2, 3 in the order prefixes are first met, while Id 0 is added
			// separately for each device below.
			int nextFomDaqId = 1;
			foreach (var sensor in sensorEntities)
			{
				var match = FomRegex.Match(sensor.Name);
				
				if (match.Success)
				{
					// E.g. the names "FOM 1.1 O2" and "FOM 1.1 Temp" both yield the key "FOM 1.1"
					// and share DAQ 1, while "FOM 2.3 O2" yields a new key and DAQ 2.
					string key = match.Value;
					Tuple<long, int> daqTypeTuple;					
					if(!DaqSensorsDictionary.TryGetValue(key, out daqTypeTuple))
					{
						int daqId = nextFomDaqId++;
						// A later sensor with the same prefix reuses this tuple, so the Daq row
						// takes the first sensor's DeviceId.
						daqTypeTuple = new Tuple<long, int>(sensor.DeviceId, daqId);
						DaqSensorsDictionary.Add(key, daqTypeTuple);
					}					

					this.ExecuteNonQuery($"UPDATE Sensor SET DaqId = {daqTypeTuple.Item2} WHERE Id = {sensor.Id}");
					this.ExecuteNonQuery($"UPDATE Sensor SET RawUnit = '{RAW_VAL_DPHI}' WHERE Id = {sensor.Id} AND Type = 'O2'");
					this.ExecuteNonQuery($"UPDATE Sensor SET RawUnit = '{RAW_VAL_TEMPERATURE}' WHERE Id = {sensor.Id} AND Type = 'Temperature'");
					this.ExecuteNonQuery($"UPDATE Sensor SET TypeId = '{SensorTypes.FomOxygen.ToString()}' WHERE Id = {sensor.Id} AND Type = 'O2'");
					this.ExecuteNonQuery($"UPDATE Sensor SET TypeId = '{SensorTypes.FomTemperature.ToString()}' WHERE Id = {sensor.Id} AND Type = 'Temperature'");
				}
				else
				{
					// Sensors that do not match the pattern get MilliVolt unless their Type is
					// Temperature.
					this.ExecuteNonQuery($"UPDATE Sensor SET RawUnit = '{RAW_VAL_MILLIVOLT}' WHERE Id = {sensor.Id} AND Type != 'Temperature'");
					this.ExecuteNonQuery($"UPDATE Sensor SET RawUnit = '{RAW_VAL_TEMPERATURE}' WHERE Id = {sensor.Id} AND Type = 'Temperature'");
				}
			}
			var fireStingSensors = sensorEntities.Join(deviceEntities, sensor => sensor.DeviceId, device => device.Id, (sensor, device) => new {sensor, device})
				.Where(c => c.device.Type == "FireSting")
				.Select (c => c.sensor).ToList();

			
			// Runs after the FOM loop, so a FOM-named sensor on a FireSting device ends up with
			// the LabOptode TypeId.
			fireStingSensors
				.ForEach((sensor) =>
					{
						// The comparison ignores case. Names containing both "opto-f" and "briteza"
						// get the V2 types.
						if (sensor.Name.ToLower().Contains("opto-f") && sensor.Name.ToLower().Contains("briteza"))
						{
							this.ExecuteNonQuery($"UPDATE Sensor SET TypeId = '{SensorTypes.LabOptodeOxygenV2.ToString()}' WHERE Id = {sensor.Id} AND Type = 'O2'");
							this.ExecuteNonQuery($"UPDATE Sensor SET TypeId = '{SensorTypes.LabOptodeTemperatureV2.ToString()}' WHERE Id = {sensor.Id} AND Type = 'Temperature'");
						}
						else
						{
							this.ExecuteNonQuery($"UPDATE Sensor SET TypeId = '{SensorTypes.LabOptodeOxygen.ToString()}' WHERE Id = {sensor.Id} AND Type = 'O2'");
							this.ExecuteNonQuery($"UPDATE Sensor SET TypeId = '{SensorTypes.LabOptodeTemperature.ToString()}' WHERE Id = {sensor.Id} AND Type = 'Temperature'");
						}
					}
				);

			

			foreach (var daqEntry in DaqSensorsDictionary.Values)
			{				
				this.ExecuteNonQuery($"INSERT INTO Daq(DeviceId, Id) VALUES({daqEntry.Item1}, {daqEntry.Item2})");
			}

			// Insert default Daq ID 0 for all devices
			foreach (var device in deviceEntities)
			{
				this.ExecuteNonQuery($"INSERT INTO Daq(DeviceId, Id) VALUES({device.Id}, 0)");
			}
		}
	}
}
