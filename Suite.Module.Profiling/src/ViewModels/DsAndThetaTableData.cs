/*
 * One zone row of the DS and theta table. Porosity is kept to two decimals and
 * DiffusionCoefficient to eight, and both raise property changes. Only a Porosity change raises
 * RefreshCalculation, after its notification, so the owner can recompute coefficients.
 * Math.Round's default midpoint-to-even rule turns 0.125 into 0.12.
 */
using System;
using Suite.Infrastructure.ViewModels;

namespace Suite.Module.Profiling.ViewModels
{
    public class DsAndThetaTableData : ViewModelBase
    {
        public event EventHandler RefreshCalculation;

        public int Start { get; set; }
        public int End { get; set; }

        public double Porosity
        {
            get { return _porosity; }
            set
            {
                _porosity = Math.Round(value, DefaultDecimals);
                OnPropertyChanged(() => Porosity);

                if (RefreshCalculation != null)
                {
                    RefreshCalculation(this, null);
                }
            }
        }
        private double _porosity;

        public double DiffusionCoefficient
        {
            get { return _diffusionCoefficient; }
            set
            {
                _diffusionCoefficient = Math.Round(value, MaxDecimals);
                OnPropertyChanged(() => DiffusionCoefficient);
            }
        }
        private double _diffusionCoefficient;

        private const int MaxDecimals = 8;
        private const int DefaultDecimals = 2;
    }
}
