/*
 * Runs script 10, then multiplies every stored calibration temperature by 1000, e.g. 25 becomes
 * 25000, updating each row by Id.
 */
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	/// <summary>
	/// Update calibration temperature to millidegree celsius
	/// </summary>
	internal class Package10 : FilePackage
	{
		public Package10() : base(10)
		{
			
		}
		protected override void DoUpdate()
		{
			base.DoUpdate();
			// Read after the script has run, so the values reflect any changes it makes.
			var calibrationEntities = ExecuteQuery<Calibration>("SELECT * FROM Calibration");			
			foreach (var calibration in calibrationEntities)
			{
				long newTempValue = calibration.Calibration_temp * 1000;

				this.ExecuteNonQuery(
					$"UPDATE Calibration SET Calibration_temp = '{newTempValue}' WHERE Id = {calibration.Id}");
			}
		}
	}
}
