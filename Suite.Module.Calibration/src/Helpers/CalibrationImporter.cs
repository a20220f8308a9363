/*
 * Thin static entry points that pass a calibration file path straight to CalibrationService to
 * import it, read its database version, or check whether it needs an upgrade.
 */
using Suite.Module.Calibration.Services;

namespace Suite.Module.Calibration.Helpers
{
	public static class CalibrationImporter
	{
		public static int ImportFromFile(string file)
		{
			return CalibrationService.ImportSensorCalibrations(file);
		}

		public static string GetImportFileDbVersion(string file)
		{
			return CalibrationService.GetCalibrationDatabaseVersion(file);
		}

		public static bool UpgradeIsRequired(string file)
		{
			return CalibrationService.IsDatabaseUpgradeRequired(file);
		}
	}
}
