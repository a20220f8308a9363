/*
 * Runs script 6, then copies each calibration's sensor Unit into its Calibration row and sets
 * every sensor's CalibrationType from its TypeId. The value written is the integer from
 * CalibrationTypeConverter, stored through a quoted literal.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class Package6 : FilePackage
	{
		public Package6() : base(6)
		{
				
		}

		protected override void DoUpdate()
		{
			base.DoUpdate();
			var calibrationEntities = ExecuteQuery<Calibration>("SELECT * FROM Calibration");
			foreach (var calibration in calibrationEntities)
			{
				// One lookup per calibration. A calibration whose SensorId matches no sensor keeps
				// its Unit unchanged, and a null sensor unit is written as an empty string.
				Sensor sensor = ExecuteQuery<Sensor>($"SELECT * FROM Sensor WHERE Id = {calibration.SensorId}").FirstOrDefault();
				if (sensor != null)
				{
					var unit = sensor.Unit;
					this.ExecuteNonQuery($"UPDATE Calibration SET Unit = @unit WHERE Id = {calibration.Id}",
						new SQLiteParameter("@unit", unit ?? string.Empty));
				}

			}
			// Every sensor is updated in this pass, including sensors that have no calibration.
			var sensorEntities = ExecuteQuery<Sensor>("SELECT * FROM Sensor");			

			foreach (var sensor in sensorEntities)
			{
				CalibrationType calibrationType;
				// Oxygen types of FOM and LabOptode get Internal. Every other listed type,
				// AaOptodeOxygen included, gets Robust. An unlisted or empty TypeId falls back to
				// Standard.
				if (!String.IsNullOrEmpty(sensor.TypeId)) {  
					switch (sensor.TypeId)
					{
						case "AaOptodeOxygen":
							calibrationType = CalibrationType.Robust;
							break;
						case "AaOptodeConductivity":
							calibrationType = CalibrationType.Robust;
							break;
						case "AaOptodeTemperature":
							calibrationType = CalibrationType.Robust;
							break;
						case "FomOxygen":
							calibrationType = CalibrationType.Internal;
							break;
						case "FomTemperature":
							calibrationType = CalibrationType.Robust;
							break;
						case "LabOptodeOxygen":
							calibrationType = CalibrationType.Internal;
							break;
						case "LabOptodeTemperature":
							calibrationType = CalibrationType.Robust;
							break;
						case "LabOptodeTemperatureV2":
							calibrationType = CalibrationType.Robust;
							break;
						case "LabOptodeOxygenV2":
							calibrationType = CalibrationType.Internal;
							break;
						default:
							calibrationType = CalibrationType.Standard;
							break;
					}
				}
				else
				{
					calibrationType = CalibrationType.Standard;
				}			
				// The converter decides the stored number for each enum value, e.g. a FomOxygen
				// sensor gets the number for Internal.
				int dbValue = CalibrationTypeConverter.Convert(calibrationType);
				this.ExecuteNonQuery($"UPDATE Sensor SET CalibrationType = '{dbValue}' WHERE Id = {sensor.Id}");
			}
		}
	}
}
