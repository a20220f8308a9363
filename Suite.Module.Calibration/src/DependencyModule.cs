/*
 * Binds the three calibration interfaces to their concrete classes when a Ninject kernel loads
 * this module, using Ninject's default transient scope.
 */
using System.Reflection;

namespace Suite.Module.Calibration
{
	using Ninject.Modules;
	using Services;
	using Models;

	public class DependencyModule : NinjectModule {
		public override void Load() {
			Bind<ICalibrationsModel>().To<CalibrationsModel>();
            Bind<IConcentrationModel>().To<ConcentrationModel>();
			Bind<ICalibrationService>().To<CalibrationService>();
		}

	}
}
