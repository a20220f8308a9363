/*
 * Holds the motor choices for a profiling run and keeps them consistent with the motors the
 * experiment has. X and Y each have three mutually exclusive states held in two flags, with none
 * meaning both are false; Z is either motor or manual. A request for motor mode is forced false
 * when GetMotor finds no non-manual motor on that axis. Every change notifies all the flags and
 * raises SettingsChanged, and UpdateMotors repeats the check whenever the motors model reports new
 * motors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Motor.Enums;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Motors.Models;

namespace Suite.Module.Profiling.ViewModels
{
    /// <summary>
    /// How each motor takes part in a profiling run: Z steps through the depths by motor or by
    /// hand; X and Y walk their grid (start, end, step in µm) by motor, by hand, or stay still.
    /// A motorised axis needs a motor of that axis among the experiment's motors.
    /// </summary>
    public class MotorSettingsViewModel : ViewModelBase
    {
        private readonly IMotorsModel _motorsModel;
        private bool _moveZMotor;
        private bool _moveXMotor;
        private bool _moveXManual;
        private bool _moveYMotor;
        private bool _moveYManual;
        private bool _isMotorSettingsUiEnabled = true;

        public MotorSettingsViewModel(IMotorsModel motorsModel)
        {
            _motorsModel = motorsModel;
            // The motor list and flags are refreshed every time the motors model reports a change.
            _motorsModel.MotorsUpdated += (sender, e) => UpdateMotors();
            // The default grid on each axis runs from 0 to 100 in 100 µm steps, giving positions 0
            // and 100.
            StepSizeX = 100;
            StepSizeY = 100;
            EndX = 100;
            EndY = 100;
            // Z therefore starts motorised whenever a motor is available.
            UpdateMotors();
        }

        public event EventHandler SettingsChanged;

        public List<MotorModel> ProfileMotors { get; private set; } = new List<MotorModel>();

        public int StartX { get; set; }
        public int EndX { get; set; }
        public int StepSizeX { get; set; }
        public int StartY { get; set; }
        public int EndY { get; set; }
        public int StepSizeY { get; set; }

        public bool MoveZMotor
        {
            get { return _moveZMotor; }
            // Asking for true without a non-manual Z motor leaves the flag false. The
            // notifications still fire, so the view reverts.
            set { _moveZMotor = value && HasMotor(MotorAxis.Z); Changed(); }
        }

        public bool MoveZManual
        {
            get { return !_moveZMotor; }
            set { MoveZMotor = !value; }
        }

        public bool MoveXMotor
        {
            get { return _moveXMotor; }
            // Turning motor on clears manual. Turning it off leaves manual as it was, so both
            // being false means none.
            set { _moveXMotor = value && HasMotor(MotorAxis.X); _moveXManual &= !_moveXMotor; Changed(); }
        }

        public bool MoveXManual
        {
            get { return _moveXManual; }
            // Manual is not checked against the available motors. Setting it false while motor is
            // off gives none.
            set { _moveXManual = value; _moveXMotor &= !value; Changed(); }
        }

        public bool MoveXNone
        {
            get { return !_moveXMotor && !_moveXManual; }
            // Assigning false does nothing; the axis leaves none only when motor or manual is
            // chosen.
            set { if (value) { _moveXMotor = _moveXManual = false; Changed(); } }
        }

        public bool MoveYMotor
        {
            get { return _moveYMotor; }
            set { _moveYMotor = value && HasMotor(MotorAxis.Y); _moveYManual &= !_moveYMotor; Changed(); }
        }

        public bool MoveYManual
        {
            get { return _moveYManual; }
            set { _moveYManual = value; _moveYMotor &= !value; Changed(); }
        }

        public bool MoveYNone
        {
            get { return !_moveYMotor && !_moveYManual; }
            set { if (value) { _moveYMotor = _moveYManual = false; Changed(); } }
        }

        public bool IsMotorSettingsUiEnabled
        {
            get { return _isMotorSettingsUiEnabled; }
            set
            {
                _isMotorSettingsUiEnabled = value;
                OnPropertyChanged(() => IsMotorSettingsUiEnabled);
            }
        }

        public MotorModel GetMotor(MotorAxis axis)
        {
            // Only motors whose mode is not Manual count; the first one on the axis is returned.
            return ProfileMotors.FirstOrDefault(m => m.Axis == axis && m.MotorMode != MotorMode.Manual);
        }

        private bool HasMotor(MotorAxis axis)
        {
            return GetMotor(axis) != null;
        }

        /// <summary>
        /// Takes the experiment's motors again; Z is moved by its motor whenever there is one.
        /// </summary>
        private void UpdateMotors()
        {
            ProfileMotors = _motorsModel.Motors?.ToList() ?? new List<MotorModel>();
            // Z is re-derived on every update, so a manual Z choice is switched back to motor when
            // one is available. X and Y keep their motor choice only if a motor is still there,
            // and their manual flags are left untouched.
            _moveZMotor = HasMotor(MotorAxis.Z);
            _moveXMotor &= HasMotor(MotorAxis.X);
            _moveYMotor &= HasMotor(MotorAxis.Y);
            Changed();
        }

        private void Changed()
        {
            // All flags are notified every time because one setter can change its sibling flags
            // too.
            OnPropertyChanged(() => MoveZMotor);
            OnPropertyChanged(() => MoveZManual);
            OnPropertyChanged(() => MoveXMotor);
            OnPropertyChanged(() => MoveXManual);
            OnPropertyChanged(() => MoveXNone);
            OnPropertyChanged(() => MoveYMotor);
            OnPropertyChanged(() => MoveYManual);
            OnPropertyChanged(() => MoveYNone);
            SettingsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
