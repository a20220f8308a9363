/*
 * Checks, on a fresh copy of the common database template, that the camera settings service
 * rebuilds a duplicated selection row with the first magnification values and that the export name
 * setter refuses a device name while keeping the name set before.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Suite.Infrastructure;
using Suite.Module.Camera.Services;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>The camera's magnification and export name settings, kept in the machine's common database.</summary>
    [Collection("Serial")]
    public class CameraSettingsTests
    {
        [Fact]
        public void SelectionRowMadeAgainTakesTheFirstMagnifications_AndTheExportNameRefusesOnlyDeviceNames()
        {
            using (new SuiteDataScope(SuiteConnection.CommonDbPath))
            {
                // File.Copy without overwrite throws if the path is taken, so this relies on the
                // scope having cleared the machine's database, which it puts back when disposed.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonDB.s3db"), SuiteConnection.CommonDbPath);
                new CameraSettingsService();
                // A second selection row: the next start replaces both with a new one.
                using (var connection = new SQLiteConnection("Data Source=" + SuiteConnection.CommonDbPath))
                {
                    connection.Open();
                    new SQLiteCommand("INSERT INTO CommonCameraSelectedSetting (ImageExportName) VALUES ('UniCam Snapshot')", connection).ExecuteNonQuery();
                }

                var service = new CameraSettingsService();

                // Adapter 0.4, eyepiece 10, zoom 0.63.
                Assert.Equal(2.52, service.GetSavedTotalMagnification(), 6);
                Assert.True(service.SetImageExportName("control sample"));
                // "control sample" begins with the same letters yet was accepted, so the refusal
                // is for the whole name, not a prefix.
                Assert.False(service.SetImageExportName("Con"));
                Assert.Equal("control sample", service.GetImageExportName());
            }
        }
    }
}
