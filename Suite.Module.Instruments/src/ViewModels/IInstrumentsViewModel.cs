/*
 * Exposes the scan and start-experiment commands a view binds to.
 */
using System.Windows.Input;

namespace Suite.Module.Instruments.ViewModels
{
    public interface IInstrumentsViewModel
    {
        ICommand ScanDAQDevicesCommand { get; }
        ICommand StartExperimentCommand { get; }

    }
}
