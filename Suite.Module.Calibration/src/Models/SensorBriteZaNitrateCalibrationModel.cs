/*
 * Manages a nitrate (NO3) sensor calibration for one channel: it collects concentration/millivolt
 * points, fits one of three models to them, draws each model's curve for the chart, and saves,
 * applies or re-applies the resulting calibration to logged data. The active model comes from the
 * sensor's NewLogCalibrationType when points are added or refitted. When a stored calibration is
 * shown, it comes from that calibration's Calibration_type instead. Each fit writes a cached fit
 * result (FitResultLab, FitResult, FitResultModel3) and then rebuilds one of the Model1/2/3
 * curves. CalibrationPoints is the shared working list that AddPoint, DeletePoint, the fit helpers
 * and the save paths all read. The interference coefficients are not stored here; they are read
 * from and written to the sensor object.
 */
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Calibration.Events;
using static Suite.Module.Calibration.Events.EventHandlers;
using Suite.Module.Calibration.Services;
using Suite.Module.Calibration.ViewModels;
using Suite.Utilities;
using Suite.Utilities.Progressdialog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Windows;
using Cyveto.Science;

namespace Suite.Module.Calibration.Models
{
    /// <summary>
    /// Nearly every member casts Sensor to SwBriteZaMmmSensor or BriteZaMmmSensor, so the model
    /// only works for sensors of those types. The three fit models share one point list, and each
    /// keeps its own cached fit result and curve collection.
    /// </summary>
    public class SensorBriteZaNitrateCalibrationModel : ASensorCalibrationModel
    {
        /// <summary>
        /// Set only in the constructor, and only for NO3 sensors, where it becomes
        /// typeof(NitrateCalibration). For any other sensor it stays null, so the constructor's
        /// type checks fail and no points are loaded.
        /// </summary>
        private Type calibrationType;
        private NitrateCalibrationType selectedNitrateCalibrationModel;

        private readonly ICalibrationService _service;
        private readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Temperature source used by RecalculateNonBinaryData. A non-null Sensor on this view
        /// model makes that method load the matching temperature series.
        /// </summary>
        private Suite.Module.Calibration.ViewModels.OptodeTemperatureViewModel _optodeSelectedTemperatureMode;

        /// <summary>
        /// The calibration currently shown and used for recalibration. AddPoint, DeletePoint,
        /// AddCalibrationBriteza, ApplyCalibration and LoadSelectedCalibrationPoints replace it,
        /// and ClearPoints sets it to null.
        /// </summary>
        public BriteZaCalibration SelectedBriteZaCalibration { get; set; }
        /// <summary>
        /// Working point list that every fit reads. It is created empty in the constructor and
        /// replaced wholesale by LoadCalibrationPoints and LoadSelectedCalibrationPoints.
        /// </summary>
        public List<NitrateCalibrationPoint> CalibrationPoints { get; private set; }

        public double Concentration { get; set; }

        /// <summary>
        /// Each event is raised after its curve property has been given a new collection, or after
        /// the curve was cleared in place. Listeners should re-read the property on the event
        /// rather than keep the old collection.
        /// </summary>
        public event EventHandler Model1CurveChanged;
        public event EventHandler Model2CurveChanged;
        public event EventHandler Model3CurveChanged;

        /// <summary>
        /// Receives a copy of every point each time a Model 2 or Model 3 fit runs in AddPoint,
        /// BuildFittingCurve or CalculateLatestModel2/3Calibration. It is only appended to, never
        /// cleared.
        /// </summary>
        public ObservableCollection<CalibrationPoint> DataPoints { get; } = new ObservableCollection<CalibrationPoint>();

        /// <summary>
        /// The Build*Curve methods swap in a whole new collection through this setter. Change
        /// notifications therefore come from Model2CurveChanged, not from the collection that was
        /// bound earlier.
        /// </summary>
        public ObservableCollection<CalibrationPoint> Model2Curve
        {
            get
            {
                return model2Curve;
            }
            set
            {
                model2Curve = value;
            }
        }
        public ObservableCollection<CalibrationPoint> Model1Curve
        {
            get
            {
                return model1Curve;
            }
            set
            {
                model1Curve = value;
            }
        }
        private ObservableCollection<CalibrationPoint> model2Curve = new ObservableCollection<CalibrationPoint>();
        private ObservableCollection<CalibrationPoint> model1Curve = new ObservableCollection<CalibrationPoint>();

        /// <summary>
        /// The current Model 1 fit result (Intercept, Slope, R2) for displaying in the calibration view.
        /// </summary>
        public NitrateCalibrationHelper.CalibrationFit FitResultLab { get; private set; }

        /// <summary>
        /// Model 2 (Field) fit result holding E0, S and Cbg. RecalculateNonBinaryData fits it
        /// lazily when it is still null.
        /// </summary>
        public NitrateCalibrationHelper.Model2FitResult FitResult { get; private set; }

        /// <summary>
        /// The current Model 3 fit result (E0, S, Cbg).
        /// </summary>
        public NitrateCalibrationHelper.Model3FitResult FitResultModel3 { get; private set; }

        public ObservableCollection<CalibrationPoint> Model3Curve
        {
            get
            {
                return model3Curve;
            }
            set
            {
                model3Curve = value;
            }
        }
        private ObservableCollection<CalibrationPoint> model3Curve = new ObservableCollection<CalibrationPoint>();

        /// <summary>
        /// Raised at the end of AddPoint for each accepted point, including the first two, which
        /// are stored before any fit can run. It is not raised when a fit rejects the point.
        /// </summary>
        public event NitratePointAddedEventHandler PointAdded;

        public event EventHandler CalibrationRetrieved;

        public event EventHandler ClearAllCalibrationPoints;

        /// <summary>
        /// The setter also mirrors the value into the sensor's LogCalibration. Sensor must be a
        /// SwBriteZaMmmSensor, because otherwise the as-cast yields null and the assignment throws
        /// a NullReferenceException.
        /// </summary>
        public NitrateCalibrationType SelectedNitrateCalibrationModel
        {
            get
            {
                return selectedNitrateCalibrationModel;
            }

            set
            {
                selectedNitrateCalibrationModel = value;
                (Sensor as SwBriteZaMmmSensor).LogCalibration = selectedNitrateCalibrationModel;
            }
        }

        /// <summary>
        /// The base constructor receives the same arguments, and Sensor, Device and ChannelNumber
        /// are then set again here. SelectedCalibration and Calibrations are read from the base
        /// class after that call.
        /// </summary>
        public SensorBriteZaNitrateCalibrationModel(ICalibrationService service, IAppInfrastructure appInfrastructure, ISensor sensor, IDevice device, int channelNumber) : base(service, appInfrastructure, sensor, device, channelNumber)
        {
            Log.Info("Creating Sensor (Nitrate) calibration.");
            _service = service;
            _appInfrastructure = appInfrastructure;
            Sensor = sensor;
            this.Device = device;
            ChannelNumber = channelNumber;
            var sensorMmm = sensor as SwBriteZaMmmSensor;
            // Only NO3 sensors get a calibration type. For them, the base class's selected
            // calibration is wrapped into a NitrateCalibration, using the NPointCalibration
            // constructor when its runtime type is exactly NPointCalibration and the
            // BriteZaCalibration one otherwise.
            if (sensorMmm.BriteZaCommonSensorType == BriteZaCommonSettingSensorType.NO3)
            {
                calibrationType = typeof(NitrateCalibration);
                if (SelectedCalibration != null)
                {

                    if (SelectedCalibration.GetType() == typeof(NPointCalibration))
                    {
                        SelectedBriteZaCalibration = new NitrateCalibration(SelectedCalibration as NPointCalibration);
                    }
                    else
                    {
                        SelectedBriteZaCalibration = new NitrateCalibration(SelectedCalibration as BriteZaCalibration);
                    }
                }
            }

            // Starts empty so AddPoint and the fit helpers have a list even when no stored
            // calibration supplies points.
            CalibrationPoints = new List<NitrateCalibrationPoint>();

            if (Calibrations != null)
            {
                // Check if there is a calibration linked to this sensor.
                var selectedCalibration = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor);

                // When a calibration is linked to the sensor, it is assigned only if
                // calibrationType is typeof(BriteZaCalibration). Without a link, the last entry of
                // Calibrations becomes the selection.
                if (selectedCalibration != null)
                {
                    // Calibration linked found, load it.
                    if (calibrationType == typeof(BriteZaCalibration))
                    {
                        SelectedBriteZaCalibration = selectedCalibration as NitrateCalibration;
                    }
                }
                else
                {
                    // There is no calibration linked to device, so just use the lastone.
                    SelectedBriteZaCalibration = Calibrations[Calibrations.Count - 1] as BriteZaCalibration; ;
                }

                // Copies the stored points of the selected calibration into CalibrationPoints, so
                // the view opens with the saved points.
                if (calibrationType == typeof(NitrateCalibration))
                {
                    // On opening the calibration view, the points need to be loaded 
                    LoadCalibrationPoints(SelectedBriteZaCalibration);
                }
            }
        }

        /// <summary>
        /// This and the four properties below read and write the interference values straight on
        /// the sensor (K1, C1, K2, C2, CBG). Their state therefore lives on the sensor and is
        /// shared with anything else holding the same sensor object.
        /// </summary>
        public double InterferenceKij
        {
            get
            {
                return (Sensor as SwBriteZaMmmSensor).InterferenceK1;
            }
            set
            {
                (Sensor as SwBriteZaMmmSensor).InterferenceK1 = value;
            }
        }

