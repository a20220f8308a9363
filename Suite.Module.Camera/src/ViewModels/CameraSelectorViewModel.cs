/*
 * Runs a scan when created and on ScanCommand, rebuilding Cameras from the scanner and refreshing
 * Status. Open creates a camera window and hands the detected camera to the window's own view
 * model. It also ties closing the camera to the window's Closed event.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Camera.Models.Interfaces;
using Suite.Module.Camera.Views;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Camera.ViewModels
{
    /// <summary>
    /// Lists the cameras a scan finds and opens the selected one in a camera window, whose camera
    /// is closed again with the window.
    /// </summary>
    public class CameraSelectorViewModel : ViewModelBase
    {
        private readonly ICameraScanner _cameraScanner;

        public CameraSelectorViewModel(ICameraScanner cameraScanner)
        {
            _cameraScanner = cameraScanner;
            Scan();
        }

        public ObservableCollection<CameraSelectItemViewModel> Cameras { get; } = new ObservableCollection<CameraSelectItemViewModel>();

        public CameraSelectItemViewModel SelectedItem { get; set; }

        public string Status => Cameras.Count == 0 ? "No camera found." : "Select a camera and open it.";

        public ICommand ScanCommand => new RelayCommand(param => Scan());

        /// <summary>
        /// Enabled only for a selected camera that reports itself available.
        /// </summary>
        public ICommand OpenCommand => new RelayCommand(param => Open(), param => SelectedItem != null && SelectedItem.IsAvailable);

        private void Scan()
        {
            Cameras.Clear();
            foreach (var detectedCamera in _cameraScanner.Scan())
            {
                Cameras.Add(new CameraSelectItemViewModel(detectedCamera));
            }
            // Status is computed, so it needs an explicit notification after the list changes.
            OnPropertyChanged(() => Status);
        }

        private void Open()
        {
            var view = new CameraView();
            // The view builds its own view model; the cast throws if its DataContext is anything
            // else.
            var viewModel = (CameraViewModel)view.DataContext;
            viewModel.Open(SelectedItem.DetectedCamera);
            // Without this handler, the camera would keep capturing after the window closes.
            view.Closed += (sender, e) => viewModel.Close();
            view.Show();
        }
    }
}
