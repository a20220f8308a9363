using System.Collections.Generic;
using System.Windows.Input;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Instruments.Models;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Instruments.ViewModels
{
    /// <summary>
    /// The instruments list of the experiment settings: the sensors of the devices found, each
    /// ticked when the experiment records it. Save starts the experiment on the ticked sensors.
    /// </summary>
    public class InstrumentsViewModel : ViewModelBase, IInstrumentsViewModel
    {
        private readonly IInstrumentsModel _model;

        public InstrumentsViewModel(IInstrumentsModel model)
        {
            _model = model;
            _model.InstrumentsChanged += (sender, e) => OnPropertyChanged(() => Instruments);
            ScanDAQDevicesCommand = new RelayCommand(param => _model.Scan(), param => !_model.IsScanning);
            StartExperimentCommand = new RelayCommand(param => Save());
        }

        public ICommand ScanDAQDevicesCommand { get; }

        public ICommand StartExperimentCommand { get; }

        public IList<Instrument> Instruments => _model.Instruments;

        public void Save()
        {
            _model.StartExperiment();
        }
    }
}
