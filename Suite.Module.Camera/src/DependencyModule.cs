/*
 * Registers the camera module's service implementations with Ninject, so each interface requested
 * from the kernel resolves to its concrete class; with no scope given, Ninject's default transient
 * binding applies.
 */
using Ninject.Modules;
using Suite.Module.Camera.Models;
using Suite.Module.Camera.Models.Interfaces;
using Suite.Module.Camera.Services;

namespace Suite.Module.Camera
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ICameraScanner>().To<CameraScanner>();
            Bind<ICameraImageService>().To<CameraImageService>();
            Bind<ICameraSettingsService>().To<CameraSettingsService>();
            Bind<IGeneralDatabaseService>().To<GeneralDatabaseService>();
        }
    }
}
