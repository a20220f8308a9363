/*
 * Turns the control panel's input into calls on the shared motor model, and refreshes the shown
 * values from the model's events. The motor to drive comes from the main window as a
 * SelectedMotorMessage and is stored in the model's MotorDevice. Each command is enabled only
 * while a motor is set, checked through HasMotor. Position is refreshed on each position event.
 * TargetPosition is refreshed when a move announces its target.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MotorTool.Messages;
using MotorTool.Models;

namespace MotorTool.ViewModel
{
    /// <summary>
    /// Drives the motor chosen in the main window: moves up or down by Length, goes to Depth, defines
    /// and goes home, aborts, starts a free move, sets velocity and acceleration; shows the streamed
    /// position and the target of the last move.
    /// </summary>
    public class MotorControlViewModel : ViewModelBase
    {
        private readonly IMotorModel _model;
        private int _length;
        private int _depth;
        private bool _isAbortMotionEnabled;

        public MotorControlViewModel(IMotorModel model)
        {
            _model = model;
            // The lambdas read Length, Depth and IsAbortMotionEnabled when the command runs, not
            // when it is built, so later edits to those fields take effect.
            MoveUpCommand = new RelayCommand(() => _model.MoveUp(Length, IsAbortMotionEnabled), HasMotor);
            MoveDownCommand = new RelayCommand(() => _model.MoveDown(Length, IsAbortMotionEnabled), HasMotor);
            GoToDepthCommand = new RelayCommand(() => _model.GoToDepth(Depth, IsAbortMotionEnabled), HasMotor);
            DefineHomeCommand = new RelayCommand(_model.DefineHome, HasMotor);
            GoHomeCommand = new RelayCommand(_model.GoHome, HasMotor);
            AbortCommand = new RelayCommand(_model.Abort, HasMotor);
            // Up is towards smaller positions, as in MoveUp.
            FreeMoveUpCommand = new RelayCommand(() => _model.FreeMoveStart(-Length), HasMotor);
            FreeMoveDownCommand = new RelayCommand(() => _model.FreeMoveStart(Length), HasMotor);

            _model.OnPositionChanged += (sender, e) => RaisePropertyChanged(() => Position);
            _model.UpdateTargetPosition += (sender, e) =>
            {
                // The model raises this event with the target as a boxed int in the sender, so any
                // other sender type makes this cast throw InvalidCastException.
                _model.TargetPosition = (int)sender;
                RaisePropertyChanged(() => TargetPosition);
            };
            // The main window sends this message from its SelectedMotor setter, including null
            // before each new scan.
            MessengerInstance.Register<SelectedMotorMessage>(this, OnSelectedMotor);
        }

        public RelayCommand MoveUpCommand { get; }
        public RelayCommand MoveDownCommand { get; }
        public RelayCommand GoToDepthCommand { get; }
        public RelayCommand DefineHomeCommand { get; }
        public RelayCommand GoHomeCommand { get; }
        public RelayCommand AbortCommand { get; }
        public RelayCommand FreeMoveUpCommand { get; }
        public RelayCommand FreeMoveDownCommand { get; }

        /// <summary>
        /// The limits, defaults and unit texts of velocity and acceleration.
        /// </summary>
        public IMotorModel Model => _model;

        public int Length
        {
            get => _length;
            set => Set(ref _length, value);
        }

        public int Depth
        {
            get => _depth;
            set => Set(ref _depth, value);
        }

        public bool IsAbortMotionEnabled
        {
            get => _isAbortMotionEnabled;
            set => Set(ref _isAbortMotionEnabled, value);
        }

        /// <summary>
        /// Shows 0 while no motor is selected.
        /// </summary>
        public int Position => _model.MotorDevice?.Position ?? 0;

        public int TargetPosition => _model.TargetPosition;

        public long Velocity
        {
            get => _model.Velocity;
            set
            {
                // With no motor, the model drops the write and reads back its fallback of 1000, so
                // this notification resets the field to 1000.
                _model.Velocity = value;
                RaisePropertyChanged(() => Velocity);
            }
        }

        public long Acceleration
        {
            get => _model.Acceleration;
            set
            {
                _model.Acceleration = value;
                RaisePropertyChanged(() => Acceleration);
            }
        }

        private bool HasMotor() => _model.MotorDevice != null;

        private void OnSelectedMotor(SelectedMotorMessage message)
        {
            _model.MotorDevice = message.MotorDevice;
            // Every shown value now comes from the chosen motor.
            RaisePropertyChanged(string.Empty);
            // Each command re-queries HasMotor, so its buttons are enabled after a selection and
            // disabled again when the selection becomes null.
            foreach (var command in new[] { MoveUpCommand, MoveDownCommand, GoToDepthCommand, DefineHomeCommand, GoHomeCommand, AbortCommand, FreeMoveUpCommand, FreeMoveDownCommand })
                command.RaiseCanExecuteChanged();
        }
    }
}
