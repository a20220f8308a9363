/*
 * Points the common service locator at the MVVM Light default container and registers
 * MainViewModel, so that bindings to Main can resolve it.
 */
using GalaSoft.MvvmLight.Ioc;
using Suite.Module.Common.ViewModel;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using Suite.Infrastructure.ViewModels;

namespace Suite.Module.Common.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(new ServiceLocatorProvider(() => SimpleIoc.Default));

            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Each read asks the container again, and SimpleIoc returns one shared instance by
        /// default.
        /// </summary>
        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public static void Cleanup()
        {
        }
    }
}
