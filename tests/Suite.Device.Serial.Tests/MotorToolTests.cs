/*
 * Drives the motor tool end to end through its view-model locator against a scripted serial
 * controller. The first test covers a scan that finds nothing until a trial is registered, a
 * selection that enables the move commands, and relative and depth moves, each checked in the view
 * model and by asking the controller. It ends with an abort partway through a move. The second
 * test checks that starting the position stream twice does not double the position events. The
 * constructor prepares the common database and the controller, and Dispose tears them down in
 * reverse, resetting the shared IoC container.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using MotorTool.Models;
using MotorTool.ViewModel;
using Suite.Device.Enums;
using Suite.Device.Motor.Interface;
using Suite.Foundation;
using Suite.Infrastructure;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The MotorTool over its locator's model and view models, on the MC 232 controller stand-in
    /// with one axis (board 1, X): the motor scan behind the licence, selection, moves, the position
    /// stream and abort.
    /// </summary>
    [Collection("Serial")]
    public sealed class MotorToolTests : IDisposable
    {
        /// <summary>
        /// Created with the fixture and disposed last in Dispose, after the SQLite pools are
        /// cleared; it covers the common database path the constructor copies into and the licence
        /// file path.
        /// </summary>
        private readonly SuiteDataScope _suiteData = new SuiteDataScope(SuiteConnection.CommonDbPath, LicenseFileHandler.LicenseFilePath);
        private readonly SerialStandIn _controller;
        private ViewModelLocator _locator;

        public MotorToolTests()
        {
            MonoSerialEvents.Install();
            try
            {
                // The scans ask the common database for the field devices that were added: none.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db"), SuiteConnection.CommonDbPath);
                // Its Port is what both tests use to pick this controller's motor out of a scan
                // that may also find others.
                _controller = new SerialStandIn("MotorControllers/mc232.py", "1");
            }
            catch (Exception)
            {
                // A throwing constructor hands no instance to xUnit, so Dispose would never run;
                // calling it here releases what was already set up, and the null checks in Dispose
                // cover the fields not yet assigned.
                Dispose();
                throw;
            }
        }

        [Fact]
        public void FoundMotorIsSelected_MovedByALengthAndToADepth_StreamsItsPosition_AndAborts()
        {
            _locator = new ViewModelLocator();
            var main = _locator.Main;
            var control = _locator.MotorControl;

            // Motor scans need a licence or a running trial.
            main.FindDevicesCommand.Execute(null);
            // Without a licence or a trial the scan yields no motors at all, so this first call
            // pins that gate before the trial is registered.
            Assert.Empty(main.MotorDevices);
            TrialHandler.RegisterTrial();
            main.FindDevicesCommand.Execute(null);
            // Single fails if the controller's port gives no motor or more than one.
            var motor = main.MotorDevices.Single(m => m.ConnectionPort == _controller.Port);
            Assert.Equal(MotorAxis.X, motor.Axis);

            // The move commands stay disabled until a motor is selected.
            Assert.False(control.MoveDownCommand.CanExecute(null));
            main.SelectedMotor = motor;
            Assert.True(control.MoveDownCommand.CanExecute(null));
            var positions = 0;
            // Counts only Position notifications, so the later check can tell that at least one
            // position arrived through PropertyChanged during the move.
            control.PropertyChanged += (sender, e) => positions += e.PropertyName == nameof(control.Position) ? 1 : 0;
            // The driver refuses a move until a poll has seen the last one stop.
            var stopped = false;
            SimpleIoc.Default.GetInstance<IMotorModel>().MotionStopped += (sender, e) => stopped = true;
            // The flag is reset before each move so that a stop left from the previous move cannot
            // end the wait. The wait needs both the stop and the final position, so the next move
            // is not sent while the driver would still refuse it.
            Action<RelayCommand, int> movesTo = (command, position) =>
            {
                stopped = false;
                command.Execute(null);
                Assert.Equal(position, control.TargetPosition);
                Assert.True(DispatcherPump.Until(() => stopped && control.Position == position, 5000), $"At {control.Position} on the way to {position}, stopped: {stopped}");
            };

            control.Length = 150;
            movesTo(control.MoveDownCommand, 150);
            // The controller counts twice the tool's units: the move down by 150 reads back as
            // 300, and the depth of 40 below reads back as 80. The abort check relies on the same
            // factor.
            Assert.Equal("300", _controller.Ask("position 1"));
            Assert.True(positions > 0, "No position streamed");
            control.Length = 50;
            // A move up by 50 from 150 ends at 100, which the helper checks as the target.
            movesTo(control.MoveUpCommand, 100);
            control.Depth = 40;
            movesTo(control.GoToDepthCommand, 40);
            Assert.Equal("80", _controller.Ask("position 1"));

            // A far target keeps the motor moving long enough to abort it; 5000 in tool units
            // would be 10000 on the controller, and the wait below only needs the motor past 100.
            control.Depth = 5000;
            control.GoToDepthCommand.Execute(null);
            Assert.True(DispatcherPump.Until(() => control.Position > 100, 5000), $"At {control.Position} on the way to 5000");
            control.AbortCommand.Execute(null);
            // Read right after the abort, the controller position must lie between 200 and 9000
            // counts: past the 100-unit (200-count) mark waited for, and short of the 10000-count
            // target. The tool must then settle on half of it, and the controller must not have
            // moved on.
            var abortedAt = int.Parse(_controller.Ask("position 1"));
            Assert.InRange(abortedAt, 200, 9000);
            Assert.True(DispatcherPump.Until(() => control.Position == abortedAt / 2, 5000), $"At {control.Position} after the abort at {abortedAt / 2}");
            Assert.Equal(abortedAt.ToString(), _controller.Ask("position 1"));
        }

        [Fact]
        public void StartingTheStreamAgainRaisesEachPositionOnce()
        {
            TrialHandler.RegisterTrial();
            _locator = new ViewModelLocator();
            var model = SimpleIoc.Default.GetInstance<IMotorModel>();
            var motor = model.FindDevices().Single(m => m.ConnectionPort == _controller.Port);
            int fromMotor = 0, fromModel = 0;
            model.OnPositionChanged += (sender, e) => fromModel++;

            // Calling StartStream twice must not register its handlers twice; the equality below
            // fails if a motor event reaches the model more than once.
            model.StartStream();
            model.StartStream();
            motor.PositionChanged += (sender, e) => fromMotor++;
            model.MotorDevice = motor;
            model.MoveDown(100, false);

            Assert.True(DispatcherPump.Until(() => motor.Position == 100, 5000));
            Assert.True(fromMotor > 0);
            Assert.Equal(fromMotor, fromModel);
        }

        public void Dispose()
        {
            // Only a test that built a locator has view models to clean up.
            if (_locator != null)
                _locator.Main.Cleanup();
            // SimpleIoc.Default is process-wide; resetting it drops this test's registrations,
            // such as the IMotorModel instance, before the next test builds its locator.
            SimpleIoc.Default.Reset();
            _controller?.Dispose();
            // Pooled SQLite connections are closed before _suiteData is disposed, which comes
            // last.
            SQLiteConnection.ClearAllPools();
            _suiteData.Dispose();
        }
    }
}
