/*
 * Contract for a concentration value with a selectable unit, recomputed from temperature,
 * salinity, pressure, calibration gas concentration, RH and a chosen calculator type.
 */
using Suite.Device.Enums;
using Suite.Module.Calibration.Helpers;
namespace Suite.Module.Calibration.Models {
	public interface IConcentrationModel {
		SensorUnit Unit { get; }
		double Concentration { get; }
		string ConcentrationStr { get; }
		void ReCalculate (double temperature, double salinity, double pressure, double calGasConcentration, CalculatorType calculatorType,double RH);
		void SetUnit (SensorUnit unit);
		void SetUnit (string unit);
	}
}
