/*
 * Title and description text for the Info plugin; both are the same string.
 */
namespace Suite.Device.MiniDataLogger.Plugins.Info
{
    class Constants
    {
        public static readonly string TITLE = "Info";
        public static readonly string DESCRIPTION = "Info";
    }
}
