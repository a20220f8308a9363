/*
 * Runs script 12, then copies a serial number from the Calibration table onto each sensor whose
 * TypeId is BriteZaMultimeter.
 */
using System.Data.SQLite;
using System.Linq;
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class Package12 : FilePackage
	{
		public Package12() : base(12)
		{
				
		}
		protected override void DoUpdate()
		{
			base.DoUpdate();
			var calibrationEntities = ExecuteQuery<Calibration>("SELECT * FROM Calibration");
			var sensors = ExecuteQuery<Sensor>("SELECT * FROM Sensor WHERE TypeId = 'BriteZaMultimeter'");
			foreach(var sensor in sensors)
			{
				// Sensors without a calibration keep their SerialNumber. With several, the first
				// one read wins, and a null serial is stored as an empty string.
				if(calibrationEntities.Any(c => c.SensorId == sensor.Id))
				{
					string serial = calibrationEntities.First(c => c.SensorId == sensor.Id).Sensor_Serial;
					ExecuteNonQuery($"UPDATE Sensor SET SerialNumber = @serial WHERE Id = {sensor.Id}",
						new SQLiteParameter("@serial", serial ?? string.Empty));
				}
			}
		}
	}
}
