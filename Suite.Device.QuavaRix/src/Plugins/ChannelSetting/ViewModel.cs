/*
 * Keeps an LED colour choice for one device in a WPF settings window. Boolean colour flags bound
 * from the view replace the selected brush, the Set command pushes that brush to the device
 * through SetLedColor, and the Close command sets DialogResult and announces it through
 * PropertyChanged. Until a flag is turned on, the selection reads through to the device's MotorLed
 * value. Changing the selection raises no notification by itself; listeners hear of a new colour
 * only when Set runs.
 */
using log4net;
using Suite.Device.Motor.Interface;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using Suite.Device.Enums;
using ColorConverter = System.Windows.Media.ColorConverter;
using System.Windows.Input;
using Suite.Utilities.ViewModel;

namespace Suite.Device.QuavaRix.Plugins.ChannelSetting
{
    /// <summary>
    /// Holds the LED colour picked in the settings window and sends it to the device when the Set
    /// command runs.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

             /// <summary>
             /// Chosen when the caller holds the concrete MotorDevice, as Activate in the plugin
             /// does, because overload resolution prefers the exact type. It leaves selectedColor
             /// empty, so SelectedColor reads the device's MotorLed until a flag is set true.
             /// </summary>
             public ViewModel(MotorDevice device, int channelNumber, Dispatcher mainDispatcher, IDialogService dialogService)
        {
            SetCommand = new RelayCommand(param => Set());
            CloseCommand = new RelayCommand(param => Close());

            this.device = device;
            this.channelNumber = channelNumber;

            this.mainDispatcher = mainDispatcher;
            this.dialogService = dialogService;

            stateMonitor = new object();
        }


        /// <summary>
        /// Seeds the selection with the LED colour the device reported at enumeration.
        /// </summary>
        public ViewModel(IMotorDevice device, int channelNumber, Dispatcher mainDispatcher, IDialogService dialogService)
        {
            SetCommand = new RelayCommand(param => Set());
            CloseCommand = new RelayCommand(param => Close());

            this.device = device;
            this.channelNumber = channelNumber;

            this.mainDispatcher = mainDispatcher;
            this.dialogService = dialogService;
            // Going through the setter stores the device brush in selectedColor, so later changes
            // to device.MotorLed are no longer seen by the getter.
            SelectedColor = device.MotorLed;

            stateMonitor = new object();
        }






        #region Properties

        public bool? DialogResult { get; private set; }

        #endregion Properties

        #region Commands

        public ICommand DisconnectCommand { get; private set; }
        public ICommand SetCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        #endregion Commands

        #region Event Handlers

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event Handlers

        #region Private Methods

        public void ReadChannelSettings()
        {

        }

        private void Disconnect()
        {
            lock (stateMonitor)
            {
                isConnected = false;
            }
        }

        /// <summary>
        /// Sends the selected brush to the device, which may be null if neither a choice nor a
        /// device colour exists.
        /// </summary>
        private void Set()
        {
            // Passes whatever the getter yields: the brush of the last flag set true, or else the
            // device's own brush.
            device.SetLedColor(SelectedColor);
            // Raised here rather than in the setter, so a bound view shows the new colour once it
            // has been sent.
            NotifyPropertyChanged("SelectedColor");
        }

        private void Close()
        {
            // Nothing in this class sets DialogResult back to false or null, so it stays true
            // after the first Close.
            DialogResult = true;

            NotifyPropertyChanged("DialogResult");
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            // With no subscribers the notification is simply skipped.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        bool isChecked_Red;
        /// <summary>
        /// Each colour flag only selects its colour when it is set to true; clearing a flag leaves
        /// the selection as it is.
        /// </summary>
        public bool IsChecked_Red
        {
            get { return isChecked_Red; }
            set
            {
                isChecked_Red = value;
                // Flags are separate fields: turning one on does not clear the others, so several
                // may read true while the selection holds only the brush of the flag set true most
                // recently.
                if (isChecked_Red == true)
                {
                    // Each flag builds a new opaque brush from fixed RGB bytes; here red is 255,
                    // green 0 and blue 0.
                    SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
                }
            }
        }
        bool isChecked_Yellow;
        public bool IsChecked_Yellow
        {
            get { return isChecked_Yellow; }
            set
            {
                isChecked_Yellow = value;
                if (isChecked_Yellow == true)
                {
                    // Yellow mixes full red and full green, giving FromRgb(255, 255, 0).
                    SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 0));
                }
            }
        }
        bool isChecked_Green;
        public bool IsChecked_Green
        {
            get { return isChecked_Green; }
            set
            {
                isChecked_Green = value;
                if (isChecked_Green == true)
                {
                    SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 0));
                }
            }
        }
        bool isChecked_Cyan;
        public bool IsChecked_Cyan
        {
            get { return isChecked_Cyan; }
            set
            {
                isChecked_Cyan = value;
                // This test reads the property rather than the field, but the getter returns the
                // field just assigned, so it behaves like the other flags.
                if (IsChecked_Cyan == true)
                {
                    SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 255));
                }
            }
        }
        bool isChecked_Blue;
        public bool IsChecked_Blue
        {
            get { return isChecked_Blue; }
            set
            {
                isChecked_Blue = value;
                if (isChecked_Blue == true)
                {
                    SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 255));
                }
            }
        }
        bool isChecked_Black;
        public bool IsChecked_Black
        {
            get { return isChecked_Black; }
            set
            {
                isChecked_Black = value;
                if (isChecked_Black == true)
                {
                    // Black sets all three channels to 0, while white below sets all three to 255.
                    SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
                }
            }
        }
        bool isChecked_Purple;
        public bool IsChecked_Purple
        {
            get { return isChecked_Purple; }
            set
            {
                isChecked_Purple = value;
                if (isChecked_Purple == true)
                {
                    SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 255));
                }
            }
        }
        bool isChecked_White;
        public bool IsChecked_White
        {
            get { return isChecked_White; }
            set
            {
                isChecked_White = value;
                if (isChecked_White == true)
                {
                    SelectedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                }
            }
        }

        public System.Windows.Media.SolidColorBrush selectedColor;
        /// <summary>
        /// Falls back to the device's current LED colour until the user picks one.
        /// </summary>
        public System.Windows.Media.SolidColorBrush SelectedColor
        {
            get
            {
                // A stored brush takes priority over the device value, so once any flag has been
                // set true the device colour is no longer consulted.
                if (selectedColor != null)
                    return selectedColor;

                // If no device is held either, the getter returns null.
                return device?.MotorLed;
            }
            set
            {

                selectedColor = value;
                selectedColor.Color.ToString();

            }
        }

        #endregion Private Methods

        #region members

        private IDialogService dialogService;
        private System.Windows.Threading.Dispatcher mainDispatcher;
        /// <summary>
        /// Guards isConnected, which Disconnect clears under this lock.
        /// </summary>
        private object stateMonitor;
        private bool isConnected;

        #endregion members

        /// <summary>
        /// Typed as the interface so that both constructors can store their device here; for the
        /// MotorDevice overload to assign it, that class must implement IMotorDevice.
        /// </summary>
        private IMotorDevice device;
        private int channelNumber;
    }
}
