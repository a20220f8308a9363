using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Suite.Device.Enums;
using Suite.Device.FieldMotor;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Tests;
using Suite.Module.Motors.Models;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class MotorsTests : ExperimentFile
    {
        private const string FieldDeviceAddress = "127.0.0.18";

        [Fact]
        public void ScannedMotorMovesToItsDepth_AndIsStoredWithTheExperiment()
        {
            using (new SuiteDataScope(SuiteConnection.CommonDbPath, LicenseFileHandler.LicenseFilePath))
            {
                // The field device's motors, at the host the common database's FieldDevice list names.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db"), SuiteConnection.CommonDbPath);
                using (var connection = new SQLiteConnection("Data Source=" + SuiteConnection.CommonDbPath))
                {
                    connection.Open();
                    var command = new SQLiteCommand("INSERT INTO FieldDevice (Ip) VALUES (@ip)", connection);
                    command.Parameters.AddWithValue("@ip", FieldDeviceAddress);
                    command.ExecuteNonQuery();
                }
                using (var fieldDevice = new SerialStandIn("FieldDevice/fielddevice.py", FieldDeviceAddress))
                {
                    // The motor scan runs while a product is licensed.
                    TrialHandler.RegisterTrial();
                    App.AppMode = AppMode.New;
                    // As the motors view's model is made when a new experiment is set up.
                    var model = (IMotorsModel)ProgramAssemblies.Resolver.Get(typeof(IMotorsModel));
                    var updated = new ManualResetEventSlim();
                    model.MotorsUpdated += (sender, e) => updated.Set();
                    model.ScanMotors();
                    Assert.True(updated.Wait(TimeSpan.FromMinutes(2)));
                    var scanned = model.Motors.Select(m => m.MotorDevice).ToList();
                    try
                    {
                        var motor = model.Motors.Single(m => m.MotorDevice is FieldMotorDevice && m.Axis == MotorAxis.X);
                        motor.GoToDepth(2500, true);
                        motor.StartPositionStreaming();
                        for (var i = 0; i < 50 && motor.Position != 2500; i++)
                            Thread.Sleep(100);
                        Assert.Equal(2500, motor.Position);
                        Assert.Equal("2.5000", fieldDevice.Ask("position m1"));

                        // Stored with the experiment when it starts, and made again when it is opened.
                        model.Save();
                        var stored = model.Motors.Select(m => m.Id + " " + m.Axis + " " + m.MotorDevice.GetType().Name).ToList();
                        App.AppMode = AppMode.Loaded;
                        model.Load();
                        Assert.Equal(stored, model.Motors.Select(m => m.Id + " " + m.Axis + " " + m.MotorDevice.GetType().Name));
                    }
                    finally
                    {
                        scanned.ForEach(motor => motor.Disconnect());
                    }
                }
                SQLiteConnection.ClearAllPools();
            }
        }
    }
}
