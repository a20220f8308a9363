using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;

namespace Suite.ProfileAnalysis
{
    /// <summary>
    /// One point of a concentration profile: concentration (µM) as X, depth (µm) as Y.
    /// </summary>
    public class MeasureData
    {
        public double XValue { get; set; }

        public double YValue { get; set; }
    }

    /// <summary>
    /// One zone of a solution: from depth Y1 to depth Y3 (µm) with the rate X3 (nmol cm-3 s-1),
    /// drawn from X1 = 0. Zone is the number of zones of the solution it belongs to.
    /// </summary>
    public class AreaData
    {
        public double X1 { get; set; }

        public double X3 { get; set; }

        public double Y1 { get; set; }

        public double Y3 { get; set; }

        public int Zone { get; set; }
    }

    /// <summary>
    /// A depth interval (µm) with its porosity and sediment diffusivity Ds (cm2 s-1).
    /// </summary>
    public class DiffusionLayer
    {
        public double Start { get; set; }

        public double End { get; set; }

        public double Porosity { get; set; }

        public double Ds { get; set; }
    }

    /// <summary>
    /// The best fit with a given number of zones, and how it compares with one zone less.
    /// </summary>
    public class ZoneSolution
    {
        public int Zones { get; set; }

        public double Sse { get; set; }

        /// <summary>
        /// P of the F test against the solution with one zone less (NaN for one zone).
        /// </summary>
        public double PValue { get; set; }

        public double TopConcentration { get; set; }

        public double BottomConcentration { get; set; }

        public double TopFlux { get; set; }

        public double BottomFlux { get; set; }

        /// <summary>
        /// The rates integrated over depth (nmol cm-2 s-1).
        /// </summary>
        public double IntegratedProduction { get; set; }

        public List<AreaData> Areas { get; set; }

        public List<MeasureData> SimulatedProfile { get; set; }
    }

    /// <summary>
    /// Fits a measured steady-state profile with zones of constant net production rate:
    /// d/dx(por·Ds·dC/dx) + R(x) = 0, C in µM (nmol cm-3), depth in µm, flux downwards in
    /// nmol cm-2 s-1. For each zone count up to the maximum, every division of the depth range at
    /// the measured depths (zones no thinner than the minimum width) is tried and the one with the
    /// least squared error kept; an F test tells whether a zone more fits significantly better.
    /// Boundary conditions fix two of the top and bottom concentrations and fluxes.
    /// </summary>
    public class ProfileAnalyzer
    {
        public const string ConcentrationTopBottom = "Concentration top and bottom";
        public const string ConcentrationFluxTop = "Concentration and flux top";
        public const string ConcentrationFluxBottom = "Concentration and flux bottom";
        public const string ConcentrationTopFluxBottom = "Concentration top, flux bottom";
        public const string FluxTopConcentrationBottom = "Flux top, concentration bottom";

        public static readonly IList<string> BoundaryConditions = new[]
        {
            ConcentrationTopBottom, ConcentrationFluxTop, ConcentrationFluxBottom, ConcentrationTopFluxBottom, FluxTopConcentrationBottom
        };

        /// <summary>
        /// Solutions whose extra zone is significant at this level are preferred.
        /// </summary>
        public const double SignificanceLevel = 0.01;

        private const double CmPerUm = 1e-4;

        private readonly List<DiffusionLayer> _layers;

        public ProfileAnalyzer(IEnumerable<DiffusionLayer> layers)
        {
            _layers = layers.OrderBy(l => l.Start).ToList();
            if (_layers.Count == 0)
                throw new ArgumentException("No diffusivity given");
        }

        public double StartDepth { get; set; }

        public double EndDepth { get; set; }

        public int MaxZones { get; set; } = 1;

        public double MinZoneWidth { get; set; }

        public string BoundaryCondition { get; set; } = ConcentrationTopBottom;

        public double TopConcentration { get; set; }

        public double TopFlux { get; set; }

        public double BottomConcentration { get; set; }

        public double BottomFlux { get; set; }

