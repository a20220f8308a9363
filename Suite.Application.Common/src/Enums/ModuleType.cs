/*
 * Lists the kinds of module the application can hold, from experiment types and sensor or motor
 * views to menus, licensing and analysis; underlying values follow declaration order from 0.
 */
namespace Suite.Application.Common.Enums {
	public enum ModuleType {
		Calibration,
		Comments,
		CommonExperimentSettings,
		ProfilingExperiment,
		MotorSettingsView,
		VisualizeView,
		ActivityView,
		CommonMenu,
		CommonRegisterLicense,
		CommonSensorsMotors,
		CommonMultiSensorsMotors,		
		ExperimentSettingsRate,
		Instruments,
		LiveData,
		MotorXPositioning,
		MotorYPositioning,
		MotorZPositioning,
		ProjectExplorer,
		SensorsSingle,
		SensorsMultiple,
		LoggerExperiment,
		SlopeExperiment,
		RateExperiment,
		RatesWithin,
		RatesBetween,
		RateVSConcentration,
		CommonMultiAllSensorsMotors,
		Analyzer
	}
}
