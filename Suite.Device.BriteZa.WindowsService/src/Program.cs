/*
 * Starts the process as a Windows service, handing the command-line arguments to
 * BriteZaWindowsService and blocking in ServiceBase.Run until the service stops.
 */
using System.ServiceProcess;

namespace Suite.Device.BriteZa.WindowsService {

    internal static class Program {

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main(string[] args) {
            ServiceBase.Run(new BriteZaWindowsService(args));
        }
    }
}
