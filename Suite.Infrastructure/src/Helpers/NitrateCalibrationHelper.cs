#region NitrateCalibrationHelper

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Optimization;
using Suite.Device.Enums;
using Telerik.Windows.Controls;

#endregion

namespace Suite.Infrastructure.Helpers
{
    public class NitrateCalibrationHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Private Methods

        /// <summary>
        /// Reference form of the Model2 equation; both Cbg and Cp must be in the same unit and Cbg
        /// + Cp must be positive or Log10 returns NaN or -Infinity.
        /// </summary>
        private static double ModelEquation(double Cp, double E0, double S, double Cbg)
        {
            return E0 + S * Math.Log10(Cbg + Cp);
        }

        #endregion

        #region FitCalibration modeller

        /// <summary>
        /// Fits E = E0 + S·log10(Cbg + C) by Levenberg-Marquardt with concentrations converted to
        /// mol/L, and returns Cbg converted back to mg-N/L. Any failure, including too few points,
        /// is logged and yields null rather than an exception.
        /// </summary>
        public static Model2FitResult FitCalibration_Model2(List<Suite.Device.NitrateCalibrationPoint> calibrationPoints)
        {
            try
            {
                if (calibrationPoints == null || calibrationPoints.Count < 3)
                {
                    throw new ArgumentException("At least 3 points are required for calibration.");
                }

                // Points with NaN or infinite values, or a concentration of zero or below, are
                // dropped because the log term needs a positive concentration.
                var validPoints = calibrationPoints
                    .Where(p => p != null
                        && !double.IsNaN(p.Signal) && !double.IsInfinity(p.Signal)
                        && !double.IsNaN(p.Concentration) && !double.IsInfinity(p.Concentration)
                        && p.Concentration > 0)
                    .ToList();

                // Three valid points are needed because the model has three free parameters: E0, S
                // and log Cbg.
                if (validPoints.Count < 3)
                {
                    throw new ArgumentException("At least 3 valid points are required.");
                }

                // Omregn mg-N/L → mol/L
                const double M_N = 14006.0; // mg/mol
                // This divisor is 14006.0, while the rest of the class uses 14006.7. Fitting and
                // inversion therefore differ by about 0.005 percent in the conversion.
                double[] x = validPoints.Select(p => p.Concentration / M_N).ToArray();
                double[] y = validPoints.Select(p => p.Signal).ToArray();

                var xVector = new DenseVector(x);
                var yVector = new DenseVector(y);

                // Startgæt for Cbg
                const double Cbg_inst = 0.0007139797229758674D;
                double Cbg_initial = Cbg_inst;
                // This guard keeps Math.Log below finite if the start value is ever set to zero or
                // below.
                if (Cbg_initial <= 0) Cbg_initial = 1e-12;

                // Cbg is optimized as its natural log so it stays positive for any step the solver
                // takes. For example, log_e(7.14e-4) is about -7.24.
                var initialGuess = new DenseVector(new[]
                {
                    270.0,   // E0 [mV]
                    -50.0,   // S [mV/dec]
                    Math.Log(Cbg_initial) // log_e(Cbg)
                });

                // Observation weights are null, so all points count equally. The 2 is the accuracy
                // order passed for the numerical Jacobian.
                var objective = ObjectiveFunction.NonlinearModel(
                    Model,
                    xVector,
                    yVector,
                    null,
                    2
                );

                var solver = new LevenbergMarquardtMinimizer(0.001, 1e-15, 1e-15, 1e-15, 500);
#pragma warning disable 618
                // FindMinimum on the objective is marked obsolete in this library version, which
                // is why warning 618 is suppressed around it.
                var result = solver.FindMinimum(objective, initialGuess);
#pragma warning restore 618

                // PARAMETRIZATION: parameters = [E0, S, log_e(Cbg)]
                double E0_fit = result.MinimizingPoint[0];
                double S_fit = result.MinimizingPoint[1];
                double logCbg_fit = result.MinimizingPoint[2];

                // CLAMP logCbg_fit INDEN eksponentiering
                if (logCbg_fit > 50) logCbg_fit = 50;        // exp(50) ≈ 5.18e21
                // The result is clamped to the same ±50 window that the model uses, so Exp cannot
                // overflow and the returned Cbg matches what the fit evaluated.
                if (logCbg_fit < -50) logCbg_fit = -50;      // exp(-50) ≈ 1.9e-22

                double Cbg_mol_fit = Math.Exp(logCbg_fit); // mol/L
                // Example: Cbg of 1e-4 mol/L times 14006 gives about 1.40 mg-N/L.
                double Cbg_mgN_fit = Cbg_mol_fit * M_N;      // mg-N/L

                var model2Result = new Model2FitResult
                {
                    E0 = E0_fit,
                    S = S_fit,
                    Cbg = Cbg_mgN_fit
                };

                Log.Debug($"(Model 2 – fit i mol/L, returnerer Cbg i mg N/L):");
                Log.Debug($"E0     : {E0_fit,8:F2} mV");
                Log.Debug($"S      : {S_fit,8:F2} mV/dec");
                Log.Debug($"Cbg(mol): {Cbg_mol_fit:E6} mol/L");
                Log.Debug($"Cbg(mgN): {Cbg_mgN_fit,8:F3} mg N/L");
                Log.Debug($"Iter          : {result.Iterations}");

                return model2Result;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // Callers must handle null. Model2FitResult(e0, s, cbg, points) keeps its given
                // values when it gets null.
                return null;
            }

            // -------------------------------------------------------------
            // Lokal funktion: Model2 i mol/L
            //
            // ci (x-input) : mol/L
            // Cp           = ci
            // Cx           = ci
            //
            // E = E0 + S · log10(Cbg + ci)
            //
            // Parameters: [E0, S, log_e(Cbg)]  <-- parametriseret for numerisk stabilitet
            // -------------------------------------------------------------
            Vector<double> Model(Vector<double> parameters, Vector<double> ci)
            {
                // The model is evaluated on concentrations in mol/L and returns predicted
                // potentials in mV.
                var y = Vector<double>.Build.Dense(ci.Count);
                double E0 = parameters[0];
                double S = parameters[1];
                double logCbg = parameters[2];

                // CLAMP: beskyt mod dårlige gæt under optimering
                if (logCbg > 50) logCbg = 50;
                // exp(±50) stays well inside the double range, so wild solver steps cannot produce
                // Infinity or 0 for Cbg.
                if (logCbg < -50) logCbg = -50;

                double Cbg = Math.Exp(logCbg);

                for (int i = 0; i < ci.Count; i++)
                {
                    double term = Cbg + ci[i]; // ci (= Cx)
                    if (term <= 0 || double.IsNaN(term) || double.IsInfinity(term))
                    {
                        // A non-positive or non-finite log argument gets a huge prediction, so the
                        // residual heavily penalizes that parameter region instead of propagating
                        // NaN.
                        y[i] = 1e9; // straf ugyldig log-arg
                        continue;
                    }
                    y[i] = E0 + S * Math.Log10(term);
                }
                return y;
            }
        }

