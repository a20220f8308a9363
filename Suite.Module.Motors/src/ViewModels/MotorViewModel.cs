/*
 * Binds one MotorModel to the motor panel. Commands call private methods that log the button press
 * and call the model, passing true for abortable motion. Model events flow back and update IsBusy,
 * TargetPosition, Position and the LED color, each raising a property change so the view
 * refreshes. Changing SelectedAxis or SelectedLedColor writes through to the device and raises
 * MotorAxisChanged or MotorChannelLedColorChanged for the owner. ChannelPlugins asks the plugin
 * manager for channel editors for this motor, and PluginViewModel wraps each registration with its
 * activation context for a button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Suite.Device.Enums;
using Suite.Device.Motor.Events;
using Suite.Device.Motor.Interface;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using Suite.Module.Motors.Models;
using TelvaLio.Services;
using log4net;

using Suite.Device.MotorPI;
using Suite.Device.Plugins;
using ActivationContext = Suite.Device.Plugins.ActivationContext;

namespace Suite.Module.Motors.ViewModels
{
    public class MotorViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public event EventHandler MotorAxisChanged;
        public event EventHandler MotorChannelLedColorChanged;

        /// <summary>
        /// Set once in the constructor; all device access goes through it.
        /// </summary>
        private readonly MotorModel _model;
        private int _newDepth;
        private int _moveStep;
        private bool _isBusy;
        private ObservableCollection<MotorAxis> _axisCollection;
        private MotorAxis _selectedAxis;
        private SolidColorBrush _selectedLedColor = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        private string _deviceDescription;
        /// <summary>
        /// These hold the last logged texts, which are compared so that repeated events with the
        /// same value are logged only once.
        /// </summary>
        private string debugTargetText = "";
        private string debugPositionText = "";
        private ObservableCollection<Color> _colorCollection = new ObservableCollection<Color>
        {
            Color.FromRgb(1, 0, 0),
            Color.FromRgb(0, 1, 0),
            Color.FromRgb(0, 0, 1),
            Color.FromRgb(1, 1, 0),
            Color.FromRgb(1, 0, 1),
            Color.FromRgb(0, 1, 1)
        };

        public string Name
        {
            get { return _model.Name; }
        }

        public MotorModel Model
        {
            get { return _model; }
        }

        public string Axis
        {
            get { return _model.Axis.ToString(); }
            // Writes from bindings are ignored; axis changes go through SelectedAxis.
            set { }
        }

        public bool AxisConfigIsEnabled
        {
            // This is an exact type match, so a subclass of MotorDevice reports false.
            get { return _model.MotorDevice.GetType() == typeof(MotorDevice); }
        }

        public string Velocity
        {
            // Zero is shown as "N/A"; a velocity of 250 is shown as "250".
            get { return _model.Velocity != 0 ? _model.Velocity.ToString() : "N/A"; }
            set
            {
                // Convert.ToInt64 parses the text. It throws FormatException for non-numeric text
                // and turns null into 0.
                _model.Velocity = Convert.ToInt64(value);
                OnPropertyChanged(() => Velocity);
            }
        }

        public string Acceleration
        {
            get { return _model.Acceleration != 0 ? _model.Acceleration.ToString() : "N/A"; }
            set
            {
                // Same parsing rules as Velocity.
                _model.Acceleration = Convert.ToInt64(value);
                OnPropertyChanged(() => Acceleration);
            }
        }

        public bool IsAxisConfigurable
        {
            get { return _model.IsAxisConfigurable; }
            set
            {
                _model.IsAxisConfigurable = value;
                OnPropertyChanged(() => IsAxisConfigurable);
            }
        }

        public int Position
        {
            get { return _model.Position; }
        }

        public string Port
        {
            get { return _model.Port; }
        }

        public int NewDepth
        {
            get { return _newDepth; }
            set
            {
                _newDepth = value;
                OnPropertyChanged(() => NewDepth);
            }
        }

        public int TargetPosition
        {
            get { return _model.TargetPosition; }
            set
            {
                _model.TargetPosition = value;
                OnPropertyChanged(() => TargetPosition);
            }
        }

        public int MoveStep
        {
            get { return _moveStep; }
            set
            {
                _moveStep = value;
                OnPropertyChanged(() => MoveStep);
            }
        }

        public bool ModeManual
        {
            get { return _model.MotorMode == Device.Motor.Enums.MotorMode.Manual; }
            // Used as a radio pair with ModeController: only true writes the mode, and false just
            // re-raises the notification.
            set { if (value) _model.MotorMode = Device.Motor.Enums.MotorMode.Manual; OnPropertyChanged(() => ModeManual); }
        }

        public bool ModeController
        {
            get { return _model.MotorMode == Device.Motor.Enums.MotorMode.Controller; }
            set { if (value) _model.MotorMode = Device.Motor.Enums.MotorMode.Controller; OnPropertyChanged(() => ModeController); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            // IsStopped is derived from this field, so both names are raised.
            set { _isBusy = value; OnPropertyChanged(() => IsBusy); OnPropertyChanged(() => IsStopped); }
        }

        public bool IsStopped
        {
            get { return !IsBusy; }
        }

        public ObservableCollection<MotorAxis> AxisCollection
        {
            get { return _axisCollection; }
            set
            {
                _axisCollection = value;
                OnPropertyChanged(() => AxisCollection);
            }
        }

        /// <summary>
        /// When true, SelectedAxis still updates the device but does not raise MotorAxisChanged.
        /// This lets an owner set axes without reacting to its own change.
        /// </summary>
        public bool DisableAxisChangedEvent { get; set; }

        public MotorAxis SelectedAxis
        {
            get { return _selectedAxis; }
            set
            {
                // The field and the device axis change before the notification and the event, so
                // handlers read the new axis from the model.
                _selectedAxis = value;
                _model.Axis = value;
                OnPropertyChanged(() => SelectedAxis);
                if (!DisableAxisChangedEvent)
                {
                    if (MotorAxisChanged != null)
                        MotorAxisChanged(this, null);
                }
            }
        }

        public SolidColorBrush SelectedLedColor
        {
            get { return _model.MotorDevice.MotorLed; }
            set
            {
                // The brush is stored on the device, which the getter reads back;
                // MotorChannelLedColorChanged then informs the owner.
                _model.MotorDevice.MotorLed = value;
                OnPropertyChanged(() => SelectedLedColor);
                if (MotorChannelLedColorChanged != null)
                    MotorChannelLedColorChanged(this, null);
            }
        }

        public string DeviceDescription
        {
            get { return _deviceDescription; }
            set
            {
                _deviceDescription = value;
                OnPropertyChanged(() => DeviceDescription);
            }
        }



        public void StartIdentificationLED()
        {
            if (_model != null && _model.MotorDevice.HasIdentificationLED())
            {
                // The blink runs on its own thread so the caller does not wait for it. Any
                // exception is caught and dropped inside that thread.
                var thr = new Thread(() =>
                {
                    try
                    {
                        _model.MotorDevice.StartIdentificationBlink();
                    }
                    catch (Exception)
                    {
                    }
                });
                thr.Start();

            }
        }

        public string MotorIdentificationTooltip
        {
            get
            {
                var retStr = "";

                if (_model != null)
                {
                    // Exact type checks against two MotorDevice classes; any other device gets an
                    // empty tooltip.
                    if (_model.MotorDevice.GetType() == typeof(MotorDevice) || _model.MotorDevice.GetType() == typeof(Suite.Device.QuavaRix.MotorDevice))
                    {
                        retStr = "Click to identify MOTCON motor controller: Device LEDs will blink.";
                    }
                }

                return retStr;
            }
        }

        public string MotorIdentificationTooltipName
        {
            get
            {
                var retStr = "";
                if (_model != null)
                {
                    retStr = _model.MotorDevice.Name;
                }
                return retStr;
            }
        }

        public ICommand GoToDepthCommand { get; set; }
        public ICommand MoveUpCommand { get; set; }
        public ICommand MoveDownCommand { get; set; }
        public ICommand DefineHomeCommand { get; set; }
        public ICommand GoHomeCommand { get; set; }
        public ICommand ModeCommand { get; set; }
        public ICommand AbortMoveCommand { get; set; }

        public MotorViewModel(MotorModel model)
        {
            _model = model;
            // These subscriptions are never removed in this class.
            _model.OnPositionChanged += OnPositionChanged;
            _model.UpdateTargetPosition += OnUpdateTargetPosition;
            _model.MotionStarted += _model_MotionStarted;
            _model.UpdateLedColor += _model_UpdateLedColor;

            GoToDepthCommand = new RelayCommand((param) => GoToDepth());
            MoveUpCommand = new RelayCommand((param) => MoveUp());
            MoveDownCommand = new RelayCommand((param) => MoveDown());
            DefineHomeCommand = new RelayCommand((param) => DefineHome());
            GoHomeCommand = new RelayCommand((param) => GoHome());
            AbortMoveCommand = new RelayCommand((param) => Abort());
            // Any stop of motion clears the busy state, whether or not the motion was abortable.
            _model.MotionStopped += (e, m) => IsBusy = false;
            // Fixed order of choices in the axis list: Z, X, Y, R.
            AxisCollection = new ObservableCollection<MotorAxis> { MotorAxis.Z, MotorAxis.X, MotorAxis.Y, MotorAxis.R };
            DisableAxisChangedEvent = false;
        }

        private void _model_UpdateLedColor(object sender, EventArgs e)
        {
            // MotorModel raises UpdateLedColor with itself as sender.
            var motorModel = sender as MotorModel;
            if (motorModel != null)
            {
                _selectedLedColor = motorModel.MotorLED;
            }
            // Raised whether or not the sender was a model; the getter reads the brush from the
            // device.
            OnPropertyChanged(() => SelectedLedColor);
        }

        private void _model_MotionStarted(object sender, MotorEventArgs eventArgs)
        {
            // MotorModel forwards the device as sender here. The panel counts as busy only when
            // the started motion can be aborted.
            var motor = sender as IMotorDevice;
            if (motor != null)
                IsBusy = motor.IsAbortMotionEnabled;
        }


        private void OnUpdateTargetPosition(object sender, EventArgs e)
        {
            // MotorModel raises this event with the target boxed in the sender, not in the
            // arguments.
            var position = Convert.ToInt32(sender);

            // Logs only when the target differs from the last one logged.
            var oldText = debugTargetText;
            debugTargetText = "Motor, updateTargePosition, pos: " + position;
            if (oldText != debugTargetText)
                Log.Info(debugTargetText);
            // The setter stores the target on the model and notifies the view.
            TargetPosition = position;

        }

        public void Abort()
        {
            // Only ServiceException is handled here; other exceptions propagate to the command
            // caller. IsBusy is cleared only when the abort call returns.
            try
            {
                Log.Info("Button: Abort");
                _model.Abort();
                IsBusy = false;
            }
            catch (ServiceException ex)
            {
                Log.Warn("Motor communication error has occured", ex);
                // The alert is owned by the active window, or by none if no window is active.
                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                {
                    Content = "A communication error has occured",
                    Header = "Communication error",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
            }
        }

        private void GoToDepth()
        {

            Log.Info("Button: GoToDepth, depth: " + NewDepth);
            // Passing true makes the motion abortable, so MotionStarted marks the panel busy if
            // the device reports it that way.
            _model.GoToDepth(NewDepth, true);
        }

        private void MoveUp()
        {
            Log.Info("Button: MoveUp, step: " + MoveStep);
            _model.MoveUp(MoveStep, true);
        }

        private void MoveDown()
        {
            // Sets the target locally before the model call, and MotorModel then publishes the
            // same sum: Position 500 with MoveStep 100 gives 600.
            TargetPosition = Position + MoveStep;
            Log.Info("Button: MoveDown, pos: " + TargetPosition);
            _model.MoveDown(MoveStep, true);
        }

        private void DefineHome()
        {
            Log.Info("Button: DefineHome");
            _model.DefineHome();
        }

        private void GoHome()
        {

            Log.Info("Button: GoHome");
            _model.GoHome();
        }

        private void OnPositionChanged(object sender, EventArgs e)
        {
            var oldText = debugPositionText;
            // The text includes the axis and the position, so an unchanged position logs nothing.
            debugPositionText = "Motor (" + Axis + "), position changed, pos: " + Position;

            if(oldText != debugPositionText)
                Log.Debug(debugPositionText);
            OnPropertyChanged(() => Position);
        }


    /// <summary>
    /// Each enumeration builds a fresh context and queries the manager again; the plugins from one
    /// enumeration share that context.
    /// </summary>
    public IEnumerable<PluginViewModel> ChannelPlugins
        {
            get
            {
                var context = new ActivationContext
                {
                    MotorDevice = _model.MotorDevice,
                    Type = PluginType.ChannelEditor
                };

                var registrations = ManagerHolder.Instance.GetRegistrations(context);

                foreach (var registration in registrations)
                {
                    yield return new PluginViewModel(registration, context);
                }
            }
        }
    }


    /// <summary>
    /// Exposes one plugin registration to the view, with a command that activates it for the motor
    /// context it was created with.
    /// </summary>
    public class PluginViewModel
    {

        private Registration model;
        private ActivationContext context;

        public PluginViewModel(Registration model, ActivationContext context)
        {
            ActivateCommand = new Suite.Utilities.ViewModel.RelayCommand(param => Activate());
            this.model = model;
            this.context = context;
        }

        public string Title
        {
            get { return model.Title; }
        }

        public Uri IconUri
        {
            get { return model.IconUri; }
        }

        public ICommand ActivateCommand { get; private set; }


        private void Activate()
        { 
            // Hands the stored registration and context to the same manager that listed them.
            ManagerHolder.Instance.Activate(model, context);
        }

    }


}
