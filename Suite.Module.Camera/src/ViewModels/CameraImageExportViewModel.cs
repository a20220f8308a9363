/*
 * Fills Items from the camera image service, with either all stored images or only those with the
 * given ids, and selects the first. Export walks every item, not just the selected one. For each
 * item it loads the sensor data for its acquisition time and decodes the stored bytes into a
 * bitmap. It then merges in the scale bar if chosen and writes the PNG and text file into the
 * folder.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Camera.Helpers;
using Suite.Module.Camera.Services;
using Suite.Utilities.ViewModel;
using WPFFolderBrowser;

namespace Suite.Module.Camera.ViewModels
{
    /// <summary>
    /// Lists stored camera images and exports them to a folder: each as a PNG named after it,
    /// with its scale bar when chosen, and a text file beside it with its description and the
    /// sensor readings at the time it was taken.
    /// </summary>
    public class CameraImageExportViewModel : ViewModelBase
    {
        private readonly ICameraImageService _cameraImageService;
        private readonly IGeneralDatabaseService _generalDatabaseService;
        private readonly ScalebarHelper _scalebarHelper = new ScalebarHelper();
        private CameraImageExportItemViewModel _selectedItem;

        public CameraImageExportViewModel(ICameraImageService cameraImageService, IGeneralDatabaseService generalDatabaseService)
        {
            _cameraImageService = cameraImageService;
            _generalDatabaseService = generalDatabaseService;
        }

        public ObservableCollection<CameraImageExportItemViewModel> Items { get; } = new ObservableCollection<CameraImageExportItemViewModel>();

        public CameraImageExportItemViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// A new command is built on each read; it is enabled only while the list has items.
        /// </summary>
        public ICommand ExportCommand => new RelayCommand(param => Export(), param => Items.Count > 0);

        public void Initialize(CameraImageExportInitializationMode mode)
        {
            // Any other mode leaves the list empty.
            Load(mode == CameraImageExportInitializationMode.AllImages ? _cameraImageService.GetAllImageInfos() : Enumerable.Empty<ImageInfo>());
        }

        public void Initialize(IEnumerable<long> imageIds)
        {
            // Copied to a list so the caller's sequence is read once, not once per image. Ids with
            // no stored image are ignored, and the order follows the service.
            var ids = imageIds.ToList();
            Load(_cameraImageService.GetAllImageInfos().Where(info => ids.Contains(info.Id)));
        }

        private void Load(IEnumerable<ImageInfo> imageInfos)
        {
            Items.Clear();
            foreach (var imageInfo in imageInfos)
            {
                Items.Add(new CameraImageExportItemViewModel(imageInfo));
            }
            // Null when nothing was loaded.
            SelectedItem = Items.FirstOrDefault();
        }

        private void Export()
        {
            var dialog = new WPFFolderBrowserDialog("Export camera images");
            if (dialog.ShowDialog() == true)
            {
                // Cancelling the dialog exports nothing.
                Export(dialog.FileName);
            }
        }

        public void Export(string folder)
        {
            foreach (var item in Items)
            {
                // Looked up for each item by its own acquisition time, before its text file is
                // written.
                item.SuiteData = _generalDatabaseService.GetSuiteData(item.AcquisitionTime);
                // The stream stays open while the bitmap is in use, because a GDI+ Bitmap may read
                // from its source stream after it is constructed.
                using (var stream = new MemoryStream(_cameraImageService.GetImageFromDb(item.ContentId)))
                using (var image = new Bitmap(stream))
                {
                    var export = image;
                    if (item.ExportWithScaleBar)
                    {
                        // The int cast truncates the scale bar size, so 12.7 becomes 12.
                        _scalebarHelper.SetScalebarSettings(image.Width, image.Height, (int)item.ScalebarSizeum, item.CameraPixelSizeum, item.TotalMagnification);
                        export = _scalebarHelper.MergeImageRawWithScalebar(image);
                    }
                    export.Save(Path.Combine(folder, item.DatabaseName + ".png"), ImageFormat.Png);
                    // Only the merged copy is disposed here; the original belongs to the using
                    // block.
                    if (export != image) export.Dispose();
                }
                // WriteAllText replaces any existing file; the description and the sensor data are
                // separated by a single line feed.
                File.WriteAllText(Path.Combine(folder, item.DatabaseName + ".txt"), item.PrintDescription + "\n" + item.PrintSuiteData);
            }
        }
    }
}