        /// <summary>
        /// Backwards-compatible overload: Opretter et resultat direkte ud fra kendte E0, S og Cbg
        /// </summary>
        public static Model2FitResult FitCalibration_Model2(double e0, double s, double cbg)
        {
            // No fitting is done here; the values are stored as given. Cbg is expected in mg-N/L,
            // as CalibrateModel2 assumes.
            return new Model2FitResult(e0, s, cbg);
        }

        public class CalibrationFit
        {
            /// <summary>Slope = S (mV/dec)</summary>
            public double Slope { get; set; }
            /// <summary>Intercept = E0 (mV)</summary>
            public double Intercept { get; set; }
            /// <summary>R² (0..1). Hvis Slope/Intercept blot sættes manuelt, kan R² være NaN.</summary>
            public double R2 { get; set; }

            /// <summary>Factory til indlæsning: kun S og E0 kendes (R² ikke relevant).</summary>
            public static CalibrationFit FromSlopeIntercept(double slope, double intercept)
            {
                // R2 is set to NaN to mark that no regression produced these values.
                return new CalibrationFit { Slope = slope, Intercept = intercept, R2 = double.NaN };
            }
        }

        /// <summary>
        /// Fit Model1 kalibrering på enten log10(C) (rå mol/L i log) eller C (mg-N/L).
        /// 
        /// - Hvis xIsLog10 = true  ⇒ x-værdierne ligger ALLEREDE i log10-domæne.
        /// - Hvis xIsLog10 = false ⇒ (default) x-værdierne ligger i mg-N/L (lineære).
        /// 
        /// Returnerer CalibrationFit med Slope=S, Intercept=E0 og R².
        /// </summary>
        public static CalibrationFit FitCalibration_Model1(List<Suite.Device.NitrateCalibrationPoint> calibrationPoints, bool xIsLog10 = false, bool tryAutoDetect = true)
        {
            // Ordinary least squares of E on log10(C) is used. Invalid input is logged and yields
            // null; it does not throw.
            try
            {
                if (calibrationPoints == null || calibrationPoints.Count < 2)
                {
                    Log.Error("At least two points are required for calibration.");
                    return null;
                }

                // filtrér ugyldige
                var valid = calibrationPoints
                    .Where(p => p != null &&
                                !double.IsNaN(p.Signal) && !double.IsInfinity(p.Signal) &&
                                !double.IsNaN(p.Concentration) && !double.IsInfinity(p.Concentration))
                    .ToList();

                if (valid.Count < 2)
                {
                    Log.Error("At least two valid points are required for calibration.");
                    return null;
                }

                var xRaw = valid.Select(p => p.Concentration).ToArray(); // raw x: enten log10 eller mg-N/L
                var y = valid.Select(p => p.Signal).ToArray();          // E-værdier
                var n = xRaw.Length;

                // Autodetect: hvis brugeren ikke bad om log10 men data ligner log10-værdier så hop til log10-tilstand
                if (!xIsLog10 && tryAutoDetect)
                {
                    int leCount = xRaw.Count(v => v <= 0.0);
                    // Input is treated as already log10 when at least 80% of the values are zero
                    // or below and all lie in (-40, 10). For example, molar log values like -4,
                    // -3.5 and -3 qualify. Valid mg-N/L inputs are positive, so they normally fail
                    // the 80% test.
                    bool allLikelyLog10 = (leCount >= (int)Math.Ceiling(0.8 * n)) && ((xRaw.Min() > -40.0) && (xRaw.Max() < 10.0));
                    if (allLikelyLog10)
                    {
                        xIsLog10 = true; // auto-switch
                    }
                }

                Vector<double> xValues;
                if (xIsLog10)
                {
                    // x allerede i log10-domæne – brug direkte
                    if (xRaw.Any(v => double.IsNaN(v) || double.IsInfinity(v)))
                    {
                        Log.Error("x contains NaN or ∞ values.");
                        return null;
                    }
                    xValues = Vector<double>.Build.DenseOfArray(xRaw);
                }
                else
                {
                    // x i mg-N/L (lineære) – konverter til mol/L og log10
                    if (xRaw.Any(v => v <= 0.0))
                    {
                        Log.Error("Concentrations must be > 0 (mg-N/L) for Model1.");
                        return null;
                    }
                    var xMolar = Vector<double>.Build.Dense(n, i => xRaw[i] / 14006.7);
                    // beskyt mod mol ≤ 0 (skal ikke ske, men vi guarder)
                    for (int i = 0; i < n; i++)
                    {
                        // Dividing a positive value by a positive constant can still underflow to
                        // 0 for extremely small inputs, so a floor prevents log10(0) = -Infinity.
                        if (xMolar[i] <= 0.0) xMolar[i] = 1e-30;
                    }
                    // Example: 14.0067 mg-N/L gives 1e-3 mol/L, and log10 of that is -3.
                    xValues = Vector<double>.Build.Dense(n, i => Math.Log10(xMolar[i]));
                }

                // --- Design matrix for lineær regression på log10 domæne:
                // [ 1, x ] * [ E0 ; S ] ≈ [ y ]
                var matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(n, 2, (i, j) => j == 0 ? 1.0 : xValues[i]);
                var vectorY = Vector<double>.Build.DenseOfArray(y);

                // Løs least squares via QR
                var solution = matrix.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Thin).Solve(vectorY); // solution[0] = E0, solution[1] = S
                var E0 = solution[0];
                var S = solution[1];

                // --- Compute predicted y and R²
                var yPred = matrix * solution;                 // predicted
                var residuals = vectorY - yPred;
                var ssRes = residuals.PointwisePower(2).Sum(); // sum of squared residuals
                var yMean = vectorY.Average();
                var ssTot = vectorY.Subtract(yMean).PointwisePower(2).Sum();
                // When all signals are equal, ssTot is 0 and R² is reported as 1 instead of
                // dividing by zero.
                double R2 = (ssTot <= 0.0) ? 1.0 : (1.0 - ssRes / ssTot);

                Log.Debug($"(Model 1 – mol/L inside log10): E0={E0:F2} mV, S={S:F2} mV/dec, R2={R2:F4}");

                var fit = new CalibrationFit
                {
                    Intercept = E0,
                    Slope = S,
                    R2 = R2
                };

                return fit;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
        }

