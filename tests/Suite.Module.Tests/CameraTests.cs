/*
 * Drives the camera module end to end through the program's resolver. The first test scans for
 * cameras and grabs a frame from each one. It then stores that frame twice, exports both copies to
 * a temporary folder and deletes one stored image. The second test checks that AxioCam frames get
 * darker after a shorter exposure is set during capture. Both tests call LetFreezePass first, and
 * their capture loops poll LatestFrame every 50 ms, 100 times at most, so about five seconds.
 * After the loop, camera and frame still hold the last detected camera's values, and the storing
 * steps use them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using HarmonyLib;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Tests;
using Suite.Module.Camera.Helpers;
using Suite.Module.Camera.Models.Interfaces;
using Suite.Module.Camera.Services;
using Suite.Module.Camera.ViewModels;
using Xunit;

namespace Suite.Module.Tests
{
    public class CameraTests : ExperimentFile
    {
        [Fact]
        public void CapturedSnapshotIsStoredExportedWithItsScaleBarAndDeleted()
        {
            App.AppMode = AppMode.Started;
            LetFreezePass();
            // The camera selector's scan, the uEye camera and the AxioCam, and each camera it opens.
            var detected = ((ICameraScanner)ProgramAssemblies.Resolver.Get(typeof(ICameraScanner))).Scan().Where(found => found.IsAvailable).ToList();
            Assert.Equal(new[] { CameraType.uEyeCamera, CameraType.AxioCam105R2 }, detected.Select(found => found.CameraType).ToArray());
            IUniCam camera = null;
            Bitmap frame = null;
            foreach (var found in detected)
            {
                camera = UniCamFactory.Create(found);
                try
                {
                    camera.StartCapture();
                    // If a camera never delivers a frame, frame stays null and the check after the
                    // finally block fails.
                    for (var i = 0; i < 100 && camera.LatestFrame == null; i++) Thread.Sleep(50);
                    camera.StopCapture();
                    frame = camera.LatestFrame;
                }
                finally
                {
                    // Exit runs even when capture throws, so each camera is released before the
                    // next one is opened.
                    camera.Exit();
                }
                Assert.NotNull(frame);
            }

            var images = (ICameraImageService)ProgramAssemblies.Resolver.Get(typeof(ICameraImageService));
            Assert.True(images.CanSaveToDb());
            // The 50 is the length of the scale bar drawn into the export, in µm; the second save
            // below passes 0 and is exported without a bar.
            images.SaveImageToDb(frame, camera.LatestFrameAcquisitionTime, 50, camera.PixelSizeum, 10, 2, 1, "Snapshot", "Sediment");
            // Saving again under the same name returns "Snapshot 2", so a duplicate name gets a
            // number appended.
            Assert.Equal("Snapshot 2", images.SaveImageToDb(frame, camera.LatestFrameAcquisitionTime, 0, camera.PixelSizeum, 10, 2, 1, "Snapshot", "Sediment"));

            // A GUID-named folder keeps runs apart, and the finally block removes it even when an
            // assertion fails.
            var folder = Path.Combine(Path.GetTempPath(), "Suite.Module.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var exporter = (CameraImageExportViewModel)ProgramAssemblies.Resolver.Get(typeof(CameraImageExportViewModel));
                exporter.Initialize(CameraImageExportInitializationMode.AllImages);
                exporter.Export(folder);

                using (var withBar = new Bitmap(Path.Combine(folder, "Snapshot.png")))
                using (var withoutBar = new Bitmap(Path.Combine(folder, "Snapshot 2.png")))
                {
                    Assert.Equal(frame.Size, withBar.Size);
                    // 50 µm at 20x over 2.2 µm pixels: a red bar of 45 pixels ending 130 pixels left of the corner, 80 up.
                    var onBar = new Point(frame.Width - 130 - 20, frame.Height - 80);
                    Assert.Equal(Color.Red.ToArgb(), withBar.GetPixel(onBar.X, onBar.Y).ToArgb());
                    // At the same point, the image exported without a bar keeps the captured
                    // frame's pixel.
                    Assert.Equal(frame.GetPixel(onBar.X, onBar.Y).ToArgb(), withoutBar.GetPixel(onBar.X, onBar.Y).ToArgb());
                }
                Assert.StartsWith("Sediment\nAcquisition time:", File.ReadAllText(Path.Combine(folder, "Snapshot.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            var stored = images.GetAllImageInfos().ToList();
            // After the first stored image is deleted, only the second one's id remains.
            Assert.True(images.DeleteImage(stored[0].Id));
            Assert.Equal(new[] { stored[1].Id }, images.GetAllImageInfos().Select(info => info.Id));
        }

        [Fact]
        public void AxioCamFramesFollowAnExposureChangedWhileCapturing()
        {
            LetFreezePass();
            var axioCam = ((ICameraScanner)ProgramAssemblies.Resolver.Get(typeof(ICameraScanner))).Scan().Single(found => found.CameraType == CameraType.AxioCam105R2);
            var camera = UniCamFactory.Create(axioCam);
            try
            {
                camera.StartCapture();
                for (var i = 0; i < 100 && camera.LatestFrame == null; i++) Thread.Sleep(50);
                // The middle of the grey ramp at the Default user set's 10 ms, then at a quarter of that.
                Assert.InRange(camera.LatestFrame.GetPixel(320, 240).G, 120, 135);
                camera.SetExposure(2.5);
                // Waits until the centre's green falls below 100, or until 100 polls have passed.
                for (var i = 0; i < 100 && camera.LatestFrame.GetPixel(320, 240).G > 100; i++) Thread.Sleep(50);
                Assert.InRange(camera.LatestFrame.GetPixel(320, 240).G, 25, 40);
                camera.StopCapture();
            }
            finally
            {
                camera.Exit();
            }
        }

        /// <summary>
        /// The AxioCam freezes each frame's bitmap: Mono's WindowsBase leaves Freeze unimplemented, and there
        /// freezing leaves the bitmap as it is.
        /// </summary>
        private static void LetFreezePass()
        {
            // Mono is recognised by its Mono.Runtime type, so the patch is applied only there.
            if (Type.GetType("Mono.Runtime") != null)
                new Harmony(typeof(CameraTests).FullName).Patch(typeof(System.Windows.Freezable).GetMethod("Freeze", Type.EmptyTypes),
                    prefix: new HarmonyMethod(typeof(CameraTests), nameof(Unfrozen)));
        }

        /// <summary>
        /// A Harmony prefix that returns false skips the original Freeze, so the frame's bitmap is
        /// left as it is.
        /// </summary>
        private static bool Unfrozen()
        {
            return false;
        }
    }
}
