/*
 * Builds one lazily created Ninject kernel. It binds the app infrastructure as a singleton, loads
 * modules from a fixed list of named assemblies, and then loads modules from the assemblies that
 * were already in the app domain. Callers reach services through the Get methods of the static
 * instance. The overload that takes a context sets a shared AppContext only for the span of one
 * resolution.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

using Ninject;

using Suite.Infrastructure.Interfaces;

namespace Suite.Infrastructure
{
    public class DependencyResolver
    {
        /// <summary>
        /// Created on the first access to Instance and reused afterwards.
        /// </summary>
        private static DependencyResolver _instance;
        private readonly IKernel _kernel;

        private DependencyResolver()
        {
            _kernel = new StandardKernel();
            // Bound directly on the kernel in singleton scope, so every later lookup of the
            // infrastructure interface returns the same object.
            _kernel.Bind<IAppInfrastructure>()
                .To<AppInfrastructure>()
                .InSingletonScope();

            StringBuilder strings = new StringBuilder();

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                strings.AppendLine(assembly.FullName);
            }

            
           // This snapshot is taken before the named assemblies below are loaded, so the final
           // loop covers only assemblies that were present at this point.
           Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
           // The file version of this assembly becomes the version in every name below, so each
           // named assembly must carry that same version for Assembly.Load to find it, or the
           // constructor throws.
           string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
           _kernel.Load(Assembly.Load("Suite.ServiceAgent, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Application.Sloper, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Application.Profiling, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Application.Logger, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Application.Rate, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
          
           _kernel.Load(Assembly.Load("Suite.Module.Common, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.Comments, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.Calibration, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.Camera, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.Instruments, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.Motors, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.Sensors, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.ProjectExplorer, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.SlopeExperiment, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.LiveData, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.DataLogger, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.ExperimentSettings, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.RateExperiment, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
           _kernel.Load(Assembly.Load("Suite.Module.Profiling, Version="+ version + ", Culture=neutral, PublicKeyToken=null"));
          

            // Each failure is caught and ignored, so an assembly that cannot be loaded into the
            // kernel does not stop the remaining ones.
            foreach (var assembly in assemblies)
            {
                try
                {
                    _kernel.Load(new[] { assembly });
                }
                catch (Exception)
                {
                }
            }


        }

        /// <summary>
        /// Singleton instance of the dependency resolver
        /// </summary>
        public static DependencyResolver Instance
        {
            get { return _instance ?? (_instance = new DependencyResolver()); }
        }

        /// <summary>
        /// The application context
        /// </summary>
        public object AppContext { get; set; }

        /// <summary>
        /// Resolves through the kernel, so types bound in singleton scope return the same object on
        /// every call.
        /// </summary>
        public TServiceType Get<TServiceType>()
        {
            return _kernel.Get<TServiceType>();
        }

        public object Get(Type serviceType)
        {
            return _kernel.Get(serviceType);
        }

        /// <summary>
        /// Sets AppContext on the shared instance before resolving and resets it to null
        /// afterwards, so code that runs while the requested type is built can read the passed
        /// context.
        /// </summary>
        public TType Get<TType>(object appContext)
        {
            DependencyResolver.Instance.AppContext = appContext;
            TType obj = DependencyResolver.Instance.Get<TType>();
            DependencyResolver.Instance.AppContext = null;

            return obj;
        }
    }
}