        /// <summary>
        /// One solution per zone count, from one zone up to MaxZones (as far as the data allow).
        /// </summary>
        public List<ZoneSolution> Analyze(IEnumerable<MeasureData> observed)
        {
            var data = observed.Where(d => d.YValue >= StartDepth && d.YValue <= EndDepth).OrderBy(d => d.YValue).ToList();
            var candidates = data.Select(d => d.YValue).Where(y => y > StartDepth && y < EndDepth).Distinct().ToList();
            var solutions = new List<ZoneSolution>();
            for (var zones = 1; zones <= MaxZones; zones++)
            {
                double[] best = null;
                double[] bestBounds = null;
                var bestSse = double.PositiveInfinity;
                foreach (var inner in Combinations(candidates, zones - 1))
                {
                    var bounds = new[] { StartDepth }.Concat(inner).Concat(new[] { EndDepth }).ToArray();
                    if (Enumerable.Range(0, zones).Any(i => bounds[i + 1] - bounds[i] < MinZoneWidth))
                        continue;
                    double sse;
                    var parameters = Fit(data, bounds, out sse);
                    if (parameters != null && sse < bestSse)
                    {
                        bestSse = sse;
                        best = parameters;
                        bestBounds = bounds;
                    }
                }
                if (best == null)
                    break;
                solutions.Add(CreateSolution(best, bestBounds, bestSse, data.Count, solutions.LastOrDefault()));
            }
            return solutions;
        }

        /// <summary>
        /// The fewest zones after which a further zone is no longer significant.
        /// </summary>
        public static ZoneSolution Preferred(IList<ZoneSolution> solutions)
        {
            var preferred = solutions.FirstOrDefault();
            foreach (var solution in solutions.Skip(1))
            {
                if (!(solution.PValue < SignificanceLevel))
                    break;
                preferred = solution;
            }
            return preferred;
        }

        private static IEnumerable<double[]> Combinations(IList<double> items, int count, int start = 0)
        {
            if (count == 0)
            {
                yield return new double[0];
                yield break;
            }
            for (var i = start; i <= items.Count - count; i++)
                foreach (var rest in Combinations(items, count - 1, i + 1))
                    yield return new[] { items[i] }.Concat(rest).ToArray();
        }

        /// <summary>
        /// Least squares for (C top, F top, R1..Rn) under the two boundary conditions, where
        /// F = por·Ds·dC/dx, so C(x) = C0 + F0·A(x) - sum Rj·Bj(x). Null when singular.
        /// </summary>
        private double[] Fit(IList<MeasureData> data, double[] bounds, out double sse)
        {
            var zones = bounds.Length - 1;
            var size = zones + 2;
            var design = Matrix<double>.Build.Dense(data.Count, size);
            for (var i = 0; i < data.Count; i++)
                design.SetRow(i, Row(data[i].YValue, bounds));
            var y = Vector<double>.Build.Dense(data.Select(d => d.XValue).ToArray());
            var constraints = Constraints(bounds);
            var kkt = Matrix<double>.Build.Dense(size + constraints.Count, size + constraints.Count);
            kkt.SetSubMatrix(0, 0, 2 * design.TransposeThisAndMultiply(design));
            var rhs = Vector<double>.Build.Dense(size + constraints.Count);
            rhs.SetSubVector(0, size, 2 * design.TransposeThisAndMultiply(y));
            for (var c = 0; c < constraints.Count; c++)
            {
                kkt.SetRow(size + c, 0, size, constraints[c].Item1);
                kkt.SetColumn(size + c, 0, size, constraints[c].Item1);
                rhs[size + c] = constraints[c].Item2;
            }
            var solution = kkt.Solve(rhs).SubVector(0, size);
            sse = (design * solution - y).Sum(r => r * r);
            if (solution.Any(v => double.IsNaN(v) || double.IsInfinity(v)))
                return null;
            return solution.ToArray();
        }

        private List<Tuple<Vector<double>, double>> Constraints(double[] bounds)
        {
            var size = bounds.Length + 1;
            var topConcentration = Vector<double>.Build.Dense(size);
            topConcentration[0] = 1;
            var topFlux = Vector<double>.Build.Dense(size);
            topFlux[1] = -1;
            var bottomConcentration = Vector<double>.Build.Dense(Row(EndDepth, bounds));
            var bottomFlux = Vector<double>.Build.Dense(size);
            bottomFlux[1] = -1;
            for (var j = 0; j < bounds.Length - 1; j++)
                bottomFlux[j + 2] = (bounds[j + 1] - bounds[j]) * CmPerUm;
            var list = new List<Tuple<Vector<double>, double>>();
            switch (BoundaryCondition)
            {
                case ConcentrationTopBottom:
                    list.Add(Tuple.Create(topConcentration, TopConcentration));
                    list.Add(Tuple.Create(bottomConcentration, BottomConcentration));
                    break;
                case ConcentrationFluxTop:
                    list.Add(Tuple.Create(topConcentration, TopConcentration));
                    list.Add(Tuple.Create(topFlux, TopFlux));
                    break;
                case ConcentrationFluxBottom:
                    list.Add(Tuple.Create(bottomConcentration, BottomConcentration));
                    list.Add(Tuple.Create(bottomFlux, BottomFlux));
                    break;
                case ConcentrationTopFluxBottom:
                    list.Add(Tuple.Create(topConcentration, TopConcentration));
                    list.Add(Tuple.Create(bottomFlux, BottomFlux));
                    break;
                case FluxTopConcentrationBottom:
                    list.Add(Tuple.Create(topFlux, TopFlux));
                    list.Add(Tuple.Create(bottomConcentration, BottomConcentration));
                    break;
            }
            return list;
        }