        public double InterferenceCx
        {
            get
            {
                return (Sensor as SwBriteZaMmmSensor).InterferenceC1;
            }
            set
            {
                (Sensor as SwBriteZaMmmSensor).InterferenceC1 = value;
            }
        }

        public double InterferenceKij2
        {
            get
            {
                return (Sensor as SwBriteZaMmmSensor).InterferenceK2;
            }
            set
            {
                (Sensor as SwBriteZaMmmSensor).InterferenceK2 = value;
            }
        }

        public double InterferenceCx2
        {
            get
            {
                return (Sensor as SwBriteZaMmmSensor).InterferenceC2;
            }
            set
            {
                (Sensor as SwBriteZaMmmSensor).InterferenceC2 = value;
            }
        }

        public double InterferenceCbg
        {
            get
            {
                return (Sensor as SwBriteZaMmmSensor).InterferenceCBG;
            }
            set
            {
                (Sensor as SwBriteZaMmmSensor).InterferenceCBG = value;
            }
        }

        /// <summary>
        /// Reads the units of the current sensor.
        /// </summary>
        private void EvaluateExperimentUnits()
        {
            // Asks SensorsHelper for the current sensor's units; AddPoint calls this before
            // recording each point.
            var sensor = Sensor;
            SensorsHelper.GetSensorUnits(sensor);
        }


        /// <summary>
        /// Draws the Lab curve over the default 0.1–500 mg-N/L range, because no points are passed.
        /// </summary>
        private void BuildModel1Curve(NitrateCalibrationHelper.CalibrationFit fitResult)
        {
            BuildModel1Curve(fitResult, null);
        }

