/*
 * Sets up the application's dependency container. The constructor makes SimpleIoc the service
 * locator and registers the motor model, view models, connection services and windows. The
 * properties then resolve instances through that locator, so they only work after a locator has
 * been constructed.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using MotorTool.Models;
using Suite.Module.Common.Models;
using Suite.Module.Common.Services;
using Suite.Module.Common.ViewModels;
using Suite.Module.Common.Views;

namespace MotorTool.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<IMotorModel, MotorModel>();

            SimpleIoc.Default.Register<MainWindowViewModel>();

            SimpleIoc.Default.Register<MotorControlViewModel>();
            SimpleIoc.Default.Register<ScriptEditViewModel>();

            SimpleIoc.Default.Register<IFieldDeviceService, FieldDeviceService>();
            SimpleIoc.Default.Register<IAddConnectionModel, AddConnectionModel>();
            SimpleIoc.Default.Register<AddConnectionview>();
            SimpleIoc.Default.Register<AddConnectionViewModel>();
            SimpleIoc.Default.Register<RegisterLicenseWindow>();
        }

        /// <summary>
        /// SimpleIoc's GetInstance without a key returns a cached instance, so repeated reads give
        /// the same view model.
        /// </summary>
        public MainWindowViewModel Main => ServiceLocator.Current.GetInstance<MainWindowViewModel>();

        public MotorControlViewModel MotorControl => ServiceLocator.Current.GetInstance<MotorControlViewModel>();

        public ScriptEditViewModel ScriptEdit => ServiceLocator.Current.GetInstance<ScriptEditViewModel>();

        /// <summary>
        /// Although static, it depends on the registrations made by the instance constructor having
        /// already run.
        /// </summary>
        public static RegisterLicenseWindow Register => ServiceLocator.Current.GetInstance<RegisterLicenseWindow>();
    }
}
