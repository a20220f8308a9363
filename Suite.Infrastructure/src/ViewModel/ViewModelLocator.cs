/*
 * Points the common service locator at MVVM Light's default SimpleIoc container and registers
 * MainViewModel there, so Main resolves it through that locator. Cleanup does nothing.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace Suite.Infrastructure.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public static void Cleanup()
        {
        }
    }
}
