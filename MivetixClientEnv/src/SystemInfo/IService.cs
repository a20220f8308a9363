/*
 * Declares calls that fetch the server's LPI version and the hosting application's name and
 * version, each as an ICallWithResult.
 */
using MivetixClientEnv.SystemInfo.Types;
using PririNix;

namespace MivetixClientEnv.SystemInfo {
    public delegate void ServerEventHandler(object sender, ServerEventArgs eventArgs);

    public interface IService {
        ICallWithResult<Types.Version> GetLPIVersion();
        ICallWithResult<string> GetAppName();

        ICallWithResult<Types.Version> GetAppVersion();
    }
}
