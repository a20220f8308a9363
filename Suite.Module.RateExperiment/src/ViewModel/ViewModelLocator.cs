using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace Suite.Module.RateExperiment.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Points the CommonServiceLocator at MVVM Light's default container; this must run
            // before Main is read.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registered as a SimpleIoc singleton by default, so every read of Main returns the
            // same instance.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                // Resolves through the static ServiceLocator, so it returns whatever the most
                // recently set provider supplies.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
