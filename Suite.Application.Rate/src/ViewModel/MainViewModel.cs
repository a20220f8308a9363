/*
 * Provides an MVVM Light view model with only an empty parameterless constructor and no state.
 */
#region Using Directives


using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

#endregion

namespace Suite.Application.Rate.ViewModel
{
  public class MainViewModel : ViewModelBase
  {
		#region CONSTRUCTION
    public MainViewModel()
    {
    }
    #endregion
  }
}
