/*
 * Lets the user edit the image export name and description kept by the camera settings service.
 * The constructor reads both values from the injected service. ApplyCommand runs Apply, which
 * validates the values, writes them back and reports the outcome in a Telerik alert owned by the
 * active window.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using log4net;
using Suite.Module.Camera.Services;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using Ninject;
using Telerik.Windows.Controls;
using Suite.Module.Camera.Views;

namespace Suite.Module.Camera.ViewModels
{
    public class CameraImageAnnotationSettingsViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ICameraSettingsService _cameraSettingsService;

        /// <summary>
        /// Each read of the property builds a new RelayCommand whose action calls Apply; the
        /// command parameter is ignored.
        /// </summary>
        public ICommand ApplyCommand => new RelayCommand(param => Apply());

        [Inject]
        public CameraImageAnnotationSettingsViewModel(ICameraSettingsService cameraSettingsService)
        {
            _cameraSettingsService = cameraSettingsService;
            // Fills both properties from the service, so the form opens showing the values already
            // stored.
            SetDefaultValues();
        }

        private void SetDefaultValues()
        {
            ImageName = _cameraSettingsService.GetImageExportName();
            ImageDescription = _cameraSettingsService.GetImageExportDescription();
        }

        private void Apply()
        {
            // The name is tested against the service's pattern first; on failure the alert is
            // shown and nothing is saved.
            if (!_cameraSettingsService.GetImageNameRegex().IsMatch(ImageName))
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = "Invalid export name. The name should be a valid filename",
                    Header = "Error",
                    Owner = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>().SingleOrDefault(x => x.IsActive)
                });
                return;
            }

            // A null description is accepted, and a 500-character description passes while a
            // 501-character one is rejected.
            if (ImageDescription != null && ImageDescription.Length > 500)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = "Invalid export description. A maximum of " + 500 + " characters are allowed.",
                    Header = "Error",
                    Owner = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>().SingleOrDefault(x => x.IsActive)
                });
                return;
            }

            // Saving happens only after both checks pass, so a bad description never leaves a new
            // name stored on its own.
            _cameraSettingsService.SetImageExportName(ImageName);
            _cameraSettingsService.SetImageExportDescription(ImageDescription);

            RadWindow.Alert(new DialogParameters
            {
                Content = "Annotation saved",
                Header = "Message",
                Owner = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>().SingleOrDefault(x => x.IsActive)
            });
        }

        public string ImageName { get; set; }
        public string ImageDescription { get; set; }
    }
}