        #endregion

        /// <summary>Omregn mg-N/L → mol/L (N = 14006.7 mg/mol).</summary>
        internal static double ConvertMgNToMol(double mgN_L) => mgN_L / 14006.7;

        #region Model Calibration Methods

        /// <summary>
        /// Kalibrerer koncentration fra rå potentiale ved brug af Model1
        /// 
        /// Forventer: fit fra FitCalibration_Model1 hvor Intercept = E0 og Slope = S.
        /// 
        /// Beregning: y = ((U - E0)/S) ; C_mol = 10^y ; C_mgN = C_mol * 14006.7
        /// </summary>
        public static double CalibrateModel1(double rawPotential_mV, CalibrationFit fit)
        {
            try
            {
                if (fit == null)
                    throw new ArgumentNullException(nameof(fit));

                // If calibration parameters are not yet valid (S==0), return 0
                if (Math.Abs(fit.Slope) < 1e-12)
                {
                    Log.Debug($"CalibrateModel1: fit.Slope={fit.Slope} er ugyldig — kalibreringen er endnu ikke indlæst. Returnerer 0.");
                    return 0.0;
                }

                double U = rawPotential_mV;
                double E0 = fit.Intercept; // expected
                double S = fit.Slope;      // expected

                // y = log10(C_mol)
                double y = (U - E0) / S;

                // guard huge variations of y
                if (y > 300.0) y = 300.0;
                // Clamping y to ±300 keeps 10^y within the double range, which tops out near
                // 1.8e308.
                if (y < -300.0) y = -300.0;

                double C_mol = Math.Pow(10.0, y);
                if (double.IsNaN(C_mol) || double.IsInfinity(C_mol) || C_mol < 0)
                    C_mol = 0.0;

                // Convert mol/L → mg-N/L
                // 14006.7 mg/mol
                const double MN = 14006.7;
                double C_mgN = C_mol * MN;

                if (double.IsNaN(C_mgN) || double.IsInfinity(C_mgN) || C_mgN < 0)
                    C_mgN = 0.0;

                return C_mgN;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return 0.0;
            }
        }

