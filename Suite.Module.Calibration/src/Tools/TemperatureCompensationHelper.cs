using System;
using Suite.Device.Enums;

namespace Suite.Tools.TemperatureCompensationHelper
{
    /// <summary>
    /// The concentration of a gas dissolved in water at equilibrium with its partial pressure, from
    /// the gas's solubility at the temperature (°C) and salinity (PSU). The partial pressure, in
    /// mbar, already holds the gas fraction and the humidity of the calibration gas. A pressure unit
    /// gives the partial pressure itself.
    /// </summary>
    public class TemperatureCompensationHelper
    {
        private const double T0 = 273.15;
        private const double MbarPerAtm = 1013.25;
        private const double MmHgPerMbar = 0.750062;
        /// <summary>
        /// Micromoles of an ideal gas in one millilitre at 0 °C and 1 atm.
        /// </summary>
        private const double MicromolPerMl = 44.6596;

        /// <summary>
        /// Oxygen: the Benson and Krause solubility in the fit of Garcia and Gordon (1992), which
        /// is for water-saturated air of 20.946 % O2 at 1 atm, scaled to the partial pressure. The
        /// total pressure is already in the partial pressure.
        /// </summary>
        public void ReCalculateO2(double temperature, double salinity, double partialPressure, double pressure, SensorUnit unit, out double concentration, double relativeHumidity)
        {
            var ts = Math.Log((298.15 - temperature) / (T0 + temperature));
            var lnC = 2.00907 + 3.22014 * ts + 4.05010 * ts * ts + 4.94457 * Math.Pow(ts, 3) - 0.256847 * Math.Pow(ts, 4) + 3.88767 * Math.Pow(ts, 5)
                      + salinity * (-6.24523e-3 - 7.37614e-3 * ts - 1.03410e-2 * ts * ts - 8.17083e-3 * Math.Pow(ts, 3))
                      - 4.88682e-7 * salinity * salinity;
            var airSaturation = Math.Exp(lnC) * MicromolPerMl;
            var airPartialPressure = (MbarPerAtm - WaterVapourPressure(temperature)) * 0.20946;
            concentration = Convert(airSaturation * partialPressure / airPartialPressure, partialPressure, 31.998, unit);
        }

        /// <summary>
        /// Nitrous oxide: the solubility K0 in mol/(L·atm) of Weiss and Price (1980).
        /// </summary>
        public void ReCalculateN2O(double temperature, double salinity, double partialPressure, SensorUnit unit, out double concentration, double relativeHumidity)
        {
            var k0 = Math.Exp(WeissFit(temperature, salinity, -62.7062, 97.3066, 24.1406, -0.058420, 0.033193, -0.0051313));
            concentration = Convert(k0 * 1e6 * partialPressure / MbarPerAtm, partialPressure, 44.013, unit);
        }

        /// <summary>
        /// Hydrogen: the Bunsen coefficient of Crozier and Yamamoto (1974), in millilitres of gas
        /// at 0 °C and 1 atm per millilitre of water and atmosphere.
        /// </summary>
        public void ReCalculateH2(double temperature, double salinity, double partialPressure, SensorUnit unit, out double concentration, double relativeHumidity)
        {
            var bunsen = Math.Exp(WeissFit(temperature, salinity, -47.8948, 65.0368, 20.1709, -0.082225, 0.049564, -0.0078689));
            concentration = Convert(bunsen * 1000 * MicromolPerMl * partialPressure / MbarPerAtm, partialPressure, 2.016, unit);
        }

        /// <summary>
        /// Hydrogen sulfide: Henry's constant 0.1 mol/(kg·bar) at 25 °C with a temperature
        /// dependence of 2100 K, lowered by salt with a Setschenow constant of 0.035 L/mol per mole
        /// of sodium chloride equivalent.
        /// </summary>
        public void ReCalculateH2S(double temperature, double salinity, double partialPressure, SensorUnit unit, out double concentration, double relativeHumidity)
        {
            var kH = 0.1 * Math.Exp(2100 * (1 / (T0 + temperature) - 1 / 298.15)) * Math.Pow(10, -0.035 * salinity / 58.44);
            concentration = Convert(kH * 1e6 * partialPressure / 1000, partialPressure, 34.08, unit);
        }

        /// <summary>
        /// ln of a solubility in the form of Weiss (1970): A1 + A2 (100/T) + A3 ln(T/100) +
        /// S (B1 + B2 (T/100) + B3 (T/100)²), T in kelvin.
        /// </summary>
        private static double WeissFit(double temperature, double salinity, double a1, double a2, double a3, double b1, double b2, double b3)
        {
            var t = (T0 + temperature) / 100;
            return a1 + a2 / t + a3 * Math.Log(t) + salinity * (b1 + b2 * t + b3 * t * t);
        }

        /// <summary>
        /// The concentration in µmol/L in the unit asked for; a pressure unit gives the partial
        /// pressure (mbar) in that unit.
        /// </summary>
        private static double Convert(double micromolPerLitre, double partialPressure, double molarMass, SensorUnit unit)
        {
            switch (unit)
            {
                case SensorUnit.nmol:
                    return micromolPerLitre * 1000;
                case SensorUnit.mgl:
                    return micromolPerLitre * molarMass / 1000;
                case SensorUnit.ug_L:
                    return micromolPerLitre * molarMass;
                case SensorUnit.mmHg:
                case SensorUnit.Torr:
                    return partialPressure * MmHgPerMbar;
                case SensorUnit.Pa:
                    return partialPressure * 100;
                default:
                    return micromolPerLitre;
            }
        }

        /// <summary>
        /// Saturation water vapour pressure in mbar, as the concentration model takes it.
        /// </summary>
        private static double WaterVapourPressure(double temperature)
        {
            return Math.Exp(52.57 - 6690.9 / (temperature + T0) - 4.681 * Math.Log(temperature + T0));
        }
    }
}