        /// <summary>
        /// Build the Model 1 (Lab) calibration curve over the range spanned by the supplied calibration points.
        /// Mirrors <see cref="BuildModel2Curve(NitrateCalibrationHelper.Model2FitResult, System.Collections.Generic.IEnumerable{CalibrationPoint})"/>.
        /// </summary>
        /// <param name="fitResult">Fit result (Intercept/Slope) used to evaluate the regression.</param>
        /// <param name="calibrationPoints">The calibration points the fit was (or will be) drawn over. If null or fewer than two are valid, the default range 0.1–500 mg-N/L is used.</param>
        private void BuildModel1Curve(NitrateCalibrationHelper.CalibrationFit fitResult, IEnumerable<CalibrationPoint> calibrationPoints)
        {
            try
            {
                if (fitResult == null) {
                    return;
                }
                // Keeps only points with finite concentration and signal and a concentration above
                // zero. Fewer than two such points fall back to the default range below.
                var pointsList = (calibrationPoints ?? Enumerable.Empty<CalibrationPoint>()).Where(p => p != null).Where(p => !double.IsNaN(p.Concentration) && !double.IsInfinity(p.Concentration) && !double.IsNaN(p.Signal) && !double.IsInfinity(p.Signal) && p.Concentration > 0).ToList();
                double minConcentration;
                double maxConcentration;
                if (pointsList.Count >= 2)
                {
                    minConcentration = pointsList.Min(p => p.Concentration);
                    maxConcentration = pointsList.Max(p => p.Concentration);
                }
                else
                {
                    Log.Debug("BuildModel1Curve: Ingen kalibreringspunkter — bruger standardområde (0.1–500 mg-N/L).");
                    minConcentration = 0.1;
                    maxConcentration = 500;
                }
                // Guard against degenerate concentration range: log(0) and zero/negative molar concentrations
                // produce NaN/Infinity points which break the chart (ValueAxis max NaN).
                if (minConcentration <= 0 || maxConcentration <= 0)
                {
                    Log.Error($"BuildModel1Curve: start/end concentration invalid. start={minConcentration}, end={maxConcentration}");
                    return;
                }
                // Convert mg-N/L → mol/L.
                const double gramNPerMole = 14006.7; // mg N per mol
                // Divides by 14006.7 mg N per mol. For example, 1 mg-N/L becomes about 7.14e-5
                // mol/L and 100 mg-N/L becomes about 7.14e-3 mol/L.
                double startConcentration = minConcentration / gramNPerMole;
                double endConcentration = maxConcentration / gramNPerMole;
                if (startConcentration <= 0 || endConcentration <= 0)
                {
                    Log.Error($"BuildModel1Curve: start/end mol invalid. startMol={startConcentration:E3}, endMol={endConcentration:E3}");
                    return;
                }
                // Min and max are equal when every valid point has the same concentration. The end
                // is then moved one decade up, so points at 5 mg-N/L give a curve from 5 to 50
                // mg-N/L, and the log spacing below does not collapse to a single value.
                if (Math.Abs(endConcentration - startConcentration) < 1e-30)
                {
                    endConcentration = startConcentration * 10; // widen the range by one decade
                }
                double intercept = fitResult.Intercept;
                double slope = fitResult.Slope;
                // A near-zero slope only logs an error; the curve is still built as a flat line.
                if (Math.Abs(slope) < 1e-12)
                {
                    Log.Error($"BuildModel1Curve: Slope is ~0 (S={slope}). Curve will look flat.");
                }
                // Samples 200 concentrations evenly spaced in log10 of mol/L. With points spanning
                // 1–100 mg-N/L, step 100 has frac = 100/199 ≈ 0.5025, which gives log10 ≈ -3.141,
                // about 7.22e-4 mol/L or 10.1 mg-N/L.
                int steps = 200;
                double log10Start = Math.Log10(startConcentration);
                double log10End = Math.Log10(endConcentration);
                var modelCurve = new ObservableCollection<CalibrationPoint>();
                for (int i = 0; i < steps; i++)
                {
                    double conc;
                    // The first and last samples use the exact endpoints rather than Math.Pow(10,
                    // Math.Log10(x)), so floating-point round trips cannot push the curve past the
                    // points' own range.
                    if (i == 0)
                    {
                        conc = startConcentration;   // pin min endpoint
                    }
                    else if (i == steps - 1)
                    {
                        conc = endConcentration;      // pin max endpoint
                    }
                    else
                    {
                        double frac = (double)i / (steps - 1);
                        conc = Math.Pow(10, log10Start + frac * (log10End - log10Start));
                    }
                    // The Lab model is a straight line in log10 of the molar concentration.
                    // Concentrations are converted back to mg-N/L for the chart, and any
                    // non-finite sample is dropped rather than added.
                    double signal = intercept + slope * Math.Log10(conc);
                    double concMgNPerL = conc * gramNPerMole;
                    if (!double.IsNaN(signal) && !double.IsInfinity(signal) && !double.IsNaN(concMgNPerL) && !double.IsInfinity(concMgNPerL) && concMgNPerL > 0)
                    {
                        modelCurve.Add(new CalibrationPoint {
                            Concentration = concMgNPerL,
                            Signal = signal
                        });
                    }
                }
                // Replaced only after the whole curve is built, so a failure part-way through
                // leaves the previous curve in place.
                Model1Curve = modelCurve;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Class-level log4net logger named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Draws the Field curve over the default 0.1–500 mg-N/L range, because no points are
        /// passed.
        /// </summary>
        private void BuildModel2Curve(NitrateCalibrationHelper.Model2FitResult fitResult)
        {
            BuildModel2Curve(fitResult, null);
        }

        /// <summary>
        /// Build the Model-2 (Field) calibration curve over the range spanned by the supplied calibration points.
        /// </summary>
        /// <param name="fitResult">Fit result (E0/S/Cbg) of the Model 2 fit.</param>
        /// <param name="calibrationPoints">The calibration points the fit was (or will be) drawn over. If null or fewer than two are valid, the default range 0.1–500 mg-N/L is used.</param>
        private void BuildModel2Curve(NitrateCalibrationHelper.Model2FitResult fitResult, IEnumerable<CalibrationPoint> calibrationPoints)
        {
            // 14006.7 is the mg of nitrogen per mol used by all three curve builders.
            double MgNToMol(double mgN_L) { return mgN_L / 14006.7; }
            double MolToMgN(double mol_L) { return mol_L * 14006.7; }

            try {
                if (fitResult == null) {
                    return;
                }

                // Determine the concentration range from the supplied points; if fewer than two are valid,
                // use a default range (0.1–500 mg-N/L) so the model still renders as a reference curve.
                var pointsList = (calibrationPoints ?? Enumerable.Empty<CalibrationPoint>()).Where(p => p != null).Select(p => p.Concentration).Where(cp => !double.IsNaN(cp) && !double.IsInfinity(cp) && cp > 0).ToList();
                double minConc;
                double maxConc;
                // Only the concentration of each point matters here; signals are not filtered as
                // they are in the Model 1 builder.
                if (pointsList.Count >= 2)
                {
                    minConc = pointsList.Min();
                    maxConc = pointsList.Max();
                }
                else
                {
                    Log.Debug("BuildModel2Curve: Ingen kalibreringspunkter — bruger standardområde (0.1–500 mg-N/L).");
                    minConc = 0.1;
                    maxConc = 500;
                }
                // Equal concentrations are widened one decade in each direction. For example, 5
                // and 5 mg-N/L become 0.5 and 50, and the lower bound never goes below 1e-6
                // mg-N/L.
                if (maxConc <= minConc)
                {
                    // Degenerate range — widen it
                    minConc = Math.Max(minConc / 10.0, 1e-6);
                    maxConc *= 10.0;
                }

                // Despite the name, startMgN and endMgN hold mol/L. The end is forced to at least
                // ten times the start, so log10End is always above log10Start.
                double startMgN = Math.Max(MgNToMol(minConc), 1e-15);
                double endMgN = Math.Max(MgNToMol(maxConc), startMgN * 10);
                double e0 = fitResult.E0;
                double s = fitResult.S;
                // The fitted Cbg is in mg-N/L and is converted to mol/L before it is added to each
                // sample. A non-finite or non-positive Cbg becomes 1e-15, which keeps log10
                // defined.
                double cbg = MgNToMol(fitResult.Cbg);
                if (double.IsNaN(cbg) || double.IsInfinity(cbg) || cbg <= 0) cbg = 1e-15;

                int steps = 200;
                double log10Start = Math.Log10(startMgN);
                double log10End = Math.Log10(endMgN);
                var modelCurve = new ObservableCollection<CalibrationPoint>();
                for (int i = 0; i < steps; i++)
                {
                    double frac = (double)i / (steps - 1);
                    // Unlike Model 1, the endpoints are not pinned, so the first and last samples
                    // come from Math.Pow round trips.
                    double cp = Math.Pow(10, log10Start + frac * (log10End - log10Start));
                    // Model 2 curve: add Cbg (in mol/L), then apply Nernst equation:
                    // E = E0 + S × log10(Cp + Cbg)
                    double molPlusCbg = cp + cbg; // Cbg now in mol/L
                    // Model 2 example: with E0 = 200, S = -55 and Cbg = 0.1 mg-N/L (7.14e-6
                    // mol/L), the sample at 1 mg-N/L (7.14e-5 mol/L) gives log10(7.85e-5) ≈
                    // -4.105. The signal is then 200 + (-55)(-4.105) ≈ 425.8 mV.
                    if (molPlusCbg <= 0) molPlusCbg = 1e-15; // Safety check
                    double signal = e0 + s * Math.Log10(molPlusCbg);
                    double cpMgNPerL = MolToMgN(cp);
                    if (!double.IsNaN(signal) && !double.IsInfinity(signal))
                    {
                        modelCurve.Add(new CalibrationPoint { Concentration = cpMgNPerL, Signal = signal });
                    }
                }
                // Replaced only after the loop completes; any exception above is logged and leaves
                // the previous curve unchanged.
                Model2Curve = modelCurve;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Refreshes the Model 3 curve and associated events using the current interference coefficients. Should be called when Kij or Cx change.
        /// </summary>
        public void RefreshModel3CurveForInterference()
        {
            // Only refreshes when the selected calibration is the field-with-compensation type and
            // at least three points exist; otherwise the call does nothing.
            if (SelectedBriteZaCalibration == null || SelectedBriteZaCalibration.Calibration_type != (int)NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation || CalibrationPoints == null || CalibrationPoints.Count < 3)
            {
                return;
            }

            // Refits E0, S and Cbg from the current points using the interference values now on
            // the sensor, so a changed Kij or Cx shifts the fit as well as the curve.
            var fit = NitrateCalibrationHelper.FitCalibration_Model3(CalibrationPoints, InterferenceKij, InterferenceCx, InterferenceKij2, InterferenceCx2);
            if (fit == null)
                return;

            // Update the stored fit result so getters pick up the refreshed E0/S/Cbg
            FitResultModel3 = fit;
            // The curve is built with the same sensor-held interference values that produced the
            // fit, and the event fires only after Model3Curve has been replaced.
            BuildModel3Curve(fit, CalibrationPoints, InterferenceKij, InterferenceCx, InterferenceKij2, InterferenceCx2);
            Model3CurveChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Build the Model 3 (Field + Compensation) calibration curve using the default concentration range.
        /// </summary>
        /// <param name="fitResult">Fit result (E0/S/Cbg) of the Model 3 fit.</param>
        /// <param name="kij">Selectivity coefficient NO3/NO2.</param>
        /// <param name="cx_mgL">Nitrite concentration in mg/L.</param>
        /// <param name="kik">Selectivity coefficient NO3/Cl.</param>
        /// <param name="ck_mgL">Chloride concentration in mg/L.</param>
        private void BuildModel3Curve(NitrateCalibrationHelper.Model3FitResult fitResult, double kij = 0, double cx_mgL = 0, double kik = 0, double ck_mgL = 0)
        {
            // Forwards with null points, so the default 0.1–500 mg-N/L range is used.
            BuildModel3Curve(fitResult, null, kij, cx_mgL, kik, ck_mgL);
        }

        /// <summary>
        /// Build the Model-3 (Field + Compensation) calibration curve over the range spanned by the supplied calibration points.
        /// </summary>
        /// <param name="fitResult">Fit result (E0/S/Cbg) of the Model 3 fit.</param>
        /// <param name="calibrationPoints">The calibration points the fit was (or will be) drawn over. If null or fewer than two are valid, the default range 0.1–500 mg-N/L is used.</param>
        /// <param name="kij">Selectivity coefficient NO3/NO2.</param>
        /// <param name="cx_mgL">Nitrite concentration in mg/L.</param>
        /// <param name="kik">Selectivity coefficient NO3/Cl.</param>
        /// <param name="ck_mgL">Chloride concentration in mg/L.</param>
        private void BuildModel3Curve(NitrateCalibrationHelper.Model3FitResult fitResult, IEnumerable<CalibrationPoint> calibrationPoints, double kij = 0, double cx_mgL = 0, double kik = 0, double ck_mgL = 0)
        {
            double MgNToMol(double mgN_L) { return mgN_L / 14006.7; }
            double MolToMgN(double mol_L) { return mol_L * 14006.7; }
            // Mol = mg/L ÷ molar mass (mg/mol).
            double MgNO2ToMol(double mg_L) { return mg_L / 46005.5; }
            // Nitrite is converted with 46005.5 mg/mol and chloride with 35450 mg/mol. For
            // example, 4.6 mg/L nitrite is about 1.0e-4 mol/L and 35.45 mg/L chloride is 1.0e-3
            // mol/L.
            double MgClToMol(double mg_L) { return mg_L / 35450.0; }

            try {
                if (fitResult == null) {
                    return;
                }

                // Range selection matches the Model 2 builder, with an extra floor of 1e-6 mg-N/L
                // when the minimum is not positive.
                var pointsList = (calibrationPoints ?? Enumerable.Empty<CalibrationPoint>()).Where(p => p != null).Select(p => p.Concentration).Where(cp => !double.IsNaN(cp) && !double.IsInfinity(cp) && cp > 0).ToList();
                double minConc;
                double maxConc;
                if (pointsList.Count >= 2)
                {
                    minConc = pointsList.Min();
                    maxConc = pointsList.Max();
                }
                else
                {
                    Log.Debug("BuildModel3Curve: Ingen kalibreringspunkter — bruger standardområde (0.1–500 mg-N/L).");
                    minConc = 0.1;
                    maxConc = 500;
                }
                // Guard against degenerate concentration ranges: log(0) and NaN/Infinity are returned
                // for non-positive hi concentrations which breaks the ValueAxis (max/min becomes NaN).
                if (minConc <= 0)
                {
                    minConc = 1e-6;
                }
                // Equal minimum and maximum are widened one decade each way, the same as for Model
                // 2.
                if (maxConc <= minConc)
                {
                    minConc = Math.Max(minConc / 10.0, 1e-6);
                    maxConc *= 10.0;
                }

                double startMgN = Math.Max(MgNToMol(minConc), 1e-15);
                double endMgN = Math.Max(MgNToMol(maxConc), startMgN * 10);
                double e0 = fitResult.E0;
                double s = fitResult.S;
                // Cbg is converted from mg-N/L to mol/L and falls back to 1e-15 when it is not
                // finite or not positive.
                double cbg = MgNToMol(fitResult.Cbg);
                if (double.IsNaN(cbg) || double.IsInfinity(cbg) || cbg <= 0) cbg = 1e-15;

                // Pre-compute the fixed Cintf concentration in mol/L
                double cx_mol_L = MgNO2ToMol(cx_mgL);
                // Negative or non-finite interferent concentrations count as zero, so they
                // contribute nothing to Cintf.
                if (double.IsNaN(cx_mol_L) || double.IsInfinity(cx_mol_L) || cx_mol_L < 0) cx_mol_L = 0;
                double ck_mol_L = MgClToMol(ck_mgL);
                if (double.IsNaN(ck_mol_L) || double.IsInfinity(ck_mol_L) || ck_mol_L < 0) ck_mol_L = 0;
                // Cintf is a fixed offset added at every sample. For example, kij = 0.5 with 4.6
                // mg/L nitrite gives 5e-5 mol/L, and kik = 0.001 with 35.45 mg/L chloride gives
                // 1e-6 mol/L, for a Cintf of 5.1e-5 mol/L. A negative total, which is possible
                // with negative coefficients, is clamped to zero.
                double cintf = (kij * cx_mol_L) + (kik * ck_mol_L);
                if (cintf < 0) cintf = 0;

                int steps = 200;
                double log10Start = Math.Log10(startMgN);
                double log10End = Math.Log10(endMgN);
                // Ensures at least one decade between the log endpoints, so the interpolation
                // below never has a zero or inverted span.
                if (log10End <= log10Start)
                {
                    log10End = log10Start + 1.0;
                }
                var modelCurve = new ObservableCollection<CalibrationPoint>();
                for (int i = 0; i < steps; i++)
                {
                    double frac = (double)i / (steps - 1);
                    // Each sample is the primary nitrate concentration Cp in mol/L. Only Cp is
                    // converted back to mg-N/L for the x axis; Cbg and Cintf only raise the
                    // signal.
                    double cp = Math.Pow(10, log10Start + frac * (log10End - log10Start));
                    // Model 3 curve: add Cbg + Cintf (both in mol/L), then apply Nernst equation:
                    // E = E0 + S × log10(Cp + Cbg + Cintf)
                    double molPlusCbgCint = cp + cbg + cintf; // Cbg and Cintf now in mol/L
                    // A sum that is not positive or not finite is replaced by 1e-15, so Math.Log10
                    // returns a finite value and the sample can still be plotted.
                    if (molPlusCbgCint <= 0 || double.IsNaN(molPlusCbgCint) || double.IsInfinity(molPlusCbgCint)) {
                        molPlusCbgCint = 1e-15; // Safety check
                    }
                    double signal = e0 + s * Math.Log10(molPlusCbgCint);
                    double cpMgNPerL = MolToMgN(cp);
                    if (!double.IsNaN(signal) && !double.IsInfinity(signal))
                    {
                        modelCurve.Add(new CalibrationPoint { Concentration = cpMgNPerL, Signal = signal });
                    }
                }
                // The debug line records the background term and both interference terms
                // separately, so a curve can be traced back to its inputs.
                Model3Curve = modelCurve;
                Log.Debug($"[BuildModel3Curve] E0={e0:F2}, S={s:F2}, Cbg(mgN/L)={fitResult.Cbg:F3}, " +
                  $"Cbg(mol/L)={cbg:E3}, Cint(mol/L)={cintf:E3} " +
                  $"(kij*C_NO2={kij * cx_mol_L:E3} + kik*C_Cl={kik * ck_mol_L:E3})");
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Records a point at the given concentration with the sensor's last reading as its signal,
        /// and refits once three or more points exist. Each accepted point replaces
        /// SelectedBriteZaCalibration with a freshly built calibration.
        /// </summary>
        public void AddPoint(double concentration)
        {
            // A missing or wrong-type sensor, or no active experiment, aborts before the list is
            // touched, so no point is added.
            var sensor = Sensor as SwBriteZaMmmSensor;
            if (Sensor == null || sensor == null)
            {
                Log.Error("AddPoint aborted: NO3 sensor is unavailable (Sensor is null or not a SwBriteZaMmmSensor).");
                return;
            }
            if (_appInfrastructure == null || _appInfrastructure.ExperimentSettings == null)
            {
                Log.Error("AddPoint aborted: no active experiment (ExperimentSettings is null).");
                return;
            }
            long experimentID = _appInfrastructure.ExperimentSettings.ExperimentId;
            if (CalibrationPoints == null)
            {
                CalibrationPoints = new List<NitrateCalibrationPoint>();
            }
            // The signal is whatever the sensor last reported at the moment of the call, taken as
            // millivolts. The point's Time is stamped with SteadyClock.Now.
            double mV = Sensor.GetLastValue();
            EvaluateExperimentUnits();


            NitrateCalibrationPoint point = new NitrateCalibrationPoint {
                Concentration = concentration,
                Signal = mV,
                Time = SteadyClock.Now
            };

            // The point is added before fitting, so the fit includes it. Each branch below removes
            // it again if the fit fails, so a rejected point never stays in the list.
            CalibrationPoints.Add(point);
            // Recompute fit as soon as we have enough points for the selected model (one point at a time)
            if (CalibrationPoints.Count >= 3)
            {
                // The sensor's NewLogCalibrationType selects exactly one of the three branches
                // below; the other fit results remain null.
                NitrateCalibrationHelper.CalibrationFit fitModel1 = null;
                NitrateCalibrationHelper.Model2FitResult fitModel2 = null;
                NitrateCalibrationHelper.Model3FitResult fitModel3 = null;
                NitrateCalibration generatedNitrateCalibration = null;

                // Lab (Model 1)
                if (sensor.NewLogCalibrationType == NitrateCalibrationType.LabCalibration)
                {
                    fitModel1 = NitrateCalibrationHelper.FitCalibration_Model1(CalibrationPoints);
                    if (fitModel1 == null)
                    {
                        Log.Error("Lab (Model1) calibration fit failed — point rejected. All concentrations must be > 0 mg-N/L.");
                        // Returns right after removal, so neither PointAdded nor a curve update
                        // happens for a rejected point.
                        CalibrationPoints.Remove(point);
                        return;
                    }
                    FitResultLab = fitModel1;

                    // The Lab calibration keeps the fit's own R2, unlike the Field models, which
                    // record R2 = 1.
                    generatedNitrateCalibration = new NitrateCalibration(experimentID) {
                        TimeCreated = SteadyClock.Now,
                        Slope = fitModel1.Slope,
                        Intercept = fitModel1.Intercept,
                        R2 = fitModel1.R2,
                        Calibration_type = (int)NitrateCalibrationType.LabCalibration,
                        Unit = SensorUnit.NitrogenmgPrl  // we assume that the user selected mg-N/L
                    };

                    // Points are copied into plain CalibrationPoint objects, so the curve builder
                    // gets the actual calibration range without keeping references to the nitrate
                    // point list.
                    BuildModel1Curve(FitResultLab, CalibrationPoints.Select(p => new CalibrationPoint {
                        Concentration = p.Concentration,
                        Signal = p.Signal
                    }));
                    Model1CurveChanged?.Invoke(this, EventArgs.Empty);
                }

                // Field (Model 2)
                if (sensor.NewLogCalibrationType == NitrateCalibrationType.FieldCalibration)
                {
                    fitModel2 = NitrateCalibrationHelper.FitCalibration_Model2(CalibrationPoints);
                    if (fitModel2 == null)
                    {
                        Log.Error("Field (Model2) calibration fit failed — point rejected. Check that the entered concentrations are valid.");
                        CalibrationPoints.Remove(point);
                        return;
                    }

                    // Appends every current point, not just the new one, so DataPoints grows by
                    // the full list length on each fit.
                    for (int i = 0; i < CalibrationPoints.Count; i++)
                    {
                        DataPoints.Add(new NitrateCalibrationPoint() {
                            Concentration = CalibrationPoints[i].Concentration,
                            Signal = CalibrationPoints[i].Signal
                        });
                    }
                    FitResult = fitModel2;
                    // Writes the fitted background concentration back to the sensor's CBG value,
                    // so the sensor keeps the latest Field fit.
                    InterferenceCbg = FitResult.Cbg;

                    generatedNitrateCalibration = new NitrateCalibration(experimentID) {
                        TimeCreated = SteadyClock.Now,
                        Slope = fitModel2.S,
                        Intercept = fitModel2.E0,
                        R2 = 1,
                        Calibration_type = (int)NitrateCalibrationType.FieldCalibration,
                        Cbg = FitResult.Cbg,
                        Interference_Cbg = FitResult.Cbg,
                        Unit = SensorUnit.NitrogenmgPrl  // we assume that the user selected mg-N/L
                    };

                    // Pass the in-progress point list so the curve spans the actual calibration range.
                    BuildModel2Curve(FitResult, CalibrationPoints.Select(p => new CalibrationPoint {
                        Concentration = p.Concentration,
                        Signal = p.Signal
                    }));
                    Model2CurveChanged?.Invoke(this, EventArgs.Empty);


                    Log.Debug($"E0: {FitResult.E0:F2} mV");
                    Log.Debug($"S: {FitResult.S:F2} mV/dec");
                    Log.Debug($"Cbg: {FitResult.Cbg:F2} ");
                }

                // Field_Compensation (Model 3)
                if (sensor.NewLogCalibrationType == NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation)
                {
                    // The interference values are read once from the sensor into locals, so the
                    // logs, the stored calibration and the curve all use the same numbers.
                    double kij = InterferenceKij;
                    double cx_mgL = InterferenceCx;
                    double kik = InterferenceKij2;
                    double ck_mgL = InterferenceCx2;
                    Log.Debug($"[Model3] kij={kij}, Cx={cx_mgL}, kij2={kik}, Cx2={ck_mgL}");
                    Log.Debug($"[Model3] CalibrationPoints.Count={CalibrationPoints.Count}");
                    foreach (var p in CalibrationPoints)
                    {
                        Log.Debug($"[Model3]   Cp={p.Concentration:F4} mg-N/L, E={p.Signal:F2} mV");
                    }
                    // The fit reads the properties again rather than the locals; both come from
                    // the sensor within the same call.
                    fitModel3 = NitrateCalibrationHelper.FitCalibration_Model3(CalibrationPoints, InterferenceKij, InterferenceCx, InterferenceKij2, InterferenceCx2);
                    if (fitModel3 == null)
                    {
                        Log.Error("Field+compensation (Model3) calibration fit failed — point rejected. Check the concentrations and interference parameters.");
                        CalibrationPoints.Remove(point);
                        return;
                    }
                    for (int i = 0; i < CalibrationPoints.Count; i++)
                    {
                        DataPoints.Add(new NitrateCalibrationPoint() {
                            Concentration = CalibrationPoints[i].Concentration,
                            Signal = CalibrationPoints[i].Signal
                        });
                    }
                    // Store the fit result so getters/properties can access E0/S/Cbg via FitResultModel3
                    FitResultModel3 = fitModel3;

                    Log.Debug($"[Model3] E0={FitResultModel3.E0:F2}, S={FitResultModel3.S:F2}, Cbg={FitResultModel3.Cbg:F4}");
                    // Update the Cbg interference term value
                    InterferenceCbg = FitResultModel3.Cbg;
                    generatedNitrateCalibration = new NitrateCalibration(experimentID) {
                        TimeCreated = SteadyClock.Now,
                        Slope = FitResultModel3.S,
                        Intercept = FitResultModel3.E0,
                        R2 = 1,
                        Kij = kij,
                        Cx = cx_mgL,
                        Kij2 = kik,
                        Cx2 = ck_mgL,
                        Cbg = FitResultModel3.Cbg,
                        Calibration_type = (int)NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation,
                        Interference_Kij = kij,
                        Interference_Cj = cx_mgL,
                        Interference_Kij2 = kik,
                        Interference_Cj2 = ck_mgL,
                        Interference_Cbg = FitResultModel3.Cbg
                    };

                    // The curve uses the same coefficients that are stored on the generated
                    // calibration, so the displayed curve matches what would be saved.
                    BuildModel3Curve(FitResultModel3, CalibrationPoints.Select(p => new CalibrationPoint
                    {
                        Concentration = p.Concentration,
                        Signal = p.Signal
                    }), kij, cx_mgL, kik, ck_mgL);
                    Model3CurveChanged?.Invoke(this, EventArgs.Empty);
                }

                // Assign to SelectedBriteZaCalibration based on the selected model only
                SelectedBriteZaCalibration = generatedNitrateCalibration;
                // The generated calibration is given the sensor name as its comment only when no
                // comment has been set.
                if (string.IsNullOrEmpty(generatedNitrateCalibration.Comment))
                    generatedNitrateCalibration.Comment = Sensor.Name;
            }

            // Fires for the first two points too; SelectedBriteZaCalibration is then whatever it
            // was before the call.
            PointAdded?.Invoke(this, new NitratePointEventArgs() { Point = point, Calibration = SelectedBriteZaCalibration });
        }

        /// <summary>
        /// Rebuilds the fit result and model curve of the selected calibration type from the current calibration points. Does not modify calibration points.
        /// Used when the view is (re-)opened so the displayed model reflects the saved/loaded calibration points instead of staying empty.
        /// </summary>
        private void BuildFittingCurve()
        {
            // The stored calibration's Calibration_type (7, 8 or 9) picks the model here, not the
            // sensor's NewLogCalibrationType.
            if (SelectedBriteZaCalibration == null) { Log.Warn("BuildFittingCurve: SelectedBriteZaCalibration is null; skipping curve rebuild."); return; }
            // 9 = Field_Compensation, 8 = Field, 7 = Lab
            if (SelectedBriteZaCalibration.Calibration_type == (int)NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation)
            {
                // The stored calibration's interference values are used to draw the curve. The
                // refit with three or more points instead reads the sensor's current values.
                double kij = SelectedBriteZaCalibration.Interference_Kij;
                double cx_mgL = SelectedBriteZaCalibration.Interference_Cj;
                double kik = SelectedBriteZaCalibration.Interference_Kij2;
                double ck_mgL = SelectedBriteZaCalibration.Interference_Cj2;
                // Populate DataPoints from CalibrationPoints (used by Model3 path)
                for (int i = 0; i < CalibrationPoints.Count; i++)
                {
                    DataPoints.Add(new NitrateCalibrationPoint {
                        Concentration = CalibrationPoints[i].Concentration,
                        Signal = CalibrationPoints[i].Signal
                    });
                }
                // With three or more points the model is refitted. With fewer, the stored
                // coefficients are turned into a fit result, so a calibration saved with one or
                // two points still draws a curve.
                if (CalibrationPoints.Count >= 3)
                {
                    FitResultModel3 = NitrateCalibrationHelper.FitCalibration_Model3(CalibrationPoints, InterferenceKij, InterferenceCx, InterferenceKij2, InterferenceCx2);
                }
                else
                {
                    // Fall back to stored coefficients.
                    var ic3 = SelectedBriteZaCalibration;
                    // ic3 is the same object as SelectedBriteZaCalibration, so each fallback
                    // chooses between two reads of the same field.
                    double E0 = ic3 != null && Math.Abs(ic3.Intercept) > 1e-12 ? ic3.Intercept : SelectedBriteZaCalibration.Intercept;
                    double S = ic3 != null && Math.Abs(ic3.Slope) > 1e-12 ? ic3.Slope : SelectedBriteZaCalibration.Slope;
                    double Cbg = ic3 != null && Math.Abs(ic3.Interference_Cbg) > 1e-12 ? ic3.Interference_Cbg : SelectedBriteZaCalibration.Interference_Cbg;
                    // A slope of about zero means the stored calibration has no usable model, so
                    // the method stops without changing the curve.
                    if (Math.Abs(S) < 1e-12)
                    {
                        Log.Error("BuildFittingCurve (Model3): Slope/S er 0 — kalibreringen er ikke gyldig. Afbryder.");
                        return;
                    }
                    FitResultModel3 = NitrateCalibrationHelper.FitCalibration_Model3(E0, S, Cbg, kij, cx_mgL, kik, ck_mgL);
                }
                // A failed refit leaves FitResultModel3 null, and the curve and event are skipped.
                if (FitResultModel3 == null) return;
                BuildModel3Curve(FitResultModel3, CalibrationPoints.Select(p => new CalibrationPoint {
                    Concentration = p.Concentration,
                    Signal = p.Signal
                }), kij, cx_mgL, kik, ck_mgL);
                Model3CurveChanged?.Invoke(this, EventArgs.Empty);
            }
            if (SelectedBriteZaCalibration.Calibration_type == (int)NitrateCalibrationType.FieldCalibration)
            {
                // Populate DataPoints from CalibrationPoints (used by BuildModel2Curve helpers)
                for (int i = 0; i < CalibrationPoints.Count; i++)
                {
                    DataPoints.Add(new NitrateCalibrationPoint() {
                        Concentration = CalibrationPoints[i].Concentration,
                        Signal = CalibrationPoints[i].Signal
                    });
                }
                if (CalibrationPoints.Count >= 3)
                {
                    FitResult = NitrateCalibrationHelper.FitCalibration_Model2(CalibrationPoints);
                }
                else
                {
                    // Fall back to stored coefficients; use the generic calibration values when the nitrate-specific ones are 0.
                    var ic = SelectedBriteZaCalibration as NitrateCalibration;
                    // The fallback prefers the nitrate-specific E0, S and Cbg and uses the generic
                    // Intercept, Slope and Interference_Cbg when those are zero or the calibration
                    // is not a NitrateCalibration.
                    double E0 = ic != null && Math.Abs(ic.E0) > 1e-12 ? ic.E0 : SelectedBriteZaCalibration.Intercept;
                    double S = ic != null && Math.Abs(ic.S) > 1e-12 ? ic.S : SelectedBriteZaCalibration.Slope;
                    double Cbg = ic != null && Math.Abs(ic.Cbg) > 1e-12 ? ic.Cbg : SelectedBriteZaCalibration.Interference_Cbg;
                    if (Math.Abs(S) < 1e-12)
                    {
                        Log.Error("BuildFittingCurve (Model2): Slope/S er 0 — kalibreringen er ikke gyldig. Afbryder.");
                        return;
                    }
                    // Builds a Model 2 result from the stored coefficients instead of fitting
                    // points.
                    FitResult = NitrateCalibrationHelper.FitCalibration_Model2(E0, S, Cbg);
                }
                if (FitResult == null) return;
                BuildModel2Curve(FitResult, CalibrationPoints.Select(p => new CalibrationPoint {
                    Concentration = p.Concentration,
                    Signal = p.Signal
                }));
                Model2CurveChanged?.Invoke(this, EventArgs.Empty);
            }
            if (SelectedBriteZaCalibration.Calibration_type == (int)NitrateCalibrationType.LabCalibration)
            {
                // The Lab branch has no point-count check or fallback; it refits from whatever
                // points exist and passes the result to the curve builder, which returns early on
                // a null fit.
                var e = NitrateCalibrationHelper.FitCalibration_Model1(CalibrationPoints);
                FitResultLab = e;

                BuildModel1Curve(FitResultLab, CalibrationPoints.Select(p => new CalibrationPoint {
                    Concentration = p.Concentration,
                    Signal = p.Signal
                }));
                Model1CurveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes the first point whose signal and concentration both exactly equal those of
        /// pointToDelete, using double.Equals. A point whose values differ only slightly is not
        /// matched.
        /// </summary>
        public void DeletePoint(CalibrationPoint pointToDelete)
        {
            if (CalibrationPoints != null && pointToDelete != null)
            {
                foreach (var p in CalibrationPoints)
                {
                    if (p.Signal.Equals(pointToDelete.Signal))
                    {
                        if (p.Concentration.Equals(pointToDelete.Concentration))
                        {
                            // The break is needed because changing a List<T> during foreach makes
                            // the next MoveNext throw InvalidOperationException; it also limits
                            // removal to one duplicate.
                            CalibrationPoints.Remove(p);
                            break;
                        }
                    }
                }

                // With two or more points left, a fresh calibration is computed and its curve
                // rebuilt. BuildFittingCurve falls back to stored coefficients for Field models
                // when fewer than three points remain.
                if (CalibrationPoints.Count >= 2)
                {
                    SelectedBriteZaCalibration = CalculateLatestRate();
                    this.BuildFittingCurve();

                }
                else
                {
                    // Clear Model 1, Model 2 and Model 3 curves when not enough points remain
                    Model1Curve?.Clear();
                    // Below two points the curves are cleared in place, not replaced, and all
                    // three change events fire so every chart redraws empty.
                    Model2Curve?.Clear();
                    Model3Curve?.Clear();
                    Model1CurveChanged?.Invoke(this, EventArgs.Empty);
                    Model2CurveChanged?.Invoke(this, EventArgs.Empty);
                    Model3CurveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Drops the selection and all points. CalibrationIsDeselected tells callers that no
        /// calibration is selected now.
        /// </summary>
        public void ClearPoints()
        {
            SelectedBriteZaCalibration = null;
            CalibrationPoints.Clear();
            ClearAllCalibrationPoints?.Invoke(this, null);
            // Set to true here; no code shown here resets it to false.
            CalibrationIsDeselected = true;
        }


        /// <summary>
        /// Set to true by ClearPoints.
        /// </summary>
        public bool CalibrationIsDeselected { get; set; }

        /// <summary>
        /// Comment id of the last calibration saved by SaveNewCalibration. AddCalibrationBriteza
        /// stamps it on the calibration it registers, so SaveNewCalibration must run first.
        /// </summary>
        public long CurrentCommentId { get; set; }

        /// <summary>
        /// Returns the new calibration's Id, or 0 when the refit fails. The caller is expected to
        /// pass that Id to AddCalibration afterwards.
        /// </summary>
        public long SaveNewCalibration()
        {
            // The calibration is refitted from the current points instead of taking
            // SelectedBriteZaCalibration, so what gets saved always reflects the points now in the
            // list.
            BriteZaCalibration cal = CalculateLatestRate();
            if (cal == null)
            {
                Log.Warn("SaveNewCalibration: calibration fit failed (null) — nothing saved.");
                return 0L;
            }
            // Copies the refitted calibration into a new BriteZaCalibration and adds sensor state
            // (temperature, pressure, gain, polarisation, ANumber, salinity, serial number).
            // Relative humidity is fixed at 100.
            BriteZaCalibration calibrationStub = new BriteZaCalibration(cal.ExperimentId);
            calibrationStub.CommentId = cal.CommentId;
            calibrationStub.Id = cal.Id;
            calibrationStub.Intercept = cal.Intercept;
            calibrationStub.Points = (List<CalibrationPoint>)cal.Points;
            calibrationStub.R2 = cal.R2;
            calibrationStub.TimeCreated = cal.TimeCreated;
            calibrationStub.Slope = cal.Slope;
            calibrationStub.Unit = cal.Unit;
            calibrationStub.Calibration_type = cal.Calibration_type;
            calibrationStub.calibration_Temp = ((BriteZaMmmSensor)Sensor).CalibrationTemp;
            calibrationStub.calibration_pressure = ((BriteZaMmmSensor)Sensor).CalibrationPressure;
            calibrationStub.calibration_relative_humidity = 100;
            var sensor = (SwBriteZaMmmSensor)Sensor;
            decimal gain = sensor.PreAmp;
            decimal polarization = sensor.Polarisation;
            calibrationStub.ANumber = sensor.ANumber;
            calibrationStub.Salinity = (int)sensor.Salinity;
            calibrationStub.Gain = (int)gain;
            calibrationStub.Polarisation = (int)polarization;
            calibrationStub.SerialNumber = ((BriteZaMmmSensor)Sensor).SensorSerial == null ? "-1" : ((BriteZaMmmSensor)Sensor).SensorSerial.ToString();

            // Types 7 (Lab) and 8 (Field) store zero interference coefficients. Type 8 also keeps
            // the fitted background, and type 9 (Field_Compensation) takes all four coefficients
            // from the sensor's current values.
            if (calibrationStub.Calibration_type == 7/*NitrateCalibrationType.Lab*/)
            {
                calibrationStub.Interference_Kij = 0;
                calibrationStub.Interference_Cj = 0;
                calibrationStub.Interference_Kij2 = 0;
                calibrationStub.Interference_Cj2 = 0;
            }
            if (calibrationStub.Calibration_type == 8/*NitrateCalibrationType.Field*/)
            {
                calibrationStub.Interference_Kij = 0;
                calibrationStub.Interference_Cj = 0;
                calibrationStub.Interference_Kij2 = 0;
                calibrationStub.Interference_Cj2 = 0;
                calibrationStub.Interference_Cbg = cal.Interference_Cbg;
            }
            if (calibrationStub.Calibration_type == 9/*NitrateCalibrationType.Field_Compensation*/)
            {
                calibrationStub.Interference_Kij = InterferenceKij;
                calibrationStub.Interference_Cj = InterferenceCx;
                calibrationStub.Interference_Kij2 = InterferenceKij2;
                calibrationStub.Interference_Cj2 = InterferenceCx2;
                calibrationStub.Interference_Cbg = cal.Interference_Cbg;
            }
            calibrationStub.Interference_cbg = cal.Interference_cbg;

            if (calibrationStub != null)
            {
                // Saves to the common database once for each experiment device whose Id matches
                // this model's Device; with no match, only the experiment save below runs.
                foreach (AppDaqDevice d in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                {
                    if (d.Device.Id == Device.Id)
                    {
                        Sensor.Comment = ((BriteZaMmmSensor)Sensor).SensorSerial == null ? "-1" : ((BriteZaMmmSensor)Sensor).SensorSerial.ToString();
                        _service.SaveNitrateCalibrationToCommonDatabase(Sensor, d, calibrationStub, CalibrationPoints);
                    }
                }
                CalibrationType c = ((SwBriteZaMmmSensor)Sensor).CalibrationType;
                NitrateCalibrationType nc = ((SwBriteZaMmmSensor)Sensor).LogCalibration;
                NitrateCalibrationType newModel = ((SwBriteZaMmmSensor)Sensor).NewLogCalibrationType;
                // The experiment save also passes the sensor's NewLogCalibrationType so the model
                // type is stored with the calibration.
                _service.AddCalibrationBriteZaNitrate(_appInfrastructure.ExperimentSettings.ExperimentId, Sensor.Id, calibrationStub, CalibrationPoints, newModel);
                // Read after the save so that any CommentId assigned by the service is kept for
                // AddCalibrationBriteza.
                CurrentCommentId = calibrationStub.CommentId;
                return calibrationStub.Id;
            }
            else
            {
                Log.Warn("Failed to add new calibration.");
                return 0L;
            }
        }

        /// <summary>
        /// Call after SaveNewCalibration with the Id it returned, so the registered calibration
        /// carries the saved Id and CurrentCommentId.
        /// </summary>
        public void AddCalibration(long calibrationId)
        {
            AddCalibrationBriteza(calibrationId);
        }

        private void AddCalibrationBriteza(long calibrationID)
        {
            // Refits from the current points again instead of reusing the saved object. If the
            // points changed since SaveNewCalibration, the registered coefficients follow the new
            // points.
            BriteZaCalibration generatedCalibration = CalculateLatestRate();
            if (generatedCalibration == null)
            {
                Log.Warn("AddCalibrationBriteza: calibration fit failed (null) — nothing added.");
                return;
            }
            generatedCalibration.Id = calibrationID;
            generatedCalibration.CommentId = CurrentCommentId;
            // Copies the fit into a new BriteZaCalibration with sensor gain, polarisation,
            // ANumber, temperature, pressure and serial number. The interference values come from
            // the fit; for Lab and the fallback regression those were never set.
            BriteZaCalibration c = new BriteZaCalibration(generatedCalibration.ExperimentId);
            c.CommentId = generatedCalibration.CommentId;
            c.Id = generatedCalibration.Id;
            c.Intercept = generatedCalibration.Intercept;
            c.Slope = generatedCalibration.Slope;
            c.Points = generatedCalibration.Points;
            c.R2 = generatedCalibration.R2;
            c.TimeCreated = generatedCalibration.TimeCreated;
            c.Unit = generatedCalibration.Unit;
            c.Calibration_type = generatedCalibration.Calibration_type;
            var sensor = (SwBriteZaMmmSensor)Sensor;
            decimal gain = sensor.PreAmp;
            decimal polarization = sensor.Polarisation;
            float anumber = sensor.ANumber;
            c.Gain = (int)gain;
            c.Polarisation = (int)polarization;
            c.ANumber = anumber;
            c.calibration_Temp = ((BriteZaMmmSensor)Sensor).CalibrationTemp;
            c.calibration_pressure = ((BriteZaMmmSensor)Sensor).CalibrationPressure;
            c.calibration_relative_humidity = 100;
            c.Interference_Kij = generatedCalibration.Interference_Kij;
            c.Interference_Cj = generatedCalibration.Interference_Cj;
            c.Interference_Kij2 = generatedCalibration.Interference_Kij2;
            c.Interference_Cj2 = generatedCalibration.Interference_Cj2;
            c.Interference_Cbg = generatedCalibration.Interference_Cbg;
            c.SerialNumber = ((BriteZaMmmSensor)Sensor).SensorSerial == null ? "-1" : ((BriteZaMmmSensor)Sensor).SensorSerial.ToString();

            // Registers the calibration with the calibrations helper (the true flag is passed
            // through unchanged) and then pushes it to the device manager for this sensor.
            _appInfrastructure.CalibrationsHelper.AddCalibration(Sensor, c, true);
            _appInfrastructure.DeviceManager.UpdateCalibrations(_appInfrastructure.CalibrationsHelper, Sensor, c);

            SelectedBriteZaCalibration = c;
            // A new list is made so later edits to CalibrationPoints do not change the registered
            // calibration's point list; the point objects themselves are shared.
            SelectedBriteZaCalibration.Points = new List<CalibrationPoint>(CalibrationPoints);
        }

        /// <summary>
        /// Reads every binary logger sample for the sensor page by page, converts each value with
        /// the selected calibration, and writes the full list back. It returns true in every case
        /// that finishes without an exception.
        /// </summary>
        private bool RecalculateBinaryData()
        {
            BriteZaCalibration calibration = SelectedBriteZaCalibration;

            List<double> data = new List<double>();
            int samples = 0;
            SampleData sampleData;

            // The offset grows by the size of each page, and the loop ends on the first empty
            // page, so an empty logger still costs one read.
            do
            {
                sampleData = _service.LoadAllLoggerDataBinary(Sensor.Id, DateTime.MinValue, samples, false);
                data.AddRange(sampleData.Samples);
                samples = samples + sampleData.Samples.Count;
            } while (sampleData.Samples.Count != 0);

            for (int i = 0; i < data.Count; i++)
            {
                data[i] = _appInfrastructure.CalibrationsHelper.GetNCalibratedValue(data[i], calibration);
            }

            _service.UpdateLoggerCal(Sensor.Id, data);

            return true;
        }

        /// <summary>
        /// Applies the selected calibration's model to every stored value of every series and
        /// converts the result to the sensor's current unit. The data is written back once at the
        /// end, with progress reported on the worker.
        /// </summary>
        private bool RecalculateNonBinaryData(BackgroundWorker bw)
        {
            BriteZaCalibration calibration = SelectedBriteZaCalibration;

            AllTimeStampedDataPoints data = _service.LoadAllData(Sensor.Id, false);
            AllTimeStampedDataPoints tempData = default(AllTimeStampedDataPoints);

            var temperature = Temperature;
            // The temperature series is loaded only when a temperature sensor is selected. Index i
            // is matched against the same series and index in that data.
            var temperatureUseSensor = OptodeSelectedTemperatureMode?.Sensor != null;
            if (temperatureUseSensor)
            {
                tempData = _service.LoadAllData(OptodeSelectedTemperatureMode.Sensor.Id, true);
            }

            ProgressDialog.Report(bw, "Step 1/3: Recalibrating...");
            for (int s = 0; s < data.allSeries.Count; s++)
            {
                for (int i = 0; i < data.allSeries[s].Count; i++)
                {
                    TimeStampedDataPoints point = data.allSeries[s][i];
                    // The temperature sample is read but not used in the calculation. It is read
                    // by the nitrate series' layout, only where the temperature series has a value.
                    if (temperatureUseSensor && OptodeSelectedTemperatureMode.Sensor != null && i < tempData.allSeries[s].Count && tempData.allSeries[s][i].value.HasValue)
                    {
                        var tempSample = tempData.allSeries[s][i].value.Value;
                    }

                    if (point.value.HasValue)
                    {
                        // The case is chosen by casting the stored Calibration_type to
                        // CalibrationType. Each case fits its model lazily from the current points
                        // when no cached fit result exists yet.
                        switch ((CalibrationType)SelectedBriteZaCalibration.Calibration_type)
                        {
                            case CalibrationType.Uinterference:
                                if (FitResultLab == null)    //no calibration point
                                {
                                    CalculateLatestModel1Calibration();
                                }
                                point.value = NitrateCalibrationHelper.CalibrateModel1(point.value.Value, FitResultLab);
                                break;
                            case CalibrationType.MultiPoint:
                                if (FitResult == null) //no calibration point
                                {
                                    CalculateLatestModel2Calibration();
                                }
                                point.value = NitrateCalibrationHelper.CalibrateModel2(point.value.Value, FitResult);
                                break;
                            // Model 3 uses the interference coefficients stored on the
                            // calibration, while E0, S and Cbg come from FitResultModel3. A lazy
                            // refit here reads the sensor's coefficients instead.
                            case CalibrationType.NitrateNewMultiPoint:
                                // Use stored interference coefficients (source of truth) with locally fitted E0/S
                                var modelCalibration = SelectedBriteZaCalibration;
                                double kij = modelCalibration.Interference_Kij;
                                double cx = modelCalibration.Interference_Cj;
                                double kik = modelCalibration.Interference_Kij2;
                                double ck = modelCalibration.Interference_Cj2;
                                if (FitResultModel3 == null)    //no calibration point
                                {
                                    CalculateLatestModel3Calibration();
                                }
                                var model3Result = FitResultModel3;
                                point.value = NitrateCalibrationHelper.CalibrateModel3(point.value.Value, model3Result, kij, cx, kik, ck);
                                break;
                            // Any other calibration type is treated as Lab (Model 1), using
                            // FitResultLab as it stands.
                            default:
                                point.value = NitrateCalibrationHelper.CalibrateModel1(point.value.Value, FitResultLab);
                                break;
                        }
                        // The calibrate helpers may yield no value; only values that are present
                        // are converted to the unit from mg-N/L.
                        if (point.value.HasValue)
                        {
                            // Recalc concentration data to current unit.
                            point.value = NitrateCalibrationHelper.ConvertNitrateFromMgNPerL(point.value.Value, this.Sensor.Unit);
                        }
                    }
                }
            }

            _service.UpdateAllCalibratedData(Sensor.Id, data, bw);
            return true;
        }

        /// <summary>
        /// Rewrites all logged data for the sensor with the selected calibration. It returns false
        /// without changing anything when no calibration is selected, the sensor is a light sensor,
        /// or Points has a count of zero or less.
        /// </summary>
        public override bool RecalibrateExperiment()
        {
            if (SelectedBriteZaCalibration == null)
            {
                return false;
            }

            NPointCalibration nPointCalibration = SelectedBriteZaCalibration;

            if (nPointCalibration == null)
            {
                throw new ArgumentNullException(nameof(nPointCalibration));
            }

            // When Points is null the lifted comparison null <= 0 is false, so execution
            // continues.
            if (nPointCalibration.Points?.Count <= 0)
            {
                return false;
            }
            if (Sensor.Type == SensorType.Light)
            {
                return false;
            }

            // The progress dialog is owned by the active window, or by none. Binary data is
            // recalculated before the time-stamped series, both on the dialog's worker.
            var wnd = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            ProgressDialog.Execute(wnd, "Recalculating data", (bw) => {
                RecalculateBinaryData();
                RecalculateNonBinaryData(bw);
            }, ProgressDialogSettings.WithSubLabel);



            // Sent after the dialog call returns, so listeners refresh once the recalculated data
            // has been written.
            _appInfrastructure.Messenger.Send(new MsgCalibrationChanged());


            return true;
        }

        /// <summary>
        /// Stores an existing calibration in the experiment database. A BriteZaCalibration without
        /// points is saved with one placeholder point whose signal and concentration are both zero.
        /// </summary>
        public override void SaveCalibration(ICalibration iCalibration)
        {
            BriteZaCalibration uniCalibration = iCalibration as BriteZaCalibration;
            if (uniCalibration != null)
            {
                List<CalibrationPoint> points = null;
                if (uniCalibration.Points != null)
                {
                    points = uniCalibration.Points.ToList();
                }
                else
                {
                    var point = new CalibrationPoint();
                    point.Signal = 0;
                    point.Concentration = 0;
                    points = new List<CalibrationPoint>();
                    points.Add(point);
                }

                _service.AddCalibrationBriteZa(_appInfrastructure.ExperimentSettings.ExperimentId, Sensor.Id, uniCalibration, points);
                Log.Info("Saved old calibration to db.");
            }



            // The two-point cast is done after the first save and is used only when iCalibration
            // was not a BriteZaCalibration.
            BriteZaTwoPointCalibration uniTwoPointCalibration = iCalibration as BriteZaTwoPointCalibration;
            // This runs whenever iCalibration is not a BriteZaCalibration, even when the two-point
            // cast also gave null.
            if (uniCalibration == null)
            {
                _service.SaveBriteZaTwoPointCalibration(uniTwoPointCalibration, Sensor.Id);
                Log.Info("Saved old calibration to db.");
            }

            if (uniCalibration == null && uniTwoPointCalibration == null)
            {
                Log.Warn("Failed to add new calibration.");
            }
        }

        /// <summary>
        /// Makes the given calibration the active one for the sensor. The work is queued on the UI
        /// dispatcher, so the method returns before any of it has run.
        /// </summary>
        public void ApplyCalibration(BriteZaCalibration selectedCalibration)
        {
            Log.Info("Apply calibration, calibrationId:" + selectedCalibration.Id);
            Application.Current.Dispatcher.BeginInvoke((Action)(async () => {
                // Clearing first resets the point list and raises ClearAllCalibrationPoints, so
                // the stored points loaded below do not mix with the old ones.
                ClearPoints();

                SelectedBriteZaCalibration = selectedCalibration;



                Sensor.IsCalibrated = true;
                //load selected calibration points
                LoadCalibrationPoints(selectedCalibration);

                // The sensor's calibration type and NewLogCalibrationType are both set from the
                // applied calibration, so later AddPoint and CalculateLatestRate calls use the
                // same model.
                Sensor.CalibrationType = (CalibrationType)selectedCalibration.Calibration_type;
                ((SwBriteZaMmmSensor)Sensor).NewLogCalibrationType = (NitrateCalibrationType)Sensor.CalibrationType;

                // Runs after the points are loaded and the selection is set, because
                // BuildFittingCurve reads both.
                this.BuildFittingCurve();

                // Recorded with the helper so the constructor's GetSelectedCalibration lookup
                // finds this calibration when the model is created again.
                _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, selectedCalibration);

                CalibrationRetrieved?.Invoke(this, null);

                _appInfrastructure.Messenger.Send(new MsgCalibrationChanged());
                _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, $"{Sensor.Name}: Applied calibration {selectedCalibration.Id}", CommentType.Calibration));


            }));
        }

        /// <summary>
        /// Dispatches on the sensor's NewLogCalibrationType. A model whose fit fails returns null
        /// directly. An exception, or a type that matches none of the three, falls through to the
        /// plain linear regression below.
        /// </summary>
        private BriteZaCalibration CalculateLatestRate()
        {
            try
            {
                // Field (Model 2)
                if (((SwBriteZaMmmSensor)Sensor).NewLogCalibrationType == NitrateCalibrationType.FieldCalibration)
                {
                    return CalculateLatestModel2Calibration();
                }
                // Field_Compensation (Model 3)
                if (((SwBriteZaMmmSensor)Sensor).NewLogCalibrationType == NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation)
                {
                    return CalculateLatestModel3Calibration();
                }
                // Lab (Model 1)
                if (((SwBriteZaMmmSensor)Sensor).NewLogCalibrationType == NitrateCalibrationType.LabCalibration)
                {
                    return CalculateLatestModel1Calibration();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            // The fallback fits signal against raw concentration, not its logarithm. It gives a
            // Lab-type (7) calibration only when R2, intercept and slope are all numbers, and null
            // otherwise.
            BriteZaCalibration calibration = null;

            int Length = CalibrationPoints.Count;
            double[] x = new double[Length];
            double[] y = new double[Length];

            for (int i = 0; i < Length; i++)
            {
                x[i] = CalibrationPoints[i].Concentration;
                y[i] = CalibrationPoints[i].Signal;
            }
            double R2, b, a;
            // The outputs land as R2, then a as the intercept and b as the slope, which the
            // calibration below stores in that order.
            Science.LinearRegression(x, y, 0, x.Length, out R2, out a, out b);

            if (!double.IsNaN(R2) && !double.IsNaN(a) && !double.IsNaN(b))
            {
                // The unit starts as millivolts. It is then taken from the selected calibration
                // unless that is millivolts, and from the sensor otherwise.
                SensorUnit calibrationUnit = SensorUnit.MilliVolt;

                if (SelectedBriteZaCalibration != null)
                {
                    if (SelectedBriteZaCalibration.Unit != SensorUnit.MilliVolt)
                    {
                        calibrationUnit = SelectedBriteZaCalibration.Unit;
                    }
                    else
                    {
                        calibrationUnit = Sensor.Unit;
                    }
                }
                else
                {
                    calibrationUnit = Sensor.Unit;
                }
                calibration = new BriteZaCalibration(_appInfrastructure.ExperimentSettings.ExperimentId) {
                    TimeCreated = SteadyClock.Now,
                    Slope = b,
                    Intercept = a,
                    R2 = R2,
                    Unit = calibrationUnit,
                    Calibration_type = 7/*NitrateCalibrationType.Lab*/
                };
                if (string.IsNullOrEmpty(calibration.Comment))
                {
                    calibration.Comment = Sensor.Name;
                }
            }

            return calibration;
        }

        /// <summary>
        /// Fits Model 2 from the current points and caches the result in FitResult. It returns null
        /// when the fit fails, before DataPoints or FitResult change.
        /// </summary>
        private BriteZaCalibration CalculateLatestModel2Calibration()
        {
            var fitResultModel2 = NitrateCalibrationHelper.FitCalibration_Model2(CalibrationPoints);
            if (fitResultModel2 == null)
            {
                Log.Error("CalculateLatestModel2Calibration: field (Model2) fit failed — not enough valid points. Returning null.");
                return null;
            }

            for (int i = 0; i < CalibrationPoints.Count; i++)
            {
                DataPoints.Add(new NitrateCalibrationPoint() {
                    Concentration = CalibrationPoints[i].Concentration,
                    Signal = CalibrationPoints[i].Signal
                });
            }

            FitResult = fitResultModel2;

            // R2 is recorded as 1, the serial number is carried over from the current selection,
            // and the fitted background is stored as Interference_Cbg.
            var c = new BriteZaCalibration(_appInfrastructure.ExperimentSettings.ExperimentId) {
                TimeCreated = SteadyClock.Now,
                 Slope = fitResultModel2.S,
                 Intercept = fitResultModel2.E0,
                 R2 =1,
                 Comment = Sensor.Name,
                 Unit = SensorUnit.NitrogenmgPrl,  // we assume that the user selected mg-N/L
                 SerialNumber = SelectedBriteZaCalibration?.SerialNumber,
                 Calibration_type = (int)NitrateCalibrationType.FieldCalibration,
                 Interference_Cbg = FitResult.Cbg
            };
            return c;
        }

        /// <summary>
        /// Fits Model 3 with the sensor's interference values. It returns null on failure, but only
        /// after DataPoints has already been extended and FitResultModel3 overwritten.
        /// </summary>
        private BriteZaCalibration CalculateLatestModel3Calibration()
        {
            // The values are captured in locals at the start, so the returned calibration records
            // the coefficients that were current when the fit began.
            var kij = InterferenceKij;
            var cx = InterferenceCx;
            var kik = InterferenceKij2;
            var ck = InterferenceCx2;

            for (int i = 0; i < CalibrationPoints.Count; i++)
            {
                DataPoints.Add(new NitrateCalibrationPoint() {
                    Concentration = CalibrationPoints[i].Concentration,
                    Signal = CalibrationPoints[i].Signal
                });
            }

            // Fit E0, S and Cbg using interference compensation
            FitResultModel3 = NitrateCalibrationHelper.FitCalibration_Model3(CalibrationPoints, InterferenceKij, InterferenceCx, InterferenceKij2, InterferenceCx2);
            if (FitResultModel3 == null)
            {
                Log.Error("CalculateLatestModel3Calibration: field+compensation (Model3) fit failed — not enough valid points. Returning null.");
                return null;
            }

            var c = new BriteZaCalibration(_appInfrastructure.ExperimentSettings.ExperimentId) {
                TimeCreated = SteadyClock.Now,
                Slope = FitResultModel3.S,
                Intercept = FitResultModel3.E0,
                R2 = 1,
                SerialNumber = SelectedBriteZaCalibration?.SerialNumber,
                Comment = Sensor.Name,
                Unit = SensorUnit.NitrogenmgPrl,
                Calibration_type = (int)NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation,
                // Store interference coefficients on the calibration object (source of truth).
                Interference_Kij = kij,
                Interference_Cj = cx,
                Interference_Kij2 = kik,
                Interference_Cj2 = ck,
                Interference_Cbg = FitResultModel3.Cbg
            };

            // Raises Model3CurveChanged without rebuilding Model3Curve, so listeners see the curve
            // from the last build.
            Model3CurveChanged?.Invoke(this, EventArgs.Empty);

            return c;
        }

        /// <summary>
        /// Exceptions from the fit are logged and not rethrown. FitResultLab is updated only when
        /// the fit returned without throwing.
        /// </summary>
        private BriteZaCalibration CalculateLatestModel1Calibration()
        {
            NitrateCalibrationHelper.CalibrationFit fit = null;
            try
            {
                fit = NitrateCalibrationHelper.FitCalibration_Model1(CalibrationPoints);
                FitResultLab = fit;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            // The serial number of the current selection, if any, is carried into the new Lab
            // calibration.
            return BuildLabCalibration(fit, _appInfrastructure.ExperimentSettings.ExperimentId, SteadyClock.Now, SelectedBriteZaCalibration?.SerialNumber);
        }

        /// <summary>
        /// Builds a Lab (Model 1) BriteZaCalibration. When serialNumber is non-null it is copied to the calibration.
        /// </summary>
        /// <param name="fit">The fit result from FitCalibration_Model1.</param>
        /// <param name="experimentId">The experiment id to stamp on the result.</param>
        /// <param name="timeCreated">Creation time of the calibration.</param>
        /// <param name="serialNumber">Optional serial number to copy forward; null to leave unset.</param>
        public static BriteZaCalibration BuildLabCalibration(NitrateCalibrationHelper.CalibrationFit fit, long experimentId, DateTime timeCreated, string serialNumber)
        {
            var c = new BriteZaCalibration(experimentId) {
                TimeCreated = timeCreated,
                Slope = fit.Slope,
                Intercept = fit.Intercept,
                R2 = fit.R2,
                Calibration_type = (int)NitrateCalibrationType.LabCalibration,
                Unit = SensorUnit.NitrogenmgPrl
            };
            // A null serial number leaves the constructor's default untouched instead of
            // overwriting it.
            if (serialNumber != null)
            {
                c.SerialNumber = serialNumber;
            }
            return c;
        }

        /// <summary>
        /// Makes the given calibration the selection and points the working list at its
        /// NitratePoints, without building curves or raising events. A null argument is ignored.
        /// </summary>
        public void LoadSelectedCalibrationPoints(NitrateCalibration calibration)
        {
            if (calibration == null) { return; }
            SelectedBriteZaCalibration = calibration;
            CalibrationPoints = calibration.NitratePoints;
        }

        private void LoadCalibrationPoints(ICalibration selectedCalibration)
        {
            // The as-cast gives null for any calibration that is not a BriteZaCalibration, and then
            // reading Points throws.
            if ((selectedCalibration as BriteZaCalibration).Points != null)
            {
                // Each stored point is turned into a NitrateCalibrationPoint with only
                // Concentration and Signal, so Time is not carried over. When Points is null, the
                // current CalibrationPoints is kept as it is.
                var points = new List<CalibrationPoint>((selectedCalibration as BriteZaCalibration).Points);
                CalibrationPoints = new List<NitrateCalibrationPoint>();
                foreach (CalibrationPoint point in points)
                {
                    NitrateCalibrationPoint p = new NitrateCalibrationPoint() { Concentration = point.Concentration, Signal = point.Signal };
                    CalibrationPoints.Add(p);
                }
            }
                
        }

        /// <summary>
        /// Read at the start of RecalculateNonBinaryData; only code in this assembly can set it.
        /// </summary>
        public double Temperature { get; internal set; }

        /// <summary>
        /// A view model whose Sensor is non-null makes the non-binary recalculation load that
        /// sensor's series alongside the nitrate data.
        /// </summary>
        public OptodeTemperatureViewModel OptodeSelectedTemperatureMode
        {
            get
            {
                return _optodeSelectedTemperatureMode;
            }

            set
            {
                _optodeSelectedTemperatureMode = value;
            }
        }
    }
}