        /// <summary>
        /// The coefficients of C(x): 1, A(x) = integral of 1/(por·Ds), and -Bj(x) = -integral of
        /// Lj/(por·Ds), Lj(s) being the part of zone j above s (cm), integrated piece by piece
        /// between the zone and layer bounds, on which por·Ds is constant and Lj linear.
        /// </summary>
        private double[] Row(double depth, double[] bounds)
        {
            var zones = bounds.Length - 1;
            var row = new double[zones + 2];
            row[0] = 1;
            var breaks = bounds.Concat(_layers.Select(l => l.Start)).Concat(_layers.Select(l => l.End))
                .Where(b => b > StartDepth && b < depth).Concat(new[] { StartDepth, depth }).Distinct().OrderBy(b => b).ToList();
            for (var p = 0; p + 1 < breaks.Count; p++)
            {
                var u = breaks[p];
                var v = breaks[p + 1];
                var k = Diffusivity((u + v) / 2);
                var width = (v - u) * CmPerUm;
                row[1] += width / k;
                for (var j = 0; j < zones; j++)
                {
                    var lu = (Math.Min(Math.Max(u, bounds[j]), bounds[j + 1]) - bounds[j]) * CmPerUm;
                    var lv = (Math.Min(Math.Max(v, bounds[j]), bounds[j + 1]) - bounds[j]) * CmPerUm;
                    row[j + 2] -= (lu + lv) / 2 * width / k;
                }
            }
            return row;
        }

        /// <summary>
        /// por·Ds at a depth: the layer holding it, else the nearest one.
        /// </summary>
        private double Diffusivity(double depth)
        {
            var layer = _layers.FirstOrDefault(l => depth >= l.Start && depth < l.End)
                        ?? (depth < _layers[0].Start ? _layers[0] : _layers[_layers.Count - 1]);
            return layer.Porosity * layer.Ds;
        }

        private ZoneSolution CreateSolution(double[] parameters, double[] bounds, double sse, int points, ZoneSolution previous)
        {
            var zones = bounds.Length - 1;
            Func<double, double> concentration = x => Row(x, bounds).Zip(parameters, (a, b) => a * b).Sum();
            var production = Enumerable.Range(0, zones).Sum(j => parameters[j + 2] * (bounds[j + 1] - bounds[j]) * CmPerUm);
            var solution = new ZoneSolution
            {
                Zones = zones,
                Sse = sse,
                PValue = double.NaN,
                TopConcentration = concentration(StartDepth),
                BottomConcentration = concentration(EndDepth),
                TopFlux = -parameters[1],
                BottomFlux = -(parameters[1] - production),
                IntegratedProduction = production,
                Areas = Enumerable.Range(0, zones).Select(j => new AreaData
                {
                    X1 = 0,
                    X3 = parameters[j + 2],
                    Y1 = bounds[j],
                    Y3 = bounds[j + 1],
                    Zone = zones
                }).ToList(),
                SimulatedProfile = Enumerable.Range(0, 101).Select(i => StartDepth + (EndDepth - StartDepth) * i / 100)
                    .Select(x => new MeasureData { XValue = concentration(x), YValue = x }).ToList()
            };
            if (previous != null)
            {
                // Each zone more adds a rate and a zone bound.
                var freedom = points - (2 * zones + 1);
                if (freedom > 0 && sse > 0)
                {
                    var f = (previous.Sse - sse) / 2 / (sse / freedom);
                    solution.PValue = f <= 0 ? 1 : 1 - FisherSnedecor.CDF(2, freedom, f);
                }
                else
                {
                    solution.PValue = sse <= 0 && previous.Sse > 0 ? 0 : 1;
                }
            }
            return solution;
        }
    }
}
