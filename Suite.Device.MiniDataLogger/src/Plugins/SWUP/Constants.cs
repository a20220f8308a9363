/*
 * Title and description text for the plugin that updates instrument software.
 */
namespace Suite.Device.MiniDataLogger.Plugins.SWUP
{
    class Constants
    {
        public static readonly string TITLE = "Update instrument software";
        public static readonly string DESCRIPTION = "Update instrument software";
    }
}
