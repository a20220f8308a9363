/*
 * Open creates the camera, subscribes to its frames, reads the exposure and white balance ranges
 * and starts capture; Close undoes this in reverse order. Each frame is copied into a frozen
 * bitmap and posted to the UI thread. The UI thread also refreshes Exposure and Whitebalance,
 * whose getters read from the latest frame. The three magnification choices are saved whenever one
 * changes, and they multiply into TotalMagnification. Snapshot stores the latest frame with those
 * factors and the scale bar choice, then announces a new project item.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Camera.Helpers;
using Suite.Module.Camera.Models.Interfaces;
using Suite.Module.Camera.Services;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Camera.ViewModels
{
    /// <summary>
    /// The live view of one camera: its frames, exposure and white balance, the magnification it
    /// looks through and the scale bar, and snapshots stored in the experiment.
    /// </summary>
    public class CameraViewModel : ViewModelBase
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly ICameraSettingsService _cameraSettingsService;
        private readonly ICameraImageService _cameraImageService;
        private IUniCam _camera;
        private BitmapSource _frame;
        private IMagnificationCalculationField _adapter;
        private IMagnificationCalculationField _eyepiece;
        private IMagnificationCalculationField _zoom;

        public CameraViewModel(IAppInfrastructure appInfrastructure, ICameraSettingsService cameraSettingsService, ICameraImageService cameraImageService)
        {
            _appInfrastructure = appInfrastructure;
            _cameraSettingsService = cameraSettingsService;
            _cameraImageService = cameraImageService;

            _cameraSettingsService.GetMagnificationSettingsList(out var adapters, out var eyepieces, out var zooms);
            _cameraSettingsService.GetSavedMagnificationSettings(out var adapter, out var eyepiece, out var zoom);
            Adapters = adapters.ToList();
            Eyepieces = eyepieces.ToList();
            Zooms = zooms.ToList();
            // Matched by Id so the selected items are the same instances as the list entries; with
            // no match, the field stays null.
            _adapter = Adapters.FirstOrDefault(a => a.Id == adapter.Id);
            _eyepiece = Eyepieces.FirstOrDefault(e => e.Id == eyepiece.Id);
            _zoom = Zooms.FirstOrDefault(z => z.Id == zoom.Id);
        }

        public BitmapSource Frame
        {
            get => _frame;
            private set
            {
                _frame = value;
                OnPropertyChanged(() => Frame);
            }
        }

        public double ExposureMinimum { get; private set; }

        public double ExposureMaximum { get; private set; }

        public double Exposure
        {
            // Shows the exposure of the last frame, not the requested one, so a new setting
            // appears only once a frame taken with it arrives. Without a camera it reads 0 and
            // ignores writes.
            get => _camera?.LatestFrameExposureTimems ?? 0;
            set => _camera?.SetExposure(value);
        }

        public uint WhitebalanceMinimum { get; private set; }

        public uint WhitebalanceMaximum { get; private set; }

        public uint Whitebalance
        {
            get => _camera?.LatestFrameWhitebalance ?? 0;
            set => _camera?.SetWhitebalance(value);
        }

        public IList<IMagnificationCalculationField> Adapters { get; }

        public IList<IMagnificationCalculationField> Eyepieces { get; }

        public IList<IMagnificationCalculationField> Zooms { get; }

        public IMagnificationCalculationField SelectedAdapter
        {
            get => _adapter;
            set { _adapter = value; SaveMagnification(); }
        }

        public IMagnificationCalculationField SelectedEyepiece
        {
            get => _eyepiece;
            set { _eyepiece = value; SaveMagnification(); }
        }

        public IMagnificationCalculationField SelectedZoom
        {
            get => _zoom;
            set { _zoom = value; SaveMagnification(); }
        }

        /// <summary>
        /// Product of the three factors, for example 1 × 10 × 4 = 40; it needs all three selections
        /// to be set.
        /// </summary>
        public double TotalMagnification => _adapter.Value * _eyepiece.Value * _zoom.Value;

        public IEnumerable<ScaleBarSize> ScaleBarSizes => Enum.GetValues(typeof(ScaleBarSize)).Cast<ScaleBarSize>();

        public ScaleBarSize SelectedScaleBarSize { get; set; }

        /// <summary>
        /// Enabled only when a frame has arrived and the image service allows saving.
        /// </summary>
        public ICommand SnapshotCommand => new RelayCommand(param => Snapshot(), param => _camera?.LatestFrame != null && _cameraImageService.CanSaveToDb());

        /// <summary>
        /// Opens the camera and starts its live view.
        /// </summary>
        public void Open(IDetectedCamera detectedCamera)
        {
            _camera = UniCamFactory.Create(detectedCamera);
            // Subscribed before StartCapture so that the first frame is not missed.
            _camera.EventFrame += OnFrame;
            // The ranges are read once per Open; these properties raise no change notification.
            _camera.GetExposureRange(out var exposureMinimum, out var exposureMaximum);
            ExposureMinimum = exposureMinimum;
            ExposureMaximum = exposureMaximum;
            _camera.GetWhitebalanceRange(out uint whitebalanceMinimum, out uint whitebalanceMaximum);
            WhitebalanceMinimum = whitebalanceMinimum;
            WhitebalanceMaximum = whitebalanceMaximum;
            _camera.StartCapture();
        }

        public void Close()
        {
            // A second call, or a call before Open, does nothing.
            if (_camera == null) return;
            // Unsubscribes before stopping, so no frame handler runs against a camera that is
            // being shut down.
            _camera.EventFrame -= OnFrame;
            _camera.StopCapture();
            _camera.Exit();
            _camera = null;
        }

        /// <summary>
        /// Each frame is turned into a frozen image on the camera's thread and shown on the UI
        /// thread.
        /// </summary>
        private void OnFrame(object sender, EventArgs e)
        {
            // Read through the field, because Close may have cleared it since the frame event
            // fired.
            var latestFrame = _camera?.LatestFrame;
            if (latestFrame == null) return;

            var frame = new BitmapImage();
            using (var stream = new MemoryStream())
            {
                latestFrame.Save(stream, ImageFormat.Bmp);
                stream.Position = 0;
                frame.BeginInit();
                frame.StreamSource = stream;
                // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                // right after.
                frame.CacheOption = BitmapCacheOption.OnLoad;
                frame.EndInit();
            }
            // A frozen bitmap can be read on the UI thread even though it was made on the camera's
            // thread.
            frame.Freeze();
            // Posted without waiting, at render priority; if no application is running, the frame
            // is dropped.
            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                Frame = frame;
                OnPropertyChanged(() => Exposure);
                OnPropertyChanged(() => Whitebalance);
            }));
        }

        private void SaveMagnification()
        {
            // Saves all three selections on any change, passed in the order eyepiece, zoom,
            // adapter.
            _cameraSettingsService.SetSavedMagnificationSettings(_eyepiece, _zoom, _adapter);
            OnPropertyChanged(() => TotalMagnification);
        }

        /// <summary>
        /// Stores the latest frame in the experiment under the annotation name and description,
        /// and lets the project explorer list it.
        /// </summary>
        private void Snapshot()
        {
            // The scale bar size goes as its enum's int value, and the magnification is stored as
            // three separate factors along with the camera's pixel size.
            _cameraImageService.SaveImageToDb(_camera.LatestFrame, _camera.LatestFrameAcquisitionTime, (int)SelectedScaleBarSize, _camera.PixelSizeum,
                _eyepiece.Value, _zoom.Value, _adapter.Value, _cameraSettingsService.GetImageExportName(), _cameraSettingsService.GetImageExportDescription());
            // Carries the current experiment's id, so the explorer can add the image to that
            // experiment.
            _appInfrastructure.Messenger.Send(new MsgProjectItemAdded { ExperimentId = _appInfrastructure.ExperimentSettings.ExperimentId });
        }
    }
}
