/*
 * Presents the model's motors as MotorViewModel rows and offers commands to scan for hardware
 * motors and to add or remove virtual motors on X, Y or Z. Commands forward to IMotorsModel. The
 * rows are rebuilt only when the model raises MotorsUpdated, which also clears the busy flag set
 * at construction in New mode or when a scan starts. Row events keep each axis unique across rows
 * and push a changed LED colour to that row's device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Suite.Device.Enums;
using Suite.Foundation;
using Suite.Device.Plugins;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using License = Suite.Foundation.License;
using Suite.Module.Motors.Models;

namespace Suite.Module.Motors.ViewModels
{
    public class MotorsViewModel : ViewModelBase
    {
        readonly IAppInfrastructure _appInfrastructure;
        readonly IMotorsModel _model;
        
        private ObservableCollection<MotorViewModel> _motors;
        private bool _isBusy;
        /// <summary>
        /// True only when the product is licensed and the application is in New mode.
        /// </summary>
        public bool IsEnabled => License.IsProductLicenced
                && _appInfrastructure.AppMode == AppMode.New;

        /// <summary>
        /// True when at least one row is in manual mode; an empty list gives false.
        /// </summary>
        public bool CanRemoveMotor
        {
            get
            {
                var canRemove = false;
                foreach (var m in Motors)
                {
                    if (m.ModeManual)
                    {
                        canRemove = true;
                    }
                }
                return canRemove;
            }
        }

        public bool IsHiddenOnLoad => _appInfrastructure.AppMode == AppMode.Loaded;

        public ObservableCollection<MotorViewModel> Motors
        {
            get => _motors;
            set
            {
                _motors = value;
                OnPropertyChanged(() => Motors);
            }
        }

        public MotorAxis SelectedVirtualMotorAxis { get; set; }

        public ICommand ScanMotorsCommand { get; set; }
        public ICommand AddVirtualMotorCommand { get; set; }
        public ICommand RemoveVirtualMotorCommand { get; set; }

        /// <summary>
        /// Builds a new list on each read holding X, Y and Z; Unknown is not offered for virtual
        /// motors.
        /// </summary>
        public IList<MotorAxis> VirtualAxis
        {
            get
            {
                var axis = new List<MotorAxis>
                {
                    MotorAxis.X,
                    MotorAxis.Y,
                    MotorAxis.Z
                };

                return axis;
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        public MotorsViewModel(IAppInfrastructure appInfrastructure,
            IMotorsModel model)
        {
            _appInfrastructure = appInfrastructure;
            _model = model;

            Motors = new ObservableCollection<MotorViewModel>();

            // Subscribed before the model is asked to load, so an update raised during that call
            // still rebuilds the rows.
            _model.MotorsUpdated += (e,m) => Load();

            ScanMotorsCommand = new RelayCommand(
                param => ScanMotors(), CanScanMotors);

            AddVirtualMotorCommand = new RelayCommand(
                param => AddManualMotor(), CanAddManualMotor);

            RemoveVirtualMotorCommand = new RelayCommand(
                param => RemoveManualMotor());

            // In New mode nothing is loaded here and the view stays busy until the model reports
            // motors; in any other mode the model loads at once.
            if (_appInfrastructure.AppMode == AppMode.New)
            {
                IsBusy = true;
            }
            else
            {
                _model.Load();
            }
        }

        public void Save()
        {
            _model.Save();
            OnPropertyChanged(() => IsEnabled);
        }

        /// <summary>
        /// Rebuilds the rows from the model: motors whose device is a Device.Motor.MotorDevice come
        /// first, then every other motor as a virtual row. A null model list leaves the rows empty.
        /// </summary>
        void Load()
        {
            IsBusy = false;
            Motors.Clear();

            if (_model.Motors == null) return;

            // add known motors first.
            foreach (var motor in _model.Motors)
            {

                if (!(motor.MotorDevice is Device.Motor.MotorDevice)) continue;
                var newMotor = new MotorViewModel(motor)
                {
                    SelectedAxis = motor.Axis,
                    DeviceDescription = motor.MotorDevice.DeviceDescription,
                    SelectedLedColor = motor.MotorDevice.MotorLed
                };

                newMotor.MotorAxisChanged += OnMotorAxisChanged;
                newMotor.MotorChannelLedColorChanged += OnChannelLedColorChanged;

                Motors.Add(newMotor);
            }

            // add virtual motors second.
            foreach (var motor in _model.Motors)
            {
                if (motor.MotorDevice as Device.Motor.MotorDevice != null) continue;

                var newMotor = new MotorViewModel(motor)
                {
                    SelectedAxis = motor.Axis,
                    DeviceDescription = motor.MotorDevice.DeviceDescription,
                    SelectedLedColor = motor.MotorDevice.MotorLed
                };

                newMotor.MotorAxisChanged += OnMotorAxisChanged;
                newMotor.MotorChannelLedColorChanged += OnChannelLedColorChanged;

                // A virtual row whose axis text matches a row already added loses its axis; for
                // example a hardware motor on X followed by a virtual X leaves the virtual row on
                // Unknown.
                if (Motors.Any(entry => entry.Axis==motor.Axis.ToString()))
                    newMotor.SelectedAxis = MotorAxis.Unknown;

                Motors.Add(newMotor);
            }
        }

        private void OnChannelLedColorChanged(object sender,EventArgs e)
        {
            var led = sender as MotorViewModel;
            if (led == null) return;

            led.Model.MotorDevice.SetLedColor(led.SelectedLedColor);

            foreach (var channel in Motors)
            {
                if (led == channel) continue;
                var newColor = led.SelectedLedColor;
                var colorChannel = channel.SelectedLedColor;
            }
        }

        /// <summary>
        /// Keeps each axis on at most one row: when a row picks an axis, every other row on that
        /// axis is reset to Unknown. With A on X and B on Y, choosing X for B moves A to Unknown.
        /// </summary>
        void OnMotorAxisChanged(object sender, EventArgs e)
        {
            var motor = sender as MotorViewModel;
            if (motor == null) return;

            foreach (var entry in Motors)
            {
                if (motor==entry) continue;
                if (motor.SelectedAxis != entry.SelectedAxis) continue;
                
                // The flag is raised only for this assignment and lowered again straight after it.
                entry.DisableAxisChangedEvent = true;
                entry.SelectedAxis = MotorAxis.Unknown;
                entry.DisableAxisChangedEvent = false;

            }
            
        }


        void RemoveManualMotor()
        {
            _model.RemoveManualMotor(SelectedVirtualMotorAxis);
            // The row list itself changes only when the model raises MotorsUpdated; here only
            // CanRemoveMotor is re-announced.
            OnPropertyChanged(() => CanRemoveMotor);
        }

        void ScanMotors()
        {
            // Both flags are set before the scan starts: while IsScanning is true the scan command
            // is disabled, and IsBusy stays set until the next Load.
            IsBusy = true;
            _model.IsScanning = true;
            _model.ScanMotors();
        }

        bool CanScanMotors(object obj)
        {
            return _appInfrastructure.AppMode == AppMode.New
                && !_model.IsScanning;
        }

        void AddManualMotor()
        {
            _model.AddManualMotor(SelectedVirtualMotorAxis);
            OnPropertyChanged(() => CanRemoveMotor);
        }

        /// <summary>
        /// Allows adding only in New mode, for an axis other than Unknown that the model has no
        /// motor on yet; for example, Z selected while the model already holds Z gives false.
        /// </summary>
        bool CanAddManualMotor(object o)
        {
            if (_appInfrastructure.AppMode != AppMode.New) return false;

            if (SelectedVirtualMotorAxis != MotorAxis.Unknown)
            {
                if (Motors != null && !_model.IsMotorAdded(SelectedVirtualMotorAxis))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
