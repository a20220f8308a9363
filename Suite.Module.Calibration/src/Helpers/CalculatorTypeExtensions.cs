/*
 * Maps a sensor type to a calculator type: H2S and Sulf share one calculator, and any type not
 * listed falls back to O2.
 */
using Suite.Device.Enums;

namespace Suite.Module.Calibration.Helpers
{
	public static class CalculatorTypeExtensions
	{
		public static CalculatorType ToCalculatorType(this SensorType sensorType)
		{
			switch (sensorType)
			{
				case SensorType.H2:
					return CalculatorType.H2;
				case SensorType.H2S:
				case SensorType.Sulf:
					return CalculatorType.H2S;
				case SensorType.N2O:
					return CalculatorType.N2O;
				case SensorType.O2:
					return CalculatorType.O2;
				default:
					return CalculatorType.O2;
			}
		}
	}
}
