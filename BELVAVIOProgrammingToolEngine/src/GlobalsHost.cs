using System.Windows;
using System.Windows.Threading;
using Ninject;

namespace SequenceTool
{
    /// <summary>
    /// What the engine's classes share: the container that resolves them, the dispatcher of the
    /// thread that made the host (the UI thread), on which connection callbacks are handled, and
    /// the application's resources.
    /// </summary>
    public sealed class GlobalsHost
    {
        private static readonly object instanceLock = new object();
        private static GlobalsHost instance;

        private GlobalsHost()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            DependencyResolver = new StandardKernel();
            DependencyResolver.Load(typeof(GlobalsHost).Assembly);
        }

        public static GlobalsHost Instance
        {
            get
            {
                lock (instanceLock)
                {
                    return instance ?? (instance = new GlobalsHost());
                }
            }
        }

        public IKernel DependencyResolver { get; private set; }

        public Dispatcher Dispatcher { get; private set; }

        public ResourceDictionary Resources
        {
            get { return Application.Current.Resources; }
        }
    }
}
