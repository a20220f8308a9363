using System.Windows.Media;
using SequenceTool.Models;
using TelvaLio.Services;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// A service of the connected target that can be started, with the title and icon of the
    /// factory that starts it.
    /// </summary>
    public class ServiceViewModel
    {
        private readonly IServiceManager serviceManager;

        public ServiceViewModel(IServiceRecord record, IServiceManager serviceManager)
        {
            Record = record;
            this.serviceManager = serviceManager;
        }

        public IServiceRecord Record { get; private set; }

        public string Title
        {
            get { return serviceManager.GetServiceTitle(Record); }
        }

        public ImageSource Icon
        {
            get { return serviceManager.GetServiceIcon(Record); }
        }
    }
}
