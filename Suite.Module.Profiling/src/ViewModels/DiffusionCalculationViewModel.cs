/*
 * Computes a diffusion value from Temperature and Salinity, and lets a dialog report its outcome
 * through events. Setting either input recalculates Diffusion at once, rounded to three decimals.
 * The close and save commands only raise CloseWindow or SetConcentration. A host such as
 * DsAndThetaViewModel subscribes to those events, reads Diffusion and closes its own window.
 */
using Suite.Utilities.ViewModel;
using System;
using System.Windows.Input;
using Suite.Infrastructure.ViewModels;

namespace Suite.Module.Profiling.ViewModels
{
    public class DiffusionCalculationViewModel : ViewModelBase
    {
        private bool _canCancel = true;

        #region Event Delegates
        public event EventHandler CloseWindow;
        public event EventHandler SetConcentration;
        #endregion

        public ICommand CloseWindowCommand { get; private set; }
        public ICommand SaveConcentrationCommand { get; private set; }

        #region Properties
        public bool CanCancel
        {
            get { return _canCancel; }
            set
            {
                _canCancel = value;
                OnPropertyChanged(() => CanCancel);
            }
        }

        private double _temperature;
        public double Temperature
        {
            get { return _temperature; }
            set
            {
                _temperature = value;
                OnPropertyChanged(() => Temperature);
                UpdateConcentration();
            }
        }

        private double _salinity;
        public double Salinity
        {
            get { return _salinity; }
            set
            {
                _salinity = value;
                OnPropertyChanged("Salinity");
                UpdateConcentration();
            }
        }

        private double _diffusion;
        public double Diffusion
        {
            get { return _diffusion; }
            set
            {
                _diffusion = value;
                OnPropertyChanged(() => Diffusion);
            }
        }
        #endregion
        #region Constructor

        public DiffusionCalculationViewModel()
        {
            // Going through the setter means Diffusion is already computed here, with Salinity
            // still 0, before any binding reads it.
            Temperature = 20;
            CloseWindowCommand = new RelayCommand(param => Close());
            SaveConcentrationCommand = new RelayCommand(param => Save());
        }
        #endregion

        /// <summary>
        /// Public so a host can refresh Diffusion right before showing the dialog; rounding keeps
        /// three decimals, e.g. 1.23456 becomes 1.235.
        /// </summary>
        public void UpdateConcentration()
        {
            Diffusion = Math.Round(CalculateDiffusion(Temperature, Salinity), 3);
        }

        /// <summary>
        /// The numerator depends on the inputs only through temperature + 273.15, the
        /// Celsius-to-Kelvin shift. The denominator is a polynomial in temperature and salinity,
        /// multiplied by 283.15. The quotient is then scaled by 100000, so the caller rounds an
        /// already scaled value.
        /// </summary>
        private double CalculateDiffusion(double temperature, double salinity)
        {
            return (15.7e-6 * (1.17701 + 0.0014467 * Math.Pow(10, 2) - 1.6826e-5 * Math.Pow(10, 3) - 1.85077116e-4 + 9.5182e-8 * Math.Pow(1.0332, 2) + 0 + 0 * (0.00048429 - 4.7172e-6 * Math.Pow(10, 2) + 7.5986e-8 * Math.Pow(10, 3)) + 1.0332 * (0.000135500000000000 - 2.5853e-7 * Math.Pow(10, 2)) - Math.Pow(1.0332, 2) * (6.0833e-8 - 1.1652e-10 * Math.Pow(10, 2))) * (temperature + 273.15)) /
                 ((1.79 - 0.061299 * temperature + 0.0014467 * Math.Pow(temperature, 2) - 1.6826e-5 * Math.Pow(temperature, 3) - 1.85077116e-4 + 9.5182e-8 * Math.Pow(1.0332, 2) + 0.00247270 * salinity + salinity * (4.8429e-5 * temperature - 4.7172e-6 * Math.Pow(temperature, 2) + 7.5986e-8 * Math.Pow(temperature, 3)) + 1.0332 * (1.35500000000000e-5 * temperature - 2.5853e-7 * Math.Pow(temperature, 2)) - Math.Pow(1.0332, 2) * (6.0833e-9 * temperature - 1.1652e-10 * Math.Pow(temperature, 2))) * 283.15) * 100000;
        }

        private void Save()
        {
            // The event arguments are null; receivers read Diffusion from the model they hold
            // rather than from the event.
            SetConcentration?.Invoke(this, null);
        }

        private void Close()
        {
            CloseWindow?.Invoke(this, null);
        }
    }
}
