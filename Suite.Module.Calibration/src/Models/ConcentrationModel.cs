/*
 * Computes an equilibrium gas concentration for a calibration. ReCalculate derives the calibration
 * gas's partial pressure from pressure, relative humidity and the gas amount in parts per million.
 * It passes that to a temperature compensation helper chosen by calculator type and stores the
 * result rounded to three decimals. The unit given to the helper is the one set through
 * SetUnit(SensorUnit).
 */
using Suite.Device.Enums;
using Suite.Foundation;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Calibration.Helpers;
using Suite.Module.Calibration.Services;
using Suite.Tools.TemperatureCompensationHelper;
using System;
using System.Globalization;


namespace Suite.Module.Calibration.Models
{
    public class ConcentrationModel : IConcentrationModel
    {
        private readonly ICalibrationService _service;
        private readonly IAppInfrastructure _appInfrastructure;

        //constants used in calculation
        private const double T0 = 273.15;
        private const double R = 0.082057;

        private string unitString;

        public SensorUnit Unit { get; private set; }
        public double Concentration { get; private set; }
        public string ConcentrationStr { get; private set; }

        public ConcentrationModel(ICalibrationService service, IAppInfrastructure appInfrastructure)
        {
            this._service = service;
            this._appInfrastructure = appInfrastructure;
        }

        /// <summary>
        /// ReCalculate uses neither injected dependency, so an instance built this way can still
        /// compute concentrations.
        /// </summary>
        public ConcentrationModel()
        {

        }

        public void SetUnit(SensorUnit unit)
        {
            this.Unit = unit;
        }

        public void SetUnit(string unit)
        {
            this.unitString = unit;
        }

        /// <summary>
        /// Re-calculates concentrations
        /// </summary>
        public void ReCalculate(double temperature, double salinity, double pressure, double calGasConcentration, CalculatorType calculatorType, double relativeHumidity)
        {
            //initialize calculator helper
            var calc = new TemperatureCompensationHelper();

            // Dry pressure times the gas fraction. At 25 degrees the vapour term is about 31.8, so
            // pressure 1013, humidity 100 and a gas value of 200000 give (1013 - 31.8) × 0.2 ≈
            // 196.2, in the pressure's own unit.
            double pco2 = (pressure - ((relativeHumidity / 100) * WaterVapourPressure(temperature))) * calGasConcentration / 1000000;  //current partial pressure of calibration gas

            double calculatedConcentration = 0;

            // A temperature above 40, or a salinity outside 0 to 40, gives a concentration of 0
            // without calling any calculator; there is no lower temperature limit.
            if (temperature > 40 || salinity < 0 ||salinity > 40)
            {
                Concentration = 0;
                return;
            }
            //calculate concentration
            switch (calculatorType)
            {
                case CalculatorType.O2:
                    // Only the O2 calculator also receives the total pressure. A calculator type
                    // with no case here leaves the result at 0.
                    calc.ReCalculateO2(temperature, salinity, pco2, pressure, Unit, out calculatedConcentration, relativeHumidity);
                    break;
                case CalculatorType.N2O:
                    calc.ReCalculateN2O(temperature, salinity, pco2, Unit, out calculatedConcentration, relativeHumidity);
                    break;
                case CalculatorType.H2:
                    calc.ReCalculateH2(temperature, salinity, pco2, Unit, out calculatedConcentration, relativeHumidity);
                    break;
                case CalculatorType.H2S:
                    calc.ReCalculateH2S(temperature, salinity, pco2, Unit, out calculatedConcentration, relativeHumidity);
                    break;
            }

            // Math.Round rounds midpoints to even; for example, 12.34567 becomes 12.346. The
            // string always uses a dot as decimal separator, whatever the current culture.
            Concentration = Math.Round(calculatedConcentration, 3);
            ConcentrationStr = Math.Round(calculatedConcentration, 3).ToString(CultureInfo.InvariantCulture);
        }

        private static double WaterVapourPressure(double temp)
        {
            // Exponential fit on the Kelvin temperature. For 25 degrees, 298.15 gives 52.57 -
            // 22.44 - 26.67 ≈ 3.46, and e raised to that is about 31.8.
            return Math.Exp(52.57 - (6690.9 / (temp + T0)) - 4.681 * Math.Log(temp + T0));
        }
    }
}
