/*
 * Lists the gas calculators a concentration calculation can be chosen by.
 */
namespace Suite.Module.Calibration.Helpers
{
	public enum CalculatorType
	{
		H2,
		H2S,
		N2O,
		O2,
	}
}
