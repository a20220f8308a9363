using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using MotorTool.Messages;
using MotorTool.Models;
using Suite.Device.Motor.Interface;
using Suite.Module.Common.ViewModels;
using Suite.Module.Common.Views;

namespace MotorTool.ViewModel
{
    /// <summary>
    /// Lists the motors a scan finds and hands the chosen one to the motor control through
    /// SelectedMotorMessage; opens the field device connections and the licence registration.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly IMotorModel _model;
        private IList<IMotorDevice> _motorDevices = new List<IMotorDevice>();
        private IMotorDevice _selectedMotor;

        public MainWindowViewModel(IMotorModel model)
        {
            _model = model;
            FindDevicesCommand = new RelayCommand(FindDevices);
            AddConnectionCommand = new RelayCommand(OpenAddConnection);
            RegisterLicenseCommand = new RelayCommand(OpenRegisterLicense);
        }

        public RelayCommand FindDevicesCommand { get; }
        public RelayCommand AddConnectionCommand { get; }
        public RelayCommand RegisterLicenseCommand { get; }

        public IList<IMotorDevice> MotorDevices
        {
            get => _motorDevices;
            private set => Set(ref _motorDevices, value);
        }

        public IMotorDevice SelectedMotor
        {
            get => _selectedMotor;
            set
            {
                if (Set(ref _selectedMotor, value))
                    MessengerInstance.Send(new SelectedMotorMessage(value));
            }
        }

        /// <summary>
        /// The motors of an earlier scan are disconnected first, so that every scan finds the motors
        /// that are there now; the found ones stream their positions.
        /// </summary>
        private void FindDevices()
        {
            SelectedMotor = null;
            _model.StopStreaming();
            MotorDevices = (_model.FindDevices() ?? Enumerable.Empty<IMotorDevice>()).ToList();
            _model.StartStream();
        }

        /// <summary>
        /// The field device addresses that the scans ask, in the window of the common module with the
        /// view model the locator builds. The tool has no application infrastructure behind the
        /// module's own view model locator, so the window gets its view model and address entry here.
        /// </summary>
        private void OpenAddConnection()
        {
            var view = SimpleIoc.Default.GetInstanceWithoutCaching<AddConnectionview>();
            var context = SimpleIoc.Default.GetInstanceWithoutCaching<AddConnectionViewModel>();
            context.IpAddressContext = (IpAddressView)view.FindName("IpAddressView");
            context.CloseWindow += (sender, e) => view.Close();
            view.DataContext = context;
            view.ShowDialog();
        }

        /// <summary>
        /// The licence and trial registration of the common module; motor scans run only while a
        /// product is licensed or its trial runs. Its view model keeps the application infrastructure
        /// without using it, and the tool has none.
        /// </summary>
        private void OpenRegisterLicense()
        {
            var window = SimpleIoc.Default.GetInstanceWithoutCaching<RegisterLicenseWindow>();
            var context = new RegisterLicenseViewModel(null);
            context.CloseWindow += (sender, e) => window.Close();
            context.LicenseConfirmedValid += (sender, e) => window.Close();
            window.DataContext = context;
            window.ShowDialog();
        }

        public override void Cleanup()
        {
            _model.StopStreaming();
            base.Cleanup();
        }
    }
}
