using GalaSoft.MvvmLight;

namespace Suite.Module.Profiling.ViewModel
{
    /// <summary>
    /// Holds no state or behaviour; it exists only as a ViewModelBase type.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
           
        }
       
    }
}
