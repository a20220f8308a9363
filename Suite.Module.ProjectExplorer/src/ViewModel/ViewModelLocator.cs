/*
 * Points the common service locator at SimpleIoc's default container and registers MainViewModel
 * there, so Main resolves it from that container; Cleanup does nothing.
 */
using Ninject;
using Suite.Module.ProjectExplorer.ViewModels;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace Suite.Module.ProjectExplorer.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
