using System;
using TelvaLio.OptodeSupport;
using Xunit;

namespace TelvaLio.Services.Tests
{
    public class OptodeTests
    {
        private static readonly Parameters Sensor = new Parameters { f = 0.817, m20 = 0.106, mt = -0.000301, tt = -0.0007, kt = 0.00953 };
        private const double Dphi0 = 55.0, T0 = 15.0, T100 = 25.0, K100 = 0.02;

        /// <summary>
        /// The phase (°) of a sensor whose quenching constant is 0.02 per mbar at 25 °C, by the two-site model.
        /// </summary>
        private static double Phase(double oxygenMbar, double temperature)
        {
            double tan0 = Math.Tan(Dphi0 * Math.PI / 180) * (1 + Sensor.tt * (temperature - T0));
            double k = K100 * (1 + Sensor.kt * (temperature - T100));
            double m = Sensor.m20 + Sensor.mt * (temperature - 20);
            return Math.Atan(tan0 * (Sensor.f / (1 + k * oxygenMbar) + (1 - Sensor.f) / (1 + m * k * oxygenMbar))) * 180 / Math.PI;
        }

        [Fact]
        public void APhaseFromAKnownOxygenMapsBackToIt()
        {
            var compensator = new TemperatureCompensator();
            compensator.SetParameters(Sensor);
            // Calibrated in dry air at 1000 mbar (209.46 mbar oxygen) and at 0 %, at other temperatures.
            compensator.SetCalibration(new Calibration
            {
                dphi0_ = Dphi0, T0_ = T0, dphi100_ = Phase(209.46, T100), T100_ = T100, totalPressure_ = 1000, relHumidity_ = 0
            });

            double phase = Phase(80.0, 30.0);

            Assert.Equal(80.0, compensator.CalcOxygenPressureMbar(30.0, phase), 9);
            Assert.Equal(8.0, compensator.CalcOxygenPercentage(30.0, phase, 1000), 9);
        }

        [Fact]
        public void AirSaturatedWaterHoldsTheTabulatedOxygen()
        {
            var compensator = new TemperatureCompensator();
            compensator.SetParameters(Sensor);
            compensator.SetCalibration(new Calibration { dphi0_ = 53, T0_ = 20, dphi100_ = 21, T100_ = 20, totalPressure_ = 1013, relHumidity_ = 100 });
            double phase = 30.0;

            double airSaturation = compensator.CalcOxygenPercentAirSaturation(20, phase, 1013.25) / 100;
            // At 20 °C and 1013.25 mbar: 207.35 mbar oxygen over water-saturated air, 284.4 µmol/kg in
            // fresh water and 225.3 µmol/kg at salinity 35 (Benson and Krause).
            Assert.Equal(207.35, compensator.CalcOxygenPressureMbar(20, phase) / airSaturation, 0.05);
            Assert.Equal(284.4, compensator.CalcOxygenPressureUMolar(20, phase, 0, 1013.25) / airSaturation, 0.1);
            Assert.Equal(225.3, compensator.CalcOxygenPressureUMolar(20, phase, 35, 1013.25) / airSaturation, 0.1);
        }
    }
}
