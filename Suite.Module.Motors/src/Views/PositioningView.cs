/*
 * User control for one motor position; its MotorAxis property passes each axis it is given on to
 * the PositioningViewModel held in DataContext.
 */
using Suite.Device.Enums;
using Suite.Module.Motors.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Module.Motors.Views
{
    /// <summary>
    /// Interaction logic for PositioningView.xaml
    /// </summary>
    public partial class PositioningView : UserControl
    {
        private MotorAxis _motorAxis;

        /// <summary>
        /// Gets or sets the motor axis for this position
        /// </summary>
        public MotorAxis MotorAxis
        {
            get => _motorAxis;
            set
            {
                _motorAxis = value;
                // DataContext must already hold a PositioningViewModel when this setter runs, so
                // the axis reaches the view model each time it is set.
                var vm = (PositioningViewModel)DataContext;
                vm.SetMotor(_motorAxis);
            }
        }

        public PositioningView()
        {
            InitializeComponent();
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = (PositioningViewModel)DataContext;
            if (vm == null) return;
            var dummy = vm.Motor;
        }
    }
}