        /// <summary>
        /// Kalibrerer koncentration fra rå potentiale ved brug af Model2
        /// 
        /// Forventer: fit fra FitCalibration_Model2(E0,S,Cbg) hvor Cbg gemmes i mg-N/L.
        /// 
        /// Beregning:
        /// Cbg_mol = Cbg_mgN / 14006.7
        /// y = (U - E0)/S
        /// C_mol = 10^y - Cbg_mol
        /// C_mgN = C_mol * 14006.7
        /// </summary>
        public static double CalibrateModel2(double rawPotential_mV, Model2FitResult fit)
        {
            // Any exception leaves this at 0, so callers always get a number, never an exception.
            double Cx_mgN = 0.0;
            try
            {
                if (fit == null)
                    throw new ArgumentNullException(nameof(fit));

                // If calibration parameters are not yet valid (S==0), return 0
                if (Math.Abs(fit.S) < 1e-12)
                {
                    Log.Debug($"CalibrateModel2: fit.S={fit.S} er ugyldig — kalibreringen er endnu ikke indlæst. Returnerer 0.");
                    return 0.0;
                }

                double U = rawPotential_mV;
                double E0 = fit.E0; // expected
                double S = fit.S;      // expected
                double Cbg_mgN = fit.Cbg; // mg-N/L

                // --- konverter Cbg til mol/L for Model2-beregningen (fit blev lavet på log10(C_mol))
                // MN = mg/mol
                const double MN = 14006.7;
                double Cbg_mol = Cbg_mgN / MN; // mol/L

                // Model2: y = log10(C_mol + Cbg_mol)
                // => (U-E0)/S = log10(C + Cbg)
                // => C_mol = 10^y - Cbg_mol
                double y = (U - E0) / S;

                // guard huge variations of y
                if (y > 300.0) y = 300.0;
                if (y < -300.0) y = -300.0;

                // The background is subtracted in mol/L. A potential at or below the background
                // level gives a value of zero or below, which is then clamped to 0.
                double C_mol = Math.Pow(10.0, y) - Cbg_mol;
                // CLAMP negative low-E values: hvis Cp < 0 ⇒ 0
                if (double.IsNaN(C_mol) || double.IsInfinity(C_mol) || C_mol < 0)
                    C_mol = 0.0;

                Cx_mgN = C_mol * MN;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return Cx_mgN;
        }

        /// <summary>
        /// Beregner Cint (interferent-koncentration) fra NO2 og Cl værdier
        /// </summary>
        /// <param name="kijNO2">Interferent-koefficient for NO2</param>
        /// <param name="cxNO2_mgL">NO2-koncentration i mg/L</param>
        /// <param name="kikCl">Interferent-koefficient for Cl</param>
        /// <param name="ckCl_mgL">Cl-koncentration i mg/L</param>
        /// <returns>Cint i mg-N/L (sammen med Cbg sendes den til Model3)</returns>
        public static double ComputeCintMgN(double kijNO2, double cxNO2_mgL, double kikCl, double ckCl_mgL)
        {
            // Konverter mg/L → mol/L og vægt med koefficienter
            const double MN_NO2 = 46005.5;   // NO2 mg/mol
            const double MN_Cl = 35450.0;    // Cl mg/mol

            double Cint_mol = (kijNO2 * (cxNO2_mgL / MN_NO2)) + (kikCl * (ckCl_mgL / MN_Cl));

            if (Cint_mol < 0.0)
                Cint_mol = 0.0;

            // Konverter til mg-N/L for sammenhæng med Cbg: mol/L → mg/L
            const double MN = 14006.7;
            double Cint_mgN = Cint_mol * MN;

            if (double.IsNaN(Cint_mgN) || double.IsInfinity(Cint_mgN))
                Cint_mgN = 0.0;

            return Cint_mgN;
        }

        /// <summary>
        /// Fit Model3 kalibrering på datapunkter
        /// 
        /// Model3:
        /// E = E0 + S · log10(Cbg + Cint + Cx)
        /// 
        /// Cint beregnes ud fra NO2 og Cl koefficienter og koncentrationer:
        /// 
        /// Cint = kij * C_NO2 + kik * C_Cl
        /// </summary>
        /// <param name="calibrationPoints"></param>
        /// <param name="kij">Koefficienten for NO2</param>
        /// <param name="cx">Koncentrationen for NO2</param>
        /// <param name="kik">Koefficienten for Cl</param>
        /// <param name="ck">Koncentrationen for Cl</param>
        /// <returns></returns>
        public static Model3FitResult FitCalibration_Model3(
            List<Suite.Device.NitrateCalibrationPoint> calibrationPoints,
            double kij = 0.0, double cx = 0.0, double kik = 0.0, double ck = 0.0)
        {
            try
            {
                if (calibrationPoints == null || calibrationPoints.Count < 3)
                {
                    Log.Error("Model3: At least 3 points are required for calibration.");
                    return null;
                }

                // Filtrér ugyldige punkter og kræv Concentration > 0 (for log10)
                var validPoints = calibrationPoints
                    .Where(p => p != null &&
                                !double.IsNaN(p.Signal) && !double.IsInfinity(p.Signal) &&
                                !double.IsNaN(p.Concentration) && !double.IsInfinity(p.Concentration) &&
                                p.Concentration > 0)
                    .ToList();

                if (validPoints.Count < 3)
                {
                    Log.Error("Model3: At least 3 valid points are required after filtering.");
                    return null;
                }

                // INPUT X = Cx i mol/L
                // -> int + nitrat sum i mol/L først, DEREFTER log10
                double[] xValues = validPoints.Select(p => ConvertMgNToMol(p.Concentration)).ToArray();

                double[] yValues = validPoints.Select(p => p.Signal).ToArray();
                var xVector = new DenseVector(xValues);
                var yVector = new DenseVector(yValues);

                // --- Cint konvertering: mg/L → mol/L
                double Cx_mol = MgNO2ToMol(cx);
                if (double.IsNaN(Cx_mol) || double.IsInfinity(Cx_mol) || Cx_mol < 0)
                    Cx_mol = 0.0;
                double Ck_mol = MgClToMol(ck);
                if (double.IsNaN(Ck_mol) || double.IsInfinity(Ck_mol) || Ck_mol < 0)
                    Ck_mol = 0.0;
                // Cint is computed once and captured by the model lambda, so it shifts every point
                // by the same amount and is not fitted.
                double Cint_mol = (kij * Cx_mol) + (kik * Ck_mol);
                if (Cint_mol < 0)
                    Cint_mol = 0.0;

                // --- Startgæt
                //
                // E0        : 270 mV (typisk for Nitrate-sensorer)
                // S         : -55 mV/dec (typisk log-respons)
                // log_e(Cbg): log af et konservativt lille signal

                float E0_init = 270f;
                float S_init = -55f;
                // Cbg starts at 10% of the smallest calibration concentration, with a floor of
                // 1e-12 mol/L.
                double Cbg_initial = Math.Max(Math.Max(xValues.Min(), 1e-15) * 0.1, 1e-12);

                // Hvis Cint er meget stor relativt til Cbg, justér startgæt
                if (Math.Abs(Cint_mol) > 0)
                {
                    // A start value much smaller than Cint would have almost no effect on the
                    // model, so it is raised to 10% of Cint.
                    Cbg_initial = Math.Max(Cbg_initial, Math.Abs(Cint_mol) * 0.1);
                }

                DenseVector initialGuess = new DenseVector(new[]
                {
                    (double)E0_init,
                    (double)S_init,
                    Math.Log(Cbg_initial)   // parametrisér Cbg i log-domæne
                });

                var objective = ObjectiveFunction.NonlinearModel(
                    (parameters, x) =>
                    {
                        var y = Vector<double>.Build.Dense(x.Count);
                        double E0 = parameters[0];
                        double S = parameters[1];
                        double logCbg = parameters[2];

                        // Clamping to ±50 keeps Exp finite during the iterations.
                        double Cbg = Math.Exp(Math.Max(-50, Math.Min(50, logCbg)));

                        // Model3: E = E0 + S·log10(Cbg + Cint + Cx)
                        // Hvor Cint konverteret til mol/L
                        for (int i = 0; i < x.Count; i++)
                        {
                            double term = Cbg + x[i] + Cint_mol; // x[i] = Cx (mol/L)
                            if (term <= 0 || double.IsNaN(term) || double.IsInfinity(term))
                            {
                                y[i] = 1e9;
                                continue;
                            }
                            y[i] = E0 + S * Math.Log10(term);
                        }
                        return y;
                    },
                    xVector,
                    yVector,
                    null,
                    2
                );

                var solver = new LevenbergMarquardtMinimizer(0.001, 1e-15, 1e-15, 1e-15, 500);
#pragma warning disable 618
                var result = solver.FindMinimum(objective, initialGuess);
#pragma warning restore 618

                // PARAMETRIZATION: [E0, S, log_e(Cbg)]
                double E0_fit = result.MinimizingPoint[0];
                double S_fit = result.MinimizingPoint[1];
                // Despite the name, this holds Cbg in mol/L after exponentiation, not its
                // logarithm.
                double logCbg_fit = Math.Exp(Math.Max(-50, Math.Min(50, result.MinimizingPoint[2])));

                // Cbg konverteres til mg-N/L for output
                double Cbg_mgN_fit = MolToMgN(logCbg_fit);

                var model3Result = new Model3FitResult
                {
                    E0 = E0_fit,
                    S = S_fit,
                    Cbg = Cbg_mgN_fit,
                    // Tilføj diagnostik-værdierne tilbage i resultatet
                    Kij = kij, Cx = cx, Kij2 = kik, Cx2 = ck
                };

                Log.Debug($"(Model 3 – two-interferent mode):");
                Log.Debug($"kij         : {kij}");
                Log.Debug($"C_NO2 (mg/L): {cx}   -> {Cx_mol:E6} mol/L");
                Log.Debug($"kik         : {kik}");
                Log.Debug($"C_Cl (mg/L) : {ck}   -> {Ck_mol:E6} mol/L");
                Log.Debug($"Cint (mol)  : {Cint_mol:E6}  (= kij*C_NO2 + kik*C_Cl)");
                Log.Debug($"E0          : {E0_fit:F2} mV");
                Log.Debug($"S           : {S_fit:F2} mV/dec");
                Log.Debug($"Cbg         : {Cbg_mgN_fit:F3} mg-N/L ({logCbg_fit:E6} mol/L)");
                Log.Debug($"Iterations  : {result.Iterations}");

                return model3Result;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }

            // Helper conversions
            double MolToMgN(double mol_L) => mol_L * 14006.7;                        // mol/L → mg-N/L
            double MgNO2ToMol(double mg_L) => mg_L / 46005.5;                        // mg/L → mol/L using NO2 molar mass
            double MgClToMol(double mg_L) => mg_L / 35450.0;                         // mg/L → mol/L using Cl molar mass
        }

        /// <summary>
        /// Kalibrerer koncentration fra rå potentiale ved brug af Model3
        /// 
        /// Forventer fit fra FitCalibration_Model3. Cint beregnes ud fra kij, cx, kik og ck.
        /// 
        /// Beregning:
        /// y = (U - E0) / S
        /// C_mol = 10^y - Cbg_mol - Cint_mol
        /// C_mgN = C_mol * 14006.7
        /// </summary>
        public static double CalibrateModel3(double rawPotential_mV, Model3FitResult fit, double kij = 0.0, double cx = 0.0, double kik = 0.0, double ck = 0.0)
        {
            double Cx_mgN = 0.0;
            try
            {
                if (fit == null)
                    throw new ArgumentNullException(nameof(fit));

                // --- Input checks for raw potential and calibration params ---
                if (double.IsNaN(rawPotential_mV) || double.IsInfinity(rawPotential_mV))
                    throw new ArgumentException("rawPotential_mV is NaN/Infinity.", nameof(rawPotential_mV));

                if (double.IsNaN(fit.E0) || double.IsInfinity(fit.E0))
                    throw new ArgumentException("fit.E0 is NaN/Infinity.", nameof(fit));

                if (double.IsNaN(fit.S) || double.IsInfinity(fit.S) || Math.Abs(fit.S) < 1e-12)
                {
                    // Hvis calibration er ugyldig, returner 0.0
                    Log.Debug($"CalibrateModel3: fit.S={fit.S} er ugyldig (nul/NaN/Inf) — kalibreringen er endnu ikke indlæst. Returnerer 0.");
                    return 0.0;
                }

                if (double.IsNaN(fit.Cbg) || double.IsInfinity(fit.Cbg))
                    throw new ArgumentException("fit.Cbg is NaN/Infinity.", nameof(fit));

                // Valider interferent parametre (kan være 0 men ikke NaN)
                if (double.IsNaN(kij) || double.IsInfinity(kij))
                    throw new ArgumentException("kij is NaN/Infinity.", nameof(kij));
                if (double.IsNaN(cx) || double.IsInfinity(cx))
                    throw new ArgumentException("cx is NaN/Infinity.", nameof(cx));
                if (double.IsNaN(kik) || double.IsInfinity(kik))
                    throw new ArgumentException("kik is NaN/Infinity.", nameof(kik));
                if (double.IsNaN(ck) || double.IsInfinity(ck))
                    throw new ArgumentException("ck is NaN/Infinity.", nameof(ck));

                double U = rawPotential_mV;
                double E0 = fit.E0;         // expected
                double S = fit.S;             // expected

                // fit.Cbg er **mg-N/L** derfor konvert til mol/L internt (Model3 definition bruger N-basis)
                double CbgMgN = fit.Cbg;
                double Cbg_mol = CbgMgN / 14006.7;  // mol/L

                // Konverter trækkoncentrationer til mol/L (M = mg/mol)
                const double M_NO2 = 46005.5; // NO2 mg/mol (N + 2 O)
                const double M_Cl = 35450.0; // Cl mg/mol

                double Cx_mol = cx / M_NO2;
                double Ck_mol = ck / M_Cl;

                double Cint_mol = (kij * Cx_mol) + (kik * Ck_mol);
                if (Cint_mol < 0.0) Cint_mol = 0.0;

                // Model3-beregning: y = log10(C_mol + Cbg_mol + Cint_mol)
                // => (U-E0)/S = log10(C + Cbg + Cint)
                // => C_mol = 10^((U-E0)/S) - Cbg_mol - Cint_mol
                double y = (U - E0) / S;

                // guard huge variations of y
                if (y > 300.0) y = 300.0;
                if (y < -300.0) y = -300.0;

                double C_raw = Math.Pow(10.0, y);
                // Both the background and the interferent contributions are subtracted in mol/L
                // before converting back to mg-N/L.
                double C_mol = C_raw - Cbg_mol - Cint_mol;

                // CLAMP negative low-E values: hvis Cp < 0 ⇒ 0
                if (double.IsNaN(C_mol) || double.IsInfinity(C_mol) || C_mol < 0.0)
                    C_mol = 0.0;

                Cx_mgN = C_mol * 14006.7;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Cx_mgN = 0.0;
            }

            return Cx_mgN;
        }

        /// <summary>
        /// Backwards-compatible overload for Model3
        /// </summary>
        public static Model3FitResult FitCalibration_Model3(double e0, double s, double cbg,
            double kij = 0.0, double cx = 0.0, double kij2 = 0.0, double cx2 = 0.0)
        {
            return new Model3FitResult(e0, s, cbg)
            {
                Kij = kij,
                Cx = cx,
                Kij2 = kij2,
                Cx2 = cx2
            };
        }

        #endregion

        #region Result class

        public class Model2FitResult
        {
            public double E0 { get; set; }
            public double S { get; set; }
            public double Cbg { get; set; }
            public int Iterations { get; set; }
            public string ReasonForExit { get; set; }

            // Keep points for ad-hoc Calibrate. Can be null where not required.
            private readonly List<Suite.Device.NitrateCalibrationPoint> NitratePoints;

            public Model2FitResult()
            {
                E0 = 0;
                S = 0;
                Cbg = 0;
            }

            public Model2FitResult(double e0, double s, double cbg)
            {
                E0 = e0;
                S = s;
                Cbg = cbg;
            }

            /// <summary>
            /// A value of exactly 0 for any parameter triggers a refit from the points. If that fit
            /// fails, it returns null and the given values are kept.
            /// </summary>
            public Model2FitResult(double e0, double s, double cbg, List<Suite.Device.NitrateCalibrationPoint> nitratePoints)
            {
                E0 = e0;
                S = s;
                Cbg = cbg;
                NitratePoints = nitratePoints;
                // If E0, S or Cbg is not provided - perform fitting on provided points
                if (E0 == 0 || S == 0 || Cbg == 0)
                {
                    var fit = FitCalibration_Model2(NitratePoints);
                    if (fit != null)
                    {
                        E0 = fit.E0;
                        S = fit.S;
                        Cbg = fit.Cbg;
                    }
                }
            }
        }

        /// <summary>
        /// Model3-specifik fit resultat klasse
        /// </summary>
        public class Model3FitResult
        {
            public double E0 { get; set; }
            public double S { get; set; }
            public double Cbg { get; set; }

            // Lagrer interferent-koefficienterne brugt ved fitting
            public double Kij { get; set; }
            public double Cx { get; set; }
            public double Kij2 { get; set; }
            public double Cx2 { get; set; }

            private readonly List<Suite.Device.NitrateCalibrationPoint> NitratePoints;

            public Model3FitResult(double e0, double s, double cbg)
            {
                E0 = e0;
                S = s;
                Cbg = cbg;
            }

            public Model3FitResult(double e0, double s, double cbg, List<Suite.Device.NitrateCalibrationPoint> nitratePoints,
                double kij = 0.0, double cx = 0.0, double kij2 = 0.0, double cx2 = 0.0)
            {
                E0 = e0;
                S = s;
                Cbg = cbg;
                NitratePoints = nitratePoints;
                Kij = kij;
                Cx = cx;
                Kij2 = kij2;
                Cx2 = cx2;

                // If Cbg is not provided - perform fitting on provided points
                if (Cbg == 0)
                {
                    var fit = NitrateCalibrationHelper.FitCalibration_Model3(NitratePoints, Kij, Cx, Kij2, Cx2);
                    if (fit != null)
                        Cbg = fit.Cbg;
                }
            }

            public Model3FitResult() 
            {
                E0 = 0;
                S = 0;
                Cbg = 0;
            }
        }

        #endregion

        // Simple message box wrapper
        public static void ShowError(string message, string title = "Error")
        {
            // This is a modal alert with an OK button only; setting the cancel content to null
            // hides the cancel button.
            RadWindow.Alert(
                new DialogParameters
                {
                    Header = title,
                    Content = message,
                    OkButtonContent = "OK",
                    CancelButtonContent = null
                });
        }

        /// <summary>
        /// Konverterer nitratmålinger baseret på SensorUnit.
        /// ConvertToNitrateMgN → deler med 0.0140067.
        /// ConvertmgNPerlitrateToMol → deler med 14.0067.
        /// Øvrige enheder returneres uændret i mg-N/L.
        /// </summary>
        /// <param name="mgNPerL">Nitratmåling i mg-N/L</param>
        /// <param name="unit">SensorUnit fra SensorCalibration</param>
        /// <returns>Nitrat i den valgte enhed</returns>
        public static double ConvertNitrateFromMgNPerL(double mgNPerL, SensorUnit unit)
        {
            switch (unit)
            {
                case SensorUnit.umolL:
                    // nitratkonvention
                    return mgNPerL / 0.0140067;

                case SensorUnit.mmolL:
                    // Example: 14.0067 mg-N/L gives 1.
                    return (mgNPerL / 14.0067);

                default:
                    // mg-N/L som det er
                    return mgNPerL;
            }
        }
    }
}
