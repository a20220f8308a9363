/*
 * Simulates a nitrate electrode whose potential is E0 + S·log10 of the molar concentration, and
 * feeds the BriteZa nitrate calibration model with four standards for each of its three
 * calibration types. The shared Calibrate helper clears the model's points, sets the sensor's
 * calibration type, then pairs each simulated potential with its standard. The test checks that
 * the lab, field and interference fits give back the constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Module.Calibration.Models;
using Xunit;

namespace Suite.Module.Calibration.Tests
{
    public class NitrateCalibrationTests : CalibrationExperiment
    {
        /// <summary>
        /// E0 and S are the intercept and negative slope used to make the potentials, and Cbg is
        /// the background added to each standard before conversion. With S below zero the potential
        /// falls as nitrate rises.
        /// </summary>
        private const double E0 = 250, S = -55, Cbg = 0.05;
        private static readonly double[] Nitrate = { 0.1, 0.5, 2, 10 };

        /// <summary>
        /// The sensor's potential follows E0 + S log10 of the nitrate, its background and the
        /// interfering nitrite and chloride, in mol/L; each of the three models is fitted to the
        /// points of its own kind of standard.
        /// </summary>
        [Fact]
        public void TheLabFieldAndInterferenceFitsRecoverTheSensorsResponse()
        {
            var device = new BriteZaMmm { SerialNumber = Guid.NewGuid().ToString("N"), DisplayName = "fx-6" };
            var sensor = new SwBriteZaMmmSensor(BriteZaCommonSettingSensorType.NO3, 1) { DeviceSerial = device.SerialNumber, SensorSerial = "3001", Name = "NO3", SampleFrequency = 1 };
            sensor.SetCalibrationType(SensorType.NO3);
            sensor.setSensorType(SensorType.NO3);
            device.Sensors = new List<ISensor> { sensor };
            AddDevice(device, sensor);
            var model = Model<SensorBriteZaNitrateCalibrationModel>(sensor);

            // For 0.1 mg/L, 0.1 / 14006.7 ≈ 7.14e-6 mol/L, whose log10 is about -5.146, so the
            // simulated potential is 250 - 55 · (-5.146) ≈ 533.
            Calibrate(model, sensor, NitrateCalibrationType.LabCalibration, c => c / 14006.7);
            Assert.Equal(new[] { E0, S }, new[] { Math.Round(model.FitResultLab.Intercept, 3), Math.Round(model.FitResultLab.Slope, 3) });

            Calibrate(model, sensor, NitrateCalibrationType.FieldCalibration, c => (c + Cbg) / 14006.0);
            Assert.Equal(new[] { E0, S, Cbg }, new[] { Math.Round(model.FitResult.E0, 3), Math.Round(model.FitResult.S, 3), Math.Round(model.FitResult.Cbg, 3) });

            // 1 mg/L nitrite at a selectivity of 0.1 and 100 mg/L chloride at 0.001.
            model.InterferenceKij = 0.1;
            model.InterferenceCx = 1;
            model.InterferenceKij2 = 0.001;
            model.InterferenceCx2 = 100;
            var interference = 0.1 * 1 / 46005.5 + 0.001 * 100 / 35450.0;
            Calibrate(model, sensor, NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation, c => (c + Cbg) / 14006.7 + interference);
            // E0 and S of the interference fit are rounded to two decimals here, not three.
            Assert.Equal(new[] { E0, S, Cbg }, new[] { Math.Round(model.FitResultModel3.E0, 2), Math.Round(model.FitResultModel3.S, 2), Math.Round(model.FitResultModel3.Cbg, 3) });
            // The model's selected calibration records the type of the last calibration made.
            Assert.Equal((int)NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation, model.SelectedBriteZaCalibration.Calibration_type);
        }

        private static void Calibrate(SensorBriteZaNitrateCalibrationModel model, SwBriteZaMmmSensor sensor, NitrateCalibrationType type, Func<double, double> molar)
        {
            // Clearing first means each fit sees only the four points of its own kind of standard.
            model.ClearPoints();
            sensor.NewLogCalibrationType = type;
            foreach (var nitrate in Nitrate)
            {
                // For each standard, the potential is given to the sensor before AddPoint records
                // the point at that nitrate value.
                Signal(sensor, E0 + S * Math.Log10(molar(nitrate)));
                model.AddPoint(nitrate);
            }
        }
    }
}
