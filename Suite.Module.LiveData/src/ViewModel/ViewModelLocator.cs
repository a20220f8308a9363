using CommonServiceLocator;

namespace Suite.Module.LiveData.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // This must run before the Main getter, because ServiceLocator.Current resolves
            // through this provider.
            ServiceLocator.SetLocatorProvider(() => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default);

            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// SimpleIoc caches the instance, so every call returns the same view model.
        /// </summary>
        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public static void Cleanup()
        {
        }
    }
}
