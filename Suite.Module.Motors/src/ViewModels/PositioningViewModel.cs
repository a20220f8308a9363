/*
 * Shows one motor, chosen by axis, for positioning. SetMotor looks the device up through the
 * device manager and wraps it in a new MotorModel and MotorViewModel. Assigning Motor then resets
 * the three field labels, switching them from position wording to depth wording for the Z axis.
 */
using System.Linq.Expressions;
using Suite.Device.Enums;
using Suite.Device.Motor.Interface;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Motors.Models;

namespace Suite.Module.Motors.ViewModels
{
    public class PositioningViewModel : ViewModelBase
    {
        private readonly IDeviceManager _deviceManager;
        private MotorViewModel _motor;

        public MotorViewModel Motor
        {
            get { return _motor; }
            set
            {
                _motor = value;
                OnPropertyChanged(() => Motor);
                // IsEnabled depends on Motor, so it is raised too.
                OnPropertyChanged(() => IsEnabled);

                // Defaults are set first and overwritten for Z, so switching from Z to another
                // axis restores the position labels.
                ActualContent = "Actual position[µm]";
                NewContent = "New position[µm]";
                TargetContent = "Target position[µm]";
                // Compares the axis name as text, since MotorViewModel exposes Axis as a string.
                if (_motor.Axis == MotorAxis.Z.ToString())
                {
                    NewContent = "New depth[µm]";
                    ActualContent = "Actual depth[µm]";
                    TargetContent = "Target depth[µm]";
                }
            }
        }

        public bool IsEnabled
        {
            // False until SetMotor finds a device.
            get { return Motor != null; }
        }

        private string _newContent;

        public string ActualContent
        {
            get { return _actualContent; }
            set
            {
                _actualContent = value;
                OnPropertyChanged(() => ActualContent);
            }
        }

        public string NewContent
        {
            get { return _newContent; }
            set
            {
                _newContent = value;
                OnPropertyChanged(() => NewContent);
            }

        }
        private string _actualContent;

        public string TargetContent
        {
            get { return _targetContent; }
            set
            {
                _targetContent = value;
                OnPropertyChanged(() => TargetContent);
            }
        }

        private string _targetContent;

        public int TargetPosition
        {
            // Reads through Motor, so it throws while Motor is null; no change notification is
            // raised for it here.
            get { return Motor.TargetPosition; }
        }

        public PositioningViewModel(IDeviceManager deviceManager)
        {
            _deviceManager = deviceManager;
        }

        public void SetMotor(MotorAxis axis)
        {
            var motorDevice = _deviceManager.MotorsHelper.GetMotor(axis);

            // If no motor is configured for the axis, the current Motor is kept.
            if (motorDevice == null) return;

            // Each call builds a new model and view model, even for the same device.
            var motorModel = new MotorModel(motorDevice);
            Motor = new MotorViewModel(motorModel);
        }
    }
}
