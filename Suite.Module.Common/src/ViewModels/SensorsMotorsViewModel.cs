/*
 * Holds the content for a sensors panel and for one panel per motor axis (X, Y and Z), plus a
 * visibility for each axis and one for the motor controls as a whole. Assigning an axis content
 * asks the device manager's MotorsHelper whether that axis has motors and sets its Exist property
 * to Visible or Collapsed. That check runs only when content is assigned. Within this class,
 * MotorsControlVisibility is set only by VerifyControls.
 */
using Suite.Device.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using System.Linq.Expressions;
using System.Windows;

namespace Suite.Module.Common.ViewModels
{
    public class SensorsMotorsViewModel : ViewModelBase
    {
        /// <summary>
        /// Stored by the constructor and queried on every motor content assignment and every
        /// HasMotors read.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        private object _sensorsContent;
        private object _motorXContent;
        private object _motorYContent;
        private object _motorZContent;
        private Visibility _motorXExist;
        private Visibility _motorYExist;
        private Visibility _motorZExist;
        private Visibility _motorsControlVisibility;

        public object SensorsContent
        {
            get { return _sensorsContent; }
            set
            {
                _sensorsContent = value;
                OnPropertyChanged(() => SensorsContent);
            }
        }

        public object MotorXContent
        {
            get { return _motorXContent; }
            set
            {
                _motorXContent = value;

                OnPropertyChanged(() => MotorXContent);

                // Collapsed rather than Hidden, so an axis without motors takes no layout space.
                if (_deviceManager.MotorsHelper.HasMotors(MotorAxis.X))
                    MotorXExist = Visibility.Visible;
                else
                    MotorXExist = Visibility.Collapsed;
            }
        }

        public object MotorYContent
        {
            get { return _motorYContent; }
            set
            {
                _motorYContent = value;
                OnPropertyChanged(() => MotorYContent);

                // The Y axis follows the same rule as X, checked against MotorAxis.Y.
                if (_deviceManager.MotorsHelper.HasMotors(MotorAxis.Y))
                    MotorYExist = Visibility.Visible;
                else
                    MotorYExist = Visibility.Collapsed;
            }
        }

        public object MotorZContent
        {
            get { return _motorZContent; }
            set
            {
                _motorZContent = value;
                OnPropertyChanged(() => MotorZContent);

                // The Z axis follows the same rule as X, checked against MotorAxis.Z.
                if (_deviceManager.MotorsHelper.HasMotors(MotorAxis.Z))
                    MotorZExist = Visibility.Visible;
                else
                    MotorZExist = Visibility.Collapsed;
            }
        }

        public Visibility MotorXExist
        {
            get { return _motorXExist; }
            set
            {
                _motorXExist = value;
                OnPropertyChanged(() => MotorXExist);
            }
        }

        public Visibility MotorYExist
        {
            get { return _motorYExist; }
            set
            {
                _motorYExist = value;
                OnPropertyChanged(() => MotorYExist);
            }
        }

        public Visibility MotorZExist
        {
            get { return _motorZExist; }
            set
            {
                _motorZExist = value;
                OnPropertyChanged(() => MotorZExist);
            }
        }

        public Visibility MotorsControlVisibility
        {
            get { return _motorsControlVisibility; }
            set
            {
                _motorsControlVisibility = value;
                OnPropertyChanged(() => MotorsControlVisibility);
            }
        }

        /// <summary>
        /// True if any axis has motors; the || stops querying at the first axis that does, for
        /// example X.
        /// </summary>
        public bool HasMotors
        {
            get
            {
                return _deviceManager.MotorsHelper.HasMotors(MotorAxis.X) ||
                       _deviceManager.MotorsHelper.HasMotors(MotorAxis.Y) ||
                       _deviceManager.MotorsHelper.HasMotors(MotorAxis.Z);
            }
        }

        /// <summary>
        /// Collapses the whole motor area when no axis reports motors, and shows it otherwise.
        /// </summary>
        public void VerifyControls()
        {
            if (HasMotors)
                MotorsControlVisibility = Visibility.Visible;
            else
                MotorsControlVisibility = Visibility.Collapsed;
        }

        public SensorsMotorsViewModel(IDeviceManager deviceManager)
        {
            _deviceManager = deviceManager;
        }
    }
}
