using GalaSoft.MvvmLight;

namespace MotorTool.ViewModel
{
    /// <summary>
    /// Registered by the locator; the tool has no script feature behind it yet.
    /// </summary>
    public class ScriptEditViewModel : ViewModelBase
    {
    }
}
